/*
 * Checks three game behaviours: how the board maps grid positions to cells, how the loading screen
 * and scene loader switch scenes, and how achievement progress is saved and reported. Each test
 * starts with TestEngine.Fresh or StartLoggedIn, which resets the engine and singletons that the
 * tests share. It then builds components with Ui (imported statically from ServiceScene), advances
 * frames through EngineLoop and asserts on what the game produced. The board test is synchronous.
 * The scene and achievement tests depend on frames passing, so they poll or run a fixed number of
 * frames before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static ServiceScene;

// The game's own classes that were missing (BoardConfig, SceneLoader, Achievements), as the game
// uses them.
public class OwnGapRuleTests
{
  [Fact]
  public void TheBoardFindsEachCellByItsGridIndexAndNoCellOffTheBoard()
  {
    TestEngine.Fresh();
    // The board takes its size from a BoardConfig object, so the config is built first. Ui runs
    // wire before activating the object, so 6 by 4 is already set when the component wakes and
    // when the board's Initialise reads it.
    Ui<BoardConfig>("BoardConfig", null, c =>
    {
      c.CellsWide = 6;
      c.CellsHigh = 4;
    });
    PuzzleGameBoard board = Ui<PuzzleGameBoard>("PuzzleGameBoard");
    board.Initialise();

    // A set collects the indexes, so a repeated index shrinks it and fails the range check below.
    HashSet<int> indexes = new HashSet<int>();
    for (int y = 0; y < 4; y++)
      for (int x = 0; x < 6; x++)
      {
        GridCell cell = board.GetCellAtPos(x, y);
        Assert.Equal((x, y), (cell.column, cell.row));
        Assert.Same(cell, board.GetCellAtIndex(cell.index));
        indexes.Add(cell.index);
      }
    // 6 columns by 4 rows gives 24 cells, so the sorted indexes must equal exactly 0..23, with
    // none skipped or shared.
    Assert.Equal(Enumerable.Range(0, 24), indexes.OrderBy(i => i));
    // Each of these four positions is one step past one edge (left, right, top, bottom), and each
    // must give null rather than a cell.
    Assert.Null(board.GetCellAtPos(-1, 0));
    Assert.Null(board.GetCellAtPos(6, 0));
    Assert.Null(board.GetCellAtPos(0, -1));
    Assert.Null(board.GetCellAtPos(0, 4));
    // (5,3) is the last column and last row, so a step Right leaves the board and GetNextCell
    // returns null.
    Assert.Null(board.GetCellAtPos(5, 3).GetNextCell(GameDefines.Direction.Right));
    // Up from row 1 lands on row 0 in the same column, so Up lowers the row number.
    Assert.Same(board.GetCellAtPos(2, 0), board.GetCellAtPos(2, 1).GetNextCell(GameDefines.Direction.Up));
  }

  [Fact]
  public void TheLoadingScreenLoadsTheNextSceneAndTheLoaderHoldsItUntilActivated()
  {
    TestEngine.Fresh();
    // Registers the Loading scene so that LoadScene can find it by name.
    LoadingScene.Register();
    SceneManager.LoadScene(SceneList.Scenes.Loading.ToString());
    // Two frames let the scene load and its objects start before the SceneLoader is looked up.
    EngineLoop.RunFrames(2);
    SceneLoader loader = Object.FindObjectOfType<SceneLoader>();
    StatBar bar = loader.GetComponent<LoadingScreen>().LoadPercentBar;
    // The cap of 600 frames makes a loader that never reaches 100 percent fail the assertions
    // below instead of looping forever.
    for (int frame = 0; frame < 600 && loader.PercentComplete < 100; frame++)
      EngineLoop.RunFrame();
    // At 100 percent the Loading scene is still active, so the switch happens only on the frames
    // that follow.
    Assert.Equal(SceneList.Scenes.Loading.ToString(), SceneManager.GetActiveScene().name);
    Assert.Equal(100f, bar.Current);
    EngineLoop.RunFrames(2);
    // After two more frames, the active scene is the one GameSceneManager.SceneToLoad names. The
    // check at the end of this test shows that this is BuilderGame here.
    Assert.Equal(GameSceneManager.SceneToLoad, SceneManager.GetActiveScene().name);

    // Second half: a standalone loader is told to load Landing. After five frames it reports 100
    // percent, but BuilderGame from the first half stays active until ActivateScene is called.
    GameSceneManager.SceneToLoad = SceneList.Scenes.Landing.ToString();
    loader = Ui<SceneLoader>("SceneLoader");
    loader.DoSceneLoad();
    EngineLoop.RunFrames(5);
    Assert.Equal(100, loader.PercentComplete);
    Assert.Equal(SceneList.Scenes.BuilderGame.ToString(), SceneManager.GetActiveScene().name);
    loader.ActivateScene();
    EngineLoop.RunFrames(2);
    Assert.Equal(SceneList.Scenes.Landing.ToString(), SceneManager.GetActiveScene().name);
  }

  [Fact]
  public void AchievementProgressIsSavedAndCompletedOnesAreReportedToTheSignedInPlatform()
  {
    // The sign-in and title data are set in the setup callback passed to StartLoggedIn. They are
    // therefore in place for the login the engine performs.
    TestEngine.StartLoggedIn(() =>
    {
      Social.TestSignIn("google-player", "google-id-token");
      // Six achievements, one per Type, each with a target Amount. The HeroQuest entry also
      // carries ExtraData holding the hero name whose quest counts.
      PlayFabServer.TitleData["AchievementData"] = "{\"Data\":["
        + "{\"Id\":\"slayer\",\"Type\":\"MonsterSlay\",\"Amount\":2,\"GoogleId\":\"GPG_ACHIEVEMENT_ID_Bg\"},"
        + "{\"Id\":\"dragons\",\"Type\":\"DragonSlay\",\"Amount\":1,\"GoogleId\":\"GPG_ACHIEVEMENT_ID_Bw\"},"
        + "{\"Id\":\"builder\",\"Type\":\"VillageBuilt\",\"Amount\":3,\"GoogleId\":\"GPG_ACHIEVEMENT_ID_CA\"},"
        + "{\"Id\":\"ivee\",\"Type\":\"HeroQuest\",\"Amount\":1,\"ExtraData\":\"Ivee\",\"GoogleId\":\"GPG_ACHIEVEMENT_ID_CQ\"},"
        + "{\"Id\":\"quests\",\"Type\":\"QuestsCompleted\",\"Amount\":5,\"GoogleId\":\"GPG_ACHIEVEMENT_ID_Cg\"},"
        + "{\"Id\":\"heroes\",\"Type\":\"HeroesOwned\",\"Amount\":2,\"GoogleId\":\"GPG_ACHIEVEMENT_ID_Cw\"}]}";
    });
    Achievements achievements = Achievements.Instance;
    // Expected trace: an Orc and a Dragon both count as monsters, so slayer reaches 2 of 2, and
    // dragons reaches 1 of 1. VillageBuilt(2) leaves builder at 1 of 3, so the argument is not
    // added as a count. Two quests give quests 2 of 5, and only the matching hero's quest
    // completes ivee. The heroes Amount follows HeroesUnlocked, not the purchase count.
    achievements.MonsterSlayed(MonsterPieceScript.BaseType.Orc);
    achievements.MonsterSlayed(MonsterPieceScript.BaseType.Dragon);
    achievements.VillageBuilt(2);
    achievements.QuestCompleted("Ivee");
    achievements.QuestCompleted("Blayde");
    achievements.HeroPurchased();
    achievements.ReportValuesChanged();

    // User data goes to the server every 4 seconds of game time.
    Dictionary<string, UserDataRecord> userData = PlayFabServer.FindPlayer(PlayFabServer.CurrentPlayerId).UserData;
    // The server record is polled, with a limit of 300, until it shows an Amount of 2, because the
    // save is not immediate.
    TestEngine.RunUntil(() => userData["UserAchievements"].Value.Contains("\"Amount\":2"), 300);
    Assert.Equal("{\"Data\":[{\"Id\":\"slayer\",\"Amount\":2,\"Completed\":true},{\"Id\":\"dragons\",\"Amount\":1,\"Completed\":true},"
      + "{\"Id\":\"builder\",\"Amount\":1,\"Completed\":false},{\"Id\":\"ivee\",\"Amount\":1,\"Completed\":true},"
      + "{\"Id\":\"quests\",\"Amount\":2,\"Completed\":false},{\"Id\":\"heroes\",\"Amount\":" + HeroData.Instance.HeroesUnlocked.Count + ",\"Completed\":false}]}",
      userData["UserAchievements"].Value);
    // Only the three completed achievements are reported, in title-data order and each flagged
    // completed. builder, quests and heroes are not sent.
    Assert.Equal(new[] { "GPG_ACHIEVEMENT_ID_Bg", "GPG_ACHIEVEMENT_ID_Bw", "GPG_ACHIEVEMENT_ID_CQ" }, Social.ReportedAchievements.Select(a => a.id));
    Assert.All(Social.ReportedAchievements, a => Assert.True(a.completed));
  }
}
