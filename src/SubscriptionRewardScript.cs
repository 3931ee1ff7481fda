/*
 * Fills a subscription reward popup. The gem or key icon is shown when rewardType matches the gems
 * or tokens id, next to the reward count and a localized days-left text whose "<x>" becomes
 * rewardDays; BackPressed forwards to the menu.
 */
using TMPro;
using UnityEngine;

public class SubscriptionRewardScript : RewardScript
{
    public TMP_Text RewardCountText;
    public TMP_Text DaysLeftText;
    public GameObject GemIconObject;
    public GameObject KeyIconObject;

    public void BackPressed()
    {
        Rewards.BackPressed();
    }


    public void ShowReward(SubscriptionsShopItemData item, RewardsMenu rewards)
    {
        Rewards = rewards;

        GemIconObject.SetActive(item.rewardType == AccountManager.GemsIdString);
        KeyIconObject.SetActive(item.rewardType == AccountManager.TokensIdString);

        RewardCountText.text = item.rewardCount.ToString();

        var text = TextHelpers.LocalizedText("[DAYS_LEFT_X]");
        text = text.Replace("<x>", item.rewardDays.ToString());
        DaysLeftText.text = text;
    }

}
