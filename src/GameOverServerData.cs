/*
 * Sends the finished game's statistics to a cloud script and turns the reply into figures for the
 * end screen. CreateGameFinishedData snapshots the game stats into a request object, and
 * RunGameCompleteServerScript later sends it. Status moves through WaitingResponse to Success or
 * Fail, and the account manager's finished flag is set either way. Games that are not of Normal
 * type, or runs without an account manager, get fixed sample values instead of a server call.
 * ServerGameData is the shared result, meant to be read once Status is Success.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab;

/// <summary>
/// Plain holder of the end-of-game figures; numbers start at zero and the quest list starts empty
/// rather than null.
/// </summary>
public class ServerGameResponseData {
   public int       BaseScore               = 0;
   public int       HeroBonusScore          = 0;
   public int       LevelBonusScore         = 0;
   public int       QuestProgression        = 0;
   public int       PlatinumProgression     = 0;
   public int       GemsRewarded            = 0;
   public int       KeysRewarded            = 0;
   public int       BoostMultiplier         = 0;
   public int       CurrentPlayerLevel      = 0;
   public int       NewPlayerLevel          = 0;
   public List<string>  CompletedQuests     = new List<string>();
}

public class GameOverServerData : MonoBehaviour {

   /// <summary>
   /// Contains the reults of running the gameover GameFinished script
   /// that award quest points, xp/player_level etc.
   /// </summary>
   [HideInInspector]
   public ServerResult Status;
   /// <summary>
   /// Set by this class as NotContacted at Start, WaitingResponse while the cloud script runs, Fail
   /// on a failed reply, Success on a good one, and Error when a good reply arrives but an error is
   /// flagged or rewards data is missing.
   /// </summary>
   public enum ServerResult {
      NotContacted,        
      WaitingResponse,
      Success,
      Fail,
      Error
   }

   [HideInInspector]
   public ServerGameResponseData ServerGameData = new ServerGameResponseData();
   private GameFinishedObject gameFinishedObject;

   /// <summary>
   /// Clears the shared finished flag so it only turns true once this game's script call completes.
   /// </summary>
   void Start() {
      Status = ServerResult.NotContacted;
      AccountManager.GameFinishedComplete = false;
   }
   public void CreateGameFinishedData() {
      // Only the first call builds the snapshot; later calls keep the stats captured then.
      if (gameFinishedObject == null) {
         gameFinishedObject = GetGameFinishedObject();
      }
   }

   /// <summary>
   /// Runs the server script fro gameover after the end game sequnece
   /// has completed.
   /// </summary>
   public void RunGameCompleteServerScript() {

      // Non-Normal game types and a missing account manager skip the server entirely, filling
      // sample data and reporting Success at once.
      if (AccountManager.Instance == null || GameController.Instance.GameType != GameController.GamePlayType.Normal) {
         // just trigger the complete flag for offline games and debug builds
         AccountManager.GameFinishedComplete = true;
         CreateDebugServerData();
         Status = ServerResult.Success;
         return;
      }

      // The callback sets the finished flag in both outcomes so waiters are released even on
      // failure; on success it logs analytics, asks for the post-game account update, then fills
      // ServerGameData, which can still turn Status into Error.
      AccountManager.CloudScriptResponseDelegate responseAction = (data, result) => {
         AccountManager.GameFinishedComplete = true;
         if (!result) {
            Status = ServerResult.Fail;
         } else {
            if (AnalyticsController.Instance != null) {
               AnalyticsController.Instance.HeroGameFinished(gameFinishedObject);
            }
            Status = ServerResult.Success;
            AccountManager.Instance.PostGameUpdate();
            ProcessGameFinishedScriptResponse(data);
         }
      };
      // Set before the call so a callback that runs synchronously is not overwritten back to
      // waiting.
      Status = ServerResult.WaitingResponse;
      AccountManager.Instance.RunCloudScript("GameFinished", gameFinishedObject, responseAction);
   }


   #region Private methods

   /// <summary>
   /// Fills the server game data from the game stats and the game rewards data
   /// after the GameFinished script has replied.
   /// </summary>
   private void ProcessGameFinishedScriptResponse(Dictionary<string,string> data) {
      // A pending error or missing rewards data leaves ServerGameData untouched and reports Error
      // instead of Success.
      if (ErrorController.Instance.HasAnError) {
         Status = ServerResult.Error;
         return;
      }
      DrariNorRewardsData rewardsData = RewardsData.Instance.GameRewardsData;
      if (rewardsData == null) {
         Status = ServerResult.Error;
         return;
      }

      ServerGameData.BaseScore            = GameStatsManager.Instance.GameServerStatsData.BaseScore;
      ServerGameData.HeroBonusScore       = GameStatsManager.Instance.GameServerStatsData.HeroBonusScore;
      ServerGameData.LevelBonusScore      = GameStatsManager.Instance.GameServerStatsData.LevelBonusScore;
      ServerGameData.QuestProgression     = GameStatsManager.Instance.GameServerStatsData.QuestProgression;
      ServerGameData.PlatinumProgression  = GameStatsManager.Instance.GameServerStatsData.PlatinumProgression;
      ServerGameData.GemsRewarded         = rewardsData.GemRewards;
      ServerGameData.KeysRewarded         = rewardsData.TokenRewards;
      ServerGameData.BoostMultiplier      = rewardsData.Multiplier;
      ServerGameData.CurrentPlayerLevel   = HeroData.Instance.LevelData.Level;
      ServerGameData.NewPlayerLevel       = GameStatsManager.Instance.GameServerStatsData.PlayerLevel;
      // The quest list is cleared and refilled so it mirrors the latest rewards data; a null
      // source list leaves it empty.
      ServerGameData.CompletedQuests.Clear();
      if (rewardsData.QuestsCompleted != null) {
         foreach (string data2 in rewardsData.QuestsCompleted)
         {
            ServerGameData.CompletedQuests.Add(data2);
         }
      }
      Status = ServerResult.Success;
   }

   private void CreateDebugServerData() {

      int mockQuestProgression = 2;
      ServerGameData.BaseScore = 4156;
      // Sample figures chain from the base with integer division: 4156 / 10 gives a hero bonus of
      // 415, and (4156 + 415) / 10 gives a level bonus of 457.
      ServerGameData.HeroBonusScore = ServerGameData.BaseScore / 10;
      ServerGameData.LevelBonusScore = (ServerGameData.BaseScore + ServerGameData.HeroBonusScore) / 10;
      // Quest progression is capped at 5, so the sample value 2 passes unchanged.
      ServerGameData.QuestProgression = mockQuestProgression > 5 ? 5 : mockQuestProgression;
      ServerGameData.GemsRewarded = 5;
      ServerGameData.KeysRewarded = 5;
      ServerGameData.NewPlayerLevel = 32;
      ServerGameData.CompletedQuests.Add("Quest_01");
      ServerGameData.CompletedQuests.Add("Quest_02");
   }

   GameFinishedObject GetGameFinishedObject() {
      // The shown-ad and platinum flags are sent as 1 or 0, and each call draws a fresh game id
      // from the account manager.
      return new GameFinishedObject {
                     gameVersion = "1",
                     heroNameUsed = HeroGameResourceManager.Instance.HeroName,
                     baseMonstersKilled = GameStatsManager.Instance.MonstersM1Slayed.Value,
                     advancedMonstersKilled = GameStatsManager.Instance.MonstersM2Slayed.Value,
                     dragonsKilled = GameStatsManager.Instance.MonstersDSlayed.Value,
                     heroStrength = GameStatsManager.Instance.HeroStrength.Value,
                     gameScore = GameStatsManager.Instance.ScoreTotal.Value,
                     finalScore = GameStatsManager.Instance.FinalGameScore.Value,
                     numMaxTowers = BoardStatus.Instance.NumMaxTowers,
                     biggestVillage = BoardStatus.Instance.BiggestVillage,
                     scrollsCollected = GameStatsManager.Instance.ScrollsCollected.Value,
                     friendsSummoned = GameStatsManager.Instance.FriendsSummoned.Value,
                     gameSwipes = GameStatsManager.Instance.GameSwipeCount,
                     dragonKillSwipes = GameStatsManager.Instance.SwipeCountDragonKill,
                     questCompleteSwipes = GameStatsManager.Instance.SwipeCountQuestCompletion,
                     bonusGems = GameStatsManager.Instance.BonusGems,
                     bonusTokens = GameStatsManager.Instance.BonusTokens,
                     adsViewed = GameStateController.Instance.HasShownAd ? 1 : 0,
                     platinum = HeroData.Instance.PlatinumGame ? 1 : 0,
                     treasures = GameStatsManager.Instance.GoblinTreasures,
                     skeletons = GameStatsManager.Instance.SkeletonsKilled,
                     wizards = GameStatsManager.Instance.WizardsKilled,
                     Uid = AccountManager.Instance.GenerateUniqueGameId()
                  };      
      }

   #endregion Private methods
}
