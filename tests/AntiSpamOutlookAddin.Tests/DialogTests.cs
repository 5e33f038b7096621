/*
 * Drives the add-in's Windows Forms dialogs through ribbon buttons. The Dialogs helper runs a
 * button press, hands each form that opens to a callback, and returns the captions and messages
 * that appeared. Tests cover sign-in with and without consent, saving and cancelling proxy
 * settings, moving an account to another data center served by a second local server, and editing
 * sender lists. Setting the explorer's current folder to another account's Inbox is how a test
 * makes the next dialog act for that account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvdezaServer;
using GarlaRo.Auth;
using GarlaRo.Core;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AntiSpamOutlookAddin.Tests
{
    public class DialogTests : TestEnv
    {
        /// <summary>
        /// Account addresses from the profile's token file, in file order.
        /// </summary>
        private string[] TokenLines => File.ReadAllLines(Path.Combine(addIn.addinDataDir, "token", "Outlook.txt")).Select(l => l.Split(' ')[0]).ToArray();

        /// <summary>
        /// Presses a ribbon button as if from the active explorer window, so the button acts for
        /// the account whose folder is current.
        /// </summary>
        private void Press(string id)
        {
            ribbon.OnAction(Button(id, application.ActiveExplorer()));
        }

        /// <summary>
        /// Approves the consent URL the dialog shows, then clicks Verify; the order matters because
        /// Verify before approval fails, as the next test shows.
        /// </summary>
        private static void Authenticate(Form form, string email)
        {
            Approve(Find<TextBox>(form, "ConsentUrlTextBox").Text, email);
            Find<Button>(form, "VerifyButton").PerformClick();
        }

        [Fact]
        public void SignInDialogSignsEachAccountInAfterConsent()
        {
            StartAddIn();
            List<string> shown = Dialogs(() => Press("Authenticate"), form => Authenticate(form, Alice));
            Assert.Equal(new[] { TextResources.EvdezaMailAuthentication + " - " + Alice }, shown);
            Assert.True(addIn.isAuth[Alice]);
            Assert.Equal(StandInServer.Zuid(Alice), UserContext.Instance.Zuid);
            // Once the account is signed in, Authenticate is disabled for it.
            Assert.False(ribbon.GetEnabled(Button("Authenticate")));

            // Pointing the explorer at Bob's Inbox makes the same button act for Bob; afterwards
            // the user context holds Bob's zuid and both accounts have token lines.
            application.ActiveExplorer().CurrentFolder = new Outlook.Folder(Path.Combine(profile, Bob, "Inbox"));
            Dialogs(() => Press("Authenticate"), form => Authenticate(form, Bob));
            Assert.Equal(StandInServer.Zuid(Bob), UserContext.Instance.Zuid);
            Assert.Equal(new[] { Alice, Bob }, TokenLines);
        }

        [Fact]
        public void SignInBeforeConsentShowsTheFailureAndStoresNothing()
        {
            StartAddIn();
            // Clicking Verify without approval shows a failure message after the dialog caption,
            // leaves the account signed out, writes no token file and keeps Authenticate enabled.
            List<string> shown = Dialogs(() => Press("Authenticate"), form => Find<Button>(form, "VerifyButton").PerformClick());
            Assert.Equal("Authentication failed for " + Alice, shown[1]);
            Assert.False(addIn.isAuth[Alice]);
            Assert.False(File.Exists(Path.Combine(addIn.addinDataDir, "token", "Outlook.txt")));
            Assert.True(ribbon.GetEnabled(Button("Authenticate")));
        }

        [Fact]
        public void SettingsSaveTheProxyForTheNextStartAndCancelKeepsIt()
        {
            StartAddIn();
            SignIn(Alice);
            // Fills in every proxy field and saves; the password must not appear in the file's
            // text, yet it reads back correctly after a restart.
            Dialogs(() => Press("Settings"), form =>
            {
                Find<CheckBox>(form, "UseProxyCheck").Checked = true;
                Find<TextBox>(form, "HostTextbox").Text = "127.0.0.1";
                Find<NumericUpDown>(form, "PortUpDown").Value = 3128;
                Find<TextBox>(form, "UsernameTextbox").Text = @"CORP\alice";
                Find<TextBox>(form, "PasswordTextbox").Text = "proxy-pass";
                Find<Button>(form, "SaveButton").PerformClick();
            });
            Assert.True(addIn.isAuth[Alice]);
            string proxyFile = Path.Combine(addIn.addinDataDir, "proxy.txt");
            string saved = File.ReadAllText(proxyFile);
            Assert.DoesNotContain("proxy-pass", saved);

            // Starts as true so that the assertion fails if the callback never runs.
            bool dcEnabledForBob = true;
            application.ActiveExplorer().CurrentFolder = new Outlook.Folder(Path.Combine(profile, Bob, "Inbox"));
            // Bob is not signed in during this test, so the data-center box is disabled, and
            // Cancel must leave the saved file byte for byte as it was.
            Dialogs(() => Press("Settings"), form =>
            {
                dcEnabledForBob = Find<ComboBox>(form, "DcComboBox").Enabled;
                Find<TextBox>(form, "HostTextbox").Text = "10.9.9.9";
                Find<Button>(form, "CancelBtn").PerformClick();
            });
            Assert.False(dcEnabledForBob);
            Assert.Equal(saved, File.ReadAllText(proxyFile));

            // Stopping, clearing the static settings and starting again proves the values are
            // reloaded from the file.
            addIn.Stop();
            AntispamAddIn.proxySettings = null;
            StartAddIn();
            Assert.True(AntispamAddIn.proxySettings.UseProxy);
            Assert.Equal("127.0.0.1", AntispamAddIn.proxySettings.HttpProxyHost);
            Assert.Equal(3128, AntispamAddIn.proxySettings.HttpProxyPort);
            Assert.Equal(@"CORP\alice", AntispamAddIn.proxySettings.HttpProxyUserName);
            Assert.Equal("proxy-pass", AntispamAddIn.proxySettings.HttpProxyPassword);
        }

        [Fact]
        public void NewDataCenterSignsTheAccountOutAndTheNextSignInUsesIt()
        {
            // A second server on a free port answers for the EU data center, and the servers list
            // named by EVDEZA_SERVERS is rewritten to point there.
            int euPort = FreePort();
            string euUrl = "http://127.0.0.1:" + euPort;
            StandInServer eu = new StandInServer(euPort, new string[0]);
            eu.Start();
            try
            {
                string servers = Environment.GetEnvironmentVariable("EVDEZA_SERVERS");
                // Each line that starts with "EU." keeps its key and gets the local URL as its
                // value; other lines stay unchanged.
                File.WriteAllLines(servers, File.ReadAllLines(servers).Select(l => l.StartsWith("EU.") ? l.Split('=')[0] + "=" + euUrl : l));
                StartAddIn();
                SignIn(Alice);
                Dialogs(() => Press("Settings"), form =>
                {
                    // Choosing a new data center and saving signs Alice out, removes her token
                    // line and re-enables Authenticate.
                    Find<ComboBox>(form, "DcComboBox").SelectedValue = "EU";
                    Find<Button>(form, "SaveButton").PerformClick();
                });
                Assert.Equal("EU", AuthConfiguration.GetDC("Outlook", Alice));
                Assert.False(addIn.isAuth[Alice]);
                Assert.Empty(TokenLines);
                Assert.True(ribbon.GetEnabled(Button("Authenticate")));

                string consentUrl = null;
                // The next sign-in goes to the EU server, and the API base URL switches to it as
                // well.
                Dialogs(() => Press("Authenticate"), form =>
                {
                    consentUrl = Find<TextBox>(form, "ConsentUrlTextBox").Text;
                    Authenticate(form, Alice);
                });
                Assert.StartsWith(euUrl + "/", consentUrl);
                Assert.True(addIn.isAuth[Alice]);
                Assert.Equal(euUrl, ((AntiSpamAPIImpl)addIn.antiSpamAPI).BaseUrl);
            }
            finally
            {
                // Stopped in finally, so the port is released even when an assertion fails.
                eu.Stop();
            }
        }

        /// <summary>
        /// Control names are built from the list name; for example, "TrustedEmail" gives
        /// AddTrustedEmailTextBox and AddTrustedEmailButton.
        /// </summary>
        private static void Add(Form form, string list, string email)
        {
            Find<TextBox>(form, "Add" + list + "TextBox").Text = email;
            Find<Button>(form, "Add" + list + "Button").PerformClick();
        }

        /// <summary>
        /// Joins a grid's first-column values with commas so a whole list compares as one string;
        /// an empty grid gives "".
        /// </summary>
        private static string Rows(Form form, string grid)
        {
            return string.Join(",", Find<DataGridView>(form, grid + "DataGridView").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
        }

        /// <summary>
        /// Clears any earlier selection, then selects only the first cell of the row holding the
        /// address.
        /// </summary>
        private static void Pick(Form form, string grid, string email)
        {
            DataGridView view = Find<DataGridView>(form, grid + "DataGridView");
            view.ClearSelection();
            view.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == email).Cells[0].Selected = true;
        }

        [Fact]
        public void ManageSendersAddsMovesSearchesAndDeletes()
        {
            StartAddIn();
            SignIn(Alice);
            addIn.antiSpamAPI.AddSpamMarkingData(UserContext.Instance, "userBLEmail", "old@block.com");
            List<string> seen = new List<string>();
            List<string> shown = Dialogs(() => Press("ManageSenders"), form =>
            {
                seen.Add(Rows(form, "Blocklist"));
                Add(form, "TrustedEmail", "one@x.com");
                Add(form, "TrustedEmail", "two@y.com");
                Add(form, "RejectEmail", "");
                seen.Add(Rows(form, "Trusted") + "|" + Rows(form, "Reject"));
                Pick(form, "Trusted", "one@x.com");
                Find<Button>(form, "MoveTrustedEmailButton").PerformClick();
                seen.Add(Rows(form, "Trusted") + "|" + Rows(form, "Reject"));
                Find<TextBox>(form, "SearchTrustedEmailTextBox").Text = "y.com";
                Add(form, "TrustedEmail", "three@x.com");
                Find<Button>(form, "SearchTrustedEmailButton").PerformClick();
                seen.Add(Rows(form, "Trusted"));
                Find<Button>(form, "CancelTrustedEmailButton").PerformClick();
                seen.Add(Rows(form, "Trusted") + "|" + Find<TextBox>(form, "SearchTrustedEmailTextBox").Text);
                Pick(form, "Reject", "one@x.com");
                Find<Button>(form, "DeleteRejectEmailButton").PerformClick();
                seen.Add(Rows(form, "Reject"));
                form.Close();
            });
            Assert.Equal(new[] { TextResources.ManageSenders + " - " + Alice }, shown);
            Assert.Equal(new[] { "old@block.com", "one@x.com,two@y.com|", "two@y.com|one@x.com", "two@y.com", "two@y.com,three@x.com|", "" }, seen);
            // The server ends with the same trusted list the dialog last showed.
            Assert.Equal(new[] { "two@y.com", "three@x.com" }, addIn.antiSpamAPI.GetSpamMarkingData(UserContext.Instance, "trustedEmail"));
        }

        [Fact]
        public void ManageSendersTellsOfAnAddressTheListHolds()
        {
            StartAddIn();
            SignIn(Alice);
            List<string> shown = Dialogs(() => Press("ManageSenders"), form =>
            {
                // Tab index 1 holds the allowlist controls, whose entries land in userWLEmail.
                Find<TabControl>(form, "TabControl").SelectedIndex = 1;
                Add(form, "Allowlist", "dup@x.com");
                // Adding the same address again shows the DataExists message rather than throwing
                // out of the dialog.
                Add(form, "Allowlist", "dup@x.com");
                AntiSpamAPIImpl api = (AntiSpamAPIImpl)addIn.antiSpamAPI;
                string baseUrl = api.BaseUrl;
                // A free port with no listener makes the next add fail, which shows ErrTry; the
                // URL is restored before the form closes so the final read works.
                api.BaseUrl = "http://127.0.0.1:" + FreePort();
                Add(form, "Allowlist", "new@x.com");
                api.BaseUrl = baseUrl;
                form.Close();
            });
            // Skip(1) drops the dialog's own caption, leaving only the two messages.
            Assert.Equal(new[] { TextResources.DataExists, TextResources.ErrTry }, shown.Skip(1));
            Assert.Equal(new[] { "dup@x.com" }, addIn.antiSpamAPI.GetSpamMarkingData(UserContext.Instance, "userWLEmail"));
        }
    }
}
