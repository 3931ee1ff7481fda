/*
 * Shows a hero reward card: the localized hero name goes into three stacked text layers, and the
 * portrait is loaded from the HeroPortraits container by item name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroRewardScript : RewardScript
{
    public TMP_Text HeroNameShadow;
    public TMP_Text HeroNameBack;
    public TMP_Text HeroName;
    public Image HeroImage;

    public void BackPressed()
    {
        // Expects ShowReward to have run first, since Rewards is set there.
        Rewards.BackPressed();
    }

    public void ShowReward(DataModel.HeroDataModel hero, RewardsMenu rewards)
    {
        Rewards = rewards;
        HeroNameShadow.text = TextHelpers.LocalizedText(hero.nameKey);
        HeroNameBack.text = TextHelpers.LocalizedText(hero.nameKey);
        HeroName.text = TextHelpers.LocalizedText(hero.nameKey);
        Sprite image = ImageContainerManager.Instance.GetImageAsset("HeroPortraits", hero.itemName);
        HeroImage.sprite = image;
    }
}
