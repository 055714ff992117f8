/*
 * Sets up Google Play Games sign-in and then syncs the player's name. The constructor configures
 * and activates the platform and starts authentication. When authentication reports back, whether
 * it succeeded or not, the name from shared.economy is passed through GameCommon.CheckPlayerName
 * and written to both economy and backend.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;


namespace Fenlano
{
    public class SocialManager
    {

        SharedData shared;
        readonly bool showLogs = true;

        public SocialManager(SharedData shared)
        {

            // Overrides the field's initializer of true. Readonly fields can still be assigned in
            // a constructor, so logging is off for every instance.
            showLogs = false;
            this.shared = shared;
            //Configure and initialize the Google Play Games platform

            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                  .RequestServerAuthCode(false /* Don't force refresh */)
                  .RequestIdToken()
                  .Build();


            // The configuration must be installed before Activate makes Play Games the active
            // Social platform, which the Authenticate call below then uses.
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            //Activate the Google Play Games platform
            GooglePlayGames.PlayGamesPlatform.Activate();

            //Authenticate with a callback defined further below

            Social.localUser.Authenticate(OnSocialAutenticated);
        }

        void OnSocialAutenticated(bool succes)
        {
            if (showLogs)
            {
                Debug.Log(string.Format("SocialManager-> Authenticated: {0} (localUser.id: {1}  localUser.userName: {2})",
                                   succes, Social.localUser.id, Social.localUser.userName));

            }

            // Runs whether or not authentication succeeded, so the name is checked and stored
            // either way.
            CheckPlayerName();


        }

        void CheckPlayerName()
        {

            string checkName = GameCommon.CheckPlayerName(shared.economy.GetPlayerName());
            shared.economy.SetPlayerName(checkName);
            shared.backend.SetPlayerName(checkName);
            if (showLogs)
            {
                Debug.Log("SocialManager-> PlayerName: " + checkName);
            }
            return;

        }
    }
}
