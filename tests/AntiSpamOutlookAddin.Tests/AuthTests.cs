/*
 * Covers device-code sign-in and the token file. A consent URL is issued, and asking for the token
 * before approval fails; after approval, one line per account is written to the Outlook token file
 * without the refresh token in plain text. A new authentication object for the same address is
 * signed in from that line alone and can refresh its access token and fetch account details.
 * Deleting the line signs the account out. The last test checks the per-profile data-center
 * setting on its own.
 */
using System.IO;
using System.Linq;
using EvdezaServer;
using GarlaRo.Auth;
using GarlaRo.Common;
using Xunit;

namespace AntiSpamOutlookAddin.Tests
{
    public class AuthTests : TestEnv
    {
        /// <summary>
        /// Token lines live in one file per profile under the add-in data folder; the address is
        /// the part before the first space.
        /// </summary>
        private string TokenFile => Path.Combine(addIn.addinDataDir, "token", "Outlook.txt");

        [Fact]
        public void SignInFlowStoresTheTokenOnlyAfterConsent()
        {
            StartAddIn();
            AuthenticationAPIImpl auth = (AuthenticationAPIImpl)addIn.authAPI[Alice];
            string consentUrl = auth.GetConsentUrl();
            Assert.StartsWith(ServerUrl + "/oauth/device/consent?user_code=", consentUrl);

            // Before consent, the token call fails with the server's authorization_pending reply
            // and no file is created.
            GarlaRoException pending = Assert.Throws<GarlaRoException>(() => auth.LoadAndSaveRefreshToken());
            Assert.Contains("authorization_pending", pending.Message);
            Assert.False(File.Exists(TokenFile));

            Approve(consentUrl, Alice);
            auth.LoadAndSaveRefreshToken();
            string line = File.ReadAllLines(TokenFile).Single();
            Assert.StartsWith(Alice + " ", line);
            // The stored line starts with the address and a space, and the raw refresh token does
            // not appear anywhere in it.
            Assert.DoesNotContain(auth.GetOAuth2Token().RefreshToken, line);

            // A fresh object built for the same address is authenticated from the file, and
            // reloading gives a different access token than the one it started with.
            AuthenticationAPIImpl restarted = (AuthenticationAPIImpl)addIn.CreateAuthenticationAPI(Alice, "smtp.evdeza.com");
            Assert.True(restarted.IsAuthenticated());
            string accessToken = restarted.GetOAuth2Token().AccessToken;
            restarted.LoadAccessToken();
            Assert.NotEqual(accessToken, restarted.GetOAuth2Token().AccessToken);
            // Details come back as zuid, account id and "member", in that order; eDiscovery is on
            // for Alice here and off for Bob in the next test.
            Assert.Equal(new[] { StandInServer.Zuid(Alice), StandInServer.AccountId(Alice), "member" }, restarted.GetAccountDetails());
            Assert.True(restarted.IsEdiscoveryEnabled());
            Assert.Equal(StandInServer.Zoid(Alice), restarted.GetZoid());
        }

        [Fact]
        public void TokenFileKeepsOneLineForEachAccount()
        {
            StartAddIn();
            SignIn(Alice);
            SignIn(Bob);
            SignIn(Alice);
            // Signing an account in again replaces its line and moves it to the end, so after
            // Alice, Bob, Alice the order is Bob then Alice.
            Assert.Equal(new[] { Bob, Alice }, File.ReadAllLines(TokenFile).Select(l => l.Split(' ')[0]));
            Assert.False(((AuthenticationAPIImpl)addIn.authAPI[Bob]).IsEdiscoveryEnabled());
            Assert.False(addIn.CreateAuthenticationAPI("ice@evdeza-demo.com", "smtp.evdeza.com").IsAuthenticated());

            addIn.authAPI[Alice].DeleteRefreshTokenFromFile();
            Assert.Equal(new[] { Bob }, File.ReadAllLines(TokenFile).Select(l => l.Split(' ')[0]));
            Assert.False(addIn.CreateAuthenticationAPI(Alice, "smtp.evdeza.com").IsAuthenticated());
            // Bob is still found with a different host argument, so the lookup goes by address.
            Assert.True(addIn.CreateAuthenticationAPI(Bob, "smtp.example.org").IsAuthenticated());
        }

        [Fact]
        public void DataCenterIsKeptForEachProfileAndAccount()
        {
            // Data centers are kept per profile name and address pair: a later set overwrites an
            // earlier one, and an unknown pair reads as null.
            Assert.Null(AuthConfiguration.GetDC("Outlook", Alice));
            AuthConfiguration.SetDC("Outlook", Alice, "EU");
            AuthConfiguration.SetDC("Outlook", Bob, "IN");
            AuthConfiguration.SetDC("Outlook", Alice, "AU");
            Assert.Equal("AU", AuthConfiguration.GetDC("Outlook", Alice));
            Assert.Equal("IN", AuthConfiguration.GetDC("Outlook", Bob));
            Assert.Null(AuthConfiguration.GetDC("Work", Alice));
        }
    }
}
