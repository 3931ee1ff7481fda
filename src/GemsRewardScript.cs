/*
 * Fills a gem reward card in one of two ways: from a gem shop item, using its own image and
 * amount, or from a plain count with an optional boost label.
 */
using System;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GemsRewardScript : RewardScript
{
    public Sprite BaseSprite;
    public Image KeyImage;
    public TMP_Text CountText;
    public TMP_Text BoostText;

    public void BackPressed()
    {
        if (Rewards != null)
        {
            Rewards.BackPressed();
        }
    }

    public void ShowReward(DataModel.GemShopItemData gemData, RewardsMenu rewards)
    {
        Rewards = rewards;
        // The image is looked up in the GemShop container under the item's name.
        Sprite sprite = ImageContainerManager.Instance.GetImageAsset("GemShop", gemData.itemName);
        int intCount = Convert.ToInt32(gemData.valueGems);
        CountText.text = "x" + intCount;
        KeyImage.sprite = sprite;
        BoostText.gameObject.SetActive(false);
    }

    public void ShowReward(int count, int multiplier, RewardsMenu rewards)
    {
        Rewards = rewards;
        KeyImage.sprite = BaseSprite;
        CountText.text = "x" + count;
        if (BoostText != null)
        {
            // Multipliers below 2 hide the label; a multiplier of 3 shows the localized boost word
            // followed by " x3".
            if (multiplier < 2)
            {
                BoostText.gameObject.SetActive(false);
            }
            else
            {
                BoostText.text = TextHelpers.LocalizedText("[BOOST]") + " x" + multiplier;
            }
        }
    }
}
