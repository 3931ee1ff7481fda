/*
 * Shows the seven-day login reward track and claims the day's gem reward. Start fills seven
 * entries from a title-data JSON table keyed Level1 to Level7, and marks progress with the login
 * streak capped at 7. Claiming queues a gems reward with RewardsController, tells GemData of the
 * claim, waits until no rewards are pending, then closes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;


public class LoginReward
{
    public int MinStreak;
    public int Reward;
}
public class DailyLoginPopup : MenuScreen
{
    public TMPro.TextMeshProUGUI RewardCount;
    public CellMenuName titleCurvedName;
    public TMPro.TextMeshProUGUI DayCountText;
    public List<DailyLoginRewardEntry> RewardList;
    Dictionary<string, LoginReward> rewardData;

    bool isClaiming = false;

    void Start()
    {
        RewardCount.text = "x" + RewardsData.Instance.DailyGemRewards.Count;
        // A streak of 10 shows as day 7, so every entry counts as reached.
        int dayCount = AccountUserData.Instance.dailyLoginStreak > 7 ? 7 : AccountUserData.Instance.dailyLoginStreak;

        DayCountText.text = TextHelpers.LocalizedText("[DAY]") + " " + dayCount.ToString();

        string dailyLoginRewardData = TitleData.Instance.GetValueAsString("DailyLoginRewardTable", string.Empty);
        rewardData = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, LoginReward>>(dailyLoginRewardData);

        // Needs at least seven RewardList entries and the keys Level1 through Level7 in the table;
        // entry i-1 gets day i.
        for (int i = 1; i < 8; i++)
        {
            DailyLoginRewardEntry entry = RewardList[i - 1];
            string key = ("Level" + i.ToString());
            LoginReward reward = rewardData[key];

            entry.SetEntry(reward.Reward, i, dayCount);

        }
    }

    void OnDisable()
    {
        titleCurvedName.RemoveMenuName();
    }

    void MenuOpening()
    {
        titleCurvedName.SetDetailsName();
    }

    public void ClaimPressed()
    {
        // Ignores repeat taps. The flag is never cleared because the popup closes at the end of
        // the claim.
        if (isClaiming)
        {
            return;
        }
        isClaiming = true;

        // Count and multiplier are read into the coroutine arguments before DailyGemRewards is
        // cleared on the next line.
        StartCoroutine(DailyLoginRewardCoroutine(RewardsData.Instance.DailyGemRewards.Count, RewardsData.Instance.DailyGemRewards.Multiplier));

        RewardsData.Instance.DailyGemRewards = null;
    }

    IEnumerator DailyLoginRewardCoroutine(int reward, int multiplier)
    {
        MenuManager.Instance.ShowPleaseWait();

        yield return new WaitForSeconds(0.5f);

        MenuManager.Instance.HidePleaseWait();

        GemsReward gemsReward = new GemsReward();
        gemsReward.GemData = null;
        gemsReward.Count = reward;
        gemsReward.Multiplier = multiplier;
        RewardsController.Instance.AddGemsReward(gemsReward);

        yield return new WaitForSeconds(0.1f);

        GemData.Instance.ClaimDailyLoginReward(reward);

        while (RewardsController.Instance.HasRewards)
        {
            yield return null;
        }

        MenuBaseCloseCurrentPopup();
    }
}
