/*
 * Runs the key shop: builds its rows, fills them from TokenData, and handles buy presses. Items
 * with a gem cost are bought on the spot through AccountManager, guarded by a busy flag and a
 * please-wait overlay. Items without a gem cost open a details menu instead. A successful gem
 * purchase grants a keys reward and then consumes the purchased item.
 */
using UnityEngine;

public class ShopMenuKeysView : ShopMenuViewBase
{
    /// <summary>
    /// Set when a gem purchase request goes out and cleared in its response callback. While it is
    /// set, further buy presses are ignored.
    /// </summary>
    private bool buttonsBusy = false;
	System.Collections.Generic.List<TokenShopCell> keyShopItems = new System.Collections.Generic.List<TokenShopCell>();
    void Awake()
    {
        keyShopItems.Clear();
        for(int i=0; i<ItemCount; i++)
        {
            GameObject newGameObject = GetNewCell(i);
            TokenShopCell itemCell = newGameObject.GetComponent<TokenShopCell>();
            keyShopItems.Add(itemCell);
            itemCell.BuyPressedEvent += item_BuyPressedEvent;
        }

        UpdateShopItems();
    }

    void UpdateShopItems()
    {
        int itemCount = TokenData.Instance.NumTokenShopItems;
        // Data items beyond the cell count are dropped after an error is logged.
        if(TokenData.Instance.NumTokenShopItems > keyShopItems.Count)
        {
            Debug.LogError("There's too many items in the shop!");
            itemCount = keyShopItems.Count;
        }
        for(int i=0; i<itemCount; i++)
        {
            keyShopItems[i].SetItem(TokenData.Instance.TokenDataAtIndex(i));
        }
    }

    void item_BuyPressedEvent (TokenShopCell itemCell)
    {
        if(buttonsBusy)
            return;

        // A positive gem cost means an in-game purchase. Zero or less goes to the details menu,
        // which is handed the cell itself rather than its data.
        if(itemCell.tokenShopItemData.costGems > 0)
        {
            // A balance equal to the cost is enough: 50 gems buys a 50-gem item.
            if(GemData.Instance.Gems >= itemCell.tokenShopItemData.costGems)
            {
                SoundManager.Instance.PlayButtonActivate();
                MakePurchase(itemCell.tokenShopItemData);
                
            }else{
                ErrorController.Instance.RaiseNotEnoughGemsError();
            }
        }else
        {
            GameObject detailsMenu = Instantiate(DetailsMenuPrefab) as GameObject;
            MenuManager.Instance.AttachNewMenu(detailsMenu);
            var detailsManager = detailsMenu.GetComponent<TokenDetailsMenuManager>();
            detailsManager.TokenCell = itemCell;
            detailsManager.UpdateFields();
            MenuManager.Instance.PushMenu (detailsManager.GetComponent<Animator>());
        }

    }

    void MakePurchase(DataModel.TokenDataModel tokanData)
    {
        Debug.Log("Make Purchase: " + tokanData.itemId);

        AccountManager.PurchaseItemResponseDelegate itemPurchaseResponse = delegate(System.Collections.Generic.List<string> itemIds, bool result) {
            buttonsBusy = false;    
            MenuManager.Instance.HidePleaseWait();


            if(result)
            {
                // The purchase sound plays and a reward is added once for each id returned in the
                // response. The item is consumed once, after the loop.
                foreach(string returnedId in itemIds)
                {
                    MainMenuController.Instance.PlayPurchaseSound();
                    Debug.Log("MakePurchase success: " + tokanData.itemId);
                    
                    RewardsController.Instance.AddKeysReward(new KeysReward{KeyData = tokanData});
                }
                    ComnsumeItem(tokanData.itemId);
            }else{
                Debug.Log("MakePurchase error");

            }


        };

        // The busy flag and overlay are set before the request, and only the response callback
        // resets them.
        buttonsBusy = true;
        MenuManager.Instance.ShowPleaseWait();
        AccountManager.Instance.PurchaseItem(tokanData.itemId, System.Convert.ToInt32(tokanData.costGems), itemPurchaseResponse);

        // The coroutine only polls until the purchase result leaves Pending. Rewards are granted
        // in the callback above.
        StartCoroutine(PurchaseCoroutine());
    }

    void ComnsumeItem(string id)
    {
        Debug.Log("ComnsumeItem: " + id);
        AccountManager.ConsumeItemResponseDelegate consumeResult = delegate(string itemId, int remainingUses, bool result) {

            if(result)
            {
                Debug.Log ("Consume was successful");
            }
            else
            {
                Debug.Log ("Consume was unsuccessful");
            }
        };
        // One use of the item is consumed, and the outcome is only logged.
        AccountManager.Instance.ConsumeItem(id, 1, consumeResult);
    }

    /// <summary>
    /// Polls every 0.1 s until the purchase result leaves Pending; waitAmount counts the elapsed
    /// seconds but nothing reads it.
    /// </summary>
    System.Collections.IEnumerator PurchaseCoroutine()
    {
        float waitAmount = 0;

        while(AccountManager.PurchaseResult == AccountManager.ePurchaseResult.Pending)
        {
            waitAmount += 0.1f;
            yield return new WaitForSeconds(.1f);
        }
    }
}
