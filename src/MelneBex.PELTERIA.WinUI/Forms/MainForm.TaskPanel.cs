/*
 * Shows a selected user's sync settings in collapsible side panels, keeps the status bar current,
 * and looks up rows in the user-accounts table. Each Init method reloads the shared
 * m_selectedPELTERIAUser field through GetSelectedUser. It then picks a layout from the user's
 * sync flags and account tier, swaps detail controls in or out of a panel, and calls the Fill
 * methods to put values into the text boxes. The Fill methods read m_selectedPELTERIAUser without
 * a null check, so they must run only after an Init method has set it to a non-null user. The
 * status bar code combines controller state, a registry flag and a remote version file, and the
 * Filter methods query m_userAccountsTable with quote-escaped filter expressions.
 */
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.ConnectionManagement;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.Logging;
using KQC.OAuth;
using System;
using System.Data;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Xml.Schema;
using Resources = MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    public partial class MainForm : BaseForm
    {

        #region Private methods for Local Contact Management tab

        /// <summary>
        /// Lists the user's processes one per line, each followed by CRLF, so {"A","B"} becomes
        /// "A\r\nB\r\n". When the user has no list and opportunity syncing is on, defaults are
        /// built from the database cache and stored back on the user. With no list and syncing off,
        /// the box keeps its old text.
        /// </summary>
        private void FillProcessesTextBox()
        {
            if (null != m_selectedPELTERIAUser.ProcessesToSync)
            {
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < m_selectedPELTERIAUser.ProcessesToSync.Length; ++i)
                {
                    sb.Append(m_selectedPELTERIAUser.ProcessesToSync[i] + "\r\n");
                }
                tbProcesses.Text = sb.ToString();
                sb = null;
            }
            // default values
            else
            {
                // Defaults apply only when opportunity syncing is on, and nothing happens when no
                // database name can be found for the selected user.
                if (m_selectedPELTERIAUser.SyncOpportunities)
                {
                    string dataSource = GetDBNameForSelectedUser();
                    if (dataSource == null) return;

                    DTODBCache dbCache = m_mainController.GetDBCache(dataSource);
                    // Writes the defaults onto the selected user object, so later reads of
                    // ProcessesToSync see them even if the user never edited the list.
                    m_selectedPELTERIAUser.ProcessesToSync = GetDefaultProcesses(dbCache.ProcessList);

                    var sb = new System.Text.StringBuilder();
                    for (int i = 0; i < m_selectedPELTERIAUser.ProcessesToSync.Length; ++i)
                    {
                        sb.Append(m_selectedPELTERIAUser.ProcessesToSync[i] + "\r\n");
                    }

                    tbProcesses.Text = sb.ToString();
                    sb = null;
                }
            }
        }

        /// <summary>
        /// Builds the statuses text the same way as the processes box. In the default case it only
        /// shows a fixed value and leaves StatusesToSync on the user unset.
        /// </summary>
        private void FillStatusesTextBox()
        {
            if (null != m_selectedPELTERIAUser.StatusesToSync)
            {
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < m_selectedPELTERIAUser.StatusesToSync.Length; ++i)
                {
                    sb.Append(m_selectedPELTERIAUser.StatusesToSync[i] + "\r\n");
                }
                tbStatuses.Text = sb.ToString();
                sb = null;
            }
            // default values
            else
            {
                if (m_selectedPELTERIAUser.SyncOpportunities)
                {
                    string dataSource = GetDBNameForSelectedUser();
                    if (dataSource == null) return;

                    DTODBCache dbCache = m_mainController.GetDBCache(dataSource);
                    // This default is display text only; m_selectedPELTERIAUser.StatusesToSync
                    // stays null, so the next call takes this branch again.
                    tbStatuses.Text = "Open";
                }
            }
        }

        /// <summary>
        /// Replaces the detailed activity labels and boxes with the single lblSyncing label and
        /// shrinks the panel. It sets the default size first and then overrides it, so the final
        /// height depends only on whether the panel is expanded.
        /// </summary>
        private void RemoveActivitiesControls()
        {
            xpActivitiesInfo.Size = GetXPActivitiesDefaultSize();
            xpActivitiesInfo.Controls.Remove(lblScheduled);
            xpActivitiesInfo.Controls.Remove(lblStarting);
            xpActivitiesInfo.Controls.Remove(lblEnding);
            xpActivitiesInfo.Controls.Remove(lblActivityTypes);
            xpActivitiesInfo.Controls.Remove(tbScheduled);
            xpActivitiesInfo.Controls.Remove(tbStarting);
            xpActivitiesInfo.Controls.Remove(tbEnding);
            xpActivitiesInfo.Controls.Remove(tbActivityTypes);
            xpActivitiesInfo.Controls.Add(lblSyncing);
            // Expanded panels get 90 pixels of height to fit the syncing label, and collapsed ones
            // get 40. The width is 183 in every layout in this file.
            if (xpActivitiesInfo.IsExpanded)
                xpActivitiesInfo.Size = new Size(183, 90);
            else
                xpActivitiesInfo.Size = new Size(183, 40);
            // Moves the activity types box back to the top while it is detached, so
            // AddActivitiesControls must set its position again when the box returns.
            tbActivityTypes.Location = new System.Drawing.Point(72, 2);

            xpActivitiesInfo.Refresh();
        }

        /// <summary>
        /// Puts the detailed activity controls back, removes the syncing label and makes the detail
        /// controls visible. The calls mirror RemoveActivitiesControls, so a control added or
        /// removed here must be handled there too.
        /// </summary>
        private void AddActivitiesControls()
        {
            xpActivitiesInfo.Size = GetXPActivitiesDefaultSize();
            xpActivitiesInfo.Controls.Add(lblScheduled);
            xpActivitiesInfo.Controls.Add(lblStarting);
            xpActivitiesInfo.Controls.Add(lblEnding);
            xpActivitiesInfo.Controls.Add(lblActivityTypes);
            xpActivitiesInfo.Controls.Add(tbScheduled);
            xpActivitiesInfo.Controls.Add(tbStarting);
            xpActivitiesInfo.Controls.Add(tbEnding);
            xpActivitiesInfo.Controls.Add(tbActivityTypes);
            xpActivitiesInfo.Controls.Remove(lblSyncing);
            SetActivityControlsVisible(true);
            // Only an expanded panel is resized to 215; a collapsed panel keeps the 232-pixel
            // default height set at the top of this method.
            if (xpActivitiesInfo.IsExpanded)
                xpActivitiesInfo.Size = new Size(183, 215);
            tbActivityTypes.Location = new System.Drawing.Point(72, 127);
            tbActivityTypes.Size = new System.Drawing.Size(96, 56);

            xpActivitiesInfo.Refresh();
        }

        /// <summary>
        /// Puts the processes and statuses controls back into the opportunity panel in place of
        /// lblOpportunitySyncing. It mirrors RemoveOpportunityControls and restores the box
        /// positions that method resets to the top.
        /// </summary>
        private void AddOpportunityControls()
        {
            xpOpportunityInfo.Size = GetXPOpportunityDefaultSize();
            xpOpportunityInfo.Controls.Add(lblProcesses);
            xpOpportunityInfo.Controls.Add(lblStatuses);
            xpOpportunityInfo.Controls.Add(tbProcesses);
            xpOpportunityInfo.Controls.Add(tbStatuses);
            xpOpportunityInfo.Controls.Remove(lblOpportunitySyncing);
            SetOpportunityControlsVisible(true);
            // As with activities, only the expanded case gets its own height (185); a collapsed
            // panel keeps the default 183x232.
            if (xpOpportunityInfo.IsExpanded)
                xpOpportunityInfo.Size = new Size(183, 185);
            tbProcesses.Location = new System.Drawing.Point(72, 55);
            tbProcesses.Size = new System.Drawing.Size(96, 64);
            tbStatuses.Location = new System.Drawing.Point(72, 129);
            tbStatuses.Size = new System.Drawing.Size(96, 28);

            xpOpportunityInfo.Refresh();
        }

        /// <summary>
        /// Starting size applied before each opportunity layout change; it is overridden by the
        /// expanded or collapsed size chosen right after.
        /// </summary>
        private System.Drawing.Size GetXPOpportunityDefaultSize()
        {
            System.Drawing.Size rc = new System.Drawing.Size(183, 232);
            return rc;
        }

        /// <summary>
        /// Activity panel starting size; it has the same 183x232 value as the opportunity panel but
        /// is kept separate so each can change on its own.
        /// </summary>
        private System.Drawing.Size GetXPActivitiesDefaultSize()
        {
            System.Drawing.Size rc = new System.Drawing.Size(183, 232);
            return rc;
        }

        /// <summary>
        /// Turns visibility of the four opportunity detail controls on or off together;
        /// AddOpportunityControls calls it with true after attaching them.
        /// </summary>
        private void SetOpportunityControlsVisible(bool visible)
        {
            lblProcesses.Visible = visible;
            lblStatuses.Visible = visible;
            tbProcesses.Visible = visible;
            tbStatuses.Visible = visible;
        }

        /// <summary>
        /// Turns visibility of all eight activity detail controls on or off as one group.
        /// </summary>
        private void SetActivityControlsVisible(bool visible)
        {
            lblScheduled.Visible = visible;
            lblStarting.Visible = visible;
            lblEnding.Visible = visible;
            lblActivityTypes.Visible = visible;
            tbScheduled.Visible = visible;
            tbStarting.Visible = visible;
            tbEnding.Visible = visible;
            tbActivityTypes.Visible = visible;
        }

        #endregion Private methods for Local Contact Management tab

        #region Private methods for Local Mapping Management tab

        /// <summary>
        /// Writes a field-mapping summary for the selected user into tbMappingSummary. Every user
        /// with a field list gets the mapped/total count line, and Pro accounts also get drop-down
        /// count, configuration size and drop-down percentage lines. A user without a field list
        /// gets an empty summary.
        /// </summary>
        private void InitMappingInfo()
        {
            m_selectedPELTERIAUser = GetSelectedUser();
            if (m_selectedPELTERIAUser != null)
            {
                int countMappedFields = FieldMapUtil.CountMappedFields(m_selectedPELTERIAUser.FieldInfoList);
                var sb = new System.Text.StringBuilder();
                int dropDownItems = 0;
                int configSize = 0;
                // Fills dropDownItems and configSize through ref; both start at 0, so they stay 0
                // if the helper finds nothing to count.
                FieldMapUtil.CheckDropDownListsSize(ref dropDownItems, ref configSize, m_selectedPELTERIAUser.FieldInfoList);

                if (m_selectedPELTERIAUser.FieldInfoList != null)
                {
                    sb.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text1"), countMappedFields, m_selectedPELTERIAUser.FieldInfoList.Length, System.Environment.NewLine));
                    // Only Pro-tier accounts see the drop-down statistics; Entry and Basic users
                    // get just the mapped-fields line.
                    if (IsPELTERIAUserAccountPro(m_selectedPELTERIAUser))
                    {
                        sb.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text2"), FieldMapUtil.CountFieldsWithDropDownItems(m_selectedPELTERIAUser.FieldInfoList), System.Environment.NewLine));
                        sb.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text3"), configSize, System.Environment.NewLine));
                        sb.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text4"), FieldMapUtil.CalculateDropDownSizeInPercentage(dropDownItems, WinUIUtils.getResourceString("warn.configsize.notset")), System.Environment.NewLine));
                    }
                }
                tbMappingSummary.Text = sb.ToString();
            }
        }
        #endregion Private methods for Local Mapping Management tab

        #region Private methods for Registry Management tab

        /// <summary>
        /// Sets up the N/H histories panel for the selected user. It first picks a layout from
        /// whether either history count differs from None. Then, for native accounts, it forces
        /// both counts to None and disables the change link. With no selected user it shows the
        /// user-not-found status and stops.
        /// </summary>
        private void InitNHInfo()
        {
            log.Debug("\tInitNHInfo");

            m_selectedPELTERIAUser = GetSelectedUser();
            if (null == m_selectedPELTERIAUser)
            {
                SetSyncStatusUserDoesNotExist();
                return;
            }

            // Syncing counts as on when either the H or the N setting is something other than
            // None; only both being None selects the disabled layout.
            if (!m_selectedPELTERIAUser.NumberHToSync.Equals(NumberHToSync.None) || !m_selectedPELTERIAUser.NumberNToSync.Equals(NumberNToSync.None))
            {
                llblNHChange.Enabled = true;
                lblNHSyncing.Enabled = true;

                // Detail controls are attached and filled only while the panel is expanded. When
                // it is collapsed, only the types box is detached.
                if (xpNHistoriesInfo.IsExpanded)
                {
                    AddNHistoriesControls();
                    FillMostRecentHTextBox();
                    FillMostRecentNTextBox();
                    FillNHTypesTextBox();
                }
                else
                    xpNHistoriesInfo.Controls.Remove(tbNHTypes);
            }
            else
            {
                if (xpNHistoriesInfo.IsExpanded)
                {
                    lblNHSyncing.Visible = true;
                    lblNHSyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                }
                RemoveNHistoriesControls();
            }

            // The native check returns false for any user here, so with the current helper the
            // else branch runs and the change link stays enabled.
            if (IsPELTERIAUserAccountNative(m_selectedPELTERIAUser))
            {
                // Resets both settings on the user object itself, so the change outlasts this
                // display refresh and affects later reads of the user.
                if (!m_selectedPELTERIAUser.NumberHToSync.Equals(NumberHToSync.None) || !m_selectedPELTERIAUser.NumberNToSync.Equals(NumberNToSync.None))
                {
                    m_selectedPELTERIAUser.NumberHToSync = NumberHToSync.None;
                    m_selectedPELTERIAUser.NumberNToSync = NumberNToSync.None;

                    if (xpNHistoriesInfo.IsExpanded)
                    {
                        lblNHSyncing.Visible = true;
                        lblNHSyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                    }
                    RemoveNHistoriesControls();
                }

                llblNHChange.Enabled = false;
                lblNHSyncing.Enabled = false;
            }
            else
            {
                llblNHChange.Enabled = true;
                lblNHSyncing.Enabled = true;

            }
            log.Debug("\t/InitNHInfo");
        }

        /// <summary>
        /// Sets up the opportunity panel in two passes. First it picks a layout from
        /// SyncOpportunities, and then Entry-tier accounts have opportunity syncing turned off and
        /// the panel's link and label disabled. The second pass overrides the first, so an Entry
        /// user always ends with the disabled layout.
        /// </summary>
        private void InitOpportunityInfo()
        {
            log.Debug("InitOpportunityInfo");

            m_selectedPELTERIAUser = GetSelectedUser();
            if (null == m_selectedPELTERIAUser)
            {
                SetSyncStatusUserDoesNotExist();
                return;
            }

            // When syncing is on, the full controls are added and filled only in an expanded
            // panel. A collapsed panel just has the two text boxes detached.
            if (m_selectedPELTERIAUser.SyncOpportunities)
            {
                llblOpportunityChange.Enabled = true;
                lblOpportunitySyncing.Enabled = true;
                if (xpOpportunityInfo.IsExpanded)
                {
                    AddOpportunityControls();
                    FillProcessesTextBox();
                    FillStatusesTextBox();
                }
                else
                {
                    // Removing the boxes without the labels leaves the collapsed panel unchanged
                    // until it is expanded and this method runs again.
                    xpOpportunityInfo.Controls.Remove(tbProcesses);
                    xpOpportunityInfo.Controls.Remove(tbStatuses);
                }
            }
            else
            {
                RemoveOpportunityControls();
                if (xpOpportunityInfo.IsExpanded)
                {
                    lblOpportunitySyncing.Visible = true;
                    lblOpportunitySyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                }
                else
                {
                    xpOpportunityInfo.Controls.Remove(lblOpportunitySyncing);
                }
            }

            // Entry accounts (Entry50, Entry70, Entry120) cannot sync opportunities, whatever flag
            // they were loaded with.
            if (IsPELTERIAUserAccountEntry(m_selectedPELTERIAUser))
            {
                // Changes the selected user object, so later code such as
                // InitOpportunityMappingInfo sees syncing as off for this user.
                m_selectedPELTERIAUser.SyncOpportunities = false;

                if (xpOpportunityInfo.IsExpanded)
                {
                    lblOpportunitySyncing.Visible = true;
                    lblOpportunitySyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                }
                RemoveOpportunityControls();

                llblOpportunityChange.Enabled = false;
                lblOpportunitySyncing.Enabled = false;
            }
            else
            {
                llblOpportunityChange.Enabled = true;
                lblOpportunitySyncing.Enabled = true;
            }
            log.Debug("/InitOpportunityInfo");
        }

        /// <summary>
        /// Same summary logic as InitMappingInfo, but over the opportunity field list, with one
        /// extra Pro line. When opportunity syncing is off, the summary is replaced by a fixed
        /// message and the mapping panel is disabled.
        /// </summary>
        private void InitOpportunityMappingInfo()
        {
            m_selectedPELTERIAUser = GetSelectedUser();
            if (m_selectedPELTERIAUser != null)
            {
                int countMappedFields = FieldMapUtil.CountOpportunityMappedFields(m_selectedPELTERIAUser.OpportunityFieldInfoList);
                var sb = new System.Text.StringBuilder();
                int dropDownItems = 0;
                int configSize = 0;
                // The opportunity-specific helper fills the same two counters by ref, starting
                // from 0.
                FieldMapUtil.CheckOpportunityDropDownListsSize(ref dropDownItems, ref configSize, m_selectedPELTERIAUser.OpportunityFieldInfoList);

                if (m_selectedPELTERIAUser.OpportunityFieldInfoList != null)
                {
                    sb.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text1"), countMappedFields, m_selectedPELTERIAUser.OpportunityFieldInfoList.Length, System.Environment.NewLine));
                    if (IsPELTERIAUserAccountPro(m_selectedPELTERIAUser))
                    {
                        sb.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text2"), FieldMapUtil.CountOpportunityFieldsWithDropDownItems(m_selectedPELTERIAUser.OpportunityFieldInfoList), System.Environment.NewLine));
                        sb.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text3"), configSize, System.Environment.NewLine));
                        sb.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text4"), FieldMapUtil.CalculateDropDownSizeInPercentage(dropDownItems, WinUIUtils.getResourceString("warn.configsize.notset")), System.Environment.NewLine));
                        sb.Append(String.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text5"), System.Environment.NewLine));
                    }
                }
                // The summary is built first and then thrown away if syncing is off. This flag may
                // already have been cleared by InitOpportunityInfo for Entry accounts, so that
                // method should run first.
                if (m_selectedPELTERIAUser.SyncOpportunities)
                {
                    tbOpportunityMappingSummary.Text = sb.ToString();
                    xpOpportunityMappingInfo.Enabled = true;
                }
                else
                {
                    // Discards the summary built above so only the disabled message is shown.
                    sb.Clear();
                    sb.Append(String.Format("Opportunity field mapping is not available. ", System.Environment.NewLine));
                    sb.Append(String.Format("Syncing opportunities is disabled", System.Environment.NewLine));
                    tbOpportunityMappingSummary.Text = sb.ToString();
                    xpOpportunityMappingInfo.Enabled = false;
                }


            }
        }

        /// <summary>
        /// Returns false for every user, whatever its account type, so callers never take their
        /// native-account branch.
        /// </summary>
        private Boolean IsPELTERIAUserAccountNative(MelneBex.PELTERIA.DomainModel.PELTERIAUser pelteriaUser)
        {
            return false;
        }

        /// <summary>
        /// True only for the three Entry account types. Any other type, including Basic and Pro,
        /// returns false.
        /// </summary>
        private Boolean IsPELTERIAUserAccountEntry(MelneBex.PELTERIA.DomainModel.PELTERIAUser pelteriaUser)
        {
            if (pelteriaUser.AccountTypeName.Equals(AccountTypeName.Entry50) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Entry70) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Entry120))
                return true;

            return false;
        }

        /// <summary>
        /// True for the five Basic account types. It is not called in this part of the class.
        /// </summary>
        private Boolean IsPELTERIAUserAccountBasic(MelneBex.PELTERIA.DomainModel.PELTERIAUser pelteriaUser)
        {
            if (pelteriaUser.AccountTypeName.Equals(AccountTypeName.Basic65) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Basic40) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Basic51) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Basic50R) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Basic120))
                return true;

            return false;
        }

        /// <summary>
        /// True for the seven Pro account types; the mapping summaries use it to decide whether to
        /// add the drop-down statistics.
        /// </summary>
        private Boolean IsPELTERIAUserAccountPro(MelneBex.PELTERIA.DomainModel.PELTERIAUser pelteriaUser)
        {
            if (pelteriaUser.AccountTypeName.Equals(AccountTypeName.Pro50) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Pro65) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Pro70) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Pro120) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Pro120R) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Pro40) ||
                pelteriaUser.AccountTypeName.Equals(AccountTypeName.Pro51))
                return true;

            return false;
        }


        /// <summary>
        /// Looks up the display text for the user's NumberHToSync by matching the enum's integer
        /// value against each list entry's EnumValue. If no entry matches, tbMostRecent keeps its
        /// previous text; if several match, the last one wins because the loop does not break.
        /// </summary>
        private void FillMostRecentHTextBox()
        {
            var arrayList = Resources.ResourceUtils.createNoHToSyncList();

            int num = (int)m_selectedPELTERIAUser.NumberHToSync;

            for (int i = 0; i < arrayList.Count; ++i)
            {
                // Equals compares the boxed EnumValue with the int, so the match depends on
                // EnumValue holding an int of the same value.
                if (((Shared.EnumeratedDataSource)arrayList[i]).EnumValue.Equals(num))
                    tbMostRecent.Text = ((Shared.EnumeratedDataSource)arrayList[i]).Data;
            }
        }

        /// <summary>
        /// Same lookup as FillMostRecentHTextBox, for the N setting and its own list, writing into
        /// tbMostRecentNotes.
        /// </summary>
        private void FillMostRecentNTextBox()
        {
            var arrayList = Resources.ResourceUtils.createNoNToSyncList();

            int num = (int)m_selectedPELTERIAUser.NumberNToSync;

            for (int i = 0; i < arrayList.Count; ++i)
            {
                if (((Shared.EnumeratedDataSource)arrayList[i]).EnumValue.Equals(num))
                    tbMostRecentNotes.Text = ((Shared.EnumeratedDataSource)arrayList[i]).Data;
            }
        }

        /// <summary>
        /// Lists the selected types one per line with a CRLF after each. When NHTypesToSync is null
        /// the box is left unchanged rather than cleared.
        /// </summary>
        private void FillNHTypesTextBox()
        {
            if (null != m_selectedPELTERIAUser.NHTypesToSync)
            {
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < m_selectedPELTERIAUser.NHTypesToSync.Length; ++i)
                {
                    sb.Append(m_selectedPELTERIAUser.NHTypesToSync[i] + "\r\n");
                }
                tbNHTypes.Text = sb.ToString();
                sb = null;
            }
        }

        /// <summary>
        /// Replaces the history detail controls with lblNHSyncing. The panel ends at height 114
        /// when expanded or 64 when collapsed, after the default size is applied first.
        /// </summary>
        private void RemoveNHistoriesControls()
        {
            xpNHistoriesInfo.Size = GetXPNHDefaultSize();
            xpNHistoriesInfo.Controls.Remove(lblMostRecent);
            xpNHistoriesInfo.Controls.Remove(lblMostRecentNote);
            xpNHistoriesInfo.Controls.Remove(lblNHTypes);
            xpNHistoriesInfo.Controls.Remove(tbMostRecent);
            xpNHistoriesInfo.Controls.Remove(tbMostRecentNotes);
            xpNHistoriesInfo.Controls.Remove(tbNHTypes);
            xpNHistoriesInfo.Controls.Add(lblNHSyncing);
            if (xpNHistoriesInfo.IsExpanded)
                xpNHistoriesInfo.Size = new Size(183, 114);
            else
                xpNHistoriesInfo.Size = new Size(183, 64);

            tbNHTypes.Location = new System.Drawing.Point(72, 2);

            xpNHistoriesInfo.Refresh();
        }

        /// <summary>
        /// Replaces the processes and statuses controls with lblOpportunitySyncing. The panel ends
        /// at 90 pixels high when expanded or 40 when collapsed.
        /// </summary>
        private void RemoveOpportunityControls()
        {
            xpOpportunityInfo.Size = GetXPOpportunityDefaultSize();
            xpOpportunityInfo.Controls.Remove(lblProcesses);
            xpOpportunityInfo.Controls.Remove(lblStatuses);
            xpOpportunityInfo.Controls.Remove(tbProcesses);
            xpOpportunityInfo.Controls.Remove(tbStatuses);
            xpOpportunityInfo.Controls.Add(lblOpportunitySyncing);
            if (xpOpportunityInfo.IsExpanded)
                xpOpportunityInfo.Size = new Size(183, 90);
            else
                xpOpportunityInfo.Size = new Size(183, 40);
            // Both boxes are parked at the top while detached, and AddOpportunityControls puts
            // them back at 55 and 129.
            tbProcesses.Location = new System.Drawing.Point(72, 2);
            tbStatuses.Location = new System.Drawing.Point(72, 2);

            xpOpportunityInfo.Refresh();
        }

        /// <summary>
        /// Attaches the history detail controls in place of lblNHSyncing. Unlike the other Add
        /// methods, it sets height 199 whether or not the panel is expanded.
        /// </summary>
        private void AddNHistoriesControls()
        {
            xpNHistoriesInfo.Size = GetXPNHDefaultSize();
            xpNHistoriesInfo.Controls.Add(lblMostRecent);
            xpNHistoriesInfo.Controls.Add(lblMostRecentNote);
            xpNHistoriesInfo.Controls.Add(lblNHTypes);
            xpNHistoriesInfo.Controls.Add(tbMostRecent);
            xpNHistoriesInfo.Controls.Add(tbMostRecentNotes);
            xpNHistoriesInfo.Controls.Add(tbNHTypes);
            xpNHistoriesInfo.Controls.Remove(lblNHSyncing);
            SetNHistoriesControlsVisible(true);
            // Overrides the 216 default height from GetXPNHDefaultSize every time, so the default
            // only applies between these two assignments.
            xpNHistoriesInfo.Size = new Size(183, 199);
            tbNHTypes.Location = new System.Drawing.Point(72, 104);
            tbNHTypes.Size = new System.Drawing.Size(96, 56);

            xpNHistoriesInfo.Refresh();
        }

        /// <summary>
        /// History panel starting size, shorter than the 232 used by the opportunity and activity
        /// panels.
        /// </summary>
        private System.Drawing.Size GetXPNHDefaultSize()
        {
            System.Drawing.Size rc = new System.Drawing.Size(183, 216);
            return rc;
        }

        /// <summary>
        /// Shows or hides all history detail controls, then enables the types controls based on
        /// what tbMostRecent currently shows.
        /// </summary>
        private void SetNHistoriesControlsVisible(bool visible)
        {
            lblMostRecent.Visible = visible;
            lblMostRecentNote.Visible = visible;
            lblNHTypes.Visible = visible;
            tbMostRecent.Visible = visible;
            tbMostRecentNotes.Visible = visible;
            tbNHTypes.Visible = visible;

            // Compares against the literal "None", so this works only if the text from the H list
            // for that setting is exactly "None". It uses whatever text the box holds when this
            // method is called.
            if (tbMostRecent.Text == "None")
            {
                lblNHTypes.Enabled = false;
                tbNHTypes.Enabled = false;
            }
            else
            {
                lblNHTypes.Enabled = true;
                tbNHTypes.Enabled = true;
            }
        }
        #endregion Private methods for Registry Management tab

        #region Private methods for statusbar

        /// <summary>
        /// Shows "in progress" and clears the next-sync panel when either the controller or the
        /// registry reports a sync. Otherwise it shows "idle" and fills in the next scheduled sync
        /// time.
        /// </summary>
        private void InitializeStatusBar()
        {
            string status = "";
            // The flag is read from the registry so a sync started by another process is also seen
            // here, not only one tracked by m_mainController.
            object RegValue = GlobalUtils.getRegistryValue(@"Software\MelneBex\PELTERIA", "SyncInProcess");
            int syncAgent = Convert.ToInt16(RegValue);
            // A missing registry value converts to 0 through Convert.ToInt16(null), so only a
            // stored 1 counts as a running sync.
            if (m_mainController.IsSyncInProcess || syncAgent == 1)
            {
                status = WinUIUtils.getResourceString("statusbar.sync.inprogress");
                this.sbpNextSyncSchedule.Text = "";
            }
            else
            {
                status = WinUIUtils.getResourceString("statusbar.sync.idle");
                SetStatusBarNextScheduledSyncTime();
            }
            this.sbpSyncStatus.Text = status;
        }

        /// <summary>
        /// Shows or hides the upgrade panel according to the NotifyUpdates setting. When it is
        /// shown, the panel text and icon come from comparing the version in a remote version file
        /// with this assembly's file version. Any exception during the check leaves the panel blank
        /// instead of failing.
        /// </summary>
        private void SetUpgradeBar()
        {
            if (m_mainController.ConfigurationManager.AppSettings.NotifyUpdates)
            {
                // The panel is added only when missing, so repeated calls do not add it twice.
                if (this.sbarMainForm.Panels.IndexOf(this.sbpUpgrades) < 0)
                {
                    // A panel that is not in this bar but still reports a parent is replaced by a
                    // new panel of the same width, and the new one is added instead.
                    if (this.sbpUpgrades.Parent != null)
                    {
                        StatusBarPanel sbp = new StatusBarPanel();
                        sbp.Width = this.sbpUpgrades.Width;

                        this.sbpUpgrades = sbp;
                    }
                    this.sbarMainForm.Panels.Add(this.sbpUpgrades);
                }

                try
                {
                    axcsCheck4Update.axMain ax = new axcsCheck4Update.axMain("http://downloads.updates.example/ACT2013/Installers64/CurrentVersion.xml");
                    int new_v = ax.GetVersion(axcsCheck4Update.enVerion.smVer);
                    int new_minor = ax.GetVersion(axcsCheck4Update.enVerion.smMinorVer);
                    int new_build = ax.GetVersion(axcsCheck4Update.enVerion.smBuildVer);
                    int new_rev = ax.GetVersion(axcsCheck4Update.enVerion.smRev);
                    var oldpath = ax.GetNewVersionPath();

                    // The local version is read from the file version of the running assembly, not
                    // from its assembly version.
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
                    int v = fvi.FileMajorPart;
                    int minor_v = fvi.FileMinorPart;
                    int build_v = fvi.FileBuildPart;
                    int rev_v = fvi.FileBuildPart;


                    // Compares major, then minor, then build, and ignores the revision. For
                    // example, local 3.2.5 against remote 3.3.0 finds an upgrade at the minor
                    // step, while local 3.2.5 against remote 3.2.5 does not.
                    if (new_v > v || (new_v == v && (new_minor > minor_v || (new_minor == minor_v && new_build > build_v))))
                    {
                        this.sbpUpgrades.Text = Resources.ResourceMgr.getResourceString("upgrade.status.available");
                        this.sbpUpgrades.Icon = Resources.ResourceMgr.getResourceIcon("notification.available");
                    }
                    else
                    {
                        this.sbpUpgrades.Text = "";
                        this.sbpUpgrades.Icon = null;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as the version file being unreachable, clears the panel so
                    // no stale upgrade notice stays on screen.
                    this.sbpUpgrades.Text = "";
                    this.sbpUpgrades.Icon = null;
                }
            }
            else
            {
                // With notifications off, the panel is removed only if it is present, so calling
                // this twice does no harm.
                if (this.sbarMainForm.Panels.Contains(this.sbpUpgrades))
                    this.sbarMainForm.Panels.Remove(this.sbpUpgrades);
            }
        }


        /// <summary>
        /// Writes the next scheduled sync time into the status bar, or "not set" when no real last
        /// sync time is recorded.
        /// </summary>
        private void SetStatusBarNextScheduledSyncTime()
        {
            string s = "";

            DateTime lastTimeSynced = m_mainController.ConfigurationManager.LastTimeSynced;
            // A year below 1000 is treated as "never synced", which covers DateTime.MinValue (year
            // 1). Without a real last sync, no next time is computed.
            if (lastTimeSynced.Year < 1000)
            {
                // This assignment is not read afterwards, because this branch only shows the "not
                // set" text.
                lastTimeSynced = DateTime.Now;
                s = WinUIUtils.getResourceString("text.notset");
            }
            else
            {
                DateTime nextSync = m_mainController.GetNextScheduledSync(lastTimeSynced);
                s = string.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"), nextSync);
            }

            this.sbpNextSyncSchedule.Text = s;
        }

        /// <summary>
        /// Public entry point for connection state changes. Offline gets the offline text and icon,
        /// and every other state is shown as online.
        /// </summary>
        public void UpdateState(MelneBex.PELTERIA.Shared.ConnectionManagement.ConnectionState state)
        {
            // update connection state icon and connection status text
            if (state == MelneBex.PELTERIA.Shared.ConnectionManagement.ConnectionState.Offline)
            {
                this.sbpConnectionStatus.Text = Resources.ResourceMgr.getResourceString("connection.status.offline");
                this.sbpConnectionStatus.Icon = Resources.ResourceMgr.getResourceIcon("connection.icon.offline");
            }
            else
            {
                this.sbpConnectionStatus.Text = Resources.ResourceMgr.getResourceString("connection.status.online");
                this.sbpConnectionStatus.Icon = Resources.ResourceMgr.getResourceIcon("connection.icon.online");
            }

        }
        #endregion Private methods for statusbar

        #region Private methods for Sync Account Settings Tab

        /// <summary>
        /// Returns the DataRow behind the grid's current position by getting the grid's
        /// CurrencyManager and casting its Current to DataRowView. Any exception, for example when
        /// there is no current item, is logged and null is returned.
        /// </summary>
        private DataRow GetCurrentRow()
        {
            try
            {
                // The binding context key must use the same data source and member as the grid, or
                // a different CurrencyManager with its own position would be returned.
                CurrencyManager cm = (CurrencyManager)dgUserAccounts.BindingContext[dgUserAccounts.DataSource, dgUserAccounts.DataMember];
                DataRowView drv = (DataRowView)cm.Current;
                return drv.Row;
            }
            catch (Exception ex)
            {
                log.Error("GetCurrentRow Error:" + ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Finds the first account row for a database and user name pair, or null when none match.
        /// Single quotes are doubled so a value like ab'c becomes 'ab''c' in the filter expression.
        /// </summary>
        private DataRow FilterTableByDBUser(string dbName, string dbUserName)
        {
            // A null name passes through the ?. operator and String.Format as empty text, giving
            // the filter "DBName = ''".
            string countstatus = string.Format("{0} = '{1}'", "DBName", dbName?.Replace("'", "''"));
            string countstatus2 = string.Format("{0} = '{1}'", "PELTERIAUserName", dbUserName?.Replace("'", "''"));
            string filterExpression = countstatus + " AND " + countstatus2;
            // When the database name is null or empty and the user name is not "", only the user
            // name is matched. For example, ("", "u1") gives "PELTERIAUserName = 'u1'".
            if ((dbName == "" || dbName == null) && dbUserName != "")
                filterExpression = countstatus2;
            DataRow[] foundRow = m_userAccountsTable.Select(filterExpression);

            if (foundRow == null || foundRow.Length == 0)
            {
                log.Warn("User not found in datatable: " + dbUserName);
                return null;
            }
            else
                return foundRow[0];
        }

        /// <summary>
        /// Finds the first account row with the given user name, or null when none match. The
        /// filter always uses the user-name condition, whatever value is passed.
        /// </summary>
        private DataRow FilterTableByPELTERIAUser(string pelteriaUser)
        {
            string countstatus2 = string.Format("{0} = '{1}'", "PELTERIAUserName", pelteriaUser?.Replace("'", "''"));
            string filterExpression = countstatus2;
            if (pelteriaUser != "")
                filterExpression = countstatus2;
            DataRow[] foundRow = m_userAccountsTable.Select(filterExpression);

            if (foundRow == null || foundRow.Length == 0)
            {
                log.Warn("User not found in datatable: " + pelteriaUser);
                return null;
            }
            else
                return foundRow[0];
        }

        /// <summary>
        /// Returns every account row for a database, or null instead of an empty array when no row
        /// matches, so callers must check for null.
        /// </summary>
        private DataRow[] FilterTableByDB(string dbName)
        {
            string countstatus = string.Format("{0} = '{1}'", "DBName", dbName?.Replace("'", "''"));
            string filterExpression = countstatus;
            DataRow[] foundRow = m_userAccountsTable.Select(filterExpression);

            if (foundRow == null || foundRow.Length == 0)
            {
                log.Warn("DB not found in datatable: " + dbName);
                return null;
            }
            else
                return foundRow;

        }

        #endregion Private methods for Sync Account Settings Tab
    }

}
