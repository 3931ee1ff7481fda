/*
 * Singleton that turns monster kills and goblin chests into score amounts. Start replaces the
 * inspector defaults with GameConfigData's score values when that data exists.
 * GetMonsterScoreAmount then sums a base score by monster level, an optional loot bonus and the
 * tower level.
 */
using UnityEngine;

public class GameScoringController : MonoBehaviour
{
    public static GameScoringController Instance { get; private set; }

    [Header("Final calculators")]
    public int BasicMonsterScore = 10;
    public int AdvancedMonsterScore = 20;
    public int DragonScore = 50;
    public int GoblinChestScore = 10;

    /// <summary>
    /// Unity Awake method
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        if (GameConfigData.Instance != null)
        {
            BasicMonsterScore = GameConfigData.Instance.ScoreData.M1MonsterScore;
            AdvancedMonsterScore = GameConfigData.Instance.ScoreData.M2MonsterScore;
            DragonScore = GameConfigData.Instance.ScoreData.DragonMonsterScore;
            GoblinChestScore = GameConfigData.Instance.ScoreData.GoblinTreasureScore;
        }
    }

    /// <summary>
    /// Levels 0, 1 and 2 take the basic, advanced and dragon scores, and any other level adds none;
    /// with defaults, level 1, tower 3 and loot_01 held, the result is 20 + 10 + 3 = 33.
    /// </summary>
    public int GetMonsterScoreAmount(int monsterlevel, int towerLevel, int comboCount)
    {
        int add = 0;
        if (monsterlevel == 0)
        {
            add += BasicMonsterScore;
        }
        if (monsterlevel == 1)
        {
            add += AdvancedMonsterScore;
        }
        if (monsterlevel == 2)
        {
            add += DragonScore;
        }

        // The bonus applies to any level below 2, including unlisted negative ones, and
        // LootItemActivated is called each time it does.
        if (LootData.Instance.HasLootItem("loot_01") && monsterlevel < 2)
        {
            LootData.Instance.LootItemActivated();
            add += BasicMonsterScore;
        }
        add += towerLevel;
        return add;
    }

    public int GetChestScoreAmount()
    {
        return GoblinChestScore;
    }
}
