/*
 * Shows a boost reward card by filling the localized days-left template, and passes the back
 * button on to the owning RewardsMenu.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class BoostRewardScript : RewardScript
{
    public TMP_Text DaysLeftText;

    public void BackPressed()
    {
        Rewards.BackPressed();
    }

    public void ShowReward(BoostsShopItemData item, RewardsMenu rewards)
    {
        Rewards = rewards;
        string daysLeft = TextHelpers.LocalizedText("[DAYS_LEFT_X]");
        // The template's "<x>" marker becomes the day count, so a seven-day boost shows 7 there.
        daysLeft = daysLeft.Replace("<x>", item.timeDays.ToString());
        DaysLeftText.text = daysLeft;
    }
}
