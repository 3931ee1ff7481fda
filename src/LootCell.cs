/*
 * Shows one loot entry in a table view, as either a progress bar of collected tokens or an
 * unlocked marker. UpdateFields needs lootData set first, and it writes the locked state back into
 * that model object.
 */
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using TMPro;
using DataModel;

public class LootCell : TableViewCell
{
	public Image LootIcon;

	public TextMeshProUGUI LootNameBack;
	public TextMeshProUGUI LootName;
	public TextMeshProUGUI LootDescriptionText;
	public TextMeshProUGUI CompletedText;
	public StatBar CompletionBar;
	public GameObject CompletionObject;
	public GameObject UnlockedObject;

	public int lootId {get;set;}
	public LootDataModel lootData;
	float current = 0;
	float max = 10;

	// Update is called once per frame
	void Update () {

	}


    void OnDisable()
    {
        RemovingFromView();
    }

    public void UpdateFields()
    {
    	LootNameBack.text = TextHelpers.LocalizedText(lootData.nameKey);
    	LootName.text = TextHelpers.LocalizedText(lootData.nameKey);
    	LootDescriptionText.text = TextHelpers.LocalizedText(lootData.descriptionKey);
    	LootIcon.sprite = ImageContainerManager.Instance.GetImageAsset("LootIconsSmall", lootData.itemName);

		// Locked is recomputed from the tokens on each update, whatever it held before: 7
		// collected of 10 cost locks the entry, and 10 of 10 unlocks it.
		if(lootData.collectedTokens < lootData.costTokens)
            lootData.locked = true;
        else
            lootData.locked = false;

        if(lootData.locked)
        {
        	CompletionObject.SetActive(true);
			UnlockedObject.SetActive(false);

			max = lootData.costTokens;
			current = lootData.collectedTokens;
			// The bar gets Max before Current because StatBar clamps Current to the Max in effect
			// at that moment. For 7 of 10 this gives a 70% bar and the text "7/10".
			CompletionBar.Max = lootData.costTokens;
			CompletionBar.Current = lootData.collectedTokens;
			CompletedText.text = lootData.collectedTokens.ToString() + "/" + lootData.costTokens.ToString();
        }
        else
		{
			CompletionObject.SetActive(false);
			UnlockedObject.SetActive(true);
		}


    }

    public void RemovingFromView()
    {
    }
}
