/*
 * Singleton that decides which monster pair each max tower brings and which monster type spawns.
 * Start builds a four-entry pair order: Orc is always first and the other three follow in weighted
 * random order. Each time a max dungeon is created, that tower is given the pair at index
 * NumMaxTowers, and the count is then incremented. GetMonsterSpawn reads the tower counts in
 * BoardStatus and may roll a dragon. Otherwise it picks one of the active tower slots and, from
 * that tower's size, returns the basic or advanced member of the slot's pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TowerPairController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance; later duplicates destroy their own GameObject.
    /// </summary>
    public static TowerPairController Instance { get; private set; }

    /// <summary>
    /// Pair order indexed by max-tower number; index 0 is always Orc_ArmoredOrc.
    /// </summary>
    private List<PairType> BoardPairs;
    /// <summary>
    /// Working weights that InitBoardPairs removes entries from as they are drawn.
    /// </summary>
    private Dictionary<PairType, int> BoardPairWeight;

    public enum PairType
    {
        No_Level = 0,
        Orc_ArmoredOrc,
        Skeleton_UndeadMage,
        Goblin_Slime,
        Forest_MountainGiant
    }

    void Awake()
    {
        // if the singleton hasn't been initialized yet
        if (Instance != null && Instance != this)
        {
            // Destroys a duplicate and keeps the existing object as the Instance.
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        InitBoardPairs();

        // The subscription happens in Start, so GameEventsManager.Instance must already exist by
        // then.
        GameEventsManager.Instance.maxDungeonCreatedEvent += Instance_maxDungeonCreatedEvent;
    }

    void Instance_maxDungeonCreatedEvent(BoardPiece dungeonPiece)
    {
        TowerPieceScript towerPiece = dungeonPiece.gameObject.GetComponent<TowerPieceScript>();
        
        // The index is read before the increment, so the first max tower gets index 0, which is
        // Orc.
        towerPiece.MonsterPairType = GetWhichMonsterPair(BoardStatus.Instance.NumMaxTowers);

        BoardStatus.Instance.NumMaxTowers++;
    }

    void InitBoardPairs()
    {
        BoardPairs = new List<PairType>();
        BoardPairWeight = new Dictionary<PairType, int>();
        
        // Orc has no weight because it is added first unconditionally.
        BoardPairWeight.Add(PairType.Goblin_Slime, GameConfigData.Instance.MonsterPairSpawn.GoblinWeight);
        BoardPairWeight.Add(PairType.Skeleton_UndeadMage, GameConfigData.Instance.MonsterPairSpawn.UndeadWeight);
        BoardPairWeight.Add(PairType.Forest_MountainGiant, GameConfigData.Instance.MonsterPairSpawn.GiantWeight);

        
        BoardPairs.Add(PairType.Orc_ArmoredOrc);

        // Runs three times, and each pass removes the drawn type, so the three weighted pairs
        // appear once each.
        while(BoardPairs.Count < 4)
        {
            int weight = 0;
            foreach(var v in BoardPairWeight)
            {
                weight += v.Value;
            }
            
            // Worked example: if the weights enumerate as 10, 20, 30, the total is 60; rand 25
            // fails 25<10, becomes 15, then passes 15<20, picking the second entry. Each key's
            // chance is its weight over the total whatever the order. With a total of 0, Range
            // returns 0, nothing passes, and No_Level is added.
            int rand = UnityEngine.Random.Range(0, weight);
            PairType type = PairType.No_Level;
            foreach(var v in BoardPairWeight)
            {
                // Once a type is picked, the remaining entries are skipped.
                if(type == PairType.No_Level)
                {
                    if(rand < v.Value)
                        type = v.Key;

                    rand -= v.Value;
                }
            }
            BoardPairs.Add(type);
            BoardPairWeight.Remove(type);
        }


    }

    /// <summary>
    /// The biggest sub tower counts as one extra slot when it has been built.
    /// </summary>
    public bool CanSpawnMonsters()
    {
        // base num towers
        int towersCount = BoardStatus.Instance.NumMaxTowers;
        // and the biggest sub tower (if built)
        if(BoardStatus.Instance.BiggestSubTower > 0)
            towersCount++;

        // if there's towers, we can spawn
        return towersCount > 0;
    }

    public PairType GetSubMaxTowerMonsterPair()
    {
        return GetWhichMonsterPair(BoardStatus.Instance.NumMaxTowers);
    }

    /// <summary>
    /// Indices past the end clamp to the last pair.
    /// </summary>
    PairType GetWhichMonsterPair(int towerIndex)
    {
        if(towerIndex < BoardPairs.Count)
            return BoardPairs[towerIndex];
        else
            return BoardPairs[BoardPairs.Count-1];
    }

    public MonsterPieceScript.BaseType GetMonsterSpawn()
    {
        // Integer arguments give a whole number from 0 to 99. For example, DragonChancePerTower 5
        // with 3 max towers means rnd<15, so 15 of 100 values give a dragon.
        float rnd = UnityEngine.Random.Range(0, 100);

        // Is this a dragon spawn??
        if( (!GameConfig.Instance.DragonSpawnFromStory) && 
            (rnd < GameConfigData.Instance.ObjectSpawnData.DragonChancePerTower * BoardStatus.Instance.NumMaxTowers) )
        {
            return MonsterPieceScript.BaseType.Dragon;
        }

        int towersCount = BoardStatus.Instance.NumMaxTowers;
        if(BoardStatus.Instance.BiggestSubTower > 0)
            towersCount++;

        // just to be safe, (this shouldn't be needed unless some other spawn rules added)
        if(towersCount > BoardPairs.Count)
            towersCount = BoardPairs.Count;

        // if there's towers, we can spawn
        if(towersCount > 0)
        {
            // Slots below NumMaxTowers are full towers using BiggestTowerSize. Selection equal to
            // NumMaxTowers is the sub-tower slot, sized by BiggestSubTower.
            int selection = UnityEngine.Random.Range(0, towersCount);
            
            int towerSize = GameConfig.Instance.BiggestTowerSize;
            if(selection == BoardStatus.Instance.NumMaxTowers)
                towerSize = BoardStatus.Instance.BiggestSubTower;


            switch(BoardPairs[selection])
            {
                case  PairType.Orc_ArmoredOrc:
                    return GetOrcPairPiece(towerSize);

                case PairType.Skeleton_UndeadMage:
                    return GetUndeadPairPiece(towerSize);

                case PairType.Goblin_Slime:
                    return GetGoblinSlimePairPiece(towerSize);

                case PairType.Forest_MountainGiant:
                    return GetTreeRockPairPiece(towerSize);
            }

        }

        // well, try Orc as the fallback
        return MonsterPieceScript.BaseType.Orc;
    }

    /// <summary>
    /// Maps each monster to its pair; any type not listed gives No_Level.
    /// </summary>
    public PairType GetPairType(MonsterPieceScript.BaseType monsterType)
    {
        switch(monsterType)
        {
            case MonsterPieceScript.BaseType.Orc:
            case MonsterPieceScript.BaseType.ArmoredOrc:
                return PairType.Orc_ArmoredOrc;

            case MonsterPieceScript.BaseType.Skeleton:
            case MonsterPieceScript.BaseType.UndeadMage:
                return PairType.Skeleton_UndeadMage;

            case MonsterPieceScript.BaseType.StoneGiant:
            case MonsterPieceScript.BaseType.ForestGiant:
                return PairType.Forest_MountainGiant;

            case MonsterPieceScript.BaseType.Slime:
            case MonsterPieceScript.BaseType.Goblin:
                return PairType.Goblin_Slime;
        }

        return PairType.No_Level;
    }

    /// <summary>
    /// Below the threshold size only the basic monster spawns. Example: threshold 3, base 20, add
    /// 10, size 5 gives a chance of 20+2*10=40, so rnd 0 to 39 (40 of 100) gives the advanced
    /// monster.
    /// </summary>
    MonsterPieceScript.BaseType GetOrcPairPiece(int index)
    {
        if(index < GameConfig.Instance.TowerSizeForAdvancedMonster)
            return MonsterPieceScript.BaseType.Orc;

        float rnd = UnityEngine.Random.Range(0, 100);
        float chance =  GameConfigData.Instance.ObjectSpawnData.SpawnAdvancedMonsterBase + 
                        ((index - GameConfig.Instance.TowerSizeForAdvancedMonster) * GameConfigData.Instance.ObjectSpawnData.SpawnAdvancedMonsterAdd);

        if(rnd < chance)
            return MonsterPieceScript.BaseType.ArmoredOrc;

        return MonsterPieceScript.BaseType.Orc;
    }

    /// <summary>
    /// Same size rule as the orc pair: Skeleton below the threshold, UndeadMage by chance above it.
    /// </summary>
    MonsterPieceScript.BaseType GetUndeadPairPiece(int index)
    {
        if(index < GameConfig.Instance.TowerSizeForAdvancedMonster)
            return MonsterPieceScript.BaseType.Skeleton;

        float rnd = UnityEngine.Random.Range(0, 100);
        float chance =  GameConfigData.Instance.ObjectSpawnData.SpawnAdvancedMonsterBase + 
                        ((index - GameConfig.Instance.TowerSizeForAdvancedMonster) * GameConfigData.Instance.ObjectSpawnData.SpawnAdvancedMonsterAdd);

        if(rnd < chance)
            return MonsterPieceScript.BaseType.UndeadMage;
        
        return MonsterPieceScript.BaseType.Skeleton;
    }

    /// <summary>
    /// Same rule: Goblin is basic, Slime is advanced.
    /// </summary>
    MonsterPieceScript.BaseType GetGoblinSlimePairPiece(int index)
    {
        if(index < GameConfig.Instance.TowerSizeForAdvancedMonster)
            return MonsterPieceScript.BaseType.Goblin;

        float rnd = UnityEngine.Random.Range(0, 100);
        float chance =  GameConfigData.Instance.ObjectSpawnData.SpawnAdvancedMonsterBase + 
                        ((index - GameConfig.Instance.TowerSizeForAdvancedMonster) * GameConfigData.Instance.ObjectSpawnData.SpawnAdvancedMonsterAdd);

        if(rnd < chance)
            return MonsterPieceScript.BaseType.Slime;

        return MonsterPieceScript.BaseType.Goblin;
    }

    /// <summary>
    /// Same rule: ForestGiant is basic, StoneGiant is advanced.
    /// </summary>
    MonsterPieceScript.BaseType GetTreeRockPairPiece(int index)
    {
        if(index < GameConfig.Instance.TowerSizeForAdvancedMonster)
            return MonsterPieceScript.BaseType.ForestGiant;

        float rnd = UnityEngine.Random.Range(0, 100);
        float chance =  GameConfigData.Instance.ObjectSpawnData.SpawnAdvancedMonsterBase + 
                        ((index - GameConfig.Instance.TowerSizeForAdvancedMonster) * GameConfigData.Instance.ObjectSpawnData.SpawnAdvancedMonsterAdd);

        if(rnd < chance)
            return MonsterPieceScript.BaseType.StoneGiant;

        return MonsterPieceScript.BaseType.ForestGiant;
    }

    /// <summary>
    /// Index 1 to 3 select those pairs; any other value gives Orc_ArmoredOrc.
    /// </summary>
    PairType GetPairType(int index)
    {
        PairType type = PairType.Orc_ArmoredOrc;

        if(index == 1)
                type = PairType.Skeleton_UndeadMage;
        if(index == 2)
                type = PairType.Goblin_Slime;
        if(index == 3)
                type = PairType.Forest_MountainGiant;

        return type;
    }
}
