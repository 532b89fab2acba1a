/*
 * Loads saved sync settings into the user wizard's panels and reads them from the wizard's
 * DTOUserWizardData, the database cache and the new user from the UserWizardController.
 * InitSelectedGroupsToSync checks the stored groups in the tstvGroups tree, decides whether to
 * check the per-user auto-sync group, and picks the group for new contacts. The activities and
 * notes/history panels fill their combo boxes and checked lists, then tick the saved types. The
 * two mapping panes copy field lists from the cache when the user has none, rewrite QSales slots
 * for Pro accounts, and show a text summary plus the list of mapped fields. The tree must already
 * hold nodes whose Tag is a PELTERIAGroup, and the m_isFormInitialized flag is lowered around
 * programmatic check changes.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Windows.Forms;
using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.Shared.Resources;
using MelneBex.ControlLib;

namespace MelneBex.PELTERIA.WinUI.Forms
{
	public partial class UserWizardForm : MelneBex.PELTERIA.WinUI.BaseForms.BaseWizardForm
	{
        #region private methods
        /// <summary>
        /// Init the tree view with synced groups
        /// </summary>
        /// <param name="fullName"></param>
        private void InitSelectedGroupsToSync(string fullName)
        {
            // Reused twice: first for each stored group found in the tree, then for a temporary
            // group that is built only so GroupHelper.findGroupNode can locate the auto-sync node.
            PELTERIAGroup group;

            // Collects the PELTERIAGroup objects held by tree nodes whose id matches one of the
            // saved GroupsToSyncGUIDs. Stored GUIDs that match no node are dropped here, and the
            // count comparison further down relies on that.
            ArrayList alSelectedGroups = new ArrayList();
            InitSelectedGroups(alSelectedGroups, tstvGroups.Nodes, ((DTOUserWizardData)Controller.Data).CurrentFilter.GroupsToSyncGUIDs);
            // ToArray always returns an array, so pelteriaGroupList is empty rather than null when
            // nothing matched, and its Length can be used below.
            PELTERIAGroup[] pelteriaGroupList = (PELTERIAGroup[])alSelectedGroups.ToArray(typeof(PELTERIAGroup));


            if (pelteriaGroupList != null)
            {
                for (int i = 0; i < pelteriaGroupList.Length; i++)
                {
                    group = (PELTERIAGroup)pelteriaGroupList[i];
                    if (group != null)
                    {
                        // Each found group is looked up again in the tree so the node that shows
                        // it can be checked and selected. When several groups match, the last one
                        // processed stays selected until the auto-sync node takes the selection.
                        TreeNode node = GroupHelper.findGroupNode(group, tstvGroups.Nodes);
                        if (node != null)
                        {
                            // The flag is false only while SetChecked runs and is set back to true
                            // before SelectedNode changes, so any code that reads it during the
                            // check sees the form as not initialized.
                            m_isFormInitialized = false;
                            tstvGroups.SetChecked(node, MelneBex.ControlLib.CheckState.Checked);
                            m_isFormInitialized = true;
                            tstvGroups.SelectedNode = node;
                        }
                    }

                }
            }
            // The auto-sync group is named from the user's full name, so each user has a separate
            // node. For example, fullName "Ann Lee" gives "-Auto-Sync-PELTERIA-Ann Lee". Only the
            // name and description are set on this object, and it serves only as the search key.
            group = new PELTERIAGroup();
            group.Name = "-Auto-Sync-PELTERIA-" + fullName;
            group.Description = "PELTERIA Auto Sync group";

            // When no node carries this name, the tree is left unchanged and the new-contacts
            // fallback to the auto-sync group below is skipped.
            TreeNode autoSyncgroupNode = GroupHelper.findGroupNode(group, tstvGroups.Nodes);
            if (autoSyncgroupNode != null)
            {
                m_isFormInitialized = false;

                // A Pro account always gets the auto-sync group checked. Other account types get
                // it checked only when the test below holds.
                if (IsAccountPro(((DTOUserWizardData)Controller.Data).CurrentFilter.AccountTypeName))
                    tstvGroups.SetChecked(autoSyncgroupNode, MelneBex.ControlLib.CheckState.Checked);
                else
                {
                    // GetDatabaseCache can return null, and then the auto-sync node stays as it is
                    // for non-Pro accounts.
                    DTODBCache dto = GetDatabaseCache();
                    if (dto != null)
                    {
                        // The limit comes from the form's account type and plus type fields, not
                        // from the filter's AccountTypeName used in the Pro test above.
                        int iMaxContactsNo = GetMaxContactsNo(m_accountTypeName, m_pelteriaPlusType);
                        // The auto-sync node is checked in two cases. The first is that the
                        // database holds more contacts than the limit and none of the saved groups
                        // were found. The second is that the number of groups found differs from
                        // the number of stored GUIDs, with a null GUID array counted as zero. For
                        // example, 3 stored GUIDs of which only 2 exist in the tree gives 2 != 3,
                        // so the node is checked. A GUID listed twice adds its group twice, so the
                        // counts still agree.
                        if (((dto.DBContactsNumber > iMaxContactsNo && pelteriaGroupList.Length == 0) || alSelectedGroups.Count != (((DTOUserWizardData)Controller.Data).CurrentFilter.GroupsToSyncGUIDs ?? new string[0]).Length))
                            tstvGroups.SetChecked(autoSyncgroupNode, MelneBex.ControlLib.CheckState.Checked);
                    }
                }
                // Logs the resulting check state, whichever branch ran.
                log.Debug("Auto-sync group node checked: " + autoSyncgroupNode.Checked.ToString());

                m_isFormInitialized = true;
                // The auto-sync node ends up selected even when it was left unchecked, and this
                // replaces any selection made in the loop above.
                tstvGroups.SelectedNode = autoSyncgroupNode;
            }

            // Picks the group for new contacts. A saved GUID is looked up only among the groups
            // found in the tree. If the GUID is missing, empty or not found, the auto-sync node's
            // group is used. With no auto-sync node either, m_selectedNewContactGroup and the text
            // box keep their earlier values.
            if (((DTOUserWizardData)Controller.Data).CurrentFilter.GroupForNewContactsGUID != null && ((DTOUserWizardData)Controller.Data).CurrentFilter.GroupForNewContactsGUID != "" )
            {
                // Searching pelteriaGroupList means a group for new contacts has to be one of the
                // groups selected for sync to be shown by name.
                m_selectedNewContactGroup = GetPELTERIAGroup(((DTOUserWizardData)Controller.Data).CurrentFilter.GroupForNewContactsGUID, pelteriaGroupList);
                if (m_selectedNewContactGroup != null)
                    tbGroupForNewContacts.Text = m_selectedNewContactGroup.Name;
                else
                {
                    if (autoSyncgroupNode != null)
                    {
                        // The node's Tag holds the tree's own group object, not the temporary
                        // search object built above, so the stored group carries its real id.
                        m_selectedNewContactGroup = (PELTERIAGroup)autoSyncgroupNode.Tag;
                        tbGroupForNewContacts.Text = autoSyncgroupNode.Text;
                    }
                }
            }
            else
            {
                if (autoSyncgroupNode != null)
                {
                    m_selectedNewContactGroup = (PELTERIAGroup)autoSyncgroupNode.Tag;
                    tbGroupForNewContacts.Text = autoSyncgroupNode.Text;
                }
            }
        }

        /// <summary>
        /// Gets the group from the list that has guid
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="pelteriaGroupList"></param>
        /// <returns></returns>
        private PELTERIAGroup GetPELTERIAGroup(string guid, PELTERIAGroup[] pelteriaGroupList)
        {
            // Linear scan that returns the first group whose id, converted to a string, equals
            // guid exactly (ordinal and case-sensitive). It returns null when there is no match or
            // the array is empty.
            for (int i = 0; i < pelteriaGroupList.Length; i++)
            {
                if (pelteriaGroupList[i].id.ToString().Equals(guid))
                {
                    return pelteriaGroupList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Init the list of selected groups
        /// </summary>
        /// <param name="alSelectedGroups"></param>
        /// <param name="pelteriaGroupGUIDs"></param>
        private void InitSelectedGroups(ArrayList alSelectedGroups, TreeNodeCollection nodes, string[] pelteriaGroupGUIDs)
        {
            // Depth-first walk of the tree that adds each node's group to alSelectedGroups once
            // for every matching GUID entry. Any exception ends the walk, and groups added before
            // the failure stay in the list.
            try
            {
                PELTERIAGroup group;
                TreeNode node;
                string pelteriaGroupGUID = "";
                if (nodes != null)
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        node = nodes[i];
                        // Every node's Tag is cast to PELTERIAGroup. A Tag of another type throws
                        // InvalidCastException, which the catch below turns into a warning.
                        group = (PELTERIAGroup)node.Tag;
                        // When the GUID array is null, nothing is added and child nodes are not
                        // visited, so the result is an empty list.
                        if (pelteriaGroupGUIDs != null)
                        {
                            for (int j = 0; j < pelteriaGroupGUIDs.Length; j++)
                            {
                                pelteriaGroupGUID = pelteriaGroupGUIDs[j];
                                // A group with an empty id is never selected, even when the GUID
                                // array holds an empty string.
                                if (group.id == pelteriaGroupGUID && group.id != "")
                                    alSelectedGroups.Add(group);
                            }
                            // Recurses into children under the same GUID array, so stored groups
                            // are found at any depth.
                            if (node.Nodes.Count > 0)
                                InitSelectedGroups(alSelectedGroups, node.Nodes, pelteriaGroupGUIDs);
                        }
                    }
            }
            catch (Exception ex)
            {
                string msg = "Error saving selected groups: " + ex.Message;
                // The failure is only logged. The caller carries on with whatever groups were
                // collected, which can change the count comparison for the auto-sync group.
                log.Warn(msg);
            }
        }

        #endregion

        #region Controls init methods

        /// <summary>
        /// Init all the activities panel controls
        /// </summary>
        /// <param name="dtoUserWizardData"></param>
        private void InitActivitiesPanelControls(DTOUserWizardData dtoUserWizardData)
        {
            log.Debug("InitActivitiesPanelControls");

			// Each combo box gets its DataSource, DisplayMember and ValueMember before
			// SelectedValue is assigned below. A SelectedValue set before binding would have no
			// items to match against.
			cmbScheduled.DataSource = ResourceUtils.createScheduledForList();
			cmbScheduled.DisplayMember = "Data";
			cmbScheduled.ValueMember = "EnumValue";

			cmbStarting.DataSource = ResourceUtils.createActivityStartingList();
			cmbStarting.DisplayMember = "Data";
			cmbStarting.ValueMember = "EnumValue";

			cmbEnding.DataSource = ResourceUtils.createActivityEndingList();
			cmbEnding.DisplayMember = "Data";
			cmbEnding.ValueMember = "EnumValue";

            cbSyncActivities.Checked = dtoUserWizardData.CurrentFilter.SyncActivities;
			// The filter's enum values are passed as ints. A value selects an item only when it
			// equals that item's EnumValue.
			cmbScheduled.SelectedValue = (int)dtoUserWizardData.CurrentFilter.SyncActivitiesFor;
			cmbStarting.SelectedValue = (int)dtoUserWizardData.CurrentFilter.SyncActivitiesStarting;
			cmbEnding.SelectedValue = (int)dtoUserWizardData.CurrentFilter.SyncActivitiesEnding;
			cbSyncClearedActivities.Checked = dtoUserWizardData.CurrentFilter.SyncClearedActivities;
            // Activity types come from the database cache. With no cache, clbActivities keeps its
            // current items and no saved types are ticked.
            DTODBCache dtoDBCache = GetDatabaseCache();
            if (dtoDBCache != null)
                InitActivityTypes(dtoDBCache.ActivityTypeList, dtoUserWizardData.CurrentFilter.ActivityTypesToSync);
            log.Debug("/InitActivitiesPanelControls");
        }

        /// <summary>
        /// Init the activity type comboBox
        /// </summary>
        /// <param name="pelteriaActivityTypeList"></param>
        private void InitActivityTypes(PELTERIAActivityType[] pelteriaActivityTypeList, PELTERIAActivityType[] selectedActivityTypeList)
        {
            log.Debug("InitActivityTypes");
            // Clear runs before BeginUpdate, so the list is repainted empty once before the batch
            // of additions starts.
            clbActivities.Items.Clear();

            clbActivities.BeginUpdate();
            PELTERIAActivityType dtoHHCAT;
            for (int i = 0; i < pelteriaActivityTypeList.Length; i++)
            {
                dtoHHCAT = pelteriaActivityTypeList[i];
                // An activity type with id -1 is never listed, so a saved type with that entry's
                // name finds nothing to tick.
                if (dtoHHCAT.id != -1)
                    clbActivities.Items.Add(dtoHHCAT);
            }
            // Saved types are ticked inside the BeginUpdate/EndUpdate pair, so the list is
            // repainted once, after both the items and their checks are in place.
            if (selectedActivityTypeList != null)
                InitSelectedActivityTypesToSync(selectedActivityTypeList);
            clbActivities.EndUpdate();
           
            log.Debug("/InitActivityTypes");
        }

        private void InitSelectedActivityTypesToSync(PELTERIAActivityType[] selectedActivityTypeList)
        {
            log.Debug("InitSelectedActivityTypesToSync");
            PELTERIAActivityType selectedDBAT;
            PELTERIAActivityType dbAT;
            // Matches saved types to listed items by name, not by id. Every listed item whose name
            // equals a saved name is ticked, and a saved name absent from the list is ignored. The
            // work is saved count times listed count comparisons.
            for (int i = 0; i < selectedActivityTypeList.Length; i++)
            {
                selectedDBAT = selectedActivityTypeList[i];
                for (int j = 0; j < clbActivities.Items.Count; j++)
                {
                    dbAT = (PELTERIAActivityType)clbActivities.Items[j];
                    if (dbAT.name == selectedDBAT.name)
                    	clbActivities.SetItemChecked(j,true);
                }
            }
            log.Debug("/InitSelectedActivityTypesToSync");
        }

        /// <summary>
        /// Init all the Notes/History panel controls
        /// </summary>
        /// <param name="dtoUserWizardData"></param>
        private void InitNotesHistoryPanelControls(DTOUserWizardData dtoUserWizardData)
        {
            log.Debug("InitNotesHistoryPanelControls");

            cmbNumberHToSync.DataSource = ResourceUtils.createNoHToSyncList();
            cmbNumberHToSync.DisplayMember = "Data";
            cmbNumberHToSync.ValueMember = "EnumValue";

            cmbNumberNToSync.DataSource = ResourceUtils.createNoNToSyncList();
            cmbNumberNToSync.DisplayMember = "Data";
            cmbNumberNToSync.ValueMember = "EnumValue";

            // The notes/history checkbox is cleared only when both the history and the notes
            // counts are the ALL value. Any limit on either one checks it.
            if (dtoUserWizardData.CurrentFilter.NumberHToSync.Equals(NumberHToSync.ALLH) && dtoUserWizardData.CurrentFilter.NumberNToSync.Equals(NumberNToSync.ALLN))
                cbSyncNH.Checked = false;
            else
                cbSyncNH.Checked = true;

            // If the saved value matches no item in the list, SelectedValue reads back null and
            // the second entry (index 1) is chosen instead. That fallback needs at least two items
            // in each list.
            cmbNumberHToSync.SelectedValue = (int)dtoUserWizardData.CurrentFilter.NumberHToSync;
            if (cmbNumberHToSync.SelectedValue == null)
                cmbNumberHToSync.SelectedIndex = 1;

            cmbNumberNToSync.SelectedValue = (int)dtoUserWizardData.CurrentFilter.NumberNToSync;
            if (cmbNumberNToSync.SelectedValue == null)
                cmbNumberNToSync.SelectedIndex = 1;

            // Notes/history types also come from the database cache, and no cache leaves
            // clbNHistories unchanged.
            DTODBCache dtoDBCache = GetDatabaseCache();
            if (dtoDBCache != null)
                InitNHTypes(dtoDBCache.NHTypeList, dtoUserWizardData.CurrentFilter.NHTypesToSync);
            log.Debug("/InitNotesHistoryPanelControls");
        }

        /// <summary>
        /// Init the N/H type comboBox
        /// </summary>
        /// <param name="pelteriaNHTypeList"></param>
        private void InitNHTypes(PELTERIANoteHistoryType[] pelteriaNHTypeList, PELTERIANoteHistoryType[] selectedNHTypeList)
        {
            log.Debug("InitNHTypes");

            clbNHistories.Items.Clear();

            clbNHistories.BeginUpdate();
            PELTERIANoteHistoryType dtoHHCNHT;
            // Unlike the activity list, every note/history type is added with no id filter.
            for (int i = 0; i < pelteriaNHTypeList.Length; i++)
            {
                dtoHHCNHT = pelteriaNHTypeList[i];
                clbNHistories.Items.Add(dtoHHCNHT);
            }
            if (selectedNHTypeList != null)
                InitSelectedNoteHistoryTypesToSync(selectedNHTypeList);
            clbNHistories.EndUpdate();
            log.Debug("/InitNHTypes");
        }

        private void InitSelectedNoteHistoryTypesToSync(PELTERIANoteHistoryType[] selectedNHTypeList)
        {
            log.Debug("InitSelectedNoteHistoryTypesToSync");
            PELTERIANoteHistoryType selectedHHCNHT;
            PELTERIANoteHistoryType pelteriaNHT;

            // Ticks every listed note/history type whose name equals a saved one, the same way the
            // activity types are ticked. Names that match nothing are ignored.
            for (int i = 0; i < selectedNHTypeList.Length; i++)
            {
                selectedHHCNHT = selectedNHTypeList[i];
                for (int j = 0; j < clbNHistories.Items.Count; j++)
                {
                    pelteriaNHT = (PELTERIANoteHistoryType)clbNHistories.Items[j];
                    if (pelteriaNHT.name == selectedHHCNHT.name)
                    	clbNHistories.SetItemChecked(j,true);
                }
            }
            log.Debug("/InitSelectedNoteHistoryTypesToSync");
        }

        #endregion

   
        /// <summary>
        /// Sets the selected opportunity mapping info
        /// </summary>
        private void InitOpportunityMappingInfoPane()
        {
            DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)Controller.Data;
            PELTERIAUser user = ((UserWizardController)Controller).GetNewUser();

            // Basic accounts cannot sync opportunities, so the checkbox is cleared and all mapping
            // controls are disabled. For other accounts the mapping controls follow the checkbox's
            // current state, and the checkbox itself is left as it is.
            if (IsAccountBasic(this.m_accountTypeName))
            {
                cbSyncOpportunities.Enabled = false;
                cbSyncOpportunities.Checked = false;
                tbOppMappedFields.Enabled = false;
                lbOppMappedFields.Enabled = false;
                llblChangeOppFieldMapping.Enabled = false;
            }
            else
            {
                tbOppMappedFields.Enabled = cbSyncOpportunities.Checked;
                lbOppMappedFields.Enabled = cbSyncOpportunities.Checked;
                llblChangeOppFieldMapping.Enabled = cbSyncOpportunities.Checked;
            }

            // Without a new user from the controller, the summary text and the mapped-field list
            // are left untouched.
            if (user != null)
            {
                PELTERIAOpportunityFieldInfo[] pelteriaFieldInfoList = user.OpportunityFieldInfoList;
                DTOOpportunityFieldInfo[] dtoOpportunityFieldInfoList = user.DTOOpportunityFieldInfoList;
                // A null opportunity field list means the user has no mapping yet, so one is
                // borrowed from the cached database user whose DBUserName matches the text box,
                // compared after ToUpper on both sides.
                if (pelteriaFieldInfoList == null) // this is new user
                {
                    DTODBCache dtoDBCache = GetDatabaseCache();
                    if (dtoDBCache != null)
                    {
                        for (int j = 0; j < dtoDBCache.DBUserInfoList.Length; j++)
                        {
                            if (dtoDBCache.UserList[j].DBUserName.ToUpper() == this.tbDBUserName.Text.ToUpper())
                            {
                                pelteriaFieldInfoList = dtoDBCache.UserList[j].OpportunityFieldInfoList;
                                dtoOpportunityFieldInfoList = dtoDBCache.UserList[j].DTOOpportunityFieldInfoList;
                                // Setting j to the bound stops the loop at the first match. When
                                // nothing matches, both local lists stay null.
                                j = dtoDBCache.DBUserInfoList.Length;
                            }
                        }
                        // The user receives cloned lists only when it has no DTO list yet. The
                        // local variables keep pointing at the cache's lists, and the summary
                        // below is built from those.
                        if (user.DTOOpportunityFieldInfoList == null)
                        {
                            user.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(dtoOpportunityFieldInfoList);
                            user.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(pelteriaFieldInfoList);
                        }
                    }
                }

                // The summary is built only when a field list exists, either the user's own or one
                // taken from the cache. Otherwise the summary box is cleared.
                if (pelteriaFieldInfoList != null)
                {
                    int mappedFieldNo = FieldMapUtil.CountOpportunityMappedFields(pelteriaFieldInfoList);
                    StringBuilder info = new StringBuilder();
                    int totalSize = 0;
                    int totalItemNo = 0;
                    // Both counters start at zero and are filled through ref. totalItemNo feeds
                    // the third summary line, and totalSize feeds the percentage on the fourth.
                    FieldMapUtil.CheckOpportunityDropDownListsSize(ref totalSize, ref totalItemNo, pelteriaFieldInfoList);
                    // Each resource string is a format pattern. text1 takes the mapped count, the
                    // total field count and a newline, and text5 takes only the newline.
                    info.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text1"), mappedFieldNo, pelteriaFieldInfoList.Length, Environment.NewLine));
                    info.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text2"), FieldMapUtil.CountOpportunityFieldsWithDropDownItems(pelteriaFieldInfoList), Environment.NewLine));
                    info.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text3"), totalItemNo, Environment.NewLine));
                    info.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text4"), FieldMapUtil.CalculateDropDownSizeInPercentage(totalSize, WinUIUtils.getResourceString("warn.configsize.notset")), Environment.NewLine));
                    info.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text5"), Environment.NewLine));
                    this.tbOppMappedFields.Text = info.ToString();
                    // This second lookup runs when the user had an opportunity field list but no
                    // DTO list. It fills only the user's DTO list, and the summary already shown
                    // is not rebuilt.
                    if (dtoOpportunityFieldInfoList == null) // this is new user
                    {
                        DTODBCache dtoDBCache = GetDatabaseCache();
                        if (dtoDBCache != null)
                        {
                            for (int j = 0; j < dtoDBCache.DBUserInfoList.Length; j++)
                            {
                                if (dtoDBCache.UserList[j].DBUserName.ToUpper() == this.tbDBUserName.Text.ToUpper())
                                {
                                    pelteriaFieldInfoList = dtoDBCache.UserList[j].OpportunityFieldInfoList;
                                    dtoOpportunityFieldInfoList = dtoDBCache.UserList[j].DTOOpportunityFieldInfoList;
                                    j = dtoDBCache.DBUserInfoList.Length;
                                }
                            }
                            if (user.DTOOpportunityFieldInfoList == null)
                            {
                                user.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(dtoOpportunityFieldInfoList);
                            }
                        }
                    }
                }
                else
                {
                    this.tbOppMappedFields.Text = "";
                }
                // The list box shows only entries of the user's DTO list that are marked IsMapped,
                // in list order, so a list from the cache appears here only once it has been
                // cloned onto the user.
                this.lbOppMappedFields.Items.Clear();
                if (user.DTOOpportunityFieldInfoList != null)
                {
                    for (int i = 0; i < user.DTOOpportunityFieldInfoList.Length; i++)
                    {
                        if (user.DTOOpportunityFieldInfoList[i].IsMapped)
                            this.lbOppMappedFields.Items.Add(user.DTOOpportunityFieldInfoList[i]);
                    }
                }
                // The entries are shown by their UserDefinedName property rather than by ToString.
                this.lbOppMappedFields.DisplayMember = "UserDefinedName";
            }
        }

        /// <summary>
        /// Sets the selected mapping info
        /// </summary>
        private void InitMappingInfoPane()
        {
            DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)Controller.Data;
            MainController mainController = ((UserWizardController)Controller).GetMainController();
            PELTERIAUser user = ((UserWizardController)Controller).GetNewUser();

            // Same basic-account rule as the opportunity pane: the opportunity checkbox is
            // disabled and cleared. This pane leaves the opportunity mapping controls alone.
            if (IsAccountBasic(this.m_accountTypeName))
            {
                cbSyncOpportunities.Enabled = false;
                cbSyncOpportunities.Checked = false;
            }

            if (user != null)
            {
                PELTERIAFieldInfo[] pelteriaFieldInfoList = user.FieldInfoList;
                DTOFieldInfo[] dtoFieldInfoList = user.DTOFieldInfoList;
                // A null field list marks a user with no mapping. As in the opportunity pane, the
                // cached database user with the same name (compared after ToUpper) supplies the
                // lists, and clones go onto the user only when it has no DTO list.
                if (pelteriaFieldInfoList == null) // this is new user
                {
                    DTODBCache dtoDBCache = GetDatabaseCache();
                    if (dtoDBCache != null)
                    {
                        for (int j = 0; j < dtoDBCache.DBUserInfoList.Length; j++)
                        {
                            if (dtoDBCache.UserList[j].DBUserName.ToUpper() == this.tbDBUserName.Text.ToUpper())
                            {
                                pelteriaFieldInfoList = dtoDBCache.UserList[j].FieldInfoList;
                                dtoFieldInfoList = dtoDBCache.UserList[j].DTOFieldInfoList;
                                j = dtoDBCache.DBUserInfoList.Length;
                            }
                        }
                        if (user.DTOFieldInfoList == null)
                        {
                            user.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(dtoFieldInfoList);
                            user.FieldInfoList = FieldMapUtil.CloneFieldInfoList(pelteriaFieldInfoList);
                        }
                    }
                }

                if (pelteriaFieldInfoList != null)
                {
                    //QSales begin
                    if (IsAccountPro(this.m_accountTypeName))
                    {

                        cbQSales.Enabled = true;
                        // With no DTO list the slots below cannot be written, so this case leaves
                        // the QSales slots untouched.
                        if (dtoFieldInfoList == null)
                        {
                            // the DTO field list is not set yet; it is loaded below
                        }
                        else if (cbQSales.Checked)
                        {

                            // Walks every entry of the QSales name table, keyed by database field
                            // name with a PELTERIAFieldStruct value. Each key is tested against
                            // seven fixed prefixes, and a match overwrites one fixed slot in both
                            // lists. Both arrays must therefore hold at least 73 entries.
                            // Hashtable order is not defined, so when several keys share a prefix,
                            // the slot keeps whichever key comes last.
                            Hashtable realNames = dtoUserWizardData.CurrentDBSetting.QSalesRealFieldNames;
                            IDictionaryEnumerator qsfieldList = realNames.GetEnumerator();
                            String key = "";
                            PELTERIAFieldStruct value;
                            PELTERIAFieldInfo fieldInfo = new PELTERIAFieldInfo();
                            while (qsfieldList.MoveNext())
                            {
                                key = (string)qsfieldList.Key;
                                value = (PELTERIAFieldStruct)qsfieldList.Value;
                                if (key.StartsWith("CUST_QB_TotalBalance"))
                                {
                                    // A matching key fills slot 66 in both lists with the key as
                                    // the database name and "user44" as the HH name, and takes
                                    // display name, AllowEmpty, AllowMultiSelect and data type
                                    // from the struct. For example, a key starting with
                                    // "CUST_QB_Terms" goes to slot 69 as "user47" in the same way.
                                    fieldInfo = new PELTERIAFieldInfo(key, "user44", value.DisplayName, false, FieldSecurityAccess.READWRITE, value.AllowEmpty, value.AllowMultiSelect);
                                    // The PELTERIAFieldInfo entry is replaced with a new object,
                                    // while the DTO entry at the same index is edited in place.
                                    pelteriaFieldInfoList[66] = fieldInfo;
                                    dtoFieldInfoList[66].SetFieldStruct(value);
                                    dtoFieldInfoList[66].DBName = key;
                                    dtoFieldInfoList[66].DisplayName = value.DisplayName;
                                    dtoFieldInfoList[66].HHName = "user44";
                                    dtoFieldInfoList[66].AllowEmpty = value.AllowEmpty;
                                    dtoFieldInfoList[66].AllowMultiSelect = value.AllowMultiSelect;
                                    dtoFieldInfoList[66].PELTERIADataType = value.PELTERIADataType;
                                    dtoFieldInfoList[66].UserDefinedName = value.DisplayName;
                                }
                                if (key.StartsWith("CUST_QB_PastDueTotal"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user45", value.DisplayName, false, FieldSecurityAccess.READWRITE, value.AllowEmpty, value.AllowMultiSelect);
                                    pelteriaFieldInfoList[67] = fieldInfo;
                                    dtoFieldInfoList[67].SetFieldStruct(value);
                                    dtoFieldInfoList[67].DBName = key;
                                    dtoFieldInfoList[67].DisplayName = value.DisplayName;
                                    dtoFieldInfoList[67].HHName = "user45";
                                    dtoFieldInfoList[67].AllowEmpty = value.AllowEmpty;
                                    dtoFieldInfoList[67].AllowMultiSelect = value.AllowMultiSelect;
                                    dtoFieldInfoList[67].PELTERIADataType = value.PELTERIADataType;
                                    dtoFieldInfoList[67].UserDefinedName = value.DisplayName;
                                }
                                if (key.StartsWith("CUST_STTotal"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user46", value.DisplayName, false, FieldSecurityAccess.READWRITE, value.AllowEmpty, value.AllowMultiSelect);
                                    pelteriaFieldInfoList[68] = fieldInfo;
                                    dtoFieldInfoList[68].SetFieldStruct(value);
                                    dtoFieldInfoList[68].DBName = key;
                                    dtoFieldInfoList[68].DisplayName = value.DisplayName;
                                    dtoFieldInfoList[68].HHName = "user46";
                                    dtoFieldInfoList[68].AllowEmpty = value.AllowEmpty;
                                    dtoFieldInfoList[68].AllowMultiSelect = value.AllowMultiSelect;
                                    dtoFieldInfoList[68].PELTERIADataType = value.PELTERIADataType;
                                    dtoFieldInfoList[68].UserDefinedName = value.DisplayName;
                                }
                                if (key.StartsWith("CUST_QB_Terms"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user47", value.DisplayName, false, FieldSecurityAccess.READWRITE, value.AllowEmpty, value.AllowMultiSelect);
                                    pelteriaFieldInfoList[69] = fieldInfo;
                                    dtoFieldInfoList[69].SetFieldStruct(value);
                                    dtoFieldInfoList[69].DBName = key;
                                    dtoFieldInfoList[69].DisplayName = value.DisplayName;
                                    dtoFieldInfoList[69].HHName = "user47";
                                    dtoFieldInfoList[69].AllowEmpty = value.AllowEmpty;
                                    dtoFieldInfoList[69].AllowMultiSelect = value.AllowMultiSelect;
                                    dtoFieldInfoList[69].PELTERIADataType = value.PELTERIADataType;
                                    dtoFieldInfoList[69].UserDefinedName = value.DisplayName;
                                }
                                if (key.StartsWith("CUST_QB_CreditLimit"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user48", value.DisplayName, false, FieldSecurityAccess.READWRITE, value.AllowEmpty, value.AllowMultiSelect);
                                    pelteriaFieldInfoList[70] = fieldInfo;
                                    dtoFieldInfoList[70].SetFieldStruct(value);
                                    dtoFieldInfoList[70].DBName = key;
                                    dtoFieldInfoList[70].DisplayName = value.DisplayName;
                                    dtoFieldInfoList[70].HHName = "user48";
                                    dtoFieldInfoList[70].AllowEmpty = value.AllowEmpty;
                                    dtoFieldInfoList[70].AllowMultiSelect = value.AllowMultiSelect;
                                    dtoFieldInfoList[70].PELTERIADataType = value.PELTERIADataType;
                                    dtoFieldInfoList[70].UserDefinedName = value.DisplayName;
                                }
                                if (key.StartsWith("CUST_STLastInvoiceDate"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user49", value.DisplayName, false, FieldSecurityAccess.READWRITE, value.AllowEmpty, value.AllowMultiSelect);
                                    pelteriaFieldInfoList[71] = fieldInfo;
                                    dtoFieldInfoList[71].SetFieldStruct(value);
                                    dtoFieldInfoList[71].DBName = key;
                                    dtoFieldInfoList[71].DisplayName = value.DisplayName;
                                    dtoFieldInfoList[71].HHName = "user49";
                                    dtoFieldInfoList[71].AllowEmpty = value.AllowEmpty;
                                    dtoFieldInfoList[71].AllowMultiSelect = value.AllowMultiSelect;
                                    dtoFieldInfoList[71].PELTERIADataType = value.PELTERIADataType;
                                    dtoFieldInfoList[71].UserDefinedName = value.DisplayName;
                                }
                                if (key.StartsWith("CUST_STFirstInvoiceDate"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo(key, "user50", value.DisplayName, false, FieldSecurityAccess.READWRITE, value.AllowEmpty, value.AllowMultiSelect);
                                    pelteriaFieldInfoList[72] = fieldInfo;
                                    dtoFieldInfoList[72].SetFieldStruct(value);
                                    dtoFieldInfoList[72].DBName = key;
                                    dtoFieldInfoList[72].DisplayName = value.DisplayName;
                                    dtoFieldInfoList[72].HHName = "user50";
                                    dtoFieldInfoList[72].AllowEmpty = value.AllowEmpty;
                                    dtoFieldInfoList[72].AllowMultiSelect = value.AllowMultiSelect;
                                    dtoFieldInfoList[72].PELTERIADataType = value.PELTERIADataType;
                                    dtoFieldInfoList[72].UserDefinedName = value.DisplayName;
                                }
                            }
                        }
                        else
                        {
                            // With the checkbox cleared, each of the same seven slots is reset to
                            // a placeholder. The database name and display name are empty, the
                            // user-defined name is "Custom field", AllowEmpty is true and
                            // AllowMultiSelect is false, and the slot keeps its fixed HH name.
                            Hashtable realNames = dtoUserWizardData.CurrentDBSetting.QSalesRealFieldNames;
                            IDictionaryEnumerator qsfieldList = realNames.GetEnumerator();
                            String key = "";
                            PELTERIAFieldStruct value;
                            PELTERIAFieldInfo fieldInfo = new PELTERIAFieldInfo();
                            // A slot is reset only when a key with its prefix is present in the
                            // table. Slots with no matching key keep their earlier contents.
                            while (qsfieldList.MoveNext())
                            {
                                key = (string)qsfieldList.Key;
                                value = (PELTERIAFieldStruct)qsfieldList.Value;
                                if (key.StartsWith("CUST_QB_TotalBalance"))
                                {
                                    // Only four DTO properties are reset here. Data type and the
                                    // other values set by SetFieldStruct keep whatever they held
                                    // before.
                                    fieldInfo = new PELTERIAFieldInfo("", "user44", "Custom field", false, FieldSecurityAccess.READWRITE, true, false);
                                    pelteriaFieldInfoList[66] = fieldInfo;
                                    dtoFieldInfoList[66].DBName = "";
                                    dtoFieldInfoList[66].DisplayName = "";
                                    dtoFieldInfoList[66].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[66].HHName = "user44";
                                }
                                if (key.StartsWith("CUST_QB_PastDueTotal"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user45", "Custom field", false, FieldSecurityAccess.READWRITE, true, false);
                                    pelteriaFieldInfoList[67] = fieldInfo;
                                    dtoFieldInfoList[67].DBName = "";
                                    dtoFieldInfoList[67].DisplayName = "";
                                    dtoFieldInfoList[67].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[67].HHName = "user45";
                                }
                                if (key.StartsWith("CUST_STTotal"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user46", "Custom field", false, FieldSecurityAccess.READWRITE, true, false);
                                    pelteriaFieldInfoList[68] = fieldInfo;
                                    dtoFieldInfoList[68].DBName = "";
                                    dtoFieldInfoList[68].DisplayName = "";
                                    dtoFieldInfoList[68].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[68].HHName = "user46";
                                }
                                if (key.StartsWith("CUST_QB_Terms"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user47", "Custom field", false, FieldSecurityAccess.READWRITE, true, false);
                                    pelteriaFieldInfoList[69] = fieldInfo;
                                    dtoFieldInfoList[69].DBName = "";
                                    dtoFieldInfoList[69].DisplayName = "";
                                    dtoFieldInfoList[69].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[69].HHName = "user47";
                                }
                                if (key.StartsWith("CUST_QB_CreditLimit"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user48", "Custom field", false, FieldSecurityAccess.READWRITE, true, false);
                                    pelteriaFieldInfoList[70] = fieldInfo;
                                    dtoFieldInfoList[70].DBName = "";
                                    dtoFieldInfoList[70].DisplayName = "";
                                    dtoFieldInfoList[70].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[70].HHName = "user48";
                                }
                                if (key.StartsWith("CUST_STLastInvoiceDate"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user49", "Custom field", false, FieldSecurityAccess.READWRITE, true, false);
                                    pelteriaFieldInfoList[71] = fieldInfo;
                                    dtoFieldInfoList[71].DBName = "";
                                    dtoFieldInfoList[71].DisplayName = "";
                                    dtoFieldInfoList[71].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[71].HHName = "user49";
                                }
                                if (key.StartsWith("CUST_STFirstInvoiceDate"))
                                {
                                    fieldInfo = new PELTERIAFieldInfo("", "user50", "Custom field", false, FieldSecurityAccess.READWRITE, true, false);
                                    pelteriaFieldInfoList[72] = fieldInfo;
                                    dtoFieldInfoList[72].DBName = "";
                                    dtoFieldInfoList[72].DisplayName = "";
                                    dtoFieldInfoList[72].UserDefinedName = "Custom field";
                                    dtoFieldInfoList[72].HHName = "user50";
                                }
                            }
                        }
                    }
                    else
                    {
                        cbQSales.Enabled = false;
                    }

                    //qsales end
                    int mappedFieldNo = FieldMapUtil.CountMappedFields(pelteriaFieldInfoList);
                    // This runs after the QSales rewrite, so the counts include the slots just
                    // changed. Unlike the opportunity pane, the summary has four lines and no
                    // text5 line.
                    StringBuilder info = new StringBuilder();
                    int totalSize = 0;
                    int totalItemNo = 0;
                    FieldMapUtil.CheckDropDownListsSize(ref totalSize, ref totalItemNo, pelteriaFieldInfoList);
                    info.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text1"), mappedFieldNo, pelteriaFieldInfoList.Length, Environment.NewLine));
                    info.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text2"), FieldMapUtil.CountFieldsWithDropDownItems(pelteriaFieldInfoList), Environment.NewLine));
                    info.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text3"), totalItemNo, Environment.NewLine));
                    info.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text4"), FieldMapUtil.CalculateDropDownSizeInPercentage(totalSize, WinUIUtils.getResourceString("warn.configsize.notset")), Environment.NewLine));
                    this.tbFieldMap.Text = info.ToString();
                    // As in the opportunity pane, a user with a field list but no DTO list gets a
                    // cloned DTO list from the cached database user with the same name. The
                    // summary above is not rebuilt.
                    if (dtoFieldInfoList == null) // this is new user
                    {
                        DTODBCache dtoDBCache = GetDatabaseCache();
                        if (dtoDBCache != null)
                        {
                            for (int j = 0; j < dtoDBCache.DBUserInfoList.Length; j++)
                            {
                                if (dtoDBCache.UserList[j].DBUserName.ToUpper() == this.tbDBUserName.Text.ToUpper())
                                {
                                    pelteriaFieldInfoList = dtoDBCache.UserList[j].FieldInfoList;
                                    dtoFieldInfoList = dtoDBCache.UserList[j].DTOFieldInfoList;
                                    j = dtoDBCache.DBUserInfoList.Length;
                                }
                            }
                            if (user.DTOFieldInfoList == null)
                            {
                                user.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(dtoFieldInfoList);
                            }
                        }
                    }
                }
                else
                {
                    this.tbFieldMap.Text = "";
                }
                // Lists the IsMapped entries of the user's DTO list, which reflects any QSales
                // slot changes only when that list is the one the local variable points to.
                this.lbMappedFields.Items.Clear();
                if (user.DTOFieldInfoList != null)
                {
                    for (int i = 0; i < user.DTOFieldInfoList.Length; i++)
                    {
                        if (user.DTOFieldInfoList[i].IsMapped)
                            this.lbMappedFields.Items.Add(user.DTOFieldInfoList[i]);
                    }
                }
                this.lbMappedFields.DisplayMember = "UserDefinedName";
            }
        }
	}
}
