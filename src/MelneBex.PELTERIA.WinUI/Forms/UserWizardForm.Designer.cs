namespace MelneBex.PELTERIA.WinUI.Forms
{
    partial class UserWizardForm
    {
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserWizardForm));
			this.pnlAddDatabase = new System.Windows.Forms.Panel();
			this.lblActDbName = new System.Windows.Forms.Label();
			this.btnAddDatabase = new System.Windows.Forms.Button();
			this.tbDatabase = new System.Windows.Forms.TextBox();
			this.lbActDatabases = new System.Windows.Forms.ListBox();
			this.tbAdminPassword = new System.Windows.Forms.TextBox();
			this.lblAdminPassword = new System.Windows.Forms.Label();
			this.tbDBAdmin = new System.Windows.Forms.TextBox();
			this.lblDBAdmin = new System.Windows.Forms.Label();
			this.lblDBName = new System.Windows.Forms.Label();
			this.llblAdminInfoHelp = new System.Windows.Forms.LinkLabel();
			this.btnTestActLogin = new System.Windows.Forms.Button();
			this.pnlPELTERIAAccount = new System.Windows.Forms.Panel();
			this.cbUseEncryption = new System.Windows.Forms.CheckBox();
			this.tbOtherServerUrl = new System.Windows.Forms.TextBox();
			this.lblOtherServerUrl = new System.Windows.Forms.Label();
			this.btnTestPelteriaLogin = new System.Windows.Forms.Button();
			this.btnAdvancedMobile = new System.Windows.Forms.Button();
			this.pbTestPelteriaLogin = new System.Windows.Forms.PictureBox();
			this.cmbSelectServer = new System.Windows.Forms.ComboBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUserName = new System.Windows.Forms.Label();
			this.llblRegister = new System.Windows.Forms.LinkLabel();
			this.lblSelectServer = new System.Windows.Forms.Label();
			this.btnProxy = new System.Windows.Forms.Button();
			this.llblRetrievePassword = new System.Windows.Forms.LinkLabel();
			this.cbUseProfile = new System.Windows.Forms.CheckBox();
			this.lblSelectProfile = new System.Windows.Forms.Label();
			this.btnCreateProfile = new System.Windows.Forms.Button();
			this.cmbProfile = new System.Windows.Forms.ComboBox();
			this.tbPELTERIAPassword = new System.Windows.Forms.TextBox();
			this.tbPELTERIAUserName = new System.Windows.Forms.TextBox();
			this.pnlDBAccount = new System.Windows.Forms.Panel();
			this.llDailyAlerts = new System.Windows.Forms.LinkLabel();
			this.cbEnableDailyAlerts = new System.Windows.Forms.CheckBox();
			this.cbDeleteFromAct = new System.Windows.Forms.CheckBox();
			this.lblUsers = new System.Windows.Forms.Label();
			this.lbUsers = new System.Windows.Forms.ListBox();
			this.cbSecondaryContacts = new System.Windows.Forms.CheckBox();
			this.cbPrivateContacts = new System.Windows.Forms.CheckBox();
			this.tbDBPassword = new System.Windows.Forms.TextBox();
			this.tbDBUserName = new System.Windows.Forms.TextBox();
			this.lblDBPassword = new System.Windows.Forms.Label();
			this.lblDBUserName = new System.Windows.Forms.Label();
			this.pbTestActLogin = new System.Windows.Forms.PictureBox();
			this.pnlContacts = new System.Windows.Forms.Panel();
			this.llblSearchGroups = new System.Windows.Forms.LinkLabel();
			this.llblChangeGroup = new System.Windows.Forms.LinkLabel();
			this.tbGroupForNewContacts = new System.Windows.Forms.TextBox();
			this.gbContacts = new System.Windows.Forms.GroupBox();
			this.lblMaxContactsNumber = new System.Windows.Forms.Label();
			this.tstvGroups = new MelneBex.ControlLib.TriStateTreeView();
			this.rbSyncContactsInGroups = new System.Windows.Forms.RadioButton();
			this.rbSyncAllContacts = new System.Windows.Forms.RadioButton();
			this.lblNewContactsGroup = new System.Windows.Forms.Label();
			this.btnAdvanced = new System.Windows.Forms.Button();
			this.pnlActivities = new System.Windows.Forms.Panel();
			this.cbSelectAll = new System.Windows.Forms.CheckBox();
			this.btnAdvancedCalendar = new System.Windows.Forms.Button();
			this.cbSyncClearedActivities = new System.Windows.Forms.CheckBox();
			this.clbActivities = new System.Windows.Forms.CheckedListBox();
			this.lblSyncActivities = new System.Windows.Forms.Label();
			this.lblScheduled = new System.Windows.Forms.Label();
			this.cmbEnding = new System.Windows.Forms.ComboBox();
			this.cmbStarting = new System.Windows.Forms.ComboBox();
			this.cmbScheduled = new System.Windows.Forms.ComboBox();
			this.lblEnding = new System.Windows.Forms.Label();
			this.lblStarting = new System.Windows.Forms.Label();
			this.lblActivityTypes = new System.Windows.Forms.Label();
			this.cbSyncActivities = new System.Windows.Forms.CheckBox();
			this.pnlNotesHistory = new System.Windows.Forms.Panel();
			this.cmbNumberNToSync = new System.Windows.Forms.ComboBox();
			this.lblMostRecentNotes = new System.Windows.Forms.Label();
			this.clbNHistories = new System.Windows.Forms.CheckedListBox();
			this.lblSyncNH = new System.Windows.Forms.Label();
			this.cmbNumberHToSync = new System.Windows.Forms.ComboBox();
			this.lblNHTypesToSync = new System.Windows.Forms.Label();
			this.lblNHNumberToSync = new System.Windows.Forms.Label();
			this.cbSyncNH = new System.Windows.Forms.CheckBox();
			this.rbCustom = new System.Windows.Forms.RadioButton();
			this.lblCustom = new System.Windows.Forms.Label();
			this.lblDefault = new System.Windows.Forms.Label();
			this.rbDefault = new System.Windows.Forms.RadioButton();
			this.pnlOpportunities = new System.Windows.Forms.Panel();
			this.cbSelectAllProcesses = new System.Windows.Forms.CheckBox();
			this.clbProcesses = new System.Windows.Forms.CheckedListBox();
			this.btnAdvancedOpportunity = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.clbOppsStatus = new System.Windows.Forms.CheckedListBox();
			this.lblProcess = new System.Windows.Forms.Label();
			this.lblFilterOpps = new System.Windows.Forms.Label();
			this.cbSyncOpportunities = new System.Windows.Forms.CheckBox();
			this.pnlFieldMapping = new System.Windows.Forms.Panel();
			this.gbFieldMappingSummary = new System.Windows.Forms.GroupBox();
			this.cbQSales = new System.Windows.Forms.CheckBox();
			this.llblChangeFieldMap = new System.Windows.Forms.LinkLabel();
			this.lblMappedFields = new System.Windows.Forms.Label();
			this.lbMappedFields = new System.Windows.Forms.ListBox();
			this.tbFieldMap = new System.Windows.Forms.TextBox();
			this.pnlOppFieldMapping = new System.Windows.Forms.Panel();
			this.gbOppFieldMappingSummary = new System.Windows.Forms.GroupBox();
			this.llblChangeOppFieldMapping = new System.Windows.Forms.LinkLabel();
			this.tbOppMappedFields = new System.Windows.Forms.TextBox();
			this.lbOppMappedFields = new System.Windows.Forms.ListBox();
			this.lblOppFieldMapping = new System.Windows.Forms.Label();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.pnlAddDatabase.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbTestActLogin)).BeginInit();
			this.pnlPELTERIAAccount.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbTestPelteriaLogin)).BeginInit();
			this.pnlDBAccount.SuspendLayout();
			this.pnlContacts.SuspendLayout();
			this.gbContacts.SuspendLayout();
			this.pnlActivities.SuspendLayout();
			this.pnlNotesHistory.SuspendLayout();
			this.pnlOpportunities.SuspendLayout();
			this.pnlFieldMapping.SuspendLayout();
			this.gbFieldMappingSummary.SuspendLayout();
			this.pnlOppFieldMapping.SuspendLayout();
			this.gbOppFieldMappingSummary.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblWizardStepName
			// 
			this.lblWizardStepName.Size = new System.Drawing.Size(570, 18);
			// 
			// btnBack
			// 
			this.btnBack.Location = new System.Drawing.Point(296, 11);
			// 
			// pnlButtons
			// 
			this.pnlButtons.Location = new System.Drawing.Point(0, 383);
			this.pnlButtons.Size = new System.Drawing.Size(570, 43);
			// 
			// btnOKNext
			// 
			this.btnOKNext.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnOKNext.Location = new System.Drawing.Point(384, 11);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(472, 11);
			// 
			// pnlAddDatabase
			// 
			this.pnlAddDatabase.Controls.Add(this.llblAdminInfoHelp);
			this.pnlAddDatabase.Controls.Add(this.btnAddDatabase);
			this.pnlAddDatabase.Controls.Add(this.tbAdminPassword);
			this.pnlAddDatabase.Controls.Add(this.lblAdminPassword);
			this.pnlAddDatabase.Controls.Add(this.tbDBAdmin);
			this.pnlAddDatabase.Controls.Add(this.lblDBAdmin);
			this.pnlAddDatabase.Controls.Add(this.tbDatabase);
			this.pnlAddDatabase.Controls.Add(this.lblActDbName);
			this.pnlAddDatabase.Controls.Add(this.lblDBName);
			this.pnlAddDatabase.Controls.Add(this.lbActDatabases);
			this.pnlAddDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlAddDatabase.Location = new System.Drawing.Point(0, 0);
			this.pnlAddDatabase.Name = "pnlAddDatabase";
			this.pnlAddDatabase.Size = new System.Drawing.Size(570, 426);
			this.pnlAddDatabase.TabIndex = 3;
			// 
			// lblActDbName
			// 
			this.lblActDbName.AutoSize = true;
			this.lblActDbName.Location = new System.Drawing.Point(236, 58);
			this.lblActDbName.Name = "lblActDbName";
			this.lblActDbName.Size = new System.Drawing.Size(123, 13);
			this.lblActDbName.TabIndex = 13;
			this.lblActDbName.Text = "Selected Act! database:";
			// 
			// btnAddDatabase
			// 
			this.btnAddDatabase.Location = new System.Drawing.Point(472, 81);
			this.btnAddDatabase.Name = "btnAddDatabase";
			this.btnAddDatabase.Size = new System.Drawing.Size(75, 23);
			this.btnAddDatabase.TabIndex = 19;
			this.btnAddDatabase.Text = "B&rowse...";
			this.btnAddDatabase.UseVisualStyleBackColor = true;
			// 
			// tbDatabase
			// 
			this.tbDatabase.Location = new System.Drawing.Point(236, 82);
			this.tbDatabase.Name = "tbDatabase";
			this.tbDatabase.ReadOnly = true;
			this.tbDatabase.Size = new System.Drawing.Size(221, 21);
			this.tbDatabase.TabIndex = 14;
			// 
			// lbActDatabases
			// 
			this.lbActDatabases.FormattingEnabled = true;
			this.lbActDatabases.Location = new System.Drawing.Point(24, 82);
			this.lbActDatabases.Name = "lbActDatabases";
			this.lbActDatabases.Size = new System.Drawing.Size(194, 160);
			this.lbActDatabases.TabIndex = 10;
			this.lbActDatabases.SelectedValueChanged += new System.EventHandler(this.OnDatabase_SelectedValueChanged);
			// 
			// tbAdminPassword
			// 
			this.tbAdminPassword.Location = new System.Drawing.Point(236, 221);
			this.tbAdminPassword.Name = "tbAdminPassword";
			this.tbAdminPassword.PasswordChar = '*';
			this.tbAdminPassword.Size = new System.Drawing.Size(221, 21);
			this.tbAdminPassword.TabIndex = 18;
			this.tbAdminPassword.TextChanged += new System.EventHandler(this.OnDBPassword_TextChanged);
			// 
			// lblAdminPassword
			// 
			this.lblAdminPassword.AutoSize = true;
			this.lblAdminPassword.Location = new System.Drawing.Point(236, 198);
			this.lblAdminPassword.Name = "lblAdminPassword";
			this.lblAdminPassword.Size = new System.Drawing.Size(248, 13);
			this.lblAdminPassword.TabIndex = 17;
			this.lblAdminPassword.Text = "Act! admin password (only if you have password):";
			// 
			// tbDBAdmin
			// 
			this.tbDBAdmin.Location = new System.Drawing.Point(236, 153);
			this.tbDBAdmin.Name = "tbDBAdmin";
			this.tbDBAdmin.Size = new System.Drawing.Size(221, 21);
			this.tbDBAdmin.TabIndex = 16;
			this.tbDBAdmin.TextChanged += new System.EventHandler(this.OnDBUserName_TextChanged);
			// 
			// lblDBAdmin
			// 
			this.lblDBAdmin.AutoSize = true;
			this.lblDBAdmin.Location = new System.Drawing.Point(236, 128);
			this.lblDBAdmin.Name = "lblDBAdmin";
			this.lblDBAdmin.Size = new System.Drawing.Size(97, 13);
			this.lblDBAdmin.TabIndex = 15;
			this.lblDBAdmin.Text = "Act! administrator:";
			// 
			// lblDBName
			// 
			this.lblDBName.AutoSize = true;
			this.lblDBName.Location = new System.Drawing.Point(24, 58);
			this.lblDBName.Name = "lblDBName";
			this.lblDBName.Size = new System.Drawing.Size(92, 13);
			this.lblDBName.TabIndex = 12;
			this.lblDBName.Text = "Act! database(s):";
			// 
			// llblAdminInfoHelp
			// 
			this.llblAdminInfoHelp.AutoSize = true;
			this.llblAdminInfoHelp.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.llblAdminInfoHelp.Location = new System.Drawing.Point(233, 253);
			this.llblAdminInfoHelp.Name = "llblAdminInfoHelp";
			this.llblAdminInfoHelp.Size = new System.Drawing.Size(212, 13);
			this.llblAdminInfoHelp.TabIndex = 20;
			this.llblAdminInfoHelp.TabStop = true;
			this.llblAdminInfoHelp.Text = "Forgot your Act! username and password?";
			this.llblAdminInfoHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnAdminInfoHelp_LinkClicked);
			// 
			// btnTestActLogin
			// 
			this.btnTestActLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnTestActLogin.Location = new System.Drawing.Point(472, 152);
			this.btnTestActLogin.Name = "btnTestActLogin";
			this.btnTestActLogin.Size = new System.Drawing.Size(75, 23);
			this.btnTestActLogin.TabIndex = 11;
			this.btnTestActLogin.Text = "&Test Login";
			// 
			// pnlPELTERIAAccount
			// 
			this.pnlPELTERIAAccount.Controls.Add(this.cbUseEncryption);
			this.pnlPELTERIAAccount.Controls.Add(this.tbOtherServerUrl);
			this.pnlPELTERIAAccount.Controls.Add(this.lblOtherServerUrl);
			this.pnlPELTERIAAccount.Controls.Add(this.cmbSelectServer);
			this.pnlPELTERIAAccount.Controls.Add(this.lblSelectServer);
			this.pnlPELTERIAAccount.Controls.Add(this.btnAdvancedMobile);
			this.pnlPELTERIAAccount.Controls.Add(this.llblRegister);
			this.pnlPELTERIAAccount.Controls.Add(this.btnProxy);
			this.pnlPELTERIAAccount.Controls.Add(this.llblRetrievePassword);
			this.pnlPELTERIAAccount.Controls.Add(this.pbTestPelteriaLogin);
			this.pnlPELTERIAAccount.Controls.Add(this.btnTestPelteriaLogin);
			this.pnlPELTERIAAccount.Controls.Add(this.cbUseProfile);
			this.pnlPELTERIAAccount.Controls.Add(this.lblSelectProfile);
			this.pnlPELTERIAAccount.Controls.Add(this.btnCreateProfile);
			this.pnlPELTERIAAccount.Controls.Add(this.cmbProfile);
			this.pnlPELTERIAAccount.Controls.Add(this.tbPELTERIAPassword);
			this.pnlPELTERIAAccount.Controls.Add(this.tbPELTERIAUserName);
			this.pnlPELTERIAAccount.Controls.Add(this.lblPassword);
			this.pnlPELTERIAAccount.Controls.Add(this.lblUserName);
			this.pnlPELTERIAAccount.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPELTERIAAccount.Location = new System.Drawing.Point(0, 0);
			this.pnlPELTERIAAccount.Name = "pnlPELTERIAAccount";
			this.pnlPELTERIAAccount.Size = new System.Drawing.Size(570, 426);
			this.pnlPELTERIAAccount.TabIndex = 4;
			// 
			// cbUseEncryption
			// 
			this.cbUseEncryption.AutoSize = true;
			this.cbUseEncryption.Checked = true;
			this.cbUseEncryption.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbUseEncryption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbUseEncryption.Location = new System.Drawing.Point(105, 275);
			this.cbUseEncryption.Name = "cbUseEncryption";
			this.cbUseEncryption.Size = new System.Drawing.Size(235, 18);
			this.cbUseEncryption.TabIndex = 20;
			this.cbUseEncryption.Text = "Use encrypted connection (recommended)";
			this.cbUseEncryption.UseVisualStyleBackColor = true;
			this.cbUseEncryption.Visible = false;
			this.cbUseEncryption.CheckedChanged += new System.EventHandler(this.OnUseEncryption_CheckedChanged);
			// 
			// tbOtherServerUrl
			// 
			this.tbOtherServerUrl.Location = new System.Drawing.Point(105, 242);
			this.tbOtherServerUrl.Name = "tbOtherServerUrl";
			this.tbOtherServerUrl.Size = new System.Drawing.Size(248, 21);
			this.tbOtherServerUrl.TabIndex = 19;
			this.tbOtherServerUrl.Visible = false;
			// 
			// lblOtherServerUrl
			// 
			this.lblOtherServerUrl.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblOtherServerUrl.Location = new System.Drawing.Point(105, 223);
			this.lblOtherServerUrl.Name = "lblOtherServerUrl";
			this.lblOtherServerUrl.Size = new System.Drawing.Size(248, 16);
			this.lblOtherServerUrl.TabIndex = 18;
			this.lblOtherServerUrl.Text = "Server URL:";
			this.lblOtherServerUrl.Visible = false;
			// 
			// btnTestPelteriaLogin
			// 
			this.btnTestPelteriaLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnTestPelteriaLogin.Location = new System.Drawing.Point(371, 188);
			this.btnTestPelteriaLogin.Name = "btnTestPelteriaLogin";
			this.btnTestPelteriaLogin.Size = new System.Drawing.Size(75, 23);
			this.btnTestPelteriaLogin.TabIndex = 8;
			this.btnTestPelteriaLogin.Text = "&Test Login";
			// 
			// btnAdvancedMobile
			// 
			this.btnAdvancedMobile.Location = new System.Drawing.Point(371, 188);
			this.btnAdvancedMobile.Name = "btnAdvancedMobile";
			this.btnAdvancedMobile.Size = new System.Drawing.Size(75, 23);
			this.btnAdvancedMobile.TabIndex = 14;
			this.btnAdvancedMobile.Text = "Advanced...";
			this.btnAdvancedMobile.UseVisualStyleBackColor = true;
			// 
			// pbTestPelteriaLogin
			// 
			this.pbTestPelteriaLogin.Location = new System.Drawing.Point(458, 140);
			this.pbTestPelteriaLogin.Name = "pbTestPelteriaLogin";
			this.pbTestPelteriaLogin.Size = new System.Drawing.Size(16, 16);
			this.pbTestPelteriaLogin.TabIndex = 9;
			this.pbTestPelteriaLogin.TabStop = false;
			// 
			// cmbSelectServer
			// 
			this.cmbSelectServer.Enabled = false;
			this.cmbSelectServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmbSelectServer.FormattingEnabled = true;
			this.cmbSelectServer.Location = new System.Drawing.Point(105, 190);
			this.cmbSelectServer.Name = "cmbSelectServer";
			this.cmbSelectServer.Size = new System.Drawing.Size(248, 21);
			this.cmbSelectServer.TabIndex = 16;
			this.cmbSelectServer.Visible = false;
			this.cmbSelectServer.SelectedIndexChanged += new System.EventHandler(this.OnSelectServer_SelectedIndexChanged);
			// 
			// lblPassword
			// 
			this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblPassword.Location = new System.Drawing.Point(105, 119);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(248, 18);
			this.lblPassword.TabIndex = 1;
			this.lblPassword.Text = "MelneBex - Classic password:";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblUserName
			// 
			this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblUserName.Location = new System.Drawing.Point(105, 69);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(322, 18);
			this.lblUserName.TabIndex = 0;
			this.lblUserName.Text = "MelneBex - Classic user name (e-mail address):";
			this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// llblRegister
			// 
			this.llblRegister.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llblRegister.Location = new System.Drawing.Point(370, 86);
			this.llblRegister.Name = "llblRegister";
			this.llblRegister.Size = new System.Drawing.Size(174, 22);
			this.llblRegister.TabIndex = 2;
			this.llblRegister.TabStop = true;
			this.llblRegister.Text = "Not registered yet?";
			this.llblRegister.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.llblRegister.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnRegister_LinkClicked);
			// 
			// lblSelectServer
			// 
			this.lblSelectServer.Enabled = false;
			this.lblSelectServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSelectServer.Location = new System.Drawing.Point(105, 172);
			this.lblSelectServer.Name = "lblSelectServer";
			this.lblSelectServer.Size = new System.Drawing.Size(251, 19);
			this.lblSelectServer.TabIndex = 15;
			this.lblSelectServer.Text = "Select syncing server:";
			this.lblSelectServer.Visible = false;
			// 
			// btnProxy
			// 
			this.btnProxy.Location = new System.Drawing.Point(371, 243);
			this.btnProxy.Name = "btnProxy";
			this.btnProxy.Size = new System.Drawing.Size(75, 23);
			this.btnProxy.TabIndex = 11;
			this.btnProxy.Text = "Proxy...";
			this.btnProxy.UseVisualStyleBackColor = true;
			// 
			// llblRetrievePassword
			// 
			this.llblRetrievePassword.AutoSize = true;
			this.llblRetrievePassword.Location = new System.Drawing.Point(369, 142);
			this.llblRetrievePassword.Name = "llblRetrievePassword";
			this.llblRetrievePassword.Size = new System.Drawing.Size(97, 13);
			this.llblRetrievePassword.TabIndex = 10;
			this.llblRetrievePassword.TabStop = true;
			this.llblRetrievePassword.Text = "Retrieve password";
			this.llblRetrievePassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnRetrievePassword_LinkClicked);
			// 
			// cbUseProfile
			// 
			this.cbUseProfile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbUseProfile.Location = new System.Drawing.Point(64, 304);
			this.cbUseProfile.Name = "cbUseProfile";
			this.cbUseProfile.Size = new System.Drawing.Size(216, 24);
			this.cbUseProfile.TabIndex = 7;
			this.cbUseProfile.Text = "Use profile";
			this.cbUseProfile.CheckedChanged += new System.EventHandler(this.OnUseProfile_CheckedChanged);
			// 
			// lblSelectProfile
			// 
			this.lblSelectProfile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSelectProfile.Location = new System.Drawing.Point(113, 321);
			this.lblSelectProfile.Name = "lblSelectProfile";
			this.lblSelectProfile.Size = new System.Drawing.Size(178, 18);
			this.lblSelectProfile.TabIndex = 2;
			this.lblSelectProfile.Text = "Select user profile:";
			this.lblSelectProfile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnCreateProfile
			// 
			this.btnCreateProfile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCreateProfile.Location = new System.Drawing.Point(369, 302);
			this.btnCreateProfile.Name = "btnCreateProfile";
			this.btnCreateProfile.Size = new System.Drawing.Size(75, 23);
			this.btnCreateProfile.TabIndex = 6;
			this.btnCreateProfile.Text = "C&reate...";
			// 
			// cmbProfile
			// 
			this.cmbProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbProfile.Location = new System.Drawing.Point(122, 306);
			this.cmbProfile.Name = "cmbProfile";
			this.cmbProfile.Size = new System.Drawing.Size(234, 21);
			this.cmbProfile.TabIndex = 5;
			this.cmbProfile.SelectedIndexChanged += new System.EventHandler(this.OnProfile_SelectedIndexChanged);
			// 
			// tbPELTERIAPassword
			// 
			this.tbPELTERIAPassword.Location = new System.Drawing.Point(105, 138);
			this.tbPELTERIAPassword.Name = "tbPELTERIAPassword";
			this.tbPELTERIAPassword.PasswordChar = '*';
			this.tbPELTERIAPassword.Size = new System.Drawing.Size(248, 21);
			this.tbPELTERIAPassword.TabIndex = 4;
			this.tbPELTERIAPassword.TextChanged += new System.EventHandler(this.OnPELTERIAPassword_TextChanged);
			// 
			// tbPELTERIAUserName
			// 
			this.tbPELTERIAUserName.Location = new System.Drawing.Point(105, 87);
			this.tbPELTERIAUserName.Name = "tbPELTERIAUserName";
			this.tbPELTERIAUserName.Size = new System.Drawing.Size(248, 21);
			this.tbPELTERIAUserName.TabIndex = 3;
			this.tbPELTERIAUserName.TextChanged += new System.EventHandler(this.OnPELTERIAUserName_TextChanged);
			// 
			// pnlDBAccount
			// 
			this.pnlDBAccount.Controls.Add(this.llDailyAlerts);
			this.pnlDBAccount.Controls.Add(this.cbEnableDailyAlerts);
			this.pnlDBAccount.Controls.Add(this.cbDeleteFromAct);
			this.pnlDBAccount.Controls.Add(this.lblUsers);
			this.pnlDBAccount.Controls.Add(this.lbUsers);
			this.pnlDBAccount.Controls.Add(this.cbSecondaryContacts);
			this.pnlDBAccount.Controls.Add(this.cbPrivateContacts);
			this.pnlDBAccount.Controls.Add(this.tbDBPassword);
			this.pnlDBAccount.Controls.Add(this.tbDBUserName);
			this.pnlDBAccount.Controls.Add(this.lblDBPassword);
			this.pnlDBAccount.Controls.Add(this.lblDBUserName);
			this.pnlDBAccount.Controls.Add(this.pbTestActLogin);
			this.pnlDBAccount.Controls.Add(this.btnTestActLogin);
			this.pnlDBAccount.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlDBAccount.Location = new System.Drawing.Point(0, 0);
			this.pnlDBAccount.Name = "pnlDBAccount";
			this.pnlDBAccount.Size = new System.Drawing.Size(570, 426);
			this.pnlDBAccount.TabIndex = 6;
			// 
			// llDailyAlerts
			// 
			this.llDailyAlerts.AutoSize = true;
			this.llDailyAlerts.Location = new System.Drawing.Point(24, 275);
			this.llDailyAlerts.Name = "llDailyAlerts";
			this.llDailyAlerts.Size = new System.Drawing.Size(191, 13);
			this.llDailyAlerts.TabIndex = 18;
			this.llDailyAlerts.TabStop = true;
			this.llDailyAlerts.Text = "Click to add email address for emails...";
			this.llDailyAlerts.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llDailyAlerts_LinkClicked);
			// 
			// cbEnableDailyAlerts
			// 
			this.cbEnableDailyAlerts.AutoSize = true;
			this.cbEnableDailyAlerts.Location = new System.Drawing.Point(24, 250);
			this.cbEnableDailyAlerts.Name = "cbEnableDailyAlerts";
			this.cbEnableDailyAlerts.Size = new System.Drawing.Size(190, 17);
			this.cbEnableDailyAlerts.TabIndex = 17;
			this.cbEnableDailyAlerts.Text = "Enable daily summary notifications";
			this.cbEnableDailyAlerts.UseVisualStyleBackColor = true;
			// 
			// cbDeleteFromAct
			// 
			this.cbDeleteFromAct.Location = new System.Drawing.Point(236, 247);
			this.cbDeleteFromAct.Name = "cbDeleteFromAct";
			this.cbDeleteFromAct.Size = new System.Drawing.Size(277, 23);
			this.cbDeleteFromAct.TabIndex = 16;
			this.cbDeleteFromAct.Text = "When deleting from handheld, DELETE from Act!";
			this.cbDeleteFromAct.UseVisualStyleBackColor = true;
			this.cbDeleteFromAct.CheckedChanged += new System.EventHandler(this.DeleteFromAct_CheckedChanged);
			// 
			// lblUsers
			// 
			this.lblUsers.Location = new System.Drawing.Point(24, 58);
			this.lblUsers.Name = "lblUsers";
			this.lblUsers.Size = new System.Drawing.Size(72, 18);
			this.lblUsers.TabIndex = 15;
			this.lblUsers.Text = "Act! user(s):";
			// 
			// lbUsers
			// 
			this.lbUsers.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lbUsers.FormattingEnabled = true;
			this.lbUsers.Location = new System.Drawing.Point(24, 82);
			this.lbUsers.Name = "lbUsers";
			this.lbUsers.Size = new System.Drawing.Size(194, 160);
			this.lbUsers.TabIndex = 13;
			this.lbUsers.SelectedValueChanged += new System.EventHandler(this.OnUsers_SelectedValueChanged);
			// 
			// cbSecondaryContacts
			// 
			this.cbSecondaryContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSecondaryContacts.Location = new System.Drawing.Point(237, 275);
			this.cbSecondaryContacts.Name = "cbSecondaryContacts";
			this.cbSecondaryContacts.Size = new System.Drawing.Size(251, 24);
			this.cbSecondaryContacts.TabIndex = 10;
			this.cbSecondaryContacts.Text = "Sync secondary contacts";
			// 
			// cbPrivateContacts
			// 
			this.cbPrivateContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbPrivateContacts.Location = new System.Drawing.Point(236, 218);
			this.cbPrivateContacts.Name = "cbPrivateContacts";
			this.cbPrivateContacts.Size = new System.Drawing.Size(251, 24);
			this.cbPrivateContacts.TabIndex = 8;
			this.cbPrivateContacts.Text = "Sync private data";
			// 
			// tbDBPassword
			// 
			this.tbDBPassword.Location = new System.Drawing.Point(236, 153);
			this.tbDBPassword.Name = "tbDBPassword";
			this.tbDBPassword.PasswordChar = '*';
			this.tbDBPassword.Size = new System.Drawing.Size(221, 21);
			this.tbDBPassword.TabIndex = 5;
			this.tbDBPassword.TextChanged += new System.EventHandler(this.OnDBPassword_TextChanged);
			// 
			// tbDBUserName
			// 
			this.tbDBUserName.Location = new System.Drawing.Point(236, 82);
			this.tbDBUserName.Name = "tbDBUserName";
			this.tbDBUserName.ReadOnly = true;
			this.tbDBUserName.Size = new System.Drawing.Size(221, 21);
			this.tbDBUserName.TabIndex = 4;
			this.tbDBUserName.TextChanged += new System.EventHandler(this.OnDBUserName_TextChanged);
			// 
			// lblDBPassword
			// 
			this.lblDBPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDBPassword.Location = new System.Drawing.Point(236, 128);
			this.lblDBPassword.Name = "lblDBPassword";
			this.lblDBPassword.Size = new System.Drawing.Size(224, 18);
			this.lblDBPassword.TabIndex = 2;
			this.lblDBPassword.Text = "Act! user password:";
			this.lblDBPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblDBUserName
			// 
			this.lblDBUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDBUserName.Location = new System.Drawing.Point(236, 58);
			this.lblDBUserName.Name = "lblDBUserName";
			this.lblDBUserName.Size = new System.Drawing.Size(200, 18);
			this.lblDBUserName.TabIndex = 1;
			this.lblDBUserName.Text = "Act! user name:";
			this.lblDBUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pbTestActLogin
			// 
			this.pbTestActLogin.Location = new System.Drawing.Point(551, 155);
			this.pbTestActLogin.Name = "pbTestActLogin";
			this.pbTestActLogin.Size = new System.Drawing.Size(16, 16);
			this.pbTestActLogin.TabIndex = 12;
			this.pbTestActLogin.TabStop = false;
			// 
			// pnlContacts
			// 
			this.pnlContacts.Controls.Add(this.llblSearchGroups);
			this.pnlContacts.Controls.Add(this.llblChangeGroup);
			this.pnlContacts.Controls.Add(this.tbGroupForNewContacts);
			this.pnlContacts.Controls.Add(this.gbContacts);
			this.pnlContacts.Controls.Add(this.lblNewContactsGroup);
			this.pnlContacts.Controls.Add(this.btnAdvanced);
			this.pnlContacts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContacts.Location = new System.Drawing.Point(0, 0);
			this.pnlContacts.Name = "pnlContacts";
			this.pnlContacts.Size = new System.Drawing.Size(570, 426);
			this.pnlContacts.TabIndex = 5;
			// 
			// llblSearchGroups
			// 
			this.llblSearchGroups.AutoSize = true;
			this.llblSearchGroups.Location = new System.Drawing.Point(464, 87);
			this.llblSearchGroups.Name = "llblSearchGroups";
			this.llblSearchGroups.Size = new System.Drawing.Size(88, 13);
			this.llblSearchGroups.TabIndex = 39;
			this.llblSearchGroups.TabStop = true;
			this.llblSearchGroups.Text = "Search groups...";
			this.llblSearchGroups.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnSearchGroups_LinkClicked);
			// 
			// llblChangeGroup
			// 
			this.llblChangeGroup.AutoSize = true;
			this.llblChangeGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llblChangeGroup.Location = new System.Drawing.Point(469, 267);
			this.llblChangeGroup.Name = "llblChangeGroup";
			this.llblChangeGroup.Size = new System.Drawing.Size(87, 13);
			this.llblChangeGroup.TabIndex = 6;
			this.llblChangeGroup.TabStop = true;
			this.llblChangeGroup.Text = "Change group...";
			this.llblChangeGroup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.llblChangeGroup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeGroup_LinkClicked);
			// 
			// tbGroupForNewContacts
			// 
			this.tbGroupForNewContacts.Location = new System.Drawing.Point(116, 264);
			this.tbGroupForNewContacts.Name = "tbGroupForNewContacts";
			this.tbGroupForNewContacts.ReadOnly = true;
			this.tbGroupForNewContacts.Size = new System.Drawing.Size(336, 21);
			this.tbGroupForNewContacts.TabIndex = 5;
			this.tbGroupForNewContacts.TextChanged += new System.EventHandler(this.OnGroupForNewContacts_TextChanged);
			// 
			// gbContacts
			// 
			this.gbContacts.Controls.Add(this.lblMaxContactsNumber);
			this.gbContacts.Controls.Add(this.tstvGroups);
			this.gbContacts.Controls.Add(this.rbSyncContactsInGroups);
			this.gbContacts.Controls.Add(this.rbSyncAllContacts);
			this.gbContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbContacts.Location = new System.Drawing.Point(116, 8);
			this.gbContacts.Name = "gbContacts";
			this.gbContacts.Size = new System.Drawing.Size(336, 237);
			this.gbContacts.TabIndex = 0;
			this.gbContacts.TabStop = false;
			this.gbContacts.Text = "Define filter criteria for contacts";
			// 
			// lblMaxContactsNumber
			// 
			this.lblMaxContactsNumber.Location = new System.Drawing.Point(28, 37);
			this.lblMaxContactsNumber.Name = "lblMaxContactsNumber";
			this.lblMaxContactsNumber.Size = new System.Drawing.Size(283, 17);
			this.lblMaxContactsNumber.TabIndex = 39;
			this.lblMaxContactsNumber.Text = "(Database must have less than xxxx contacts )";
			// 
			// tstvGroups
			// 
			this.tstvGroups.ImageIndex = 1;
			this.tstvGroups.Location = new System.Drawing.Point(31, 75);
			this.tstvGroups.Name = "tstvGroups";
			this.tstvGroups.SelectedImageIndex = 1;
			this.tstvGroups.Size = new System.Drawing.Size(280, 152);
			this.tstvGroups.TabIndex = 3;
			this.tstvGroups.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnGroupsBeforeCheck);
			this.tstvGroups.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.OnGroupsAfterCheck);
			// 
			// rbSyncContactsInGroups
			// 
			this.rbSyncContactsInGroups.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSyncContactsInGroups.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rbSyncContactsInGroups.Location = new System.Drawing.Point(15, 47);
			this.rbSyncContactsInGroups.Name = "rbSyncContactsInGroups";
			this.rbSyncContactsInGroups.Size = new System.Drawing.Size(296, 24);
			this.rbSyncContactsInGroups.TabIndex = 2;
			this.rbSyncContactsInGroups.Text = "Synchronize contacts in groups";
			this.rbSyncContactsInGroups.CheckedChanged += new System.EventHandler(this.OnSyncAllContacts_CheckedChanged);
			// 
			// rbSyncAllContacts
			// 
			this.rbSyncAllContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSyncAllContacts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rbSyncAllContacts.Location = new System.Drawing.Point(16, 16);
			this.rbSyncAllContacts.Name = "rbSyncAllContacts";
			this.rbSyncAllContacts.Size = new System.Drawing.Size(296, 24);
			this.rbSyncAllContacts.TabIndex = 1;
			this.rbSyncAllContacts.Text = "Synchronize all available contacts";
			this.rbSyncAllContacts.CheckedChanged += new System.EventHandler(this.OnSyncAllContacts_CheckedChanged);
			// 
			// lblNewContactsGroup
			// 
			this.lblNewContactsGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNewContactsGroup.Location = new System.Drawing.Point(116, 248);
			this.lblNewContactsGroup.Name = "lblNewContactsGroup";
			this.lblNewContactsGroup.Size = new System.Drawing.Size(316, 18);
			this.lblNewContactsGroup.TabIndex = 4;
			this.lblNewContactsGroup.Text = "Add contacts created on handheld to:";
			this.lblNewContactsGroup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnAdvanced
			// 
			this.btnAdvanced.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdvanced.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnAdvanced.Location = new System.Drawing.Point(464, 222);
			this.btnAdvanced.Name = "btnAdvanced";
			this.btnAdvanced.Size = new System.Drawing.Size(88, 23);
			this.btnAdvanced.TabIndex = 38;
			this.btnAdvanced.Text = "&Advanced...";
			// 
			// pnlActivities
			// 
			this.pnlActivities.Controls.Add(this.cbSelectAll);
			this.pnlActivities.Controls.Add(this.btnAdvancedCalendar);
			this.pnlActivities.Controls.Add(this.cbSyncClearedActivities);
			this.pnlActivities.Controls.Add(this.clbActivities);
			this.pnlActivities.Controls.Add(this.lblSyncActivities);
			this.pnlActivities.Controls.Add(this.lblScheduled);
			this.pnlActivities.Controls.Add(this.cmbEnding);
			this.pnlActivities.Controls.Add(this.cmbStarting);
			this.pnlActivities.Controls.Add(this.cmbScheduled);
			this.pnlActivities.Controls.Add(this.lblEnding);
			this.pnlActivities.Controls.Add(this.lblStarting);
			this.pnlActivities.Controls.Add(this.lblActivityTypes);
			this.pnlActivities.Controls.Add(this.cbSyncActivities);
			this.pnlActivities.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlActivities.Location = new System.Drawing.Point(0, 0);
			this.pnlActivities.Name = "pnlActivities";
			this.pnlActivities.Size = new System.Drawing.Size(570, 426);
			this.pnlActivities.TabIndex = 7;
			// 
			// cbSelectAll
			// 
			this.cbSelectAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSelectAll.Location = new System.Drawing.Point(216, 269);
			this.cbSelectAll.Name = "cbSelectAll";
			this.cbSelectAll.Size = new System.Drawing.Size(191, 17);
			this.cbSelectAll.TabIndex = 44;
			this.cbSelectAll.Text = "Select all";
			this.cbSelectAll.UseVisualStyleBackColor = true;
			this.cbSelectAll.CheckedChanged += new System.EventHandler(this.OnSelectAll_CheckedChanged);
			// 
			// btnAdvancedCalendar
			// 
			this.btnAdvancedCalendar.Location = new System.Drawing.Point(438, 168);
			this.btnAdvancedCalendar.Name = "btnAdvancedCalendar";
			this.btnAdvancedCalendar.Size = new System.Drawing.Size(75, 23);
			this.btnAdvancedCalendar.TabIndex = 43;
			this.btnAdvancedCalendar.Text = "&Advanced...";
			this.btnAdvancedCalendar.UseVisualStyleBackColor = true;
			// 
			// cbSyncClearedActivities
			// 
			this.cbSyncClearedActivities.AutoSize = true;
			this.cbSyncClearedActivities.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSyncClearedActivities.Location = new System.Drawing.Point(216, 288);
			this.cbSyncClearedActivities.Name = "cbSyncClearedActivities";
			this.cbSyncClearedActivities.Size = new System.Drawing.Size(191, 18);
			this.cbSyncClearedActivities.TabIndex = 42;
			this.cbSyncClearedActivities.Text = "Send previously cleared activities";
			this.cbSyncClearedActivities.UseVisualStyleBackColor = true;
			// 
			// clbActivities
			// 
			this.clbActivities.CheckOnClick = true;
			this.clbActivities.Location = new System.Drawing.Point(216, 168);
			this.clbActivities.Name = "clbActivities";
			this.clbActivities.Size = new System.Drawing.Size(216, 100);
			this.clbActivities.TabIndex = 41;
			// 
			// lblSyncActivities
			// 
			this.lblSyncActivities.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSyncActivities.Location = new System.Drawing.Point(144, 48);
			this.lblSyncActivities.Name = "lblSyncActivities";
			this.lblSyncActivities.Size = new System.Drawing.Size(402, 18);
			this.lblSyncActivities.TabIndex = 40;
			this.lblSyncActivities.Text = "Define filter criteria for syncing activities to your handheld device.";
			this.lblSyncActivities.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblScheduled
			// 
			this.lblScheduled.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblScheduled.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblScheduled.Location = new System.Drawing.Point(116, 72);
			this.lblScheduled.Name = "lblScheduled";
			this.lblScheduled.Size = new System.Drawing.Size(84, 18);
			this.lblScheduled.TabIndex = 39;
			this.lblScheduled.Text = "Scheduled:";
			this.lblScheduled.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbEnding
			// 
			this.cmbEnding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbEnding.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cmbEnding.ItemHeight = 13;
			this.cmbEnding.Location = new System.Drawing.Point(216, 135);
			this.cmbEnding.Name = "cmbEnding";
			this.cmbEnding.Size = new System.Drawing.Size(216, 21);
			this.cmbEnding.TabIndex = 37;
			// 
			// cmbStarting
			// 
			this.cmbStarting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbStarting.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cmbStarting.ItemHeight = 13;
			this.cmbStarting.Location = new System.Drawing.Point(216, 103);
			this.cmbStarting.Name = "cmbStarting";
			this.cmbStarting.Size = new System.Drawing.Size(216, 21);
			this.cmbStarting.TabIndex = 36;
			// 
			// cmbScheduled
			// 
			this.cmbScheduled.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbScheduled.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cmbScheduled.ItemHeight = 13;
			this.cmbScheduled.Location = new System.Drawing.Point(216, 71);
			this.cmbScheduled.Name = "cmbScheduled";
			this.cmbScheduled.Size = new System.Drawing.Size(216, 21);
			this.cmbScheduled.TabIndex = 35;
			// 
			// lblEnding
			// 
			this.lblEnding.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblEnding.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblEnding.Location = new System.Drawing.Point(119, 136);
			this.lblEnding.Name = "lblEnding";
			this.lblEnding.Size = new System.Drawing.Size(81, 18);
			this.lblEnding.TabIndex = 34;
			this.lblEnding.Text = "Ending:";
			this.lblEnding.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblStarting
			// 
			this.lblStarting.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblStarting.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblStarting.Location = new System.Drawing.Point(123, 104);
			this.lblStarting.Name = "lblStarting";
			this.lblStarting.Size = new System.Drawing.Size(77, 18);
			this.lblStarting.TabIndex = 33;
			this.lblStarting.Text = "Starting:";
			this.lblStarting.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblActivityTypes
			// 
			this.lblActivityTypes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblActivityTypes.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblActivityTypes.Location = new System.Drawing.Point(136, 168);
			this.lblActivityTypes.Name = "lblActivityTypes";
			this.lblActivityTypes.Size = new System.Drawing.Size(64, 18);
			this.lblActivityTypes.TabIndex = 31;
			this.lblActivityTypes.Text = "Types:";
			this.lblActivityTypes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbSyncActivities
			// 
			this.cbSyncActivities.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSyncActivities.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbSyncActivities.Location = new System.Drawing.Point(132, 24);
			this.cbSyncActivities.Name = "cbSyncActivities";
			this.cbSyncActivities.Size = new System.Drawing.Size(296, 24);
			this.cbSyncActivities.TabIndex = 12;
			this.cbSyncActivities.Text = "Synchronize activities";
			// 
			// pnlNotesHistory
			// 
			this.pnlNotesHistory.Controls.Add(this.cmbNumberNToSync);
			this.pnlNotesHistory.Controls.Add(this.lblMostRecentNotes);
			this.pnlNotesHistory.Controls.Add(this.clbNHistories);
			this.pnlNotesHistory.Controls.Add(this.lblSyncNH);
			this.pnlNotesHistory.Controls.Add(this.cmbNumberHToSync);
			this.pnlNotesHistory.Controls.Add(this.lblNHTypesToSync);
			this.pnlNotesHistory.Controls.Add(this.lblNHNumberToSync);
			this.pnlNotesHistory.Controls.Add(this.cbSyncNH);
			this.pnlNotesHistory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlNotesHistory.Location = new System.Drawing.Point(0, 0);
			this.pnlNotesHistory.Name = "pnlNotesHistory";
			this.pnlNotesHistory.Size = new System.Drawing.Size(570, 426);
			this.pnlNotesHistory.TabIndex = 8;
			// 
			// cmbNumberNToSync
			// 
			this.cmbNumberNToSync.Location = new System.Drawing.Point(213, 91);
			this.cmbNumberNToSync.Name = "cmbNumberNToSync";
			this.cmbNumberNToSync.Size = new System.Drawing.Size(215, 21);
			this.cmbNumberNToSync.TabIndex = 15;
			this.cmbNumberNToSync.SelectedIndexChanged += new System.EventHandler(this.cmbNumberNToSync_SelectedIndexChanged);
			// 
			// lblMostRecentNotes
			// 
			this.lblMostRecentNotes.Location = new System.Drawing.Point(105, 91);
			this.lblMostRecentNotes.Name = "lblMostRecentNotes";
			this.lblMostRecentNotes.Size = new System.Drawing.Size(100, 23);
			this.lblMostRecentNotes.TabIndex = 14;
			this.lblMostRecentNotes.Text = "Most recent notes:";
			this.lblMostRecentNotes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// clbNHistories
			// 
			this.clbNHistories.CheckOnClick = true;
			this.clbNHistories.Location = new System.Drawing.Point(213, 156);
			this.clbNHistories.Name = "clbNHistories";
			this.clbNHistories.Size = new System.Drawing.Size(216, 132);
			this.clbNHistories.TabIndex = 13;
			// 
			// lblSyncNH
			// 
			this.lblSyncNH.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSyncNH.Location = new System.Drawing.Point(144, 48);
			this.lblSyncNH.Name = "lblSyncNH";
			this.lblSyncNH.Size = new System.Drawing.Size(408, 34);
			this.lblSyncNH.TabIndex = 12;
			this.lblSyncNH.Text = "Define filter criteria for syncing note/histories to your handheld device. You ca" +
    "n sync maximum 20 most recent items per contact in total.";
			this.lblSyncNH.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbNumberHToSync
			// 
			this.cmbNumberHToSync.Location = new System.Drawing.Point(213, 121);
			this.cmbNumberHToSync.Name = "cmbNumberHToSync";
			this.cmbNumberHToSync.Size = new System.Drawing.Size(216, 21);
			this.cmbNumberHToSync.TabIndex = 10;
			this.cmbNumberHToSync.SelectedIndexChanged += new System.EventHandler(this.cmbNumberHToSync_SelectedIndexChanged);
			// 
			// lblNHTypesToSync
			// 
			this.lblNHTypesToSync.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNHTypesToSync.Location = new System.Drawing.Point(133, 156);
			this.lblNHTypesToSync.Name = "lblNHTypesToSync";
			this.lblNHTypesToSync.Size = new System.Drawing.Size(72, 18);
			this.lblNHTypesToSync.TabIndex = 9;
			this.lblNHTypesToSync.Text = "Types:";
			this.lblNHTypesToSync.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblNHNumberToSync
			// 
			this.lblNHNumberToSync.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNHNumberToSync.Location = new System.Drawing.Point(65, 121);
			this.lblNHNumberToSync.Name = "lblNHNumberToSync";
			this.lblNHNumberToSync.Size = new System.Drawing.Size(140, 18);
			this.lblNHNumberToSync.TabIndex = 8;
			this.lblNHNumberToSync.Text = "Most recent histories:";
			this.lblNHNumberToSync.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbSyncNH
			// 
			this.cbSyncNH.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSyncNH.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbSyncNH.Location = new System.Drawing.Point(132, 24);
			this.cbSyncNH.Name = "cbSyncNH";
			this.cbSyncNH.Size = new System.Drawing.Size(356, 24);
			this.cbSyncNH.TabIndex = 3;
			this.cbSyncNH.Text = "Synchronize note/histories";
			// 
			// rbCustom
			// 
			this.rbCustom.AutoSize = true;
			this.rbCustom.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rbCustom.Location = new System.Drawing.Point(17, 98);
			this.rbCustom.Name = "rbCustom";
			this.rbCustom.Size = new System.Drawing.Size(379, 17);
			this.rbCustom.TabIndex = 1;
			this.rbCustom.Text = "Custom settings - you will create your own settings for syncing";
			this.rbCustom.UseVisualStyleBackColor = true;
			this.rbCustom.CheckedChanged += new System.EventHandler(this.OnCustom_CheckedChanged);
			// 
			// lblCustom
			// 
			this.lblCustom.Location = new System.Drawing.Point(39, 123);
			this.lblCustom.Name = "lblCustom";
			this.lblCustom.Size = new System.Drawing.Size(313, 50);
			this.lblCustom.TabIndex = 2;
			this.lblCustom.Text = "Sync settings will be customized based on your selections. You\'ll choose which gr" +
    "oups, contact\'s fields, activities, notes, and histories to sync. Recommended fo" +
    "r advanced users.";
			// 
			// rbDefault
			// 
			this.rbDefault.AutoSize = true;
			this.rbDefault.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rbDefault.Location = new System.Drawing.Point(17, 31);
			this.rbDefault.Name = "rbDefault";
			this.rbDefault.Size = new System.Drawing.Size(316, 17);
			this.rbDefault.TabIndex = 0;
			this.rbDefault.Text = "Default settings - you will sync with default settings";
			this.rbDefault.UseVisualStyleBackColor = true;
			this.rbDefault.CheckedChanged += new System.EventHandler(this.OnDefault_CheckedChanged);
			// 
			// lblDefault
			// 
			this.lblDefault.Location = new System.Drawing.Point(39, 54);
			this.lblDefault.Name = "lblDefault";
			this.lblDefault.Size = new System.Drawing.Size(313, 46);
			this.lblDefault.TabIndex = 1;
			this.lblDefault.Text = "Typical sync settings will be applied to your account. All settings can be modifi" +
    "ed later if necessary. Recommended for novice users.";
			// 
			// pnlOpportunities
			// 
			this.pnlOpportunities.AutoSize = true;
			this.pnlOpportunities.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.pnlOpportunities.BackColor = System.Drawing.SystemColors.Control;
			this.pnlOpportunities.Controls.Add(this.cbSelectAllProcesses);
			this.pnlOpportunities.Controls.Add(this.clbProcesses);
			this.pnlOpportunities.Controls.Add(this.btnAdvancedOpportunity);
			this.pnlOpportunities.Controls.Add(this.lblStatus);
			this.pnlOpportunities.Controls.Add(this.clbOppsStatus);
			this.pnlOpportunities.Controls.Add(this.lblProcess);
			this.pnlOpportunities.Controls.Add(this.lblFilterOpps);
			this.pnlOpportunities.Controls.Add(this.cbSyncOpportunities);
			this.pnlOpportunities.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlOpportunities.Location = new System.Drawing.Point(0, 0);
			this.pnlOpportunities.Name = "pnlOpportunities";
			this.pnlOpportunities.Size = new System.Drawing.Size(570, 426);
			this.pnlOpportunities.TabIndex = 9;
			// 
			// cbSelectAllProcesses
			// 
			this.cbSelectAllProcesses.AutoSize = true;
			this.cbSelectAllProcesses.Location = new System.Drawing.Point(206, 171);
			this.cbSelectAllProcesses.Name = "cbSelectAllProcesses";
			this.cbSelectAllProcesses.Size = new System.Drawing.Size(119, 17);
			this.cbSelectAllProcesses.TabIndex = 8;
			this.cbSelectAllProcesses.Text = "Select all processes";
			this.cbSelectAllProcesses.UseVisualStyleBackColor = true;
			this.cbSelectAllProcesses.CheckedChanged += new System.EventHandler(this.OnSelectAllProcesses_CheckedChanged);
			// 
			// clbProcesses
			// 
			this.clbProcesses.CheckOnClick = true;
			this.clbProcesses.FormattingEnabled = true;
			this.clbProcesses.Location = new System.Drawing.Point(206, 83);
			this.clbProcesses.Name = "clbProcesses";
			this.clbProcesses.Size = new System.Drawing.Size(197, 84);
			this.clbProcesses.TabIndex = 7;
			// 
			// btnAdvancedOpportunity
			// 
			this.btnAdvancedOpportunity.Location = new System.Drawing.Point(411, 200);
			this.btnAdvancedOpportunity.Name = "btnAdvancedOpportunity";
			this.btnAdvancedOpportunity.Size = new System.Drawing.Size(75, 23);
			this.btnAdvancedOpportunity.TabIndex = 6;
			this.btnAdvancedOpportunity.Text = "Advanced";
			this.btnAdvancedOpportunity.UseVisualStyleBackColor = true;
			// 
			// lblStatus
			// 
			this.lblStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblStatus.Location = new System.Drawing.Point(82, 200);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(117, 23);
			this.lblStatus.TabIndex = 5;
			this.lblStatus.Text = "Status:";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// clbOppsStatus
			// 
			this.clbOppsStatus.CheckOnClick = true;
			this.clbOppsStatus.FormattingEnabled = true;
			this.clbOppsStatus.Items.AddRange(new object[] {
            "Open",
            "Closed - Won",
            "Closed - Lost",
            "Inactive"});
			this.clbOppsStatus.Location = new System.Drawing.Point(208, 200);
			this.clbOppsStatus.Name = "clbOppsStatus";
			this.clbOppsStatus.Size = new System.Drawing.Size(197, 68);
			this.clbOppsStatus.TabIndex = 4;
			// 
			// lblProcess
			// 
			this.lblProcess.Location = new System.Drawing.Point(82, 83);
			this.lblProcess.Name = "lblProcess";
			this.lblProcess.Size = new System.Drawing.Size(117, 23);
			this.lblProcess.TabIndex = 2;
			this.lblProcess.Text = "Process:";
			this.lblProcess.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblFilterOpps
			// 
			this.lblFilterOpps.Location = new System.Drawing.Point(144, 48);
			this.lblFilterOpps.Name = "lblFilterOpps";
			this.lblFilterOpps.Size = new System.Drawing.Size(344, 31);
			this.lblFilterOpps.TabIndex = 1;
			this.lblFilterOpps.Text = "Define filter for syncing opportunities to your handheld device. Status selection" +
    " is only available for PELTERIA Secure+ users.";
			// 
			// cbSyncOpportunities
			// 
			this.cbSyncOpportunities.AutoSize = true;
			this.cbSyncOpportunities.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbSyncOpportunities.Location = new System.Drawing.Point(132, 24);
			this.cbSyncOpportunities.Name = "cbSyncOpportunities";
			this.cbSyncOpportunities.Size = new System.Drawing.Size(174, 17);
			this.cbSyncOpportunities.TabIndex = 0;
			this.cbSyncOpportunities.Text = "Synchronize opportunities";
			this.cbSyncOpportunities.UseVisualStyleBackColor = true;
			// 
			// pnlFieldMapping
			// 
			this.pnlFieldMapping.Controls.Add(this.gbFieldMappingSummary);
			this.pnlFieldMapping.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlFieldMapping.Location = new System.Drawing.Point(0, 0);
			this.pnlFieldMapping.Name = "pnlFieldMapping";
			this.pnlFieldMapping.Size = new System.Drawing.Size(570, 426);
			this.pnlFieldMapping.TabIndex = 1;
			// 
			// gbFieldMappingSummary
			// 
			this.gbFieldMappingSummary.Controls.Add(this.cbQSales);
			this.gbFieldMappingSummary.Controls.Add(this.llblChangeFieldMap);
			this.gbFieldMappingSummary.Controls.Add(this.lblMappedFields);
			this.gbFieldMappingSummary.Controls.Add(this.lbMappedFields);
			this.gbFieldMappingSummary.Controls.Add(this.tbFieldMap);
			this.gbFieldMappingSummary.Location = new System.Drawing.Point(16, 33);
			this.gbFieldMappingSummary.Name = "gbFieldMappingSummary";
			this.gbFieldMappingSummary.Size = new System.Drawing.Size(531, 212);
			this.gbFieldMappingSummary.TabIndex = 0;
			this.gbFieldMappingSummary.TabStop = false;
			this.gbFieldMappingSummary.Text = "Field mapping summary";
			// 
			// cbQSales
			// 
			this.cbQSales.AutoSize = true;
			this.cbQSales.Location = new System.Drawing.Point(206, 21);
			this.cbQSales.Name = "cbQSales";
			this.cbQSales.Size = new System.Drawing.Size(269, 17);
			this.cbQSales.TabIndex = 3;
			this.cbQSales.Text = "Map QSales fields (Only if you have QSales addon)";
			this.cbQSales.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.cbQSales.UseVisualStyleBackColor = true;
			this.cbQSales.CheckedChanged += new System.EventHandler(this.OnQSales_CheckedChanged);
			// 
			// llblChangeFieldMap
			// 
			this.llblChangeFieldMap.AutoSize = true;
			this.llblChangeFieldMap.Location = new System.Drawing.Point(410, 180);
			this.llblChangeFieldMap.Name = "llblChangeFieldMap";
			this.llblChangeFieldMap.Size = new System.Drawing.Size(103, 13);
			this.llblChangeFieldMap.TabIndex = 1;
			this.llblChangeFieldMap.TabStop = true;
			this.llblChangeFieldMap.Text = "Edit field mapping...";
			this.llblChangeFieldMap.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeFieldMapping_LinkClicked);
			// 
			// lblMappedFields
			// 
			this.lblMappedFields.Location = new System.Drawing.Point(17, 22);
			this.lblMappedFields.Name = "lblMappedFields";
			this.lblMappedFields.Size = new System.Drawing.Size(154, 19);
			this.lblMappedFields.TabIndex = 2;
			this.lblMappedFields.Text = "Mapped fields:";
			// 
			// lbMappedFields
			// 
			this.lbMappedFields.FormattingEnabled = true;
			this.lbMappedFields.Location = new System.Drawing.Point(17, 44);
			this.lbMappedFields.Name = "lbMappedFields";
			this.lbMappedFields.Size = new System.Drawing.Size(171, 147);
			this.lbMappedFields.TabIndex = 1;
			// 
			// tbFieldMap
			// 
			this.tbFieldMap.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbFieldMap.Location = new System.Drawing.Point(206, 44);
			this.tbFieldMap.Multiline = true;
			this.tbFieldMap.Name = "tbFieldMap";
			this.tbFieldMap.ReadOnly = true;
			this.tbFieldMap.Size = new System.Drawing.Size(307, 121);
			this.tbFieldMap.TabIndex = 0;
			// 
			// pnlOppFieldMapping
			// 
			this.pnlOppFieldMapping.Controls.Add(this.gbOppFieldMappingSummary);
			this.pnlOppFieldMapping.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlOppFieldMapping.Location = new System.Drawing.Point(0, 0);
			this.pnlOppFieldMapping.Name = "pnlOppFieldMapping";
			this.pnlOppFieldMapping.Size = new System.Drawing.Size(570, 426);
			this.pnlOppFieldMapping.TabIndex = 1;
			// 
			// gbOppFieldMappingSummary
			// 
			this.gbOppFieldMappingSummary.Controls.Add(this.llblChangeOppFieldMapping);
			this.gbOppFieldMappingSummary.Controls.Add(this.tbOppMappedFields);
			this.gbOppFieldMappingSummary.Controls.Add(this.lbOppMappedFields);
			this.gbOppFieldMappingSummary.Controls.Add(this.lblOppFieldMapping);
			this.gbOppFieldMappingSummary.Location = new System.Drawing.Point(16, 33);
			this.gbOppFieldMappingSummary.Name = "gbOppFieldMappingSummary";
			this.gbOppFieldMappingSummary.Size = new System.Drawing.Size(531, 212);
			this.gbOppFieldMappingSummary.TabIndex = 0;
			this.gbOppFieldMappingSummary.TabStop = false;
			this.gbOppFieldMappingSummary.Text = "Opportunity field mapping summary";
			// 
			// llblChangeOppFieldMapping
			// 
			this.llblChangeOppFieldMapping.Location = new System.Drawing.Point(280, 180);
			this.llblChangeOppFieldMapping.Name = "llblChangeOppFieldMapping";
			this.llblChangeOppFieldMapping.Size = new System.Drawing.Size(233, 19);
			this.llblChangeOppFieldMapping.TabIndex = 3;
			this.llblChangeOppFieldMapping.TabStop = true;
			this.llblChangeOppFieldMapping.Text = "Edit opportunity field mapping...";
			this.llblChangeOppFieldMapping.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.llblChangeOppFieldMapping.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeOpportunityFieldMapping_LinkClicked);
			// 
			// tbOppMappedFields
			// 
			this.tbOppMappedFields.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbOppMappedFields.Location = new System.Drawing.Point(206, 44);
			this.tbOppMappedFields.Multiline = true;
			this.tbOppMappedFields.Name = "tbOppMappedFields";
			this.tbOppMappedFields.Size = new System.Drawing.Size(307, 121);
			this.tbOppMappedFields.TabIndex = 2;
			// 
			// lbOppMappedFields
			// 
			this.lbOppMappedFields.FormattingEnabled = true;
			this.lbOppMappedFields.Location = new System.Drawing.Point(17, 44);
			this.lbOppMappedFields.Name = "lbOppMappedFields";
			this.lbOppMappedFields.Size = new System.Drawing.Size(171, 147);
			this.lbOppMappedFields.TabIndex = 1;
			// 
			// lblOppFieldMapping
			// 
			this.lblOppFieldMapping.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblOppFieldMapping.Location = new System.Drawing.Point(17, 22);
			this.lblOppFieldMapping.Name = "lblOppFieldMapping";
			this.lblOppFieldMapping.Size = new System.Drawing.Size(171, 23);
			this.lblOppFieldMapping.TabIndex = 0;
			this.lblOppFieldMapping.Text = "Opportunity mapped fields";
			// 
			// UserWizardForm
			// 
			this.ClientSize = new System.Drawing.Size(570, 426);
			this.Controls.Add(this.pnlActivities);
			this.Controls.Add(this.pnlDBAccount);
			this.Controls.Add(this.pnlContacts);
			this.Controls.Add(this.pnlOpportunities);
			this.Controls.Add(this.pnlPELTERIAAccount);
			this.Controls.Add(this.pnlAddDatabase);
			this.Controls.Add(this.pnlOppFieldMapping);
			this.Controls.Add(this.pnlFieldMapping);
			this.Controls.Add(this.pnlNotesHistory);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "UserWizardForm";
			this.ShowInTaskbar = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "User Wizard";
			this.Controls.SetChildIndex(this.pnlNotesHistory, 0);
			this.Controls.SetChildIndex(this.pnlFieldMapping, 0);
			this.Controls.SetChildIndex(this.pnlOppFieldMapping, 0);
			this.Controls.SetChildIndex(this.pnlAddDatabase, 0);
			this.Controls.SetChildIndex(this.pnlPELTERIAAccount, 0);
			this.Controls.SetChildIndex(this.pnlOpportunities, 0);
			this.Controls.SetChildIndex(this.pnlContacts, 0);
			this.Controls.SetChildIndex(this.pnlDBAccount, 0);
			this.Controls.SetChildIndex(this.pnlActivities, 0);
			this.Controls.SetChildIndex(this.pnlWizardBanner, 0);
			this.Controls.SetChildIndex(this.lblWizardStepName, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.pnlAddDatabase.ResumeLayout(false);
			this.pnlAddDatabase.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbTestActLogin)).EndInit();
			this.pnlPELTERIAAccount.ResumeLayout(false);
			this.pnlPELTERIAAccount.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbTestPelteriaLogin)).EndInit();
			this.pnlDBAccount.ResumeLayout(false);
			this.pnlDBAccount.PerformLayout();
			this.pnlContacts.ResumeLayout(false);
			this.pnlContacts.PerformLayout();
			this.gbContacts.ResumeLayout(false);
			this.pnlActivities.ResumeLayout(false);
			this.pnlActivities.PerformLayout();
			this.pnlNotesHistory.ResumeLayout(false);
			this.pnlOpportunities.ResumeLayout(false);
			this.pnlOpportunities.PerformLayout();
			this.pnlFieldMapping.ResumeLayout(false);
			this.gbFieldMappingSummary.ResumeLayout(false);
			this.gbFieldMappingSummary.PerformLayout();
			this.pnlOppFieldMapping.ResumeLayout(false);
			this.gbOppFieldMappingSummary.ResumeLayout(false);
			this.gbOppFieldMappingSummary.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

		#endregion

		private System.Windows.Forms.Panel pnlAddDatabase;
        private System.Windows.Forms.Button btnTestActLogin;
        private System.Windows.Forms.Panel pnlPELTERIAAccount;
        private System.Windows.Forms.Button btnTestPelteriaLogin;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Panel pnlContacts;
        private System.Windows.Forms.PictureBox pbTestPelteriaLogin;
        private System.Windows.Forms.Panel pnlDBAccount;
        private System.Windows.Forms.TextBox tbDatabase;
        private System.Windows.Forms.ListBox lbActDatabases;
        private System.Windows.Forms.LinkLabel llblRegister;
        private System.Windows.Forms.Button btnProxy;
        private System.Windows.Forms.LinkLabel llblRetrievePassword;
        private System.Windows.Forms.Panel pnlActivities;
        private System.Windows.Forms.Panel pnlNotesHistory;
        private System.Windows.Forms.PictureBox pbTestActLogin;
        private System.Windows.Forms.Panel pnlFieldMapping;
        private System.Windows.Forms.GroupBox gbFieldMappingSummary;
        private System.Windows.Forms.TextBox tbFieldMap;
        private System.Windows.Forms.LinkLabel llblChangeFieldMap;
        private System.Windows.Forms.Label lblMappedFields;
        private System.Windows.Forms.ListBox lbMappedFields;
        private System.Windows.Forms.CheckBox cbQSales;
        private System.Windows.Forms.Panel pnlOppFieldMapping;
        private System.Windows.Forms.GroupBox gbOppFieldMappingSummary;
        private System.Windows.Forms.LinkLabel llblChangeOppFieldMapping;
        private System.Windows.Forms.TextBox tbOppMappedFields;
        private System.Windows.Forms.ListBox lbOppMappedFields;
        private System.Windows.Forms.Label lblOppFieldMapping;
        private System.Windows.Forms.Label lblActDbName;
        private System.Windows.Forms.Button btnAddDatabase;
        private System.Windows.Forms.LinkLabel llblAdminInfoHelp;
        private System.Windows.Forms.TextBox tbAdminPassword;
        private System.Windows.Forms.Label lblAdminPassword;
        private System.Windows.Forms.TextBox tbDBAdmin;
        private System.Windows.Forms.Label lblDBAdmin;
        private System.Windows.Forms.Label lblDBName;
        private System.Windows.Forms.ComboBox cmbSelectServer;
        private System.Windows.Forms.Label lblSelectServer;
        private System.Windows.Forms.Button btnAdvancedMobile;
        private System.Windows.Forms.ComboBox cmbNumberNToSync;
        private System.Windows.Forms.Label lblMostRecentNotes;
        private System.Windows.Forms.CheckedListBox clbNHistories;
        private System.Windows.Forms.Label lblSyncNH;
        private System.Windows.Forms.ComboBox cmbNumberHToSync;
        private System.Windows.Forms.Label lblNHTypesToSync;
        private System.Windows.Forms.Label lblNHNumberToSync;
        private System.Windows.Forms.CheckBox cbSyncNH;
        private System.Windows.Forms.Label lblCustom;
        private System.Windows.Forms.RadioButton rbCustom;
        private System.Windows.Forms.Label lblDefault;
        private System.Windows.Forms.RadioButton rbDefault;
        private System.Windows.Forms.CheckBox cbSelectAll;
        private System.Windows.Forms.Button btnAdvancedCalendar;
        private System.Windows.Forms.CheckBox cbSyncClearedActivities;
        private System.Windows.Forms.CheckedListBox clbActivities;
        private System.Windows.Forms.Label lblSyncActivities;
        private System.Windows.Forms.Label lblScheduled;
        private System.Windows.Forms.ComboBox cmbEnding;
        private System.Windows.Forms.ComboBox cmbStarting;
        private System.Windows.Forms.ComboBox cmbScheduled;
        private System.Windows.Forms.Label lblEnding;
        private System.Windows.Forms.Label lblStarting;
        private System.Windows.Forms.Label lblActivityTypes;
        private System.Windows.Forms.CheckBox cbSyncActivities;
		private System.Windows.Forms.TextBox tbGroupForNewContacts;
		private System.Windows.Forms.Label lblNewContactsGroup;
		private System.Windows.Forms.GroupBox gbContacts;
		private System.Windows.Forms.Label lblMaxContactsNumber;
		private System.Windows.Forms.Button btnAdvanced;
		private System.Windows.Forms.CheckBox cbUseEncryption;
		private System.Windows.Forms.TextBox tbOtherServerUrl;
		private System.Windows.Forms.Label lblOtherServerUrl;
		private System.Windows.Forms.CheckBox cbUseProfile;
		private System.Windows.Forms.Label lblSelectProfile;
		private System.Windows.Forms.Button btnCreateProfile;
		private System.Windows.Forms.ComboBox cmbProfile;
		private System.Windows.Forms.TextBox tbPELTERIAPassword;
		private System.Windows.Forms.TextBox tbPELTERIAUserName;
		private System.Windows.Forms.LinkLabel llDailyAlerts;
		private System.Windows.Forms.CheckBox cbEnableDailyAlerts;
		private System.Windows.Forms.CheckBox cbDeleteFromAct;
		private System.Windows.Forms.Label lblUsers;
		private System.Windows.Forms.ListBox lbUsers;
		private System.Windows.Forms.CheckBox cbSecondaryContacts;
		private System.Windows.Forms.CheckBox cbPrivateContacts;
		private System.Windows.Forms.TextBox tbDBPassword;
		private System.Windows.Forms.TextBox tbDBUserName;
		private System.Windows.Forms.Label lblDBPassword;
		private System.Windows.Forms.Label lblDBUserName;
		private System.Windows.Forms.LinkLabel llblSearchGroups;
		private System.Windows.Forms.LinkLabel llblChangeGroup;
		private MelneBex.ControlLib.TriStateTreeView tstvGroups;
		private System.Windows.Forms.RadioButton rbSyncContactsInGroups;
		private System.Windows.Forms.RadioButton rbSyncAllContacts;
		private System.Windows.Forms.Panel pnlOpportunities;
		private System.Windows.Forms.CheckBox cbSelectAllProcesses;
		private System.Windows.Forms.CheckedListBox clbProcesses;
		private System.Windows.Forms.Button btnAdvancedOpportunity;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.CheckedListBox clbOppsStatus;
		private System.Windows.Forms.Label lblProcess;
		private System.Windows.Forms.Label lblFilterOpps;
		private System.Windows.Forms.CheckBox cbSyncOpportunities;
	}
}
