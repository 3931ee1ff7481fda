/*
 * Google Play Games version of SocialController. Awake claims the static Instance, marks the
 * platform as Google and fills the base ID lists that decide which reports are accepted.
 * Initialise configures Play Games to request an ID token and activates it, so the Social calls
 * made in the base LoginToPlatform go to Google. After a successful login, LoginChanged stores the
 * ID token that SocialManager.GetGooglePlayToken hands out. The report overrides turn title data
 * into its GoogleId and defer to the shared base methods.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Sits inside the scene social manager, to deal with Google Play Games related tasks
/// </summary>
public class GooglePlusController : SocialController
{
    public static GooglePlusController Instance { get; private set; }

    public string GooglePlusToken { get; private set; }
    
    //--------------------------------------------------------

    void Awake()
    {
        // Initialise static instance
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Make sure this object transfers across the scenes
        DontDestroyOnLoad(gameObject);

        // Stays empty until LoginChanged runs in the LoggedIn state.
        GooglePlusToken = string.Empty;
        SocialType = eSocialType.Google;

        // Achievements
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Bg");
        // Compared with GoogleId from the title data by exact string match; the order of entries
        // does not matter.
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Bw");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_CA");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_CQ");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Cg");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Cw");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_DA");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_DQ");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Dg");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_IQ");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_FQ");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Dw");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_EA");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_EQ");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Eg");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Ew");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_FA");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_FQ");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Fg");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Fw");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_GA");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_GQ");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_HQ");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Gw");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_HA");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Gg");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_Hw");
        AchievementIDs.Add("GPG_ACHIEVEMENT_ID_IA");

        // Leaderboards
        LeaderboardIDs.Add("GPG_LEADERBOARD_ID_AQ");
        // The base class only sends or loads leaderboard IDs listed here.
        LeaderboardIDs.Add("GPG_LEADERBOARD_ID_Ag");
        LeaderboardIDs.Add("GPG_LEADERBOARD_ID_Aw");
        LeaderboardIDs.Add("GPG_LEADERBOARD_ID_BA");
        LeaderboardIDs.Add("GPG_LEADERBOARD_ID_BQ");
    }

    public override void Initialise()
    {
        DebugLogger.Log("GooglePlus Initialise");

        // Without this request, the token fetched after login would not be available.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .RequestIdToken()
                .Build();
        
        // The configuration has to be installed before Activate so that the active platform uses
        // it.
        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = true;

        // Activate makes Play Games the platform behind UnityEngine.Social, so the base class's
        // Social calls reach Google.
        PlayGamesPlatform.Activate();
    }

    public override void LoginChanged()
    {
        // Pending and NotLoggedIn leave any previous token in place.
        if (IsLoggedIn == eLoginState.LoggedIn)
        {
            DebugLogger.Log("GooglePlus : logged in");
            // The ID token that Initialise asked the sign-in for.
            GooglePlusToken = PlayGamesPlatform.Instance.GetIdToken();
        }
    }

    public override void ReportAchievementComplete(TitleAchievementData achievement, Action<bool> resultAction)
    {
        // Sent as 100 percent progress, which the base class skips if its cached copy is already
        // complete.
        ReportAchievementProgress(achievement.GoogleId, 100.0, resultAction);
    }

    public override void ReportLeaderboardValue(TitleLeaderboardData leaderboard, int score)
    {
        // The int score widens to the long that the base method takes.
        ReportScore(score, leaderboard.GoogleId);
    }
}
