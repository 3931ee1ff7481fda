/*
 * Shows a hero sold for real money, optionally bundled with gems. UpdateFields shows the store
 * price, the bundled gem count, and the hero's image and name. PurchasePressed starts a store
 * purchase whose handler queues hero and gem rewards, refreshes currency and inventory, and closes
 * the menu. RestorePressed restores past purchases and closes the menu once the restore fails or
 * the account refresh after it returns. Both flows show the wait overlay and hide it in their
 * handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DataModel;
using UnityEngine.UI;
using GameEnumerators;


public class HeroRMDetailsMenu : MenuScreen
{
    public CellMenuName ItemCurvedName;
    public Image HeroImage;
    public TextMeshProUGUI CostRealCost;
    public GameObject BundleCurrencyObject;
    public TextMeshProUGUI GemsBonusText;
    public GameObject AndroidButtons;
    public GameObject AppleButtons;

    public ImageAssetContainer ImageContainer;
    private DataModel.HeroDataModel itemData;

    // Use this for initialization
    void Start()
    {

        // iOS shows the Apple buttons; every other platform, including the editor, shows the
        // Android ones.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AndroidButtons.SetActive(false);
            AppleButtons.SetActive(true);
        }
        else
        {
            AndroidButtons.SetActive(true);
            AppleButtons.SetActive(false);
        }
    }

    private void OnDisable()
    {
        ItemCurvedName.RemoveMenuName();
    }

    public void UpdateFields(DataModel.HeroDataModel data)
    {

        itemData = data;

        // We have a localized price!
        CostRealCost.text = PurchaseManager.Instance.GetPriceString(data.itemId);
        // The bundle row appears only when packagedGems is above zero; for example, 500 shows
        // "500".
        if (data.packagedGems > 0)
        {
            BundleCurrencyObject.SetActive(true);
            GemsBonusText.text = data.packagedGems.ToString();
        }
        else
        {
            BundleCurrencyObject.SetActive(false);
        }

        Sprite crystalSprite = ImageContainer.GetImageAsset(itemData.itemName);
        HeroImage.sprite = crystalSprite;

        // The name must be set before SetDetailsName, which draws thisName into the header.
        ItemCurvedName.thisName = TextHelpers.LocalizedText(itemData.nameKey);
        ItemCurvedName.SetDetailsName();

    }

    public void PurchasePressed()
    {
        MenuManager.Instance.ShowPleaseWait();
        // The handler subscribes for each purchase and removes itself on the first result, success
        // or failure.
        PurchaseManager.Instance.purchaseItemResultEvent += PurchaseManager_purchaseItemResult;
        PurchaseManager.Instance.PurchaseItem(itemData.itemId);
    }

    void PurchaseManager_purchaseItemResult(bool result, string infoString)
    {
        PurchaseManager.Instance.purchaseItemResultEvent -= PurchaseManager_purchaseItemResult;
        MenuManager.Instance.HidePleaseWait();

        if (result == true)
        {
            MainMenuController.Instance.PlayPurchaseSound();
            RewardsController.Instance.AddHeroReward(new HeroReward{Hero = itemData});

            if (itemData.packagedGems > 0)
            {
                // Bundled gems are added as a separate reward with Multiplier 1 and no GemData,
                // and the count is cast to int.
                RewardsController.Instance.AddGemsReward(
                        new GemsReward { GemData = null, Count = (int)itemData.packagedGems, Multiplier = 1 });
            }

            List<AccountManager.eAccountDataPayload> payload =
                new List<AccountManager.eAccountDataPayload>();
            payload.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
            payload.Add(AccountManager.eAccountDataPayload.UserInventory);

            // The account refresh is requested with no callback, so the menu closes without
            // waiting for it.
            AccountManager.Instance.GetCombinedAccountInfo(payload, null);

            MenuBaseCloseCurrent();
        }
        else
        {
            Debug.Log("Purchase was unsuccessful");
        }
    }

    public void RestorePressed()
    {
        MenuManager.Instance.ShowPleaseWait();

        PurchaseManager.Instance.restoreResultEvent += Instance_restoreResultEvent;
        PurchaseManager.Instance.RestorePurchases();
    }

    void Instance_restoreResultEvent(bool result)
    {
        PurchaseManager.Instance.restoreResultEvent -= Instance_restoreResultEvent;

        // A failed restore closes the menu at once. A successful one waits for GetCombinedAction,
        // which closes the menu whatever the refresh result.
        if (result == false)
        {
            MenuManager.Instance.HidePleaseWait();
            MenuBaseCloseCurrent();
        }
        else
        {
            List<AccountManager.eAccountDataPayload> payload =
                new List<AccountManager.eAccountDataPayload>();
            payload.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
            payload.Add(AccountManager.eAccountDataPayload.UserInventory);

            AccountManager.Instance.GetCombinedAccountInfo(payload, GetCombinedAction);
        }

    }

    void GetCombinedAction(bool result)
    {
        MenuManager.Instance.HidePleaseWait();
        MenuBaseCloseCurrent();
    }
}
