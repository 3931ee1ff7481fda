/*
 * Checks that game statistics reach the leaderboards of the signed-in social platform, and only
 * new bests or lower move counts. StartWithStatistics logs a player in with five leaderboard
 * definitions. FinishGame runs a puzzle game up to its swipe state, answers the GameFinished cloud
 * script with totals and returns what was reported. Reported turns each reported score into a
 * short board id and its value. Reported scores collect in Social.ReportedScores, and restarting
 * with StartWithStatistics clears them, so the second half of the first test starts empty.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

// Job 14, platform side: after a game the statistics reach the signed-in platform's leaderboards.
public class PlatformLeaderboardTests
{
  // A logged-in player whose title data lists one statistic of each kind, each with its own board.
  static void StartWithStatistics(bool signedIn)
  {
    TestEngine.StartLoggedIn(() =>
    {
      if (signedIn)
        Social.TestSignIn("google-player", "google-id-token");
      PlayFabServer.TitleData["LeaderboardData"] = "{\"Data\":["
        + "{\"Id\":\"quests\",\"ServerStat\":\"Quests\",\"Type\":\"QuestsCompleted\",\"SingleGame\":true,\"GoogleId\":\"GPG_LEADERBOARD_ID_AQ\"},"
        + "{\"Id\":\"dragons\",\"ServerStat\":\"Dragons\",\"Type\":\"DragonSlay\",\"GoogleId\":\"GPG_LEADERBOARD_ID_Ag\"},"
        + "{\"Id\":\"game-kills\",\"ServerStat\":\"GameKills\",\"Type\":\"MonsterSlay\",\"SingleGame\":true,\"GoogleId\":\"GPG_LEADERBOARD_ID_Aw\"},"
        + "{\"Id\":\"kills\",\"ServerStat\":\"Kills\",\"Type\":\"MonsterSlay\",\"GoogleId\":\"GPG_LEADERBOARD_ID_BA\"},"
        + "{\"Id\":\"dragon-moves\",\"ServerStat\":\"DragonMoves\",\"Type\":\"DragonSlayLowest\",\"LowerTarget\":true,\"GoogleId\":\"GPG_LEADERBOARD_ID_BQ\"}]}";
    });
  }

  static string[] Reported()
  {
    // Substring(19) drops the 19-character "GPG_LEADERBOARD_ID_" prefix, so a score of 1 on
    // GPG_LEADERBOARD_ID_AQ becomes "AQ=1".
    return Social.ReportedScores.Select(s => s.leaderboardID.Substring(19) + "=" + s.value).ToArray();
  }

  // A puzzle game whose monsters slain are sent back in the GameFinished answer.
  static string[] FinishGame()
  {
    System.Collections.Generic.List<string> exceptions = PuzzleJobTests.Exceptions();
    BuilderGameScene.Build();
    PuzzleJobTests.RunUntil(() => GameStateController.Instance.CurrentStateName == "WaitingSwipe");
    GameStatsManager stats = GameStatsManager.Instance;
    // These local counts feed the single-game boards: game-kills expects 3 + 1 = 4. The all-time
    // kills board instead expects the server's MonstersTotal of 40, dragons expects DragonsTotal
    // 2, and quests expects HeroQuestsCompleted 1.
    stats.MonstersM1Slayed.Value = 3;
    stats.MonstersM2Slayed.Value = 1;
    // Registers the answer before the cloud script is run on the next line, so the call gets these
    // totals.
    PlayFabServer.SetCloudScript("GameFinished", call => new { DrariNorStats = new { MonstersTotal = 40, DragonsTotal = 2, HeroQuestsCompleted = 1 } });
    AccountManager.Instance.RunCloudScript("GameFinished", new { });
    // Waits until the stats manager has stored the GameFinished answer, which is what triggers the
    // reports.
    TestEngine.RunUntil(() => stats.GameServerStatsData != null, 30);
    Assert.NotNull(stats.GameServerStatsData);
    Assert.Empty(exceptions);
    return Reported();
  }

  [Fact]
  public void GameFinishedStatsAreReportedToTheSignedInPlatformOnly()
  {
    StartWithStatistics(true);
    // The DragonSlayLowest board receives nothing from a finished game, so four scores are
    // expected, not five.
    Assert.Equal(new[] { "AQ=1", "Ag=2", "Aw=4", "BA=40" }, FinishGame());
    Assert.All(Social.ReportedScores, s => Assert.Equal("google-player", s.userID));

    // Without a sign-in the same game reports nothing.
    StartWithStatistics(false);
    Assert.Empty(FinishGame());
  }

  [Fact]
  public void StatisticsReportOnlyANewBestAndDragonMovesKeepTheLowest()
  {
    StartWithStatistics(true);
    LeaderStatistics leader = LeaderStatistics.Instance;
    // Expected trace: (5,30) reports a game best of 5 and a total of 30. (2,45) reports only the
    // total of 45. (5,45) reports nothing, since both values equal the bests. Quests of 2 then 1
    // report only 2. Dragon moves of 9, 12 and 6 keep the lowest, so 9 and 6 are reported and 12
    // is skipped.
    leader.GameMonstersSlain(5, 30);
    leader.GameMonstersSlain(2, 45);
    leader.GameMonstersSlain(5, 45);
    leader.GameQuestCompleted(2);
    leader.GameQuestCompleted(1);
    leader.GameDragonSlainMoves(9);
    leader.GameDragonSlainMoves(12);
    leader.GameDragonSlainMoves(6);
    Assert.Equal(new[] { "Aw=5", "BA=30", "BA=45", "AQ=2", "BQ=9", "BQ=6" }, Reported());
  }
}
