using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using GarlaRo.Auth;
using GarlaRo.Common;
using GarlaRo.Core;
using GarlaRo.Http;
using Microsoft.Office.Tools.Outlook;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AntiSpamOutlookAddin
{
    /// <summary>
    /// The add-in that Outlook loads. It keeps one sign-in per mail account, keyed by SMTP
    /// address, and the user context of the account whose folder the explorer shows.
    /// </summary>
    public class AntispamAddIn : OutlookAddInBase
    {
        /// <summary>
        /// The data center of an account that has none chosen: the first one SettingsForm lists.
        /// </summary>
        private const string DefaultDC = "US";

        public static HTTPProxySettings proxySettings = new HTTPProxySettings();

        public string addinDataDir;
        public Dictionary<string, IAuthenticationAPI> authAPI = new Dictionary<string, IAuthenticationAPI>();
        public Dictionary<string, bool> isAuth = new Dictionary<string, bool>();
        public string currentAccount;
        public IAntiSpamAPI antiSpamAPI;

        internal Office.IRibbonUI ribbonUI;

        private HTTPClient httpClient;

        /// <summary>
        /// The servers of each data center and the OAuth client, from servers.txt beside the
        /// add-in, or from the file that EVDEZA_SERVERS names.
        /// </summary>
        private Dictionary<string, string> servers;

        public AntispamAddIn()
        {
            Globals.AntispamAddIn = this;
            Startup += AntispamAddIn_Startup;
            Shutdown += AntispamAddIn_Shutdown;
        }

        private void AntispamAddIn_Startup(object sender, EventArgs e)
        {
            addinDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdezaMail", "AntiSpamOutlookAddin");
            Directory.CreateDirectory(addinDataDir);
            EvdezaMailLogger.WriteLog("Add-in starting for profile " + ProfileUtil.getProfileName());

            // SettingsForm changes these same settings in place, so a saved proxy applies to the
            // next call.
            proxySettings = new HTTPProxySettings();
            Dictionary<string, string> proxy = PropertiesUtil.GetPropertiesFromFile(Path.Combine(addinDataDir, "proxy.txt"));
            if (proxy.Count > 0)
            {
                proxySettings.UseProxy = bool.Parse(proxy["UseProxy"]);
                proxySettings.HttpProxyHost = proxy["HttpProxyHost"];
                proxySettings.HttpProxyPort = int.Parse(proxy["HttpProxyPort"]);
                proxySettings.HttpProxyUserName = proxy["HttpProxyUserName"];
                try
                {
                    proxySettings.HttpProxyPassword = DataProtectionUtil.Decrypt(proxy["HttpProxyPassword"]);
                }
                catch (Exception)
                {
                    // A file saved before SettingsForm encrypted the password holds it plain.
                    proxySettings.HttpProxyPassword = proxy["HttpProxyPassword"];
                }
            }
            httpClient = new HTTPClient(proxySettings);
            LRUFileCache.LoadLRUFileCache();

            string serversFile = Environment.GetEnvironmentVariable("EVDEZA_SERVERS")
                ?? Path.Combine(Path.GetDirectoryName(typeof(AntispamAddIn).Assembly.Location), "servers.txt");
            servers = PropertiesUtil.GetPropertiesFromFile(serversFile);
            antiSpamAPI = new AntiSpamAPIImpl(httpClient);

            foreach (Outlook.Account account in Application.Session.Accounts)
            {
                authAPI[account.SmtpAddress] = CreateAuthenticationAPI(account.SmtpAddress, account.SmtpServer);
                try
                {
                    isAuth[account.SmtpAddress] = authAPI[account.SmtpAddress].IsAuthenticated();
                }
                catch (WebException ex)
                {
                    // The accounts server can't be reached: the account counts as not signed in.
                    EvdezaMailLogger.WriteException(ex);
                    isAuth[account.SmtpAddress] = false;
                }
            }

            Application.ActiveExplorer().FolderSwitch += Explorer_FolderSwitch;
            Explorer_FolderSwitch();
        }

        private void AntispamAddIn_Shutdown(object sender, EventArgs e)
        {
            LRUFileCache.SaveLRUFileCache();
        }

        /// <summary>
        /// The account's sign-in, on the servers of the data center chosen for it now.
        /// </summary>
        internal IAuthenticationAPI CreateAuthenticationAPI(string account, string smtpServer)
        {
            return new AuthenticationAPIImpl(httpClient, account, ServerUrl(account, "accounts"), servers["client.id"], servers["client.secret"],
                servers["client.scopes"], ServerUrl(account, "mail"), smtpServer, ServerUrl(account, "ediscovery"));
        }

        private string ServerUrl(string account, string server)
        {
            return servers[DataCenter(account) + "." + server];
        }

        /// <summary>
        /// The data center chosen for the account, or the default one when none is chosen.
        /// </summary>
        internal string DataCenter(string account)
        {
            return AuthConfiguration.GetDC(ProfileUtil.getProfileName(), account) ?? DefaultDC;
        }

        /// <summary>
        /// The current account follows the store of the folder that the explorer shows.
        /// </summary>
        private void Explorer_FolderSwitch()
        {
            string storeID = Application.ActiveExplorer().CurrentFolder.Store.StoreID;
            foreach (Outlook.Account account in Application.Session.Accounts)
            {
                if (account.DeliveryStore.StoreID == storeID)
                {
                    currentAccount = account.SmtpAddress;
                }
            }
            SetUserContext();
            InvalidateRibbon();
        }

        /// <summary>
        /// Puts the current account's zuid and token into the user context; both are cleared while
        /// the account is not signed in.
        /// </summary>
        public void SetUserContext()
        {
            UserContext context = UserContext.Instance;
            context.Zuid = null;
            context.OAuth2Token = null;
            if (!IsCurrentAccountSignedIn())
            {
                return;
            }
            IAuthenticationAPI auth = authAPI[currentAccount];
            List<string> accountDetails = auth.GetAccountDetails();
            context.Zuid = accountDetails == null ? null : accountDetails[0];
            context.OAuth2Token = auth.GetOAuth2Token();
            ((AntiSpamAPIImpl)antiSpamAPI).BaseUrl = ServerUrl(currentAccount, "antispam");
        }

        internal bool IsCurrentAccountSignedIn()
        {
            bool signedIn;
            isAuth.TryGetValue(currentAccount ?? "", out signedIn);
            return signedIn;
        }

        public void InvalidateRibbon()
        {
            if (ribbonUI != null)
            {
                ribbonUI.Invalidate();
            }
        }

        protected override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new AntispamRibbon();
        }
    }
}
