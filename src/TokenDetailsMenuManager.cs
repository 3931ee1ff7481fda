/*
 * Detail popup for a real-money key pack. TokenShopManager sets TokenCell and then calls
 * UpdateFields, which reads the cell's item data and fills in the icon, price, key count and
 * title. PurchaseTokens starts a store purchase and listens for one result event. On success it
 * refreshes the inventory, consumes one unit of the item and schedules the menu to close.
 */
using UnityEngine;
using UnityEngine.UI;
using DataModel;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;

public class TokenDetailsMenuManager : MenuScreen
{
    public CellMenuName itemCurvedName;
    public TextMeshProUGUI purchaseCostText;
    public TextMeshProUGUI tokenCountText;
    public Image IconImage;

    /// <summary>
    /// Copied from TokenCell in UpdateFields. PurchaseTokens reads its itemId, so UpdateFields must
    /// run before any purchase.
    /// </summary>
    TokenDataModel ShopItemData;
    bool doExit = false;
    /// <summary>
    /// Blocks repeated taps until the purchase result event arrives.
    /// </summary>
    bool waitingPurchase = false;

    //----------------------------------------------------
    public TokenShopCell TokenCell {get;set;}

    //----------------------------------------------------
    void Start()
    {
    }

    //----------------------------------------------------
    void Update()
    {
        if (doExit)
        {
            MenuManager.Instance.CloseCurrent();
            doExit = false;
        }
    }
    
    //----------------------------------------------------
    void OnDisable()
    {
        itemCurvedName.RemoveMenuName();
    }

    //----------------------------------------------------
    public void UpdateFields()
    {
        // TokenCell must be assigned before this call; TokenShopManager sets it right before
        // calling UpdateFields.
        ShopItemData = TokenCell.tokenShopItemData;
        // The large icon is looked up in the "LargeTokenShop" image set by the cell's item name.
        IconImage.sprite = ImageContainerManager.Instance.GetImageAsset("LargeTokenShop",TokenCell.ItemName);
        string priceText = PurchaseManager.Instance.GetPriceString(ShopItemData.itemId);
        purchaseCostText.text = priceText;
        string label = TextHelpers.LocalizedText("[KEYS]");
        // For example, valueTokens 10 with a localized label of "Keys" shows "10 Keys".
        tokenCountText.text = ShopItemData.valueTokens + " " + label;
        // The curved title text is assigned before SetDetailsName so that the localized pack name
        // is the one displayed.
        itemCurvedName.thisName = TextHelpers.LocalizedText("[KEY_PACK]");
        itemCurvedName.SetDetailsName();
    }
    
    //----------------------------------------------------
    public void PurchaseTokens()
    {
        if (waitingPurchase)
        {
            return;
        }
        waitingPurchase = true;
        MenuManager.Instance.ShowPleaseWait();
        // The handler unsubscribes itself on its first call, so each tap adds exactly one
        // subscription.
        PurchaseManager.Instance.purchaseItemResultEvent+=PurchaseManager_purchaseItemResult;
        PurchaseManager.Instance.PurchaseItem(ShopItemData.itemId);
        Debug.Log("Pressed to purchase Tokens: " + ShopItemData.itemId);
    }

    //----------------------------------------------------
    private void PurchaseManager_purchaseItemResult(bool result,string infoString)
    {
        PurchaseManager.Instance.purchaseItemResultEvent-=PurchaseManager_purchaseItemResult;
        // The flag and the overlay are cleared for both outcomes; a failed purchase leaves the
        // menu open.
        waitingPurchase = false;
        MenuManager.Instance.HidePleaseWait();

        if (result)
        {
            MainMenuController.Instance.PlayPurchaseSound();
            // Requests an inventory refresh without a callback and then consumes the item. The two
            // calls are started without waiting for each other.
            AccountManager.Instance.GetCurrentInventory(null);
            ComnsumeItem(ShopItemData.itemId);
            // Closing is deferred to Update on the next frame rather than done inside the event
            // handler.
            doExit = true;
        }
        else
        {
        }
    }

    //----------------------------------------------------
    void ComnsumeItem(string id)
    {
        AccountManager.ConsumeItemResponseDelegate response = delegate (string itemId, int remainingUses, bool result)
        {
            if (result)
            {
                Debug.Log("Consume was successful");
            }
            else
            {
                Debug.LogError("Consume was unsuccessful");
            }
        };
        // Consumes one unit; the result is only logged.
        AccountManager.Instance.ConsumeItem(id, 1, response);
    }
}
