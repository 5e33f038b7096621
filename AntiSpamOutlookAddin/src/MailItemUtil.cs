/*
 * Helpers for Outlook mail items. They read an item's header text, find the item the user is
 * acting on, and move it between the Junk folder and the Inbox. The Junk and Inbox folders are
 * taken from the store of the folder shown in the active explorer, so the moves and the spam check
 * depend on what the user is browsing.
 */
using System;
using Microsoft.Office.Interop.Outlook;

namespace AntiSpamOutlookAddin
{
    public class MailItemUtil
    {
        public static String GetHeaders(MailItem mailItem)
        {
            PropertyAccessor pa = mailItem.PropertyAccessor;
            // Read through PropertyAccessor by its MAPI schema name; the result is the raw header
            // block that GetMessageId splits into lines.
            return pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E");
        }

        public static string GetMessageId(MailItem mailItem)
        {
            string headers = GetHeaders(mailItem);
            // Splits on Environment.NewLine, so the header block is expected to use that line
            // ending; empty lines are dropped.
            string[] headersArray = headers.Split(new string[] { Environment.NewLine },StringSplitOptions.RemoveEmptyEntries);
            String evdezaMessageId = null;
            foreach (String line in headersArray)
            {
                // The first line that contains the name anywhere wins. For "X-ZM-MESSAGEID: ab12"
                // the text after the first colon, up to any second colon, is trimmed to "ab12".
                // When no line matches, null is returned.
                if (line.Contains("X-ZM-MESSAGEID"))
                {
                    evdezaMessageId = line.Split(':')[1].Trim();
                    break;
                }
            }
            return evdezaMessageId;
        }

        public static Boolean IsSpam(MailItem mailItem)
        {
            // Compares entry IDs rather than folder names.
            return (mailItem.Parent as Folder).EntryID==mailItem.Application.ActiveExplorer().CurrentFolder.Store.
                GetDefaultFolder(OlDefaultFolders.olFolderJunk).EntryID;
        }

        public static MailItem CurrentMailItem(Microsoft.Office.Interop.Outlook.Application application)
        {
            MailItem item = null;
            
            if (application.ActiveExplorer().Selection.Count > 0)
            {
                // Outlook collections start at 1, so this is the first selected item; a selected
                // item that is not mail gives null.
                item = application.ActiveExplorer().Selection[1] as MailItem;
            }
            return item;
        }

        public static MailItem CurrentMailItem(Microsoft.Office.Interop.Outlook.Application application,
            Microsoft.Office.Core.IRibbonControl control)
        {
            MailItem item = null;
            // The context is an Inspector when the ribbon belongs to an opened message window;
            // otherwise the explorer selection is used.
            Microsoft.Office.Interop.Outlook.Inspector currentInspector = control.Context as Microsoft.Office.Interop.Outlook.Inspector;
            if (currentInspector != null)
            {
                item = currentInspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;
            }
            else
            {
                item = CurrentMailItem(application);
            }
            return item;
        }

        /// <summary>
        /// A null item does nothing; errors from the folder lookup or the move reach the caller.
        /// </summary>
        public static void MoveToSpam(MailItem mailItem)
        {
            if (mailItem == null)
            {
                return;
            }
            try
            {
                MAPIFolder spamFolder = mailItem.Application.ActiveExplorer().CurrentFolder.Store.
                    GetDefaultFolder(OlDefaultFolders.olFolderJunk);
                mailItem.Move(spamFolder);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public static void MoveToInbox(MailItem mailItem)
        {
            if (mailItem == null)
            {
                return;
            }
            try
            {
                // The store's default inbox, whatever its name in the user's language.
                var inbox = mailItem.Application.ActiveExplorer().CurrentFolder.Store.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
                mailItem.Move(inbox);
            }
            catch (System.Exception)
            {
                throw;
            }

        }

    }
}
