/*
 * Sets up a separate environment for each add-in test. A new temp folder holds a copied mail
 * profile, a config folder and a servers file that points every server entry at a local HTTP
 * server on a free loopback port. The constructor starts that server and sets process-wide
 * environment variables. StartAddIn then starts the add-in on the copied profile and loads its
 * ribbon, and SignIn runs the consent flow against the local server. Select, MailIn, Button and
 * Dialogs let tests act on mails, ribbon buttons and dialogs, and Dispose stops everything and
 * deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using AntiSpamOutlookAddin;
using Microsoft.Office.Core;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AntiSpamOutlookAddin.Tests
{
    /// <summary>
    /// One server stand-in for the run, a new application-data folder and profile copy for each
    /// test, and the add-in started on them as the Outlook stand-in host starts it.
    /// </summary>
    public abstract class TestEnv : IDisposable
    {
        public const string Alice = "alice@evdeza-demo.com";
        public const string Bob = "bob@example.org";

        /// <summary>
        /// A new GUID gives each test instance its own root folder, so Dispose can remove
        /// everything the test wrote with one recursive delete.
        /// </summary>
        protected readonly string home = Path.Combine(Path.GetTempPath(), "evdeza-test-" + Guid.NewGuid().ToString("N"));
        protected readonly string profile;
        protected Outlook.Application application;
        protected AntispamAddIn addIn;
        protected AntispamRibbon ribbon;

        private readonly EvdezaServer.StandInServer server;

        protected TestEnv()
        {
            int port = FreePort();
            ServerUrl = "http://127.0.0.1:" + port;
            server = new EvdezaServer.StandInServer(port, new[] { "evdeza-demo.com" });
            server.Start();
            // Both variables are set in the constructor, so they are already in place when
            // StartAddIn later creates the add-in.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("EVDEZA_SERVERS", ServersFile(ServerUrl));
            profile = Path.Combine(home, "Outlook");
            // Tests change only this copy, so the template profile in the repository stays
            // untouched.
            CopyFolder(Path.Combine(RepoRoot, "stubs", "profile", "Outlook"), profile);
        }

        /// <summary>This test's own server stand-in.</summary>
        protected string ServerUrl { get; }

        public static string RepoRoot
        {
            get
            {
                string dir = Path.GetDirectoryName(typeof(TestEnv).Assembly.Location);
                // Walks up from the test assembly's folder until it finds one that holds the
                // solution file.
                while (!File.Exists(Path.Combine(dir, "AntiSpamOutlookAddin.sln")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the OS choose an unused loopback port, which is read back and then
            // released for the caller to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The shipped settings, with every server at the given address.</summary>
        protected string ServersFile(string url)
        {
            Directory.CreateDirectory(home);
            // FreePort serves here only as a source of distinct numbers, so each call within one
            // test gives a different file name.
            string file = Path.Combine(home, "servers-" + FreePort() + ".txt");
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(RepoRoot, "AntiSpamOutlookAddin", "servers.txt"))
                .Select(l => l.Contains("://") ? l.Substring(0, l.IndexOf('=') + 1) + url : l));
            return file;
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Removes the source root and its separator to get the relative path, so from/a/b
                // lands at to/a/b.
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>Starts the add-in as Outlook does, with the explorer on the account's Inbox.</summary>
        protected void StartAddIn(string account = Alice)
        {
            application = new Outlook.Application(profile);
            application.ActiveExplorer().CurrentFolder = new Outlook.Folder(Path.Combine(profile, account, "Inbox"));
            addIn = new AntispamAddIn();
            addIn.Start(application);
            ribbon = (AntispamRibbon)addIn.GetRibbon();
            // Ribbon_Load receives an IRibbonUI whose Invalidate does nothing, so the ribbon can
            // run without a real UI.
            ribbon.Ribbon_Load(new RibbonUI());
        }

        /// <summary>Gives consent at the link, as the user does in the browser.</summary>
        public static void Approve(string consentUrl, string email)
        {
            using (WebClient client = new WebClient())
            {
                // The email is appended without encoding, so consentUrl must already have a query
                // string for the '&' to join onto.
                client.DownloadString(consentUrl + "&email=" + email);
            }
        }

        /// <summary>Signs the account in as AuthenticationForm does.</summary>
        protected void SignIn(string account)
        {
            // Consent is given at the server first, and only then is the refresh token loaded and
            // isAuth set, before SetUserContext is called.
            Approve(addIn.authAPI[account].GetConsentUrl(), account);
            addIn.authAPI[account].LoadAndSaveRefreshToken();
            addIn.isAuth[account] = true;
            addIn.SetUserContext();
        }

        protected Outlook.MailItem Select(string account, string mail)
        {
            Outlook.Explorer explorer = application.ActiveExplorer();
            // mail is a path relative to the account folder. Its directory becomes the current
            // folder, so the selected item sits in the folder that holds it.
            explorer.CurrentFolder = new Outlook.Folder(Path.GetDirectoryName(Path.Combine(profile, account, mail)));
            Outlook.MailItem item = new Outlook.MailItem(application, Path.Combine(profile, account, mail));
            explorer.AddToSelection(item);
            return item;
        }

        protected bool MailIn(string account, string mail)
        {
            return File.Exists(Path.Combine(profile, account, mail));
        }

        protected static IRibbonControl Button(string id, object context = null)
        {
            return new RibbonControl() { Id = id, Context = context };
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all descendants. Single throws unless exactly one control has that name,
            // and the cast throws if that control is not a T.
            return (T)root.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Runs the trigger; each dialog that opens meanwhile gets the next step, as a user at the
        /// screen would act, or is closed when no step is left. Returns each dialog's message, or
        /// its title.
        /// </summary>
        public static List<string> Dialogs(Action trigger, params Action<Form>[] steps)
        {
            HashSet<Form> seen = new HashSet<Form>();
            List<string> texts = new List<string>();
            int next = 0;
            Exception failure = null;
            // A WinForms timer ticks through the UI thread's message loop, so it fires only while
            // trigger is running a modal loop such as ShowDialog.
            using (Timer timer = new Timer() { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Takes the most recently opened visible form that has not been handled, so
                    // each dialog is recorded and acted on once.
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
                    if (form == null)
                    {
                        return;
                    }
                    seen.Add(form);
                    // Message boxes are read through a private instance field of this name when
                    // the form's type has one. Other forms give their title instead.
                    FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    texts.Add(message != null ? (string)message.GetValue(form) : form.Text);
                    // Steps are used in order, one per dialog. Once they run out, each further
                    // dialog is simply closed.
                    Action<Form> step = next < steps.Length ? steps[next++] : f => f.Close();
                    // BeginInvoke defers the step until the tick handler returns, so the step runs
                    // inside the dialog's own message loop.
                    form.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            step(form);
                        }
                        catch (Exception e)
                        {
                            // The exception is kept and the dialog closed, so trigger can return.
                            // The error is then rethrown after the timer is disposed.
                            failure = e;
                            form.Close();
                        }
                    }));
                };
                timer.Start();
                trigger();
            }
            if (failure != null)
            {
                throw new Exception("A dialog step failed", failure);
            }
            return texts;
        }

        public void Dispose()
        {
            // addIn is null when a test never called StartAddIn. The server and the folder are
            // cleaned up either way.
            if (addIn != null)
            {
                addIn.Stop();
            }
            server.Stop();
            Directory.Delete(home, true);
        }

        private class RibbonUI : IRibbonUI
        {
            public void Invalidate()
            {
            }
        }

        private class RibbonControl : IRibbonControl
        {
            public object Context { get; set; }
            public string Id { get; set; }
        }
    }
}
