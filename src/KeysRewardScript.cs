/*
 * Shows a keys reward popup, either from a token item's own image and value or from the base
 * sprite with a plain count and multiplier.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KeysRewardScript : RewardScript
{
    public Sprite BaseSprite;
    public Image KeyImage;
    public TMP_Text CountText;
    public TMP_Text BoostText;

    public void BackPressed()
    {
        Rewards.BackPressed();
    }

    public void ShowReward(DataModel.TokenDataModel keyData, RewardsMenu rewards)
    {
        Rewards = rewards;

        var keyImage = ImageContainerManager.Instance.GetImageAsset("LargeTokenShop", keyData.itemName);
        // valueTokens is converted to an int for the "x" count label.
        var count = System.Convert.ToInt32(keyData.valueTokens);
        CountText.text = "x" + count;
        KeyImage.sprite = keyImage;
        BoostText.gameObject.SetActive(false);
    }

    public void ShowReward(int count, int multiplier, RewardsMenu rewards)
    {
        Rewards = rewards;
        KeyImage.sprite = BaseSprite;
        CountText.text = "x" + count;

        // A multiplier of 0 or 1 hides the boost label; a multiplier of 3 sets it to the localized
        // "[BOOST]" text followed by " x3".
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
