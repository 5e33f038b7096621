namespace AntiSpamOutlookAddin
{
    public class ProfileUtil
    {
        /// <summary>
        /// Outlook's current profile name; the token file and the data-center setting are keyed
        /// by it.
        /// </summary>
        public static string getProfileName()
        {
            return Globals.AntispamAddIn.Application.Session.CurrentProfileName;
        }
    }
}
