namespace AntiSpamOutlookAddin
{
    internal sealed partial class Globals
    {
        /// <summary>
        /// The add-in that Outlook loaded; set when it is created.
        /// </summary>
        internal static AntispamAddIn AntispamAddIn { get; set; }
    }
}
