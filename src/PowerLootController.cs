/*
 * Manages three in-game power buttons, a tome, a potion and a stone, each driven by its own
 * PowerContainerController. Releasing a filled button while it is expanded raises the container's
 * event, which PowerLootController relays as its own tome, potion or stone event. InitLootPower
 * runs when any of the three loot items is owned: it resets kept values, loads stone prices from
 * the catalog and starts a coroutine that reveals each owned button in turn. The stone's first use
 * is free, and each later use is bought with gems at the current level's price.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Json;

/// <summary>
/// Touch behaviour: Unfilled ignores touches, a press or hover grows a filled button, and only a
/// release while FullExpanded fires PowerTriggeredEvent before the button shrinks back.
/// </summary>
public class PowerContainerController : MonoBehaviour {

   public float TouchedScale;
   public GameObject ItemFilledObject;
   public GameObject ItemUnfilledObject;
   public GameObject FillPrefab;
   public event Action PowerTriggeredEvent;

   enum eStates { Inactive, Unfilled, FullNormal, FullExpanded};

   private eStates lootState {
      get;
      set;
   }

   private Vector3 normalScale;
   private Vector3 grownScale;
   private BoxCollider2D boxCollider;

   void Awake() {
      boxCollider = GetComponent<BoxCollider2D>();
      lootState = eStates.Inactive;
      // Mouse events need a collider, so disabling it here and in SetUnfilled keeps inactive and
      // unfilled buttons from receiving touches.
      boxCollider.enabled = false;
      ItemFilledObject.SetActive(false);
      ItemUnfilledObject.SetActive(false);
      normalScale = gameObject.transform.localScale;
      grownScale = new Vector3(TouchedScale, TouchedScale, 1.0f);
   }

   public void SetUnfilled() {
      lootState = eStates.Unfilled;
      boxCollider.enabled = false;
      ItemFilledObject.SetActive(false);
      ItemUnfilledObject.SetActive(true);
   }
   public void SetFilled() {
      lootState = eStates.FullNormal;
      boxCollider.enabled = true;
      ItemFilledObject.SetActive(true);
      ItemUnfilledObject.SetActive(false);
      if (FillPrefab != null) {
         // Each fill spawns a fresh FillPrefab child at the button's centre, so repeated fills add
         // more children.
         var item = Instantiate(FillPrefab);
         item.transform.SetParent(gameObject.transform);
         item.transform.localPosition = new Vector3(0, 0, 0);
      }
   }

   private void OnMouseDown() {
      if (lootState == eStates.Unfilled) return;
      ButtonGrow();
   }

   void OnMouseEnter() {
      if (lootState == eStates.Unfilled) return;
      ButtonGrow();
   }

   void OnMouseExit() {
      if (lootState == eStates.Unfilled) return;
      ButtonNormal();
   }

   private void OnMouseUp() {
      if (lootState == eStates.Unfilled) return;
      // A release fires only if a press or hover grew the button first; a release after
      // OnMouseExit finds FullNormal and does nothing.
      if (lootState == eStates.FullExpanded && PowerTriggeredEvent != null) {
         PowerTriggeredEvent();
      }
      ButtonNormal();
   }

   void ButtonGrow() {
      // Both tween helpers return early when already in their target state, so repeated hover and
      // press events do not restart the 0.2 second scale tween.
      if (lootState == eStates.FullExpanded) return;
      iTween.Stop(gameObject);
      iTween.ScaleTo(gameObject, iTween.Hash("scale", grownScale, "islocal", true, "time", 0.2f));
      lootState = eStates.FullExpanded;
   }
   void ButtonNormal() {
      if (lootState == eStates.FullNormal) return;
      iTween.Stop(gameObject);
      iTween.ScaleTo(gameObject, iTween.Hash("scale", normalScale, "islocal", true, "time", 0.2f));
      lootState = eStates.FullNormal;
   }
}

   
/// <summary>
/// Catalog entry for one stone level, with its catalog item id and gem cost.
/// </summary>
public class StoneCatalogItem {
   public uint    level;
   public uint    cost;
   public string  id;
}

public class PowerLootController : MonoBehaviour {

   #region Constructors

   public static PowerLootController   Instance { get; private set; }

   public const string kClassName      = "stone_class";


   public event Action     PowerTomeActivatedEvent;
   public event Action     PowerPotionActivatedEvent;
   public event Action     PhilosophersStoneActivatedEvent;
   public PowerContainerController   PowerTome;
   public PowerContainerController   PowerPotion;
   public PowerContainerController   PhilosophersStone;
   public TMPro.TextMeshPro   SpellText;
   public AudioClip  StoreSound;

   private StoneCatalogItem biggestCatalogItem;
   private uint _stoneLevel;
   [HideInInspector]
   public uint stoneCost;
   private List<StoneCatalogItem> StoneCatalogItems = new List<StoneCatalogItem>();

   public string  KeptSpell       { get; private set; }

   public string  KeptAbility     { get; private set; }

   public bool StoneAvailable {
      get;
      private set;
   }

   private void Awake() {
      // Here the newer instance wins: it destroys the older one's object and takes over Instance.
      if (Instance != null && Instance != this) {
         Destroy(Instance.gameObject);
      }
      Instance = this;
   }

   #endregion Constructors

   #region Unity methods

   private void Start() {
      // Each container's trigger is relayed to the matching public event, so listeners subscribe
      // here rather than to the containers.
      PowerTome.PowerTriggeredEvent += PowerTome_PowerTriggeredEvent;
      PowerPotion.PowerTriggeredEvent += PowerPotion_PowerTriggeredEvent;
      PhilosophersStone.PowerTriggeredEvent +=PhilosophersStone_PowerTriggeredEvent;
      _stoneLevel = 0;
      stoneCost = 0;
   }


    /// <summary>
    /// Activates the stone when there are monsters, rocks or trees on the board.
    /// </summary>
    public void UpdateStoneAvailable()
    {
        // Without loot_16 the stone button is left as it is.
        if (!LootData.Instance.HasLootItem("loot_16"))
            return;
      
        // The stone is usable while any monster, rock or tree remains: 0 monsters, 2 rocks and 0
        // trees sum to 2 and fill the button, while all zeros empty it.
        int items = GameStatsManager.Instance.CurrentMonsterCount + GameStatsManager.Instance.CurrentRockCount + GameStatsManager.Instance.CurrentTreeCount;

        if (items > 0)
      {
         StoneAvailable = true;
         PhilosophersStone.SetFilled();
      } else
      {
         StoneAvailable = false;
         PhilosophersStone.SetUnfilled();
      }
   }
   #endregion Unit methods

   void PhilosophersStone_PowerTriggeredEvent() {
      if (PhilosophersStoneActivatedEvent != null) {
         PhilosophersStoneActivatedEvent();
      }
   }

   void  PowerPotion_PowerTriggeredEvent()   {
      if (PowerPotionActivatedEvent != null) {
         PowerPotionActivatedEvent();
      }
   }

   void PowerTome_PowerTriggeredEvent() {
      if (PowerTomeActivatedEvent != null) {
         PowerTomeActivatedEvent();
      }
   }


   #region Powerstone methods
   #region Show

   public void ActivatePowerTome(string spellId) {
        KeptSpell = spellId;
        DataModel.SpellDataModel spell = SpellData.Instance.SpellDataFromName(KeptSpell);
        // An id with no spell data is shown raw instead of as a localized name.
        if (spell == null) 
        {
            SpellText.text = KeptSpell;
        } 
        else 
        {
            SpellText.text = TextHelpers.LocalizedText(spell.nameKey);
        }
        SpellText.enabled = true;
        PowerTome.SetFilled();
        SoundManager.Instance.PlaySound(StoreSound);
   }
   public void ActivatePowerPotion(string heroName) {
      KeptAbility = heroName;
      PowerPotion.SetFilled();
      SoundManager.Instance.PlaySound(StoreSound);
   }
   #endregion Show

   #region Clear

   /// <summary>
   /// Clearing resets the kept value to empty and returns the container to Unfilled, which disables
   /// its touches again.
   /// </summary>
   public void ClearPowerTome() {
      KeptSpell = string.Empty;
      SpellText.enabled = false;
      PowerTome.SetUnfilled();
   }
   public void ClearPowerPotion() {
      KeptAbility = string.Empty;
      PowerPotion.SetUnfilled();
   }

   #endregion Clear
   #endregion Powerstone methods

   ///////////////

   #region Init

   /// <summary>
   /// Attempts to set the power tome, and philosophers stone and power potion buttons.
   /// </summary>
    public void InitLootPower() 
    {
        // only need to setup for spellbook, potion, or stone, otherwise ignore
        if (!LootData.Instance.HasLootItem("loot_14") && 
            !LootData.Instance.HasLootItem("loot_15") && 
            !LootData.Instance.HasLootItem("loot_16"))
         return;

        // sets the power tome, stone and power potion buttons, timed for after the loot sequence
        StartCoroutine(InitCoRoutine());

        // The coroutine is started first, but its opening step waits 0.2 seconds, so the stone
        // data and kept-value resets below run before any button is revealed.
        if (LootData.Instance.HasLootItem("loot_16"))
        {
            InitStoneData();
            // Stone level 0 means the first use is free, so stoneCost starts at 0.
            _stoneLevel = 0;
            UpdateStoneCost();
        }

        KeptSpell = string.Empty;
        KeptAbility = string.Empty;
        SpellText.enabled = false;
   }



   private System.Collections.IEnumerator InitCoRoutine() 
   {
      // Owned items are revealed in the order tome, stone, potion, with 0.8 seconds between them:
      // a sound plays, the container becomes Unfilled, and the loot is marked activated.
      yield return new WaitForSeconds(0.2f);
        if (LootData.Instance.HasLootItem("loot_14"))
        {
          GameSoundController.PlaySound("SummonVillage");
         StartOnePower("loot_14", PowerTome);
         LootData.Instance.LootItemActivated("loot_14");
         yield return new WaitForSeconds(0.8f);
      }
        if (LootData.Instance.HasLootItem("loot_16"))
        {
          GameSoundController.PlaySound("SummonVillage");
          StartOnePower("loot_16", PhilosophersStone);
          LootData.Instance.LootItemActivated("loot_16");
         // Only the stone is filled right away; the tome and potion wait for ActivatePowerTome or
         // ActivatePowerPotion to fill them.
         StoneAvailable = true;
         PhilosophersStone.SetFilled();
         yield return new WaitForSeconds(0.8f);
      }
        if (LootData.Instance.HasLootItem("loot_15"))
        {
          GameSoundController.PlaySound("SummonVillage");
          StartOnePower("loot_15", PowerPotion);
          LootData.Instance.LootItemActivated("loot_15");
      }
   }

   private void StartOnePower(string lootId, PowerContainerController controller) {
      if (LootData.Instance.HasLootItem(lootId)) {
         controller.SetUnfilled();
      }
   }

   #endregion Init

   /////////////////

   #region Stone Level/Cost/Purchase methods


   private void UpdateStoneCost() {
      // Level 0 costs nothing, and any other level takes the matching catalog price.
      if (_stoneLevel == 0) {
         stoneCost = 0;
         return;
      }
      StoneCatalogItem item = GetStoneCatalogItem(_stoneLevel);
      stoneCost = item.cost;
   }

   private StoneCatalogItem GetStoneCatalogItem(uint level) {
      StoneCatalogItem item = StoneCatalogItems.Find(delegate(StoneCatalogItem e) {
         return e.level == level;
      } );
        // Levels past the catalog fall back to its highest-level item, so with levels 1 to 3
        // listed, level 5 costs the same as level 3.
        if (item == null) 
            item = biggestCatalogItem;
      return item;
   }


   private void InitStoneData() {
      StoneCatalogItems.Clear();
      if (CatalogData.Instance == null) {
         return;
      }
        foreach (CatalogItem d in CatalogData.Instance.CurrentCatalog)
        {
            // Only items of the stone class are kept; each starts at a cost of 10000 unless the
            // catalog gives a gem price.
            if (!kClassName.Equals(d.ItemClass))
                continue;
          uint level = 0;
          StoneCatalogItem item = new StoneCatalogItem();
          item.id = d.ItemId;
          item.cost = 10000;

            if (d.VirtualCurrencyPrices != null && d.VirtualCurrencyPrices.ContainsKey(AccountManager.GemsIdString))
              item.cost = d.VirtualCurrencyPrices[AccountManager.GemsIdString];
            Dictionary<string, string> dictionary = JsonWrapper.DeserializeObject<Dictionary<string, string>>(d.CustomData);
          // The level comes from the LEVEL entry of the item's custom data; a value that fails to
          // parse leaves level 0.
          uint.TryParse(dictionary["LEVEL"], out level);
          item.level = level;
          StoneCatalogItems.Add(item);
          if (biggestCatalogItem == null) {
            biggestCatalogItem = item;
          } else {
            biggestCatalogItem = item.level > biggestCatalogItem.level ? item : biggestCatalogItem;
          }
      }
   }

   public void DoPhilosophersStonePurchase(Action<bool> resultAction) {
      // Level 0 is granted without a server call and reported as a success at once.
      if (_stoneLevel == 0) {
         // first one is free
         PurchaseSuccessful();
         resultAction(true);
         return;
      }
      // The item is looked up before the purchase, so the callback consumes the item for the level
      // that was bought even though PurchaseSuccessful raises the level first.
      StoneCatalogItem item = GetStoneCatalogItem(_stoneLevel);
      AccountManager.PurchaseItemResponseDelegate responseItemAction = delegate (List<string> itemIds, bool result) {
         GameBoardOverlayController.Instance.RemoveWait();
         // Only success calls resultAction; a failed purchase removes the wait overlay and logs,
         // leaving the level and cost unchanged.
         if (result) {
            foreach (string id in itemIds) {
               AnalyticsController.Instance.PurchaseItemsWithPremiumCurrency(id, "Stone");
            }
            PurchaseSuccessful();
            resultAction(true);
            ComnsumeItem(item.id);
         } else {
            Debug.Log ("Purchase was unsuccessful");
         }
      };
      GameBoardOverlayController.Instance.ShowWait();
      AccountManager.Instance.PurchaseItem(item.id, Convert.ToInt32(item.cost), responseItemAction);
   }

   private void ComnsumeItem(string id) {
        AccountManager.ConsumeItemResponseDelegate resultAction = delegate (string itemId, int remainingUses, bool result ) {
            if (result) 
                Debug.Log("Consume was successful");
            else 
                Debug.LogError("Consume was unsuccessful");
        };
        // Consumes one use of the purchased item; the outcome is only logged.
        AccountManager.Instance.ConsumeItem(id, 1, resultAction);
   }

   /// <summary>
   /// Increments Stone Level and updates gems
   /// </summary>
   private void PurchaseSuccessful() {
      // The free first use skips the currency refresh because no gems were spent, while later
      // purchases request the user's virtual currency before the level rises. For example, a
      // purchase at level 1 moves to level 2 and sets stoneCost to the level 2 catalog price.
      if (_stoneLevel == 0) {
        _stoneLevel++;
        UpdateStoneCost();
        return;
      }
      List<AccountManager.eAccountDataPayload> payloadElements = new List<AccountManager.eAccountDataPayload>();
      payloadElements.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
      AccountManager.Instance.GetCombinedAccountInfo(payloadElements, null);

      _stoneLevel++;
      UpdateStoneCost();
   }

   #endregion Stone Level/Cost/Purchase methods

}
