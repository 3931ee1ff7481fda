/*
 * Queues quest actions raised by board events and plays them one at a time after a swipe. Event
 * handlers append QuestAction entries. PerformPostSwipeActions starts a coroutine that takes the
 * head of the list, hands it EndQuestMethod as its end callback, and polls until the list shrinks
 * before going on. IsBusy stays true from queueing or start until the list drains. Village merges
 * walk an ordered list of QuestStoryEvent entries through CurrentQuestEvent. Tower entry is
 * limited by a counter that allows at most one flagged tower, and none while a dragon piece
 * exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One queued step: its Type picks the branch in ActivateNextAction, Args carries a string such as
/// a kingdom or friend name, and ExtraObject carries the BoardPiece for spawn actions.
/// </summary>
public class QuestAction
{
	public enum Actions
	{
		DragonSlay,
		HeroStory,
		LootKeyRewards,
		KingdomChange,
		ChangeWeather,
		SpawnFriend,
		SpawnDragon
	}

	public QuestAction.Actions Type;
	public string Args;
	public System.Object ExtraObject;

	public QuestAction(QuestAction.Actions type, string args, System.Object extra=null)
	{
		Type = type;
		Args = args;
		ExtraObject = extra;
	}
}


[System.Serializable]
public class QuestStoryEvent
{
	public enum Events
	{
		VillageMerge,
		DungeonMerge,

	}

	public Events Type;
	public string Args;
	public QuestAction.Actions Action;
	public string ActionArgs;
	public bool CheckMultiple;

	public QuestStoryEvent(Events type, string args, QuestAction.Actions action, string actionArgs,
		bool multiple=false)
	{
		Type = type;
		Args = args;
		Action = action;
		ActionArgs = actionArgs;
		CheckMultiple = multiple;
	}
}

public class QuestActionController : MonoBehaviour
{

	public static QuestActionController Instance {get; private set;}


	public GameObject FireworksControllerPrefab;
	private FireworksScript Fireworks;

	public bool IsBusy {get; private set;}
	private List<QuestStoryEvent> QuestEvents;
	private List<QuestAction> QuestActions;
	/// <summary>
	/// Index of the next unfired entry in QuestEvents; it only moves forward.
	/// </summary>
	private int CurrentQuestEvent;

	/// <summary>
	/// Number of towers currently flagged enterable, kept at 0 or 1 by SetTowerEnterable.
	/// </summary>
	private int TowerFlagCount;
	public BoardPiece VillageEnteredPiece {get; private set;}

	private void Awake()
	{
		// A duplicate instance destroys its own object, leaving the first as Instance.
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;

		QuestEvents = new List<QuestStoryEvent>();
	}

	// Use this for initialization
	void Start ()
	{
		QuestActions = new List<QuestAction>();

		// Subscribes in Start, after other objects' Awake, so the board and event singletons are
		// expected to exist.
		PuzzleBoardController.Instance.startSwipeEvent += Instance_startSwipeEvent;
		PuzzleBoardController.Instance.endSwipeEvent += Instance_endSwipeEvent;
		GameEventsManager.Instance.maxDungeonCreatedEvent += Instance_maxDungeonCreatedEvent;
		GameEventsManager.Instance.maxVillageCreatedEvent += Instance_maxVillageCreatedEvent;

		GameEventsManager.Instance.dungeonMergeEvent += Instance_dungeonMergeEvent;
		GameEventsManager.Instance.villageMergeEvent += Instance_villageMergeEvent;
		GameEventsManager.Instance.dungeonCreatedEvent += Instance_dungeonCreatedEvent;
		GameEventsManager.Instance.villageCreatedEvent += Instance_villageCreatedEvent;

		GameEventsManager.Instance.dragonSlayEvent += Instance_dragonSlayEvent;

		IsBusy = false;
	}

	public void AddKingdomChangeAction(GameDefines.GameWorlds kingdom)
	{
	}

	public void PerformPostSwipeActions()
	{
		// With nothing queued, IsBusy is left untouched, so it remains whatever earlier calls set
		// it to.
		if (QuestActions.Count == 0)
			return;
		IsBusy = true;
		StartCoroutine(QuestActionCoroutine());
	}

	//QUEST ACTION CODE
	private IEnumerator QuestActionCoroutine()
	{
		//Any quest actions must be carried out here.
		while (QuestActions.Count > 0)
		{
			// Each action signals completion only by removing the list head, so a change in count
			// is the cue to start the next one.
			int currentCount = QuestActions.Count;
			ActivateNextAction(EndQuestMethod);
			while (currentCount == QuestActions.Count)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
		yield return new WaitForSeconds(0.1f);
		IsBusy = false;
	}

	private void EndQuestMethod()
	{
		// Always removes the head, which is the action started by ActivateNextAction.
		QuestActions.RemoveAt(0);
	}


	private void ActivateNextAction(Action endAction)
	{
		QuestAction action = QuestActions[0];
		switch (action.Type)
		{
		case QuestAction.Actions.DragonSlay:
			StartCoroutine(DragonSlayCoroutine(endAction));
			break;
		case QuestAction.Actions.HeroStory:
			StoryController.Instance.ShowNextStoryChapter(endAction);
			break;
		case QuestAction.Actions.LootKeyRewards:
			// Keys equal monsters slain, capped at 5, plus one in a platinum game: 7 slain in a
			// platinum game gives 6 keys.
			int amountOfRewardKeys = GameStatsManager.Instance.MonstersDSlayed.Value > 5 ? 5: GameStatsManager.Instance.MonstersDSlayed.Value;
			if (HeroData.Instance.PlatinumGame)
			{
				amountOfRewardKeys += 1;
				PieceContainerManager.Instance.RemovePiecesPlatinum();
			}
			GameStatsManager.Instance.BonusTokens += amountOfRewardKeys;
			//Add rewards
			KeysReward reward = new KeysReward();
			reward.KeyData = null;
			reward.Count = amountOfRewardKeys;
			RewardsController.Instance.AddKeysReward(reward);
			endAction();
			break;
		case QuestAction.Actions.ChangeWeather:
			endAction();
			break;
		case QuestAction.Actions.KingdomChange:
			//Make the kingdom change here.
			GameDefines.GameWorlds newKingdom = GameDefines.GetKingdom(action.Args);
			KingdomGameResourceManager.Instance.ChangeKingdom(newKingdom);
			StartCoroutine(KingdomChangeCoroutine(1.0f, endAction));
			break;
		case QuestAction.Actions.SpawnFriend:
			Debug.Log ("Spawning Friend!!!!!!!!!!!!!!");
			// ExtraObject is cast back to the BoardPiece stored when the action was queued, and
			// its cell is where the friend is added.
			VillageEnteredPiece = (BoardPiece)action.ExtraObject;
			PuzzleGameBoard.Instance.AddFriendToBoard(action.Args, VillageEnteredPiece.Cell);
			endAction();
			break;
		case QuestAction.Actions.SpawnDragon:
			Debug.Log ("Spawning Dragon!!!!!!!!!!!!!!");
			VillageEnteredPiece = (BoardPiece)action.ExtraObject;
			PuzzleGameBoard.Instance.AddRandomDragon(VillageEnteredPiece.Cell);
			endAction();
			break;
		default:
			break;
		}
	}

	private IEnumerator DragonSlayCoroutine(Action endAction)
	{
		IsBusy = true;
		GameObject fworksObject = Instantiate(FireworksControllerPrefab) as GameObject;
		Fireworks = fworksObject.GetComponent<FireworksScript>();
		yield return new WaitForSeconds(2.2f);
		// Three fireworks play for each slain monster, capped at five rounds, so 8 slain plays 15
		// fireworks.
		int slayed = GameStatsManager.Instance.MonstersDSlayed.Value;
		if (slayed > 5)
			slayed = 5;
		while (slayed > 0)
		{
			//KEEP DOING THIS FOR EACH SLAYED DRAGON
			Fireworks.DoOneFirework();
			float delay = UnityEngine.Random.Range(0.1f, 0.2f);
			yield return new WaitForSeconds(delay);
			Fireworks.DoOneFirework();
			delay = UnityEngine.Random.Range(0.1f, 0.2f);
			yield return new WaitForSeconds(delay);
			Fireworks.DoOneFirework();
			delay = UnityEngine.Random.Range(0.5f, 1.1f);
			yield return new WaitForSeconds(delay);
			slayed--;
		}
		yield return new WaitForSeconds(0.5f);
		Destroy(fworksObject);
		Fireworks = null;
		if (endAction != null)
		{
			endAction();
		}
	}

	private IEnumerator KingdomChangeCoroutine(float wait, Action endAction)
	{
		yield return new WaitForSeconds(wait);
		if (endAction != null)
		{
			endAction();
		}
	}

	//BOARD EVENTS
	private void Instance_dragonSlayEvent(BoardPiece piece)
	{
		// The order matters because the queue runs head first: fireworks, then the story chapter,
		// then key rewards.
		QuestActions.Add(new QuestAction(QuestAction.Actions.DragonSlay, string.Empty));
		QuestActions.Add(new QuestAction(QuestAction.Actions.HeroStory, string.Empty));
		QuestActions.Add(new QuestAction(QuestAction.Actions.LootKeyRewards, string.Empty));
		// Marks the controller busy before PerformPostSwipeActions is called, so callers see
		// pending work at once.
		IsBusy = true; //Make sure that we are busy before we set off the dragon action.
	}

	//EVENTS
	private bool CheckCurrentVillageMergeEvent(int level)
	{
		// Once every rule has fired, further merges do nothing.
		if (QuestEvents.Count == CurrentQuestEvent)
			return false;

		if (QuestEvents[CurrentQuestEvent].Type != QuestStoryEvent.Events.VillageMerge)
			return false;
		// Args must parse as an integer; for a rule "3", a merge to level 3 or higher fires it.
		int eventVillageLevel = int.Parse(QuestEvents[CurrentQuestEvent].Args);
		if (level < eventVillageLevel)
			return false;
		QuestActions.Add(new QuestAction(QuestEvents[CurrentQuestEvent].Action, QuestEvents[CurrentQuestEvent].ActionArgs));

		// With rules ["3", multiple] and ["2"], one level-3 merge fires both; without the flag the
		// second waits for the next merge.
		bool checkForMore = QuestEvents[CurrentQuestEvent].CheckMultiple;
		CurrentQuestEvent++;
		return checkForMore;
	}

	public void HeroEnteredVillageEvent(BoardPiece piece, string friendName)
	{
		// Suppresses resource spawning for the current swipe while the friend spawn is queued.
		PuzzleGameBoard.Instance.PreventResourceSpawnThisSwipe = true;
		QuestActions.Add(new QuestAction(QuestAction.Actions.SpawnFriend, friendName, piece));
	}

	public void HeroEnteredTowerEvent(BoardPiece piece)
	{
		if (GameConfig.Instance.DragonSpawnFromStory)
		{
			PuzzleGameBoard.Instance.PreventResourceSpawnThisSwipe = true;
			QuestActions.Add(new QuestAction(QuestAction.Actions.SpawnDragon, string.Empty, piece));
		}
	}

	//BOARD EVENTS

	private void Instance_startSwipeEvent()
	{

	}

	private void Instance_endSwipeEvent()
	{

	}

	private void Instance_maxVillageCreatedEvent(BoardPiece piece)
	{
		VillagePieceScript village = piece.GetComponent<VillagePieceScript>();
		village.HeroCanEnter = true;
	}

	private void Instance_maxDungeonCreatedEvent(BoardPiece piece)
	{
		TowerPieceScript dungeon = piece.GetComponent<TowerPieceScript>();
		SetTowerEnterable(dungeon, true);
	}

	public void SetTowerEnterable(TowerPieceScript tower, bool enter)
	{
		if (!enter)
		{
			// Lowers the counter only if this tower held the flag, so clearing an unflagged tower
			// leaves it unchanged.
			if (tower.HeroCanEnter)
			{
				tower.HeroCanEnter = false;
				if (TowerFlagCount > 0)
					TowerFlagCount--;
			}
		}
		else
		{
			// Refuses while another tower is flagged or a dragon piece exists, so at most one
			// tower is enterable at a time.
			if (TowerFlagCount > 0 || PuzzleGameBoard.Instance.DragonPiece != null)
				return;
			TowerFlagCount++;
			tower.HeroCanEnter = true;
		}
	}

	private void Instance_dungeonMergeEvent(int sub1,
											int sub2,
											int level,
											BoardPiece newPiece,
											GridCell cell)
	{

	}

	private void Instance_villageMergeEvent(int sub1,
											int sub2,
											int level,
											BoardPiece newPiece,
											GridCell cell)
	{
		//Check for any quests that may kick in.
		for (bool checkForMore=true; checkForMore; checkForMore = CheckCurrentVillageMergeEvent(level));
	}

	private void Instance_dungeonCreatedEvent(int sub1,
		int sub2,
		BoardPiece newPiece,
		GridCell cell)
	{
	}

	private void Instance_villageCreatedEvent(int sub1,
		int sub2,
		BoardPiece newPiece,
		GridCell cell)
	{
	}
}
