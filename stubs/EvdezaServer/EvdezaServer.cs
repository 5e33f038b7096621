// Stand-in for EvdezaMail's servers: the accounts (sign-in), mail, eDiscovery and anti-spam
// calls that the add-in makes, all on one port of 127.0.0.1, with the state in memory.
// The sign-in part is a plain stand-in of OAuth's device-code flow: whoever opens a consent link
// and names a mailbox address signs in as it. Every other call does the real work on what was
// sent to it.
//   EvdezaServer <port> [--ediscovery org1,org2]   (organizations are mail domains)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace EvdezaServer
{
    public class StandInServer
    {
        private class Device
        {
            public string UserCode;
            public string Email;
            public bool Used;
        }

        private class Message
        {
            public bool Spam;
            public bool Phishing;
            public string Sender;
        }

        private class User
        {
            public readonly Dictionary<string, List<string>> Lists = new Dictionary<string, List<string>>()
            {
                { "trustedEmail", new List<string>() }, { "rejectEmail", new List<string>() },
                { "allowEmail", new List<string>() }, { "blockEmail", new List<string>() }
            };
            public readonly Dictionary<string, Message> Messages = new Dictionary<string, Message>();
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> eDiscoveryOrgs;
        private readonly object stateLock = new object();
        private readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();
        private readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> accessTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();

        public StandInServer(int port, IEnumerable<string> eDiscoveryOrgs)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            this.eDiscoveryOrgs = new HashSet<string>(eDiscoveryOrgs, StringComparer.OrdinalIgnoreCase);
        }

        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--ediscovery");
            string[] orgs = at >= 0 && at + 1 < args.Length ? args[at + 1].Split(',') : new string[0];
            StandInServer server = new StandInServer(int.Parse(args[0]), orgs);
            server.Start();
            Console.WriteLine("EvdezaMail server stand-in on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Serve(context));
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>A mailbox address is one user: its ids are derived from the address alone.</summary>
        public static string Zuid(string email) { return Id("zuid", email); }
        public static string AccountId(string email) { return Id("account", email); }
        public static string Zoid(string email) { return Id("org", Organization(email)); }
        private static string Organization(string email) { return email.Substring(email.IndexOf('@') + 1).ToLowerInvariant(); }

        private static string Id(string kind, string value)
        {
            uint hash = 2166136261;
            foreach (char c in kind + ":" + value.ToLowerInvariant())
            {
                hash = (hash ^ c) * 16777619;
            }
            return (1000000000L + hash % 900000000).ToString();
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 200;
            object reply;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                lock (stateLock)
                {
                    reply = Route(request, body, ref status);
                }
            }
            catch (Exception e)
            {
                status = 400;
                reply = new JObject(new JProperty("data", new JObject(new JProperty("moreInfo", e.Message))));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = reply is string ? "text/html; charset=utf-8" : "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static JObject Error(string error)
        {
            return new JObject(new JProperty("error", error));
        }

        private static JObject Data(JToken data)
        {
            return new JObject(new JProperty("data", data));
        }

        private object Route(HttpListenerRequest request, string body, ref int status)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string method = request.HttpMethod;
            NameValueCollection query = request.QueryString;
            if (path == "/oauth/device/code" && method == "POST")
            {
                string deviceCode = Guid.NewGuid().ToString("N");
                string userCode = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
                devices[deviceCode] = new Device() { UserCode = userCode };
                string verificationUri = "http://" + request.Url.Authority + "/oauth/device/consent";
                Console.WriteLine(verificationUri + "?user_code=" + userCode);
                // This stub announces expires_in and interval but checks neither. A device code
                // stays redeemable until used, and fast polling never gets slow_down. The OAuth
                // device flow instead rejects an expired code with expired_token and asks a client
                // that polls too fast to slow down.
                return new JObject(new JProperty("device_code", deviceCode), new JProperty("user_code", userCode),
                    new JProperty("verification_uri", verificationUri), new JProperty("expires_in", 600), new JProperty("interval", 5));
            }
            if (path == "/oauth/device/consent")
            {
                NameValueCollection form = method == "POST" ? HttpUtility.ParseQueryString(body) : query;
                Device device = devices.Values.FirstOrDefault(d => d.UserCode == form["user_code"] && !d.Used);
                if (device == null)
                {
                    status = 400;
                    return "<html><body>Unknown or used code.</body></html>";
                }
                if (string.IsNullOrEmpty(form["email"]) || !form["email"].Contains("@"))
                {
                    return "<html><body><form method=\"post\">EvdezaMail sign-in. Mailbox address: <input name=\"email\">"
                        + "<input type=\"hidden\" name=\"user_code\" value=\"" + HttpUtility.HtmlAttributeEncode(device.UserCode) + "\">"
                        + "<button type=\"submit\">Approve</button></form></body></html>";
                }
                device.Email = form["email"].Trim();
                return "<html><body>Approved for " + HttpUtility.HtmlEncode(device.Email) + ". Go back to Outlook.</body></html>";
            }
            if (path == "/oauth/token" && method == "POST")
            {
                return Token(HttpUtility.ParseQueryString(body), ref status);
            }

            string email = null;
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Evdeza-oauthtoken ") || !accessTokens.TryGetValue(authorization.Substring(18), out email))
            {
                status = 401;
                return Error("invalid_oauthtoken");
            }
            User user;
            if (!users.TryGetValue(email, out user))
            {
                users[email] = user = new User();
            }
            string[] parts = path.Split('/');
            if (path == "/api/accounts" && method == "GET")
            {
                return Data(new JArray(new JObject(new JProperty("type", "EVDEZA_ACCOUNT"), new JProperty("zuid", Zuid(email)),
                    new JProperty("accountId", AccountId(email)), new JProperty("role", "member"))));
            }
            if (path == "/api/v1/user/ediscovery/client/config" && method == "GET")
            {
                return Data(new JObject(new JProperty("status", eDiscoveryOrgs.Contains(Organization(email)))));
            }
            if (path == "/mailapi/api/organization" && method == "GET")
            {
                return Data(new JObject(new JProperty("zoid", Zoid(email))));
            }
            if (parts.Length == 5 && parts[1] == "api" && parts[2] == "accounts" && parts[4] == "updatemessage" && method == "PUT")
            {
                if (parts[3] != AccountId(email))
                {
                    status = 401;
                    return Error("account_mismatch");
                }
                JObject update = JObject.Parse(body);
                if ((string)update["mode"] != "moveToSpam")
                {
                    throw new ArgumentException("Unknown mode");
                }
                foreach (string messageId in update["messageId"].ToObject<List<string>>())
                {
                    MessageOf(user, messageId).Spam = true;
                }
                return Data(update["messageId"]);
            }
            if (parts.Length == 6 && parts[1] == "api" && parts[2] == "user" && parts[4] == "antispam")
            {
                if (parts[3] != Zuid(email))
                {
                    status = 401;
                    return Error("user_mismatch");
                }
                if (parts[5] == "spam")
                {
                    return Spam(user, email, method == "GET" ? null : JObject.Parse(body), query, ref status);
                }
                if (parts[5] == "data")
                {
                    return MarkingData(user, method, method == "GET" ? null : JObject.Parse(body), query);
                }
            }
            status = 404;
            return Error("not_found");
        }

        /// <summary>
        /// Both grants here ignore client_id and client_secret, so any caller holding a device code
        /// or refresh token gets tokens. An OAuth server must authenticate a confidential client
        /// and answers invalid_client when its credentials don't match.
        /// </summary>
        private object Token(NameValueCollection form, ref int status)
        {
            string email;
            if (form["grant_type"] == "urn:ietf:params:oauth:grant-type:device_code")
            {
                Device device;
                if (form["device_code"] == null || !devices.TryGetValue(form["device_code"], out device) || device.Used)
                {
                    status = 400;
                    return Error("invalid_grant");
                }
                if (device.Email == null)
                {
                    status = 400;
                    return Error("authorization_pending");
                }
                device.Used = true;
                email = device.Email;
                string refreshToken = Guid.NewGuid().ToString("N");
                refreshTokens[refreshToken] = email;
                return new JObject(new JProperty("access_token", NewAccessToken(email)), new JProperty("refresh_token", refreshToken),
                    new JProperty("token_type", "Bearer"), new JProperty("expires_in", 3600));
            }
            if (form["grant_type"] == "refresh_token" && form["refresh_token"] != null && refreshTokens.TryGetValue(form["refresh_token"], out email))
            {
                // expires_in tells the client the access token's lifetime in seconds, yet this
                // stub never expires or revokes access tokens. Every token issued, including those
                // replaced by a refresh, keeps passing the Authorization check.
                return new JObject(new JProperty("access_token", NewAccessToken(email)), new JProperty("token_type", "Bearer"), new JProperty("expires_in", 3600));
            }
            status = 400;
            return Error("invalid_grant");
        }

        private string NewAccessToken(string email)
        {
            string accessToken = Guid.NewGuid().ToString("N");
            accessTokens[accessToken] = email;
            return accessToken;
        }

        private static Message MessageOf(User user, string messageId)
        {
            Message message;
            if (!user.Messages.TryGetValue(messageId, out message))
            {
                user.Messages[messageId] = message = new Message();
            }
            return message;
        }

        private object Spam(User user, string email, JObject body, NameValueCollection query, ref int status)
        {
            string mode = body == null ? query["mode"] : (string)body["mode"];
            string accountId = body == null ? query["accountId"] : (string)body["accountId"];
            if (accountId != AccountId(email))
            {
                status = 401;
                return Error("account_mismatch");
            }
            string messageId = body == null ? query["messageId"] : (string)body["messageId"];
            if (mode == "getSpamData")
            {
                Message known;
                if (messageId == null || !user.Messages.TryGetValue(messageId, out known))
                {
                    status = 404;
                    return Data(new JObject(new JProperty("moreInfo", "Message not found")));
                }
                return Data(new JObject(new JProperty("messageId", messageId), new JProperty("spam", known.Spam), new JProperty("phishing", known.Phishing),
                    new JProperty("senderBlocked", known.Sender != null && user.Lists["rejectEmail"].Contains(known.Sender, StringComparer.OrdinalIgnoreCase))));
            }
            string emailId = (string)body["emailId"];
            Message message = messageId == null ? null : MessageOf(user, messageId);
            if (message != null && emailId != null)
            {
                message.Sender = emailId;
            }
            List<string> rejected = user.Lists["rejectEmail"];
            if (mode == "rejectedSender" && emailId != null)
            {
                if (!rejected.Contains(emailId, StringComparer.OrdinalIgnoreCase))
                {
                    rejected.Add(emailId);
                }
                if (message != null)
                {
                    message.Spam = true;
                }
            }
            else if (mode == "phishingEmail" && message != null)
            {
                message.Phishing = true;
            }
            else if (mode == "removeRejectOrTrustedList" && (string)body["type"] == "re" && emailId != null)
            {
                rejected.RemoveAll(e => string.Equals(e, emailId, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                throw new ArgumentException("Unknown mode or missing fields");
            }
            return Data(new JObject(new JProperty("mode", mode), new JProperty("rejectEmail", new JArray(rejected))));
        }

        /// <summary>The client's names and the server's names of the allow and block lists are one list.</summary>
        private static string ListName(string category)
        {
            switch (category)
            {
                case "userWLEmail":
                case "whiteListEmail":
                    return "allowEmail";
                case "userBLEmail":
                case "blackListEmail":
                    return "blockEmail";
                default:
                    return category;
            }
        }

        private object MarkingData(User user, string method, JObject body, NameValueCollection query)
        {
            string category = body == null ? query["spamCategory"] : (string)body["spamCategory"];
            List<string> list;
            if (category == null || !user.Lists.TryGetValue(ListName(category), out list))
            {
                throw new ArgumentException("Unknown spamCategory");
            }
            if (method == "GET" && query["mode"] == "getMarkingData")
            {
                return Data(new JObject(new JProperty(category, new JArray(list))));
            }
            if (method == "GET" && query["mode"] == "searchMarkingData")
            {
                string key = query["searchKey"] ?? "";
                return Data(new JObject(new JProperty("eids", new JArray(list.Where(e => e.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)))));
            }
            List<string> emailIds = body[category].ToObject<List<string>>();
            if (method == "PUT")
            {
                if (emailIds.Any(e => list.Contains(e, StringComparer.OrdinalIgnoreCase)))
                {
                    throw new ArgumentException("Data already exists");
                }
                list.AddRange(emailIds);
            }
            else if (method == "DELETE")
            {
                list.RemoveAll(e => emailIds.Contains(e, StringComparer.OrdinalIgnoreCase));
            }
            else
            {
                throw new ArgumentException("Unknown mode");
            }
            return Data(new JObject(new JProperty(category, new JArray(list))));
        }
    }
}
