/*
 * Game Center version of SocialController. Awake claims the static Instance, marks the platform as
 * Apple and fills the base class ID lists, which ReportAchievementProgress and ReportScore check
 * before sending anything. When the base login flow calls LoginChanged in the logged-in state, the
 * local user's id is cached as GameCenterPlayerID. The report overrides turn title data into its
 * AppleId and hand off to the shared base methods, so an AppleId missing from these lists is
 * rejected there: achievements report false and scores are dropped.
 */
using System;
using UnityEngine;

/// <summary>
/// Sits inside the scene social manager, to deal with Game Center related tasks
/// </summary>
public class GameCenterController : SocialController
{
    public static GameCenterController Instance { get; private set; }

    public string GameCenterPlayerID { get; private set; }
    
    //--------------------------------------------------------

    void Awake()
    {
        // Initialise static instance
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
        {
            // Duplicates brought in by a reloaded scene destroy themselves before registering any
            // IDs or changing the platform type.
            Destroy(gameObject);
            return;
        }

        // Make sure this object transfers across the scenes
        DontDestroyOnLoad(gameObject);

        SocialType = eSocialType.Apple;

        // Starts empty so that reads made before login yield an empty string rather than null.
        GameCenterPlayerID = string.Empty;

        // Achievements
        AchievementIDs.Add("tq_ac_slay_5");
        // These must equal the AppleId values in the title achievement data exactly, because the
        // base class tests membership with List.Contains, which uses ordinal, case-sensitive
        // string equality.
        AchievementIDs.Add("tq_ac_slay_50");
        AchievementIDs.Add("tq_ac_slay_250");
        AchievementIDs.Add("tq_ac_dragons_1");
        AchievementIDs.Add("tq_ac_dragons_5");
        AchievementIDs.Add("tq_ac_dragons_25");
        AchievementIDs.Add("tq_ac_build_village_5");
        AchievementIDs.Add("tq_ac_build_village_10");
        AchievementIDs.Add("tq_ac_build_village_20");
        AchievementIDs.Add("tq_ac_build_village_40");
        AchievementIDs.Add("tq_ac_build_village_80");
        AchievementIDs.Add("tq_ac_own_heroes_3");
        AchievementIDs.Add("tq_ac_own_heroes_5");
        AchievementIDs.Add("tq_ac_own_heroes_8");
        AchievementIDs.Add("tq_ac_quest_complete_1");
        AchievementIDs.Add("tq_ac_quest_complete_3");
        AchievementIDs.Add("tq_ac_quest_complete_5");
        AchievementIDs.Add("tq_ac_quest_complete_8");
        AchievementIDs.Add("tq_ac_hero_quest_ivee");
        AchievementIDs.Add("tq_ac_hero_quest_blayde");
        AchievementIDs.Add("tq_ac_hero_quest_burnie");
        AchievementIDs.Add("tq_ac_hero_quest_ysabeau");
        AchievementIDs.Add("tq_ac_hero_quest_summer");
        AchievementIDs.Add("tq_ac_hero_quest_entaeyce");
        AchievementIDs.Add("tq_ac_hero_quest_bearsark");
        AchievementIDs.Add("tq_ac_hero_quest_shadoe");
        AchievementIDs.Add("tq_ac_hero_quest_sparklez");
        AchievementIDs.Add("tq_ac_hero_quest_skrull");

        // Leaderboards
        LeaderboardIDs.Add("tq_lb_monsters_slay_single_game");
        // Checked by ReportScore and LoadScores; a leaderboard missing from this list is skipped
        // silently.
        LeaderboardIDs.Add("tq_lb_monsters_slay_total");
        LeaderboardIDs.Add("tq_lb_quests_completed_total");
        LeaderboardIDs.Add("tq_lb_dragons_total");
        LeaderboardIDs.Add("tq_lb_dragon_slay_moves_lowest");
    }

    public override void Initialise()
    {
        DebugLogger.Log("GameCenter Initialise");
    }

    /// <summary>
    /// This is called from outside via the inspector button location to allow the script calling
    /// by the button to work properly
    /// </summary>
    public void LoginWithPlatform()
    {
    }

    public override void LoginChanged()
    {
        // String concatenation prints the enum member name, for example LoggedIn.
        DebugLogger.Log("GameCenter LoginChanged: " + IsLoggedIn);
        
        // Pending and NotLoggedIn leave any earlier player id untouched.
        if (IsLoggedIn == eLoginState.LoggedIn)
            GameCenterPlayerID = UnityEngine.Social.localUser.id;
    }

    public override void ReportAchievementComplete(TitleAchievementData achievement, Action<bool> resultAction)
    {
        DebugLogger.Log("Reporting achievement: " + achievement.AppleId);
        // Completion is sent as 100 percent progress; the base method skips the send if the cached
        // achievement is already marked complete.
        ReportAchievementProgress(achievement.AppleId, 100.0, resultAction);
    }

    public override void ReportLeaderboardValue(TitleLeaderboardData leaderboard, int score)
    {
        DebugLogger.Log("Reporting leaderboard: " + leaderboard.AppleId);
        ReportScore(score, leaderboard.AppleId);
    }
}
