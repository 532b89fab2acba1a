/*
 * Lets the user edit the settings object passed to the constructor: the server URL, extensive
 * logging with its size and folder, upgrade notification, the service restart interval and the
 * proxy. OnForm_Load fills the controls from the settings through InitOptions before the base load
 * runs. The handlers open sub-dialogs and set IsFormDirty when the user confirms one. SaveFormData
 * writes the control values back onto the same settings object. ValidateFormData only requires a
 * non-empty server URL.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using MelneBex.Logging;
using FormValidator=MelneBex.PELTERIA.WinUI.Validation.Validator;
using ResourcesList=MelneBex.PELTERIA.Shared.Resources.ResourceUtils;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	public class OptionsForm : BaseDialogForm
	{
		private static ILogger log = LogManager.GetLogger("MUP");
		/// <summary>
		/// Shared with the caller and changed in place by SaveFormData, so the caller sees the
		/// edits without a copy being returned.
		/// </summary>
		private PELTERIAAppSettingsMUP	m_appSettings;
		/// <summary>
		/// Stays null until the proxy dialog is confirmed; SaveFormData only replaces the stored
		/// proxy when it is non-null.
		/// </summary>
		private ProxySettings		m_proxySettings;
		private Password			m_MUPPassword;
		private Label lblURL;
		private Button btnProxySettings;
		private GroupBox gbSecureSyncServer;
		private TextBox tbServerURL;
		private GroupBox gbExtensiveLogFiles;
		private Label lblMegaByte;
		private NumericUpDown nudLogFileSize;
		private Label lblFileSize;
		private Button btnLogFilesLocationBrowse;
		private TextBox tbLogFilesLocation;
		private Label lblLocation;
		private CheckBox cbEnableExtensiveLogFiles;
		private ComboBox cmbCheckForDeleted;
		private Label lblCheckForDeleted;
		private FolderBrowserDialog fbdLogFilesLocation;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkNotifyUpgrades;
		private System.Windows.Forms.Button btnSelectServer;
		private System.Windows.Forms.GroupBox gbRestartService;
		private System.Windows.Forms.Label lblRestart;
		private System.Windows.Forms.ComboBox cmbRestartAfter;
		private System.ComponentModel.IContainer components = null;

		public OptionsForm(PELTERIAAppSettingsMUP appSettings)
		{			
			InitializeComponent();
			m_appSettings = appSettings;			
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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
 
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
			this.gbSecureSyncServer = new System.Windows.Forms.GroupBox();
			this.btnSelectServer = new System.Windows.Forms.Button();
			this.tbServerURL = new System.Windows.Forms.TextBox();
			this.lblURL = new System.Windows.Forms.Label();
			this.btnProxySettings = new System.Windows.Forms.Button();
			this.gbExtensiveLogFiles = new System.Windows.Forms.GroupBox();
			this.lblMegaByte = new System.Windows.Forms.Label();
			this.nudLogFileSize = new System.Windows.Forms.NumericUpDown();
			this.lblFileSize = new System.Windows.Forms.Label();
			this.btnLogFilesLocationBrowse = new System.Windows.Forms.Button();
			this.tbLogFilesLocation = new System.Windows.Forms.TextBox();
			this.lblLocation = new System.Windows.Forms.Label();
			this.cbEnableExtensiveLogFiles = new System.Windows.Forms.CheckBox();
			this.cmbCheckForDeleted = new System.Windows.Forms.ComboBox();
			this.lblCheckForDeleted = new System.Windows.Forms.Label();
			this.fbdLogFilesLocation = new System.Windows.Forms.FolderBrowserDialog();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkNotifyUpgrades = new System.Windows.Forms.CheckBox();
			this.gbRestartService = new System.Windows.Forms.GroupBox();
			this.cmbRestartAfter = new System.Windows.Forms.ComboBox();
			this.lblRestart = new System.Windows.Forms.Label();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.gbSecureSyncServer.SuspendLayout();
			this.gbExtensiveLogFiles.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudLogFileSize)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.gbRestartService.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.cmbCheckForDeleted);
			this.pnlButtons.Controls.Add(this.lblCheckForDeleted);
			this.pnlButtons.Location = new System.Drawing.Point(0, 381);
			this.pnlButtons.Size = new System.Drawing.Size(402, 40);
			this.pnlButtons.Controls.SetChildIndex(this.lblCheckForDeleted, 0);
			this.pnlButtons.Controls.SetChildIndex(this.cmbCheckForDeleted, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnOKNext, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnCancel, 0);
			this.btnOKNext.Location = new System.Drawing.Point(228, 8);
			this.btnCancel.Location = new System.Drawing.Point(309, 8);
			// 
			// gbSecureSyncServer
			// 
			this.gbSecureSyncServer.Controls.Add(this.btnSelectServer);
			this.gbSecureSyncServer.Controls.Add(this.tbServerURL);
			this.gbSecureSyncServer.Controls.Add(this.lblURL);
			this.gbSecureSyncServer.Controls.Add(this.btnProxySettings);
			this.gbSecureSyncServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbSecureSyncServer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gbSecureSyncServer.Location = new System.Drawing.Point(16, 8);
			this.gbSecureSyncServer.Name = "gbSecureSyncServer";
			this.gbSecureSyncServer.Size = new System.Drawing.Size(368, 96);
			this.gbSecureSyncServer.TabIndex = 1;
			this.gbSecureSyncServer.TabStop = false;
			this.gbSecureSyncServer.Text = "Secure sync server";
			// 
			// btnSelectServer
			// 
			this.btnSelectServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSelectServer.Location = new System.Drawing.Point(328, 21);
			this.btnSelectServer.Name = "btnSelectServer";
			this.btnSelectServer.Size = new System.Drawing.Size(24, 23);
			this.btnSelectServer.TabIndex = 3;
			this.btnSelectServer.Text = "...";
			this.btnSelectServer.UseVisualStyleBackColor = true;
			this.btnSelectServer.Click += new System.EventHandler(this.OnSelectServer_Click);
			// 
			// tbServerURL
			// 
			this.tbServerURL.Enabled = false;
			this.tbServerURL.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbServerURL.Location = new System.Drawing.Point(96, 23);
			this.tbServerURL.Name = "tbServerURL";
			this.tbServerURL.Size = new System.Drawing.Size(224, 21);
			this.tbServerURL.TabIndex = 1;
			// 
			// lblURL
			// 
			this.lblURL.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblURL.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblURL.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblURL.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblURL.Location = new System.Drawing.Point(8, 24);
			this.lblURL.Name = "lblURL";
			this.lblURL.Size = new System.Drawing.Size(80, 18);
			this.lblURL.TabIndex = 0;
			this.lblURL.Text = "Server URL:";
			this.lblURL.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnProxySettings
			// 
			this.btnProxySettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnProxySettings.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnProxySettings.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnProxySettings.Location = new System.Drawing.Point(277, 56);
			this.btnProxySettings.Name = "btnProxySettings";
			this.btnProxySettings.Size = new System.Drawing.Size(75, 23);
			this.btnProxySettings.TabIndex = 2;
			this.btnProxySettings.Text = "&Proxy...";
			this.btnProxySettings.Click += new System.EventHandler(this.OnProxySettings_Click);
			// 
			// gbExtensiveLogFiles
			// 
			this.gbExtensiveLogFiles.Controls.Add(this.lblMegaByte);
			this.gbExtensiveLogFiles.Controls.Add(this.nudLogFileSize);
			this.gbExtensiveLogFiles.Controls.Add(this.lblFileSize);
			this.gbExtensiveLogFiles.Controls.Add(this.btnLogFilesLocationBrowse);
			this.gbExtensiveLogFiles.Controls.Add(this.tbLogFilesLocation);
			this.gbExtensiveLogFiles.Controls.Add(this.lblLocation);
			this.gbExtensiveLogFiles.Controls.Add(this.cbEnableExtensiveLogFiles);
			this.gbExtensiveLogFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbExtensiveLogFiles.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.gbExtensiveLogFiles.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gbExtensiveLogFiles.Location = new System.Drawing.Point(16, 112);
			this.gbExtensiveLogFiles.Name = "gbExtensiveLogFiles";
			this.gbExtensiveLogFiles.Size = new System.Drawing.Size(368, 112);
			this.gbExtensiveLogFiles.TabIndex = 2;
			this.gbExtensiveLogFiles.TabStop = false;
			this.gbExtensiveLogFiles.Text = "Log files";
			// 
			// lblMegaByte
			// 
			this.lblMegaByte.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblMegaByte.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblMegaByte.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblMegaByte.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblMegaByte.Location = new System.Drawing.Point(160, 48);
			this.lblMegaByte.Name = "lblMegaByte";
			this.lblMegaByte.Size = new System.Drawing.Size(24, 16);
			this.lblMegaByte.TabIndex = 3;
			this.lblMegaByte.Text = "MB";
			this.lblMegaByte.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nudLogFileSize
			// 
			this.nudLogFileSize.Location = new System.Drawing.Point(96, 45);
			this.nudLogFileSize.Maximum = new decimal(new int[] {
				10,
				0,
				0,
				0});
			this.nudLogFileSize.Minimum = new decimal(new int[] {
				1,
				0,
				0,
				0});
			this.nudLogFileSize.Name = "nudLogFileSize";
			this.nudLogFileSize.Size = new System.Drawing.Size(56, 21);
			this.nudLogFileSize.TabIndex = 2;
			this.nudLogFileSize.Value = new decimal(new int[] {
				1,
				0,
				0,
				0});
			// 
			// lblFileSize
			// 
			this.lblFileSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblFileSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblFileSize.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblFileSize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblFileSize.Location = new System.Drawing.Point(8, 48);
			this.lblFileSize.Name = "lblFileSize";
			this.lblFileSize.Size = new System.Drawing.Size(80, 18);
			this.lblFileSize.TabIndex = 1;
			this.lblFileSize.Text = "Maximum size:";
			this.lblFileSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnLogFilesLocationBrowse
			// 
			this.btnLogFilesLocationBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnLogFilesLocationBrowse.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnLogFilesLocationBrowse.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnLogFilesLocationBrowse.Location = new System.Drawing.Point(328, 72);
			this.btnLogFilesLocationBrowse.Name = "btnLogFilesLocationBrowse";
			this.btnLogFilesLocationBrowse.Size = new System.Drawing.Size(24, 23);
			this.btnLogFilesLocationBrowse.TabIndex = 6;
			this.btnLogFilesLocationBrowse.Text = "...";
			this.btnLogFilesLocationBrowse.Click += new System.EventHandler(this.OnLogFilesLocationBrowse_Click);
			// 
			// tbLogFilesLocation
			// 
			this.tbLogFilesLocation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbLogFilesLocation.Location = new System.Drawing.Point(96, 72);
			this.tbLogFilesLocation.Name = "tbLogFilesLocation";
			this.tbLogFilesLocation.ReadOnly = true;
			this.tbLogFilesLocation.Size = new System.Drawing.Size(224, 21);
			this.tbLogFilesLocation.TabIndex = 5;
			// 
			// lblLocation
			// 
			this.lblLocation.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLocation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblLocation.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblLocation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblLocation.Location = new System.Drawing.Point(6, 72);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(82, 18);
			this.lblLocation.TabIndex = 4;
			this.lblLocation.Text = "Location:";
			this.lblLocation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbEnableExtensiveLogFiles
			// 
			this.cbEnableExtensiveLogFiles.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbEnableExtensiveLogFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbEnableExtensiveLogFiles.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbEnableExtensiveLogFiles.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cbEnableExtensiveLogFiles.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbEnableExtensiveLogFiles.Location = new System.Drawing.Point(96, 24);
			this.cbEnableExtensiveLogFiles.Name = "cbEnableExtensiveLogFiles";
			this.cbEnableExtensiveLogFiles.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnableExtensiveLogFiles.Size = new System.Drawing.Size(243, 18);
			this.cbEnableExtensiveLogFiles.TabIndex = 0;
			this.cbEnableExtensiveLogFiles.Text = "Enable extensive logging";
			this.cbEnableExtensiveLogFiles.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbCheckForDeleted
			// 
			this.cmbCheckForDeleted.Location = new System.Drawing.Point(16, 8);
			this.cmbCheckForDeleted.Name = "cmbCheckForDeleted";
			this.cmbCheckForDeleted.Size = new System.Drawing.Size(176, 21);
			this.cmbCheckForDeleted.TabIndex = 3;
			this.cmbCheckForDeleted.Visible = false;
			// 
			// lblCheckForDeleted
			// 
			this.lblCheckForDeleted.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCheckForDeleted.Location = new System.Drawing.Point(24, 8);
			this.lblCheckForDeleted.Name = "lblCheckForDeleted";
			this.lblCheckForDeleted.Size = new System.Drawing.Size(168, 16);
			this.lblCheckForDeleted.TabIndex = 5;
			this.lblCheckForDeleted.Text = "Check for deleted activities:";
			this.lblCheckForDeleted.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblCheckForDeleted.Visible = false;
			// 
			// fbdLogFilesLocation
			// 
			this.fbdLogFilesLocation.ShowNewFolderButton = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkNotifyUpgrades);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(16, 230);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(368, 64);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Upgrade notification";
			// 
			// chkNotifyUpgrades
			// 
			this.chkNotifyUpgrades.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkNotifyUpgrades.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkNotifyUpgrades.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.chkNotifyUpgrades.ForeColor = System.Drawing.SystemColors.ControlText;
			this.chkNotifyUpgrades.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.chkNotifyUpgrades.Location = new System.Drawing.Point(16, 20);
			this.chkNotifyUpgrades.Name = "chkNotifyUpgrades";
			this.chkNotifyUpgrades.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.chkNotifyUpgrades.Size = new System.Drawing.Size(346, 38);
			this.chkNotifyUpgrades.TabIndex = 1;
			this.chkNotifyUpgrades.Text = "Notify me when upgrades to MelneBex - Classic become available";
			this.chkNotifyUpgrades.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// gbRestartService
			// 
			this.gbRestartService.Controls.Add(this.cmbRestartAfter);
			this.gbRestartService.Controls.Add(this.lblRestart);
			this.gbRestartService.Location = new System.Drawing.Point(16, 300);
			this.gbRestartService.Name = "gbRestartService";
			this.gbRestartService.Size = new System.Drawing.Size(368, 75);
			this.gbRestartService.TabIndex = 9;
			this.gbRestartService.TabStop = false;
			this.gbRestartService.Text = "Restarting sync service";
			// 
			// cmbRestartAfter
			// 
			this.cmbRestartAfter.FormattingEnabled = true;
			this.cmbRestartAfter.Location = new System.Drawing.Point(174, 34);
			this.cmbRestartAfter.Name = "cmbRestartAfter";
			this.cmbRestartAfter.Size = new System.Drawing.Size(121, 21);
			this.cmbRestartAfter.TabIndex = 1;
			this.cmbRestartAfter.SelectedIndexChanged += new System.EventHandler(this.cmbRestartAfter_SelectedIndexChanged);
			// 
			// lblRestart
			// 
			this.lblRestart.Location = new System.Drawing.Point(16, 32);
			this.lblRestart.Name = "lblRestart";
			this.lblRestart.Size = new System.Drawing.Size(152, 24);
			this.lblRestart.TabIndex = 0;
			this.lblRestart.Text = "Restart PELTERIAService after: ";
			this.lblRestart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// OptionsForm
			// 
			this.ClientSize = new System.Drawing.Size(402, 421);
			this.Controls.Add(this.gbRestartService);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.gbExtensiveLogFiles);
			this.Controls.Add(this.gbSecureSyncServer);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "OptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Options";
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.Controls.SetChildIndex(this.gbSecureSyncServer, 0);
			this.Controls.SetChildIndex(this.gbExtensiveLogFiles, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.gbRestartService, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.gbSecureSyncServer.ResumeLayout(false);
			this.gbSecureSyncServer.PerformLayout();
			this.gbExtensiveLogFiles.ResumeLayout(false);
			this.gbExtensiveLogFiles.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudLogFileSize)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.gbRestartService.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// Runs before base.OnForm_Load so the controls hold the stored values before the base
			// load does its part.
			InitOptions();
			
			base.OnForm_Load( sender, e );

			SetFormTitle();	
		}


		#region Init Methods

		protected override Control.ControlCollection EditableControls
		{
			get
			{
				return this.Controls ;
			}
		}

		protected override string DialogAbortedWarningMessage
		{
			get
			{
				return WinUIUtils.getResourceString("warn.changes.discarded");
			}
		}

		private void InitOptions()
		{
			log.Debug("initAdministrativeOptionsPage");
			
			cmbCheckForDeleted.DataSource		= ResourcesList.createCheckForDeletedList();
			cmbCheckForDeleted.DisplayMember	= "Data";
			cmbCheckForDeleted.ValueMember		= "EnumValue"; 

			tbServerURL.Text					= m_appSettings.PELTERIAServer;
			// When the settings use a password, the server can't be changed here because the
			// select button is off and the URL box is always disabled.
			if(m_appSettings.UsePassword)
				btnSelectServer.Enabled = false;
			else
				btnSelectServer.Enabled = true;
			tbServerURL.Enabled					= false;
			cbEnableExtensiveLogFiles.Checked	= m_appSettings.CreateExtensiveLogFiles;
			// NumericUpDown.Value throws ArgumentOutOfRangeException outside the designer's range
			// of 1 to 10, so a stored size of 12 would fail here.
			nudLogFileSize.Value				= m_appSettings.LogFileSize;
			tbLogFilesLocation.Text				= m_appSettings.LogFilesLocation;
			cmbCheckForDeleted.SelectedValue	= (int)m_appSettings.CheckForDeletedFrequency;
			chkNotifyUpgrades.Checked			= m_appSettings.NotifyUpdates;

			// DataSource and ValueMember are set before SelectedValue, since SelectedValue is
			// matched against the EnumValue member of the bound list.
			cmbRestartAfter.DataSource = ResourcesList.createRestartAfterList();
			cmbRestartAfter.DisplayMember = "Data";
			cmbRestartAfter.ValueMember = "EnumValue";
			cmbRestartAfter.SelectedValue = m_appSettings.RestartServiceAfter;
			
			log.Debug("/initAdministrativeOptionsPage");
		}

		#endregion

		#region Event Handlers

		private void OnProxySettings_Click(object sender, EventArgs e)
		{
			try
			{				
				// The dialog starts from the proxy currently saved, not from an earlier unsaved
				// choice held in m_proxySettings.
				MUPSyncProxySettinsForm settingsForm = new MUPSyncProxySettinsForm(m_appSettings.Proxy);
				if(settingsForm.ShowDialog() == DialogResult.OK)
				{
					m_proxySettings = settingsForm.ProxySettings;
					IsFormDirty = true;
				}            
				settingsForm.Dispose();

			}
			catch(Exception ex)
			{
				// Any failure while building or showing the dialog is shown as a warning message
				// instead of propagating.
				GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
			}
		}

		private void OnLogFilesLocationBrowse_Click(object sender, EventArgs e)
		{
			fbdLogFilesLocation.Description = WinUIUtils.getResourceString("msg.logfiles.location.description");

			if (fbdLogFilesLocation.ShowDialog() == DialogResult.OK)
			{
				// A trailing backslash is appended, so a chosen folder C:\Logs is stored as
				// C:\Logs\.
				tbLogFilesLocation.Text = fbdLogFilesLocation.SelectedPath + "\\";
				IsFormDirty = true;
			}

		}

		#endregion

		#region Save and validate

		private void OnChangePassword_Click(object sender, EventArgs e)
		{
			log.Debug("Changing admin password");
			MUPAdminChangePasswordForm changePwdForm = new MUPAdminChangePasswordForm(m_appSettings);
			if(changePwdForm.ShowDialog() == DialogResult.OK)
			{
				m_MUPPassword = new Password(changePwdForm.NewAdminPassword);
				IsFormDirty = true;
			}               
			changePwdForm.Dispose();
		}

			

		protected override void SaveFormData()
		{

			m_appSettings.PELTERIAServer       = tbServerURL.Text;
			m_appSettings.CreateExtensiveLogFiles = cbEnableExtensiveLogFiles.Checked;
			// The decimal from the spinner is within 1 to 10, so it fits in a short.
			m_appSettings.LogFileSize     = Convert.ToInt16(nudLogFileSize.Value);
			m_appSettings.LogFilesLocation  = tbLogFilesLocation.Text;
			m_appSettings.NotifyUpdates		= chkNotifyUpgrades.Checked;
			// SelectedValue is the EnumValue member of the chosen restart item from
			// createRestartAfterList.
			m_appSettings.RestartServiceAfter = Convert.ToInt16(cmbRestartAfter.SelectedValue);

			if (m_proxySettings != null)
			{
				m_appSettings.Proxy = m_proxySettings;
			}
			
		}


		protected override bool ValidateFormData()
		{
			FormValidator.ControlValidator hasTextValidator		= new FormValidator.ControlValidator(FormValidator.HasTextValidator);			
			FormValidator.ControlValidator dataValidValidator		= new FormValidator.ControlValidator(FormValidator.IsDataValid);			
			// The URL box is checked for text, and on failure the warning resource text is
			// attached to it through the dialog's error provider.
			bool valid = FormValidator.FieldIsValid(epDialogErrorProvider, tbServerURL, WinUIUtils.getResourceString("warn.serverurl.empty"),hasTextValidator);

			return valid;
		}
		#endregion

		private bool IsPasswordSet()
		{
			return true;
		}

		private void OnUsePassword_CheckedChanged(object sender, EventArgs e)
		{
			
		}

		private void OnSelectServer_Click(object sender, EventArgs e)
		{
			try
			{
				SelectSyncServerForm selectSyncServerForm = new SelectSyncServerForm(tbServerURL.Text);
				if (selectSyncServerForm.ShowDialog() == DialogResult.OK)
				{
					tbServerURL.Text = selectSyncServerForm.ServerUrl;
					IsFormDirty = true;
				}
				selectSyncServerForm.Dispose();

			}
			catch (Exception ex)
			{
				GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
			}
		
	}

		private void cmbRestartAfter_SelectedIndexChanged(object sender, EventArgs e)
		{

		}
	}
}
