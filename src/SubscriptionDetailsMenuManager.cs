/*
 * Shows one subscription offer and buys it, either with gems or through the store's real-money
 * purchase. UpdateFields must be called first: it stores the item that every other method reads
 * and fills in the price and reward displays. The gem path buys the item through the account
 * manager, runs the PurchaseSubscription cloud script and consumes one unit of the item. The store
 * path waits for the purchase result event and then runs the same cloud-script and consume steps.
 * A subscription reward is granted only if every step succeeds. The waitingPurchase flag blocks
 * overlapping purchases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DataModel;
using CustomLitJson;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

public class SubscriptionDetailsMenuManager : MenuScreen
{
    public CellMenuName itemCurvedName;
    public TextMeshProUGUI RewardCount;
    public GameObject GemsIcon;
    public GameObject KeysIcon;
    public GameObject GemsRewardIcon;
    public GameObject KeysRewardIcon;
    public TextMeshProUGUI DayCountText;
    public TextMeshProUGUI RealCostText;

    /// <summary>
    /// Set only by UpdateFields; every price, reward and purchase method dereferences it.
    /// </summary>
    SubscriptionsShopItemData itemData;
    /// <summary>
    /// When set, Update closes the current menu on the next frame and then clears the flag.
    /// </summary>
    bool doExit = false;
    /// <summary>
    /// True from the buy tap until the response delegate or the failure branch clears it; while
    /// set, further taps are ignored.
    /// </summary>
    bool waitingPurchase = false;
    string currentPurchaseId;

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
    public void UpdateFields(SubscriptionsShopItemData data)
    {
        itemData = data;
        itemCurvedName.SetDetailsName();
        SetPrice();
        SetReward();
    }

    //----------------------------------------------------
    void SetReward()
    {
        RewardCount.text = itemData.rewardCount.ToString();
        // Any reward type other than the gems id string is shown as keys. The reward icons follow
        // the same choice as the main icons.
        if (itemData.rewardType == AccountManager.GemsIdString)
        {
            GemsIcon.SetActive(true);
            KeysIcon.SetActive(false);
            GemsRewardIcon.SetActive(true);
            KeysRewardIcon.SetActive(false);
        }
        else
        {
            GemsIcon.SetActive(false);
            KeysIcon.SetActive(true);
            GemsRewardIcon.SetActive(false);
            KeysRewardIcon.SetActive(true);
        }
        string daysText = TextHelpers.LocalizedText("[FOR_X_DAYS]");
        // The localized template has its <x> marker replaced by the day count; for example,
        // rewardDays 30 puts "30" where <x> was.
        daysText = daysText.Replace("<x>", itemData.rewardDays.ToString());
        DayCountText.text = daysText;
    }

    //----------------------------------------------------
    void SetPrice()
    {
        // A positive gem cost shows as "G " followed by the number, for example "G 50". Zero or
        // less falls back to the store's localized price for the item id.
        if (itemData.costGems>0)
        {
            RealCostText.text = "G " + itemData.costGems;
        }
        else
        {
            string priceText = PurchaseManager.Instance.GetPriceString(itemData.itemId);
            RealCostText.text = priceText;
        }
    }

    //----------------------------------------------------
    public void BuyButtonPressed()
    {
        if (waitingPurchase)
        {
            return;
        }
        // The flag is set before the payment path is chosen. Every exit that does not wait for a
        // reply clears it again.
        waitingPurchase = true;

        // Shared completion for the gem path. It clears the in-flight flag and grants the
        // subscription reward only when the whole chain succeeded.
        System.Action<bool> response = delegate (bool result)
        {
            waitingPurchase = false;
            if (result)
            {
                AddReward();
            }
            Debug.Log("Done!");

        };
        // The gem balance is checked on the client before any server call is made.
        if (itemData.costGems > 0)
        {
            // Not enough gems raises the error and ends the purchase, so a later tap can buy.
            if (GemData.Instance.Gems < itemData.costGems)
            {
                waitingPurchase = false;
                ErrorController.Instance.RaiseNotEnoughGemsError();
            }
            else
            {
                StartCoroutine(PurchaseWithGemsCoroutine(response));
            }
        }
        else
        {
            waitingPurchase = true;
            MenuManager.Instance.ShowPleaseWait();
            // Subscribes just before purchasing; the handler unsubscribes itself on its first
            // call, so repeated purchases do not stack handlers.
            PurchaseManager.Instance.purchaseItemResultEvent += PurchaseManager_purchaseItemResult;
            PurchaseManager.Instance.PurchaseItem(itemData.itemId);
        }
    }

    //----------------------------------------------------
    private void PurchaseManager_purchaseItemResult(bool result,string infoString)
    {
        // Unsubscribing first means only one result is handled per purchase request.
        PurchaseManager.Instance.purchaseItemResultEvent -= PurchaseManager_purchaseItemResult;

        System.Action<bool> response = delegate (bool crResult)
        {
            waitingPurchase = false; 
            if (crResult)
            {
                AddReward();
            }
            Debug.Log("Done!");
        };

        // A successful store purchase keeps the please-wait overlay up through the cloud-script
        // and consume steps. A failure hides it here and clears the flag with no reward.
        if (result)
        {
            MainMenuController.Instance.PlayPurchaseSound();
            StartCoroutine(RunCloudscriptAndConsume(response));
        }
        else
        {
            waitingPurchase = false; 
            MenuManager.Instance.HidePleaseWait();
        }
    }

    //----------------------------------------------------
    IEnumerator RunCloudscriptAndConsume(System.Action<bool> response)
    {
        // error is shared by both waits, so a failure in either step ends the coroutine with a
        // false response.
        bool error = false;
        bool csSave = false;
        AccountManager.CloudScriptResponseDelegate csResponse = delegate(Dictionary<string, string> data,bool result)
        {
            if (result)
            {
                csSave = true;
            }
            else
            {
                error = true;
            }
        };

        AccountManager.Instance.RunCloudScript("PurchaseSubscription", GetData(itemData.itemId), csResponse);

        // Polls once per frame until the cloud script either succeeds or fails; the returned data
        // dictionary is ignored.
        while (!csSave && !error)
        {
            yield return null;
        }

        if (error)
        {
            MenuManager.Instance.HidePleaseWait();
            response(false);
            yield break;
        }

        // Consumes one unit of the purchased item after the cloud script has recorded the
        // subscription.
        bool consumed = false;
        AccountManager.ConsumeItemResponseDelegate consumeResponse = delegate (string itemId, int remainingUses, bool result)
        {
            if (result)
            {
                consumed = true;
            }
            else
            {
                error = true;
            }
        };

        AccountManager.Instance.ConsumeItem(itemData.itemId,1,consumeResponse);

        while (!consumed && !error)
        {
            yield return null;
        }

        MenuManager.Instance.HidePleaseWait();
        // Reports the consume outcome as the overall result, so a failed consume denies the reward
        // even though the earlier steps succeeded.
        response(consumed);
    }

    //----------------------------------------------------
    IEnumerator PurchaseWithGemsCoroutine(System.Action<bool> response)
    {
        bool error = false;
        //  First lets purchase the item
        bool purchase = false;
        // The list of purchased ids is ignored; only the success flag decides whether to continue.
        AccountManager.PurchaseItemResponseDelegate purchaseResponse = delegate (List<string> itemIds, bool result)
        {
            if (result)
            {
                purchase = true;
            }
            else
            {
                error = true;
            }
        };

        MenuManager.Instance.ShowPleaseWait();
        
        // costGems is converted to an int for the purchase call; the client-side balance check in
        // BuyButtonPressed has already passed at this point.
        AccountManager.Instance.PurchaseItem(itemData.itemId, System.Convert.ToInt32(itemData.costGems), purchaseResponse);

        while(!purchase && !error)
        {
            yield return null;
        }
        //now let's grant it
        if (error)
        {
            MenuManager.Instance.HidePleaseWait();
            response(false);
            yield break;
        }

        bool csSave = false;
        AccountManager.CloudScriptResponseDelegate csResponse = delegate (Dictionary<string, string> data, bool result)
        {
            if (result)
            {
                csSave = true;
            }
            else
            {
                error = true;
            }
        };

        // Runs the same cloud-script and consume steps as RunCloudscriptAndConsume, after the gem
        // purchase.
        AccountManager.Instance.RunCloudScript("PurchaseSubscription", GetData(itemData.itemId), csResponse);

        while (!csSave && !error)
        {
            yield return null;
        }

        if (error)
        {
            MenuManager.Instance.HidePleaseWait();
            response(false);
            yield break;
        }

        //Now Let's consume it
        bool consumed = false;
        AccountManager.ConsumeItemResponseDelegate consumeResponse = delegate (string itemId, int remainingUses, bool result)
        {
            if (result)
            {
                consumed = true;
            }
            else
            {
                error = true;
            }
        };

        AccountManager.Instance.ConsumeItem(itemData.itemId, 1, consumeResponse);
        while (!consumed && !error)
        {
            yield return null;
        }
        MenuManager.Instance.HidePleaseWait();

        // Every exit from this coroutine hides the please-wait overlay before calling response.
        response(consumed);
    }

    //----------------------------------------------------
    void AddReward()
    {
        // The reward wraps the whole item data, so the rewards controller sees the type, count and
        // day values shown on this screen.
        SubscriptionReward subReward = new SubscriptionReward();
        subReward.Subscription = itemData;
        RewardsController.Instance.AddSubscriptionReward(subReward);
    }

    //----------------------------------------------------
    SubBoostPurchaseItemData GetData(string itemId)
    {
        SubBoostPurchaseItemData cData = new SubBoostPurchaseItemData();
        cData.itemId = itemId;
        // Both timestamps are formatted with DateTime.ToString, which uses the current culture's
        // format.
        cData.localTime = System.DateTime.Now.ToString();
        cData.UtcTime = System.DateTime.UtcNow.ToString();
        return cData;
    }
}
