/*
 * Shows a modal dialog for choosing the current account's data-center region and editing HTTP
 * proxy settings. On load it localizes the labels, binds region codes to the combo box and fills
 * every field from the stored region and the add-in's shared static proxy settings. Save, whose
 * DialogResult.OK closes the dialog, stores a changed region in the profile configuration, which
 * forces a new sign-in. It then copies the fields into the shared proxy settings and writes them
 * to proxy.txt in the add-in data folder. Ticking the checkbox enables or disables the proxy
 * group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GarlaRo.Auth;

namespace AntiSpamOutlookAddin
{
    public class SettingsForm : Form
    {
        /// <summary>
        /// Disposed with the form in Dispose when it is non-null.
        /// </summary>
        private IContainer components;
        private Label DcLabel;
        private ComboBox DcComboBox;
        private GroupBox ProxyGroup;
        private CheckBox UseProxyCheck;
        private TextBox PasswordTextbox;
        private Label PasswordLabel;
        private TextBox UsernameTextbox;
        private Label UserLabel;
        private Label PortLabel;
        private TextBox HostTextbox;
        private Label HostLabel;
        private Button SaveButton;
        private Button CancelBtn;
        /// <summary>
        /// Its Maximum of 65535 bounds the port that Save stores.
        /// </summary>
        private NumericUpDown PortUpDown;

        public SettingsForm()
        {
            InitializeComponent();
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            // Set before reading TextResources so the labels follow the user's culture.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
            Text = TextResources.Settings;
            DcLabel.Text = TextResources.DataCenter;
            UseProxyCheck.Text = TextResources.UseProxy;
            ProxyGroup.Text = TextResources.ProxySettings;
            HostLabel.Text = TextResources.Host;
            PortLabel.Text = TextResources.Port;
            UserLabel.Text = TextResources.Username;
            PasswordLabel.Text = TextResources.Password;
            SaveButton.Text = TextResources.Save;
            CancelBtn.Text = TextResources.Cancel;

            // Key is the code stored in configuration and compared on save, and Value is the name
            // shown to the user.
            Dictionary<string, string> dictionaryDCS = new Dictionary<string, string> { { "US", "United States" }, { "IN", "India" }, { "EU", "Europe" }, { "CN", "China" }, { "AU", "Australia" } };
            DcComboBox.DisplayMember = "Value";
            DcComboBox.ValueMember = "Key";
            // The binding replaces the designer's Items; Key is the stored region code, Value the
            // name shown.
            DcComboBox.DataSource = new BindingSource(dictionaryDCS, null);
            // The stored region is looked up by both the Outlook profile name and the current
            // account.
            String dc = AuthConfiguration.GetDC(ProfileUtil.getProfileName(), Globals.AntispamAddIn.currentAccount);
            // With no stored region, the first bound entry stays selected.
            if (dc != null)
            {
                DcComboBox.SelectedValue = dc;
            }

            // CheckedChanged fires only when this assignment changes the value; when it stays
            // false, ProxyGroup keeps the disabled state set in InitializeComponent.
            UseProxyCheck.Checked = AntispamAddIn.proxySettings.UseProxy;
            HostTextbox.Text = AntispamAddIn.proxySettings.HttpProxyHost;
            PortUpDown.Text = AntispamAddIn.proxySettings.HttpProxyPort.ToString();
            UsernameTextbox.Text = AntispamAddIn.proxySettings.HttpProxyUserName;
            PasswordTextbox.Text = AntispamAddIn.proxySettings.HttpProxyPassword;
            // The add-in keeps the current account and per-account auth objects, and both checks
            // below read them.
            AntispamAddIn addIn = Globals.AntispamAddIn;
            // Region choice stays editable only for accounts whose SMTP server contains this host
            // fragment. The cast and the account lookup throw if the entry is missing or of
            // another type.
            if (!(((AuthenticationAPIImpl)addIn.authAPI[addIn.currentAccount]).smtpServer.Contains("smtp.evdeza.")))
            {
                DcComboBox.Enabled = false;
            }
        }

        /// <summary>
        /// Runs before DialogResult.OK closes the dialog. Proxy fields are kept and saved even when
        /// the proxy is off.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            AntispamAddIn addIn = Globals.AntispamAddIn;
            String account = addIn.currentAccount;
            // SelectedValue yields the bound Key, so dc is a code such as "EU", not the display
            // name; the as-cast gives null if nothing is selected.
            String dc = DcComboBox.SelectedValue as String;
            // Only a real, non-empty region change clears the refresh token and the sign-in flag,
            // so the user must sign in again; the ribbon is then redrawn to reflect it. With no
            // stored region, the account is on the default one.
            if (!String.IsNullOrEmpty(dc) && addIn.DataCenter(account) != dc)
            {
                AuthConfiguration.SetDC(ProfileUtil.getProfileName(), account, dc);
                addIn.authAPI[account].DeleteRefreshTokenFromFile();
                addIn.isAuth[account] = false;
                addIn.InvalidateRibbon();
            }


            // These writes change the shared static settings in memory before anything is saved to
            // disk.
            AntispamAddIn.proxySettings.UseProxy = UseProxyCheck.Checked;
            AntispamAddIn.proxySettings.HttpProxyHost = HostTextbox.Text;
            // Maximum 65535 and the default Minimum of 0 keep this cast in range.
            AntispamAddIn.proxySettings.HttpProxyPort = (int)PortUpDown.Value;
            AntispamAddIn.proxySettings.HttpProxyUserName = UsernameTextbox.Text;
            AntispamAddIn.proxySettings.HttpProxyPassword = PasswordTextbox.Text;

            // The loading side must read back exactly these keys; a bool is written as "True" or
            // "False" and a port of 8080 as "8080". Only the password goes through Encrypt.
            Dictionary<String, String> proxyproperty = new Dictionary<String, String>();
            proxyproperty["UseProxy"] = AntispamAddIn.proxySettings.UseProxy.ToString();
            proxyproperty["HttpProxyHost"] = AntispamAddIn.proxySettings.HttpProxyHost;
            proxyproperty["HttpProxyPort"] = AntispamAddIn.proxySettings.HttpProxyPort.ToString();
            proxyproperty["HttpProxyUserName"] = AntispamAddIn.proxySettings.HttpProxyUserName;
            proxyproperty["HttpProxyPassword"] = GarlaRo.Common.DataProtectionUtil.Encrypt(AntispamAddIn.proxySettings.HttpProxyPassword);
            // This does nothing if the folder already exists, and the file write needs the folder.
            Directory.CreateDirectory(addIn.addinDataDir);
            String filePath = Path.Combine(addIn.addinDataDir, "proxy.txt");
            GarlaRo.Common.PropertiesUtil.SavePropertiesToFile(proxyproperty, filePath);
        }

        /// <summary>
        /// Wired up in InitializeComponent. Disabling the group disables every control inside it,
        /// so the proxy fields can't be edited while the proxy is off.
        /// </summary>
        private void UseProxyCheck_CheckedChanged(object sender, EventArgs e)
        {
            ProxyGroup.Enabled = UseProxyCheck.Checked;
        }

        /// <summary>
        /// Frees the designer container before the base form releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The Items added here are replaced by the DataSource set on load, and
        /// ProxyGroup starts disabled. AcceptButton and CancelButton make Enter run Save and Escape
        /// close without saving.
        /// </summary>
        private void InitializeComponent()
        {
            DcLabel = new Label();
            DcComboBox = new ComboBox();
            ProxyGroup = new GroupBox();
            PortUpDown = new NumericUpDown();
            PasswordTextbox = new TextBox();
            PasswordLabel = new Label();
            UsernameTextbox = new TextBox();
            UserLabel = new Label();
            PortLabel = new Label();
            HostTextbox = new TextBox();
            HostLabel = new Label();
            UseProxyCheck = new CheckBox();
            SaveButton = new Button();
            CancelBtn = new Button();
            ProxyGroup.SuspendLayout();
            ((ISupportInitialize)PortUpDown).BeginInit();
            SuspendLayout();

            DcLabel.AutoSize = true;
            DcLabel.Location = new Point(32, 47);
            DcLabel.MaximumSize = new Size(99, 0);
            DcLabel.Name = "DcLabel";
            DcLabel.Size = new Size(88, 20);
            DcLabel.TabIndex = 0;
            DcLabel.Text = "Data Center";

            DcComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            DcComboBox.FormattingEnabled = true;
            DcComboBox.Items.AddRange(new object[] { "US", "IN", "EU", "AU", "CN" });
            DcComboBox.Location = new Point(146, 44);
            DcComboBox.Margin = new Padding(3, 4, 3, 4);
            DcComboBox.Name = "DcComboBox";
            DcComboBox.Size = new Size(119, 28);
            DcComboBox.TabIndex = 1;

            ProxyGroup.Controls.Add(PortUpDown);
            ProxyGroup.Controls.Add(PasswordTextbox);
            ProxyGroup.Controls.Add(PasswordLabel);
            ProxyGroup.Controls.Add(UsernameTextbox);
            ProxyGroup.Controls.Add(UserLabel);
            ProxyGroup.Controls.Add(PortLabel);
            ProxyGroup.Controls.Add(HostTextbox);
            ProxyGroup.Controls.Add(HostLabel);
            ProxyGroup.Enabled = false;
            ProxyGroup.Location = new Point(18, 142);
            ProxyGroup.Name = "ProxyGroup";
            ProxyGroup.Size = new Size(417, 248);
            ProxyGroup.TabIndex = 2;
            ProxyGroup.TabStop = false;
            ProxyGroup.Text = "Proxy Settings";

            PortUpDown.Location = new Point(129, 89);
            PortUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            PortUpDown.Name = "PortUpDown";
            PortUpDown.Size = new Size(102, 27);
            PortUpDown.TabIndex = 8;

            PasswordTextbox.Location = new Point(130, 193);
            PasswordTextbox.Name = "PasswordTextbox";
            PasswordTextbox.Size = new Size(217, 27);
            PasswordTextbox.TabIndex = 7;

            PasswordLabel.AutoSize = true;
            PasswordLabel.Location = new Point(27, 196);
            PasswordLabel.MaximumSize = new Size(86, 0);
            PasswordLabel.Name = "PasswordLabel";
            PasswordLabel.Size = new Size(70, 20);
            PasswordLabel.TabIndex = 6;
            PasswordLabel.Text = "Password";

            UsernameTextbox.Location = new Point(129, 142);
            UsernameTextbox.Name = "UsernameTextbox";
            UsernameTextbox.Size = new Size(217, 27);
            UsernameTextbox.TabIndex = 5;

            UserLabel.AutoSize = true;
            UserLabel.Location = new Point(27, 145);
            UserLabel.MaximumSize = new Size(86, 0);
            UserLabel.Name = "UserLabel";
            UserLabel.Size = new Size(75, 20);
            UserLabel.TabIndex = 4;
            UserLabel.Text = "Username";

            PortLabel.AutoSize = true;
            PortLabel.Location = new Point(27, 93);
            PortLabel.MaximumSize = new Size(86, 0);
            PortLabel.Name = "PortLabel";
            PortLabel.Size = new Size(35, 20);
            PortLabel.TabIndex = 2;
            PortLabel.Text = "Port";

            HostTextbox.Location = new Point(128, 43);
            HostTextbox.Name = "HostTextbox";
            HostTextbox.Size = new Size(217, 27);
            HostTextbox.TabIndex = 1;

            HostLabel.AutoSize = true;
            HostLabel.Location = new Point(27, 46);
            HostLabel.MaximumSize = new Size(86, 0);
            HostLabel.Name = "HostLabel";
            HostLabel.Size = new Size(40, 20);
            HostLabel.TabIndex = 0;
            HostLabel.Text = "Host";

            UseProxyCheck.AutoSize = true;
            UseProxyCheck.Location = new Point(36, 98);
            UseProxyCheck.Name = "UseProxyCheck";
            UseProxyCheck.Size = new Size(95, 24);
            UseProxyCheck.TabIndex = 8;
            UseProxyCheck.Text = "Use Proxy";
            UseProxyCheck.UseVisualStyleBackColor = true;
            UseProxyCheck.CheckedChanged += new EventHandler(UseProxyCheck_CheckedChanged);

            SaveButton.DialogResult = DialogResult.OK;
            SaveButton.Location = new Point(182, 409);
            SaveButton.Name = "SaveButton";
            SaveButton.Size = new Size(118, 35);
            SaveButton.TabIndex = 3;
            SaveButton.Text = "Save";
            SaveButton.UseVisualStyleBackColor = true;
            SaveButton.Click += new EventHandler(SaveButton_Click);

            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.Location = new Point(317, 409);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new Size(118, 35);
            CancelBtn.TabIndex = 4;
            CancelBtn.Text = "Cancel";
            CancelBtn.UseVisualStyleBackColor = true;

            AcceptButton = SaveButton;
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelBtn;
            ClientSize = new Size(477, 472);
            Controls.Add(UseProxyCheck);
            Controls.Add(CancelBtn);
            Controls.Add(SaveButton);
            Controls.Add(ProxyGroup);
            Controls.Add(DcComboBox);
            Controls.Add(DcLabel);
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(3, 4, 3, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SettingsForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Settings";
            Load += new EventHandler(SettingsForm_Load);
            ProxyGroup.ResumeLayout(false);
            ProxyGroup.PerformLayout();
            ((ISupportInitialize)PortUpDown).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
