/*
 * Popup that shows a hero's name, description, image, home kingdom, ability and score bonus.
 * Callers set heroData and then call UpdateFields; with heroData null, every field keeps its
 * current content. CloseHeroDetails closes the popup through the base class.
 */
using UnityEngine;
using TMPro;
using DataModel;
using UnityEngine.UI;
using UnityEngine.Serialization;
using GameEnumerators;
using Facebook.Unity;
using PlayFab.ClientModels;

public class HeroDetailsMenuManager : MenuScreen
{
    public TextMeshProUGUI HeroName;
    public TextMeshProUGUI HeroDescription;
    public Image HeroImage;
    public TextMeshProUGUI HomeKingdomText;
    public TextMeshProUGUI AbilityTitle;
    public TextMeshProUGUI AbilityDescription;
    public TextMeshProUGUI HeroScoreBonus;
    public ImageAssetContainer ImageContainer;
    public HeroKingdomList HeroKingdoms;

    public HeroDataModel heroData { get; set; }

    private bool doExit = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void MenuOpening()
    {
    }

    void MenuClosing()
    {
    }

    private void OnDisable()
    {
    }


    public void UpdateFields()
    {
        if (heroData == null)
        {
            return;
        }

        HeroName.text = TextHelpers.LocalizedText(heroData.nameKey);
        HeroDescription.text = TextHelpers.LocalizedText(heroData.descriptionKey);

        // The image and the home kingdom are both looked up by itemName, not by a localization
        // key.
        Sprite crystalSprite = ImageContainer.GetImageAsset(heroData.itemName);
        HeroImage.sprite = crystalSprite;

        GameDefines.GameWorlds homeKingdom = HeroKingdoms.GetHeroWorld(heroData.itemName);
        HomeKingdomText.text = GameDefines.GetKingdomName(homeKingdom);
        AbilityTitle.text = TextHelpers.LocalizedText(heroData.abilityNameKey);
        AbilityDescription.text = TextHelpers.LocalizedText(heroData.abilityDescriptionKey);
        string text = LanguageTextController.Instance.Text("[REWARD]");
        // For score_bonus 15 this reads "+15% " followed by the localized [REWARD] text.
        HeroScoreBonus.text = "+" + heroData.score_bonus + "% " + text;
    }

    public void CloseHeroDetails()
    {
        MenuBaseCloseCurrentPopup();
    }
}
