/*
 * Drives a wizard with four states: welcome, choosing a contact database with its admin
 * credentials, pairing database users with PELTERIA accounts, and assigning sync profiles. The
 * result is PELTERIAUser entries added to the chosen HHCDBSettings. ActivateWizardView brings one
 * docked panel to the front for each state. DoNext loads the database cache before the database
 * step is left, and GetWizardData turns the profile grid rows into users. Each Add users list item
 * carries a DTOUserProfileInfo in its Tag; LoadUsers copies those objects into
 * dtoUserProfileInfoList, which the grid binds to. The connection tests set m_isBrowseUser and the
 * account fields, and these feed every new row.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

using MelneBex.Logging;
using MelneBex.CommandManagement;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.WinUI.BaseForms;
using Resources = MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Extends BaseWizardForm, which supplies the button bar, banner, error provider and controller
    /// used here. The overrides below add command wiring, step views, validation and the final
    /// data.
    /// </summary>
    public class MultipleUsersWizardForm : BaseWizardForm
    {
        #region MultipleUsersWizardForm members
        /// <summary>
        /// Shared logger named "MUP". Methods here bracket their work with paired Debug entries
        /// such as "X" and "/X".
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");
        /// <summary>
        /// Last server connection or API-account error from TestInternetConnection.
        /// ValidatePELTERIAAccountData logs it and resets it to empty after a failed validation.
        /// </summary>
        private string m_pelteriaConnectionErrorMessage = "";
        /// <summary>
        /// Database login message from TestDatabaseConnection, set on every path of that method.
        /// ValidatePELTERIAAccountData shows it and then clears it.
        /// </summary>
        private string m_dbConnectionErrorMessage = "";
        /// <summary>
        /// Grid cell that currently owns the tooltip; -1 in both hitRow and hitColumn means no
        /// cell, so moving onto any cell re-evaluates the tooltip.
        /// </summary>
        private int hitRow;
        private int hitColumn;

        /// <summary>
        /// Exception message caught by LoadDBCache. DoNext falls back to the incorrect-login
        /// resource text while it is empty.
        /// </summary>
        private string errorMessageLoadDBCache = "";
        
        /// <summary>
        /// Rows shown in the profile grid. It starts empty so the grid can bind on load, and
        /// LoadUsers replaces it with the Tag objects of the list view items.
        /// </summary>
        private DTOUserProfileInfo[] dtoUserProfileInfoList = new DTOUserProfileInfo[0];
        private ToolTip dataGridToolTip;
        /// <summary>
        /// Current table style of the grid, kept so CreateUserProfilesTableStyle can remove it
        /// before it adds a rebuilt one.
        /// </summary>
        private DataGridTableStyle tsUserProfiles;
        /// <summary>
        /// Profile combo column of the grid. CreateUserProfilesTableStyle recreates it, and the
        /// default-settings handlers show or hide its combo box.
        /// </summary>
        private MelneBex.PELTERIA.WinUI.ColumnStyles.DataGridComboBoxColumn ComboTextCol = null;
        public bool IsDefault = true;
       
        #endregion

        #region MUP Controls
        private Panel pnlAddDatabase;
		private Label lblDatabaseName;
		private Label lblDBAdminUserName;
		private Label lblDBAdminPassword;
        private TextBox tbDBAdminUserName;
		private TextBox tbDBAdminPassword;
        private Label lblPELTERIAUserName;
        private Label lblPELTERIAPassword;
        private Label lblDBUserName;
        private TextBox tbPELTERIAUserName;
		private TextBox tbPELTERIAPassword;
		private ComboBox cmbDBUserName;
		private Label lblDBPassword;
		private TextBox tbDBPassword;
		private LinkLabel llblRegister;
        private Button btnAdd;
        private Button btnRemove;
        private ListView lvUsers;
        private ColumnHeader colDBUserName;
        private ColumnHeader colPELTERIAUserName;
        private Panel pnlProfile;
        private Panel pnlAddUsers;
        private DataGrid dgUserProfiles;
        private Panel pnlWelcome;
        private Label lblWelcome;
        private Button btnAddDB;
        private Label lblContacts;
        private Label lblDBAccount;
        private Label lblPELTERIAAccount;
        private Label lblWelcomeDescription;
        private Button btnCreateProfile;
        private Button btnAddDatabase;
        private TextBox tbDatabase;
		private Label lblDatabases;
        private ListBox lbActDatabases;
        private LinkLabel llblRetrievePassword;
        private LinkLabel llblAdminHelp;
        
        private CheckBox cbDeleteFromAct;
        #endregion

        #region Private data fields
        /// <summary>
        /// Account type from the last account status response, defaulting to registered.
        /// CreateUserListViewItem writes it into each new row, and ValidatePELTERIAUserAccount
        /// decides from it whether to warn.
        /// </summary>
        private AccountTypeName m_accountTypeName = AccountTypeName.registered;
        #endregion

        #region PELTERIAPlus
        /// <summary>
        /// Security, plus-type and subscription values from the last account status response.
        /// CreateUserListViewItem copies the first two into each row, and an API1 or API2
        /// subscription fails the connection test.
        /// </summary>
        private bool m_securityPurchased = false;
        /// <summary>
        /// Set at the end of OnForm_Load; until then, changes to the delete checkbox give no
        /// warning.
        /// </summary>
        private bool m_isFormInitialized = false;
        private PELTERIAPlusType m_pelteriaPlusType = PELTERIAPlusType.None;
        private SubscriptionType m_subscriptionType = SubscriptionType.PELTERIA; // It is PELTERIA Subscription by default
        private IContainer components = null;
        /// <summary>
        /// True when the last database login was accepted only as a browse login. OnCommandAddUser
        /// reads it after validation, and GetWizardData sets it per row from m_browseUsers.
        /// </summary>
        private bool m_isBrowseUser = false;
        /// <summary>
        /// Rows whose database login was a browse login. GetWizardData checks each grid row against
        /// this list with List.Contains.
        /// </summary>
        private List<DTOUserProfileInfo> m_browseUsers = new List<DTOUserProfileInfo>();
        
        #endregion
        #region Ctor/Dispose
        /// <summary>
        /// Builds the controls only. List contents, bindings and table styles are filled in
        /// InitializeView and OnForm_Load.
        /// </summary>
        public MultipleUsersWizardForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
		}
        #endregion

        #region Methods
        /// <summary>
        /// Designer layout. The four step panels are docked Fill over the same client area and
        /// stacked with SetChildIndex, so the step that shows depends only on which panel
        /// ActivateWizardView brings to front. btnOKNext has DialogResult None, so clicking Next
        /// does not close the dialog by itself. The Add users panel sits at y 72 with height 314,
        /// between the banner and the button bar at y 386.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultipleUsersWizardForm));
            this.pnlAddDatabase = new System.Windows.Forms.Panel();
            this.llblAdminHelp = new System.Windows.Forms.LinkLabel();
            this.btnAddDatabase = new System.Windows.Forms.Button();
            this.tbDatabase = new System.Windows.Forms.TextBox();
            this.lblDatabases = new System.Windows.Forms.Label();
            this.lbActDatabases = new System.Windows.Forms.ListBox();
            this.btnAddDB = new System.Windows.Forms.Button();
            this.tbDBAdminPassword = new System.Windows.Forms.TextBox();
            this.tbDBAdminUserName = new System.Windows.Forms.TextBox();
            this.lblDBAdminPassword = new System.Windows.Forms.Label();
            this.lblDBAdminUserName = new System.Windows.Forms.Label();
            this.lblDatabaseName = new System.Windows.Forms.Label();
            this.pnlProfile = new System.Windows.Forms.Panel();
            this.dgUserProfiles = new System.Windows.Forms.DataGrid();
            this.pnlAddUsers = new System.Windows.Forms.Panel();
            this.cbDeleteFromAct = new System.Windows.Forms.CheckBox();
            this.llblRetrievePassword = new System.Windows.Forms.LinkLabel();
            this.lvUsers = new System.Windows.Forms.ListView();
            this.colDBUserName = new System.Windows.Forms.ColumnHeader();
            this.colPELTERIAUserName = new System.Windows.Forms.ColumnHeader();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.llblRegister = new System.Windows.Forms.LinkLabel();
            this.tbDBPassword = new System.Windows.Forms.TextBox();
            this.lblDBPassword = new System.Windows.Forms.Label();
            this.cmbDBUserName = new System.Windows.Forms.ComboBox();
            this.tbPELTERIAPassword = new System.Windows.Forms.TextBox();
            this.tbPELTERIAUserName = new System.Windows.Forms.TextBox();
            this.lblDBUserName = new System.Windows.Forms.Label();
            this.lblPELTERIAPassword = new System.Windows.Forms.Label();
            this.lblPELTERIAUserName = new System.Windows.Forms.Label();
            this.pnlWelcome = new System.Windows.Forms.Panel();
            this.lblContacts = new System.Windows.Forms.Label();
            this.lblDBAccount = new System.Windows.Forms.Label();
            this.lblPELTERIAAccount = new System.Windows.Forms.Label();
            this.lblWelcomeDescription = new System.Windows.Forms.Label();
            this.lblWelcome = new System.Windows.Forms.Label();
            this.btnCreateProfile = new System.Windows.Forms.Button();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.pnlAddDatabase.SuspendLayout();
            this.pnlProfile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgUserProfiles)).BeginInit();
            this.pnlAddUsers.SuspendLayout();
            this.pnlWelcome.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblWizardStepName
            // 
            this.lblWizardStepName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(73)))), ((int)(((byte)(2)))));
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCreateProfile);
            this.pnlButtons.Location = new System.Drawing.Point(0, 386);
            this.pnlButtons.Controls.SetChildIndex(this.btnBack, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnOKNext, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnCancel, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnCreateProfile, 0);
            // 
            // btnOKNext
            // 
            this.btnOKNext.DialogResult = System.Windows.Forms.DialogResult.None;
            // 
            // pnlAddDatabase
            // 
            this.pnlAddDatabase.Controls.Add(this.llblAdminHelp);
            this.pnlAddDatabase.Controls.Add(this.btnAddDatabase);
            this.pnlAddDatabase.Controls.Add(this.tbDatabase);
            this.pnlAddDatabase.Controls.Add(this.lblDatabases);
            this.pnlAddDatabase.Controls.Add(this.lbActDatabases);
            this.pnlAddDatabase.Controls.Add(this.btnAddDB);
            this.pnlAddDatabase.Controls.Add(this.tbDBAdminPassword);
            this.pnlAddDatabase.Controls.Add(this.tbDBAdminUserName);
            this.pnlAddDatabase.Controls.Add(this.lblDBAdminPassword);
            this.pnlAddDatabase.Controls.Add(this.lblDBAdminUserName);
            this.pnlAddDatabase.Controls.Add(this.lblDatabaseName);
            this.pnlAddDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAddDatabase.Location = new System.Drawing.Point(0, 0);
            this.pnlAddDatabase.Name = "pnlAddDatabase";
            this.pnlAddDatabase.Size = new System.Drawing.Size(570, 426);
            this.pnlAddDatabase.TabIndex = 3;
            // 
            // llblAdminHelp
            // 
            this.llblAdminHelp.AutoSize = true;
            this.llblAdminHelp.Location = new System.Drawing.Point(240, 253);
            this.llblAdminHelp.Name = "llblAdminHelp";
            this.llblAdminHelp.Size = new System.Drawing.Size(212, 13);
            this.llblAdminHelp.TabIndex = 11;
            this.llblAdminHelp.TabStop = true;
            this.llblAdminHelp.Text = "Forgot your Act! username and password?";
            this.llblAdminHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnAdminHelp_LinkClicked);
            // 
            // btnAddDatabase
            // 
            this.btnAddDatabase.Location = new System.Drawing.Point(214, 82);
            this.btnAddDatabase.Name = "btnAddDatabase";
            this.btnAddDatabase.Size = new System.Drawing.Size(23, 23);
            this.btnAddDatabase.TabIndex = 10;
            this.btnAddDatabase.Text = ">";
            this.btnAddDatabase.UseVisualStyleBackColor = true;
            this.btnAddDatabase.Visible = false;
            // 
            // tbDatabase
            // 
            this.tbDatabase.Location = new System.Drawing.Point(243, 82);
            this.tbDatabase.Name = "tbDatabase";
            this.tbDatabase.ReadOnly = true;
            this.tbDatabase.Size = new System.Drawing.Size(221, 21);
            this.tbDatabase.TabIndex = 9;
            // 
            // lblDatabases
            // 
            this.lblDatabases.AutoSize = true;
            this.lblDatabases.Location = new System.Drawing.Point(26, 59);
            this.lblDatabases.Name = "lblDatabases";
            this.lblDatabases.Size = new System.Drawing.Size(92, 13);
            this.lblDatabases.TabIndex = 8;
            this.lblDatabases.Text = "Act! database(s):";
            // 
            // lbActDatabases
            // 
            this.lbActDatabases.FormattingEnabled = true;
            this.lbActDatabases.Location = new System.Drawing.Point(29, 82);
            this.lbActDatabases.Name = "lbActDatabases";
            this.lbActDatabases.Size = new System.Drawing.Size(179, 160);
            this.lbActDatabases.TabIndex = 7;
            this.lbActDatabases.SelectedValueChanged += new System.EventHandler(this.OnActDatabases_SelectedValueChanged);
            // 
            // btnAddDB
            // 
            this.btnAddDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddDB.Location = new System.Drawing.Point(470, 82);
            this.btnAddDB.Name = "btnAddDB";
            this.btnAddDB.Size = new System.Drawing.Size(75, 23);
            this.btnAddDB.TabIndex = 6;
            this.btnAddDB.Text = "&Browse...";
            // 
            // tbDBAdminPassword
            // 
            this.tbDBAdminPassword.Location = new System.Drawing.Point(243, 221);
            this.tbDBAdminPassword.Name = "tbDBAdminPassword";
            this.tbDBAdminPassword.PasswordChar = '*';
            this.tbDBAdminPassword.Size = new System.Drawing.Size(221, 21);
            this.tbDBAdminPassword.TabIndex = 5;
            this.tbDBAdminPassword.TextChanged += new System.EventHandler(this.OnDBAdminPassword_TextChanged);
            // 
            // tbDBAdminUserName
            // 
            this.tbDBAdminUserName.Location = new System.Drawing.Point(243, 153);
            this.tbDBAdminUserName.Name = "tbDBAdminUserName";
            this.tbDBAdminUserName.Size = new System.Drawing.Size(221, 21);
            this.tbDBAdminUserName.TabIndex = 4;
            this.tbDBAdminUserName.TextChanged += new System.EventHandler(this.OnDBAdminUserName_TextChanged);
            // 
            // lblDBAdminPassword
            // 
            this.lblDBAdminPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBAdminPassword.Location = new System.Drawing.Point(240, 198);
            this.lblDBAdminPassword.Name = "lblDBAdminPassword";
            this.lblDBAdminPassword.Size = new System.Drawing.Size(261, 13);
            this.lblDBAdminPassword.TabIndex = 2;
            this.lblDBAdminPassword.Text = "Act! admin password (only if you have password):";
            this.lblDBAdminPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDBAdminUserName
            // 
            this.lblDBAdminUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBAdminUserName.Location = new System.Drawing.Point(240, 128);
            this.lblDBAdminUserName.Name = "lblDBAdminUserName";
            this.lblDBAdminUserName.Size = new System.Drawing.Size(101, 13);
            this.lblDBAdminUserName.TabIndex = 1;
            this.lblDBAdminUserName.Text = "Act! administrator:";
            this.lblDBAdminUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDatabaseName
            // 
            this.lblDatabaseName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDatabaseName.Location = new System.Drawing.Point(240, 61);
            this.lblDatabaseName.Name = "lblDatabaseName";
            this.lblDatabaseName.Size = new System.Drawing.Size(127, 13);
            this.lblDatabaseName.TabIndex = 0;
            this.lblDatabaseName.Text = "Selected Act! database:";
            this.lblDatabaseName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlProfile
            // 
            this.pnlProfile.Controls.Add(this.dgUserProfiles);
            this.pnlProfile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlProfile.Location = new System.Drawing.Point(0, 0);
            this.pnlProfile.Name = "pnlProfile";
            this.pnlProfile.Size = new System.Drawing.Size(570, 426);
            this.pnlProfile.TabIndex = 4;
            // 
            // dgUserProfiles
            // 
            this.dgUserProfiles.CaptionVisible = false;
            this.dgUserProfiles.DataMember = "";
            this.dgUserProfiles.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgUserProfiles.Location = new System.Drawing.Point(24, 32);
            this.dgUserProfiles.Name = "dgUserProfiles";
            this.dgUserProfiles.Size = new System.Drawing.Size(524, 256);
            this.dgUserProfiles.TabIndex = 0;
            this.dgUserProfiles.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnUserProfiles_MouseMove);
            // 
            // pnlAddUsers
            // 
            this.pnlAddUsers.Controls.Add(this.cbDeleteFromAct);
            this.pnlAddUsers.Controls.Add(this.llblRetrievePassword);
            this.pnlAddUsers.Controls.Add(this.lvUsers);
            this.pnlAddUsers.Controls.Add(this.btnRemove);
            this.pnlAddUsers.Controls.Add(this.btnAdd);
            this.pnlAddUsers.Controls.Add(this.llblRegister);
            this.pnlAddUsers.Controls.Add(this.tbDBPassword);
            this.pnlAddUsers.Controls.Add(this.lblDBPassword);
            this.pnlAddUsers.Controls.Add(this.cmbDBUserName);
            this.pnlAddUsers.Controls.Add(this.tbPELTERIAPassword);
            this.pnlAddUsers.Controls.Add(this.tbPELTERIAUserName);
            this.pnlAddUsers.Controls.Add(this.lblDBUserName);
            this.pnlAddUsers.Controls.Add(this.lblPELTERIAPassword);
            this.pnlAddUsers.Controls.Add(this.lblPELTERIAUserName);
            this.pnlAddUsers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAddUsers.Location = new System.Drawing.Point(0, 72);
            this.pnlAddUsers.Name = "pnlAddUsers";
            this.pnlAddUsers.Size = new System.Drawing.Size(570, 314);
            this.pnlAddUsers.TabIndex = 5;
            // 
            // cbDeleteFromAct
            // 
            this.cbDeleteFromAct.Location = new System.Drawing.Point(24, 289);
            this.cbDeleteFromAct.Name = "cbDeleteFromAct";
            this.cbDeleteFromAct.Size = new System.Drawing.Size(290, 17);
            this.cbDeleteFromAct.TabIndex = 17;
            this.cbDeleteFromAct.Text = "When deleting from handheld, DELETE from Act!";
            this.cbDeleteFromAct.UseVisualStyleBackColor = true;
            this.cbDeleteFromAct.CheckedChanged += new System.EventHandler(this.DeleteFromAct_CheckedChanged);
            // 
            // llblRetrievePassword
            // 
            this.llblRetrievePassword.Enabled = false;
            this.llblRetrievePassword.Location = new System.Drawing.Point(309, 262);
            this.llblRetrievePassword.Name = "llblRetrievePassword";
            this.llblRetrievePassword.Size = new System.Drawing.Size(158, 20);
            this.llblRetrievePassword.TabIndex = 16;
            this.llblRetrievePassword.TabStop = true;
            this.llblRetrievePassword.Text = "Retrieve password";
            this.llblRetrievePassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnRetrievePassword_LinkClicked);
            // 
            // lvUsers
            // 
            this.lvUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDBUserName,
            this.colPELTERIAUserName});
            this.lvUsers.FullRowSelect = true;
            this.lvUsers.GridLines = true;
            this.lvUsers.HideSelection = false;
            this.lvUsers.Location = new System.Drawing.Point(312, 48);
            this.lvUsers.Name = "lvUsers";
            this.lvUsers.Size = new System.Drawing.Size(245, 190);
            this.lvUsers.TabIndex = 14;
            this.lvUsers.UseCompatibleStateImageBehavior = false;
            this.lvUsers.View = System.Windows.Forms.View.Details;
            // 
            // colDBUserName
            // 
            this.colDBUserName.Text = "Act! User Name";
            this.colDBUserName.Width = 120;
            // 
            // colPELTERIAUserName
            // 
            this.colPELTERIAUserName.Text = "PELTERIA User Name";
            this.colPELTERIAUserName.Width = 120;
            // 
            // btnRemove
            // 
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRemove.Location = new System.Drawing.Point(227, 167);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 13;
            this.btnRemove.Text = "< &Remove";
            // 
            // btnAdd
            // 
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAdd.Location = new System.Drawing.Point(227, 118);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 12;
            this.btnAdd.Text = "&Add >";
            // 
            // llblRegister
            // 
            this.llblRegister.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblRegister.Location = new System.Drawing.Point(21, 262);
            this.llblRegister.Name = "llblRegister";
            this.llblRegister.Size = new System.Drawing.Size(248, 23);
            this.llblRegister.TabIndex = 15;
            this.llblRegister.TabStop = true;
            this.llblRegister.Text = "Register new PELTERIA - Classic account";
            this.llblRegister.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnRegister_LinkClicked);
            // 
            // tbDBPassword
            // 
            this.tbDBPassword.Location = new System.Drawing.Point(24, 119);
            this.tbDBPassword.Name = "tbDBPassword";
            this.tbDBPassword.PasswordChar = '*';
            this.tbDBPassword.Size = new System.Drawing.Size(192, 21);
            this.tbDBPassword.TabIndex = 7;
            // 
            // lblDBPassword
            // 
            this.lblDBPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBPassword.Location = new System.Drawing.Point(24, 98);
            this.lblDBPassword.Name = "lblDBPassword";
            this.lblDBPassword.Size = new System.Drawing.Size(192, 18);
            this.lblDBPassword.TabIndex = 9;
            this.lblDBPassword.Text = "Act! password:";
            // 
            // cmbDBUserName
            // 
            this.cmbDBUserName.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbDBUserName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDBUserName.Location = new System.Drawing.Point(24, 67);
            this.cmbDBUserName.Name = "cmbDBUserName";
            this.cmbDBUserName.Size = new System.Drawing.Size(192, 22);
            this.cmbDBUserName.TabIndex = 6;
            this.cmbDBUserName.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbDBUserName_DrawItem);
            this.cmbDBUserName.SelectedIndexChanged += new System.EventHandler(this.OnDBAdminUserName_SelectedIndexChanged);
            // 
            // tbPELTERIAPassword
            // 
            this.tbPELTERIAPassword.Location = new System.Drawing.Point(24, 217);
            this.tbPELTERIAPassword.Name = "tbPELTERIAPassword";
            this.tbPELTERIAPassword.PasswordChar = '*';
            this.tbPELTERIAPassword.Size = new System.Drawing.Size(192, 21);
            this.tbPELTERIAPassword.TabIndex = 10;
            this.tbPELTERIAPassword.TextChanged += new System.EventHandler(this.OnPELTERIAPassword_TextChanged);
            // 
            // tbPELTERIAUserName
            // 
            this.tbPELTERIAUserName.Enabled = false;
            this.tbPELTERIAUserName.Location = new System.Drawing.Point(24, 168);
            this.tbPELTERIAUserName.Name = "tbPELTERIAUserName";
            this.tbPELTERIAUserName.Size = new System.Drawing.Size(192, 21);
            this.tbPELTERIAUserName.TabIndex = 8;
            this.tbPELTERIAUserName.TextChanged += new System.EventHandler(this.OnPELTERIAUserName_TextChanged);
            // 
            // lblDBUserName
            // 
            this.lblDBUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBUserName.Location = new System.Drawing.Point(24, 48);
            this.lblDBUserName.Name = "lblDBUserName";
            this.lblDBUserName.Size = new System.Drawing.Size(192, 18);
            this.lblDBUserName.TabIndex = 5;
            this.lblDBUserName.Text = "Act! user name:";
            // 
            // lblPELTERIAPassword
            // 
            this.lblPELTERIAPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPELTERIAPassword.Location = new System.Drawing.Point(24, 198);
            this.lblPELTERIAPassword.Name = "lblPELTERIAPassword";
            this.lblPELTERIAPassword.Size = new System.Drawing.Size(192, 18);
            this.lblPELTERIAPassword.TabIndex = 3;
            this.lblPELTERIAPassword.Text = "MelneBex - Classic password:";
            // 
            // lblPELTERIAUserName
            // 
            this.lblPELTERIAUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPELTERIAUserName.Location = new System.Drawing.Point(24, 149);
            this.lblPELTERIAUserName.Name = "lblPELTERIAUserName";
            this.lblPELTERIAUserName.Size = new System.Drawing.Size(192, 18);
            this.lblPELTERIAUserName.TabIndex = 1;
            this.lblPELTERIAUserName.Text = "MelneBex - Classic user name:";
            // 
            // pnlWelcome
            // 
            this.pnlWelcome.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlWelcome.BackgroundImage")));
            this.pnlWelcome.Controls.Add(this.lblContacts);
            this.pnlWelcome.Controls.Add(this.lblDBAccount);
            this.pnlWelcome.Controls.Add(this.lblPELTERIAAccount);
            this.pnlWelcome.Controls.Add(this.lblWelcomeDescription);
            this.pnlWelcome.Controls.Add(this.lblWelcome);
            this.pnlWelcome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWelcome.Location = new System.Drawing.Point(0, 0);
            this.pnlWelcome.Name = "pnlWelcome";
            this.pnlWelcome.Size = new System.Drawing.Size(570, 426);
            this.pnlWelcome.TabIndex = 6;
            // 
            // lblContacts
            // 
            this.lblContacts.BackColor = System.Drawing.Color.Transparent;
            this.lblContacts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContacts.Location = new System.Drawing.Point(24, 184);
            this.lblContacts.Name = "lblContacts";
            this.lblContacts.Size = new System.Drawing.Size(304, 23);
            this.lblContacts.TabIndex = 8;
            this.lblContacts.Text = "3. Assign sync profile to each user";
            this.lblContacts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDBAccount
            // 
            this.lblDBAccount.BackColor = System.Drawing.Color.Transparent;
            this.lblDBAccount.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDBAccount.Location = new System.Drawing.Point(24, 120);
            this.lblDBAccount.Name = "lblDBAccount";
            this.lblDBAccount.Size = new System.Drawing.Size(304, 23);
            this.lblDBAccount.TabIndex = 6;
            this.lblDBAccount.Text = "1. Select Act!  database to sync";
            this.lblDBAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPELTERIAAccount
            // 
            this.lblPELTERIAAccount.BackColor = System.Drawing.Color.Transparent;
            this.lblPELTERIAAccount.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPELTERIAAccount.Location = new System.Drawing.Point(24, 152);
            this.lblPELTERIAAccount.Name = "lblPELTERIAAccount";
            this.lblPELTERIAAccount.Size = new System.Drawing.Size(304, 23);
            this.lblPELTERIAAccount.TabIndex = 7;
            this.lblPELTERIAAccount.Text = "2. Add users";
            this.lblPELTERIAAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWelcomeDescription
            // 
            this.lblWelcomeDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblWelcomeDescription.Location = new System.Drawing.Point(16, 72);
            this.lblWelcomeDescription.Name = "lblWelcomeDescription";
            this.lblWelcomeDescription.Size = new System.Drawing.Size(360, 40);
            this.lblWelcomeDescription.TabIndex = 5;
            this.lblWelcomeDescription.Text = "This wizard will guide you through 3 easy steps to setup Act! users to sync with " +
    "MelneBex - Classic.";
            this.lblWelcomeDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWelcome
            // 
            this.lblWelcome.BackColor = System.Drawing.Color.Transparent;
            this.lblWelcome.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWelcome.Location = new System.Drawing.Point(16, 40);
            this.lblWelcome.Name = "lblWelcome";
            this.lblWelcome.Size = new System.Drawing.Size(475, 18);
            this.lblWelcome.TabIndex = 0;
            this.lblWelcome.Text = "Welcome to the MelneBex - Classic Add Multiple Users Wizard.";
            // 
            // btnCreateProfile
            // 
            this.btnCreateProfile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCreateProfile.Location = new System.Drawing.Point(24, 10);
            this.btnCreateProfile.Name = "btnCreateProfile";
            this.btnCreateProfile.Size = new System.Drawing.Size(75, 23);
            this.btnCreateProfile.TabIndex = 7;
            this.btnCreateProfile.Text = "C&reate profile";
            // 
            // MultipleUsersWizardForm
            // 
            this.ClientSize = new System.Drawing.Size(570, 426);
            this.Controls.Add(this.pnlAddUsers);
            this.Controls.Add(this.pnlProfile);
            this.Controls.Add(this.pnlAddDatabase);
            this.Controls.Add(this.pnlWelcome);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MultipleUsersWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Multiple Users Wizard";
            this.Controls.SetChildIndex(this.pnlWelcome, 0);
            this.Controls.SetChildIndex(this.pnlAddDatabase, 0);
            this.Controls.SetChildIndex(this.pnlProfile, 0);
            this.Controls.SetChildIndex(this.pnlWizardBanner, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.lblWizardStepName, 0);
            this.Controls.SetChildIndex(this.pnlAddUsers, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.pnlAddDatabase.ResumeLayout(false);
            this.pnlAddDatabase.PerformLayout();
            this.pnlProfile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgUserProfiles)).EndInit();
            this.pnlAddUsers.ResumeLayout(false);
            this.pnlAddUsers.PerformLayout();
            this.pnlWelcome.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        
        #region overrides
        /// <summary>
        /// Registers five commands and binds each one to its button. OK gets only an update
        /// handler, so this command only drives its Enabled state. The update handlers recompute
        /// Enabled from the current field values.
        /// </summary>
        protected override void InitializeCommandManager()
        {
            CommandManager.Commands.Add(new Command("OK", null,new Command.UpdateHandler(UpdateCommandOK)));
            CommandManager.Commands.Add(new Command("AddDB", new Command.ExecuteHandler(OnCommandAddDatabase), new Command.UpdateHandler(UpdateCommandAddDatabase)));
            CommandManager.Commands.Add(new Command("AddUser", new Command.ExecuteHandler(OnCommandAddUser), new Command.UpdateHandler(UpdateCommandAddUser)));
            CommandManager.Commands.Add(new Command("DeleteUser", new Command.ExecuteHandler(OnCommandRemoveUser), new Command.UpdateHandler(UpdateCommandRemoveUser)));
            CommandManager.Commands.Add(new Command("Profile", new Command.ExecuteHandler(OnCommandCreateProfile), new Command.UpdateHandler(UpdateCommandCreateProfile)));
            CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
            CommandManager.Commands["AddDB"].CommandInstances.Add(new object[] { btnAddDB });
            CommandManager.Commands["AddUser"].CommandInstances.Add(new object[] { btnAdd });
            CommandManager.Commands["DeleteUser"].CommandInstances.Add(new object[] { btnRemove });
            CommandManager.Commands["Profile"].CommandInstances.Add(new object[] { btnCreateProfile });

        }
        
        private void UpdateCommandAddDatabase(Command cmd)
        {
            
        }
        
        private void UpdateCommandAddUser(Command cmd)
        {
            // Add is allowed only with an admin name, a PELTERIA user name and password, and a
            // selected database user. The database password may stay empty.
            cmd.Enabled = !tbDBAdminUserName.Text.Equals("") && !tbPELTERIAUserName.Text.Equals("") && !tbPELTERIAPassword.Text.Equals("") && cmbDBUserName.SelectedIndex > -1;
        }

        private void UpdateCommandRemoveUser(Command cmd)
        {
            // Remove needs at least one selected list row.
            cmd.Enabled = lvUsers.SelectedItems != null && lvUsers.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Initilializes database users list box control, sorted list of PELTERIA users, 
        /// with the values from the selscted database.
        /// </summary>
        /// <param name="pelteriaUsersList"></param>
        private void InitializeUsersListBox(PELTERIAUser[] pelteriaUsersList)
        {
            // Null, as when DoNext finds no cache, leaves the combo and its current entries
            // untouched.
            if (pelteriaUsersList == null) return;

            // The array is sorted in place with string.CompareTo on DBUserName, so the caller's
            // array is reordered as well.
            Array.Sort(pelteriaUsersList, delegate(PELTERIAUser x, PELTERIAUser y)
            {
                return x.DBUserName.CompareTo(y.DBUserName);
            });
            // Old entries are cleared so that switching databases doesn't mix two user lists.
            if (cmbDBUserName.Items != null && cmbDBUserName.Items.Count > 0)
                cmbDBUserName.Items.Clear();

            for (int i = 0; i < pelteriaUsersList.Length; i++)
            {
                // Items are PELTERIAUser objects. cmbDBUserName_DrawItem draws their ToString text
                // and greys out disabled users.
                cmbDBUserName.Items.Add(pelteriaUsersList[i]);
                cmbDBUserName.DrawItem += new DrawItemEventHandler(cmbDBUserName_DrawItem); ;
            }
        }

        protected override void DoNext()
        {
			DTODBCache dtoCache = null;
			string error = ""; 
			// Leaving the welcome step only logs; all the work happens when the database step is
			// left.
			if (Controller.CurrentState.ID == (int)MultipleUsersWizardState.Welcome)
			{
				log.Debug("/InitActivitiesPanelControls");
			}
			if (Controller.CurrentState.ID == (int)MultipleUsersWizardState.AddDatabase)
			{
				PELTERIAUser[] users = null;

				// Loading the cache is what checks the admin credentials. On failure the method
				// returns before base.DoNext, so the wizard stays on the database step with both
				// admin boxes marked.
				if (!LoadDBCache())
				{				
					if (errorMessageLoadDBCache.Equals(""))
						error = WinUIUtils.getResourceString("warn.settings.login.incorrect");
					else
						error = errorMessageLoadDBCache;

					FormValidator.ControlValidator requiredValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

					GlobalUtils.Message(error, MessageBoxIcon.Error);
					epDialogErrorProvider.SetError(tbDBAdminUserName, error);
					epDialogErrorProvider.SetError(tbDBAdminPassword, error);
					return;
				}
				else
				{
					epDialogErrorProvider.SetError(tbDBAdminUserName, ""); 
					epDialogErrorProvider.SetError(tbDBAdminPassword, "");
				}

				// The settings built by RunLoadDBCacheThread are added only if no listed entry has
				// the same file name, compared case-insensitively. Reopening a listed database
				// therefore doesn't duplicate it.
				string dbName = ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.DatabaseFileName;

                if (!DatabaseExistInListBox(dbName))
                {
                    lbActDatabases.Items.Add(((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting);
                    lbActDatabases.Enabled = true;
                    // Sorted is set after the add so the new entry takes its alphabetical place.
                    // Selecting it afterwards fires OnActDatabases_SelectedValueChanged, which
                    // refills the admin boxes and rebuilds the grid style.
                    lbActDatabases.Sorted = true;
                    lbActDatabases.SelectedItem = ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting;

                }
                // Whatever entry is selected now becomes CurrentDBSetting. When the file was
                // already listed, that is a stored entry rather than necessarily the settings just
                // built.
                if (lbActDatabases.SelectedItem != null)
                    ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
                // The database user combo for the next step is filled from the selected database's
                // cache.
                dtoCache = GetDatabaseCache();
                if (dtoCache != null)
                    users = dtoCache.UserList;

                InitializeUsersListBox(users);
                    
                lbActDatabases.Visible = true;
                lblDatabaseName.Visible = true;
                
                // Move controls right of the database list
                int offsetX = 236;
                // With the list visible, the detail controls sit at x 236, right of the list;
                // EnableDBControls uses the same offset.
                ChangeDBControlsLocation(offsetX);
                btnAddDB.Location = new Point(472, 82);
				log.Debug("/InitActivitiesPanelControls");			
			}

			base.DoNext();
        }

        /// <summary>
        /// Case-insensitive file name match against the list box entries, e.g. "C:\Data\Sales.pad"
        /// matches "c:\data\SALES.PAD".
        /// </summary>
        private bool DatabaseExistInListBox(string databaseFileName)
        {
            string dbFileName;
            MainController mController = ((MultipleUsersWizardController)Controller).GetMainController();
            for (int i = 0; i < lbActDatabases.Items.Count; i++)
            {
                dbFileName = ((HHCDBSettings)lbActDatabases.Items[i]).DatabaseFileName;
                if (dbFileName.ToUpper().Equals(databaseFileName.ToUpper()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the progress form and loads the cache on the calling thread. Any exception closes
        /// the progress form, keeps the message in errorMessageLoadDBCache for DoNext, and returns
        /// false.
        /// </summary>
        private bool LoadDBCache()
        {
            try
            {
                string title = WinUIUtils.getResourceString("progressform.add.database");
                DisplayDBProgressForm(title);
                RunLoadDBCacheThread();
            }
            catch (Exception exc)
            {
                ProgressForm.CloseForm();
                errorMessageLoadDBCache = exc.Message;
                log.Warn("LoadDBCache error: " + exc.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Displays the data base name (dbFile) progress bar
        /// </summary>
        /// <param name="title"></param>
        private void DisplayDBProgressForm(string title)
        {
            // Determine database name
            string initialMessage = "";
            // The shown name is the file name without folder or extension, e.g.
            // "C:\Data\Sales.pad" gives "Sales". A typed path wins; otherwise the selected list
            // entry is used, which must then exist.
            if (!tbDatabase.Text.Equals(""))
                initialMessage = string.Format(WinUIUtils.getResourceString("loginform.database.name"),
                    Path.GetFileNameWithoutExtension(tbDatabase.Text));
            else
                initialMessage = string.Format(WinUIUtils.getResourceString("loginform.database.name"),
                    Path.GetFileNameWithoutExtension(((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName));
			// The progress form is attached to the wizard controller as a subscriber right after
			// it is shown.
			ProgressForm.DisplayProgressForm(title, LayoutType.TwoLabels, initialMessage, false, "");
            ((MultipleUsersWizardController)Controller).AttachSubscriber(ProgressForm.progressForm);
        }

        /// <summary>
        /// Builds plugin-mode settings from the typed path and the admin credentials, and has the
        /// wizard controller load that database. It then copies activity types, priorities,
        /// currency, culture, processes, products and the QSales field names from the main
        /// controller's cache into the new CurrentDBSetting. SetFieldInfoList later reads
        /// QSalesRealFieldNames from there.
        /// </summary>
        private void RunLoadDBCacheThread()
        {
            HHCDBSettings dbSetting = null;
            dbSetting = new HHCDBSettings(PELTERIAPluginMode.PELTERIAPlugin);
            dbSetting.DatabaseFileName = tbDatabase.Text;
            dbSetting.AdminUserName = tbDBAdminUserName.Text;
            dbSetting.AdminPassword = new Password(tbDBAdminPassword.Text);

            ((MultipleUsersWizardController)Controller).LoadDBCache(dbSetting);

            ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting = dbSetting;
            MainController mController = ((MultipleUsersWizardController)Controller).GetMainController();
            // The cache is looked up by the CurrentDatabase of the settings just loaded. If this
            // returns null, the copies below throw, and LoadDBCache turns that into a false
            // return.
            DTODBCache dtoCache = mController.GetDBCache(dbSetting.CurrentDatabase);
            ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.ActivityTypeList = dtoCache.ActivityTypeList;
            ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.Priorities = dtoCache.Priorities;
            ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.CurrencyISO = dtoCache.CurrencyISO;
            ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.CultureInfoName = dtoCache.CultureInfoName;
            ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.ProcessList = dtoCache.ProcessList;
            ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.Products = dtoCache.Products;
            ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.QSalesRealFieldNames = dtoCache.QSalesFields;
        }


        /// <summary>
        /// The selected list entry becomes CurrentDBSetting before the base finish runs, so the
        /// finish sees the database the user ended on.
        /// </summary>
        protected override void DoFinish()
        {
            MultipleUsersWizardController controller = (MultipleUsersWizardController)Controller;
            DTOMultipleUsersWizardData cvData = (DTOMultipleUsersWizardData)controller.Data;
            cvData.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;

            base.DoFinish();
        }
        
        /// <summary>
        /// Set panel graphical field actived per wizard state
        /// </summary>
        /// <param name="viewState"></param>
        protected override void ActivateWizardView(int viewState)
        {
            // Each state sets Back, the Next text and Create profile, then brings its panel to
            // front. Outside wizard mode the Next button reads OK. Back is disabled on the first
            // two steps.
            if (viewState == (int)MultipleUsersWizardState.Welcome)
            {
                btnBack.Enabled = false;
                btnOKNext.Enabled = true;
                btnCreateProfile.Visible = false;
                btnOKNext.Text = Resources.ResourceMgr.getResourceString("wizard.button.next");
                pnlWelcome.BringToFront();
            }
			else if (viewState == (int)MultipleUsersWizardState.AddDatabase)
			{
				btnBack.Enabled = false;
				btnOKNext.Enabled = true;
				btnCreateProfile.Visible = false;
				if( IsInWizardMode )
				{
					btnOKNext.Text = Resources.ResourceMgr.getResourceString("wizard.button.next");
				}
				else
				{
					btnOKNext.Text = Resources.ResourceMgr.getResourceString("wizard.button.ok");
				}
				pnlAddDatabase.BringToFront();
            }
            else if (viewState == (int)MultipleUsersWizardState.AddUsers)
            {
                btnBack.Enabled = true;
                btnOKNext.Enabled = true;
                lblDBUserName.Enabled = true;
                cmbDBUserName.Enabled = true;
                btnCreateProfile.Visible = false;
                if (IsInWizardMode)
                {
                    btnOKNext.Text = Resources.ResourceMgr.getResourceString("wizard.button.next");
                }
                else
                {
                    btnOKNext.Text = Resources.ResourceMgr.getResourceString("wizard.button.ok");
                }
                pnlAddUsers.BringToFront();
            }
            else if (viewState == (int)MultipleUsersWizardState.SyncProfiles)
            {
                btnBack.Enabled = true;
                btnOKNext.Enabled = true;
                if (IsInWizardMode)
                {
                    btnOKNext.Text = Resources.ResourceMgr.getResourceString("wizard.button.finish");
                    btnCreateProfile.Enabled = false;
                }
                else
                {
                    btnOKNext.Text = Resources.ResourceMgr.getResourceString("wizard.button.ok");
                }
                // Entering the profile step rebuilds the grid rows from the list view, so users
                // added or removed on the previous step show up here.
                LoadUsers();
                pnlProfile.BringToFront();
            }
            else
                GlobalUtils.Message("Unsupported MultipleUsersWizardState : " + viewState.ToString());
        }

        /// <summary>
        /// Initialization of fields
        /// </summary>
        /// <param name="Data"></param>
        protected override void InitializeView(object Data)
        {
			// Seeds the admin boxes from the wizard data, then the database list and the account
			// panel. Setting the text fires the TextChanged handlers, which re-run
			// EnableDBControls.
			DTOMultipleUsersWizardData dtoWizardData = (DTOMultipleUsersWizardData)Data;

            tbDBAdminUserName.Text = dtoWizardData.DBAdminUserName;
            tbDBAdminPassword.Text = dtoWizardData.DBAdminPassword.getDecryptedText();
            InitDBAccountPanelControls(dtoWizardData);
            InitPELTERIAAccountPanelControls(dtoWizardData);
        }
        
        /// <summary>
        /// Initialization of fields
        /// </summary>
        /// <param name="dtoUserWizardData"></param>
        private void InitPELTERIAAccountPanelControls(DTOMultipleUsersWizardData dtoUserWizardData)
        {
            log.Debug("InitPELTERIAAccountPanelInfo");
            // When CurrentFilter is a PELTERIAUser, its credentials prefill the account boxes;
            // otherwise the boxes keep their text.
            if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
            {
                tbPELTERIAUserName.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).PELTERIAUserName;
                tbPELTERIAPassword.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).PELTERIAPassword.getDecryptedText();
            }
            // The register link is shown only in wizard mode.
            if (IsInWizardMode)
                llblRegister.Visible = true;
            else
                llblRegister.Visible = false;
            if (dtoUserWizardData.CurrentDBSetting != null)
                cbDeleteFromAct.Checked = dtoUserWizardData.CurrentDBSetting.DeleteFromDB;
            log.Debug("/InitPELTERIAAccountPanelInfo");
        }

        /// <summary>
		/// Gets the text of the message displayed when the wizard asks about leaving the wizard.
		/// </summary>
		protected override string WizardAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("muserwizard.aborted"); }
		}

		/// <summary>
		/// Gets the text of the message displayed when the window asks about closing.
		/// </summary>
		protected override string DialogAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("muserwizard.setting.aborted"); }
		}
        
		/// <summary>
		/// Turns each grid row into a PELTERIAUser on CurrentDBSetting. A DefaultSettings row uses
		/// a blank PELTERIAUser as its filter; any other row uses the sync profile whose Name
		/// equals the row's Profile. In wizard mode both kinds become new users through the
		/// matching CreatePELTERIAUser overload. Outside wizard mode only default rows are added,
		/// directly, to the selected list entry.
		/// </summary>
		protected override object GetWizardData()
		{
            string dbAdminName;
            Password dbAdminPassword;

            dbAdminName = tbDBAdminUserName.Text;
            dbAdminPassword = new Password(tbDBAdminPassword.Text);
            
            DTOUserProfileInfo userData;
            DTOMultipleUsersWizardData wizardData = (DTOMultipleUsersWizardData)Controller.Data;

			for (int i = 0; i < dtoUserProfileInfoList.Length; i++)
            {
                userData = dtoUserProfileInfoList[i];
                // Sets the field that both CreatePELTERIAUser overloads read, so it must be set
                // before either is called for this row.
                m_isBrowseUser = m_browseUsers.Contains(userData);

                ISyncFilter pelteriaUserFilter = null;

				if( userData.DefaultSettings )
				{
					pelteriaUserFilter = new PELTERIAUser();

				}

                // The loop doesn't stop on a match, so when several profiles share a name the last
                // one is used.
                for (int j = 0; j < wizardData.CurrentDBSetting.SyncProfilesList.Count; j++)
                {
                    if (userData.Profile == wizardData.CurrentDBSetting.SyncProfilesList[j].Name)
                    {
						if( ! userData.DefaultSettings )
							pelteriaUserFilter = wizardData.CurrentDBSetting.SyncProfilesList[j] ;
                    }
                }
                if (pelteriaUserFilter is PELTERIAUser)
                {
                        if (IsInWizardMode)
                        {
							PELTERIAUser newPELTERIAUser = CreatePELTERIAUser(userData);
                            wizardData.CurrentDBSetting.AddPELTERIAUser(newPELTERIAUser);
                        }
                        else
                        {
                            // Outside wizard mode, the selected list entry replaces
                            // CurrentDBSetting and the blank filter itself is added, together with
                            // the delete-from-database flag.
                            wizardData.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;                            
                            wizardData.CurrentDBSetting.AddPELTERIAUser((PELTERIAUser) pelteriaUserFilter);
                            wizardData.CurrentDBSetting.DeleteFromDB = cbDeleteFromAct.Checked;
                        }
                }
				else
				{
					// Profile-based rows are added only in wizard mode, and the delete flag is
					// applied along with them.
					if( IsInWizardMode)
					{
						PELTERIAUser newPELTERIAUser = CreatePELTERIAUser( (SyncProfile) pelteriaUserFilter, userData);
						wizardData.CurrentDBSetting.AddPELTERIAUser(newPELTERIAUser);
						wizardData.CurrentDBSetting.DeleteFromDB = cbDeleteFromAct.Checked;
					}
				}
            }
			return wizardData;
		}

        /// <summary>
        /// Builds a profile-based user. Identity (id, full name) comes from the cache entry with
        /// the same database user name; credentials and per-user switches come from the row. Sync
        /// scope, field maps, account type and opportunity settings come from the profile. The
        /// cache lookup returns null for an unknown name, so the row's database user must exist in
        /// the selected database's cache.
        /// </summary>
        private PELTERIAUser CreatePELTERIAUser(SyncProfile profile, DTOUserProfileInfo userData)
        {
            PELTERIAUser newPELTERIAUser = new PELTERIAUser();

            PELTERIAUser cachePELTERIAUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, userData.DBUserName);

            newPELTERIAUser.id = cachePELTERIAUser.id;
            newPELTERIAUser.FullName = cachePELTERIAUser.FullName;
            newPELTERIAUser.PELTERIAUserName = userData.PELTERIAUserName;
            newPELTERIAUser.PELTERIAPassword = new Password(userData.PELTERIAPassword);
            newPELTERIAUser.UseProfile = true;
            newPELTERIAUser.SyncProfileID = profile.id;
            newPELTERIAUser.DBUserName = userData.DBUserName;
            newPELTERIAUser.DBPassword = new Password(userData.DBPassword);
            newPELTERIAUser.SyncPrivateContacts = userData.PrivateData;
            // Users synchronizing with the 'MelneBex - Classic Basic' (LS_Basic), cannot sync to secondary contacts
            if (IsPELTERIAUserAccountBasic(newPELTERIAUser))
                newPELTERIAUser.SyncSecondaryContacts = false;
            else
                newPELTERIAUser.SyncSecondaryContacts = userData.SecondaryContacts;

            newPELTERIAUser.SyncClearedActivities = userData.SyncClearedActivities;

            // OneWaySync is treated differently for browse users
            newPELTERIAUser.IsBrowseUser = m_isBrowseUser;
            // Browse users always get one-way sync; the four Allow flags come from the row in both
            // branches.
            if (m_isBrowseUser)
            {
                newPELTERIAUser.OneWaySync = true;
                newPELTERIAUser.AllowExport = userData.AllowExport;
                newPELTERIAUser.AllowImport = userData.AllowImport;
                newPELTERIAUser.AllowCalendarExport = userData.AllowCalendarExport;
                newPELTERIAUser.AllowCalendarImport = userData.AllowCalendarImport;
            }
            else
            {
                newPELTERIAUser.OneWaySync = userData.OneWaySync;
                newPELTERIAUser.AllowExport = userData.AllowExport;
                newPELTERIAUser.AllowImport = userData.AllowImport;
                newPELTERIAUser.AllowCalendarExport = userData.AllowCalendarExport;
                newPELTERIAUser.AllowCalendarImport = userData.AllowCalendarImport;
            }
           

            newPELTERIAUser.AllowSendAllData = userData.AllowSendAllData;
            // From here on, scope settings come from the profile, not from the row.
            newPELTERIAUser.SyncAllContacts = profile.SyncAllContacts;
            newPELTERIAUser.GroupsToSyncGUIDs = profile.GroupsToSyncGUIDs;
            newPELTERIAUser.GroupForNewContactsGUID = profile.GroupForNewContactsGUID;

            newPELTERIAUser.SyncActivities = profile.SyncActivities;
            newPELTERIAUser.SyncActivitiesFor = profile.SyncActivitiesFor;
            newPELTERIAUser.SyncActivitiesStarting = profile.SyncActivitiesStarting;
            newPELTERIAUser.SyncActivitiesEnding = profile.SyncActivitiesEnding;
            newPELTERIAUser.NumberHToSync = profile.NumberHToSync;
            newPELTERIAUser.NumberNToSync = profile.NumberNToSync;

            newPELTERIAUser.ActivityTypesToSync = profile.ActivityTypesToSync;
            newPELTERIAUser.NHTypesToSync = profile.NHTypesToSync;

            newPELTERIAUser.AlwaysSyncContactsCreatedByPELTERIA = profile.AlwaysSyncContactsCreatedByPELTERIA;
            newPELTERIAUser.FilterActivitiesStartDate = profile.FilterActivitiesStartDate;
            newPELTERIAUser.FilterByActivitesStartDate = profile.FilterByActivitesStartDate;
            newPELTERIAUser.FilterByOpenActivites = profile.FilterByOpenActivites;

            newPELTERIAUser.UserInfoList = profile.UserInfoList;

            newPELTERIAUser.AccountTypeName = profile.AccountTypeName;
            newPELTERIAUser.SecurityPurchased = profile.SecurityPurchased;
            newPELTERIAUser.PELTERIAPlusType = profile.PELTERIAPlusType;
			
			newPELTERIAUser.MapQSalesFields = profile.MapQSalesFields;
            // Field-map lists go through FieldMapUtil's clone helpers, while other profile arrays
            // such as GroupsToSyncGUIDs are assigned as they are.
            newPELTERIAUser.FieldInfoList = FieldMapUtil.CloneFieldInfoList(profile.FieldInfoList);
            newPELTERIAUser.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(profile.DTOFieldInfoList);
            newPELTERIAUser.ProcessesToSync = profile.ProcessesToSync;
            newPELTERIAUser.StatusesToSync = profile.StatusesToSync;
            newPELTERIAUser.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(profile.OpportunityFieldInfoList);
            newPELTERIAUser.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(profile.DTOOpportunityFieldInfoList);

            newPELTERIAUser.OpportunityUserInfoList = profile.OpportunityUserInfoList;

            return newPELTERIAUser;
        }
		/// <summary>
		/// Builds a user with default settings (UseProfile false). Identity comes from the cache;
		/// credentials, switches and account data come from the row; field lists and sync scope
		/// come from SetFieldInfoList. As in the other overload, the cache must contain the row's
		/// database user.
		/// </summary>
		private PELTERIAUser CreatePELTERIAUser( DTOUserProfileInfo userData)
		{
			PELTERIAUser newPELTERIAUser = new PELTERIAUser() ;

			PELTERIAUser cachePELTERIAUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, userData.DBUserName);

			newPELTERIAUser.id = cachePELTERIAUser.id;
			newPELTERIAUser.FullName = cachePELTERIAUser.FullName;
			newPELTERIAUser.PELTERIAUserName = userData.PELTERIAUserName;
			newPELTERIAUser.PELTERIAPassword = new Password(userData.PELTERIAPassword);
			newPELTERIAUser.UseProfile = false ; 
			newPELTERIAUser.DBUserName = userData.DBUserName;
			newPELTERIAUser.DBPassword = new Password(userData.DBPassword);
			newPELTERIAUser.SyncPrivateContacts = userData.PrivateData;
			// Users synchronizing with the 'MelneBex - Classic Basic' (LS_Basic), cannot sync to secondary contacts
			if (IsPELTERIAUserAccountBasic(newPELTERIAUser))
				newPELTERIAUser.SyncSecondaryContacts = false;
			else
				newPELTERIAUser.SyncSecondaryContacts = userData.SecondaryContacts;

			// OneWaySync is treated differently for browse users
			newPELTERIAUser.IsBrowseUser = m_isBrowseUser;
            newPELTERIAUser.SyncClearedActivities = userData.SyncClearedActivities;

            if (m_isBrowseUser)
			{
				// Hasn't OneWaySync of profile after user data is enriched 
				newPELTERIAUser.OneWaySync = true; // Differently than 'userData.OneWaySync', hardcoded 'true'
				newPELTERIAUser.AllowExport = userData.AllowExport;
				newPELTERIAUser.AllowImport = userData.AllowImport;
				newPELTERIAUser.AllowCalendarExport = userData.AllowCalendarExport;
				newPELTERIAUser.AllowCalendarImport = userData.AllowCalendarImport;
			}
			else
			{
				newPELTERIAUser.OneWaySync = userData.OneWaySync;
				newPELTERIAUser.AllowExport = userData.AllowExport;
				newPELTERIAUser.AllowImport = userData.AllowImport;
				newPELTERIAUser.AllowCalendarExport = userData.AllowCalendarExport;
				newPELTERIAUser.AllowCalendarImport = userData.AllowCalendarImport;
			}			

            newPELTERIAUser.AllowSendAllData = userData.AllowSendAllData;
			
			DTODBCache dtoCache = GetDatabaseCache();

			// Account type, security and plus type were put into the row by CreateUserListViewItem
			// from the last account status response.
			newPELTERIAUser.AccountTypeName = userData.AccountTypeName;
			newPELTERIAUser.SecurityPurchased = userData.SecurityPurchased;
			newPELTERIAUser.PELTERIAPlusType = userData.PELTERIAPlusType;
			newPELTERIAUser.MapQSalesFields = userData.MapQSalesFields;
			
			// SyncAllContacts is set only when the contact allowance covers the database. For
			// example, Silver allows 30000, so a 20000-contact database gets all contacts, while a
			// plain allowance of 15000 leaves the flag at its default.
			int maxContacts = GetMaxContactsNo(newPELTERIAUser.AccountTypeName, newPELTERIAUser.PELTERIAPlusType);
			if( maxContacts >= dtoCache.DBContactsNumber )
				newPELTERIAUser.SyncAllContacts = true;

			// SetFieldInfoList fills field maps, activity and NHTypeList types, groups, processes
			// and statuses from the cache.
			SetFieldInfoList(newPELTERIAUser);
			// If no field list came from the cache, the main controller is asked to create one for
			// this user. The lists are then read from the cache entry found at the start.
			if( newPELTERIAUser.FieldInfoList == null || newPELTERIAUser.FieldInfoList.Length == 0 )
			{

				MainController mainController = ((MultipleUsersWizardController)Controller).GetMainController();
				mainController.CreateFieldInfoListDataForUser( (HHCDBSettings)lbActDatabases.SelectedItem,
					newPELTERIAUser.DBUserName, newPELTERIAUser.DBPassword.getDecryptedText(), dtoCache, 
					false, newPELTERIAUser.AccountTypeName);
				newPELTERIAUser.FieldInfoList = cachePELTERIAUser.FieldInfoList;
				newPELTERIAUser.DTOFieldInfoList = cachePELTERIAUser.DTOFieldInfoList;
			}

			return newPELTERIAUser;
		}
		/// <summary>
		/// The allowance depends on the plus type only: 15000 base, plus 15000 for Silver and 30000
		/// for Gold, giving 15000, 30000 or 45000. The account type argument doesn't change the
		/// result.
		/// </summary>
		private int GetMaxContactsNo(AccountTypeName accTypeName, PELTERIAPlusType pelteriaPlusType)
		{
			int contactsUp = 0; 
			if( pelteriaPlusType.Equals(PELTERIAPlusType.Silver))		contactsUp=15000 ; 
			else if( pelteriaPlusType.Equals(PELTERIAPlusType.Gold))	contactsUp=30000 ; 
			
			return 15000 + contactsUp;
		}
    
        private bool IsPELTERIAUserAccountNative(PELTERIAUser pelteriaUser)
        {
                return false; 
        }

        /// <summary>
        /// True for the five basic account types: plain, trial, the two offline trial variants and
        /// one-time. CreatePELTERIAUser turns secondary contacts off for them.
        /// </summary>
        private bool IsPELTERIAUserAccountBasic(PELTERIAUser pelteriaUser)
        {
            if (pelteriaUser.AccountTypeName.Equals(AccountTypeName.registered_basic) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.registered_trial_basic) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.registered_offline_exchange_trial_basic) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.registered_offline_outlook_trial_basic) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.registered_onetime_basic))
                return true;
            else return false;
        }
		
        /// <summary>
        /// Completes a new user from the selected database's cache. Everything happens only when
        /// the user has no FieldInfoList yet, so a user that already has one is left unchanged.
        /// </summary>
        private void SetFieldInfoList(PELTERIAUser newPELTERIAUser)
        {

            DTOMultipleUsersWizardData dtoWizardData = (DTOMultipleUsersWizardData)Controller.Data;
            if (newPELTERIAUser != null)
            {                
                PELTERIAFieldInfo[] fieldInfoList = newPELTERIAUser.FieldInfoList;
                DTOFieldInfo[] dtoFieldInfoList = newPELTERIAUser.DTOFieldInfoList;
                PELTERIAOpportunityFieldInfo[] oppFieldInfoList = newPELTERIAUser.OpportunityFieldInfoList;
                DTOOpportunityFieldInfo[] dtoOppFieldInfoList = newPELTERIAUser.DTOOpportunityFieldInfoList;

                if (fieldInfoList == null ) 
                {
                    DTODBCache dtoCache = GetDatabaseCache();

                    if (dtoCache != null)
                    {
                        // Finds the cache entry whose database user name matches
                        // case-insensitively. Setting i to the length stops the loop at the first
                        // match.
                        for (int i = 0; i < dtoCache.DBUserInfoList.Length; i++)
                            if (dtoCache.UserList[i].DBUserName.ToUpper() == newPELTERIAUser.DBUserName.ToUpper())
                            {
                                fieldInfoList = dtoCache.UserList[i].FieldInfoList;
                                dtoFieldInfoList = dtoCache.UserList[i].DTOFieldInfoList;
                                oppFieldInfoList = dtoCache.UserList[i].OpportunityFieldInfoList;
                                dtoOppFieldInfoList = dtoCache.UserList[i].DTOOpportunityFieldInfoList;

                                i = dtoCache.DBUserInfoList.Length;
                            }
                        // Field lists are taken from the cache entry only when the user has no DTO
                        // list yet, and both lists go through the clone helpers.
                        if (newPELTERIAUser.DTOFieldInfoList == null)
                        { 
                            newPELTERIAUser.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(dtoFieldInfoList);
                            newPELTERIAUser.FieldInfoList = FieldMapUtil.CloneFieldInfoList(fieldInfoList);
                        }
                        // From here on, fieldInfoList and dtoFieldInfoList refer to the user's own
                        // lists, so the slot writes below change the user.
                        fieldInfoList = newPELTERIAUser.FieldInfoList;
                        dtoFieldInfoList = newPELTERIAUser.DTOFieldInfoList;

                        // With MapQSalesFields on, each known key in the database's
                        // QSalesRealFieldNames is written into a fixed slot. Handheld name userN
                        // goes to index N + 22, e.g. CUST_QB_Terms goes to user47 at index 69.
                        // Both lists must therefore hold at least 73 entries, and keys matching
                        // none of the seven prefixes are skipped.
                        if (fieldInfoList != null && dtoFieldInfoList != null && newPELTERIAUser.MapQSalesFields)
                        {
                            Hashtable qsalesRealFieldNames = dtoWizardData.CurrentDBSetting.QSalesRealFieldNames;
                            IDictionaryEnumerator idqsalesRealFieldNames = qsalesRealFieldNames.GetEnumerator();
                            string key = "";
                            PELTERIAFieldStruct val;
                            PELTERIAFieldInfo fieldInfo = new PELTERIAFieldInfo();
                            while (idqsalesRealFieldNames.MoveNext())
                            {
                                key = (string)idqsalesRealFieldNames.Key;
                                val = (PELTERIAFieldStruct)idqsalesRealFieldNames.Value;
                                // Prefixes are tested with StartsWith in this order, so a key such
                                // as CUST_QB_TotalBalance_2 still maps to user44.
                                if (key.StartsWith("CUST_QB_TotalBalance"))
                                {
                                    // The field info and its DTO entry in the same slot get the
                                    // same database name, display name and flags, so the two lists
                                    // stay in step.
                                    fieldInfo = new PELTERIAFieldInfo(key, "user44", val.DisplayName, false, FieldSecurityAccess.Edit, val.AllowEmpty, val.AllowMultiSelect);
                                    fieldInfoList[66] = fieldInfo;
                                    dtoFieldInfoList[66].SetFieldStruct(val);
                                    dtoFieldInfoList[66].DBName = key;
                                    dtoFieldInfoList[66].DisplayName = val.DisplayName;
                                    dtoFieldInfoList[66].HHName = "user44";
                                    dtoFieldInfoList[66].AllowEmpty = val.AllowEmpty;
                                    dtoFieldInfoList[66].AllowMultiSelect = val.AllowMultiSelect;
                                    dtoFieldInfoList[66].PELTERIADataType = val.PELTERIADataType;
                                    dtoFieldInfoList[66].UserDefinedName = val.DisplayName;
                                }
                                else if (key.StartsWith("CUST_QB_PastDueTotal"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user45", val.DisplayName, false, FieldSecurityAccess.Edit, val.AllowEmpty, val.AllowMultiSelect);
                                    fieldInfoList[67] = fieldInfo;
                                    dtoFieldInfoList[67].SetFieldStruct(val);
                                    dtoFieldInfoList[67].DBName = key;
                                    dtoFieldInfoList[67].DisplayName = val.DisplayName;
                                    dtoFieldInfoList[67].HHName = "user45";
                                    dtoFieldInfoList[67].AllowEmpty = val.AllowEmpty;
                                    dtoFieldInfoList[67].AllowMultiSelect = val.AllowMultiSelect;
                                    dtoFieldInfoList[67].PELTERIADataType = val.PELTERIADataType;
                                    dtoFieldInfoList[67].UserDefinedName = val.DisplayName;
                                }
                                else if (key.StartsWith("CUST_STTotal"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user46", val.DisplayName, false, FieldSecurityAccess.Edit, val.AllowEmpty, val.AllowMultiSelect);
                                    fieldInfoList[68] = fieldInfo;
                                    dtoFieldInfoList[68].SetFieldStruct(val);
                                    dtoFieldInfoList[68].DBName = key;
                                    dtoFieldInfoList[68].DisplayName = val.DisplayName;
                                    dtoFieldInfoList[68].HHName = "user46";
                                    dtoFieldInfoList[68].AllowEmpty = val.AllowEmpty;
                                    dtoFieldInfoList[68].AllowMultiSelect = val.AllowMultiSelect;
                                    dtoFieldInfoList[68].PELTERIADataType = val.PELTERIADataType;
                                    dtoFieldInfoList[68].UserDefinedName = val.DisplayName;
                                }
                                else if (key.StartsWith("CUST_QB_Terms"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user47", val.DisplayName, false, FieldSecurityAccess.Edit, val.AllowEmpty, val.AllowMultiSelect);
                                    fieldInfoList[69] = fieldInfo;
                                    dtoFieldInfoList[69].SetFieldStruct(val);
                                    dtoFieldInfoList[69].DBName = key;
                                    dtoFieldInfoList[69].DisplayName = val.DisplayName;
                                    dtoFieldInfoList[69].HHName = "user47";
                                    dtoFieldInfoList[69].AllowEmpty = val.AllowEmpty;
                                    dtoFieldInfoList[69].AllowMultiSelect = val.AllowMultiSelect;
                                    dtoFieldInfoList[69].PELTERIADataType = val.PELTERIADataType;
                                    dtoFieldInfoList[69].UserDefinedName = val.DisplayName;
                                }
                                else if (key.StartsWith("CUST_QB_CreditLimit"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user48", val.DisplayName, false, FieldSecurityAccess.Edit, val.AllowEmpty, val.AllowMultiSelect);
                                    fieldInfoList[70] = fieldInfo;
                                    dtoFieldInfoList[70].SetFieldStruct(val);
                                    dtoFieldInfoList[70].DBName = key;
                                    dtoFieldInfoList[70].DisplayName = val.DisplayName;
                                    dtoFieldInfoList[70].HHName = "user48";
                                    dtoFieldInfoList[70].AllowEmpty = val.AllowEmpty;
                                    dtoFieldInfoList[70].AllowMultiSelect = val.AllowMultiSelect;
                                    dtoFieldInfoList[70].PELTERIADataType = val.PELTERIADataType;
                                    dtoFieldInfoList[70].UserDefinedName = val.DisplayName;
                                }
                                else if (key.StartsWith("CUST_STLastInvoiceDate"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user49", val.DisplayName, false, FieldSecurityAccess.Edit, val.AllowEmpty, val.AllowMultiSelect);
                                    fieldInfoList[71] = fieldInfo;
                                    dtoFieldInfoList[71].SetFieldStruct(val);
                                    dtoFieldInfoList[71].DBName = key;
                                    dtoFieldInfoList[71].DisplayName = val.DisplayName;
                                    dtoFieldInfoList[71].HHName = "user49";
                                    dtoFieldInfoList[71].AllowEmpty = val.AllowEmpty;
                                    dtoFieldInfoList[71].AllowMultiSelect = val.AllowMultiSelect;
                                    dtoFieldInfoList[71].PELTERIADataType = val.PELTERIADataType;
                                    dtoFieldInfoList[71].UserDefinedName = val.DisplayName;
                                }
                                else if (key.StartsWith("CUST_STFirstInvoiceDate"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user50", val.DisplayName, false, FieldSecurityAccess.Edit, val.AllowEmpty, val.AllowMultiSelect);
                                    fieldInfoList[72] = fieldInfo;
                                    dtoFieldInfoList[72].SetFieldStruct(val);
                                    dtoFieldInfoList[72].DBName = key;
                                    dtoFieldInfoList[72].DisplayName = val.DisplayName;
                                    dtoFieldInfoList[72].HHName = "user50";
                                    dtoFieldInfoList[72].AllowEmpty = val.AllowEmpty;
                                    dtoFieldInfoList[72].AllowMultiSelect = val.AllowMultiSelect;
                                    dtoFieldInfoList[72].PELTERIADataType = val.PELTERIADataType;
                                    dtoFieldInfoList[72].UserDefinedName = val.DisplayName;
                                }
                            }
                        }
                        else if (fieldInfoList != null && dtoFieldInfoList != null)
                        {
                            // With mapping off, the same seven slots are reset to blank "Custom
                            // field" entries, but only for keys that are present in
                            // QSalesRealFieldNames.
                            Hashtable qsalesRealFieldNames = dtoWizardData.CurrentDBSetting.QSalesRealFieldNames;
                            IDictionaryEnumerator idqsalesRealFieldNames = qsalesRealFieldNames.GetEnumerator();
                            string key = "";
                            PELTERIAFieldStruct val;
                            PELTERIAFieldInfo fieldInfo = new PELTERIAFieldInfo();
                            while (idqsalesRealFieldNames.MoveNext())
                            {
                                key = (string)idqsalesRealFieldNames.Key;
                                val = (PELTERIAFieldStruct)idqsalesRealFieldNames.Value;
                                if (key.StartsWith("CUST_QB_TotalBalance"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user44", "Custom field", false, FieldSecurityAccess.Edit, true, false);
                                    fieldInfoList[66] = fieldInfo;

                                    dtoFieldInfoList[66].DBName = "";
                                    dtoFieldInfoList[66].DisplayName = "";
                                    dtoFieldInfoList[66].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[66].HHName = "user44";
                                }
                                else if (key.StartsWith("CUST_QB_PastDueTotal"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user45", "Custom field", false, FieldSecurityAccess.Edit, true, false);
                                    fieldInfoList[67] = fieldInfo;
                                    dtoFieldInfoList[67].DBName = "";
                                    dtoFieldInfoList[67].DisplayName = "";
                                    dtoFieldInfoList[67].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[67].HHName = "user45";
                                }
                                else if (key.StartsWith("CUST_STTotal"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user46", "Custom field", false, FieldSecurityAccess.Edit, true, false);
                                    fieldInfoList[68] = fieldInfo;
                                    dtoFieldInfoList[68].DBName = "";
                                    dtoFieldInfoList[68].DisplayName = "";
                                    dtoFieldInfoList[68].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[68].HHName = "user46";
                                }
                                else if (key.StartsWith("CUST_QB_Terms"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user47", "Custom field", false, FieldSecurityAccess.Edit, true, false);
                                    fieldInfoList[69] = fieldInfo;
                                    dtoFieldInfoList[69].DBName = "";
                                    dtoFieldInfoList[69].DisplayName = "";
                                    dtoFieldInfoList[69].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[69].HHName = "user47";
                                }
                                else if (key.StartsWith("CUST_QB_CreditLimit"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user48", "Custom field", false, FieldSecurityAccess.Edit, true, false);
                                    fieldInfoList[70] = fieldInfo;
                                    dtoFieldInfoList[70].DBName = "";
                                    dtoFieldInfoList[70].DisplayName = "";
                                    dtoFieldInfoList[70].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[70].HHName = "user48";
                                }
                                else if (key.StartsWith("CUST_STLastInvoiceDate"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user49", "Custom field", false, FieldSecurityAccess.Edit, true, false);
                                    fieldInfoList[71] = fieldInfo;
                                    dtoFieldInfoList[71].DBName = "";
                                    dtoFieldInfoList[71].DisplayName = "";
                                    dtoFieldInfoList[71].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[71].HHName = "user49";
                                }
                                else if (key.StartsWith("CUST_STFirstInvoiceDate"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user50", "Custom field", false, FieldSecurityAccess.Edit, true, false);
                                    fieldInfoList[72] = fieldInfo;
                                    dtoFieldInfoList[72].DBName = "";
                                    dtoFieldInfoList[72].DisplayName = "";
                                    dtoFieldInfoList[72].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[72].HHName = "user50";
                                }
                            }
                        }

                        // Opportunity field lists are filled from the cache entry only when the
                        // user has none.
                        if (newPELTERIAUser.DTOOpportunityFieldInfoList == null)
                        {
                            newPELTERIAUser.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(dtoOppFieldInfoList);
                            newPELTERIAUser.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(oppFieldInfoList);
                        }

                        // Only activity types whose IsDefaultType returns true for their own id
                        // are included; NHTypeList entries follow the same rule below.
                        ArrayList actList = new ArrayList();

                        for (int i = 0; i < dtoCache.ActivityTypeList.Length; i++)
                        {
                            if (dtoCache.ActivityTypeList[i].IsDefaultType(dtoCache.ActivityTypeList[i].id))
                                actList.Add(dtoCache.ActivityTypeList[i]);
                        }
                        newPELTERIAUser.ActivityTypesToSync = (PELTERIAActivityType[])actList.ToArray(typeof(PELTERIAActivityType));

                        ArrayList nhList = new ArrayList();
                        for (int i = 0; i < dtoCache.NHTypeList.Length; i++)
                        {
                            if (dtoCache.NHTypeList[i].IsDefaultType(dtoCache.NHTypeList[i].id))
                                nhList.Add(dtoCache.NHTypeList[i]);
                        }
                        newPELTERIAUser.NHTypesToSync = (PELTERIANoteHistoryType[])nhList.ToArray(typeof(PELTERIANoteHistoryType));

                        // New users sync only the group named by GroupForNewContactsGUID, every
                        // process in the cache, and only the Open status.
                        newPELTERIAUser.GroupsToSyncGUIDs = new string[] { newPELTERIAUser.GroupForNewContactsGUID };
                        newPELTERIAUser.ProcessesToSync = dtoCache.ProcessList ;
                       
						newPELTERIAUser.StatusesToSync = new string[1] { "Open" };
                    }
                }
            }
        }

        /// <summary>
        /// Full validation for the step being left, with error markers and messages. The Add users
        /// and profile steps return true here, and each added user is checked through
        /// IsPELTERIAUnique instead.
        /// </summary>
        protected override bool ValidateCurrentViewData(int viewState)
        {
            if (viewState == (int)MultipleUsersWizardState.AddDatabase)
                return ValidateDBAccountData();
            else if (viewState == (int)MultipleUsersWizardState.AddUsers)
                return ValidateUsersData();
            else if (viewState == (int)MultipleUsersWizardState.SyncProfiles)
                return ValidateProfilesData();
            else return true;
        }

        /// <summary>
        /// Fails for an empty name. In wizard mode it also fails when any configured database
        /// already has a user with this PELTERIA name (case-insensitive). It then warns about other
        /// sync products when m_accountTypeName is none of the seven listed registered types, so
        /// TestInternetConnection must have set that field first.
        /// </summary>
        private bool ValidatePELTERIAUserAccount()
        {
            if (tbPELTERIAUserName.Text.Equals(""))
                return false;
            if (!IsInWizardMode)
                return true;

            MainController mainController = ((MultipleUsersWizardController)Controller).GetMainController();
            HHCDBSettings[] dbSettingsList = mainController.ConfigurationManager.DBSettingsList;
            PELTERIAUser pelteriaUser;

            foreach (HHCDBSettings dbSetting in dbSettingsList)
            {
                for (int i = 0; i < dbSetting.UserList.Length; i++)
                {
                    pelteriaUser = dbSetting.UserList[i];
                    if (pelteriaUser.PELTERIAUserName.ToUpper().Equals(tbPELTERIAUserName.Text.ToUpper()))
                        return false;
                }
            }

            if (!m_accountTypeName.Equals(AccountTypeName.registered) &&
                !m_accountTypeName.Equals(AccountTypeName.registered_trial) &&
                !m_accountTypeName.Equals(AccountTypeName.registered_onetime) &&
                !m_accountTypeName.Equals(AccountTypeName.registered_gold) &&
                !m_accountTypeName.Equals(AccountTypeName.registered_silver) &&
                !m_accountTypeName.Equals(AccountTypeName.registered_consultant_suite) &&
                !m_accountTypeName.Equals(AccountTypeName.registered_consultant_suite_trial))
                GlobalUtils.Message("If you are currently using any other synchronization products, we \n" +
                    "recommend turning them off before using MelneBex - Classic.\n\n" +
                    "Failure to do so may duplicate or damage your information.", MessageBoxIcon.Warning);

            return true;
        }

        /// <summary>
        /// Tests the login to the server with the given account and reads the account status.
        /// </summary>
        /// <returns></returns>
        private bool TestInternetConnection(string userName, string pwd)
        {
            // The result is true only when the server accepts the login and the account isn't an
            // API1 or API2 subscription. A failing status request is only logged, so the login
            // still counts. Any other exception becomes a warning, shown after the progress form
            // closes.
            bool test = false;
            bool disconnect = false;
            string errorMessage = "";
            PELTERIAHttpManager httpManager = null;

            try
            {
                string initialMessage = WinUIUtils.getResourceString("userwizard.testconnection.pb") + tbPELTERIAUserName.Text;
                DisplayProgressForm(initialMessage);


                Cursor.Current = Cursors.WaitCursor;

                httpManager = new PELTERIAHttpManager();
                MainController mController = ((MultipleUsersWizardController)Controller).GetMainController();
                PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)mController.ConfigurationManager.AppSettings;
				
                // The proxy setting is static on PELTERIAHttpManager, so it is refreshed on every
                // test. It is set when enabled, cleared when disabled, and left as it is when no
                // proxy is configured.
                ProxySettings proxySetting = appSettings.Proxy;
                if (proxySetting != null)
                {
                    if (proxySetting.Enabled)
                        PELTERIAHttpManager.ProxySetting = proxySetting;
                    else
                        PELTERIAHttpManager.ProxySetting = null;
                }
                if (httpManager.TestLoginRequest(mController.ConfigurationManager.AppSettings.PELTERIAServer, userName, pwd))
                {
					
                    test = true;
                    DTOAccountStatusResponse accountStatusResponse = new DTOAccountStatusResponse();

                    try
                    {
                        accountStatusResponse = httpManager.AccountStatusRequest(mController.ConfigurationManager.AppSettings.PELTERIAServer, userName, pwd);
                        // Account fields change only when a response arrives; otherwise they keep
                        // the values from the previous test.
                        if (accountStatusResponse != null)
                        {
							m_accountTypeName = accountStatusResponse.PELTERIAAccountTypeName;
							m_securityPurchased = accountStatusResponse.SecurityPurchased;
							m_pelteriaPlusType = accountStatusResponse.PELTERIAPlusType;
							m_subscriptionType = accountStatusResponse.SubscriptionType;
							if(m_subscriptionType.Equals(SubscriptionType.API1) || m_subscriptionType.Equals(SubscriptionType.API2))		
							{	
								disconnect = true;
								errorMessage = "This username is configured as an API account.  It cannot be used with MelneBex Classic software. \r\nPlease contact PELTERIA Support.";
								m_pelteriaConnectionErrorMessage = errorMessage;
								test = false;	
							}
								
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error - testInternetConnection AccountStatusResponse error: " + ex.Message, ex);
                    }
                }
            }
            catch (Exception exc)
            {
                errorMessage = WinUIUtils.getResourceString("userwizard.testconnection.error") + exc.Message;
                m_pelteriaConnectionErrorMessage = errorMessage;
                disconnect = true;
                log.Error("Error - testInternetConnection: " + exc.Message, exc);
            }
            finally
            {
                // The finally block runs on every path, so the progress form is closed before any
                // warning box appears.
                ProgressForm.CloseForm();

                if (disconnect)
                    GlobalUtils.Message(errorMessage, MessageBoxIcon.Warning);

                Cursor.Current = Cursors.Default;
                httpManager = null;
            }

            return test;
        }

        /// <summary>
        /// Runs the server test, then the duplicate-name check, then the database login test if the
        /// server test passed, storing each outcome in a control's Tag. Those controls are then
        /// passed to the IsDataValid validators. The single &amp; makes every FieldIsValid call
        /// run, so each failing box gets its own marker; e.g. a rejected server login marks
        /// tbPELTERIAPassword while tbDBPassword stays valid.
        /// </summary>
        private bool ValidatePELTERIAAccountData()
        {
            FormValidator.ControlValidator requiredValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            FormValidator.ControlValidator pelteriaConnectionValidator = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            FormValidator.ControlValidator dbConnectionValidator = new FormValidator.ControlValidator(FormValidator.IsDataValid);

            tbPELTERIAPassword.Tag = TestInternetConnection(tbPELTERIAUserName.Text, tbPELTERIAPassword.Text);

            FormValidator.ControlValidator pelteriaUserValidator = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            bool PELTERIAUserAccount = ValidatePELTERIAUserAccount();
            // A database entry must be selected in the list, since its file name is read directly.
            string dbFileName = ((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName;
            // A failed server test sets the database Tag to true so that only the server error is
            // reported.
            if ((bool)tbPELTERIAPassword.Tag == false)
                tbDBPassword.Tag = true;
            else {
                tbDBPassword.Tag = TestDatabaseConnection((string)cmbDBUserName.Text, tbDBPassword.Text, dbFileName, m_accountTypeName);
            }
            string msg = "";
            // The empty-name message overrides the duplicate message because it is checked second.
            if(!PELTERIAUserAccount)
                msg = WinUIUtils.getResourceString("userwizard.validation.userexist");
            if (tbPELTERIAUserName.Text.Equals(""))
                msg = WinUIUtils.getResourceString("userwizard.validation.hhcuser");
            tbPELTERIAUserName.Tag = PELTERIAUserAccount && !tbPELTERIAUserName.Text.Equals("");

            bool isValid = FormValidator.FieldIsValid(epDialogErrorProvider, tbPELTERIAUserName, msg,
                                pelteriaUserValidator) &
                            FormValidator.FieldIsValid(epDialogErrorProvider, tbPELTERIAPassword,
                                WinUIUtils.getResourceString("userwizard.validation.hhcpasword"), requiredValidator) &
                            FormValidator.FieldIsValid(epDialogErrorProvider, tbDBPassword, m_dbConnectionErrorMessage, dbConnectionValidator) &
                            FormValidator.FieldIsValid(epDialogErrorProvider, tbPELTERIAPassword, m_pelteriaConnectionErrorMessage, pelteriaConnectionValidator);
            // Only one message box is shown, picked in this order: duplicate name, empty name,
            // empty password, then the stored connection errors. Those error texts are cleared
            // once used.
            if (!isValid)
            {
                if (!PELTERIAUserAccount)
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.userexist"), MessageBoxIcon.Warning);
                else if (tbPELTERIAUserName.Text.Equals(""))
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.hhcuser"), MessageBoxIcon.Warning);
                else if (tbPELTERIAPassword.Text.Equals(""))
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.hhcpasword"), MessageBoxIcon.Warning);
                else
                {
                    if (m_pelteriaConnectionErrorMessage != "")
                    {
                        log.Warn("Connection error: " + m_pelteriaConnectionErrorMessage);
                        m_pelteriaConnectionErrorMessage = "";
                    }
                    if (m_dbConnectionErrorMessage != "")
                    {
                        GlobalUtils.Message(m_dbConnectionErrorMessage);
                        m_dbConnectionErrorMessage = "";
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Next from the Add users step needs at least one user in the list.
        /// </summary>
        private bool ValidateAddUsers_next()
        {
            if (lvUsers.Items.Count > 0)
                    return true;
            else
                return false;
        }

        /// <summary>
        /// Next from the profile step needs every row to use default settings or to name a profile;
        /// GetWizardData relies on this.
        /// </summary>
        private bool ValidatesSyncProfiles_next()
        {
            for (int i = 0; dtoUserProfileInfoList.Length > i; i++)
            {
                if ((dtoUserProfileInfoList[i].Profile == "" && !(dtoUserProfileInfoList[i]).DefaultSettings))
                {                    
                    return false;
                }
            }
            return true;

        }



        /// <summary>
        /// Marks tbDatabase and the admin name box when they are empty, and shows one message, the
        /// database message taking precedence.
        /// </summary>
        private bool ValidateDBAccountData()
        {
            string dbFile = "";
            if (lbActDatabases.SelectedItem != null)
                dbFile = ((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName;
            else
                dbFile = tbDatabase.Text;
            FormValidator.ControlValidator requiredValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

            bool isValid = FormValidator.FieldIsValid(epDialogErrorProvider, tbDatabase,
                                WinUIUtils.getResourceString("warn.database.cannot.empty"), requiredValidator) &
                            FormValidator.FieldIsValid(epDialogErrorProvider, tbDBAdminUserName,
                                WinUIUtils.getResourceString("warn.admin.cannot.empty"), requiredValidator);

            if (!isValid)
            {
                if (tbDatabase.Text == "")
                    GlobalUtils.Message(WinUIUtils.getResourceString("warn.database.cannot.empty"), MessageBoxIcon.Warning);
                else
                    GlobalUtils.Message(WinUIUtils.getResourceString("warn.admin.cannot.empty"), MessageBoxIcon.Warning);
            }
            return isValid;
        }


		/// <summary>
		/// Quiet version of the step checks, used by UpdateCommandOK to enable Next. It sets no
		/// markers and shows no messages.
		/// </summary>
		private bool ValidateCurrentViewData_next(int viewState)
		{
			if( viewState == (int)MultipleUsersWizardState.AddDatabase )
				return ValidateDBAccountData_next();
            else if (viewState == (int)MultipleUsersWizardState.AddUsers)
                return ValidateAddUsers_next();
            else if (viewState == (int)MultipleUsersWizardState.SyncProfiles)
                return ValidatesSyncProfiles_next();
            else return true;
		}

		/// <summary>
		/// Calls the HasTextValidator delegate directly, so nothing is marked on screen.
		/// </summary>
		private bool ValidateDBAccountData_next()
		{
			FormValidator.ControlValidator requiredValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            bool isValid = requiredValidator(tbDatabase)
                            & requiredValidator(tbDBAdminUserName); 
            return isValid;
		}

        private bool ValidateDatabaseData()
        {
            FormValidator.ControlValidator requiredValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            return true;
        }

        private bool ValidateUsersData()
        {
            FormValidator.ControlValidator requiredValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

            return true;
        }

        private bool ValidateProfilesData() 
        {
            FormValidator.ControlValidator requiredValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            return true;
        }

		/// <summary>
		/// Initialize the dialog window.
		/// </summary>
		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// In design mode the form returns before touching the grid or the controller.
			if (this.DesignMode)
			{
				return;
			}
            // The table style is created before binding, so the grid shows its columns for the
            // array from the start.
            CreateUserProfilesTableStyle();

            dgUserProfiles.DataSource = dtoUserProfileInfoList;

			dgUserProfiles.Click += new EventHandler(OnProfiles_Click);

            EnableDBControls();
            EnableUserControls();
            

			base.OnForm_Load(sender, e);
            SetFormTitle();
            
            InitializeDataGridToolTip();

            m_isFormInitialized = true;
        }
        
        /// <summary>
        /// With no listed databases, the list and its label are hidden and the details move left to
        /// x 125, with Browse at 369. Otherwise an entry is selected if none is, and the details
        /// sit right of the list at x 236, with Browse at 472.
        /// </summary>
        private void EnableDBControls()
        {
            int offsetX = 236;
            int tempOffSetX = 125;
            
            if (lbActDatabases.Items.Count >= 0)
            {
                SetDBControlsEnabled(true);
                if (lbActDatabases.Items.Count == 0)
                {
                    lbActDatabases.Visible = false;
                    lblDatabases.Visible = false;
                    ChangeDBControlsLocation(tempOffSetX);
                    btnAddDB.Location = new Point(369, 81);
                }
                else
                {
                    if (lbActDatabases.SelectedItem == null)
                        lbActDatabases.SelectedIndex = 0;
                    lbActDatabases.Visible = true;
                    lblDatabases.Visible = true;
                    ChangeDBControlsLocation(offsetX);
                    btnAddDB.Location = new Point(472, 81);
                }
            }
        }

        /// <summary>
        /// Only x changes; each control keeps a fixed y, so both layouts share the same rows.
        /// </summary>
        private void ChangeDBControlsLocation(int x)
        {
            lblDatabaseName.Location = new Point(x, 58);
            tbDatabase.Location = new Point(x, 82);
            lblDBAdminUserName.Location = new Point(x, 128);
            tbDBAdminUserName.Location = new Point(x, 153);
            lblDBAdminPassword.Location = new Point(x, 198);
            tbDBAdminPassword.Location = new Point(x, 221);
            llblAdminHelp.Location = new Point(x, 253);
        }

        /// <summary>
        /// The admin password box is enabled only once an admin name is present, regardless of the
        /// argument.
        /// </summary>
        private void SetDBControlsEnabled(bool enabled)
        {
            tbDBAdminUserName.Enabled = enabled;
            if (tbDBAdminUserName.Text.Equals(""))
                tbDBAdminPassword.Enabled = false;
            else tbDBAdminPassword.Enabled = true;
        }

        /// <summary>
        /// Enablement chain for the Add users step. Choosing a database user enables its password
        /// and the PELTERIA user name; a non-empty PELTERIA name then enables the PELTERIA password
        /// and the retrieve link.
        /// </summary>
        private void EnableUserControls()
        {
            if (cmbDBUserName.SelectedIndex < 0)
            {
                tbDBPassword.Enabled = false;
                SetUserControlsEnabled(false);
            }
            else
            {
                tbDBPassword.Enabled = true;
                SetUserControlsEnabled(true);
            }
        }

        /// <summary>
        /// Case-insensitive file name match against all settings known to the main controller, not
        /// only the listed ones.
        /// </summary>
        private bool DatabaseExist(string databaseFileName)
        {
            string dbFileName;
            MainController mController = ((MultipleUsersWizardController)Controller).GetMainController();
            ArrayList dbSettingsList = mController.GetDBSettings();

            for (int i = 0; i < dbSettingsList.Count; i++)
            {
                dbFileName = ((HHCDBSettings)dbSettingsList[i]).DatabaseFileName;
                if (dbFileName.ToUpper().Equals(databaseFileName.ToUpper()))
                    return true;
            }
            return false;
        }

        private void SetUserControlsEnabled(bool enabled)
        {
            // Labels copy the enabled state of their boxes, so tbDBPassword must be set before
            // this runs, as EnableUserControls does.
            lblDBPassword.Enabled = tbDBPassword.Enabled;
            tbPELTERIAUserName.Enabled = enabled;
            lblPELTERIAUserName.Enabled = tbPELTERIAUserName.Enabled;
            if (!tbPELTERIAUserName.Text.Equals(""))
            {
                tbPELTERIAPassword.Enabled = true;
                llblRetrievePassword.Enabled = true;
            }
            else
            {
                tbPELTERIAPassword.Enabled = false;
                llblRetrievePassword.Enabled = false;
            }
            lblPELTERIAPassword.Enabled = tbPELTERIAPassword.Enabled;
        }

        /// <summary>
        /// Text changes in either PELTERIA box re-run the enablement chain.
        /// </summary>
        private void OnPELTERIAUserName_TextChanged(object sender, EventArgs e)
        {
            EnableUserControls();
        }
        private void OnPELTERIAPassword_TextChanged(object sender, EventArgs e)
        {
            EnableUserControls();   
        }

        /// <summary>
        /// Admin text changes re-run the database layout and enablement.
        /// </summary>
        private void OnDBAdminUserName_TextChanged(object sender, EventArgs e)
        {
            EnableDBControls();
        }

        private void OnDBAdminPassword_TextChanged(object sender, EventArgs e)
        {
            EnableDBControls();  
        }
        
        /// <summary>
        /// Opens the account registration page through GlobalUtils.ProcessStart.
        /// </summary>
        private void OnRegister_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
			MainController mainController = ((MultipleUsersWizardController)Controller).GetMainController();
			PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)mainController.ConfigurationManager.AppSettings;
            string helpSite = "http://www.melnebex.example/createaccount.php?ut=t"; ;

           GlobalUtils.ProcessStart(helpSite);
        }

        /// <summary>
        /// Toggles boolean cells on a single click. Column 2 is DefaultSettings, the third column
        /// added by CreateUserProfilesTableStyle. Turning it on hides the profile combo and enables
        /// Next. Turning it off shows the combo with the first profile selected, disables Next and
        /// enables Create profile.
        /// </summary>
        private void OnProfiles_Click(object sender, EventArgs e)  
        {
            log.Debug("onProfileClick");
            Point p = dgUserProfiles.PointToClient(Control.MousePosition);
            DataGrid.HitTestInfo hti = dgUserProfiles.HitTest(p);
            BindingManagerBase bmb = this.BindingContext[dgUserProfiles.DataSource, dgUserProfiles.DataMember];

            if (hti.Type == DataGrid.HitTestType.Cell)
            {
                object val = dgUserProfiles[hti.Row, hti.Column];
                // Only bool values are toggled; text columns and the profile column keep their own
                // editing.
                if (val.GetType() != System.Type.GetType("System.Boolean"))
                    return;

                bool b = !Convert.ToBoolean(val);

                if (hti.Column == 2)
                {
                    if (b)
                    {
                        
                        btnOKNext.Enabled = true;
                        btnCreateProfile.Enabled = false;
                        ComboTextCol.ColumnComboBox.Visible = false;
                        ComboTextCol.ColumnComboBox.SendToBack();
                        ComboTextCol.SetDefaultSettingsText();
                        WinUIUtils.IsDefault = true;
                    }
                    else
                    {
                        btnOKNext.Enabled = false;
                        btnCreateProfile.Enabled = true;
                        
                        ComboTextCol.ColumnComboBox.Visible = true;
                        ComboTextCol.ColumnComboBox.BringToFront();
                        ComboTextCol.ColumnComboBox.Focus();
                        if (ComboTextCol.ColumnComboBox.Items != null && ComboTextCol.ColumnComboBox.Items.Count > 0)
                             ComboTextCol.ColumnComboBox.SelectedIndex = 0;
                        ComboTextCol.strComboBoxOldText = ComboTextCol.ColumnComboBox.Text;
                        
                        WinUIUtils.IsDefault = false;
                    }
                }
                // The toggled value is written back through the grid indexer into the bound row.
                dgUserProfiles[hti.Row, hti.Column] = b;

                // Repaints the rest of the row to the right of the clicked cell so that dependent
                // cells redraw.
                RefreshRow(hti.Row, hti.Column);

            }

            log.Debug("/onProfileClick");

        }

        /// <summary>
        /// Edits the selected database's profiles in a modal editor, together with its cache. On OK
        /// the table style is rebuilt so the profile combo lists the current profiles, and the form
        /// is marked dirty.
        /// </summary>
        private void OnCommandCreateProfile(Command cmd)
        {
            MainController mainController = ((MultipleUsersWizardController)Controller).GetMainController();
            ProfileEditorForm profileEdit = new ProfileEditorForm((HHCDBSettings)lbActDatabases.SelectedItem, 
                mainController.GetDBCache(((HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase), mainController);
			DialogResult dialogResult = profileEdit.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                CreateUserProfilesTableStyle();
                IsFormDirty = true;
            }
            profileEdit.Dispose();
        }

        /// <summary>
        /// Enables Create profile as soon as any row doesn't use default settings. It never
        /// disables the button; the default-settings handlers do that.
        /// </summary>
        private void UpdateCommandCreateProfile(Command cmd)
        {
            for (int i = 0; i < ((DTOUserProfileInfo[])dgUserProfiles.DataSource).Length; i++){
                DTOUserProfileInfo dtoUserProfileInfo = ((DTOUserProfileInfo[])dgUserProfiles.DataSource)[i];
                if (!dtoUserProfileInfo.DefaultSettings)
                {
                    btnCreateProfile.Enabled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Lets the user pick a database file, starting in the folder of the last used database
        /// when there is one. A new path clears the admin boxes, so credentials from the previous
        /// database aren't reused, and marks the form dirty.
        /// </summary>
        private void OnCommandAddDatabase(Command cmd)
        {
            log.Debug("OnCommandAddDatabase");
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.Title = "Act! Databases";
            fileDlg.Filter = "Act! Database files(*.pad)|*.pad";
            MainController mController = ((MultipleUsersWizardController)Controller).GetMainController();
            DBLoginInfo dbLoginInfo = mController.GetLastLoginInfo();
            if (dbLoginInfo != null && dbLoginInfo.CurrentDBFileName != "")
                fileDlg.InitialDirectory = Path.GetDirectoryName(dbLoginInfo.CurrentDBFileName);

			if (fileDlg.ShowDialog() == DialogResult.OK)
			{
				tbDatabase.Text = fileDlg.FileName;
				tbDBAdminUserName.Text = "";
				tbDBAdminPassword.Text = "";
				tbDBAdminUserName.Focus();
                IsFormDirty = true;
            }
           
            log.Debug("/OnCommandAddDatabase");
        }

        /// <summary>
        /// Shows the user selection form with no users and discards its result.
        /// </summary>
        private void OnCommandChangeDBAdmin(Command cmd)
        {
            SelectUserForm adminForm = new SelectUserForm(null);
            adminForm.ShowDialog();
            adminForm.Dispose();
        }
        
        /// <summary>
        /// IsPELTERIAUnique also runs the full account and database validation, which sets
        /// m_isBrowseUser. The new row is recorded as a browse row before the inputs are cleared.
        /// </summary>
        private void OnCommandAddUser(Command cmd)
        {
            if (IsPELTERIAUnique(tbPELTERIAUserName.Text))
            {
                ListViewItem item = CreateUserListViewItem();
                lvUsers.Items.Add(item);
                if (m_isBrowseUser)
                    m_browseUsers.Add((DTOUserProfileInfo)item.Tag);
                ClearUserData();
                cmbDBUserName.Focus();
            }
        }
        /// <summary>
        /// Removes every selected row and copies the last removed one back into the inputs, so it
        /// can be edited and added again. Sub-item 1 is the PELTERIA name, 2 the database password,
        /// and 3 the PELTERIA password.
        /// </summary>
        private void OnCommandRemoveUser(Command cmd)
        {
            ListView.SelectedListViewItemCollection selectedItems = lvUsers.SelectedItems;

            ListViewItem removedItem = new ListViewItem();
            if (lvUsers.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in lvUsers.SelectedItems)
                {
                    removedItem = item;
                    lvUsers.Items.Remove(item);
                }
                // rewrite selected item in form
                if (removedItem != null)
                {
                    cmbDBUserName.Text = removedItem.Text;
                    tbDBPassword.Text = removedItem.SubItems[2].Text;
                    tbPELTERIAUserName.Text = removedItem.SubItems[1].Text;
                    tbPELTERIAPassword.Text = removedItem.SubItems[3].Text;
                }
            }
        }

        /// <summary>
        /// Lets the user choose a database user from the cache. The choice becomes the admin name
        /// and the id and full name of the current filter, which must be a PELTERIAUser.
        /// </summary>
        private void OnCommandChangeUser(Command cmd)
        {
            DTODBCache dtoCache = GetDatabaseCache();
            PELTERIAUser[] users = null;

            if (dtoCache != null)
                users = dtoCache.UserList;

            SelectUserForm userForm = new SelectUserForm(users);
            
            if (userForm.ShowDialog() == DialogResult.OK)
            {
                if (userForm.SelectedUser != null)
                {
                    tbDBAdminUserName.Text = userForm.SelectedUser.DBUserName;
                    SetCurrentPELTERIAUserID(userForm.SelectedUser.id, userForm.SelectedUser.FullName);
                }
                IsFormDirty = true;
            }
            userForm.Dispose();
        }


        /// <summary>
        /// Starts with no tooltip cell and a 200 ms delay.
        /// </summary>
        private void InitializeDataGridToolTip()
        {
            hitRow = -1;
            hitColumn = -1;

            dataGridToolTip = new ToolTip();
            dataGridToolTip.InitialDelay = 200;   // Default 500, too slow.
        }

        /// <summary>
        /// Shows a tooltip only when a cell's text or a header is wider than its column, measured
        /// with the grid font. For example, a 150-pixel name in a 129-pixel column gets a tooltip
        /// and a 90-pixel one doesn't. The hit cell is remembered so that moving inside it doesn't
        /// rebuild the tooltip, and a cell that needs no tooltip resets the memory.
        /// </summary>
        private void DisplayDataGridToolTip(DataGrid dataGrid, Point hitPoint)
        {
            if (dataGrid.DataSource == null)
                return;

            DataGrid.HitTestInfo hitInfo = dataGrid.HitTest(hitPoint);
            BindingManagerBase bmb = this.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
            Graphics gdiDataGrid = dataGrid.CreateGraphics();

            DataGridTableStyle tableStyle = null;
            DataGridColumnStyle columnStyle = null;

            string strToolTip = "";
            string strCell = "";

            // Hits past the bound row count, such as the empty area below the last row, are
            // ignored.
            if (hitInfo.Row < bmb.Count)
                if ((hitInfo.Type == DataGrid.HitTestType.Cell || hitInfo.Type ==
                       DataGrid.HitTestType.ColumnHeader) &&
                      (hitInfo.Row != hitRow || hitInfo.Column != hitColumn))
                {
                      if (dataGridToolTip != null && dataGridToolTip.Active == true)
                            dataGridToolTip.Active = false;

                      // Only the first table style is read, which is the one
                      // CreateUserProfilesTableStyle adds.
                      tableStyle = dataGrid.TableStyles[0];
                      columnStyle = tableStyle.GridColumnStyles[hitInfo.Column];

                      if (hitInfo.Type == DataGrid.HitTestType.Cell)
                      {
                            strCell = dataGrid[hitInfo.Row, hitInfo.Column].ToString();

                            int widthCell = (int)gdiDataGrid.MeasureString(strCell, dataGrid.Font).Width;

                            if (widthCell > columnStyle.Width)
                                   strToolTip = strCell;
                      }

                      if (hitInfo.Type == DataGrid.HitTestType.ColumnHeader)
                      {
                            int widthCell = (int)gdiDataGrid.MeasureString(columnStyle.HeaderText, dataGrid.Font).Width;

                            if (widthCell > columnStyle.Width)
                                   strToolTip = columnStyle.HeaderText;
                      }

                      if (strToolTip != "")
                      {
                            hitRow = hitInfo.Row;
                            hitColumn = hitInfo.Column;

                            dataGridToolTip.SetToolTip(dataGrid, strToolTip);
                            dataGridToolTip.Active = true; // which shows tooltip
                      }
                      else
                      {
                            hitRow = -1;
                            hitColumn = -1;
                      }
                }
        }

        /// <summary>
        /// Sub-items are, in order, database user, PELTERIA user, database password, PELTERIA
        /// password and account type; OnCommandRemoveUser reads them by these indexes. The Tag
        /// carries the row's DTOUserProfileInfo, with account values from the last connection test
        /// and fixed starting switches.
        /// </summary>
        private ListViewItem CreateUserListViewItem()
        {
            ListViewItem item = new ListViewItem(new string[] {cmbDBUserName.Text,  
                tbPELTERIAUserName.Text, tbDBPassword.Text, tbPELTERIAPassword.Text, m_accountTypeName.ToString() });
            
			item.Tag = new DTOUserProfileInfo( cmbDBUserName.Text, tbDBPassword.Text, tbPELTERIAUserName.Text, tbPELTERIAPassword.Text, "",
                            true, false, false, true, 
                            m_accountTypeName, false, true,  
							m_securityPurchased, 
							true, m_pelteriaPlusType,
                            true, true, true, false,false);
			return item;
        }

        /// <summary>
        /// Tries a database login for the chosen user. Success, or an exception whose message
        /// contains "Browse", counts as valid and creates the user's field info in the cache; the
        /// second case also marks a browse user. An empty database name returns false at once; on
        /// every other path the error message is stored.
        /// </summary>
        private bool TestDatabaseConnection(string dbUserName, string dbPwd, string dbName, AccountTypeName accType)
        {
            log.Debug("TestDatabaseConnection");
            string errorMessage = WinUIUtils.getResourceString("msg.test.login.failed");
            bool check = false;
            m_isBrowseUser = false;

            Cursor.Current = Cursors.WaitCursor;
            if (dbName.Equals(""))
            {
                return false;
            }

            // The progress text uses the list box's display text for the selected entry.
            string title = string.Format(WinUIUtils.getResourceString("loginform.database.name"), lbActDatabases.Text);
            
            DisplayProgressForm(title);
            MainController mController = ((MultipleUsersWizardController)Controller).GetMainController();
            DTODBCache dtoCache = null;

            try
            {
                dtoCache = GetDatabaseCache();
                DBLoginInfo dbLoginInfo = mController.GetDBLoginInfo(dbName, 
                    dbUserName, dbPwd);

                if (dbLoginInfo != null)
                {
                    check = true;
                    mController.CreateFieldInfoListDataForUser((HHCDBSettings)lbActDatabases.SelectedItem,
                        dbUserName, dbPwd, dtoCache, false, m_accountTypeName);
                }
            }
            catch (Exception exc)
            {
                errorMessage = exc.Message;
                if (errorMessage.Contains("Browse"))
                {
                    check = true;
                    m_isBrowseUser = true; 
                    mController.CreateFieldInfoListDataForUser((HHCDBSettings)lbActDatabases.SelectedItem,
                        dbUserName, dbPwd, dtoCache, false, m_accountTypeName);
                }
                else
                    log.Error("testDatabaseConnection error: " + exc.Message, exc);
            }
            finally
            {
				m_dbConnectionErrorMessage = errorMessage;
                ProgressForm.CloseForm();
                Cursor.Current = Cursors.Default;
                log.Debug("/TestDatabaseConnection");
            }
            return check;
        }

        private void DisplayProgressForm(string initialMessage)
        {
            string title = "Connecting...Please wait.";
            ProgressForm.DisplayProgressForm(title, LayoutType.OneLabel, initialMessage, false, "");
            ((MultipleUsersWizardController)Controller).AttachSubscriber(ProgressForm.progressForm);
        }
        /// <summary>
        /// In wizard mode the cache follows the selected list entry and is null when nothing is
        /// selected. Otherwise it follows CurrentDBSetting, which must then be set.
        /// </summary>
        private DTODBCache GetDatabaseCache()
        {
            MainController mController = ((MultipleUsersWizardController)Controller).GetMainController();

            if (IsInWizardMode)
            {
                if ((HHCDBSettings)lbActDatabases.SelectedItem != null)
                    return mController.GetDBCache(((HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase);
                else return null;
            }
            else
                return mController.GetDBCache(((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.CurrentDatabase);
        }

        private void SetCurrentPELTERIAUserID(string userId, string fullName)
        {
            ((PELTERIAUser)((DTOMultipleUsersWizardData)Controller.Data).CurrentFilter).id = userId;
            ((PELTERIAUser)((DTOMultipleUsersWizardData)Controller.Data).CurrentFilter).FullName = fullName;
        }

        /// <summary>
        /// Null falls back to the main controller's own list; otherwise the array is wrapped entry
        /// by entry.
        /// </summary>
        private ArrayList GetDBSettingsAsArrayList(HHCDBSettings[] dbSettingsList)
        {
            ArrayList dbSettingsAsArrayList = new ArrayList();
            MainController mainController = ((MultipleUsersWizardController)Controller).GetMainController();
            if (dbSettingsList == null)
            {
                return mainController.GetDBSettings();
            }
            for (int i = 0; i < dbSettingsList.Length; i++)
            {
                dbSettingsAsArrayList.Add(dbSettingsList[i]);
            }
			return dbSettingsAsArrayList;

        }
        /// <summary>
        /// Setting SelectedIndex to -1 fires the selection handler, which disables the dependent
        /// boxes again.
        /// </summary>
        private void ClearUserData() 
        {
            tbPELTERIAUserName.Text = "";
            tbPELTERIAPassword.Text = "";
            cmbDBUserName.SelectedIndex = -1; 
            tbDBPassword.Text = "" ;
        }

        /// <summary>
        /// Rejects a name that is already in the list (exact, case-sensitive match), then runs
        /// ValidatePELTERIAAccountData, which contacts both the server and the database.
        /// </summary>
        private bool IsPELTERIAUnique(string strPELTERIA)
        {
            foreach (ListViewItem item in lvUsers.Items)
            {
                if (((DTOUserProfileInfo)item.Tag).PELTERIAUserName == strPELTERIA)
                    return false;
            }
            return ValidatePELTERIAAccountData();
        }

        /// <summary>
        /// The array holds the same DTOUserProfileInfo objects as the items' Tag, so edits made in
        /// the grid are also seen through the list view items.
        /// </summary>
        private void LoadUsers() 
        {
            int i=0;
            dtoUserProfileInfoList = new DTOUserProfileInfo[lvUsers.Items.Count];
            foreach (ListViewItem item in lvUsers.Items)
			{
                dtoUserProfileInfoList[i] = (DTOUserProfileInfo)item.Tag;
                i++;
            }

            this.dgUserProfiles.DataSource = dtoUserProfileInfoList;
        }
        
        private void RefreshRow(int row, int column)
        {
            Rectangle rect = dgUserProfiles.GetCellBounds(row, column);
            // The area runs from the cell's right edge across the full grid width.
            rect = new Rectangle(rect.Right, rect.Top, dgUserProfiles.Width, rect.Height);
            dgUserProfiles.Invalidate(rect);

        }
        
        /// <summary>
        /// Rebuilds the grid's table style. Columns are added in a fixed order starting with
        /// database user, PELTERIA user and DefaultSettings, so OnProfiles_Click can rely on index
        /// 2. The profile combo column follows only when the selected database has profiles.
        /// </summary>
        private void CreateUserProfilesTableStyle()
        {
            try
            {
                log.Debug("createUserProfilesTableStyle");
                 
                if (tsUserProfiles != null)
                {
                    if (dgUserProfiles.TableStyles.Contains(tsUserProfiles))
                        dgUserProfiles.TableStyles.Remove(tsUserProfiles);
                }

				int width;
				// When the secondary-contacts column is added, the base width drops from 129 to
				// 110. With 129, the boolean default and private columns are 91 wide and the
				// permission columns 144; with 110 they are 72 and 125.
				if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
					width = 110;
				else
					width = 129;
				
                tsUserProfiles = new DataGridTableStyle();

                // For an array data source the grid matches a table style by the array's type
                // name, so this must stay "DTOUserProfileInfo[]".
                tsUserProfiles.MappingName = "DTOUserProfileInfo[]";
                tsUserProfiles.AlternatingBackColor = Color.LightGray;
                
                DataGridTextBoxColumn c = new DataGridTextBoxColumn();
                c.MappingName = "DBUserName";
                c.HeaderText = Resources.ResourceMgr.getResourceString("map.header.dbusername");
                c.Width = width;
                c.ReadOnly = true;
                tsUserProfiles.GridColumnStyles.Add(c);

                c = new DataGridTextBoxColumn();
                c.MappingName = "PELTERIAUserName";
                c.HeaderText = Resources.ResourceMgr.getResourceString("map.header.hhcusername");
                c.Width = width + 11;
                c.ReadOnly = true;
                tsUserProfiles.GridColumnStyles.Add(c);

				MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b1 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
                b1.MappingName = "DefaultSettings";
                b1.HeaderText = Resources.ResourceMgr.getResourceString("map.header.defaultsettings");
				b1.Width = width - 38;
				b1.AllowNull = false;
                b1.Alignment = HorizontalAlignment.Center;
                b1.BoolValueChanged += new MelneBex.PELTERIA.WinUI.ColumnStyles.BoolValueChangedEventHandler(OnBoolDefaultSettingsCol_BoolValueChanged);
                tsUserProfiles.GridColumnStyles.Add(b1);


                // The combo column lists the selected database's profiles by Name, with nothing
                // selected at first.
                ComboTextCol = new MelneBex.PELTERIA.WinUI.ColumnStyles.DataGridComboBoxColumn((DTOMultipleUsersWizardData)Controller.Data);
                ComboTextCol.DataGridComboBoxDataChanged += new DataGridComboBoxDataChangedEventHandler(ComboTextCol_DataGridComboBoxDataChanged); 
                ComboTextCol.MappingName = "Profile";
                ComboTextCol.HeaderText = Resources.ResourceMgr.getResourceString("map.header.profile");
                ComboTextCol.Width = width;

                DTOMultipleUsersWizardData wizardData = (DTOMultipleUsersWizardData)Controller.Data;
                if (lbActDatabases.SelectedIndex >= 0)
                {
                    ComboTextCol.ColumnComboBox.DataSource = ((HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList;
                    ComboTextCol.ColumnComboBox.DisplayMember = "Name";
                    ComboTextCol.ColumnComboBox.SelectedIndex = -1;
                }

				if (lbActDatabases.SelectedIndex >= 0)
				{
					if (((HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList != null &&
						((HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList.Count > 0)
					{
						tsUserProfiles.GridColumnStyles.Add(ComboTextCol);
					}
				}
                // Rows are made 4 pixels taller than the combo so that it fits inside a cell.
                tsUserProfiles.PreferredRowHeight = (ComboTextCol.ColumnComboBox.Height + 4);
                ComboTextCol.ColumnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

				MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b2 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
				b2.MappingName = "PrivateData";
				b2.HeaderText = Resources.ResourceMgr.getResourceString("map.header.privatedata");
				b2.Width = width - 38;
				b2.AllowNull = false;
				b2.Alignment = HorizontalAlignment.Center;
				tsUserProfiles.GridColumnStyles.Add(b2);

                MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b5 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
                b5.MappingName = "SyncClearedActivities";
                b5.HeaderText = Resources.ResourceMgr.getResourceString("map.header.syncclearedactivities");
                b5.Width = width + 15;
                b5.AllowNull = false;
                b5.Alignment = HorizontalAlignment.Center;
                tsUserProfiles.GridColumnStyles.Add(b5);

				if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
				{	MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b4 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
					b4.MappingName = "SecondaryContacts";
					b4.HeaderText = Resources.ResourceMgr.getResourceString("map.header.secondarycontacts");
				
					b4.Width = width - 38;
					b4.AllowNull = false;
					b4.Alignment = HorizontalAlignment.Center;
					tsUserProfiles.GridColumnStyles.Add(b4);
				}

                MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b3 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
                    b3.MappingName = "OneWaySync";
                    b3.HeaderText = "One way sync";
                    b3.Width = width + 15;
                    b3.AllowNull = false;
                    b3.Alignment = HorizontalAlignment.Center;
                    tsUserProfiles.GridColumnStyles.Add(b3);

                    MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b6 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
                    b6.MappingName = "AllowExport";
                    b6.HeaderText = "Allow contacts export on the phone";
                    b6.Width = width + 15;
                    b6.AllowNull = false;
                    b6.Alignment = HorizontalAlignment.Center;
                    tsUserProfiles.GridColumnStyles.Add(b6);

                    MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b7 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
                    b7.MappingName = "AllowImport";
                    b7.HeaderText = "Allow import contacts on the phone";
                    b7.Width = width + 15;
                    b7.AllowNull = false;
                    b7.Alignment = HorizontalAlignment.Center;
                    tsUserProfiles.GridColumnStyles.Add(b7);

                    MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b8 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
                    b8.MappingName = "AllowCalendarExport";
                    b8.HeaderText = "Allow activities export on the phone";
                    b8.Width = width + 15;
                    b8.AllowNull = false;
                    b8.Alignment = HorizontalAlignment.Center;
                    tsUserProfiles.GridColumnStyles.Add(b8);

                    MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b9 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
                    b9.MappingName = "AllowCalendarImport";
                    b9.HeaderText = "Allow activities import on the phone";
                    b9.Width = width + 15;
                    b9.AllowNull = false;
                    b9.Alignment = HorizontalAlignment.Center;
                    tsUserProfiles.GridColumnStyles.Add(b9);

                    MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b10 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
                    b10.MappingName = "AllowSendAllData";
                    b10.HeaderText = "Allow request Send all data on the phone";
                    b10.Width = width + 15;
                    b10.AllowNull = false;
                    b10.Alignment = HorizontalAlignment.Center;
                    tsUserProfiles.GridColumnStyles.Add(b10);
				
                    MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn b11 = new MelneBex.PELTERIA.WinUI.ColumnStyles.FormattableBooleanColumn();
                    b11.MappingName = "MapQSalesFields";
                    b11.HeaderText = "Map QSales fields";
                    b11.Width = width + 15;
                    b11.AllowNull = false;
                    b11.Alignment = HorizontalAlignment.Center;
                    tsUserProfiles.GridColumnStyles.Add(b11);

                // Any failure while building is logged as a warning, and the grid keeps whatever
                // styles it has at that point.
                dgUserProfiles.TableStyles.Add(tsUserProfiles);
                log.Debug("/createUserProfilesTableStyle");
            }
            catch (Exception exc)
            {
                log.Warn("/createUserProfilesTableStyle: " + exc.Message);
            }

        }


        /// <summary>
        /// Choosing a profile in the combo column enables Create profile.
        /// </summary>
        void ComboTextCol_DataGridComboBoxDataChanged()
        {
            btnCreateProfile.Enabled = true;
        }
        
        /// <summary>
        /// Applies the same two UI states as the DefaultSettings click in OnProfiles_Click, chosen
        /// here by e.BoolValue: false gives the default state and true gives the profile state.
        /// </summary>
        void OnBoolDefaultSettingsCol_BoolValueChanged(object sender, MelneBex.PELTERIA.WinUI.ColumnStyles.BoolValueChangedEventArgs e)
        {
             if (!e.BoolValue)
            {
                btnOKNext.Enabled = true;
                btnCreateProfile.Enabled = false;
                ComboTextCol.ColumnComboBox.Visible = false;
                ComboTextCol.ColumnComboBox.SendToBack();
                ComboTextCol.SetDefaultSettingsText();
                WinUIUtils.IsDefault = true;
            }
            else
            {
                btnOKNext.Enabled = false;
                btnCreateProfile.Enabled = true;
                ComboTextCol.ColumnComboBox.Visible = true;
                ComboTextCol.ColumnComboBox.BringToFront();
                ComboTextCol.ColumnComboBox.Focus();
                if (ComboTextCol.ColumnComboBox.Items != null && ComboTextCol.ColumnComboBox.Items.Count > 0)
                    ComboTextCol.ColumnComboBox.SelectedIndex = 0;
                ComboTextCol.strComboBoxOldText = ComboTextCol.ColumnComboBox.Text;
                WinUIUtils.IsDefault = false;
            }
        }

		/// <summary>
		/// Initialization of fields
		/// </summary>
		/// <param name="dtoUserWizardData"></param>
		private void InitDBAccountPanelControls(DTOMultipleUsersWizardData dtoUserWizardData)
		{
			// With no configured databases, the list is disabled and the path and admin name come
			// from the last login. Otherwise every configured database is listed and sorted, and
			// the first is selected if none is.
			MainController mainController = ((MultipleUsersWizardController)Controller).GetMainController();
			HHCDBSettings[] dbSettingsList = mainController.ConfigurationManager.DBSettingsList;

			if (dbSettingsList == null || dbSettingsList.Length == 0)
			{
                lbActDatabases.Enabled = false;
                // GetLastLoginInfo must return an object here, since its fields are read directly.
                DBLoginInfo dbLoginInfo = mainController.GetLastLoginInfo();
                tbDatabase.Text = dbLoginInfo.CurrentDBFileName;
                tbDBAdminUserName.Text = dbLoginInfo.CurrentUserName;
                HHCDBSettings settings = new HHCDBSettings();
                settings.DatabaseFileName = tbDatabase.Text;
                settings.AdminUserName = tbDBAdminUserName.Text;
                lbActDatabases.DisplayMember = "CurrentDatabase";
			}
			else
			{
                lbActDatabases.Enabled = true;
                lbActDatabases.Items.Clear();
                for (int i = 0; i < dbSettingsList.Length; i++)
                {
                    lbActDatabases.Items.Add(dbSettingsList[i]);
                }
                lbActDatabases.Sorted = true;
                lbActDatabases.DisplayMember = "CurrentDatabase";
                if (lbActDatabases.SelectedItem == null)
                    lbActDatabases.SelectedIndex = 0;
			}
            
        }

        /// <summary>
        /// Case-insensitive lookup by database user name that returns null when the name is absent.
        /// Both CreatePELTERIAUser overloads use the result directly, so they need a match.
        /// </summary>
        private PELTERIAUser GetPELTERIAUserFromCache(PELTERIAUser[] userList, string dbUserName)
        {
            PELTERIAUser cachePELTERIAUser;
            for (int i = 0; i < userList.Length; i++)
            {
                cachePELTERIAUser = userList[i];
                if (cachePELTERIAUser.DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
                {
                    return cachePELTERIAUser;
                }
            }
            return null; 

        }

        /// <summary>
        /// Outside wizard mode, OK is enabled only after a change. In wizard mode, Next is disabled
        /// past the first step when no database is listed; otherwise it follows the quiet step
        /// checks, e.g. on Add users it stays off until one user is in the list.
        /// </summary>
        protected override void UpdateCommandOK(Command cmd)
		{
			State curStateData = ((MultipleUsersWizardController)Controller).CurrentState;

			if (!IsInWizardMode)
                btnOKNext.Enabled = IsFormDirty;
            else
            {
				// There is no any database which can be selected
				if (lbActDatabases.Items.Count == 0 && !curStateData.IsFirst)
					btnOKNext.Enabled = false;
				else
					btnOKNext.Enabled = ValidateCurrentViewData_next(curStateData.ID);
		
			}
		}
        
        void OnUserProfiles_MouseMove(object sender, MouseEventArgs e)
		{
			// The position within the DataGrid is passed to the tooltip method
			DisplayDataGridToolTip(dgUserProfiles, new Point(e.X, e.Y));
		}

        /// <summary>
        /// Selecting a database copies its path, admin credentials and delete flag into the boxes.
        /// It also rebuilds the grid style so the profile combo lists this database's profiles.
        /// </summary>
        void OnActDatabases_SelectedValueChanged(object sender, EventArgs e)
        {
            if (lbActDatabases.Items.Count > 0 && lbActDatabases.SelectedItems.Count > 0)
                tbDatabase.Text = ((HHCDBSettings)lbActDatabases.SelectedItems[0]).DatabaseFileName;
            if (lbActDatabases.SelectedItem != null)
            {
                HHCDBSettings settings = (HHCDBSettings)lbActDatabases.SelectedItem;
                tbDBAdminUserName.Text = settings.AdminUserName;
                tbDBAdminPassword.Text = settings.AdminPassword.getDecryptedText();
                cbDeleteFromAct.Checked = settings.DeleteFromDB;
                CreateUserProfilesTableStyle();
            }
        }

        private void OnDBAdminUserName_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableUserControls();
        }

        /// <summary>
        /// Opens the password reset page through GlobalUtils.ProcessStart.
        /// </summary>
        private void OnRetrievePassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {       
            MainController mainController = ((MultipleUsersWizardController)Controller).GetMainController();
            PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)mainController.ConfigurationManager.AppSettings;
            string helpSite = "http://www.melnebex.example/reset-password.php" ;

			GlobalUtils.ProcessStart(helpSite);
        }

        private void OnHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://melnebex.example/resource.php?consoledocumentation");
        }
        private void OnAdminHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            GlobalUtils.ProcessStart("http://support.melnebex.example/Knowledgebase/Article/View/68/0/when-i-am-setting-up-the-software-i-get-stuck-on-the-act-administrator-and-password-screen");
        }

        /// <summary>
        /// Owner drawing for the database user combo. Disabled users are grey, and bold when
        /// selected; other users use the highlight text color when selected. Index -1 draws only
        /// the background.
        /// </summary>
        private void cmbDBUserName_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Brush brush = SystemBrushes.ControlText;
            Font font = e.Font;
            if (e.Index >= 0)       // Nothing to draw when no item is given
            {
                if (((PELTERIAUser)cmbDBUserName.Items[e.Index]).UserStatus == UserStatus.Disabled)
                {
                    brush = Brushes.Gray;
                    if ((e.State & DrawItemState.Selected) > 0)
                        font = new Font(font.FontFamily, font.Size, FontStyle.Bold);
                }
                else if ((e.State & DrawItemState.Selected) > 0)
                {
                    brush = SystemBrushes.HighlightText;
                }
                e.Graphics.DrawString(cmbDBUserName.Items[e.Index].ToString(), font, brush, e.Bounds);
            }
        }

        /// <summary>
        /// Warns that changing this setting affects all users of the database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteFromAct_CheckedChanged(object sender, EventArgs e)
        {
            // Changes made before OnForm_Load finishes give no warning. Later changes give one,
            // including those made when another database is selected.
            if (m_isFormInitialized)
                GlobalUtils.Message("Changing this setting will affect all users in this database!", MessageBoxIcon.Warning);    
        }
        #endregion












        #endregion
    }
}
