/*
 * Lets the user edit synchronisation profiles, shown in a tree under the databases they belong to,
 * and choose which users each profile applies to. Root tree nodes carry an HHCDBSettings and their
 * children carry a SyncProfile, both reached through the node Tag. Selecting a node rebuilds the
 * tab pages, the summary panes and the users/profiles list. Command and link handlers change
 * profiles in place and push profile settings into the users assigned to them through
 * SetUserSettingsFromProfile. SaveFormData then writes each database's profile nodes back into its
 * SyncProfilesList and checks every user's profile reference. The constructor used decides whether
 * the tree shows every configured database or a single wizard database, and whether a profile is
 * created before the form loads.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

using MelneBex.CommandManagement;
using MelneBex.Logging;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.WinUI.Wizard;
using MelneBex.PELTERIA.WinUI.UserControlls;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Controllers;
using MelneBex.PELTERIA.Shared.Resources;


namespace MelneBex.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// ProfileEditorForm class.
    /// </summary>
    public class ProfileEditorForm : BaseDialogForm
    {
        #region Event Handlers
        /// <summary>
        /// Add profile clicked handler.
        /// </summary>
        /// <param name="cmd">Command obj.</param>
        private void OnCommandAddProfile(Command cmd)
        {
            // Creates a profile under the selected node, which must be a database node because
            // UpdateCommandAddProfile enables this command only for database nodes. The profile
            // gets a fresh id, an unused default name and default settings from the database
            // cache. It is then added as the last child and selected, and the finally block
            // records the selected node as the created node.
            log.Debug("OnCommandAddProfile");

            try
            {
                // BeginUpdate stops the tree from redrawing while the node is added and the
                // selection moves; EndUpdate below lets it draw again.
                Cursor.Current = Cursors.WaitCursor;
                tvProfiles.BeginUpdate();

                //Create new sync profile.
                HHCDBSettings dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
                // The id is a new GUID string. Users are tied to the profile by copying this value
                // into SyncProfileID, so it must stay unique and must not change after users are
                // assigned.
                SyncProfile syncProfile = new SyncProfile();
                syncProfile.id = Guid.NewGuid().ToString();
                // GetDefaultProfileName scans the database node's existing children, so the new
                // name never repeats one of its sibling profile names.
                syncProfile.Name = GetDefaultProfileName(tvProfiles.SelectedNode);


                // Uses the cache handed over by the wizard constructor when there is one;
                // otherwise fetches the selected database's cache from the main controller.
                DTODBCache daCache = GetDatabaseCache();
                ArrayList grps = new ArrayList();

                //Set default settings for the profile.

                grps.Add("-Auto-Sync-PELTERIA-");
                // The only group to sync is the auto-sync group name, which also becomes the group
                // for new contacts. ToArray(typeof(string)) turns the untyped ArrayList into the
                // string[] the property needs.
                syncProfile.GroupsToSyncGUIDs = (string[])grps.ToArray(typeof(string));
                syncProfile.GroupForNewContactsGUID = "-Auto-Sync-PELTERIA-";
                // Activity and note/history types are narrowed to those whose IsDefaultType
                // returns true. Processes are not filtered: the profile takes the cache's whole
                // ProcessList.
                syncProfile.ActivityTypesToSync = GetDefaultActivityTypes(daCache.ActivityTypeList);
                syncProfile.NHTypesToSync = GetDefaultNHTypes(daCache.NHTypeList);
                syncProfile.ProcessesToSync = daCache.ProcessList;
                // m_accTypeName is set to BlackBerryProfessional by its field initializer, so
                // profiles added here get that account type.
                syncProfile.AccountTypeName = m_accTypeName;
                // The four field-mapping lists are built from the current database cache by the
                // FieldMapUtil helpers below, so the new profile starts with the cache's default
                // mapping.
                syncProfile.DTOFieldInfoList = GetDTOFieldInfoList();
                syncProfile.FieldInfoList = GetFieldInfoList();
                syncProfile.DTOOpportunityFieldInfoList = GetDTOOpportunityFieldInfoList();
                syncProfile.OpportunityFieldInfoList = GetOpportunityFieldInfoList();

                //Add profile to "Profiles" tree-view.
                PELTERIATreeNode profileNode = new PELTERIATreeNode(syncProfile);
                // Every other member reads the profile back by casting the node Tag to
                // SyncProfile, so the Tag must hold the profile object.
                profileNode.Tag = syncProfile;
                // Nodes.Add appends at the end, which is why LastNode on the next step is the node
                // just added.
                tvProfiles.SelectedNode.Nodes.Add(profileNode);

                //Select newly created item.
                tvProfiles.SelectedNode = tvProfiles.SelectedNode.LastNode;
                tvProfiles.SelectedNode.Text = profileNode.Text;

                // Select only works on a control that can take focus, so the CanSelect check keeps
                // the call from failing while the form cannot be focused.
                if (tvProfiles.CanSelect)
                    tvProfiles.Select();
                tvProfiles.EndUpdate();
                Cursor.Current = Cursors.Default;
            }
            catch (Exception e)
            {
                // On failure the error is logged and shown, and no profile node remains selected.
                // The finally block still runs and records whatever node is selected at that
                // moment.
                log.Warn("\tError adding profile: " + e.Message);
                GlobalUtils.Message(WinUIUtils.getResourceString("profile.add.error") + e.Message, MessageBoxIcon.Warning);
            }
            finally
            {
                //Save Created Profile and New Settings Changed.
                m_createdNode = tvProfiles.SelectedNode;
                FindCreatedNode();
                // m_createdNode now holds the selected node, normally the new profile.
                // OnCommandOKNext and both field-mapping handlers read its Tag. Enabling OK and
                // marking the form dirty lets SaveFormData store the new profile.
                btnOKNext.Enabled = true;
                IsFormDirty = true;
            }

            log.Debug("/OnCommandAddProfile");
        }



        /// <summary>
        /// Gets a default profile name that is not used yet in the database node.
        /// </summary>
        /// <param name="dbNode">Database node.</param>
        /// <returns>Default profile name.</returns>
        private string GetDefaultProfileName(TreeNode dbNode)
        {
            // Tries the resource text followed by 1, 2, 3 and so on until no child of dbNode has
            // that text. Each pass over the children either finds a match, increments index and
            // starts again, or ends with nameExists false. Example with base text D and children
            // D1 and D2: pass one matches D1, so index is 2; pass two matches D2, so index is 3;
            // pass three finds no match, so the result is D3.
            int index = 1;
            string defaultName = WinUIUtils.getResourceString("text.default");
            bool nameExists = true;
            // With no children the foreach never runs, nameExists stays true and the while loop
            // below would never end, so this early return is required.
            if (dbNode.Nodes.Count == 0)
                return defaultName + index.ToString();

            while (nameExists)
            {
                foreach (TreeNode node in dbNode.Nodes)
                {
                    if (node.Text.Equals(defaultName + index.ToString()))
                    {
                        index++;
                        nameExists = true;
                        break;
                    }
                    nameExists = false;
                }
            }
            return defaultName + index.ToString();
        }



        /// <summary>
        /// Remove profile clicked handler.
        /// </summary>
        /// <param name="cmd">Command obj.</param>
        private void OnCommandRemoveProfile(Command cmd)
        {
            // After the user confirms, clears UseProfile on every user of the parent database that
            // points at this profile, removes the profile node and refreshes the list. The
            // affected users keep their SyncProfileID. Cancelling leaves everything unchanged.
            log.Debug("OnCommandRemoveProfile");

            // The node text is passed into the confirmation resource string through string.Format,
            // so the message names the profile being removed.
            DialogResult rslt = GlobalUtils.Dialog(string.Format(WinUIUtils.getResourceString("profile.removeprofile.confirmation"), tvProfiles.SelectedNode.Text),
                                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

            if (rslt == DialogResult.OK)
            {
                //remove settings for all related users.
                HHCDBSettings dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
                SyncProfile syncProfile = (SyncProfile)tvProfiles.SelectedNode.Tag;
                // Only users with UseProfile true and a matching SyncProfileID are changed. Their
                // id value stays, but because UseProfile is false the list view and
                // UpdateUsersProfiles no longer treat them as profile users.
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                    if (pelteriaUser.UseProfile && pelteriaUser.SyncProfileID.Equals(syncProfile.id))
                    {
                        pelteriaUser.UseProfile = false;
                    }
                }

                //Remove profile from "Profiles" tree-view.
                TreeNode removedNode = tvProfiles.SelectedNode;
                tvProfiles.SelectedNode = removedNode.Parent;   // Windows selects another node when the selected one goes; Mono selects none
                // The node is removed after the selection has moved to the database, so the list
                // view rebuilt next shows that database's remaining profiles.
                removedNode.Remove();

                //Update details in related users.
                InitUsersProfilesListView();

                //Save Settings Changed.
                btnOKNext.Enabled = true;
                // Marking the form dirty lets SaveFormData rebuild the database's SyncProfilesList
                // without the removed node.
                IsFormDirty = true;
            }

            log.Debug("/OnCommandRemoveProfile");
        }



        /// <summary>
        /// Rename profile clicked handler.
        /// </summary>
        /// <param name="cmd">Command obj.</param>
        private void OnCommandRenameProfile(Command cmd)
        {
            //Rename profile node is available only for profile ("Profiles" tree-view).
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Database))
                return;

            //Fire Node Label Editor.
            tvProfiles.SelectedNode.BeginEdit();
            IsFormDirty = true;
        }



        /// <summary>
        /// Add user to profile clicked handler.
        /// </summary>
        /// <param name="cmd">Command obj.</param>
        private void OnCommandAddUserToProfile(Command cmd)
        {
            // Expects a profile node to be selected, since the update handler enables this command
            // only for profile nodes, so Parent.Tag is the database. Users chosen in the dialog
            // whose account type matches the profile are assigned to it and given its settings,
            // and the database's UserList is then replaced.
            log.Debug("OnCommandAddUserToProfile");
            HHCDBSettings dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
            SyncProfile syncProfile = (SyncProfile)tvProfiles.SelectedNode.Tag;

            //1. Create list of users which can be added to profile. 
            //   I.e. Users which not using profiles and have not using profiles.
            ArrayList availableUsers = new ArrayList();
            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                // A user counts as available when it is not on any profile, or when it is on a
                // different profile. Users already on this profile are left out. A user with
                // UseProfile true but an empty SyncProfileID goes to the else branch and is
                // therefore available.
                if (pelteriaUser.UseProfile && pelteriaUser.SyncProfileID.Length != 0)
                {
                    if (!pelteriaUser.SyncProfileID.Equals(syncProfile.id))
                        availableUsers.Add(pelteriaUser);
                }
                else
                    availableUsers.Add(pelteriaUser);
            }

            //2. Show form for selecting users.
            PELTERIAUser[] users = (PELTERIAUser[])availableUsers.ToArray(typeof(PELTERIAUser));
            // After OK, the dialog's PELTERIAUsersList holds the users chosen from the candidates
            // passed in here.
            AddUsersToProfileForm addUsersToProfileMultipleForm = new AddUsersToProfileForm(users, "Add Users to Profile");

            //3. How to add selected users to profile.
            ArrayList listWithSelectedUsers = new ArrayList();
            // Starts from every user of the database. Chosen users are added only when Contains
            // does not already find them, and the finished list becomes the new UserList.
            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                listWithSelectedUsers.Add(dbSettings.UserList[i]);
            }

            //4. Select users and save them. Update ListView.
            if (addUsersToProfileMultipleForm.ShowDialog() == DialogResult.OK)
            {
                users = addUsersToProfileMultipleForm.PELTERIAUsersList;
                for (int i = 0; i < users.Length; i++)
                {
                    PELTERIAUser selectedUser = users[i];
                    // Users whose account type differs from the profile's are not assigned. The
                    // first mismatch shows a warning and break stops the loop, so users listed
                    // before it stay assigned and users after it are skipped. Example: chosen A
                    // (match), B (mismatch), C (match) gives A assigned, a warning naming B's and
                    // the profile's types, and C unchanged.
                    if (selectedUser.AccountTypeName.Equals(syncProfile.AccountTypeName))
                    {
                        selectedUser.UseProfile = true;
                        selectedUser.SyncProfileID = syncProfile.id;
                        // Copies the profile's contact, activity, note/history, opportunity and
                        // mapping settings into the user, so the user syncs with them right away.
                        SetUserSettingsFromProfile(selectedUser, syncProfile);
                        if (!listWithSelectedUsers.Contains(selectedUser))
                            listWithSelectedUsers.Add(selectedUser);
                    }
                    else
                    {
                        GlobalUtils.Message(String.Format(Shared.Resources.ResourceMgr.getResourceString("warn.profiles.addusertoprofile"),
                            getAccountTypeSelectionText(selectedUser.AccountTypeName),
                            getAccountTypeSelectionText(syncProfile.AccountTypeName)),
                            "MelneBex - Classic",
                            MessageBoxIcon.Warning);
                        break;
                    }
                }
                //Update secetd user list.
                dbSettings.UserList = (PELTERIAUser[])listWithSelectedUsers.ToArray(typeof(PELTERIAUser));
                InitUsersProfilesListView();

                //Save Settings Changed.
                IsFormDirty = true;
                btnOKNext.Enabled = true;
            }
            // The dialog is disposed whether OK or Cancel was chosen.
            addUsersToProfileMultipleForm.Dispose();

            log.Debug("/OnCommandAddUserToProfile");
        }



        /// <summary>
        /// Remove user from profile clicked handler.
        /// </summary>
        /// <param name="cmd">Command obj.</param>
        private void OnCommandRemoveUserFromProfile(Command cmd)
        {
            // Offers the users of this profile for removal and detaches the chosen ones. Detaching
            // sets UseProfile false and clears SyncProfileID. The same account-type check and
            // stop-on-first-mismatch rule as in adding users applies.
            log.Debug("OnCommandRemoveUserFromProfile");

            HHCDBSettings dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
            SyncProfile syncProfile = (SyncProfile)tvProfiles.SelectedNode.Tag;

            //1. Create list of users which using current profile.
            ArrayList availableUsers = new ArrayList();
            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                // Candidates are users whose SyncProfileID equals this profile's id, plus users
                // marked UseProfile with an empty SyncProfileID. Users not using a profile are
                // never offered.
                if (pelteriaUser.UseProfile && pelteriaUser.SyncProfileID.Length != 0)
                {
                    if (pelteriaUser.SyncProfileID.Equals(syncProfile.id))
                        availableUsers.Add(pelteriaUser);
                }
                else if (pelteriaUser.UseProfile)
                    availableUsers.Add(pelteriaUser);
            }

            //2. Show form for selecting users.
            PELTERIAUser[] users = (PELTERIAUser[])availableUsers.ToArray(typeof(PELTERIAUser));
            AddUsersToProfileForm addUsersToProfileMultipleForm = new AddUsersToProfileForm(users, "Remove Users from Profile");

            //3. How to remove selected users to profile.
            ArrayList listWithSelectedUsers = new ArrayList();
            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                listWithSelectedUsers.Add(dbSettings.UserList[i]);
            }

            //4. Select users and save them. Update ListView.
            if (addUsersToProfileMultipleForm.ShowDialog() == DialogResult.OK)
            {
                users = addUsersToProfileMultipleForm.PELTERIAUsersList;
                for (int i = 0; i < users.Length; i++)
                {
                    PELTERIAUser selectedUser = users[i];

                    // Removal also requires the user's account type to equal the profile's, and it
                    // shows the same warning resource as adding users when they differ.
                    if (selectedUser.AccountTypeName.Equals(syncProfile.AccountTypeName))
                    {
                        selectedUser.UseProfile = false;
                        // Unlike removing a whole profile, which keeps the id, this clears
                        // SyncProfileID, so the user no longer references any profile.
                        selectedUser.SyncProfileID = "";
                        if (!listWithSelectedUsers.Contains(selectedUser))
                            listWithSelectedUsers.Add(selectedUser);
                    }
                    else
                    {
                        GlobalUtils.Message(String.Format(Shared.Resources.ResourceMgr.getResourceString("warn.profiles.addusertoprofile"),
                            getAccountTypeSelectionText(selectedUser.AccountTypeName),
                            getAccountTypeSelectionText(syncProfile.AccountTypeName)),
                            "MelneBex - Classic",
                            MessageBoxIcon.Warning);
                        break;
                    }
                }
                //Update secetd user list.
                dbSettings.UserList = (PELTERIAUser[])listWithSelectedUsers.ToArray(typeof(PELTERIAUser));
                InitUsersProfilesListView();

                //Save Settings Changed.
                IsFormDirty = true;
                btnOKNext.Enabled = true;
            }
            addUsersToProfileMultipleForm.Dispose();

            log.Debug("/OnCommandRemoveUserFromProfile");
        }


        /// <summary>
        /// Maps an account type to the resource text used in the mismatch warnings, checking the
        /// values in the order listed. Any value not listed falls through to the final else and
        /// gets the same text as Android. Example: BlackBerryProfessional, the default of
        /// m_accTypeName, is shown with the Android text.
        /// </summary>
        private string getAccountTypeSelectionText(AccountTypeName accType)
        {
            if (accType.Equals(AccountTypeName.BlackBerryEnterprise))
                return WinUIUtils.getResourceString("text.bb.entry");
            else if (accType.Equals(AccountTypeName.BlackBerryBasic))
                return WinUIUtils.getResourceString("text.bb.basic");
            else if (accType.Equals(AccountTypeName.WindowsMobileEnterprise))
                return WinUIUtils.getResourceString("text.wm.entry");
            else if (accType.Equals(AccountTypeName.WindowsMobileBasic))
                return WinUIUtils.getResourceString("text.wm.basic");
            else if (accType.Equals(AccountTypeName.WindowsMobileProfessional))
                return WinUIUtils.getResourceString("text.wm.pro");
            else if (accType.Equals(AccountTypeName.iPhoneEnterprise))
                return WinUIUtils.getResourceString("text.iPhone.entry");
            else if (accType.Equals(AccountTypeName.iPhoneBasic))
                return WinUIUtils.getResourceString("text.iPhone.basic");
            else if (accType.Equals(AccountTypeName.iPhoneProfessional))
                return WinUIUtils.getResourceString("text.iPhone.pro");
            else if (accType.Equals(AccountTypeName.Android))
                return WinUIUtils.getResourceString("text.android");
            else if (accType.Equals(AccountTypeName.AndroidBasic))
                return WinUIUtils.getResourceString("text.android.basic");
            else if (accType.Equals(AccountTypeName.iPadPro))
                return WinUIUtils.getResourceString("text.iPad");
            else if (accType.Equals(AccountTypeName.iPadBasic))
                return WinUIUtils.getResourceString("text.iPad.basic");
            else if (accType.Equals(AccountTypeName.Playbook))
                return WinUIUtils.getResourceString("text.playbook");
            else if (accType.Equals(AccountTypeName.BlackBerryQNX))
                return WinUIUtils.getResourceString("text.bb.qnx");

            else
                return WinUIUtils.getResourceString("text.android");

        }


        /// <summary>
        /// Move user to profile clicked handler.
        /// </summary>
        /// <param name="cmd">Command obj.</param>
        private void OnCommandMoveUserToProfile(Command cmd)
        {
            // Moves the user selected in the list view to a profile chosen from the database's
            // SyncProfilesList. The command is enabled only when the list has a selected item and
            // more than one column, which means users of a profile node are listed, so the tree
            // selection is a profile and Parent.Tag is its database.
            log.Debug("OnCommandMoveUserToProfile");

            //1. Move profile settings. Show dialog.
            HHCDBSettings dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
            SyncProfilesList profileList = dbSettings.SyncProfilesList;
            MoveUserToProfileForm moveUserToProfileForm = new MoveUserToProfileForm(profileList);

            //2. Save Settings for PELTERIAUser.
            SyncProfile profile;
            // Index 0 is safe here because UpdateCommandMoveUserToProfile enables the command only
            // when at least one item is selected, and the list allows a single selection.
            PELTERIAUser pelteriaUser = (PELTERIAUser)lvUsersProfiles.SelectedItems[0].Tag;

            //3. How to move selected user to profile.
            ArrayList listWithSelectedUsers = new ArrayList();
            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                listWithSelectedUsers.Add(dbSettings.UserList[i]);
            }

            //4. Select profile and save it to user settings. Update ListView.
            if (moveUserToProfileForm.ShowDialog() == DialogResult.OK)
            {
                profile = moveUserToProfileForm.SelectedProfile;
                // The move takes place only when the target profile's account type equals the
                // user's. Otherwise a warning names the profile's type first and the user's type
                // second, which is the reverse of the order used in the add and remove warnings.
                if (profile.AccountTypeName.Equals(pelteriaUser.AccountTypeName))
                {
                    pelteriaUser.UseProfile = true;
                    pelteriaUser.SyncProfileID = profile.id;
                    SetUserSettingsFromProfile(pelteriaUser, profile);
                    if (!listWithSelectedUsers.Contains(pelteriaUser))
                        listWithSelectedUsers.Add(pelteriaUser);
                }
                else
                {
                    GlobalUtils.Message(String.Format(Shared.Resources.ResourceMgr.getResourceString("warn.profiles.moveusertoprofile"),
                        getAccountTypeSelectionText(profile.AccountTypeName),
                        getAccountTypeSelectionText(pelteriaUser.AccountTypeName)),
                        "MelneBex - Classic",
                        MessageBoxIcon.Warning);
                }
                // The list is refreshed and the form marked dirty after either outcome of the
                // account-type check.
                InitUsersProfilesListView();

                //Save Settings Changed.
                IsFormDirty = true;
                btnOKNext.Enabled = true;
            }
            moveUserToProfileForm.Dispose();

            log.Debug("/OnCommandMoveUserToProfile");
        }



        /// <summary>
        /// OK (Next >) clicked handler.
        /// </summary>
        /// <param name="cmd">Command obj.</param>
        private void OnCommandOKNext(Command cmd)
        {
            //Save data from Profile Editor.
            if (m_createdNode != null)
            {
                // Runs when OK is pressed and publishes the created profile through
                // CreatedProfile. With the wizard constructor, m_createdNode starts as a detached
                // node whose Tag is null, so CreatedProfile is null unless a profile was added or
                // created since.
                CreatedProfile = (SyncProfile)m_createdNode.Tag;
                if (m_currentPELTERIAUser != null)
                {
                    // m_currentPELTERIAUser is set only by the constructor that takes a user. That
                    // user is attached to the created profile and receives its settings.
                    m_currentPELTERIAUser.UseProfile = true;
                    m_currentPELTERIAUser.SyncProfileID = ((SyncProfile)m_createdNode.Tag).id;
                    SetUserSettingsFromProfile(m_currentPELTERIAUser, (SyncProfile)m_createdNode.Tag);
                }
            }
        }


        /// <summary>
        /// About clicked handler.
        /// </summary>
        /// <param name="cmd">Command obj.</param>
        private void OnCommandAbout(Command cmd)
        {
            // Shows the About dialog modally and disposes it once it closes.
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
            aboutForm.Dispose();
        }
        #endregion

        #region Command Update Handlers
        /// <summary>
        /// Update handlers like this one decide whether a command's menu items are enabled. When no
        /// node is selected the handler leaves cmd.Enabled as it was. Adding a profile is allowed
        /// only on a database node.
        /// </summary>
        private void UpdateCommandAddProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode != null)
                cmd.Enabled = ((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Database);
        }

        /// <summary>
        /// Renaming is enabled only for profile nodes; OnCommandRenameProfile also returns early
        /// for database nodes.
        /// </summary>
        private void UpdateCommandRenameProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode != null)
                cmd.Enabled = ((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Profile);
        }



        private void UpdateCommandRemoveProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode != null)
                cmd.Enabled = ((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Profile);
        }



        /// <summary>
        /// Removing a profile and adding or removing its users all need a profile node, because
        /// their handlers read SelectedNode.Tag as a SyncProfile and Parent.Tag as the database.
        /// </summary>
        private void UpdateCommandAddUserToProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode != null)
                cmd.Enabled = ((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Profile);
        }



        private void UpdateCommandRemoveUserFromProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode != null)
                cmd.Enabled = ((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Profile);
        }



        private void UpdateCommandMoveUserToProfile(Command cmd)
        {
            // More than one column means the list shows the users of a profile, which has three
            // columns; a selected database shows a one-column list of profiles. The command is
            // enabled only for a selected user row.
            if (lvUsersProfiles.SelectedItems.Count > 0 && lvUsersProfiles.SelectedItems[0] != null && lvUsersProfiles.Columns.Count > 1)
                cmd.Enabled = true;
            else
                cmd.Enabled = false;
        }



        /// <summary>
        /// Left empty, so this handler never changes the OK command's state; other handlers set
        /// btnOKNext.Enabled directly instead.
        /// </summary>
        private void UpdateCommandOKNext(Command cmd)
        {
        }
        #endregion


        #region Form Initialization

        /// <summary>
        /// Form load handler.
        /// </summary>
        protected override void OnForm_Load(object sender, System.EventArgs e)
        {
            // When the constructor that takes a user has already built the tree and added a new
            // profile in CreateNewProfile, building the tree again would clear that node, so the
            // rebuild is skipped.
            if (!m_isNodeCreated)
                InitProfilesTreeView();
            base.OnForm_Load(sender, e);
            SetFormTitle();
        }



        /// <summary>
        /// Initializes Profiles Tree View.
        /// </summary>
        private void InitProfilesTreeView()
        {
            // Clears the tree and adds one root node per database: every database from the
            // ConfigurationManager, or only the wizard's database when one was passed in. It then
            // handles the case where a profile was handed to the constructor, and ends by
            // expanding and focusing the tree.
            log.Debug("InitProfilesTreeView");

            tvProfiles.BeginUpdate();
            // Clearing first makes repeated calls, such as the one at the start of
            // CreateNewProfile, start from an empty tree.
            tvProfiles.Nodes.Clear();
            PELTERIATreeNode dbNode;

            //Init profile tree view according to ConfigurationManager (MainController).
            //Add all database names to profiles tree view.
            if (m_userWizardDBSettings == null)
            {
                // A node's Text is the database's CurrentDatabase name. FindCreatedNode and
                // CreateNewProfile locate databases by comparing against this text.
                HHCDBSettings[] dbSettings = m_mainController.ConfigurationManager.DBSettingsList;
                for (int i = 0; i < dbSettings.Length; i++)
                {
                    dbNode = new PELTERIATreeNode(dbSettings[i]);
                    dbNode.Text = dbSettings[i].CurrentDatabase;
                    tvProfiles.Nodes.Add(dbNode);
                }
            }
            else
            {
                dbNode = new PELTERIATreeNode(m_userWizardDBSettings);
                dbNode.Text = m_userWizardDBSettings.CurrentDatabase;
                tvProfiles.Nodes.Add(dbNode);
            }

            //Used only for "Save and add users..."
            if (m_createdNode != null)
            {
                // When the form was given a profile, its node is looked up by database and profile
                // name. If found, the six sync-permission flags of the given profile are copied
                // onto the tree's profile; its other settings stay as they are in the tree.
                tvProfiles.SelectedNode = FindCreatedNode();
                if (tvProfiles.SelectedNode != null && ((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Profile))
                {
                    SyncProfile profile = (SyncProfile)tvProfiles.SelectedNode.Tag;
                    profile.OneWaySync = ((SyncProfile)m_createdNode.Tag).OneWaySync;
                    profile.AllowExport = ((SyncProfile)m_createdNode.Tag).AllowExport;
                    profile.AllowImport = ((SyncProfile)m_createdNode.Tag).AllowImport;
                    profile.AllowCalendarExport = ((SyncProfile)m_createdNode.Tag).AllowCalendarExport;
                    profile.AllowCalendarImport = ((SyncProfile)m_createdNode.Tag).AllowCalendarImport;
                    profile.AllowSendAllData = ((SyncProfile)m_createdNode.Tag).AllowSendAllData;
                    tvProfiles.SelectedNode.Tag = profile;
                }
            }

            // ExpandAll makes every profile node visible under its database without the user
            // expanding anything.
            tvProfiles.ExpandAll();
            tvProfiles.EndUpdate();
            tvProfiles.Select();

            log.Debug("/InitProfilesTreeView");
        }



        /// <summary>
        /// Finds and returns created profile node (used only for "Save and..." option).
        /// </summary>
        /// <returns>Created node.</returns>
        private TreeNode FindCreatedNode()
        {
            // Looks for a root node whose text equals m_currentDBName and then a child whose text
            // equals the created node's text, returning the first match or null. The comparison is
            // case-sensitive, while IsProfileExist compares profile names ignoring case.
            TreeNode currentDbNode;
            for (int i = 0; i < tvProfiles.Nodes.Count; i++)
            {
                currentDbNode = (TreeNode)tvProfiles.Nodes[i];
                if (currentDbNode.Text.Equals(m_currentDBName))
                {
                    for (int j = 0; j < currentDbNode.Nodes.Count; j++)
                    {
                        if (currentDbNode.Nodes[j].Text.Equals(m_createdNode.Text))
                            return currentDbNode.Nodes[j];
                    }
                }
            }
            return null;
        }



        /// <summary>
        /// Initializes all controls on the form.
        /// </summary>
        private void InitFormControls()
        {
            // Fills the summary panes for the selected profile and does nothing when a database is
            // selected. Enterprise profiles skip the activities and note/history panes, basic
            // profiles skip only note/history, and every profile fills contacts, both
            // field-mapping panes and opportunities.
            SyncProfile profile = GetSelectedProfile();
            if (profile == null)
                return;

            // InitTabs removes the tab pages that do not apply to the profile's account type,
            // after UpdateProfileTabControl has put all profile tabs back; OnProfiles_AfterSelect
            // calls them in that order.
            InitTabs(profile);
            //Contacts
            InitContactsData(profile);

            //Activities
            if (!IsProfileEntry(profile))
                InitActivitiesData(profile);


            //NoteHistories
            if (!IsProfileBasic(profile) && !IsProfileEntry(profile))
                InitNHData(profile);

            //Field Mapping
            InitFMData(profile);

            //Opportunities
            InitOpportunitiesData(profile);

            //Opportunity Field Mapping
            InitOppFMData(profile);
        }

        /// <summary>
        /// Returns false for every profile, so callers always take their non-native branch: the
        /// drop-down lines of the mapping summaries are always added and the contacts check depends
        /// only on the group names.
        /// </summary>
        private bool IsProfileNative(SyncProfile profile)
        {
            return false;
        }



        /// <summary>
        /// Entry profiles are those with one of the three Enterprise account types.
        /// </summary>
        private bool IsProfileEntry(SyncProfile profile)
        {
            if ((profile.AccountTypeName.Equals(AccountTypeName.BlackBerryEnterprise)) ||
                (profile.AccountTypeName.Equals(AccountTypeName.WindowsMobileEnterprise)) ||
                (profile.AccountTypeName.Equals(AccountTypeName.iPhoneEnterprise)))
                return true;
            return false;
        }



        /// <summary>
        /// Basic profiles are those with one of the five Basic account types. No type is both Entry
        /// and Basic. Every other type, such as the Professional types, Android, iPadPro, Playbook
        /// and BlackBerryQNX, keeps all tabs.
        /// </summary>
        private bool IsProfileBasic(SyncProfile profile)
        {
            if ((profile.AccountTypeName.Equals(AccountTypeName.BlackBerryBasic)) ||
                (profile.AccountTypeName.Equals(AccountTypeName.WindowsMobileBasic)) ||
                (profile.AccountTypeName.Equals(AccountTypeName.iPhoneBasic)) ||
                (profile.AccountTypeName.Equals(AccountTypeName.iPadBasic)) ||
                (profile.AccountTypeName.Equals(AccountTypeName.AndroidBasic)))
                return true;
            return false;
        }



        /// <summary>
        /// Entry profiles lose the note/history and activities tabs, basic profiles lose only
        /// note/history, and all other profiles get both back. Each step is guarded by Contains, so
        /// the method can run again after every selection change without adding or removing a page
        /// twice.
        /// </summary>
        private void InitTabs(SyncProfile profile)
        {
            if (IsProfileEntry(profile))
            {
                if (ProfileEditorTabControl.TabPages.Contains(tpNoteHistories))
                    ProfileEditorTabControl.TabPages.Remove(tpNoteHistories);
                if (ProfileEditorTabControl.TabPages.Contains(tpActivities))
                    ProfileEditorTabControl.TabPages.Remove(tpActivities);
            }
            else if (IsProfileBasic(profile))
            {
                if (ProfileEditorTabControl.TabPages.Contains(tpNoteHistories))
                    ProfileEditorTabControl.TabPages.Remove(tpNoteHistories);
            }
            else
            {
                if (!ProfileEditorTabControl.TabPages.Contains(tpNoteHistories))
                    ProfileEditorTabControl.TabPages.Insert(2, tpNoteHistories);
                if (!ProfileEditorTabControl.TabPages.Contains(tpActivities))
                    ProfileEditorTabControl.TabPages.Insert(1, tpActivities);
            }
        }



        /// <summary>
        /// Shows whether all contacts or selected groups are synced and lists the group names in
        /// the contacts pane. As a side effect of the name lookup, m_groupForNewContactsName is
        /// updated before it is passed to the pane.
        /// </summary>
        private void InitContactsData(SyncProfile profile)
        {
            //Set "Sync All = TRUE" with text for all contacts.
            //Set "Sync All = FALSE" with text for selected groups.
            if (profile.SyncAllContacts)
            {
                // When all contacts are synced, the group pane is disabled because the group list
                // does not apply.
                tbSyncAllContacts.Text = WinUIUtils.getResourceString("text.allcontacts");
                cspContactsSummary.Enabled = false;
            }
            else
            {
                tbSyncAllContacts.Text = WinUIUtils.getResourceString("text.selectedgroups");
                cspContactsSummary.Enabled = true;
            }

            //Get selected groups text from group guids array.
            ArrayList listNames = new ArrayList();
            // Collects the names of cached groups, subgroups included, whose ids appear in the
            // profile's group GUIDs, and sets the new-contacts group name along the way.
            PELTERIAGroup[] groups = GetDatabaseCache().GroupList;
            GetGroupNamesFromGuids(profile.GroupsToSyncGUIDs, groups, listNames, profile);

            //Do not display the groups starting with the default auto-sync group name.
            string item = "";
            // Walking backward lets RemoveAt delete items without skipping the one that moves into
            // the removed slot. Names that only start with the auto-sync prefix are hidden; the
            // exact auto-sync name stays.
            for (int i = listNames.Count - 1; i >= 0; i--)
            {
                item = (string)listNames[i];
                if (item.StartsWith("-Auto-Sync-PELTERIA-") && !item.Equals("-Auto-Sync-PELTERIA-"))
                    listNames.RemoveAt(i);
            }

            //Contacts groups list.
            if (!(((IsProfileNative(profile)) || (listNames.Contains("-Auto-Sync-PELTERIA-"))) && listNames.Count != 0) ||
                 (listNames.Count != profile.GroupsToSyncGUIDs.Length))
                listNames.Add("-Auto-Sync-PELTERIA-");
            // Before this line, the auto-sync name was appended when it was not already in the
            // list, or when the number of names differs from the number of group GUIDs. Example:
            // GUIDs g1 and g2, but only g1 matches a cached group named Sales; 1 name is not 2
            // GUIDs, so the list becomes Sales plus the auto-sync name.
            string[] arrNames = (string[])listNames.ToArray(typeof(string));

            //Regular group which will be used for create new contact.
            cspContactsSummary.SetControlsText(arrNames, m_groupForNewContactsName);
        }



        /// <summary>
        /// Turns the activity enum settings into display text through the lookup lists and passes
        /// them, with the activity type names, to the activities pane.
        /// </summary>
        private void InitActivitiesData(SyncProfile profile)
        {
            string scheduledFor = GetScheduledForText(profile);
            string starting = GetStartingText(profile);
            string ending = GetEndingText(profile);
            // GetActivityTypeNames may write default activity types into the profile when it has
            // none, so this display step can change the profile.
            string[] activityTypes = GetActivityTypeNames(profile);
            aspActivitiesSummary.SetControlsText(profile.SyncActivities,
                                                scheduledFor,
                                                starting,
                                                ending,
                                                activityTypes);
        }

        /// <summary>
        /// Initializes data on NHsunmary panel.
        /// </summary>
        /// <param name="profile">Selected profile.</param>
        private void InitNHData(SyncProfile profile)
        {
            // Note/history syncing is shown as on unless both the number of histories and the
            // number of notes to sync are None.
            bool syncNH = false;
            if (!(profile.NumberHToSync.Equals(NumberHToSync.None) &&
               profile.NumberNToSync.Equals(NumberNToSync.None)))
                syncNH = true;

            string t_Ns = GetMostRecentNText(profile);
            string t_Hs = GetMostRecentHText(profile);
            string[] nhTypes = GetNHTypeNames(profile);
            nhspNHSummary.SetControlsText(syncNH, t_Ns, t_Hs, nhTypes);
        }



        /// <summary>
        /// Initializes data on OpportunitySummary panel.
        /// </summary>
        /// <param name="profile">Selected profile.</param>
        private void InitOpportunitiesData(SyncProfile profile)
        {
            // The pane receives the opportunity flag, the status names taken directly from the
            // profile, and the process names gathered from ProcessesToSync.
            bool syncOpportunities = false;
            bool syncProducts = false;
            syncOpportunities = profile.SyncOpportunities;
            syncProducts = profile.SyncProducts;
            string[] processNames = GetProcessNames(profile);
            string[] statusNames = profile.StatusesToSync;
            ospOpportunitiesSummary.SetControlsText(syncOpportunities, statusNames, processNames);
        }

        /// <summary>
        /// Initializes data on FieldMappingSummary panel.
        /// </summary>
        /// <param name="profile">Selected profile.</param>
        private void InitFMData(SyncProfile profile)
        {
            // A profile without FieldInfoList gets an empty summary, because GetFieldMappingData
            // reads the list's Length and would fail on null.
            string fmData;
            if (profile.FieldInfoList != null)
                fmData = GetFieldMappingData(profile);
            else
                fmData = "";
            FMSummaryPanel.SetControlsText(fmData);
        }



        /// <summary>
        /// Initializes data on OpportunityFieldMappingSummary panel.
        /// </summary>
        /// <param name="profile">Selected profile.</param>
        private void InitOppFMData(SyncProfile profile)
        {
            string fmData;
            if (profile.OpportunityFieldInfoList != null)
                fmData = GetOpportunityFieldMappingData(profile);
            else
                fmData = "";
            OppFMSummaryPanel.SetControlsText(fmData);
        }



        /// <summary>
        /// Initializes Users Profiles ListView.
        /// </summary>
        private void InitUsersProfilesListView()
        {
            // Rebuilds the list for the selected node. A database node gives a single Profile Name
            // column with one row per child profile, each tagged with its SyncProfile. A profile
            // node gives three columns listing that database's users who use this profile, each
            // tagged with the user. The column count is what the move-user command and the
            // right-click menu later check to tell the two views apart.
            TreeNode node = tvProfiles.SelectedNode;
            SyncProfile profile;
            // Callers run this after a node has been selected; a null SelectedNode would throw on
            // this cast.
            if (((PELTERIATreeNode)node).NodeType.Equals(PELTERIANodeType.Database))
            {
                lvUsersProfiles.BeginUpdate();
                lvUsersProfiles.Items.Clear();
                lvUsersProfiles.Columns.Clear();
                // The header text is a literal here, while the user-view headers below come from
                // resource strings.
                lvUsersProfiles.Columns.Add("Profile Name", 250, HorizontalAlignment.Left);

                for (int i = 0; i < node.Nodes.Count; i++)
                {
                    profile = (SyncProfile)node.Nodes[i].Tag;
                    ListViewItem item = new ListViewItem(new String[] { profile.Name });
                    item.Tag = profile;
                    lvUsersProfiles.Items.Add(item);
                }
                lvUsersProfiles.EndUpdate();
            }
            else
            {
                lvUsersProfiles.BeginUpdate();
                lvUsersProfiles.Items.Clear();
                lvUsersProfiles.Columns.Clear();
                lvUsersProfiles.Columns.Add(WinUIUtils.getResourceString("text.act.user.name"), 100, HorizontalAlignment.Left);
                lvUsersProfiles.Columns.Add(WinUIUtils.getResourceString("text.pelteria.user.name"), 100, HorizontalAlignment.Left);
                lvUsersProfiles.Columns.Add(WinUIUtils.getResourceString("text.dbname"), 150, HorizontalAlignment.Left);

                HHCDBSettings dbSettings = (HHCDBSettings)node.Parent.Tag;

                profile = (SyncProfile)node.Tag;

                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                    if (pelteriaUser.UseProfile)
                    {
                        // Users with UseProfile false are left out even when their SyncProfileID
                        // still matches, as happens after the profile was removed and added again.
                        if (pelteriaUser.SyncProfileID.Equals(profile.id))
                        {
                            ListViewItem item = new ListViewItem(new String[] { pelteriaUser.DBUserName, pelteriaUser.PELTERIAUserName, dbSettings.CurrentDatabase });
                            item.Tag = pelteriaUser;
                            lvUsersProfiles.Items.Add(item);
                        }
                    }
                }
                lvUsersProfiles.EndUpdate();
            }
        }



        /// <summary>
        /// Opens the field mapping form for the selected profile; this link sits on the Mapping
        /// Fields tab, which exists only while a profile is selected. On OK the DTO mapping is
        /// stored, FieldInfoList is rebuilt from it together with the old list and the admin user's
        /// id, the summary is refreshed and every user on this profile receives the new settings.
        /// </summary>
        private void OnChangeFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string dbName;
            HHCDBSettings dbSettings;
            SyncProfile profileToSync = null;
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Database))
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
            else
            {
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
            }

            //Get cache for database.
            dbName = dbSettings.CurrentDatabase;
            // The cache is always fetched from the main controller by database name here, even in
            // wizard mode where GetDatabaseCache would return the wizard's cache.
            DTODBCache dtoCache = m_mainController.GetDBCache(dbName);

            //Show Field Mapping Form.
            profileToSync = (SyncProfile)tvProfiles.SelectedNode.Tag;
            // Copies the node text into the profile's Name so the mapping form shows the current
            // label.
            profileToSync.Name = tvProfiles.SelectedNode.Text;

            // A profile without a DTO mapping takes the one from the profile given to the
            // constructor, when there is one.
            if (profileToSync.DTOFieldInfoList == null)
            {
                if (m_createdNode != null)
                    profileToSync.DTOFieldInfoList = ((SyncProfile)m_createdNode.Tag).DTOFieldInfoList;
            }

            // The basic-profile flag is passed to the mapping form; the opportunity mapping form
            // receives no such flag.
            FieldMappingForm frmFieldMapping = new FieldMappingForm(dtoCache, profileToSync, IsProfileBasic(profileToSync));
            DialogResult dr = frmFieldMapping.ShowDialog();

            // adminID stays an empty string when the cache is null or no cached user name matches
            // the database's admin user name.
            String adminID = "";
            if (dr == DialogResult.OK)
            {
                DTOFieldInfo[] dtoFieldInfoList = frmFieldMapping.GetDTOFieldInfoList();
                profileToSync.DTOFieldInfoList = dtoFieldInfoList;

                // User names are compared after ToUpper on both sides, so the match ignores letter
                // case.
                if (dtoCache != null)
                {
                    for (int i = 0; i < dtoCache.DBUserInfoList.Length; i++)
                    {
                        if (dtoCache.UserList[i].DBUserName.ToUpper() == dbSettings.AdminUserName.ToUpper())
                        {
                            adminID = dtoCache.UserList[i].id;
                        }
                    }
                }

                // FieldMapUtil.CreateFieldInfoList receives the new DTO list, the profile's
                // previous FieldInfoList and the admin id, and its result replaces the profile's
                // list.
                profileToSync.FieldInfoList = FieldMapUtil.CreateFieldInfoList(dtoFieldInfoList, profileToSync.FieldInfoList, adminID);

                InitFMData(profileToSync);
                //Save Settings Changed.
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                    // Profile users get the changed settings right away through
                    // SetUserSettingsFromProfile, so they match the profile even before the form
                    // is saved.
                    if (pelteriaUser.UseProfile && pelteriaUser.SyncProfileID == profileToSync.id)
                        SetUserSettingsFromProfile(pelteriaUser, profileToSync);
                }

                btnOKNext.Enabled = true;
                IsFormDirty = true;
            }

            // The mapping form is disposed whether or not OK was pressed.
            frmFieldMapping.Dispose();
        }



        /// <summary>
        /// Returns the first user whose DBUserName equals dbUserName ignoring case, or null when
        /// none does.
        /// </summary>
        PELTERIAUser GetPELTERIAUserFromCache(PELTERIAUser[] userList, string dbUserName)
        {
            PELTERIAUser tempUser;
            for (int i = 0; i < userList.Length; i++)
            {
                tempUser = userList[i];
                if (tempUser.DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
                {
                    tempUser.DTOFieldInfoList = userList[i].DTOFieldInfoList;
                    return tempUser;
                }
            }
            return null;
        }



        /// <summary>
        /// Runs the user wizard on its groups page for the selected profile. For a database node
        /// profileToSync stays null and the wizard data is built from the database alone. A
        /// non-null result means the wizard was accepted: the contacts summary is rebuilt from
        /// profileToSync and users of the profile in the returned settings receive its settings.
        /// </summary>
        private void OnChangeContacts_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Debug("OnChangeContacts_LinkClicked");

            HHCDBSettings dbSettings;
            SyncProfile profileToSync = null;
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Database))
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
            else
            {
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
                profileToSync = (SyncProfile)tvProfiles.SelectedNode.Tag;
                profileToSync.Name = tvProfiles.SelectedNode.Text;
            }

            //Show form.
            DTOUserWizardData dtoUD = DTOUserWizardDataFactory.GetDTOUserWizardDataForProfile(profileToSync, dbSettings);
            // RunUserWizardAsDialog returns null when the wizard produced no settings, and in that
            // case nothing below runs.
            HHCDBSettings newUserWizardDBSettings = WizardHelper.RunUserWizardAsDialog(dtoUD, UserWizardMode.Profiles_Groups, m_mainController);

            if (newUserWizardDBSettings != null)
            {
                // From here on dbSettings is the wizard's returned settings, so the user loop
                // walks the returned UserList, not the one held by the tree node.
                dbSettings = newUserWizardDBSettings;

                //Save Settings Changed.
                InitContactsData(profileToSync);
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                    if (pelteriaUser.UseProfile && pelteriaUser.SyncProfileID == profileToSync.id)
                        SetUserSettingsFromProfile(pelteriaUser, profileToSync);
                }
                btnOKNext.Enabled = true;
                IsFormDirty = true;
            }

            log.Debug("/OnChangeContacts_LinkClicked");
        }


        /// <summary>
        /// Same flow as the contacts link, but the wizard opens on its activities page and the
        /// activities summary is rebuilt afterwards.
        /// </summary>
        private void OnChangeActivities_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Debug("OnChangeActivities_LinkClicked");

            HHCDBSettings dbSettings;
            SyncProfile profileToSync = null;
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Database))
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
            else
            {
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
                profileToSync = (SyncProfile)tvProfiles.SelectedNode.Tag;
                profileToSync.Name = tvProfiles.SelectedNode.Text;
            }

            //Show form.
            DTOUserWizardData dtoUD = DTOUserWizardDataFactory.GetDTOUserWizardDataForProfile(profileToSync, dbSettings);
            HHCDBSettings newUserWizardDBSettings = WizardHelper.RunUserWizardAsDialog(dtoUD, UserWizardMode.Profiles_Activities, m_mainController);

            if (newUserWizardDBSettings != null)
            {
                dbSettings = newUserWizardDBSettings;

                //Save Settings Changed.
                InitActivitiesData(profileToSync);
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                    if (pelteriaUser.UseProfile && pelteriaUser.SyncProfileID == profileToSync.id)
                        SetUserSettingsFromProfile(pelteriaUser, profileToSync);
                }
                btnOKNext.Enabled = true;
                IsFormDirty = true;
            }

            log.Debug("/OnChangeActivities_LinkClicked");
        }


        /// <summary>
        /// Same flow as the contacts link, but the wizard opens on its note/history page and the
        /// note/history summary is rebuilt afterwards.
        /// </summary>
        private void OnChangeNH_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Debug("OnChangeNH_LinkClicked");

            HHCDBSettings dbSettings;
            SyncProfile profileToSync = null;
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Database))
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
            else
            {
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
                profileToSync = (SyncProfile)tvProfiles.SelectedNode.Tag;
                profileToSync.Name = tvProfiles.SelectedNode.Text;
            }

            //Show form.
            DTOUserWizardData dtoUD = DTOUserWizardDataFactory.GetDTOUserWizardDataForProfile(profileToSync, dbSettings);
            HHCDBSettings newUserWizardDBSettings = WizardHelper.RunUserWizardAsDialog(dtoUD, UserWizardMode.Profiles_NHs, m_mainController);

            if (newUserWizardDBSettings != null)
            {
                dbSettings = newUserWizardDBSettings;

                //Save Settings Changed.
                InitNHData(profileToSync);
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                    if (pelteriaUser.UseProfile && pelteriaUser.SyncProfileID == profileToSync.id)
                        SetUserSettingsFromProfile(pelteriaUser, profileToSync);
                }
                btnOKNext.Enabled = true;
                IsFormDirty = true;
            }

            log.Debug("/OnChangeNH_LinkClicked");
        }



        /// <summary>
        /// Same flow as the contacts link, but the wizard opens on its opportunities page and the
        /// opportunities summary is rebuilt afterwards.
        /// </summary>
        private void OnOpportunities_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Debug("OnChangeOpportunities_LinkClicked");

            HHCDBSettings dbSettings;
            SyncProfile profileToSync = null;
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Database))
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
            else
            {
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
                profileToSync = (SyncProfile)tvProfiles.SelectedNode.Tag;
                profileToSync.Name = tvProfiles.SelectedNode.Text;
            }

            //Show form.
            DTOUserWizardData dtoUD = DTOUserWizardDataFactory.GetDTOUserWizardDataForProfile(profileToSync, dbSettings);
            HHCDBSettings newUserWizardDBSettings = WizardHelper.RunUserWizardAsDialog(dtoUD, UserWizardMode.Profiles_Opportunities, m_mainController);

            if (newUserWizardDBSettings != null)
            {
                dbSettings = newUserWizardDBSettings;

                //Save Settings Changed.
                InitOpportunitiesData(profileToSync);
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                    if (pelteriaUser.UseProfile && pelteriaUser.SyncProfileID == profileToSync.id)
                        SetUserSettingsFromProfile(pelteriaUser, profileToSync);
                }
                btnOKNext.Enabled = true;
                IsFormDirty = true;
            }

            log.Debug("/OnChangeOpportunities_LinkClicked");
        }



        /// <summary>
        /// Opportunity counterpart of the field mapping link. It uses the opportunity mapping lists
        /// and form and falls back to the constructor profile's DTO opportunity list when the
        /// selected profile has none.
        /// </summary>
        private void OnOpportunityFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string dbName;
            HHCDBSettings dbSettings;
            SyncProfile profileToSync = null;
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Database))
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
            else
            {
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
            }

            //Get cache for database.
            dbName = dbSettings.CurrentDatabase;
            DTODBCache dtoCache = m_mainController.GetDBCache(dbName);

            //Show Field Mapping Form.
            profileToSync = (SyncProfile)tvProfiles.SelectedNode.Tag;
            profileToSync.Name = tvProfiles.SelectedNode.Text;
            if (profileToSync.DTOOpportunityFieldInfoList == null)
            {
                if (m_createdNode != null)
                    profileToSync.DTOOpportunityFieldInfoList = ((SyncProfile)m_createdNode.Tag).DTOOpportunityFieldInfoList;
            }
            OpportunityFieldMappingForm frmOpportunityFieldMapping = new OpportunityFieldMappingForm(dtoCache, profileToSync);
            DialogResult dr = frmOpportunityFieldMapping.ShowDialog();

            String adminID = "";
            if (dr == DialogResult.OK)
            {
                DTOOpportunityFieldInfo[] dtoOpportunityFieldInfoList = frmOpportunityFieldMapping.GetDTOOpportunityFieldInfoList();
                profileToSync.DTOOpportunityFieldInfoList = dtoOpportunityFieldInfoList;

                if (dtoCache != null)
                {
                    for (int i = 0; i < dtoCache.DBUserInfoList.Length; i++)
                    {
                        // Same case-insensitive search for the admin user's id as in the field
                        // mapping handler; adminID stays empty when there is no match.
                        if (dtoCache.UserList[i].DBUserName.ToUpper() == dbSettings.AdminUserName.ToUpper())
                        {
                            adminID = dtoCache.UserList[i].id;
                        }
                    }
                }

                profileToSync.OpportunityFieldInfoList = FieldMapUtil.CreateOpportunityFieldInfoList(dtoOpportunityFieldInfoList, profileToSync.OpportunityFieldInfoList, adminID);

                InitOppFMData(profileToSync);

                //Save Settings Changed.
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser pelteriaUser = dbSettings.UserList[i];
                    if (pelteriaUser.UseProfile && pelteriaUser.SyncProfileID == profileToSync.id)
                        SetUserSettingsFromProfile(pelteriaUser, profileToSync);
                }

                btnOKNext.Enabled = true;
                IsFormDirty = true;
            }

            frmOpportunityFieldMapping.Dispose();
        }


        #endregion


        #region Mouse/Selection Handlers


        /// <summary>
        /// A right click first selects the node under the cursor, so the context-menu commands act
        /// on that node. A database node shows the database menu, a profile node shows the profile
        /// menu, and a click on empty space shows the database menu.
        /// </summary>
        private void OnProfiles_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point(e.X, e.Y);
                // MouseEventArgs gives coordinates relative to the tree, which is what GetNodeAt
                // and ContextMenu.Show expect.
                PELTERIATreeNode selectedNode = (PELTERIATreeNode)tvProfiles.GetNodeAt(p);
                if (selectedNode != null)
                {
                    tvProfiles.SelectedNode = selectedNode;
                    switch (selectedNode.NodeType)
                    {
                        case PELTERIANodeType.Database:
                            mnuDB.Show(tvProfiles, p);
                            break;
                        case PELTERIANodeType.Profile:
                            mnuProfile.Show(tvProfiles, p);
                            break;
                        default:
                            break;
                    }
                }
                else
                    mnuDB.Show(tvProfiles, p);
            }
        }



        /// <summary>
        /// UpdateProfileTabControl must run before InitFormControls, because InitTabs removes pages
        /// that UpdateProfileTabControl has just put back for the profile view.
        /// </summary>
        private void OnProfiles_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            UpdateProfileTabControl();
            InitFormControls();
            InitUsersProfilesListView();
        }



        /// <summary>
        /// Validates a finished label edit. A null label, meaning the text was not changed, cancels
        /// quietly. An empty or duplicate name shows a warning, cancels and reopens the editor. A
        /// valid name is written to the profile's Name. Edits on database nodes are always
        /// cancelled.
        /// </summary>
        private void OnProfiles_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            PELTERIATreeNode selectedNode = (PELTERIATreeNode)tvProfiles.SelectedNode;

            if (selectedNode.NodeType.Equals(PELTERIANodeType.Profile))
            {
                SyncProfile selectedProfile = (SyncProfile)selectedNode.Tag;
                if (e.Label == null)
                {
                    e.CancelEdit = true;
                }
                else if (e.Label.Equals(""))
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("profile.validation.name"), MessageBoxIcon.Warning);

                    e.CancelEdit = true;
                    // BeginEdit after cancelling puts the node straight back into edit mode so the
                    // user can type another name.
                    e.Node.BeginEdit();
                }
                else if (IsProfileExist(e.Label))
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("profile.validation.repeatedname"), MessageBoxIcon.Warning);
                    e.CancelEdit = true;
                    e.Node.BeginEdit();
                }
                else
                {
                    // The tree applies the new text to the node itself because the edit is not
                    // cancelled; only the profile object needs updating here.
                    selectedProfile.Name = e.Label;
                    btnOKNext.Enabled = true;
                    IsFormDirty = true;
                }
            }
            else
                e.CancelEdit = true;
        }



        /// <summary>
        /// Left empty, so every selection change is allowed.
        /// </summary>
        private void OnProfiles_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
        }



        /// <summary>
        /// Acts only when a database node is selected, since GetSelectedProfile returns a profile
        /// for profile nodes and the method then returns. The double-clicked row's profile is
        /// matched by Name among the database's children and that node is selected. After a match,
        /// SelectedNode is a profile node with no children, so the loop condition ends the loop.
        /// </summary>
        private void OnUsersProfiles_DoubleClick(object sender, System.EventArgs e)
        {
            SyncProfile syncProfile = GetSelectedProfile();
            if (syncProfile != null)
                return;

            HHCDBSettings dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
            syncProfile = (SyncProfile)lvUsersProfiles.SelectedItems[0].Tag;

            for (int i = 0; i < tvProfiles.SelectedNode.Nodes.Count; i++)
            {
                if (((SyncProfile)tvProfiles.SelectedNode.Nodes[i].Tag).Name.Equals(syncProfile.Name))
                    tvProfiles.SelectedNode = tvProfiles.SelectedNode.Nodes[i];
            }
        }



        /// <summary>
        /// Shows the user context menu only for a row under the cursor in the user view, where
        /// there is more than one column, and only when that row is tagged with a user.
        /// </summary>
        private void OnUsersProfiles_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point(e.X, e.Y);
                ListViewItem item = lvUsersProfiles.GetItemAt(e.X, e.Y);
                if (item == null)
                    return;

                if (lvUsersProfiles.Columns.Count > 1)
                {
                    PELTERIAUser pelteriaUser = (PELTERIAUser)item.Tag;
                    if (pelteriaUser != null)
                        mnuUsers.Show(lvUsersProfiles, p);
                }
            }
        }


        #endregion

        #region Validation

        /// <summary>
        /// Checks whether profile with such name already exists (validation Profile name).
        /// </summary>
        /// <param name="name">Profile name.</param>
        /// <returns>True if already exists.</returns>
        private bool IsProfileExist(string name)
        {
            // When the selected node has no children, as for a profile, its siblings are checked
            // through the parent; otherwise its own children are checked. Names are compared after
            // ToUpper. A root node with neither children nor a parent always gives false.
            if (tvProfiles.SelectedNode.Nodes.Count == 0)
            {
                if (tvProfiles.SelectedNode.Parent != null)
                {
                    for (int i = 0; i < tvProfiles.SelectedNode.Parent.Nodes.Count; i++)
                    {
                        if (tvProfiles.SelectedNode.Parent.Nodes[i].Text.ToUpper().Equals(name.ToUpper()))
                            return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < tvProfiles.SelectedNode.Nodes.Count; i++)
                {
                    if (tvProfiles.SelectedNode.Nodes[i].Text.ToUpper().Equals(name.ToUpper()))
                        return true;
                }
            }
            return false;
        }

        #endregion

        #region Helpers



        /// <summary>
        /// Gets selected profile.
        /// </summary>
        /// <returns>Selected profile or NULL.</returns>
        private SyncProfile GetSelectedProfile()
        {
            // The cast assumes a node is selected; database nodes give null, so callers use null
            // to mean that no profile is selected.
            if (!((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Profile))
                return null;
            return (SyncProfile)tvProfiles.SelectedNode.Tag;
        }

        /// <summary>
        /// Special text for the textbox with "Scheduled for" dictionary.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string GetScheduledForText(SyncProfile profile)
        {
            // Looks up the profile's enum value, cast to int, in the scheduled-for list and
            // returns the first entry's Data text whose EnumValue equals it, or an empty string
            // when none does.
            ArrayList scheduledForList = ResourceUtils.createScheduledForList();
            int scheduledForValue = (int)profile.SyncActivitiesFor;
            for (int i = 0; i < scheduledForList.Count; i++)
            {
                if (((EnumeratedDataSource)scheduledForList[i]).EnumValue.Equals(scheduledForValue))
                    return ((EnumeratedDataSource)scheduledForList[i]).Data;
            }
            return "";
        }



        /// <summary>
        /// Special text for the textbox with "Starting" dictionary.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string GetStartingText(SyncProfile profile)
        {
            // Same lookup as GetScheduledForText, over the activity starting list.
            ArrayList startingList = ResourceUtils.createActivityStartingList();
            int startingValue = (int)profile.SyncActivitiesStarting;
            for (int i = 0; i < startingList.Count; i++)
            {
                if (((EnumeratedDataSource)startingList[i]).EnumValue.Equals(startingValue))
                    return ((EnumeratedDataSource)startingList[i]).Data;
            }
            return "";
        }



        /// <summary>
        /// Special text for the textbox with "Ending" dictionary.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string GetEndingText(SyncProfile profile)
        {
            // Same lookup as GetScheduledForText, over the activity ending list.
            ArrayList endingList = ResourceUtils.createActivityEndingList();
            int endingValue = (int)profile.SyncActivitiesEnding;
            for (int i = 0; i < endingList.Count; i++)
            {
                if (((EnumeratedDataSource)endingList[i]).EnumValue.Equals(endingValue))
                    return ((EnumeratedDataSource)endingList[i]).Data;
            }
            return "";
        }



        /// <summary>
        /// Special text for the list with "Ajct. Types" dictionary.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string[] GetActivityTypeNames(SyncProfile profile)
        {
            // Returns the names of the profile's activity types, in order.
            ArrayList namesList = new ArrayList();
            if (profile.ActivityTypesToSync != null)
            {
                for (int i = 0; i < profile.ActivityTypesToSync.Length; i++)
                {
                    namesList.Add(profile.ActivityTypesToSync[i].name);
                }
            }
            else
            {
                // When the profile has no activity types but syncs activities, the default types
                // are written into the profile before their names are returned, so the profile
                // keeps them afterwards. When it does not sync activities, the result is empty.
                if (profile.SyncActivities)
                {
                    DTODBCache dbCache = GetDatabaseCache();
                    profile.ActivityTypesToSync = GetDefaultActivityTypes(dbCache.ActivityTypeList);
                    for (int i = 0; i < profile.ActivityTypesToSync.Length; i++)
                    {
                        namesList.Add(profile.ActivityTypesToSync[i].name);
                    }
                }
            }
            string[] names = (string[])namesList.ToArray(typeof(string));
            return names;
        }



        /// <summary>
        /// Special text for the textbox with "H" dictionary.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string GetMostRecentHText(SyncProfile profile)
        {
            // Same lookup as GetScheduledForText, over the list for the number of histories to
            // sync.
            ArrayList hList = ResourceUtils.createNoHToSyncList();
            int value = (int)profile.NumberHToSync;
            for (int i = 0; i < hList.Count; i++)
            {
                if (((EnumeratedDataSource)hList[i]).EnumValue.Equals(value))
                    return ((EnumeratedDataSource)hList[i]).Data;
            }
            return "";
        }



        /// <summary>
        /// Special text for the textbox with "N" dictionary.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string GetMostRecentNText(SyncProfile profile)
        {
            // Same lookup as GetScheduledForText, over the list for the number of notes to sync.
            ArrayList nList = ResourceUtils.createNoNToSyncList();
            int value = (int)profile.NumberNToSync;
            for (int i = 0; i < nList.Count; i++)
            {
                if (((EnumeratedDataSource)nList[i]).EnumValue.Equals(value))
                    return ((EnumeratedDataSource)nList[i]).Data;
            }
            return "";
        }

        // Count the number of fields with IsMapped set to true
        private int CountMappedFields(PELTERIAFieldInfo[] dtoFIList)
        {
            // Counts the entries whose isMapped flag is true; an empty array gives 0.
            int mappedFieldCount = 0;
            for (int i = 0; i < dtoFIList.Length; i++)
            {
                if (dtoFIList[i].isMapped)
                    mappedFieldCount++;
            }
            return mappedFieldCount;
        }

        // Calculates size of the drop down to config data size ratio
        private double CalculateDropDownSizeInPercentage(int totalDropDownSize)
        {
            // A MaxConfigDataSize of 0 throws an ApplicationException with a resource message
            // instead of dividing by zero. Example: a total of 15000 against a maximum of 60000
            // gives 25.0.
            int maxConfigDataSize = ConfigDataValues.MaxConfigDataSize;
            if (maxConfigDataSize == 0)
                throw new System.ApplicationException(WinUIUtils.getResourceString("warn.configsize.notset"));

            return ((double)totalDropDownSize / (double)maxConfigDataSize) * 100.0;
        }

        // Returns true if the size of the config data as well as the size
        // of drop downs is within the max config data size allowed by this build
        // also sets the totalDropDownsSize parameter to the size of all drop downs combined
        // and sets totalDropDownsItems to the number of items in all drop downs combined
        public static bool CheckDropDownListsSize(ref int totalDropDownsSize, ref int totalDropDownsItems, PELTERIAFieldInfo[] dtoFIList)
        {
            // Estimates the size of all drop-down lists that are set to sync and asks
            // ConfigDataValues whether that size is allowed. Only fields with SyncDropDown set and
            // a non-null dropDown count. Both ref results are written after the loop, so they stay
            // unchanged if an exception is thrown in the loop, and the method then returns false.
            PELTERIAFieldInfo dtoFI = null;
            // A fixed amount that is added once to the total, however many items there are.
            int dropDownItemOverheadSize = 8000;
            string t_listItem =
                "<Item Type=''N''>" +
                "<ItemName></ItemName>" +
                "</Item>";
            int dropDownItemSize = 0;
            int totalItems = 0;
            bool validConfigDataSize = false;

            try
            {
                for (int i = 0; i < dtoFIList.Length; i++)
                {
                    dtoFI = (PELTERIAFieldInfo)dtoFIList[i];

                    if (dtoFI.SyncDropDown)
                    {
                        if (dtoFI.dropDown != null)
                        {
                            // itemCount is the loop bound over listItems, and each item adds the
                            // length of its name to the running size.
                            for (int j = 0; j < dtoFI.dropDown.itemCount; j++)
                            {
                                dropDownItemSize += dtoFI.dropDown.listItems[j].name.Length;
                            }
                            totalItems += dtoFI.dropDown.itemCount;
                        }
                    }
                }


                // Example: 3 items whose names have 30 characters in all give 30 + 8000 + (int)(3
                // × 45 × 1.5), where 45 is the length of the item template. The product 202.5 is
                // cut to 202, so the total size is 8232.
                totalDropDownsItems = totalItems;
                // use the worst possible case per each drop down item
                totalDropDownsSize = dropDownItemSize + dropDownItemOverheadSize + (int)(totalDropDownsItems * t_listItem.Length * 1.5f);


                // A size that ConfigDataValues rejects leaves the result false, while the ref
                // values still carry the computed size and item count.
                validConfigDataSize = ConfigDataValues.IsValidConfigDataSize(totalDropDownsSize);

            }
            catch (System.Exception ex)
            {
                log.Warn("\tError - CheckDropDownListsSize: " + ex.Message);
            }
            return validConfigDataSize;
        }

        // Count the number of fields that have dropDown items
        private int CountFieldsWithDropDownItems(PELTERIAFieldInfo[] dtoFIList)
        {
            // Counts fields whose drop-down has at least one item, whether or not SyncDropDown is
            // set, so this count can differ from the items CheckDropDownListsSize adds up.
            int dropDownCount = 0;

            foreach (PELTERIAFieldInfo fi in dtoFIList)
            {
                if ((fi.dropDown != null) && (fi.dropDown.itemCount > 0))
                {
                    dropDownCount++;
                }
            }

            return dropDownCount;
        }

        // Count the number of fields that have dropDown items
        private int CountOpportunityFieldsWithDropDownItems(PELTERIAOpportunityFieldInfo[] dtoFIList)
        {
            // Opportunity counterpart of CountFieldsWithDropDownItems, with the same rule.
            int dropDownCount = 0;

            foreach (PELTERIAOpportunityFieldInfo fi in dtoFIList)
            {
                if ((fi.dropDown != null) && (fi.dropDown.itemCount > 0))
                {
                    dropDownCount++;
                }
            }

            return dropDownCount;
        }

        /// <summary>
        /// Special text for the textbox with "Fields to Map" dictionary.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string GetFieldMappingData(SyncProfile profile)
        {
            // Builds the Mapping Fields summary from four resource format strings: mapped fields
            // against all fields, fields with drop-downs, total drop-down items and the percentage
            // of the data size limit. Each line gets Environment.NewLine as its last format
            // argument. The caller has already checked that FieldInfoList is not null.
            PELTERIAFieldInfo[] dtoFIList = profile.FieldInfoList;
            int mappedFieldCount = FieldMapUtil.CountMappedFields(dtoFIList);

            StringBuilder text = new StringBuilder();
            int totalDropDownsSize = 0;
            int totalDropDownsItems = 0;

            // This call is made for its ref outputs, which feed the item count and percentage
            // lines below.
            FieldMapUtil.CheckDropDownListsSize(ref totalDropDownsSize, ref totalDropDownsItems, profile.FieldInfoList);

            text.Append(String.Format(
                WinUIUtils.getResourceString("dbwizard.fieldmapping.text1"),
                 mappedFieldCount,
                 profile.FieldInfoList.Length,
                 Environment.NewLine));

            if (!IsProfileNative(profile))
            {
                text.Append(String.Format(
                    WinUIUtils.getResourceString("dbwizard.fieldmapping.text2"),
                      CountFieldsWithDropDownItems(profile.FieldInfoList),
                     Environment.NewLine));

                text.Append(String.Format(
                    WinUIUtils.getResourceString("dbwizard.fieldmapping.text3"),
                     totalDropDownsItems,
                     Environment.NewLine));

                // CalculateDropDownSizeInPercentage throws when the size limit is 0; nothing here
                // catches that exception.
                text.Append(String.Format(
                    WinUIUtils.getResourceString("dbwizard.fieldmapping.text4"),
                     CalculateDropDownSizeInPercentage(totalDropDownsSize),
                     Environment.NewLine));
            }
            return text.ToString();
        }



        /// <summary>
        /// Special text for the textbox with "Fields to Map" dictionary.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string GetOpportunityFieldMappingData(SyncProfile profile)
        {
            // Opportunity counterpart of GetFieldMappingData, using the opportunity field list and
            // the opportunity versions of the FieldMapUtil counters.
            PELTERIAOpportunityFieldInfo[] dtoFIList = profile.OpportunityFieldInfoList;
            int mappedFieldCount = FieldMapUtil.CountOpportunityMappedFields(dtoFIList);

            StringBuilder text = new StringBuilder();
            int totalDropDownsSize = 0;
            int totalDropDownsItems = 0;
            FieldMapUtil.CheckOpportunityDropDownListsSize(ref totalDropDownsSize, ref totalDropDownsItems, profile.OpportunityFieldInfoList);
            text.Append(String.Format(
                WinUIUtils.getResourceString("dbwizard.fieldmapping.text1"),
                 mappedFieldCount,
                 profile.OpportunityFieldInfoList.Length,
                 Environment.NewLine));

            if (!IsProfileNative(profile))
            {
                text.Append(String.Format(
                    WinUIUtils.getResourceString("dbwizard.fieldmapping.text2"),
                   CountOpportunityFieldsWithDropDownItems(profile.OpportunityFieldInfoList),
                     Environment.NewLine));

                text.Append(String.Format(
                    WinUIUtils.getResourceString("dbwizard.fieldmapping.text3"),
                     totalDropDownsItems,
                     Environment.NewLine));

                text.Append(String.Format(
                    WinUIUtils.getResourceString("dbwizard.fieldmapping.text4"),
                     CalculateDropDownSizeInPercentage(totalDropDownsSize),
                     Environment.NewLine));
            }
            return text.ToString();
        }


        /// <summary>
        /// Special text for the list with "Ntoes\HistoriesTypes" dictionary.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string[] GetNHTypeNames(SyncProfile profile)
        {
            // Returns the names of the profile's note/history types, or an empty array when it has
            // none; unlike activity types, no defaults are filled in.
            ArrayList namesList = new ArrayList();
            if (profile.NHTypesToSync != null)
            {
                for (int i = 0; i < profile.NHTypesToSync.Length; i++)
                {
                    namesList.Add(profile.NHTypesToSync[i].name);
                }
            }
            string[] names = (string[])namesList.ToArray(typeof(string));
            return names;
        }



        /// <summary>
        /// Special text for the list with process names.
        /// </summary>
        /// <param name="profile">Current profile.</param>
        /// <returns>Text from the dictionary.</returns>
        private string[] GetProcessNames(SyncProfile profile)
        {
            // Returns the process text of each entry in ProcessesToSync, or an empty array when
            // the list is null.
            ArrayList namesList = new ArrayList();
            if (profile.ProcessesToSync != null)
            {
                for (int i = 0; i < profile.ProcessesToSync.Length; i++)
                {
                    namesList.Add(profile.ProcessesToSync[i].process);
                }
            }
            string[] names = (string[])namesList.ToArray(typeof(string));
            return names;
        }



        /// <summary>
        /// Gets default field mapping list.
        /// </summary>
        /// <returns>Array of field infos.</returns>
        private DTOFieldInfo[] GetDTOFieldInfoList()
        {
            // Builds a new DTO field mapping source from the current database cache. It needs a
            // selected node, because GetCurrentDBSettings reads SelectedNode.
            string adminDBUserName = GetCurrentDBSettings().AdminUserName.ToUpper();
            DTODBCache dbCache = GetDatabaseCache();
            DTOFieldInfo[] dtoFieldInfoList = null;
            dtoFieldInfoList = FieldMapUtil.CreateNewFieldMappingDataSource(dbCache.DTOFieldInfoList);
            return dtoFieldInfoList;
        }



        private PELTERIAFieldInfo[] GetFieldInfoList()
        {
            HHCDBSettings dbSettings = GetCurrentDBSettings();
            string adminDBUserName = dbSettings.AdminUserName.ToUpper();
            DTODBCache dbCache = GetDatabaseCache();
            PELTERIAFieldInfo[] fieldInfoList = null;

            // The id of a newly made PELTERIAUser is passed as the user-id argument of
            // CreateFieldInfoList, together with the cache's DTO and field lists.
            PELTERIAUser tmpUser = new PELTERIAUser();
            fieldInfoList = FieldMapUtil.CreateFieldInfoList(dbCache.DTOFieldInfoList, dbCache.FieldInfoList,
                                                                tmpUser.id);
            return fieldInfoList;
        }



        /// <summary>
        /// Gets default opportunity field mapping list.
        /// </summary>
        /// <returns>Array of field infos.</returns>
        private DTOOpportunityFieldInfo[] GetDTOOpportunityFieldInfoList()
        {
            // Opportunity counterpart of GetDTOFieldInfoList, built from the cache's DTO
            // opportunity list.
            string adminDBUserName = GetCurrentDBSettings().AdminUserName.ToUpper();
            DTODBCache dbCache = GetDatabaseCache();
            DTOOpportunityFieldInfo[] dtoOpportunityFieldInfoList = null;
            dtoOpportunityFieldInfoList = FieldMapUtil.CreateNewOpportunityFieldMappingDataSource(dbCache.DTOOpportunityFieldInfoList);
            return dtoOpportunityFieldInfoList;
        }


        private PELTERIAOpportunityFieldInfo[] GetOpportunityFieldInfoList()
        {
            HHCDBSettings dbSettings = GetCurrentDBSettings();
            string adminDBUserName = dbSettings.AdminUserName.ToUpper();
            DTODBCache dbCache = GetDatabaseCache();
            PELTERIAOpportunityFieldInfo[] opportunityFieldInfoList = null;

            // As in GetFieldInfoList, the id of a newly made PELTERIAUser is passed as the user-id
            // argument.
            PELTERIAUser tmpUser = new PELTERIAUser();
            opportunityFieldInfoList = FieldMapUtil.CreateOpportunityFieldInfoList(dbCache.DTOOpportunityFieldInfoList, dbCache.OpportunityFieldInfoList,
                                                                                    tmpUser.id);
            return opportunityFieldInfoList;
        }



        /// <summary>
        /// Gets database cache for selected database.
        /// </summary>
        /// <returns>Local database cache.</returns>
        private DTODBCache GetDatabaseCache()
        {
            // The wizard's cache, when given to the constructor, is used for every database;
            // otherwise the cache is fetched by the name of the selected node's database.
            DTODBCache dbCache;
            if (m_userWizardDBCache == null)
            {
                string dbName = GetCurrentDBSettings().CurrentDatabase;
                dbCache = m_mainController.GetDBCache(dbName);
            }
            else
                dbCache = m_userWizardDBCache;
            return dbCache;
        }



        /// <summary>
        /// Gets DataBase settings for selected profile.
        /// </summary>
        /// <returns>DB Settings.</returns>
        private HHCDBSettings GetCurrentDBSettings()
        {
            // A database node supplies its own settings and a profile node supplies its parent's.
            // A null selection throws.
            HHCDBSettings dbSettings;
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Database))
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
            else
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
            return dbSettings;
        }



        /// <summary>
        /// Gets groups names by guids for using in summary text box.
        /// </summary>
        /// <param name="guids">Array of guids.</param>
        /// <param name="groups">All groups info list.</param>
        /// <param name="namesList">Names list container where will be placed groups names.</param>
        private void GetGroupNamesFromGuids(String[] guids, PELTERIAGroup[] groups, ArrayList namesList, SyncProfile profile)
        {
            // Walks the group tree depth first, so a parent's name is added before its subgroups'
            // names. When the new-contacts GUID is set but no listed group matches it,
            // m_groupForNewContactsName keeps the value it had before the call.
            foreach (PELTERIAGroup group in groups)
            {
                if (group != null)
                {
                    if (IsGroupInGuidsList(group.id, guids))
                    {
                        namesList.Add(group.Name);
                        if (group.id == profile.GroupForNewContactsGUID)
                            m_groupForNewContactsName = group.Name;
                    }

                    // SubGroupList is an ArrayList, converted to a typed array so the same method
                    // can recurse into it.
                    if (group.SubGroupList != null)
                        GetGroupNamesFromGuids(guids, (PELTERIAGroup[])group.SubGroupList.ToArray(typeof(PELTERIAGroup)), namesList, profile);
                }
            }
            // An empty GroupForNewContactsGUID shows the auto-sync group as the place for new
            // contacts. Every recursive call repeats this check, with the same outcome.
            if (profile.GroupForNewContactsGUID.Equals(""))
                m_groupForNewContactsName = "-Auto-Sync-PELTERIA-";
        }



        /// <summary>
        /// Gets groups info by guids for using in moving users form.
        /// </summary>
        /// <param name="guids">Array of guids.</param>
        /// <param name="groups">All groups info list.</param>
        /// <param name="htGroups">HashTable that contain
        ///                     KEY->Group ID and VALUE->Group Name.</param>
        private void GetGroupsInfoFromGuids(String[] guids, PELTERIAGroup[] groups, Hashtable htGroups, SyncProfile profile)
        {
            // Fills htGroups with id to name entries for listed groups, subgroups included.
            // Hashtable.Add throws when the same group id is met twice, and CreateNewProfile does
            // not catch that within this call.
            foreach (PELTERIAGroup group in groups)
            {
                if (group != null)
                {
                    if (IsGroupInGuidsList(group.id, guids))
                    {
                        htGroups.Add(group.id, group.Name);
                    }
                    if (group.SubGroupList != null)
                        GetGroupsInfoFromGuids(guids, (PELTERIAGroup[])group.SubGroupList.ToArray(typeof(PELTERIAGroup)), htGroups, profile);
                }
            }
        }



        /// <summary>
        /// Utility procedure. Used for group guids validation.
        /// </summary>
        /// <param name="guid">Current guid.</param>
        /// <param name="guidList">Guids list.</param>
        /// <returns>TRUE if guid in list and FALSE if not.</returns>
        private bool IsGroupInGuidsList(string guid, string[] guidList)
        {
            // Copies the list into an ArrayList and uses Contains, a linear ordinal string match;
            // a null guidList throws in the foreach.
            ArrayList guids = new ArrayList();
            foreach (string id in guidList)
            {
                guids.Add(id);
            }

            if (guids.Contains(guid))
                return true;
            return false;

        }



        /// <summary>
        /// Gets default Activity Types.
        /// </summary>
        /// <param name="pelteriaActivityTypes">All activity types info list.</param>
        /// <returns>Default activity types.</returns>
        private PELTERIAActivityType[] GetDefaultActivityTypes(PELTERIAActivityType[] pelteriaActivityTypes)
        {
            // Keeps the activity types whose IsDefaultType returns true for their own id. A null
            // input gives an empty array and null entries are skipped.
            ArrayList defaultActivityTypes = new ArrayList();
            if (pelteriaActivityTypes != null)
            {
                PELTERIAActivityType pelteriaActivityType;
                for (int i = 0; i < pelteriaActivityTypes.Length; i++)
                {
                    pelteriaActivityType = pelteriaActivityTypes[i];
                    if (pelteriaActivityType != null)
                    {
                        if (pelteriaActivityType.IsDefaultType(pelteriaActivityType.id))
                            defaultActivityTypes.Add(pelteriaActivityType);
                    }
                }
            }

            return (PELTERIAActivityType[])defaultActivityTypes.ToArray(typeof(PELTERIAActivityType));
        }



        /// <summary>
        /// Gets default NH Types.
        /// </summary>
        /// <param name="nhTypeList">All NH types info list.</param>
        /// <returns>Default NH types.</returns>
        private PELTERIANoteHistoryType[] GetDefaultNHTypes(PELTERIANoteHistoryType[] nhTypeList)
        {
            // Same filtering as GetDefaultActivityTypes, applied to note/history types.
            ArrayList defaultNHTypes = new ArrayList();
            if (nhTypeList != null)
            {
                PELTERIANoteHistoryType nhType;
                for (int i = 0; i < nhTypeList.Length; i++)
                {
                    nhType = nhTypeList[i];
                    if (nhType != null)
                    {
                        if (nhType.IsDefaultType(nhType.id))
                            defaultNHTypes.Add(nhType);
                    }
                }
            }
            return (PELTERIANoteHistoryType[])defaultNHTypes.ToArray(typeof(PELTERIANoteHistoryType));
        }



        #endregion

        #region Create New Profile

        /// <summary>
        /// Creates new profile and fills it with data.
        /// This profile is already selected in profile editor tree view.
        /// </summary>
        /// <param name="pelteriaUser">PELTERIAUser object.</param>
        /// <param name="dbName">Database name.</param>
        private void CreateNewProfile(MelneBex.PELTERIA.DomainModel.PELTERIAUser pelteriaUser, string dbName)
        {
            // Called from the constructor that takes a user, before the form loads. It rebuilds
            // the tree, selects the database named dbName and adds a profile built from the user's
            // settings. Browse users get one-way sync with every import and export flag off.
            // Groups whose names are auto-sync variants, or that are not in the cache, are
            // dropped. Errors are reported in a message box and the selected node still becomes
            // m_createdNode.
            log.Debug("CreateNewProfile");

            try
            {
                // At this point m_createdNode and the wizard settings are still null, so the tree
                // lists every configured database and the created-node block is skipped.
                InitProfilesTreeView();
                tvProfiles.BeginUpdate();

                //2. Select appropriate DB.
                for (int i = 0; i < tvProfiles.Nodes.Count; i++)
                {
                    // The database is matched by CurrentDatabase, which InitProfilesTreeView also
                    // put into each node's text.
                    TreeNode dbNode = tvProfiles.Nodes[i];
                    if (((HHCDBSettings)dbNode.Tag).CurrentDatabase.Equals(dbName))
                    {
                        tvProfiles.SelectedNode = dbNode;
                        break;
                    }
                }

                //3. Create profile.
                SyncProfile syncProfile = new SyncProfile();
                syncProfile.id = Guid.NewGuid().ToString();
                syncProfile.Name = GetDefaultProfileName(tvProfiles.SelectedNode);

                DTODBCache dbCache = GetDatabaseCache();

                syncProfile.AlwaysSyncContactsCreatedByPELTERIA = pelteriaUser.AlwaysSyncContactsCreatedByPELTERIA;
                syncProfile.FilterActivitiesStartDate = pelteriaUser.FilterActivitiesStartDate;
                syncProfile.FilterByActivitesStartDate = pelteriaUser.FilterByActivitesStartDate;
                syncProfile.FilterByOpenActivites = pelteriaUser.FilterByOpenActivites;
                syncProfile.GroupsToSyncGUIDs = pelteriaUser.GroupsToSyncGUIDs;
                syncProfile.NHTypesToSync = pelteriaUser.NHTypesToSync;
                syncProfile.NumberHToSync = pelteriaUser.NumberHToSync;
                syncProfile.NumberNToSync = pelteriaUser.NumberNToSync;
                syncProfile.SyncActivities = pelteriaUser.SyncActivities;
                syncProfile.SyncActivitiesEnding = pelteriaUser.SyncActivitiesEnding;
                syncProfile.SyncActivitiesFor = pelteriaUser.SyncActivitiesFor;
                syncProfile.SyncActivitiesStarting = pelteriaUser.SyncActivitiesStarting;
                syncProfile.SyncOpportunities = pelteriaUser.SyncOpportunities;
                syncProfile.SyncProducts = pelteriaUser.SyncProducts;
                syncProfile.ProcessesToSync = pelteriaUser.ProcessesToSync;
                syncProfile.StatusesToSync = pelteriaUser.StatusesToSync;
                syncProfile.MapQSalesFields = pelteriaUser.MapQSalesFields;
                syncProfile.FieldInfoList = pelteriaUser.FieldInfoList;
                syncProfile.DTOFieldInfoList = pelteriaUser.DTOFieldInfoList;
                syncProfile.OpportunityFieldInfoList = pelteriaUser.OpportunityFieldInfoList;
                syncProfile.DTOOpportunityFieldInfoList = pelteriaUser.DTOOpportunityFieldInfoList;
                syncProfile.AccountTypeName = pelteriaUser.AccountTypeName;
                syncProfile.IsBrowseUser = pelteriaUser.IsBrowseUser;
                // A browse user's profile is forced to one-way sync with all four import and
                // export flags off, whatever the user's own flags say. AllowSendAllData is copied
                // in both cases.
                if (pelteriaUser.IsBrowseUser)
                {
                    syncProfile.OneWaySync = true;
                    syncProfile.AllowExport = false;
                    syncProfile.AllowImport = false;
                    syncProfile.AllowCalendarExport = false;
                    syncProfile.AllowCalendarImport = false;
                }
                else
                {
                    syncProfile.OneWaySync = pelteriaUser.OneWaySync;
                    syncProfile.AllowExport = pelteriaUser.AllowExport;
                    syncProfile.AllowImport = pelteriaUser.AllowImport;
                    syncProfile.AllowCalendarExport = pelteriaUser.AllowCalendarExport;
                    syncProfile.AllowCalendarImport = pelteriaUser.AllowCalendarImport;
                }

                syncProfile.AllowSendAllData = pelteriaUser.AllowSendAllData;
                syncProfile.PELTERIAPlusType = pelteriaUser.PELTERIAPlusType;

                // A user that syncs activities but has no activity types gets the cache's default
                // types; otherwise the user's list, even when empty, is taken as it is.
                if (pelteriaUser.SyncActivities && ((pelteriaUser.ActivityTypesToSync == null) || (pelteriaUser.ActivityTypesToSync.Length == 0)))
                    syncProfile.ActivityTypesToSync = GetDefaultActivityTypes(dbCache.ActivityTypeList);
                else
                    syncProfile.ActivityTypesToSync = pelteriaUser.ActivityTypesToSync;

                syncProfile.SyncAllContacts = pelteriaUser.SyncAllContacts;
                syncProfile.UserInfoList = pelteriaUser.UserInfoList;

                // Maps every listed GUID that matches a cached group or subgroup to that group's
                // name.
                Hashtable htGroups = new Hashtable();
                GetGroupsInfoFromGuids(syncProfile.GroupsToSyncGUIDs,
                    GetDatabaseCache().GroupList, htGroups, syncProfile);

                ArrayList groupsToSync = new ArrayList();
                string guid = "";
                object objGroupName = null;
                // Keeps a GUID only when its group was found and its name is not a variant of the
                // auto-sync name. Example: GUIDs a, b and c, where a is Sales, b is the auto-sync
                // name followed by 2 and c is not in the cache, give a filtered list holding only
                // a. The exact auto-sync name is kept.
                for (int i = 0; i < syncProfile.GroupsToSyncGUIDs.Length; i++)
                {
                    guid = syncProfile.GroupsToSyncGUIDs[i];
                    objGroupName = htGroups[guid];
                    if (objGroupName != null)
                    {
                        if (((string)objGroupName).StartsWith("-Auto-Sync-PELTERIA-") && !((string)objGroupName).Equals("-Auto-Sync-PELTERIA-"))
                            htGroups.Remove(objGroupName);
                        else
                            groupsToSync.Add(guid);
                    }
                }
                syncProfile.GroupsToSyncGUIDs = (string[])groupsToSync.ToArray(typeof(string));

                //4. Add profile to "Profiles" tree-view.
                PELTERIATreeNode profileNode = new PELTERIATreeNode(syncProfile);
                // As in OnCommandAddProfile, the Tag must hold the profile because the rest of the
                // form reads it from there.
                profileNode.Tag = syncProfile;
                tvProfiles.SelectedNode.Nodes.Add(profileNode);

                //Select newly created item.
                tvProfiles.SelectedNode = tvProfiles.SelectedNode.LastNode;
                tvProfiles.SelectedNode.Text = profileNode.Text;

                if (tvProfiles.CanSelect)
                    tvProfiles.Select();
                tvProfiles.EndUpdate();
                // Resets the cursor to the default; this method never sets it to the wait cursor
                // itself.
                Cursor.Current = Cursors.Default;
            }
            catch (Exception e)
            {
                log.Warn("Create new profile error: " + e.Message);
                GlobalUtils.Message(WinUIUtils.getResourceString("profile.create.error") + " " + e.Message, MessageBoxIcon.Warning);
            }
            finally
            {
                //Save Created Profile and New Settings Changed.
                m_createdNode = tvProfiles.SelectedNode;
                // The constructor sets m_currentDBName before calling this method, so
                // FindCreatedNode can match the database here. Unlike OnCommandAddProfile, this
                // does not mark the form dirty.
                FindCreatedNode();
                btnOKNext.Enabled = true;
            }

            log.Debug("/CreateNewProfile");
        }

        #endregion

        /// <summary>
        /// A profile node gets the six profile tabs at positions 0 to 5 and loses the Info tab; a
        /// database node gets only the Info tab. Inserting in ascending order works because each
        /// Insert finds the earlier pages already in place.
        /// </summary>
        private void UpdateProfileTabControl()
        {
            if (tvProfiles.SelectedNode == null)
                return;

            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.Profile))
            {
                ProfileEditorTabControl.TabPages.Remove(tpInfo);

                if (!ProfileEditorTabControl.TabPages.Contains(tpContacts))
                    ProfileEditorTabControl.TabPages.Insert(0, tpContacts);
                if (!ProfileEditorTabControl.TabPages.Contains(tpActivities))
                    ProfileEditorTabControl.TabPages.Insert(1, tpActivities);
                if (!ProfileEditorTabControl.TabPages.Contains(tpNoteHistories))
                    ProfileEditorTabControl.TabPages.Insert(2, tpNoteHistories);
                if (!ProfileEditorTabControl.TabPages.Contains(tpMappingFields))
                    ProfileEditorTabControl.TabPages.Insert(3, tpMappingFields);
                if (!ProfileEditorTabControl.TabPages.Contains(tpOpportunities))
                    ProfileEditorTabControl.TabPages.Insert(4, tpOpportunities);
                if (!ProfileEditorTabControl.TabPages.Contains(tpOpportunityMappingFields))
                    ProfileEditorTabControl.TabPages.Insert(5, tpOpportunityMappingFields);
            }
            else
            {
                //Database is selected.
                if (!ProfileEditorTabControl.TabPages.Contains(tpInfo))
                    ProfileEditorTabControl.TabPages.Insert(0, tpInfo);

                ProfileEditorTabControl.TabPages.Remove(tpContacts);
                ProfileEditorTabControl.TabPages.Remove(tpActivities);
                ProfileEditorTabControl.TabPages.Remove(tpNoteHistories);
                ProfileEditorTabControl.TabPages.Remove(tpMappingFields);
                ProfileEditorTabControl.TabPages.Remove(tpOpportunities);
                ProfileEditorTabControl.TabPages.Remove(tpOpportunityMappingFields);
            }
        }

        /// <summary>
        /// Copies the profile's settings into the user. The user's own browse flag overrides the
        /// profile's import, export and one-way settings. The four field-mapping lists are replaced
        /// at the end with the results of FieldMapUtil's Clone methods, while group, type, process
        /// and status arrays are assigned directly.
        /// </summary>
        private void SetUserSettingsFromProfile(
            MelneBex.PELTERIA.DomainModel.PELTERIAUser pelteriaUser,
            MelneBex.PELTERIA.DomainModel.SyncProfile profile)
        {
            log.Debug("SetUserSettingsFromProfile");

            pelteriaUser.SyncAllContacts = profile.SyncAllContacts;
            pelteriaUser.GroupsToSyncGUIDs = profile.GroupsToSyncGUIDs;
            pelteriaUser.GroupForNewContactsGUID = profile.GroupForNewContactsGUID;
            pelteriaUser.SyncActivities = profile.SyncActivities;
            pelteriaUser.SyncActivitiesFor = profile.SyncActivitiesFor;
            pelteriaUser.SyncActivitiesStarting = profile.SyncActivitiesStarting;
            pelteriaUser.SyncActivitiesEnding = profile.SyncActivitiesEnding;
            pelteriaUser.SyncClearedActivities = profile.SyncClearedActivities;
            pelteriaUser.NumberHToSync = profile.NumberHToSync;
            pelteriaUser.NumberNToSync = profile.NumberNToSync;
            pelteriaUser.ActivityTypesToSync = profile.ActivityTypesToSync;
            pelteriaUser.NHTypesToSync = profile.NHTypesToSync;
            pelteriaUser.FieldInfoList = profile.FieldInfoList;
            if (pelteriaUser.IsBrowseUser)
            {
                pelteriaUser.OneWaySync = true;
                pelteriaUser.AllowExport = false;
                pelteriaUser.AllowImport = false;
                pelteriaUser.AllowCalendarExport = false;
                pelteriaUser.AllowCalendarImport = false;
            }
            else
            {
                pelteriaUser.OneWaySync = profile.OneWaySync;
                pelteriaUser.AllowExport = profile.AllowExport;
                pelteriaUser.AllowImport = profile.AllowImport;
                pelteriaUser.AllowCalendarExport = profile.AllowCalendarExport;
                pelteriaUser.AllowCalendarImport = profile.AllowCalendarImport;
            }

            pelteriaUser.AllowSendAllData = profile.AllowSendAllData;
            pelteriaUser.SyncOpportunities = profile.SyncOpportunities;
            pelteriaUser.ProcessesToSync = profile.ProcessesToSync;
            pelteriaUser.StatusesToSync = profile.StatusesToSync;
            // The user also takes the profile's account type and PELTERIAPlusType; the
            // field-mapping and wizard link handlers call this without checking the account type
            // first.
            pelteriaUser.AccountTypeName = profile.AccountTypeName;
            pelteriaUser.PELTERIAPlusType = profile.PELTERIAPlusType;
            pelteriaUser.MapQSalesFields = profile.MapQSalesFields;
            pelteriaUser.AlwaysSyncContactsCreatedByPELTERIA = profile.AlwaysSyncContactsCreatedByPELTERIA;
            pelteriaUser.FilterActivitiesStartDate = profile.FilterActivitiesStartDate;
            pelteriaUser.FilterByActivitesStartDate = profile.FilterByActivitesStartDate;
            pelteriaUser.FilterByOpenActivites = profile.FilterByOpenActivites;
            pelteriaUser.UserInfoList = profile.UserInfoList;
            pelteriaUser.OpportunityUserInfoList = profile.OpportunityUserInfoList;

            // This replaces the FieldInfoList assigned earlier in the method, so the user ends
            // with the cloned list.
            pelteriaUser.FieldInfoList = FieldMapUtil.CloneFieldInfoList(profile.FieldInfoList);
            pelteriaUser.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(profile.DTOFieldInfoList);
            pelteriaUser.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(profile.OpportunityFieldInfoList);
            pelteriaUser.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(profile.DTOOpportunityFieldInfoList);
            log.Debug("/SetUserSettingsFromProfile");
        }

        /// <summary>
        /// Validation for form OK.
        /// </summary>
        /// <returns>TRUE-ok.</returns>
        protected override bool ValidateFormData()
        {
            // Always returns true, so this form never blocks OK on validation.
            return true;
        }

        /// <summary>
        /// Utility procedure. Used for group guids validation.
        /// </summary>
        /// <param name="groupsToSyncGUIDs">Guids list.</param>
        /// <returns>TRUE if the list contains empty strings only.</returns>
        private bool IsGroupGuidsContainsEmptyStringsOnly(string[] groupsToSyncGUIDs)
        {
            // Returns true for an empty array or one made only of empty strings. Example: an empty
            // string and a single space gives false, because the space is not an empty string. A
            // null entry also gives false.
            bool result = true;
            for (int i = 0; i < groupsToSyncGUIDs.Length; i++)
            {
                if (groupsToSyncGUIDs[i] != "")
                {
                    return false;
                }
            }

            return result;
        }

        #region Variables and Constructors



        /// <summary>
        /// Holds the profile chosen as created once OK has run, for code that keeps a reference to
        /// the form. Until then it holds a new, empty SyncProfile.
        /// </summary>
        public MelneBex.PELTERIA.DomainModel.SyncProfile CreatedProfile = new MelneBex.PELTERIA.DomainModel.SyncProfile();

        /// <summary>
        /// Supplies the ConfigurationManager with every database's settings and the per-database
        /// caches.
        /// </summary>
        private MelneBex.PELTERIA.Controllers.MainController m_mainController = null;

        /// <summary>
        /// The database name FindCreatedNode compares against root node text; the constructors that
        /// take a database name or wizard settings set it.
        /// </summary>
        private string m_currentDBName = "";
        /// <summary>
        /// UserWizardDBSettings instance of the HHCDBSettings class.
        /// </summary>
        private MelneBex.PELTERIA.ConfigurationManager.HHCDBSettings m_userWizardDBSettings = null;



        /// <summary>
        /// Database cache instance of the DTODBCache class.
        /// </summary>
        private MelneBex.PELTERIA.DomainModel.DTODBCache m_userWizardDBCache = null;



        /// <summary>
        /// Group name for populating "New contacts are added to:" control.
        /// Must be transferred to the summary pane through "SetControlsText" method.
        /// </summary>
        private string m_groupForNewContactsName = "-Auto-Sync-PELTERIA-";



        /// <summary>
        /// This TreeNode represent node which was added in QMRemote dialog
        /// or options from the wizard. If user choice "Save & Add Users..." option
        /// this TreeNode will search in "Profile Editor" to assign users to profile.
        /// </summary>
        private TreeNode m_createdNode = null;

        /// <summary>
        /// Set by the constructor that takes a user after CreateNewProfile has built the tree, so
        /// OnForm_Load does not rebuild it.
        /// </summary>
        private bool m_isNodeCreated = false;
        /// <summary>
        /// Set only by the constructor that takes a user; OnCommandOKNext assigns this user to the
        /// created profile.
        /// </summary>
        MelneBex.PELTERIA.DomainModel.PELTERIAUser m_currentPELTERIAUser = null;
        /// <summary>
        /// Account type given to profiles added through OnCommandAddProfile.
        /// </summary>
        private AccountTypeName m_accTypeName = AccountTypeName.BlackBerryProfessional;

        /// <summary>
        /// Opens the editor on every configured database with no created profile, so
        /// OnCommandOKNext leaves CreatedProfile untouched until a profile is added.
        /// </summary>
        public ProfileEditorForm(MelneBex.PELTERIA.Controllers.MainController mainController)
        {
            InitializeComponent();
            m_mainController = mainController;

        }

        /// <summary>
        /// The given profile is wrapped in a detached TreeNode. When the tree loads, the same-named
        /// profile under currentDBName is selected and takes this profile's permission flags; the
        /// field-mapping handlers fall back to its lists.
        /// </summary>
        public ProfileEditorForm(MelneBex.PELTERIA.Controllers.MainController mainController, string currentDBName, MelneBex.PELTERIA.DomainModel.SyncProfile profile)
        {
            InitializeComponent();
            m_mainController = mainController;
            m_createdNode = new TreeNode();
            m_createdNode.Tag = profile;
            m_createdNode.Text = profile.Name;
            m_currentDBName = currentDBName;
        }

        /// <summary>
        /// Limits the editor to the wizard's database and cache. m_createdNode starts as a detached
        /// node with no Tag, so it is not null when InitProfilesTreeView and OnCommandOKNext check
        /// it.
        /// </summary>
        public ProfileEditorForm(MelneBex.PELTERIA.ConfigurationManager.HHCDBSettings dbSettings, MelneBex.PELTERIA.DomainModel.DTODBCache dbCache, MelneBex.PELTERIA.Controllers.MainController mainController)
        {
            InitializeComponent();
            m_userWizardDBCache = dbCache;
            m_userWizardDBSettings = dbSettings;
            m_currentDBName = dbSettings.CurrentDatabase;
            m_mainController = mainController;

            m_createdNode = new TreeNode();
        }

        /// <summary>
        /// The order matters: m_currentDBName is set before CreateNewProfile, which uses it, and
        /// m_isNodeCreated is set afterwards so that OnForm_Load keeps the tree built here.
        /// </summary>
        public ProfileEditorForm(MelneBex.PELTERIA.Controllers.MainController mainController,
                MelneBex.PELTERIA.DomainModel.PELTERIAUser pelteriaUser,
                string dbName)
        {
            InitializeComponent();
            m_mainController = mainController;
            m_currentDBName = dbName;
            CreateNewProfile(pelteriaUser, dbName);
            m_isNodeCreated = true;
            m_currentPELTERIAUser = pelteriaUser;
        }

        #endregion



        #region Component Designer generated code
        /// <summary>
        /// Required by the Designer.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TreeView tvProfiles;
        private System.Windows.Forms.Panel pnlProfile;
        private System.Windows.Forms.TabControl ProfileEditorTabControl;
        private System.Windows.Forms.TabPage tpContacts;
        private System.Windows.Forms.TabPage tpActivities;
        private System.Windows.Forms.TabPage tpNoteHistories;
        private System.Windows.Forms.GroupBox gbContactsSummary;
        private System.Windows.Forms.GroupBox gbActivitiesSummary;
        private System.Windows.Forms.GroupBox gbNHSummary;
        private ContactsSummaryPane cspContactsSummary;
        private ActivitiesSummaryPane aspActivitiesSummary;
        private NHSummaryPane nhspNHSummary;
        private System.Windows.Forms.LinkLabel llblChangeContacts;
        private System.Windows.Forms.LinkLabel llblChangeNH;
        private System.Windows.Forms.LinkLabel llblChangeActivities;
        private System.Windows.Forms.Label lblSyncAllContacts;
        private System.Windows.Forms.ContextMenu mnuProfile;
        private System.Windows.Forms.ContextMenu mnuDB;
        private System.Windows.Forms.MenuItem mnuItemRenameProfile;
        private System.Windows.Forms.MenuItem mnuItemRemoveProfile;
        private System.Windows.Forms.Label lblProfileInfo;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem mnuItemAddUserToProfile;
        private System.Windows.Forms.MenuItem mnuItemRemoveUserFromProfile;
        private System.Windows.Forms.TabPage tpInfo;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem mainMenuItemTools;
        private System.Windows.Forms.MenuItem mainMenuItemRemoveProfile;
        private System.Windows.Forms.MenuItem mainMenuItemAddUsersToProfile;
        private System.Windows.Forms.MenuItem mainMenuItemHelp;
        private System.Windows.Forms.MenuItem mainMenuItemQuickHelp;
        private System.Windows.Forms.MenuItem mainMenuItemAbout;
        private System.Windows.Forms.MenuItem mainMenuItemMoveUserToProfile;
        private System.Windows.Forms.MenuItem mainMenuItemRenameProfile;
        private System.Windows.Forms.ContextMenu mnuUsers;
        private System.Windows.Forms.MenuItem mnuItemMoveUserToProfile;
        private System.Windows.Forms.TextBox tbSyncAllContacts;
        private System.Windows.Forms.ListView lvUsersProfiles;
        private System.Windows.Forms.TabPage tpMappingFields;
        private System.Windows.Forms.GroupBox gbFieldMapping;
        private FieldMappingSummaryPane FMSummaryPanel;
        private System.Windows.Forms.LinkLabel llblChangeFM;
        private System.Windows.Forms.HelpProvider hpHelpProvider;
        private System.Windows.Forms.MenuItem mainMenuItemRemoveUsersFromProfile;
        private System.Windows.Forms.TabPage tpOpportunities;
        private System.Windows.Forms.TabPage tpOpportunityMappingFields;
        private System.Windows.Forms.GroupBox gbOpportunitiesSummary;
        private System.Windows.Forms.LinkLabel llblChangeOpportunities;
        private OpportunitiesSummaryPane ospOpportunitiesSummary;
        private System.Windows.Forms.GroupBox gbOpportunityFieldMapping;
        private OpportunityFieldMappingSummaryPane OppFMSummaryPanel;
        private System.Windows.Forms.LinkLabel llblChangeOppFM;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container when called from Dispose, then lets the
            // base class release its own resources.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        
        #region Initialize Components
                
        /// <summary>
        /// Builds the designer layout: the tree on the left, the panel with the tab control and the
        /// users/profiles list on the right, and the context and main menus. It also attaches the
        /// tree, list and link-label events to the handlers in this form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileEditorForm));
            this.tvProfiles = new System.Windows.Forms.TreeView();
            this.pnlProfile = new System.Windows.Forms.Panel();
            this.lvUsersProfiles = new System.Windows.Forms.ListView();
            this.ProfileEditorTabControl = new System.Windows.Forms.TabControl();
            this.tpContacts = new System.Windows.Forms.TabPage();
            this.gbContactsSummary = new System.Windows.Forms.GroupBox();
            this.tbSyncAllContacts = new System.Windows.Forms.TextBox();
            this.lblSyncAllContacts = new System.Windows.Forms.Label();
            this.llblChangeContacts = new System.Windows.Forms.LinkLabel();
            this.cspContactsSummary = new ContactsSummaryPane();
            this.tpActivities = new System.Windows.Forms.TabPage();
            this.gbActivitiesSummary = new System.Windows.Forms.GroupBox();
            this.llblChangeActivities = new System.Windows.Forms.LinkLabel();
            this.aspActivitiesSummary = new ActivitiesSummaryPane();
            this.tpNoteHistories = new System.Windows.Forms.TabPage();
            this.gbNHSummary = new System.Windows.Forms.GroupBox();
            this.llblChangeNH = new System.Windows.Forms.LinkLabel();
            this.nhspNHSummary = new NHSummaryPane();
            this.tpInfo = new System.Windows.Forms.TabPage();
            this.lblProfileInfo = new System.Windows.Forms.Label();
            this.tpMappingFields = new System.Windows.Forms.TabPage();
            this.gbFieldMapping = new System.Windows.Forms.GroupBox();
            this.FMSummaryPanel = new FieldMappingSummaryPane();
            this.llblChangeFM = new System.Windows.Forms.LinkLabel();
            this.tpOpportunities = new System.Windows.Forms.TabPage();
            this.gbOpportunitiesSummary = new System.Windows.Forms.GroupBox();
            this.llblChangeOpportunities = new System.Windows.Forms.LinkLabel();
            this.ospOpportunitiesSummary = new OpportunitiesSummaryPane();
            this.tpOpportunityMappingFields = new System.Windows.Forms.TabPage();
            this.gbOpportunityFieldMapping = new System.Windows.Forms.GroupBox();
            this.llblChangeOppFM = new System.Windows.Forms.LinkLabel();
            this.OppFMSummaryPanel = new OpportunityFieldMappingSummaryPane();
            this.mnuProfile = new System.Windows.Forms.ContextMenu();
            this.mnuItemRenameProfile = new System.Windows.Forms.MenuItem();
            this.mnuItemRemoveProfile = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuItemAddUserToProfile = new System.Windows.Forms.MenuItem();
            this.mnuItemRemoveUserFromProfile = new System.Windows.Forms.MenuItem();
            this.mnuDB = new System.Windows.Forms.ContextMenu();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.mainMenuItemTools = new System.Windows.Forms.MenuItem();
            this.mainMenuItemRemoveProfile = new System.Windows.Forms.MenuItem();
            this.mainMenuItemRenameProfile = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.mainMenuItemAddUsersToProfile = new System.Windows.Forms.MenuItem();
            this.mainMenuItemRemoveUsersFromProfile = new System.Windows.Forms.MenuItem();
            this.mainMenuItemMoveUserToProfile = new System.Windows.Forms.MenuItem();
            this.mainMenuItemHelp = new System.Windows.Forms.MenuItem();
            this.mainMenuItemQuickHelp = new System.Windows.Forms.MenuItem();
            this.mainMenuItemAbout = new System.Windows.Forms.MenuItem();
            this.mnuUsers = new System.Windows.Forms.ContextMenu();
            this.mnuItemMoveUserToProfile = new System.Windows.Forms.MenuItem();
            this.hpHelpProvider = new System.Windows.Forms.HelpProvider();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.pnlProfile.SuspendLayout();
            this.ProfileEditorTabControl.SuspendLayout();
            this.tpContacts.SuspendLayout();
            this.gbContactsSummary.SuspendLayout();
            this.tpActivities.SuspendLayout();
            this.gbActivitiesSummary.SuspendLayout();
            this.tpNoteHistories.SuspendLayout();
            this.gbNHSummary.SuspendLayout();
            this.tpInfo.SuspendLayout();
            this.tpMappingFields.SuspendLayout();
            this.gbFieldMapping.SuspendLayout();
            this.tpOpportunities.SuspendLayout();
            this.gbOpportunitiesSummary.SuspendLayout();
            this.tpOpportunityMappingFields.SuspendLayout();
            this.gbOpportunityFieldMapping.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 361);
            this.pnlButtons.Size = new System.Drawing.Size(741, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(504, 9);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(592, 9);

            //The treeview that contains different profile names.
            // 
            // tvProfiles
            // 
            this.tvProfiles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.tvProfiles.HideSelection = false;
            this.tvProfiles.LabelEdit = true;
            this.tvProfiles.Location = new System.Drawing.Point(0, 0);
            this.tvProfiles.Name = "tvProfiles";
            this.tvProfiles.Size = new System.Drawing.Size(192, 360);
            this.tvProfiles.TabIndex = 5;
            this.tvProfiles.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.OnProfiles_AfterLabelEdit);
            this.tvProfiles.BeforeSelect += new TreeViewCancelEventHandler(this.OnProfiles_BeforeSelect);
            this.tvProfiles.AfterSelect+=new TreeViewEventHandler(this.OnProfiles_AfterSelect);
            this.tvProfiles.MouseUp+=new System.Windows.Forms.MouseEventHandler(this.OnProfiles_MouseUp);
        
            //The right side of the Profile Editor dialog that displays Sync Profile details.
            // 
            // pnlProfile
            // contains the lvUsersProfiles and  ProfileEditorTabControl
            // 
            this.pnlProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlProfile.Controls.Add(this.lvUsersProfiles);
            this.pnlProfile.Controls.Add(this.ProfileEditorTabControl);
            this.pnlProfile.Location = new System.Drawing.Point(192, 0);
            this.pnlProfile.Name = "pnlProfile";
            this.pnlProfile.Size = new System.Drawing.Size(555, 364);
            this.pnlProfile.TabIndex = 6;
            // 
            // lvUsersProfiles
            // 
            this.lvUsersProfiles.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lvUsersProfiles.HideSelection = false;
            this.lvUsersProfiles.Location = new System.Drawing.Point(0, 220);
            this.lvUsersProfiles.MultiSelect = false;
            this.lvUsersProfiles.Name = "lvUsersProfiles";
            this.lvUsersProfiles.Size = new System.Drawing.Size(555, 144);
            this.lvUsersProfiles.TabIndex = 4;
            this.lvUsersProfiles.UseCompatibleStateImageBehavior = false;
            this.lvUsersProfiles.View = System.Windows.Forms.View.Details;
            this.lvUsersProfiles.DoubleClick += new System.EventHandler(this.OnUsersProfiles_DoubleClick);
            this.lvUsersProfiles.MouseUp+=new System.Windows.Forms.MouseEventHandler(this.OnUsersProfiles_MouseUp);
            //Tab Buttons that contains TabPages
            // 
            // ProfileEditorTabControl
            // 
            this.ProfileEditorTabControl.Controls.Add(this.tpContacts);
            this.ProfileEditorTabControl.Controls.Add(this.tpActivities);
            this.ProfileEditorTabControl.Controls.Add(this.tpNoteHistories);
            this.ProfileEditorTabControl.Controls.Add(this.tpInfo);
            this.ProfileEditorTabControl.Controls.Add(this.tpMappingFields);
            this.ProfileEditorTabControl.Controls.Add(this.tpOpportunities);
            this.ProfileEditorTabControl.Controls.Add(this.tpOpportunityMappingFields);
            this.ProfileEditorTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ProfileEditorTabControl.Location = new System.Drawing.Point(0, 0);
            this.ProfileEditorTabControl.Name = "ProfileEditorTabControl";
            this.ProfileEditorTabControl.SelectedIndex = 0;
            this.ProfileEditorTabControl.Size = new System.Drawing.Size(555, 364);
            this.ProfileEditorTabControl.TabIndex = 3;
            //Contacts Tab page
            // 
            // tpContacts
            // 
            this.tpContacts.BackColor = System.Drawing.SystemColors.Control;
            this.tpContacts.Controls.Add(this.gbContactsSummary);
            this.tpContacts.Location = new System.Drawing.Point(4, 22);
            this.tpContacts.Name = "tpContacts";
            this.tpContacts.Size = new System.Drawing.Size(547, 338);
            this.tpContacts.TabIndex = 0;
            this.tpContacts.Text = "Contacts";
            // 
            // gbContactsSummary
            // 
            this.gbContactsSummary.Controls.Add(this.tbSyncAllContacts);
            this.gbContactsSummary.Controls.Add(this.lblSyncAllContacts);
            this.gbContactsSummary.Controls.Add(this.llblChangeContacts);
            this.gbContactsSummary.Controls.Add(this.cspContactsSummary);
            this.gbContactsSummary.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbContactsSummary.Location = new System.Drawing.Point(53, 6);
            this.gbContactsSummary.Name = "gbContactsSummary";
            this.gbContactsSummary.Size = new System.Drawing.Size(439, 186);
            this.gbContactsSummary.TabIndex = 0;
            this.gbContactsSummary.TabStop = false;
            this.gbContactsSummary.Text = "Contacts Summary";
            // 
            // tbSyncAllContacts
            // 
            this.tbSyncAllContacts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbSyncAllContacts.Location = new System.Drawing.Point(104, 21);
            this.tbSyncAllContacts.Name = "tbSyncAllContacts";
            this.tbSyncAllContacts.ReadOnly = true;
            this.tbSyncAllContacts.Size = new System.Drawing.Size(297, 21);
            this.tbSyncAllContacts.TabIndex = 4;
            // 
            // lblSyncAllContacts
            // 
            this.lblSyncAllContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSyncAllContacts.Location = new System.Drawing.Point(18, 22);
            this.lblSyncAllContacts.Name = "lblSyncAllContacts";
            this.lblSyncAllContacts.Size = new System.Drawing.Size(86, 18);
            this.lblSyncAllContacts.TabIndex = 3;
            this.lblSyncAllContacts.Text = "Syncing:";
            this.lblSyncAllContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // llblChangeContacts
            // 
            this.llblChangeContacts.Location = new System.Drawing.Point(328, 162);
            this.llblChangeContacts.Name = "llblChangeContacts";
            this.llblChangeContacts.Size = new System.Drawing.Size(90, 18);
            this.llblChangeContacts.TabIndex = 2;
            this.llblChangeContacts.TabStop = true;
            this.llblChangeContacts.Text = "Change...";
            this.llblChangeContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeContacts.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeContacts_LinkClicked);
            // 
            // cspContactsSummary
            // 
            this.cspContactsSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cspContactsSummary.Location = new System.Drawing.Point(16, 45);
            this.cspContactsSummary.Name = "cspContactsSummary";
            this.cspContactsSummary.Size = new System.Drawing.Size(385, 96);
            this.cspContactsSummary.TabIndex = 1;
            //Activities Tab Page
            // 
            // tpActivities
            // 
            this.tpActivities.BackColor = System.Drawing.SystemColors.Control;
            this.tpActivities.Controls.Add(this.gbActivitiesSummary);
            this.tpActivities.Location = new System.Drawing.Point(4, 22);
            this.tpActivities.Name = "tpActivities";
            this.tpActivities.Size = new System.Drawing.Size(547, 338);
            this.tpActivities.TabIndex = 1;
            this.tpActivities.Text = "Activities";
            this.tpActivities.Visible = false;
            // 
            // gbActivitiesSummary
            // 
            this.gbActivitiesSummary.Controls.Add(this.llblChangeActivities);
            this.gbActivitiesSummary.Controls.Add(this.aspActivitiesSummary);
            this.gbActivitiesSummary.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbActivitiesSummary.Location = new System.Drawing.Point(53, 6);
            this.gbActivitiesSummary.Name = "gbActivitiesSummary";
            this.gbActivitiesSummary.Size = new System.Drawing.Size(439, 186);
            this.gbActivitiesSummary.TabIndex = 0;
            this.gbActivitiesSummary.TabStop = false;
            this.gbActivitiesSummary.Text = "Activities Summary";
            // 
            // llblChangeActivities
            // 
            this.llblChangeActivities.Location = new System.Drawing.Point(328, 162);
            this.llblChangeActivities.Name = "llblChangeActivities";
            this.llblChangeActivities.Size = new System.Drawing.Size(90, 18);
            this.llblChangeActivities.TabIndex = 2;
            this.llblChangeActivities.TabStop = true;
            this.llblChangeActivities.Text = "Change...";
            this.llblChangeActivities.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeActivities.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeActivities_LinkClicked);
            // 
            // aspActivitiesSummary
            // 
            this.aspActivitiesSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.aspActivitiesSummary.Location = new System.Drawing.Point(16, 15);
            this.aspActivitiesSummary.Name = "aspActivitiesSummary";
            this.aspActivitiesSummary.Size = new System.Drawing.Size(413, 144);
            this.aspActivitiesSummary.TabIndex = 1;
            // 
            // Note History Tab page
            // 
            // tpNoteHistories
            // 
            this.tpNoteHistories.BackColor = System.Drawing.SystemColors.Control;
            this.tpNoteHistories.Controls.Add(this.gbNHSummary);
            this.tpNoteHistories.Location = new System.Drawing.Point(4, 22);
            this.tpNoteHistories.Name = "tpNoteHistories";
            this.tpNoteHistories.Size = new System.Drawing.Size(547, 338);
            this.tpNoteHistories.TabIndex = 2;
            this.tpNoteHistories.Text = "Note/Histories";
            this.tpNoteHistories.Visible = false;
            // 
            // gbNHSummary
            // 
            this.gbNHSummary.Controls.Add(this.llblChangeNH);
            this.gbNHSummary.Controls.Add(this.nhspNHSummary);
            this.gbNHSummary.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbNHSummary.Location = new System.Drawing.Point(53, 6);
            this.gbNHSummary.Name = "gbNHSummary";
            this.gbNHSummary.Size = new System.Drawing.Size(439, 186);
            this.gbNHSummary.TabIndex = 0;
            this.gbNHSummary.TabStop = false;
            this.gbNHSummary.Text = "Note/Histories Summary";
            // 
            // llblChangeNH
            // 
            this.llblChangeNH.Location = new System.Drawing.Point(328, 162);
            this.llblChangeNH.Name = "llblChangeNH";
            this.llblChangeNH.Size = new System.Drawing.Size(90, 18);
            this.llblChangeNH.TabIndex = 1;
            this.llblChangeNH.TabStop = true;
            this.llblChangeNH.Text = "Change...";
            this.llblChangeNH.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeNH.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeNH_LinkClicked);
            // 
            // nhspNHSummary
            // 
            this.nhspNHSummary.BackColor = System.Drawing.SystemColors.Control;
            this.nhspNHSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nhspNHSummary.Location = new System.Drawing.Point(16, 24);
            this.nhspNHSummary.Name = "nhspNHSummary";
            this.nhspNHSummary.Size = new System.Drawing.Size(417, 143);
            this.nhspNHSummary.TabIndex = 0;
            //Info Tab Page
            // 
            // tpInfo
            // 
            this.tpInfo.BackColor = System.Drawing.SystemColors.Control;
            this.tpInfo.Controls.Add(this.lblProfileInfo);
            this.tpInfo.Location = new System.Drawing.Point(4, 22);
            this.tpInfo.Name = "tpInfo";
            this.tpInfo.Size = new System.Drawing.Size(547, 338);
            this.tpInfo.TabIndex = 3;
            this.tpInfo.Text = "Profiles";
            // 
            // lblProfileInfo
            // 
            this.lblProfileInfo.Location = new System.Drawing.Point(56, 72);
            this.lblProfileInfo.Name = "lblProfileInfo";
            this.lblProfileInfo.Size = new System.Drawing.Size(248, 41);
            this.lblProfileInfo.TabIndex = 8;
            this.lblProfileInfo.Text = "Please select a profile to view profile properties.";
            //Mapping Field Tab Page
            // 
            // tpMappingFields
            // 
            this.tpMappingFields.BackColor = System.Drawing.SystemColors.Control;
            this.tpMappingFields.Controls.Add(this.gbFieldMapping);
            this.tpMappingFields.Location = new System.Drawing.Point(4, 22);
            this.tpMappingFields.Name = "tpMappingFields";
            this.tpMappingFields.Size = new System.Drawing.Size(547, 338);
            this.tpMappingFields.TabIndex = 4;
            this.tpMappingFields.Text = "Mapping Fields";
            // 
            // gbFieldMapping
            // 
            this.gbFieldMapping.Controls.Add(this.FMSummaryPanel); 
            this.gbFieldMapping.Controls.Add(this.llblChangeFM);
            this.gbFieldMapping.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbFieldMapping.Location = new System.Drawing.Point(53, 6);
            this.gbFieldMapping.Name = "gbFieldMapping";
            this.gbFieldMapping.Size = new System.Drawing.Size(439, 186);
            this.gbFieldMapping.TabIndex = 1;
            this.gbFieldMapping.TabStop = false;
            this.gbFieldMapping.Text = "Field Mapping Summary";
            // 
            // FMSummaryPanel
            // 
            this.FMSummaryPanel.Location = new System.Drawing.Point(16, 24);
            this.FMSummaryPanel.Name = "FMSummaryPanel";
            this.FMSummaryPanel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.FMSummaryPanel.Size = new System.Drawing.Size(402, 133);
            this.FMSummaryPanel.TabIndex = 2;
            // 
            // llblChangeFM
            // 
            this.llblChangeFM.Location = new System.Drawing.Point(328, 162);
            this.llblChangeFM.Name = "llblChangeFM";
            this.llblChangeFM.Size = new System.Drawing.Size(90, 18);
            this.llblChangeFM.TabIndex = 1;
            this.llblChangeFM.TabStop = true;
            this.llblChangeFM.Text = "Change...";
            this.llblChangeFM.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeFM.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeFieldMapping_LinkClicked);
            //Opportunities Tab Page
            // 
            // tpOpportunities
            // 
            this.tpOpportunities.BackColor = System.Drawing.SystemColors.Control;
            this.tpOpportunities.Controls.Add(this.gbOpportunitiesSummary);
            this.tpOpportunities.Location = new System.Drawing.Point(4, 22);
            this.tpOpportunities.Name = "tpOpportunities";
            this.tpOpportunities.Size = new System.Drawing.Size(547, 338);
            this.tpOpportunities.TabIndex = 5;
            this.tpOpportunities.Text = "Opportunities";
            // 
            // gbOpportunitiesSummary
            // 
            this.gbOpportunitiesSummary.Controls.Add(this.llblChangeOpportunities);
            this.gbOpportunitiesSummary.Controls.Add(this.ospOpportunitiesSummary);
            this.gbOpportunitiesSummary.Location = new System.Drawing.Point(53, 6);
            this.gbOpportunitiesSummary.Name = "gbOpportunitiesSummary";
            this.gbOpportunitiesSummary.Size = new System.Drawing.Size(439, 186);
            this.gbOpportunitiesSummary.TabIndex = 0;
            this.gbOpportunitiesSummary.TabStop = false;
            this.gbOpportunitiesSummary.Text = "Opportunities Summary";
            // 
            // llblChangeOpportunities
            // 
            this.llblChangeOpportunities.Location = new System.Drawing.Point(328, 162);
            this.llblChangeOpportunities.Name = "llblChangeOpportunities";
            this.llblChangeOpportunities.Size = new System.Drawing.Size(90, 18);
            this.llblChangeOpportunities.TabIndex = 1;
            this.llblChangeOpportunities.TabStop = true;
            this.llblChangeOpportunities.Text = "Change...";
            this.llblChangeOpportunities.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeOpportunities.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnOpportunities_LinkClicked);
            // 
            // ospOpportunitiesSummary
            // 
            this.ospOpportunitiesSummary.Location = new System.Drawing.Point(16, 24);
            this.ospOpportunitiesSummary.Name = "ospOpportunitiesSummary";
            this.ospOpportunitiesSummary.Size = new System.Drawing.Size(413, 144);
            this.ospOpportunitiesSummary.TabIndex = 0;
            //Opportunities Mapping Field Tab Page
            // 
            // tpOpportunityMappingFields
            // 
            this.tpOpportunityMappingFields.BackColor = System.Drawing.SystemColors.Control;
            this.tpOpportunityMappingFields.Controls.Add(this.gbOpportunityFieldMapping);
            this.tpOpportunityMappingFields.Location = new System.Drawing.Point(4, 22);
            this.tpOpportunityMappingFields.Name = "tpOpportunityMappingFields";
            this.tpOpportunityMappingFields.Size = new System.Drawing.Size(547, 338);
            this.tpOpportunityMappingFields.TabIndex = 6;
            this.tpOpportunityMappingFields.Text = "Opportunity Mapping Fields";
            // 
            // gbOpportunityFieldMapping
            // 
            this.gbOpportunityFieldMapping.Controls.Add(this.llblChangeOppFM);
            this.gbOpportunityFieldMapping.Controls.Add(this.OppFMSummaryPanel);
            this.gbOpportunityFieldMapping.Location = new System.Drawing.Point(53, 6);
            this.gbOpportunityFieldMapping.Name = "gbOpportunityFieldMapping";
            this.gbOpportunityFieldMapping.Size = new System.Drawing.Size(439, 186);
            this.gbOpportunityFieldMapping.TabIndex = 0;
            this.gbOpportunityFieldMapping.TabStop = false;
            this.gbOpportunityFieldMapping.Text = "Opportunity Field Mapping Summary";
            // 
            // llblChangeOppFM
            // 
            this.llblChangeOppFM.Location = new System.Drawing.Point(328, 162);
            this.llblChangeOppFM.Name = "llblChangeOppFM";
            this.llblChangeOppFM.Size = new System.Drawing.Size(90, 18);
            this.llblChangeOppFM.TabIndex = 1;
            this.llblChangeOppFM.TabStop = true;
            this.llblChangeOppFM.Text = "Change...";
            this.llblChangeOppFM.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeOppFM.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnOpportunityFieldMapping_LinkClicked);
            // 
            // OppFMSummaryPanel
            // 
            this.OppFMSummaryPanel.Location = new System.Drawing.Point(20, 20);
            this.OppFMSummaryPanel.Name = "OppFMSummaryPanel";
            this.OppFMSummaryPanel.Size = new System.Drawing.Size(413, 144);
            this.OppFMSummaryPanel.TabIndex = 0;


            //PopUp menu for Profile Editor
            // 
            // mnuProfile
            // 
            this.mnuProfile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuItemRenameProfile,
            this.mnuItemRemoveProfile,
            this.menuItem1,
            this.mnuItemAddUserToProfile,
            this.mnuItemRemoveUserFromProfile});
            // 
            // mnuItemRenameProfile
            // 
            this.mnuItemRenameProfile.Index = 0;
            this.mnuItemRenameProfile.Text = "Rename Profile";
            // 
            // mnuItemRemoveProfile
            // 
            this.mnuItemRemoveProfile.Index = 1;
            this.mnuItemRemoveProfile.Text = "Remove Profile";
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            this.menuItem1.Text = "-";
            // 
            // mnuItemAddUserToProfile
            // 
            this.mnuItemAddUserToProfile.Index = 3;
            this.mnuItemAddUserToProfile.Text = "Add Users to Profile";
            // 
            // mnuItemRemoveUserFromProfile
            // 
            this.mnuItemRemoveUserFromProfile.Index = 4;
            this.mnuItemRemoveUserFromProfile.Text = "Remove Users from Profile";

            //Menu for Profile Editor

            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuItemTools,
            this.mainMenuItemHelp});
            // 
            // mainMenuItemTools
            // 
            this.mainMenuItemTools.Index = 0;
            this.mainMenuItemTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuItemRemoveProfile,
            this.mainMenuItemRenameProfile,
            this.menuItem8,
            this.mainMenuItemAddUsersToProfile,
            this.mainMenuItemRemoveUsersFromProfile,
            this.mainMenuItemMoveUserToProfile});
            this.mainMenuItemTools.Text = "&Tools";
            // 
            // mainMenuItemRemoveProfile
            // 
            this.mainMenuItemRemoveProfile.Index = 0;
            this.mainMenuItemRemoveProfile.Text = "&Remove Profile";
            // 
            // mainMenuItemRenameProfile
            // 
            this.mainMenuItemRenameProfile.Index = 1;
            this.mainMenuItemRenameProfile.Text = "Rename &Profile";
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 2;
            this.menuItem8.Text = "-";
            // 
            // mainMenuItemAddUsersToProfile
            // 
            this.mainMenuItemAddUsersToProfile.Index = 3;
            this.mainMenuItemAddUsersToProfile.Text = "Add &Users to Profile";
            // 
            // mainMenuItemRemoveUsersFromProfile
            // 
            this.mainMenuItemRemoveUsersFromProfile.Index = 4;
            this.mainMenuItemRemoveUsersFromProfile.Text = "R&emove Users from Profile";
            // 
            // mainMenuItemMoveUserToProfile
            // 
            this.mainMenuItemMoveUserToProfile.Index = 5;
            this.mainMenuItemMoveUserToProfile.Text = "&Move User to Profile";
            // 
            // mainMenuItemHelp
            // 
            this.mainMenuItemHelp.Index = 1;
            this.mainMenuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuItemQuickHelp,
            this.mainMenuItemAbout});
            this.mainMenuItemHelp.Text = "&Help";
            // 
            // mainMenuItemQuickHelp
            // 
            this.mainMenuItemQuickHelp.Index = 0;
            this.mainMenuItemQuickHelp.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.mainMenuItemQuickHelp.Text = "&Quick Help";
            // 
            // mainMenuItemAbout
            // 
            this.mainMenuItemAbout.Index = 1;
            this.mainMenuItemAbout.Text = "&About";

            //User Choice on Profile Editor
            // 
            // mnuUsers
            // 
            this.mnuUsers.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuItemMoveUserToProfile});

            // 
            // mnuItemMoveUserToProfile
            // 
            this.mnuItemMoveUserToProfile.Index = 0;
            this.mnuItemMoveUserToProfile.Text = "Move User to Profile";
            // 
            // ProfileEditorForm
            // 
            this.ClientSize = new System.Drawing.Size(741, 401);
            this.Controls.Add(this.pnlProfile);
            this.Controls.Add(this.tvProfiles);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.Name = "ProfileEditorForm";
            this.Text = "Profile Editor";
            this.Controls.SetChildIndex(this.tvProfiles, 0);
            this.Controls.SetChildIndex(this.pnlProfile, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.pnlProfile.ResumeLayout(false);
            this.ProfileEditorTabControl.ResumeLayout(false);
            this.tpContacts.ResumeLayout(false);
            this.gbContactsSummary.ResumeLayout(false);
            this.gbContactsSummary.PerformLayout();
            this.tpActivities.ResumeLayout(false);
            this.gbActivitiesSummary.ResumeLayout(false);
            this.tpNoteHistories.ResumeLayout(false);
            this.gbNHSummary.ResumeLayout(false);
            this.tpInfo.ResumeLayout(false);
            this.tpMappingFields.ResumeLayout(false);
            this.gbFieldMapping.ResumeLayout(false);
            this.tpOpportunities.ResumeLayout(false);
            this.gbOpportunitiesSummary.ResumeLayout(false);
            this.tpOpportunityMappingFields.ResumeLayout(false);
            this.gbOpportunityFieldMapping.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        #endregion
        #endregion



        #region Command Manager 

        /// <summary>
        /// Initializes static QMR commands and add them to command manager.
        /// </summary>
        protected override void InitializeCommandManager()
        {
            // Registers seven commands, each with an execute handler and, except About, an update
            // handler that sets the enabled state. The CommandInstances calls below bind each
            // command to its controls.
            CommandManager.Commands.Add(new Command("RemoveProfile",
                                                    new Command.ExecuteHandler(OnCommandRemoveProfile),
                                                    new Command.UpdateHandler(UpdateCommandRemoveProfile)));
            CommandManager.Commands.Add(new Command("RenameProfile",
                                                    new Command.ExecuteHandler(OnCommandRenameProfile),
                                                    new Command.UpdateHandler(UpdateCommandRenameProfile)));
            CommandManager.Commands.Add(new Command("AddUserToProfile",
                                                    new Command.ExecuteHandler(OnCommandAddUserToProfile),
                                                    new Command.UpdateHandler(UpdateCommandAddUserToProfile)));
            CommandManager.Commands.Add(new Command("RemoveUserFromProfile",
                                                    new Command.ExecuteHandler(OnCommandRemoveUserFromProfile),
                                                    new Command.UpdateHandler(UpdateCommandRemoveUserFromProfile)));
            CommandManager.Commands.Add(new Command("MoveUserToProfile",
                                                    new Command.ExecuteHandler(OnCommandMoveUserToProfile),
                                                    new Command.UpdateHandler(UpdateCommandMoveUserToProfile)));
            CommandManager.Commands.Add(new Command("OK",
                                                    new Command.ExecuteHandler(OnCommandOKNext),
                                                    new Command.UpdateHandler(UpdateCommandOKNext)));
            CommandManager.Commands.Add(new Command("About",
                                                    new Command.ExecuteHandler(OnCommandAbout),
                                                    null));
            
            // Each profile command is bound to both its context-menu item and its main-menu item,
            // so both follow the same enable rule.
            CommandManager.Commands["RemoveProfile"].CommandInstances.Add(new object[] { this.mnuItemRemoveProfile,
                                                                                         this.mainMenuItemRemoveProfile });
            CommandManager.Commands["RenameProfile"].CommandInstances.Add(new object[] { this.mnuItemRenameProfile,
                                                                                         this.mainMenuItemRenameProfile });
            CommandManager.Commands["AddUserToProfile"].CommandInstances.Add(new object[] { this.mnuItemAddUserToProfile,
                                                                                            this.mainMenuItemAddUsersToProfile });
            CommandManager.Commands["RemoveUserFromProfile"].CommandInstances.Add(new object[] { this.mnuItemRemoveUserFromProfile,
                                                                                                 this.mainMenuItemRemoveUsersFromProfile });
            CommandManager.Commands["MoveUserToProfile"].CommandInstances.Add(new object[] { this.mnuItemMoveUserToProfile,
                                                                                             this.mainMenuItemMoveUserToProfile });
            // The OK button runs OnCommandOKNext through the command manager; its enabled state is
            // set directly by the handlers, not by UpdateCommandOKNext.
            CommandManager.Commands["OK"].CommandInstances.Add(new object[] { this.btnOKNext });
            CommandManager.Commands["About"].CommandInstances.Add(new object[] { this.mainMenuItemAbout }); 
        }
        #endregion

        /// <summary>
        /// Overridden saving procedure.
        /// </summary>
        protected override void SaveFormData()
        {

            // For each database root node, builds a fresh SyncProfilesList from its child profiles
            // in tree order and stores it in the database's settings. In normal mode every
            // database's users are checked and the ConfigurationManager's list is replaced. In
            // wizard mode, where the tree holds one database, only that database is checked and
            // kept in m_userWizardDBSettings.
            log.Debug("SaveFormData");
            HHCDBSettings curDBSettings = null;
            PELTERIATreeNode dbNode;
            PELTERIATreeNode profileNode;

            ArrayList dbSettingsList = new ArrayList();
            for (int i = 0; i < tvProfiles.Nodes.Count; i++)
            {
                dbNode = (PELTERIATreeNode)tvProfiles.Nodes[i];
                // Building a new list each time means profiles whose nodes were removed are left
                // out of the saved settings.
                SyncProfilesList profileList = new SyncProfilesList();

                if (dbNode.NodeType.Equals(PELTERIANodeType.Database))
                {
                    curDBSettings = (HHCDBSettings)dbNode.Tag;
                    for (int j = 0; j < dbNode.Nodes.Count; j++)
                    {
                        profileNode = (PELTERIATreeNode)dbNode.Nodes[j];
                        profileList.Add((SyncProfile)profileNode.Tag);
                    }
                    curDBSettings.SyncProfilesList = profileList;
                    dbSettingsList.Add(curDBSettings);
                }
            }

            if (m_userWizardDBSettings == null)
            {
                HHCDBSettings[] dbSettingsArray =
                    (HHCDBSettings[])dbSettingsList.ToArray(typeof(HHCDBSettings));

                for (int i = 0; i < dbSettingsArray.Length; i++)
                {
                    UpdateUsersProfiles(dbSettingsArray[i]);
                }
                // The array replaces the ConfigurationManager's database list, ordered as the tree
                // nodes are.
                m_mainController.ConfigurationManager.DBSettingsList = dbSettingsArray;
            }
            else
            {
                UpdateUsersProfiles(curDBSettings);
                m_userWizardDBSettings = curDBSettings;
            }
            log.Debug("/SaveFormData");
        }

        /// <summary>
        /// Utility procedure. Used for saving profile names in database settings.
        /// </summary>
        /// <param name="dbSettings">HHCDBSettings value.</param>
        private void UpdateUsersProfiles(HHCDBSettings dbSettings)
        {

            // Turns off UseProfile for users whose SyncProfileID matches no profile in the
            // database's SyncProfilesList, or whose profile has an empty name. SaveFormData calls
            // it after replacing that list, so profiles removed in this session count as missing.
            log.Debug("UpdateUsersProfiles");
            SyncProfile syncProfile;
            PELTERIAUser pelteriaUser;
            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                pelteriaUser = dbSettings.UserList[i];
                if (pelteriaUser.UseProfile)
                {
                    syncProfile = dbSettings.GetSyncProfileByID(pelteriaUser.SyncProfileID);
                    if ((syncProfile == null) || (syncProfile.Name.Length == 0))
                        pelteriaUser.UseProfile = false;
                }
            }
            log.Debug("/UpdateUsersProfiles");
        }

        /// <summary>
        /// The logger is static, so the static CheckDropDownListsSize can use it as well as the
        /// instance methods.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");
        
    }
}
