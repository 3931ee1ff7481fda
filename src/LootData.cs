using UnityEngine;
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using DataModel;

/// ItemData disc key, giving the amount
[System.Serializable]
public class SingleLootObject {
	public string 		LootId;
	public int 			Count;
}

/// Container class to hold all the users loot items.
/// Each player will have a different amount of loot unlocked, and a different amount of tokens remaining.
public class LootData : IGameData {

	public delegate void LootDataChangedDelegate();

	public event LootDataChangedDelegate lootDataChangedEvent;

	/// <summary>
	/// Ids are not in name order, for example the Woodmans Axe is loot_04 and the Big Choppa is
	/// loot_03.
	/// </summary>
	public const string kLuteOfLoot = "loot_01";
	public const string kUrbanUnguent = "loot_02";
	public const string kWoodmansAxe = "loot_04";
	public const string kBigChoppa = "loot_03";
	public const string kDragonDouser = "loot_05";
	public const string kComboCrusher = "loot_06";
	public const string kBoneStripper = "loot_07";
	public const string kWoodyWand = "loot_08";
	public const string kLuckyLibram = "loot_09";
	public const string kLampOfLove = "loot_10";
	public const string kTreasureMagnet = "loot_11";
	public const string kSlimeRemover = "loot_12";
	public const string kStonePick = "loot_13";
	public const string kPowerTome = "loot_14";
	public const string kPowerPotion = "loot_15";
	public const string kPhilosophersStone = "loot_16";

	/// Current active loot items in the game as part of the catalog
	protected List<LootDataModel> currentLootData;
	
	/// A list of all the items the user has to choose from
	[HideInInspector]
	public List<string> LootUnlocked;
	
	/// A dictionary of all the items the user has to choose from as keys with thier token count.
	private Dictionary<string, int> tokenCount;

	/// If we ever get the current items form inventory. If we havnt, all items are locked.
	[HideInInspector]
	public static bool HasCatalogData = false;
	[HideInInspector]
	public static bool HasInventoryData = false;
	
	/// Set up instance and add to the gamedata
	public static LootData Instance { get; private set; }
	
	public void Awake() {
		
		/// Setup instance
		if (Instance == null) {
			Instance = this;
		}
		else if (Instance != this) {
			/// If instance already exists, then do NOT destroy, as we need to keep this instance for all our tests, and activitaes
			return;
		}

		this.LootUnlocked = new List<string>();
		this.currentLootData = new List<LootDataModel>();
		this.tokenCount = new Dictionary<string, int>();
	}

	public void Start() {
		/// When we eventually get a new catalog, we need to be aware of the change.
		/// We need to create our data model list
		if ( CatalogData.Instance != null ) {
			CatalogData.catalogDataChangedEvent += CatalogData_calalogDataChangedEvent;
		}
		
		/// When we eventually get a new inventory, we need to be aware of which items the user has
		if ( AccountManager.Instance != null ) {
			AccountManager.Instance.updatedUserInventory += Instance_updatedUserInventory;
		}

		/// When the user tokens have changed we need to update our loot data tiems
		if ( AccountUserData.Instance != null ) {
			AccountUserData.userLootDataChanged += AccountUserData_userLootDataChanged;
		}
	}

	/// The number of loot items this user currently has
	public int NumLootItems {
		get {
			return this.currentLootData.Count;
		}
	}

	public bool HasOpenedLootKeys() {

		// User has some items unlocked. needs to be query from server
		if (LootUnlocked.Count > 0) {
			return true;
		}
		
		// Unsigned sum of collected tokens; the player has "opened" loot if anything is unlocked
		// or any token is held.
		var total = 0u;
		
		foreach (var lootItem in this.currentLootData) {
			total += lootItem.collectedTokens;
		}

		return total != 0;
	}

	// We have unlocked a new item this game- from before can be unlocked
	public void LootWasUnlockedInGame(string lootId) {
		
		if ( this.LootUnlocked.Contains( lootId ) ) {
			return;
		}
		
		this.LootUnlocked.Add( lootId );
	}
	
	/// Called when the user updated there current loot ( token values )
	private void AccountUserData_userLootDataChanged() {

		// Each key is a loot id mapping to an object with a Count, for example {"loot_01":
		// {"LootId": "loot_01", "Count": 3}}.
		var lootDataValues = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, SingleLootObject>>(AccountUserData.Instance.UserDataLootData);

		var lootValue = lootDataValues.Keys;

		/// Set all new loot values
		foreach ( var key in lootValue ) {

			var lootValueObject = lootDataValues[ key ];

			// Counts are overwritten, not added to, and ids missing from the new data keep their
			// old count.
			if ( this.tokenCount.ContainsKey( key ) ) {
				this.tokenCount[ key ] = lootValueObject.Count;
			}
			else {
				/// New lootdata,
				this.tokenCount.Add(key, lootValueObject.Count);
			}
		}
		
		// Unlock state is set before token counts, and listeners are told only after both have
		// been applied to the models.
		UpdateUnlockedLootItems();
		
		UpdateLootTokenCount();
		
		if (this.lootDataChangedEvent != null) {
			this.lootDataChangedEvent();
		}
	}

	/// New catalog data has been downloaded, create our own loot models
	/// from the catalog, this gives us cost per light, funcion etc
	/// This must be done before the inventory is queried to show which items are open.
	private void CatalogData_calalogDataChangedEvent () {
		
		// Rebuilding the models resets each one's locked and token state, which is why both are
		// reapplied below.
		this.currentLootData.Clear();

		/// Populate the catalog items using the item id ( loot01 ) if it has the correct item class
		foreach ( var item in CatalogData.Instance.CurrentCatalog ) {
			
			// Only these two item classes count as loot; everything else in the catalog is
			// skipped.
			if ( !"loot_class".Equals(item.ItemClass) && !"loot_class_ext".Equals(item.ItemClass) ) {
				continue;
			}

			/// Create the model from the catalog item
			var lootObject = new LootDataModel( item );
			
			/// Add the model to our current list
			this.currentLootData.Add( lootObject );
		}
		
		/// Sort the current loot data by its token cost
		this.currentLootData.Sort(delegate (LootDataModel x,	 LootDataModel y){
			return  x.costTokens.CompareTo( y.costTokens );
		});

		/// Set unlocked status on the new loot
		UpdateUnlockedLootItems();

		UpdateLootTokenCount();
		
		/// Alert listeners that the data has been changed.
		if (this.lootDataChangedEvent != null) {
			this.lootDataChangedEvent();
		}

		/// We now have a catalog, and can fall back to what we know from user inventory and defaults.
		LootData.HasCatalogData = true;
	}

	private void UpdateLootTokenCount() {
		
		/// Loop through current loot and set the token count.
		foreach ( var item in this.currentLootData ) {
			
			var code = item.itemId;

			var count = 0;

			if ( this.tokenCount.ContainsKey( code ) ) {
				count = this.tokenCount[ code ];
			}

			// An id with no stored count gets 0, and a negative count would wrap when cast to
			// uint.
			item.collectedTokens = (uint)count;
		}
	}

	/// User has been checked and updated with more current logged in data
	private void Instance_updatedUserInventory(List<ItemInstance> accountInventory) {
		
		/// Reload inventory of current active loots items. (ie: user has unlocked something between last data and now)
		foreach ( var item in accountInventory ) {

			/// Make sure the loot items id matches
			if ( !"loot_class".Equals(item.ItemClass) && !"loot_class_ext".Equals(item.ItemClass) ) {
				continue;
			}

			// Inventory only adds to LootUnlocked and never removes from it, so an item that
			// leaves the inventory stays unlocked here.
			if ( !this.LootUnlocked.Contains( item.ItemId ) ) {
				this.LootUnlocked.Add( item.ItemId );
			}
		}
		
		/// Update user models to be unlock
		UpdateUnlockedLootItems();
		
		UpdateLootTokenCount();

		if (this.lootDataChangedEvent != null) {
			this.lootDataChangedEvent();
		}

		/// We now know the items that are unlocked from the inventory
		LootData.HasInventoryData = true;
	}
	
	/// Go through each current loot item, and check their unlocked status from the inventory
	/// Inventory needs to have been collected before calling this.
	private void UpdateUnlockedLootItems() {
		/// unlock loot items found in the unlocked list
		foreach ( var lootItem in this.currentLootData ) {
			
			if ( this.LootUnlocked.Contains( lootItem.itemId ) ) {
				lootItem.locked = false;
			}
		}
	}
	
	/// Get the current loot data item by int
	public LootDataModel LootDataAtIndex(int index) {

		// Only the upper bound is checked; a negative index throws the list's own exception.
		if ( index >= currentLootData.Count ) {
			throw new UnityException("index out of range: LootDataAtIndex");
		}

		return currentLootData[index];
	}

	public LootDataModel LootDataById( string id ) {

		var loot = this.currentLootData.Find(e => e.itemId == id);
		return loot;
	}

	/// Search though the loot unlocked
	public bool HasLootItem(string code) {
		/// Make sure we are only trying to unlock loot items from the main menu
		if ( GameController.Instance.GameType != GameController.GamePlayType.Normal ) {
			return false;
		}

		if (GameDebugController.Instance.HasAllLootItems) {
			return true;
		}
			
		return LootUnlocked.Contains( code );
	}

	/// Delegate call from loot item when it has been used.
	public void LootItemActivated() {

		/// Let the loot menu know that an item was used
		if ( GameLootMenu.Instance != null ) {
			GameLootMenu.Instance.LootItemActivted();
		}
	}

	public void LootItemActivated(string id) {
		CelIndicatorController.Instance.ShowLootActivation(id);
	}

	public void LootItemActivated(string id, int celX, int celY) {
		CelIndicatorController.Instance.ShowLootActivation(id, celX, celY);
	}
}
