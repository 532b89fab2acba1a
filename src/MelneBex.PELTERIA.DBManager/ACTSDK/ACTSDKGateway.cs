/*
 * Connects to an Act.Framework database and reads users, login details and groups from it, turning
 * them into PELTERIA domain objects for the sync engine. One ActFramework instance is shared: the
 * PELTERIAActFramework property creates it on first use, SetApplicationObject can replace it and
 * ReleaseFramework drops it. LogOn must succeed before the reading methods are called, since they
 * all query that shared instance. TestLoginConnection and the credential overload of
 * GetDBLoginInfo use a throwaway instance instead, so the shared session is not disturbed. Group
 * lookups scan the full group list from the framework on every call rather than caching it.
 */
using System;
using System.Collections;
using System.Linq;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.Shared;
using Act.Framework;
using Act.Framework.LookUp;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Sync;
using Act.Framework.Companies;
using Act.Framework.Opportunities;
using MelneBex.Logging;
using Act.Framework.Jobs;
using Act.Shared.Collections;
using Act.Shared;
using Act.Shared.Exceptions;
using Act.Shared.Errors;
using Act.Framework.Activities;
using MelneBex.PELTERIA.DBManager.ACTSDK;
using MelneBex.PELTERIA.DBManager;
using Act.Framework.NoteHistory;
using Act.Framework.CalendarDelegates;
using System.Runtime.InteropServices;
using System.Diagnostics;
using MelneBex.PELTERIA.Shared.Resources;
using Act.Framework.ActDatabase;
using Act.Framework.Users;
using Act.Framework.Semaphore;
using System.Threading;
using Act.Framework.Common;
using Act.Framework.Entities;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
    public partial class ACTSDKGateway : DBGateway
    {
        /// <summary>
        /// The shared session object. It is created lazily by PELTERIAActFramework, replaced by
        /// SetApplicationObject and set to null by ReleaseFramework; every query method in this
        /// class reads it through the property.
        /// </summary>
        public ActFramework m_actFramework;
        private Boolean m_isDatabaseLockedByPELTERIA = false;
        private bool m_isGroupUpdated = false;
        private ArrayList m_ExistingContactsAddedToGroupArrayList = new ArrayList();
        private bool m_isRemoteDBSynced = false;
        private bool m_isRemoteDBSyncedDetectionFailed = false;

        public ACTSDKGateway()
        {
            log.Info("DBManager:ACTSDKGatewayCreated");
        }

        /// <summary>
        /// Lazily creates the shared framework, so IsConnectionLive, LogOff and the query methods
        /// never see null. After ReleaseFramework the next access builds a fresh, logged-off
        /// instance.
        /// </summary>
        private ActFramework PELTERIAActFramework
        {
            get
            {
                if (m_actFramework == null)
                {
                    m_actFramework = new ActFramework();
                }


                return m_actFramework;
            }
        }

        public override ActFramework GetActFramework() { return PELTERIAActFramework; }
        /// <summary>
        /// Only drops the reference and does not call LogOff, so a caller that wants the session
        /// closed must call LogOff first.
        /// </summary>
        public override void ReleaseFramework() { m_actFramework = null; }
        /// <summary>
        /// The cast throws InvalidCastException unless the object passed in is an ActFramework;
        /// after this the gateway works on the caller's session instead of its own.
        /// </summary>
        public override void SetApplicationObject(object oApplication) { m_actFramework = (ActFramework)oApplication; }


        /// <summary>
        /// Logs on by database file path, then checks the user's role. Browse, Restricted and
        /// System Manager roles are refused with a plain Exception. SDK logon and lock exceptions
        /// are turned into PELTERIA exception types so callers do not depend on Act types.
        /// </summary>
        private Boolean logOn(ActFramework actFramework,
                                    String sUserName,
                                    String sUserPassword,
                                    String sDbFullPath)
        {
            log.Info("Connecting to ACT - DB:" + sDbFullPath + "; user:" + sUserName);
            log.Debug("DBName: " + sDbFullPath);
            log.Debug("UserName: " + sUserName);

            if (actFramework == null)
                log.Debug("ActFramework is null.");
            else
                log.Debug("ActFramework is not null.");
            try
            {
                // log on to the database
                actFramework.LogOn(sDbFullPath, sUserName, sUserPassword);
                // The role check runs only after LogOn has succeeded, so the framework is already
                // logged on when a refused role throws. Callers that use a throwaway instance log
                // off in their finally blocks.
                if (actFramework.CurrentUser.Role.Name == "Browse" ||
                    actFramework.CurrentUser.Role.Name == "Restricted" ||
                    actFramework.CurrentUser.Role.Name == "System Manager")
                {
                    throw new Exception("Security role of this user is: " + actFramework.CurrentUser.Role.Name +
                        ". User doesn't have permissions to create groups. MelneBex - Classic cannot sync. Change the role of the user in order to continue.");
                }
                // Copies the host into the gateway's CurrentHost. This also happens on the
                // throwaway instances used by TestLoginConnection and GetDBLoginInfo.
                CurrentHost = actFramework.CurrentHost;
                return true;
            }
            catch (InvalidLogonException ile)
            {
                log.Error("\tLogon Failed:" + ile.Message, ile);
                // The database path is put into the {0} placeholder. The SDK message is
                // concatenated into the format string itself, so braces in that message would be
                // read as format items.
                throw new PELTERIAInvalidLogonException(String.Format("Act! logon for database {0} failed! Exception is:" + ile.Message, sDbFullPath));
            }
            catch (ThreadAbortException tae)
            {
                log.Error("\tLogon Failed - thread aborted:" + tae.Message, tae);
                throw tae;
            }
            catch (Act.Framework.LockedDatabaseException lde)
            {
                // The resource string is filled with four values in this order: the exception
                // message, then the lock holder's host, user name and lock reason.
                string sMessage = String.Format(ResourceMgr.getResourceString("error.login.failed.lockexception"), lde.Message, lde.LockInformation.Host, lde.LockInformation.UserName, lde.LockInformation.LockReason);
                log.Error(sMessage, lde);
                throw new PELTERIALockDatabaseException(sMessage);
            }
            catch (Act.Framework.PendingLockDatabaseException pcle)
            {
                string sMessage = String.Format(ResourceMgr.getResourceString("error.login.failed.pendinglockexception"), pcle.Message, pcle.LockInformation.Host, pcle.LockInformation.UserName, pcle.LockInformation.LockReason);
                log.Error(sMessage, pcle);
                throw new PELTERIALockDatabaseException(sMessage);
            }
        }


        /// <summary>
        /// Logs on by host and database name rather than file path. Unlike the path overload, it
        /// refuses only the Browse and Restricted roles and does not update CurrentHost.
        /// </summary>
        private Boolean logOn(ActFramework actFramework,
                                    String sUserName,
                                    String sUserPassword,
                                    String sDbName,
                                    String sCurrentHost)
        {
            log.Debug("Host logon");
            log.Debug("UserName: " + sUserName);
            log.Debug("Host: " + sCurrentHost);
            log.Debug("DBName: " + sDbName);
            try
            {
                // log on to the database
                actFramework.LogOn(sUserName, sUserPassword, sCurrentHost, sDbName);
                log.Debug("User role: " + actFramework.CurrentUser.Role.Name);
                if (actFramework.CurrentUser.Role.Name == "Browse" || actFramework.CurrentUser.Role.Name == "Restricted")
                {
                    throw new Exception("Security role of this user is: " + actFramework.CurrentUser.Role.Name +
                        ". User doesn't have permissions to create groups. MelneBex - Classic cannot sync. Change the role of the user in order to continue.");
                }

                return true;
            }
            catch (InvalidLogonException ile)
            {
                log.Error("\tLogon Failed:" + ile.Message, ile);
                // This message also includes the inner exception and the stack trace, which the
                // path overload leaves out.
                throw new PELTERIAInvalidLogonException(String.Format("Act! logon for database {0} failed! Exception is:" + ile.Message + ile.InnerException + ile.StackTrace, sDbName));
            }
            catch (ThreadAbortException tae)
            {
                log.Error("\tLogon Failed - thread aborted:" + tae.Message, tae);
                throw tae;
            }
            catch (LockedDatabaseException lde)
            {
                string sMessage = String.Format(ResourceMgr.getResourceString("error.login.failed.lockexception"), lde.Message, lde.LockInformation.Host, lde.LockInformation.UserName, lde.LockInformation.LockReason);
                log.Error(sMessage, lde);
                throw new PELTERIALockDatabaseException(sMessage);
            }
            catch (PendingLockDatabaseException pcle)
            {
                string sMessage = String.Format(ResourceMgr.getResourceString("error.login.failed.pendinglockexception"), pcle.Message, pcle.LockInformation.Host, pcle.LockInformation.UserName, pcle.LockInformation.LockReason);
                log.Error(sMessage, pcle);
                throw new PELTERIALockDatabaseException(sMessage);
            }
        }

        /// <summary>
        /// Opens the shared session from stored credentials. An empty or null CurrentHost selects
        /// the file-path logon; otherwise the host logon is used with the database name taken from
        /// the file name. Returns whether the session is live afterwards.
        /// </summary>
        public override Boolean LogOn(DBCredentials dbCredentials)
        {

            log.Debug("DBCredentials logon");
            string sDbFullPath = dbCredentials.DBFileNameFullPath;
            string sUserName = dbCredentials.UserName;
            string sUserPassword = dbCredentials.Password;
            string sCurrentHost = dbCredentials.CurrentHost;

            log.Debug("UserName: " + sUserName);
            log.Debug("Host: " + sCurrentHost);
            try
            {
                // Any existing session is closed first, so a repeated LogOn replaces it and never
                // stacks a second logon on the same framework.
                if (IsConnectionLive)
                {
                    LogOff();
                }
                if (sCurrentHost == null || sCurrentHost == "")
                {
                    log.Info("LogOn: host is null, dbFullPath is: " + sDbFullPath);
                    logOn(PELTERIAActFramework, sUserName, sUserPassword, sDbFullPath);
                }
                else
                {
                    log.Info("LogOn: host is not null, dbFullPath is: " + sDbFullPath);
                    log.Info("DbFullPath without ext: " + System.IO.Path.GetFileNameWithoutExtension(sDbFullPath));
                    // Only the bare name is passed to the host logon. For example, a full path
                    // ending in Sales.pad becomes Sales.
                    logOn(PELTERIAActFramework, sUserName, sUserPassword, System.IO.Path.GetFileNameWithoutExtension(sDbFullPath), sCurrentHost);
                }
            }
            catch (InvalidLogonException ile)
            {
                log.Error("\tLogon Failed:" + ile.Message, ile);
                throw new PELTERIAInvalidLogonException("Logon Failed:" + ile.Message, dbCredentials);
            }
            catch (ThreadAbortException tae)
            {
                log.Error("\tLogon Failed - thread aborted:" + tae.Message, tae);
                throw tae;
            }
            catch (PELTERIALockDatabaseException lde)
            {
                log.Error(lde.Message, lde);
                throw new PELTERIALockDatabaseException(lde.Message);
            }
            catch (Exception e)
            {
                log.Error("\tLogon Failed - Exception is:" + e.Message, e);
                string message = e.Message;
                if (e.InnerException != null)
                    message = e.Message + " Inner exception is: " + e.InnerException.Message.ToString();
                throw new PELTERIAInvalidLogonException("Logon Failed - Exception is:" + message);
            }
            return IsConnectionLive;
        }

        /// <summary>
        /// Returns true if the credentials log on by file path and false for most other failures,
        /// which are only logged. A new ActFramework is used, so the shared session is untouched.
        /// </summary>
        public override Boolean TestLoginConnection(DBCredentials dbCredentials)
        {
            string sDbFullPath = dbCredentials.DBFileNameFullPath;
            string sUserName = dbCredentials.UserName;
            string sUserPassword = dbCredentials.Password;
            // this is a very tricky situation...can't really test the current PELTERIA actFramework because
            //we need the constructor of ActFramework to test....since the simple logon wipes out the
            //host field...have to create a new instance of ActFramework everytime for test logon...

            ActFramework actFramework = null;
            try
            {
                actFramework = new ActFramework();
                logOn(actFramework, sUserName, sUserPassword, sDbFullPath);
                return true;
            }
            catch (InvalidLogonException ile)
            {
                throw new PELTERIAInvalidLogonException("TestLoginConnection: " + ile.Message, dbCredentials);
            }
            catch (ThreadAbortException tae)
            {
                throw tae;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("TestLoginConnection error: " + e.Message);
                log.Error("\tTest connection Failed:" + e.Message, e);
                return false;                
            }
            finally
            {
                // Runs on success and on failure, including a role refusal that comes after a
                // successful LogOn, so the test instance is never left logged on.
                if (actFramework.IsLoggedOn == true) actFramework.LogOff();
            }
        }


        /// <summary>
        /// Does nothing beyond logging when no session is live, so it can be called repeatedly.
        /// </summary>
        public override void LogOff()
        {
            log.Info("Disconnecting from ACT");
            if (IsConnectionLive)
            {
                PELTERIAActFramework.LogOff();
                log.Info("/LogOFF");
            }
            else
                log.Info("/Connection is not live");
        }


        public override Boolean IsConnectionLive
        {
            get
            {
                // Reading this creates the shared framework if it does not exist yet, and a new
                // instance reports not logged on.
                return PELTERIAActFramework.IsLoggedOn;
            }
        }

        #region DBManager Methods

        /// <summary>
        /// Derives the currency from the region part of the database culture name. For example,
        /// "en-US" gives Substring(3, 2) = "US", RegionInfo("US") and then ISOCurrencySymbol "USD".
        /// The name must have at least five characters in a language-REGION layout.
        /// </summary>
        public override DBCultureInfo GetDBCultureInfo()
        {
            System.Globalization.CultureInfo cultureInfo = PELTERIAActFramework.ActDatabase.Culture;
            string id = cultureInfo.Name;
            string cur = cultureInfo.NumberFormat.CurrencySymbol;
            string country = id.Substring(3, 2);
            System.Globalization.RegionInfo regionInfo = new System.Globalization.RegionInfo(country);
            DBCultureInfo dbCultureInfo = new DBCultureInfo();
            dbCultureInfo.CultureInfoName = id;
            if (regionInfo != null)
                dbCultureInfo.CurrencyISO = regionInfo.ISOCurrencySymbol;
            else
                dbCultureInfo.CurrencyISO = "USD";
            return dbCultureInfo;
        }

        public override Act.Framework.Users.User GetActUser(string ID)
        {
            // Returns null when no session is live. The ID must be a GUID string, or the Guid
            // constructor throws FormatException.
            if (PELTERIAActFramework.IsLoggedOn)
                return PELTERIAActFramework.Users.GetUser(new Guid(ID));
            else
                return null;
        }

        /// <summary>
        /// Builds one PELTERIAUser per user contact. The history types, activity types and level-0
        /// group list are fetched once before the loop and shared by every user. A contact with no
        /// matching User record is still returned, but with only its name and sync settings filled.
        /// </summary>
        public override PELTERIAUser[] GetPELTERIAUserList()
        {
            log.Debug("Get PELTERIAUsers list");

            ContactList contactList = PELTERIAActFramework.Contacts.GetContactsUsers(null);

            PELTERIAUser u;
            Act.Framework.Users.User user;
            ArrayList al = new ArrayList();
            PELTERIANoteHistoryType[] nhTypes = GetDefaultHistoryTypes();
            PELTERIAActivityType[] atTypes = GetDefaultActivityTypes();
            PELTERIAGroup[] arrPELTERIAGroup = GetPELTERIAGroupList();
            // A mismatch is only logged; the loop still goes by the contact list, so users without
            // a contact record are not returned.
            if (contactList.Count != PELTERIAActFramework.Users.Users.Length)
            {
                log.Warn("Number of users in Contacts table and in User table is not equal!!! Please contact your Act! administrator.");
            }

            for (int i = 0; i < contactList.Count; i++)
            {
                Contact c = contactList[i];
                if (c == null)
                    continue;
                u = new PELTERIAUser();
                user = PELTERIAActFramework.Users.GetUser(c.ID);
                if (user != null)
                {
                    u.DBUserName = user.UserLogOn;
                    u.id = user.ID.ToString();
                    // Disabled maps to Inactive and Enabled to Active; any other status value maps
                    // to Invalid.
                    if (user.Status == Status.Disabled)
                        u.UserStatus = UserStatus.Inactive;
                    else if (user.Status == Status.Enabled)
                        u.UserStatus = UserStatus.Active;
                    else
                        u.UserStatus = UserStatus.Invalid;
                }

                u.FullName = c.FullName;
                System.Diagnostics.Debug.WriteLine(String.Format("PELTERIAUser: {0}, ID: {1}", u.DBUserName,u.id));
                u.NHTypesToSync = nhTypes;
                // The auto-sync group is looked up by the contact's full name within the level-0
                // groups fetched above. When none is found, the GUID is an empty string rather
                // than null.
                PELTERIAGroup autoSyncGroup = GetAutoSyncGroup(c.FullName, arrPELTERIAGroup);
                if (autoSyncGroup != null)
                    u.GroupForNewContactsGUID = autoSyncGroup.id;
                else
                    u.GroupForNewContactsGUID = "";

                // Each user syncs exactly one group, its auto-sync group, so this array may hold a
                // single empty string.
                u.GroupsToSyncGUIDs = new string[] { u.GroupForNewContactsGUID };

                u.ActivityTypesToSync = atTypes;
                al.Add(u);
            }

            log.Debug(String.Format("/Get Users list - count:{0}", al.Count));
            return (PELTERIAUser[])al.ToArray(typeof(PELTERIAUser));
        }

        /// <summary>
        /// Returns only the user contacts that have granted the current user Supervise calendar
        /// access. Other users, and users with no grantor entry, are left out.
        /// </summary>
        public override DBUserInfo[] GetDBUserInfoList()
        {
            log.Debug("Get DBUsers list");
            ContactList contactList = PELTERIAActFramework.Contacts.GetContactsUsers(null);

            DBUserInfo u;
            ArrayList al = new ArrayList();
            // Fetched once and scanned in full for each contact, so the work grows with contacts
            // times grantors.
            GrantorList gList = PELTERIAActFramework.CalendarDelegates.UsersDelegationGrantorList(null, null);
            CalendarDelegateGrantor g = null;
            CalendarDelegateGrantor cdgResult = null;

            for (int i = 0; i < contactList.Count; i++)
            {
                Contact c = contactList[i];
                if (c == null)
                    continue;
                u = new DBUserInfo();
                if (c.FullName == null)
                    u.name = "";
                else
                    u.name = c.FullName;
                u.id = c.ID.ToString();

                cdgResult = null;
                // No break: if several grantor entries match the contact, the last one in the list
                // decides the access level.
                for (int j = 0; j < gList.Count; j++)
                {
                    g = gList[j];
                    if (g.ContactId.ToString() == u.id)
                        cdgResult = g;
                }

                if (cdgResult != null && cdgResult.CalendarAccessLevel == CalendarAccessLevel.Supervise)
                    al.Add(u);
            }

            log.Debug(String.Format("/Get DBUsers list - count:{0}", al.Count));
            return (DBUserInfo[])al.ToArray(typeof(DBUserInfo));

        }

        /// <summary>
        /// Returns every user contact with its ID and name, with no access filter; a null full name
        /// becomes an empty string.
        /// </summary>
        public override DBOpportunityUserInfo[] GetAllDBUserInfoList()
        {
            log.Debug("Get allDBUsers list");

            ContactList contactList = PELTERIAActFramework.Contacts.GetContactsUsers(null);

            DBOpportunityUserInfo u;
            ArrayList al = new ArrayList();
            for (int i = 0; i < contactList.Count; i++)
            {
                Contact c = contactList[i];
                if (c == null)
                    continue;
                u = new DBOpportunityUserInfo();
                if (c.FullName == null)
                    u.name = "";
                else
                    u.name = c.FullName;
                u.id = c.ID.ToString();
                al.Add(u);

            }

            log.Debug(String.Format("/Get allDBUsers list - count:{0}", al.Count));
            return (DBOpportunityUserInfo[])al.ToArray(typeof(DBOpportunityUserInfo));
        }

        /// <summary>
        /// An overloaded method. Same as GetDBLoginInfo(DBCredentials dbCredentials, ref string errorMessage) but with less (one, errorMessage) parameter.
        /// This method is used when user is already connected to the database.
        /// </summary>
        public override DBLoginInfo GetDBLoginInfo()
        {
            log.Debug("Get DBLoginInfo");
            DBLoginInfo dbLoginInfo = new DBLoginInfo();

            // Reads the current user's own contact record. The session must already be live, as
            // the summary above says.
            Contact c = PELTERIAActFramework.Contacts.GetMyRecord();

            Act.Framework.ActDatabase.ActDatabaseManager actDatabaseManager = PELTERIAActFramework.ActDatabase;
            // Reports the database path with its extension swapped for PAD. For example, Sales.ADF
            // becomes Sales.PAD.
            string dbFileName = System.IO.Path.ChangeExtension(actDatabaseManager.DatabasePath, "PAD");

            Act.Framework.Users.User u = PELTERIAActFramework.CurrentUser;

            dbLoginInfo.MyRecordID = c.ID.ToString();
            dbLoginInfo.MyRecordFullName = c.FullName;
            dbLoginInfo.CurrentDBFileName = dbFileName;
            dbLoginInfo.CurrentUserName = u.UserLogOn;
            dbLoginInfo.CurrentHost = PELTERIAActFramework.CurrentHost;
            dbLoginInfo.CurrentDatabase = PELTERIAActFramework.CurrentDatabase;
            log.Debug("/Get DBLoginInfo");
            return dbLoginInfo;
        }


        /// <summary>
        /// An overloaded method. Same as GetDBLoginInfo() but with more (two) parameters.
        /// This method is used only for testing validity of provided credentials without changing actFramework instance.
        /// </summary>
        /// <param name="dbCredentials"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public override DBLoginInfo GetDBLoginInfo(DBCredentials dbCredentials, ref string errorMessage)
        {
            // The login info is read from a throwaway logged-on instance, and any logon exception
            // propagates to the caller. CurrentDBFileName is the path exactly as supplied, not one
            // derived from the database.
            System.Diagnostics.Debug.WriteLine("GetDBLoginInfo");
            log.Info("GetDBLoginInfo");
            string sDbFullPath = dbCredentials.DBFileNameFullPath;
            string sUserName = dbCredentials.UserName;
            string sUserPassword = dbCredentials.Password;
            DBLoginInfo dbLoginInfo = null;

            // this is a very tricky situation...can't really test the current PELTERIA actFramework because
            //we need the constructor of ActFramework to test....since the simple logon wipes out the
            //host field...have to create a new instance of ActFramework everytime for test logon...
            ActFramework actFramework = null;

            log.Debug("\tDatabaseFullPath:" + sDbFullPath);
            log.Debug("\tUserName:" + sUserName);
            log.Debug("\tPwd: ****");

            try
            {
                actFramework = new ActFramework();
                logOn(actFramework, sUserName, sUserPassword, sDbFullPath);
                System.Diagnostics.Debug.WriteLine("\tLogged in:" + actFramework.IsLoggedOn);

                Contact c = actFramework.Contacts.GetMyRecord();
                dbLoginInfo = new DBLoginInfo();
                dbLoginInfo.CurrentHost = actFramework.CurrentHost;
                dbLoginInfo.CurrentDatabase = actFramework.CurrentDatabase;
                dbLoginInfo.CurrentDBFileName = sDbFullPath;
                dbLoginInfo.MyRecordID = c.ID.ToString();
                dbLoginInfo.MyRecordFullName = c.FullName;

                return dbLoginInfo;
            }
            finally
            {
                // Logs off the throwaway instance whether the lookup succeeded or threw, so the
                // test session never stays open.
                if (actFramework.IsLoggedOn == true) actFramework.LogOff();
                System.Diagnostics.Debug.WriteLine("/GetDBLoginInfo");
                log.Info("/GetDBLoginInfo");
            }
        }

        /// <summary>
        /// This method is used only when there is not a currently opened connection to database.
        /// Call IsConnectionLive before calling this method.
        /// It loads data about last database and user from the registry.
        /// </summary>
        /// <returns></returns>
        public override DBLoginInfo GetLastLoginInfo()
        {
            // Fills only the database file name and user name, read from values LastDBFileUsed and
            // LastUser under Software\\Act through GlobalUtils; every other field keeps its
            // default.
            DBLoginInfo dlBLoginInfo = new DBLoginInfo();
            dlBLoginInfo.CurrentDBFileName = GlobalUtils.returnIfExists(GlobalUtils.getRegistryValue("Software\\Act",
                    "LastDBFileUsed"));
            dlBLoginInfo.CurrentUserName = GlobalUtils.returnIfExists(GlobalUtils.getRegistryValue("Software\\Act",
                    "LastUser"));
            return dlBLoginInfo;
        }

        /// <summary>
        /// Returns the current user's contact ID as a string, or an empty string when there is no
        /// "my record".
        /// </summary>
        private string GetCurrentUserID()
        {
            Contact contact = PELTERIAActFramework.Contacts.GetMyRecord();
            if (contact != null)
                return contact.ID.ToString();
            return "";
        }//end of GetCurrentUserID()

        /// <summary>
        /// Returns the ID and sets name through the ref parameter. When there is no "my record", it
        /// returns an empty string and leaves name unchanged.
        /// </summary>
        public override String GetCurrentUserIDAndName(ref String name)
        {
            Contact contact = PELTERIAActFramework.Contacts.GetMyRecord();
            if (contact != null)
            {
                name = contact.FullName;
                return contact.ID.ToString();
            }
            return "";
        }

        /// <summary>
        /// Returns the first group whose Name exactly matches, with a case-sensitive comparison, or
        /// null when there is none; null entries in the list are skipped.
        /// </summary>
        private Act.Framework.Groups.Group GetActGroupIfExist(string sGroupName)
        {
            GroupList groupList = PELTERIAActFramework.Groups.GetGroups(null);
            Act.Framework.Groups.Group group = null;

            if (groupList.Count != 0)
            {
                group = groupList[0];
                for (int i = 0; i < groupList.Count; i++)
                    if (groupList[i] != null)
                    {
                        if (groupList[i].Name == sGroupName)
                        {
                            group = groupList[i];
                            return group;
                        }
                    }

            }
            return null;
        }

        /// <summary>
        /// Creates a group with the given name only if none exists, and returns the existing or new
        /// group converted by CreatePELTERIAGroup. An existing group keeps its own description; the
        /// one passed in is used only for a new group.
        /// </summary>
        public override PELTERIAGroup InsertGroup(PELTERIAGroup pelteriaGroup)
        {
            log.Debug("Insert new group:" + pelteriaGroup.Name);

            String sGroupName = pelteriaGroup.Name;
            String sGroupDescription = pelteriaGroup.Description;
            GroupList groupList = PELTERIAActFramework.Groups.GetGroups(null);
            Act.Framework.Groups.Group group = null;

            // No break: if several groups share the name, the last match in the list is the one
            // used. group starts as the first group, so the check below must compare names and not
            // just test for null.
            if (groupList.Count != 0)
            {
                group = groupList[0];
                for (int i = 0; i < groupList.Count; i++)
                    if (groupList[i] != null)
                    {
                        if (groupList[i].Name == sGroupName)
                        {
                            group = groupList[i];
                        }
                    }

            }
            log.Debug("Insert new group: after first if");
            if ((group == null) || (group.Name != sGroupName))
            {
                group = PELTERIAActFramework.Groups.CreateGroup();
                group.Name = sGroupName;

                // The description is written through the TBL_GROUP.DESCRIPTION field descriptor.
                // Update must follow, or neither the name nor the description is saved.
                Act.Framework.MutableEntities.MutableEntityFieldDescriptor descriptor = ((Act.Framework.ActFramework)PELTERIAActFramework).GetFieldDescriptor("TBL_GROUP.DESCRIPTION", true);
                descriptor.SetValue(group, sGroupDescription);
                group.Update();
            }
            log.Debug("/Insert new group");
            return CreatePELTERIAGroup(group);
        }//end of InsertGroup(PELTERIAGroup pelteriaGroup)

        /// <summary>
        /// Same find-or-create as the public overload, but matches on ToString() instead of Name,
        /// and always makes the group a child of parentGroup.
        /// </summary>
        private PELTERIAGroup InsertGroup(PELTERIAGroup pelteriaGroup, Act.Framework.Groups.Group parentGroup)
        {
            log.Debug("Insert new group 2:" + pelteriaGroup.Name);

            String sGroupName = pelteriaGroup.Name;
            String sGroupDescription = pelteriaGroup.Description;
            GroupList groupList = PELTERIAActFramework.Groups.GetGroups(null);
            Act.Framework.Groups.Group group = null;

            if (groupList.Count != 0)
            {
                group = groupList[0];
                for (int i = 0; i < groupList.Count; i++)
                    if (groupList[i] != null)
                    {
                        if (groupList[i].ToString() == sGroupName)
                        {
                            group = groupList[i];
                        }
                    }

            }
            if ((group == null) || (group.ToString() != sGroupName))
            {
                group = PELTERIAActFramework.Groups.CreateGroup();
                group.Name = sGroupName;
                group.SetParent(parentGroup);

                Act.Framework.MutableEntities.MutableEntityFieldDescriptor descriptor = ((Act.Framework.ActFramework)PELTERIAActFramework).GetFieldDescriptor("TBL_GROUP.DESCRIPTION", true);
                descriptor.SetValue(group, sGroupDescription);
                group.Update();
            }
            // Runs for existing groups too, so an existing group found by name is moved under
            // parentGroup and saved on every call.
            group.SetParent(parentGroup);
            group.Update();
            log.Debug("/Insert new group 2");
            return CreatePELTERIAGroup(group);
        }//end of InsertGroup

        /// <summary>
        /// Returns the groups that getGroupsByHierarchyLevel gives for level "-1", sorted ascending
        /// by ActGroupComparer; any group that CreatePELTERIAGroup maps to null is dropped.
        /// </summary>
        public override PELTERIAGroup[] GetAllActGroups()
        {
            GroupList allGroups = PELTERIAActFramework.Groups.GetGroups(null);

            ArrayList allTheGroups = getGroupsByHierarchyLevel("-1");

            allTheGroups.Sort(new ActGroupComparer(SortDirection.Ascending));

            Group grp;
            PELTERIAGroup pelteriaGroup;
            ArrayList group1 = new ArrayList();
            for (int i = 0; i < allTheGroups.Count; i++)
            {
                grp = (Group)allTheGroups[i];
                pelteriaGroup = CreatePELTERIAGroup(grp);
                if (pelteriaGroup == null)
                    continue;
                group1.Add(pelteriaGroup);
            }


            return (PELTERIAGroup[])group1.ToArray(typeof(PELTERIAGroup));
        }

        /// <summary>
        /// Gets the list of PELTERIA groups.
        /// </summary>
        /// <returns></returns>
        public override PELTERIAGroup[] GetPELTERIAGroupList()
        {
            log.Debug("Get PELTERIA Groups");
            ArrayList al = new ArrayList();
            SyncError syncError = null;
            try
            {
                ArrayList allTheGroups = getGroupsByHierarchyLevel("0");
                allTheGroups.Sort(new ActGroupComparer(SortDirection.Ascending));
                Group grp;
                PELTERIAGroup pelteriaGroup;
                
                for (int i = 0; i < allTheGroups.Count; i++)
                {
                    grp = (Group)allTheGroups[i];
                    pelteriaGroup = CreatePELTERIAGroup(grp);
                    if (pelteriaGroup == null)
                        continue;
                    al.Add(pelteriaGroup);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetPELTERIAGroupList: " + e.Message);
                log.Warn("\tRetrieving group list failed: " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Recoverable;
                syncError.Category = SyncErrorCategory.ACTGroups;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAGroupList";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
                throw new ACTSDKGenericException("GetPELTERIAGroupList: " + e.Message, syncError, true);
            }
            log.Debug(String.Format("/Get PELTERIA Groups - count:{0}", al.Count));
            return (PELTERIAGroup[])al.ToArray(typeof(PELTERIAGroup));
        }//end of GetPELTERIAGroupList()

        /// <summary>
        /// Resolves each GUID to a group and skips those not found. The marker
        /// "-Auto-Sync-PELTERIA-" is not a GUID; it stands for the current user's auto-sync group
        /// and is looked up by name.
        /// </summary>
        public override PELTERIAGroup[] GetPELTERIAGroupList(string[] groupGUIDs)
        {
            ArrayList al = new ArrayList();
            ArrayList alA = new ArrayList();
            SyncError syncError = null;
            try
            {
                PELTERIAGroup gr;
                string groupId = "";
                for (int i = 0; i < groupGUIDs.Length; i++)
                {
                    groupId = groupGUIDs[i];
                    if (groupId == "-Auto-Sync-PELTERIA-")
                    {
                        Contact userContact = PELTERIAActFramework.Contacts.GetMyRecord();
                        // The group name is the marker followed by the user's full name. For
                        // example, a full name X gives "-Auto-Sync-PELTERIA-X".
                        string name = "-Auto-Sync-PELTERIA-" + userContact.FullName;
                        gr = GetPELTERIAGroupByName(name);
                    }
                    else
                        gr = GetPELTERIAGroup(groupId);


                    if (gr != null)
                        alA.Add(gr);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetPELTERIAGroupList: " + e.Message);
                log.Warn("\tRetrieving group list failed: " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Recoverable;
                syncError.Category = SyncErrorCategory.ACTGroups;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAGroupList";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }
            return (PELTERIAGroup[])alA.ToArray(typeof(PELTERIAGroup));
        }
        /// <summary>
        /// Returns null both when no group has that ID and when the lookup throws; the two cases
        /// differ only in what is logged.
        /// </summary>
        public override PELTERIAGroup GetPELTERIAGroup(string groupGUID)
        {
            Act.Framework.Groups.Group group;
            PELTERIAGroup pelteriaGroup = null;
            SyncError syncError = null;
            try
            {
                group = FindGroupByGuid(groupGUID);

                if (group != null)
                    pelteriaGroup = CreatePELTERIAGroup(group);
                else
                    System.Diagnostics.Debug.WriteLine("GetPELTERIAGroup: Act group for this ID does not exist - " + groupGUID);

            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetPELTERIAGroup: " + e.Message);
                log.Warn("\tRetrieving group failed: " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Recoverable;
                syncError.Category = SyncErrorCategory.ACTGroups;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAGroup";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }
            return pelteriaGroup;
        }

        /// <summary>
        /// Same contract as GetPELTERIAGroup, but looks the group up by exact name.
        /// </summary>
        public PELTERIAGroup GetPELTERIAGroupByName(string name)
        {
            Act.Framework.Groups.Group group;
            PELTERIAGroup pelteriaGroup = null;
            SyncError syncError = null;
            try
            {
                group = FindGroupByName(name);

                if (group != null)
                    pelteriaGroup = CreatePELTERIAGroup(group);
                else
                    System.Diagnostics.Debug.WriteLine("GetPELTERIAGroup: Act group for this name does not exist - " + name);

            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("ACTSDKGateway:GetPELTERIAGroup: " + e.Message);
                log.Warn("\tRetrieving group failed: " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Recoverable;
                syncError.Category = SyncErrorCategory.ACTGroups;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAGroupByName";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }
            return pelteriaGroup;
        }

        /// <summary>
        /// Compares the group ID's string form with an ordinal Equals. Guid.ToString() gives the
        /// lowercase hyphenated form, so an uppercase or braced GUID string will not match.
        /// </summary>
        private Group FindGroupByGuid(string guid)
        {
            Act.Framework.Groups.GroupList groups = PELTERIAActFramework.Groups.GetGroups(null);

            for (int i = 0; i < groups.Count; ++i)
            {
                if (((Entity)groups[i]).ID.ToString().Equals(guid))
                {
                    return groups[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first group whose name equals the argument exactly, with a case-sensitive
        /// ordinal comparison, or null when there is none.
        /// </summary>
        private Group FindGroupByName(string name)
        {
            Act.Framework.Groups.GroupList groups = PELTERIAActFramework.Groups.GetGroups(null);

            for (int i = 0; i < groups.Count; ++i)
            {
                if (groups[i].Name.ToString().Equals(name))
                {
                    return groups[i];
                }
            }

            return null;
        }

        #endregion DBManager Methods
    }//end of class
}
