using UnityEngine;

public class GameConfig : MonoBehaviour
{
  public static GameConfig Instance { get; private set; }
  public bool ConsumeMonsters { get; set; }
  public bool ConsumeDungeons { get; set; }
  public bool SpawnAtEdge { get; set; }
  public bool SingleCellShift { get; set; }
  public bool NoD10Match { get; set; }
  public bool D10MatchD10 { get; set; }
  public bool HeroMonsterCharge { get; set; }
  public string HeroSpell { get; set; }
  public string BasicMonster { get; set; }
  public string Level5Monster { get; set; }
  public string Level10Monster { get; set; }
	
  /// <summary>
  /// PiecesCanSnap and PieceMoveTime are not reset in Awake, so their Inspector values are kept.
  /// </summary>
  public bool PiecesCanSnap;
  public float PieceMoveTime = 0.5f;

  [HideInInspector]
  public int BiggestTowerSize = 5; //How many of a piece it needs to get the big monster
  [HideInInspector]
  public int TowerSizeForAdvancedMonster = 5;
  [HideInInspector]
  public int MonsterTurnSpawn = 4; //The monster will spawn once every X turns
  [HideInInspector]
  public bool TurnSpawnReducePerTower; //Does the amount of turns once's monster spawn get effected by the size of this tower
  [HideInInspector]
  public int AdditionalMonsterSpawnBase;
  [HideInInspector]
  public int AdditionalMonsterspawnPerMaxTower = 10; //How many additional piece slots to spawn in a dungenon per every time the biggest tower is exceeded
  [HideInInspector]
  public int VillageSingleMatchMax = 5;
  [HideInInspector]
  public bool CanMatchSameVillageMax = true;
  [HideInInspector]
  public bool DragonSpawnFromStory = true;
  [HideInInspector]
  public bool AddBasePiecesOnMonsterSlay;
  [HideInInspector]
  public bool AddMonsterOnMonsterSlay;

  /// <summary>
  /// Not reset in Awake, unlike the hidden fields above.
  /// </summary>
  [HideInInspector]
  public int GemSpawnChance = 45;
  [HideInInspector]
  public int TokenSpawnChance = 20;

  /// <summary>
  /// The first instance wins and survives scene loads; later copies destroy their own GameObject
  /// and return before touching any values.
  /// </summary>
  private void Awake()
  {
    if(Instance == null)
    {
      Instance = this;
    }
    else if(Instance != this)
    {
      Destroy(gameObject);
      return;
    }
    DontDestroyOnLoad(gameObject);

    // Every hidden field is reset here, so values serialized in the scene never take effect.
    BiggestTowerSize = 5;
    TowerSizeForAdvancedMonster = 5;
    MonsterTurnSpawn = 4;
    TurnSpawnReducePerTower = false;
    AdditionalMonsterSpawnBase = 0;
    AdditionalMonsterspawnPerMaxTower = 10;
    VillageSingleMatchMax = 5;
    CanMatchSameVillageMax = true;
    DragonSpawnFromStory = true;
    AddBasePiecesOnMonsterSlay = false;
    AddMonsterOnMonsterSlay = false;

    // The properties have no initializers, so these assignments are their only defaults.
    ConsumeMonsters = true;
    ConsumeDungeons = false;
    NoD10Match = true;
    D10MatchD10 = true;
    SpawnAtEdge = false;
    SingleCellShift = false;
    HeroMonsterCharge = true;
    HeroSpell = "Bomb";
    BasicMonster = MonsterTypeContainer.GetMonsterString(MonsterPieceScript.BaseType.Monster);
    Level5Monster = MonsterTypeContainer.GetMonsterString(MonsterPieceScript.BaseType.Monster);
    Level10Monster = MonsterTypeContainer.GetMonsterString(MonsterPieceScript.BaseType.Dragon);
  }
}
