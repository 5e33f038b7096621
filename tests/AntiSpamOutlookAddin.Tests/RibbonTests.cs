/*
 * Tests the ribbon buttons against mail files in an on-disk profile. A test selects a mail,
 * presses a button, then checks which folder the file ends up in and what the server now holds for
 * it. Also covered: button enablement before and after sign-in, the message shown when the server
 * cannot be reached, and the alert a form region shows for a reported mail. SpamData opens a mail
 * file, takes its message id and asks the API for that message's flags.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvdezaServer;
using GarlaRo.Core;
using Newtonsoft.Json.Linq;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AntiSpamOutlookAddin.Tests
{
    public class RibbonTests : TestEnv
    {
        /// <summary>
        /// The order matches the enablement arrays asserted below.
        /// </summary>
        private static readonly string[] Buttons = { "Authenticate", "Settings", "ManageSenders", "ReportSpam", "ReportPhishing", "BlockSender", "UnblockSender" };

        private JToken SpamData(string mail)
        {
            // The id is read from the mail at its current path, so a mail already moved must be
            // looked up in Junk.
            string messageId = MailItemUtil.GetMessageId(new Outlook.MailItem(application, Path.Combine(profile, Alice, mail)));
            return JObject.Parse(addIn.antiSpamAPI.GetSpamData(UserContext.Instance, StandInServer.AccountId(Alice), messageId))["data"];
        }

        private void Press(string id)
        {
            ribbon.OnAction(Button(id, application.ActiveExplorer()));
        }

        [Fact]
        public void ButtonsAreEnabledByTheSignIn()
        {
            StartAddIn();
            Assert.Contains("<button id=\"ReportPhishing\"", ribbon.GetCustomUI("Microsoft.Outlook.Explorer"));
            Assert.Equal("Report Phishing", ribbon.GetLabel(Button("ReportPhishing")));
            // Before sign-in only Authenticate and Settings are enabled; after it, every button
            // except Authenticate is enabled.
            Assert.Equal(new[] { true, true, false, false, false, false, false }, Buttons.Select(b => ribbon.GetEnabled(Button(b))));
            SignIn(Alice);
            Assert.Equal(new[] { false, true, true, true, true, true, true }, Buttons.Select(b => ribbon.GetEnabled(Button(b))));
        }

        [Fact]
        public void ReportSpamReportsAndMovesTheMailToJunk()
        {
            StartAddIn();
            SignIn(Alice);
            Select(Alice, "Inbox/lottery.eml");
            Press("ReportSpam");
            // The mail leaves Inbox, and its record is read through its copy in Junk.
            Assert.False(MailIn(Alice, "Inbox/lottery.eml"));
            Assert.True((bool)SpamData("Junk/lottery.eml")["spam"]);
        }

        [Fact]
        public void ReportPhishingReportsAndMovesTheMailToJunk()
        {
            StartAddIn();
            SignIn(Alice);
            Select(Alice, "Inbox/invoice.eml");
            Press("ReportPhishing");
            Assert.True(MailIn(Alice, "Junk/invoice.eml"));
            Assert.True((bool)SpamData("Junk/invoice.eml")["phishing"]);
        }

        [Fact]
        public void BlockSenderRejectsTheSenderAndMovesTheMailToJunk()
        {
            StartAddIn();
            SignIn(Alice);
            Select(Alice, "Inbox/team.eml");
            Press("BlockSender");
            Assert.True(MailIn(Alice, "Junk/team.eml"));
            Assert.Equal(new[] { "carol@evdeza-demo.com" }, addIn.antiSpamAPI.GetSpamMarkingData(UserContext.Instance, "rejectEmail"));
            Assert.True((bool)SpamData("Junk/team.eml")["senderBlocked"]);
        }

        [Fact]
        public void UnblockSenderTakesTheSenderOffAndMovesTheMailToInbox()
        {
            StartAddIn();
            SignIn(Alice);
            // Blocked beforehand through the API with no message id, so the address is on the
            // reject list before the button is pressed.
            addIn.antiSpamAPI.BlockSender(UserContext.Instance, StandInServer.AccountId(Alice), null, true, "offers@pills-example.info");
            Select(Alice, "Junk/pills.eml");
            Press("UnblockSender");
            Assert.True(MailIn(Alice, "Inbox/pills.eml"));
            Assert.Empty(addIn.antiSpamAPI.GetSpamMarkingData(UserContext.Instance, "rejectEmail"));
        }

        [Fact]
        public void FailedCallTellsTheUserAndLeavesTheMail()
        {
            StartAddIn();
            SignIn(Alice);
            Select(Alice, "Inbox/lottery.eml");
            ((AntiSpamAPIImpl)addIn.antiSpamAPI).BaseUrl = "http://127.0.0.1:" + FreePort();
            // With no listener on the free port the block call fails: the user sees ErrTry and the
            // mail stays in Inbox.
            List<string> shown = Dialogs(() => Press("BlockSender"));
            Assert.Equal(new[] { TextResources.ErrTry }, shown);
            Assert.True(MailIn(Alice, "Inbox/lottery.eml"));

            // After the current folder is reset, ReportSpam shows no dialog at all.
            application.ActiveExplorer().CurrentFolder = new Outlook.Folder(Path.Combine(profile, Alice, "Inbox"));
            Assert.Empty(Dialogs(() => Press("ReportSpam")));
        }

        /// <summary>
        /// Hosts a form region for the selected mail in a temporary window and returns its title
        /// and message labels joined by "|".
        /// </summary>
        private string RegionAlert(string mail)
        {
            Outlook.MailItem item = Select(Alice, mail);
            using (Form window = new Form())
            using (AntispamFormRegion region = new AntispamFormRegion(new Outlook.FormRegion(item)))
            {
                window.Controls.Add(region);
                window.Show();
                return Find<Label>(region, "TitleLabel").Text + "|" + Find<Label>(region, "MessageLabel").Text;
            }
        }

        [Fact]
        public void RegionShowsTheServersAlertForTheMail()
        {
            StartAddIn();
            SignIn(Alice);
            Select(Alice, "Inbox/lottery.eml");
            Press("ReportSpam");
            Select(Alice, "Inbox/invoice.eml");
            Press("ReportPhishing");
            Assert.Equal(TextResources.AlertTitleSpam + "|" + TextResources.AlertMsgOrgSpam, RegionAlert("Junk/lottery.eml"));
            Assert.Equal(TextResources.AlertTitleSysMarkedPhishing + "|" + TextResources.AlertMsgSysMarkedPhishing, RegionAlert("Junk/invoice.eml"));
            // team.eml was never reported, so both labels stay empty.
            Assert.Equal("|", RegionAlert("Inbox/team.eml"));
        }
    }
}
