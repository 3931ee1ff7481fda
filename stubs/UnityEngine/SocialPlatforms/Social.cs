// Stand-in for UnityEngine.Social and the UnityEngine.SocialPlatforms interfaces: no platform
// account is signed in (Authenticate answers false on a later frame) unless a test calls
// Social.TestSignIn. Reports from a signed-in user are kept in Social.ReportedScores and
// Social.ReportedAchievements and answered true.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; }
        long value { get; }
        string userID { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public string id { get; set; } = string.Empty;
            public string userName { get; set; } = string.Empty;
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                EngineLoop.NextFrame(() =>
                {
                    authenticated = accountId != null;
                    id = accountId ?? string.Empty;
                    userName = id;
                    callback(authenticated);
                });
            }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
        }

        class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
            public string userID { get; set; }
        }

        static string accountId;
        static LocalUser user = new LocalUser();
        internal static string IdToken { get; private set; }

        // Test hooks: what a signed-in user reported.
        public static List<IScore> ReportedScores { get; } = new List<IScore>();
        public static List<IAchievement> ReportedAchievements { get; } = new List<IAchievement>();

        // Test hook: a platform account is signed in on this device; the next Authenticate answers
        // true with this id, and the Play Games id token is available.
        public static void TestSignIn(string userId, string idToken)
        {
            accountId = userId;
            IdToken = idToken;
        }

        // Test hook: no account signed in, nothing reported.
        public static void TestReset()
        {
            accountId = null;
            IdToken = null;
            user = new LocalUser();
            ReportedScores.Clear();
            ReportedAchievements.Clear();
        }

        public static ILocalUser localUser { get { return user; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
            {
                ReportedAchievements.RemoveAll(a => a.id == achievementID);
                ReportedAchievements.Add(new Achievement { id = achievementID, percentCompleted = progress });
            }
            Answer(callback, user.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
                ReportedScores.Add(new Score { leaderboardID = board, value = score, userID = user.id });
            Answer(callback, user.authenticated);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            // Hands back only what ReportProgress stored in this process, on the next EngineLoop
            // frame. Unity's LoadAchievements fetches the user's progress from the platform.
            IAchievement[] achievements = ReportedAchievements.ToArray();
            EngineLoop.NextFrame(() => callback(achievements));
        }

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            // Likewise answers only the scores reported in this process for that board. Unity
            // loads the board's entries from the platform.
            IScore[] scores = ReportedScores.FindAll(s => s.leaderboardID == leaderboardID).ToArray();
            EngineLoop.NextFrame(() => callback(scores));
        }

        public static void ShowAchievementsUI()
        {
            // Prints a line to the console instead of opening the platform's achievements UI, as
            // Unity does.
            Console.WriteLine("Social: achievements UI (" + ReportedAchievements.Count + " reported)");
        }

        public static void ShowLeaderboardUI()
        {
            // Prints a count instead of opening the platform leaderboard UI.
            Console.WriteLine("Social: leaderboard UI (" + ReportedScores.Count + " scores reported)");
        }

        static void Answer(Action<bool> callback, bool result)
        {
            if (callback != null)
                EngineLoop.NextFrame(() => callback(result));
        }
    }
}
