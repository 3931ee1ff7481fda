/*
 * Test screen that logs in to PlayFab through the account manager, then writes each catalog,
 * inventory, currency and CloudScript update the manager raises as a new line in a result text
 * field. Buttons call CloudScript functions, add virtual currency from an input field, and buy a
 * catalog item by id. Catalog items received are cached by id, so a purchase can choose between
 * the real-money store and a virtual-currency purchase.
 */
using UnityEngine;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class CloudScriptTestController : MonoBehaviour {

	public Text resultTextField;
    public InputField currencyInputField;
    public InputField purchaseInputField;

    public PlayFabAccountManager playFabManager;
    public PurchaseManager purchaseManager;

    /// <summary>
    /// Currency code used for the manager's standard purchases, the currency readout and the
    /// virtual price lookup.
    /// </summary>
    private const string kVirtualCurrencyId = "gm";

    protected List<ItemInstance> userInventory = new List<ItemInstance>();
    /// <summary>
    /// Keyed by item id; a later catalog update overwrites an entry with the same id.
    /// </summary>
    protected Dictionary<string, CatalogItem> catalog = new Dictionary<string, CatalogItem>();

    private void AddResultText(string result)
    {
        // Appends rather than replaces, so the field grows by one line per message.
        resultTextField.text = resultTextField.text + "\n" + result;
    }

	// Use this for initialization
	void Start () {
        playFabManager.StandardPurchaseVirtualCurrency = kVirtualCurrencyId;
        playFabManager.Login();

        playFabManager.updatedLatestCatalog += PlayFabManager_updatedLatestCatalog;
        playFabManager.runCloudScriptResponse += PlayFabManager_runCloudScriptResponse;
        playFabManager.updatedUserCurrency += PlayFabManager_updatedUserCurrency;
        playFabManager.updatedUserInventory += PlayFabManager_updatedUserInventory;
    }

    private void PlayFabManager_updatedLatestCatalog(List<CatalogItem> updateCatalog)
    {
        foreach(CatalogItem item in updateCatalog)
        {
            AddResultText(item.DisplayName + " added...");
            catalog[item.ItemId] = item;
        }
    }

    private void PlayFabManager_updatedUserInventory(List<ItemInstance> updatedUserInventory)
    {
        foreach (ItemInstance item in updatedUserInventory)
        {
            AddResultText(item.DisplayName + " added...");
        }
    }

    private void PlayFabManager_updatedUserCurrency(Dictionary<string, int> accountCurrency)
    {
        // Expects the dictionary to hold the kVirtualCurrencyId key; the indexer throws
        // KeyNotFoundException otherwise.
        AddResultText("gm = " + accountCurrency[kVirtualCurrencyId]);
    }

    private void PlayFabManager_runCloudScriptResponse(object results, string resultsEncoded, string debugLog)
    {
        AddResultText(debugLog);   
    }

    // Update is called once per frame
    void Update () {
	
	}

    public void BasicTestPressed()
    {
        playFabManager.RunCloudScriptAPI("basicTest", null);
    }

    public void BasicTestArgsPressed()
    {
        TestObject testObject = new TestObject();
        testObject.argName = "sentFromUnityArg";
        testObject.argVal = "sentFromUnityVal";

        playFabManager.RunCloudScriptAPI("helloWorld", testObject);
    }

    public void OnAddCurrencyPressed()
    {
        // The field text must parse as an Int32, or Convert.ToInt32 throws.
        playFabManager.AddPlayerCurrency(kVirtualCurrencyId, Convert.ToInt32(currencyInputField.text));
    }

    public void OnPurchaseItemPressed()
    {
        string itemId = purchaseInputField.text;
        // The id must already be in catalog from an earlier catalog update.
        CatalogItem catalogItem = catalog[itemId];
        // Any real-money price sends the item to the purchase manager; otherwise it is bought with
        // virtual currency, at a cost of 0 when no virtual prices are listed.
        if (catalogItem.RealCurrencyPrices != null)
        {
            purchaseManager.PurchaseItem(itemId);
        }
        else
        {
            int itemCost = 0;
            if (catalogItem.VirtualCurrencyPrices != null)
            {
                itemCost = Convert.ToInt32(catalogItem.VirtualCurrencyPrices[kVirtualCurrencyId]);
            }
            playFabManager.PurchaseItem(itemId, itemCost);
        }
    }
}

class TestObject
{
    [SerializeField]
    public string argName;
    [SerializeField]
    public string argVal;
}
