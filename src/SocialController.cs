/*
 * Base for the platform social controllers, built on UnityEngine.Social. It holds login state, the
 * accepted achievement and leaderboard IDs, and local caches of achievements and scores.
 * LoginToPlatform authenticates the local user, loads achievements after a new successful login,
 * then calls the overridable LoginChanged before raising LoginChangedEvent. Subclasses fill the ID
 * lists and override Initialise, LoginChanged and the two report methods. The report overrides map
 * title data to a platform ID and call ReportAchievementProgress or ReportScore here, which drop
 * any ID not in the lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class SocialController : MonoBehaviour
{
    //--------------------------------------------------------

    // Login/Authenticating
    [HideInInspector]
    public eLoginState IsLoggedIn;

    // Which platform this is, set in code
    [HideInInspector]
    public eSocialType SocialType = eSocialType.None;

    // List of IDs required for achievements/leaderboards
    [HideInInspector]
    public List<string> AchievementIDs = new List<string>();
    [HideInInspector]
    public List<string> LeaderboardIDs = new List<string>();

    // List of achievements locally
    public List<IAchievement> Achievements = new List<IAchievement>();

    // Dictionary of leaderboard scores locally for each leaderboard
    public Dictionary<string, IScore[]> LeaderboardScores = new Dictionary<string, IScore[]>();

    /// <summary>
    /// Pending is the first member, so a new controller's IsLoggedIn starts as Pending, which is
    /// the state SocialManager.StartLogin checks before logging in.
    /// </summary>
    public enum eLoginState {Pending, LoggedIn, NotLoggedIn }
    public enum eSocialType { Apple, Google, Steam, None }

    public event Action LoginChangedEvent;

    //--------------------------------------------------------

    /// <summary>
    /// Called to set up the social functionality on that platform
    /// </summary>
    public virtual void Initialise()
    {
        Debug.Log("Base: Initialise");
    }

    /// <summary>
    /// Pretends to be an event driven function to load data after the login on that platform has been completed
    /// </summary>
    public virtual void LoginChanged()
    {
        Debug.Log("Base: LoginChanged");
    }

    /// <summary>
    /// Called by social manager to login to a platform, usually as the app starts
    /// Updates IsLoggedIn to keep track of the system, and populates data if available
    /// </summary>
    public void LoginToPlatform()
    {
        DebugLogger.Log("LoginToPlatform auth:" + Social.localUser.authenticated);

        // When the user is already authenticated, the state is set and listeners are told at once,
        // without LoadAchievements, so the Achievements cache keeps whatever it held.
        if (Social.localUser.authenticated)
        {
            IsLoggedIn = eLoginState.LoggedIn;

            // LoginChanged runs before the event so that subclass data, such as a player id or
            // token, is set when listeners react.
            LoginChanged();

            if (LoginChangedEvent != null)
                LoginChangedEvent();

            return;
        }

        // Authenticating
        Action<bool> authResult = (bool result) =>
        {
            DebugLogger.Log("LoginToPlatform result:" + result);

            if (result)
            {
                IsLoggedIn = eLoginState.LoggedIn;
                // Loading is asynchronous, so the cache may still be empty when LoginChanged and
                // the event run just after.
                LoadAchievements();
            }
            else
            {
                // A failed attempt ends as NotLoggedIn, not Pending, so SocialManager.StartLogin
                // will not try again.
                IsLoggedIn = eLoginState.NotLoggedIn;
            }

            LoginChanged();

            if (LoginChangedEvent != null)
                LoginChangedEvent();
        };

        Social.localUser.Authenticate(authResult);
    }

    public virtual void ReportAchievementComplete(TitleAchievementData achievement, Action<bool> resultAction)
    {
        Debug.Log("Base: ReportAchievementComplete");
    }

    /// <summary>
    /// Shows the platform's achievements UI
    /// </summary>
    public void ViewAchievements()
    {
        Social.ShowAchievementsUI();
    }

    public void ReportAchievementProgress(string achievementID, double progress, Action<bool> resultAction)
    {
        // Unknown IDs report false at once, without contacting the platform.
        if (!AchievementIDs.Contains(achievementID))
        {
            if (resultAction != null)
                resultAction(false);
            return;
        }

        // Check we don't already have the achievement
        foreach (IAchievement achievement in Achievements)
        {
            // Only the cache filled by LoadAchievements is checked, so before it arrives an
            // achievement already earned is reported to the platform again.
            if (achievement.id == achievementID && achievement.completed)
            {
                if (resultAction != null)
                    resultAction(true);
                return;
            }
        }

        // Report progress
        Action<bool> achievementResult = (result) =>
        {
            if (resultAction != null)
                resultAction(result);
        };
        // Progress is a percentage; the subclasses pass 100.0 for completion.
        Social.ReportProgress(achievementID, progress, achievementResult);
    }

    public void LoadAchievements()
    {
        Action<IAchievement[]> loadResult = (IAchievement[] achievements) =>
        {
            Debug.Log("Got " + achievements.Length + " achievements");

            // The cache is replaced with the platform's list, not merged.
            Achievements.Clear();
            foreach (IAchievement achievement in achievements)
            {
                Achievements.Add(achievement);
            }
        };
        Social.LoadAchievements(loadResult);
    }

    //--------------------------------------------------------

    public virtual void ReportLeaderboardValue(TitleLeaderboardData leaderboard, int value)
    {
        Debug.Log("Base: ReportAchievementComplete");
    }

    public void ViewLeaderboards()
    {
        Social.ShowLeaderboardUI();
    }

    public void ReportScore(long score, string leaderboardID)
    {
        // Leaderboards not in the list are skipped without logging.
        if (!LeaderboardIDs.Contains(leaderboardID))
            return;

        Debug.Log("Reporting score " + score + " on leaderboard " + leaderboardID);

        Action<bool> scoreResult = (result) =>
        {
            if (result)
                Debug.Log("Success reporting leaderboard: " + leaderboardID);
            else
                Debug.Log("Failed reporting leaderboard: " + leaderboardID);
        };
        // The outcome is only logged; the caller receives no result.
        Social.ReportScore(score, leaderboardID, scoreResult);
    }

    public void LoadScores(string leaderboardID)
    {
        if (!LeaderboardIDs.Contains(leaderboardID))
            return;

        Action<IScore[]> scoreResult = (IScore[] scores) =>
        {
            if (scores.Length > 0)
                Debug.Log("Received " + scores.Length + " scores for leaderboard: " + leaderboardID);
            else
                Debug.Log("No scores for leaderboard: " + leaderboardID);

            // Each load replaces the array stored for that leaderboard, so LeaderboardScores keeps
            // the latest result, even an empty one.
            if (LeaderboardScores.ContainsKey(leaderboardID))
                LeaderboardScores[leaderboardID] = scores;
            else
                LeaderboardScores.Add(leaderboardID, scores);
        };
        Social.LoadScores(leaderboardID, scoreResult);
    }
}
