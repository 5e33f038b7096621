using System;
using System.Collections.Generic;
using System.IO;
using GarlaRo.Common;

namespace GarlaRo.Auth
{
    /// <summary>
    /// The data center chosen for each account of each Outlook profile, kept in a file under the
    /// user's application-data folder.
    /// </summary>
    public static class AuthConfiguration
    {
        private static string ConfigFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdezaMail", "dc.txt");
            }
        }

        /// <summary>
        /// Null when no data center was chosen for the account.
        /// </summary>
        public static string GetDC(string profileName, string account)
        {
            string dc;
            PropertiesUtil.GetPropertiesFromFile(ConfigFile).TryGetValue(profileName + "/" + account, out dc);
            return dc;
        }

        public static void SetDC(string profileName, string account, string dc)
        {
            Dictionary<string, string> dcs = PropertiesUtil.GetPropertiesFromFile(ConfigFile);
            dcs[profileName + "/" + account] = dc;
            PropertiesUtil.SavePropertiesToFile(dcs, ConfigFile, true);
        }
    }
}
