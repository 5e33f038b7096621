/*
 * The OAuth device-code flow, in call order: GetDeviceToken obtains a device code and a user code,
 * and GetConsentUrl turns the user code into the link the user opens. After consent,
 * LoadRefreshTokenFromDevice redeems the device code, and LoadAccessTokenFromRefreshToken renews
 * the access token later. Every request goes through Post, which form-encodes the fields, sends
 * them to the accounts URL plus a path, parses the JSON reply and closes the response.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using GarlaRo.Http;

namespace GarlaRo.Auth
{
    /// <summary>
    /// OAuth's device-code flow against the accounts server. Every call goes through the given
    /// HTTPClient, so its proxy settings apply.
    /// </summary>
    public class OAuth2FlowHandler
    {
        /// <summary>
        /// The grant type that the OAuth device flow defines for redeeming a device code at the
        /// token endpoint.
        /// </summary>
        private const string DeviceCodeGrant = "urn:ietf:params:oauth:grant-type:device_code";

        private HTTPClient httpClient;
        private string accountsUrl;
        private string clientId;
        private string secret;
        private string scopes;

        public OAuth2FlowHandler(HTTPClient httpClient, string accountsUrl, string clientId, string secret, string scopes)
        {
            this.httpClient = httpClient;
            this.accountsUrl = accountsUrl;
            this.clientId = clientId;
            this.secret = secret;
            this.scopes = scopes;
        }

        public DeviceToken GetDeviceToken()
        {
            // This request carries the client id and scopes but no client secret; the secret is
            // sent only to the token endpoint.
            JObject reply = Post("/oauth/device/code", new Dictionary<string, string>()
            {
                { "client_id", clientId }, { "scope", scopes }
            });
            return new DeviceToken()
            {
                DeviceCode = (string)reply["device_code"],
                UserCode = (string)reply["user_code"],
                VerificationUri = (string)reply["verification_uri"]
            };
        }

        /// <summary>
        /// The link the user opens to give consent for this device code.
        /// </summary>
        public string GetConsentUrl(DeviceToken deviceToken)
        {
            // EscapeDataString keeps a user code with reserved characters as one query value; for
            // example, "AB+C" becomes "AB%2BC".
            return deviceToken.VerificationUri + "?user_code=" + Uri.EscapeDataString(deviceToken.UserCode);
        }

        /// <summary>
        /// Redeems the device code; throws while consent is pending, or when it was refused.
        /// </summary>
        public OAuth2Token LoadRefreshTokenFromDevice(DeviceToken deviceToken)
        {
            JObject reply = Post("/oauth/token", new Dictionary<string, string>()
            {
                { "grant_type", DeviceCodeGrant }, { "device_code", deviceToken.DeviceCode },
                { "client_id", clientId }, { "client_secret", secret }
            });
            // A field missing from a parsed reply becomes a null property, because casting a
            // missing JToken to string gives null rather than throwing.
            return new OAuth2Token()
            {
                AccessToken = (string)reply["access_token"],
                RefreshToken = (string)reply["refresh_token"]
            };
        }

        /// <summary>
        /// Gets a new access token; the refresh token is kept.
        /// </summary>
        public OAuth2Token LoadAccessTokenFromRefreshToken(OAuth2Token token)
        {
            JObject reply = Post("/oauth/token", new Dictionary<string, string>()
            {
                { "grant_type", "refresh_token" }, { "refresh_token", token.RefreshToken },
                { "client_id", clientId }, { "client_secret", secret }
            });
            // The refresh reply need not hold a refresh token, so the old one is carried into the
            // new object, and callers can replace their whole saved token with it.
            return new OAuth2Token()
            {
                AccessToken = (string)reply["access_token"],
                RefreshToken = token.RefreshToken
            };
        }

        private JObject Post(string path, Dictionary<string, string> form)
        {
            HTTPRequestContent content = new HTTPRequestContent(form);
            content.SetContentType(HTTPRequestContent.ContentType.URL_ENCODED);
            // No extra headers are sent. The finally block closes the response even when the body
            // is not JSON and JObject.Parse throws.
            HTTPResponseContent response = httpClient.SendPostRequest(accountsUrl + path, null, content);
            try
            {
                return JObject.Parse(response.GetResponseAsString());
            }
            finally
            {
                response.TryClose();
            }
        }
    }
}
