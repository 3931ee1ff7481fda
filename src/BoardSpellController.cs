/*
 * Drives a spell from scroll to completion as a state machine whose states are keyed by the
 * SpellStates names. SelectNextSpell picks NextSpell, ScrollGenerated shows its title, and
 * PlayerPickedUpScroll either sends it to the tome or casts it. Casting instantiates the prefab's
 * BoardAction, shows the helper, waits for a touch release, shows help, then activates the action;
 * its completed event leads to Completed, which returns to Idle once the board is not busy. With
 * no moves, a touch goes straight to Completed; the tome path ends when the tome overlay reports
 * its transition ended.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TMPro;
using System;

/// <summary>
/// Name must equal the spell id exactly, since DoScrollPickup finds the prefab by it.
/// </summary>
[System.Serializable]
public class BoardSpellItem
{
    public string Name;
    public GameObject SpellPrefab;
}

public class BoardSpellController : StateController
{
    /// <summary>
    /// Intro while the title shows, Exit when it ran its full time, Skipped when the player cut it
    /// short.
    /// </summary>
    public enum eSpellTitleState
    {
        Intro,
        Exit,
        Skipped
    }

    /// <summary>
    /// Each state is registered under its ToString name, so renaming a value renames its state.
    /// </summary>
    public enum SpellStates
    {
        Idle,
        Pickup,
        PickupForTome,
        ShowHelp,
        SelectPiece,
        PerformAction,
        NoMoves,
        Completed
    }


    public List<BoardSpellItem> SpellList;

    private GameObject SpellActionObject;
    private BoardAction BoardSpellAction;
    private BoardPiece ScrollPiece;
    private SpellTitleController TitleController;
    private BoardSpellHelper SpellHelper;
    private BoardSpellToTome SpellToTome;

    /// <summary>
    /// Cleared when a pickup starts and set once the player may continue.
    /// </summary>
    private bool pickupFinshed;
    private bool helpFinished;

    /// <summary>
    /// The id keys the spell list and icon; the display name is used only for the spell data lookup
    /// in ActivateSpell.
    /// </summary>
    public static string StoneSpellId = "Stone";
    public static string StoneSpellName = "Philosopher's Stone";

    public static BoardSpellController Instance { get; private set; }

    public string NextSpell { get; private set; }

    public string ActiveSpell { get; private set; }

    public bool SpellActive { get; set; }

    public bool HelpActive { get; set; }

    public bool TitleActive
    {
        get { return TitleController != null; }
    }

    public eSpellTitleState TitleState { get; private set; }

    /// <summary>
    /// True in every state except Idle.
    /// </summary>
    public bool IsActive
    {
        get { return CurrentStateName != SpellStates.Idle.ToString(); }
    }

    private void Awake()
    {
        if( Instance != null && Instance != this )
        {
            Destroy( gameObject );
            return;
        }
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Idle has no actions; the machine is entered in Idle after all states exist.
        AddState( SpellStates.Idle.ToString(), null, null, null );
        AddState( SpellStates.Pickup.ToString(), PickupStartAction, PickupUpdateAction, null );
        AddState( SpellStates.PickupForTome.ToString(), PickupForTomeStartAction, PickupForTomeUpdateAction, null );
        AddState( SpellStates.ShowHelp.ToString(), ShowHelpStartAction, ShowHelpUpdateAction, null );
        AddState( SpellStates.SelectPiece.ToString(), SelectPieceStartAction, SelectPieceUpdateAction, null );
        AddState( SpellStates.PerformAction.ToString(), PerformActionStartAction, PerformActionUpdateAction, null );
        AddState( SpellStates.NoMoves.ToString(), NoMovesStartAction, NoMovesUpdateAction, null );
        AddState( SpellStates.Completed.ToString(), CompletedStartAction, CompletedUpdateAction, null );

        NextState( SpellStates.Idle.ToString() );

        SpellActive = false;
    }

    public void SelectNextSpell()
    {
        // An empty result falls back to Zapulate.
        NextSpell = SpellData.Instance.GetRandomSpellFromList();

        if( NextSpell == string.Empty )
        {
            NextSpell = "Zapulate";
        }
    }

    /// <summary>
    /// Only shows the title; the state is unchanged until the scroll is picked up.
    /// </summary>
    public void ScrollGenerated( BoardPiece piece )
    {
        helpFinished = false;
        ScrollPiece = piece;

        ActiveSpell = NextSpell;

        StartCoroutine( ShowScrollTitleCoroutine() );
    }

    private IEnumerator ShowScrollTitleCoroutine()
    {
        TitleState = eSpellTitleState.Intro;
        TitleController = GameBoardOverlayController.Instance.ActivateSpellTitleController();
        DataModel.SpellDataModel spellData = SpellData.Instance.SpellDataFromName( ActiveSpell );
        if( spellData == null )
        {
            TitleController.SpellTitle( ActiveSpell );
        }
        else
        {
            TitleController.SpellTitle( TextHelpers.LocalizedText( spellData.nameKey ) );
        }

        TitleController.ShowSpellTitle();

        // Up to 30 ticks of 0.1 seconds, about three seconds; once SkipPresentation is set the
        // remaining iterations don't yield, so the loop ends that frame.
        for( int i = 0; i < 30; ++i )
        {
            if( !TitleController.SkipPresentation )
            {
                yield return new WaitForSeconds( 0.1f );
            }
        }

        TitleState = eSpellTitleState.Exit;

        if( TitleController.SkipPresentation )
        {
            TitleState = eSpellTitleState.Skipped;
        }

        TitleController.HideSpellTitle();

        // After the hide animation's second, clearing the controller makes TitleActive false
        // before the overlay is told the title ended.
        yield return new WaitForSeconds( 1 );

        TitleController = null;

        GameBoardOverlayController.Instance.SpellTitleEnded();
    }

    /// <summary>
    /// A pickup is only accepted from Idle; anything else throws.
    /// </summary>
    public void PlayerPickedUpScroll()
    {
        if( CurrentStateName != SpellStates.Idle.ToString() )
        {
            throw new UnityException( "SpellState should be idle here. It's: " + CurrentStateName );
        }

        ActiveSpell = NextSpell;

        // With loot_14 held and no kept spell, the spell is stored in the tome instead of being
        // cast.
        if( LootData.Instance.HasLootItem( "loot_14" ) && PowerLootController.Instance.KeptSpell == string.Empty )
        {
            NextState( SpellStates.PickupForTome.ToString() );
        }
        else
        {
            NextState( SpellStates.Pickup.ToString() );
        }
    }

    /// <summary>
    /// This and the two entries below skip the Idle check and go straight to Pickup.
    /// </summary>
    public void ActivatePhilisophersStone()
    {
        ActiveSpell = StoneSpellId;
        NextState( SpellStates.Pickup.ToString() );
    }

    public void TomeActivateSpell( string spellId )
    {
        ActiveSpell = spellId;
        NextState( SpellStates.Pickup.ToString() );
    }

    public void DebugPieceAddSpell( string spellId )
    {
        ActiveSpell = spellId;
        NextState( SpellStates.Pickup.ToString() );
    }

    #region Pickup For Tome Action
    private void PickupForTomeStartAction()
    {
        pickupFinshed = false;

        SpellToTome = GameBoardOverlayController.Instance.ActivateSpellToTome();
        DataModel.SpellDataModel spellData = SpellData.Instance.SpellDataFromName( ActiveSpell );
        if( spellData == null )
        {
            SpellToTome.SpellTitle( ActiveSpell );
        }
        else
        {
            SpellToTome.SpellTitle( TextHelpers.LocalizedText( spellData.nameKey ) );
        }

        Sprite spellSprite = ImageContainerManager.Instance.GetImageAsset( "SpellIcons", ActiveSpell );
        SpellToTome.SpellImage( spellSprite );

        // The handler removes itself, so each tome presentation reports once.
        SpellToTome.transtionEndedEvent += SpellToTome_transtionEndedEvent;

        StartCoroutine( ScrollToTomeCoroutine() );
    }

    /// <summary>
    /// Hands the spell to the power tome and returns to Idle without casting it.
    /// </summary>
    private void SpellToTome_transtionEndedEvent()
    {
        SpellToTome.transtionEndedEvent -= SpellToTome_transtionEndedEvent;

        PowerLootController.Instance.ActivatePowerTome( ActiveSpell );
        GameBoardOverlayController.Instance.SpellToTomeEnded();
        SpellToTome = null;
        pickupFinshed = true;
        NextState( SpellStates.Idle.ToString() );
    }

    private IEnumerator ScrollToTomeCoroutine()
    {
        // pickup scroll sound ...
        GameSoundController.PlaySound( "PickupScroll" );

        yield return new WaitForSeconds( GameConfig.Instance.PieceMoveTime );

        SpellToTome.StartPresentation();
    }

    private void PickupForTomeUpdateAction()
    {
    }
    #endregion

    #region Pickup Scroll Actions
    /// <summary>
    /// DoScrollPickup must run first because ActivateSpell reads the new action's HelpString.
    /// </summary>
    private void PickupStartAction()
    {
        DoScrollPickup();
        ActivateSpell();
    }

    /// <summary>
    /// Removes itself so one release moves to ShowHelp exactly once.
    /// </summary>
    private void Instance_touchReleaseEvent()
    {
        // user wants to skip speeling intro
        SimpleTouchHandler.Instance.touchReleaseEvent -= Instance_touchReleaseEvent;

        NextState( SpellStates.ShowHelp.ToString() );
    }

    private void DoScrollPickup()
    {
        pickupFinshed = false;

        string spellName = ActiveSpell;


        // Find returns the first matching entry; no entry throws.
        BoardSpellItem SpellObject = SpellList.Find( e => e.Name == spellName );
        if( SpellObject == null )
        {            
            throw new UnityException( "Need a valid spell in a game" );
        }

        SpellActionObject = Instantiate( SpellObject.SpellPrefab ) as GameObject;
        BoardSpellAction = SpellActionObject.GetComponent<BoardAction>();

        // Kept inactive until SelectPiece so it ignores the board meanwhile.
        BoardSpellAction.MakeInactive();

        BoardSpellAction.actionCompletedEvent += BoardSpellAction_actionCompletedEvent;

        SpellActionObject.transform.SetParent( this.transform );

        // we want the middle ( center ) of this object to be just above the xmid x of the puzzle board ...
        Vector3 localPos = BoardSpellAction.transform.localPosition;
        // Zeroing local x centres the action horizontally on this controller.
        localPos.x = 0;
        BoardSpellAction.transform.localPosition = localPos;

        StartCoroutine( PickupScrollCoroutine() );
    }

    private IEnumerator PickupScrollCoroutine()
    {
        // pickup scroll sound ...
        GameSoundController.PlaySound( "PickupScroll" );

        yield return new WaitForSeconds( GameConfig.Instance.PieceMoveTime );

        GridCell heroCell = PuzzleGameBoard.Instance.GetHeroCell();
        // The effect spawns at the hero's cell after the move delay.
        GameObject spell = ScrollEffectsController.Instance.StartPickupScrollEffect( heroCell.Piece );

        ParticleEffectsHelpers pfxHelper = spell.GetComponent<ParticleEffectsHelpers>();

        float duration = pfxHelper.GetParticleDuration();
        float scaledDuration = (float)duration * 0.3f;

        // The effect is split 30/70: with a 2 second duration the helper appears at 0.6 s and the
        // effect is destroyed 1.4 s later.
        yield return new WaitForSeconds( scaledDuration );

        // show the spell helper ...
        SpellHelper.ShowTitleAndHelp();

        // allow player to continue ...
        pickupFinshed = true;

        yield return new WaitForSeconds( duration * 0.7f );

        Destroy( spell );

        // user wants to start spell
        SimpleTouchHandler.Instance.touchReleaseEvent += Instance_touchReleaseEvent;
    }

    private void ActivateSpell()
    {
        SpellHelper = GameBoardOverlayController.Instance.ActivateSpellHelper();

        string spellName = ActiveSpell;
        // The Stone id is swapped for its display name only for the data lookup; the icon below
        // still uses the id.
        if( ActiveSpell.Equals( StoneSpellId ) )
        {
            spellName = StoneSpellName;
        }
        DataModel.SpellDataModel spellData = SpellData.Instance.SpellDataFromName( spellName );
        if( spellData == null )
        {
            SpellHelper.SpellTitle( spellName );
        }
        else
        {
            SpellHelper.SpellTitle( TextHelpers.LocalizedText( spellData.nameKey ) );
        }
        SpellHelper.SpellHelp( BoardSpellAction.HelpString );

        Sprite spellSprite = ImageContainerManager.Instance.GetImageAsset( "SpellIcons", ActiveSpell );
        SpellHelper.SpellImage( spellSprite );

        SpellActive = true;
    }

    private void PickupUpdateAction()
    {

    }

    private void ShowHelpStartAction()
    {
        // The move check only matters when displayHelp is set; otherwise the spell goes to
        // SelectPiece whatever it returns.
        bool hasMoves = BoardSpellAction.SetSelectionObjects();

        if( BoardSpellAction.displayHelp )
        {
            if( !hasMoves )
            {
                NextState( SpellStates.NoMoves.ToString() );
            }
            else
            {
                helpFinished = false;

                HelpActive = true;

                SpellHelper.RemoveTitleAndLeaveHelp();

                // The coroutine sets helpFinished after 0.6 s, which ShowHelpUpdateAction polls to
                // move on.
                StartCoroutine( RemoveTitleAndLeaveHelpCoroutine() );
            }
        }
        else
        {
            GameBoardOverlayController.Instance.SpellHelperEnded();
            SpellHelper = null;

            helpFinished = true;

            NextState( SpellStates.SelectPiece.ToString() );
        }
    }

    private void ShowHelpUpdateAction()
    {
        if( helpFinished )
        {
            HelpActive = false;

            NextState( SpellStates.SelectPiece.ToString() );
        }
    }

    private void SelectPieceStartAction()
    {
        // set this spell to active mode ...
        BoardSpellAction.MakeActive();

        // A spell without player selection fires at once with cell (0, 0); otherwise the state
        // waits for the action's completed event.
        if( !BoardSpellAction.playerSelects )
        {
            // do the sepll action immediately ...
            BoardSpellAction.BoardCellTouched( 0, 0 );

            return;
        }
    }

    private void SelectPieceUpdateAction()
    {
        // nothing to do here ...
    }

    private void PerformActionStartAction()
    {

    }

    private void PerformActionUpdateAction()
    {
        
    }

    /// <summary>
    /// The action object is destroyed before the no-moves message shows, and the next touch release
    /// goes to Completed.
    /// </summary>
    private void NoMovesStartAction()
    {
        DeactivateSpell();

        SpellHelper.SpellHelp( string.Empty );
        SpellHelper.ShowNoMoves();

        SimpleTouchHandler.Instance.touchReleaseEvent += Instance_touchReleaseEventNoMoves;
    }

    private void Instance_touchReleaseEventNoMoves()
    {
        // user wants to skip speeling intro
        HelpActive = false;
        SimpleTouchHandler.Instance.touchReleaseEvent -= Instance_touchReleaseEventNoMoves;

        NextState( SpellStates.Completed.ToString() );
    }

    private void NoMovesUpdateAction()
    {
        
    }

    /// <summary>
    /// Goes Idle at once if the board is idle; otherwise CompletedUpdateAction keeps checking each
    /// update.
    /// </summary>
    private void CompletedStartAction()
    {
        GameBoardOverlayController.Instance.SpellHelperEnded();
        SpellHelper = null;

        // remove any remaining selection objects ...
        SpellSelectorController.Instance.RemoveSelectionObjects();

        // don't exit until all of the board action has completed ...
        if( !PuzzleGameBoard.Instance.IsBoardBusy() )
        {
            NextState( SpellStates.Idle.ToString() );
        }
    }

    private void CompletedUpdateAction()
    {
        // don't exit until all of the board action has completed ...
        if( !PuzzleGameBoard.Instance.IsBoardBusy() )
        {
            NextState( SpellStates.Idle.ToString() );
        }
    }

    /// <summary>
    /// The state changes before the action is torn down and destroyed.
    /// </summary>
    private void BoardSpellAction_actionCompletedEvent()
    {
        NextState( SpellStates.Completed.ToString() );

        DeactivateSpell();
    }

    /// <summary>
    /// Unsubscribes before destroying so the destroyed action can't raise the event again.
    /// </summary>
    private void DeactivateSpell()
    {
        BoardSpellAction.actionCompletedEvent -= BoardSpellAction_actionCompletedEvent;

        BoardSpellAction.MakeInactive();

        DestroyObject( SpellActionObject );

        SpellActive = false;
        HelpActive = false;
    }

    /// <summary>
    /// Shows no moves, waits a second, polls SkipPresentation every 0.1 s, waits a second more,
    /// then sets helpFinished.
    /// </summary>
    private IEnumerator ShowNoMovesCoroutine()
    {
        SpellHelper.ShowNoMoves();

        yield return new WaitForSeconds( 1 );

        while( !SpellHelper.SkipPresentation )
        {
            // user wants to skip speeling intro
            yield return new WaitForSeconds( 0.1f );
        }

        // fade away from show ...
        yield return new WaitForSeconds( 1 );

        helpFinished = true;
    }

    private IEnumerator RemoveTitleAndLeaveHelpCoroutine()
    {
        SpellHelper.RemoveTitleAndLeaveHelp();

        yield return new WaitForSeconds( 0.6f );

        helpFinished = true;
    }

    #endregion

    /// <summary>
    /// Predicts from board counts whether a spell has pieces to remove; names not listed return
    /// false.
    /// </summary>
    public bool SpellWillRemovePieces( string spellName )
    {
        bool hasPieces = false;

        int rockCount = PuzzleGameBoard.Instance.CountAllCellsOfType( BoardPiece.BaseType.Rock );
        int treeCount = PuzzleGameBoard.Instance.CountAllCellsOfType( BoardPiece.BaseType.Tree );
        int monsterCount = PuzzleGameBoard.Instance.CountAllCellsOfType( BoardPiece.BaseType.Monster );

        // Obstacles are rocks, trees and monsters; with 2 rocks, no trees and 1 monster, Rowzy
        // gets 3 and returns true, as do Unrock and Zapulate.
        int obstacleCount = rockCount + treeCount + monsterCount;

        switch( spellName )
        {
        case "Zapulate":
            hasPieces = monsterCount > 0;
            break;
        case "Telepop":
            hasPieces = false;
            break;
        case "Rowzy":
            hasPieces = obstacleCount > 0;
            break;
        case "Bolto":
            hasPieces = obstacleCount > 0;
            break;
        case "Friend Zone":
            hasPieces = false;
            break;
        case "Goldfinger":
            hasPieces = monsterCount > 0;
            break;
        case "Swapify":
            // Swapify returns true whatever the board holds.
            hasPieces = true;
            break;
        case "Ka-Boom":
            hasPieces = obstacleCount > 0;
            break;
        case "Unrock":
            hasPieces = rockCount > 0;
            break;
        case "Genoblast":
            hasPieces = monsterCount > 0;
            break;
        default:
            hasPieces = false;
            break;
        }

        return hasPieces;
    }
}
