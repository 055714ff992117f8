/*
 * Tests SocialManager's sign-in. An account set through Social.SetSignedInForTest decides whether
 * authentication succeeds, and Load puts economy, backend and SocialManager into one SharedData in
 * that order, so the manager can pass the account id and the checked name on to both. Dispose
 * clears the static account and active platform before the base cleanup.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job21SocialTests : EngineTest
    {
        readonly SharedData shared = new SharedData();
        readonly Economy economy = new Economy();
        Backend backend;

        public override void Dispose()
        {
            Social.SetSignedInForTest(null, null);
            Social.localUser.Authenticate((bool ok) => { });
            Social.Active = null;
            base.Dispose();
        }

        // StateLoading's order: economy, backend, then the social manager.
        void Load(string playerName)
        {
            economy.Init();
            economy.SetPlayerName(playerName);
            shared.SetEconomy(economy);
            // The backend comes from the backend tests' own loader, so it is set up the same way
            // here as there.
            backend = Job13BackendTests.LoadBackend();
            shared.SetBackend(backend);
            // SocialManager is created last because it works on the economy and backend already
            // held in shared.
            shared.SetSocialManager(new SocialManager(shared));
        }

        [Fact]
        public void SignedIn_PlayGamesUserGoesToTheBackend_AndTheCheckedNameToEconomyAndBackend()
        {
            Social.SetSignedInForTest("g-42", "Ann");
            // The padded name is trimmed at both ends but keeps its inner space, and that trimmed
            // form reaches both the backend login and the economy.
            Load("  Ann B ");

            Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
            Assert.True(GooglePlayGames.PlayGamesPlatform.Configuration.RequiresIdToken);
            Assert.True(Social.localUser.authenticated);
            BackendLoginData login = backend.DebugGetCredentials().GetBackendLoginData();
            Assert.Equal("g-42", login.GameCenterId);
            Assert.Equal("Ann B", login.PlayerName);
            Assert.Equal("Ann B", economy.GetPlayerName());
        }

        [Theory]
        [InlineData(null)]          // sign-in fails
        [InlineData("1000")]        // the ignored id
        public void NotSignedInOrIgnoredId_SendsNoGameCenterId_AndAnEmptyNameGetsADefault(string account)
        {
            Social.SetSignedInForTest(account, "Someone");
            Load("   ");

            // Only a null account fails sign-in; the ignored id still authenticates but goes to
            // the backend as an empty GameCenterId.
            Assert.Equal(account != null, Social.localUser.authenticated);
            BackendLoginData login = backend.DebugGetCredentials().GetBackendLoginData();
            Assert.Equal("", login.GameCenterId);
            // A name that is blank after trimming is replaced by Player and four digits, and the
            // backend is given the same generated name.
            Assert.Matches(new Regex("^Player[0-9]{4}$"), economy.GetPlayerName());
            Assert.Equal(economy.GetPlayerName(), backend.GetPlayerName());
        }
    }
}
