// Stand-in for the Google Play Games client configuration (GooglePlayGames.BasicApi).
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool RequestsIdToken { get; private set; }

        public class Builder
        {
            bool idToken;

            public Builder RequestIdToken()
            {
                idToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                // Only the id token request is carried; the Play Games builder offers more
                // settings.
                return new PlayGamesClientConfiguration { RequestsIdToken = idToken };
            }
        }
    }
}
