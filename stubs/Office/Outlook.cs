// Stand-in for Microsoft.Office.Interop.Outlook: only the members the add-in and the stand-in host
// call. The mailbox is a folder on disk: <profile>/<smtp address>/{Inbox,Junk}/*.eml, with the
// account's SMTP server in <smtp address>/smtp.txt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderInbox = 6,
        olFolderJunk = 23
    }

    public delegate void ExplorerEvents_10_FolderSwitchEventHandler();

    public class Application
    {
        private readonly Explorer explorer;

        public Application(string profileFolder)
        {
            Session = new NameSpace(Path.GetFullPath(profileFolder));
            explorer = new Explorer(Session.Accounts.Cast<Account>().First().DeliveryStore.GetRootFolder().Folders["Inbox"]);
        }

        public NameSpace Session { get; }

        public Explorer ActiveExplorer()
        {
            return explorer;
        }
    }

    public class NameSpace
    {
        public NameSpace(string profileFolder)
        {
            CurrentProfileName = Path.GetFileName(profileFolder);
            Accounts = new Accounts(Directory.GetDirectories(profileFolder).OrderBy(d => d).Select(d => new Account(d)).ToList());
        }

        public string CurrentProfileName { get; }

        public Accounts Accounts { get; }
    }

    public class Accounts : IEnumerable
    {
        private readonly List<Account> accounts;

        public Accounts(List<Account> accounts)
        {
            this.accounts = accounts;
        }

        public IEnumerator GetEnumerator()
        {
            return accounts.GetEnumerator();
        }
    }

    public class Account
    {
        private readonly string folder;

        public Account(string folder)
        {
            this.folder = folder;
        }

        public string SmtpAddress => Path.GetFileName(folder);

        public Store DeliveryStore => new Store(folder);

        /// <summary>The SMTP server the profile holds for this account (smtp.txt).</summary>
        public string SmtpServer => File.ReadAllText(Path.Combine(folder, "smtp.txt")).Trim();
    }

    public class Store
    {
        private readonly string folder;

        public Store(string folder)
        {
            this.folder = folder;
        }

        public string StoreID => folder;

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            // Every folder type other than olFolderInbox maps to Junk here, unlike Outlook, which
            // gives each type's own default folder.
            return new Folder(Path.Combine(folder, folderType == OlDefaultFolders.olFolderInbox ? "Inbox" : "Junk"));
        }

        public MAPIFolder GetRootFolder()
        {
            return new Folder(folder);
        }
    }

    public interface MAPIFolder
    {
        string EntryID { get; }
        Store Store { get; }
        Folders Folders { get; }
    }

    public class Folder : MAPIFolder
    {
        public Folder(string path)
        {
            EntryID = path;
        }

        /// <summary>The folder's path on disk.</summary>
        public string EntryID { get; }

        /// <summary>
        /// The store is just the folder's parent directory. This matches the account's store only
        /// for folders directly under the account folder.
        /// </summary>
        public Store Store => new Store(Path.GetDirectoryName(EntryID));

        public Folders Folders => new Folders(EntryID);
    }

    public class Folders
    {
        private readonly string parent;

        public Folders(string parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// A name with no folder behind it still gives a Folder here, unlike Outlook, which fails
        /// on a missing name.
        /// </summary>
        public MAPIFolder this[string name] => new Folder(Path.Combine(parent, name));
    }

    public class Explorer
    {
        private MAPIFolder currentFolder;

        public Explorer(MAPIFolder folder)
        {
            currentFolder = folder;
        }

        public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;

        public Selection Selection { get; } = new Selection();

        /// <summary>Setting it shows another folder, as a click in the folder pane does.</summary>
        public MAPIFolder CurrentFolder
        {
            get { return currentFolder; }
            set
            {
                currentFolder = value;
                Selection.Clear();
                FolderSwitch?.Invoke();
            }
        }

        public void AddToSelection(object item)
        {
            Selection.Add(item);
        }
    }

    public class Selection : List<object>
    {
        /// <summary>1-based, as Outlook's collections are.</summary>
        public new object this[int index] => base[index - 1];
    }

    public class Inspector
    {
        public object CurrentItem { get; set; }
    }

    /// <summary>The Outlook side of a form region: the item it is shown with.</summary>
    public class FormRegion
    {
        public FormRegion(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class MailItem
    {
        public MailItem(Application application, string path)
        {
            Application = application;
            FilePath = Path.GetFullPath(path);
        }

        /// <summary>Where the mail's .eml file lies now.</summary>
        public string FilePath { get; private set; }

        public Application Application { get; }

        public object Parent => new Folder(Path.GetDirectoryName(FilePath));

        public PropertyAccessor PropertyAccessor => new PropertyAccessor(this);

        public string SenderEmailAddress
        {
            get
            {
                string from = HeaderLines().FirstOrDefault(l => l.StartsWith("From:", StringComparison.OrdinalIgnoreCase)) ?? "";
                from = from.Substring(Math.Min(from.Length, 5)).Trim();
                int lt = from.LastIndexOf('<');
                return lt >= 0 ? from.Substring(lt + 1).TrimEnd('>', ' ') : from;
            }
        }

        public object Move(MAPIFolder destination)
        {
            string target = Path.Combine(destination.EntryID, Path.GetFileName(FilePath));
            if (target == FilePath)
            {
                return this;
            }
            Directory.CreateDirectory(destination.EntryID);
            File.Move(FilePath, target);
            FilePath = target;
            return this;
        }

        /// <summary>The file's header block: the lines before the first blank one.</summary>
        internal IEnumerable<string> HeaderLines()
        {
            return File.ReadLines(FilePath).Select(l => l.TrimEnd('\r')).TakeWhile(l => l.Length > 0);
        }
    }

    public class PropertyAccessor
    {
        private const string TransportHeaders = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";
        private readonly MailItem mailItem;

        public PropertyAccessor(MailItem mailItem)
        {
            this.mailItem = mailItem;
        }

        public string GetProperty(string schemaName)
        {
            // Only the transport-headers tag is answered here; any other schema name throws,
            // unlike Outlook, which reads any property the item has.
            if (schemaName != TransportHeaders)
            {
                throw new ArgumentException("The stand-in holds only the transport headers: " + schemaName);
            }
            return string.Join(Environment.NewLine, mailItem.HeaderLines()) + Environment.NewLine;
        }
    }
}
