/*
 * Shows one hero in a table view, switching between an unlocked group (description and score
 * bonus) and a locked group (unlock cost). UpdateFields reads heroData, so heroData must be
 * assigned first; disabling the cell clears both menu-name labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using TMPro;
using DataModel;

public class HeroCell : TableViewCell
{
	public Image HeroIcon;
	public HeroCellTableViewBackImage PanelImage;

	public int heroId {get;set;}
	public TextMeshProUGUI HeroName;

	//Unlocked
	public GameObject UnlockedContainerObject;
	public CellMenuName HeroMenuName;
	public TextMeshProUGUI HeroDescription;
	public TextMeshProUGUI HeroBonusValue;
    public HeroDataModel heroData;
	public bool selected {get;set;}

	//Locked
	public GameObject LockedContainerObject;
	public CellMenuName LockedMenuName;
	public TextMeshProUGUI unlockCost;
	public Button UnlockButton;

    /// <summary>
    /// Unity calls this when the cell is deactivated, so both name labels are removed whenever the
    /// cell leaves view.
    /// </summary>
    void OnDisable()
    {
        RemovingFromView();
    }

    public void UpdateFields()
    {
        HeroName.text = heroData.itemName;

        HeroMenuName.thisName = heroData.itemName;
        LockedMenuName.thisName = heroData.itemName;
    	HeroIcon.sprite = ImageContainerManager.Instance.GetImageAsset("HeroIcons", heroData.itemName);

        HeroDescription.text = TextHelpers.LocalizedText(heroData.descriptionKey);
        // A score_bonus of 15 renders as "Score Bonus +15%".
        HeroBonusValue.text = "Score Bonus +" + heroData.score_bonus.ToString() + "%";
        
        unlockCost.text = heroData.costVirtual.ToString();

        // A locked hero shows the locked group with its unlock button, any other the unlocked group.
        UnlockedContainerObject.SetActive(!heroData.locked);
        LockedContainerObject.SetActive(heroData.locked);
    }

    public void RemovingFromView()
    {
        HeroMenuName.RemoveMenuName();
        LockedMenuName.RemoveMenuName();
    }
}
