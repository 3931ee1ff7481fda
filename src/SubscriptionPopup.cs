/*
 * Popup offering a subscription reward of gems or keys along with its remaining days.
 * SetSubscription picks which reward object is visible and fills the texts. ClaimPressed starts a
 * coroutine that shows a brief wait screen, queues the reward with RewardsController, and closes
 * the popup once that controller has no rewards left.
 */
using UnityEngine;
using TMPro;

public class SubscriptionPopup : MenuScreen
{
    public TextMeshProUGUI RewardCount;
    public TextMeshProUGUI DaysLeftText;

    public CellMenuName titleCurvedName;

    public GameObject GemRewardObject;
    public GameObject KeyRewardObject;
    
    SubscriptionRewardData subReward;
    
    void Start()
    {

    }

    void OnDisable()
    {
        titleCurvedName.RemoveMenuName();
    }

    private void MenuOpening()
    {
        titleCurvedName.SetDetailsName();
    }

    public void SetSubscription(SubscriptionRewardData sub)
    {
        subReward = sub;
        // Any type other than the gems id is shown as keys.
        if (subReward.Type == AccountManager.GemsIdString)
        {
            SetGems(subReward.Count, subReward.RemainingDays);
        }
        else
        {
            SetKeys(subReward.Count, subReward.RemainingDays);
        }
    }

    void SetGems(int count, int days)
    {
        SetValues(count, days);
        GemRewardObject.SetActive(true);
        KeyRewardObject.SetActive(false);
    }

    void SetKeys(int count, int days)
    {
        SetValues(count, days);
        GemRewardObject.SetActive(false);
        KeyRewardObject.SetActive(true);
    }

    void SetValues(int count, int days)
    {
        RewardCount.text = count.ToString();
        string timeDays = TextHelpers.LocalizedText("[DAYS_LEFT_X]");
        timeDays = timeDays.Replace("<x>", days.ToString());
        DaysLeftText.text = timeDays;
    }

    bool isClaiming = false;
    public void ClaimPressed()
    {
        // The flag is not reset here, so one popup instance starts the claim at most once, even on
        // repeated taps.
        if (isClaiming)
        {
            return;
        }
        isClaiming = true;
        StartCoroutine(SubscriptionRewardCoroutine());
    }

    System.Collections.IEnumerator SubscriptionRewardCoroutine()
    {
        // Holds the wait screen for half a second, then pauses 0.1 s after hiding it before
        // queuing the reward.
        MenuManager.Instance.ShowPleaseWait();
        yield return new WaitForSeconds(0.5f);
        MenuManager.Instance.HidePleaseWait();
        yield return new WaitForSeconds(0.1f);

        if (subReward.Type == AccountManager.GemsIdString)
        {
            GemsReward reward = new GemsReward();
            reward.GemData = null;
            reward.Count = subReward.Count;
            RewardsController.Instance.AddGemsReward(reward);
            // Gems are also credited through GemData here; the keys path only queues the reward.
            GemData.Instance.ClaimSubscriptionReward(subReward.Count);
        }
        else
        {
            KeysReward reward = new KeysReward();
            reward.KeyData = null;
            reward.Count = subReward.Count;
            RewardsController.Instance.AddKeysReward(reward);
        }

        // Waits a frame at a time until RewardsController reports no rewards pending.
        while (RewardsController.Instance.HasRewards)
        {
            yield return null;
        }

        MenuBaseCloseCurrentPopup();
    }
}
