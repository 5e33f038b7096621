using GarlaRo.Auth;

namespace GarlaRo.Core
{
    /// <summary>
    /// The signed-in user of the current account, which every anti-spam call uses.
    /// </summary>
    public class UserContext
    {
        public static UserContext Instance { get; } = new UserContext();

        public string Zuid { get; set; }
        public OAuth2Token OAuth2Token { get; set; }
    }
}
