/*
 * Shows one gem pack and buys it through the platform store. PurchaseGems subscribes to the store
 * result and starts the purchase. On success the handler refreshes the inventory and runs the
 * starter-offer steps for offer packs. It also consumes one use of the item and sets doExit, so
 * the next Update closes the menu. Results of the consume and cloud script calls are only logged.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;
using DataModel;
using GameEnumerators;
using UnityEngine.UI;

public class GemDetailsMenuManager : MenuScreen
{
    public CellMenuName gemItemCurvedName;
    public TextMeshProUGUI itemNameText;
    public TextMeshProUGUI purchaseCostText;
    public TextMeshProUGUI gemCountText;
    public Image IconImage;

    private DataModel.GemShopItemData ShopItemData;
    private bool doExit = false;

    /// <summary>
    /// Blocks repeated presses while a store purchase is pending.
    /// </summary>
    private bool waitingPurchase = false;
    private string currentPurchaseId;

    private void Update()
    {
        if (doExit)
        {
            MenuManager.Instance.CloseCurrent();
            doExit = false;
        }
    }

    private void OnDisable()
    {
        gemItemCurvedName.RemoveMenuName();
    }

    public void UpdateFields(DataModel.GemShopItemData data, Sprite sprite)
    {
        ShopItemData = data;

        IconImage.sprite = sprite;

        string priceString = PurchaseManager.Instance.GetPriceString(ShopItemData.itemId);
        purchaseCostText.text = priceString;

        string text = TextHelpers.LocalizedText("[GEMS]");
        // For example, valueGems 100 shows "100" followed by the localized [GEMS] text.
        gemCountText.text = ShopItemData.valueGems + " " + text;
        itemNameText.text = TextHelpers.LocalizedText(ShopItemData.nameKey);

        gemItemCurvedName.SetDetailsName();
    }

    public void PurchaseGems()
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        if (waitingPurchase)
            return;

        waitingPurchase = true;

        MenuManager.Instance.ShowPleaseWait();
        // Saved here because ConsumeItem runs later and reads this copy rather than ShopItemData.
        currentPurchaseId = ShopItemData.itemId;

        PurchaseManager.Instance.purchaseItemResultEvent +=
            PurchaseManager_purchaseItemResult;
        PurchaseManager.Instance.PurchaseItem(ShopItemData.itemId);

        Debug.Log("Pressed to purchase Gems: " + ShopItemData.itemId);
    }

    void PurchaseManager_purchaseItemResult(bool result, string infoString)
    {
        PurchaseManager.Instance.purchaseItemResultEvent -=
                      PurchaseManager_purchaseItemResult;

        // The flag and overlay are cleared on success and on failure; a failed result does nothing
        // more.
        waitingPurchase = false;
        MenuManager.Instance.HidePleaseWait();

        if (result)
        {
            MainMenuController.Instance.PlayPurchaseSound();
            AccountManager.Instance.GetCurrentInventory(null);

            // Only the "offer_pack" item class triggers the starter-offer steps.
            if (ShopItemData.itemClass == "offer_pack")
            {
                PurchasedStarterOffer();
            }

            ConsumeItem();
            // The menu closes from Update on a later frame rather than inside this callback.
            doExit = true;
        }
    }

    void ConsumeItem()
    {
        AccountManager.ConsumeItemResponseDelegate consumeResponse =
            (string itemId, int remainingUses, bool result) =>
        {
            if (result)
            {
                Debug.Log("Consume was successful");
            }
            else
            {
                Debug.LogError("Consume was unsuccessful");
            }

            return;
        };

        AccountManager.Instance.ConsumeItem(currentPurchaseId, 1, consumeResponse);
    }

    void PurchasedStarterOffer()
    {
        AccountManager.CloudScriptResponseDelegate csResponse =
            (Dictionary<string, string> data, bool result) =>
            {
                if (result)
                {
                    Debug.Log("StarterOfferPurchased Cloudscript call successfull");
                }
                return;
            };
        
        // The cloud script is called with no argument data, and StarterOfferData is marked
        // purchased at once without waiting for the script's result.
        AccountManager.Instance.RunCloudScript("StarterOfferPurchased", null, csResponse);
        StarterOfferData.Instance.PurchasedThisGame();
    }
}
