namespace GarlaRo.Auth
{
    public class OAuth2Token
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }

        /// <summary>
        /// The token that every API call puts in its Authorization header.
        /// </summary>
        public string GetAccessToken()
        {
            return AccessToken;
        }
    }
}
