using System;
using System.Collections.Generic;

namespace GarlaRo.Auth
{
    /// <summary>
    /// Sign-in of one mail account, and the account calls that need its token.
    /// </summary>
    public interface IAuthenticationAPI
    {
        String GetConsentUrl();
        void LoadAndSaveRefreshToken();
        Boolean IsAuthenticated();
        OAuth2Token GetOAuth2Token();
        List<String> GetAccountDetails();
        void DeleteRefreshTokenFromFile();
    }
}
