/*
 * Shows one boost offer and buys it either with gems or through the platform store. Both paths end
 * in the same chain. First a PurchaseBoost cloud script records the boost and passes any returned
 * boost data to BoostsData. Then one use of the item is consumed, and on success a boost reward is
 * queued. Coroutines drive the chain by polling, once per frame, flags that AccountManager
 * callbacks set. waitingPurchase blocks a second purchase until the chain reports back, and
 * UpdateFields must run before buying because every step reads itemData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;
using DataModel;
using GameEnumerators;


public class BoostDetailsMenuManager : MenuScreen
{
    public CellMenuName itemCurvedName;
    public TextMeshProUGUI DaysText;
    public TextMeshProUGUI RealCostText;

    // Icons
    public GameObject SevenDaysIcon;
    public GameObject ThirtyDaysIcon;

    // Data
    private BoostsShopItemData itemData;
    private bool doExit = false;
    /// <summary>
    /// True while a purchase is in flight. BuyButtonPressed returns early while it is set, and the
    /// response callbacks or the failure branches clear it.
    /// </summary>
    private bool waitingPurchase = false;
    private string currentPurchaseId;

    /// <summary>
    /// Checked every frame; when set, it closes this menu once and clears itself.
    /// </summary>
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
        itemCurvedName.RemoveMenuName();
    }

    public void UpdateFields(BoostsShopItemData data)
    {
        this.itemData = data;

        // Update Icons
        SevenDaysIcon.SetActive(itemData.timeDays == 7);
        ThirtyDaysIcon.SetActive(itemData.timeDays == 30);

        SetPrice();
        SetReward();
        itemCurvedName.SetDetailsName();
    }

    private void SetPrice()
    {
        // Gem-priced items show, for example, "G 50" for costGems 50. Items without a gem cost
        // take their price text from the store through PurchaseManager.
        if (itemData.costGems > 0)
        {
            RealCostText.text = "G " + itemData.costGems;
        }
        else
        {
            string priceString =
                PurchaseManager.Instance.GetPriceString(itemData.itemId);
            RealCostText.text = priceString;
        }
    }

    private void SetReward()
    {
        string daysText = TextHelpers.LocalizedText("[FOR_X_DAYS]");
        // The <x> placeholder in the localized template is replaced with the day count, for
        // example 30.
        daysText = daysText.Replace("<x>", itemData.timeDays.ToString());

        DaysText.text = daysText;
    }

    public void BuyButtonPressed()
    {
        if (waitingPurchase)
            return;

        waitingPurchase = true;
        
        // Completion for the gem path. It clears the in-flight flag and adds the reward only when
        // the whole chain succeeded.
        System.Action<bool> response = (bool result) =>
        {
            waitingPurchase = false;
            if (result)
            {
                AddReward();
            }
            Debug.Log("Done!");

            return;
        };
        if (itemData.costGems > 0)
        {
            // The gem balance is checked locally before anything is sent. When it is too low, the
            // flag is reset and a not-enough-gems error is shown.
            if (GemData.Instance.Gems < itemData.costGems)
            {
                waitingPurchase = false;
                ErrorController.Instance.RaiseNotEnoughGemsError();
                return;
            }
            StartCoroutine(PurchaseWithGemsCoroutine(response));
        }
        else
        {
            // Store path. The handler subscribes before PurchaseItem starts and unsubscribes
            // itself on the first result it receives.
            MenuManager.Instance.ShowPleaseWait();
            PurchaseManager.Instance.purchaseItemResultEvent +=
                PurchaseManager_purchaseItemResult;
            PurchaseManager.Instance.PurchaseItem(itemData.itemId);
        }
    }

    /// <summary>
    /// Store-path chain after payment. It runs the PurchaseBoost cloud script and waits until the
    /// callback sets csSave or error, stopping with response(false) on error. It then consumes one
    /// use and waits again. The overlay is hidden on every exit, and response receives whether the
    /// consume succeeded.
    /// </summary>
    private IEnumerator RunCloudscriptAndConsume(System.Action<bool> response)
    {
        bool error = false;

        bool csSave = false;
        AccountManager.CloudScriptResponseDelegate csResponse =
            (Dictionary<string, string> data, bool result) =>
        {
            if (result)
            {
                csSave = true;
                // The payload reaches BoostsData only when the result holds the boosts key. A
                // success without that key still goes on to the consume step.
                if (data.ContainsKey(BoostsData.kShopBoostsDataKey))
                {
                    BoostsData.Instance.BoostItemWasPurchased(
                        data[BoostsData.kShopBoostsDataKey]);

                }
            }
            else
            {
                error = true;
            }
            return;
        };

        AccountManager.Instance.RunCloudScript
            ("PurchaseBoost", GetData(itemData.itemId), csResponse);

        // Yields one frame at a time. If neither callback ever sets its flag, the coroutine keeps
        // waiting.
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

        bool consumed = false;

        AccountManager.ConsumeItemResponseDelegate consumeResponse =
            (string itemId, int remainingUses, bool result) =>
        {
            if (result)
            {
                consumed = true;
            }
            else
            {
                error = true;
            }
            return;
        };

        AccountManager.Instance.ConsumeItem(itemData.itemId, 1, consumeResponse);

        while (!consumed && !error)
        {
            yield return null;
        }

        MenuManager.Instance.HidePleaseWait();

        response(consumed);
    }

    /// <summary>
    /// Gem-path chain. It first spends the gems through AccountManager.PurchaseItem and stops with
    /// response(false) if that fails. It then runs the same cloud script and consume steps as
    /// RunCloudscriptAndConsume.
    /// </summary>
    IEnumerator PurchaseWithGemsCoroutine(System.Action<bool> response)
    {
        waitingPurchase = true;
        bool error = false;

        bool purchase = false;
        AccountManager.PurchaseItemResponseDelegate purchaseResponse =
            (List<string> itemIds, bool result) =>
        {
            if (result)
            {
                purchase = true;
            }
            else
            {
                error = true;
            }
            return;
        };

        MenuManager.Instance.ShowPleaseWait();

        AccountManager.Instance.PurchaseItem(itemData.itemId,
            System.Convert.ToInt32(itemData.costGems), purchaseResponse);

        while (!purchase && !error)
        {
            yield return null;
        }

        if (error)
        {
            MenuManager.Instance.HidePleaseWait();
            response(false);
            yield break;
        }

        bool csSave = false;
        AccountManager.CloudScriptResponseDelegate csResponse =
            (Dictionary<string, string> data, bool result) =>
        {
            if (result)
            {
                csSave = true;
                if (data.ContainsKey(BoostsData.kShopBoostsDataKey))
                {
                    BoostsData.Instance.BoostItemWasPurchased(
                        data[BoostsData.kShopBoostsDataKey]);

                }
            }
            else
            {
                error = true;
            }
            return;
        };

        AccountManager.Instance.RunCloudScript
            ("PurchaseBoost", GetData(itemData.itemId), csResponse);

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

        bool consumed = false;

        AccountManager.ConsumeItemResponseDelegate consumeResponse =
            (string itemId, int remainingUses, bool result) =>
        {
            if (result)
            {
                consumed = true;
            }
            else
            {
                error = true;
            }
            return;
        };

        AccountManager.Instance.ConsumeItem(itemData.itemId, 1, consumeResponse);

        while (!consumed && !error)
        {
            yield return null;
        }

        MenuManager.Instance.HidePleaseWait();
        // The read-only data refresh is requested with no callback, so response is called without
        // waiting for it.
        AccountManager.Instance.GetUserReadOnlyData(null);

        response(consumed);
    }

    /// <summary>
    /// Store result handler. It unsubscribes first, so results from later purchases do not reach
    /// this screen. On success it plays the purchase sound and starts the cloud script chain,
    /// leaving the overlay up. On failure it clears the flag and hides the overlay.
    /// </summary>
    void PurchaseManager_purchaseItemResult(bool result, string infoString)
    {
        PurchaseManager.Instance.purchaseItemResultEvent -=
            PurchaseManager_purchaseItemResult;

        System.Action<bool> response = (bool crResult) =>
        {
            waitingPurchase = false;
            if (crResult)
            {
                AddReward();
            }
            Debug.Log("Done!");

            return;
        };

        if (result == true)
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

    void AddReward()
    {
        RewardsController.Instance.AddBoostReward(new BoostReward{Boost = itemData});
    }

    /// <summary>
    /// Builds the argument sent with PurchaseBoost: the item id plus the local and UTC times as
    /// strings from DateTime.ToString.
    /// </summary>
    SubBoostPurchaseItemData GetData(string itemId)
    {
        SubBoostPurchaseItemData value = new SubBoostPurchaseItemData()
        {
            itemId = itemId,
            localTime = System.DateTime.Now.ToString(),
            UtcTime = System.DateTime.UtcNow.ToString()
        };

        return value;
    }



}
