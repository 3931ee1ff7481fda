/*
 * Fills a spell reward popup. The spell name goes into three stacked text layers, and the icon is
 * looked up by that name in SpellIcons; BackPressed forwards to the owning menu.
 */
using TMPro;
using UnityEngine.UI;

public class SpellRewardScript : RewardScript
{

    public TMP_Text SpellNameShadow;
    public TMP_Text SpellNameBack;
    public TMP_Text SpellName;
    public Image SpellImage;

    public void BackPressed()
    {
        Rewards.BackPressed();
    }


    public void ShowReward(DataModel.SpellDataModel spell, RewardsMenu rewards)
    {
        Rewards = rewards;


        SpellNameShadow.text = spell.itemName;
        SpellNameBack.text = spell.itemName;
        SpellName.text = spell.itemName;
        var spellImage = ImageContainerManager.Instance.GetImageAsset("SpellIcons", spell.itemName);
        SpellImage.sprite = spellImage;

    }

}
