using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Turn-flow state machine for one game; each GameState name is registered in Start and advanced
/// with NextState, usually through CheckSetPostSwipeState between swipes.
/// </summary>
public class GameStateController : StateController
{
	#region SubClasses + Enums

	public enum GameState { PreGame, BoardSetup, PreSwipe, WaitingSwipe, StartingSwipe, SwipeMoving, EndSwipeBoardBusy, StoryIntro, PostSwipe,
		SpellActive, AbilityActive, AbilityFillingPotion, QuestActive,
		GameRewardActive, ShowInGameAdRequest, ShowStoneRequestMenu, NoMovesDetected, GameOver, EndSequence }

	#endregion

	#region Editor Fields

	#endregion

	#region Fields

	/// <summary>
	/// Cleared after a rewarded ad is accepted outside a platinum game, which stops CanWeShowAd
	/// from offering another one.
	/// </summary>
	[HideInInspector] public bool AdIsAvailable = false; // Used for ad gates 
	private bool HasShownStoryIntro = false;

	private bool CanDoPendingSwipe = false;
	/// <summary>
	/// Holds at most one direction; a newer swipe replaces the stored one, so only the last input
	/// made while the board was busy is played.
	/// </summary>
	private List<GameDefines.Direction> pendingSwipeDirection = new List<GameDefines.Direction>();

	/// <summary>
	/// Swipe count the game must reach before another ad can be offered; CalculateAdShow compares
	/// it with GameSwipeCount.
	/// </summary>
	private int NextAdSuggestion = 0;
	private int ShownAdRequests = 0;

	/// <summary>
	/// Number of dragon slays needed before the next ad offer; 0 allows an offer from the first
	/// check.
	/// </summary>
	private int NextDragonAdShow = 0;

	/// <summary>
	/// Any entry here blocks swipes through IsBusy; every AddToBusy needs a matching RemoveFromBusy
	/// with the same string.
	/// </summary>
	[HideInInspector] public List<string> BusyList = new List<string>(); // used to stop StateMachine

    public bool HasShownAd;
    private bool DoneSpellOrAbility = false;
	#endregion

	#region Properties

	public static GameStateController Instance { get; private set; }

	// Assigned in NoFreeCells
	public BoardPiece EndGamePiece { get; set; }

	#endregion

	#region Methods

	/// <summary>
	/// Pieces snap only while the config allows it and a swipe is already queued behind the current
	/// one.
	/// </summary>
	public bool DoPiecesSnap()
	{
		if ( GameConfig.Instance.PiecesCanSnap == false ) {
			return false;
		}

		return (pendingSwipeDirection.Count > 0);
	}

	#region StateControllerOverrides

	void Awake()
	{
		// A newer controller replaces an older one, so Instance always points at the most recent
		// object that ran Awake.
		if ( Instance != null && Instance != this ) {
			Destroy ( Instance.gameObject );
		}
		Instance = this;
	}

	void Start()
	{
		AddState( GameState.PreGame.ToString(), PreGameStartAction, PreGameUpdateAction ); 
		AddState( GameState.BoardSetup.ToString(), BoardSetupStartAction, BoardSetupUpdateAction ); 
		AddState( GameState.PreSwipe.ToString(), PreSwipeStartAction, PreSwipeUpdateAction ); 
		
		AddState( GameState.WaitingSwipe.ToString(), WaitingSwipeStartAction, WaitingSwipeUpdateAction );
		AddState( GameState.StartingSwipe.ToString(), StartingSwipeStartAction, StartingSwipeUpdateAction ); 
		AddState( GameState.SwipeMoving.ToString(), SwipeMovingStartAction, SwipeMovingUpdateAction );
		AddState( GameState.EndSwipeBoardBusy.ToString(), EndSwipeBoardBusyStartAction, EndSwipeBoardBusyUpdateAction ); 
		AddState( GameState.StoryIntro.ToString(), StoryIntroStartAction ); 
		AddState( GameState.PostSwipe.ToString(), PostSwipeStartAction, PostSwipeUpdateAction ); 
		
		AddState( GameState.SpellActive.ToString(), SpellActiveStartAction, SpellActiveUpdateAction ); 
		AddState( GameState.AbilityActive.ToString(), AbilityActiveStartAction, AbilityActiveUpdateAction ); 
		AddState( GameState.QuestActive.ToString(), QuestActiveStartAction, QuestActiveUpdateAction ); 
		AddState( GameState.GameRewardActive.ToString(), GameRewardActiveStartAction, GameRewardActiveUpdateAction ); 

		AddState( GameState.ShowInGameAdRequest.ToString(), ShowInGameAdRequestStartAction, ShowInGameAdRequestUpdateAction );
        AddState(GameState.ShowStoneRequestMenu.ToString(), ShowStoneRequestMenuStartAction, ShowStoneRequestMenuUpdateAction);
		AddState( GameState.NoMovesDetected.ToString(), NoMovesDetectedStartAction, NoMovesDetectedUpdateAction ); 
		AddState( GameState.GameOver.ToString(), GameOverStartAction, GameOverUpdateAction ); 
		AddState( GameState.EndSequence.ToString(), EndSequenceStartAction, EndSequenceUpdateAction ); 

		// Every state must be registered before this call, since the first transition looks
		// PreGame up by name.
		NextState ( GameState.PreGame.ToString() );

		// Past the first quest in a normal game, no ad is offered until one dragon has been slain.
		if ( GameStatsManager.Instance.PreviousQuestProgression > 1 && HeroData.Instance.PlatinumGame == false ) {
			NextDragonAdShow = 1; // This might move around in development but we need it for now
		}

		AdIsAvailable = true;
	}

	public void AddToBusy( string entry )
	{
		BusyList.Add ( entry );
	}

	/// <summary>
	/// Pending swipes are cleared even when the entry is not found, so a swipe queued during the
	/// busy period is dropped.
	/// </summary>
	public void RemoveFromBusy ( string entry )
	{
		if ( !BusyList.Contains ( entry ) ) {
			Debug.LogError ( "Entry was not found in BusyList: " + entry );
		}
		else {
			// List.Remove drops only the first match, so an entry added twice keeps the list busy
			// until it is removed twice.
			BusyList.Remove ( entry );	
		}

		ClearPendingSwipes();
	}

	public bool IsBusy()
	{
		return BusyList.Count > 0;
	}

	public bool CanShowMenu()
	{
		return ( CurrentStateName == GameState.WaitingSwipe.ToString() );
	}

	public bool IsBoardWaiting()
	{
		return CurrentStateName.Equals ( GameState.WaitingSwipe.ToString() );
	}

	public bool HasGameStarted()
	{
		if ( CurrentStateName == GameState.PreGame.ToString() || CurrentStateName == GameState.BoardSetup.ToString() ) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// With the debug flag set, quitting goes through NoMovesDetected and the normal game-over
	/// path; without it the load count is still raised before leaving.
	/// </summary>
	public void PlayerChoseToEndGame()
	{
		if ( GameDebugController.Instance.DoRewardsOnQuit ) {
			NextState ( GameState.NoMovesDetected.ToString() );	
		}
		else {
			int tGameLoadCount = LocalUserData.Instance.GetGameLoadCount();
			LocalUserData.Instance.SetGameLoadCount( tGameLoadCount+1);
			UserNotificationData.Instance.SaveNotifications();
			
			GameController.Instance.MenuNameToOpen = MenuController.MenuNames.MainMenu.ToString ();
			GameController.Instance.SetMenuToRun();
			GameSceneManager.Instance.ChangeScene ( SceneList.Scenes.Landing, 0.5f );
		}
	}

	void PreGameStartAction()
	{
		StartCoroutine ( PreGameSequence() );
	}
	
	IEnumerator PreGameSequence()
	{
		// A platinum game and a returning player both show a story before setup; a first-time game
		// goes straight to BoardSetup and gets its story later from CheckShowFirstTimeStory.
		yield return new WaitForSeconds ( 0.5f ); // gratuitous wait time to make the pregame intro feel natural
		
		if ( HeroData.Instance.PlatinumGame ) {
			HasShownStoryIntro = true;
			while ( KingdomGameResourceManager.Instance.KingdomLoaded == false ) {
				yield return null;
			}
			StoryController.Instance.ShowPlatinumIntro( StoryEndedAction );
		}
		else if ( AccountData.Instance.IsFirstTimeGame == false ) {
			HasShownStoryIntro = true;

			// Load up the Hero Story GO
			GameObject heroObject = HeroGameResourceManager.Instance.GetHeroStory();
			// Polls once per frame until the story object exists; there is no timeout, so a story
			// that never loads leaves the game in PreGame.
			while ( heroObject == null ) {
				yield return null;
				heroObject = HeroGameResourceManager.Instance.GetHeroStory();
			}

			// Wait for the story script loading action done in a background thread
			while ( StoryController.Instance.HasStoryScript == false ) {
				yield return null;
			}

			// Sync up with the Kingdom resource manager loading everything related to the kingdom
			while ( KingdomGameResourceManager.Instance.KingdomLoaded == false ) {
				yield return null;
			}

			// Passes in a delegate to say "continue this state's sequence"
			StoryController.Instance.ShowNextStoryChapter( StoryEndedAction );

		}
		else {
			// Rare case, but if the player is a first time player but they've already opened the app twice before and then
			// started the 3rd time... no story. Hit this if the player had to sign up
			NextState ( GameState.BoardSetup.ToString() ); // We stopped doing the first time story, switching to the story cave
		}
	}
	
	void StoryEndedAction()
	{
		NextState ( GameState.BoardSetup.ToString() );
	}

	void PreGameUpdateAction()
	{

	}

	void BoardSetupStartAction()
	{
		// Swipe input is hooked up only after the start pieces are placed, through
		// EndPiecesSetupAction.
		PuzzleBoardController.Instance.SetupStartPieces ( EndPiecesSetupAction );
	}

	void EndPiecesSetupAction()
	{
		SetupSwipeEvents();
		NextState ( GameState.PreSwipe.ToString() );
	}

	void BoardSetupUpdateAction()
	{

	}

	void PreSwipeStartAction()
	{
		// Swipes are blocked while notifications show; DoneNotification chains them one after
		// another until the count reaches zero.
		if ( GamePlayerNotifications.Instance.NotificationsWaiting > 0 ) {
			NoAddPendingSwipes();
			GamePlayerNotifications.Instance.ActivateGameNotification ( DoneNotification );
		}

		PuzzleGameBoard.Instance.CheckForMovesAvailable();
		PuzzleGameBoard.Instance.BoardStatsCheck ( );
		if ( GameController.Instance.GameType == GameController.GamePlayType.Normal ) {
			PowerLootController.Instance.UpdateStoneAvailable();
		}
	}

	void DoneNotification()
	{
		NoAddPendingSwipes();

		if ( GamePlayerNotifications.Instance.NotificationsWaiting > 0 ) {
			GamePlayerNotifications.Instance.ActivateGameNotification ( DoneNotification );
		}
	}

	void PreSwipeUpdateAction()
	{
		if ( GamePlayerNotifications.Instance.NotificationsWaiting > 0 ) {
			return; // hold until all the notifications are cleared
		}

		// An empty MovesAvailable list means the player cannot act, so the game heads to game over
		// instead of waiting.
		if ( PuzzleGameBoard.Instance.MovesAvailable.Count > 0 ) {
			NextState ( GameState.WaitingSwipe.ToString() );
		}
		else {
			// If there are no moves left we need to let the board busy stuff happen on the last swipe before generating 
			// the extra piece and letting the game know that we're out of moves (will call GameOverState)
			NextState ( GameState.NoMovesDetected.ToString() );	
		}

	}

	void WaitingSwipeStartAction()
	{
		// In rare cases where the user does a swipe slightly before we're ready for more board input (such as in a board animation)
		if ( UIController.Instance.MenuCanvasStatus ) {
			// Clearing here stops a swipe made just before an open menu from running and moving
			// the state on under it.
			NoAddPendingSwipes(); // Have to clear out the pending swipe if you make it into the menu, else the menu gets destroyed (state sequence moving forward)
		}
		CanAddPendingSwipes();

		// The loot events are hooked only while waiting for a swipe; every path out of this state
		// unhooks them so the handlers are never added twice.
		AddLootActivatorEventConnectors();
		if ( PuzzleGameBoard.Instance.MovesAvailable.Contains ( PuzzleGameBoard.eMoves.StoredAbility ) ||
		     PuzzleGameBoard.Instance.MovesAvailable.Contains ( PuzzleGameBoard.eMoves.StoredScroll ) ) {
			GameBoardOverlayController.Instance.ShowPowerAvailableIndicator();
		}

		// A swipe queued during the previous turn runs at once instead of waiting a frame.
		if ( CheckPlayerSwipe() ) { // Get the input
			NextState ( GameState.StartingSwipe.ToString() );
		}
	}

	void AddLootActivatorEventConnectors()
	{
		PowerLootController.Instance.PowerPotionActivatedEvent += PowerLootController_PowerPotionActivatedEvent;
		PowerLootController.Instance.PowerTomeActivatedEvent += PowerLootController_PowerTomeActivatedEvent;
        PowerLootController.Instance.PhilosophersStoneActivatedEvent += PowerLootController_PhilosophersStoneActivatedEvent;
	}

	void RemoveLootActivatorEventConnectors()
	{
		GameBoardOverlayController.Instance.RemovePowerAvailableIndicator();
		PowerLootController.Instance.PowerPotionActivatedEvent -= PowerLootController_PowerPotionActivatedEvent;
		PowerLootController.Instance.PowerTomeActivatedEvent -= PowerLootController_PowerTomeActivatedEvent;
        PowerLootController.Instance.PhilosophersStoneActivatedEvent -= PowerLootController_PhilosophersStoneActivatedEvent;
	}

    void PowerLootController_PhilosophersStoneActivatedEvent()
    {
        RemoveLootActivatorEventConnectors();
        NextState(GameState.ShowStoneRequestMenu.ToString());
    }

	void PowerLootController_PowerTomeActivatedEvent()
	{
		RemoveLootActivatorEventConnectors();
		BoardSpellController.Instance.TomeActivateSpell ( PowerLootController.Instance.KeptSpell );
		PowerLootController.Instance.ClearPowerTome();
		NextState ( GameState.SpellActive.ToString() );
	}

	void PowerLootController_PowerPotionActivatedEvent()
	{
		RemoveLootActivatorEventConnectors();
		// The kept ability is set before StartAbility, and the potion is cleared only after both
		// calls.
		HeroAbilityController.Instance.ActivateHeroAbilityFromPotion( PowerLootController.Instance.KeptAbility ); // Necessary for Page
		HeroAbilityController.Instance.StartAbility();
		PowerLootController.Instance.ClearPowerPotion();
		NextState ( GameState.AbilityActive.ToString() );
	}
	
	public void DebugActivatedSpell()
	{
		RemoveLootActivatorEventConnectors();
		NextState ( GameState.SpellActive.ToString() );
	}
	
	void Instance_startSwipeEvent ( GameDefines.Direction direction)
	{
		NextState ( GameState.StartingSwipe.ToString() );
	}

	void WaitingSwipeUpdateAction()
	{
		if ( UIController.Instance.MenuCanvasStatus == false ) {
			if ( CheckPlayerSwipe() ) {
				NextState ( GameState.StartingSwipe.ToString() );
			}
		}

	}
	
	void StartingSwipeStartAction()
	{
		RemoveLootActivatorEventConnectors();
		NextState ( GameState.SwipeMoving.ToString() );
	}

	void StartingSwipeUpdateAction()
	{		
	}
	
	void SwipeMovingStartAction()
	{
        DoneSpellOrAbility = false;
		// Unsubscribed in Instance_endSwipeEvent, so each swipe gets exactly one end callback.
		PuzzleBoardController.Instance.endSwipeEvent += Instance_endSwipeEvent;
	}
	
	void Instance_endSwipeEvent ()
	{
		PuzzleBoardController.Instance.endSwipeEvent -= Instance_endSwipeEvent;
		BoardStatus.Instance.UpdateStatsAfterSwipe();
		CheckSetPostSwipeState();
	}

	void SwipeMovingUpdateAction()
	{
		
	}
	
	void EndSwipeBoardBusyStartAction()
	{
		// Clearing and then re-allowing drops swipes made during the move but still accepts new
		// ones while the board settles.
		NoAddPendingSwipes();
		CanAddPendingSwipes();
	}

	void EndSwipeBoardBusyUpdateAction()
	{
		if (PuzzleGameBoard.Instance.IsBoardBusy())
			return;
		
		CheckSetPostSwipeState();
	}
	
	void SpellActiveStartAction()
	{
		DoneSpellOrAbility = true;
		NoAddPendingSwipes();
	}
	
	/// <summary>
	/// Pending swipes are switched off before moving on so a swipe made during the spell does not
	/// run after the post-swipe checks.
	/// </summary>
	void SpellActiveUpdateAction()
	{
		if ( BoardSpellController.Instance.IsActive == false ) {
			// If there's a chance a pending swipe was added (usually happens when an ability is active), turn off before
			// we advance to the next state. Otherwise, pending swipes might not be cleared as we do sequences stuff
			NoAddPendingSwipes();
			CheckSetPostSwipeState();
		}
	}
	
	void AbilityActiveStartAction()
	{
		DoneSpellOrAbility = true;
		NoAddPendingSwipes();
		if (HeroAbilityController.Instance.IsWaitingToStart ) {
			HeroAbilityController.Instance.StartAbility();
		}
	}
	
	void AbilityActiveUpdateAction()
	{
		if ( HeroAbilityController.Instance.IsActive == false) {
			// If there's a chance a pending swipe was added (usually happens when an ability is active), turn off before
			// we advance to the next state. Otherwise, pending swipes might not be cleared as we do sequences stuff
			NoAddPendingSwipes();
			CheckSetPostSwipeState();
		}	
	}

	void QuestActiveStartAction()
	{

	}

	void QuestActiveUpdateAction()
	{
		if ( QuestActionController.Instance.IsBusy ) {
			return;
		}

		NoAddPendingSwipes();
		CheckSetPostSwipeState();
	}

	void GameRewardActiveStartAction()
	{
		NoAddPendingSwipes();
	}

	void GameRewardActiveUpdateAction()
	{
		if ( RewardsController.Instance.HasRewards == false ) {
			CheckSetPostSwipeState();
		}
	}

	void EndRewardAction()
	{
		CheckSetPostSwipeState();
	}

	bool CheckSetSpellActive()
	{
		if ( BoardSpellController.Instance.IsActive ) {
			NextState ( GameState.SpellActive.ToString() );
			return true;
		}
		return false;
	}

	bool CheckSetHeroAbilityActive()
	{	
		// if HasActiveHeroAbility - another state sequence!
		if ( HeroAbilityController.Instance.IsActive ) {
			NextState ( GameState.AbilityActive.ToString() );
			return true;
		}
		return false;
	}

	bool CheckSetRewardsControllerActive()
	{
		if ( RewardsController.Instance.HasRewards ) {
			NextState ( GameState.GameRewardActive.ToString() );
			return true;
		}
		return false;
	}

	bool CheckIsBoardBusy()
	{
		if ( PuzzleGameBoard.Instance.IsBoardBusy() ) {
			NextState ( GameState.EndSwipeBoardBusy.ToString() );
			return true;
		}
		return false;
	}

	bool CheckQuestControllerIsBusy()
    {
        QuestActionController.Instance.PerformPostSwipeActions();
		if ( QuestActionController.Instance.IsBusy ) {
			NextState ( GameState.QuestActive.ToString() );
			return true;
		}
		return false;
	}
	
	// This function is kind of a pivot point, it checks a series of actions that might need to happen between swipes
	// Like resolving dragons, spells and more
	void CheckSetPostSwipeState()
	{
		if ( EndGamePiece != null ) {
			NextState ( GameState.GameOver.ToString() );
			return;
		}

		if ( CheckIsBoardBusy() ) { // Wait until the board is not busy if it is
			return;
		}

		if ( CheckSetSpellActive () ) {
			return;
		}

		if ( CheckSetHeroAbilityActive () ) {
			return;
		}

		if ( CheckSetRewardsControllerActive () ) {
			return;
		}

		if ( CheckShowFirstTimeStory() ) {
			return;
		}

		if ( CheckShowPlayerAd() ) {
			return;
		}

        // Dragon health is refreshed only when a spell or ability ran since the last swipe
        // started.
        if (DoneSpellOrAbility && PuzzleGameBoard.Instance.DragonPiece != null)
        {
            PuzzleGameBoard.Instance.DragonPiece.UpdateDragonHealth(); // Usually caused by Polymorph
        }
		
		if ( CheckQuestControllerIsBusy() ) {
			return;
		}

		NextState ( GameState.PostSwipe.ToString() );
	}

	void StoryIntroStartAction()
	{
		StoryController.Instance.ShowNextStoryChapter( FirstTimeStoryEndedAction );
		HasShownStoryIntro = true;
	}

	void FirstTimeStoryEndedAction()
	{
		NoAddPendingSwipes();
		NextState ( GameState.PostSwipe.ToString () );
	}

	bool CheckShowFirstTimeStory()
	{
		// The first-time story waits until more than 4 swipes are made and no notifications are
		// pending, and it is shown only once.
		if ( HasShownStoryIntro == false && AccountData.Instance.IsFirstTimeGame && GameStatsManager.Instance.GameSwipeCount > 4 && GamePlayerNotifications.Instance.NotificationsWaiting == 0 ) {
			NextState ( GameState.StoryIntro.ToString() );
			return true;
		}
		return false;
	}

	void PostSwipeStartAction()
	{
		// Retroactively check Rocks, Trees and Monsters for quest based triggers
		QuestActionController.Instance.PerformPostSwipeActions();
	}
	
	void PostSwipeUpdateAction()
	{
		NextState ( GameState.PreSwipe.ToString() );
	}

    void ShowStoneRequestMenuStartAction()
    {
        NoAddPendingSwipes();
        GameBoardOverlayController.Instance.ActivatePhilosophersStoneRequest(ShowStoneRequestResult);
    }

    void ShowStoneRequestResult(bool result)
    {
        Debug.Log("ShowAdRequestResult");
        if (result)
        {
            PowerLootController.Instance.DoPhilosophersStonePurchase(StonePurchaseResult);
        }
        else
        {
            NextState(GameState.PostSwipe.ToString());
        }
    }

    void StonePurchaseResult(bool result)
    {
        if (result)
        {
            NoAddPendingSwipes();
            BoardSpellController.Instance.ActivatePhilisophersStone();
            NextState(GameState.SpellActive.ToString());
        }
        else
        {
            NextState(GameState.PostSwipe.ToString());
        }
    }

    void ShowStoneRequestMenuUpdateAction()
    {
    }

    void ShowInGameAdRequestStartAction()
	{
        NoAddPendingSwipes();
        GameBoardOverlayController.Instance.ActivateInGameAdRequest(ShowAdRequestResult);
    }
	
	void ShowAdRequestResult ( bool result )
    {
        Debug.Log("ShowAdRequestResult");
        if (result)
        {
            Debug.Log("Result true");
            if (HeroData.Instance.PlatinumGame)
            {
                // Temp put in, keep track of slays to sync the Dragon Ad.  This might change, so moving this pattern somewhere else will be necessary
                NextDragonAdShow = GameStatsManager.Instance.MonstersDSlayed.Value + 2;
            }
            else
            {
                // Turn off the Ad feature for 2 areas
                AdIsAvailable = false;
                HasShownAd = true;
            }

            // Call AbilityAction, what HeroControllerState would have done
            NoAddPendingSwipes(); // Ad stuff seems to need this
            HeroAbilityController.Instance.ActivateHeroAbility(HeroGameResourceManager.Instance.HeroName);
            HeroAbilityController.Instance.StartAbility();

            NextState ( GameState.AbilityActive.ToString() );	
        }
		else {
            Debug.Log("Result false");
			NextState ( GameState.PostSwipe.ToString() );
		}
	}

	void ShowInGameAdRequestUpdateAction()
	{
	}


	bool CheckShowPlayerAd()
	{
		// Only try for In-Game ads if the player isn't a first time player
		if ( CanWeShowAd() == false ) {
			return false;
		}

		if ( CalculateAdShow() == false )  {
			return false;
		}

		// These values are set before the request so a failed or declined request still delays the
		// next offer: the next dragon slay, and 28 more swipes, for example swipe 40 gives 68.
		NextDragonAdShow = GameStatsManager.Instance.MonstersDSlayed.Value+1; // This is just in case the ad request fails somehow
		ShownAdRequests++;
		NextAdSuggestion = GameStatsManager.Instance.GameSwipeCount + 28; // this is just in case the ad request fails somehow
		NextState ( GameState.ShowInGameAdRequest.ToString() );
		return true;
	}

	bool CanWeShowAd()
	{
		if ( AccountData.Instance.IsFirstTimeGame || GameController.Instance.GameType != GameController.GamePlayType.Normal ) { // Don't bother with first timer or debug swipe menu
			return false;
		}

		if ( ConnectionManager.Instance == null || ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True ) {
			return false;
		}

		if ( AdvertisingController.Instance != null && !AdvertisingController.Instance.RewardedVideoIsReady ) {
			return false;
		}
		
		if ( QuestActionController.Instance.IsBusy) {// causes crashes)
			// While a quest is busy the offer is held back for at least 5 more swipes.
			NextAdSuggestion = GameStatsManager.Instance.GameSwipeCount+5;
			return false;
		}
		
		return AdIsAvailable;
	}

	bool CalculateAdShow()
	{
		// Don't show in the last 3rd of the game
		if ( GameStatsManager.Instance.MonstersDSlayed.Value > 4 ) {
			return false;
		}

		if ( NextDragonAdShow > GameStatsManager.Instance.MonstersDSlayed.Value ) {
			return false;
		}

		// Catch for game balance here
		if ( GameStatsManager.Instance.GameSwipeCount < NextAdSuggestion ) { // Allows moves to go by before showing another ad
			return false;
		}

		// Check for board state checks here so the free banner ad doesn't end up in an awkward position
		if ( BoardStatus.Instance.NumRocks < 2 || BoardStatus.Instance.NumTrees < 2 || BoardStatus.Instance.NumMonsters < 2 ) {
			return false;
		}
		if ( BoardStatus.Instance.NumFreeSpaces > 5 ) {
			return false;
		}

		return true;
	}

	void NoMovesDetectedStartAction()
	{
		// We don't need to do anything here, but we need to advance to end the 'busy' game loop state of the board
	}

	void NoMovesDetectedUpdateAction()
	{
		NextState ( GameState.GameOver.ToString() );
	}

	public void NoFreeCells ( BoardPiece piece )
	{
        // Can happen in a weird case where a lot of monsters spawn from waves of monsters at once
        if (EndGamePiece != null)
        {
            piece.SetInvisible();
        }

        EndGamePiece = piece;
		piece.DoPieceMoveToOffBoard();
	}

    public void GeneratingExtraPiece(BoardPiece piece, Vector3 pos)
    {
        piece.transform.localPosition = pos;
        NoFreeCells(piece);
    }

	void GameOverStartAction()
	{
		// The load count is raised and notifications saved on every game end, as in
		// PlayerChoseToEndGame.
		int tGameLoadCount = LocalUserData.Instance.GetGameLoadCount();
		LocalUserData.Instance.SetGameLoadCount( tGameLoadCount+1);
		UserNotificationData.Instance.SaveNotifications();
	}

	void GameOverUpdateAction()
	{
		NextState ( GameState.EndSequence.ToString() );
	}

	void EndSequenceCompleted()
	{
		if ( GameController.Instance.GameType != GameController.GamePlayType.Normal ) {
			GameController.Instance.MenuNameToOpen = MenuController.MenuNames.MainMenu.ToString();
		}
		else {
			GameController.Instance.MenuNameToOpen = MenuController.MenuNames.PostGameMenu.ToString();
		}

		GameController.Instance.SetMenuToRun();
		
		GameSceneManager.Instance.ChangeScene ( SceneList.Scenes.Landing, 0.5f );
	}

	void EndSequenceStartAction()
	{
		// The EndSequenceController calls EndSequenceCompleted() when it's done
		EndSequenceController.Instance.BeginEndSequence ( EndSequenceCompleted, EndGamePiece );
	}

	void EndSequenceUpdateAction()
	{
		// Wait for the EndSequenceController to call EndSequenceCompleted()
	}

	void SetupSwipeEvents()
	{
		// The key and swipe handlers are added each time this runs and are never removed, so it
		// must run only once per game.
		BoardSwiper.Instance.playerSwipedEvent += Instance_playerSwipedEvent;

		InputController.Instance.AddKeyPressedAction ( "up", delegate { Instance_playerSwipedEvent ( GameDefines.Direction.Up ); } );
		InputController.Instance.AddKeyPressedAction ( "w", delegate { Instance_playerSwipedEvent ( GameDefines.Direction.Up ); } );

		InputController.Instance.AddKeyPressedAction ( "down", delegate { Instance_playerSwipedEvent ( GameDefines.Direction.Down ); } );
		InputController.Instance.AddKeyPressedAction ( "s", delegate { Instance_playerSwipedEvent ( GameDefines.Direction.Down ); } );

		InputController.Instance.AddKeyPressedAction ( "left", delegate { Instance_playerSwipedEvent ( GameDefines.Direction.Left ); } );
		InputController.Instance.AddKeyPressedAction ( "a", delegate { Instance_playerSwipedEvent ( GameDefines.Direction.Left ); } );

		InputController.Instance.AddKeyPressedAction ( "right", delegate { Instance_playerSwipedEvent ( GameDefines.Direction.Right ); } );
		InputController.Instance.AddKeyPressedAction ( "d", delegate { Instance_playerSwipedEvent ( GameDefines.Direction.Right ); } );

		PuzzleGameBoard.Instance.monsterGeneratedEvent += Instance_monsterGeneratedEvent;
	}

	void Instance_monsterGeneratedEvent (GridCell obj)
	{
		// Dropping queued swipes when a monster spawns keeps a stale swipe from running into a
		// board that has just filled up.
		NoAddPendingSwipes(); // HAS TO HAPPEN, else the player can get a TurnOver loop bug where there are no moves because of  losing due to a full grid in 2.0 XP early game bug FIX
	}

	void Instance_playerSwipedEvent (GameDefines.Direction direction)
	{
		// Swipes made with settings open or an error showing are dropped, not queued.
		if ( GameBoardOverlayController.Instance.SettingsOn || ErrorController.Instance.HasAnError ) {
			return;
		}

		if ( CanDoPendingSwipe ) {
			if ( pendingSwipeDirection.Count == 0 ) {
				pendingSwipeDirection.Add ( direction );
			}
			else {
				pendingSwipeDirection[0] = direction;
			}
		}
	}

	public void ClearPendingSwipes()
	{
		pendingSwipeDirection.Clear();
	}

	void CanAddPendingSwipes()
	{
		CanDoPendingSwipe = true;
	}

	void NoAddPendingSwipes ()
	{
		pendingSwipeDirection.Clear();
		CanDoPendingSwipe = false;	
	}

	bool CheckPlayerSwipe ()
	{
		if ( IsBoardWaiting() == false ) {
			return false;
		}

		if ( CanDoSwipe() == false ) {
			return false;
		}
		
		if ( pendingSwipeDirection.Count == 0 ) {
			return false;
		}

		GameDefines.Direction direction = pendingSwipeDirection[0];
		// The queue is emptied before the swipe runs so the same direction cannot play twice.
		pendingSwipeDirection.Clear();
		PuzzleBoardController.Instance.DoPlayerSwipe ( direction );
		return true;
	}

	bool CanDoSwipe()
	{
		if ( IsBusy() ) {
			return false;
		}

		if ( BoardSpellController.Instance.SpellActive ) {
			return false;
		}

		if ( GameEventsManager.Instance.IsSwiping ) {
			return false;
		}

		if ( UIController.Instance.MenuCanvasStatus ) { // Kind of old code, but just in case a swipe outside of the WaitingSwipeState happens (that doesn't go somewhere awkward)
			return false;
		}
		if ( PuzzleGameBoard.Instance.IsBoardBusy()) {
			return false;
		}
		if ( StoryController.Instance.IsActive ) {
			return false;
		}
		if ( QuestActionController.Instance.IsBusy ) {
			return false;
		}
		if ( ErrorController.Instance.HasAnError ) {
			return false;
		}
		return true;
	}
	
	#endregion


	#endregion
}
