/*
 * Tracks the catalog heroes, which of them the player owns, the selected hero, and player and
 * per-hero level data. A catalog change rebuilds the hero list, filtered by class, id level,
 * availability and a version-2 list, sorts it by order, then reapplies unlocks and reloads
 * per-hero level data. Inventory updates add owned hero ids, reapply unlocks and sum their score
 * bonuses. Read-only user data supplies the player's level record, and each hero's record under
 * "HeroData" followed by the hero name. Heroes are looked up by index or itemName, and CurrentHero
 * matches the stored name against the list.
 */
using PlayFab;
using System.Collections.Generic;
using PlayFab.Json;
using PlayFab.ClientModels;
using UnityEngine;

public class HeroData : IGameData
{
    public static HeroData Instance {get; private set;}

    public const string kPlayerHeroDataKey = "PlayerHeroData";
    private const string kLevelLockHeroesKey = "LevelLockHeroes";
    
    public event System.Action heroLevelDataChangedEvent;
    public event System.Action heroDataChangedEvent;

    /// <summary>
    /// Catalog heroes sorted by order; the list is rebuilt whole on each catalog change.
    /// </summary>
    protected List<DataModel.HeroDataModel> currentHeroData;

    [HideInInspector]
    public List<string> HeroesUnlocked;

    /// <summary>
    /// Heroes of class hero_class or hero_class_ext whose GetLevelFromId value exceeds this are
    /// left out of the list.
    /// </summary>
    private const int maxId = 10;
    /// <summary>
    /// Starts true and becomes false when read-only user data arrives without the LevelLockHeroes
    /// key; nothing in this class sets it back to true.
    /// </summary>
    private bool LevelLockHeroes = true;

    [HideInInspector]
    public bool PlatinumGame = false;

    /// <summary>
    /// Ids in ComingSoonHeroes are flagged comingSoon, and ids in Version2Heroes are the only
    /// hero_class_ver2 items accepted.
    /// </summary>
    private string[] ComingSoonHeroes = { "hero_12" };
    private string[] Version2Heroes = { "hero_12" };

    [HideInInspector]
    public PlayerLevelData LevelData;
    [HideInInspector]
    public Dictionary<string, HeroLevelData> HeroLevelData;
    /// <summary>
    /// Returned by GetHeroLevelData for heroes without loaded data; it is one shared object, so a
    /// change to it shows for every such hero.
    /// </summary>
    private HeroLevelData defaultData = new HeroLevelData();

    // selected hero for gameplay
    public DataModel.HeroDataModel CurrentHero 
    {
        get
        {
            // Matches on itemName, not itemId; when nothing matches, for example before the
            // catalog has loaded, it logs an error and returns null.
            foreach (DataModel.HeroDataModel hero in currentHeroData)
            {
                if (hero.itemName == CurrentHeroName)
                {
                    return hero;
                }
            }

            Debug.LogError("couldn't find hero in list: " + CurrentHeroName);

            return null;
        }
    }

    public void SetCurrentHero(string heroName)
    {
        // The name is not checked against the hero list; a wrong name only shows up later as a
        // null CurrentHero.
        CurrentHeroName = heroName;
    }

    public string CurrentHeroName {get; private set;}

    [HideInInspector]
    public uint HeroBonus {get; set;}
    
    
    
    public int NumHeroes
    {
        get
        {
            return currentHeroData.Count;
        }
    }

    public void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if(Instance != this)
            return;

        HeroBonus = 0;
        // The default selection is the hero named "Ivee".
        CurrentHeroName = "Ivee";
        HeroesUnlocked = new List<string>();
        HeroesUnlocked.Add("hero_01");

        currentHeroData = new List<DataModel.HeroDataModel>();

        LevelData = new PlayerLevelData();
        HeroLevelData = new Dictionary<string, HeroLevelData>();
    }
    
    public void Start()
    {
        if (CatalogData.Instance != null)
        {
            CatalogData.catalogDataChangedEvent += CatalogData_calalogDataChangedEvent;
        }
        
        if (AccountManager.Instance != null)
        {
            AccountManager.Instance.updatedUserInventory += Instance_updatedUserInventory;
        }

        if (UserReadOnlyTitleData.Instance != null)
        {
            UserReadOnlyTitleData.userReadOnlyTitleDataChangedEvent += UserReadOnlyTitleData_userReadOnlyTitleDataChangedEvent;
        }
    }

    void UserReadOnlyTitleData_userReadOnlyTitleDataChangedEvent(Dictionary<string, string> userData)
    {
        if (userData.ContainsKey(kPlayerHeroDataKey))
        {
            // The player record is a JSON object of integers; each of the five keys read below
            // must be present, or the indexer throws.
            Dictionary<string, int> TempPlayerData = JsonWrapper.DeserializeObject<Dictionary<string, int>>(userData[kPlayerHeroDataKey]);

            LevelData.CurrentXP = TempPlayerData["CurrentXP"];
            LevelData.Level = TempPlayerData["Level"];
            LevelData.Bonus = TempPlayerData["Bonus"];
            LevelData.PreviousXP = TempPlayerData["PreviousXP"];
            LevelData.NextXP = TempPlayerData["NextXP"];

            if (heroLevelDataChangedEvent != null)
            {
                heroLevelDataChangedEvent();
            }
        }

        // Only the key's absence is checked; its value is not read.
        if (!userData.ContainsKey(kLevelLockHeroesKey))
        {
            LevelLockHeroes = false;
        }

        // Per-hero records are reloaded on every user-data change, even when no player record came
        // with it.
        UpdateHeroLevelData();
    }

    void CatalogData_calalogDataChangedEvent()
    {
        int checkId = 0;
        currentHeroData.Clear();
        
        foreach (CatalogItem catalogItem in CatalogData.Instance.CurrentCatalog)
        {
            if ("hero_class".Equals(catalogItem.ItemClass) || "hero_class_ext".Equals(catalogItem.ItemClass))
            {
                // Only hero_class and hero_class_ext items are limited by id level; accepted
                // hero_class_ver2 items skip both this check and the unavailable filter.
                checkId = DataModel.HeroDataModel.GetLevelFromId(catalogItem.ItemId);

                if (checkId <= maxId)
                {
                    DataModel.HeroDataModel sourceData = new DataModel.HeroDataModel(catalogItem); 

                    if (CheckComingSoon(sourceData.itemId))
                    {
                        sourceData.comingSoon = true;
                    }

                    // Unavailable heroes are dropped, while coming-soon heroes stay in the list
                    // with the flag set.
                    if (!sourceData.unavailable)
                    {
                        currentHeroData.Add(sourceData);
                    }
                }
            }

            if ("hero_class_ver2".Equals(catalogItem.ItemClass) && IsVersion2Hero(catalogItem.ItemId))
            {
                DataModel.HeroDataModel sourceData = new DataModel.HeroDataModel(catalogItem); 

                if (CheckComingSoon(sourceData.itemId))
                {
                    sourceData.comingSoon = true;
                }

                currentHeroData.Add(sourceData);
            }
        }

        // Sorting happens before unlocks and level loading, so HeroDataAtIndex and
        // HeroDataIndexFromName follow the order values.
        currentHeroData.Sort( (x,y) => x.order.CompareTo(y.order));

        // The rebuilt list holds new objects, so unlock states, the bonus and the level data have
        // to be reapplied to them.
        UpdateUnlockedHeros();
        UpdateHeroLevelData();
    }

    // this is a list of unlocked heros
    // and sets the unlocked boolean on a compatible list of heroData structures
    void Instance_updatedUserInventory(List<ItemInstance> accountInventory)
    {
        foreach (ItemInstance inventoryItem in accountInventory)
        {
            if ("hero_class".Equals(inventoryItem.ItemClass) 
                || "hero_class_ext".Equals(inventoryItem.ItemClass)
                || "hero_class_ver2".Equals(inventoryItem.ItemClass))
            {
                // Duplicate inventory entries for one hero add its id only once.
                if (!HeroesUnlocked.Contains(inventoryItem.ItemId))
                {
                    HeroesUnlocked.Add(inventoryItem.ItemId);
                }
            }
        }

        UpdateUnlockedHeros();
    }

    // after adding new heros to the unlocked hero list, loop through again and even though we only have a 
    // small number of heros, accumulate the totalheroscore bonus value
    void UpdateUnlockedHeros()
    {
        // Reset before summing so the bonus is recomputed from scratch; for example, unlocked
        // heroes with score_bonus 5 and 3 give 8.
        HeroBonus = 0;
        
        foreach (DataModel.HeroDataModel hero in currentHeroData)
        {
            if (HeroesUnlocked.Contains(hero.itemId))
            {
                // This only unlocks; a hero not in HeroesUnlocked keeps whatever locked value its
                // model started with.
                hero.locked = false;
                
                HeroBonus += hero.score_bonus;
            }
        }
         
        if (heroDataChangedEvent != null)
        {
            heroDataChangedEvent();
        }
    }

    public DataModel.HeroDataModel HeroDataAtIndex(int index)
    {
        // An empty list gives null, but a non-empty list with an index at or past its end throws.
        if (NumHeroes == 0)
            return null;

        if (index >= currentHeroData.Count)
            throw new UnityException("index out of range: HeroDataAtIndex");

        return currentHeroData[index];
    }

    public int HeroDataIndexFromName(string name)
    {
        for (int i = 0; i < currentHeroData.Count; ++i)
        {
            if (name == currentHeroData[i].itemName)
            {
                return i;
            }
        }

        // An unknown name returns 0, which is the index of the first hero, not a not-found marker.
        return 0;
    }

    public DataModel.HeroDataModel HeroDataWithName(string name)
    {
        foreach (DataModel.HeroDataModel hero in currentHeroData)
        {
            if (hero.itemName == name)
            {
                return hero;
            }
        }

        return null;
    }

    
    public enum GameHeroes
    {
        Ivee = 0,
        Blayde,
        Burnie,
        Quiva,
        Entaeyce,
        BearSark,
        Summer,
        Shadoe,
        Sparklez,
        Skrull
    }
    
    /// <summary>
    /// Needs an exact match with an enum member name; any other name gives Ivee.
    /// </summary>
    public GameHeroes GetEntryFromHeroName(string name)
    {
        System.Array values = System.Enum.GetValues(typeof(GameHeroes));
        foreach (GameHeroes entry in values)
        {
            if (entry.ToString() == name) 
                return entry;
        }
        
        return GameHeroes.Ivee;
    }

    void UpdateOneHeroLevelData(string name)
    {
        // For example, the hero name Blayde reads the key HeroDataBlayde.
        string heroKey = "HeroData" + name;
        string heroData = UserReadOnlyTitleData.Instance.GetData(heroKey);

        // An empty entry leaves any earlier record for this hero in place.
        if (heroData == string.Empty)
        {
            return;
        }

        HeroLevelData ld = JsonWrapper.DeserializeObject<HeroLevelData>(heroData);

        if (HeroLevelData.ContainsKey(name))
        {
            // An existing record is replaced whole, not merged.
            HeroLevelData[name] = ld;
        }
        else
        {
            HeroLevelData.Add(name, ld);
        }
    }

    public HeroLevelData GetHeroLevelData(string name)
    {
        if (HeroLevelData.ContainsKey(name))
        {
            return HeroLevelData[name];
        }

        return defaultData;
    }

    void UpdateHeroLevelData()
    {
        foreach (DataModel.HeroDataModel hero in currentHeroData)
        {
            UpdateOneHeroLevelData(hero.itemName);
        }
    }

    public static int CalculateHeroLevelStars(int value)
    {
        // Caps the value at 5, so 3 gives 3 and 7 gives 5; values below 5, including negative
        // ones, pass through unchanged.
        if (value < 5)
        {
            return value;
        }

        return 5;
    }

    public bool CheckLevelLock(string heroId)
    {
        int heroLevel = DataModel.HeroDataModel.GetLevelFromId(heroId);

        // Heroes whose id level is above 8 are always level-locked; the rest follow
        // LevelLockHeroes.
        if (heroLevel > 8)
        {
            return true;
        }

        return LevelLockHeroes;
    }

    public bool CheckComingSoon(string heroId)
    {
        for (int i = 0; i < ComingSoonHeroes.Length; i++)
        {
            if (ComingSoonHeroes[i] == heroId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Used only to decide which hero_class_ver2 catalog items are accepted.
    /// </summary>
    private bool IsVersion2Hero(string heroId)
    {
        for (int i = 0; i < Version2Heroes.Length; i++)
        {
            if (Version2Heroes[i] == heroId)
            {
                return true;
            }
        }

        return false;
    }
}
