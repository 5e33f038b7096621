using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using GarlaRo.Core;

namespace AntiSpamOutlookAddin
{
    /// <summary>
    /// Edits the current account's four sender lists on the server: trusted and rejected on the
    /// first tab, allowlist and blocklist on the second. Every change is followed by a reload from
    /// the server, so the grids show the server's state rather than local edits.
    /// </summary>
    public class ManageSendersForm : Form
    {
        
        /// <summary>
        /// The lists are created here but bound to the grids only in Load, after each grid's column
        /// has been set up.
        /// </summary>
        public ManageSendersForm()
        {
            context = GarlaRo.Core.UserContext.Instance;
            this.antiSpamAPI = Globals.AntispamAddIn.antiSpamAPI;
            this.trustedList = new BindingList<Email>();
            this.rejectList = new BindingList<Email>();
            this.allowList = new BindingList<Email>();
            this.blockList = new BindingList<Email>();
            InitializeComponent();
        }

        private void ManageSendersForm_Load(object sender, EventArgs e)
        {
            GarlaRo.Common.EvdezaMailLogger.WriteLog("Manager Senders form loading for " + Globals.AntispamAddIn.currentAccount);
            this.Text = TextResources.ManageSenders + " - " + Globals.AntispamAddIn.currentAccount;
            // These texts from TextResources replace the designer's fixed English text.
            tabPage1.Text = TextResources.TrustedRejectedEmails;
            tabPage2.Text = TextResources.AllowlistBlocklistEmails;

            this.labelTrustedEmails.Text = TextResources.TrustedEmails;
            this.labelRejectedEmails.Text = TextResources.RejectedEmails;
            this.labelAllowList.Text = TextResources.AllowlistEmails;
            this.labelBlocklist.Text = TextResources.BlocklistEmails;

            this.AddTrustedEmailButton.Text = TextResources.Add;
            this.AddRejectEmailButton.Text = TextResources.Add;
            this.AddAllowlistButton.Text = TextResources.Add;
            this.AddBlocklistButton.Text = TextResources.Add;

            // A failure in any of the four setups or loads shows one error and disposes the form.
            // The loads after the failing one are not attempted.
            try
            {
                //Setup for Trusted DataGridView
                SetupDataGridView(TrustedDataGridView);
                // Setup runs first, so the grid has only the emailId column when the list is
                // bound.
                TrustedDataGridView.DataSource = this.trustedList;
                this.LoadTrustedList();

                //Setup for Reject DataGriView
                SetupDataGridView(RejectDataGridView);
                RejectDataGridView.DataSource = this.rejectList;
                this.LoadRejectList();

                //Setup for Allowlist DataGridView
                SetupDataGridView(AllowlistDataGridView);
                AllowlistDataGridView.DataSource = this.allowList;
                this.LoadWhiteList();

                //Setup for Blocklist DataGridView
                SetupDataGridView(BlocklistDataGridView);
                BlocklistDataGridView.DataSource = this.blockList;
                this.LoadBlackList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(TextResources.ErrTry, TextResources.Err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                this.Dispose();
            }
        }

        /// <summary>
        /// Gives the grid one column, filled from each item's emailId property and stretched to the
        /// grid's width. Row adding is off because entries come only through the Add boxes.
        /// </summary>
        private void SetupDataGridView(DataGridView dataGridView)
        {
            // Set property to false
            dataGridView.AutoGenerateColumns = false;
            dataGridView.AllowUserToAddRows = false;

            // Clear any existing Columns
            dataGridView.Columns.Clear();

            // Create some Columns that matches our data set
            dataGridView.Columns.Add("emailId", "Email ID");

            // Create a DataPropertyName to match field from our data set
            dataGridView.Columns["emailId"].DataPropertyName = "emailId";

            // Let last column fill text box
            dataGridView.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        /// <summary>
        /// Replaces the trusted grid's rows with the server's list, and a null reply leaves the
        /// grid empty. Errors pass to the caller, which shows them.
        /// </summary>
        private void LoadTrustedList()
        {
            try
            {
                List<string> emailAddressList = antiSpamAPI.GetSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.TRUSTED_LIST);

                // Cleared only after the fetch returns, so a failed fetch leaves the old rows on
                // screen.
                this.trustedList.Clear();
                if (emailAddressList != null)
                {
                    foreach (String emailId in emailAddressList)
                    {
                        this.trustedList.Add(new Email(emailId));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as LoadTrustedList, for the allowlist.
        /// </summary>
        private void LoadWhiteList()
        {
            try
            {
                List<string> emailAddressList = antiSpamAPI.GetSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.ALLOW_LIST);

                this.allowList.Clear();
                if (emailAddressList != null)
                {
                    foreach (String emailId in emailAddressList)
                    {
                        this.allowList.Add(new Email(emailId));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as LoadTrustedList, for the blocklist.
        /// </summary>
        private void LoadBlackList()
        {
            try
            {
                List<string> emailAddressList = antiSpamAPI.GetSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.BLOCK_LIST);

                this.blockList.Clear();
                if (emailAddressList != null)
                {
                    foreach (String emailId in emailAddressList)
                    {
                        this.blockList.Add(new Email(emailId));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as LoadTrustedList, for the reject list.
        /// </summary>
        private void LoadRejectList()
        {
            try
            {
                List<string> emailAddressList = antiSpamAPI.GetSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.REJECT_LIST);

                this.rejectList.Clear();
                if (emailAddressList != null)
                {
                    foreach (String emailId in emailAddressList)
                    {
                        this.rejectList.Add(new Email(emailId));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The server's JSON reply that a failed call carries, or null when it carries none, as when
        /// the server can't be reached.
        /// </summary>
        private static JObject ServerReply(Exception ex)
        {
            // A missing inner exception and a message that is not JSON both throw here and give
            // null.
            try
            {
                return JObject.Parse(ex.InnerException.Message);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the typed address to the reject list. Only a server reply saying the data already
        /// exists gets its own message; every other failure shows the general error.
        /// </summary>
        private void AddRejectEmailButton_Click(object sender, EventArgs e)
        {
            string text = this.AddRejectEmailTextBox.Text;

            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    this.antiSpamAPI.AddSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.REJECT_LIST, text);
                    // Cleared only after the server accepts the entry, so a failed add leaves the
                    // text in the box for another try.
                    this.AddRejectEmailTextBox.Text = "";

                    this.LoadRejectList();
                }
                catch (Exception ex)
                {
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                    string message = TextResources.ErrTry;
                    JObject json = ServerReply(ex);
                    // Each step tolerates a missing node. The final test is a substring match on
                    // the server's moreInfo text.
                    if (json != null && json["data"] != null && json["data"]["moreInfo"] != null && ((string)json["data"]["moreInfo"]).Contains("Data already exists"))
                    {
                        message = TextResources.DataExists;
                    }
                    System.Windows.Forms.MessageBox.Show(message);
                }
            }
        }

        /// <summary>
        /// Same as AddRejectEmailButton_Click, for the allowlist.
        /// </summary>
        private void AddAllowlistButton_Click(object sender, EventArgs e)
        {
            string text = this.AddAllowlistTextBox.Text;

            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    this.antiSpamAPI.AddSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.ALLOW_LIST, text);
                    this.AddAllowlistTextBox.Text = "";

                    this.LoadWhiteList();
                }
                catch (Exception ex)
                {
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                    string message = TextResources.ErrTry;
                    JObject json = ServerReply(ex);
                    if (json != null && json["data"] != null && json["data"]["moreInfo"] != null && ((string)json["data"]["moreInfo"]).Contains("Data already exists"))
                    {
                        message = TextResources.DataExists;
                    }
                    System.Windows.Forms.MessageBox.Show(message);
                }
            }
        }

        /// <summary>
        /// Same as AddRejectEmailButton_Click, for the blocklist.
        /// </summary>
        private void AddBlocklistButton_Click(object sender, EventArgs e)
        {
            string text = this.AddBlocklistTextBox.Text;

            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    this.antiSpamAPI.AddSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.BLOCK_LIST, text);
                    this.AddBlocklistTextBox.Text = "";

                    this.LoadBlackList();
                }
                catch (Exception ex)
                {
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                    string message = TextResources.ErrTry;
                    JObject json = ServerReply(ex);
                    if (json != null && json["data"] != null && json["data"]["moreInfo"] != null && ((string)json["data"]["moreInfo"]).Contains("Data already exists"))
                    {
                        message = TextResources.DataExists;
                    }
                    System.Windows.Forms.MessageBox.Show(message);
                }
            }
        }

        /// <summary>
        /// Deletes every selected address from the trusted list in one call, then reloads. With
        /// nothing selected, no call is made.
        /// </summary>
        private void DeleteTrustedEmailButton_Click(object sender, EventArgs e)
        {
            List<string> deleteList = new List<string>();
            System.Windows.Forms.DataGridViewSelectedCellCollection selectedCell = TrustedDataGridView.SelectedCells;
            foreach (System.Windows.Forms.DataGridViewCell cell in selectedCell)
            {
                // The grid has a single column, so each selected cell is one address.
                deleteList.Add(cell.Value.ToString());
            }
            if (deleteList.Count > 0)
            {
                try
                {
                    this.antiSpamAPI.DeleteSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.TRUSTED_LIST, deleteList);
                    this.LoadTrustedList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Same as DeleteTrustedEmailButton_Click, for the reject list.
        /// </summary>
        private void DeleteRejectEmailButton_Click(object sender, EventArgs e)
        {
            List<string> deleteList = new List<string>();
            System.Windows.Forms.DataGridViewSelectedCellCollection selectedCell = RejectDataGridView.SelectedCells;
            foreach (System.Windows.Forms.DataGridViewCell cell in selectedCell)
            {
                deleteList.Add(cell.Value.ToString());
            }
            if (deleteList.Count > 0)
            {
                try
                {
                    this.antiSpamAPI.DeleteSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.REJECT_LIST, deleteList);
                    this.LoadRejectList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Same as DeleteTrustedEmailButton_Click, for the allowlist.
        /// </summary>
        private void DeleteAllowlistButton_Click(object sender, EventArgs e)
        {
            List<string> deleteList = new List<string>();
            DataGridViewSelectedCellCollection selectedCell = AllowlistDataGridView.SelectedCells;
            foreach (DataGridViewCell cell in selectedCell)
            {
                deleteList.Add(cell.Value.ToString());
            }
            if (deleteList.Count > 0)
            {
                try
                {
                    this.antiSpamAPI.DeleteSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.ALLOW_LIST, deleteList);
                    this.LoadWhiteList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Same as DeleteTrustedEmailButton_Click, for the blocklist.
        /// </summary>
        private void DeleteBlocklistButton_Click(object sender, EventArgs e)
        {
            List<string> deleteList = new List<string>();
            DataGridViewSelectedCellCollection selectedCell = BlocklistDataGridView.SelectedCells;
            foreach (DataGridViewCell cell in selectedCell)
            {
                deleteList.Add(cell.Value.ToString());
            }

            if (deleteList.Count > 0)
            {
                try
                {
                    this.antiSpamAPI.DeleteSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.BLOCK_LIST, deleteList);
                    this.LoadBlackList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Moves the selected trusted addresses to the reject list: one call deletes them and a
        /// second call adds them. The grids reload only after both calls succeed. If the add
        /// throws, the delete has already taken effect on the server.
        /// </summary>
        private void MoveTrustedEmailButton_Click(object sender, EventArgs e)
        {
            List<string> deleteList = new List<string>();
            DataGridViewSelectedCellCollection selectedCell = TrustedDataGridView.SelectedCells;
            foreach (DataGridViewCell cell in selectedCell)
            {
                deleteList.Add(cell.Value.ToString());
            }
            if (deleteList.Count > 0)
            {
                try
                {
                    this.antiSpamAPI.DeleteSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.TRUSTED_LIST, deleteList);
                    this.antiSpamAPI.AddSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.REJECT_LIST, deleteList);
                    this.LoadTrustedList();
                    this.LoadRejectList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Same two-step move as MoveTrustedEmailButton_Click, from the allowlist to the blocklist.
        /// </summary>
        private void MoveAllowlistButton_Click(object sender, EventArgs e)
        {
            List<string> deleteList = new List<string>();
            DataGridViewSelectedCellCollection selectedCell = AllowlistDataGridView.SelectedCells;
            foreach (DataGridViewCell cell in selectedCell)
            {
                deleteList.Add(cell.Value.ToString());
            }
            if (deleteList.Count > 0)
            {
                try
                {
                    this.antiSpamAPI.DeleteSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.ALLOW_LIST, deleteList);
                    this.antiSpamAPI.AddSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.BLOCK_LIST, deleteList);
                    this.LoadWhiteList();
                    this.LoadBlackList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }

        }

        /// <summary>
        /// Same two-step move as MoveTrustedEmailButton_Click, from the reject list to the trusted
        /// list.
        /// </summary>
        private void MoveRejectEmailButton_Click(object sender, EventArgs e)
        {
            List<string> deleteList = new List<string>();
            DataGridViewSelectedCellCollection selectedCell = RejectDataGridView.SelectedCells;
            foreach (DataGridViewCell cell in selectedCell)
            {
                deleteList.Add(cell.Value.ToString());
            }
            if (deleteList.Count > 0)
            {
                try
                {
                    this.antiSpamAPI.DeleteSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.REJECT_LIST, deleteList);
                    this.antiSpamAPI.AddSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.TRUSTED_LIST, deleteList);
                    this.LoadRejectList();
                    this.LoadTrustedList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Same two-step move as MoveTrustedEmailButton_Click, from the blocklist to the allowlist.
        /// </summary>
        private void MoveBlocklistButton_Click(object sender, EventArgs e)
        {
            List<string> deleteList = new List<string>();
            DataGridViewSelectedCellCollection selectedCell = BlocklistDataGridView.SelectedCells;
            foreach (DataGridViewCell cell in selectedCell)
            {
                deleteList.Add(cell.Value.ToString());
            }
            if (deleteList.Count > 0)
            {
                try
                {
                    this.antiSpamAPI.DeleteSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.BLOCK_LIST, deleteList);
                    this.antiSpamAPI.AddSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.ALLOW_LIST, deleteList);
                    this.LoadBlackList();
                    this.LoadWhiteList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }

        }

        private void AddTrustedEmailButton_Click(object sender, EventArgs e)
        {
            string text = this.AddTrustedEmailTextBox.Text;

            // Text made only of whitespace is refused here before any server call.
            if (!string.IsNullOrWhiteSpace(text))
            {
                try
                {
                    this.antiSpamAPI.AddSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.TRUSTED_LIST, text);
                    this.AddTrustedEmailTextBox.Text = "";

                    this.LoadTrustedList();
                }
                catch (Exception ex)
                {
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                    string message = TextResources.ErrTry;
                    JObject json = ServerReply(ex);
                    if (json != null && json["data"] != null && json["data"]["moreInfo"] != null && ((string)json["data"]["moreInfo"]).Contains("Data already exists"))
                    {
                        message = TextResources.DataExists;
                    }
                    System.Windows.Forms.MessageBox.Show(message);
                }
            }
        }

        /// <summary>
        /// Replaces the allowlist grid with the server's matches for the typed text. Blank text
        /// leaves the grid unchanged. The grid holds only matches until Cancel or another reload.
        /// </summary>
        private void SearchAllowlistButton_Click(object sender, EventArgs e)
        {
            string text = this.SearchAllowlistTextBox.Text;

            if (!string.IsNullOrWhiteSpace(text))
            {
                try
                {
                    List<string> emailAddressList = antiSpamAPI.SearchSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.ALLOW_LIST, text);

                    this.allowList.Clear();
                    if (emailAddressList != null)
                    {
                        foreach (String emailId in emailAddressList)
                        {
                            this.allowList.Add(new Email(emailId));
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }

            }
        }

        /// <summary>
        /// Clears the search box and reloads the full allowlist.
        /// </summary>
        private void CancelAllowlistButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.SearchAllowlistTextBox.Text = string.Empty;
                this.LoadWhiteList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(TextResources.ErrTry);
                GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
            }
        }

        /// <summary>
        /// Same as SearchAllowlistButton_Click, for the trusted list.
        /// </summary>
        private void SearchTrustedEmailButton_Click(object sender, EventArgs e)
        {
            string text = this.SearchTrustedEmailTextBox.Text;

            if (!string.IsNullOrWhiteSpace(text))
            {
                try
                {
                    List<string> emailAddressList = antiSpamAPI.SearchSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.TRUSTED_LIST, text);

                    this.trustedList.Clear();
                    if (emailAddressList != null)
                    {
                        foreach (String emailId in emailAddressList)
                        {
                            this.trustedList.Add(new Email(emailId));
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Clears the search box and reloads the full trusted list.
        /// </summary>
        private void CancelTrustedEmailButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.SearchTrustedEmailTextBox.Text = string.Empty;
                this.LoadTrustedList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(TextResources.ErrTry);
                GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
            }
        }

        /// <summary>
        /// Same as SearchAllowlistButton_Click, for the reject list.
        /// </summary>
        private void SearchRejectEmailButton_Click(object sender, EventArgs e)
        {
            string text = this.SearchRejectEmailTextBox.Text;

            if (!string.IsNullOrWhiteSpace(text))
            {
                try
                {
                    List<string> emailAddressList = antiSpamAPI.SearchSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.REJECT_LIST, text);

                    this.rejectList.Clear();
                    if (emailAddressList != null)
                    {
                        foreach (String emailId in emailAddressList)
                        {
                            this.rejectList.Add(new Email(emailId));
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Clears the search box and reloads the full reject list.
        /// </summary>
        private void CancelRejectEmailButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.SearchRejectEmailTextBox.Text = string.Empty;
                this.LoadRejectList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(TextResources.ErrTry);
                GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
            }
        }

        /// <summary>
        /// Same as SearchAllowlistButton_Click, for the blocklist.
        /// </summary>
        private void SearchBlocklistButton_Click(object sender, EventArgs e)
        {
            string text = this.SearchBlocklistTextBox.Text;

            if (!string.IsNullOrWhiteSpace(text))
            {
                try
                {
                    List<string> emailAddressList = antiSpamAPI.SearchSpamMarkingData(context, AntiSpamAPIImpl.SpamCategory.BLOCK_LIST, text);

                    this.blockList.Clear();
                    if (emailAddressList != null)
                    {
                        foreach (String emailId in emailAddressList)
                        {
                            this.blockList.Add(new Email(emailId));
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(TextResources.ErrTry);
                    GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Clears the search box and reloads the full blocklist.
        /// </summary>
        private void CancelBlocklistButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.SearchBlocklistTextBox.Text = string.Empty;
                this.LoadBlackList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(TextResources.ErrTry);
                GarlaRo.Common.EvdezaMailLogger.WriteException(ex);
            }
        }


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageSendersForm));
            this.TabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.CancelRejectEmailButton = new System.Windows.Forms.Button();
            this.SearchRejectEmailButton = new System.Windows.Forms.Button();
            this.SearchRejectEmailTextBox = new System.Windows.Forms.TextBox();
            this.CancelTrustedEmailButton = new System.Windows.Forms.Button();
            this.SearchTrustedEmailButton = new System.Windows.Forms.Button();
            this.SearchTrustedEmailTextBox = new System.Windows.Forms.TextBox();
            this.MoveRejectEmailButton = new System.Windows.Forms.Button();
            this.MoveTrustedEmailButton = new System.Windows.Forms.Button();
            this.AddRejectEmailButton = new System.Windows.Forms.Button();
            this.AddRejectEmailTextBox = new System.Windows.Forms.TextBox();
            this.DeleteRejectEmailButton = new System.Windows.Forms.Button();
            this.AddTrustedEmailButton = new System.Windows.Forms.Button();
            this.AddTrustedEmailTextBox = new System.Windows.Forms.TextBox();
            this.DeleteTrustedEmailButton = new System.Windows.Forms.Button();
            this.labelRejectedEmails = new System.Windows.Forms.Label();
            this.labelTrustedEmails = new System.Windows.Forms.Label();
            this.RejectDataGridView = new System.Windows.Forms.DataGridView();
            this.TrustedDataGridView = new System.Windows.Forms.DataGridView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.CancelBlocklistButton = new System.Windows.Forms.Button();
            this.SearchBlocklistButton = new System.Windows.Forms.Button();
            this.SearchBlocklistTextBox = new System.Windows.Forms.TextBox();
            this.SearchAllowlistTextBox = new System.Windows.Forms.TextBox();
            this.AddBlocklistButton = new System.Windows.Forms.Button();
            this.AddBlocklistTextBox = new System.Windows.Forms.TextBox();
            this.AddAllowlistButton = new System.Windows.Forms.Button();
            this.AddAllowlistTextBox = new System.Windows.Forms.TextBox();
            this.labelBlocklist = new System.Windows.Forms.Label();
            this.labelAllowList = new System.Windows.Forms.Label();
            this.BlocklistDataGridView = new System.Windows.Forms.DataGridView();
            this.AllowlistDataGridView = new System.Windows.Forms.DataGridView();
            this.CancelAllowlistButton = new System.Windows.Forms.Button();
            this.SearchAllowlistButton = new System.Windows.Forms.Button();
            this.MoveBlocklistButton = new System.Windows.Forms.Button();
            this.MoveAllowlistButton = new System.Windows.Forms.Button();
            this.DeleteBlocklistButton = new System.Windows.Forms.Button();
            this.DeleteAllowlistButton = new System.Windows.Forms.Button();
            this.TabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RejectDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TrustedDataGridView)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BlocklistDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AllowlistDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // TabControl
            // 
            this.TabControl.Controls.Add(this.tabPage1);
            this.TabControl.Controls.Add(this.tabPage2);
            this.TabControl.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TabControl.Location = new System.Drawing.Point(5, 12);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new System.Drawing.Size(875, 582);
            this.TabControl.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.CancelRejectEmailButton);
            this.tabPage1.Controls.Add(this.SearchRejectEmailButton);
            this.tabPage1.Controls.Add(this.SearchRejectEmailTextBox);
            this.tabPage1.Controls.Add(this.CancelTrustedEmailButton);
            this.tabPage1.Controls.Add(this.SearchTrustedEmailButton);
            this.tabPage1.Controls.Add(this.SearchTrustedEmailTextBox);
            this.tabPage1.Controls.Add(this.MoveRejectEmailButton);
            this.tabPage1.Controls.Add(this.MoveTrustedEmailButton);
            this.tabPage1.Controls.Add(this.AddRejectEmailButton);
            this.tabPage1.Controls.Add(this.AddRejectEmailTextBox);
            this.tabPage1.Controls.Add(this.DeleteRejectEmailButton);
            this.tabPage1.Controls.Add(this.AddTrustedEmailButton);
            this.tabPage1.Controls.Add(this.AddTrustedEmailTextBox);
            this.tabPage1.Controls.Add(this.DeleteTrustedEmailButton);
            this.tabPage1.Controls.Add(this.labelRejectedEmails);
            this.tabPage1.Controls.Add(this.labelTrustedEmails);
            this.tabPage1.Controls.Add(this.RejectDataGridView);
            this.tabPage1.Controls.Add(this.TrustedDataGridView);
            this.tabPage1.Location = new System.Drawing.Point(4, 29);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(867, 549);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Trusted / Rejected Emails";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // CancelRejectEmailButton
            // 
            this.CancelRejectEmailButton.Image = ((System.Drawing.Image)(AntiSpamOutlookAddin.ImageResource.cancel));
            this.CancelRejectEmailButton.Location = new System.Drawing.Point(765, 497);
            this.CancelRejectEmailButton.Name = "CancelRejectEmailButton";
            this.CancelRejectEmailButton.Size = new System.Drawing.Size(31, 30);
            this.CancelRejectEmailButton.TabIndex = 31;
            this.CancelRejectEmailButton.UseVisualStyleBackColor = true;
            this.CancelRejectEmailButton.Click += new System.EventHandler(this.CancelRejectEmailButton_Click);
            // 
            // SearchRejectEmailButton
            // 
            this.SearchRejectEmailButton.Image = global::AntiSpamOutlookAddin.ImageResource.loupe;
            this.SearchRejectEmailButton.Location = new System.Drawing.Point(730, 497);
            this.SearchRejectEmailButton.Name = "SearchRejectEmailButton";
            this.SearchRejectEmailButton.Size = new System.Drawing.Size(31, 30);
            this.SearchRejectEmailButton.TabIndex = 30;
            this.SearchRejectEmailButton.UseVisualStyleBackColor = true;
            this.SearchRejectEmailButton.Click += new System.EventHandler(this.SearchRejectEmailButton_Click);
            // 
            // SearchRejectEmailTextBox
            // 
            this.SearchRejectEmailTextBox.Location = new System.Drawing.Point(469, 498);
            this.SearchRejectEmailTextBox.Name = "SearchRejectEmailTextBox";
            this.SearchRejectEmailTextBox.Size = new System.Drawing.Size(255, 27);
            this.SearchRejectEmailTextBox.TabIndex = 29;
            // 
            // CancelTrustedEmailButton
            // 
            this.CancelTrustedEmailButton.Image = global::AntiSpamOutlookAddin.ImageResource.cancel;
            this.CancelTrustedEmailButton.Location = new System.Drawing.Point(334, 497);
            this.CancelTrustedEmailButton.Name = "CancelTrustedEmailButton";
            this.CancelTrustedEmailButton.Size = new System.Drawing.Size(31, 30);
            this.CancelTrustedEmailButton.TabIndex = 28;
            this.CancelTrustedEmailButton.UseVisualStyleBackColor = true;
            this.CancelTrustedEmailButton.Click += new System.EventHandler(this.CancelTrustedEmailButton_Click);
            // 
            // SearchTrustedEmailButton
            // 
            this.SearchTrustedEmailButton.Image = global::AntiSpamOutlookAddin.ImageResource.loupe;
            this.SearchTrustedEmailButton.Location = new System.Drawing.Point(299, 497);
            this.SearchTrustedEmailButton.Name = "SearchTrustedEmailButton";
            this.SearchTrustedEmailButton.Size = new System.Drawing.Size(31, 30);
            this.SearchTrustedEmailButton.TabIndex = 27;
            this.SearchTrustedEmailButton.UseVisualStyleBackColor = true;
            this.SearchTrustedEmailButton.Click += new System.EventHandler(this.SearchTrustedEmailButton_Click);
            // 
            // SearchTrustedEmailTextBox
            // 
            this.SearchTrustedEmailTextBox.Location = new System.Drawing.Point(38, 498);
            this.SearchTrustedEmailTextBox.Name = "SearchTrustedEmailTextBox";
            this.SearchTrustedEmailTextBox.Size = new System.Drawing.Size(255, 27);
            this.SearchTrustedEmailTextBox.TabIndex = 26;
            // 
            // MoveRejectEmailButton
            // 
            this.MoveRejectEmailButton.Image = global::AntiSpamOutlookAddin.ImageResource.left_arrow;
            this.MoveRejectEmailButton.Location = new System.Drawing.Point(517, 119);
            this.MoveRejectEmailButton.Name = "MoveRejectEmailButton";
            this.MoveRejectEmailButton.Size = new System.Drawing.Size(42, 38);
            this.MoveRejectEmailButton.TabIndex = 21;
            this.MoveRejectEmailButton.UseVisualStyleBackColor = true;
            this.MoveRejectEmailButton.Click += new System.EventHandler(this.MoveRejectEmailButton_Click);
            // 
            // MoveTrustedEmailButton
            // 
            this.MoveTrustedEmailButton.Image = ((System.Drawing.Image)(resources.GetObject("MoveTrustedEmailButton.Image")));
            this.MoveTrustedEmailButton.Location = new System.Drawing.Point(86, 119);
            this.MoveTrustedEmailButton.Name = "MoveTrustedEmailButton";
            this.MoveTrustedEmailButton.Size = new System.Drawing.Size(42, 38);
            this.MoveTrustedEmailButton.TabIndex = 20;
            this.MoveTrustedEmailButton.UseVisualStyleBackColor = true;
            this.MoveTrustedEmailButton.Click += new System.EventHandler(this.MoveTrustedEmailButton_Click);
            // 
            // AddRejectEmailButton
            // 
            this.AddRejectEmailButton.Location = new System.Drawing.Point(741, 65);
            this.AddRejectEmailButton.Name = "AddRejectEmailButton";
            this.AddRejectEmailButton.Size = new System.Drawing.Size(53, 31);
            this.AddRejectEmailButton.TabIndex = 19;
            this.AddRejectEmailButton.Text = "Add";
            this.AddRejectEmailButton.UseVisualStyleBackColor = true;
            this.AddRejectEmailButton.Click += new System.EventHandler(this.AddRejectEmailButton_Click);
            // 
            // AddRejectEmailTextBox
            // 
            this.AddRejectEmailTextBox.Location = new System.Drawing.Point(469, 67);
            this.AddRejectEmailTextBox.Name = "AddRejectEmailTextBox";
            this.AddRejectEmailTextBox.Size = new System.Drawing.Size(266, 27);
            this.AddRejectEmailTextBox.TabIndex = 18;
            // 
            // DeleteRejectEmailButton
            // 
            this.DeleteRejectEmailButton.Image = ((System.Drawing.Image)(resources.GetObject("DeleteRejectEmailButton.Image")));
            this.DeleteRejectEmailButton.Location = new System.Drawing.Point(469, 119);
            this.DeleteRejectEmailButton.Name = "DeleteRejectEmailButton";
            this.DeleteRejectEmailButton.Size = new System.Drawing.Size(42, 38);
            this.DeleteRejectEmailButton.TabIndex = 17;
            this.DeleteRejectEmailButton.UseVisualStyleBackColor = true;
            this.DeleteRejectEmailButton.Click += new System.EventHandler(this.DeleteRejectEmailButton_Click);
            // 
            // AddTrustedEmailButton
            // 
            this.AddTrustedEmailButton.Location = new System.Drawing.Point(310, 65);
            this.AddTrustedEmailButton.Name = "AddTrustedEmailButton";
            this.AddTrustedEmailButton.Size = new System.Drawing.Size(53, 31);
            this.AddTrustedEmailButton.TabIndex = 16;
            this.AddTrustedEmailButton.Text = "Add";
            this.AddTrustedEmailButton.UseVisualStyleBackColor = true;
            this.AddTrustedEmailButton.Click += new System.EventHandler(this.AddTrustedEmailButton_Click);
            // 
            // AddTrustedEmailTextBox
            // 
            this.AddTrustedEmailTextBox.Location = new System.Drawing.Point(38, 67);
            this.AddTrustedEmailTextBox.Name = "AddTrustedEmailTextBox";
            this.AddTrustedEmailTextBox.Size = new System.Drawing.Size(266, 27);
            this.AddTrustedEmailTextBox.TabIndex = 15;
            // 
            // DeleteTrustedEmailButton
            // 
            this.DeleteTrustedEmailButton.Image = ((System.Drawing.Image)(resources.GetObject("DeleteTrustedEmailButton.Image")));
            this.DeleteTrustedEmailButton.Location = new System.Drawing.Point(38, 119);
            this.DeleteTrustedEmailButton.Name = "DeleteTrustedEmailButton";
            this.DeleteTrustedEmailButton.Size = new System.Drawing.Size(42, 38);
            this.DeleteTrustedEmailButton.TabIndex = 14;
            this.DeleteTrustedEmailButton.UseVisualStyleBackColor = true;
            this.DeleteTrustedEmailButton.Click += new System.EventHandler(this.DeleteTrustedEmailButton_Click);
            // 
            // labelRejectedEmails
            // 
            this.labelRejectedEmails.AutoSize = true;
            this.labelRejectedEmails.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRejectedEmails.Location = new System.Drawing.Point(464, 24);
            this.labelRejectedEmails.Name = "labelRejectedEmails";
            this.labelRejectedEmails.Size = new System.Drawing.Size(151, 25);
            this.labelRejectedEmails.TabIndex = 13;
            this.labelRejectedEmails.Text = "Rejected Emails";
            // 
            // labelTrustedEmails
            // 
            this.labelTrustedEmails.AutoSize = true;
            this.labelTrustedEmails.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTrustedEmails.Location = new System.Drawing.Point(33, 24);
            this.labelTrustedEmails.Name = "labelTrustedEmails";
            this.labelTrustedEmails.Size = new System.Drawing.Size(142, 25);
            this.labelTrustedEmails.TabIndex = 12;
            this.labelTrustedEmails.Text = "Trusted Emails";
            // 
            // RejectDataGridView
            // 
            this.RejectDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.RejectDataGridView.ColumnHeadersVisible = false;
            this.RejectDataGridView.Location = new System.Drawing.Point(469, 165);
            this.RejectDataGridView.Name = "RejectDataGridView";
            this.RejectDataGridView.RowHeadersVisible = false;
            this.RejectDataGridView.RowHeadersWidth = 51;
            this.RejectDataGridView.RowTemplate.Height = 32;
            this.RejectDataGridView.RowTemplate.ReadOnly = true;
            this.RejectDataGridView.Size = new System.Drawing.Size(325, 319);
            this.RejectDataGridView.TabIndex = 11;
            // 
            // TrustedDataGridView
            // 
            this.TrustedDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.TrustedDataGridView.ColumnHeadersVisible = false;
            this.TrustedDataGridView.Location = new System.Drawing.Point(38, 165);
            this.TrustedDataGridView.Name = "TrustedDataGridView";
            this.TrustedDataGridView.RowHeadersVisible = false;
            this.TrustedDataGridView.RowHeadersWidth = 51;
            this.TrustedDataGridView.RowTemplate.Height = 32;
            this.TrustedDataGridView.RowTemplate.ReadOnly = true;
            this.TrustedDataGridView.Size = new System.Drawing.Size(325, 319);
            this.TrustedDataGridView.TabIndex = 10;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.CancelBlocklistButton);
            this.tabPage2.Controls.Add(this.SearchBlocklistButton);
            this.tabPage2.Controls.Add(this.SearchBlocklistTextBox);
            this.tabPage2.Controls.Add(this.SearchAllowlistTextBox);
            this.tabPage2.Controls.Add(this.AddBlocklistButton);
            this.tabPage2.Controls.Add(this.AddBlocklistTextBox);
            this.tabPage2.Controls.Add(this.AddAllowlistButton);
            this.tabPage2.Controls.Add(this.AddAllowlistTextBox);
            this.tabPage2.Controls.Add(this.labelBlocklist);
            this.tabPage2.Controls.Add(this.labelAllowList);
            this.tabPage2.Controls.Add(this.BlocklistDataGridView);
            this.tabPage2.Controls.Add(this.AllowlistDataGridView);
            this.tabPage2.Controls.Add(this.CancelAllowlistButton);
            this.tabPage2.Controls.Add(this.SearchAllowlistButton);
            this.tabPage2.Controls.Add(this.MoveBlocklistButton);
            this.tabPage2.Controls.Add(this.MoveAllowlistButton);
            this.tabPage2.Controls.Add(this.DeleteBlocklistButton);
            this.tabPage2.Controls.Add(this.DeleteAllowlistButton);
            this.tabPage2.Location = new System.Drawing.Point(4, 29);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(867, 549);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Allowlist / Blocklist Emails";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // CancelBlocklistButton
            // 
            this.CancelBlocklistButton.Image = global::AntiSpamOutlookAddin.ImageResource.cancel;
            this.CancelBlocklistButton.Location = new System.Drawing.Point(765, 497);
            this.CancelBlocklistButton.Name = "CancelBlocklistButton";
            this.CancelBlocklistButton.Size = new System.Drawing.Size(31, 30);
            this.CancelBlocklistButton.TabIndex = 28;
            this.CancelBlocklistButton.UseVisualStyleBackColor = true;
            this.CancelBlocklistButton.Click += new System.EventHandler(this.CancelBlocklistButton_Click);
            // 
            // SearchBlocklistButton
            // 
            this.SearchBlocklistButton.Image = global::AntiSpamOutlookAddin.ImageResource.loupe;
            this.SearchBlocklistButton.Location = new System.Drawing.Point(730, 497);
            this.SearchBlocklistButton.Name = "SearchBlocklistButton";
            this.SearchBlocklistButton.Size = new System.Drawing.Size(31, 30);
            this.SearchBlocklistButton.TabIndex = 27;
            this.SearchBlocklistButton.UseVisualStyleBackColor = true;
            this.SearchBlocklistButton.Click += new System.EventHandler(this.SearchBlocklistButton_Click);
            // 
            // SearchBlocklistTextBox
            // 
            this.SearchBlocklistTextBox.Location = new System.Drawing.Point(469, 498);
            this.SearchBlocklistTextBox.Name = "SearchBlocklistTextBox";
            this.SearchBlocklistTextBox.Size = new System.Drawing.Size(255, 27);
            this.SearchBlocklistTextBox.TabIndex = 26;
            // 
            // SearchAllowlistTextBox
            // 
            this.SearchAllowlistTextBox.Location = new System.Drawing.Point(38, 498);
            this.SearchAllowlistTextBox.Name = "SearchAllowlistTextBox";
            this.SearchAllowlistTextBox.Size = new System.Drawing.Size(255, 27);
            this.SearchAllowlistTextBox.TabIndex = 23;
            // 
            // AddBlocklistButton
            // 
            this.AddBlocklistButton.Location = new System.Drawing.Point(741, 65);
            this.AddBlocklistButton.Name = "AddBlocklistButton";
            this.AddBlocklistButton.Size = new System.Drawing.Size(53, 31);
            this.AddBlocklistButton.TabIndex = 19;
            this.AddBlocklistButton.Text = "Add";
            this.AddBlocklistButton.UseVisualStyleBackColor = true;
            this.AddBlocklistButton.Click += new System.EventHandler(this.AddBlocklistButton_Click);
            // 
            // AddBlocklistTextBox
            // 
            this.AddBlocklistTextBox.Location = new System.Drawing.Point(469, 67);
            this.AddBlocklistTextBox.Name = "AddBlocklistTextBox";
            this.AddBlocklistTextBox.Size = new System.Drawing.Size(266, 27);
            this.AddBlocklistTextBox.TabIndex = 18;
            // 
            // AddAllowlistButton
            // 
            this.AddAllowlistButton.Location = new System.Drawing.Point(310, 65);
            this.AddAllowlistButton.Name = "AddAllowlistButton";
            this.AddAllowlistButton.Size = new System.Drawing.Size(53, 31);
            this.AddAllowlistButton.TabIndex = 16;
            this.AddAllowlistButton.Text = "Add";
            this.AddAllowlistButton.UseVisualStyleBackColor = true;
            this.AddAllowlistButton.Click += new System.EventHandler(this.AddAllowlistButton_Click);
            // 
            // AddAllowlistTextBox
            // 
            this.AddAllowlistTextBox.Location = new System.Drawing.Point(38, 67);
            this.AddAllowlistTextBox.Name = "AddAllowlistTextBox";
            this.AddAllowlistTextBox.Size = new System.Drawing.Size(266, 27);
            this.AddAllowlistTextBox.TabIndex = 15;
            // 
            // labelBlocklist
            // 
            this.labelBlocklist.AutoSize = true;
            this.labelBlocklist.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBlocklist.Location = new System.Drawing.Point(464, 24);
            this.labelBlocklist.Name = "labelBlocklist";
            this.labelBlocklist.Size = new System.Drawing.Size(146, 25);
            this.labelBlocklist.TabIndex = 13;
            this.labelBlocklist.Text = "Blocklist Emails";
            // 
            // labelAllowList
            // 
            this.labelAllowList.AutoSize = true;
            this.labelAllowList.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAllowList.Location = new System.Drawing.Point(33, 24);
            this.labelAllowList.Name = "labelAllowList";
            this.labelAllowList.Size = new System.Drawing.Size(145, 25);
            this.labelAllowList.TabIndex = 12;
            this.labelAllowList.Text = "Allowlist Emails";
            // 
            // BlocklistDataGridView
            // 
            this.BlocklistDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.BlocklistDataGridView.ColumnHeadersVisible = false;
            this.BlocklistDataGridView.Location = new System.Drawing.Point(469, 165);
            this.BlocklistDataGridView.Name = "BlocklistDataGridView";
            this.BlocklistDataGridView.RowHeadersVisible = false;
            this.BlocklistDataGridView.RowHeadersWidth = 51;
            this.BlocklistDataGridView.RowTemplate.Height = 32;
            this.BlocklistDataGridView.RowTemplate.ReadOnly = true;
            this.BlocklistDataGridView.Size = new System.Drawing.Size(325, 319);
            this.BlocklistDataGridView.TabIndex = 11;
            // 
            // AllowlistDataGridView
            // 
            this.AllowlistDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.AllowlistDataGridView.ColumnHeadersVisible = false;
            this.AllowlistDataGridView.Location = new System.Drawing.Point(38, 165);
            this.AllowlistDataGridView.Name = "AllowlistDataGridView";
            this.AllowlistDataGridView.RowHeadersVisible = false;
            this.AllowlistDataGridView.RowHeadersWidth = 51;
            this.AllowlistDataGridView.RowTemplate.Height = 32;
            this.AllowlistDataGridView.RowTemplate.ReadOnly = true;
            this.AllowlistDataGridView.Size = new System.Drawing.Size(325, 319);
            this.AllowlistDataGridView.TabIndex = 10;
            // 
            // CancelAllowlistButton
            // 
            this.CancelAllowlistButton.Image = global::AntiSpamOutlookAddin.ImageResource.cancel;
            this.CancelAllowlistButton.Location = new System.Drawing.Point(334, 497);
            this.CancelAllowlistButton.Name = "CancelAllowlistButton";
            this.CancelAllowlistButton.Size = new System.Drawing.Size(31, 30);
            this.CancelAllowlistButton.TabIndex = 25;
            this.CancelAllowlistButton.UseVisualStyleBackColor = true;
            this.CancelAllowlistButton.Click += new System.EventHandler(this.CancelAllowlistButton_Click);
            // 
            // SearchAllowlistButton
            // 
            this.SearchAllowlistButton.Image = global::AntiSpamOutlookAddin.ImageResource.loupe;
            this.SearchAllowlistButton.Location = new System.Drawing.Point(299, 497);
            this.SearchAllowlistButton.Name = "SearchAllowlistButton";
            this.SearchAllowlistButton.Size = new System.Drawing.Size(31, 30);
            this.SearchAllowlistButton.TabIndex = 24;
            this.SearchAllowlistButton.UseVisualStyleBackColor = true;
            this.SearchAllowlistButton.Click += new System.EventHandler(this.SearchAllowlistButton_Click);
            // 
            // MoveBlocklistButton
            // 
            this.MoveBlocklistButton.Image = global::AntiSpamOutlookAddin.ImageResource.left_arrow;
            this.MoveBlocklistButton.Location = new System.Drawing.Point(517, 119);
            this.MoveBlocklistButton.Name = "MoveBlocklistButton";
            this.MoveBlocklistButton.Size = new System.Drawing.Size(42, 38);
            this.MoveBlocklistButton.TabIndex = 21;
            this.MoveBlocklistButton.UseVisualStyleBackColor = true;
            this.MoveBlocklistButton.Click += new System.EventHandler(this.MoveBlocklistButton_Click);
            // 
            // MoveAllowlistButton
            // 
            this.MoveAllowlistButton.Image = ((System.Drawing.Image)(resources.GetObject("MoveAllowlistButton.Image")));
            this.MoveAllowlistButton.Location = new System.Drawing.Point(86, 119);
            this.MoveAllowlistButton.Name = "MoveAllowlistButton";
            this.MoveAllowlistButton.Size = new System.Drawing.Size(42, 38);
            this.MoveAllowlistButton.TabIndex = 20;
            this.MoveAllowlistButton.UseVisualStyleBackColor = true;
            this.MoveAllowlistButton.Click += new System.EventHandler(this.MoveAllowlistButton_Click);
            // 
            // DeleteBlocklistButton
            // 
            this.DeleteBlocklistButton.Image = ((System.Drawing.Image)(resources.GetObject("DeleteBlocklistButton.Image")));
            this.DeleteBlocklistButton.Location = new System.Drawing.Point(469, 119);
            this.DeleteBlocklistButton.Name = "DeleteBlocklistButton";
            this.DeleteBlocklistButton.Size = new System.Drawing.Size(42, 38);
            this.DeleteBlocklistButton.TabIndex = 17;
            this.DeleteBlocklistButton.UseVisualStyleBackColor = true;
            this.DeleteBlocklistButton.Click += new System.EventHandler(this.DeleteBlocklistButton_Click);
            // 
            // DeleteAllowlistButton
            // 
            this.DeleteAllowlistButton.Image = ((System.Drawing.Image)(resources.GetObject("DeleteAllowlistButton.Image")));
            this.DeleteAllowlistButton.Location = new System.Drawing.Point(38, 119);
            this.DeleteAllowlistButton.Name = "DeleteAllowlistButton";
            this.DeleteAllowlistButton.Size = new System.Drawing.Size(42, 38);
            this.DeleteAllowlistButton.TabIndex = 14;
            this.DeleteAllowlistButton.UseVisualStyleBackColor = true;
            this.DeleteAllowlistButton.Click += new System.EventHandler(this.DeleteAllowlistButton_Click);
            // 
            // ManageSendersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(880, 595);
            this.Controls.Add(this.TabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageSendersForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Manage Senders";
            this.Load += new System.EventHandler(this.ManageSendersForm_Load);
            this.TabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RejectDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TrustedDataGridView)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BlocklistDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AllowlistDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// The same UserContext instance goes to every server call from this form.
        /// </summary>
        private UserContext context;
        private IAntiSpamAPI antiSpamAPI;

        private System.Windows.Forms.TabControl TabControl;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Button AddRejectEmailButton;
        private System.Windows.Forms.TextBox AddRejectEmailTextBox;
        private System.Windows.Forms.Button DeleteRejectEmailButton;
        private System.Windows.Forms.Button AddTrustedEmailButton;
        private System.Windows.Forms.TextBox AddTrustedEmailTextBox;
        private System.Windows.Forms.Button DeleteTrustedEmailButton;
        private System.Windows.Forms.Label labelRejectedEmails;
        private System.Windows.Forms.Label labelTrustedEmails;
        private System.Windows.Forms.DataGridView RejectDataGridView;
        private System.Windows.Forms.DataGridView TrustedDataGridView;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button AddBlocklistButton;
        private System.Windows.Forms.TextBox AddBlocklistTextBox;
        private System.Windows.Forms.Button DeleteBlocklistButton;
        private System.Windows.Forms.Button AddAllowlistButton;
        private System.Windows.Forms.TextBox AddAllowlistTextBox;
        private System.Windows.Forms.Button DeleteAllowlistButton;
        private System.Windows.Forms.Label labelBlocklist;
        private System.Windows.Forms.Label labelAllowList;
        private System.Windows.Forms.DataGridView BlocklistDataGridView;
        private System.Windows.Forms.DataGridView AllowlistDataGridView;
        private System.Windows.Forms.Button MoveAllowlistButton;
        private System.Windows.Forms.Button MoveBlocklistButton;
        private System.Windows.Forms.Button MoveRejectEmailButton;
        private System.Windows.Forms.Button MoveTrustedEmailButton;
        private System.Windows.Forms.Button CancelAllowlistButton;
        private System.Windows.Forms.Button SearchAllowlistButton;
        private System.Windows.Forms.TextBox SearchAllowlistTextBox;
        private System.Windows.Forms.Button CancelRejectEmailButton;
        private System.Windows.Forms.Button SearchRejectEmailButton;
        private System.Windows.Forms.TextBox SearchRejectEmailTextBox;
        private System.Windows.Forms.Button CancelTrustedEmailButton;
        private System.Windows.Forms.Button SearchTrustedEmailButton;
        private System.Windows.Forms.TextBox SearchTrustedEmailTextBox;
        private System.Windows.Forms.Button CancelBlocklistButton;
        private System.Windows.Forms.Button SearchBlocklistButton;
        private System.Windows.Forms.TextBox SearchBlocklistTextBox;

        /// <summary>
        /// Held as binding lists so that each Clear and Add notifies the bound grid, which redraws
        /// without being bound again.
        /// </summary>
        private IBindingList trustedList = null;
        private IBindingList rejectList = null;
        private IBindingList allowList = null;
        private IBindingList blockList = null;
    }
}
