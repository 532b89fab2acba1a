/*
 * Runs a four-view wizard for adding a .pad database to the sync configuration, or for changing
 * the admin login of a database already configured. The views are welcome, add database, database
 * summary and change admin. The controller's Controller.Data holds a DTODBWizardData:
 * InitializeView fills the controls from it and subscribes OnControllerDataUpdated, and
 * sub-dialogs and cache loading send their changes back through that event. Leaving the
 * add-database view with Next, or finishing the change-admin view, calls LoadDBCache first and
 * stays on the view if it fails. GetWizardData then builds a new DTODBWizardData, taking values
 * from the typed fields or from the selected configured database depending on
 * IsChangedDBAdminLogin.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.CommandManagement;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Shared;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.WinUI.Forms
{
  public class DatabaseWizardForm : BaseWizardForm
  {
    #region variables

    private System.Windows.Forms.Panel pnlAddDatabase;
    private System.Windows.Forms.Button btnAddDatabase;
    private System.Windows.Forms.TextBox tbDatabase;
    private System.Windows.Forms.Label lblDatabase;
    private System.Windows.Forms.Panel pnlChangeDBAdmin;
    private System.Windows.Forms.Panel pnlDatabaseSummary;
    private System.Windows.Forms.GroupBox gbSyncSchedule;
    private System.Windows.Forms.GroupBox gbFieldMapping;
    private System.Windows.Forms.LinkLabel llblChangeFieldMapping;
    private System.Windows.Forms.TextBox tbFieldMappingSummary;
    private System.Windows.Forms.TextBox tbDBPassword;
    private System.Windows.Forms.TextBox tbDBUserName;
    private System.Windows.Forms.Label lblDBPassword;
    private System.Windows.Forms.Label lblDBUserName;
    private System.Windows.Forms.CheckBox cbDeleteFromDB;
    private System.Windows.Forms.Panel pnlWelcome;
    private System.Windows.Forms.Label lblWelcome;
    private System.Windows.Forms.LinkLabel llblSyncScheduleChange;
    private MelneBex.PELTERIA.WinUI.UserControlls.SyncScheduleSummaryPane ssspSyncScheduleSummaryPane;
    private System.Windows.Forms.LinkLabel llblDBUserName;
    private System.Windows.Forms.TextBox tbDBSummaryUserName;
    private System.Windows.Forms.Label lblDBWizard;
    private System.Windows.Forms.ComboBox cmbDatabases;
    private System.Windows.Forms.Label lblDatabases;
    private System.Windows.Forms.Label lblAdminName;
    private System.Windows.Forms.TextBox tbAdmin;
    private System.Windows.Forms.Label lblAdminPwd;
    private System.Windows.Forms.TextBox tbAdminPassword;
    private System.Windows.Forms.Button btnTestLogin;
    private System.Windows.Forms.PictureBox pbTestLogin;
    /// <summary>
    /// Set to true when the change-admin view is activated, and not reset anywhere in this class.
    /// While true, GetWizardData and RunLoadDBCacheThread read the combo box's selected settings
    /// and the tbAdmin fields instead of tbDatabase and tbDBUserName.
    /// </summary>
    private bool IsChangedDBAdminLogin = false;
    /// <summary>
    /// Holds the message of the exception that LoadDBCache last caught. DoNext shows it in place of
    /// the generic "login incorrect" text whenever it is not empty.
    /// </summary>
    private string errorMessageLoadDBCache = "";

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
        private Label lblActUserName;
        private LinkLabel llDbEmailSettings;
        private CheckBox cbDailySummary;

    /// <summary>
    /// Email settings for a newly added database. InitializeView replaces them from the DTO and the
    /// email dialog replaces them on OK. GetWizardData reads them only on the add path.
    /// </summary>
    private EMailSettings eSettings = new EMailSettings();
    private HHCDBSettings pelteriaDbSettings = null;

    private static ILogger log = LogManager.GetLogger("MUP");

        #endregion

    #region initialization, construction

    /// <summary>
    /// BlinkIfDifferentError makes an error icon blink only when a control's message text changes,
    /// so DoNext and DoFinish setting the same text again do not re-blink it.
    /// </summary>
    public DatabaseWizardForm()
    {
      InitializeComponent();
      this.epDialogErrorProvider.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
    }
    #endregion 
  
    #region IDisposable implementation

    /// <summary>
    /// components is never assigned in InitializeComponent, so the null check keeps disposal from
    /// touching a missing container before the base form disposes its controls.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #endregion

    #region InitializeComponent

    /// <summary>
    /// Builds four panels, each docked Fill at 570x426. ActivateWizardView brings one of them to
    /// the front to show it. The SetChildIndex calls put the banner, button panel and step label in
    /// front of the panels so they stay visible. tbDatabase is read-only, so its path can only come
    /// from the Browse dialog or from InitializeView. btnOKNext uses DialogResult.None, so clicking
    /// it does not close the dialog on its own. btnAddDatabase has no Click handler here because
    /// the "AddDB" command binds it.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseWizardForm));
      this.pnlAddDatabase = new System.Windows.Forms.Panel();
      this.btnAddDatabase = new System.Windows.Forms.Button();
      this.tbDBPassword = new System.Windows.Forms.TextBox();
      this.tbDBUserName = new System.Windows.Forms.TextBox();
      this.tbDatabase = new System.Windows.Forms.TextBox();
      this.lblDBPassword = new System.Windows.Forms.Label();
      this.lblDBUserName = new System.Windows.Forms.Label();
      this.lblDatabase = new System.Windows.Forms.Label();
      this.pnlChangeDBAdmin = new System.Windows.Forms.Panel();
      this.pbTestLogin = new System.Windows.Forms.PictureBox();
      this.btnTestLogin = new System.Windows.Forms.Button();
      this.tbAdminPassword = new System.Windows.Forms.TextBox();
      this.lblAdminPwd = new System.Windows.Forms.Label();
      this.tbAdmin = new System.Windows.Forms.TextBox();
      this.lblAdminName = new System.Windows.Forms.Label();
      this.lblDatabases = new System.Windows.Forms.Label();
      this.cmbDatabases = new System.Windows.Forms.ComboBox();
      this.pnlDatabaseSummary = new System.Windows.Forms.Panel();
            this.llDbEmailSettings = new System.Windows.Forms.LinkLabel();
            this.cbDailySummary = new System.Windows.Forms.CheckBox();
            this.lblActUserName = new System.Windows.Forms.Label();
            this.tbDBSummaryUserName = new System.Windows.Forms.TextBox();
            this.llblDBUserName = new System.Windows.Forms.LinkLabel();
            this.cbDeleteFromDB = new System.Windows.Forms.CheckBox();
            this.gbFieldMapping = new System.Windows.Forms.GroupBox();
            this.tbFieldMappingSummary = new System.Windows.Forms.TextBox();
            this.llblChangeFieldMapping = new System.Windows.Forms.LinkLabel();
            this.gbSyncSchedule = new System.Windows.Forms.GroupBox();
            this.llblSyncScheduleChange = new System.Windows.Forms.LinkLabel();
            this.ssspSyncScheduleSummaryPane = new MelneBex.PELTERIA.WinUI.UserControlls.SyncScheduleSummaryPane();
            this.pnlWelcome = new System.Windows.Forms.Panel();
            this.lblDBWizard = new System.Windows.Forms.Label();
            this.lblWelcome = new System.Windows.Forms.Label();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.pnlAddDatabase.SuspendLayout();
            this.pnlChangeDBAdmin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbTestLogin)).BeginInit();
            this.pnlDatabaseSummary.SuspendLayout();
            this.gbFieldMapping.SuspendLayout();
            this.gbSyncSchedule.SuspendLayout();
            this.pnlWelcome.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 386);
            // 
            // btnOKNext
            // 
            this.btnOKNext.DialogResult = System.Windows.Forms.DialogResult.None;
            // 
            // pnlAddDatabase
            // 
            this.pnlAddDatabase.Controls.Add(this.btnAddDatabase);
            this.pnlAddDatabase.Controls.Add(this.tbDBPassword);
            this.pnlAddDatabase.Controls.Add(this.tbDBUserName);
            this.pnlAddDatabase.Controls.Add(this.tbDatabase);
            this.pnlAddDatabase.Controls.Add(this.lblDBPassword);
            this.pnlAddDatabase.Controls.Add(this.lblDBUserName);
            this.pnlAddDatabase.Controls.Add(this.lblDatabase);
            this.pnlAddDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAddDatabase.Location = new System.Drawing.Point(0, 0);
            this.pnlAddDatabase.Name = "pnlAddDatabase";
            this.pnlAddDatabase.Size = new System.Drawing.Size(570, 426);
            this.pnlAddDatabase.TabIndex = 3;
            // 
            // btnAddDatabase
            // 
            this.btnAddDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddDatabase.Location = new System.Drawing.Point(376, 95);
            this.btnAddDatabase.Name = "btnAddDatabase";
            this.btnAddDatabase.Size = new System.Drawing.Size(75, 23);
            this.btnAddDatabase.TabIndex = 13;
            this.btnAddDatabase.Text = "B&rowse...";
            // 
            // tbDBPassword
            // 
            this.tbDBPassword.Location = new System.Drawing.Point(128, 192);
            this.tbDBPassword.Name = "tbDBPassword";
            this.tbDBPassword.PasswordChar = '*';
            this.tbDBPassword.Size = new System.Drawing.Size(240, 21);
            this.tbDBPassword.TabIndex = 12;
            // 
            // tbDBUserName
            // 
            this.tbDBUserName.Location = new System.Drawing.Point(128, 144);
            this.tbDBUserName.Name = "tbDBUserName";
            this.tbDBUserName.Size = new System.Drawing.Size(240, 21);
            this.tbDBUserName.TabIndex = 11;
            this.tbDBUserName.TextChanged += new System.EventHandler(this.OnDBUserName_TextChanged);
            // 
            // tbDatabase
            // 
            this.tbDatabase.Location = new System.Drawing.Point(128, 96);
            this.tbDatabase.Name = "tbDatabase";
            this.tbDatabase.ReadOnly = true;
            this.tbDatabase.Size = new System.Drawing.Size(240, 21);
            this.tbDatabase.TabIndex = 10;
            this.tbDatabase.TextChanged += new System.EventHandler(this.OnDatabase_TextChanged);
            // 
            // lblDBPassword
            // 
            this.lblDBPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBPassword.Location = new System.Drawing.Point(128, 176);
            this.lblDBPassword.Name = "lblDBPassword";
            this.lblDBPassword.Size = new System.Drawing.Size(290, 18);
            this.lblDBPassword.TabIndex = 9;
            this.lblDBPassword.Text = "Act! admin password (only if you have password):";
            this.lblDBPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDBUserName
            // 
            this.lblDBUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBUserName.Location = new System.Drawing.Point(128, 128);
            this.lblDBUserName.Name = "lblDBUserName";
            this.lblDBUserName.Size = new System.Drawing.Size(237, 18);
            this.lblDBUserName.TabIndex = 8;
            this.lblDBUserName.Text = "Act! administrator:";
            this.lblDBUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDatabase
            // 
            this.lblDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDatabase.Location = new System.Drawing.Point(128, 80);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new System.Drawing.Size(237, 18);
            this.lblDatabase.TabIndex = 7;
            this.lblDatabase.Text = "Act! database:";
            this.lblDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlChangeDBAdmin
            // 
            this.pnlChangeDBAdmin.Controls.Add(this.pbTestLogin);
            this.pnlChangeDBAdmin.Controls.Add(this.btnTestLogin);
            this.pnlChangeDBAdmin.Controls.Add(this.tbAdminPassword);
            this.pnlChangeDBAdmin.Controls.Add(this.lblAdminPwd);
            this.pnlChangeDBAdmin.Controls.Add(this.tbAdmin);
            this.pnlChangeDBAdmin.Controls.Add(this.lblAdminName);
            this.pnlChangeDBAdmin.Controls.Add(this.lblDatabases);
            this.pnlChangeDBAdmin.Controls.Add(this.cmbDatabases);
            this.pnlChangeDBAdmin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlChangeDBAdmin.Location = new System.Drawing.Point(0, 0);
            this.pnlChangeDBAdmin.Name = "pnlChangeDBAdmin";
            this.pnlChangeDBAdmin.Size = new System.Drawing.Size(570, 426);
            this.pnlChangeDBAdmin.TabIndex = 30;
            // 
            // pbTestLogin
            // 
            this.pbTestLogin.Location = new System.Drawing.Point(458, 194);
            this.pbTestLogin.Name = "pbTestLogin";
            this.pbTestLogin.Size = new System.Drawing.Size(16, 16);
            this.pbTestLogin.TabIndex = 7;
            this.pbTestLogin.TabStop = false;
            // 
            // btnTestLogin
            // 
            this.btnTestLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTestLogin.Location = new System.Drawing.Point(376, 191);
            this.btnTestLogin.Name = "btnTestLogin";
            this.btnTestLogin.Size = new System.Drawing.Size(75, 23);
            this.btnTestLogin.TabIndex = 6;
            this.btnTestLogin.Text = "&Test Login";
            this.btnTestLogin.Click += new System.EventHandler(this.OnTestLogin_Click);
            // 
            // tbAdminPassword
            // 
            this.tbAdminPassword.Location = new System.Drawing.Point(104, 192);
            this.tbAdminPassword.Name = "tbAdminPassword";
            this.tbAdminPassword.PasswordChar = '*';
            this.tbAdminPassword.Size = new System.Drawing.Size(256, 21);
            this.tbAdminPassword.TabIndex = 5;
            // 
            // lblAdminPwd
            // 
            this.lblAdminPwd.Location = new System.Drawing.Point(104, 176);
            this.lblAdminPwd.Name = "lblAdminPwd";
            this.lblAdminPwd.Size = new System.Drawing.Size(256, 18);
            this.lblAdminPwd.TabIndex = 4;
            this.lblAdminPwd.Text = "Act! admin password (only if you have password):";
            // 
            // tbAdmin
            // 
            this.tbAdmin.Location = new System.Drawing.Point(104, 144);
            this.tbAdmin.Name = "tbAdmin";
            this.tbAdmin.Size = new System.Drawing.Size(256, 21);
            this.tbAdmin.TabIndex = 3;
            // 
            // lblAdminName
            // 
            this.lblAdminName.Location = new System.Drawing.Point(104, 128);
            this.lblAdminName.Name = "lblAdminName";
            this.lblAdminName.Size = new System.Drawing.Size(256, 18);
            this.lblAdminName.TabIndex = 2;
            this.lblAdminName.Text = "Act! administrator:";
            // 
            // lblDatabases
            // 
            this.lblDatabases.Location = new System.Drawing.Point(104, 78);
            this.lblDatabases.Name = "lblDatabases";
            this.lblDatabases.Size = new System.Drawing.Size(256, 18);
            this.lblDatabases.TabIndex = 1;
            this.lblDatabases.Text = "Act! database(s):";
            // 
            // cmbDatabases
            // 
            this.cmbDatabases.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDatabases.Location = new System.Drawing.Point(104, 96);
            this.cmbDatabases.Name = "cmbDatabases";
            this.cmbDatabases.Size = new System.Drawing.Size(256, 21);
            this.cmbDatabases.TabIndex = 0;
            this.cmbDatabases.SelectedIndexChanged += new System.EventHandler(this.OnDatabases_SelectedIndexChanged);
            // 
            // pnlDatabaseSummary
            // 
            this.pnlDatabaseSummary.Controls.Add(this.llDbEmailSettings);
            this.pnlDatabaseSummary.Controls.Add(this.cbDailySummary);
            this.pnlDatabaseSummary.Controls.Add(this.lblActUserName);
            this.pnlDatabaseSummary.Controls.Add(this.tbDBSummaryUserName);
            this.pnlDatabaseSummary.Controls.Add(this.llblDBUserName);
            this.pnlDatabaseSummary.Controls.Add(this.cbDeleteFromDB);
            this.pnlDatabaseSummary.Controls.Add(this.gbFieldMapping);
            this.pnlDatabaseSummary.Controls.Add(this.gbSyncSchedule);
            this.pnlDatabaseSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDatabaseSummary.Location = new System.Drawing.Point(0, 0);
            this.pnlDatabaseSummary.Name = "pnlDatabaseSummary";
            this.pnlDatabaseSummary.Size = new System.Drawing.Size(570, 426);
            this.pnlDatabaseSummary.TabIndex = 4;
            // 
            // llDbEmailSettings
            // 
            this.llDbEmailSettings.AutoSize = true;
            this.llDbEmailSettings.Location = new System.Drawing.Point(332, 253);
            this.llDbEmailSettings.Name = "llDbEmailSettings";
            this.llDbEmailSettings.Size = new System.Drawing.Size(217, 13);
            this.llDbEmailSettings.TabIndex = 7;
            this.llDbEmailSettings.TabStop = true;
            this.llDbEmailSettings.Text = "Add/View Email settings for this database...";
            this.llDbEmailSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llDbEmailSettings_LinkClicked);
            // 
            // cbDailySummary
            // 
            this.cbDailySummary.AutoSize = true;
            this.cbDailySummary.Checked = true;
            this.cbDailySummary.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDailySummary.Enabled = false;
            this.cbDailySummary.Location = new System.Drawing.Point(21, 249);
            this.cbDailySummary.Name = "cbDailySummary";
            this.cbDailySummary.Size = new System.Drawing.Size(218, 17);
            this.cbDailySummary.TabIndex = 6;
            this.cbDailySummary.Text = "Enable Daily summary email notifications";
            this.cbDailySummary.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbDailySummary.UseVisualStyleBackColor = true;
            this.cbDailySummary.Visible = false;
            this.cbDailySummary.CheckedChanged += new System.EventHandler(this.cbDailySummary_CheckedChanged);
            // 
            // lblActUserName
            // 
            this.lblActUserName.AutoSize = true;
            this.lblActUserName.Location = new System.Drawing.Point(18, 48);
            this.lblActUserName.Name = "lblActUserName";
            this.lblActUserName.Size = new System.Drawing.Size(84, 13);
            this.lblActUserName.TabIndex = 5;
            this.lblActUserName.Text = "Act! user name:";
            // 
            // tbDBSummaryUserName
            // 
            this.tbDBSummaryUserName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbDBSummaryUserName.Location = new System.Drawing.Point(21, 72);
            this.tbDBSummaryUserName.Name = "tbDBSummaryUserName";
            this.tbDBSummaryUserName.ReadOnly = true;
            this.tbDBSummaryUserName.Size = new System.Drawing.Size(240, 21);
            this.tbDBSummaryUserName.TabIndex = 4;
            // 
            // llblDBUserName
            // 
            this.llblDBUserName.Enabled = false;
            this.llblDBUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblDBUserName.Location = new System.Drawing.Point(24, 23);
            this.llblDBUserName.Name = "llblDBUserName";
            this.llblDBUserName.Size = new System.Drawing.Size(223, 18);
            this.llblDBUserName.TabIndex = 3;
            this.llblDBUserName.TabStop = true;
            this.llblDBUserName.Text = "Act! User Name:";
            this.llblDBUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.llblDBUserName.Visible = false;
            this.llblDBUserName.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnDBUserName_LinkClicked);
            // 
            // cbDeleteFromDB
            // 
            this.cbDeleteFromDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbDeleteFromDB.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbDeleteFromDB.Location = new System.Drawing.Point(271, 63);
            this.cbDeleteFromDB.Name = "cbDeleteFromDB";
            this.cbDeleteFromDB.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbDeleteFromDB.Size = new System.Drawing.Size(296, 39);
            this.cbDeleteFromDB.TabIndex = 2;
            this.cbDeleteFromDB.Text = "When deleting from handheld, DELETE from Act!";
            // 
            // gbFieldMapping
            // 
            this.gbFieldMapping.Controls.Add(this.tbFieldMappingSummary);
            this.gbFieldMapping.Controls.Add(this.llblChangeFieldMapping);
            this.gbFieldMapping.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbFieldMapping.Location = new System.Drawing.Point(27, 299);
            this.gbFieldMapping.Name = "gbFieldMapping";
            this.gbFieldMapping.Size = new System.Drawing.Size(528, 74);
            this.gbFieldMapping.TabIndex = 1;
            this.gbFieldMapping.TabStop = false;
            this.gbFieldMapping.Text = "Field mapping summary";
            this.gbFieldMapping.Visible = false;
            // 
            // tbFieldMappingSummary
            // 
            this.tbFieldMappingSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbFieldMappingSummary.Location = new System.Drawing.Point(24, 16);
            this.tbFieldMappingSummary.Multiline = true;
            this.tbFieldMappingSummary.Name = "tbFieldMappingSummary";
            this.tbFieldMappingSummary.ReadOnly = true;
            this.tbFieldMappingSummary.Size = new System.Drawing.Size(480, 88);
            this.tbFieldMappingSummary.TabIndex = 4;
            // 
            // llblChangeFieldMapping
            // 
            this.llblChangeFieldMapping.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblChangeFieldMapping.Location = new System.Drawing.Point(448, 112);
            this.llblChangeFieldMapping.Name = "llblChangeFieldMapping";
            this.llblChangeFieldMapping.Size = new System.Drawing.Size(56, 16);
            this.llblChangeFieldMapping.TabIndex = 3;
            this.llblChangeFieldMapping.TabStop = true;
            this.llblChangeFieldMapping.Text = "Change...";
            this.llblChangeFieldMapping.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeFieldMapping.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeFieldMapping_LinkClicked);
            // 
            // gbSyncSchedule
            // 
            this.gbSyncSchedule.Controls.Add(this.llblSyncScheduleChange);
            this.gbSyncSchedule.Controls.Add(this.ssspSyncScheduleSummaryPane);
            this.gbSyncSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbSyncSchedule.Location = new System.Drawing.Point(21, 116);
            this.gbSyncSchedule.Name = "gbSyncSchedule";
            this.gbSyncSchedule.Size = new System.Drawing.Size(528, 104);
            this.gbSyncSchedule.TabIndex = 0;
            this.gbSyncSchedule.TabStop = false;
            this.gbSyncSchedule.Text = "Handheld sync schedule summary";
            // 
            // llblSyncScheduleChange
            // 
            this.llblSyncScheduleChange.Location = new System.Drawing.Point(448, 80);
            this.llblSyncScheduleChange.Name = "llblSyncScheduleChange";
            this.llblSyncScheduleChange.Size = new System.Drawing.Size(74, 16);
            this.llblSyncScheduleChange.TabIndex = 1;
            this.llblSyncScheduleChange.TabStop = true;
            this.llblSyncScheduleChange.Text = "Change...";
            this.llblSyncScheduleChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblSyncScheduleChange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnSyncScheduleChange_LinkClicked);
            // 
            // ssspSyncScheduleSummaryPane
            // 
            this.ssspSyncScheduleSummaryPane.Location = new System.Drawing.Point(6, 24);
            this.ssspSyncScheduleSummaryPane.Name = "ssspSyncScheduleSummaryPane";
            this.ssspSyncScheduleSummaryPane.Size = new System.Drawing.Size(480, 72);
            this.ssspSyncScheduleSummaryPane.TabIndex = 0;
            // 
            // pnlWelcome
            // 
            this.pnlWelcome.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlWelcome.BackgroundImage")));
            this.pnlWelcome.Controls.Add(this.lblDBWizard);
            this.pnlWelcome.Controls.Add(this.lblWelcome);
            this.pnlWelcome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWelcome.Location = new System.Drawing.Point(0, 0);
            this.pnlWelcome.Name = "pnlWelcome";
            this.pnlWelcome.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.pnlWelcome.Size = new System.Drawing.Size(570, 426);
            this.pnlWelcome.TabIndex = 5;
            // 
            // lblDBWizard
            // 
            this.lblDBWizard.BackColor = System.Drawing.Color.Transparent;
            this.lblDBWizard.Location = new System.Drawing.Point(21, 69);
            this.lblDBWizard.Name = "lblDBWizard";
            this.lblDBWizard.Size = new System.Drawing.Size(353, 48);
            this.lblDBWizard.TabIndex = 1;
            this.lblDBWizard.Text = "This wizard will help you to select database to sync with MelneBex - Clas" +
    "sic.";
            this.lblDBWizard.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWelcome
            // 
            this.lblWelcome.BackColor = System.Drawing.Color.Transparent;
            this.lblWelcome.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWelcome.Location = new System.Drawing.Point(24, 8);
            this.lblWelcome.Name = "lblWelcome";
            this.lblWelcome.Size = new System.Drawing.Size(353, 57);
            this.lblWelcome.TabIndex = 0;
            this.lblWelcome.Text = "Welcome to the MelneBex - Classic Add Act! Database Wizard.";
            this.lblWelcome.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DatabaseWizardForm
            // 
            this.ClientSize = new System.Drawing.Size(570, 426);
            this.Controls.Add(this.pnlAddDatabase);
            this.Controls.Add(this.pnlChangeDBAdmin);
            this.Controls.Add(this.pnlDatabaseSummary);
            this.Controls.Add(this.pnlWelcome);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DatabaseWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultLocation;
            this.Text = "Database Wizard";
            this.Controls.SetChildIndex(this.pnlWelcome, 0);
            this.Controls.SetChildIndex(this.pnlDatabaseSummary, 0);
            this.Controls.SetChildIndex(this.pnlChangeDBAdmin, 0);
            this.Controls.SetChildIndex(this.pnlAddDatabase, 0);
            this.Controls.SetChildIndex(this.pnlWizardBanner, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.lblWizardStepName, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.pnlAddDatabase.ResumeLayout(false);
            this.pnlAddDatabase.PerformLayout();
            this.pnlChangeDBAdmin.ResumeLayout(false);
            this.pnlChangeDBAdmin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbTestLogin)).EndInit();
            this.pnlDatabaseSummary.ResumeLayout(false);
            this.pnlDatabaseSummary.PerformLayout();
            this.gbFieldMapping.ResumeLayout(false);
            this.gbFieldMapping.PerformLayout();
            this.gbSyncSchedule.ResumeLayout(false);
            this.pnlWelcome.ResumeLayout(false);
            this.ResumeLayout(false);

    }
    #endregion

    #region Wizard

    /// <summary>
    /// "OK" has only an update handler, so UpdateCommandOK decides when the OK/Next button is
    /// enabled. "AddDB" has only an execute handler, and it runs OnCommandAddDatabase.
    /// </summary>
    protected override void InitializeCommandManager()
    {
      CommandManager.Commands.Add( new Command( "OK", null, new Command.UpdateHandler( UpdateCommandOK ) ) );
      CommandManager.Commands.Add( new Command( "AddDB", new Command.ExecuteHandler( OnCommandAddDatabase ), null ) );
      // Binding the Browse button as an instance of "AddDB" makes a click on it execute
      // OnCommandAddDatabase.
      CommandManager.Commands[ "AddDB" ].CommandInstances.Add( new Object[] { btnAddDatabase } );
    }

    /// <summary>
    /// Lets the user pick a .pad file. The dialog opens in the folder of the last logged-in
    /// database when that is known.
    /// </summary>
    private void OnCommandAddDatabase( Command cmd )
    {
      log.Info("OnCommandAddDatabase");

      OpenFileDialog openFileDlg = new OpenFileDialog();
      openFileDlg.Title = "Act! Databases";
      openFileDlg.Filter = "Act! Database files(*.pad)|*.pad";

      MainController mctrl = ((DBWizardController)Controller).GetMainController();
      DBLoginInfo loginInfo = mctrl.GetLastLoginInfo();
      // A null login info or an empty file name skips the InitialDirectory setting, so the dialog
      // uses its default folder.
      if ((loginInfo != null) && (loginInfo.CurrentDBFileName != ""))
        openFileDlg.InitialDirectory = System.IO.Path.GetDirectoryName(loginInfo.CurrentDBFileName);

      if( openFileDlg.ShowDialog() == DialogResult.OK )
      {
        // Setting the path fires OnDatabase_TextChanged, which enables the user name box. The old
        // credentials are cleared because they belonged to the previous file.
        tbDatabase.Text   = openFileDlg.FileName;
        tbDBUserName.Text = "";
        tbDBPassword.Text = "";
        tbDBUserName.Focus();
      }

      log.Info("/OnCommandAddDatabase");
    }


    /// <summary>
    /// Data must be a DTODBWizardData, or the cast throws. The method fills the add-database
    /// fields, the configured-database combo box, the delete option, the schedule, the field
    /// mapping summary and the email settings, then starts listening for controller updates.
    /// </summary>
    protected override void InitializeView( Object Data )
    {
      DTODBWizardData dtoDBCache = (DTODBWizardData) Data;

      tbDatabase.Text   = dtoDBCache.DatabaseFileName;
      tbDBUserName.Text = dtoDBCache.AdminUserName;
      tbDBPassword.Text = dtoDBCache.AdminPassword.getDecryptedText();

      MainController mCtrl = ((DBWizardController)Controller).GetMainController();
      HHCDBSettings[] dbSettings = mCtrl.ConfigurationManager.DBSettingsList;
      // With no configured databases, the combo box is disabled and the admin boxes keep their
      // designer-empty text.
      if ((dbSettings == null) || (dbSettings.Length == 0))
        cmbDatabases.Enabled = false;
      else
      {
        cmbDatabases.Enabled     = true;
        // No ValueMember is set, so SelectedValue returns the whole HHCDBSettings object. Each
        // item is displayed by its CurrentDatabase.
        cmbDatabases.DataSource  = dbSettings;
        cmbDatabases.DisplayMember = "CurrentDatabase";
        if (cmbDatabases.Items.Contains(dtoDBCache.DatabaseFileName)) cmbDatabases.SelectedItem = dtoDBCache.DatabaseFileName;  // an item not listed leaves the selection (Mono would clear it)
        // Fills the admin boxes from whichever settings object ends up selected. The password is
        // decrypted into the masked box.
        tbAdmin.Text         = ((HHCDBSettings)cmbDatabases.SelectedValue).AdminUserName;
        tbAdminPassword.Text = ((HHCDBSettings)cmbDatabases.SelectedValue).AdminPassword.getDecryptedText();
      }

      cbDeleteFromDB.Checked = dtoDBCache.DeleteFromDB;

      // The schedule goes through InitializeSyncSchedule, which writes it back into
      // Controller.Data as well as showing it.
      HHSyncSchedule syncSchedule = new HHSyncSchedule();
      syncSchedule.weekdayMorn   = dtoDBCache.WeekdayMorn;
      syncSchedule.weekdayEve    = dtoDBCache.WeekdayEve;
      syncSchedule.weekend       = dtoDBCache.Weekend;
      InitializeSyncSchedule( syncSchedule );

      // A null list leaves the summary empty and the existing DTOFieldInfoList in Controller.Data
      // unchanged.
      InitializeFieldMappingSummary( dtoDBCache.DTOFieldInfoList );
      tbDBSummaryUserName.Text = dtoDBCache.AdminUserName;

      eSettings = dtoDBCache.EmailSettings;

      // From here on, "syncschedule", "fieldmapping" and the other subject updates raised on the
      // controller reach OnControllerDataUpdated.
      Controller.ControllerDataUpdated += new DelegateControllerDataUpdated( OnControllerDataUpdated );
    }


    /// <summary>
    /// Maps a WIZARD_VIEW value to a panel and button setup. When IsInWizardMode is false, the add
    /// and summary views both show "OK". In wizard mode they show "Next" and "Continue". Any
    /// unknown state falls back to the welcome panel with Back disabled.
    /// </summary>
    protected override void ActivateWizardView( int state )
    {
      if (state == (int)WIZARD_VIEW.WIZARD_ADD_DB)
      {
        btnBack.Enabled	   = true;
        btnOKNext.Enabled	 = true;
        if( IsInWizardMode )
        {
          btnOKNext.Text = Shared.Resources.ResourceMgr.getResourceString( "wizard.button.next" );
        }
        else
        {
          btnOKNext.Text = Shared.Resources.ResourceMgr.getResourceString( "wizard.button.ok" );
        }
        pnlAddDatabase.BringToFront();
      } 
      else if (state == (int)WIZARD_VIEW.WIZARD_DB_SUMMARY)
      {
        btnBack.Enabled	   = true;
        btnOKNext.Enabled	 = true;
        if( IsInWizardMode )
        {
          btnOKNext.Text = Shared.Resources.ResourceMgr.getResourceString( "wizard.button.continue" );
        }
        else
        {
          btnOKNext.Text = Shared.Resources.ResourceMgr.getResourceString( "wizard.button.ok" );
        }
        pnlDatabaseSummary.BringToFront();
      }
      else if (state == (int)WIZARD_VIEW.WIZARD_CHANGE_ADMIN)
      {
        // The change-admin view hides Back instead of disabling it, and it switches the form into
        // change-admin mode for GetWizardData and cache loading.
        btnBack.Visible	  = false;
        btnOKNext.Enabled	= true;
        btnOKNext.Text = Shared.Resources.ResourceMgr.getResourceString( "wizard.button.ok" );
        pnlChangeDBAdmin.BringToFront();
        IsChangedDBAdminLogin = true;
      }
      else
      {
        btnBack.Enabled   = false;
        btnOKNext.Enabled = true;
        pnlWelcome.BringToFront();
      }

    }

    /// <summary>
    /// Resource text shown as the warning when the wizard is abandoned.
    /// </summary>
    protected override String WizardAbortedWarningMessage
    {
      get
      {
        return WinUIUtils.getResourceString( "dbwizard.aborted" );
      }
    }

    /// <summary>
    /// Resource text shown as the warning when the form is abandoned in dialog mode.
    /// </summary>
    protected override String DialogAbortedWarningMessage
    {
      get
      {
        return WinUIUtils.getResourceString( "dbwizard.dialog.aborted" );
      }
    }

    /// <summary>
    /// Only the add-database and change-admin views are checked. The summary and welcome views
    /// always pass.
    /// </summary>
    protected override bool ValidateCurrentViewData( int viewState )
    {
      if (viewState == (int)WIZARD_VIEW.WIZARD_ADD_DB)
        return ValidateDatabaseData();

      if (viewState == (int)WIZARD_VIEW.WIZARD_CHANGE_ADMIN)
        return ValidateAdminLogin();

      return true;            
    }

    /// <summary>
    /// Builds the result DTO from one of two sources. On the add path it uses the typed path and
    /// credentials plus the values that events collected in Controller.Data. On the change-admin
    /// path it uses the selected configured settings and their cache. The delete option always
    /// comes from the checkbox.
    /// </summary>
    protected override object GetWizardData()
    {
      String dbFileName  = "";
      String userName    = "";
      // pwd has no initial value; each branch assigns it before the constructor call.
      Password pwd;
      int weekdayMorn    = 0;
      int weekdayEve     = 0;
      int weekend        = 0;
      bool deleteFromDB  = cbDeleteFromDB.Checked;
      DTOFieldInfo[] dtoFieldInfoList = null;
      PELTERIAActivityType[] dtoActivityTypeList = null;
      PELTERIAPriority[] dtoPriorities = null;
      PELTERIAProcess[] dtoProcessList = null;
      PELTERIAProduct[] dtoProducts = null;
      String CurrentHost = "";
      String CultureInfoName = "";
      String CurrencyISO = "";
      DTOOpportunityFieldInfo[] dtoOpportunityFieldInfoList = null;
      EMailSettings email_settings = null;

      if (! IsChangedDBAdminLogin)
      {
        dbFileName = tbDatabase.Text;
        userName   = tbDBUserName.Text;
        pwd        = new Password(tbDBPassword.Text);
        weekdayMorn    = ((DTODBWizardData)Controller.Data).WeekdayMorn;
        weekdayEve     = ((DTODBWizardData)Controller.Data).WeekdayEve;
        weekend        = ((DTODBWizardData)Controller.Data).Weekend;
        dtoFieldInfoList = ((DTODBWizardData)Controller.Data).DTOFieldInfoList;
        dtoActivityTypeList = ((DTODBWizardData)Controller.Data).ActivityTypeList;
        dtoPriorities = ((DTODBWizardData)Controller.Data).Priorities;
        dtoProcessList = ((DTODBWizardData)Controller.Data).ProcessList;
        dtoProducts = ((DTODBWizardData)Controller.Data).Products;
        CurrentHost = ((DTODBWizardData)Controller.Data).CurrentHost;
        // The cache key is the file name without folder or extension. For example,
        // "C:\Data\Sales.pad" gives "Sales". With no cache, the opportunity fields stay null and
        // culture and currency stay "".
        DTODBCache addedDBCache = ((DBWizardController)Controller).GetDBCache( System.IO.Path.GetFileNameWithoutExtension(dbFileName) );
        if (addedDBCache != null)
        {
          dtoOpportunityFieldInfoList = addedDBCache.DTOOpportunityFieldInfoList;
          CultureInfoName = addedDBCache.CultureInfoName;
          CurrencyISO = addedDBCache.CurrencyISO;
        }
        email_settings = eSettings;
      }
      else
      {
        // Expects a cache to exist for the selected database's CurrentDatabase, because dbCache is
        // read without a check. DoFinish loads it before the base finish runs.
        HHCDBSettings dbInfo = (HHCDBSettings)cmbDatabases.SelectedValue;
        dbFileName = dbInfo.DatabaseFileName;
        userName   = tbAdmin.Text;
        pwd        = new Password(tbAdminPassword.Text);
        weekdayMorn    = dbInfo.SyncConfig.HHSyncSchedule.weekdayMorn;
        weekdayEve     = dbInfo.SyncConfig.HHSyncSchedule.weekdayEve;
        weekend        = dbInfo.SyncConfig.HHSyncSchedule.weekend;
        DTODBCache dbCache = ((DBWizardController)Controller).GetDBCache( dbInfo.CurrentDatabase );
        dtoFieldInfoList = dbCache.DTOFieldInfoList;
        dtoOpportunityFieldInfoList = dbCache.DTOOpportunityFieldInfoList;
        CultureInfoName = dbCache.CultureInfoName;
        CurrencyISO = dbCache.CurrencyISO;
        dtoActivityTypeList = dbCache.ActivityTypeList;
        dtoPriorities = dbCache.Priorities;
        dtoProcessList = dbCache.ProcessList;
        dtoProducts = dbCache.Products;
        CurrentHost = dbCache.CurrentHost;
        // On this path the email settings come from the configured database, not from eSettings.
        email_settings = dbInfo.EmailSettings;
      }

      DTODBWizardData data = new DTODBWizardData( dbFileName, userName, pwd, weekdayMorn, weekdayEve, weekend, 
                                                  deleteFromDB, dtoFieldInfoList, dtoActivityTypeList,
                                                  dtoPriorities, CurrentHost, CultureInfoName, CurrencyISO, 
                                                  dtoProcessList, dtoProducts, dtoOpportunityFieldInfoList,
                                                  email_settings);
      return data;
    }


    /// <summary>
    /// On the add-database view, the cache is loaded before the base class advances. On failure,
    /// the same message is set on both credential boxes and the method returns, so the view stays
    /// where it is.
    /// </summary>
    protected override void DoNext()
    {
      String msg = "";
      if (Controller.CurrentState.ID == (int)WIZARD_VIEW.WIZARD_ADD_DB)
      {
        bool isLoadDBCacheOK = LoadDBCache();
        if (! isLoadDBCacheOK)
        {
          // An empty stored message means no exception text was captured, so the generic "login
          // incorrect" text is used.
          if (errorMessageLoadDBCache.Equals(""))
            msg = WinUIUtils.getResourceString( "warn.settings.login.incorrect" );
          else
            msg = errorMessageLoadDBCache;

          FormValidator.ControlValidator cV = new FormValidator.ControlValidator( FormValidator.HasTextValidator );
          this.epDialogErrorProvider.SetError( tbDBUserName, msg );
          this.epDialogErrorProvider.SetError( tbDBPassword, msg );
          return ;
        }
        
        // Setting an empty string removes the error icons left by an earlier failed attempt.
        this.epDialogErrorProvider.SetError( tbDBUserName, "" );
        this.epDialogErrorProvider.SetError( tbDBPassword, "" );
        // Copies the user name into the read-only box on the summary view shown next.
        tbDBSummaryUserName.Text = tbDBUserName.Text;
      }
      base.DoNext();
    }

    /// <summary>
    /// Mirrors DoNext for the change-admin view. A failed load always shows the generic "login
    /// incorrect" text on tbAdmin and tbAdminPassword.
    /// </summary>
    protected override void DoFinish()
    {
      if (Controller.CurrentState.ID == (int)WIZARD_VIEW.WIZARD_CHANGE_ADMIN)
      {
        if (! LoadDBCache())
        {
          FormValidator.ControlValidator cV = new FormValidator.ControlValidator( FormValidator.HasTextValidator );
          this.epDialogErrorProvider.SetError( tbAdmin, WinUIUtils.getResourceString( "warn.settings.login.incorrect" ) );
          this.epDialogErrorProvider.SetError( tbAdminPassword, WinUIUtils.getResourceString( "warn.settings.login.incorrect" ) );
          return ;
        }

        this.epDialogErrorProvider.SetError( tbAdmin, "" );
        this.epDialogErrorProvider.SetError( tbAdminPassword, "" );
      }
      base.DoFinish();
    }

    /// <summary>
    /// In dialog mode, OK needs unsaved changes (IsFormDirty). The change-admin view also needs a
    /// selected database and an admin name. In wizard mode the first view is always enabled. For
    /// example, on the add view with a path but a blank user name, Next is disabled.
    /// </summary>
    protected override void UpdateCommandOK( Command cmd )
    {
      State state = Controller.CurrentState;

      if( !IsInWizardMode )
      {
        if (state.ID == (int)WIZARD_VIEW.WIZARD_CHANGE_ADMIN)
          btnOKNext.Enabled = ValidateEmptyAdminLogin() && IsFormDirty;
        else
          btnOKNext.Enabled = IsFormDirty;
      }
      else
      {
        if( state.IsFirst )
          btnOKNext.Enabled = true;
        else
          btnOKNext.Enabled	= ValidateCurrentViewData_next( state.ID );
      }
    }

    #endregion 

    #region Validation

    /// <summary>
    /// The silent counterpart of ValidateCurrentViewData, used only to enable the button. It sets
    /// no error icons.
    /// </summary>
    private bool ValidateCurrentViewData_next( int viewState )
    {
      if (viewState == (int)WIZARD_VIEW.WIZARD_ADD_DB)
        return ValidateDatabaseData_next();

      return true;            
    }

    private bool ValidateDatabaseData_next()
    {
      FormValidator.ControlValidator cV = new FormValidator.ControlValidator( FormValidator.HasTextValidator );
      // The non-short-circuit & evaluates both checks. Either empty field returns false. The
      // password is never required.
      bool valid =  cV( tbDatabase ) &
                     cV( tbDBUserName );

      return valid;                     
    }

    /// <summary>
    /// Same two fields as ValidateDatabaseData_next, but FieldIsValid also sets or clears
    /// epDialogErrorProvider messages. The &amp; makes both fields get their error state, not just
    /// the first failing one.
    /// </summary>
    private bool ValidateDatabaseData()
    {
      FormValidator.ControlValidator cV = new FormValidator.ControlValidator( FormValidator.HasTextValidator );

      bool valid = FormValidator.FieldIsValid( epDialogErrorProvider, tbDatabase,
                                               WinUIUtils.getResourceString( "warn.database.cannot.empty" ), cV ) &
                   FormValidator.FieldIsValid( epDialogErrorProvider, tbDBUserName,
                                               WinUIUtils.getResourceString( "warn.admin.cannot.empty" ), cV );
      return valid;
    }

    /// <summary>
    /// Requires a selected database and an admin name. The password may be empty, matching the
    /// label text.
    /// </summary>
    private bool ValidateAdminLogin()
    {
      FormValidator.ControlValidator cV = new FormValidator.ControlValidator( FormValidator.HasTextValidator );

      bool valid = FormValidator.FieldIsValid( epDialogErrorProvider, cmbDatabases,
                                               WinUIUtils.getResourceString( "warn.database.cannot.empty" ), cV ) &
                   FormValidator.FieldIsValid( epDialogErrorProvider, tbAdmin,
                                               WinUIUtils.getResourceString( "warn.admin.cannot.empty" ), cV );
      return valid;
    }

    /// <summary>
    /// Used by UpdateCommandOK to enable OK. It checks the same fields as ValidateAdminLogin
    /// without touching error icons.
    /// </summary>
    private bool ValidateEmptyAdminLogin()
    {
      FormValidator.ControlValidator cV = new FormValidator.ControlValidator( FormValidator.HasTextValidator );

      bool valid = cV( cmbDatabases ) & cV( tbAdmin );

      return valid;
    }

    /// <summary>
    /// Starts from failure: valid is false and the message is preset to the failure text. Only a
    /// non-null DBLoginInfo from the gateway counts as success, and then the tooltip shows the
    /// success text. The progress form is shown first and is always closed in finally, along with
    /// restoring the cursor.
    /// </summary>
    private bool TestDatabaseConnection( String dbUserName, String dbPwd, String dbName )
    {
      String resultMsg   = WinUIUtils.getResourceString( "msg.test.login.failed" );

      bool valid = false;

      Cursor.Current = Cursors.WaitCursor;

      String msg = WinUIUtils.getResourceString("msg.uwizard.progressform");
      
      try 
      {
        DisplayProgressForm(msg);

        MelneBex.PELTERIA.DBManager.DBCredentials dbCredentials = new DBManager.DBCredentials(dbName, dbUserName, dbPwd, "");

        MainController mCtrl = ((DBWizardController)Controller).GetMainController();

        MelneBex.PELTERIA.DomainModel.DBLoginInfo dbLoginInfo = mCtrl.DatabaseMgr.DBGateway.GetDBLoginInfo(dbCredentials, ref resultMsg);            

        if (dbLoginInfo != null)
        {
          valid             = true;
          ttTooltip.SetToolTip( pbTestLogin, WinUIUtils.getResourceString( "msg.test.login.success" ) );
        }
      } 
      catch (Exception error) 
      {
        resultMsg = error.Message;
        // 10000 ms keeps the tooltip up for ten seconds so the exception text can be read.
        ttTooltip.AutoPopDelay = 10000;   // have to increase it so it will be long enough to see the error
        ttTooltip.SetToolTip( pbTestLogin, resultMsg );
        log.Error("testDatabaseConnection error: " + error.Message, error);
      }
      finally 
      {
        ProgressForm.CloseForm();
        Cursor.Current = Cursors.Default;
      }
      return valid;
    }
    #endregion

    #region Event Handling

    /// <summary>
    /// Sets the add-database boxes' enabled state from their current text, runs the base load, then
    /// sets the title.
    /// </summary>
    protected override void OnForm_Load( object sender, EventArgs e )
    {
      EnableDBControls();
      base.OnForm_Load(sender, e);
      SetFormTitle();
    }

    /// <summary>
    /// Recomputes which credential boxes are enabled whenever the path changes.
    /// </summary>
    private void OnDatabase_TextChanged( object sender, EventArgs e )
    {
      EnableDBControls();		
    }

    /// <summary>
    /// Recomputes the enabled state, since the password box depends on the user name being
    /// non-empty.
    /// </summary>
    private void OnDBUserName_TextChanged( object sender, EventArgs e )
    {
      EnableDBControls();
    }

    /// <summary>
    /// Opens field mapping for the cache keyed by the trimmed file name without extension. On OK
    /// the new list is raised as "fieldmapping" through the controller, so OnControllerDataUpdated
    /// refreshes both the summary and Controller.Data.
    /// </summary>
    private void OnChangeFieldMapping_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      String dbName = System.IO.Path.GetFileNameWithoutExtension(tbDatabase.Text.Trim());
      DTODBCache dtoDBCache    = ((DBWizardController)Controller).GetDBCache(dbName);
      
      FieldMappingForm fieldmappingform = new FieldMappingForm(dtoDBCache, null, false);
      DialogResult res = fieldmappingform.ShowDialog();

      if( res == DialogResult.OK )
      {
        DTOFieldInfo[] dtoFieldInfo = fieldmappingform.GetDTOFieldInfoList();
        Controller.OnControllerDataUpdated( new ControllerDataUpdatedArgs( "fieldmapping", dtoFieldInfo ) );
      }
      // Forms shown with ShowDialog are not disposed when they close, so the dialog is disposed
      // here explicitly.
      fieldmappingform.Dispose();
    }

    /// <summary>
    /// Seeds the schedule dialog from Controller.Data. On OK the result goes out as "syncschedule",
    /// which InitializeSyncSchedule picks up.
    /// </summary>
    private void OnSyncScheduleChange_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      HHSyncSchedule syncSchedule = new HHSyncSchedule();
      syncSchedule.weekdayMorn   = ((DTODBWizardData)Controller.Data).WeekdayMorn;
      syncSchedule.weekdayEve    = ((DTODBWizardData)Controller.Data).WeekdayEve;
      syncSchedule.weekend       = ((DTODBWizardData)Controller.Data).Weekend;

      SyncScheduleForm form = new SyncScheduleForm(syncSchedule);
      DialogResult res = form.ShowDialog();

      if( res == DialogResult.OK )
      {
        syncSchedule = form.GetSyncSchedule();
        Controller.OnControllerDataUpdated( new ControllerDataUpdatedArgs( "syncschedule", syncSchedule ) );
      }
      form.Dispose();
    }
    #endregion Event Handling

    #region Private methods

    /// <summary>
    /// The user name box needs a path, and the password box needs both a path and a user name. For
    /// example, with path "C:\x.pad" and an empty user name, the user name box is enabled and the
    /// password box is disabled. The labels follow their boxes.
    /// </summary>
    private void EnableDBControls()
    {
      tbDBUserName.Enabled = ! tbDatabase.Text.Equals("");
      tbDBPassword.Enabled = !tbDatabase.Text.Equals("") && !tbDBUserName.Text.Equals("");
      lblDBUserName.Enabled = tbDBUserName.Enabled;
      lblDBPassword.Enabled = tbDBPassword.Enabled;
    }

    /// <summary>
    /// Turns a minute count into display text. Only exact matches to 15, 30, 60, 360, 720 or 1440
    /// get an interval text. Any other value, such as 0 or 45, shows the "no sync" text.
    /// </summary>
    private String GetScheduleAsString( int interval )
    {
      if (interval == 15)
        return Shared.Resources.ResourceMgr.getResourceString( "sync.interval.15min" );
      if (interval == 30)
        return Shared.Resources.ResourceMgr.getResourceString( "sync.interval.30min" );
      if (interval == 60)
        return Shared.Resources.ResourceMgr.getResourceString( "sync.interval.1hour" );
      if (interval == 360)
        return Shared.Resources.ResourceMgr.getResourceString( "sync.interval.6hour" );
      if (interval == 720)
        return Shared.Resources.ResourceMgr.getResourceString( "sync.interval.12hour" );
      if (interval == 1440)
        return Shared.Resources.ResourceMgr.getResourceString( "sync.interval.24hour" );
      return Shared.Resources.ResourceMgr.getResourceString( "sync.interval.nosync" );
    }

    /// <summary>
    /// Writes Controller.Data first so that GetWizardData and the schedule dialog see the new
    /// values, then fills the summary pane.
    /// </summary>
    private void InitializeSyncSchedule( HHSyncSchedule syncSchedule )
    {
      ((DTODBWizardData)Controller.Data).WeekdayMorn = syncSchedule.weekdayMorn;
      ((DTODBWizardData)Controller.Data).WeekdayEve  = syncSchedule.weekdayEve;
      ((DTODBWizardData)Controller.Data).Weekend     = syncSchedule.weekend;

      // SetControlsText takes morning, evening, weekend in that order, which differs from the
      // order these are computed.
      String weekday = GetScheduleAsString( syncSchedule.weekdayMorn );
      String weekend = GetScheduleAsString( syncSchedule.weekend );
      String evening = GetScheduleAsString( syncSchedule.weekdayEve );
      ssspSyncScheduleSummaryPane.SetControlsText( weekday, evening, weekend );
    }

    private void InitializeFieldMappingSummary( DTOFieldInfo[] dtoFieldInfoList )
    {
      // Clearing first means a null list leaves the box empty.
      tbFieldMappingSummary.Clear();

      if (dtoFieldInfoList == null) return;

      ((DTODBWizardData)Controller.Data).DTOFieldInfoList = dtoFieldInfoList;
      int contactDropDownSize = 0;
      int companyDropDownSize = 0;
      // Fills both drop-down sizes through the ref arguments. The company size is shown as-is, and
      // the contact size is shown as a percentage.
      WinUIUtils.CheckDropDownListsSize( ref contactDropDownSize, ref companyDropDownSize, dtoFieldInfoList );

      int countMappedFields = CountMappedFields(dtoFieldInfoList);
      // Each resource format gets Environment.NewLine as its last argument so the text can place
      // its own line breaks.
      tbFieldMappingSummary.AppendText( String.Format(WinUIUtils.getResourceString( "dbwizard.fieldmapping.text1" ), countMappedFields, dtoFieldInfoList.Length, System.Environment.NewLine) );
      tbFieldMappingSummary.AppendText( String.Format(WinUIUtils.getResourceString( "dbwizard.fieldmapping.text2" ), CountFieldsWithDropDownItems(dtoFieldInfoList), System.Environment.NewLine) );
      tbFieldMappingSummary.AppendText( String.Format(WinUIUtils.getResourceString( "dbwizard.fieldmapping.text3" ), companyDropDownSize, System.Environment.NewLine) );
      // Throws when the maximum config size is 0. The exception leaves this update, and the
      // summary keeps the lines already appended.
      tbFieldMappingSummary.AppendText( String.Format(WinUIUtils.getResourceString( "dbwizard.fieldmapping.text4" ), CalculateDropDownSizeInPercentage(contactDropDownSize), System.Environment.NewLine) );

    }

    /// <summary>
    /// Counts fields whose DropDownSize is greater than zero.
    /// </summary>
    private int CountFieldsWithDropDownItems( DTOFieldInfo[] dtoFIList )
    {
      int count = 0;
      foreach (DTOFieldInfo dtoFI in dtoFIList)
      {
        if (dtoFI.DropDownSize > 0)
        {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// Counts fields flagged IsMapped. An empty array gives 0.
    /// </summary>
    private int CountMappedFields( DTOFieldInfo[] dtoFIList )
    {
      int count = 0;
      foreach (DTOFieldInfo dtoFI in dtoFIList)
      {
        if (dtoFI.IsMapped)
          count++;
      }
      return count;
    }

    /// <summary>
    /// Casting to double before dividing avoids integer division. For example, 512 with a maximum
    /// of 2048 gives 512/2048*100 = 25.0.
    /// </summary>
    private double CalculateDropDownSizeInPercentage( int totalDropDownSize )
    {
      int maxConfigSize = ConfigDataValues.MaxConfigDataSize;
      // A zero maximum would make the double division return infinity, so the method throws an
      // exception with a resource message instead.
      if (maxConfigSize == 0)
        throw new ApplicationException( WinUIUtils.getResourceString("warn.configsize.notset") );

      return (double)totalDropDownSize/maxConfigSize * 100;
    }

    /// <summary>
    /// Callback for the controller. Controller fires an event when the data for the wizard has been
    /// changed.
    /// </summary>
    /// <param name="sender">the controller</param>
    /// <param name="e">contains the name of the object (data) that has been changed.</param>    
    private void OnControllerDataUpdated( object sender, ControllerDataUpdatedArgs e )
    {
      // Subjects are matched by exact, case-sensitive string. Unknown names are ignored. Data of
      // the wrong type throws InvalidCastException from the cast.
      if (e.SubjectName.Equals("syncschedule"))
      {
        HHSyncSchedule syncSchedule = (HHSyncSchedule)e.Data;
        InitializeSyncSchedule( syncSchedule );
      }
      else if (e.SubjectName.Equals("fieldmapping"))
      {
        DTOFieldInfo[] dtoFieldInfoList = (DTOFieldInfo[])e.Data;
        InitializeFieldMappingSummary( dtoFieldInfoList );
      }
      else if (e.SubjectName.Equals("opportunityfieldmapping"))       // Opportunity fieldmapping
      {
        DTOOpportunityFieldInfo[] dtoOpportunityFieldInfoList = (DTOOpportunityFieldInfo[])e.Data;
      }
      else if (e.SubjectName.Equals("CurrentHost"))
      {
        String CurrentHost = (String)e.Data;
        ((DTODBWizardData)Controller.Data).CurrentHost = CurrentHost;
      }
      else if (e.SubjectName.Equals("CultureInfoName"))
      {
        String CultureInfoName = (String)e.Data;
        ((DTODBWizardData)Controller.Data).CultureInfoName = CultureInfoName;
      }
      else if (e.SubjectName.Equals("CurrencyISO"))
      {
        String CurrencyISO = (String)e.Data;
        ((DTODBWizardData)Controller.Data).CurrencyISO = CurrencyISO;
      }
      else if (e.SubjectName.Equals("ActivityTypeList"))
      {
        PELTERIAActivityType[] ActivityTypeList = (PELTERIAActivityType[])e.Data;
        ((DTODBWizardData)Controller.Data).ActivityTypeList = ActivityTypeList;
      }
      else if (e.SubjectName.Equals("Priorities"))
      {
        PELTERIAPriority[] Priorities = (PELTERIAPriority[])e.Data;
        ((DTODBWizardData)Controller.Data).Priorities = Priorities;
      }
      else if (e.SubjectName.Equals("ProcessList"))
      {
        PELTERIAProcess[] ProcessList = (PELTERIAProcess[])e.Data;
        ((DTODBWizardData)Controller.Data).ProcessList = ProcessList;
      }
      else if (e.SubjectName.Equals("Products"))
      {
        PELTERIAProduct[] Products = (PELTERIAProduct[])e.Data;
        ((DTODBWizardData)Controller.Data).Products = Products;
      }
      else if (e.SubjectName.Equals("EmailSettings"))
      {
        EMailSettings user_eSettings = (EMailSettings)e.Data;
          ((DTODBWizardData)Controller.Data).EmailSettings = user_eSettings;
      }
    }

    /// <summary>
    /// Returns true when loading raised no exception. Any exception closes the progress form,
    /// stores its message for DoNext, logs a warning and returns false.
    /// </summary>
    private bool LoadDBCache()
    {
      try 
      {
        String title = WinUIUtils.getResourceString( "progressform.add.database" );
        DisplayProgressForm(title);
        RunLoadDBCacheThread();
      } 
      catch( Exception error) 
      {
        ProgressForm.CloseForm();
        errorMessageLoadDBCache = error.Message;
        log.Warn("LoadDBCache error: " + error.Message);
        return false;
      }
      return true;
    }
    
    /// <summary>
    /// Names the progress form after the typed file, or after the selected configured database when
    /// tbDatabase is empty. For example, "C:\Data\Sales.pad" shows as "Sales". The form is then
    /// registered with the controller through AttachSubscriber.
    /// </summary>
    private void DisplayProgressForm(String title)
    {
      String text = "";
      if (! tbDatabase.Text.Equals(""))
        text = String.Format(WinUIUtils.getResourceString( "loginform.database.name" ), System.IO.Path.GetFileNameWithoutExtension(tbDatabase.Text));
      else
        text = String.Format(WinUIUtils.getResourceString( "loginform.database.name" ), System.IO.Path.GetFileNameWithoutExtension(((HHCDBSettings)cmbDatabases.SelectedValue).DatabaseFileName));
        
      ProgressForm.DisplayProgressForm(title, LayoutType.TwoLabels, text, false, "");
      ((DBWizardController)Controller).AttachSubscriber( ProgressForm.progressForm );
    }

    /// <summary>
    /// Runs on the calling thread. It builds the settings to load, has the controller load the
    /// cache, then reads that cache by CurrentDatabase and raises its contents as update events.
    /// Any exception, including a null cache failing at dbCache.DTOFieldInfoList, reaches
    /// LoadDBCache.
    /// </summary>
    private void RunLoadDBCacheThread()
    {
      Shared.PELTERIAPluginMode pluginMode = Shared.PELTERIAPluginMode.MODE_1;
      HHCDBSettings dbInfo = null;

      if (IsChangedDBAdminLogin)
      {
        // The change-admin path writes the new credentials into the settings object shown in the
        // combo box itself, not into a copy.
        dbInfo = (HHCDBSettings)cmbDatabases.SelectedValue;
        dbInfo.DatabaseFileName = dbInfo.DatabaseFileName;
        dbInfo.AdminUserName   = tbAdmin.Text;
        dbInfo.AdminPassword = new Password(tbAdminPassword.Text);
      }
      else
      {
        // The add path builds fresh settings in MODE_1 from the typed path and credentials.
        dbInfo = new HHCDBSettings(pluginMode);
        dbInfo.DatabaseFileName = tbDatabase.Text;
        dbInfo.AdminUserName   = tbDBUserName.Text;
        dbInfo.AdminPassword = new Password(tbDBPassword.Text);
      }

      ((DBWizardController)Controller).LoadDBCache( dbInfo );

      try 
      {
        DTODBCache dbCache = ((DBWizardController)Controller).GetDBCache(dbInfo.CurrentDatabase);
        DTOFieldInfo[] dtoFieldInfoList       = dbCache.DTOFieldInfoList;
        DTOOpportunityFieldInfo[] dtoOpportunityFieldInfoList   = dbCache.DTOOpportunityFieldInfoList;

        // Each event reaches OnControllerDataUpdated, which updates Controller.Data and, for
        // "fieldmapping", the summary box.
        Controller.OnControllerDataUpdated( new ControllerDataUpdatedArgs("fieldmapping", dtoFieldInfoList) );
        Controller.OnControllerDataUpdated( new ControllerDataUpdatedArgs("CurrentHost", dbInfo.CurrentHost) );
        Controller.OnControllerDataUpdated( new ControllerDataUpdatedArgs("CurrencyISO", dbCache.CurrencyISO) );
        Controller.OnControllerDataUpdated( new ControllerDataUpdatedArgs("ActivityTypeList", dbCache.ActivityTypeList) );
        Controller.OnControllerDataUpdated( new ControllerDataUpdatedArgs("Priorities", dbCache.Priorities) );
        Controller.OnControllerDataUpdated( new ControllerDataUpdatedArgs("opportunityfieldmapping", dtoOpportunityFieldInfoList) );
        Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("ProcessList", dbCache.ProcessList));
        Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("Products", dbCache.Products));
        Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("EmailSettings", dbInfo.EmailSettings));
      } 
      catch(Exception error) 
      {
        throw error;
      }
    }


    /// <summary>
    /// Returns to the add-database view to change the user name.
    /// </summary>
    private void OnDBUserName_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      SetViewState( (int)WIZARD_VIEW.WIZARD_ADD_DB );
    }

    /// <summary>
    /// Keeps the admin boxes in step with the selected configured database. The stored password is
    /// decrypted into the masked box.
    /// </summary>
    private void OnDatabases_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      tbAdmin.Text         = ((HHCDBSettings)cmbDatabases.SelectedValue).AdminUserName;
      tbAdminPassword.Text = ((HHCDBSettings)cmbDatabases.SelectedValue).AdminPassword.getDecryptedText();
    }

    /// <summary>
    /// With no selection, an empty path is tested. Success shows the confirm icon and clears the
    /// password error. Failure shows the cancel icon and leaves any existing errors.
    /// </summary>
    private void OnTestLogin_Click(object sender, System.EventArgs e)
    {
      string path = "";
      if (cmbDatabases.SelectedValue != null)
        path = ((HHCDBSettings)cmbDatabases.SelectedValue).DatabaseFileName;

      if (TestDatabaseConnection(tbAdmin.Text, tbAdminPassword.Text, path))
      {
        pbTestLogin.Image = WinUIUtils.getResourceImage( "icon.general.confirm" );
        this.epDialogErrorProvider.SetError( tbAdminPassword, "" );
      }
      else
      {
        pbTestLogin.Image = WinUIUtils.getResourceImage( "icon.general.cancel" );
      }
    }
    #endregion

        /// <summary>
        /// Looks up the configured settings for the typed path, which is null for a database not
        /// configured yet, and opens the email dialog with them. On OK, eSettings is rebuilt from
        /// the dialog's values. IsFormDirty is set so OK becomes available in dialog mode.
        /// </summary>
        private void llDbEmailSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            HHCDBSettings db = null;
            db = GetDBSettingsForSelectedUser();
            MUPEmailSettingsForm emailform = new MUPEmailSettingsForm(db);

            DialogResult res = emailform.ShowDialog();

            if (res == DialogResult.OK)
            {
                eSettings = new EMailSettings(emailform.SmtpServer, emailform.SmtpPort, emailform.EmailUsername,
                                              emailform.EmailPassword, emailform.SentFromName,
                                              emailform.SentFromEMail, emailform.SmtpTimeout,
                                              emailform.UseAuth, emailform.UseSSL,
                                              emailform.To_Name, emailform.To_Name, "", "", false, "", "", "", "", 
                                              emailform.SentFromNameGmail, emailform.SentFromEMailGmail, emailform.AuthGmail,
                                              emailform.SentFromNameOutlook365, emailform.SentFromEMailOutlook365, emailform.AuthOutlook365,
                                              emailform.EmailProviderType, emailform.Token);
                IsFormDirty = true;
            }      
            emailform.Dispose();
        }

        /// <summary>
        /// Matching ignores the user name and compares only the file path, exactly and
        /// case-sensitively. For example, "C:\Data\Sales.pad" does not match "c:\data\sales.pad".
        /// Returns null when the list is null or no entry matches.
        /// </summary>
        private HHCDBSettings GetDBSettingsForSelectedUser()
        {
            string selctedUserName = tbDBSummaryUserName.Text;
            string selctDBName = tbDatabase.Text;

            MainController mCtrl = ((DBWizardController)Controller).GetMainController();

            if (mCtrl.ConfigurationManager.DBSettingsList == null)
                return null;

            HHCDBSettings user = null;
            for (int i = 0; i < mCtrl.ConfigurationManager.DBSettingsList.Length; i++)
            {
                user = mCtrl.ConfigurationManager.DBSettingsList[i];
                if (user.DatabaseFileName.Equals(selctDBName))
                {
                    return user;
                }
            }
            return null;
        }

        private void cbDailySummary_CheckedChanged(object sender, EventArgs e)
        {
            llDbEmailSettings.Enabled = true;
            llDbEmailSettings.Enabled = false;
        }
    }
}
