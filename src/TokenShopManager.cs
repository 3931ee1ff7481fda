/*
 * Runs the key shop screen. It fills a fixed list of shop cells from TokenData and routes buy taps
 * by payment type. Awake hooks each cell's buy event, and Start fills the cells and re-fills them
 * whenever token data changes. Items with a gem cost are bought directly through the account
 * manager after a client-side balance check. Each purchased id yields a keys reward, and then the
 * item is consumed. Items without a gem cost open TokenDetailsMenuManager, which handles the
 * real-money purchase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DataModel;
using PlayFab;
using PlayFab.AdminModels;
using PlayFab.ClientModels;

public class TokenShopManager : MenuScreen
{
    public GameObject TokenDetailsPrefab;
    public CellMenuName titleCurvedName;
    public AudioClip purchaseSound;
    public List<TokenShopCell> tokenShopItems;

    /// <summary>
    /// Holds the id from the most recent successful gem purchase; if several ids come back, the
    /// last one wins.
    /// </summary>
    string LastPurchaseId = string.Empty;

    //----------------------------------------------------
    void Awake()
    {
        // Subscribes in Awake so the buy events are hooked before Start fills the cells.
        foreach(TokenShopCell item in tokenShopItems)
        {
            item.BuyPressedEvent += item_BuyPressedEvent;
        }
    }

    //----------------------------------------------------
    void Start()
    {
        UpdateShopItems();
        TokenData.Instance.tokenDataChangedEvent += Instance_tokenDataChangedEvent;

        UserGameActionData.Instance.IncrementEntry(UserGameActionData.eActions.OpenedKeyShop.ToString());
    }

    //----------------------------------------------------
    void Instance_tokenDataChangedEvent()
    {
        UpdateShopItems();
    }

    //----------------------------------------------------
    void item_BuyPressedEvent(TokenShopCell itemCell)
    {
        // A gem cost greater than zero selects the direct gem purchase; zero or less opens the
        // detail popup for a store purchase.
        if (itemCell.tokenShopItemData.costGems>0)
        {
            // A short balance raises the not-enough-gems error, and nothing is sent to the server.
            if (GemData.Instance.Gems < itemCell.tokenShopItemData.costGems)
            {
                ErrorController.Instance.RaiseNotEnoughGemsError();
            }
            else
            {
                SoundManager.Instance.PlayButtonActivate();
                MakePurchase(itemCell.tokenShopItemData);
            }
        }
        else
        {
            // The popup is created, attached and given its cell before UpdateFields, because
            // UpdateFields reads TokenCell. It is pushed through its Animator only after that.
            GameObject tokenChoice = Instantiate(TokenDetailsPrefab) as GameObject;
            MenuManager.Instance.AttachNewMenu(tokenChoice);
            TokenDetailsMenuManager detailsManager = tokenChoice.GetComponent<TokenDetailsMenuManager>();
            detailsManager.TokenCell = itemCell;
            detailsManager.UpdateFields();
            MenuManager.Instance.PushMenu(detailsManager.GetComponent<Animator>());
        }
    }

    //----------------------------------------------------
    void OnDisable()
    {
        titleCurvedName.RemoveMenuName();
    }

    //----------------------------------------------------
    void MenuOpening()
    {
        titleCurvedName.SetDetailsName();
    }

    //----------------------------------------------------
    void UpdateShopItems()
    {
        // Items beyond the number of cells are dropped with an error log. For example, 8 items and
        // 6 cells fill only the first 6. With fewer items than cells, the extra cells keep
        // whatever they showed before.
        int count = TokenData.Instance.NumTokenShopItems;
        if (TokenData.Instance.NumTokenShopItems > tokenShopItems.Count)
        {
            Debug.LogError("There's too many items in the shop!");
            count = tokenShopItems.Count;
        }

        for (int i = 0; i < count; i++)
        {
            tokenShopItems[i].SetItem(TokenData.Instance.TokenDataAtIndex(i));
        }
    }

    //----------------------------------------------------
    void MakePurchase(TokenDataModel tokanData)
    {
        Debug.Log("Make Purchase: " + tokanData.itemId);
        // On success it plays the purchase sound and adds one keys reward per returned item id,
        // then consumes the item once. A failure is only logged, and the overlay is hidden in both
        // cases.
        AccountManager.PurchaseItemResponseDelegate response = delegate (List<string> itemIds,bool result)
        {
            MenuManager.Instance.HidePleaseWait();
            if (result)
            {
                foreach(string id in itemIds)
                {
                    LastPurchaseId = id;
                    MainMenuController.Instance.PlayPurchaseSound();
                    Debug.Log("MakePurchase success: " + tokanData.itemId);
                    KeysReward key_reward = new KeysReward();
                    key_reward.KeyData = tokanData;
                    RewardsController.Instance.AddKeysReward(key_reward);
                }
                ComnsumeItem(tokanData.itemId);
            }
            else
            {
                Debug.Log("MakePurchase error");
            }
        };

        MenuManager.Instance.ShowPleaseWait();
        // costGems is converted to an int for the server purchase call.
        AccountManager.Instance.PurchaseItem(tokanData.itemId, System.Convert.ToInt32(tokanData.costGems), response);
        // Started alongside the purchase request; it polls AccountManager.PurchaseResult every 0.1
        // seconds until the value is no longer zero.
        StartCoroutine(PurchaseCoroutine());   
    }

    //----------------------------------------------------
    void ComnsumeItem(string id)
    {
        Debug.Log("ComnsumeItem: " + id);
        AccountManager.ConsumeItemResponseDelegate response = delegate(string itemId, int remainingUses, bool result)
        {
            if (result)
            {
                Debug.Log("Consume was successful");
            }
            else
            {
                Debug.Log("Consume was unsuccessful");
            }
        };
        // Consumes one unit of the item; the outcome is only logged.
        AccountManager.Instance.ConsumeItem(id,1,response);
    }

    //----------------------------------------------------
    IEnumerator PurchaseCoroutine()
    {
        float waitAmount = 0f;

        while(AccountManager.PurchaseResult == 0)
        {
            waitAmount += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
    }

}
