/*
 * When Outlook is about to show the region, FormRegionShowing asks the anti-spam server about the
 * shown mail on behalf of the current account, then fills the two labels and tints the region.
 * InitializeComponent builds the labels and hooks that handler in the constructor, so ShowAlert
 * always finds both labels created. The region stays empty, with its default colour, when the item
 * is not a mail, the account is not signed in, the account details are null or the server has no
 * data. The three flags are checked in turn, so at most one alert shows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using GarlaRo.Core;
using Microsoft.Office.Tools.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AntiSpamOutlookAddin
{
    /// <summary>
    /// Shows, with the selected mail, an alert for what the anti-spam server knows of it:
    /// reported as phishing, reported as spam, or sent by a rejected sender.
    /// </summary>
    public class AntispamFormRegion : FormRegionBase
    {
        private Label TitleLabel;
        private Label MessageLabel;

        public AntispamFormRegion(Outlook.FormRegion formRegion)
            : base(formRegion)
        {
            InitializeComponent();
        }

        private void AntispamFormRegion_FormRegionShowing(object sender, EventArgs e)
        {
            AntispamAddIn addIn = Globals.AntispamAddIn;
            Outlook.MailItem mailItem = OutlookItem as Outlook.MailItem;
            // `OutlookItem as MailItem` gives null for any other kind of item, so meetings,
            // contacts and the like never trigger a server call.
            if (mailItem == null || !addIn.IsCurrentAccountSignedIn())
            {
                return;
            }
            // Index 1 of the account details is the account id. The ribbon reads the same index
            // before it reports a mail.
            List<string> accountDetails = addIn.authAPI[addIn.currentAccount].GetAccountDetails();
            // GetSpamData answers null for a mail the server does not know, or on any failure.
            string spamData = accountDetails == null ? null
                : addIn.antiSpamAPI.GetSpamData(UserContext.Instance, accountDetails[1], MailItemUtil.GetMessageId(mailItem));
            if (spamData == null)
            {
                return;
            }
            JToken data = JObject.Parse(spamData)["data"];
            // The order sets the priority. A mail flagged both phishing and spam shows the
            // phishing alert, and the sender check runs only when neither flag is set.
            if ((bool)data["phishing"])
            {
                ShowAlert(TextResources.AlertTitleSysMarkedPhishing, TextResources.AlertMsgSysMarkedPhishing);
            }
            else if ((bool)data["spam"])
            {
                ShowAlert(TextResources.AlertTitleSpam, TextResources.AlertMsgOrgSpam);
            }
            else if ((bool)data["senderBlocked"])
            {
                ShowAlert(TextResources.Warning, TextResources.WarningSender);
            }
        }

        private void ShowAlert(string title, string message)
        {
            TitleLabel.Text = title;
            MessageLabel.Text = message;
            // The colour changes only together with the labels, so an unflagged mail leaves the
            // region in its default colour.
            BackColor = Color.MistyRose;
        }

        private void InitializeComponent()
        {
            TitleLabel = new Label();
            MessageLabel = new Label();
            SuspendLayout();

            TitleLabel.AutoSize = true;
            TitleLabel.Font = new Font("Segoe UI", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            TitleLabel.Location = new Point(12, 8);
            TitleLabel.Name = "TitleLabel";

            MessageLabel.AutoSize = true;
            MessageLabel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            MessageLabel.Location = new Point(12, 34);
            MessageLabel.Name = "MessageLabel";

            Controls.Add(TitleLabel);
            Controls.Add(MessageLabel);
            Name = "AntispamFormRegion";
            Size = new Size(700, 64);
            FormRegionShowing += AntispamFormRegion_FormRegionShowing;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
