using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.ServiceProcess;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.Controllers;
using MelneBex.CommandManagement;
using System.Security.Principal;
using MelneBex.Logging;
using MelneBex.PELTERIA.CommunicationManager;

namespace MelneBex.
	PELTERIA.WinUI.Forms
{
	public partial class MainForm : MelneBex.PELTERIA.WinUI.BaseForms.BaseForm
	{
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.mnuFile = new System.Windows.Forms.MenuItem();
            this.mnuSaveAs = new System.Windows.Forms.MenuItem();
            this.mnuSeparatorSave = new System.Windows.Forms.MenuItem();
            this.mnuLoad = new System.Windows.Forms.MenuItem();
            this.mnuSeparatorLoad = new System.Windows.Forms.MenuItem();
            this.mnuExit = new System.Windows.Forms.MenuItem();
            this.mnuView = new System.Windows.Forms.MenuItem();
            this.mnuSyncDisplay = new System.Windows.Forms.MenuItem();
            this.mnuCustomizeColumns = new System.Windows.Forms.MenuItem();
            this.mnuFindUser = new System.Windows.Forms.MenuItem();
            this.mnuTools = new System.Windows.Forms.MenuItem();
            this.mnuManage = new System.Windows.Forms.MenuItem();
            this.mnuUsers = new System.Windows.Forms.MenuItem();
            this.mnuAddUser = new System.Windows.Forms.MenuItem();
            this.mnuDeleteUser = new System.Windows.Forms.MenuItem();
            this.mnuSeparatorMultipleUsers = new System.Windows.Forms.MenuItem();
            this.mnuMultipleUsers = new System.Windows.Forms.MenuItem();
            this.mnuDatabases = new System.Windows.Forms.MenuItem();
            this.mnuProfiles = new System.Windows.Forms.MenuItem();
            this.mnuSeparatorManage = new System.Windows.Forms.MenuItem();
            this.mnuEmailAlerts = new System.Windows.Forms.MenuItem();
            this.mnuCustomizeSyncSchedule = new System.Windows.Forms.MenuItem();
            this.mnuOptions = new System.Windows.Forms.MenuItem();
            this.mnuSecurity = new System.Windows.Forms.MenuItem();
            this.mnuSeparatorOptions = new System.Windows.Forms.MenuItem();
            this.mnuSyncDataInfo = new System.Windows.Forms.MenuItem();
            this.mnuStatistics = new System.Windows.Forms.MenuItem();
            this.mnuMaintenance = new System.Windows.Forms.MenuItem();
            this.mnuSendAll = new System.Windows.Forms.MenuItem();
            this.mnuSendAllActivities = new System.Windows.Forms.MenuItem();
            this.mnuEraseData = new System.Windows.Forms.MenuItem();
            this.mnuSynchronizeUsers = new System.Windows.Forms.MenuItem();
            this.mnuSeparatorSynchronize = new System.Windows.Forms.MenuItem();
            this.mnuConfigureAutoSync = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.mnuChangeDBAdminLogin = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuRestartService = new System.Windows.Forms.MenuItem();
            this.mnuHelp = new System.Windows.Forms.MenuItem();
            this.mnuKnowledgeBase = new System.Windows.Forms.MenuItem();
            this.mnuSeparatorHelp = new System.Windows.Forms.MenuItem();
            this.mnuUpdate = new System.Windows.Forms.MenuItem();
            this.mnuSeparatorUpdate = new System.Windows.Forms.MenuItem();
            this.mnuAbout = new System.Windows.Forms.MenuItem();
            this.tbMainToolbar = new System.Windows.Forms.ToolBar();
            this.tbSeparatorSave = new System.Windows.Forms.ToolBarButton();
            this.tbbtnAddUser = new System.Windows.Forms.ToolBarButton();
            this.tbbtnAddMultipleUsers = new System.Windows.Forms.ToolBarButton();
            this.tbbtnSeparatorHelp = new System.Windows.Forms.ToolBarButton();
            this.tbbtnFind = new System.Windows.Forms.ToolBarButton();
            this.tbbtnCalculateDataToSync = new System.Windows.Forms.ToolBarButton();
            this.tbbtnStatistics = new System.Windows.Forms.ToolBarButton();
            this.tbbtnSeparatorExit = new System.Windows.Forms.ToolBarButton();
            this.tbbtnExit = new System.Windows.Forms.ToolBarButton();
            this.ilToolbar = new System.Windows.Forms.ImageList(this.components);
            this.cxtmnuView = new System.Windows.Forms.ContextMenu();
            this.cxtmnuViewAll = new System.Windows.Forms.MenuItem();
            this.cxtmnuViewByDatabase = new System.Windows.Forms.MenuItem();
            this.cxtmnuViewByProfile = new System.Windows.Forms.MenuItem();
            this.sbarMainForm = new System.Windows.Forms.StatusBar();
            this.sbpNextSyncSchedule = new System.Windows.Forms.StatusBarPanel();
            this.sbpSyncStatus = new System.Windows.Forms.StatusBarPanel();
            this.sbpConnectionStatus = new System.Windows.Forms.StatusBarPanel();
            this.sbpUpgrades = new System.Windows.Forms.StatusBarPanel();
            this.xpPanel = new Steepvalley.Windows.Forms.ThemedControls.XPTaskPanel();
            this.xpOpportunityMappingInfo = new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox();
            this.llblOpportunityMappingChange = new System.Windows.Forms.LinkLabel();
            this.tbOpportunityMappingSummary = new System.Windows.Forms.TextBox();
            this.xpMappingInfo = new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox();
            this.tbMappingSummary = new System.Windows.Forms.TextBox();
            this.llblMappingChange = new System.Windows.Forms.LinkLabel();
            this.xpOpportunityInfo = new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox();
            this.llblOpportunityChange = new System.Windows.Forms.LinkLabel();
            this.tbStatuses = new System.Windows.Forms.TextBox();
            this.tbProcesses = new System.Windows.Forms.TextBox();
            this.lblStatuses = new System.Windows.Forms.Label();
            this.lblProcesses = new System.Windows.Forms.Label();
            this.lblOpportunitySyncing = new System.Windows.Forms.Label();
            this.xpNHistoriesInfo = new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox();
            this.tbMostRecentNotes = new System.Windows.Forms.TextBox();
            this.lblMostRecentNote = new System.Windows.Forms.Label();
            this.tbNHTypes = new System.Windows.Forms.TextBox();
            this.llblNHChange = new System.Windows.Forms.LinkLabel();
            this.tbMostRecent = new System.Windows.Forms.TextBox();
            this.lblNHTypes = new System.Windows.Forms.Label();
            this.lblMostRecent = new System.Windows.Forms.Label();
            this.lblNHSyncing = new System.Windows.Forms.Label();
            this.xpActivitiesInfo = new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox();
            this.tbActivityTypes = new System.Windows.Forms.TextBox();
            this.lblScheduled = new System.Windows.Forms.Label();
            this.lblSyncing = new System.Windows.Forms.Label();
            this.tbEnding = new System.Windows.Forms.TextBox();
            this.tbStarting = new System.Windows.Forms.TextBox();
            this.tbScheduled = new System.Windows.Forms.TextBox();
            this.llblActivitiesChange = new System.Windows.Forms.LinkLabel();
            this.lblActivityTypes = new System.Windows.Forms.Label();
            this.lblEnding = new System.Windows.Forms.Label();
            this.lblStarting = new System.Windows.Forms.Label();
            this.xpContactsInfo = new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox();
            this.tbGroups = new System.Windows.Forms.TextBox();
            this.lblNewContactsGroups = new System.Windows.Forms.Label();
            this.lblGroups = new System.Windows.Forms.Label();
            this.tbNewContactGroup = new System.Windows.Forms.TextBox();
            this.llblContactsChange = new System.Windows.Forms.LinkLabel();
            this.xpAccountInfo = new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox();
            this.btnResetUserPassword = new System.Windows.Forms.Button();
            this.lblAcountTypeName = new System.Windows.Forms.Label();
            this.lblPIMType = new System.Windows.Forms.Label();
            this.lblPELTERIAUserInfo = new System.Windows.Forms.Label();
            this.lblDBUserInfo = new System.Windows.Forms.Label();
            this.lblProfile = new System.Windows.Forms.Label();
            this.llblChangeProfile = new System.Windows.Forms.LinkLabel();
            this.btnCreateProfile = new System.Windows.Forms.Button();
            this.llblDBUserInfo = new System.Windows.Forms.LinkLabel();
            this.llblPELTERIAUserInfo = new System.Windows.Forms.LinkLabel();
            this.btnUserSyncNow = new System.Windows.Forms.Button();
            this.xpTextBoxProvider = new Steepvalley.Windows.Forms.Providers.XPTextBoxProvider(this.components);
            this.ofdLoadProfile = new System.Windows.Forms.OpenFileDialog();
            this.sfdSaveProfile = new System.Windows.Forms.SaveFileDialog();
            this.pnlSyncDisplay = new System.Windows.Forms.Panel();
            this.gbSyncDisplay = new System.Windows.Forms.GroupBox();
            this.tbSyncDisplay = new System.Windows.Forms.TextBox();
            this.splSyncDisplay = new System.Windows.Forms.Splitter();
            this.dgUserAccounts = new System.Windows.Forms.DataGrid();
            this.gbMainSeparator = new System.Windows.Forms.GroupBox();
            this.hpHelpProvider = new System.Windows.Forms.HelpProvider();
            this.contextMenuStripRightClick = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.syncDataInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userStatisticsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cancelSyncToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.sbpNextSyncSchedule)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpSyncStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpConnectionStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpUpgrades)).BeginInit();
            this.xpPanel.SuspendLayout();
            this.xpOpportunityMappingInfo.SuspendLayout();
            this.xpMappingInfo.SuspendLayout();
            this.xpOpportunityInfo.SuspendLayout();
            this.xpNHistoriesInfo.SuspendLayout();
            this.xpActivitiesInfo.SuspendLayout();
            this.xpContactsInfo.SuspendLayout();
            this.xpAccountInfo.SuspendLayout();
            this.pnlSyncDisplay.SuspendLayout();
            this.gbSyncDisplay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgUserAccounts)).BeginInit();
            this.contextMenuStripRightClick.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuFile,
            this.mnuView,
            this.mnuTools,
            this.mnuMaintenance,
            this.mnuHelp});
            // 
            // mnuFile
            // 
            this.mnuFile.Index = 0;
            this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSaveAs,
            this.mnuSeparatorSave,
            this.mnuLoad,
            this.mnuSeparatorLoad,
            this.mnuExit});
            this.mnuFile.Text = "&File";
            // 
            // mnuSaveAs
            // 
            this.mnuSaveAs.Index = 0;
            this.mnuSaveAs.Text = "Save &As...";
            // 
            // mnuSeparatorSave
            // 
            this.mnuSeparatorSave.Index = 1;
            this.mnuSeparatorSave.Text = "-";
            // 
            // mnuLoad
            // 
            this.mnuLoad.Index = 2;
            this.mnuLoad.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
            this.mnuLoad.Text = "&Load Settings...";
            // 
            // mnuSeparatorLoad
            // 
            this.mnuSeparatorLoad.Index = 3;
            this.mnuSeparatorLoad.Text = "-";
            // 
            // mnuExit
            // 
            this.mnuExit.Index = 4;
            this.mnuExit.Text = "E&xit";
            // 
            // mnuView
            // 
            this.mnuView.Index = 1;
            this.mnuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSyncDisplay,
            this.mnuCustomizeColumns,
            this.mnuFindUser});
            this.mnuView.Text = "&View";
            // 
            // mnuSyncDisplay
            // 
            this.mnuSyncDisplay.Checked = true;
            this.mnuSyncDisplay.Index = 0;
            this.mnuSyncDisplay.Text = "Synchronization  &Pane";
            // 
            // mnuCustomizeColumns
            // 
            this.mnuCustomizeColumns.Index = 1;
            this.mnuCustomizeColumns.RadioCheck = true;
            this.mnuCustomizeColumns.Text = "Customize &Columns ...";
            // 
            // mnuFindUser
            // 
            this.mnuFindUser.Index = 2;
            this.mnuFindUser.RadioCheck = true;
            this.mnuFindUser.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.mnuFindUser.Text = "&Find User...";
            // 
            // mnuTools
            // 
            this.mnuTools.Index = 2;
            this.mnuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuManage,
            this.mnuSeparatorManage,
            this.mnuEmailAlerts,
            this.mnuCustomizeSyncSchedule,
            this.mnuOptions,
            this.mnuSecurity,
            this.mnuSeparatorOptions,
            this.mnuSyncDataInfo,
            this.mnuStatistics});
            this.mnuTools.Text = "&Tools";
            // 
            // mnuManage
            // 
            this.mnuManage.Index = 0;
            this.mnuManage.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuUsers,
            this.mnuDatabases,
            this.mnuProfiles});
            this.mnuManage.Text = "&Manage";
            // 
            // mnuUsers
            // 
            this.mnuUsers.Index = 0;
            this.mnuUsers.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuAddUser,
            this.mnuDeleteUser,
            this.mnuSeparatorMultipleUsers,
            this.mnuMultipleUsers});
            this.mnuUsers.Text = "&Users";
            // 
            // mnuAddUser
            // 
            this.mnuAddUser.Index = 0;
            this.mnuAddUser.Text = "Add ...";
            // 
            // mnuDeleteUser
            // 
            this.mnuDeleteUser.Index = 1;
            this.mnuDeleteUser.Text = "Delete";
            // 
            // mnuSeparatorMultipleUsers
            // 
            this.mnuSeparatorMultipleUsers.Index = 2;
            this.mnuSeparatorMultipleUsers.Text = "-";
            // 
            // mnuMultipleUsers
            // 
            this.mnuMultipleUsers.Index = 3;
            this.mnuMultipleUsers.Text = "Add Multiple Users...";
            // 
            // mnuDatabases
            // 
            this.mnuDatabases.Index = 1;
            this.mnuDatabases.Text = "&Databases ...";
            // 
            // mnuProfiles
            // 
            this.mnuProfiles.Index = 2;
            this.mnuProfiles.Text = "&Profiles";
            // 
            // mnuSeparatorManage
            // 
            this.mnuSeparatorManage.Index = 1;
            this.mnuSeparatorManage.Text = "-";
            // 
            // mnuEmailAlerts
            // 
            this.mnuEmailAlerts.Index = 2;
            this.mnuEmailAlerts.Text = "&Email Alerts ...";
            // 
            // mnuCustomizeSyncSchedule
            // 
            this.mnuCustomizeSyncSchedule.Index = 3;
            this.mnuCustomizeSyncSchedule.Text = "Customize Sync Sc&hedule ...";
            // 
            // mnuOptions
            // 
            this.mnuOptions.Index = 4;
            this.mnuOptions.Text = "&Options ...";
            // 
            // mnuSecurity
            // 
            this.mnuSecurity.Index = 5;
            this.mnuSecurity.Text = "Se&curity...";
            // 
            // mnuSeparatorOptions
            // 
            this.mnuSeparatorOptions.Index = 6;
            this.mnuSeparatorOptions.Text = "-";
            // 
            // mnuSyncDataInfo
            // 
            this.mnuSyncDataInfo.Index = 7;
            this.mnuSyncDataInfo.Text = "Sync Data &Info";
            // 
            // mnuStatistics
            // 
            this.mnuStatistics.Index = 8;
            this.mnuStatistics.Text = "&User Statistics";
            // 
            // mnuMaintenance
            // 
            this.mnuMaintenance.Index = 3;
            this.mnuMaintenance.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSendAll,
            this.mnuSendAllActivities,
            this.mnuEraseData,
            this.mnuSynchronizeUsers,
            this.mnuSeparatorSynchronize,
            this.mnuConfigureAutoSync,
            this.menuItem3,
            this.mnuChangeDBAdminLogin,
            this.menuItem1,
            this.mnuRestartService});
            this.mnuMaintenance.Text = "Mai&ntenance";
            // 
            // mnuSendAll
            // 
            this.mnuSendAll.Index = 0;
            this.mnuSendAll.Text = "&Resend All Data to Handheld ...";
            // 
            // mnuSendAllActivities
            // 
            this.mnuSendAllActivities.Index = 1;
            this.mnuSendAllActivities.Text = "Resend All Activities to Handheld...";
            // 
            // mnuEraseData
            // 
            this.mnuEraseData.Index = 2;
            this.mnuEraseData.Text = "&Erase Data on Handheld ...";
            // 
            // mnuSynchronizeUsers
            // 
            this.mnuSynchronizeUsers.Index = 3;
            this.mnuSynchronizeUsers.Text = "&Synchronize Users ...";
            // 
            // mnuSeparatorSynchronize
            // 
            this.mnuSeparatorSynchronize.Index = 4;
            this.mnuSeparatorSynchronize.Text = "-";
            // 
            // mnuConfigureAutoSync
            // 
            this.mnuConfigureAutoSync.Index = 5;
            this.mnuConfigureAutoSync.Text = "&Configure Auto Syncing ...";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 6;
            this.menuItem3.Text = "-";
            // 
            // mnuChangeDBAdminLogin
            // 
            this.mnuChangeDBAdminLogin.Index = 7;
            this.mnuChangeDBAdminLogin.Text = "C&hange Database Admin Login...";
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 8;
            this.menuItem1.Text = "-";
            // 
            // mnuRestartService
            // 
            this.mnuRestartService.Index = 9;
            this.mnuRestartService.Text = "&Restart Service";
            // 
            // mnuHelp
            // 
            this.mnuHelp.Index = 4;
            this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuKnowledgeBase,
            this.mnuSeparatorHelp,
            this.mnuUpdate,
            this.mnuSeparatorUpdate,
            this.mnuAbout});
            this.mnuHelp.Text = "&Help";
            // 
            // mnuKnowledgeBase
            // 
            this.mnuKnowledgeBase.Index = 0;
            this.mnuKnowledgeBase.Text = "&FAQs";
            // 
            // mnuSeparatorHelp
            // 
            this.mnuSeparatorHelp.Index = 1;
            this.mnuSeparatorHelp.Text = "-";
            // 
            // mnuUpdate
            // 
            this.mnuUpdate.Index = 2;
            this.mnuUpdate.Text = "Check for &Updates";
            // 
            // mnuSeparatorUpdate
            // 
            this.mnuSeparatorUpdate.Index = 3;
            this.mnuSeparatorUpdate.Text = "-";
            // 
            // mnuAbout
            // 
            this.mnuAbout.Index = 4;
            this.mnuAbout.Text = "&About MelneBex - Classic";
            // 
            // tbMainToolbar
            // 
            this.tbMainToolbar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.tbMainToolbar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbSeparatorSave,
            this.tbbtnAddUser,
            this.tbbtnAddMultipleUsers,
            this.tbbtnSeparatorHelp,
            this.tbbtnFind,
            this.tbbtnCalculateDataToSync,
            this.tbbtnStatistics,
            this.tbbtnSeparatorExit,
            this.tbbtnExit});
            this.tbMainToolbar.DropDownArrows = true;
            this.tbMainToolbar.ImageList = this.ilToolbar;
            this.tbMainToolbar.Location = new System.Drawing.Point(0, 0);
            this.tbMainToolbar.Name = "tbMainToolbar";
            this.tbMainToolbar.ShowToolTips = true;
            this.tbMainToolbar.Size = new System.Drawing.Size(952, 28);
            this.tbMainToolbar.TabIndex = 0;
            this.tbMainToolbar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            // 
            // tbSeparatorSave
            // 
            this.tbSeparatorSave.Name = "tbSeparatorSave";
            this.tbSeparatorSave.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbtnAddUser
            // 
            this.tbbtnAddUser.ImageIndex = 0;
            this.tbbtnAddUser.Name = "tbbtnAddUser";
            this.tbbtnAddUser.Text = "Add User";
            this.tbbtnAddUser.ToolTipText = "Create PELTERIA Account";
            // 
            // tbbtnAddMultipleUsers
            // 
            this.tbbtnAddMultipleUsers.ImageIndex = 1;
            this.tbbtnAddMultipleUsers.Name = "tbbtnAddMultipleUsers";
            this.tbbtnAddMultipleUsers.Text = "Add Multiple Users";
            this.tbbtnAddMultipleUsers.ToolTipText = "Create multiple PELTERIA accounts";
            // 
            // tbbtnSeparatorHelp
            // 
            this.tbbtnSeparatorHelp.Name = "tbbtnSeparatorHelp";
            this.tbbtnSeparatorHelp.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbtnFind
            // 
            this.tbbtnFind.ImageIndex = 5;
            this.tbbtnFind.Name = "tbbtnFind";
            this.tbbtnFind.Text = "Find";
            this.tbbtnFind.ToolTipText = "Find User";
            // 
            // tbbtnCalculateDataToSync
            // 
            this.tbbtnCalculateDataToSync.ImageIndex = 6;
            this.tbbtnCalculateDataToSync.Name = "tbbtnCalculateDataToSync";
            this.tbbtnCalculateDataToSync.Text = "Review Data";
            this.tbbtnCalculateDataToSync.ToolTipText = "Display the Number and Size of the Items Selected for Syncing";
            // 
            // tbbtnStatistics
            // 
            this.tbbtnStatistics.ImageIndex = 3;
            this.tbbtnStatistics.Name = "tbbtnStatistics";
            this.tbbtnStatistics.Text = "User Statistics";
            this.tbbtnStatistics.ToolTipText = "User statistics";
            // 
            // tbbtnSeparatorExit
            // 
            this.tbbtnSeparatorExit.Name = "tbbtnSeparatorExit";
            this.tbbtnSeparatorExit.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbtnExit
            // 
            this.tbbtnExit.ImageIndex = 4;
            this.tbbtnExit.Name = "tbbtnExit";
            this.tbbtnExit.Text = "Exit";
            this.tbbtnExit.ToolTipText = "Exit Application";
            // 
            // ilToolbar
            // 
            this.ilToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilToolbar.ImageStream")));
            this.ilToolbar.TransparentColor = System.Drawing.Color.Transparent;
            this.ilToolbar.Images.SetKeyName(0, "");
            this.ilToolbar.Images.SetKeyName(1, "");
            this.ilToolbar.Images.SetKeyName(2, "");
            this.ilToolbar.Images.SetKeyName(3, "userstats.ico");
            this.ilToolbar.Images.SetKeyName(4, "");
            this.ilToolbar.Images.SetKeyName(5, "");
            this.ilToolbar.Images.SetKeyName(6, "");
            // 
            // cxtmnuView
            // 
            this.cxtmnuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cxtmnuViewAll,
            this.cxtmnuViewByDatabase,
            this.cxtmnuViewByProfile});
            // 
            // cxtmnuViewAll
            // 
            this.cxtmnuViewAll.Checked = true;
            this.cxtmnuViewAll.Index = 0;
            this.cxtmnuViewAll.RadioCheck = true;
            this.cxtmnuViewAll.Text = "All Users";
            // 
            // cxtmnuViewByDatabase
            // 
            this.cxtmnuViewByDatabase.Index = 1;
            this.cxtmnuViewByDatabase.RadioCheck = true;
            this.cxtmnuViewByDatabase.Text = "By Database";
            // 
            // cxtmnuViewByProfile
            // 
            this.cxtmnuViewByProfile.Index = 2;
            this.cxtmnuViewByProfile.RadioCheck = true;
            this.cxtmnuViewByProfile.Text = "By Profile";
            // 
            // sbarMainForm
            // 
            this.sbarMainForm.Location = new System.Drawing.Point(0, 581);
            this.sbarMainForm.Name = "sbarMainForm";
            this.sbarMainForm.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbpNextSyncSchedule,
            this.sbpSyncStatus,
            this.sbpConnectionStatus,
            this.sbpUpgrades});
            this.sbarMainForm.ShowPanels = true;
            this.sbarMainForm.Size = new System.Drawing.Size(952, 22);
            this.sbarMainForm.SizingGrip = false;
            this.sbarMainForm.TabIndex = 1;
            // 
            // sbpNextSyncSchedule
            // 
            this.sbpNextSyncSchedule.MinWidth = 1;
            this.sbpNextSyncSchedule.Name = "sbpNextSyncSchedule";
            this.sbpNextSyncSchedule.Width = 250;
            // 
            // sbpSyncStatus
            // 
            this.sbpSyncStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbpSyncStatus.Name = "sbpSyncStatus";
            this.sbpSyncStatus.Width = 477;
            // 
            // sbpConnectionStatus
            // 
            this.sbpConnectionStatus.Name = "sbpConnectionStatus";
            this.sbpConnectionStatus.Width = 105;
            // 
            // sbpUpgrades
            // 
            this.sbpUpgrades.Name = "sbpUpgrades";
            this.sbpUpgrades.Width = 120;
            // 
            // xpPanel
            // 
            this.xpPanel.AutoScroll = true;
            this.xpPanel.BackColor = System.Drawing.Color.Transparent;
            this.xpPanel.Controls.Add(this.xpOpportunityMappingInfo);
            this.xpPanel.Controls.Add(this.xpMappingInfo);
            this.xpPanel.Controls.Add(this.xpOpportunityInfo);
            this.xpPanel.Controls.Add(this.xpNHistoriesInfo);
            this.xpPanel.Controls.Add(this.xpActivitiesInfo);
            this.xpPanel.Controls.Add(this.xpContactsInfo);
            this.xpPanel.Controls.Add(this.xpAccountInfo);
            this.xpPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.xpPanel.Location = new System.Drawing.Point(0, 28);
            this.xpPanel.Name = "xpPanel";
            this.xpPanel.Padding = new System.Windows.Forms.Padding(8, 0, 8, 8);
            this.xpPanel.Size = new System.Drawing.Size(216, 553);
            this.xpPanel.TabIndex = 9;
            this.xpPanel.ThemeFormat.BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(130)))), ((int)(((byte)(210)))));
            this.xpPanel.ThemeFormat.TopColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(130)))), ((int)(((byte)(210)))));
            // 
            // xpOpportunityMappingInfo
            // 
            this.xpOpportunityMappingInfo.BackColor = System.Drawing.Color.Transparent;
            this.xpOpportunityMappingInfo.Controls.Add(this.llblOpportunityMappingChange);
            this.xpOpportunityMappingInfo.Controls.Add(this.tbOpportunityMappingSummary);
            this.xpOpportunityMappingInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.xpOpportunityMappingInfo.HeaderText = "Opportunity Field Mapping Info";
            this.xpOpportunityMappingInfo.Location = new System.Drawing.Point(8, 1294);
            this.xpOpportunityMappingInfo.Name = "xpOpportunityMappingInfo";
            this.xpOpportunityMappingInfo.Padding = new System.Windows.Forms.Padding(4, 44, 4, 4);
            this.xpOpportunityMappingInfo.Size = new System.Drawing.Size(183, 178);
            this.xpOpportunityMappingInfo.TabIndex = 20;
            this.xpOpportunityMappingInfo.ThemeFormat.BodyColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpOpportunityMappingInfo.ThemeFormat.BodyFont = new System.Drawing.Font("Tahoma", 8F);
            this.xpOpportunityMappingInfo.ThemeFormat.BodyTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpOpportunityMappingInfo.ThemeFormat.BorderColor = System.Drawing.Color.White;
            this.xpOpportunityMappingInfo.ThemeFormat.ChevronDown = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDown")));
            this.xpOpportunityMappingInfo.ThemeFormat.ChevronDownHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDownHighlight")));
            this.xpOpportunityMappingInfo.ThemeFormat.ChevronUp = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUp")));
            this.xpOpportunityMappingInfo.ThemeFormat.ChevronUpHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUpHighlight")));
            this.xpOpportunityMappingInfo.ThemeFormat.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.xpOpportunityMappingInfo.ThemeFormat.HeaderTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpOpportunityMappingInfo.ThemeFormat.HeaderTextHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.xpOpportunityMappingInfo.ThemeFormat.LeftHeaderColor = System.Drawing.Color.White;
            this.xpOpportunityMappingInfo.ThemeFormat.RightHeaderColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            // 
            // llblOpportunityMappingChange
            // 
            this.llblOpportunityMappingChange.Location = new System.Drawing.Point(96, 156);
            this.llblOpportunityMappingChange.Name = "llblOpportunityMappingChange";
            this.llblOpportunityMappingChange.Size = new System.Drawing.Size(72, 18);
            this.llblOpportunityMappingChange.TabIndex = 1;
            this.llblOpportunityMappingChange.TabStop = true;
            this.llblOpportunityMappingChange.Text = "Change...";
            this.llblOpportunityMappingChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblOpportunityMappingChange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeOpportunityFieldMapping_LinkClicked);
            // 
            // tbOpportunityMappingSummary
            // 
            this.xpTextBoxProvider.SetBorderColor(this.tbOpportunityMappingSummary, System.Drawing.SystemColors.Highlight);
            this.tbOpportunityMappingSummary.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbOpportunityMappingSummary.Location = new System.Drawing.Point(16, 51);
            this.tbOpportunityMappingSummary.Multiline = true;
            this.tbOpportunityMappingSummary.Name = "tbOpportunityMappingSummary";
            this.tbOpportunityMappingSummary.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbOpportunityMappingSummary, true);
            this.tbOpportunityMappingSummary.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbOpportunityMappingSummary.Size = new System.Drawing.Size(152, 93);
            this.tbOpportunityMappingSummary.TabIndex = 0;
            // 
            // xpMappingInfo
            // 
            this.xpMappingInfo.BackColor = System.Drawing.Color.Transparent;
            this.xpMappingInfo.Controls.Add(this.tbMappingSummary);
            this.xpMappingInfo.Controls.Add(this.llblMappingChange);
            this.xpMappingInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.xpMappingInfo.HeaderText = "Field Mapping Info";
            this.xpMappingInfo.Location = new System.Drawing.Point(8, 1116);
            this.xpMappingInfo.Name = "xpMappingInfo";
            this.xpMappingInfo.Padding = new System.Windows.Forms.Padding(4, 44, 4, 4);
            this.xpMappingInfo.Size = new System.Drawing.Size(183, 178);
            this.xpMappingInfo.TabIndex = 20;
            this.xpMappingInfo.ThemeFormat.BodyColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpMappingInfo.ThemeFormat.BodyFont = new System.Drawing.Font("Tahoma", 8F);
            this.xpMappingInfo.ThemeFormat.BodyTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpMappingInfo.ThemeFormat.BorderColor = System.Drawing.Color.White;
            this.xpMappingInfo.ThemeFormat.ChevronDown = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDown1")));
            this.xpMappingInfo.ThemeFormat.ChevronDownHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDownHighlight1")));
            this.xpMappingInfo.ThemeFormat.ChevronUp = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUp1")));
            this.xpMappingInfo.ThemeFormat.ChevronUpHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUpHighlight1")));
            this.xpMappingInfo.ThemeFormat.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.xpMappingInfo.ThemeFormat.HeaderTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpMappingInfo.ThemeFormat.HeaderTextHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.xpMappingInfo.ThemeFormat.LeftHeaderColor = System.Drawing.Color.White;
            this.xpMappingInfo.ThemeFormat.RightHeaderColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            // 
            // tbMappingSummary
            // 
            this.xpTextBoxProvider.SetBorderColor(this.tbMappingSummary, System.Drawing.SystemColors.Highlight);
            this.tbMappingSummary.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbMappingSummary.Location = new System.Drawing.Point(16, 51);
            this.tbMappingSummary.Multiline = true;
            this.tbMappingSummary.Name = "tbMappingSummary";
            this.tbMappingSummary.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbMappingSummary, true);
            this.tbMappingSummary.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbMappingSummary.Size = new System.Drawing.Size(152, 93);
            this.tbMappingSummary.TabIndex = 7;
            // 
            // llblMappingChange
            // 
            this.llblMappingChange.Location = new System.Drawing.Point(96, 156);
            this.llblMappingChange.Name = "llblMappingChange";
            this.llblMappingChange.Size = new System.Drawing.Size(72, 18);
            this.llblMappingChange.TabIndex = 6;
            this.llblMappingChange.TabStop = true;
            this.llblMappingChange.Text = "Change...";
            this.llblMappingChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblMappingChange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeFieldMapping_LinkClicked);
            // 
            // xpOpportunityInfo
            // 
            this.xpOpportunityInfo.BackColor = System.Drawing.Color.Transparent;
            this.xpOpportunityInfo.Controls.Add(this.llblOpportunityChange);
            this.xpOpportunityInfo.Controls.Add(this.tbStatuses);
            this.xpOpportunityInfo.Controls.Add(this.tbProcesses);
            this.xpOpportunityInfo.Controls.Add(this.lblStatuses);
            this.xpOpportunityInfo.Controls.Add(this.lblProcesses);
            this.xpOpportunityInfo.Controls.Add(this.lblOpportunitySyncing);
            this.xpOpportunityInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.xpOpportunityInfo.HeaderText = "Opportunities Info";
            this.xpOpportunityInfo.Location = new System.Drawing.Point(8, 924);
            this.xpOpportunityInfo.Name = "xpOpportunityInfo";
            this.xpOpportunityInfo.Padding = new System.Windows.Forms.Padding(4, 44, 4, 4);
            this.xpOpportunityInfo.Size = new System.Drawing.Size(183, 192);
            this.xpOpportunityInfo.TabIndex = 20;
            this.xpOpportunityInfo.ThemeFormat.BodyColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpOpportunityInfo.ThemeFormat.BodyFont = new System.Drawing.Font("Tahoma", 8F);
            this.xpOpportunityInfo.ThemeFormat.BodyTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpOpportunityInfo.ThemeFormat.BorderColor = System.Drawing.Color.White;
            this.xpOpportunityInfo.ThemeFormat.ChevronDown = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDown2")));
            this.xpOpportunityInfo.ThemeFormat.ChevronDownHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDownHighlight2")));
            this.xpOpportunityInfo.ThemeFormat.ChevronUp = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUp2")));
            this.xpOpportunityInfo.ThemeFormat.ChevronUpHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUpHighlight2")));
            this.xpOpportunityInfo.ThemeFormat.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.xpOpportunityInfo.ThemeFormat.HeaderTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpOpportunityInfo.ThemeFormat.HeaderTextHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.xpOpportunityInfo.ThemeFormat.LeftHeaderColor = System.Drawing.Color.White;
            this.xpOpportunityInfo.ThemeFormat.RightHeaderColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpOpportunityInfo.Collapsed += new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox.CollapsedHandler(this.OnOpportunityInfo_Collapsed);
            this.xpOpportunityInfo.Expanded += new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox.ExpandedHandler(this.OnOpportunityInfo_Expanded);
            // 
            // llblOpportunityChange
            // 
            this.llblOpportunityChange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.llblOpportunityChange.Location = new System.Drawing.Point(96, 168);
            this.llblOpportunityChange.Name = "llblOpportunityChange";
            this.llblOpportunityChange.Size = new System.Drawing.Size(72, 18);
            this.llblOpportunityChange.TabIndex = 5;
            this.llblOpportunityChange.TabStop = true;
            this.llblOpportunityChange.Text = "Change...";
            this.llblOpportunityChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblOpportunityChange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnOpportunityChanged_LinkClicked);
            // 
            // tbStatuses
            // 
            this.tbStatuses.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbStatuses.BackColor = System.Drawing.SystemColors.Control;
            this.xpTextBoxProvider.SetBorderColor(this.tbStatuses, System.Drawing.SystemColors.Highlight);
            this.tbStatuses.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbStatuses.Location = new System.Drawing.Point(72, 128);
            this.tbStatuses.Multiline = true;
            this.tbStatuses.Name = "tbStatuses";
            this.xpTextBoxProvider.SetRenderTextbox(this.tbStatuses, true);
            this.tbStatuses.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbStatuses.Size = new System.Drawing.Size(96, 34);
            this.tbStatuses.TabIndex = 4;
            // 
            // tbProcesses
            // 
            this.tbProcesses.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbProcesses.BackColor = System.Drawing.SystemColors.Control;
            this.xpTextBoxProvider.SetBorderColor(this.tbProcesses, System.Drawing.SystemColors.Highlight);
            this.tbProcesses.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbProcesses.Location = new System.Drawing.Point(72, 68);
            this.tbProcesses.Multiline = true;
            this.tbProcesses.Name = "tbProcesses";
            this.xpTextBoxProvider.SetRenderTextbox(this.tbProcesses, true);
            this.tbProcesses.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbProcesses.Size = new System.Drawing.Size(96, 54);
            this.tbProcesses.TabIndex = 3;
            // 
            // lblStatuses
            // 
            this.lblStatuses.Location = new System.Drawing.Point(8, 128);
            this.lblStatuses.Name = "lblStatuses";
            this.lblStatuses.Size = new System.Drawing.Size(60, 23);
            this.lblStatuses.TabIndex = 2;
            this.lblStatuses.Text = "Status:";
            this.lblStatuses.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblProcesses
            // 
            this.lblProcesses.Location = new System.Drawing.Point(8, 64);
            this.lblProcesses.Name = "lblProcesses";
            this.lblProcesses.Size = new System.Drawing.Size(60, 17);
            this.lblProcesses.TabIndex = 1;
            this.lblProcesses.Text = "Processes:";
            this.lblProcesses.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblOpportunitySyncing
            // 
            this.lblOpportunitySyncing.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOpportunitySyncing.Location = new System.Drawing.Point(8, 48);
            this.lblOpportunitySyncing.Name = "lblOpportunitySyncing";
            this.lblOpportunitySyncing.Size = new System.Drawing.Size(168, 16);
            this.lblOpportunitySyncing.TabIndex = 0;
            this.lblOpportunitySyncing.Text = "Syncing disabled";
            // 
            // xpNHistoriesInfo
            // 
            this.xpNHistoriesInfo.BackColor = System.Drawing.Color.Transparent;
            this.xpNHistoriesInfo.Controls.Add(this.tbMostRecentNotes);
            this.xpNHistoriesInfo.Controls.Add(this.lblMostRecentNote);
            this.xpNHistoriesInfo.Controls.Add(this.tbNHTypes);
            this.xpNHistoriesInfo.Controls.Add(this.llblNHChange);
            this.xpNHistoriesInfo.Controls.Add(this.tbMostRecent);
            this.xpNHistoriesInfo.Controls.Add(this.lblNHTypes);
            this.xpNHistoriesInfo.Controls.Add(this.lblMostRecent);
            this.xpNHistoriesInfo.Controls.Add(this.lblNHSyncing);
            this.xpNHistoriesInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.xpNHistoriesInfo.HeaderText = "Notes/History Info";
            this.xpNHistoriesInfo.Location = new System.Drawing.Point(8, 708);
            this.xpNHistoriesInfo.Name = "xpNHistoriesInfo";
            this.xpNHistoriesInfo.Padding = new System.Windows.Forms.Padding(4, 44, 4, 4);
            this.xpNHistoriesInfo.Size = new System.Drawing.Size(183, 216);
            this.xpNHistoriesInfo.TabIndex = 20;
            this.xpNHistoriesInfo.ThemeFormat.BodyColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpNHistoriesInfo.ThemeFormat.BodyFont = new System.Drawing.Font("Tahoma", 8F);
            this.xpNHistoriesInfo.ThemeFormat.BodyTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpNHistoriesInfo.ThemeFormat.BorderColor = System.Drawing.Color.White;
            this.xpNHistoriesInfo.ThemeFormat.ChevronDown = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDown3")));
            this.xpNHistoriesInfo.ThemeFormat.ChevronDownHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDownHighlight3")));
            this.xpNHistoriesInfo.ThemeFormat.ChevronUp = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUp3")));
            this.xpNHistoriesInfo.ThemeFormat.ChevronUpHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUpHighlight3")));
            this.xpNHistoriesInfo.ThemeFormat.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.xpNHistoriesInfo.ThemeFormat.HeaderTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpNHistoriesInfo.ThemeFormat.HeaderTextHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.xpNHistoriesInfo.ThemeFormat.LeftHeaderColor = System.Drawing.Color.White;
            this.xpNHistoriesInfo.ThemeFormat.RightHeaderColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpNHistoriesInfo.Collapsed += new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox.CollapsedHandler(this.OnNHistoriesInfo_Collapsed);
            this.xpNHistoriesInfo.Expanded += new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox.ExpandedHandler(this.OnNHistoriesInfo_Expanded);
            // 
            // tbMostRecentNotes
            // 
            this.tbMostRecentNotes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMostRecentNotes.BackColor = System.Drawing.SystemColors.Control;
            this.xpTextBoxProvider.SetBorderColor(this.tbMostRecentNotes, System.Drawing.SystemColors.Highlight);
            this.tbMostRecentNotes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbMostRecentNotes.Location = new System.Drawing.Point(72, 72);
            this.tbMostRecentNotes.Name = "tbMostRecentNotes";
            this.tbMostRecentNotes.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbMostRecentNotes, true);
            this.tbMostRecentNotes.Size = new System.Drawing.Size(96, 14);
            this.tbMostRecentNotes.TabIndex = 8;
            // 
            // lblMostRecentNote
            // 
            this.lblMostRecentNote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMostRecentNote.Location = new System.Drawing.Point(11, 72);
            this.lblMostRecentNote.Name = "lblMostRecentNote";
            this.lblMostRecentNote.Size = new System.Drawing.Size(53, 18);
            this.lblMostRecentNote.TabIndex = 7;
            this.lblMostRecentNote.Text = "Notes:";
            this.lblMostRecentNote.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbNHTypes
            // 
            this.tbNHTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.xpTextBoxProvider.SetBorderColor(this.tbNHTypes, System.Drawing.SystemColors.Highlight);
            this.tbNHTypes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbNHTypes.Location = new System.Drawing.Point(72, 122);
            this.tbNHTypes.Multiline = true;
            this.tbNHTypes.Name = "tbNHTypes";
            this.tbNHTypes.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbNHTypes, true);
            this.tbNHTypes.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbNHTypes.Size = new System.Drawing.Size(96, 64);
            this.tbNHTypes.TabIndex = 6;
            // 
            // llblNHChange
            // 
            this.llblNHChange.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.llblNHChange.Location = new System.Drawing.Point(96, 192);
            this.llblNHChange.Name = "llblNHChange";
            this.llblNHChange.Size = new System.Drawing.Size(72, 18);
            this.llblNHChange.TabIndex = 5;
            this.llblNHChange.TabStop = true;
            this.llblNHChange.Text = "Change...";
            this.llblNHChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblNHChange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnNHChange_LinkClicked);
            // 
            // tbMostRecent
            // 
            this.tbMostRecent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.xpTextBoxProvider.SetBorderColor(this.tbMostRecent, System.Drawing.SystemColors.Highlight);
            this.tbMostRecent.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbMostRecent.Location = new System.Drawing.Point(72, 97);
            this.tbMostRecent.Name = "tbMostRecent";
            this.tbMostRecent.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbMostRecent, true);
            this.tbMostRecent.Size = new System.Drawing.Size(96, 14);
            this.tbMostRecent.TabIndex = 4;
            // 
            // lblNHTypes
            // 
            this.lblNHTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblNHTypes.Location = new System.Drawing.Point(8, 118);
            this.lblNHTypes.Name = "lblNHTypes";
            this.lblNHTypes.Size = new System.Drawing.Size(56, 18);
            this.lblNHTypes.TabIndex = 2;
            this.lblNHTypes.Text = "Types:";
            this.lblNHTypes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblMostRecent
            // 
            this.lblMostRecent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMostRecent.Location = new System.Drawing.Point(8, 97);
            this.lblMostRecent.Name = "lblMostRecent";
            this.lblMostRecent.Size = new System.Drawing.Size(56, 18);
            this.lblMostRecent.TabIndex = 1;
            this.lblMostRecent.Text = "Histories:";
            this.lblMostRecent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblNHSyncing
            // 
            this.lblNHSyncing.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNHSyncing.Location = new System.Drawing.Point(8, 48);
            this.lblNHSyncing.Name = "lblNHSyncing";
            this.lblNHSyncing.Size = new System.Drawing.Size(168, 16);
            this.lblNHSyncing.TabIndex = 0;
            this.lblNHSyncing.Text = "Syncing disabled.";
            this.lblNHSyncing.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // xpActivitiesInfo
            // 
            this.xpActivitiesInfo.BackColor = System.Drawing.Color.Transparent;
            this.xpActivitiesInfo.Controls.Add(this.tbActivityTypes);
            this.xpActivitiesInfo.Controls.Add(this.lblScheduled);
            this.xpActivitiesInfo.Controls.Add(this.lblSyncing);
            this.xpActivitiesInfo.Controls.Add(this.tbEnding);
            this.xpActivitiesInfo.Controls.Add(this.tbStarting);
            this.xpActivitiesInfo.Controls.Add(this.tbScheduled);
            this.xpActivitiesInfo.Controls.Add(this.llblActivitiesChange);
            this.xpActivitiesInfo.Controls.Add(this.lblActivityTypes);
            this.xpActivitiesInfo.Controls.Add(this.lblEnding);
            this.xpActivitiesInfo.Controls.Add(this.lblStarting);
            this.xpActivitiesInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.xpActivitiesInfo.HeaderText = "Activities Info";
            this.xpActivitiesInfo.Location = new System.Drawing.Point(8, 476);
            this.xpActivitiesInfo.Name = "xpActivitiesInfo";
            this.xpActivitiesInfo.Padding = new System.Windows.Forms.Padding(4, 44, 4, 4);
            this.xpActivitiesInfo.Size = new System.Drawing.Size(183, 232);
            this.xpActivitiesInfo.TabIndex = 19;
            this.xpActivitiesInfo.ThemeFormat.BodyColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpActivitiesInfo.ThemeFormat.BodyFont = new System.Drawing.Font("Tahoma", 8F);
            this.xpActivitiesInfo.ThemeFormat.BodyTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpActivitiesInfo.ThemeFormat.BorderColor = System.Drawing.Color.White;
            this.xpActivitiesInfo.ThemeFormat.ChevronDown = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDown4")));
            this.xpActivitiesInfo.ThemeFormat.ChevronDownHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDownHighlight4")));
            this.xpActivitiesInfo.ThemeFormat.ChevronUp = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUp4")));
            this.xpActivitiesInfo.ThemeFormat.ChevronUpHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUpHighlight4")));
            this.xpActivitiesInfo.ThemeFormat.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.xpActivitiesInfo.ThemeFormat.HeaderTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpActivitiesInfo.ThemeFormat.HeaderTextHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.xpActivitiesInfo.ThemeFormat.LeftHeaderColor = System.Drawing.Color.White;
            this.xpActivitiesInfo.ThemeFormat.RightHeaderColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpActivitiesInfo.Collapsed += new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox.CollapsedHandler(this.OnActivitiesInfo_Collapsed);
            this.xpActivitiesInfo.Expanded += new Steepvalley.Windows.Forms.ThemedControls.XPTaskBox.ExpandedHandler(this.OnActivitiesInfo_Expanded);
            // 
            // tbActivityTypes
            // 
            this.tbActivityTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.xpTextBoxProvider.SetBorderColor(this.tbActivityTypes, System.Drawing.SystemColors.Highlight);
            this.tbActivityTypes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbActivityTypes.Location = new System.Drawing.Point(72, 144);
            this.tbActivityTypes.Multiline = true;
            this.tbActivityTypes.Name = "tbActivityTypes";
            this.tbActivityTypes.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbActivityTypes, true);
            this.tbActivityTypes.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbActivityTypes.Size = new System.Drawing.Size(96, 56);
            this.tbActivityTypes.TabIndex = 10;
            // 
            // lblScheduled
            // 
            this.lblScheduled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblScheduled.Location = new System.Drawing.Point(8, 72);
            this.lblScheduled.Name = "lblScheduled";
            this.lblScheduled.Size = new System.Drawing.Size(60, 18);
            this.lblScheduled.TabIndex = 1;
            this.lblScheduled.Text = "Scheduled:";
            this.lblScheduled.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSyncing
            // 
            this.lblSyncing.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSyncing.Location = new System.Drawing.Point(8, 48);
            this.lblSyncing.Name = "lblSyncing";
            this.lblSyncing.Size = new System.Drawing.Size(160, 18);
            this.lblSyncing.TabIndex = 0;
            this.lblSyncing.Text = "Syncing disabled.";
            this.lblSyncing.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbEnding
            // 
            this.tbEnding.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.xpTextBoxProvider.SetBorderColor(this.tbEnding, System.Drawing.SystemColors.Highlight);
            this.tbEnding.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbEnding.Location = new System.Drawing.Point(72, 120);
            this.tbEnding.Name = "tbEnding";
            this.tbEnding.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbEnding, true);
            this.tbEnding.Size = new System.Drawing.Size(96, 14);
            this.tbEnding.TabIndex = 9;
            // 
            // tbStarting
            // 
            this.tbStarting.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.xpTextBoxProvider.SetBorderColor(this.tbStarting, System.Drawing.SystemColors.Highlight);
            this.tbStarting.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbStarting.Location = new System.Drawing.Point(72, 96);
            this.tbStarting.Name = "tbStarting";
            this.tbStarting.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbStarting, true);
            this.tbStarting.Size = new System.Drawing.Size(96, 14);
            this.tbStarting.TabIndex = 8;
            // 
            // tbScheduled
            // 
            this.tbScheduled.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.xpTextBoxProvider.SetBorderColor(this.tbScheduled, System.Drawing.SystemColors.Highlight);
            this.tbScheduled.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbScheduled.Location = new System.Drawing.Point(72, 72);
            this.tbScheduled.Name = "tbScheduled";
            this.tbScheduled.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbScheduled, true);
            this.tbScheduled.Size = new System.Drawing.Size(96, 14);
            this.tbScheduled.TabIndex = 7;
            // 
            // llblActivitiesChange
            // 
            this.llblActivitiesChange.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.llblActivitiesChange.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblActivitiesChange.Location = new System.Drawing.Point(96, 208);
            this.llblActivitiesChange.Name = "llblActivitiesChange";
            this.llblActivitiesChange.Size = new System.Drawing.Size(72, 18);
            this.llblActivitiesChange.TabIndex = 5;
            this.llblActivitiesChange.TabStop = true;
            this.llblActivitiesChange.Text = "Change...";
            this.llblActivitiesChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblActivitiesChange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnActivitiesChange_LinkClicked);
            // 
            // lblActivityTypes
            // 
            this.lblActivityTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblActivityTypes.Location = new System.Drawing.Point(8, 144);
            this.lblActivityTypes.Name = "lblActivityTypes";
            this.lblActivityTypes.Size = new System.Drawing.Size(60, 18);
            this.lblActivityTypes.TabIndex = 4;
            this.lblActivityTypes.Text = "Types:";
            this.lblActivityTypes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblEnding
            // 
            this.lblEnding.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblEnding.Location = new System.Drawing.Point(8, 120);
            this.lblEnding.Name = "lblEnding";
            this.lblEnding.Size = new System.Drawing.Size(60, 18);
            this.lblEnding.TabIndex = 3;
            this.lblEnding.Text = "Ending:";
            this.lblEnding.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblStarting
            // 
            this.lblStarting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblStarting.Location = new System.Drawing.Point(8, 96);
            this.lblStarting.Name = "lblStarting";
            this.lblStarting.Size = new System.Drawing.Size(60, 18);
            this.lblStarting.TabIndex = 2;
            this.lblStarting.Text = "Starting:";
            this.lblStarting.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // xpContactsInfo
            // 
            this.xpContactsInfo.BackColor = System.Drawing.Color.Transparent;
            this.xpContactsInfo.Controls.Add(this.tbGroups);
            this.xpContactsInfo.Controls.Add(this.lblNewContactsGroups);
            this.xpContactsInfo.Controls.Add(this.lblGroups);
            this.xpContactsInfo.Controls.Add(this.tbNewContactGroup);
            this.xpContactsInfo.Controls.Add(this.llblContactsChange);
            this.xpContactsInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.xpContactsInfo.HeaderText = "Contacts Info";
            this.xpContactsInfo.Location = new System.Drawing.Point(8, 260);
            this.xpContactsInfo.Name = "xpContactsInfo";
            this.xpContactsInfo.Padding = new System.Windows.Forms.Padding(4, 44, 4, 4);
            this.xpContactsInfo.Size = new System.Drawing.Size(183, 216);
            this.xpContactsInfo.TabIndex = 18;
            this.xpContactsInfo.ThemeFormat.BodyColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpContactsInfo.ThemeFormat.BodyFont = new System.Drawing.Font("Tahoma", 8F);
            this.xpContactsInfo.ThemeFormat.BodyTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpContactsInfo.ThemeFormat.BorderColor = System.Drawing.Color.White;
            this.xpContactsInfo.ThemeFormat.ChevronDown = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDown5")));
            this.xpContactsInfo.ThemeFormat.ChevronDownHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDownHighlight5")));
            this.xpContactsInfo.ThemeFormat.ChevronUp = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUp5")));
            this.xpContactsInfo.ThemeFormat.ChevronUpHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUpHighlight5")));
            this.xpContactsInfo.ThemeFormat.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.xpContactsInfo.ThemeFormat.HeaderTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpContactsInfo.ThemeFormat.HeaderTextHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.xpContactsInfo.ThemeFormat.LeftHeaderColor = System.Drawing.Color.White;
            this.xpContactsInfo.ThemeFormat.RightHeaderColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            // 
            // tbGroups
            // 
            this.xpTextBoxProvider.SetBorderColor(this.tbGroups, System.Drawing.SystemColors.Highlight);
            this.tbGroups.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbGroups.Location = new System.Drawing.Point(16, 106);
            this.tbGroups.Multiline = true;
            this.tbGroups.Name = "tbGroups";
            this.tbGroups.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbGroups, true);
            this.tbGroups.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbGroups.Size = new System.Drawing.Size(152, 80);
            this.tbGroups.TabIndex = 4;
            // 
            // lblNewContactsGroups
            // 
            this.lblNewContactsGroups.Location = new System.Drawing.Point(12, 48);
            this.lblNewContactsGroups.Name = "lblNewContactsGroups";
            this.lblNewContactsGroups.Size = new System.Drawing.Size(156, 18);
            this.lblNewContactsGroups.TabIndex = 1;
            this.lblNewContactsGroups.Text = "Add contacts to:";
            this.lblNewContactsGroups.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblGroups
            // 
            this.lblGroups.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGroups.Location = new System.Drawing.Point(12, 88);
            this.lblGroups.Name = "lblGroups";
            this.lblGroups.Size = new System.Drawing.Size(156, 18);
            this.lblGroups.TabIndex = 0;
            this.lblGroups.Text = "Sync selected groups:";
            this.lblGroups.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbNewContactGroup
            // 
            this.xpTextBoxProvider.SetBorderColor(this.tbNewContactGroup, System.Drawing.SystemColors.Highlight);
            this.tbNewContactGroup.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbNewContactGroup.Location = new System.Drawing.Point(16, 66);
            this.tbNewContactGroup.Name = "tbNewContactGroup";
            this.tbNewContactGroup.ReadOnly = true;
            this.xpTextBoxProvider.SetRenderTextbox(this.tbNewContactGroup, true);
            this.tbNewContactGroup.Size = new System.Drawing.Size(152, 14);
            this.tbNewContactGroup.TabIndex = 2;
            // 
            // llblContactsChange
            // 
            this.llblContactsChange.Location = new System.Drawing.Point(96, 192);
            this.llblContactsChange.Name = "llblContactsChange";
            this.llblContactsChange.Size = new System.Drawing.Size(72, 18);
            this.llblContactsChange.TabIndex = 3;
            this.llblContactsChange.TabStop = true;
            this.llblContactsChange.Text = "Change...";
            this.llblContactsChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblContactsChange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnContactsChange_LinkClicked);
            // 
            // xpAccountInfo
            // 
            this.xpAccountInfo.BackColor = System.Drawing.Color.Transparent;
            this.xpAccountInfo.Controls.Add(this.btnResetUserPassword);
            this.xpAccountInfo.Controls.Add(this.lblAcountTypeName);
            this.xpAccountInfo.Controls.Add(this.lblPIMType);
            this.xpAccountInfo.Controls.Add(this.lblPELTERIAUserInfo);
            this.xpAccountInfo.Controls.Add(this.lblDBUserInfo);
            this.xpAccountInfo.Controls.Add(this.lblProfile);
            this.xpAccountInfo.Controls.Add(this.llblChangeProfile);
            this.xpAccountInfo.Controls.Add(this.btnCreateProfile);
            this.xpAccountInfo.Controls.Add(this.llblDBUserInfo);
            this.xpAccountInfo.Controls.Add(this.llblPELTERIAUserInfo);
            this.xpAccountInfo.Controls.Add(this.btnUserSyncNow);
            this.xpAccountInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.xpAccountInfo.HeaderText = "PELTERIA User Account Info";
            this.xpAccountInfo.Location = new System.Drawing.Point(8, 0);
            this.xpAccountInfo.Name = "xpAccountInfo";
            this.xpAccountInfo.Padding = new System.Windows.Forms.Padding(4, 44, 4, 4);
            this.xpAccountInfo.Size = new System.Drawing.Size(183, 260);
            this.xpAccountInfo.TabIndex = 14;
            this.xpAccountInfo.ThemeFormat.BodyColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            this.xpAccountInfo.ThemeFormat.BodyFont = new System.Drawing.Font("Tahoma", 8F);
            this.xpAccountInfo.ThemeFormat.BodyTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpAccountInfo.ThemeFormat.BorderColor = System.Drawing.Color.White;
            this.xpAccountInfo.ThemeFormat.ChevronDown = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDown6")));
            this.xpAccountInfo.ThemeFormat.ChevronDownHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronDownHighlight6")));
            this.xpAccountInfo.ThemeFormat.ChevronUp = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUp6")));
            this.xpAccountInfo.ThemeFormat.ChevronUpHighlight = ((System.Drawing.Bitmap)(resources.GetObject("resource.ChevronUpHighlight6")));
            this.xpAccountInfo.ThemeFormat.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.xpAccountInfo.ThemeFormat.HeaderTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
            this.xpAccountInfo.ThemeFormat.HeaderTextHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.xpAccountInfo.ThemeFormat.LeftHeaderColor = System.Drawing.Color.White;
            this.xpAccountInfo.ThemeFormat.RightHeaderColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(210)))), ((int)(((byte)(240)))));
            // 
            // btnResetUserPassword
            // 
            this.btnResetUserPassword.Location = new System.Drawing.Point(8, 206);
            this.btnResetUserPassword.Name = "btnResetUserPassword";
            this.btnResetUserPassword.Size = new System.Drawing.Size(167, 23);
            this.btnResetUserPassword.TabIndex = 18;
            this.btnResetUserPassword.Text = "Reset user password...";
            this.btnResetUserPassword.UseVisualStyleBackColor = true;
            // 
            // lblAcountTypeName
            // 
            this.lblAcountTypeName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAcountTypeName.Location = new System.Drawing.Point(8, 185);
            this.lblAcountTypeName.Name = "lblAcountTypeName";
            this.lblAcountTypeName.Size = new System.Drawing.Size(167, 21);
            this.lblAcountTypeName.TabIndex = 17;
            this.lblAcountTypeName.Text = "N/A";
            // 
            // lblPIMType
            // 
            this.lblPIMType.AutoSize = true;
            this.lblPIMType.Location = new System.Drawing.Point(8, 170);
            this.lblPIMType.Name = "lblPIMType";
            this.lblPIMType.Size = new System.Drawing.Size(57, 13);
            this.lblPIMType.TabIndex = 16;
            this.lblPIMType.Text = "Sync with:";
            // 
            // lblPELTERIAUserInfo
            // 
            this.lblPELTERIAUserInfo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPELTERIAUserInfo.Location = new System.Drawing.Point(8, 48);
            this.lblPELTERIAUserInfo.Name = "lblPELTERIAUserInfo";
            this.lblPELTERIAUserInfo.Size = new System.Drawing.Size(128, 18);
            this.lblPELTERIAUserInfo.TabIndex = 14;
            this.lblPELTERIAUserInfo.Text = "PELTERIA User:";
            this.lblPELTERIAUserInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDBUserInfo
            // 
            this.lblDBUserInfo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDBUserInfo.Location = new System.Drawing.Point(8, 88);
            this.lblDBUserInfo.Name = "lblDBUserInfo";
            this.lblDBUserInfo.Size = new System.Drawing.Size(128, 18);
            this.lblDBUserInfo.TabIndex = 13;
            this.lblDBUserInfo.Text = "Act! User:";
            this.lblDBUserInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblProfile
            // 
            this.lblProfile.Location = new System.Drawing.Point(8, 128);
            this.lblProfile.Name = "lblProfile";
            this.lblProfile.Size = new System.Drawing.Size(152, 18);
            this.lblProfile.TabIndex = 11;
            this.lblProfile.Text = "Current profile:";
            this.lblProfile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // llblChangeProfile
            // 
            this.llblChangeProfile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblChangeProfile.LinkArea = new System.Windows.Forms.LinkArea(0, 35);
            this.llblChangeProfile.Location = new System.Drawing.Point(8, 144);
            this.llblChangeProfile.Name = "llblChangeProfile";
            this.llblChangeProfile.Size = new System.Drawing.Size(104, 17);
            this.llblChangeProfile.TabIndex = 10;
            this.llblChangeProfile.TabStop = true;
            this.llblChangeProfile.Text = "N/A";
            this.llblChangeProfile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.llblChangeProfile.UseCompatibleTextRendering = true;
            this.llblChangeProfile.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeProfile_LinkClicked);
            // 
            // btnCreateProfile
            // 
            this.btnCreateProfile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCreateProfile.Location = new System.Drawing.Point(8, 232);
            this.btnCreateProfile.Name = "btnCreateProfile";
            this.btnCreateProfile.Size = new System.Drawing.Size(89, 23);
            this.btnCreateProfile.TabIndex = 6;
            this.btnCreateProfile.Text = "Create &Profile";
            // 
            // llblDBUserInfo
            // 
            this.llblDBUserInfo.AutoSize = true;
            this.llblDBUserInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblDBUserInfo.LinkArea = new System.Windows.Forms.LinkArea(0, 35);
            this.llblDBUserInfo.Location = new System.Drawing.Point(8, 104);
            this.llblDBUserInfo.Name = "llblDBUserInfo";
            this.llblDBUserInfo.Size = new System.Drawing.Size(23, 18);
            this.llblDBUserInfo.TabIndex = 3;
            this.llblDBUserInfo.TabStop = true;
            this.llblDBUserInfo.Text = "N/A";
            this.llblDBUserInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.llblDBUserInfo.UseCompatibleTextRendering = true;
            this.llblDBUserInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnDBUserInfo_LinkClicked);
            // 
            // llblPELTERIAUserInfo
            // 
            this.llblPELTERIAUserInfo.AutoSize = true;
            this.llblPELTERIAUserInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblPELTERIAUserInfo.LinkArea = new System.Windows.Forms.LinkArea(0, 40);
            this.llblPELTERIAUserInfo.Location = new System.Drawing.Point(8, 64);
            this.llblPELTERIAUserInfo.Name = "llblPELTERIAUserInfo";
            this.llblPELTERIAUserInfo.Size = new System.Drawing.Size(23, 18);
            this.llblPELTERIAUserInfo.TabIndex = 2;
            this.llblPELTERIAUserInfo.TabStop = true;
            this.llblPELTERIAUserInfo.Text = "N/A";
            this.llblPELTERIAUserInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.llblPELTERIAUserInfo.UseCompatibleTextRendering = true;
            this.llblPELTERIAUserInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnPELTERIAUserInfo_LinkClicked);
            // 
            // btnUserSyncNow
            // 
            this.btnUserSyncNow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnUserSyncNow.Location = new System.Drawing.Point(100, 232);
            this.btnUserSyncNow.Name = "btnUserSyncNow";
            this.btnUserSyncNow.Size = new System.Drawing.Size(75, 23);
            this.btnUserSyncNow.TabIndex = 7;
            this.btnUserSyncNow.Text = "Sync &Now";
            // 
            // ofdLoadProfile
            // 
            this.ofdLoadProfile.Filter = "PELTERIA configuration files (*.pelteria)|*.pelteria";
            this.ofdLoadProfile.Title = "MelneBex - Classic";
            // 
            // sfdSaveProfile
            // 
            this.sfdSaveProfile.Filter = "PELTERIA configuration files (*.pelteria)|*.pelteria";
            this.sfdSaveProfile.Title = "MelneBex - Classic";
            // 
            // pnlSyncDisplay
            // 
            this.pnlSyncDisplay.Controls.Add(this.gbSyncDisplay);
            this.pnlSyncDisplay.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlSyncDisplay.Location = new System.Drawing.Point(216, 429);
            this.pnlSyncDisplay.Name = "pnlSyncDisplay";
            this.pnlSyncDisplay.Size = new System.Drawing.Size(736, 152);
            this.pnlSyncDisplay.TabIndex = 12;
            // 
            // gbSyncDisplay
            // 
            this.gbSyncDisplay.Controls.Add(this.tbSyncDisplay);
            this.gbSyncDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSyncDisplay.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbSyncDisplay.Location = new System.Drawing.Point(0, 0);
            this.gbSyncDisplay.Name = "gbSyncDisplay";
            this.gbSyncDisplay.Size = new System.Drawing.Size(736, 152);
            this.gbSyncDisplay.TabIndex = 12;
            this.gbSyncDisplay.TabStop = false;
            this.gbSyncDisplay.Text = "Sync messages";
            // 
            // tbSyncDisplay
            // 
            this.tbSyncDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbSyncDisplay.Location = new System.Drawing.Point(3, 17);
            this.tbSyncDisplay.Multiline = true;
            this.tbSyncDisplay.Name = "tbSyncDisplay";
            this.tbSyncDisplay.ReadOnly = true;
            this.tbSyncDisplay.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbSyncDisplay.Size = new System.Drawing.Size(730, 132);
            this.tbSyncDisplay.TabIndex = 0;
            // 
            // splSyncDisplay
            // 
            this.splSyncDisplay.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splSyncDisplay.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splSyncDisplay.Location = new System.Drawing.Point(216, 426);
            this.splSyncDisplay.Name = "splSyncDisplay";
            this.splSyncDisplay.Size = new System.Drawing.Size(736, 3);
            this.splSyncDisplay.TabIndex = 13;
            this.splSyncDisplay.TabStop = false;
            // 
            // dgUserAccounts
            // 
            this.dgUserAccounts.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgUserAccounts.CaptionText = "MelneBex - Classic User Accounts";
            this.dgUserAccounts.DataMember = "";
            this.dgUserAccounts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgUserAccounts.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgUserAccounts.Location = new System.Drawing.Point(216, 28);
            this.dgUserAccounts.Name = "dgUserAccounts";
            this.dgUserAccounts.ReadOnly = true;
            this.dgUserAccounts.Size = new System.Drawing.Size(736, 398);
            this.dgUserAccounts.TabIndex = 14;
            this.dgUserAccounts.CurrentCellChanged += new System.EventHandler(this.OnUserAccounts_CurrentCellChanged);
            this.dgUserAccounts.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnUserAccounts_MouseClick);
            this.dgUserAccounts.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnUserAccounts_MouseMove);
            this.dgUserAccounts.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnUserAccounts_MouseUp);
            // 
            // gbMainSeparator
            // 
            this.gbMainSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbMainSeparator.Location = new System.Drawing.Point(0, 24);
            this.gbMainSeparator.Name = "gbMainSeparator";
            this.gbMainSeparator.Size = new System.Drawing.Size(952, 4);
            this.gbMainSeparator.TabIndex = 15;
            this.gbMainSeparator.TabStop = false;
            // 
            // hpHelpProvider
            // 
            this.hpHelpProvider.HelpNamespace = "";
            // 
            // contextMenuStripRightClick
            // 
            this.contextMenuStripRightClick.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.syncDataInfoToolStripMenuItem,
            this.userStatisticsToolStripMenuItem,
            this.cancelSyncToolStripMenuItem});
            this.contextMenuStripRightClick.Name = "contextMenuStripRightClick";
            this.contextMenuStripRightClick.Size = new System.Drawing.Size(147, 70);
            // 
            // syncDataInfoToolStripMenuItem
            // 
            this.syncDataInfoToolStripMenuItem.Name = "syncDataInfoToolStripMenuItem";
            this.syncDataInfoToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.syncDataInfoToolStripMenuItem.Text = "Review Data";
            this.syncDataInfoToolStripMenuItem.Click += new System.EventHandler(this.SyncDataInfoToolStipMenuItem_Click);
            // 
            // userStatisticsToolStripMenuItem
            // 
            this.userStatisticsToolStripMenuItem.Name = "userStatisticsToolStripMenuItem";
            this.userStatisticsToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.userStatisticsToolStripMenuItem.Text = "User Statistics";
            this.userStatisticsToolStripMenuItem.Click += new System.EventHandler(this.UserStatisticsToolStripMenuItem_Click);
            // 
            // cancelSyncToolStripMenuItem
            // 
            this.cancelSyncToolStripMenuItem.Name = "cancelSyncToolStripMenuItem";
            this.cancelSyncToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.cancelSyncToolStripMenuItem.Text = "Cancel Sync";
            this.cancelSyncToolStripMenuItem.Click += new System.EventHandler(this.CancelSyncToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(952, 603);
            this.Controls.Add(this.gbMainSeparator);
            this.Controls.Add(this.dgUserAccounts);
            this.Controls.Add(this.splSyncDisplay);
            this.Controls.Add(this.pnlSyncDisplay);
            this.Controls.Add(this.xpPanel);
            this.Controls.Add(this.sbarMainForm);
            this.Controls.Add(this.tbMainToolbar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(550, 350);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnForm_Closing);
            ((System.ComponentModel.ISupportInitialize)(this.sbpNextSyncSchedule)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpSyncStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpConnectionStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpUpgrades)).EndInit();
            this.xpPanel.ResumeLayout(false);
            this.xpOpportunityMappingInfo.ResumeLayout(false);
            this.xpOpportunityMappingInfo.PerformLayout();
            this.xpMappingInfo.ResumeLayout(false);
            this.xpMappingInfo.PerformLayout();
            this.xpOpportunityInfo.ResumeLayout(false);
            this.xpOpportunityInfo.PerformLayout();
            this.xpNHistoriesInfo.ResumeLayout(false);
            this.xpNHistoriesInfo.PerformLayout();
            this.xpActivitiesInfo.ResumeLayout(false);
            this.xpActivitiesInfo.PerformLayout();
            this.xpContactsInfo.ResumeLayout(false);
            this.xpContactsInfo.PerformLayout();
            this.xpAccountInfo.ResumeLayout(false);
            this.xpAccountInfo.PerformLayout();
            this.pnlSyncDisplay.ResumeLayout(false);
            this.gbSyncDisplay.ResumeLayout(false);
            this.gbSyncDisplay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgUserAccounts)).EndInit();
            this.contextMenuStripRightClick.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}
