namespace MelneBex.PELTERIA.WinUI.Forms
{
    public partial class UserWizardForm : MelneBex.PELTERIA.WinUI.BaseForms.BaseWizardForm
    {
        private bool IsChangedDBAdminLogin = false;
        private string errorMessageLoadDBCache = "";

        // Holds the value of the selected group for the new contacts from a previous sync
        private PELTERIA.DomainModel.PELTERIAGroup m_selectedNewContactGroup;

        // Indicates whether the form should hide all login panels.
        // It should do this if all login panels are hidden when the user enters the wizard.
        // It runs through the logic to control what is shown/hidden when it gets to the end,  
        // which is also when it activates this flag to indicate things can be unhidden
        private bool m_isFormInitialized = false;

        // Contains the last error message given when trying to validate the PELTERIA login
        private string m_pelteriaConnectionErrorMessage = "";

        // Contains the last error message given when trying to validate the account login
        private string m_dbConnectionErrorMessage = "";

        // Sync Summary after syncing
        private PELTERIA.Shared.SyncSummary m_syncSummaryDTO;

        // Flags to indicate whether the values have overriden by profile settings
        private bool m_isOverrideByProfile = false;

        // CRM account type name
        private PELTERIA.Shared.AccountTypeName m_accountTypeName = PELTERIA.Shared.AccountTypeName.ACT;

        #region Properties

        private bool m_isOneWaySyncChanged = false;
        private bool m_isAllowExportChanged = false;
        private bool m_isAllowImportChanged = false;
        private bool m_isAllowCalendarExportChanged = false;
        private bool m_isAllowCalendarImportChanged = false;
        private bool m_isAllowSendAllDataChanged = false;

        private bool m_OneWaySync = false;
        private bool m_AllowExport = true;
        private bool m_AllowImport = true;
        private bool m_AllowCalendarExport = true;
        private bool m_AllowCalendarImport = true;
        private bool m_AllowSendAllData = true;
        private bool m_securityPurchased = false;

        // The flag specifies whether the login information for this user exists in both German and PELTERIA server
        private bool m_isUserExistInBothServers = false;

        // The flag specifies whether the login information for this user exists in PELTERIA server
        // It should be set to true unless the user exists in German server only 
        private bool m_isUserExistInPELTERIAServer = true;

        // The flag specifies whether the login information for this user exists in German server. 
        // It should be set to true unless the user exists in PELTERIA server only, then it should be set to false.
        private bool m_isUserExistInGermanServer = true;

        // Indicates whether this is the first user belonging to the pelteriaString
        private bool m_isFirstUser = false;

        // Allow Sync Products
        private bool m_isSyncProductsChanged = false;
        private bool m_syncProducts = true;
        
        PELTERIA.Shared.PELTERIAPlusType m_pelteriaPlusType = PELTERIA.Shared.PELTERIAPlusType.None;

        PELTERIA.Shared.SubscriptionType m_subscriptionType = PELTERIA.Shared.SubscriptionType.None;
        
        // For daily alerts
        private bool m_enableDailyAlerts = false;
        private PELTERIA.DomainModel.EmailDailyAlerts m_dailyAlerts = null;
        private PELTERIA.ConfigurationManager.MUP.EMailSettings m_emailSettings = null;

        private bool m_isBrowseUser = false;
        #endregion

#if USERWIZARD_DESIGNER_COPY
        private System.ComponentModel.IContainer components = null;
#endif

        public UserWizardForm()
        {
            InitializeComponent();
        }

#if USERWIZARD_DESIGNER_COPY // components, Dispose and the control fields repeat UserWizardForm.Designer.cs
        #region Dispose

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

        #endregion

        #region Windows Form Designer generated code

        private System.Windows.Forms.Panel pnlAddDatabase;
        private System.Windows.Forms.Panel pnlPELTERIAAccount;
        private System.Windows.Forms.Panel pnlContacts;
        private System.Windows.Forms.Panel pnlActivities;
        private System.Windows.Forms.Panel pnlNotesHistory;
        private System.Windows.Forms.Panel pnlOpportunities;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox tbPELTERIAUserName;
        private System.Windows.Forms.TextBox tbPELTERIAPassword;
        private System.Windows.Forms.LinkLabel llblRegister;
        private System.Windows.Forms.ComboBox cmbProfile;
        private System.Windows.Forms.Button btnCreateProfile;
        private System.Windows.Forms.Label lblSelectProfile;
        private System.Windows.Forms.Label lblDBUserName;
        private System.Windows.Forms.Label lblDBPassword;
        private System.Windows.Forms.TextBox tbDBUserName;
        private System.Windows.Forms.TextBox tbDBPassword;
        private System.Windows.Forms.Panel pnlDBAccount;
        private System.Windows.Forms.Label lblNewContactsGroup;
        private System.Windows.Forms.GroupBox gbContacts;
        private System.Windows.Forms.TextBox tbGroupForNewContacts;
        private System.Windows.Forms.LinkLabel llblChangeGroup;
        private System.Windows.Forms.RadioButton rbSyncContactsInGroups;
        private System.Windows.Forms.RadioButton rbSyncAllContacts;
        private System.Windows.Forms.CheckBox cbPrivateContacts;
        private System.Windows.Forms.CheckBox cbSyncActivities;
        private System.Windows.Forms.CheckBox cbSyncNH;
        private MelneBex.ControlLib.TriStateTreeView tstvGroups;
        private System.Windows.Forms.Label lblScheduled;
        private System.Windows.Forms.Button btnAdvanced;
        private System.Windows.Forms.ComboBox cmbEnding;
        private System.Windows.Forms.ComboBox cmbStarting;
        private System.Windows.Forms.ComboBox cmbScheduled;
        private System.Windows.Forms.Label lblEnding;
        private System.Windows.Forms.Label lblStarting;
        private System.Windows.Forms.Label lblActivityTypes;
        private System.Windows.Forms.Label lblSyncActivities;
        private System.Windows.Forms.ComboBox cmbNumberHToSync;
        private System.Windows.Forms.Label lblNHTypesToSync;
        private System.Windows.Forms.Label lblNHNumberToSync;
        private System.Windows.Forms.Label lblSyncNH;
        private System.Windows.Forms.CheckedListBox clbActivities;
        private System.Windows.Forms.CheckedListBox clbNHistories;
        private System.Windows.Forms.CheckBox cbUseProfile;
        private System.Windows.Forms.CheckBox cbSecondaryContacts;
        private System.Windows.Forms.Button btnTestPelteriaLogin;
        private System.Windows.Forms.PictureBox pbTestPelteriaLogin;
        private System.Windows.Forms.PictureBox pbTestActLogin;
        private System.Windows.Forms.Button btnTestActLogin;
        private System.Windows.Forms.CheckBox cbSyncClearedActivities;
        private System.Windows.Forms.Button btnAddDatabase;
        private System.Windows.Forms.TextBox tbAdminPassword;
        private System.Windows.Forms.Label lblAdminPassword;
        private System.Windows.Forms.TextBox tbDBAdmin;
        private System.Windows.Forms.Label lblDBAdmin;
        private System.Windows.Forms.TextBox tbDatabase;
        private System.Windows.Forms.Label lblActDbName;
        private System.Windows.Forms.Label lblDBName;
        private System.Windows.Forms.ListBox lbActDatabases;
        private System.Windows.Forms.LinkLabel llblRetrievePassword;
        private System.Windows.Forms.ListBox lbUsers;
        private System.Windows.Forms.Label lblUsers;
        private System.Windows.Forms.Button btnProxy;
        private System.Windows.Forms.RadioButton rbCustom;
        private System.Windows.Forms.RadioButton rbDefault;
        private System.Windows.Forms.Panel pnlFieldMapping;
        private System.Windows.Forms.Panel pnlOppFieldMapping;
        private System.Windows.Forms.LinkLabel llblChangeFieldMap;
        private System.Windows.Forms.GroupBox gbFieldMappingSummary;
        private System.Windows.Forms.TextBox tbFieldMap;
        private System.Windows.Forms.Button btnAdvancedCalendar;
        private System.Windows.Forms.Label lblMaxContactsNumber;
        private System.Windows.Forms.Label lblCustom;
        private System.Windows.Forms.Label lblDefault;
        private System.Windows.Forms.ListBox lbMappedFields;
        private System.Windows.Forms.Label lblMappedFields;
        private System.Windows.Forms.Button btnAdvancedMobile;
        private System.Windows.Forms.LinkLabel llblAdminInfoHelp;
        private System.Windows.Forms.TextBox tbOtherServerUrl;
        private System.Windows.Forms.Label lblOtherServerUrl;
        private System.Windows.Forms.ComboBox cmbSelectServer;
        private System.Windows.Forms.Label lblSelectServer;
        private System.Windows.Forms.CheckBox cbUseEncryption;
        private System.Windows.Forms.CheckBox cbDeleteFromAct;
        private System.Windows.Forms.CheckBox cbSelectAll;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.CheckedListBox clbOppsStatus;
        private System.Windows.Forms.Label lblProcess;
        private System.Windows.Forms.Label lblFilterOpps;
        private System.Windows.Forms.CheckBox cbSyncOpportunities;
        private System.Windows.Forms.GroupBox gbOppFieldMappingSummary;
        private System.Windows.Forms.LinkLabel llblChangeOppFieldMapping;
        private System.Windows.Forms.TextBox tbOppMappedFields;
        private System.Windows.Forms.ListBox lbOppMappedFields;
        private System.Windows.Forms.Label lblOppFieldMapping;
        private System.Windows.Forms.Button btnAdvancedOpportunity;

        private System.Windows.Forms.CheckBox cbSelectAllProcesses;
        private System.Windows.Forms.CheckedListBox clbProcesses;
        private System.Windows.Forms.ComboBox cmbNumberNToSync;
        private System.Windows.Forms.Label lblMostRecentNotes;
        private System.Windows.Forms.LinkLabel llblSearchGroups;
        private System.Windows.Forms.CheckBox cbQSales;
        private System.Windows.Forms.CheckBox cbEnableDailyAlerts;
        private System.Windows.Forms.LinkLabel llDailyAlerts;
        #endregion
#endif
    }
}
