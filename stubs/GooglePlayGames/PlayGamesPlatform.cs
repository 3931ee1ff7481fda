// Stand-in for Google Play Games (GooglePlayGames): activating it changes nothing, sign-in goes
// through the UnityEngine.Social stand-in; the id token exists only for an account a test signed
// in (Social.TestSignIn) when the configuration asked for one.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesClientConfiguration configuration;

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            Console.WriteLine("PlayGamesPlatform activated");
            return Instance;
        }

        public string GetIdToken()
        {
            bool requested = configuration != null && configuration.RequestsIdToken;
            return requested && Social.localUser.authenticated ? Social.IdToken : null;
        }
    }
}
