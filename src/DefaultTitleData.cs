/// <summary>
/// Holds JSON text constants for tunable game data: keyed probabilities, monster pair weights,
/// spawn weights and chances, per-event scores and strength values per level.
/// </summary>
public class DefaultTitleData
{
    /// <summary>
    /// Keys "1" to "10" plus "0" map to whole numbers.
    /// </summary>
    public static string ScrollSpawnProbability = "{ \"1\" : 40, \"2\" : 45, \"3\" : 50, \"4\" : 55, \"5\" : 60, \"6\" : 65, \"7\" : 70, \"8\" : 80, \"9\" : 90, \"10\" : 100, \"0\" : 150 }";

    public static string MonsterPairWeighting = "{ \"GiantWeight\" : 100, \"GoblinWeight\" : 10, \"UndeadWeight\" : 100 }";

    public static string SpawnObjectData = "{ \"TreeSpawnWeight\" : 100, \"RockSpawnWeight\" : 100, \"MonsterSpawnWeight\" : 50, \"DragonChancePerTower\" : 5, \"SpawnAdvancedMonsterBase\" : 40, \"SpawnAdvancedMonsterAdd\" : 10 }";

    /// <summary>
    /// Only the three monster scores and the goblin treasure score are non-zero here.
    /// </summary>
    public static string EventScoreData = "{ \"ResourceMergeMultiplier\" : 0, \"VillageCreationScore\" : 0, \"TowerCreationScore\" : 0, \"VillageMergeScore\" : 0, \"TowerMergeScore\" : 0, \"M1MonsterScore\" : 10, \"M2MonsterScore\" : 20, \"DragonMonsterScore\" : 50, \"GoblinTreasureScore\" : 10 }";

    /// <summary>
    /// Levels 1 to 14 rise by 3, from 5 to 44, next to a separate "default" entry of 45.
    /// </summary>
    public static string StrengthLevelValues = "{ \"default\" : 45,  \"1\" : 5, \"2\" : 8, \"3\" : 11, \"4\" : 14, \"5\" : 17, \"6\" : 20, \"7\" : 23, \"8\" : 26, \"9\" : 29, \"10\" : 32, \"11\" : 35, \"12\" : 38, \"13\" : 41 , \"14\" : 44  }";
}
