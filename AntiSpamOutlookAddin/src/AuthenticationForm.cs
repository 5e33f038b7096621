/*
 * A WinForms dialog that signs one mailbox in to the anti-spam add-in. On load it fills its labels
 * from TextResources and asks the add-in's authAPI entry for this mailbox for a consent link,
 * which it shows in a read-only box. The link can be copied or opened from the dialog. After the
 * user consents in the browser, the Verify button saves the refresh token, marks the mailbox as
 * signed in and refreshes the user context. The ribbon is then redrawn and the dialog is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarlaRo.Common;

namespace AntiSpamOutlookAddin
{
    /// <summary>
    /// This dialog shows the consent link for a single mailbox and records the sign-in once the
    /// user confirms.
    /// </summary>
    public class AuthenticationForm : Form
    {
        /// <summary>
        /// This must be set before the form loads, because it is the key used into authAPI and
        /// isAuth.
        /// </summary>
        public string accountAddress;

        private IContainer components;
        private TextBox ConsentUrlTextBox;
        private Button VerifyButton;
        private Label InstructionLabel;
        private Button CopyToClipboard;
        private Label OpenLinkLabel;
        private Button OpenInBrowserButton;
        private ToolTip ToolTip1;
        private Panel AuthenticateButtonPanel;
        private PictureBox pictureBox1;
        private Label WelcomeLabel;
        private Panel panel1;
        private Panel panel2;
        private Panel panel5;
        private Panel panel4;
        private Panel panel3;
        private FlowLayoutPanel flowLayoutPanel1;

        public AuthenticationForm()
        {
            // Builds the controls with designer defaults; the text that is shown is replaced in
            // the Load handler.
            InitializeComponent();
        }

        private void AuthenticationForm_Load(object sender, EventArgs e)
        {
            EvdezaMailLogger.WriteLog("Authentication form loading for " + accountAddress);
            Text = TextResources.EvdezaMailAuthentication + " - " + accountAddress;
            WelcomeLabel.Text = TextResources.WelcomeText;
            InstructionLabel.Text = TextResources.AuthInstruction;
            OpenLinkLabel.Text = TextResources.OpenInBrowser;
            VerifyButton.Text = TextResources.Authenticate;
            try
            {
                // Any exception from the authAPI lookup or from GetConsentUrl goes to the catch
                // below.
                string url = Globals.AntispamAddIn.authAPI[accountAddress].GetConsentUrl();
                ConsentUrlTextBox.Text = url;
            }
            catch (Exception ex)
            {
                EvdezaMailLogger.WriteException(ex);
                // The dialog closes when no consent link can be produced, rather than staying open
                // with an empty link box.
                Dispose();
            }
        }

        private void VerifyButton_Click(object sender, EventArgs e)
        {
            AntispamAddIn context = Globals.AntispamAddIn;
            try
            {
                context.authAPI[accountAddress].LoadAndSaveRefreshToken();
                // This flag is set only after the refresh token is saved, so a failed save leaves
                // the mailbox's signed-in state unchanged.
                context.isAuth[accountAddress] = true;
                // This runs only after isAuth is set, so the user context is built with this
                // mailbox already marked as signed in.
                context.SetUserContext();
            }
            catch (Exception ex)
            {
                EvdezaMailLogger.WriteException(ex);
                MessageBox.Show("Authentication failed for " + accountAddress, TextResources.Err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // This runs after success and failure alike, so the toolbar is redrawn and the dialog
            // closes either way.
            context.InvalidateRibbon();
            Dispose();
        }

        private void CopyToClipboard_Click(object sender, EventArgs e)
        {
            // Copies whatever the read-only box holds, which is the consent link set during load.
            Clipboard.SetText(ConsentUrlTextBox.Text);
        }
        
        private void OpenInBrowserButton_Click(object sender, EventArgs e)
        {
            // Hands the link text to the shell, which opens it with the registered handler,
            // usually the default browser.
            System.Diagnostics.Process.Start(ConsentUrlTextBox.Text);
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns ToolTip1, so disposing it releases the tooltip.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// WelcomeLabel, InstructionLabel, the link row and the open-in-browser row sit in
        /// top-docked panels inside panel1. That area lies between the top picture and the bottom
        /// button panel. VerifyButton is the AcceptButton, so pressing Enter runs verification.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AuthenticationForm));
            ConsentUrlTextBox = new TextBox();
            VerifyButton = new Button();
            InstructionLabel = new Label();
            OpenLinkLabel = new Label();
            ToolTip1 = new ToolTip(components);
            OpenInBrowserButton = new Button();
            CopyToClipboard = new Button();
            AuthenticateButtonPanel = new Panel();
            pictureBox1 = new PictureBox();
            WelcomeLabel = new Label();
            panel1 = new Panel();
            panel2 = new Panel();
            panel3 = new Panel();
            panel4 = new Panel();
            panel5 = new Panel();
            flowLayoutPanel1 = new FlowLayoutPanel();
            AuthenticateButtonPanel.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            panel4.SuspendLayout();
            panel5.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // ConsentUrlTextBox
            // 
            ConsentUrlTextBox.Location = new Point(127, 6);
            ConsentUrlTextBox.Margin = new Padding(2, 3, 2, 10);
            ConsentUrlTextBox.Name = "ConsentUrlTextBox";
            ConsentUrlTextBox.ReadOnly = true;
            ConsentUrlTextBox.Size = new Size(471, 27);
            ConsentUrlTextBox.TabIndex = 0;
            // 
            // VerifyButton
            // 
            VerifyButton.AutoSize = true;
            VerifyButton.BackColor = SystemColors.Highlight;
            VerifyButton.Cursor = Cursors.Hand;
            VerifyButton.FlatStyle = FlatStyle.Flat;
            VerifyButton.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            VerifyButton.ForeColor = Color.White;
            VerifyButton.Location = new Point(338, 21);
            VerifyButton.Margin = new Padding(2, 3, 2, 110);
            VerifyButton.Name = "VerifyButton";
            VerifyButton.Size = new Size(125, 49);
            VerifyButton.TabIndex = 1;
            VerifyButton.Text = "Authenticate";
            VerifyButton.UseVisualStyleBackColor = false;
            VerifyButton.Click += VerifyButton_Click;
            // 
            // InstructionLabel
            // 
            InstructionLabel.AutoSize = true;
            InstructionLabel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            InstructionLabel.Location = new Point(56, 16);
            InstructionLabel.Margin = new Padding(2, 0, 2, 10);
            InstructionLabel.MaximumSize = new Size(701, 0);
            InstructionLabel.Name = "InstructionLabel";
            InstructionLabel.Size = new Size(680, 40);
            InstructionLabel.TabIndex = 2;
            InstructionLabel.Text = "Paste the below link to your web browser, following which you will be requested for consent to access your data. After providing consent on your browser, click the Authenticate button here.";
            InstructionLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // OpenLinkLabel
            // 
            OpenLinkLabel.AutoSize = true;
            OpenLinkLabel.Location = new Point(2, 7);
            OpenLinkLabel.Margin = new Padding(2, 7, 2, 20);
            OpenLinkLabel.Name = "OpenLinkLabel";
            OpenLinkLabel.RightToLeft = RightToLeft.No;
            OpenLinkLabel.Size = new Size(196, 20);
            OpenLinkLabel.TabIndex = 4;
            OpenLinkLabel.Text = "Open link in default browser";
            // 
            // OpenInBrowserButton
            // 
            OpenInBrowserButton.Image = ImageResource.open_in_browser;
            OpenInBrowserButton.Location = new Point(202, 3);
            OpenInBrowserButton.Margin = new Padding(2, 3, 2, 3);
            OpenInBrowserButton.Name = "OpenInBrowserButton";
            OpenInBrowserButton.Size = new Size(41, 34);
            OpenInBrowserButton.TabIndex = 5;
            ToolTip1.SetToolTip(OpenInBrowserButton, "Open in browser");
            OpenInBrowserButton.UseVisualStyleBackColor = true;
            OpenInBrowserButton.Click += OpenInBrowserButton_Click;
            // 
            // CopyToClipboard
            // 
            CopyToClipboard.Image = ImageResource.copy;
            CopyToClipboard.Location = new Point(602, 1);
            CopyToClipboard.Margin = new Padding(2, 3, 2, 3);
            CopyToClipboard.Name = "CopyToClipboard";
            CopyToClipboard.Size = new Size(40, 36);
            CopyToClipboard.TabIndex = 3;
            ToolTip1.SetToolTip(CopyToClipboard, "Copy Link");
            CopyToClipboard.UseVisualStyleBackColor = true;
            CopyToClipboard.Click += CopyToClipboard_Click;
            // 
            // AuthenticateButtonPanel
            // 
            AuthenticateButtonPanel.AutoSize = true;
            AuthenticateButtonPanel.BackColor = Color.AliceBlue;
            AuthenticateButtonPanel.Controls.Add(VerifyButton);
            AuthenticateButtonPanel.Dock = DockStyle.Bottom;
            AuthenticateButtonPanel.Location = new Point(0, 444);
            AuthenticateButtonPanel.Name = "AuthenticateButtonPanel";
            AuthenticateButtonPanel.Size = new Size(815, 180);
            AuthenticateButtonPanel.TabIndex = 6;
            // 
            // pictureBox1
            // 
            pictureBox1.Dock = DockStyle.Top;
            pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.InitialImage = (Image)resources.GetObject("pictureBox1.InitialImage");
            pictureBox1.Location = new Point(0, 0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(815, 125);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.TabIndex = 7;
            pictureBox1.TabStop = false;
            // 
            // WelcomeLabel
            // 
            WelcomeLabel.AutoSize = true;
            WelcomeLabel.Font = new Font("Segoe UI", 16.2F, FontStyle.Regular, GraphicsUnit.Point, 0);
            WelcomeLabel.Location = new Point(19, 14);
            WelcomeLabel.Margin = new Padding(10, 0, 10, 40);
            WelcomeLabel.MaximumSize = new Size(800, 0);
            WelcomeLabel.Name = "WelcomeLabel";
            WelcomeLabel.Size = new Size(777, 76);
            WelcomeLabel.TabIndex = 9;
            WelcomeLabel.Text = "Welcome to EvdezaMail Outlook Add-in.  Access the Anti-spam actions and configuration right within Outlook.";
            WelcomeLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            panel1.AutoSize = true;
            panel1.Controls.Add(panel5);
            panel1.Controls.Add(panel4);
            panel1.Controls.Add(panel3);
            panel1.Controls.Add(panel2);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 125);
            panel1.Name = "panel1";
            panel1.Size = new Size(815, 319);
            panel1.TabIndex = 10;
            // 
            // panel2
            // 
            panel2.AutoSize = true;
            panel2.Controls.Add(WelcomeLabel);
            panel2.Dock = DockStyle.Top;
            panel2.Location = new Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(815, 130);
            panel2.TabIndex = 10;
            // 
            // panel3
            // 
            panel3.AutoSize = true;
            panel3.Controls.Add(InstructionLabel);
            panel3.Dock = DockStyle.Top;
            panel3.Location = new Point(0, 130);
            panel3.Name = "panel3";
            panel3.Size = new Size(815, 66);
            panel3.TabIndex = 11;
            // 
            // panel4
            // 
            panel4.AutoSize = true;
            panel4.Controls.Add(ConsentUrlTextBox);
            panel4.Controls.Add(CopyToClipboard);
            panel4.Dock = DockStyle.Top;
            panel4.Location = new Point(0, 196);
            panel4.Name = "panel4";
            panel4.Size = new Size(815, 43);
            panel4.TabIndex = 12;
            // 
            // panel5
            // 
            panel5.AutoSize = true;
            panel5.Controls.Add(flowLayoutPanel1);
            panel5.Dock = DockStyle.Top;
            panel5.Location = new Point(0, 239);
            panel5.Name = "panel5";
            panel5.Size = new Size(815, 60);
            panel5.TabIndex = 13;
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.AutoSize = true;
            flowLayoutPanel1.Controls.Add(OpenLinkLabel);
            flowLayoutPanel1.Controls.Add(OpenInBrowserButton);
            flowLayoutPanel1.Location = new Point(250, 3);
            flowLayoutPanel1.Margin = new Padding(3, 3, 3, 10);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new Size(324, 47);
            flowLayoutPanel1.TabIndex = 6;
            // 
            // AuthenticationForm
            // 
            AcceptButton = VerifyButton;
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            BackColor = SystemColors.Window;
            ClientSize = new Size(815, 624);
            Controls.Add(panel1);
            Controls.Add(pictureBox1);
            Controls.Add(AuthenticateButtonPanel);
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ForeColor = SystemColors.WindowText;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(2, 3, 2, 3);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AuthenticationForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "EvdezaMail Authentication";
            Load += AuthenticationForm_Load;
            AuthenticateButtonPanel.ResumeLayout(false);
            AuthenticateButtonPanel.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            panel5.ResumeLayout(false);
            panel5.PerformLayout();
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
