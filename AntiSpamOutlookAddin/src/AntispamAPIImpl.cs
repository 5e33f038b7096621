/*
 * Wraps the anti-spam REST endpoints the add-in calls. The request methods build a URL from
 * BaseUrl plus either context.Zuid or an account id, then pack their arguments into a string
 * dictionary or JObject. They attach an Authorization header built from a freshly fetched access
 * token and send everything through the shared httpClient. Writes send a JSON body over PUT or
 * DELETE, and reads send GET with a parameter dictionary. A non-OK status raises nothing: writers
 * skip logging and readers return null. Exceptions are wrapped with the operation name and
 * rethrown, except in GetSpamData, which logs them and returns null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using GarlaRo.Common;
using GarlaRo.Core;
using GarlaRo.Http;

namespace AntiSpamOutlookAddin
{
    class AntiSpamAPIImpl : IAntiSpamAPI
    {
        /// <summary>
        /// Every request goes through this one client. The first two constructors create it, and
        /// the third takes it from the caller.
        /// </summary>
        public HTTPClient httpClient;
        public string BaseUrl { get; set; }
        public AntiSpamAPIImpl()
        {
            // Fixed default host. Use the string overload to point at another server.
            BaseUrl = "https://antispam-dev.example";
            httpClient = new HTTPClient();
        }

        public AntiSpamAPIImpl(String baseUrl)
        {
            BaseUrl = baseUrl;
            httpClient = new HTTPClient();
        }

        /// <summary>
        /// Reuses a client built by the caller instead of creating a new one.
        /// </summary>
        public AntiSpamAPIImpl(HTTPClient httpClient)
        {
            this.httpClient = httpClient;
        }
        /// <summary>
        /// Category values callers pass in. The get, delete and search methods rename ALLOW_LIST
        /// and BLOCK_LIST to the server's "whiteListEmail" and "blackListEmail" keys. TRUSTED_LIST,
        /// REJECT_LIST and any other string pass through unchanged.
        /// </summary>
        public class SpamCategory
        {
            public const string TRUSTED_LIST = "trustedEmail";
            public const string REJECT_LIST = "rejectEmail";
            public const string ALLOW_LIST = "userWLEmail";
            public const string BLOCK_LIST = "userBLEmail";
        }

        /// <summary>
        /// Sends a "rejectedSender" update for emailId to the per-user spam endpoint. Only logs on
        /// success, and returns nothing, so callers cannot see a non-OK status.
        /// </summary>
        public void BlockSender(UserContext context, string accountId, string messageId, bool isSpam, string emailId)
        {
            String url = String.Format("{0}/api/user/{1}/antispam/spam", BaseUrl, context.Zuid);
            Dictionary<string, string> map = new Dictionary<string, string>()
            {
                {"mode","rejectedSender"},
                                      {"isSpam",isSpam.ToString()},
                                      {"accountId",accountId},
                                      {"emailId",emailId}
            };
            // The messageId key is left out entirely when null rather than sent as a JSON null.
            if (messageId != null)
            {
                map["messageId"] = messageId;
            }
            // bool.ToString() yields "True" or "False", so the body looks like
            // {"mode":"rejectedSender","isSpam":"True","accountId":"…","emailId":"…"}, with every
            // value a string.
            String data = JsonConvert.SerializeObject(map);
            HTTPRequestContent requestContent = new HTTPRequestContent(data);
            // The token fetch sits inside the try, so a token failure is wrapped like a network
            // failure. Serialization above runs outside it and is not wrapped.
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>()
                {
                  { "Authorization", "Evdeza-oauthtoken " + context.OAuth2Token.GetAccessToken() }
                };
                HTTPResponseContent responseContent = httpClient.SendPutRequest(url, headers, requestContent);

                // Any status other than 200 falls through silently: no log, no exception.
                if (responseContent.GetStatus() == HttpStatusCode.OK)
                {
                    String response = responseContent.GetResponseAsString();
                    EvdezaMailLogger.WriteLog("Block Sender:" + response);
                }
            }
            catch (Exception e)
            {
                // Rethrows with the operation name as the message and the original kept as
                // InnerException.
                throw new Exception("Block Sender", e);
            }
        }

        /// <summary>
        /// Reads spam details for one message with a GET whose parameters are mode, accountId and
        /// messageId. Returns the raw response text, or null on a non-OK status or any exception.
        /// </summary>
        public String GetSpamData(UserContext context, string accountId, string messageId)
        {
            String url = String.Format("{0}/api/user/{1}/antispam/spam", BaseUrl, context.Zuid);
            Dictionary<string, string> data = new Dictionary<string, string>()
            { { "mode", "getSpamData" }, { "accountId", accountId }, { "messageId", messageId } };
            string responseString = null;

            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>()
                { { "Authorization", "Evdeza-oauthtoken " + context.OAuth2Token.GetAccessToken() } };
                HTTPResponseContent responseContent = httpClient.SendGetRequest(url, data, headers);
                if (responseContent.GetStatus() == HttpStatusCode.OK)
                    responseString = responseContent.GetResponseAsString();
            }
            catch (Exception e)
            {
                // Unlike the other methods, errors are logged and swallowed here, so callers must
                // handle a null result.
                EvdezaMailLogger.WriteException(e);
            }
            return responseString;
        }

        /// <summary>
        /// Sends a "phishingEmail" update for a message. Here messageId is always included, so a
        /// null is serialized as a JSON null instead of being dropped as in BlockSender.
        /// </summary>
        public void ReportPhishing(UserContext context, string accountId, string messageId, bool isSpam)
        {
            String url = String.Format("{0}/api/user/{1}/antispam/spam", BaseUrl, context.Zuid);
            Dictionary<string, string> map = new Dictionary<string, string>()
            {
                                      {"mode","phishingEmail"},
                                      {"isSpam",isSpam.ToString()},
                                      {"accountId",accountId},
                                      {"messageId",messageId}
            };
            String data = JsonConvert.SerializeObject(map);
            HTTPRequestContent requestContent = new HTTPRequestContent(data);
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, String>() { { "Authorization", "Evdeza-oauthtoken " + context.OAuth2Token.GetAccessToken() } };
                HTTPResponseContent responseContent = httpClient.SendPutRequest(url, headers, requestContent);
                if (responseContent.GetStatus() == HttpStatusCode.OK)
                {
                    String response = responseContent.GetResponseAsString();
                    EvdezaMailLogger.WriteLog("Report Phishing: " + response);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Report Phishing", e);
            }
        }
        /// <summary>
        /// Removes a sender via mode "removeRejectOrTrustedList". The "type" field is always "re",
        /// and both messageId and emailId are sent whether or not they are null.
        /// </summary>
        public void UnblockSender(UserContext context, string accountId, string messageId, bool isSpam, string emailId)
        {
            String url = String.Format("{0}/api/user/{1}/antispam/spam", BaseUrl, context.Zuid);
            Dictionary<string, String> map = new Dictionary<string, String>()
            {
                    {"mode","removeRejectOrTrustedList"},
                    {"isSpam",isSpam.ToString()},
                    {"accountId",accountId},
                    {"messageId",messageId},
                    {"emailId",emailId},
                    {"type","re"}
            };
            String data = JsonConvert.SerializeObject(map);
            HTTPRequestContent requestContent = new HTTPRequestContent(data);
            try
            {
                Dictionary<string, String> headers = new Dictionary<string, String>()
                {
                    { "Authorization", "Evdeza-oauthtoken " + context.OAuth2Token.GetAccessToken() }
                };
                HTTPResponseContent responseContent = httpClient.SendPutRequest(url, headers, requestContent);
                if (responseContent.GetStatus() == HttpStatusCode.OK)
                {
                    String response = responseContent.GetResponseAsString();
                    EvdezaMailLogger.WriteLog("Unblock Sender: " + response);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Unblock Sender", e);
            }
        }

        /// <summary>
        /// Fetches the list of addresses stored under one category from the data endpoint. Returns
        /// null on a non-OK status.
        /// </summary>
        public List<String> GetSpamMarkingData(UserContext context, string spamCategory)
        {
            List<String> spamCategoryList = null;
            String url = String.Format("{0}/api/user/{1}/antispam/data", BaseUrl, context.Zuid);
            // Example: "userWLEmail" becomes "whiteListEmail", which is used both as the request
            // parameter and as the response key read below.
            if (spamCategory == SpamCategory.ALLOW_LIST)
            {
                spamCategory = "whiteListEmail";
            }
            else if (spamCategory == SpamCategory.BLOCK_LIST)
            {
                spamCategory = "blackListEmail";
            }
            Dictionary<string, String> map = new Dictionary<string, String>() {
                { "mode","getMarkingData"},{ "spamCategory",spamCategory}
            };
            try
            {
                Dictionary<string, String> headers = new Dictionary<string, String>()
                {
                    { "Authorization", "Evdeza-oauthtoken " + context.OAuth2Token.GetAccessToken() }
                };
                HTTPResponseContent responseContent = httpClient.SendGetRequest(url, map, headers);
                if (responseContent.GetStatus() == HttpStatusCode.OK)
                {
                    String response = responseContent.GetResponseAsString();
                    // Expects {"data":{"<category>":[...]}}. If "data" or the category key is
                    // missing, the null indexer result throws, and that is rethrown wrapped.
                    spamCategoryList = JObject.Parse(response)["data"][spamCategory].ToObject<List<String>>();
                }
            }
            catch (Exception e)
            {
                throw new Exception("GetSpamMarkingData(" + spamCategory + ")", e);
            }
            return spamCategoryList;
        }
        /// <summary>
        /// Single-address convenience overload: wraps emailId in a one-item list and delegates.
        /// </summary>
        public void AddSpamMarkingData(UserContext context, string spamCategory, string emailId)
        {
            List<String> emails = new List<string>();
            emails.Add(emailId);
            AddSpamMarkingData(context, spamCategory, emails);
        }
        /// <summary>
        /// PUTs addresses into a category. The body key is spamCategory exactly as passed, with no
        /// ALLOW_LIST or BLOCK_LIST renaming. Example: ("trustedEmail", ["a@b"]) gives
        /// {"spamCategory":"trustedEmail","trustedEmail":["a@b"]}.
        /// </summary>
        public void AddSpamMarkingData(UserContext context, string spamCategory, List<string> emailIds)
        {
            String url = String.Format("{0}/api/user/{1}/antispam/data", BaseUrl, context.Zuid);
            JObject jsonObject = new JObject();
            jsonObject["spamCategory"] = spamCategory;
            jsonObject[spamCategory] = new JArray(emailIds);
            String data = JsonConvert.SerializeObject(jsonObject);
            HTTPRequestContent requestContent = new HTTPRequestContent(data);
            try
            {
                Dictionary<string, String> headers = new Dictionary<string, String>()
                {
                    { "Authorization", "Evdeza-oauthtoken " + context.OAuth2Token.GetAccessToken() }
                };
                HTTPResponseContent responseContent = httpClient.SendPutRequest(url, headers, requestContent);
                if (responseContent.GetStatus() == HttpStatusCode.OK)
                {
                    String response = responseContent.GetResponseAsString();
                    EvdezaMailLogger.WriteLog("Report Phishing: " + response);
                }
            }
            catch (Exception e)
            {
                throw new Exception("AddSpamMarkingData(" + spamCategory + ")", e);
            }
        }

        /// <summary>
        /// Builds the same body shape as AddSpamMarkingData, but after the category renaming and
        /// sent as DELETE.
        /// </summary>
        public void DeleteSpamMarkingData(UserContext context, String spamCategory, List<string> emailIds)
        {
            String url = String.Format("{0}/api/user/{1}/antispam/data", BaseUrl, context.Zuid);
            if (spamCategory == SpamCategory.ALLOW_LIST)
            {
                spamCategory = "whiteListEmail";
            }
            else if (spamCategory == SpamCategory.BLOCK_LIST)
            {
                spamCategory = "blackListEmail";
            }
            JObject jsonObject = new JObject();
            jsonObject["spamCategory"] = spamCategory;
            jsonObject[spamCategory] = new JArray(emailIds);
            String data = JsonConvert.SerializeObject(jsonObject);
            HTTPRequestContent requestContent = new HTTPRequestContent(data);
            try
            {
                Dictionary<string, String> headers = new Dictionary<string, String>()
                {
                    { "Authorization", "Evdeza-oauthtoken " + context.OAuth2Token.GetAccessToken() }
                };
                // The JSON body travels with the DELETE request, so the server reads which
                // addresses to remove from it.
                HTTPResponseContent responseContent = httpClient.SendDeleteRequest(url, headers, requestContent);
                if (responseContent.GetStatus() == HttpStatusCode.OK)
                {
                    EvdezaMailLogger.WriteLog(responseContent.GetResponseAsString());
                }
            }
            catch (Exception e)
            {
                throw new Exception("DeleteSpamMarkingData(" + spamCategory + ")", e);
            }
        }

        /// <summary>
        /// Searches one category for entries matching searchKey. Returns null on a non-OK status.
        /// </summary>
        public List<string> SearchSpamMarkingData(UserContext context, string spamCategory, string searchKey)
        {
            List<String> spamCategoryList = null;
            String url = String.Format("{0}/api/user/{1}/antispam/data", BaseUrl, context.Zuid);
            if (spamCategory == SpamCategory.ALLOW_LIST)
            {
                spamCategory = "whiteListEmail";
            }
            else if (spamCategory == SpamCategory.BLOCK_LIST)
            {
                spamCategory = "blackListEmail";
            }
            Dictionary<string, String> map = new Dictionary<string, String>() {
                { "mode","searchMarkingData"},
                { "spamCategory",spamCategory},
                { "searchKey",searchKey}
            };
            try
            {
                Dictionary<string, String> headers = new Dictionary<string, String>() { { "Authorization", "Evdeza-oauthtoken " + context.OAuth2Token.GetAccessToken() } };
                HTTPResponseContent responseContent = httpClient.SendGetRequest(url, map, headers);
                if (responseContent.GetStatus() == HttpStatusCode.OK)
                {
                    string response = responseContent.GetResponseAsString();
                    // Reads the matches from data.eids whatever category was searched, not from a
                    // key named after the category.
                    spamCategoryList = JObject.Parse(response)["data"]["eids"].ToObject<List<String>>();
                }
            }
            catch (Exception e)
            {
                throw new Exception("SearchSpamMarkingData(" + spamCategory + ")", e);
            }
            return spamCategoryList;
        }
        /// <summary>
        /// Moves the given messages to spam with one "moveToSpam" PUT carrying all ids as a JSON
        /// array.
        /// </summary>
        public void ReportSpam(UserContext context, string accountId, List<string> messageIds)
        {
            // This endpoint is per account, built from accountId, not from the user's Zuid like
            // the others.
            string url = String.Format("{0}/api/accounts/{1}/updatemessage", BaseUrl, accountId);
            JObject jsonObject = new JObject();
            jsonObject["mode"] = "moveToSpam";
            jsonObject["messageId"] = new JArray(messageIds);
            String data = JsonConvert.SerializeObject(jsonObject);
            HTTPRequestContent requestContent = new HTTPRequestContent(data);
            try
            {
                Dictionary<string, String> headers = new Dictionary<string, String>()
                {
                    { "Authorization", "Evdeza-oauthtoken " + context.OAuth2Token.GetAccessToken() }
                };
                HTTPResponseContent responseContent = httpClient.SendPutRequest(url, headers, requestContent);
                if (responseContent.GetStatus() == HttpStatusCode.OK)
                {
                    EvdezaMailLogger.WriteLog(responseContent.GetResponseAsString());
                }
            }
            catch (Exception e)
            {
                throw new Exception("Report spam", e);
            }
        }
    }
}
