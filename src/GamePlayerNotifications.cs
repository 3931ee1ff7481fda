/*
 * Queues first-time tutorial notifications for the game board. On Start, unless the game is
 * offline, it checks a stored flag for each tutorial. The intro is queued at once, and for every
 * other unrecorded tutorial it hooks the board or game event that triggers it. Each handler adds a
 * note to PendingNotifications, unhooks itself and records the flag. Callers pull notes one at a
 * time through ActivateGameNotification, which passes the head of the queue to
 * GameNotificationController and drops it when that display finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePlayerNotifications : MonoBehaviour
{
	public enum GameNotificationsEnum
	{
		GameIntro,
		ResourceMerge,
		VillageGen,
		MaxVillageGen,
		TowerGen,
		MaxTowerGen,
		ScrollGen,
		MonsterGen,
		FriendGen,
		DragonGen,
		Monsterslay
	}

	public static GamePlayerNotifications Instance { get; private set; }
	
	private List< GameNotificationObject > PendingNotifications = new List<GameNotificationObject>();
	private GridCell ShowCel;
	private System.Action EndNotificationAction;

	public int NotificationsWaiting { get { return PendingNotifications.Count; } }

	// Use this for initialization
	void Awake () 
	{
		if ( Instance != null && Instance != this )
		{
			GameObject.Destroy( this.gameObject );
			return;
		}
		Instance = this;
	}

	void Start()
	{
		// Offline games get no tutorials: nothing is queued and no events are hooked.
		if ( GameController.Instance.IsOfflineGame == true )
		{
			return;
		}
		// Each enum name is looked up once through UserNotificationData before any status is
		// checked; the returned values are discarded.
		System.Array values = System.Enum.GetValues( typeof( GameNotificationsEnum ) );
		foreach ( GameNotificationsEnum item in values )
		{
			UserNotificationData.Instance.GetEntry( item.ToString() );
		}

		// A false status means the tutorial has not been recorded yet; the intro is queued at
		// once, and the rest wait on their trigger event.
		if ( GetCurrentStatus( GameNotificationsEnum.GameIntro ) == false )
		{
			CheckGameStartedEvents();
		}
		if ( GetCurrentStatus( GameNotificationsEnum.ResourceMerge ) == false )
		{
			// Rock and tree merges share one flag, so both handlers are hooked and the first to
			// fire unhooks both.
			GameEventsManager.Instance.rockMergeEvent += Instance_rockMergeEvent;
			GameEventsManager.Instance.treeMergeEvent += Instance_treeMergeEvent;
		}
		if ( GetCurrentStatus( GameNotificationsEnum.VillageGen ) == false )
		{
			GameEventsManager.Instance.villageCreatedEvent += Instance_villageCreatedEvent;
		}
		if ( GetCurrentStatus( GameNotificationsEnum.MaxVillageGen ) == false )
		{
			GameEventsManager.Instance.maxVillageCreatedEvent += Instance_maxVillageCreatedEvent;
		}
		if ( GetCurrentStatus( GameNotificationsEnum.TowerGen ) == false )
		{
			GameEventsManager.Instance.dungeonCreatedEvent += Instance_dungeonCreatedEvent;
		}
		if ( GetCurrentStatus( GameNotificationsEnum.MaxTowerGen ) == false )
		{
			GameEventsManager.Instance.maxDungeonCreatedEvent += Instance_maxDungeonCreatedEvent;
		}
		if ( GetCurrentStatus( GameNotificationsEnum.ScrollGen ) == false )
		{
			PuzzleGameBoard.Instance.scrollGeneratedEvent += Instance_scrollGeneratedEvent;
		}
		if ( GetCurrentStatus( GameNotificationsEnum.MonsterGen ) == false )
		{
			PuzzleGameBoard.Instance.monsterGeneratedEvent += Instance_monsterGeneratedEvent;
		}
		if ( GetCurrentStatus( GameNotificationsEnum.FriendGen ) == false )
		{
			PuzzleGameBoard.Instance.friendSpawnedEvent += Instance_friendSpawnedEvent;
		}
		if ( GetCurrentStatus( GameNotificationsEnum.DragonGen ) == false )
		{
			PuzzleGameBoard.Instance.dragonSpawnedEvent += Instance_dragonSpawnedEvent;
		}
		if ( GetCurrentStatus( GameNotificationsEnum.Monsterslay ) == false )
		{
			PuzzleGameBoard.Instance.monsterSlayEvent += Instance_monsterSlayEvent;
		}
	}

	/// <summary>
	/// Reads the flag that SetStatus writes under the same enum name.
	/// </summary>
	bool GetCurrentStatus( GameNotificationsEnum value )
	{
		return UserNotificationData.Instance.GetEntry( value.ToString() );
	}

	void SetStatus( GameNotificationsEnum value )
	{
		UserNotificationData.Instance.SetEntry( value.ToString(), true );
	}

	/// <summary>
	/// Shows only the oldest queued note; call it only when NotificationsWaiting is above zero, as
	/// index 0 of an empty list throws.
	/// </summary>
	public void ActivateGameNotification( System.Action completeAction )
	{
		// Stored first, as with notifications off the finish callback runs inside ShowNotification.
		EndNotificationAction = completeAction;
		// FinishedGameNotification is passed instead of the caller's action so the queue is
		// trimmed before the caller resumes.
		GameNotificationController.Instance.ShowNotification( PendingNotifications[ 0 ], FinishedGameNotification );
	}

	void FinishedGameNotification()
	{
		// The finished note is removed before the caller is told, so NotificationsWaiting already
		// counts the rest. With the intro and trees queued, finishing the intro leaves the trees
		// note at index 0 and a count of one.
		PendingNotifications.RemoveAt(0);
		if ( EndNotificationAction != null )
		{
			EndNotificationAction();
		}
	}

	void CheckGameStartedEvents()
	{
		// The intro is a swipe tutorial with no cell; it is marked as recorded as soon as it is
		// queued, not when it is shown.
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Swiper, "[GAMEPLAY]", "[GAMEPLAY_TUT]" );
		PendingNotifications.Add( newNote );
		SetStatus( GameNotificationsEnum.GameIntro );
	}

	/// <summary>
	/// Every trigger handler follows one pattern: queue a note, unhook itself so later events queue
	/// nothing more, and record the flag.
	/// </summary>
	void Instance_monsterSlayEvent ( BoardPiece heroPiece, BoardPiece monsterPiece )
	{
		// Strength notes carry no cell; the controller shows them without a board arrow.
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Strength, "[HERO_STRENGTH]", "[STRENGTH_TUT]" );
		PendingNotifications.Add( newNote );
		PuzzleGameBoard.Instance.monsterSlayEvent -= Instance_monsterSlayEvent;
		SetStatus( GameNotificationsEnum.Monsterslay );
	}

	void Instance_friendSpawnedEvent (GridCell obj)
	{
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[FRIEND_SPAWN]", "[FRIEND_SPAWN_TUT]", obj );
		PendingNotifications.Add( newNote );
		PuzzleGameBoard.Instance.friendSpawnedEvent -= Instance_friendSpawnedEvent;
		SetStatus( GameNotificationsEnum.FriendGen );
	}

	void Instance_scrollGeneratedEvent (GridCell obj)
	{
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[SCROLL]", "[SCROLL_TUT]", obj );
		PendingNotifications.Add( newNote );
		PuzzleGameBoard.Instance.scrollGeneratedEvent -= Instance_scrollGeneratedEvent;
		SetStatus( GameNotificationsEnum.ScrollGen );
	}

	void Instance_monsterGeneratedEvent (GridCell obj)
	{
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[MONSTER]", "[MONSTER_TUT]", obj );
		PendingNotifications.Add( newNote );
		PuzzleGameBoard.Instance.monsterGeneratedEvent -= Instance_monsterGeneratedEvent;
		SetStatus( GameNotificationsEnum.MonsterGen );
	}

	void Instance_dragonSpawnedEvent (GridCell obj)
	{
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[DRAGON]", "[DRAGON_TUT]", obj );
		PendingNotifications.Add( newNote );
		PuzzleGameBoard.Instance.dragonSpawnedEvent -= Instance_dragonSpawnedEvent;
		SetStatus( GameNotificationsEnum.DragonGen );
	}

	void Instance_dungeonCreatedEvent (int sub1, int sub2, BoardPiece newPiece, GridCell cell)
	{
		// The event's cell becomes the note's target cell.
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[TOWER]", "[TOWER_TUT]", cell );
		PendingNotifications.Add( newNote );
		GameEventsManager.Instance.dungeonCreatedEvent -= Instance_dungeonCreatedEvent;
		SetStatus( GameNotificationsEnum.TowerGen );
	}

	void Instance_villageCreatedEvent (int sub1, int sub2, BoardPiece newPiece, GridCell cell)
	{
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[VILLAGE]", "[VILLAGE_TUT]", cell );
		PendingNotifications.Add( newNote );
		GameEventsManager.Instance.villageCreatedEvent -= Instance_villageCreatedEvent;
		SetStatus( GameNotificationsEnum.VillageGen );
	}

	void Instance_maxDungeonCreatedEvent (BoardPiece piece)
	{
		// Max-level notes keep the piece, not a cell; the controller resolves its cell only when
		// the note is shown.
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[MAX_TOWER]", "[MAX_TOWER_TUT]", piece );
		PendingNotifications.Add( newNote );
		GameEventsManager.Instance.maxDungeonCreatedEvent -= Instance_maxDungeonCreatedEvent;
		SetStatus( GameNotificationsEnum.MaxTowerGen );
	}

	void Instance_maxVillageCreatedEvent (BoardPiece piece)
	{
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[MAX_VILLAGE]", "[MAX_VILLAGE_TUT]", piece );
		PendingNotifications.Add( newNote );
		GameEventsManager.Instance.maxVillageCreatedEvent -= Instance_maxVillageCreatedEvent;
		SetStatus( GameNotificationsEnum.MaxVillageGen );
	}

	void Instance_treeMergeEvent (int sub1, int sub2, int level, BoardPiece newPiece, GridCell cell)
	{
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[TREES]", "[TREES_TUT]", cell );
		PendingNotifications.Add( newNote );
		// Unhooks the rock handler too, because both merges share the ResourceMerge flag.
		GameEventsManager.Instance.rockMergeEvent -= Instance_rockMergeEvent;
		GameEventsManager.Instance.treeMergeEvent -= Instance_treeMergeEvent;
		SetStatus( GameNotificationsEnum.ResourceMerge );
	}

	void Instance_rockMergeEvent (int sub1, int sub2, int level, BoardPiece newPiece, GridCell cell)
	{
		GameNotificationObject newNote
			= new GameNotificationObject( GameNotificationController.NotificationType.Cel, "[ROCKS]", "[ROCKS_TUT]", cell );
		PendingNotifications.Add( newNote );
		GameEventsManager.Instance.rockMergeEvent -= Instance_rockMergeEvent;
		GameEventsManager.Instance.treeMergeEvent -= Instance_treeMergeEvent;
		SetStatus( GameNotificationsEnum.ResourceMerge );
	}
}
