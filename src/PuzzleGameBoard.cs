/*
 * Keeps the puzzle board as a grid of cells indexed [column, row] and drives everything that
 * happens to the pieces on it. Initialise builds the grid once; after that, pieces are placed
 * either at fixed cells or on a random free cell found by counting empty cells in row-major order.
 * A swipe runs ShiftPieces, which walks each line one cell at a time and lets DoCellInteraction
 * decide per pair of cells whether to move, combine or fight. Around each swipe, the spawn checks,
 * the move check and the stats check read the same grid. Events tell listeners when monsters,
 * scrolls, friends or the dragon appear, and when slays, collections or joins happen.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleGameBoard : MonoBehaviour {

    /// <summary>
    /// Parent transform for spawned pieces; GetNextSpawnItem, AddMisc and SetCellPiece put new
    /// objects under it.
    /// </summary>
    public GameObject PieceContainer;
    /// <summary>
    /// Number of empty cells as of the last CheckForMovesAvailable call; Initialise seeds it with
    /// 10 before any count has been taken.
    /// </summary>
    public int LastFreeCount = 0;

    public static PuzzleGameBoard Instance { get; private set; }

    /// <summary>
    /// Indexed [x, y], that is [column, row]; it stays null until Initialise runs, so every grid
    /// method needs Initialise to have run first.
    /// </summary>
    private GridCell[,] BoardGrid;

    /// <summary>
    /// Fixed cell used by AddStartingHeroPiece; AddPieceType keeps startup pieces off it.
    /// </summary>
    private const int heroStartX = 2;
    private const int heroStartY = 2;

    /// <summary>
    /// While true, both AddRandomPieceOnShift and CheckAddRandomMonsterOnShift return before
    /// spawning anything.
    /// </summary>
    public bool PreventResourceSpawnThisSwipe = false;

    /// <summary>
    /// Cleared at the start of ShiftPieces and set by RaiseHeroTriedToEnterStructure during the
    /// line walk, so a blocked entry attempt still counts as a move.
    /// </summary>
    private bool heroEnteringStrucure;

    [HideInInspector]
    public List<eMoves> MovesAvailable = new List<eMoves>();

    /// <summary>
    /// Set only when AddRandomDragon manages to place the dragon on a free cell.
    /// </summary>
    public MonsterPieceScript DragonPiece = null;

    public enum eMoves {
        FreeCells,
        Swipes,
        StoredScroll,
        StoredAbility,
        None
    }

    public delegate void MonsterSlayDelegate(BoardPiece heroPiece, BoardPiece monsterPiece);

    public event MonsterSlayDelegate monsterSlayEvent;

    public delegate void TreasureCollectDelegate(BoardPiece heroPiece, BoardPiece treasurePiece);

    public event TreasureCollectDelegate treasureCollectEvent;

    public event TreasureCollectDelegate scrollCollectEvent;

    public delegate void FriendJoinedDelegate(BoardPiece heroPiece, BoardPiece friendPiece);

    public event FriendJoinedDelegate friendJoinedEvent;

    public event FriendJoinedDelegate friendJoinedFriendEvent;

    /// <summary>
    /// Raised by GenerateAdditionalMonster with the cell the new monster landed in.
    /// </summary>
    public event System.Action<GridCell> monsterGeneratedEvent;

    public event System.Action<GridCell> scrollGeneratedEvent;

    public event System.Action<GridCell> friendSpawnedEvent;

    public event System.Action<GridCell> dragonSpawnedEvent;

    /// <summary>
    /// Raised when a stored tower ice charge is spent in place of spawning a monster.
    /// </summary>
    public event System.Action glayciaAbilityActivatedEvent;

    /// <summary>
    /// Only one board is kept. A later copy destroys its own object and leaves Instance as it is.
    /// </summary>
    void Awake() {
        if( Instance != null && Instance != this ) {
            Destroy( this.gameObject );
            return;
        }
        Instance = this;
    } 

    public void Initialise() {

        // Screen positions of each column and row: x grows by CellWidth from CellXStart and y
        // shrinks by CellHeight from CellYStart, so row 0 is the top row.
        var xAxis = new float[BoardConfig.Instance.CellsWide];
        var yAxis = new float[BoardConfig.Instance.CellsHigh];

        var XStart = BoardConfig.Instance.CellXStart;

        for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
            xAxis[x] = XStart + BoardConfig.Instance.CellWidth * x;
        }

        var YStart = BoardConfig.Instance.CellYStart;

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {
            yAxis[y] = YStart - BoardConfig.Instance.CellHeight * y;
        }

        BoardGrid = new GridCell[BoardConfig.Instance.CellsWide, BoardConfig.Instance.CellsHigh];

        // Depth drops by 10 per row; with 5 rows, row 0 sits at z 50 and row 4 at z 10, so each
        // row is at a different depth from the rows above it.
        float zPos = 50f;

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {

                var newCell = new GridCell();
                BoardGrid[x, y] = newCell;
                BoardGrid[x, y].Init( x, y, new Vector3( xAxis[x], yAxis[y], zPos ), BoardConfig.Instance.GetGridIndex( x, y ) );
            }

            zPos -= 10;
        }

        // Initialise Adjacent Cell Info
        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {
            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                cell.InitialiseAdjacentCells();
            }
        }

        // Start state before the first real count; CheckForMovesAvailable replaces both values.
        MovesAvailable.Add( eMoves.FreeCells );
        LastFreeCount = 10;

    }

    /// <summary>
    /// True if any piece on the board reports itself busy; the scan stops at the first busy piece
    /// it finds.
    /// </summary>
    public bool IsBoardBusy() {

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {
            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null && cell.Piece.PieceIsBusy() ) {
                    return true;
                }
            }
        }
        return false;
    }

    public void  AddPieceTypeWithLevel( BoardPiece.BaseType Type, int level, bool boardStartup=false ) {
        
        // With no empty cell nothing is created, so no piece object is made that cannot be placed.
        var freecnt = GetBoardFreeCount();
        if( freecnt == 0 ) {
            return;
        }

        var newItem = PieceTypeController.Instance.GetPiece( Type, level );

        // Uniform pick among the empty cells: with 5 free cells, randpick 3 selects the fourth
        // empty cell in row-major order.
        int randpick = Random.Range( 0, freecnt );
        int ind = GetFirstFreeWithIndex( randpick );
       
        var Piece = newItem.GetComponent<BoardPiece>();

        GridCell cell = GetCellAtIndex( ind );
        cell.InitPiece( Piece, true ); 

        // The village summon effect and the loot_08 activation only happen while the board is
        // being set up.
        if( boardStartup && Type == BoardPiece.BaseType.Village ) {
            GameObject rep = ScrollEffectsController.Instance.StartSummonFriendScrollEffect( Piece );
            ScrollEffectsController.Instance.PlayOnceOnlyEffect( rep );
        }

        if( Type == BoardPiece.BaseType.Tree && LootData.Instance.HasLootItem("loot_08") && boardStartup) {
            LootData.Instance.LootItemActivated( "loot_08", cell.column, cell.row );
        }
    }

    public void AddPieceType( BoardPiece.BaseType Type, bool boardStartup = false ) {

        var freecnt = GetBoardFreeCount();
        if( freecnt == 0 ) {
            return;
        }

        var newItem = PieceTypeController.Instance.GetBasePiece( Type );

        int randpick = Random.Range( 0, freecnt );
        int ind = GetFirstFreeWithIndex( randpick );

        // During setup the hero start cell must stay empty for AddStartingHeroPiece, so the pick
        // is rolled again until it lands elsewhere.
        if( boardStartup ) {
            // We don't add elements to hero start pos
            GridCell heroCell = BoardGrid[heroStartX, heroStartY];
            int heroInd = heroCell.index;
            while( ind == heroInd ) {
                randpick = Random.Range( 0, freecnt );
                ind = GetFirstFreeWithIndex( randpick );
            }
        }
        
        var Piece = newItem.GetComponent<BoardPiece>();

        GridCell cell = GetCellAtIndex( ind );
        cell.InitPiece( Piece, true );

        // Startup trees and rocks get their appearance effect and sound; other types, or pieces
        // added after setup, appear without one.
        if( boardStartup ) {
            GameObject rep=null;
            if( Type == BoardPiece.BaseType.Tree ) {
                rep = ScrollEffectsController.Instance.StartTreeRemoveEffect( Piece );
            }
            if( Type == BoardPiece.BaseType.Rock ) {
                rep = ScrollEffectsController.Instance.StartRockRemoveEffect( Piece );
            }
            if( rep != null ) {
                ScrollEffectsController.Instance.PlayOnceOnlyEffect( rep );
                GameSoundController.PlaySound( "SummonPiece" );
            }

            if( Type == BoardPiece.BaseType.Tree && LootData.Instance.HasLootItem("loot_08") ) {
                LootData.Instance.LootItemActivated( "loot_08", cell.column, cell.row );
            }

        }
    }

    /// <summary>
    /// Places the hero at the fixed start cell, with no check that the cell is empty; the name is
    /// set before GenerateMeOnBoardStart so that call sees it.
    /// </summary>
    public void AddStartingHeroPiece() {

        var newItem = PieceTypeController.Instance.GetBasePiece( BoardPiece.BaseType.Hero );

        var Piece = newItem.GetComponent<BoardPiece>();
        GridCell cell = BoardGrid[heroStartX, heroStartY];
        cell.InitPiece( Piece, true );

        var piece = newItem.GetComponent<HeroPieceScript>();
        piece.HeroName = HeroGameResourceManager.Instance.HeroName;
        piece.GenerateMeOnBoardStart();

    }

    /// <summary>
    /// Places a monster at the given coordinates with no occupancy check; unlike AddMisc, it
    /// neither parents the object under PieceContainer nor returns it.
    /// </summary>
    public void AddMonster( MonsterPieceScript.BaseType monsterType, int x, int y ) {

        var newItem = PieceTypeController.Instance.GetMonsterPiece( monsterType );
        var Piece = newItem.GetComponent<BoardPiece>();
        GridCell cell = BoardGrid[x, y];
        cell.InitPiece( Piece, true );

    }

    /// <summary>
    /// Same placement as AddMonster, but the object is parented under PieceContainer first and
    /// returned to the caller.
    /// </summary>
    public GameObject AddMisc( MiscPieceScript.BaseType miscType, int x, int y ) {

        var newItem = PieceTypeController.Instance.GetMiscPiece( miscType );
        newItem.transform.SetParent( PieceContainer.transform );
        var Piece = newItem.GetComponent<BoardPiece>();

        GridCell cell = BoardGrid[x, y];
        cell.InitPiece( Piece, true );
        return newItem;

    }

    public void AddPieceTypeWithLevelAt( BoardPiece.BaseType Type, int level, int x, int y ) {

        var newItem = PieceTypeController.Instance.GetPiece( Type, level );
        var Piece = newItem.GetComponent<BoardPiece>();
 
        GridCell cell = BoardGrid[x, y];
        cell.InitPiece( Piece, true );

    }


    #region Adding New Resources

 
    /// <summary>
    /// Spawns the next resource after a swipe, unless spawning is blocked for this swipe or the
    /// swipe already produced events.
    /// </summary>
    public void AddRandomPieceOnShift( GameDefines.Direction direction ) {

        GameObject newSpawn = null;

        if( PreventResourceSpawnThisSwipe ) {
            return;
        }

        if( GameEventsManager.Instance.ThisSwipeEvents.Count > 0 ) {
            return;
        }


        if( newSpawn == null ) {
            // On a swipe that killed a monster, a base piece is only added when
            // AddBasePiecesOnMonsterSlay allows it.
            if( GameEventsManager.Instance.CurrentSwipeMonsterKilled == 0 || GameConfig.Instance.AddBasePiecesOnMonsterSlay ) {
                newSpawn = GetNextSpawnItem();
            }
        }

        if( newSpawn == null ) {
            return;
        }

        // SpawnAtEdge puts the piece on an empty edge cell for the swipe direction; otherwise it
        // goes on any free cell.
        if( GameConfig.Instance.SpawnAtEdge ) {
            AddRandomPieceShiftEdge( direction, newSpawn );
        } else {
            AddRandomPiece( newSpawn );
        }

    }

    /// <summary>
    /// Percent chance of an extra monster: base + NumMaxTowers × per-tower. With base 10, per-tower
    /// 5 and 2 max towers the chance is 20, so rolls 0..20 spawn, which is 21 of the 100 integer
    /// outcomes.
    /// </summary>
    private void CheckAddAdditionalMonsterOnSpawn() {
        if( (GameConfig.Instance.AdditionalMonsterSpawnBase + GameConfig.Instance.AdditionalMonsterspawnPerMaxTower)  == 0 ) {
            return;
        }
        Debug.Log( "checking for monster spawn" );
        // ADDITIONAL MONSTER CHECK
        float addMonstPerc = GameConfig.Instance.AdditionalMonsterSpawnBase + BoardStatus.Instance.NumMaxTowers * GameConfig.Instance.AdditionalMonsterspawnPerMaxTower;
        // Both arguments are ints, so this is the integer overload and gives 0..99.
        float randmonst = Random.Range(0, 100);
        if( randmonst > addMonstPerc ) {
            return;
        }
        GenerateAdditionalMonster();
    }


    /// <summary>
    /// Runs once per swipe. A pending scroll is added before any of the monster gates below, so a
    /// scroll still appears when monster spawning is blocked.
    /// </summary>
    public void CheckAddRandomMonsterOnShift() {

        if( GenerateScroll ) {
            DoScrollAdd();
        }

        if( !TowerPairController.Instance.CanSpawnMonsters() ) {
            return;
        }

        if( GameConfig.Instance.MonsterTurnSpawn == 0 ) {
            return;
        }

        if( PreventResourceSpawnThisSwipe ) {
            return;
        }

        // Check for spawn turn wait

        monsterSpawnWaitCount--;
        if( monsterSpawnWaitCount > 0 ) {
            return;
        }

        if( GameEventsManager.Instance.CurrentSwipeMonsterKilled > 0 && GameConfig.Instance.AddMonsterOnMonsterSlay == false ) {
            return;
        }

        if( GameEventsManager.Instance.ThisSwipeEvents.Count > 0 ) {
            return;
        }

        // If the board is full, GenerateAdditionalMonster returns false and the wait is not reset,
        // so the spawn is tried again on the next qualifying swipe.
        var spawnMonster = GenerateAdditionalMonster();
        if( spawnMonster ) {
            // Reload the wait. With MonsterTurnSpawn 4, per-tower reduction on and 2 max towers,
            // the next spawn comes after 2 qualifying swipes.
            monsterSpawnWaitCount = GameConfig.Instance.MonsterTurnSpawn;
            if( GameConfig.Instance.TurnSpawnReducePerTower ) {
                monsterSpawnWaitCount -= BoardStatus.Instance.NumMaxTowers;
            }
        }
    }

    /// <summary>
    /// Starts at 3, so the first tower monster appears on the third swipe that reaches the
    /// countdown.
    /// </summary>
    private int monsterSpawnWaitCount = 3;


    #region Scroll

    /// <summary>
    /// Only records where the scroll should appear from; the scroll piece itself is created on the
    /// next CheckAddRandomMonsterOnShift call through DoScrollAdd.
    /// </summary>
    public void AddScrollToBoard( BoardPiece sourcePiece ) {
        NewScrollPos = sourcePiece.transform.localPosition;
        GenerateScroll = true;
    }


    Vector3 NewScrollPos;

    public bool GenerateScroll = false;

    private void DoScrollAdd() {
        // The next spell is chosen before the scroll piece is made, whether or not a free cell
        // turns out to exist.
        BoardSpellController.Instance.SelectNextSpell();

        var newItem = PieceTypeController.Instance.GetPiece( BoardPiece.BaseType.Scroll, 1 );
        var added = AddRandomPiece( newItem );
        // With no free cell, the scroll is put at the recorded source position and handed to
        // NoFreeCells instead of being placed.
        if( !added ) {
            newItem.transform.localPosition = NewScrollPos;
            var piece = newItem.GetComponent<BoardPiece>();
            GameStateController.Instance.NoFreeCells( piece );
            return; // no empty space
        }
        var scroll = newItem.GetComponent<ScrollPieceScript>();
        scroll.GenerateMeFromPos( this.NewScrollPos );

        var p = newItem.GetComponent<BoardPiece>();
        if( scrollGeneratedEvent != null ) {
            scrollGeneratedEvent( p.Cell );
        }

        this.GenerateScroll = false;
    }
    #endregion Scroll


    #region FriendVillage

    /// <summary>
    /// Puts a friend piece on a random free cell and starts its arrival from the village cell; the
    /// summon stat, event and join sound only happen when placement succeeds.
    /// </summary>
    public void AddFriendToBoard( string friendName, GridCell sourceCel ) {

        var newItem = PieceTypeController.Instance.GetFriendPiece( friendName );
        var added = AddRandomPiece( newItem );
        if( !added ) {
            var piece = newItem.GetComponent<BoardPiece>();
            // Placed over the village piece so the unplaced friend shows where it came from.
            piece.SetToPiecePosition( sourceCel.Piece );
            GameStateController.Instance.NoFreeCells( piece );
            return; // no empty space
        }
        var hero = newItem.GetComponent<HeroPieceScript>();
        hero.GenerateMeFromNewVillage(sourceCel);
        GameStatsManager.Instance.FriendsSummoned.Value += 1;
        var p = newItem.GetComponent<BoardPiece>();
        if( friendSpawnedEvent != null ) {
            friendSpawnedEvent( p.Cell );
        }

        HeroGameResourceManager.Instance.PlayFriendJoinHeroSound( friendName );
    }
    #endregion FriendVillage

    #region Dragon

    /// <summary>
    /// Creates the dragon on a random free cell and starts its arrival from the tower cell;
    /// DragonPiece and the spawn event are only set when placement succeeds.
    /// </summary>
    public void AddRandomDragon(GridCell sourceCel) {

        var newItem = PieceTypeController.Instance.GetMonsterPiece(MonsterPieceScript.BaseType.Dragon);
        var piece = newItem.GetComponent<BoardPiece>();
        // Made visible before placement is tried, so it shows in both the placed and the
        // no-free-cell paths.
        piece.SetVisible();

        var added = AddRandomPiece(newItem);
        if (!added) {
            piece.SetToPiecePosition(sourceCel.Piece);
            GameStateController.Instance.NoFreeCells(piece);
            return; // no empty space
        }

        DragonPiece = piece.GetComponent<MonsterPieceScript>();
        DragonPiece.GenerateDragonFromTower( sourceCel);

        var p = piece.GetComponent<BoardPiece>();
        if (dragonSpawnedEvent != null) {
            dragonSpawnedEvent(p.Cell);
        }


    }

    #endregion Dragon



    /// <summary>
    /// Returns true when a spawn turn is used up, including when an ice charge cancels it, so the
    /// caller's wait counter resets in both cases.
    /// </summary>
    private bool GenerateAdditionalMonster() {

        int cntFree = GetBoardFreeCount();
        if( cntFree == 0 ) {
            return false;
        }

        // Each stored ice charge cancels one monster spawn in place of placing a monster.
        if( BoardStatus.Instance.TowerMonsterIceCount > 0 ) {
            BoardStatus.Instance.TowerMonsterIceCount--;
            if( glayciaAbilityActivatedEvent != null ) {
                glayciaAbilityActivatedEvent();
            }
            return true;
        }


        var monsterType = TowerPairController.Instance.GetMonsterSpawn();
        var newItem = PieceTypeController.Instance.GetMonsterPiece( monsterType );
        // The free count checked above is non-zero, so a free cell exists and the result is not
        // checked here.
        AddRandomPiece( newItem );
        var monster = newItem.GetComponent<MonsterPieceScript>();
        monster.GenerateMeFromTower();

        var p = newItem.GetComponent<BoardPiece>();
        if( monsterGeneratedEvent != null ) {
            monsterGeneratedEvent( p.Cell );
        }

        return true;
    }

    /// <summary>
    /// Puts the given object, or a freshly spawned resource when none is given, on a uniformly
    /// chosen free cell. Returns false when the board is full, and in that case hands any given
    /// piece to NoFreeCells.
    /// </summary>
    public bool AddRandomPiece( GameObject newSpawnObj=null ) {

        GameObject newSpawn = newSpawnObj;
        var randCell = GetRandomFreeCell();
        if( randCell == null ) {
            if( newSpawn == null ) {
                return false; // no empty space
            }
            var piece00 = newSpawn.GetComponent<BoardPiece>();
            GameStateController.Instance.NoFreeCells( piece00 );
            return false;
        }

        // The resource is only spawned once a free cell is known, so a full board never creates an
        // orphan object.
        if( newSpawn == null ) {
            newSpawn = GetNextSpawnItem();
        }

        var Piece = newSpawn.GetComponent<BoardPiece>();
        randCell.InitPiece( Piece, true );
        return true;
    }
   
    /// <summary>
    /// Returns null on a full board; otherwise every empty cell is equally likely to be chosen.
    /// </summary>
    public GridCell GetRandomFreeCell() {

        int cntFree = GetBoardFreeCount();
        if( cntFree == 0 ) {
            return null;
        }

        int randpick = Random.Range( 0, cntFree );
        int ind = GetFirstFreeWithIndex( randpick );
        GridCell cell = GetCellAtIndex( ind );

        return cell;
    }

    /// <summary>
    /// Picks random starter cells on the edge until one is empty. Nothing is added while every
    /// edge cell is full.
    /// </summary>
    public void AddRandomPieceShiftEdge( GameDefines.Direction direction, GameObject newSpawnObj = null ) {

        GameObject newSpawn = newSpawnObj;
        var cntFree = GetBoardFreeCount();

        if( cntFree == 0 ) {
            return; // no empty space
        }

        List<GridCoord> dirList = GridHelpers.Instance.GetDirectionStarters( direction );
        // This guard is what lets the retry loop below end, since at least one starter cell is
        // known to be empty.
        if( dirList.TrueForAll( coord => BoardGrid[coord.X, coord.Y].Piece != null ) ) {
            return; // no empty edge cell
        }

        GridCell cell = null;
        while( cell == null ) {
            var randIn = Random.Range( 0, dirList.Count );
            var coord = dirList[randIn];
            cell = BoardGrid[coord.X, coord.Y];
            if( cell.Piece != null ) {
                cell = null;
            }
        }

        if( newSpawn == null ) {
            newSpawn = GetNextSpawnItem();
        }

        var Piece = newSpawn.GetComponent<BoardPiece>();
        cell.InitPiece( Piece, true );
    }

    #endregion Adding New Resources

    /// <summary>
    /// Starts the swipe for every piece in row-major order; treasures are created only after all
    /// pieces have started.
    /// </summary>
    public void StartSwipeActions() {

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null ) {
                    cell.Piece.StartSwipeAction();
                }
            }
        }

        BoardTreasureCreator.Instance.CreateTreasures();
    }

    /// <summary>
    /// Two passes: every piece finishes EndSwipeAction before any flagged piece gets the EndSwipe
    /// message, so receivers see the whole board in its settled state.
    /// </summary>
    public void EndSwipeActions() {

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null ) {
                    cell.Piece.EndSwipeAction();
                }
            }
        }

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null && cell.Piece.SendEndSwipeMessage ) {
                    cell.Piece.gameObject.SendMessage( "EndSwipe");
                }
            }
        }

    }

    /// <summary>
    /// Recounts monsters, rocks and trees from the active piece list, then checks that the list and
    /// the grid agree.
    /// </summary>
    public void BoardStatsCheck() {

        GameStatsManager.Instance.CurrentMonsterCount = 0;
        GameStatsManager.Instance.CurrentRockCount = 0;
        GameStatsManager.Instance.CurrentTreeCount = 0;

        for( int i = 0; i < PieceContainerManager.Instance.ActiveList.Count; i++ ) {
            var piece = PieceContainerManager.Instance.ActiveList[i];
            switch( piece.Type ) {
                case BoardPiece.BaseType.Monster: GameStatsManager.Instance.CurrentMonsterCount++; break;
                case BoardPiece.BaseType.Tree: GameStatsManager.Instance.CurrentTreeCount++; break;
                case BoardPiece.BaseType.Rock: GameStatsManager.Instance.CurrentRockCount++; break;
            }
        }

        // Each grid piece found in the active list takes one off this count. With 12 active pieces
        // and 10 of them found on the grid, 2 remain and the error below is logged.
        int cntPiecesOnBoard = PieceContainerManager.Instance.ActiveList.Count;

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null ) {

                    int index = PieceContainerManager.Instance.ActiveList.FindIndex( 
                        delegate( BoardPiece p ) {
                            return ( p == cell.Piece );
                        } ) ;

                    // A grid piece missing from the active list is always logged; the
                    // leftover-list error only shows when debug errors are on.
                    if( index == -1 ) {
                        Debug.LogError( "Piece at: " + x + ", " + y + " is not under the PieceContainer." );
                    } else {
                        cntPiecesOnBoard--;
                    }
                }
            }
        }

        if( cntPiecesOnBoard > 0 && GameDebugController.Instance.ShowErrorDebugs ) {
            Debug.LogError( "PieceList contains pieces not on the board." );
        }
    }

    /// <summary>
    /// Spawns the next random resource, parents it under PieceContainer and zeroes its local
    /// position before a cell places it.
    /// </summary>
    private GameObject GetNextSpawnItem() {
        var newSpawn = RandomPieceSpawner.Instance.Spawn();
        newSpawn.transform.SetParent( PieceContainer.transform );
        newSpawn.transform.localPosition = new Vector3( 0, 0, 0 );
        return newSpawn;
    }
         
    /// <summary>
    /// Works out which moves the player has left. Any empty cell means FreeCells, and the method
    /// stops there; otherwise one found swipe means Swipes, and it stops there too. Only when
    /// neither exists are the stored ability and stored scroll checked, and both can be added.
    /// </summary>
    public void CheckForMovesAvailable() {
        LastFreeCount = GetBoardFreeCount();
        MovesAvailable.Clear();

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {
            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece == null ) {
                    MovesAvailable.Add( eMoves.FreeCells );
                    return;
                }
            }
        }

        // Rows are tested rightwards from column 0 and columns downwards from row 0; by this point
        // the board has no empty cell.
        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {
            var cell = GetCellAtPos( 0, y );
            var result = CanShiftOneLine( cell, GameDefines.Direction.Right );
            if( result == true ) {
                MovesAvailable.Add( eMoves.Swipes );
                return;
            }
        }

        for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
            var cell = GetCellAtPos( x, 0 );
            var result = CanShiftOneLine( cell, GameDefines.Direction.Down );
            if( result == true ) {
                MovesAvailable.Add( eMoves.Swipes );
                return;
            }
        }

        // A kept ability counts as a move only with loot_15 and only if using it would remove
        // pieces; the kept scroll works the same way with loot_14.
        if( LootData.Instance.HasLootItem( "loot_15" ) ) {
            if( PowerLootController.Instance.KeptAbility != string.Empty ) {
                if( HeroAbilityController.Instance.AbilityWillRemovePieces( PowerLootController.Instance.KeptAbility ) ) {
                    MovesAvailable.Add( eMoves.StoredAbility );
                }
            }
        }

        if( LootData.Instance.HasLootItem( "loot_14" ) ) {
            if( PowerLootController.Instance.KeptSpell != string.Empty ) {
                if( BoardSpellController.Instance.SpellWillRemovePieces( PowerLootController.Instance.KeptSpell ) ) {
                    MovesAvailable.Add( eMoves.StoredScroll );
                }
            }
        }
    }

    /// <summary>
    /// Each line is walked against the swipe direction, starting from the edge the pieces are
    /// pushed toward, so pieces are pulled back into the first cell of their line.
    /// </summary>
    public bool ShiftPieces( GameDefines.Direction direction ) {

        bool moveMade = false;

        heroEnteringStrucure = false;


        var newDirection = GameDefines.GetOppositeDirection( direction );

        List<GridCoord> dirList = GridHelpers.Instance.GetDirectionStarters( newDirection );

        foreach( GridCoord coord in dirList ) {
            var cell = GetCellAtPos( coord.X, coord.Y );
            if( ShiftOneLineFullNew( cell, newDirection ) == true ) {
                moveMade = true;
            }
        }

        // A blocked attempt to enter a structure counts as a move even when nothing shifted.
        if( heroEnteringStrucure ) {
            // Hero try entering structure
            moveMade = true;
        }

        return moveMade;
    }
     
    /// <summary>
    /// startCell is the cell that receives; nextCell scans ahead for the next piece. For example,
    /// with pieces A, B at cells 0 and 3 and no interaction: empty cells 1 and 2 are skipped; A
    /// against B gives NoResult and the cells are not adjacent, so only startCell moves to 1; then
    /// B shifts into empty cell 1. The line ends as A B _ _. The walk stops when nextCell runs off
    /// the edge.
    /// </summary>
    private bool ShiftOneLineFullNew( GridCell firstCell, GameDefines.Direction direction ) {

        bool moveMade = false;

        GridCell startCell = firstCell;
        GridCell nextCell = firstCell.GetNextCell( direction );
      
        while( nextCell != null ) {
            
            var result = DoCellInteraction( nextCell, startCell );
            switch( result ) {
                case InteractionType.NoPieces: nextCell = nextCell.GetNextCell( direction ); break;
                case InteractionType.NoSourcePiece: nextCell = nextCell.GetNextCell( direction ); break;
                // The piece could not move into the empty cell, so it becomes the new anchor that
                // later pieces stack against.
                case InteractionType.AnchorNoShift: startCell = nextCell; nextCell = nextCell.GetNextCell( direction ); break;
                // The target stays where it is, now holding the moved piece, so the next piece
                // found will meet that piece.
                case InteractionType.Shift: nextCell = nextCell.GetNextCell( direction ); moveMade = true; break;
                case InteractionType.PiecesInteracted:
                    // When the pair was not side by side, whatever remains in nextCell is moved up
                    // next to startCell so the line has no gap.
                    if( !GameBoardHelpers.AreCellsAdjacent( startCell, nextCell, direction ) ) {
                        GameBoardHelpers.ShiftOneCell( nextCell, startCell.GetNextCell( direction ) ); // shift is needed when 3rd piece returned
                    }
                    startCell = startCell.GetNextCell( direction );
                    nextCell = nextCell.GetNextCell( direction );
                    moveMade = true;
                    break;
                case InteractionType.PiecesCombined: startCell = startCell.GetNextCell( direction ); nextCell = nextCell.GetNextCell( direction ); moveMade = true; break;
                // An attack or defence keeps the target where it is, so the next piece along meets
                // the same cell.
                case InteractionType.HeroAttack: nextCell = nextCell.GetNextCell( direction ); moveMade = true; break;
                case InteractionType.HeroDefend: nextCell = nextCell.GetNextCell( direction ); moveMade = true; break;
                case InteractionType.NoResult: 
                    // If the two are side by side nothing can change, so both move on. Otherwise
                    // only startCell moves forward, and the same source piece is tried again
                    // against the empty cell between them.
                    if( GameBoardHelpers.AreCellsAdjacent( startCell, nextCell, direction ) ) {
                        startCell = startCell.GetNextCell( direction ); nextCell = nextCell.GetNextCell( direction );
                    } else {
                        startCell = startCell.GetNextCell( direction );
                    } //should break and go back to while check loop
                    break; 
            }
              
        }
        return moveMade;
    }

    /// <summary>
    /// Result of one source-to-target step, which tells ShiftOneLineFullNew how to move its two
    /// cursors.
    /// </summary>
    public enum InteractionType {
        NoResult,
        NoPieces,
        NoSourcePiece,
        AnchorNoShift,
        Shift,
        PiecesInteracted,
        PiecesCombined,
        HeroAttack,
        HeroDefend,
    }

    /// <summary>
    /// sourceCell is the farther cell moving toward targetCell. Empty cells are settled first; then
    /// interaction, combination and change are tried in that order, and the first result that is
    /// not NoResult wins.
    /// </summary>
    private InteractionType DoCellInteraction( GridCell sourceCell, GridCell targetCell ) {

        // check nulls
        if( sourceCell.Piece == null && targetCell.Piece == null ) {
            return InteractionType.NoPieces;
        } 

        if( sourceCell.Piece == null ) {
            return InteractionType.NoSourcePiece;
        }

        if( targetCell.Piece == null ) {
            var result= GameBoardHelpers.ShiftOneCell( sourceCell, targetCell );
            if( result ) {
                return InteractionType.Shift;
            } else {
                return InteractionType.AnchorNoShift;
            }
        }

        var toReturn= GameBoardHelpers.CanCellsInteract( sourceCell, targetCell );
        if( toReturn != InteractionType.NoResult ) {
            return toReturn;
        }

        toReturn= GameBoardHelpers.CanCellsBeCombined( sourceCell, targetCell );
        if( toReturn != InteractionType.NoResult ) {
            return toReturn;
        }

        toReturn = GameBoardHelpers.CheckChangeCells(sourceCell, targetCell);
        if( toReturn != InteractionType.NoResult ) {
            return toReturn;
        }

        return InteractionType.NoResult;

    }

    /// <summary>
    /// Slay stats are updated before listeners are told, so listeners see the updated stats.
    /// </summary>
    public void RaiseMonsterSlayEvent( BoardPiece heroPiece, BoardPiece monsterPiece ) {
        GameStatsManager.Instance.SlayStatsUpdate( monsterPiece );

        if( monsterSlayEvent != null ) {
            monsterSlayEvent( heroPiece, monsterPiece );
        }
    }

    public void RaiseFriendJoinedHeroEvent(BoardPiece heroPiece, BoardPiece friendPiece) {

        if( friendJoinedEvent != null )
            friendJoinedEvent( heroPiece, friendPiece );
    }

    public void RaiseFriendJoinedFriendEvent( BoardPiece joinedPiece, BoardPiece friendPiece ) {

        if( friendJoinedFriendEvent != null )
            friendJoinedFriendEvent( joinedPiece, friendPiece );
    }

    /// <summary>
    /// Only treasures and scrolls raise an event; any other item type raises nothing.
    /// </summary>
    public void RaiseItemCollectedEvent( BoardPiece heroPiece, BoardPiece itemPiece ) {
        if( itemPiece.Type == BoardPiece.BaseType.Treasure && treasureCollectEvent != null )
            treasureCollectEvent( heroPiece, itemPiece );

        if( itemPiece.Type == BoardPiece.BaseType.Scroll && scrollCollectEvent != null )
            scrollCollectEvent( heroPiece, itemPiece );
    }

    #region CELL UTILITIES
     

    /// <summary>
    /// Only sets the flag that ShiftPieces reads after the line walk.
    /// </summary>
    public void RaiseHeroTriedToEnterStructure( BoardPiece heroPiece, BoardPiece structurePiece ) {
        heroEnteringStrucure = true;
    }
 

    /// <summary>
    /// True as soon as any adjacent pair along the line could combine, change in either order, or
    /// has an empty cell; false only after every pair has been checked.
    /// </summary>
    private bool CanShiftOneLine( GridCell startCell, GameDefines.Direction direction ) {

        GridCell currentCell = startCell;
        GridCell nextCell = startCell.GetNextCell( direction );

        while( nextCell != null ) {

            // Combination is only tested with the nearer piece first, while change is tested in
            // both orders below.
            bool canInteract= CanCellsBeCombined( currentCell, nextCell );
            if( canInteract == true ) {
                return true;
            }

            if( PieceChangeController.Instance.CanPiecesBeChanged( nextCell, currentCell) ) {
                return true;
            }
            if (PieceChangeController.Instance.CanPiecesBeChanged(currentCell, nextCell)) {
                return true;
            }

            // Check edge ones - if either one of the pieces are null
            if( currentCell.Piece == null || nextCell.Piece == null ) {
                return true;
            }
            currentCell = nextCell;
            nextCell = currentCell.GetNextCell( direction );
        }

        return false;

    }

    /// <summary>
    /// Parents the object under PieceContainer before the cell takes its BoardPiece; setPos is
    /// passed straight through to the cell.
    /// </summary>
    public void SetCellPiece( GridCell cell, GameObject pieceObject, bool setPos=true ) {
        pieceObject.transform.SetParent( PieceContainer.transform );
        var boardPiece = pieceObject.GetComponent<BoardPiece>();
        cell.SetPiece( boardPiece, setPos );
    }

    private bool CanCellsBeCombined( GridCell startCell, GridCell endCell ) {

        var startPiece = startCell.Piece;
        var endPiece = endCell.Piece;

        return PieceCombineController.Instance.CanBeCombined( startPiece, endPiece );
    }

    #endregion CELL UTILITIES

    #region CELL UTILITIES PUBLIC

    /// <summary>
    /// Index is turned into row and column by BoardConfig with no bounds check here, unlike
    /// GetCellAtPos.
    /// </summary>
    public GridCell GetCellAtIndex( int index ) {
        int targetY = BoardConfig.Instance.GetGridRowFromIndex( index );
        int targetX = BoardConfig.Instance.GetGridColumnFromIndex( index );
        return BoardGrid[targetX, targetY];
    }

    /// <summary>
    /// Returns null for coordinates outside the board, so callers walking off an edge get null.
    /// </summary>
    public GridCell GetCellAtPos( int x, int y ) {
        if( !BoardConfig.Instance.IsValidPos( x, y ) ) {
            return null;
        }
        return BoardGrid[x, y];
    }

    /// <summary>
    /// Only a hero piece at level 1 matches; the first one in row-major order is returned, or null
    /// if none is found.
    /// </summary>
    public GridCell GetHeroCell() {

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null && cell.Piece.Type == BoardPiece.BaseType.Hero && cell.Piece.Level==1) {
                    return cell;
                }
            }
        }
        return null;
    }

    public GridCell GetScrollCell() {

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null && cell.Piece.Type == BoardPiece.BaseType.Scroll ) {
                    return cell;
                }
            }
        }
        return null;
    }

    public List<GridCell> GetAllCellsOfType( BoardPiece.BaseType Type ) {
        var List = new List<GridCell>();

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null && cell.Piece.Type == Type ) {
                    List.Add( cell );
                }
            }
        }
        return List;
    }

    public int CountAllCellsOfType( BoardPiece.BaseType Type ) {
        int count = 0;
        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null && cell.Piece.Type == Type ) {
                    count++;
                }
            }
        }
        return count;
    }

    public List<BoardPiece> GetAllPiecesOfType( BoardPiece.BaseType Type ) {
        var List = new List<BoardPiece>();

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece != null && cell.Piece.Type == Type ) {
                    List.Add( cell.Piece );
                }
            }
        }
        return List;
    }

    public List<GridCell> GetAllFreeCells() {

        var List = new List<GridCell>();

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece == null ) {
                    List.Add( cell );
                }
            }
        }
        return List;
    }

    /// <summary>
    /// Picks a free cell with odds weighted by Manhattan distance from the hero. A distance over 3
    /// is doubled and then, being over 1, doubled again; a distance of 2 or 3 is doubled once. So
    /// distances 1, 2, 3 and 4 weigh 1, 4, 6 and 16.
    /// </summary>
    public GridCell GetCellAwayFromHero() {

        var cntFree = GetBoardFreeCount();
        if( cntFree == 0 ) {
            return null;
        }

        List<GridCell> cellList = GetAllFreeCells();
        int[] weights = new int[cellList.Count];
        int totalWeight = 0;

        var heroCell = GetHeroCell();
        for( int i = 0; i < cellList.Count; i++ ) {
            int distanceFromHero = Mathf.Abs(cellList[i].row - heroCell.row) + Mathf.Abs(cellList[i].column - heroCell.column);
            if( distanceFromHero > 3 ) {
                distanceFromHero *= 2;
            }

            if( distanceFromHero > 1 ) {
                distanceFromHero *= 2;
            }

            weights[i] = distanceFromHero;
            totalWeight += weights[i];
        }

        // Roulette pick: with weights 1, 4 and 6 (total 11) and a roll of 5, the first cell leaves
        // 4 and the second leaves 0, and the third cell's weight of 6 beats 0, so the third cell
        // is returned.
        int randWeight = Random.Range(0, totalWeight);

        for( int i = 0; i < cellList.Count; i++ ) {
            if (weights[i] > randWeight) {
                return cellList[i];
            }
            randWeight -= weights[i];
        }

        return null;

    }



    /// <summary>
    /// A full scan on every call; the spawn, move and placement methods all call it first to decide
    /// whether anything can be placed.
    /// </summary>
    public int GetBoardFreeCount() {

        int free = 0;
        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece == null ) {
                    free++;
                }
            }
        }

        return free;
    }

    /// <summary>
    /// Returns the grid index of the nth empty cell in row-major order, counting from 0, so a
    /// random n from 0 to the free count minus 1 gives a uniform pick.
    /// </summary>
    private int GetFirstFreeWithIndex( int index ) {

        for( int y = 0; y < BoardConfig.Instance.CellsHigh; y++ ) {

            for( int x = 0; x < BoardConfig.Instance.CellsWide; x++ ) {
                var cell = BoardGrid[x, y];
                if( cell.Piece == null ) {
                    if( index == 0 ) {
                        return BoardConfig.Instance.GetGridIndex( x, y );
                    }
                    index--;
                }
            }
        }
        // Reached only if there are fewer empty cells than index + 1; it then returns 0.
        return 0;
    }
    #endregion CELL UTILITIES PUBLIC

   
}
