/*
 * Board rules are checked straight against the game's controllers. Board() logs in, builds the
 * game scene with no start pieces and waits for the WaitingSwipe state, so each test begins with
 * only the hero at (2,2) on a 5 × 5 grid. Put and Replace place pieces in cells through
 * PuzzleGameBoard, and Piece and Monster fetch loose pieces from PieceTypeController for pure rule
 * queries. Is compares a result's type and level and is false for null. Private
 * GameStateController methods are reached through reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using PlayFab;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using MonsterType = MonsterPieceScript.BaseType;
using static BoardPiece.BaseType;
using PieceType = BoardPiece.BaseType;

// The puzzle's rules: shifts, merges and changes of pieces, moves left, scoring, strength levels and
// the in-game ad offer.
public class BoardRuleTests
{
  // A game whose board holds only the hero at (2,2) (the debug flag for no start pieces), waiting for
  // a swipe.
  static PuzzleGameBoard Board()
  {
    TestEngine.StartLoggedIn();
    BuilderGameScene.Build();
    GameDebugController.Instance.NoStartSpawn = true;
    PuzzleJobTests.RunUntil(() => GameStateController.Instance.CurrentStateName == "WaitingSwipe");
    return PuzzleGameBoard.Instance;
  }

  static GridCell Cell(int x, int y)
  {
    return PuzzleGameBoard.Instance.GetCellAtPos(x, y);
  }

  /// <summary>
  /// Returns whatever the cell holds after the add.
  /// </summary>
  static BoardPiece Put(PieceType type, int level, int x, int y)
  {
    PuzzleGameBoard.Instance.AddPieceTypeWithLevelAt(type, level, x, y);
    return Cell(x, y).Piece;
  }

  static BoardPiece Put(MonsterType kind, int x, int y)
  {
    PuzzleGameBoard.Instance.AddMonster(kind, x, y);
    return Cell(x, y).Piece;
  }

  static BoardPiece Piece(PieceType type, int level)
  {
    return PieceTypeController.Instance.GetPiece(type, level).GetComponent<BoardPiece>();
  }

  static BoardPiece Monster(MonsterType kind)
  {
    return PieceTypeController.Instance.GetMonsterPiece(kind).GetComponent<BoardPiece>();
  }

  static bool Is(BoardPiece piece, PieceType type, int level)
  {
    return piece != null && piece.Type == type && piece.Level == level;
  }

  /// <summary>
  /// Kills the cell's current piece and puts a level-1 piece of the given type there, so the cell
  /// must hold a piece beforehand.
  /// </summary>
  static void Replace(int x, int y, PieceType type)
  {
    Cell(x, y).Piece.JustDie();
    Put(type, 1, x, y);
  }

  [Fact]
  public void ShiftsStopAtAnchorsAndOnlyHeroesFacingStrongMonstersInteract()
  {
    PuzzleGameBoard board = Board();
    BoardPiece rock = Put(Rock, 1, 0, 0);
    // Shifting into an empty neighbour moves the piece and updates the links of both cells.
    Assert.True(GameBoardHelpers.ShiftOneCell(Cell(0, 0), Cell(1, 0)));
    Assert.Same(rock, Cell(1, 0).Piece);
    Assert.Same(Cell(1, 0), rock.Cell);
    Assert.Null(Cell(0, 0).Piece);
    // A target two cells away throws UnityException, and so does an occupied target just below.
    Assert.Throws<UnityException>(() => GameBoardHelpers.ShiftOneCell(Cell(0, 0), Cell(3, 0)));
    Put(Tree, 1, 0, 0);
    Assert.Throws<UnityException>(() => GameBoardHelpers.ShiftOneCell(Cell(0, 0), Cell(1, 0)));
    rock.IsAnchored = true;
    // An anchored piece refuses to move: the shift returns false and the rock stays put.
    Assert.False(GameBoardHelpers.ShiftOneCell(Cell(1, 0), Cell(2, 0)));
    Assert.Same(rock, Cell(1, 0).Piece);

    Assert.True(GameBoardHelpers.AreCellsAdjacent(Cell(1, 0), Cell(2, 0), GameDefines.Direction.Right));
    // Adjacency depends on direction: (1,0) to (2,0) is Right but the reverse is not, and Up goes
    // from y 1 to y 0.
    Assert.False(GameBoardHelpers.AreCellsAdjacent(Cell(2, 0), Cell(1, 0), GameDefines.Direction.Right));
    Assert.False(GameBoardHelpers.AreCellsAdjacent(Cell(1, 0), Cell(3, 0), GameDefines.Direction.Right));
    Assert.True(GameBoardHelpers.AreCellsAdjacent(Cell(1, 1), Cell(1, 0), GameDefines.Direction.Up));

    // Swiping left: the anchored rock holds, so the tree behind it stops next to it.
    Cell(0, 0).Piece.JustDie();
    BoardPiece tree = Put(Tree, 1, 4, 0);
    Assert.True(board.ShiftPieces(GameDefines.Direction.Left));
    Assert.Same(rock, Cell(1, 0).Piece);
    Assert.Same(tree, Cell(2, 0).Piece);
    // The same left shift slides the hero along row 2, from (2,2) to (0,2).
    Assert.True(PieceHelpers.IsHero(Cell(0, 2).Piece));

    // A dragon takes a hit and stays; a one-hit monster is left to the combine rules.
    BoardPiece dragon = Put(MonsterType.Dragon, 1, 2);
    Assert.Equal(PuzzleGameBoard.InteractionType.PiecesInteracted, GameBoardHelpers.CanCellsInteract(Cell(0, 2), Cell(1, 2)));
    Assert.Equal(2, dragon.GetComponent<MonsterPieceScript>().HitCount);
    // The hit counts as the hero's swipe action; it is reset so the next check is not refused
    // because the hero has already acted.
    Assert.Equal(1, Cell(0, 2).Piece.SwipeAtionsMade);
    Assert.Same(dragon, Cell(1, 2).Piece);
    Cell(0, 2).Piece.SwipeAtionsMade = 0;
    Put(MonsterType.Orc, 0, 3);
    Assert.Equal(PuzzleGameBoard.InteractionType.NoResult, GameBoardHelpers.CanCellsInteract(Cell(0, 2), Cell(0, 3)));
  }

  [Fact]
  public void CombineTablesMergeResourcesBuildTownsAndLetTheHeroConsumeWhatItMay()
  {
    Board();
    PieceCombineController rules = PieceCombineController.Instance;
    // Asserts that the pair may merge and that the merge gives the expected type and level.
    Action<BoardPiece, BoardPiece, PieceType, int> combines = (a, b, type, level) =>
    {
      Assert.True(rules.CanBeCombined(a, b));
      Assert.True(Is(rules.GetCombinedPiece(a, b).GetComponent<BoardPiece>(), type, level));
    };
    // Expected results: trees rise in level, and rock 4 with rock 4 gives rock 5. Tree 5 with tree
    // 2 starts a village, and rock 1 with rock 5 starts a dungeon. Dungeons merge up to 5 and stay
    // there, and villages reach 10.
    combines(Piece(Tree, 1), Piece(Tree, 1), Tree, 2);
    combines(Piece(Tree, 2), Piece(Tree, 3), Tree, 4);
    combines(Piece(Rock, 4), Piece(Rock, 4), Rock, 5);
    combines(Piece(Tree, 5), Piece(Tree, 2), Village, 1);
    combines(Piece(Rock, 1), Piece(Rock, 5), Dungeon, 1);
    combines(Piece(Dungeon, 2), Piece(Dungeon, 2), Dungeon, 4);
    combines(Piece(Dungeon, 3), Piece(Dungeon, 4), Dungeon, 5);
    combines(Piece(Dungeon, 5), Piece(Dungeon, 5), Dungeon, 5);
    combines(Piece(Village, 2), Piece(Village, 2), Village, 4);
    combines(Piece(Village, 4), Piece(Village, 3), Village, 5);
    combines(Piece(Village, 5), Piece(Village, 5), Village, 10);
    // A village 10, and a dungeon 5 paired with a lower level, no longer merge. A piece that acted
    // this swipe, mixed types, a piece flagged NoMatchThisFrame and null are all refused.
    Assert.False(rules.CanBeCombined(Piece(Village, 5), Piece(Village, 10)));
    Assert.False(rules.CanBeCombined(Piece(Dungeon, 5), Piece(Dungeon, 3)));
    BoardPiece acted = Piece(Dungeon, 1);
    acted.SwipeAtionsMade = 1;
    Assert.False(rules.CanBeCombined(acted, Piece(Dungeon, 1)));
    Assert.False(rules.CanBeCombined(Piece(Rock, 1), Piece(Tree, 1)));
    BoardPiece settling = Piece(Tree, 1);
    settling.NoMatchThisFrame = true;
    Assert.False(rules.CanBeCombined(settling, Piece(Tree, 1)));
    Assert.False(rules.CanBeCombined(null, Piece(Tree, 1)));

    // The hero combines with plain monsters from either side, a chest and a scroll, but not with a
    // dungeon or an armoured orc, and with nothing once it has acted.
    BoardPiece hero = Cell(2, 2).Piece;
    Assert.True(rules.CanBeCombined(hero, Monster(MonsterType.Orc)));
    Assert.True(rules.CanBeCombined(Monster(MonsterType.Goblin), hero));
    Assert.True(rules.CanBeCombined(hero, PieceTypeController.Instance.GetTreasurePiece(TreasurePieceScript.BaseType.Chest).GetComponent<BoardPiece>()));
    Assert.True(rules.CanBeCombined(Piece(Scroll, 1), hero));
    Assert.False(rules.CanBeCombined(hero, Piece(Dungeon, 1)));
    Assert.False(rules.CanBeCombined(hero, Monster(MonsterType.ArmoredOrc)));
    hero.SwipeAtionsMade = 1;
    Assert.False(rules.CanBeCombined(hero, Monster(MonsterType.Orc)));
  }

  [Fact]
  public void HeroChangesArmouredAndGiantMonstersUnlessItsLootGuardsThemAndEntersOpenTowns()
  {
    Board();
    PieceChangeController changes = PieceChangeController.Instance;
    // Around the hero at (2,2): an armoured orc to the right, a plain orc to the left, a stone
    // giant at y 3 and a forest giant at y 1.
    Put(MonsterType.ArmoredOrc, 3, 2);
    Put(MonsterType.Orc, 1, 2);
    Put(MonsterType.StoneGiant, 2, 3);
    Put(MonsterType.ForestGiant, 2, 1);
    Assert.True(changes.CanPiecesBeChanged(Cell(2, 2), Cell(3, 2)));
    // Only the hero's side starts a change, and a plain orc has nothing to change into.
    Assert.False(changes.CanPiecesBeChanged(Cell(3, 2), Cell(2, 2)));
    Assert.False(changes.CanPiecesBeChanged(Cell(2, 2), Cell(1, 2)));
    // Giants change into their resource: the stone giant into rock 1 and the forest giant into
    // tree 1.
    Assert.True(Is(changes.CheckPiecesForChange(Cell(2, 2), Cell(2, 3)).GetComponent<BoardPiece>(), Rock, 1));
    Assert.True(Is(changes.CheckPiecesForChange(Cell(2, 2), Cell(2, 1)).GetComponent<BoardPiece>(), Tree, 1));
    Assert.Null(changes.CheckPiecesForChange(Cell(2, 2), Cell(1, 2)));

    // The board swaps the armoured orc for a plain orc in its cell.
    Assert.Equal(PuzzleGameBoard.InteractionType.PiecesInteracted, GameBoardHelpers.CheckChangeCells(Cell(2, 2), Cell(3, 2)));
    Assert.Equal(MonsterType.Orc, Cell(3, 2).Piece.GetComponent<MonsterPieceScript>().MonsterType);
    Assert.Equal(1, Cell(2, 2).Piece.SwipeAtionsMade);

    // With its loot item (from the player's inventory) the stone giant is slain like any monster.
    Cell(2, 2).Piece.SwipeAtionsMade = 0;
    // loot_13 in LootUnlocked takes the stone giant out of the change rules and into the combine
    // rules.
    LootData.Instance.LootUnlocked.Add("loot_13");
    Assert.False(changes.CanPiecesBeChanged(Cell(2, 2), Cell(2, 3)));
    Assert.Null(changes.CheckPiecesForChange(Cell(2, 2), Cell(2, 3)));
    Assert.True(PieceCombineController.Instance.CanBeCombined(Cell(2, 2).Piece, Cell(2, 3).Piece));

    Cell(2, 1).Piece.JustDie();
    BoardPiece village = Put(Village, 1, 2, 1);
    // A village the hero may not enter gives no result. Once HeroCanEnter is set, the pair
    // interacts even with the village cell passed first, and the swipe records EnterBuilding.
    Assert.Equal(PuzzleGameBoard.InteractionType.NoResult, GameBoardHelpers.CheckChangeCells(Cell(2, 2), Cell(2, 1)));
    village.GetComponent<VillagePieceScript>().HeroCanEnter = true;
    Assert.Equal(PuzzleGameBoard.InteractionType.PiecesInteracted, GameBoardHelpers.CheckChangeCells(Cell(2, 1), Cell(2, 2)));
    Assert.Contains(GameEventsManager.eSwipeEvents.EnterBuilding, GameEventsManager.Instance.ThisSwipeEvents);
    Assert.Equal(1, village.SwipeAtionsMade);
  }

  [Fact]
  public void MovesRunOutOnlyOnAFullBoardWithNoPairAndAFullBoardEndsTheGame()
  {
    PuzzleGameBoard board = Board();
    // The board holds only the hero, so 25 cells less one leaves 24 free, and FreeCells is the
    // only move.
    board.CheckForMovesAvailable();
    Assert.Equal(new[] { PuzzleGameBoard.eMoves.FreeCells }, board.MovesAvailable);
    Assert.Equal(24, board.LastFreeCount);
    // Edge spawning adds nothing while the edge a left swipe starts from is full.
    for (int y = 0; y < 5; y++)
      Put((4 + y) % 2 == 0 ? Tree : Rock, 1, 4, y);
    // Run on a task with a five-second limit, so a spawn that never returns fails the test rather
    // than hanging it. Afterwards 24 − 5 = 19 cells are free, so nothing was added.
    Assert.True(Task.Run(() => board.AddRandomPieceShiftEdge(GameDefines.Direction.Left)).Wait(5000));
    Assert.Equal(19, board.GetBoardFreeCount());
    PuzzleJobTests.FillWithoutMoves();
    board.CheckForMovesAvailable();
    // A full board with no pair has no moves, and each single change below is enough to bring a
    // swipe move back.
    Assert.Empty(board.MovesAvailable);
    Replace(1, 0, Tree);
    board.CheckForMovesAvailable();
    Assert.Equal(new[] { PuzzleGameBoard.eMoves.Swipes }, board.MovesAvailable);
    Replace(1, 0, Rock);
    Replace(0, 1, Tree);
    board.CheckForMovesAvailable();
    Assert.Equal(new[] { PuzzleGameBoard.eMoves.Swipes }, board.MovesAvailable);
    Replace(0, 1, Rock);
    Cell(2, 1).Piece.JustDie();
    Put(MonsterType.ArmoredOrc, 2, 1);
    board.CheckForMovesAvailable();
    // An armoured orc next to the hero also counts as a swipe move, since the hero can change it.
    Assert.Equal(new[] { PuzzleGameBoard.eMoves.Swipes }, board.MovesAvailable);

    // On a full board AddRandomPiece fails. Only a given spawn piece is kept as EndGamePiece.
    Assert.False(board.AddRandomPiece());
    Assert.Null(GameStateController.Instance.EndGamePiece);
    GameObject spawn = PieceTypeController.Instance.GetBasePiece(Tree);
    Assert.False(board.AddRandomPiece(spawn));
    Assert.Same(spawn.GetComponent<BoardPiece>(), GameStateController.Instance.EndGamePiece);
  }

  [Fact]
  public void ScoresAddTowerValueDoubleWithLootAndEndBonusesCompound()
  {
    PuzzleGameBoard board = Board();
    GameScoringController scoring = GameScoringController.Instance;
    GameStatsManager stats = GameStatsManager.Instance;
    // Expected amounts: (0,0,0) gives 10, (1,3,0) gives 23 and (2,13,4) gives 63. With loot_01 the
    // first two rise by 10, and (2,0,0) gives 50.
    Assert.Equal(10, scoring.GetMonsterScoreAmount(0, 0, 0));
    Assert.Equal(23, scoring.GetMonsterScoreAmount(1, 3, 0));
    Assert.Equal(63, scoring.GetMonsterScoreAmount(2, 13, 4));
    LootData.Instance.LootUnlocked.Add("loot_01");
    Assert.Equal(20, scoring.GetMonsterScoreAmount(0, 0, 0));
    Assert.Equal(33, scoring.GetMonsterScoreAmount(1, 3, 0));
    Assert.Equal(50, scoring.GetMonsterScoreAmount(2, 0, 0));
    LootData.Instance.LootUnlocked.Remove("loot_01");

    stats.ScoreTotal.Value = 1000;
    // The numbers fit each bonus applied in turn as a percentage with the fraction dropped: 1000 ×
    // 1.10 × 1.20 = 1320, and 333 × 1.10 × 1.10 ≈ 402.9, which becomes 402.
    stats.CalculateEndGameScore(10, 20);
    Assert.Equal(1320, stats.FinalGameScore.Value);
    stats.ScoreTotal.Value = 333;
    stats.CalculateEndGameScore(10, 10);
    Assert.Equal(402, stats.FinalGameScore.Value);

    // A full tower (5) and one of 3 add 8 to every slay; loot_06 doubles slays in a combo.
    stats.ScoreTotal.Value = 0;
    Put(Dungeon, 5, 0, 0);
    Put(Dungeon, 3, 4, 4);
    BoardStatus.Instance.UpdateStatsAfterSwipe();
    Assert.Equal(8, stats.BoardTowerValue());
    LootData.Instance.LootUnlocked.Add("loot_06");
    BoardPiece hero = Cell(2, 2).Piece;
    // Four slays in one combo. Their awards sum to 18 + 36 + 56 + 116 = 226, which is the whole
    // score because it started at 0.
    int[] scores = { 18, 36, 56, 116 };
    MonsterType[] kinds = { MonsterType.Orc, MonsterType.Skeleton, MonsterType.ArmoredOrc, MonsterType.Dragon };
    for (int i = 0; i < kinds.Length; i++)
    {
      BoardPiece monster = Monster(kinds[i]);
      board.RaiseMonsterSlayEvent(hero, monster);
      Assert.Equal(scores[i], monster.GetComponent<MonsterPieceScript>().AwardedLoot);
    }
    Assert.Equal(226, stats.ScoreTotal.Value);
    // The combo reaches 4, and the four slays split 2, 1 and 1 across the M1, M2 and D tallies.
    Assert.Equal(4, stats.BiggestCombo.Value);
    Assert.Equal(2, stats.MonstersM1Slayed.Value);
    Assert.Equal(1, stats.MonstersM2Slayed.Value);
    Assert.Equal(1, stats.MonstersDSlayed.Value);
    Assert.Equal(1, stats.SkeletonsKilled);
  }

  [Fact]
  public void StrengthLevelsComeFromTitleDataWithPlatinumBonusAndTheLoveTable()
  {
    TestEngine.StartLoggedIn();
    // This test builds no game scene, and adds a GameDebugController on its own.
    new GameObject("GameDebugController", typeof(GameDebugController));
    // A love table for strength levels: a default, plus values for levels 1 and 3.
    PlayFabServer.TitleData["StrengthLevelValuesLove"] = "{\"default\": 30, \"1\": 2, \"3\": 7}";
    AccountManager.Instance.GetCombinedAccountInfo(new List<AccountManager.eAccountDataPayload> { AccountManager.eAccountDataPayload.TitleData });
    EngineLoop.RunFrames(5);
    GameConfigData config = GameConfigData.Instance;
    // Before loot_10 the table's values do not show: level 1 gives 5, 14 gives 44 and 15 gives 45.
    // A platinum game adds 5 to levels 1 and 15.
    Assert.Equal(5, config.GetStrengthLevel(1));
    Assert.Equal(44, config.GetStrengthLevel(14));
    Assert.Equal(45, config.GetStrengthLevel(15));
    HeroData.Instance.PlatinumGame = true;
    Assert.Equal(10, config.GetStrengthLevel(1));
    Assert.Equal(50, config.GetStrengthLevel(15));
    LootData.Instance.LootUnlocked.Add("loot_10");
    // With loot_10 the results follow the table: level 3 gives 7, or 9 in a platinum game, and the
    // unlisted level 2 falls back to the default 30.
    Assert.Equal(9, config.GetStrengthLevel(3));
    HeroData.Instance.PlatinumGame = false;
    Assert.Equal(7, config.GetStrengthLevel(3));
    Assert.Equal(30, config.GetStrengthLevel(2));
  }

  [Fact]
  public void InGameAdIsOfferedOnlyInALaterConnectedGameWithAReadyAdAndABusyBoard()
  {
    Board();
    GameStateController game = GameStateController.Instance;
    // CanWeShowAd and CalculateAdShow are private and take no arguments, so they are invoked by
    // reflection and their result is cast to bool.
    Func<string, bool> call = name => (bool)typeof(GameStateController).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null);
    Advertisement.TestResult = ShowResult.Finished;
    // Each condition is toggled in turn: the first game, an unavailable ad and a missing test ad
    // result each stop the offer.
    Assert.False(call("CanWeShowAd"));
    AccountData.Instance.IsFirstTimeGame = false;
    Assert.True(call("CanWeShowAd"));
    game.AdIsAvailable = false;
    Assert.False(call("CanWeShowAd"));
    game.AdIsAvailable = true;
    Advertisement.TestResult = null;
    Assert.False(call("CanWeShowAd"));

    // Five free cells, with rocks, trees and two monsters on the board.
    PuzzleJobTests.FillWithoutMoves();
    foreach (int x in new[] { 0, 1 })
    {
      Cell(x, 0).Piece.JustDie();
      Put(MonsterType.Orc, x, 0);
    }
    for (int x = 0; x < 5; x++)
      Cell(x, 4).Piece.JustDie();
    BoardStatus.Instance.UpdateStatsAfterSwipe();
    Assert.Equal(5, BoardStatus.Instance.NumFreeSpaces);
    // Five free cells offer the ad. A sixth free cell stops it, and so does MonstersDSlayed at 5
    // with five free cells.
    Assert.True(call("CalculateAdShow"));
    Cell(0, 3).Piece.JustDie();
    BoardStatus.Instance.UpdateStatsAfterSwipe();
    Assert.False(call("CalculateAdShow"));
    Put(Rock, 1, 0, 3);
    BoardStatus.Instance.UpdateStatsAfterSwipe();
    GameStatsManager.Instance.MonstersDSlayed.Value = 5;
    Assert.False(call("CalculateAdShow"));
  }
}
