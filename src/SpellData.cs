/*
 * Holds the spell catalog, the player's unlocked spell ids and the three equipped spellbook slots.
 * A catalog change rebuilds the spell list sorted by gem cost, and an inventory update adds owned
 * spell ids; both then recompute lock flags and the summed bonus and raise spellDataChangedEvent.
 * A spellbook change from account user data overwrites the slots and raises spellBookChangedEvent,
 * while local slot edits reach the server only through SaveSpellbookToServer.
 */
using DataModel;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpellBook
{
	public String Spell01;
	public String Spell02;
	public String Spell03;
}

public class SpellData : IGameData {
	public const int SpellSlotCount = 3;

	protected List<SpellDataModel> currentSpellData;		// curreent spell list for Twonk sof shop
	[HideInInspector]
	public static bool HasCatalogData = false;
	[HideInInspector]
	public static bool HasInventoryData = false;
	[HideInInspector]
	public List<String> SpellsUnlocked;
	[HideInInspector]
	public String[] SpellSlots = new String[SpellSlotCount];

    public static SpellData Instance { get; private set; }

    public delegate void SpellDataChangedDelegate();
    public event SpellDataChangedDelegate spellDataChangedEvent;
	public event Action spellBookChangedEvent;

	public uint SpellBonus {get;set;}

	public int NumSpellItems {
		get { return currentSpellData.Count; }
	}

	/// <summary>
	/// Only the first instance initialises state. "spell_01" starts unlocked and in slot 0, with
	/// slots 1 and 2 set to "none", which is the same layout SpellBookIsDefault tests for.
	/// </summary>
	public void Awake()
	{
		if (Instance == null) {
			// Store the instance of the script when the game is initialised
			Instance = this;
		} else if (Instance != this) {
			return;
		}

		SpellsUnlocked = new List<string>();
		SpellsUnlocked.Add ("spell_01");
		SpellSlots [0] = "spell_01";
		SpellSlots [1] = "none";
		SpellSlots [2] = "none";

		SpellBonus = 0;

		currentSpellData = new List<SpellDataModel> ();
	}

    /// <summary>
    /// Each handler is attached only if its source singleton exists when Start runs.
    /// </summary>
    public void Start()
    {
        if(CatalogData.Instance != null)
        {
            CatalogData.catalogDataChangedEvent += CatalogData_calalogDataChangedEvent;
        }
		if (AccountManager.Instance != null) {
			AccountManager.Instance.updatedUserInventory += Instance_updatedUserInventory;
		}
		if (AccountUserData.Instance != null)
		{
			AccountUserData.userSpellbookChanged += AccountUserData_userSpellbookChanged;
		}
    }

	public bool SpellBookIsDefault()
	{
		// Reads the spellbook held in AccountUserData, not SpellSlots, so unsaved local slot
		// changes do not affect the result.
		if (AccountUserData.Instance.UserSpellbook.Spell03 != "none") {
			return false;
		}
		if (AccountUserData.Instance.UserSpellbook.Spell02 != "none") {
			return false;
		}
		if (AccountUserData.Instance.UserSpellbook.Spell01 != "spell_01") {
			return false;
		}
		return true;
	}

	void AccountUserData_userSpellbookChanged ()
	{
		SpellSlots[0] = AccountUserData.Instance.UserSpellbook.Spell01;
		SpellSlots[1] = AccountUserData.Instance.UserSpellbook.Spell02;
		SpellSlots[2] = AccountUserData.Instance.UserSpellbook.Spell03;

		if (spellBookChangedEvent != null)
		{
			spellBookChangedEvent();
		}
	}

    void CatalogData_calalogDataChangedEvent()
    {
		currentSpellData.Clear();
		foreach (PlayFab.ClientModels.CatalogItem entry in CatalogData.Instance.CurrentCatalog)
		{
			if("spell_class".Equals(entry.ItemClass))
			{
				SpellDataModel spellData = new SpellDataModel(entry);
				currentSpellData.Add(spellData);
			}
		}

		currentSpellData.Sort(delegate(SpellDataModel x, SpellDataModel y) {
			return x.costGems.CompareTo(y.costGems);
		});

		UpdateUnlockedSpells ();

		HasCatalogData = true;

    }

	void Instance_updatedUserInventory (List<ItemInstance> accountInventory)
	{
		// Ids are only added, never removed, so the unlocked set grows over successive inventory
		// updates.
		foreach (ItemInstance item in accountInventory) 
		{
			if("spell_class".Equals(item.ItemClass))
			{
				if(!(SpellsUnlocked.Contains(item.ItemId)))
				{
					SpellsUnlocked.Add(item.ItemId);
				}
			}
		}
		UpdateUnlockedSpells ();
		HasInventoryData = true;
	}

	void UpdateUnlockedSpells()
	{
		// Resets SpellBonus and re-sums scoreBonus over catalog spells whose id is unlocked; e.g.
		// unlocked bonuses of 5 and 10 give 15. Lock flags are only cleared here, never set back.
		SpellBonus = 0;
		foreach (SpellDataModel spell in currentSpellData)
		{
			if(SpellsUnlocked.Contains(spell.itemId))
			{
				spell.locked = false;
				SpellBonus += spell.scoreBonus;
			}
		}

		if(spellDataChangedEvent != null)
		{
			spellDataChangedEvent();
		}
	}

	public SpellDataModel SpellDataAtIndex( int index )
    {
		if (index >= currentSpellData.Count)
		{
			throw new UnityException("index out of range: SpellDataAtIndex");
		}

		return currentSpellData[index];
    }

	public String GetSpellNameFromId (String Id)
	{
		foreach (SpellDataModel spell in currentSpellData) {
			if(spell.itemId == Id)
			{
				return spell.itemName;
			}
		}
		return string.Empty;
	}

	public SpellDataModel SpellDataFromName (String name)
	{
		foreach (SpellDataModel spell in currentSpellData) {
			if(spell.itemName == name)
			{
				return spell;
			}
		}
		return null;
	}

	
	public uint GetTotalSpellBonus()
	{
		uint totScoreBonus = 0;
		foreach (SpellDataModel spell in currentSpellData)
		{
			if(!spell.locked)
			{
				totScoreBonus += spell.scoreBonus;
			}
		}
		return totScoreBonus;
	}

	public float SpellChance()
	{
		return 0.1f;
	}

	//Used for reading back the default spellbook items (if no playfab)
	public String GetSpellFromList (int which)
	{
		// With no PlayFab account manager, indices 0 to 2 return fixed names. Otherwise the slot
		// id is looked up in the catalog, and indices of 3 or more use "spell_01".
		if (PlayFabAccountManager.Instance == null) {

			if (which == 0) {
				return "Zapulate";
			}
			if (which == 1) {
				return "Genoblast";
			}
			if (which == 2) {
				return "Ka-Boom";
			}
		}

		String spellName = "spell_01";
		if (which < 3) {
			spellName = SpellSlots[which];
		}
		return GetSpellNameFromId (spellName);
	}

	public String GetRandomSpellFromList()
	{
		// Picks uniformly among slots not set to "none": count them, draw which in [0, count),
		// then walk the slots decrementing which until it reaches 0. For example, {spell_01, none,
		// spell_03} gives a count of 2, and which = 1 skips spell_01 and returns spell_03's name.
		int validSpells = 0;
		for (int i = 0; i < SpellSlotCount; i++) {
			if(SpellSlots[i] != "none")
			{
				validSpells++;
			}
		}
		int which = UnityEngine.Random.Range (0, validSpells);
		for (int i = 0; i < SpellSlotCount; i++) {
			if(SpellSlots[i] != "none")
			{
				if(which == 0)
				{
					return GetSpellNameFromId(SpellSlots[i]);
				}
				else
				{
					which--;
				}
			}
		}
		// Reached when every slot is "none", since Random.Range(0, 0) returns 0 and no slot
		// matches.
		Debug.Log ("We made a booboo here.");
		return GetSpellNameFromId ("spell_01");
	}

	public void UpdateSelectedSpell(int index, String spellId)
	{
		// Only the upper bound is checked, and the change stays local until SaveSpellbookToServer.
		if (index >= SpellSlots.Length) {
			return;
		}
		SpellSlots [index] = spellId;
	}

	public void SaveSpellbookToServer()
	{
		for (int i = 0; i < SpellSlotCount; i++) {
			AccountUserData.Instance.ChangeSpellbookEntry(i, SpellSlots [i]);
		}
	}

    public void UpdateSpellData(Dictionary<string, string> loginResults)
    {

    }

    private void UpdateSpellItems(List<CatalogItem> catalog)
    {

    }
}
