/*
 * Outlook drives the ribbon through callbacks. GetCustomUI returns the embedded XML, and
 * Ribbon_Load hands the IRibbonUI to the add-in so that a folder switch can invalidate it.
 * GetLabel and GetEnabled are then asked again for each control id. OnAction dispatches on that
 * same id. Authenticate, Settings and ManageSenders open modal dialogs, and every other id acts on
 * the mail in focus: it calls the anti-spam server with the current account's id and the mail's
 * message id, then moves the mail. Any failure in that second path is logged and shown as one
 * generic error box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GarlaRo.Common;
using GarlaRo.Core;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AntiSpamOutlookAddin
{
    /// <summary>
    /// The add-in's ribbon tab. Outlook calls the callbacks that AntispamRibbon.xml names; each
    /// button's id is its TextResources label key.
    /// </summary>
    public class AntispamRibbon : Office.IRibbonExtensibility
    {
        public string GetCustomUI(string ribbonID)
        {
            // The resource name is the default namespace plus the file name. If the XML is renamed
            // or no longer embedded, GetManifestResourceStream returns null and the StreamReader
            // constructor throws ArgumentNullException.
            using (Stream stream = typeof(AntispamRibbon).Assembly.GetManifestResourceStream("AntiSpamOutlookAddin.AntispamRibbon.xml"))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            // Until Outlook calls this, the add-in's ribbonUI is null and its InvalidateRibbon
            // does nothing. Afterwards, a folder switch makes Outlook re-ask GetLabel and
            // GetEnabled.
            Globals.AntispamAddIn.ribbonUI = ribbonUI;
        }

        public string GetLabel(Office.IRibbonControl control)
        {
            // ResourceManager.GetString gives null for an id with no TextResources entry, so a new
            // button needs a matching resource key.
            return TextResources.ResourceManager.GetString(control.Id, TextResources.Culture);
        }

        /// <summary>
        /// Authenticate while the current account is not signed in, the account's actions once it
        /// is; Settings always, since the data center and a proxy are chosen before signing in.
        /// </summary>
        public bool GetEnabled(Office.IRibbonControl control)
        {
            // The enabled state is read only when Outlook asks again, which happens after
            // InvalidateRibbon. A change in sign-in that is not followed by an invalidation leaves
            // stale buttons.
            bool signedIn = Globals.AntispamAddIn.IsCurrentAccountSignedIn();
            switch (control.Id)
            {
                case "Authenticate":
                    return !signedIn;
                case "Settings":
                    return true;
                default:
                    return signedIn;
            }
        }

        public void OnAction(Office.IRibbonControl control)
        {
            AntispamAddIn addIn = Globals.AntispamAddIn;
            switch (control.Id)
            {
                // The SMTP server is read off the account's previous sign-in object, since only
                // startup had the Outlook account at hand. The cast assumes that object is an
                // AuthenticationAPIImpl.
                case "Authenticate":
                    // A fresh sign-in, on the servers of the data center chosen now.
                    addIn.authAPI[addIn.currentAccount] = addIn.CreateAuthenticationAPI(addIn.currentAccount,
                        ((AuthenticationAPIImpl)addIn.authAPI[addIn.currentAccount]).smtpServer);
                    using (AuthenticationForm form = new AuthenticationForm())
                    {
                        form.accountAddress = addIn.currentAccount;
                        form.ShowDialog();
                    }
                    return;
                case "Settings":
                    using (SettingsForm form = new SettingsForm())
                    {
                        form.ShowDialog();
                    }
                    return;
                case "ManageSenders":
                    using (ManageSendersForm form = new ManageSendersForm())
                    {
                        form.ShowDialog();
                    }
                    return;
            }

            // Every id not handled above acts on a mail. When no mail item is found for the
            // control, the click does nothing.
            Outlook.MailItem mailItem = MailItemUtil.CurrentMailItem(addIn.Application, control);
            if (mailItem == null)
            {
                return;
            }
            try
            {
                UserContext context = UserContext.Instance;
                // Index 1 of the account details is the account id. If the details are null,
                // indexing throws NullReferenceException, which the catch below turns into the
                // error box.
                string accountId = addIn.authAPI[addIn.currentAccount].GetAccountDetails()[1];
                string messageId = MailItemUtil.GetMessageId(mailItem);
                // The spam state is read before any move. The server is told where the mail was,
                // and UnblockSender uses it to decide whether to move the mail back.
                bool isSpam = MailItemUtil.IsSpam(mailItem);
                switch (control.Id)
                {
                    case "ReportSpam":
                        addIn.antiSpamAPI.ReportSpam(context, accountId, new List<string>() { messageId });
                        // The mail moves only after the server call returns. If the call throws,
                        // it stays where it is.
                        MailItemUtil.MoveToSpam(mailItem);
                        break;
                    case "ReportPhishing":
                        addIn.antiSpamAPI.ReportPhishing(context, accountId, messageId, isSpam);
                        MailItemUtil.MoveToSpam(mailItem);
                        break;
                    case "BlockSender":
                        addIn.antiSpamAPI.BlockSender(context, accountId, messageId, isSpam, mailItem.SenderEmailAddress);
                        MailItemUtil.MoveToSpam(mailItem);
                        break;
                    case "UnblockSender":
                        addIn.antiSpamAPI.UnblockSender(context, accountId, messageId, isSpam, mailItem.SenderEmailAddress);
                        // Unblocking a sender moves the mail back to the Inbox only when it was in
                        // spam; otherwise the mail stays put.
                        if (isSpam)
                        {
                            MailItemUtil.MoveToInbox(mailItem);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                EvdezaMailLogger.WriteException(e);
                // Network errors, server errors and missing account details all end here with the
                // same message, and the details go to the log file.
                MessageBox.Show(TextResources.ErrTry, TextResources.Err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
