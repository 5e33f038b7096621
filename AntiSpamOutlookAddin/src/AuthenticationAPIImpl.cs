/*
 * Handles OAuth2 sign-in for one mail account and the REST lookups that need its access token. A
 * caller first gets a consent URL, which also stores a device token, and LoadAndSaveRefreshToken
 * then exchanges that device token for a token pair and writes the encrypted refresh token to a
 * per-profile file. IsAuthenticated later reads that refresh token back and refreshes an access
 * token from it. The token file holds one "address encryptedToken" line per account, so accounts
 * of one profile share it and each write keeps the other accounts' lines. The REST calls send the
 * current access token in an Authorization header and log most failures instead of throwing.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using GarlaRo.Auth;
using GarlaRo.Common;
using GarlaRo.Http;

namespace AntiSpamOutlookAddin

{
    public class AuthenticationAPIImpl : IAuthenticationAPI
    {
        public String mailUrl { get; private set; }
        public String eDiscoveryUrl { get; private set; }
 
        public String accountsUrl { get; private set; }

        public String smtpServer { get; private set; }

        public String zoid { get; private set; }

        /// <summary>
        /// Device token from the latest GetConsentUrl call. LoadAndSaveRefreshToken reuses it, so
        /// the token it exchanges is the one whose consent URL was shown, and it requests a new one
        /// only when none exists.
        /// </summary>
        private DeviceToken deviceToken;

        private OAuth2FlowHandler oAuth2FlowHandler;

        /// <summary>
        /// Null until a refresh token is loaded from the file or obtained through the device flow;
        /// LoadAccessToken uses null to choose between these two paths.
        /// </summary>
        private OAuth2Token oAuth2Token;

        /// <summary>
        /// Path of the form addinDataDir/token/profile name.txt, fixed in the constructor.
        /// </summary>
        private string tokenFile;

        private string accountSmtpAddress;

        private List<string> accountDetails;

        public HTTPClient httpClient;

        public AuthenticationAPIImpl(HTTPClient httpClient,String accountSmtpAddress, String accountsUrl, String clientId, String secret,
           String scopes, String mailUrl, String smtpServer)
        {
            // Sets TLS 1.2 for every ServicePointManager connection in the process, not only this
            // client's, before any token request is made.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            this.httpClient = httpClient;
            // The handler gets the accounts URL, the client credentials and the scopes, and makes
            // every token request this class sends.
            this.oAuth2FlowHandler = new OAuth2FlowHandler(httpClient, accountsUrl, clientId, secret, scopes);
            this.accountSmtpAddress = accountSmtpAddress;
            this.mailUrl = mailUrl;
            this.accountsUrl = accountsUrl;
            this.smtpServer = smtpServer;
            string tokenFolder = System.IO.Path.Combine(Globals.AntispamAddIn.addinDataDir, "token");
            // CreateDirectory does nothing when the folder already exists, so building a second
            // instance does no harm.
            System.IO.Directory.CreateDirectory(tokenFolder);
            // There is one token file per Outlook profile, and the accounts within it are told
            // apart by the address at the start of each line.
            tokenFile = System.IO.Path.Combine(tokenFolder, ProfileUtil.getProfileName() + ".txt");
        }


        /// <summary>
        /// Same as the constructor above, but also sets the base URL used by IsEdiscoveryEnabled
        /// and GetZoid; the other constructor leaves it null.
        /// </summary>
        public AuthenticationAPIImpl(HTTPClient httpClient, String accountSmtpAddress, String accountsUrl, String clientId, String secret,
           String scopes, String mailUrl, String smtpServer, String eDiscoveryUrl)
        {

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            this.httpClient = httpClient;
            this.oAuth2FlowHandler = new OAuth2FlowHandler(httpClient, accountsUrl, clientId, secret, scopes);
            this.accountSmtpAddress = accountSmtpAddress;
            this.mailUrl = mailUrl;
            this.eDiscoveryUrl = eDiscoveryUrl;
            this.accountsUrl = accountsUrl;
            this.smtpServer = smtpServer;
            string tokenFolder = System.IO.Path.Combine(Globals.AntispamAddIn.addinDataDir, "token");
            System.IO.Directory.CreateDirectory(tokenFolder);
            tokenFile = System.IO.Path.Combine(tokenFolder, ProfileUtil.getProfileName() + ".txt");
        }

        public OAuth2Token GetOAuth2Token()
        {
            return this.oAuth2Token;
        }

        public String GetConsentUrl()
        {
            String url = null;
            try
            {
                // Stores the device token so that a later LoadAndSaveRefreshToken exchanges this
                // same one. A failure in either step is rethrown wrapped in a new exception.
                this.deviceToken = this.oAuth2FlowHandler.GetDeviceToken();
                url = this.oAuth2FlowHandler.GetConsentUrl(deviceToken);
            }
            catch (Exception e)
            {
                throw new GarlaRoException(e);
            }
            return url;
        }

        public Boolean IsAuthenticated()
        {
            try
            {
                // Throws when the file or this account's line is missing; that reaches the general
                // catch below, is logged and gives false.
                LoadRefreshTokenFromFile();

                if (this.oAuth2Token != null)
                {
                    // Trades the stored refresh token for a new token object, and true needs that
                    // object to carry an access token.
                    this.oAuth2Token = this.oAuth2FlowHandler.LoadAccessTokenFromRefreshToken(oAuth2Token);
                    if ((this.oAuth2Token != null) &&
                        (this.oAuth2Token.AccessToken != null))
                    {
                        return true;
                    }
                }
            }
            catch(WebException)
            {
                // A WebException reaches the caller, while every other failure, such as a missing
                // token file, is only logged and gives false.
                throw;
            }
            catch (Exception e)
            {
                EvdezaMailLogger.WriteException(e);
            }

            return false;
        }

        public void LoadAccessToken()
        {
            // With no token in memory the device flow runs, which also writes the token file.
            // Otherwise the existing refresh token gets a fresh access token.
            if (this.oAuth2Token == null)
            {
                LoadAndSaveRefreshToken();
            }
            else
            {
                this.oAuth2Token = oAuth2FlowHandler.LoadAccessTokenFromRefreshToken(oAuth2Token);
            }
        }

        public void LoadRefreshTokenFromFile()
        {
            if (!File.Exists(this.tokenFile))
            {
                throw new Exception("Token file does not exist.");
            }
            else
            {
                string line;
                string refreshTokenData = null;
                try
                {
                    using (StreamReader file = new StreamReader(this.tokenFile))
                    {
                        // A line matches when its address, the text before the first space, is
                        // this address; the last matching line wins.
                        while ((line = file.ReadLine()) != null)
                        {
                            if (line.Split(' ')[0] == this.accountSmtpAddress)
                            {
                                // A matching line with no space makes index 1 out of range. Like
                                // the missing-line case below, that is rethrown as "Cannot load
                                // refresh token" with the cause as the inner exception.
                                refreshTokenData = line.Split(' ')[1];
                            }
                        }
                    }
                    if(refreshTokenData!=null)
                    {
                        this.oAuth2Token = new OAuth2Token();
                        // Only the refresh token is set; the access token stays empty until
                        // LoadAccessTokenFromRefreshToken is called.
                        this.oAuth2Token.RefreshToken = DataProtectionUtil.Decrypt(refreshTokenData);
                    }
                    else
                    {
                        throw new Exception("Token not present in file for" + this.accountSmtpAddress + ".");
                    }
                }
                catch(Exception e)
                {
                    throw new Exception("Cannot load refresh token",e); 
                }
            }
        }

        public void LoadAndSaveRefreshToken()
        {
            try
            {
                if (deviceToken == null)
                {
                    deviceToken = this.oAuth2FlowHandler.GetDeviceToken();
                }
                // Exchanges the device token for a token pair; the file changes only when a
                // refresh token comes back.
                oAuth2Token = this.oAuth2FlowHandler.LoadRefreshTokenFromDevice(deviceToken);
                if (oAuth2Token.RefreshToken != null)
                {
                    String encryptedToken = DataProtectionUtil.Encrypt(this.oAuth2Token.RefreshToken);
                    String[] tokens = null;
                    if (File.Exists(this.tokenFile))
                    {
                        // Lines are read before CreateText truncates the file, so the other
                        // accounts' tokens survive the rewrite.
                        tokens = File.ReadAllLines(this.tokenFile);
                    }
                    using (StreamWriter writer = File.CreateText(this.tokenFile))
                    {
                        if (tokens != null)
                            foreach (var tokenLine in tokens)
                            {
                                if (tokenLine.Split(' ')[0] != this.accountSmtpAddress)
                                {
                                    writer.WriteLine(tokenLine);
                                }
                            }
                        // This account's line always goes last. Example: a file with "a@x T1" and
                        // "b@x T2", rewritten for account b@x, becomes "a@x T1" then "b@x T3",
                        // where T3 is the new encrypted token.
                        writer.WriteLine(this.accountSmtpAddress + " " + encryptedToken);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns the first "EVDEZA_ACCOUNT" entry as [zuid, accountId, role] and caches it; on
        /// error or a non-OK status it returns null and the next call retries.
        /// </summary>
        public List<String> GetAccountDetails()
        {
            if (accountDetails != null)
            {
                return accountDetails;
            }
            try
            {
                // The header uses the service's own oauthtoken scheme. A null oAuth2Token throws
                // here, which is logged, and null is returned.
                Dictionary<string, string> headers = new Dictionary<string, string>() { { "Authorization", "Evdeza-oauthtoken " + this.oAuth2Token.GetAccessToken() } };
                HTTPResponseContent msg = httpClient.SendGetRequest(this.mailUrl + "/api/accounts", null, headers);

                if (msg.GetStatus() == HttpStatusCode.OK)
                {
                    // Expects a "data" array; a body without it throws when Count is read, and
                    // that is logged.
                    JArray accounts = (JArray)JObject.Parse(msg.GetResponseAsString())["data"];
                    JObject account = null;
                    for (int i = 0; i < accounts.Count; i++)
                    {
                        if ((string)accounts[i]["type"] == "EVDEZA_ACCOUNT")
                        {
                            account = (JObject)accounts[i];
                            break;
                        }
                    }
                    if (account == null)
                    {
                        // Thrown inside the try, so it is only logged and the method returns null.
                        throw new Exception("Account does not exist.");
                    }
                    else
                    {
                        accountDetails = new List<string>();
                        accountDetails.Add((string)account["zuid"]);
                        accountDetails.Add((string)account["accountId"]);
                        accountDetails.Add((string)account["role"]);
                    }
                }
            }
            catch (Exception e)
            {
                EvdezaMailLogger.WriteException(e);
            }
            return accountDetails;
        }

        public Boolean IsEdiscoveryEnabled()
        {
            try
            {
                // Sends the same header as GetAccountDetails and returns the boolean "data.status"
                // field. A non-OK status or any failure gives false.
                Dictionary<string, string> headers = new Dictionary<string, string>() { { "Authorization", "Evdeza-oauthtoken " + this.oAuth2Token.GetAccessToken() } };
                HTTPResponseContent msg = httpClient.SendGetRequest(eDiscoveryUrl + "/api/v1/user/ediscovery/client/config", null, headers);

                if (msg.GetStatus() == HttpStatusCode.OK)
                {
                    JObject status = (JObject)JObject.Parse(msg.GetResponseAsString())["data"];
                    return (Boolean)status["status"];
                }
            }
            catch (Exception e)
            {
                EvdezaMailLogger.WriteException(e);
            }
            return false;
        }

        /// <summary>
        /// Rewrites the token file with every line except those of this account's address;
        /// with no file it creates an empty one.
        /// </summary>
        public void DeleteRefreshTokenFromFile()
        {
            try
            {
                String[] tokens = null;
                if (File.Exists(this.tokenFile))
                {
                    tokens = File.ReadAllLines(this.tokenFile);
                }

                using (StreamWriter writer = File.CreateText(this.tokenFile))
                {
                    if (tokens != null)
                        foreach (var tokenLine in tokens)
                        {
                            if (tokenLine.Split(' ')[0] != this.accountSmtpAddress)
                            {
                                writer.WriteLine(tokenLine);
                            }
                        }
                }
            }
            catch (Exception e)
            {
                EvdezaMailLogger.WriteException(e);
            }
        }

        public string GetZoid()
        {
            if (zoid != null)
            {
                return zoid;
            }

            // The organization endpoint sits under the same base URL as the e-discovery config
            // call.
            string urlString = string.Format("{0}/mailapi/api/organization", eDiscoveryUrl);
            // Built outside the try, so a null token throws here to the caller instead of being
            // logged.
            Dictionary<string, string> headers = new Dictionary<string, string>() { { "Authorization", "Evdeza-oauthtoken " + this.oAuth2Token.GetAccessToken() } };

            try
            {
                HTTPResponseContent msg = httpClient.SendGetRequest(urlString, null, headers);
                if (msg.GetStatus() == HttpStatusCode.OK)
                {
                    JObject result = JObject.Parse(msg.GetResponseAsString());
                    if (result["data"] != null)
                    {
                        // Gives null instead when the response has no "data" object, the status is
                        // not OK, or the request fails.
                        return (string)result["data"]["zoid"];
                    }
                }
            }
            catch (Exception e)
            {
                EvdezaMailLogger.WriteException(e);
            }
            return null;
        }
    }

}
