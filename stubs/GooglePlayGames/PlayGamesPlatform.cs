// Stand-in for the Google Play Games plug-in (GooglePlayGames): a social platform whose local user is not signed in, unless a test says so through Social.SetSignedInForTest.
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool RequiresIdToken { get; private set; }

        public class Builder
        {
            readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();

            public Builder RequestServerAuthCode(bool forceRefresh) { return this; }

            public Builder RequestIdToken()
            {
                config.RequiresIdToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() { return config; }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        public static PlayGamesClientConfiguration Configuration { get; private set; }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public ILocalUser localUser { get; } = new LocalUser();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Configuration = configuration; }

        /// <summary>Makes this platform the one behind Social.localUser.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }
    }
}
