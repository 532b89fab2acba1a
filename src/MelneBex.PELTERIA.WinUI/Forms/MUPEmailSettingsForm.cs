/*
 * Lets the user pick one of three outgoing mail providers (plain SMTP, Office365 or Gmail), then
 * edit, test and return its settings. OnForm_Load copies the shared dbSettings.EmailSettings into
 * the controls and shows only the stored provider's tab. From then on the radio button handlers
 * swap tabs and keep the EmailProviderType field in step. Each test button builds an EMailSettings
 * object from the live control values plus the OAuth Token and hands it to PELTERIAMailManager; a
 * passing test sets m_isTestMessageSent, which, together with IsFormDirty, enables OK. The
 * authorize buttons start an OAuth request whose completion handler fills the status boxes and
 * Token, and SaveFormData copies the controls into the public fields and blanks the providers that
 * were not chosen.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.Net.Mail;
using MelneBex.CommandManagement;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.Shared;
using MelneBex.Logging;
using MelneBex.PELTERIA.WinUI.BaseForms;
using System.ComponentModel;
using ConfigTokens=MelneBex.PELTERIA.ConfigurationManager;
using KQC.OAuth;
using KQC.OAuth.Events;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    /// <summary>
    ///  This class represents the form where the user can configure how MUP will send the email notifications.
    /// </summary>
    public class MUPEmailSettingsForm : BaseDialogForm
    
    {
        /// <summary>
        /// One logger shared by every instance of the form. Each test writes a start entry and an
        /// end entry to it, and failures log the exception.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");
        //!Smtp server string
        public string SmtpServer = ""; 
        //!Smtp port string
        public string SmtpPort = ""; 
        //!The username used to send the email wiht using the smtp server.
        public string EmailUsername = ""; 
        //!The password used to send the email wiht using the smtp server.
        public string EmailPassword = ""; 
        //!The name to use as sender
        public string SentFromName = ""; 
        //!The email login with which will be connected to relay the email
        public string SentFromEMail = ""; 
        //!The type of athentication to use with the smtp server
        public SMTPAuthenticationMode AuthenticationMode =  SMTPAuthenticationMode.NONE;
        
        /// <summary>
        /// Framework of the most recent authorization request. It is replaced on every authorize
        /// click, and the completion handler passes it to CloseProgressForm.
        /// </summary>
        private KQC.OAuth.OAuthFramework fwk;
        /// <summary>
        /// Filled by the OAuth completion handler with the access token, the refresh token and
        /// their expiry, and passed into every test. Nothing else in this form sets it, so until an
        /// authorization succeeds it holds whatever the caller assigned, or null.
        /// </summary>
        public ConfigurationManager.MUP.Token Token;
        /// <summary>
        /// Per-provider sender values and authorization status texts, filled by SaveFormData. The
        /// two providers that are not selected end up as empty strings.
        /// </summary>
        public string SentFromNameOutlook365;
        public string SentFromEMailOutlook365;
        public string AuthOutlook365;
        public string SentFromNameGmail;
        public string SentFromEMailGmail;
        public string AuthGmail;

        /// <summary>
        /// Shared settings object taken from the constructor. OnForm_Load dereferences it and
        /// creates its EmailSettings when that is missing, so it must not be null.
        /// </summary>
        public ConfigurationManager.HHCDBSettings dbSettings;

        //!The smtp timeout specified in seconds 
        public int SmtpTimeout = 60; 
        //!if it is true, then we will try to connect using the username and password.
        public bool UseAuth = false;
        //!if it is true, then we will use a ssl/tls connection
        public bool UseSSL = false; 
        //!The name of the person that will receive the email
        public string To_Name = ""; 
        //!A valid email adress to where the email will be sent.
        public string To_Email = ""; 
        //!The subject of the email.
        public string Subject = ""; 
        //!The body of the email we want to send.
        public string Body = ""; 
        //!If the email message is HTML conditions, we have to specified it here.
        public bool IsBodyHtml = false; 
        //!An email address used as CC option in the email message.
        public string CC_Email = ""; 
        //!Name associated with the email CC_Email
        public string CC_Name = ""; 
        //!ann email addres used as BCC option in the email message
        public string BCC_Email = ""; 
        //!Name associated with the email BCC_Email
        public string BCC_Name = ""; 
        /// <summary>
        /// Current provider choice. The radio button handlers and SaveFormData update it, and the
        /// test methods pass it into the settings they build.
        /// </summary>
        public EmailProviderType EmailProviderType = EmailProviderType.SMTP;

        private System.Windows.Forms.Label lblSMTPServer;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblFromName;
        private System.Windows.Forms.Label lblFromEMail;
        private System.Windows.Forms.Label lblSMTPPort;
        private System.Windows.Forms.TextBox txtSMTPServer;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtFromName;
        private System.Windows.Forms.TextBox txtFromEMail;
        private System.Windows.Forms.TextBox txtSMTPPort;
        private System.Windows.Forms.ToolTip toolTipEmailSettings;
        private System.Windows.Forms.Button btnTestEMail;
        private System.Windows.Forms.TextBox txtTestStatus;
        private System.Windows.Forms.TextBox tbTimeout;
        private System.Windows.Forms.Label lblTimeout;
        private System.Windows.Forms.CheckBox cbUseSSL;
        private System.Windows.Forms.Label lblSSL;
        private System.Windows.Forms.CheckBox cbUseAuth;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Holds only the selected provider's tab at any time; OnForm_Load and the radio handlers
        /// remove the other tabs and re-add the chosen one.
        /// </summary>
        private System.Windows.Forms.TabControl tbcEmails;
        private System.Windows.Forms.TabPage tpSmtp;
        private System.Windows.Forms.TabPage tpOutlook365;
        private System.Windows.Forms.Button btnOutlookAuthorization;
        private System.Windows.Forms.TextBox tbOutlookAuthorizationStatus;
        private System.Windows.Forms.TextBox tbOutlookFromEmail;
        private System.Windows.Forms.Label lblOutlookFromName;
        private System.Windows.Forms.Label lblOutlookFromEmail;
        private System.Windows.Forms.Button btnTestOutlookEmail;
        private System.Windows.Forms.TextBox tbOutlookFromName;
        private System.Windows.Forms.TextBox tbTestOutlookEmailStatus;
        private System.Windows.Forms.TabPage tpGmail;
        private System.Windows.Forms.Button btnGmailAuthorize;
        private System.Windows.Forms.TextBox tbGmailAuthorizationStatus;
        private System.Windows.Forms.TextBox tbGmailFromEmail;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnTestGmail;
        private System.Windows.Forms.TextBox tbGmailFromName;
        private System.Windows.Forms.TextBox tbTestGmailStatus;
        /// <summary>
        /// These selectors are added to the form itself, outside the tab control, so they stay
        /// visible while tabs are removed and re-added.
        /// </summary>
        private System.Windows.Forms.RadioButton rbSmtp;
        private System.Windows.Forms.RadioButton rbOutlook;
        private System.Windows.Forms.RadioButton rbGmail;
        private System.ComponentModel.IContainer components;

        //!A variable used to check if a test message has been sent. This is used to avoid two or more front ends to trigger this handler
        private bool m_isTestMessageSent = false;

        /// <summary>
        // Constructor 
        /// </summary>
        /// <param name="dbSettings">MUP's database configuration paramaters</param>
        ///
        public MUPEmailSettingsForm(ConfigurationManager.HHCDBSettings dbSettings)
        {
            // The controls must exist before anything touches them. dbSettings is only stored here
            // and is first read in OnForm_Load.
            InitializeComponent();
            this.dbSettings = dbSettings;
        }

        /// <summary>
        /// This function disposes all resource & objects being used before this form object gets destroy. 
        /// </summary>
        /// <param name="disposing">indicates a value (boolean value) whether this form is being disposed.</param>
        protected override void Dispose( bool disposing )
        {
            // Only an explicit Dispose releases the container's components, such as the tooltip
            // created with it. The base class handles the rest in both cases.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        //!This is a function used to initialize the form controls
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MUPEmailSettingsForm));
            this.lblSMTPServer = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblFromName = new System.Windows.Forms.Label();
            this.lblFromEMail = new System.Windows.Forms.Label();
            this.lblSMTPPort = new System.Windows.Forms.Label();
            this.txtSMTPServer = new System.Windows.Forms.TextBox();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtFromName = new System.Windows.Forms.TextBox();
            this.txtFromEMail = new System.Windows.Forms.TextBox();
            this.txtSMTPPort = new System.Windows.Forms.TextBox();
            this.toolTipEmailSettings = new System.Windows.Forms.ToolTip(this.components);
            this.btnTestEMail = new System.Windows.Forms.Button();
            this.btnTestOutlookEmail = new System.Windows.Forms.Button();
            this.btnOutlookAuthorization = new System.Windows.Forms.Button();
            this.btnGmailAuthorize = new System.Windows.Forms.Button();
            this.btnTestGmail = new System.Windows.Forms.Button();
            this.txtTestStatus = new System.Windows.Forms.TextBox();
            this.tbTimeout = new System.Windows.Forms.TextBox();
            this.lblTimeout = new System.Windows.Forms.Label();
            this.cbUseSSL = new System.Windows.Forms.CheckBox();
            this.lblSSL = new System.Windows.Forms.Label();
            this.cbUseAuth = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbcEmails = new System.Windows.Forms.TabControl();
            this.tpSmtp = new System.Windows.Forms.TabPage();
            this.tpOutlook365 = new System.Windows.Forms.TabPage();
            this.tbOutlookAuthorizationStatus = new System.Windows.Forms.TextBox();
            this.tbOutlookFromEmail = new System.Windows.Forms.TextBox();
            this.lblOutlookFromName = new System.Windows.Forms.Label();
            this.lblOutlookFromEmail = new System.Windows.Forms.Label();
            this.tbOutlookFromName = new System.Windows.Forms.TextBox();
            this.tbTestOutlookEmailStatus = new System.Windows.Forms.TextBox();
            this.tpGmail = new System.Windows.Forms.TabPage();
            this.tbGmailAuthorizationStatus = new System.Windows.Forms.TextBox();
            this.tbGmailFromEmail = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbGmailFromName = new System.Windows.Forms.TextBox();
            this.tbTestGmailStatus = new System.Windows.Forms.TextBox();
            this.rbSmtp = new System.Windows.Forms.RadioButton();
            this.rbOutlook = new System.Windows.Forms.RadioButton();
            this.rbGmail = new System.Windows.Forms.RadioButton();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.tbcEmails.SuspendLayout();
            this.tpSmtp.SuspendLayout();
            this.tpOutlook365.SuspendLayout();
            this.tpGmail.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            // 
            // btnOKNext
            // 
            this.btnOKNext.Click += new System.EventHandler(this.btnOKNext_Click);
            // 
            // lblSMTPServer
            // 
            this.lblSMTPServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblSMTPServer, "lblSMTPServer");
            this.lblSMTPServer.Name = "lblSMTPServer";
            // 
            // lblUserName
            // 
            this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblUserName, "lblUserName");
            this.lblUserName.Name = "lblUserName";
            // 
            // lblPassword
            // 
            this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.Name = "lblPassword";
            // 
            // lblFromName
            // 
            this.lblFromName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblFromName, "lblFromName");
            this.lblFromName.Name = "lblFromName";
            // 
            // lblFromEMail
            // 
            this.lblFromEMail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblFromEMail, "lblFromEMail");
            this.lblFromEMail.Name = "lblFromEMail";
            // 
            // lblSMTPPort
            // 
            this.lblSMTPPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblSMTPPort, "lblSMTPPort");
            this.lblSMTPPort.Name = "lblSMTPPort";
            // 
            // txtSMTPServer
            // 
            resources.ApplyResources(this.txtSMTPServer, "txtSMTPServer");
            this.txtSMTPServer.Name = "txtSMTPServer";
            // 
            // txtUsername
            // 
            resources.ApplyResources(this.txtUsername, "txtUsername");
            this.txtUsername.Name = "txtUsername";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // txtFromName
            // 
            resources.ApplyResources(this.txtFromName, "txtFromName");
            this.txtFromName.Name = "txtFromName";
            // 
            // txtFromEMail
            // 
            resources.ApplyResources(this.txtFromEMail, "txtFromEMail");
            this.txtFromEMail.Name = "txtFromEMail";
            // 
            // txtSMTPPort
            // 
            resources.ApplyResources(this.txtSMTPPort, "txtSMTPPort");
            this.txtSMTPPort.Name = "txtSMTPPort";
            // 
            // btnTestEMail
            // 
            resources.ApplyResources(this.btnTestEMail, "btnTestEMail");
            this.btnTestEMail.Name = "btnTestEMail";
            this.toolTipEmailSettings.SetToolTip(this.btnTestEMail, resources.GetString("btnTestEMail.ToolTip"));
            this.btnTestEMail.Click += new System.EventHandler(this.OnTestEmail_Click);
            // 
            // btnTestOutlookEmail
            // 
            resources.ApplyResources(this.btnTestOutlookEmail, "btnTestOutlookEmail");
            this.btnTestOutlookEmail.Name = "btnTestOutlookEmail";
            this.toolTipEmailSettings.SetToolTip(this.btnTestOutlookEmail, resources.GetString("btnTestOutlookEmail.ToolTip"));
            this.btnTestOutlookEmail.Click += new System.EventHandler(this.btnTestOutlookEmail_Click);
            // 
            // btnOutlookAuthorization
            // 
            resources.ApplyResources(this.btnOutlookAuthorization, "btnOutlookAuthorization");
            this.btnOutlookAuthorization.Name = "btnOutlookAuthorization";
            this.toolTipEmailSettings.SetToolTip(this.btnOutlookAuthorization, resources.GetString("btnOutlookAuthorization.ToolTip"));
            this.btnOutlookAuthorization.Click += new System.EventHandler(this.btnOutlookAuthorization_Click);
            // 
            // btnGmailAuthorize
            // 
            resources.ApplyResources(this.btnGmailAuthorize, "btnGmailAuthorize");
            this.btnGmailAuthorize.Name = "btnGmailAuthorize";
            this.toolTipEmailSettings.SetToolTip(this.btnGmailAuthorize, resources.GetString("btnGmailAuthorize.ToolTip"));
            this.btnGmailAuthorize.Click += new System.EventHandler(this.btnGmailAuthorize_Click);
            // 
            // btnTestGmail
            // 
            resources.ApplyResources(this.btnTestGmail, "btnTestGmail");
            this.btnTestGmail.Name = "btnTestGmail";
            this.toolTipEmailSettings.SetToolTip(this.btnTestGmail, resources.GetString("btnTestGmail.ToolTip"));
            this.btnTestGmail.Click += new System.EventHandler(this.btnTestGmail_Click);
            // 
            // txtTestStatus
            // 
            resources.ApplyResources(this.txtTestStatus, "txtTestStatus");
            this.txtTestStatus.Name = "txtTestStatus";
            this.txtTestStatus.ReadOnly = true;
            this.txtTestStatus.TabStop = false;
            // 
            // tbTimeout
            // 
            resources.ApplyResources(this.tbTimeout, "tbTimeout");
            this.tbTimeout.Name = "tbTimeout";
            // 
            // lblTimeout
            // 
            resources.ApplyResources(this.lblTimeout, "lblTimeout");
            this.lblTimeout.Name = "lblTimeout";
            // 
            // cbUseSSL
            // 
            resources.ApplyResources(this.cbUseSSL, "cbUseSSL");
            this.cbUseSSL.Name = "cbUseSSL";
            this.cbUseSSL.UseVisualStyleBackColor = true;
            // 
            // lblSSL
            // 
            resources.ApplyResources(this.lblSSL, "lblSSL");
            this.lblSSL.Name = "lblSSL";
            // 
            // cbUseAuth
            // 
            resources.ApplyResources(this.cbUseAuth, "cbUseAuth");
            this.cbUseAuth.Name = "cbUseAuth";
            this.cbUseAuth.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbcEmails
            // 
            this.tbcEmails.Controls.Add(this.tpSmtp);
            this.tbcEmails.Controls.Add(this.tpOutlook365);
            this.tbcEmails.Controls.Add(this.tpGmail);
            resources.ApplyResources(this.tbcEmails, "tbcEmails");
            this.tbcEmails.Name = "tbcEmails";
            this.tbcEmails.SelectedIndex = 0;
            // 
            // tpSmtp
            // 
            this.tpSmtp.Controls.Add(this.txtFromEMail);
            this.tpSmtp.Controls.Add(this.lblSMTPServer);
            this.tpSmtp.Controls.Add(this.lblUserName);
            this.tpSmtp.Controls.Add(this.lblPassword);
            this.tpSmtp.Controls.Add(this.lblFromName);
            this.tpSmtp.Controls.Add(this.label3);
            this.tpSmtp.Controls.Add(this.lblFromEMail);
            this.tpSmtp.Controls.Add(this.tbTimeout);
            this.tpSmtp.Controls.Add(this.lblSMTPPort);
            this.tpSmtp.Controls.Add(this.lblTimeout);
            this.tpSmtp.Controls.Add(this.btnTestEMail);
            this.tpSmtp.Controls.Add(this.cbUseSSL);
            this.tpSmtp.Controls.Add(this.txtSMTPServer);
            this.tpSmtp.Controls.Add(this.lblSSL);
            this.tpSmtp.Controls.Add(this.txtUsername);
            this.tpSmtp.Controls.Add(this.cbUseAuth);
            this.tpSmtp.Controls.Add(this.txtPassword);
            this.tpSmtp.Controls.Add(this.label1);
            this.tpSmtp.Controls.Add(this.txtFromName);
            this.tpSmtp.Controls.Add(this.txtTestStatus);
            this.tpSmtp.Controls.Add(this.txtSMTPPort);
            resources.ApplyResources(this.tpSmtp, "tpSmtp");
            this.tpSmtp.Name = "tpSmtp";
            this.tpSmtp.UseVisualStyleBackColor = true;
            // 
            // tpOutlook365
            // 
            this.tpOutlook365.Controls.Add(this.btnOutlookAuthorization);
            this.tpOutlook365.Controls.Add(this.tbOutlookAuthorizationStatus);
            this.tpOutlook365.Controls.Add(this.tbOutlookFromEmail);
            this.tpOutlook365.Controls.Add(this.lblOutlookFromName);
            this.tpOutlook365.Controls.Add(this.lblOutlookFromEmail);
            this.tpOutlook365.Controls.Add(this.btnTestOutlookEmail);
            this.tpOutlook365.Controls.Add(this.tbOutlookFromName);
            this.tpOutlook365.Controls.Add(this.tbTestOutlookEmailStatus);
            resources.ApplyResources(this.tpOutlook365, "tpOutlook365");
            this.tpOutlook365.Name = "tpOutlook365";
            this.tpOutlook365.UseVisualStyleBackColor = true;
            // 
            // tbOutlookAuthorizationStatus
            // 
            resources.ApplyResources(this.tbOutlookAuthorizationStatus, "tbOutlookAuthorizationStatus");
            this.tbOutlookAuthorizationStatus.Name = "tbOutlookAuthorizationStatus";
            this.tbOutlookAuthorizationStatus.ReadOnly = true;
            this.tbOutlookAuthorizationStatus.TabStop = false;
            // 
            // tbOutlookFromEmail
            // 
            resources.ApplyResources(this.tbOutlookFromEmail, "tbOutlookFromEmail");
            this.tbOutlookFromEmail.Name = "tbOutlookFromEmail";
            // 
            // lblOutlookFromName
            // 
            this.lblOutlookFromName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblOutlookFromName, "lblOutlookFromName");
            this.lblOutlookFromName.Name = "lblOutlookFromName";
            // 
            // lblOutlookFromEmail
            // 
            this.lblOutlookFromEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblOutlookFromEmail, "lblOutlookFromEmail");
            this.lblOutlookFromEmail.Name = "lblOutlookFromEmail";
            // 
            // tbOutlookFromName
            // 
            resources.ApplyResources(this.tbOutlookFromName, "tbOutlookFromName");
            this.tbOutlookFromName.Name = "tbOutlookFromName";
            // 
            // tbTestOutlookEmailStatus
            // 
            resources.ApplyResources(this.tbTestOutlookEmailStatus, "tbTestOutlookEmailStatus");
            this.tbTestOutlookEmailStatus.Name = "tbTestOutlookEmailStatus";
            this.tbTestOutlookEmailStatus.ReadOnly = true;
            this.tbTestOutlookEmailStatus.TabStop = false;
            // 
            // tpGmail
            // 
            this.tpGmail.Controls.Add(this.btnGmailAuthorize);
            this.tpGmail.Controls.Add(this.tbGmailAuthorizationStatus);
            this.tpGmail.Controls.Add(this.tbGmailFromEmail);
            this.tpGmail.Controls.Add(this.label2);
            this.tpGmail.Controls.Add(this.label4);
            this.tpGmail.Controls.Add(this.btnTestGmail);
            this.tpGmail.Controls.Add(this.tbGmailFromName);
            this.tpGmail.Controls.Add(this.tbTestGmailStatus);
            resources.ApplyResources(this.tpGmail, "tpGmail");
            this.tpGmail.Name = "tpGmail";
            this.tpGmail.UseVisualStyleBackColor = true;
            // 
            // tbGmailAuthorizationStatus
            // 
            resources.ApplyResources(this.tbGmailAuthorizationStatus, "tbGmailAuthorizationStatus");
            this.tbGmailAuthorizationStatus.Name = "tbGmailAuthorizationStatus";
            this.tbGmailAuthorizationStatus.ReadOnly = true;
            this.tbGmailAuthorizationStatus.TabStop = false;
            // 
            // tbGmailFromEmail
            // 
            resources.ApplyResources(this.tbGmailFromEmail, "tbGmailFromEmail");
            this.tbGmailFromEmail.Name = "tbGmailFromEmail";
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // tbGmailFromName
            // 
            resources.ApplyResources(this.tbGmailFromName, "tbGmailFromName");
            this.tbGmailFromName.Name = "tbGmailFromName";
            // 
            // tbTestGmailStatus
            // 
            resources.ApplyResources(this.tbTestGmailStatus, "tbTestGmailStatus");
            this.tbTestGmailStatus.Name = "tbTestGmailStatus";
            this.tbTestGmailStatus.ReadOnly = true;
            this.tbTestGmailStatus.TabStop = false;
            // 
            // rbSmtp
            // 
            resources.ApplyResources(this.rbSmtp, "rbSmtp");
            this.rbSmtp.Checked = true;
            this.rbSmtp.Name = "rbSmtp";
            this.rbSmtp.TabStop = true;
            this.rbSmtp.UseVisualStyleBackColor = true;
            this.rbSmtp.CheckedChanged += new System.EventHandler(this.rbSmtp_CheckedChanged);
            // 
            // rbOutlook
            // 
            resources.ApplyResources(this.rbOutlook, "rbOutlook");
            this.rbOutlook.Name = "rbOutlook";
            this.rbOutlook.UseVisualStyleBackColor = true;
            this.rbOutlook.CheckedChanged += new System.EventHandler(this.rbOutlook_CheckedChanged);
            // 
            // rbGmail
            // 
            resources.ApplyResources(this.rbGmail, "rbGmail");
            this.rbGmail.Name = "rbGmail";
            this.rbGmail.UseVisualStyleBackColor = true;
            this.rbGmail.CheckedChanged += new System.EventHandler(this.rbGmail_CheckedChanged);
            // 
            // MUPEmailSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.rbGmail);
            this.Controls.Add(this.rbOutlook);
            this.Controls.Add(this.rbSmtp);
            this.Controls.Add(this.tbcEmails);
            this.Name = "MUPEmailSettingsForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Controls.SetChildIndex(this.tbcEmails, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.rbSmtp, 0);
            this.Controls.SetChildIndex(this.rbOutlook, 0);
            this.Controls.SetChildIndex(this.rbGmail, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.tbcEmails.ResumeLayout(false);
            this.tpSmtp.ResumeLayout(false);
            this.tpSmtp.PerformLayout();
            this.tpOutlook365.ResumeLayout(false);
            this.tpOutlook365.PerformLayout();
            this.tpGmail.ResumeLayout(false);
            this.tpGmail.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// This function is called when the form is shown to user. In this function, the data are initialized and display to the user.
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">Event arguments</param>
        protected override void OnForm_Load(object sender, EventArgs e)
        {
            // A missing settings object is replaced with a default one and stored back on
            // dbSettings, so the reads below have an object to work with.
            if (dbSettings.EmailSettings == null)
            {
                dbSettings.EmailSettings = new ConfigurationManager.MUP.EMailSettings();
            }

            // Checking a radio button raises its CheckedChanged handler. rbSmtp, however, is
            // already checked by the designer, so setting it again raises nothing. Removing all
            // three tabs and re-adding one makes each branch end with exactly the stored
            // provider's tab; for example, a stored Outlook365 leaves only tpOutlook365.
            if (dbSettings.EmailSettings.EmailProviderType.Equals(EmailProviderType.Gmail))
            {
                rbGmail.Checked = true;
                tbcEmails.TabPages.Remove(tpSmtp);
                tbcEmails.TabPages.Remove(tpOutlook365);
                tbcEmails.TabPages.Remove(tpGmail);
                tbcEmails.TabPages.Add(tpGmail);
            }
            else if (dbSettings.EmailSettings.EmailProviderType.Equals(EmailProviderType.Outlook365))
            {
                rbOutlook.Checked = true;
                tbcEmails.TabPages.Remove(tpSmtp);
                tbcEmails.TabPages.Remove(tpOutlook365);
                tbcEmails.TabPages.Remove(tpGmail);
                tbcEmails.TabPages.Add(tpOutlook365);
                
            }
            else
            {
                rbSmtp.Checked = true;
                tbcEmails.TabPages.Remove(tpSmtp);
                tbcEmails.TabPages.Remove(tpOutlook365);
                tbcEmails.TabPages.Remove(tpGmail);
                tbcEmails.TabPages.Add(tpSmtp);
                
            }

            // All three providers' controls are filled whichever provider is selected, so
            // switching radio buttons later shows the stored values of the newly chosen provider.
            txtSMTPServer.Text = dbSettings.EmailSettings.SmtpServer;
            txtSMTPPort.Text = dbSettings.EmailSettings.SmtpPort;
            txtUsername.Text = dbSettings.EmailSettings.EmailUsername;
            // Dec all password
            txtPassword.Text = dbSettings.EmailSettings.EmailPassword.getDecryptedText();
            txtFromName.Text = dbSettings.EmailSettings.SentFromName;
            txtFromEMail.Text = dbSettings.EmailSettings.SentFromEMail;
            cbUseAuth.Checked = dbSettings.EmailSettings.UseAuth;
            cbUseSSL.Checked = dbSettings.EmailSettings.UseSSL;
            // The integer timeout is shown as text. SaveFormData and the tests parse it back.
            tbTimeout.Text = dbSettings.EmailSettings.SmtpTimeout.ToString();

            tbGmailFromName.Text = dbSettings.EmailSettings.SentFromNameGmail;
            tbGmailFromEmail.Text = dbSettings.EmailSettings.SentFromEMailGmail;
            tbOutlookFromName.Text = dbSettings.EmailSettings.SentFromNameOutlook365;
            tbOutlookFromEmail.Text = dbSettings.EmailSettings.SentFromEMailOutlook365;
            

            // The base load runs only after every control has been filled, and the title is set
            // last.
            base.OnForm_Load( sender, e );
            SetFormTitle();
        }

        //!This function will save the form data
        protected override void SaveFormData()
        {
            // Copies every control into the public output fields, for all providers, before the
            // unselected providers are blanked below.
            SmtpServer = txtSMTPServer.Text;
            SmtpPort = txtSMTPPort.Text;
            EmailUsername = txtUsername.Text;
            EmailPassword = txtPassword.Text;
            SentFromName = txtFromName.Text;
            SentFromEMail = txtFromEMail.Text;
            UseSSL = cbUseSSL.Checked;
            UseAuth = cbUseAuth.Checked;
            // A timeout that does not parse leaves SmtpTimeout unchanged. For example, "30" stores
            // 30, while "abc" or an empty box keeps the previous value, 60 by default.
            int timeout;
            if (Int32.TryParse(tbTimeout.Text, out timeout))
                SmtpTimeout = timeout;

            SentFromNameGmail = tbGmailFromName.Text;
            SentFromEMailGmail = tbGmailFromEmail.Text;
            // The authorization status text is saved exactly as shown, for example "Authorization
            // successful!".
            AuthGmail = tbGmailAuthorizationStatus.Text;
            SentFromNameOutlook365 = tbOutlookFromName.Text;
            SentFromEMailOutlook365 = tbOutlookFromEmail.Text;
            AuthOutlook365 = tbOutlookAuthorizationStatus.Text;

            // Only the selected provider keeps its values, and the other two are cleared in both
            // the controls and the fields. For example, choosing Gmail empties the SMTP and
            // Office365 settings.
            if(rbGmail.Checked)
            {
                EmailProviderType = EmailProviderType.Gmail;
                clearSMTPSettings();
                clearOutlookSettings();
            }
            else if (rbOutlook.Checked)
            {
                EmailProviderType = EmailProviderType.Outlook365;
                clearSMTPSettings();
                clearGmailSettings();
            }
            else
            {
                EmailProviderType = EmailProviderType.SMTP;
                clearGmailSettings();
                clearOutlookSettings();
            }
        }

        /// <summary>
        /// Blanks the three Office365 controls and their three output fields. SaveFormData calls it
        /// when another provider is chosen.
        /// </summary>
        private void clearOutlookSettings()
        {
            tbOutlookFromName.Text = "";
            tbOutlookFromEmail.Text = "";
            tbOutlookAuthorizationStatus.Text = "";

            SentFromNameOutlook365 = "";
            SentFromEMailOutlook365 = "";
            AuthOutlook365 = "";
        }

        /// <summary>
        /// Blanks the three Gmail controls and their three output fields. SaveFormData calls it
        /// when another provider is chosen.
        /// </summary>
        private void clearGmailSettings()
        {
            tbGmailFromName.Text = "";
            tbGmailFromEmail.Text = "";
            tbGmailAuthorizationStatus.Text = "";

            SentFromNameGmail = "";
            SentFromEMailGmail = "";
            AuthGmail = "";
        }
        /// <summary>
        /// Resets the SMTP controls to empty text, unchecked boxes, a 60-second timeout and port
        /// 25, and empties the two SMTP sender fields.
        /// </summary>
        private void clearSMTPSettings()
        {
            txtSMTPServer.Text = "";
            txtFromName.Text = "";
            txtPassword.Text = "";
            txtFromEMail.Text = "";
            txtUsername.Text = "";
            cbUseAuth.Checked = false;
            cbUseSSL.Checked = false;
            tbTimeout.Text = "60";
            txtSMTPPort.Text = "25";

            SentFromName = "";
            SentFromEMail = "";
        }

        //!This function is used to update the command "OK". It will probably enable the button if some requirements are full filled.
        /*!
          \param cmd The command object that is being update.
         */
        protected override void UpdateCommandOK(Command cmd)
        {
            // OK is enabled only when the form has changes and a test has succeeded since the last
            // test click reset the flag. The test handlers set IsFormDirty themselves, so after a
            // test this comes down to whether the test passed. The cmd argument is not read, which
            // is why the handlers pass null.
            btnOKNext.Enabled = IsFormDirty && m_isTestMessageSent;
        }

        //!This function will check is the email settings data are valid.
        private bool IsEmailSettingsDataValid()
        {
            bool  dataValid = false;

            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(
                FormValidator.HasTextValidator);
            FormValidator.ControlValidator ipaddrValidator = new FormValidator.ControlValidator(
                FormValidator.IsNumericValidator);
            FormValidator.ControlValidator dataValidator = new FormValidator.ControlValidator(
                FormValidator.IsDataValid);

            // The address and port checks are computed here and stored in the controls' Tag, and
            // those controls are then passed to dataValidator below. For example, a port of "25"
            // gives true, while "" or "2a" gives false.
            txtFromEMail.Tag = IsEmailAddressDataValid(txtFromEMail.Text);
            txtSMTPPort.Tag = IsPortDataValid();


            // The single & evaluates every FieldIsValid call even after one fails, so each invalid
            // field gets its own error-provider mark in one pass; && would stop at the first
            // failure. Server, user name, password and sender name need only text.
            dataValid = (FormValidator.FieldIsValid(epDialogErrorProvider, txtSMTPServer, WinUIUtils.getResourceString("emailsettings.validation.smtp"), 
                    hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, txtUsername, WinUIUtils.getResourceString("emailsettings.validation.username"), 
                    hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, txtPassword, WinUIUtils.getResourceString("emailsettings.validation.password"), 
                    hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, txtFromName, WinUIUtils.getResourceString("emailsettings.validation.fromname"), 
                    hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, txtSMTPPort, WinUIUtils.getResourceString("msg.proxy.port.data.invalid"), 
                    dataValidator)  &
                    FormValidator.FieldIsValid(epDialogErrorProvider, txtFromEMail, WinUIUtils.getResourceString("warn.emailaddress.notvalid"), 
                    dataValidator));  
         
            return dataValid;
        }

        //!This function will check is the email settings data are valid.
        private bool IsGmailSettingsDataValid()
        {
            bool dataValid;

            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(
                FormValidator.HasTextValidator);
            FormValidator.ControlValidator dataValidator = new FormValidator.ControlValidator(
                FormValidator.IsDataValid);

            // Gmail needs only a sender address and a non-empty authorization status. The SMTP
            // controls are not checked here.
            tbGmailFromEmail.Tag = IsEmailAddressDataValid(tbGmailFromEmail.Text);


            // All three checks run (non-short-circuit &): the address has text, the status box has
            // text, and the address format is valid. The status box is read-only, so only the
            // authorization handler fills it.
            dataValid = (FormValidator.FieldIsValid(epDialogErrorProvider, tbGmailFromEmail, WinUIUtils.getResourceString("emailsettings.validation.smtp"),
                    hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, tbGmailAuthorizationStatus, "You must authorize first!",
                    hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, tbGmailFromEmail, WinUIUtils.getResourceString("warn.emailaddress.notvalid"),
                    dataValidator));

            return dataValid;
        }

        //!This function will check is the email settings data are valid.
        private bool IsOutlookSettingsDataValid()
        {
            bool dataValid;

            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(
                FormValidator.HasTextValidator);
            FormValidator.ControlValidator dataValidator = new FormValidator.ControlValidator(
                FormValidator.IsDataValid);

            // Same rules as the Gmail check, applied to the Office365 sender address and its
            // authorization status box.
            tbOutlookFromEmail.Tag = IsEmailAddressDataValid(tbOutlookFromEmail.Text);


            dataValid = (FormValidator.FieldIsValid(epDialogErrorProvider, tbOutlookFromEmail, WinUIUtils.getResourceString("emailsettings.validation.smtp"),
                    hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, tbOutlookAuthorizationStatus, "You must authorize first!",
                    hasTextValidator) &
                    FormValidator.FieldIsValid(epDialogErrorProvider, tbOutlookFromEmail, WinUIUtils.getResourceString("warn.emailaddress.notvalid"),
                    dataValidator));

            return dataValid;
        }

        private bool IsEmailAddressDataValid (string email)
        {
            // Delegates the address format check to GlobalUtils. The validators above store the
            // result in a control's Tag.
            return GlobalUtils.IsEmailAddress(email);
        }

        private bool IsPortDataValid ()
        {
            // An empty port fails first, then any text that GlobalUtils.isNumeric rejects. For
            // example, "587" passes and "smtp" fails.
            if (txtSMTPPort.Text.Equals(""))
                return false;
            if(!GlobalUtils.isNumeric(txtSMTPPort.Text))
                return false;
            return true;
        }

        //!This function is called after the user pressed the "Test" button for emails.
        /*!
            \param sender The object that raised the event.
            \param e Arguments of the event.
         */
        private void OnTestEmail_Click (object sender, EventArgs e)
        {
            // The button is disabled and the status cleared while the test runs. Resetting
            // m_isTestMessageSent forces IsEmailSettingsValid to contact the server instead of
            // reusing an earlier success.
            this.Cursor = Cursors.WaitCursor;
            btnTestEMail.Enabled = false;
            txtTestStatus.Text = "";
            m_isTestMessageSent = false;
            try
            {
                if (IsEmailSettingsValid())
                {
                    txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.succesful");
                }
                else
                {
                    txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.unsuccessful");
                }
            }

            finally
            {
                // The finally block runs even when the test throws. It re-enables the button,
                // marks the form dirty and refreshes OK, so OK ends up enabled exactly when this
                // test succeeded.
                btnTestEMail.Enabled = true;

                IsFormDirty = true;
                UpdateCommandOK(null);
                this.Cursor = Cursors.Default;
            }
        }

        //!This function is used to test the email server.
        private bool IsEmailSettingsValid()
        {
            // Returns false without contacting the server when field validation fails or the
            // timeout is not an integer; for example, a timeout of "1.5" fails the TryParse.
            bool ret = false;
            log.Info("Testing email settings");
            
            int timeout;
            if (IsEmailSettingsDataValid() && Int32.TryParse(tbTimeout.Text, out timeout))
            {
                // The settings come from the live control values, not the saved fields, so the
                // test covers what the user sees now. The current provider type and Token are
                // passed in as well.
                ConfigurationManager.MUP.EMailSettings mupOtherEmailSettings = new ConfigurationManager.MUP.EMailSettings(
                     txtSMTPServer.Text, txtSMTPPort.Text, txtUsername.Text, 
                     txtPassword.Text, txtFromName.Text, 
                     txtFromEMail.Text, timeout, cbUseAuth.Checked,
                     cbUseSSL.Checked, "", "", "", 
                     "", false, "", "", "", "",
                     tbGmailFromName.Text, tbGmailFromEmail.Text, tbGmailAuthorizationStatus.Text, 
                     tbOutlookFromName.Text, tbOutlookFromEmail.Text, tbOutlookAuthorizationStatus.Text,
                     EmailProviderType, Token);

                try
                {
                    PELTERIAMailManager pelteriaMailManager = new PELTERIAMailManager();
                    // When a test has already succeeded, no message is sent again and success is
                    // reported. The click handlers clear the flag first, so their tests always
                    // send.
                    if (!m_isTestMessageSent)
                    {
                        // Any exception thrown while sending is treated as a failure by the catch
                        // below. Reaching the next line means the send completed.
                        pelteriaMailManager.TestMailServer(mupOtherEmailSettings);
                        ret = true;
                        m_isTestMessageSent = true;
                    }
                    else
                    {
                        ret = true;
                        m_isTestMessageSent = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged, written to the status box and shown in a warning box.
                    // It also clears the flag, so OK stays disabled.
                    log.Error(ex.Message, ex);
                    txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.unsuccessful");
                    GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
                    m_isTestMessageSent = false;
                }
            }

            log.Info("/Testing email settings");
            return ret;
        }

        private bool IsGmailEmailSettingsValid()
        {
            bool ret = false;
            log.Info("Testing gmail settings");

            int timeout;
            // Unlike the SMTP test, a timeout that does not parse does not block this test; the
            // SmtpTimeout field, 60 unless saved otherwise, is used instead.
            if (IsGmailSettingsDataValid())
            {
                ConfigurationManager.MUP.EMailSettings mupOtherEmailSettings = new ConfigurationManager.MUP.EMailSettings(
                     txtSMTPServer.Text, txtSMTPPort.Text, txtUsername.Text,
                     txtPassword.Text, txtFromName.Text,
                     txtFromEMail.Text, Int32.TryParse(tbTimeout.Text, out timeout) ? timeout : SmtpTimeout, cbUseAuth.Checked,
                     cbUseSSL.Checked, "", "", "",
                     "", false, "", "", "", "",
                     tbGmailFromName.Text, tbGmailFromEmail.Text, tbGmailAuthorizationStatus.Text,
                     tbOutlookFromName.Text, tbOutlookFromEmail.Text, tbOutlookAuthorizationStatus.Text,
                     EmailProviderType, Token);

                try
                {
                    PELTERIAMailManager pelteriaMailManager = new PELTERIAMailManager();
                    if (!m_isTestMessageSent)
                    {
                        // Uses the Gmail-specific test with the settings built above, including
                        // the OAuth Token. An exception goes to the catch, which reports failure.
                        pelteriaMailManager.TestGmailMailServer(mupOtherEmailSettings);
                        ret = true;
                        m_isTestMessageSent = true;
                    }
                    else
                    {
                        ret = true;
                        m_isTestMessageSent = true;
                    }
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
            return ret;
        }

        private bool IsOutlookEmailSettingsValid()
        {
            bool ret = false;
            log.Info("Testing outlook settings");

            int timeout;
            // Same flow as the Gmail test, but gated by the Office365 field checks. An unparsable
            // timeout again falls back to SmtpTimeout.
            if (IsOutlookSettingsDataValid())
            {
                ConfigurationManager.MUP.EMailSettings mupOtherEmailSettings = new ConfigurationManager.MUP.EMailSettings(
                     txtSMTPServer.Text, txtSMTPPort.Text, txtUsername.Text,
                     txtPassword.Text, txtFromName.Text,
                     txtFromEMail.Text, Int32.TryParse(tbTimeout.Text, out timeout) ? timeout : SmtpTimeout, cbUseAuth.Checked,
                     cbUseSSL.Checked, "", "", "",
                     "", false, "", "", "", "",
                     tbGmailFromName.Text, tbGmailFromEmail.Text, tbGmailAuthorizationStatus.Text,
                     tbOutlookFromName.Text, tbOutlookFromEmail.Text, tbOutlookAuthorizationStatus.Text,
                     EmailProviderType, Token);

                try
                {
                    PELTERIAMailManager pelteriaMailManager = new PELTERIAMailManager();
                    if (!m_isTestMessageSent)
                    {
                        // Uses the Office365-specific test with the Token. Any exception is
                        // reported as a failure by the catch below.
                        pelteriaMailManager.TestOutlookMailServer(mupOtherEmailSettings);
                        ret = true;
                        m_isTestMessageSent = true;
                    }
                    else
                    {
                        ret = true;
                        m_isTestMessageSent = true;
                    }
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
            return ret;
        }

        /// <summary>
        /// This function is called to validate the form data before a user can closed a form.
        /// </summary>
        /// <returns>Return true if the form data are valid. Otherwise, false.</returns>
        protected override bool ValidateFormData ()
        {
            // A test that has already succeeded lets the dialog close without sending again.
            // Otherwise the SMTP test in IsEmailSettingsValid runs, whichever provider is
            // selected.
            if (m_isTestMessageSent)
                return true;
            
            if (IsEmailSettingsValid())
                return true;
            
            return false;
        }

        //!This function will initialise the commandmanager
        protected override void InitializeCommandManager()
        {
            // Four commands are registered, but only TestEmailSettings and OK are attached to
            // buttons below. OK has no execute handler and uses UpdateCommandOK only to set its
            // enabled state.
            CommandManager.Commands.Add(new Command("TestEmailSettings", 
                new Command.ExecuteHandler(this.OnCommandTestEmail),
                null ));
            CommandManager.Commands.Add(new Command("AddDailyEmail", 
                new Command.ExecuteHandler(this.OnCommandAddStatusEmail), 
                new Command.UpdateHandler(this.UpdateCommandAddStatusEmail)));
            CommandManager.Commands.Add(new Command("RemoveDailyEmail",
                new Command.ExecuteHandler(this.OnCommandRemoveStatusEmail),
                new Command.UpdateHandler(this.UpdateCommandRemoveStatusEmail)));
            CommandManager.Commands.Add(new Command("OK", 
                null,
                new Command.UpdateHandler(this.UpdateCommandOK)));

            CommandManager.Commands["TestEmailSettings"].CommandInstances.Add(
                new object[] {this.btnTestEMail});
            CommandManager.Commands["OK"].CommandInstances.Add(
                new object[] {this.btnOKNext});


        }

        private void OnCommandAddStatusEmail (Command cmd)
        {
            // The add dialog marks this form dirty only when it returns OK. It is disposed after
            // either result.
            MUPAddEmailForm form = new MUPAddEmailForm();

              if (form.ShowDialog(this) == DialogResult.OK)
              {
                  IsFormDirty = true;
           }
            form.Dispose();
        }

        private void OnCommandRemoveStatusEmail (Command cmd)
        {

        }

        //!This function is called after the user pressed the "Test" button for emails.
        /*!
            \param cmd The command that is sent to the parent.
         */
        private void OnCommandTestEmail (Command cmd)
        {
            // Same flow as OnTestEmail_Click, except that m_isTestMessageSent is not reset, so
            // after an earlier success IsEmailSettingsValid reports success without sending.
            this.Cursor = Cursors.WaitCursor;
            btnTestEMail.Enabled = false;
            txtTestStatus.Text = "";
            try
            {
                if (IsEmailSettingsValid())
                    txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.succesful");
                else
                    txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.unsuccessful");

            }

            finally
            {
                btnTestEMail.Enabled = true;


                IsFormDirty = true;
                UpdateCommandOK(null);
                this.Cursor = Cursors.Default;
            }
        }

        //!This function is used to update the command "SendStatusAlerts".
        private void UpdateCommandSendStatusAlert (Command cmd)
        {
        }

        private void UpdateCommandAddStatusEmail (Command cmd)
        {
        }

        private void UpdateCommandRemoveStatusEmail (Command cmd)
        {
        }

        private void rbOutlook_CheckedChanged(object sender, EventArgs e)
        {
            // The handler runs on both checking and unchecking, and only the newly checked button
            // acts. Unchecking the other buttons raises their handlers, which do nothing because
            // those buttons are no longer checked. The Contains check keeps the tab from being
            // added twice.
            if(rbOutlook.Checked)
            {
                rbSmtp.Checked = false;
                rbGmail.Checked = false;
                EmailProviderType = EmailProviderType.Outlook365;
                tbcEmails.TabPages.Remove(tpGmail);
                tbcEmails.TabPages.Remove(tpSmtp);
                if (!tbcEmails.Contains(tpOutlook365))
                    tbcEmails.TabPages.Add(tpOutlook365);
            }
        }

        private void rbGmail_CheckedChanged(object sender, EventArgs e)
        {
            // Selecting Gmail leaves only tpGmail in the tab control and sets the provider type.
            // The Contains check keeps the tab from being added twice.
            if (rbGmail.Checked)
            {
                rbSmtp.Checked = false;
                rbOutlook.Checked = false;
                EmailProviderType = EmailProviderType.Gmail;
                tbcEmails.TabPages.Remove(tpSmtp);
                tbcEmails.TabPages.Remove(tpOutlook365);
                if (!tbcEmails.Contains(tpGmail))
                    tbcEmails.TabPages.Add(tpGmail);
            }
        }

        private void rbSmtp_CheckedChanged(object sender, EventArgs e)
        {
            // Selecting SMTP leaves only tpSmtp in the tab control and sets the provider type. The
            // Contains check keeps the tab from being added twice.
            if (rbSmtp.Checked)
            {
                rbOutlook.Checked = false;
                rbGmail.Checked = false;
                EmailProviderType = EmailProviderType.SMTP;
                tbcEmails.TabPages.Remove(tpGmail);
                tbcEmails.TabPages.Remove(tpOutlook365);
                if (!tbcEmails.Contains(tpSmtp))
                    tbcEmails.TabPages.Add(tpSmtp);
            }
        }

        private void DisplayProgressForm()
        {
            // Shows a progress window with a fixed label before authorization starts.
            // CloseProgressForm closes it from the completion handler.
            string labelText = "Authorize email. Please wait...";
            string title = "Field Sync Suite";
            string imageLocation = "";
            ProgressForm.DisplayProgressForm(title, LayoutType.OneLabel, labelText, true, imageLocation);
        }

        private void CloseProgressForm(KQC.OAuth.OAuthFramework fwk)
        {
            // Closes the progress window and passes the framework of the request that finished.
            ProgressForm.CloseForm(fwk);
        }

        private void btnGmailAuthorize_Click(object sender, EventArgs e)
        {
            // A new framework is created on each click and stored in fwk, where the completion
            // handler finds it to close the progress window.
            fwk = new KQC.OAuth.OAuthFramework();
            fwk.OnOAuthCompleted += Fwk_OnOAuthCompleted;
            DisplayProgressForm();
            try
            {
                fwk.StartOAuth(KQC.OAuth.Enums.OAuthType.Gmail);
            }
            catch (Exception ex)
            {
                // A failure to start the authorization is only logged.
                log.Error(ex.Message, ex);
            }
        }

        private void Fwk_OnOAuthCompleted(object sender, OAuthCompletedEventArgs e)
        {
            // One handler serves both Gmail and Office365 requests, so it writes the result to
            // both authorization status boxes. The field validators only require that text to be
            // non-empty.
            if (e.IsError)
            {
                tbGmailAuthorizationStatus.Text = "Authorization failed!";
                tbOutlookAuthorizationStatus.Text = "Authorization failed!";
                CloseProgressForm(fwk);
            }
            else
            {
                
                var info = e.OAuthTokens;
                tbGmailAuthorizationStatus.Text = "Authorization successful!";
                tbOutlookAuthorizationStatus.Text = "Authorization successful!";

                // The access and refresh tokens are wrapped in Shared.Password objects and stored,
                // with their expiry, in a new Token. Every later test passes that Token to the
                // mail manager.
                Token = new ConfigurationManager.MUP.Token();
                Token.AccessToken = new Shared.Password(info.AccessToken);
                Token.RefreshToken = new Shared.Password(info.RefreshToken);
                Token.ExpiryTime = info.ExpiryTime.DateTime;

                // Marks the form as changed, so a new token counts as an edit.
                IsFormDirty = true;
                log.Debug("");

                CloseProgressForm(fwk);
            }
        }

        private void btnOutlookAuthorization_Click(object sender, EventArgs e)
        {
            // Same flow as the Gmail button, using the Outlook authorization type and the same
            // completion handler.
            fwk = new KQC.OAuth.OAuthFramework();
            fwk.OnOAuthCompleted += Fwk_OnOAuthCompleted;
            DisplayProgressForm();
            try
            {
                fwk.StartOAuth(KQC.OAuth.Enums.OAuthType.Outlook);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void btnTestOutlookEmail_Click(object sender, EventArgs e)
        {
            // Resetting m_isTestMessageSent makes IsOutlookEmailSettingsValid send a real test
            // message instead of reusing an earlier success.
            this.Cursor = Cursors.WaitCursor;
            btnTestOutlookEmail.Enabled = false;
            tbTestOutlookEmailStatus.Text = "";
            m_isTestMessageSent = false;
            try
            {
                if (IsOutlookEmailSettingsValid())
                {
                    tbTestOutlookEmailStatus.Text = "Office365 test was successful!";
                }
                else
                {
                    tbTestOutlookEmailStatus.Text = "Office365 test failed!";
                }
            }

            finally
            {
                // The finally block re-enables the button, marks the form dirty and refreshes OK,
                // even when the test throws.
                btnTestOutlookEmail.Enabled = true;

                IsFormDirty = true;
                UpdateCommandOK(null);
                this.Cursor = Cursors.Default;
            }
        }

        private void btnTestGmail_Click(object sender, EventArgs e)
        {
            // Resetting m_isTestMessageSent makes IsGmailEmailSettingsValid send a real test
            // message instead of reusing an earlier success.
            this.Cursor = Cursors.WaitCursor;
            btnTestGmail.Enabled = false;
            tbTestGmailStatus.Text = "";
            m_isTestMessageSent = false;
            try
            {
                if (IsGmailEmailSettingsValid())
                {
                    tbTestGmailStatus.Text = "Gmail test was successful!";
                }
                else
                {
                    tbTestGmailStatus.Text = "Gmail test failed!";
                }
            }

            finally
            {
                // The finally block re-enables the button, marks the form dirty and refreshes OK,
                // even when the test throws.
                btnTestGmail.Enabled = true;

                IsFormDirty = true;
                UpdateCommandOK(null);
                this.Cursor = Cursors.Default;
            }
        }

        private void btnOKNext_Click(object sender, EventArgs e)
        {
            // This handler only shows a notice about how long refresh tokens last. It changes no
            // settings and no state of the form.
            GlobalUtils.Message("Refresh token for authorizing with Office365 is valid for 90 days. For Gmail is valid 6 months. \n\n" +
                "After that period, if you use Outlook365 or Gmail you will have to open this form and authenticate again to get the fresh tokens and continue receiving your alerts.");
        }
    }
}
