/*
 * Debug panel that copies GameConfig singleton tuning values into number inputs and toggles on
 * Start, then writes the edited values back when SetConfigValues is called. Like GameConfig, it
 * keeps one persistent instance across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameConfigDebug : MonoBehaviour
{
  public static GameConfigDebug Instance { get; private set; }

  public InputNumber BiggestTower;
  public InputNumber AdvancedMonster;
  public InputNumber MonsterTurnSpawn;
  public InputNumber SpawnAdditional;
  public InputNumber SpawnAdditionalAdd;
  public InputNumber VillageSingleMatchMax;
  public Toggle MaxVillageMatches;
  public Toggle AddOnMonsterSlayToggle;

  private int CurrentConfig = 0;

  private void Awake()
  {
    // The first instance is kept; any later copy destroys its own GameObject and returns before
    // DontDestroyOnLoad.
    if (Instance == null)
    {
      Instance = this;
    }
    else if (Instance != this)
    {
      Destroy(this.gameObject);
      return;
    }
    DontDestroyOnLoad(gameObject);
  }

  // Use this for initialization
  void Start()
  {
    // Needs GameConfig.Instance to be set already; GameConfig's Awake sets it and assigns these
    // defaults.
    BiggestTower.SetValue(GameConfig.Instance.BiggestTowerSize);
    AdvancedMonster.SetValue(GameConfig.Instance.TowerSizeForAdvancedMonster);
    MonsterTurnSpawn.SetValue(GameConfig.Instance.MonsterTurnSpawn);
    SpawnAdditional.SetValue(GameConfig.Instance.AdditionalMonsterSpawnBase);
    SpawnAdditionalAdd.SetValue(GameConfig.Instance.AdditionalMonsterspawnPerMaxTower);
    VillageSingleMatchMax.SetValue(GameConfig.Instance.VillageSingleMatchMax);
    MaxVillageMatches.isOn = GameConfig.Instance.CanMatchSameVillageMax;
    // This toggle is bound to AddBasePiecesOnMonsterSlay; AddMonsterOnMonsterSlay has no control
    // here.
    AddOnMonsterSlayToggle.isOn = GameConfig.Instance.AddBasePiecesOnMonsterSlay;
  }

  // Update is called once per frame
  void Update()
  {

  }

  /// <summary>
  /// Each value is assigned exactly as its InputNumber or Toggle returns it, with no clamping in
  /// this method.
  /// </summary>
  public void SetConfigValues()
  {
    GameConfig.Instance.BiggestTowerSize = BiggestTower.Value;
    GameConfig.Instance.TowerSizeForAdvancedMonster = AdvancedMonster.Value;
    GameConfig.Instance.MonsterTurnSpawn = MonsterTurnSpawn.Value;
    GameConfig.Instance.AdditionalMonsterSpawnBase = SpawnAdditional.Value;
    GameConfig.Instance.AdditionalMonsterspawnPerMaxTower = SpawnAdditionalAdd.Value;
    GameConfig.Instance.VillageSingleMatchMax = VillageSingleMatchMax.Value;
    GameConfig.Instance.CanMatchSameVillageMax = MaxVillageMatches.isOn;
    GameConfig.Instance.AddBasePiecesOnMonsterSlay = AddOnMonsterSlayToggle.isOn;
  }
}
