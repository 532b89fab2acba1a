/*
 * Edits the mail delivery settings and the three alert recipient lists held in a
 * PELTERIAAppSettingsMUP object, inside a dialog built on BaseDialogForm. OnForm_Load copies the
 * stored settings into the controls, then attaches change listeners to the email-settings page so
 * that any edit clears the tested flag and disables the alert tabs. The command manager binds
 * buttons and checkboxes to execute handlers and to update handlers that recompute which controls
 * are enabled. Each Test button builds a temporary EMailSettings from the current control text and
 * hands it to PELTERIAMailManager, and the OK button is enabled only when the form is dirty and a
 * test has passed. The Authorize buttons run an OAuth flow whose completion handler stores a
 * Token, and SaveFormData writes all control values back into the public fields and the settings
 * object.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.Logging;
using KQC.OAuth;
using KQC.OAuth.Enums;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Dialog whose public fields receive the values saved from the controls, so a caller can read
	/// them after the dialog closes.
	/// </summary>
	public class EmailAlertsForm : BaseDialogForm
	{
		/// <summary>
		/// One logger, under the name "MUP", shared by every instance of the form.
		/// </summary>
		private static ILogger log=LogManager.GetLogger("MUP");

        /// <summary>
        /// Holds the OAuth framework started by the most recent Authorize click; each click
        /// replaces it, and the completion handler passes this same instance to CloseProgressForm.
        /// </summary>
        private OAuthFramework fwk = null;

		/// <summary>
		/// The SMTP values below start empty and are overwritten from the text boxes each time
		/// SaveFormData runs.
		/// </summary>
		public string SmtpServer="";
		public string SmtpPort="";
		public string EmailUsername="";
		public string EmailPassword="";
		public string SentFromName="";
		public string SentFromEMail="";
        public bool UseAuth = false;
        public bool UseSSL = false;
        /// <summary>
        /// Seconds, defaulting to 60 to match the designer text of tbTimeout; SaveFormData replaces
        /// it with ParseTimeout's result.
        /// </summary>
        public int Timeout = 60;
        public SMTPAuthenticationMode AuthenticationMode= SMTPAuthenticationMode.Anonymous;
        /// <summary>
        /// Set by the three radio button handlers and passed as the provider argument to every
        /// EMailSettings this form builds. It keeps its SMTP default at load when SMTP is the
        /// stored provider, because rbSmtp is already checked in the designer and setting it again
        /// raises no CheckedChanged event.
        /// </summary>
        public EmailProviderType EmailProviderType = EmailProviderType.SMTP;
        /// <summary>
        /// Gmail and Office365 sender details and authorization text, filled by SaveFormData from
        /// the matching tab's boxes and emptied by the clear commands.
        /// </summary>
        public string SentFromNameGmail = "";
        public string SentFromEMailGmail = "";
        public string AuthGmail = "";
        public string SentFromNameOutlook365 = "";
        public string SentFromEMailOutlook365 = "";
        public string AuthOutlook365 = "";
        /// <summary>
        /// Null until an OAuth flow started from this form completes without error; then
        /// Fwk_OnOAuthCompleted replaces it with a new Token, and the tests and SaveFormData pass
        /// it along unchanged.
        /// </summary>
        public Token Token; 

		// member fields
		private PELTERIAAppSettingsMUP m_mupAppSettings;
        /// <summary>
        /// Kept from the constructor.
        /// </summary>
        private MainController m_mainController;
		/// <summary>
		/// Gate for the OK button together with IsFormDirty. It is set true by a successful test,
		/// by the clear commands, or at load when the five SMTP text fields are all filled, and it
		/// is set false by a failed test or by any edit caught by onEmailSettingUpdated.
		/// </summary>
		private bool m_isTestMessageSent=false;

		// controls
		private Button btnEMailSettings;
        /// <summary>
        /// Outer tab control: email settings, then error, status and upgrade alerts.
        /// </summary>
        private TabControl tcEmail;
        private TabPage tpEmailSetting;
        private TabPage tpErrorAlerts;
        private TabPage tpStatusAlerts;
        private TabPage tpUpgradeAlerts;
        private ComboBox cmbSMTPAuthenticationMode;
        private Label lblAuthentication;
        private TextBox txtTestStatus;
        private TextBox txtSMTPPort;
        private TextBox txtFromEMail;
        private TextBox txtFromName;
        private TextBox txtPassword;
        private TextBox txtUsername;
        private TextBox txtSMTPServer;
        private Button btnTestEMail;
        private Label lblSMTPPort;
        private Label lblFromEMail;
        private Label lblFromName;
        private Label lblPassword;
        private Label lblUserName;
        private Label lblSMTPServer;
        private Button btnAddEmailUpgrade;
        private ListBox lstUpgradeAlertsEmails;
        private CheckBox chkSendUpgradeAlerts;
        private Label label1;
        private Button btnRemoveEmailUpgrade;
        private Label lblDoNotSendLogFiles;
        private NumericUpDown numercSendLogFileSize;
        private Button btnRemoveEmailError;
        private Button btnAddEmailError;
        private ListBox lstErrorAlertsEmails;
        private Label lblSendAlertsTo;
        private CheckBox chkAttachLogFiles;
        private CheckBox chkSendErrorAlerts;
        private ComboBox cmbDayStatusAlerts;
        private Label lblDays;
        private ComboBox comboTimeStatusAlerts;
        private Label lblTimeToSend;
        private Label lblEvery;
        private Button btnAddEmailStatus;
        private ListBox lstStatusAlertsEmails;
        private CheckBox chkSendStatusAlerts;
        private Label lblSendAlertsTo2;
        private Button btnRemoveEmailStatus;
		private System.Windows.Forms.Button btnClearSettings;
        private TextBox tbTimeout;
        private Label lblTimeout;
        private CheckBox cbUseSSL;
        private Label lblSSL;
        private CheckBox cbUseAuth;
        private Label label2;
        private RadioButton rbGmail;
        private RadioButton rbOutlook;
        private RadioButton rbSmtp;
        /// <summary>
        /// Inner tab control for the provider pages; the code keeps only the page of the selected
        /// provider inside it by removing and re-adding pages.
        /// </summary>
        private TabControl tcEmailSettings;
        private TabPage tpSmtp;
        private TabPage tpOutlook365;
        private Button btnOutlookAuthorization;
        private TextBox tbOutlookAuthorizationStatus;
        private TextBox tbOutlookFromEmail;
        private Label lblOutlookFromName;
        private Label lblOutlookFromEmail;
        private Button btnTestOutlookEmail;
        private TextBox tbOutlookFromName;
        private TextBox tbTestOutlookEmailStatus;
        /// <summary>
        /// Container for designer components, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TabPage tpGmail;
        private Button btnGmailAuthorization;
        private TextBox tbGmailAuthorizationStatus;
        private TextBox tbGmailFromEmail;
        private Label lblGmailFromName;
        private Label lblGmailFromEmail;
        private Button btnTestGmail;
        private TextBox tbGmailFromName;
        private TextBox tbTestGmailStatus;
        private Button btnClearOutlookSettings;
        private Button btnClearGmailSettings;
 
        #region Windows Form Designer generated code

		/// <summary>
		/// InitializeComponent must run first so the controls exist; the settings object is stored
		/// here but only read once OnForm_Load calls InitEmailAlertsPage.
		/// </summary>
		public EmailAlertsForm(PELTERIAAppSettingsMUP appSettings, MainController mainController)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_mupAppSettings=appSettings;
            m_mainController = mainController;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from a finalizer,
			// and the base dialog is always disposed afterwards.
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailAlertsForm));
            this.btnEMailSettings = new System.Windows.Forms.Button();
            this.tcEmail = new System.Windows.Forms.TabControl();
            this.tpEmailSetting = new System.Windows.Forms.TabPage();
            this.rbGmail = new System.Windows.Forms.RadioButton();
            this.rbOutlook = new System.Windows.Forms.RadioButton();
            this.rbSmtp = new System.Windows.Forms.RadioButton();
            this.tcEmailSettings = new System.Windows.Forms.TabControl();
            this.tpSmtp = new System.Windows.Forms.TabPage();
            this.lblPassword = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblSMTPServer = new System.Windows.Forms.Label();
            this.tbTimeout = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblTimeout = new System.Windows.Forms.Label();
            this.lblFromName = new System.Windows.Forms.Label();
            this.cbUseSSL = new System.Windows.Forms.CheckBox();
            this.lblFromEMail = new System.Windows.Forms.Label();
            this.lblSSL = new System.Windows.Forms.Label();
            this.lblSMTPPort = new System.Windows.Forms.Label();
            this.cbUseAuth = new System.Windows.Forms.CheckBox();
            this.btnTestEMail = new System.Windows.Forms.Button();
            this.btnClearSettings = new System.Windows.Forms.Button();
            this.txtSMTPServer = new System.Windows.Forms.TextBox();
            this.cmbSMTPAuthenticationMode = new System.Windows.Forms.ComboBox();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.lblAuthentication = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtTestStatus = new System.Windows.Forms.TextBox();
            this.txtFromName = new System.Windows.Forms.TextBox();
            this.txtSMTPPort = new System.Windows.Forms.TextBox();
            this.txtFromEMail = new System.Windows.Forms.TextBox();
            this.tpOutlook365 = new System.Windows.Forms.TabPage();
            this.btnClearOutlookSettings = new System.Windows.Forms.Button();
            this.btnOutlookAuthorization = new System.Windows.Forms.Button();
            this.tbOutlookAuthorizationStatus = new System.Windows.Forms.TextBox();
            this.tbOutlookFromEmail = new System.Windows.Forms.TextBox();
            this.lblOutlookFromName = new System.Windows.Forms.Label();
            this.lblOutlookFromEmail = new System.Windows.Forms.Label();
            this.btnTestOutlookEmail = new System.Windows.Forms.Button();
            this.tbOutlookFromName = new System.Windows.Forms.TextBox();
            this.tbTestOutlookEmailStatus = new System.Windows.Forms.TextBox();
            this.tpGmail = new System.Windows.Forms.TabPage();
            this.btnClearGmailSettings = new System.Windows.Forms.Button();
            this.btnGmailAuthorization = new System.Windows.Forms.Button();
            this.tbGmailAuthorizationStatus = new System.Windows.Forms.TextBox();
            this.tbGmailFromEmail = new System.Windows.Forms.TextBox();
            this.lblGmailFromName = new System.Windows.Forms.Label();
            this.lblGmailFromEmail = new System.Windows.Forms.Label();
            this.btnTestGmail = new System.Windows.Forms.Button();
            this.tbGmailFromName = new System.Windows.Forms.TextBox();
            this.tbTestGmailStatus = new System.Windows.Forms.TextBox();
            this.tpErrorAlerts = new System.Windows.Forms.TabPage();
            this.lblDoNotSendLogFiles = new System.Windows.Forms.Label();
            this.numercSendLogFileSize = new System.Windows.Forms.NumericUpDown();
            this.btnRemoveEmailError = new System.Windows.Forms.Button();
            this.btnAddEmailError = new System.Windows.Forms.Button();
            this.lstErrorAlertsEmails = new System.Windows.Forms.ListBox();
            this.lblSendAlertsTo = new System.Windows.Forms.Label();
            this.chkAttachLogFiles = new System.Windows.Forms.CheckBox();
            this.chkSendErrorAlerts = new System.Windows.Forms.CheckBox();
            this.tpStatusAlerts = new System.Windows.Forms.TabPage();
            this.cmbDayStatusAlerts = new System.Windows.Forms.ComboBox();
            this.lblDays = new System.Windows.Forms.Label();
            this.comboTimeStatusAlerts = new System.Windows.Forms.ComboBox();
            this.lblTimeToSend = new System.Windows.Forms.Label();
            this.lblEvery = new System.Windows.Forms.Label();
            this.btnAddEmailStatus = new System.Windows.Forms.Button();
            this.lstStatusAlertsEmails = new System.Windows.Forms.ListBox();
            this.chkSendStatusAlerts = new System.Windows.Forms.CheckBox();
            this.lblSendAlertsTo2 = new System.Windows.Forms.Label();
            this.btnRemoveEmailStatus = new System.Windows.Forms.Button();
            this.tpUpgradeAlerts = new System.Windows.Forms.TabPage();
            this.btnAddEmailUpgrade = new System.Windows.Forms.Button();
            this.lstUpgradeAlertsEmails = new System.Windows.Forms.ListBox();
            this.chkSendUpgradeAlerts = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRemoveEmailUpgrade = new System.Windows.Forms.Button();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.tcEmail.SuspendLayout();
            this.tpEmailSetting.SuspendLayout();
            this.tcEmailSettings.SuspendLayout();
            this.tpSmtp.SuspendLayout();
            this.tpOutlook365.SuspendLayout();
            this.tpGmail.SuspendLayout();
            this.tpErrorAlerts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numercSendLogFileSize)).BeginInit();
            this.tpStatusAlerts.SuspendLayout();
            this.tpUpgradeAlerts.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 467);
            this.pnlButtons.Size = new System.Drawing.Size(409, 43);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Click += new System.EventHandler(this.btnOKNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(280, 8);
            // 
            // btnEMailSettings
            // 
            this.btnEMailSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEMailSettings.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEMailSettings.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnEMailSettings.Location = new System.Drawing.Point(280, 0);
            this.btnEMailSettings.Name = "btnEMailSettings";
            this.btnEMailSettings.Size = new System.Drawing.Size(88, 23);
            this.btnEMailSettings.TabIndex = 5;
            this.btnEMailSettings.Text = "&Email Settings...";
            this.btnEMailSettings.Visible = false;
            // 
            // tcEmail
            // 
            this.tcEmail.Controls.Add(this.tpEmailSetting);
            this.tcEmail.Controls.Add(this.tpErrorAlerts);
            this.tcEmail.Controls.Add(this.tpStatusAlerts);
            this.tcEmail.Controls.Add(this.tpUpgradeAlerts);
            this.tcEmail.Location = new System.Drawing.Point(8, 16);
            this.tcEmail.Name = "tcEmail";
            this.tcEmail.SelectedIndex = 0;
            this.tcEmail.Size = new System.Drawing.Size(401, 448);
            this.tcEmail.TabIndex = 6;
            // 
            // tpEmailSetting
            // 
            this.tpEmailSetting.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tpEmailSetting.Controls.Add(this.rbGmail);
            this.tpEmailSetting.Controls.Add(this.rbOutlook);
            this.tpEmailSetting.Controls.Add(this.rbSmtp);
            this.tpEmailSetting.Controls.Add(this.tcEmailSettings);
            this.tpEmailSetting.Location = new System.Drawing.Point(4, 22);
            this.tpEmailSetting.Name = "tpEmailSetting";
            this.tpEmailSetting.Size = new System.Drawing.Size(393, 422);
            this.tpEmailSetting.TabIndex = 0;
            this.tpEmailSetting.Text = "Email Settings";
            // 
            // rbGmail
            // 
            this.rbGmail.AutoSize = true;
            this.rbGmail.Location = new System.Drawing.Point(215, 20);
            this.rbGmail.Name = "rbGmail";
            this.rbGmail.Size = new System.Drawing.Size(50, 17);
            this.rbGmail.TabIndex = 42;
            this.rbGmail.Text = "Gmail";
            this.rbGmail.UseVisualStyleBackColor = true;
            this.rbGmail.CheckedChanged += new System.EventHandler(this.rbGmail_CheckedChanged);
            // 
            // rbOutlook
            // 
            this.rbOutlook.AutoSize = true;
            this.rbOutlook.Location = new System.Drawing.Point(111, 20);
            this.rbOutlook.Name = "rbOutlook";
            this.rbOutlook.Size = new System.Drawing.Size(80, 17);
            this.rbOutlook.TabIndex = 41;
            this.rbOutlook.Text = "Office365";
            this.rbOutlook.UseVisualStyleBackColor = true;
            this.rbOutlook.CheckedChanged += new System.EventHandler(this.rbOutlook_CheckedChanged);
            // 
            // rbSmtp
            // 
            this.rbSmtp.AutoSize = true;
            this.rbSmtp.Checked = true;
            this.rbSmtp.Location = new System.Drawing.Point(7, 20);
            this.rbSmtp.Name = "rbSmtp";
            this.rbSmtp.Size = new System.Drawing.Size(51, 17);
            this.rbSmtp.TabIndex = 40;
            this.rbSmtp.TabStop = true;
            this.rbSmtp.Text = "SMTP";
            this.rbSmtp.UseVisualStyleBackColor = true;
            this.rbSmtp.CheckedChanged += new System.EventHandler(this.rbSmtp_CheckedChanged);
            // 
            // tcEmailSettings
            // 
            this.tcEmailSettings.Controls.Add(this.tpSmtp);
            this.tcEmailSettings.Controls.Add(this.tpOutlook365);
            this.tcEmailSettings.Controls.Add(this.tpGmail);
            this.tcEmailSettings.Location = new System.Drawing.Point(3, 43);
            this.tcEmailSettings.Name = "tcEmailSettings";
            this.tcEmailSettings.SelectedIndex = 0;
            this.tcEmailSettings.Size = new System.Drawing.Size(382, 368);
            this.tcEmailSettings.TabIndex = 39;
            // 
            // tpSmtp
            // 
            this.tpSmtp.Controls.Add(this.lblPassword);
            this.tpSmtp.Controls.Add(this.label2);
            this.tpSmtp.Controls.Add(this.lblSMTPServer);
            this.tpSmtp.Controls.Add(this.tbTimeout);
            this.tpSmtp.Controls.Add(this.lblUserName);
            this.tpSmtp.Controls.Add(this.lblTimeout);
            this.tpSmtp.Controls.Add(this.lblFromName);
            this.tpSmtp.Controls.Add(this.cbUseSSL);
            this.tpSmtp.Controls.Add(this.lblFromEMail);
            this.tpSmtp.Controls.Add(this.lblSSL);
            this.tpSmtp.Controls.Add(this.lblSMTPPort);
            this.tpSmtp.Controls.Add(this.cbUseAuth);
            this.tpSmtp.Controls.Add(this.btnTestEMail);
            this.tpSmtp.Controls.Add(this.btnClearSettings);
            this.tpSmtp.Controls.Add(this.txtSMTPServer);
            this.tpSmtp.Controls.Add(this.cmbSMTPAuthenticationMode);
            this.tpSmtp.Controls.Add(this.txtUsername);
            this.tpSmtp.Controls.Add(this.lblAuthentication);
            this.tpSmtp.Controls.Add(this.txtPassword);
            this.tpSmtp.Controls.Add(this.txtTestStatus);
            this.tpSmtp.Controls.Add(this.txtFromName);
            this.tpSmtp.Controls.Add(this.txtSMTPPort);
            this.tpSmtp.Controls.Add(this.txtFromEMail);
            this.tpSmtp.Location = new System.Drawing.Point(4, 22);
            this.tpSmtp.Name = "tpSmtp";
            this.tpSmtp.Padding = new System.Windows.Forms.Padding(3);
            this.tpSmtp.Size = new System.Drawing.Size(374, 342);
            this.tpSmtp.TabIndex = 0;
            this.tpSmtp.Text = "SMTP";
            this.tpSmtp.UseVisualStyleBackColor = true;
            // 
            // lblPassword
            // 
            this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPassword.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblPassword.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblPassword.Location = new System.Drawing.Point(15, 69);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(94, 18);
            this.lblPassword.TabIndex = 20;
            this.lblPassword.Text = "Password:";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(151, 152);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(220, 21);
            this.label2.TabIndex = 38;
            this.label2.Text = "If SSL is enabled use 465. 25 is default. ";
            // 
            // lblSMTPServer
            // 
            this.lblSMTPServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSMTPServer.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblSMTPServer.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblSMTPServer.Location = new System.Drawing.Point(10, 15);
            this.lblSMTPServer.Name = "lblSMTPServer";
            this.lblSMTPServer.Size = new System.Drawing.Size(100, 18);
            this.lblSMTPServer.TabIndex = 16;
            this.lblSMTPServer.Text = "SMTP server:";
            this.lblSMTPServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbTimeout
            // 
            this.tbTimeout.Location = new System.Drawing.Point(115, 223);
            this.tbTimeout.Name = "tbTimeout";
            this.tbTimeout.Size = new System.Drawing.Size(30, 21);
            this.tbTimeout.TabIndex = 37;
            this.tbTimeout.Text = "60";
            this.tbTimeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblUserName
            // 
            this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblUserName.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblUserName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblUserName.Location = new System.Drawing.Point(15, 42);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(94, 18);
            this.lblUserName.TabIndex = 18;
            this.lblUserName.Text = "User name:";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTimeout
            // 
            this.lblTimeout.AutoSize = true;
            this.lblTimeout.Location = new System.Drawing.Point(63, 226);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Size = new System.Drawing.Size(49, 13);
            this.lblTimeout.TabIndex = 36;
            this.lblTimeout.Text = "Timeout:";
            this.lblTimeout.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblFromName
            // 
            this.lblFromName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblFromName.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblFromName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblFromName.Location = new System.Drawing.Point(15, 96);
            this.lblFromName.Name = "lblFromName";
            this.lblFromName.Size = new System.Drawing.Size(94, 18);
            this.lblFromName.TabIndex = 22;
            this.lblFromName.Text = "From name:";
            this.lblFromName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbUseSSL
            // 
            this.cbUseSSL.AutoSize = true;
            this.cbUseSSL.Location = new System.Drawing.Point(115, 199);
            this.cbUseSSL.Name = "cbUseSSL";
            this.cbUseSSL.Size = new System.Drawing.Size(228, 17);
            this.cbUseSSL.TabIndex = 35;
            this.cbUseSSL.Text = "check if server requires secure connection";
            this.cbUseSSL.UseVisualStyleBackColor = true;
            // 
            // lblFromEMail
            // 
            this.lblFromEMail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblFromEMail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblFromEMail.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblFromEMail.Location = new System.Drawing.Point(15, 123);
            this.lblFromEMail.Name = "lblFromEMail";
            this.lblFromEMail.Size = new System.Drawing.Size(94, 18);
            this.lblFromEMail.TabIndex = 24;
            this.lblFromEMail.Text = "From e-mail:";
            this.lblFromEMail.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSSL
            // 
            this.lblSSL.AutoSize = true;
            this.lblSSL.Location = new System.Drawing.Point(63, 200);
            this.lblSSL.Name = "lblSSL";
            this.lblSSL.Size = new System.Drawing.Size(49, 13);
            this.lblSSL.TabIndex = 34;
            this.lblSSL.Text = "Use SSL:";
            this.lblSSL.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSMTPPort
            // 
            this.lblSMTPPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSMTPPort.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblSMTPPort.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblSMTPPort.Location = new System.Drawing.Point(15, 150);
            this.lblSMTPPort.Name = "lblSMTPPort";
            this.lblSMTPPort.Size = new System.Drawing.Size(94, 18);
            this.lblSMTPPort.TabIndex = 26;
            this.lblSMTPPort.Text = "SMTP port:";
            this.lblSMTPPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbUseAuth
            // 
            this.cbUseAuth.AutoSize = true;
            this.cbUseAuth.Location = new System.Drawing.Point(116, 176);
            this.cbUseAuth.Name = "cbUseAuth";
            this.cbUseAuth.Size = new System.Drawing.Size(232, 17);
            this.cbUseAuth.TabIndex = 33;
            this.cbUseAuth.Text = "check if server requires username and pwd";
            this.cbUseAuth.UseVisualStyleBackColor = true;
            // 
            // btnTestEMail
            // 
            this.btnTestEMail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTestEMail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.btnTestEMail.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnTestEMail.Location = new System.Drawing.Point(18, 259);
            this.btnTestEMail.Name = "btnTestEMail";
            this.btnTestEMail.Size = new System.Drawing.Size(75, 22);
            this.btnTestEMail.TabIndex = 30;
            this.btnTestEMail.Text = "&Test E-mail";
            // 
            // btnClearSettings
            // 
            this.btnClearSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnClearSettings.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.btnClearSettings.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnClearSettings.Location = new System.Drawing.Point(237, 290);
            this.btnClearSettings.Name = "btnClearSettings";
            this.btnClearSettings.Size = new System.Drawing.Size(96, 22);
            this.btnClearSettings.TabIndex = 32;
            this.btnClearSettings.Text = "Clear &Settings";
            // 
            // txtSMTPServer
            // 
            this.txtSMTPServer.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.txtSMTPServer.Location = new System.Drawing.Point(115, 13);
            this.txtSMTPServer.Name = "txtSMTPServer";
            this.txtSMTPServer.Size = new System.Drawing.Size(218, 21);
            this.txtSMTPServer.TabIndex = 17;
            // 
            // cmbSMTPAuthenticationMode
            // 
            this.cmbSMTPAuthenticationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSMTPAuthenticationMode.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.cmbSMTPAuthenticationMode.ItemHeight = 13;
            this.cmbSMTPAuthenticationMode.Location = new System.Drawing.Point(18, 292);
            this.cmbSMTPAuthenticationMode.Name = "cmbSMTPAuthenticationMode";
            this.cmbSMTPAuthenticationMode.Size = new System.Drawing.Size(218, 21);
            this.cmbSMTPAuthenticationMode.TabIndex = 29;
            this.cmbSMTPAuthenticationMode.Visible = false;
            this.cmbSMTPAuthenticationMode.SelectedIndexChanged += new System.EventHandler(this.OnCmbSMTPAuthenticationMode_SelectedIndexChanged);
            // 
            // txtUsername
            // 
            this.txtUsername.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.txtUsername.Location = new System.Drawing.Point(115, 40);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(218, 21);
            this.txtUsername.TabIndex = 19;
            // 
            // lblAuthentication
            // 
            this.lblAuthentication.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblAuthentication.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblAuthentication.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblAuthentication.Location = new System.Drawing.Point(15, 177);
            this.lblAuthentication.Name = "lblAuthentication";
            this.lblAuthentication.Size = new System.Drawing.Size(94, 18);
            this.lblAuthentication.TabIndex = 28;
            this.lblAuthentication.Text = "Use authentication:";
            this.lblAuthentication.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtPassword
            // 
            this.txtPassword.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.txtPassword.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.txtPassword.Location = new System.Drawing.Point(115, 67);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(218, 21);
            this.txtPassword.TabIndex = 21;
            // 
            // txtTestStatus
            // 
            this.txtTestStatus.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.txtTestStatus.Location = new System.Drawing.Point(115, 259);
            this.txtTestStatus.Name = "txtTestStatus";
            this.txtTestStatus.ReadOnly = true;
            this.txtTestStatus.Size = new System.Drawing.Size(218, 21);
            this.txtTestStatus.TabIndex = 31;
            this.txtTestStatus.TabStop = false;
            // 
            // txtFromName
            // 
            this.txtFromName.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.txtFromName.Location = new System.Drawing.Point(115, 94);
            this.txtFromName.Name = "txtFromName";
            this.txtFromName.Size = new System.Drawing.Size(218, 21);
            this.txtFromName.TabIndex = 23;
            // 
            // txtSMTPPort
            // 
            this.txtSMTPPort.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.txtSMTPPort.Location = new System.Drawing.Point(115, 148);
            this.txtSMTPPort.Name = "txtSMTPPort";
            this.txtSMTPPort.Size = new System.Drawing.Size(30, 21);
            this.txtSMTPPort.TabIndex = 27;
            // 
            // txtFromEMail
            // 
            this.txtFromEMail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.txtFromEMail.Location = new System.Drawing.Point(115, 121);
            this.txtFromEMail.Name = "txtFromEMail";
            this.txtFromEMail.Size = new System.Drawing.Size(218, 21);
            this.txtFromEMail.TabIndex = 25;
            // 
            // tpOutlook365
            // 
            this.tpOutlook365.Controls.Add(this.btnClearOutlookSettings);
            this.tpOutlook365.Controls.Add(this.btnOutlookAuthorization);
            this.tpOutlook365.Controls.Add(this.tbOutlookAuthorizationStatus);
            this.tpOutlook365.Controls.Add(this.tbOutlookFromEmail);
            this.tpOutlook365.Controls.Add(this.lblOutlookFromName);
            this.tpOutlook365.Controls.Add(this.lblOutlookFromEmail);
            this.tpOutlook365.Controls.Add(this.btnTestOutlookEmail);
            this.tpOutlook365.Controls.Add(this.tbOutlookFromName);
            this.tpOutlook365.Controls.Add(this.tbTestOutlookEmailStatus);
            this.tpOutlook365.Location = new System.Drawing.Point(4, 22);
            this.tpOutlook365.Name = "tpOutlook365";
            this.tpOutlook365.Padding = new System.Windows.Forms.Padding(3);
            this.tpOutlook365.Size = new System.Drawing.Size(351, 342);
            this.tpOutlook365.TabIndex = 1;
            this.tpOutlook365.Text = "Office365";
            this.tpOutlook365.UseVisualStyleBackColor = true;
            // 
            // btnClearOutlookSettings
            // 
            this.btnClearOutlookSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnClearOutlookSettings.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.btnClearOutlookSettings.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnClearOutlookSettings.Location = new System.Drawing.Point(238, 267);
            this.btnClearOutlookSettings.Name = "btnClearOutlookSettings";
            this.btnClearOutlookSettings.Size = new System.Drawing.Size(96, 22);
            this.btnClearOutlookSettings.TabIndex = 33;
            this.btnClearOutlookSettings.Text = "Clear &Settings";
            // 
            // btnOutlookAuthorization
            // 
            this.btnOutlookAuthorization.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOutlookAuthorization.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.btnOutlookAuthorization.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnOutlookAuthorization.Location = new System.Drawing.Point(16, 175);
            this.btnOutlookAuthorization.Name = "btnOutlookAuthorization";
            this.btnOutlookAuthorization.Size = new System.Drawing.Size(75, 22);
            this.btnOutlookAuthorization.TabIndex = 30;
            this.btnOutlookAuthorization.Text = "Authorize";
            this.btnOutlookAuthorization.Click += new System.EventHandler(this.btnOutlookAuthorization_Click);
            // 
            // tbOutlookAuthorizationStatus
            // 
            this.tbOutlookAuthorizationStatus.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbOutlookAuthorizationStatus.Location = new System.Drawing.Point(104, 176);
            this.tbOutlookAuthorizationStatus.Name = "tbOutlookAuthorizationStatus";
            this.tbOutlookAuthorizationStatus.ReadOnly = true;
            this.tbOutlookAuthorizationStatus.Size = new System.Drawing.Size(230, 21);
            this.tbOutlookAuthorizationStatus.TabIndex = 31;
            this.tbOutlookAuthorizationStatus.TabStop = false;
            // 
            // tbOutlookFromEmail
            // 
            this.tbOutlookFromEmail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbOutlookFromEmail.Location = new System.Drawing.Point(104, 127);
            this.tbOutlookFromEmail.Name = "tbOutlookFromEmail";
            this.tbOutlookFromEmail.Size = new System.Drawing.Size(230, 21);
            this.tbOutlookFromEmail.TabIndex = 27;
            // 
            // lblOutlookFromName
            // 
            this.lblOutlookFromName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblOutlookFromName.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblOutlookFromName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblOutlookFromName.Location = new System.Drawing.Point(16, 102);
            this.lblOutlookFromName.Name = "lblOutlookFromName";
            this.lblOutlookFromName.Size = new System.Drawing.Size(80, 16);
            this.lblOutlookFromName.TabIndex = 24;
            this.lblOutlookFromName.Text = "From name:";
            this.lblOutlookFromName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblOutlookFromEmail
            // 
            this.lblOutlookFromEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblOutlookFromEmail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblOutlookFromEmail.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblOutlookFromEmail.Location = new System.Drawing.Point(16, 129);
            this.lblOutlookFromEmail.Name = "lblOutlookFromEmail";
            this.lblOutlookFromEmail.Size = new System.Drawing.Size(80, 16);
            this.lblOutlookFromEmail.TabIndex = 26;
            this.lblOutlookFromEmail.Text = "From e-mail:";
            this.lblOutlookFromEmail.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnTestOutlookEmail
            // 
            this.btnTestOutlookEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTestOutlookEmail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.btnTestOutlookEmail.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnTestOutlookEmail.Location = new System.Drawing.Point(16, 221);
            this.btnTestOutlookEmail.Name = "btnTestOutlookEmail";
            this.btnTestOutlookEmail.Size = new System.Drawing.Size(75, 22);
            this.btnTestOutlookEmail.TabIndex = 28;
            this.btnTestOutlookEmail.Text = "&Test e-mail";
            // 
            // tbOutlookFromName
            // 
            this.tbOutlookFromName.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbOutlookFromName.Location = new System.Drawing.Point(104, 100);
            this.tbOutlookFromName.Name = "tbOutlookFromName";
            this.tbOutlookFromName.Size = new System.Drawing.Size(230, 21);
            this.tbOutlookFromName.TabIndex = 25;
            // 
            // tbTestOutlookEmailStatus
            // 
            this.tbTestOutlookEmailStatus.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbTestOutlookEmailStatus.Location = new System.Drawing.Point(104, 222);
            this.tbTestOutlookEmailStatus.Name = "tbTestOutlookEmailStatus";
            this.tbTestOutlookEmailStatus.ReadOnly = true;
            this.tbTestOutlookEmailStatus.Size = new System.Drawing.Size(230, 21);
            this.tbTestOutlookEmailStatus.TabIndex = 29;
            this.tbTestOutlookEmailStatus.TabStop = false;
            // 
            // tpGmail
            // 
            this.tpGmail.Controls.Add(this.btnClearGmailSettings);
            this.tpGmail.Controls.Add(this.btnGmailAuthorization);
            this.tpGmail.Controls.Add(this.tbGmailAuthorizationStatus);
            this.tpGmail.Controls.Add(this.tbGmailFromEmail);
            this.tpGmail.Controls.Add(this.lblGmailFromName);
            this.tpGmail.Controls.Add(this.lblGmailFromEmail);
            this.tpGmail.Controls.Add(this.btnTestGmail);
            this.tpGmail.Controls.Add(this.tbGmailFromName);
            this.tpGmail.Controls.Add(this.tbTestGmailStatus);
            this.tpGmail.Location = new System.Drawing.Point(4, 22);
            this.tpGmail.Name = "tpGmail";
            this.tpGmail.Size = new System.Drawing.Size(374, 342);
            this.tpGmail.TabIndex = 2;
            this.tpGmail.Text = "Gmail";
            this.tpGmail.UseVisualStyleBackColor = true;
            // 
            // btnClearGmailSettings
            // 
            this.btnClearGmailSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnClearGmailSettings.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.btnClearGmailSettings.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnClearGmailSettings.Location = new System.Drawing.Point(238, 267);
            this.btnClearGmailSettings.Name = "btnClearGmailSettings";
            this.btnClearGmailSettings.Size = new System.Drawing.Size(96, 22);
            this.btnClearGmailSettings.TabIndex = 40;
            this.btnClearGmailSettings.Text = "Clear &Settings";
            // 
            // btnGmailAuthorization
            // 
            this.btnGmailAuthorization.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnGmailAuthorization.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.btnGmailAuthorization.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnGmailAuthorization.Location = new System.Drawing.Point(16, 175);
            this.btnGmailAuthorization.Name = "btnGmailAuthorization";
            this.btnGmailAuthorization.Size = new System.Drawing.Size(75, 22);
            this.btnGmailAuthorization.TabIndex = 38;
            this.btnGmailAuthorization.Text = "Authorize";
            this.btnGmailAuthorization.Click += new System.EventHandler(this.btnGmailAuthorization_Click);
            // 
            // tbGmailAuthorizationStatus
            // 
            this.tbGmailAuthorizationStatus.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbGmailAuthorizationStatus.Location = new System.Drawing.Point(104, 176);
            this.tbGmailAuthorizationStatus.Name = "tbGmailAuthorizationStatus";
            this.tbGmailAuthorizationStatus.ReadOnly = true;
            this.tbGmailAuthorizationStatus.Size = new System.Drawing.Size(230, 21);
            this.tbGmailAuthorizationStatus.TabIndex = 39;
            this.tbGmailAuthorizationStatus.TabStop = false;
            // 
            // tbGmailFromEmail
            // 
            this.tbGmailFromEmail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbGmailFromEmail.Location = new System.Drawing.Point(104, 127);
            this.tbGmailFromEmail.Name = "tbGmailFromEmail";
            this.tbGmailFromEmail.Size = new System.Drawing.Size(230, 21);
            this.tbGmailFromEmail.TabIndex = 35;
            // 
            // lblGmailFromName
            // 
            this.lblGmailFromName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblGmailFromName.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblGmailFromName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblGmailFromName.Location = new System.Drawing.Point(16, 102);
            this.lblGmailFromName.Name = "lblGmailFromName";
            this.lblGmailFromName.Size = new System.Drawing.Size(80, 16);
            this.lblGmailFromName.TabIndex = 32;
            this.lblGmailFromName.Text = "From name:";
            this.lblGmailFromName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblGmailFromEmail
            // 
            this.lblGmailFromEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblGmailFromEmail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblGmailFromEmail.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblGmailFromEmail.Location = new System.Drawing.Point(16, 129);
            this.lblGmailFromEmail.Name = "lblGmailFromEmail";
            this.lblGmailFromEmail.Size = new System.Drawing.Size(80, 16);
            this.lblGmailFromEmail.TabIndex = 34;
            this.lblGmailFromEmail.Text = "From e-mail:";
            this.lblGmailFromEmail.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnTestGmail
            // 
            this.btnTestGmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTestGmail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.btnTestGmail.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnTestGmail.Location = new System.Drawing.Point(16, 221);
            this.btnTestGmail.Name = "btnTestGmail";
            this.btnTestGmail.Size = new System.Drawing.Size(75, 22);
            this.btnTestGmail.TabIndex = 36;
            this.btnTestGmail.Text = "&Test e-mail";
            // 
            // tbGmailFromName
            // 
            this.tbGmailFromName.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbGmailFromName.Location = new System.Drawing.Point(104, 100);
            this.tbGmailFromName.Name = "tbGmailFromName";
            this.tbGmailFromName.Size = new System.Drawing.Size(230, 21);
            this.tbGmailFromName.TabIndex = 33;
            // 
            // tbTestGmailStatus
            // 
            this.tbTestGmailStatus.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbTestGmailStatus.Location = new System.Drawing.Point(104, 222);
            this.tbTestGmailStatus.Name = "tbTestGmailStatus";
            this.tbTestGmailStatus.ReadOnly = true;
            this.tbTestGmailStatus.Size = new System.Drawing.Size(230, 21);
            this.tbTestGmailStatus.TabIndex = 37;
            this.tbTestGmailStatus.TabStop = false;
            // 
            // tpErrorAlerts
            // 
            this.tpErrorAlerts.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tpErrorAlerts.Controls.Add(this.lblDoNotSendLogFiles);
            this.tpErrorAlerts.Controls.Add(this.numercSendLogFileSize);
            this.tpErrorAlerts.Controls.Add(this.btnRemoveEmailError);
            this.tpErrorAlerts.Controls.Add(this.btnAddEmailError);
            this.tpErrorAlerts.Controls.Add(this.lstErrorAlertsEmails);
            this.tpErrorAlerts.Controls.Add(this.lblSendAlertsTo);
            this.tpErrorAlerts.Controls.Add(this.chkAttachLogFiles);
            this.tpErrorAlerts.Controls.Add(this.chkSendErrorAlerts);
            this.tpErrorAlerts.Location = new System.Drawing.Point(4, 22);
            this.tpErrorAlerts.Name = "tpErrorAlerts";
            this.tpErrorAlerts.Size = new System.Drawing.Size(393, 422);
            this.tpErrorAlerts.TabIndex = 1;
            this.tpErrorAlerts.Text = "Error Alerts";
            // 
            // lblDoNotSendLogFiles
            // 
            this.lblDoNotSendLogFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDoNotSendLogFiles.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDoNotSendLogFiles.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDoNotSendLogFiles.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblDoNotSendLogFiles.Location = new System.Drawing.Point(31, 74);
            this.lblDoNotSendLogFiles.Name = "lblDoNotSendLogFiles";
            this.lblDoNotSendLogFiles.Size = new System.Drawing.Size(235, 18);
            this.lblDoNotSendLogFiles.TabIndex = 10;
            this.lblDoNotSendLogFiles.Text = "Do not send log files bigger than (MB):";
            this.lblDoNotSendLogFiles.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numercSendLogFileSize
            // 
            this.numercSendLogFileSize.Enabled = false;
            this.numercSendLogFileSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numercSendLogFileSize.Location = new System.Drawing.Point(272, 72);
            this.numercSendLogFileSize.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numercSendLogFileSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numercSendLogFileSize.Name = "numercSendLogFileSize";
            this.numercSendLogFileSize.Size = new System.Drawing.Size(40, 21);
            this.numercSendLogFileSize.TabIndex = 11;
            this.numercSendLogFileSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numercSendLogFileSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // btnRemoveEmailError
            // 
            this.btnRemoveEmailError.Enabled = false;
            this.btnRemoveEmailError.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRemoveEmailError.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRemoveEmailError.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnRemoveEmailError.Location = new System.Drawing.Point(240, 192);
            this.btnRemoveEmailError.Name = "btnRemoveEmailError";
            this.btnRemoveEmailError.Size = new System.Drawing.Size(75, 23);
            this.btnRemoveEmailError.TabIndex = 15;
            this.btnRemoveEmailError.Text = "&Remove";
            // 
            // btnAddEmailError
            // 
            this.btnAddEmailError.Enabled = false;
            this.btnAddEmailError.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddEmailError.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAddEmailError.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnAddEmailError.Location = new System.Drawing.Point(240, 152);
            this.btnAddEmailError.Name = "btnAddEmailError";
            this.btnAddEmailError.Size = new System.Drawing.Size(75, 23);
            this.btnAddEmailError.TabIndex = 14;
            this.btnAddEmailError.Text = "&Add Email";
            // 
            // lstErrorAlertsEmails
            // 
            this.lstErrorAlertsEmails.Enabled = false;
            this.lstErrorAlertsEmails.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstErrorAlertsEmails.Location = new System.Drawing.Point(31, 120);
            this.lstErrorAlertsEmails.Name = "lstErrorAlertsEmails";
            this.lstErrorAlertsEmails.Size = new System.Drawing.Size(192, 95);
            this.lstErrorAlertsEmails.TabIndex = 13;
            // 
            // lblSendAlertsTo
            // 
            this.lblSendAlertsTo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSendAlertsTo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSendAlertsTo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSendAlertsTo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblSendAlertsTo.Location = new System.Drawing.Point(31, 104);
            this.lblSendAlertsTo.Name = "lblSendAlertsTo";
            this.lblSendAlertsTo.Size = new System.Drawing.Size(156, 18);
            this.lblSendAlertsTo.TabIndex = 12;
            this.lblSendAlertsTo.Text = "Send alerts to:";
            this.lblSendAlertsTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkAttachLogFiles
            // 
            this.chkAttachLogFiles.Enabled = false;
            this.chkAttachLogFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkAttachLogFiles.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkAttachLogFiles.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkAttachLogFiles.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkAttachLogFiles.Location = new System.Drawing.Point(31, 48);
            this.chkAttachLogFiles.Name = "chkAttachLogFiles";
            this.chkAttachLogFiles.Size = new System.Drawing.Size(235, 18);
            this.chkAttachLogFiles.TabIndex = 9;
            this.chkAttachLogFiles.Text = "Attach log files";
            // 
            // chkSendErrorAlerts
            // 
            this.chkSendErrorAlerts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkSendErrorAlerts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSendErrorAlerts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSendErrorAlerts.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkSendErrorAlerts.Location = new System.Drawing.Point(31, 24);
            this.chkSendErrorAlerts.Name = "chkSendErrorAlerts";
            this.chkSendErrorAlerts.Size = new System.Drawing.Size(252, 18);
            this.chkSendErrorAlerts.TabIndex = 8;
            this.chkSendErrorAlerts.Text = "Send error alerts";
            // 
            // tpStatusAlerts
            // 
            this.tpStatusAlerts.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tpStatusAlerts.Controls.Add(this.cmbDayStatusAlerts);
            this.tpStatusAlerts.Controls.Add(this.lblDays);
            this.tpStatusAlerts.Controls.Add(this.comboTimeStatusAlerts);
            this.tpStatusAlerts.Controls.Add(this.lblTimeToSend);
            this.tpStatusAlerts.Controls.Add(this.lblEvery);
            this.tpStatusAlerts.Controls.Add(this.btnAddEmailStatus);
            this.tpStatusAlerts.Controls.Add(this.lstStatusAlertsEmails);
            this.tpStatusAlerts.Controls.Add(this.chkSendStatusAlerts);
            this.tpStatusAlerts.Controls.Add(this.lblSendAlertsTo2);
            this.tpStatusAlerts.Controls.Add(this.btnRemoveEmailStatus);
            this.tpStatusAlerts.Location = new System.Drawing.Point(4, 22);
            this.tpStatusAlerts.Name = "tpStatusAlerts";
            this.tpStatusAlerts.Size = new System.Drawing.Size(370, 422);
            this.tpStatusAlerts.TabIndex = 2;
            this.tpStatusAlerts.Text = "Status Alerts";
            // 
            // cmbDayStatusAlerts
            // 
            this.cmbDayStatusAlerts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDayStatusAlerts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbDayStatusAlerts.ItemHeight = 13;
            this.cmbDayStatusAlerts.Location = new System.Drawing.Point(71, 59);
            this.cmbDayStatusAlerts.Name = "cmbDayStatusAlerts";
            this.cmbDayStatusAlerts.Size = new System.Drawing.Size(64, 21);
            this.cmbDayStatusAlerts.TabIndex = 12;
            // 
            // lblDays
            // 
            this.lblDays.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDays.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDays.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblDays.Location = new System.Drawing.Point(143, 60);
            this.lblDays.Name = "lblDays";
            this.lblDays.Size = new System.Drawing.Size(40, 18);
            this.lblDays.TabIndex = 13;
            this.lblDays.Text = "days";
            this.lblDays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboTimeStatusAlerts
            // 
            this.comboTimeStatusAlerts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboTimeStatusAlerts.Enabled = false;
            this.comboTimeStatusAlerts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboTimeStatusAlerts.ItemHeight = 13;
            this.comboTimeStatusAlerts.Location = new System.Drawing.Point(226, 59);
            this.comboTimeStatusAlerts.Name = "comboTimeStatusAlerts";
            this.comboTimeStatusAlerts.Size = new System.Drawing.Size(88, 21);
            this.comboTimeStatusAlerts.TabIndex = 15;
            // 
            // lblTimeToSend
            // 
            this.lblTimeToSend.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTimeToSend.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTimeToSend.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTimeToSend.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblTimeToSend.Location = new System.Drawing.Point(180, 60);
            this.lblTimeToSend.Name = "lblTimeToSend";
            this.lblTimeToSend.Size = new System.Drawing.Size(43, 18);
            this.lblTimeToSend.TabIndex = 14;
            this.lblTimeToSend.Text = "Time:";
            this.lblTimeToSend.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblEvery
            // 
            this.lblEvery.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblEvery.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEvery.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblEvery.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblEvery.Location = new System.Drawing.Point(14, 60);
            this.lblEvery.Name = "lblEvery";
            this.lblEvery.Size = new System.Drawing.Size(49, 18);
            this.lblEvery.TabIndex = 11;
            this.lblEvery.Text = "Every:";
            this.lblEvery.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnAddEmailStatus
            // 
            this.btnAddEmailStatus.Enabled = false;
            this.btnAddEmailStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddEmailStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAddEmailStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnAddEmailStatus.Location = new System.Drawing.Point(240, 152);
            this.btnAddEmailStatus.Name = "btnAddEmailStatus";
            this.btnAddEmailStatus.Size = new System.Drawing.Size(75, 23);
            this.btnAddEmailStatus.TabIndex = 18;
            this.btnAddEmailStatus.Text = "A&dd Email";
            // 
            // lstStatusAlertsEmails
            // 
            this.lstStatusAlertsEmails.Enabled = false;
            this.lstStatusAlertsEmails.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstStatusAlertsEmails.Location = new System.Drawing.Point(31, 120);
            this.lstStatusAlertsEmails.Name = "lstStatusAlertsEmails";
            this.lstStatusAlertsEmails.Size = new System.Drawing.Size(192, 95);
            this.lstStatusAlertsEmails.TabIndex = 17;
            // 
            // chkSendStatusAlerts
            // 
            this.chkSendStatusAlerts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkSendStatusAlerts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSendStatusAlerts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSendStatusAlerts.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkSendStatusAlerts.Location = new System.Drawing.Point(31, 24);
            this.chkSendStatusAlerts.Name = "chkSendStatusAlerts";
            this.chkSendStatusAlerts.Size = new System.Drawing.Size(283, 18);
            this.chkSendStatusAlerts.TabIndex = 10;
            this.chkSendStatusAlerts.Text = "Send status alerts";
            // 
            // lblSendAlertsTo2
            // 
            this.lblSendAlertsTo2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSendAlertsTo2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSendAlertsTo2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSendAlertsTo2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblSendAlertsTo2.Location = new System.Drawing.Point(31, 104);
            this.lblSendAlertsTo2.Name = "lblSendAlertsTo2";
            this.lblSendAlertsTo2.Size = new System.Drawing.Size(241, 18);
            this.lblSendAlertsTo2.TabIndex = 16;
            this.lblSendAlertsTo2.Text = "Send alerts to:";
            this.lblSendAlertsTo2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnRemoveEmailStatus
            // 
            this.btnRemoveEmailStatus.Enabled = false;
            this.btnRemoveEmailStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRemoveEmailStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRemoveEmailStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnRemoveEmailStatus.Location = new System.Drawing.Point(240, 192);
            this.btnRemoveEmailStatus.Name = "btnRemoveEmailStatus";
            this.btnRemoveEmailStatus.Size = new System.Drawing.Size(75, 23);
            this.btnRemoveEmailStatus.TabIndex = 19;
            this.btnRemoveEmailStatus.Text = "R&emove";
            // 
            // tpUpgradeAlerts
            // 
            this.tpUpgradeAlerts.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tpUpgradeAlerts.Controls.Add(this.btnAddEmailUpgrade);
            this.tpUpgradeAlerts.Controls.Add(this.lstUpgradeAlertsEmails);
            this.tpUpgradeAlerts.Controls.Add(this.chkSendUpgradeAlerts);
            this.tpUpgradeAlerts.Controls.Add(this.label1);
            this.tpUpgradeAlerts.Controls.Add(this.btnRemoveEmailUpgrade);
            this.tpUpgradeAlerts.Location = new System.Drawing.Point(4, 22);
            this.tpUpgradeAlerts.Name = "tpUpgradeAlerts";
            this.tpUpgradeAlerts.Size = new System.Drawing.Size(393, 422);
            this.tpUpgradeAlerts.TabIndex = 3;
            this.tpUpgradeAlerts.Text = "Upgrade Alerts";
            // 
            // btnAddEmailUpgrade
            // 
            this.btnAddEmailUpgrade.Enabled = false;
            this.btnAddEmailUpgrade.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddEmailUpgrade.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAddEmailUpgrade.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnAddEmailUpgrade.Location = new System.Drawing.Point(240, 152);
            this.btnAddEmailUpgrade.Name = "btnAddEmailUpgrade";
            this.btnAddEmailUpgrade.Size = new System.Drawing.Size(75, 23);
            this.btnAddEmailUpgrade.TabIndex = 13;
            this.btnAddEmailUpgrade.Text = "A&dd Email";
            // 
            // lstUpgradeAlertsEmails
            // 
            this.lstUpgradeAlertsEmails.Enabled = false;
            this.lstUpgradeAlertsEmails.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstUpgradeAlertsEmails.Location = new System.Drawing.Point(31, 120);
            this.lstUpgradeAlertsEmails.Name = "lstUpgradeAlertsEmails";
            this.lstUpgradeAlertsEmails.Size = new System.Drawing.Size(192, 95);
            this.lstUpgradeAlertsEmails.TabIndex = 12;
            // 
            // chkSendUpgradeAlerts
            // 
            this.chkSendUpgradeAlerts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkSendUpgradeAlerts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSendUpgradeAlerts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSendUpgradeAlerts.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkSendUpgradeAlerts.Location = new System.Drawing.Point(31, 24);
            this.chkSendUpgradeAlerts.Name = "chkSendUpgradeAlerts";
            this.chkSendUpgradeAlerts.Size = new System.Drawing.Size(284, 18);
            this.chkSendUpgradeAlerts.TabIndex = 10;
            this.chkSendUpgradeAlerts.Text = "Send upgrades alerts";
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(31, 104);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(284, 18);
            this.label1.TabIndex = 11;
            this.label1.Text = "Send alerts to:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnRemoveEmailUpgrade
            // 
            this.btnRemoveEmailUpgrade.Enabled = false;
            this.btnRemoveEmailUpgrade.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRemoveEmailUpgrade.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRemoveEmailUpgrade.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnRemoveEmailUpgrade.Location = new System.Drawing.Point(240, 192);
            this.btnRemoveEmailUpgrade.Name = "btnRemoveEmailUpgrade";
            this.btnRemoveEmailUpgrade.Size = new System.Drawing.Size(75, 23);
            this.btnRemoveEmailUpgrade.TabIndex = 14;
            this.btnRemoveEmailUpgrade.Text = "R&emove";
            // 
            // EmailAlertsForm
            // 
            this.ClientSize = new System.Drawing.Size(409, 510);
            this.Controls.Add(this.tcEmail);
            this.Controls.Add(this.btnEMailSettings);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EmailAlertsForm";
            this.Text = "Email Alerts";
            this.Load += new System.EventHandler(this.EmailAlertsForm_Load);
            this.Controls.SetChildIndex(this.btnEMailSettings, 0);
            this.Controls.SetChildIndex(this.tcEmail, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.tcEmail.ResumeLayout(false);
            this.tpEmailSetting.ResumeLayout(false);
            this.tpEmailSetting.PerformLayout();
            this.tcEmailSettings.ResumeLayout(false);
            this.tpSmtp.ResumeLayout(false);
            this.tpSmtp.PerformLayout();
            this.tpOutlook365.ResumeLayout(false);
            this.tpOutlook365.PerformLayout();
            this.tpGmail.ResumeLayout(false);
            this.tpGmail.PerformLayout();
            this.tpErrorAlerts.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numercSendLogFileSize)).EndInit();
            this.tpStatusAlerts.ResumeLayout(false);
            this.tpUpgradeAlerts.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Load sequence whose order matters: the controls are filled before listeners are
		/// attached, so loading the stored values does not count as an edit and does not clear
		/// m_isTestMessageSent.
		/// </summary>
		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// In the designer no settings object exists, so loading stops before any settings are
			// read.
			if (DesignMode) 
			{
				return;
			}

			InitEmailAlertsPage();
			base.OnForm_Load(sender, e);
			// Attaches onEmailSettingUpdated to every editable leaf control found under the
			// email-settings page at this moment.
			EnableEmailSettingUpdatingListeners(tpEmailSetting.Controls);
			// Passes the same control tree to the base class's DisableFormUpdatingListeners after
			// base loading has run.
			DisableFormUpdatingListeners(tpEmailSetting.Controls);
			SetFormTitle();
		}

		/// <summary>
		/// Text that the base dialog uses for its abort warning, read from the resource key
		/// warn.changes.discarded.
		/// </summary>
		protected override string DialogAbortedWarningMessage
		{
			get
			{
				return WinUIUtils.getResourceString("warn.changes.discarded");
			}
		}

        /// <summary>
        /// The three alert pages are always enabled or disabled together; while disabled, none of
        /// their recipient lists can be edited.
        /// </summary>
        private void EnableAlertTabs(bool bvalue)
        {
            tpErrorAlerts.Enabled = bvalue;
            tpStatusAlerts.Enabled = bvalue;
            tpUpgradeAlerts.Enabled = bvalue;
        }

        /// <summary>
        /// Enables the alert tabs only when the given provider has its required fields filled. For
        /// "smtp" or an empty string that means server, port, user name, from name and from e-mail,
        /// with password and timeout not checked. For "gmail" it means only the Gmail from e-mail.
        /// Any other string, such as "outlook", is checked against the Office365 from e-mail. For
        /// example, "smtp" with a server and port but no user name disables all three alert tabs.
        /// </summary>
        private void InitEmailTabs(string type)
        {
            if (type.Equals("smtp") || type.Equals(""))
            {
                if (txtSMTPServer.Text.Length != 0 && txtSMTPPort.Text.Length != 0
                    && txtUsername.Text.Length != 0
                    && txtFromName.Text.Length != 0
                    && txtFromEMail.Text.Length != 0)
                {
                    EnableAlertTabs(true);
                }
                else
                {
                    EnableAlertTabs(false);
                }
            }
            else if (type.Equals("gmail")) 
            {
                if (tbGmailFromEmail.Text.Length != 0)
                {
                    EnableAlertTabs(true);
                }
                else
                {
                    EnableAlertTabs(false);
                }
            }
            else
            {
                if (tbOutlookFromEmail.Text.Length != 0)
                {
                    EnableAlertTabs(true);
                }
                else
                {
                    EnableAlertTabs(false);
                }
            }
        }
		/// <summary>
		/// Fills every control from m_mupAppSettings, binds the combo box data sources, selects the
		/// stored provider, and computes the starting values of m_isTestMessageSent and the alert
		/// tab state.
		/// </summary>
		private void InitEmailAlertsPage()
		{
			log.Debug("initEmailAlertsPage");

            //Need to create an ArrayList describing all the possible authentication modes. This
			//ArrayList is necessary to create a data source for the dropdown combo to show all
			//possible authentication modes.
			cmbSMTPAuthenticationMode.DataSource = ResourceUtils.createSMTPAuthenticationModesList();
			// The list items expose a Data property that is shown to the user and an EnumValue
			// property that SelectedValue returns.
			cmbSMTPAuthenticationMode.DisplayMember = "Data";
			cmbSMTPAuthenticationMode.ValueMember = "EnumValue";

            // All three pages are removed and the chosen one is added back, so the inner tab
            // control ends up holding exactly one page. Checking rbGmail or rbOutlook here also
            // raises its CheckedChanged handler, which sets EmailProviderType to match.
            if (m_mupAppSettings.EmailSettings.EmailProviderType.Equals(EmailProviderType.Gmail))
            {
                rbGmail.Checked = true;
                tcEmailSettings.TabPages.Remove(tpSmtp);
                tcEmailSettings.TabPages.Remove(tpOutlook365);
                tcEmailSettings.TabPages.Remove(tpGmail);
                tcEmailSettings.TabPages.Add(tpGmail);
            }
            else if (m_mupAppSettings.EmailSettings.EmailProviderType.Equals(EmailProviderType.Outlook))
            {
                rbOutlook.Checked = true;
                tcEmailSettings.TabPages.Remove(tpSmtp);
                tcEmailSettings.TabPages.Remove(tpOutlook365);
                tcEmailSettings.TabPages.Remove(tpGmail);
                tcEmailSettings.TabPages.Add(tpOutlook365);
            }
            else
            {
                rbSmtp.Checked = true;
                tcEmailSettings.TabPages.Remove(tpSmtp);
                tcEmailSettings.TabPages.Remove(tpOutlook365);
                tcEmailSettings.TabPages.Remove(tpGmail);
                tcEmailSettings.TabPages.Add(tpSmtp);
            }
			//Fill in all the controls with values stored in the mupAppSettings file.
			txtSMTPServer.Text=m_mupAppSettings.EmailSettings.SmtpServer;
			txtSMTPPort.Text = m_mupAppSettings.EmailSettings.SmtpPort;
			txtUsername.Text = m_mupAppSettings.EmailSettings.EmailUsername;
			// The stored password is held in an encrypted wrapper and is shown in plain form,
			// masked by the box's password character.
			txtPassword.Text = m_mupAppSettings.EmailSettings.EmailPassword.getDecryptedText();
			txtFromName.Text = m_mupAppSettings.EmailSettings.SentFromName;
			txtFromEMail.Text = m_mupAppSettings.EmailSettings.SentFromEMail;
            cbUseAuth.Checked = m_mupAppSettings.EmailSettings.UseAuth;
            cbUseSSL.Checked = m_mupAppSettings.EmailSettings.UseSSL;
            tbTimeout.Text = m_mupAppSettings.EmailSettings.SmtpTimeout.ToString();

            tbGmailFromName.Text = m_mupAppSettings.EmailSettings.SentFromNameGmail;
            tbGmailFromEmail.Text = m_mupAppSettings.EmailSettings.SentFromEMailGmail;
            tbOutlookFromName.Text = m_mupAppSettings.EmailSettings.SentFromNameOutlook365;
            tbOutlookFromEmail.Text = m_mupAppSettings.EmailSettings.SentFromEMailOutlook365;

			txtFromName.Text=m_mupAppSettings.EmailSettings.SentFromName;
			txtFromEMail.Text=m_mupAppSettings.EmailSettings.SentFromEMail;

			// The enum value is used directly as a list index, which assumes the authentication
			// modes list is ordered by the enum's numeric values.
			cmbSMTPAuthenticationMode.SelectedIndex=(int)m_mupAppSettings.EmailSettings.AuthenticationMode;

			if (cmbSMTPAuthenticationMode.SelectedIndex==0)
				txtPassword.Enabled=true;
			else
				txtPassword.Enabled=true;

            // A complete set of stored SMTP fields counts as already tested, so OK can be enabled
            // once the form becomes dirty. This check looks only at the SMTP fields, whichever
            // provider is selected.
            if (txtSMTPServer.Text.Length != 0 && txtSMTPPort.Text.Length != 0
            && txtUsername.Text.Length != 0
            && txtFromName.Text.Length != 0
            && txtFromEMail.Text.Length != 0)
                m_isTestMessageSent = true;
            else
                m_isTestMessageSent = false;

            // Maps the checked radio button to the type string InitEmailTabs expects, with SMTP as
            // the fallback.
            InitEmailTabs(rbGmail.Checked ? "gmail" : (rbOutlook.Checked ? "outlook" : "smtp"));
			// Emptying the lists first means a second call does not append the stored addresses
			// twice.
			if (lstErrorAlertsEmails.Items.Count>0)
				lstErrorAlertsEmails.Items.Clear();

			if (lstStatusAlertsEmails.Items.Count>0)
				lstStatusAlertsEmails.Items.Clear();

			// There needs to be a DataSource set for the combo boxes..
			cmbDayStatusAlerts.DataSource=ResourceUtils.createStatusAlertsFrequencyList();
			// The same Data/EnumValue binding as the authentication combo; SelectedValue is set
			// further down by matching EnumValue.
			cmbDayStatusAlerts.DisplayMember="Data";
			cmbDayStatusAlerts.ValueMember="EnumValue";
			comboTimeStatusAlerts.DataSource=ResourceUtils.createTimeStatusAlertsList();
			comboTimeStatusAlerts.DisplayMember="Data";
			comboTimeStatusAlerts.ValueMember="EnumValue";

			// Obtain info from the PELTERIAAppSettingsMUP object.
			EMailErrorAlerts errorAlerts = m_mupAppSettings.ErrorAlerts;
			chkAttachLogFiles.Checked=errorAlerts.AttachLogFiles;
			chkSendErrorAlerts.Checked=errorAlerts.SendAlerts;
			// The designer limits this control to a range of 1 to 10 MB, and assigning a value
			// outside that range throws ArgumentOutOfRangeException.
			numercSendLogFileSize.Value=(decimal)errorAlerts.MaxLogFilesSize;
			// now fill in the listbox
			if (errorAlerts.SendToList!=null)
			{
				// A null SendToList leaves the list empty; otherwise addresses are added in their
				// stored order.
				for (int i=0; i<errorAlerts.SendToList.Length; i++)
				{
					lstErrorAlertsEmails.Items.Add(errorAlerts.SendToList[i]);				
				}
			}

			// Fill in all the Status Alert info.
			EMailStatusAlerts statusAlerts=m_mupAppSettings.StatusAlerts;
			chkSendStatusAlerts.Checked=statusAlerts.SendAlerts;
			// Selects the item whose EnumValue equals the stored value; if no item matches, the
			// combo's selection is left as the data binding set it.
			cmbDayStatusAlerts.SelectedValue=statusAlerts.SendStatusFrequency;
			comboTimeStatusAlerts.SelectedValue=statusAlerts.TimeToSendStatus;
			// now fill in the listbox
			if (statusAlerts.SendToList!=null)
			{
				for (int i=0; i<statusAlerts.SendToList.Length; i++)
				{
					lstStatusAlertsEmails.Items.Add(statusAlerts.SendToList[i]);				
				}
			}

			// Fill in all the Upgrade Alert info.
			EMailUpgradeAlerts upgradeAlerts=m_mupAppSettings.UpgradeAlerts;
			// The upgrade alerts hold only an on/off flag and a list; there is no schedule or
			// attachment setting.
			chkSendUpgradeAlerts.Checked=upgradeAlerts.SendAlerts;

			// now fill in the listbox
			if (upgradeAlerts.SendToList!=null)
			{
				for (int i=0; i<upgradeAlerts.SendToList.Length; i++)
				{
					lstUpgradeAlertsEmails.Items.Add(upgradeAlerts.SendToList[i]);				
				}
			}
			log.Debug("/initEmailAlertsPage");
		}

		/// <summary>
		/// Registers each command under a string name with an execute handler, an update handler,
		/// or both, then binds the commands to controls by looking up those same names. Commands
		/// with a null execute handler, such as SendErrorAlert, exist only so their update handler
		/// can re-enable dependent controls when the checkbox changes. A misspelled name in the
		/// binding block would fail the indexer lookup.
		/// </summary>
		protected override void InitializeCommandManager()
		{
			// Create commands
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("EmailSettings",new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandEmailSettings),null) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("TestEmailSettings",new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandTestEmail),null) );
            CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("TestEmailOutlook", new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandTestEmailOutlook), null));
            CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("TestEmailGmail", new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandTestEmailGmail), null));
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("ClearEmailSettings",new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandClearEmailSettings),null) );
            CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("ClearOutlookSettings", new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandClearOutlookSettings), null));
            CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("ClearGmailSettings", new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandClearGmailSettings), null));
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("SendErrorAlert",null,new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandSendErrorAlert)) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("AttachLogFiles",null,new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandAttachLogFiles)) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("AddErrorEmail",new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandAddErrorEmail),new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandAddErrorEmail)) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("RemoveErrorEmail",new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandRemoveErrorEmail),new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandRemoveErrorEmail)) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("SendStatusAlert",null,new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandSendStatusAlert)) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("AddStatusEmail",new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandAddStatusEmail),new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandAddStatusEmail)) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("RemoveStatusEmail",new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandRemoveStatusEmail),new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandRemoveStatusEmail)) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("AddUpgradeEmail",new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandAddUpgradeEmail),new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandAddUpgradeEmail)) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("RemoveUpgradeEmail",new MelneBex.CommandManagement.Command.ExecuteHandler(OnCommandRemoveUpgradeEmail),new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandRemoveUpgradeEmail)) );
			CommandManager.Commands.Add(new MelneBex.CommandManagement.Command("OK",null,new MelneBex.CommandManagement.Command.UpdateHandler(UpdateCommandOK)) );

			// Bind commands to controls
			CommandManager.Commands["EmailSettings"].CommandInstances.Add(new object[] { btnEMailSettings });
			CommandManager.Commands["SendErrorAlert"].CommandInstances.Add(new object[] { chkSendErrorAlerts });
			CommandManager.Commands["AttachLogFiles"].CommandInstances.Add(new object[] { chkAttachLogFiles });
			CommandManager.Commands["AddErrorEmail"].CommandInstances.Add(new object[] { btnAddEmailError });
			CommandManager.Commands["RemoveErrorEmail"].CommandInstances.Add(new object[] { btnRemoveEmailError });
			CommandManager.Commands["AddStatusEmail"].CommandInstances.Add(new object[] { btnAddEmailStatus });
			CommandManager.Commands["SendStatusAlert"].CommandInstances.Add(new object[] { chkSendStatusAlerts });
			CommandManager.Commands["AddUpgradeEmail"].CommandInstances.Add(new object[] { btnAddEmailUpgrade });
			CommandManager.Commands["RemoveStatusEmail"].CommandInstances.Add(new object[] { btnRemoveEmailStatus });
			CommandManager.Commands["RemoveUpgradeEmail"].CommandInstances.Add(new object[] { btnRemoveEmailUpgrade });
			CommandManager.Commands["TestEmailSettings"].CommandInstances.Add(new object[] { btnTestEMail });
            CommandManager.Commands["TestEmailOutlook"].CommandInstances.Add(new object[] { btnTestOutlookEmail });
            CommandManager.Commands["TestEmailGmail"].CommandInstances.Add(new object[] { btnTestGmail });
            CommandManager.Commands["ClearEmailSettings"].CommandInstances.Add(new object[] { btnClearSettings });
            CommandManager.Commands["ClearOutlookSettings"].CommandInstances.Add(new object[] { btnClearOutlookSettings });
            CommandManager.Commands["ClearGmailSettings"].CommandInstances.Add(new object[] { btnClearGmailSettings });
			// The OK command has only an update handler, so enabling btnOKNext is driven by
			// UpdateCommandOK; the click itself goes through the base dialog and btnOKNext_Click.
			CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
		}

		/// <summary>
		/// Bound to btnEMailSettings, which the designer creates hidden. On OK it replaces the
		/// whole EmailSettings object with one built from the child form's properties and marks the
		/// form dirty; on cancel nothing changes.
		/// </summary>
		private void OnCommandEmailSettings(MelneBex.CommandManagement.Command cmd)
		{
			// First create a MUPEmailSettingsForm object.
			MUPEmailSettingsForm frmMUPEmailSettings=new MUPEmailSettingsForm(null);
			
			if (frmMUPEmailSettings.ShowDialog()==DialogResult.OK)
			{
                string smtpServer = frmMUPEmailSettings.SmtpServer;
                string smtpPort = frmMUPEmailSettings.SmtpPort;
                string emailUsername = frmMUPEmailSettings.EmailUsername;
                string emailPassword = frmMUPEmailSettings.EmailPassword;
                string sentFromName = frmMUPEmailSettings.SentFromName;
                string sentFromEMail = frmMUPEmailSettings.SentFromEMail;
                bool useAuth = frmMUPEmailSettings.UseAuth;
                bool useSSL = frmMUPEmailSettings.UseSSL;
                int timeout = frmMUPEmailSettings.SmtpTimeout;
                string sentFromNameGmail = frmMUPEmailSettings.SentFromNameGmail;
                string sentFromEMailGmail = frmMUPEmailSettings.SentFromEMailGmail;
                string authGmail = frmMUPEmailSettings.AuthGmail;
                string sentFromNameOutlook365 = frmMUPEmailSettings.SentFromNameOutlook365;
                string sentFromEMailOutlook365 = frmMUPEmailSettings.SentFromEMailOutlook365;
                string authOutlook365 = frmMUPEmailSettings.AuthOutlook365;
                Token token = frmMUPEmailSettings.Token;
                EmailProviderType emailProviderType = frmMUPEmailSettings.EmailProviderType;
                

                // The EMailSettings constructor is positional: first the nine SMTP values, then
                // four empty strings, false and four more empty strings for the attachment and
                // message slots, then the Gmail trio, the Office365 trio, the provider and the
                // token. Every construction in this form keeps that order.
                m_mupAppSettings.EmailSettings = new EMailSettings(smtpServer,
                            smtpPort,
                            emailUsername,
                            emailPassword,
                            sentFromName,
                            sentFromEMail,
                            timeout,
                            useAuth,
                            useSSL,
                            "",
                            "",
                            "",
                            "",
                            false,
                            "",
                            "",
                            "",
                            "",
                            sentFromNameGmail,
                            sentFromEMailGmail,
                            authGmail,
                            sentFromNameOutlook365,
                            sentFromEMailOutlook365,
                            authOutlook365,
                            emailProviderType,
                            token);

				IsFormDirty=true;
			}
		}

		/// <summary>
		/// m_isTestMessageSent is set after the clear on purpose. Each text change made by
		/// clearSMTPSettings fires onEmailSettingUpdated, which sets the flag to false and disables
		/// the alert tabs, so the assignment here restores the flag while the tabs stay disabled.
		/// </summary>
		private void OnCommandClearEmailSettings(MelneBex.CommandManagement.Command cmd)
		{
            clearSMTPSettings();
			IsFormDirty=true;
            m_isTestMessageSent = true;
		}

        /// <summary>
        /// Resets the SMTP page to empty values, with port 25 and timeout 60 matching the hint
        /// label. It also unchecks all three send-alert checkboxes, so a later save turns every
        /// alert kind off.
        /// </summary>
        private void clearSMTPSettings()
        {
            txtSMTPServer.Text = "";
            txtFromName.Text = "";
            txtPassword.Text = "";
            txtFromEMail.Text = "";
            cmbSMTPAuthenticationMode.Text = "";
            txtUsername.Text = "";
            chkSendUpgradeAlerts.Checked = false;
            chkSendErrorAlerts.Checked = false;
            chkSendStatusAlerts.Checked = false;
            cbUseAuth.Checked = false;
            cbUseSSL.Checked = false;
            tbTimeout.Text = "60";
            txtSMTPPort.Text = "25";
            SentFromName = "";
            SentFromEMail = "";

        }

        private void OnCommandClearOutlookSettings(MelneBex.CommandManagement.Command cmd)
        {
            clearOutlookSettings();
            IsFormDirty = true;
            m_isTestMessageSent = true;
        }

        /// <summary>
        /// Emptying the authorization status box means a later Office365 test fails the "You must
        /// authorize first!" check until Authorize succeeds again. Like the SMTP clear, it also
        /// switches off all three alert kinds.
        /// </summary>
        private void clearOutlookSettings()
        {
            tbOutlookFromName.Text = "";
            tbOutlookFromEmail.Text = "";
            tbOutlookAuthorizationStatus.Text = "";
            SentFromNameOutlook365  = "";
            SentFromEMailOutlook365 = "";
            AuthOutlook365 = "";
            chkSendUpgradeAlerts.Checked = false;
            chkSendErrorAlerts.Checked = false;
            chkSendStatusAlerts.Checked = false;
        }

        private void OnCommandClearGmailSettings(MelneBex.CommandManagement.Command cmd)
        {
            clearGmailSettings();
            IsFormDirty = true;
            m_isTestMessageSent = true;
        }

        /// <summary>
        /// Gmail counterpart of clearOutlookSettings, with the same effect on the authorization
        /// check and on the three send-alert checkboxes.
        /// </summary>
        private void clearGmailSettings()
        {
            tbGmailFromName.Text = "";
            tbGmailFromEmail.Text = "";
            tbGmailAuthorizationStatus.Text = "";
            SentFromNameGmail = "";
            SentFromEMailGmail = "";
            AuthGmail = "";
            chkSendUpgradeAlerts.Checked = false;
            chkSendErrorAlerts.Checked = false;
            chkSendStatusAlerts.Checked = false;
        }

		/// <summary>
		/// Opens the add-address dialog modally. On OK the returned address is appended without any
		/// duplicate check and the form is marked dirty.
		/// </summary>
		private void OnCommandAddErrorEmail(MelneBex.CommandManagement.Command cmd)
		{
			// Create a MUPAddEmailForm
			MUPAddEmailForm frmMUPAddEmail=new MUPAddEmailForm();
			if (frmMUPAddEmail.ShowDialog()==DialogResult.OK)
			{
				lstErrorAlertsEmails.Items.Add(frmMUPAddEmail.EmailAddress);
				IsFormDirty=true;
			}
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here
			// once its address has been read.
			frmMUPAddEmail.Dispose();			
		}

		/// <summary>
		/// Removes the selected address. UpdateCommandRemoveErrorEmail enables the button only when
		/// an item is selected, so SelectedIndex is not -1 when this runs from the button.
		/// </summary>
		private void OnCommandRemoveErrorEmail(MelneBex.CommandManagement.Command cmd)
		{
			int currentIndex=lstErrorAlertsEmails.SelectedIndex;
			// then remove it.
			lstErrorAlertsEmails.Items.RemoveAt(currentIndex);
		}

		/// <summary>
		/// Same flow as the error list, but the dialog is owned by this form.
		/// </summary>
		private void OnCommandAddStatusEmail(MelneBex.CommandManagement.Command cmd)
		{
			// Create a MUPAddEmailForm
			MUPAddEmailForm frmMUPAddEmail=new MUPAddEmailForm();
			if (frmMUPAddEmail.ShowDialog(this)==DialogResult.OK)
			{
				lstStatusAlertsEmails.Items.Add(frmMUPAddEmail.EmailAddress);
				IsFormDirty=true;
			}
			frmMUPAddEmail.Dispose();			
		}

		/// <summary>
		/// Same selection rule as the error list, enforced by UpdateCommandRemoveStatusEmail.
		/// </summary>
		private void OnCommandRemoveStatusEmail(MelneBex.CommandManagement.Command cmd)
		{
			int currentIndex=lstStatusAlertsEmails.SelectedIndex;
			// then remove it.
			lstStatusAlertsEmails.Items.RemoveAt(currentIndex);
		}

		/// <summary>
		/// Same add flow as the status list, for the upgrade recipients.
		/// </summary>
		private void OnCommandAddUpgradeEmail(MelneBex.CommandManagement.Command cmd)
		{
			// Create a MUPAddEmailForm
			MUPAddEmailForm frmMUPAddEmail=new MUPAddEmailForm();
			if (frmMUPAddEmail.ShowDialog(this)==DialogResult.OK)
			{
				lstUpgradeAlertsEmails.Items.Add(frmMUPAddEmail.EmailAddress);
				IsFormDirty=true;
			}
			frmMUPAddEmail.Dispose();			
		}

		/// <summary>
		/// Same selection rule, enforced by UpdateCommandRemoveUpgradeEmail.
		/// </summary>
		private void OnCommandRemoveUpgradeEmail(MelneBex.CommandManagement.Command cmd)
		{
			int currentIndex=lstUpgradeAlertsEmails.SelectedIndex;
			// then remove it.
			lstUpgradeAlertsEmails.Items.RemoveAt(currentIndex);
		}

		/// <summary>
		/// Runs the SMTP test synchronously on the UI thread, with a wait cursor and the button
		/// disabled. The finally block runs whether the test passed, failed validation or threw: it
		/// re-enables the button, marks the form dirty, recomputes the alert tabs from the SMTP
		/// fields and refreshes OK right away, because the test may have changed
		/// m_isTestMessageSent.
		/// </summary>
		private void OnCommandTestEmail(MelneBex.CommandManagement.Command cmd)
		{	
			Cursor=Cursors.WaitCursor;
			btnTestEMail.Enabled=false;
			txtTestStatus.Text="";
			try
			{
                // IsEmailSettingsValid returns false both when field validation fails and when the
                // send throws; in the throwing case it has already shown a warning box.
                if (IsEmailSettingsValid())
                    txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.succesful");
                else
                    txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.unsuccessful");
			}
			finally
			{
				btnTestEMail.Enabled=true;
                IsFormDirty = true;
                InitEmailTabs("smtp");
                UpdateCommandOK(null);
				Cursor=Cursors.Default;
			}
		}

        /// <summary>
        /// The result of IsOutlookEmailSettingsValid is not used. The status box is written only on
        /// the exception path inside it, so a successful test leaves tbTestOutlookEmailStatus
        /// empty.
        /// </summary>
        private void OnCommandTestEmailOutlook(MelneBex.CommandManagement.Command cmd)
        {
            Cursor = Cursors.WaitCursor;
            btnTestOutlookEmail.Enabled = false;
            tbTestOutlookEmailStatus.Text = "";
            try
            {
                IsOutlookEmailSettingsValid();

            }
            finally
            {
                btnTestOutlookEmail.Enabled = true;
                IsFormDirty = true;
                InitEmailTabs("outlook");
                UpdateCommandOK(null);
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Gmail test with fixed English status strings; on failure the resource text written
        /// inside IsGmailEmailSettingsValid is replaced by "Gmail test failed!".
        /// </summary>
        private void OnCommandTestEmailGmail(MelneBex.CommandManagement.Command cmd)
        {
            Cursor = Cursors.WaitCursor;
            btnTestGmail.Enabled = false;
            tbTestGmailStatus.Text = "";
            try
            {
                if (IsGmailEmailSettingsValid())
                {
                    tbTestGmailStatus.Text = "Gmail test was successful!";
                }
                else
                    tbTestGmailStatus.Text = "Gmail test failed!";
            }
            finally
            {
                btnTestGmail.Enabled = true;
                IsFormDirty = true;
                InitEmailTabs("gmail");
                UpdateCommandOK(null);
                Cursor = Cursors.Default;
            }
        }

		/// <summary>
		/// Everything on the error page except the Remove button and the size box follows the Send
		/// error alerts checkbox.
		/// </summary>
		private void UpdateCommandSendErrorAlert(MelneBex.CommandManagement.Command cmd)
		{
			btnAddEmailError.Enabled=chkSendErrorAlerts.Checked;
			chkAttachLogFiles.Enabled=chkSendErrorAlerts.Checked;
			lstErrorAlertsEmails.Enabled=chkSendErrorAlerts.Checked;
		}

		/// <summary>
		/// The size box needs both checkboxes. For example, with Send checked and Attach unchecked
		/// it is disabled; with Send unchecked it stays disabled even if Attach was left checked.
		/// </summary>
		private void UpdateCommandAttachLogFiles(MelneBex.CommandManagement.Command cmd)
		{
			if (chkSendErrorAlerts.Checked)
				numercSendLogFileSize.Enabled=chkAttachLogFiles.Checked;
			else
				numercSendLogFileSize.Enabled=false;
		}

		private void UpdateCommandAddErrorEmail(MelneBex.CommandManagement.Command cmd)
		{
			btnAddEmailError.Enabled=chkSendErrorAlerts.Checked;
		}

		private void UpdateCommandRemoveErrorEmail(MelneBex.CommandManagement.Command cmd)
		{
			// Requires at least one item and a selection, where -1 means nothing is selected. An
			// empty list with index -1 keeps Remove disabled.
			btnRemoveEmailError.Enabled=(lstErrorAlertsEmails.Items.Count>0 && lstErrorAlertsEmails.SelectedIndex>-1);
		}

		/// <summary>
		/// Day, time, list and Add button on the status page all follow the Send status alerts
		/// checkbox.
		/// </summary>
		private void UpdateCommandSendStatusAlert(MelneBex.CommandManagement.Command cmd)
		{
			cmbDayStatusAlerts.Enabled=chkSendStatusAlerts.Checked;
			comboTimeStatusAlerts.Enabled=chkSendStatusAlerts.Checked;
			lstStatusAlertsEmails.Enabled=chkSendStatusAlerts.Checked;
			btnAddEmailStatus.Enabled=chkSendStatusAlerts.Checked;
		}

		private void UpdateCommandAddStatusEmail(MelneBex.CommandManagement.Command cmd)
		{
			btnAddEmailStatus.Enabled=chkSendStatusAlerts.Checked;
		}

		private void UpdateCommandRemoveStatusEmail(MelneBex.CommandManagement.Command cmd)
		{
			btnRemoveEmailStatus.Enabled=(lstStatusAlertsEmails.Items.Count>0 && lstStatusAlertsEmails.SelectedIndex>-1);
		}

		/// <summary>
		/// The upgrade page has no update-only command for its checkbox, so this handler also keeps
		/// the list's enabled state in step with chkSendUpgradeAlerts.
		/// </summary>
		private void UpdateCommandAddUpgradeEmail(MelneBex.CommandManagement.Command cmd)
		{
			btnAddEmailUpgrade.Enabled=chkSendUpgradeAlerts.Checked;
			lstUpgradeAlertsEmails.Enabled=chkSendUpgradeAlerts.Checked;
		}

		private void UpdateCommandRemoveUpgradeEmail(MelneBex.CommandManagement.Command cmd)
		{
			btnRemoveEmailUpgrade.Enabled=(lstUpgradeAlertsEmails.Items.Count>0 && lstUpgradeAlertsEmails.SelectedIndex>-1);
		}


		/// <summary>
		/// Copies the control values into the public fields, then rebuilds EmailSettings from those
		/// fields with the current EmailProviderType and Token. The error and upgrade alerts are
		/// replaced by new objects, while the existing StatusAlerts object is updated field by
		/// field.
		/// </summary>
		protected override void SaveFormData()
		{
			// for the email settings....
			SmtpServer=txtSMTPServer.Text;
			SmtpPort=txtSMTPPort.Text;
			EmailUsername=txtUsername.Text;
			EmailPassword=txtPassword.Text;
			SentFromName=txtFromName.Text;
			SentFromEMail=txtFromEMail.Text;
            UseAuth = cbUseAuth.Checked;
            UseSSL = cbUseSSL.Checked;
            // Falls back to the stored timeout when the box does not parse as an integer.
            Timeout = ParseTimeout();

            SentFromNameGmail = tbGmailFromName.Text;
            SentFromEMailGmail = tbGmailFromEmail.Text;
            // The Gmail and Office365 authorization values saved are the status box texts, such as
            // "Authorization successful!", not the tokens themselves.
            AuthGmail = tbGmailAuthorizationStatus.Text;

            SentFromNameOutlook365 = tbOutlookFromName.Text;
            SentFromEMailOutlook365 = tbOutlookFromEmail.Text;
            AuthOutlook365 = tbOutlookAuthorizationStatus.Text;
			m_mupAppSettings.EmailSettings = new EMailSettings(SmtpServer,
                                                SmtpPort,
                                                EmailUsername,
                                                EmailPassword,
                                                SentFromName,
                                                SentFromEMail,
                                                Timeout,
                                                UseAuth,
                                                UseSSL,
                                                "",
                                                "",
                                                "",
                                                "",
                                                false,
                                                "",
                                                "",
                                                "",
                                                "",
                                                SentFromNameGmail,
                                                SentFromEMailGmail,
                                                AuthGmail,
                                                SentFromNameOutlook365,
                                                SentFromEMailOutlook365,
                                                AuthOutlook365,
                                                EmailProviderType,
                                                Token);

			EMailErrorAlerts errorAlerts=new EMailErrorAlerts();
			// Error alerts.
			errorAlerts.AttachLogFiles=chkAttachLogFiles.Checked;
			// The decimal from the 1 to 10 range fits Int16 without overflow; for example, 5
			// becomes 5.
			errorAlerts.MaxLogFilesSize=Convert.ToInt16(numercSendLogFileSize.Value);
			errorAlerts.SendAlerts=chkSendErrorAlerts.Checked;
			// Copies the list items in display order into a string array for SendToList; an empty
			// list gives an empty array, not null.
			ArrayList emailAlerts=new ArrayList();
			for (int i=0; i<lstErrorAlertsEmails.Items.Count; i++)
			{
				emailAlerts.Add(lstErrorAlertsEmails.Items[i]);
			}
			errorAlerts.SendToList=(string[])emailAlerts.ToArray(typeof(string));
			m_mupAppSettings.ErrorAlerts=errorAlerts;

			// Status Alerts.
			EMailStatusAlerts statusAlerts=new EMailStatusAlerts();
			statusAlerts.SendAlerts=chkSendStatusAlerts.Checked;
			// With no day selected, SendStatusFrequency keeps whatever value the new
			// EMailStatusAlerts starts with.
			if (cmbDayStatusAlerts.SelectedValue!=null)
				statusAlerts.SendStatusFrequency=Convert.ToInt16(cmbDayStatusAlerts.SelectedValue);
			// Convert.ToInt16 returns 0 for a null object, so no time selection is saved as 0.
			statusAlerts.TimeToSendStatus=Convert.ToInt16(comboTimeStatusAlerts.SelectedValue);
			emailAlerts=new ArrayList();
			for (int i=0; i<lstStatusAlertsEmails.Items.Count; i++)
			{
				emailAlerts.Add(lstStatusAlertsEmails.Items[i]);
			}
			statusAlerts.SendToList=(string[])emailAlerts.ToArray(typeof(string));
			// Only these four properties are copied into the existing StatusAlerts object, so any
			// other state it holds is kept.
			m_mupAppSettings.StatusAlerts.SendAlerts=statusAlerts.SendAlerts;
			m_mupAppSettings.StatusAlerts.SendStatusFrequency=statusAlerts.SendStatusFrequency;
			m_mupAppSettings.StatusAlerts.SendToList=statusAlerts.SendToList;
			m_mupAppSettings.StatusAlerts.TimeToSendStatus=statusAlerts.TimeToSendStatus;

			// Upgrade Alerts.
			EMailUpgradeAlerts upgradeAlerts=new EMailUpgradeAlerts();
			upgradeAlerts.SendAlerts=chkSendUpgradeAlerts.Checked;
			emailAlerts=new ArrayList();
			for (int i=0; i<lstUpgradeAlertsEmails.Items.Count; i++)
			{
				emailAlerts.Add(lstUpgradeAlertsEmails.Items[i]);
			}
			upgradeAlerts.SendToList=(string[])emailAlerts.ToArray(typeof(string));
			m_mupAppSettings.UpgradeAlerts=upgradeAlerts;
		}

		/// <summary>
		/// Both conditions are required. For example, editing the server field makes the form dirty
		/// but clears m_isTestMessageSent, so OK stays disabled until a test succeeds and sets the
		/// flag again.
		/// </summary>
		protected override void UpdateCommandOK(MelneBex.CommandManagement.Command cmd)
		{
			btnOKNext.Enabled=IsFormDirty && m_isTestMessageSent;
		}

		/// <summary>
		/// The base dialog's validation hook; only the alert recipient lists are checked here, not
		/// the connection fields.
		/// </summary>
		protected override bool ValidateFormData()
		{
			return IsEmailAlertsDataValid();		
		}

		/// <summary>
		/// Each alert kind that is switched on must have at least one recipient, and a kind that is
		/// switched off has its error icon cleared. The settings check is run against the stored
		/// settings object, not the text boxes, and its result is kept in the checkbox's Tag.
		/// </summary>
		private bool IsEmailAlertsDataValid()
		{
			FormValidator.ControlValidator hasTextValidator=new FormValidator.ControlValidator(FormValidator.HasTextValidator);
			FormValidator.ControlValidator hasItemsValidator=new FormValidator.ControlValidator(FormValidator.HasItemsValidator);
			FormValidator.ControlValidator dataValidValidator=new FormValidator.ControlValidator(FormValidator.IsDataValid);

			bool bErrorAlerts=true, bStatusAlerts=true, bUpgradeAlerts=true;
            chkSendErrorAlerts.Tag = IsEmailSettingsDataValid();
			if (chkSendErrorAlerts.Checked)
			{
				bErrorAlerts=FormValidator.FieldIsValid(epDialogErrorProvider,
					lstErrorAlertsEmails,
					WinUIUtils.getResourceString("warn.erroralerts.emaillist.empty"),
					hasItemsValidator);
			}
			else
			{
				epDialogErrorProvider.SetError(lstErrorAlertsEmails,"");
			}

			if (chkSendStatusAlerts.Checked)
			{
				bStatusAlerts=FormValidator.FieldIsValid(epDialogErrorProvider,
					lstStatusAlertsEmails,
					WinUIUtils.getResourceString("warn.statusalerts.emaillist.empty"),
					hasItemsValidator);
			}
			else
			{
				epDialogErrorProvider.SetError(lstStatusAlertsEmails,"");
			}

			if (chkSendUpgradeAlerts.Checked)
			{
				bUpgradeAlerts=FormValidator.FieldIsValid(epDialogErrorProvider,
					lstUpgradeAlertsEmails,
					WinUIUtils.getResourceString("warn.updatealerts.emaillist.empty"),
					hasItemsValidator);
			}
			else
			{
				epDialogErrorProvider.SetError(lstUpgradeAlertsEmails,"");
			}
			
			// The non-short-circuit & makes sure all three checks have run, so every invalid list
			// shows its error icon at once.
			return (bErrorAlerts & bStatusAlerts & bUpgradeAlerts);
		}

        /// <summary>
        /// Looks at the saved settings: an empty from address or an empty server gives false,
        /// whatever the provider.
        /// </summary>
        private bool IsEmailSettingsDataValid()
        {
            if (m_mupAppSettings.EmailSettings.SentFromEMail.Equals("") || m_mupAppSettings.EmailSettings.SmtpServer.Equals(""))
                return false;
            return true;
        }

        /// <summary>
        /// Field validation for the SMTP test. The Tag values for the from address and the port are
        /// set first, and the dataValidValidator checks further down run against those same two
        /// controls. Anonymous mode skips the password field. The &amp; operator evaluates every
        /// field, so all error icons update in one pass.
        /// </summary>
        private bool IsEmailSettingsDataValid_1()
        {
            bool valid;
            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            FormValidator.ControlValidator numericValidator = new FormValidator.ControlValidator(FormValidator.IsNumericValidator);
            FormValidator.ControlValidator dataValidValidator = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            txtFromEMail.Tag = IsEmailAddressDataValid(txtFromEMail.Text);
            txtSMTPPort.Tag = IsPortDataValid();

            // SelectedValue is the EnumValue of the chosen item and is cast straight to the enum.
            if ((SMTPAuthenticationMode)cmbSMTPAuthenticationMode.SelectedValue == SMTPAuthenticationMode.Anonymous)
            {
                valid = FormValidator.FieldIsValid(epDialogErrorProvider,
                    txtSMTPServer, WinUIUtils.getResourceString("emailsettings.validation.smtp"), hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider,
                    txtUsername, WinUIUtils.getResourceString("emailsettings.validation.username"), hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, txtFromName,
                    WinUIUtils.getResourceString("emailsettings.validation.fromname"), hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider,
                    txtSMTPPort, WinUIUtils.getResourceString("msg.proxy.port.data.invalid"), dataValidValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, txtFromEMail,
                    WinUIUtils.getResourceString("warn.emailaddress.notvalid"), dataValidValidator);
            }
            else
            {
                valid = FormValidator.FieldIsValid(epDialogErrorProvider,
                    txtSMTPServer, WinUIUtils.getResourceString("emailsettings.validation.smtp"), hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider,
                    txtUsername, WinUIUtils.getResourceString("emailsettings.validation.username"), hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider,
                    txtPassword, WinUIUtils.getResourceString("emailsettings.validation.password"), hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, txtFromName,
                    WinUIUtils.getResourceString("emailsettings.validation.fromname"), hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider,
                    txtSMTPPort, WinUIUtils.getResourceString("msg.proxy.port.data.invalid"), dataValidValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, txtFromEMail,
                    WinUIUtils.getResourceString("warn.emailaddress.notvalid"), dataValidValidator);
            }
            // Clears any password error left over from an earlier run in a mode that required a
            // password.
            if (valid)
            {
                epDialogErrorProvider.SetError(txtPassword, "");
            }

            return valid;

        }

        /// <summary>
        /// Gmail checks need a from address that is present and well formed, and an authorization
        /// status box that holds some text. Any non-empty status text satisfies the authorization
        /// check.
        /// </summary>
        private bool IsGmailEmailSettingsDataValid_1()
        {
            bool valid;
            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            FormValidator.ControlValidator dataValidValidator = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            tbGmailFromEmail.Tag = IsEmailAddressDataValid(tbGmailFromEmail.Text);

            valid = FormValidator.FieldIsValid(epDialogErrorProvider,
            tbGmailFromEmail, WinUIUtils.getResourceString("emailsettings.validation.smtp"), hasTextValidator) &
            FormValidator.FieldIsValid(epDialogErrorProvider,
            tbGmailAuthorizationStatus, "You must authorize first!", hasTextValidator) &
            FormValidator.FieldIsValid(epDialogErrorProvider, tbGmailFromEmail,
            WinUIUtils.getResourceString("warn.emailaddress.notvalid"), dataValidValidator);
            return valid;

        }

        /// <summary>
        /// Same three checks as the Gmail version, applied to the Office365 boxes.
        /// </summary>
        private bool IsOutlookEmailSettingsDataValid_1()
        {
            bool valid;
            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            FormValidator.ControlValidator dataValidValidator = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            tbOutlookFromEmail.Tag = IsEmailAddressDataValid(tbOutlookFromEmail.Text);

            valid = FormValidator.FieldIsValid(epDialogErrorProvider,
            tbOutlookFromEmail, WinUIUtils.getResourceString("emailsettings.validation.smtp"), hasTextValidator) &
            FormValidator.FieldIsValid(epDialogErrorProvider,
            tbOutlookAuthorizationStatus, "You must authorize first!", hasTextValidator) &
            FormValidator.FieldIsValid(epDialogErrorProvider, tbOutlookFromEmail,
            WinUIUtils.getResourceString("warn.emailaddress.notvalid"), dataValidValidator);
            return valid;

        }
		
		/// <summary>
		/// Address syntax check delegated to GlobalUtils; used to fill the Tag values of the from
		/// address boxes.
		/// </summary>
		private bool IsEmailAddressDataValid(string email)
		{
			return GlobalUtils.IsEmailAddress(email);
		}

        /// <summary>
        /// For example, "90" gives 90, while "" or "abc" gives the stored SmtpTimeout. Any parsable
        /// integer, including a negative one, is returned as is.
        /// </summary>
        private int ParseTimeout()
        {
            int value;
            return int.TryParse(tbTimeout.Text, out value) ? value : m_mupAppSettings.EmailSettings.SmtpTimeout;
        }

        /// <summary>
        /// An empty port fails first; otherwise the result follows GlobalUtils.isNumeric, so "25"
        /// passes and "2a" is expected to fail.
        /// </summary>
        private bool IsPortDataValid()
        {
            if (txtSMTPPort.Text.Equals("")) return false;
            if (!GlobalUtils.isNumeric(txtSMTPPort.Text)) return false;
            return true;
        }

		/// <summary>
		/// Logs the fields being tested, but not the password. If validation passes, it builds a
		/// one-off settings object and asks the mail manager to test the server. The return value
		/// is true only when the call completes without throwing. When validation fails, it returns
		/// false and leaves m_isTestMessageSent unchanged.
		/// </summary>
		private bool IsEmailSettingsValid()
		{
            bool bResult = false;
            log.Info("Testing email settings");
            log.Info(String.Format("\tServer:{0}", txtSMTPServer.Text));
            log.Info(String.Format("\tUser:{0}", txtUsername.Text));
            log.Info(String.Format("\tFrom name:{0}", txtFromName.Text));
            log.Info(String.Format("\tFrom e-mail:{0}", txtFromEMail.Text));
            log.Info(String.Format("\tPort:{0}", txtSMTPPort.Text));
			
            if (IsEmailSettingsDataValid_1())
			{
                // The message slot carries the test body text, while the other values come
                // straight from the controls, not from the saved settings.
                EMailSettings settings = new EMailSettings(txtSMTPServer.Text,
                    txtSMTPPort.Text,
                    txtUsername.Text,
                    txtPassword.Text,
                    txtFromName.Text,
                    txtFromEMail.Text,
                    ParseTimeout(),
                    cbUseAuth.Checked,
                    cbUseSSL.Checked,
                    "", // Need Attachment
                    "", //	string unit attachment file name
                    "Test connection from PELTERIA", //	string email message
                    "",
                    false,
                    "",
                    "",
                    "",
                    "",
                    tbGmailFromName.Text,
                    tbGmailFromEmail.Text,
                    tbGmailAuthorizationStatus.Text,
                    tbOutlookFromName.Text,
                    tbOutlookFromEmail.Text,
                    tbOutlookAuthorizationStatus.Text,
                    EmailProviderType,
                    Token);
				// Any exception from the test counts as a failure: it is logged, shown in a
				// warning box and written to the status box, and m_isTestMessageSent is cleared so
				// OK stays disabled.
				try
				{
                    PELTERIAMailManager mailManager = new PELTERIAMailManager();
					mailManager.TestMailServer(settings);
					bResult=true;
					m_isTestMessageSent=true;
				}
				catch(Exception ex)
				{
					log.Error(ex.Message,ex);
                    txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.unsuccessful");
                    GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
					m_isTestMessageSent=false;
				}
			}
            log.Info("/Testing email settings");
			return bResult;
		}

        /// <summary>
        /// Builds the same full settings object as the SMTP test, including the current Token, but
        /// calls the Gmail test method; validation uses only the Gmail boxes.
        /// </summary>
        private bool IsGmailEmailSettingsValid()
        {
            bool bResult = false;
            log.Info("Testing gmail settings");
            if (IsGmailEmailSettingsDataValid_1())
            {
                EMailSettings settings = new EMailSettings(txtSMTPServer.Text,
                    txtSMTPPort.Text,
                    txtUsername.Text,
                    txtPassword.Text,
                    txtFromName.Text,
                    txtFromEMail.Text,
                    ParseTimeout(),
                    cbUseAuth.Checked,
                    cbUseSSL.Checked,
                    "", // Need Attachment
                    "", //	string unit attachment file name
                    "Test connection from PELTERIA", //	string email message
                    "",
                    false,
                    "",
                    "",
                    "",
                    "",
                    tbGmailFromName.Text,
                    tbGmailFromEmail.Text,
                    tbGmailAuthorizationStatus.Text,
                    tbOutlookFromName.Text,
                    tbOutlookFromEmail.Text,
                    tbOutlookAuthorizationStatus.Text,
                    EmailProviderType,
                    Token);
                try
                {
                    PELTERIAMailManager mailManager = new PELTERIAMailManager();
                    // A successful return here sets m_isTestMessageSent just as the SMTP test
                    // does; an exception takes the catch path below.
                    mailManager.TestGmailMailServer(settings);
                    bResult = true;
                    m_isTestMessageSent = true;
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message, ex);
                    tbTestGmailStatus.Text = WinUIUtils.getResourceString("smtp.test.unsuccessful");
                    GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
                    m_isTestMessageSent = false;
                }
            }
            log.Info("/Testing email settings");
            return bResult;
        }

        /// <summary>
        /// Office365 version of the test, using the Office365 validation and TestOutlookMailServer;
        /// on failure it writes tbTestOutlookEmailStatus.
        /// </summary>
        private bool IsOutlookEmailSettingsValid()
        {
            bool bResult = false;
            log.Info("Testing outlook settings");
            if (IsOutlookEmailSettingsDataValid_1())
            {
                EMailSettings settings = new EMailSettings(txtSMTPServer.Text,
                    txtSMTPPort.Text,
                    txtUsername.Text,
                    txtPassword.Text,
                    txtFromName.Text,
                    txtFromEMail.Text,
                    ParseTimeout(),
                    cbUseAuth.Checked,
                    cbUseSSL.Checked,
                    "", // Need Attachment
                    "", //	string unit attachment file name
                    "Test connection from PELTERIA", //	string email message
                    "",
                    false,
                    "",
                    "",
                    "",
                    "",
                    tbGmailFromName.Text,
                    tbGmailFromEmail.Text,
                    tbGmailAuthorizationStatus.Text,
                    tbOutlookFromName.Text,
                    tbOutlookFromEmail.Text,
                    tbOutlookAuthorizationStatus.Text,
                    EmailProviderType,
                    Token);
                try
                {
                    PELTERIAMailManager mailManager = new PELTERIAMailManager();
                    mailManager.TestOutlookMailServer(settings);
                    bResult = true;
                    m_isTestMessageSent = true;
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message, ex);
                    tbTestOutlookEmailStatus.Text = WinUIUtils.getResourceString("smtp.test.unsuccessful");
                    GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
                    m_isTestMessageSent = false;
                }
            }
            log.Info("/Testing email settings");
            return bResult;
        }

		/// <summary>
		/// Walks the control tree recursively and only hooks leaf controls; containers such as tab
		/// controls and pages are descended into. Read-only text boxes, such as the test and
		/// authorization status boxes, are skipped, so writing a status does not count as an edit.
		/// A RadioButton is not a CheckBox, so it has its own branch. Pages removed from
		/// tcEmailSettings before the call are not in the tree, so only the page shown at load gets
		/// listeners.
		/// </summary>
		protected void EnableEmailSettingUpdatingListeners(Control.ControlCollection controlColl)
		{
			for(int i=0; i< controlColl.Count; i++)
			{
				Control ctrl = controlColl[i];

				if( ctrl.Controls.Count > 0 )
					EnableEmailSettingUpdatingListeners(ctrl.Controls);
				else
				{
					if( ctrl is TextBox && !(ctrl as TextBox).ReadOnly )
						(ctrl as TextBox).TextChanged += new EventHandler(onEmailSettingUpdated);
					else if( ctrl is ComboBox || ctrl is ListBox || ctrl is CheckedListBox )
						(ctrl as ListControl).SelectedValueChanged += new EventHandler(onEmailSettingUpdated);
					else if( ctrl is CheckBox )
						(ctrl as CheckBox).CheckedChanged += new EventHandler(onEmailSettingUpdated);
					else if( ctrl is RadioButton )
						(ctrl as RadioButton).CheckedChanged += new EventHandler(onEmailSettingUpdated);
					else if( ctrl is DateTimePicker )
						(ctrl as DateTimePicker).ValueChanged += new EventHandler(onEmailSettingUpdated);
				}
			}
		}

        /// <summary>
        /// Any edit on the email-settings page requires a new successful test before OK is enabled,
        /// and it locks the alert tabs until InitEmailTabs runs again after a test.
        /// </summary>
        private void onEmailSettingUpdated(object sender, EventArgs e)
		{
			m_isTestMessageSent=false;
            EnableAlertTabs(false);
		}

        private void OnCmbSMTPAuthenticationMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbSMTPAuthenticationMode.SelectedIndex == 0)
                txtPassword.Enabled = true;
            else
                txtPassword.Enabled = true;
        }

        /// <summary>
        /// Wired to Load by the designer; the load work is done in the OnForm_Load override.
        /// </summary>
        private void EmailAlertsForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs on both check and uncheck and acts only when the button becomes checked. The
        /// Contains check stops the SMTP page from being added twice. Because radio buttons also
        /// carry the settings listener, switching provider clears m_isTestMessageSent.
        /// </summary>
        private void rbSmtp_CheckedChanged(object sender, EventArgs e)
        {
            if (rbSmtp.Checked)
            {
                rbOutlook.Checked = false;
                rbGmail.Checked = false;
                EmailProviderType = EmailProviderType.SMTP;
                tcEmailSettings.TabPages.Remove(tpGmail);
                tcEmailSettings.TabPages.Remove(tpOutlook365);
                if (!tcEmailSettings.Contains(tpSmtp))
                    tcEmailSettings.TabPages.Add(tpSmtp);
            }
        }

        /// <summary>
        /// Office365 counterpart: removes the other two pages and makes sure tpOutlook365 is
        /// present.
        /// </summary>
        private void rbOutlook_CheckedChanged(object sender, EventArgs e)
        {
            if (rbOutlook.Checked)
            {
                rbSmtp.Checked = false;
                rbGmail.Checked = false;
                EmailProviderType = EmailProviderType.Outlook;
                tcEmailSettings.TabPages.Remove(tpGmail);
                tcEmailSettings.TabPages.Remove(tpSmtp);
                if (!tcEmailSettings.Contains(tpOutlook365))
                    tcEmailSettings.TabPages.Add(tpOutlook365);

            }

        }

        /// <summary>
        /// Gmail counterpart: removes the other two pages and makes sure tpGmail is present.
        /// </summary>
        private void rbGmail_CheckedChanged(object sender, EventArgs e)
        {
            if (rbGmail.Checked)
            {
                rbSmtp.Checked = false;
                rbOutlook.Checked = false;
                EmailProviderType = EmailProviderType.Gmail;
                tcEmailSettings.TabPages.Remove(tpSmtp);
                tcEmailSettings.TabPages.Remove(tpOutlook365);
                if (!tcEmailSettings.Contains(tpGmail))
                    tcEmailSettings.TabPages.Add(tpGmail);
            }
        }

        /// <summary>
        /// A new framework is created for each click and its completion event is subscribed before
        /// the flow starts. The progress form is shown first and is closed only by
        /// Fwk_OnOAuthCompleted. An exception thrown by StartOAuth is only logged.
        /// </summary>
        private void btnGmailAuthorization_Click(object sender, EventArgs e)
        {
            fwk = new OAuthFramework();
            fwk.OnOAuthCompleted += new OAuthFramework.OAuthCompletedEventHandler(Fwk_OnOAuthCompleted);
            DisplayProgressForm();

            try
            {
                fwk.StartOAuth(KQC.OAuth.Enums.OAuthType.Google);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Shows a one-label progress form with a fixed title and message; it stays open until
        /// CloseProgressForm is called.
        /// </summary>
        private void DisplayProgressForm()
        {
            
            string message = "Authorize email. Please wait...";
            string formTitle = "MelneBex";
            string detailMessage = "";
            LayoutType _layoutType = LayoutType.OneLabel;
            bool progressBarState = true;
            ProgressForm.DisplayProgressForm(formTitle, _layoutType, message, progressBarState, detailMessage);
        }

        /// <summary>
        /// Passes the framework instance on to ProgressForm.CloseForm.
        /// </summary>
        private void CloseProgressForm(OAuthFramework fwk)
        {
            ProgressForm.CloseForm(fwk);
        }
        /// <summary>
        /// Shared by both providers, so one result is written to both the Gmail and the Office365
        /// status boxes. Those boxes are read-only and have no listener, so the write does not
        /// clear m_isTestMessageSent.
        /// </summary>
        private void Fwk_OnOAuthCompleted(object sender, KQC.OAuth.Events.OAuthCompletedEventArgs e)
        {
            if (e.IsError)
            {
                tbGmailAuthorizationStatus.Text = "Authorization failed!";
                tbOutlookAuthorizationStatus.Text = "Authorization failed!";
                CloseProgressForm(fwk);
            }
            else
            {
                // On success the access and refresh tokens are wrapped in Password objects, and
                // the expiry is taken from the DateTime part of the returned time. The form is
                // marked dirty so the new Token is saved with SaveFormData.
                KQC.OAuth.OAuthTokens tokens = e.OAuthTokens;
                tbGmailAuthorizationStatus.Text = "Authorization successful!";
                tbOutlookAuthorizationStatus.Text = "Authorization successful!";
                Token = new Token();
                Token.AccessToken = new Password(tokens.AccessToken);
                Token.RefreshToken = new Password(tokens.RefreshToken);
                Token.ExpiryTime = tokens.ExpiryTime.DateTime;
                IsFormDirty = true;

                CloseProgressForm(fwk);
            }
        }

        /// <summary>
        /// Same flow as the Gmail button, started with the Microsoft OAuth type.
        /// </summary>
        private void btnOutlookAuthorization_Click(object sender, EventArgs e)
        {
            fwk = new OAuthFramework();
            fwk.OnOAuthCompleted += new OAuthFramework.OAuthCompletedEventHandler(Fwk_OnOAuthCompleted);
            DisplayProgressForm();

            try
            {
                fwk.StartOAuth(OAuthType.Microsoft);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Wired to btnOKNext in InitializeComponent; every OK click shows this informational
        /// message about refresh token lifetimes.
        /// </summary>
        private void btnOKNext_Click(object sender, EventArgs e)
        {
            GlobalUtils.Message("Refresh token for authorizing with Outlook365 is valid for 90 days. For Gmail is valid 6 months. " +
                "\n\nAfter that period, if you use Outlook365 or Gmail you will have to open this form and authenticate again to get the fresh tokens and continue receiving your alerts.");
        }

    }
}
