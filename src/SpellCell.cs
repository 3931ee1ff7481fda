/*
 * Shows one spell in a table view as locked, unselected or selected, with its name in every listed
 * text, plus its icon, description and gem unlock cost. Selection state comes from the owning
 * SpellsMenu, which also receives select presses, so SpellsMenu and spellData must be set before
 * UpdateFields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using TMPro;
using DataModel;

public class SpellCell : TableViewCell
{
    public int spellId {get;set;}
    public Image SpellIcon;
    public List<TextMeshProUGUI> SpellNames;
    public TextMeshProUGUI SpellDescription;
    public SpellDataModel spellData;
    public GameObject LockedObject;
    public GameObject UnselectedObject;
    public GameObject SelectedObject;
    public TextMeshProUGUI UnlockCost;
    public Button UnlockButton;
    public Button SelectButton;
    public SpellsMenuManager SpellsMenu;

    public void UpdateFields()
    {
        foreach(TextMeshProUGUI nameText in SpellNames)
        {
            nameText.text = spellData.itemName;
        }

        SpellIcon.sprite = ImageContainerManager.Instance.GetImageAsset("SpellSmallIcons", spellData.itemName);
        SpellDescription.text = TextHelpers.LocalizedText(spellData.descriptionKey);
        UnlockCost.text = spellData.costGems.ToString();

        if(spellData.locked)
        {
            LockedObject.SetActive(true);
            UnselectedObject.SetActive(false);
            SelectedObject.SetActive(false);
        }else{
            LockedObject.SetActive(false);
            // While a slot is free, the cell shows as unselected without checking whether this
            // spell is selected. The selected check only runs once no slot is free.
            if(SpellsMenu.SlotIsAvailable())
            {
                UnselectedObject.SetActive(true);
                SelectedObject.SetActive(false);
            }else if(SpellsMenu.SpellIsSelected(spellData.itemId)){
                UnselectedObject.SetActive(false);
                SelectedObject.SetActive(true);
            }else{
                UnselectedObject.SetActive(true);
                SelectedObject.SetActive(false);
            }

            // Only unlocked cells turn off the cell's button sound, and only when such a component
            // exists.
            ButtonSoundScript soundScript = gameObject.GetComponent<ButtonSoundScript>();
            if(soundScript != null)
            {
                soundScript.SoundActive = false;
            }
        }
    }

    public void SelectPressed()
    {
        SpellsMenu.SpellSelectPressed(spellData.itemId);
    }

    /// <summary>
    /// Forwards to the same call as SelectPressed, with this spell's id.
    /// </summary>
    public void ReadyPressed()
    {
        SpellsMenu.SpellSelectPressed(spellData.itemId);
    }

}
