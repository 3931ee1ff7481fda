/*
 * Holds gameplay tuning read from JSON: scroll spawn weights, two strength-level gem tables,
 * monster pair weights, object spawn settings and event scores. Awake fills every value from
 * DefaultTitleData. Start subscribes to TitleData's change event, and each change re-reads every
 * value, using the default string for any key title data lacks. GetStrengthLevel picks one of the
 * two strength tables by whether the player owns a particular loot item. It then looks up the
 * level with a "default" fallback and adds a bonus in platinum games. The three Serializable
 * classes are the JSON shapes for the single-object settings.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Integer weights for three monster kinds, filled from the MonsterPairWeighting JSON.
/// </summary>
[Serializable]
public class PairSpawnProbability
{
    public int GiantWeight;
    public int GoblinWeight;
    public int UndeadWeight;
}

/// <summary>
/// Spawn settings filled from the SpawnObjectData JSON: integer weights for trees, rocks and
/// monsters, plus float chance values.
/// </summary>
[Serializable]
public class SpawnObjectData
{
    public int TreeSpawnWeight;
    public int RockSpawnWeight;
    public int MonsterSpawnWeight;
    public float DragonChancePerTower;
    public float SpawnAdvancedMonsterBase;
    public float SpawnAdvancedMonsterAdd;
}

/// <summary>
/// Score values filled from the EventScoreData JSON, one per scoring action.
/// </summary>
[Serializable]
public class EventScoreData
{
    public int ResourceMergeMultiplier;
    public int VillageCreationScore;
    public int TowerCreationScore;
    public int VillageMergeScore;
    public int TowerMergeScore;
    public int M1MonsterScore;
    public int M2MonsterScore;
    public int DragonMonsterScore;
    public int GoblinTreasureScore;
}

public class GameConfigData :IGameData
{
    //memory customData
    public static string kDrariNorGemsRewards = "VCGReward";
    /// <summary>
    /// This class itself reads none of these keys; only the title data keys below are used by
    /// UpdateGameConfig.
    /// </summary>
    public static string kDrariNorKeysRewards = "VCKReward";
    public static string kDrariNorLootKeyGemRewards = "KeyGemsReward";
    public static string kDrariNorDailyReward = "VCGDailyReward";
    public static string kDrariNorGemSubscrReward = "VCGSubs";
    public static string kDrariNorKeySubscrReward = "VCKSubs";

    public static string kDrariNorSubscriptionsKey = "Subscriptions";
    public static string kDrariNorLoginStreak = "LoginStreak";
    public static string kDrariNorGameRewardsKey = "DrariNorGameRewards";
    public static string kDrariNorGameStatsKey = "DrariNorStats";
    public static string kDrariNorNotificationKey = "DrariNorNotification";
    public static string kDrariNorErrorKey = "DrariNorError";
    public static string kDrariNorCriticalErrorKey = "DrariNorCriticalError";

    //title custom data
    public static string kScrollSpawnProbabilityId = "ScrollSpawnProbability";

    //title custom data
    public static string kStrengthLevelValuesId = "StrengthLevelValues";

    //title custom data
    public static string kStrengthLevelValuesLoveId = "StrengthLevelValuesLove";

    //title custom data
    public static string kMonsterPairWeightingId = "MonsterPairWeighting";

    //title custom data
    public static string kSpawnObjectDataId = "SpawnObjectData";

    //title custom data
    public static string kEventScoreDataId = "EventScoreData";

    public static GameConfigData Instance { get; private set; }

    /// <summary>
    /// Maps scroll names to integer weights; it is public and replaced wholesale on every title
    /// data change.
    /// </summary>
    public Dictionary<string, int> ScrollSpawnList = new Dictionary<string, int>();

    /// <summary>
    /// Keys are level numbers written as strings, plus "default". The "1" entry also serves as the
    /// platinum bonus, so both "default" and "1" must exist or the lookups throw
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<string, int> StrengthLevelList = new Dictionary<string, int>();
    private Dictionary<string, int> StrengthLevelLoveList = new Dictionary<string, int>();

    public PairSpawnProbability MonsterPairSpawn
    {
        get;
        private set;
    }

    public SpawnObjectData ObjectSpawnData
    {
        get;
        private set;
    }

    public EventScoreData ScoreData
    {
        get;
        private set;
    }

    public void Awake()
    {
        // game title data will be overwritten on login, but we should have initial state from default data
        if(Instance == null)
        {
            Instance = this;
        }
        else if(Instance != this)
        {
            // A second instance keeps nothing and leaves Instance pointing at the first.
            return;
        }

        ScrollSpawnList = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, int>>(DefaultTitleData.ScrollSpawnProbability);
        StrengthLevelList = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, int>>(DefaultTitleData.StrengthLevelValues);
        // Both strength tables start from the same default string, so they hold the same values
        // until title data supplies StrengthLevelValuesLove.
        StrengthLevelLoveList = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, int>>(DefaultTitleData.StrengthLevelValues);
        MonsterPairSpawn = PlayFab.Json.JsonWrapper.DeserializeObject<PairSpawnProbability>(DefaultTitleData.MonsterPairWeighting);
        ObjectSpawnData = PlayFab.Json.JsonWrapper.DeserializeObject<SpawnObjectData>(DefaultTitleData.SpawnObjectData);
        ScoreData = PlayFab.Json.JsonWrapper.DeserializeObject<EventScoreData>(DefaultTitleData.EventScoreData);
    }

    // Use this for initialization
    public void Start()
    {
        // If TitleData has no instance when Start runs, there is no subscription and the default
        // values stay for the session.
        if (TitleData.Instance != null)
        {
            TitleData.titleDataChangedEvent += Instance_updatedTitleData;
        }
    }

    private void Instance_updatedTitleData()
    {
        UpdateGameConfig();
    }

    /// <summary>
    /// A key missing from title data falls back to the same default data used at Awake.
    /// </summary>
    private void UpdateGameConfig()
    {
        MonsterPairSpawn = PlayFab.Json.JsonWrapper.DeserializeObject<PairSpawnProbability>(TitleData.Instance.GetValueAsString(kMonsterPairWeightingId, DefaultTitleData.MonsterPairWeighting));
        ScrollSpawnList = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, int>>(TitleData.Instance.GetValueAsString(kScrollSpawnProbabilityId, DefaultTitleData.ScrollSpawnProbability));
        StrengthLevelList = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, int>>(TitleData.Instance.GetValueAsString(kStrengthLevelValuesId, DefaultTitleData.StrengthLevelValues));
        // When title data lacks the love key, this table falls back to the normal default string,
        // like the normal table does.
        StrengthLevelLoveList = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, int>>(TitleData.Instance.GetValueAsString(kStrengthLevelValuesLoveId, DefaultTitleData.StrengthLevelValues));
        ObjectSpawnData = PlayFab.Json.JsonWrapper.DeserializeObject<SpawnObjectData>(TitleData.Instance.GetValueAsString(kSpawnObjectDataId, DefaultTitleData.SpawnObjectData));
        ScoreData = PlayFab.Json.JsonWrapper.DeserializeObject<EventScoreData>(TitleData.Instance.GetValueAsString(kEventScoreDataId, DefaultTitleData.EventScoreData));
    }

    /// <summary>
    /// Picks the table, then lets it resolve the level. Example with table
    /// {"default":5,"1":2,"3":8}: level 3 in a platinum game gives 8 + 2 = 10, and level 7 in a
    /// normal game gives 5.
    /// </summary>
    public int GetStrengthLevel(int currentLevel)
    {
        // are we using the Love Loot Set?
        if (LootData.Instance.HasLootItem("loot_10"))
        {
            return GetStrengthLevelLove(currentLevel);
        }

        return GetStrengthLevelNormal(currentLevel);
    }

    private int GetStrengthLevelNormal(int currentLevel)
    {
        // In a platinum game the bonus is the value stored under key "1"; otherwise it is zero.
        int strengthBonus = HeroData.Instance.PlatinumGame ? StrengthLevelList["1"] : 0;

        int levelGems = StrengthLevelList["default"];
        // Levels without their own entry use the "default" value.
        string levelString = currentLevel.ToString();
        if (StrengthLevelList.ContainsKey(levelString))
        {
            levelGems = StrengthLevelList[levelString];
        }

        return levelGems + strengthBonus;
    }

    private int GetStrengthLevelLove(int currentLevel)
    {
        // Same lookup as GetStrengthLevelNormal, applied to the love table.
        int strengthBonus = HeroData.Instance.PlatinumGame ? StrengthLevelLoveList["1"] : 0;

        int levelGems = StrengthLevelLoveList["default"];
        string levelString = currentLevel.ToString();
        if (StrengthLevelLoveList.ContainsKey(levelString))
        {
            levelGems = StrengthLevelLoveList[levelString];
        }

        return levelGems + strengthBonus;
    }
}
