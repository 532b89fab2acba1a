/*
 * MainForm is the main window. It is built around a MainController passed in by the caller, and
 * this part holds the form's state fields, its construction and its disposal. The constructor
 * builds the designer controls, the command manager and a theme listener. It then subscribes to
 * the controller's configuration and connection events and gives the controller two callbacks for
 * sync progress and completion. Dispose releases the designer components and the controller
 * together, so the form's lifetime bounds the controller's.
 */
using System.Data;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime;
using System.ServiceProcess;
using Microsoft.Win32;

using KQC.OAuth;

using Steepvalley.Windows.Forms.ThemedControls;
using Steepvalley.Windows.Forms.Providers;

using MelneBex.Logging;

using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.Shared;
using MelneBex.CommandManagement;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	#region Class MainForm
	
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public partial class MainForm : BaseForm
	{
		#region Member variables

		/// <summary>
		/// Kept in fields so the same delegate instances that are given to the controller's action
		/// manager stay referenced for as long as the form lives.
		/// </summary>
		private DelegateUpdateSyncStatus m_delegateUpdateSyncStatus;
		private DelegateUpdateSyncFinished m_delegateUpdateSyncFinished;


		/// <summary>
		/// CurrencyManager for the user accounts binding. It is not assigned in this part, so it
		/// stays null until other code sets it.
		/// </summary>
		private CurrencyManager m_dataTableCurrencyManager;
		/// <summary>
		/// Starts true and m_isReloadGrid starts true, while m_hasFormBeenOpened starts false, so
		/// code reading them before any change sees a first, not-yet-opened run that wants the grid
		/// loaded.
		/// </summary>
		private bool m_isFirstTimeRun = true;
		private bool m_isReloadGrid = true;
		private bool m_hasFormBeenOpened = false;


		/// <summary>
		/// Initialized to an empty PELTERIAUser rather than null, so reads before any row is
		/// selected get a blank user instead of a null reference.
		/// </summary>
		private PELTERIAUser m_selectedPELTERIAUser = new PELTERIAUser();

		/// <summary>
		/// Set once in the constructor and disposed in Dispose, so the form owns the controller it
		/// receives.
		/// </summary>
		private MainController m_mainController;

		private CommandManager m_cmdMgr;
		private DataTable m_userAccountsTable;
		/// <summary>
		/// Created non-signaled, so any thread waiting on it blocks until Set is called.
		/// </summary>
		private readonly ManualResetEvent _resetEvent = new ManualResetEvent(false);

		public ThemeListener themeListener;

		private SyncSummary m_syncSummaryDTO;

		/// <summary>
		/// Not assigned in this part, so it is null until other code sets it.
		/// </summary>
		private ConfigurationMgr m_profileConfigMgr;
        /// <summary>
        /// Starts at zero, and hitRow and hitColumn default to zero as well, so they point at the
        /// first cell until updated.
        /// </summary>
        private int rowIndex = 0;

		private int hitRow;
		private int hitColumn;
		private ToolTip dataGridToolTip;
		private MainMenu mainMenu;
		private MenuItem mnuFile;
		private MenuItem mnuLoad;
		private MenuItem mnuSaveAs;
		private MenuItem mnuSeparatorSave;
		private MenuItem mnuSeparatorLoad;
		private MenuItem mnuManage;
		private MenuItem mnuExit;
		private MenuItem mnuTools;
		private MenuItem mnuMaintenance;
		private MenuItem mnuView;
		private MenuItem mnuHelp;
		private MenuItem mnuKnowledgeBase;
		private MenuItem mnuSeparatorHelp;
		private MenuItem mnuUpdate;
		private MenuItem mnuSeparatorUpdate;
		private MenuItem mnuAbout;
		private MenuItem mnuSendAll;
		private MenuItem mnuEraseData;
		private MenuItem mnuConfigureAutoSync;
		private MenuItem mnuCustomizeSyncSchedule;
		private MenuItem mnuSynchronizeUsers;
		private MenuItem mnuDatabases;
		private MenuItem mnuUsers;
		private MenuItem mnuProfiles;
		private MenuItem mnuEmailAlerts;
		private MenuItem mnuOptions;
	    private MenuItem mnuSeparatorManage;
		private ToolBar tbMainToolbar;
		private ToolBarButton tbbtnAddUser;
		private ToolBarButton tbbtnStatistics;
		private ImageList ilToolbar;
		private ToolBarButton tbSeparatorSave;
		private ToolBarButton tbbtnSeparatorHelp;
		private ContextMenu cxtmnuView;
		private ToolBarButton tbbtnExit;
		private ToolBarButton tbbtnSeparatorExit;
		private StatusBar sbarMainForm;
		private StatusBarPanel sbpNextSyncSchedule;
		private StatusBarPanel sbpSyncStatus;
		private StatusBarPanel sbpConnectionStatus;
		private MenuItem mnuSeparatorSynchronize;
		private MenuItem cxtmnuViewAll;
		private MenuItem cxtmnuViewByDatabase;
		private MenuItem cxtmnuViewByProfile;
		private MenuItem mnuSeparatorOptions;
		private ToolBarButton tbbtnCalculateDataToSync;
		private XPTaskPanel xpPanel;
		private LinkLabel llblPELTERIAUserInfo;
		private LinkLabel llblDBUserInfo;
		private Button btnUserSyncNow;
		private MenuItem mnuSyncDataInfo;
		private Label lblSyncing;
		private Label lblScheduled;
		private Label lblStarting;
		private Label lblEnding;
		private TextBox tbScheduled;
		private TextBox tbStarting;
		private TextBox tbEnding;
		private XPTextBoxProvider xpTextBoxProvider;
		private Label lblNHSyncing;
		private Label lblMostRecent;
		private TextBox tbMostRecent;
		private Label lblGroups;
		private Label lblNewContactsGroups;
		private TextBox tbNewContactGroup;
		private LinkLabel llblNHChange;
		private LinkLabel llblContactsChange;
		private XPTaskBox xpAccountInfo;
		private XPTaskBox xpContactsInfo;
		private XPTaskBox xpActivitiesInfo;
		private XPTaskBox xpNHistoriesInfo;
		private XPTaskBox xpMappingInfo;
		private XPTaskBox xpOpportunityInfo;
		private XPTaskBox xpOpportunityMappingInfo;
		private LinkLabel llblChangeProfile;
		private Label lblNHTypes;
		private Label lblActivityTypes;
		private Label lblProfile;
		private TextBox tbNHTypes;
		private TextBox tbActivityTypes;
		private TextBox tbGroups;
		private Button btnCreateProfile;

		private OpenFileDialog ofdLoadProfile;
		private SaveFileDialog sfdSaveProfile;
		private LinkLabel llblActivitiesChange;
		private MenuItem mnuAddUser;
		private MenuItem mnuDeleteUser;
		private ToolBarButton tbbtnFind;
		private MenuItem mnuCustomizeColumns;
		private MenuItem mnuFindUser;
		private GroupBox gbSyncDisplay;
		private TextBox tbSyncDisplay;
		private Splitter splSyncDisplay;
		private Panel pnlSyncDisplay;
		private MenuItem mnuSyncDisplay;
		private DataGrid dgUserAccounts;
		private MenuItem menuItem3;
		private Label lblDBUserInfo;
		private Label lblPELTERIAUserInfo;
		private MenuItem mnuRestartService;
		private GroupBox gbMainSeparator;

		private MenuItem mnuChangeDBAdminLogin;
		private MenuItem menuItem1;
		private StatusBarPanel sbpUpgrades;
		private TextBox tbMappingSummary;
		private LinkLabel llblMappingChange;
		private MenuItem mnuSeparatorMultipleUsers;
		private MenuItem mnuMultipleUsers;
		private MenuItem mnuStatistics;
		private ToolBarButton tbbtnAddMultipleUsers;
		private HelpProvider hpHelpProvider;
		private Label lblPIMType;
		private Label lblAcountTypeName;
		private MenuItem mnuSecurity;
		private Button btnResetUserPassword;
		private ContextMenuStrip contextMenuStripRightClick;
		private ToolStripMenuItem syncDataInfoToolStripMenuItem;
		private ToolStripMenuItem cancelSyncToolStripMenuItem;
		private ToolStripMenuItem userStatisticsToolStripMenuItem;
		private LinkLabel llblOpportunityMappingChange;
		private TextBox tbOpportunityMappingSummary;
		private Label lblOpportunitySyncing;
		private LinkLabel llblOpportunityChange;
		private TextBox tbStatuses;
		private TextBox tbProcesses;
		private Label lblStatuses;
		private Label lblProcesses;
		private TextBox tbMostRecentNotes;
		private Label lblMostRecentNote;
		private MenuItem mnuSendAllActivities;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Takes the controller that drives sync work. It must not be null, because its events are
		/// subscribed right away.
		/// </summary>
		public MainForm(MainController controller) : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent, so the designer-created menus and toolbar buttons
			// already exist when it is called.
			InitializeCommandManager();

			themeListener = new ThemeListener(this);


			m_mainController = controller;
			// Both handlers are attached before InitializeActionManager runs, so any configuration
			// or connection event the controller raises during that call already reaches the form.
			m_mainController.ConfigurationUpdated += new DelegateConfigurationUpdated (OnConfigurationUpdated);
			m_mainController.DetectInternetConnectionEventHandler += new DelegateDetectInternetConnection(OnDetectInternetConnectionEventHandler);

			//Initialize the ActionManager and events 

			this.m_delegateUpdateSyncStatus = new DelegateUpdateSyncStatus (this.UpdateSyncStatus);
			// Both callbacks must exist before the next call, because they are handed to the
			// action manager as its way back into the form for status updates and sync completion.
			this.m_delegateUpdateSyncFinished = new DelegateUpdateSyncFinished (this.UpdateSyncFinished);

			// From here on, sync progress reaches the form only through UpdateSyncStatus and
			// UpdateSyncFinished.
			m_mainController.InitializeActionManager(this.m_delegateUpdateSyncStatus, this.m_delegateUpdateSyncFinished);
			
			
			// Force location to reset
			GlobalUtils.ReplaceLocation();

			// Runs after ReplaceLocation, so the restored size is applied once the location has
			// been reset.
			RestoreSizeMainForm();
		}
		#endregion Constructor

		#region Methods

		//----------------------------------------------------------------------
		// Name             :   Dispose
		// Description      :   Release unmanagement code resources
		// Pre-condition    :   NONE
		// Pamameter        :   bool disposing - To see whether disposing already or not?
		// Post-condition   :   unmanagement code resources will be released
		//----------------------------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			// Only on an explicit dispose are managed objects released; on the finalizer path
			// disposing is false, and this block is skipped.
			if( disposing )
			{
				// components stays null when the designer adds nothing that needs disposal, so the
				// check avoids a null dereference.
				if(components != null)
				{
					components.Dispose();
				}
                // The controller is disposed together with the form, even though it came in
                // through the constructor, so it must not be used after the form is closed.
                m_mainController.Dispose();

			}
			// Called last and outside the if, so the base form's cleanup runs on both the dispose
			// and the finalizer paths.
			base.Dispose( disposing );
		}
		#endregion
	}
	#endregion
}
