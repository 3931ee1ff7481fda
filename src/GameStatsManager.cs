/*
 * Keeps per-game statistics and the running score as a scene singleton. Start subscribes to game
 * events: swipes, scroll and treasure collection, and monster slays update counters and
 * ScoreTotal, with amounts taken from GameScoringController. SlayStatsUpdate is called separately
 * to count kills by monster level and type. CalculateEndGameScore turns ScoreTotal into
 * FinalGameScore, and server results arrive as JSON through AddStatsFromServer and are forwarded
 * to LeaderStatistics.
 */
using UnityEngine;
using DG.Tweening;

public class GameStatsManager : MonoBehaviour {

	[HideInInspector]
	public int GoblinTreasures;

	[HideInInspector]
	public int SkeletonsKilled;

	[HideInInspector]
	public int WizardsKilled;

	[HideInInspector]
	public int GameSwipeCount;

	[HideInInspector]
	public int SwipeCountDragonKill;

	[HideInInspector]
	public int SwipeCountQuestCompletion;

	[HideInInspector]
	public int BonusGems;

	[HideInInspector]
	public int BonusTokens;

	[HideInInspector]
	public int CurrentMonsterCount;
	
	[HideInInspector]
	public int CurrentTreeCount;

	[HideInInspector]
	public int CurrentRockCount;
	
	/// <summary>
	/// This is null until AddStatsFromServer runs, and ClearStatsFromServer sets it back to null.
	/// </summary>
	[HideInInspector]
	public DrariNorServerStatsResults GameServerStatsData;
		
	public IntProperty TreeMergeCount = new IntProperty();
	public IntProperty RockMergeCount = new IntProperty();
	public IntProperty DungeonMergeCount = new IntProperty();
	public IntProperty VillageMergeCount = new IntProperty();
	public IntProperty MonstersM1Slayed = new IntProperty();
	public IntProperty MonstersM2Slayed = new IntProperty();
	public IntProperty MonstersDSlayed = new IntProperty();

	public IntProperty ScoreTotal = new IntProperty();
	public IntProperty ScoreDisplayTotal = new IntProperty();
	public IntProperty BiggestCombo = new IntProperty();
	public IntProperty FinalGameScore = new IntProperty();
	
	public IntProperty ScrollsCollected = new IntProperty();
	public IntProperty FriendsSummoned = new IntProperty();

	/// <summary>
	/// Display and actual values are kept in pairs; Awake gives both the same start values, and
	/// Start copies the configured slay maximum into both.
	/// </summary>
	public IntProperty StrengthSlayDisplayCounter = new IntProperty();
	public IntProperty StrengthSlayCounter = new IntProperty();

	public IntProperty StrengthSlayDisplayMax = new IntProperty();
	public IntProperty StrengthSlayMax = new IntProperty();

	public IntProperty HeroDisplayStrength = new IntProperty();
	public IntProperty HeroStrength = new IntProperty();
			
	/// <summary>
	/// These hold the current hero's quest and platinum progression as read in Start, and stay 0
	/// when HeroData is not yet available.
	/// </summary>
	public int PreviousQuestProgression;
	public int PreviousPlatinumProgression;
	
	// Singleton stuff
	public static GameStatsManager Instance
    {
        get;
        private set;
    }
	
	void Awake()
    {
        // A duplicate destroys its own GameObject and leaves Instance with the existing manager.
        if (Instance != null && Instance != this)
        {
            Destroy( gameObject );
            return;
        }
        Instance = this;

        HeroDisplayStrength.Value = 1;
        HeroStrength.Value = 1;

        StrengthSlayDisplayMax.Value = 5;
        StrengthSlayMax.Value = 5;

        StrengthSlayDisplayCounter.Value = 0;
        StrengthSlayCounter.Value = 0;

   }

	// Use this for initialization
	void Start () {

		GameEventsManager.Instance.monsterSlayEvent += Instance_monsterSlayEvent;
		GameEventsManager.Instance.treasureCollectedEvent += Instance_treasureCollectedEvent;
		GameEventsManager.Instance.scrollCollectedEvent += Instance_scrollCollectedEvent;
		GameEventsManager.Instance.boardSwipedEvent += Instance_boardSwipedEvent;

		// GetStrengthLevel maps the current hero strength to the slay maximum.
		StrengthSlayMax.Value = GameConfigData.Instance.GetStrengthLevel(HeroStrength.Value);
		StrengthSlayDisplayMax.Value = StrengthSlayMax.Value;

        // NOTE: hero may not exist at this point yet since this initalized BEFORE all others 
        //          (specifically the hero data is setup AFTER this is set (at the moment)
        if(HeroData.Instance != null)
        {
           string cHeroName = HeroData.Instance.CurrentHeroName;
            HeroLevelData cHeroLevelData = HeroData.Instance.GetHeroLevelData(cHeroName);

            PreviousQuestProgression = cHeroLevelData.QuestProgression;
            PreviousPlatinumProgression = cHeroLevelData.PlatinumProgression;
        }


	}

    public void ClearStatsFromServer()
    {
      GameServerStatsData = null;
    }

    public void AddStatsFromServer(string jsonRewards)
    {
       GameServerStatsData = PlayFab.Json.JsonWrapper.DeserializeObject<DrariNorServerStatsResults>(jsonRewards);

		LeaderStatistics.Instance.GameQuestCompleted(GameServerStatsData.HeroQuestsCompleted);
		LeaderStatistics.Instance.GameDragonsSlainTotal(GameServerStatsData.DragonsTotal);
		// Only this game's level 0 and level 1 kills are summed here; level 2 kills are not
		// included.
		int totalM1M2 =  this.MonstersM1Slayed.Value +  this.MonstersM2Slayed.Value;
		LeaderStatistics.Instance.GameMonstersSlain(totalM1M2, GameServerStatsData.MonstersTotal);
    }

	public void CalculateEndGameScore(int heroPercent, int levelPercent)
	{
		// Bonuses compound: with ScoreTotal 1000, heroPercent 10 and levelPercent 20, the hero
		// bonus gives 1100, and the level bonus on that gives 1320 rather than 1300. The result is
		// truncated to int.
		float score = (float)this.ScoreTotal.Value;
		float heroPercentBonus = (score * heroPercent) * 0.01f;
		score += heroPercentBonus;
		float levelPercentBonus = (score * levelPercent) * 0.01f;
		score += levelPercentBonus;
		this.FinalGameScore.Value = (int)score;
	}

	void Instance_boardSwipedEvent ()
	{
		GameSwipeCount++;
	}

	void Instance_scrollCollectedEvent (GridCell cell)
	{
		ScrollsCollected.Value++;
	}

	void Instance_treasureCollectedEvent (BoardPiece treasurePiece)
	{
		// The same chest amount is added to the total and stored on the treasure piece's script.
		int score = GameScoringController.Instance.GetChestScoreAmount();
		ScoreTotal.Value += score;

		TreasurePieceScript treasure = treasurePiece.GetComponent<TreasurePieceScript>();
		treasure.AwardedLoot = score;
        
	}

	public int BoardTowerValue()
	{
        // Each full tower counts 5, plus the largest sub-tower: 2 full towers and a sub-tower of 3
        // give 13.
        int boardTowerValue = BoardStatus.Instance.NumMaxTowers * 5;
		boardTowerValue += BoardStatus.Instance.BiggestSubTower;
		return boardTowerValue;
	}

	public void SlayStatsUpdate(BoardPiece monsterpiece)
	{
		MonsterPieceScript mp = monsterpiece.GetComponent<MonsterPieceScript>();
		// MonsterLevel 0, 1 and 2 each feed their own counter; any other level reaches only the
		// type checks below.
		if(mp.MonsterLevel == 0){
			MonstersM1Slayed.Value++;
		}
		if(mp.MonsterLevel == 1){
			MonstersM2Slayed.Value++;
		}
		if(mp.MonsterLevel == 2){
			MonstersDSlayed.Value++;
			// The first level 2 kill records the swipe count and reports it to LeaderStatistics
			// when present; the fifth kill stores the swipe count in SwipeCountQuestCompletion.
			if(MonstersDSlayed.Value == 1){
				SwipeCountDragonKill = GameSwipeCount;
				if(LeaderStatistics.Instance != null){
					LeaderStatistics.Instance.GameDragonSlainMoves(SwipeCountDragonKill);
				}
			}
			if(MonstersDSlayed.Value == 5){
				SwipeCountQuestCompletion = GameSwipeCount;
			}
		}

		if(mp.MonsterType == MonsterPieceScript.BaseType.Skeleton){
			SkeletonsKilled++;
		}
		
		if(mp.MonsterType == MonsterPieceScript.BaseType.UndeadMage){
			WizardsKilled++;
		}
		
	}

	void Instance_monsterSlayEvent (BoardPiece heroPiece, BoardPiece monsterpiece, int comboCount)
	{
        int boardTowerValue = BoardTowerValue();
    	MonsterPieceScript mp = monsterpiece.GetComponent<MonsterPieceScript>();

		int score = GameScoringController.Instance.GetMonsterScoreAmount(mp.MonsterLevel, boardTowerValue, comboCount);

		// With the loot_06 item, combos of 2 or more double the score. The item's activation is
		// then reported at the hero's cell, taken from the hero piece when one is given, otherwise
		// from the board.
		if(LootData.Instance.HasLootItem("loot_06") && comboCount > 1)
		{
			score *= 2;

			if(heroPiece != null)
			{
				LootData.Instance.LootItemActivated("loot_06", heroPiece.Cell.column, heroPiece.Cell.row);
			}
			else
			{
				GridCell heroCell = PuzzleGameBoard.Instance.GetHeroCell();
				LootData.Instance.LootItemActivated("loot_06", heroCell.column, heroCell.row);
			}
		}
		
		ScoreTotal.Value += score;
		// The stored amount includes any doubling.
		mp.AwardedLoot = score;

		if(comboCount > BiggestCombo.Value)
		{
			BiggestCombo.Value = comboCount;
		}
		
	}
}
