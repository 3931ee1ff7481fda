/*
 * Runs a player swipe from start to finish and builds the opening board. DoPlayerSwipe raises
 * startSwipeEvent and shifts the pieces. If anything moved, it raises swipeShiftingEvent and
 * starts the board's swipe actions. A coroutine then waits out the move, adds the new pieces and
 * finally raises endSwipeEvent, which the bonus award controller uses to tick its cooldowns. At
 * startup a busy mark keyed by the intro string is set. It blocks piece-help taps until
 * StartupSequence has placed the rocks, trees, hero and loot pieces and removes the mark.
 */
using UnityEngine;
using System.Collections;
using System;

public class PuzzleBoardController : MonoBehaviour {
    public delegate void StartSwipeDelegate(GameDefines.Direction direction);

    private const string _introActiveString = "IntroActive";



    [HideInInspector]
    public GameDefines.Direction SwipeDirection;
    [HideInInspector]
    public GameDefines.Direction SwipeOppositeDirection;

    private const string openAnimatorParameterName = "Open";
    private int openParameterId;

    public static PuzzleBoardController Instance { get; private set; }
    public event StartSwipeDelegate swipeShiftingEvent;
    public event System.Action startSwipeEvent;
    public event System.Action endSwipeEvent;


    void Awake() {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;

        openParameterId = Animator.StringToHash(openAnimatorParameterName);

        // Frees assets that nothing references any more and forces a garbage collection each time
        // a board controller wakes.
        Resources.UnloadUnusedAssets();
        GC.Collect();

    }

    private System.Action EndStartupAction;
    void Start () {
        // This busy mark makes CanDoHelp refuse taps until StartupSequence removes it.
        GameStateController.Instance.AddToBusy(_introActiveString);
        SetupCellTouchEvents();
        PieceTypeController.Instance.Initialise();
        PuzzleGameBoard.Instance.Initialise();
        BoardStatus.Instance.ClearAll();
        UIController.Instance.ClearAll();
        GameEventsManager.Instance.scrollCollectedEvent += Instance_scrollCollectedEvent;
        GameEventsManager.Instance.heroStrengthIncreasedEvent += Instance_heroStrengthIncreasedEvent;
        GameEventsManager.Instance.heroJoinedByFriendEvent += Instance_heroJoinedByFriendEvent;
    }

    void Instance_heroJoinedByFriendEvent(string friendName, GridCell heroCell) {
        HeroAbilityController.Instance.ActivateFriendAbility(friendName, heroCell);
    }

    private void Instance_heroStrengthIncreasedEvent() {
        // With loot_15 and no ability kept yet, the hero's ability is stored and not activated.
        if (LootData.Instance.HasLootItem("loot_15") && PowerLootController.Instance.KeptAbility == string.Empty) {
            HeroAbilityController.Instance.StoreHeroAbility();
            return;
        }
        HeroAbilityController.Instance.ActivateHeroAbility(HeroGameResourceManager.Instance.HeroName);
    }

    void Instance_scrollCollectedEvent(GridCell cell) {
        // Each finished swipe lowers this by one. If the scroll is collected before that swipe
        // ends, the count reaches zero after the next swipe ends, so no slay in that next swipe
        // can drop a scroll.
        PlayerBonusAwardController.Instance.NoScrollTime = 2;
        BoardSpellController.Instance.PlayerPickedUpScroll();
    }

    void SetupCellTouchEvents() {
        BoardSwiper.Instance.cellTouchedEvent += Instance_cellTouchedEvent;
    }

    void Instance_cellTouchedEvent(int cellIndex) {
		if (CanDoHelp() == false) {return;}
        GridCell cell = PuzzleGameBoard.Instance.GetCellAtIndex(cellIndex);
        // A tap on an empty cell shows no help.
        if (cell.Piece == null) {return;}
		PieceHelpManager.Instance.ShowHelp(cell.Piece);
    }

	public void DoPlayerSwipe(GameDefines.Direction direction) {
		SwipeDirection = direction;
		SwipeOppositeDirection = GameDefines.GetOppositeDirection(direction);
		if (startSwipeEvent != null) { startSwipeEvent(); }

        // Read again on every swipe, so changing the debug flag affects the next swipe.
        PuzzleGameBoard.Instance.PreventResourceSpawnThisSwipe = GameDebugController.Instance.NoResourceSpawn;
		// Shift and swipe actions run only if pieces moved, but the wait coroutine always runs, so
		// endSwipeEvent fires even for a swipe that moved nothing.
		bool wasShifted = PuzzleGameBoard.Instance.ShiftPieces(direction);
		if (wasShifted) {
			if (swipeShiftingEvent != null) { swipeShiftingEvent(direction); }
			PuzzleGameBoard.Instance.StartSwipeActions();
		}
		//wait a minimum time, then until the board is ready

		StartCoroutine(UpdatedWaitMove((GameConfig.Instance.PieceMoveTime * 0.7f), wasShifted, direction));
	}

    IEnumerator UpdatedWaitMove(float minWait, bool wasShifted, GameDefines.Direction direction) {
        //always do at least x amount of time.
        yield return new WaitForSeconds(minWait);
        // Polls every 0.05 s until the board is idle.
        while (PuzzleGameBoard.Instance.IsBoardBusy()) {
            yield return new WaitForSeconds(0.05f);
        }
        if (wasShifted) {
            // The scroll flag is captured before the end-of-swipe calls run. When it was set, the
            // coroutine waits for the board to be idle again before signalling the end of the
            // swipe.
            bool genScroll = PuzzleGameBoard.Instance.GenerateScroll;
            PuzzleGameBoard.Instance.AddRandomPieceOnShift(direction);
            PuzzleGameBoard.Instance.CheckAddRandomMonsterOnShift();
            PuzzleGameBoard.Instance.EndSwipeActions();
            if (genScroll) {
                while (PuzzleGameBoard.Instance.IsBoardBusy()) {
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }
        if (endSwipeEvent != null) { endSwipeEvent(); }
        yield break;
    }

    /// <summary>
    /// Runs the same piece-adding tail as UpdatedWaitMove after a fixed delay, but without raising
    /// endSwipeEvent.
    /// </summary>
    IEnumerator WaitToAddOnePiece(float wait, GameDefines.Direction direction) {
        yield return new WaitForSeconds(wait);
        PuzzleGameBoard.Instance.AddRandomPieceOnShift(direction);
        PuzzleGameBoard.Instance.CheckAddRandomMonsterOnShift();
        PuzzleGameBoard.Instance.EndSwipeActions();
        Debug.Log("Done WaitToAddOnePiece - EndSwipeActions");
    }

    /// <summary>
    /// Help is allowed only when none of these five busy or menu conditions holds.
    /// </summary>
    bool CanDoHelp() {
		if (GameStateController.Instance.IsBusy()) { return false;}
		if (BoardSpellController.Instance.SpellActive) { return false;}
		if (GameEventsManager.Instance.IsSwiping) { return false;}
		if (UIController.Instance.MenuCanvasStatus) { return false;}
        if (PuzzleGameBoard.Instance.IsBoardBusy()) { return false; }
        return true;
    }




    public void SetupStartPieces(System.Action endAction) {
        EndStartupAction = endAction;
        StartCoroutine(StartupSequence());
    }

    IEnumerator StartupSequence() {
        // Checks once per frame until the kingdom has loaded.
        while (!KingdomGameResourceManager.Instance.KingdomLoaded) {
            yield return null;
        }
        if (GameDebugController.Instance.NoStartSpawn == false) {
            yield return new WaitForSeconds(0.5f);
            // Each count starts at 1–3, because the upper bound of the integer Range is excluded.
            // The loop runs only when both are 1, and each pass adds 0 or 1 to each. For example,
            // 1 and 1 could become 1 and 2, giving a total of 3.
            int RockValue = UnityEngine.Random.Range(1, 4);
            int TreeValue = UnityEngine.Random.Range(1, 4);
            while ((RockValue + TreeValue) < 3) {
                RockValue += UnityEngine.Random.Range(0, 2);
                TreeValue += UnityEngine.Random.Range(0, 2);
            }
            while (RockValue > 0) {
                PuzzleGameBoard.Instance.AddPieceType(BoardPiece.BaseType.Rock, true);
                yield return new WaitForSeconds(0.5f);
                RockValue--;
            }
            while (TreeValue > 0) {
                PuzzleGameBoard.Instance.AddPieceType(BoardPiece.BaseType.Tree, true);
                TreeValue--;
                // With loot_08 each tree is followed by 0.75 s instead of 0.5 s.
                if (LootData.Instance.HasLootItem("loot_08")) {
                    yield return new WaitForSeconds(0.25f);
                }
                yield return new WaitForSeconds(0.5f);
            }
            
        }

        float soundLength = HeroGameResourceManager.Instance.PlayHeroStartQuestSound();
        yield return new WaitForSeconds(0.3f);
        PuzzleGameBoard.Instance.AddStartingHeroPiece();
        // Example: a 2.0 s start sound leaves 1.6 s of waiting after the hero piece. Sounds of 0.4
        // s or less add no wait.
        soundLength -= 0.4f;
        if (soundLength > 0) {
            yield return new WaitForSeconds(soundLength);
        }

        if (GameDebugController.Instance.NoStartSpawn == false) {
            if (LootData.Instance.HasLootItem("loot_02")) {
                yield return new WaitForSeconds(0.4f);
                GameSoundController.PlaySound("SummonVillage");
                PuzzleGameBoard.Instance.AddPieceTypeWithLevel(BoardPiece.BaseType.Village, 1, true);
                // The effect and the loot activation use the first village cell found, with its
                // column and row.
                var villages = PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Village);
                EffectsController.Instance.PlayContainerEffectOverCell("UrbanUnguent", villages[0]);
                LootData.Instance.LootItemActivated("loot_02", villages[0].column, villages[0].row);
                yield return new WaitForSeconds(0.4f);
                GameSoundController.PlaySound("SummonVillage");
                PuzzleGameBoard.Instance.AddPieceTypeWithLevel(BoardPiece.BaseType.Dungeon, 1, true);
                var dungeons = PuzzleGameBoard.Instance.GetAllCellsOfType(BoardPiece.BaseType.Dungeon);
                EffectsController.Instance.PlayContainerEffectOverCell("UrbanUnguent", dungeons[0]);
                LootData.Instance.LootItemActivated("loot_02", dungeons[0].column, dungeons[0].row);
                yield return new WaitForSeconds(0.4f);
            }
        }

        PowerLootController.Instance.InitLootPower();

        // Help taps become possible from here on, one second before the end callback runs.
        GameStateController.Instance.RemoveFromBusy(_introActiveString);
        yield return new WaitForSeconds(1.0f);
        if (EndStartupAction != null) {
            EndStartupAction();
        }
    }
}
