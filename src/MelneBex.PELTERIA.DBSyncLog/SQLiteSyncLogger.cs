/*
 * Records in a local SQLite file which GUIDs have been synchronized, held as a hierarchy:
 * Databases, then Users, then Contacts. Under each contact sit Activities (with their Exceptions),
 * NHistories, SalesOpportunities (with OpportunityProducts) and SecondaryContact rows. Nearly
 * every method opens its own SQLiteConnection from ConnectionString and resolves parent keys
 * through lookups that return -1 when no row matches, then inserts, deletes or reads rows. The
 * send-all path collects child GUIDs into instance hashtables while inserting contacts, then
 * writes each child kind in its own transaction. Users rows also carry sync counters that
 * SetSyncStatus accumulates and GetSyncStatus turns into a text report.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Text;

using MelneBex.Logging;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.DBSyncLog;


namespace MelneBex.PELTERIA.DBSyncLog
{
    /// <summary>
    /// SyncLogger implementation whose storage is the HHCSYNCLOG.sqlite file in the install
    /// directory. Instances hold only the SQL text buffers and the five send-all hashtables as
    /// state; everything else lives in the database and is reread on every call.
    /// </summary>
    public class SQLiteSyncLogger : SyncLogger
    {
        /// <summary>
        /// One logger shared by every instance. Most operations write a plain debug message when
        /// they start and a message prefixed with '/' when they finish, so a missing closing entry
        /// in the log shows where a call stopped.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("DBSyncLog");

        /// <summary>
        /// Closed by Disconnect when non-null. The operations below do not go through this field;
        /// each opens a fresh connection inside a using block and disposes it before returning.
        /// </summary>
        private SQLiteConnection connection;

        /// <summary>
        /// SQL text buffers, all recreated empty by Connect and null until then. builderSC collects
        /// INSERT statements across InsertSecondaryContactsGUIDForSendAllData calls until the call
        /// flagged as last executes them in one go.
        /// </summary>
        StringBuilder builder;
        StringBuilder builderA;
        StringBuilder builderNH;
        StringBuilder builderOpp;
        StringBuilder builderOppProducts;
        StringBuilder builderSC;

        /// <summary>
        /// Creates no buffers, so Connect has to run before any method that appends to builderSC.
        /// </summary>
        public SQLiteSyncLogger()
        {
        }

        #region Connection

        /// <summary>
        /// Despite its name, opens no database connection. It only replaces the text buffers with
        /// empty ones, which also discards any statements batched by an earlier send-all run that
        /// never reached its last call.
        /// </summary>
        public override void Connect()
        {
            log.Debug("Connecting...");

            builder = new System.Text.StringBuilder();
            builderA = new System.Text.StringBuilder();
            builderNH = new System.Text.StringBuilder();
            builderOpp = new System.Text.StringBuilder();
            builderOppProducts = new System.Text.StringBuilder();
            builderSC = new System.Text.StringBuilder();

            log.Debug("/Connected.");
        }

        /// <summary>
        /// Closes the field connection if one was set, then clears the provider's connection pools
        /// so that pooled handles to the SQLite file, left by the per-call using blocks, are
        /// released.
        /// </summary>
        public override void Disconnect()
        {
            log.Debug("Disconnecting from sqlite.");
            if (connection != null)
            {
                connection.Close();
            }
            SQLiteConnection.ClearAllPools();
            log.Debug("/Disconnected");
        }

        /// <summary>
        /// Builds a provider connection string from the install directory and a file name. For
        /// databaseName 'HHCSYNCLOG.sqlite' and an install directory of 'C:\App\', the result is
        /// 'Data Source=C:\App\HHCSYNCLOG.sqlite'.
        /// </summary>
        protected override string createConnectionString(string databaseName)
        {
            string strTimeout = ConfigDataValues.MaxSQLiteConnectionTimeout.ToString();
            string strPools = ConfigDataValues.MaxSQLitePoolConnectionsNo.ToString();
            // The directory and file name are joined with no separator added, so getInstallDir
            // must return a path that already ends in one for the file to sit inside that
            // directory.
            string dbname = GlobalUtils.getInstallDir() + databaseName;

            return "Data Source=" + dbname;
        }

        #endregion // #region Connection

        #region ConnectionString

        /// <summary>
        /// Every data operation in this class builds its connection from this property, so all
        /// logging goes to HHCSYNCLOG.sqlite under the install directory. The string is rebuilt on
        /// each access, so a change of install directory takes effect on the next call.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                return createConnectionString("HHCSYNCLOG.sqlite");

            }
        }

        /// <summary>
        /// Built the same way as ConnectionString, with 'master' as the file name in the install
        /// directory.
        /// </summary>
        public override string MasterConnectionString
        {
            get
            {
                return createConnectionString("master");
            }
        }
        #endregion

        #region Transaction

        /// <summary>
        /// No-op for SQLite. Methods that need atomicity open a SQLiteTransaction on their own
        /// connection instead, so bracketing work with StartTransaction and EndTransaction groups
        /// nothing.
        /// </summary>
        public override void StartTransaction()
        {
           
        }

        /// <summary>
        /// No-op counterpart of StartTransaction; nothing is committed or rolled back here.
        /// </summary>
        public override void EndTransaction()
        {
            
        }

        #endregion // #region Transaction
        #region Databases

        /// <summary>
        /// Adds one Databases row named dbName. No existence check runs first, so whether a
        /// repeated name creates a second row or fails depends on the table's constraints, not on
        /// this method.
        /// </summary>
        public override void InsertDatabase(string dbName)
        {
            log.Debug("Inserting database: " + dbName);
            string sql = "INSERT INTO Databases (dbName) VALUES (@dbName)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.ExecuteNonQuery();
                }
            }
            log.Debug("InsertDatabase: " + sql);
        }

        /// <summary>
        /// Only writes a debug entry; this override creates no schema object and no row.
        /// </summary>
        public override void InsertTriggerAndGeneratorForSecondaryContacts(string dbName)
        {
            log.Debug("Inserting database: " + dbName);
        }

        /// <summary>
        /// Inserts one Databases row per name on a single connection. No transaction wraps the
        /// loop, so each INSERT commits on its own, and an exception part-way through leaves the
        /// earlier names stored. An empty array opens the connection and inserts nothing.
        /// </summary>
        public override void InsertDatabases(string[] dbNames)
        {
            log.Debug("Inserting databases");

            string sql = "INSERT INTO Databases (dbName) VALUES (@dbName)";
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.Prepare();
                    cmd.CommandText = sql;
                    for (int i = 0; i < dbNames.Length; i++)
                    {
                        log.Debug("\tInserting database: " + dbNames[i]);
                        cmd.Parameters.Add(new SQLiteParameter("@dbName", dbNames[i]));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            log.Debug("/Inserting databases");
        }
        #endregion // #region Databases
        #region User GUID

        /// <summary>
        /// Adds a Users row linking userGUID and pelteriaUserName to the Databases row for dbName.
        /// The database must already be registered, otherwise InvalidDBNameException is thrown
        /// before any insert. The stored dbid comes from GetDBKey, which runs the same lookup as
        /// IsDBExist.
        /// </summary>
        public override void InsertUserGUID(string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting userGUID:{0} in database:{1}", userGUID, dbName));

            long dbKey;
            string sql = "INSERT INTO Users (dbid,userGUID,hhcusername) VALUES (@dbid, @userGUID, @pelteriaUserName)";


            // Assume database already exist :
            // get table key
            if (IsDBExist(dbName) == -1)
            {
                throw new InvalidDBNameException();
            }
            dbKey = GetDBKey(dbName);

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Prepare();
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbKey));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    log.Debug("InsertUserGUID: " + sql);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Batch form of InsertUserGUID. It runs the same database check, then executes one insert
        /// per GUID, all sharing the same dbid and user name, on one connection without a wrapping
        /// transaction.
        /// </summary>
        public override void InsertUserGUIDs(string[] userGUIDs, string dbName, string pelteriaUserName)
        {
            log.Debug("Inserting userGUIDs in " + dbName);

            long dbKey;
            string sql = "INSERT INTO Users (dbid,userGUID,hhcusername) VALUES (@dbid, @userGUID, @pelteriaUserName)";

            // Assume database already exist :
            // get table key
            if (IsDBExist(dbName) == -1)
            {
                throw new InvalidDBNameException();
            }
            dbKey = GetDBKey(dbName);

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.Prepare();
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbKey));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    for (int i = 0; i < userGUIDs.Length; i++)
                    {
                        log.Debug(string.Format("\tInserting userGUID:{0}", userGUIDs[i]));
                        cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUIDs[i]));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            log.Debug("/Inserting userGUIDs");
        }
        #endregion // #region User GUID
        #region Activity GUID

        // Send all activity GUIDs - performance

        public override void InsertActivityGUIDForSendAllActivities(PELTERIAContact[] contacts, string userGUID, string dbName, string pelteriaUserName, bool islast)
        {
            // get userKey
            if (IsUserGUIDExist(userGUID, dbName, pelteriaUserName) == -1)
            {
                throw new InvalidUserIDException();
            }

            // Registers activity GUIDs for contacts already in the log. The user must exist, else
            // InvalidUserIDException; htActivities is emptied and refilled from every contact's
            // ActivityList, then one transaction inserts them. Contacts need existing Contacts
            // rows, for example from InsertContactGUIDForSendAllData: an activity whose contact
            // lookup returns -1 is skipped without error.
            htActivities.Clear();
            // Only activities are collected here. The other four hashtables are neither cleared
            // nor read by this method.
            for (int i = 0; i < contacts.Length; i++)
            {
                PELTERIAContact contact = (PELTERIAContact)contacts[i];
                PrepareActivitiesToSyncLoggerForSendAllData(contact.ActivityList, contact.ID, userGUID, dbName, pelteriaUserName);
            }

            // htActivities maps an activity GUID to a one-entry Hashtable of contact GUID to
            // cleared flag. The outer loop therefore walks activities, and the inner loop yields
            // the single owning contact with its flag.
            IDictionaryEnumerator enumAId = htActivities.GetEnumerator();
            Hashtable htCIdCleared = new Hashtable();
            IDictionaryEnumerator enumCId = null;
            long usersID = 0;
            string iscleared = "";

            log.Info("Inserting activities begin");

            // send all 
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // All inserts share one transaction. Either the whole batch is committed, or,
                    // if an exception escapes, the using block disposes the transaction without a
                    // commit and none of these rows are kept.
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        while (enumAId.MoveNext())
                        {
                            enumCId = ((Hashtable)enumAId.Value).GetEnumerator();
                            while (enumCId.MoveNext())
                            {
                                // The contact key comes from IsContactGUIDExist, which opens a
                                // separate connection. It can see Contacts rows committed before
                                // this method started.
                                usersID = IsContactGUIDExist(enumCId.Key.ToString(), userGUID, dbName, pelteriaUserName);
                                if (usersID > -1)
                                {
                                    // The flag is stored as the text '1' or '0';
                                    // IsActivityGUIDExist and GetActivityGUIDs decode the same
                                    // encoding through getClearedAsBool.
                                    iscleared = getClearedAsString((bool)enumCId.Value);
                                    cmd.CommandText = "INSERT INTO Activities (cid,activityguid,isCleared) VALUES " +
                                           "( " +
                                           "@cid, " +
                                           "@activityGUID, " +
                                           "@isCleared" + ");";

                                    cmd.Parameters.Add(new SQLiteParameter("@cid", usersID));
                                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", enumAId.Key.ToString()));
                                    cmd.Parameters.Add(new SQLiteParameter("@isCleared", iscleared));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                        transaction.Commit();
                    }
                }
            }
            log.Info("Inserting activities end");
        }

        /// <summary>
        /// This string overload does nothing. The array overload below does the send-all work.
        /// </summary>
        public override void InsertContactGUIDForSendAllData(string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool islast)
        {

        }

        /// <summary>
        /// Bulk path for a full send: stores every contact GUID for the user, then every activity,
        /// note-history, opportunity, opportunity-product and secondary-contact GUID under those
        /// contacts. It runs six phases, each on its own connection and transaction, parents before
        /// children, because later phases look up keys of rows committed by earlier ones. Children
        /// whose parent key cannot be found are skipped silently.
        /// </summary>
        public override void InsertContactGUIDForSendAllData(PELTERIAContact[] contacts, string userGUID, string dbName, string pelteriaUserName, bool islast)
        {
           // get userKey
            long userKey = IsUserGUIDExist(userGUID, dbName, pelteriaUserName);
            
            // The user must already be registered for this database and user name. Otherwise
            // InvalidUserIDException is thrown before anything is collected or written.
            if (userKey == -1)
            {
                throw new InvalidUserIDException();
            }

            // All five collections are emptied so that nothing from a previous run is inserted
            // again. From here on they are filled only by the Prepare calls inside the contact
            // loop.
            htActivities.Clear();
            htNH.Clear();
            htOpportunities.Clear();
            htOpportunityProducts.Clear();
            htSecondaryContacts.Clear();

            log.Info("Inserting contacts begin");

            // send all 
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // Phase one: contacts. Their rows are committed before any child phase starts,
                    // because every child phase resolves contact keys with lookups that must find
                    // these rows.
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        for (int i = 0; i < contacts.Length; i++)
                        {
                            PELTERIAContact contact = (PELTERIAContact)contacts[i];
                            // The four Prepare calls only record child GUIDs in memory, keyed to
                            // contact.ID. Nothing under the contact is written during this phase.
                            PrepareActivitiesToSyncLoggerForSendAllData(contact.ActivityList, contact.ID, userGUID, dbName, pelteriaUserName);
                            PrepareNoteHistoriesToSyncLoggerForSendAllData(contact.NHistoryList, contact.ID, userGUID, dbName, pelteriaUserName);
                            PrepareOpportunitiesToSyncLoggerForSendAllData(contact.OpportunityList, contact.ID, userGUID, dbName, pelteriaUserName);
                            PrepareSecondaryContactsToSyncLoggerForSendAllData(contact.SecondaryContactsList, contact.ID, userGUID, dbName, pelteriaUserName);

                            cmd.CommandText = "INSERT INTO Contacts (uid,contactGUID) VALUES " +
                                            "(" +
                                            "@uid, " +
                                            "@contactguid" + ");";
                            cmd.Parameters.Add(new SQLiteParameter("@uid", userKey));
                            cmd.Parameters.Add(new SQLiteParameter("@contactguid", contact.ID));
                            cmd.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                }
            }
            log.Info("Inserting contacts end");

            islast = false;

            // insert activities
            IDictionaryEnumerator enumAId = htActivities.GetEnumerator();
            Hashtable htCIdCleared = new Hashtable();
            IDictionaryEnumerator enumCId = null;
            long usersID = 0;
            long contactsID = 0;
            string iscleared = "";

            log.Info("Inserting activities begin");

            // send all 
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // Phase two: activities. They are walked with the same nested enumeration as
                    // in InsertActivityGUIDForSendAllActivities, and the cid stored is the
                    // Contacts key of the owning contact.
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        while (enumAId.MoveNext())
                        {
                            enumCId = ((Hashtable)enumAId.Value).GetEnumerator();
                            while (enumCId.MoveNext())
                            {
                                usersID = IsContactGUIDExist(enumCId.Key.ToString(), userGUID, dbName, pelteriaUserName);
                                if (usersID > -1)
                                {
                                    iscleared = getClearedAsString((bool)enumCId.Value);
                                    cmd.CommandText = "INSERT INTO Activities (cid,activityguid,isCleared) VALUES " +
                                           "( " +
                                           "@cid, " +
                                           "@activityGUID, " +
                                           "@isCleared" + ");";

                                    cmd.Parameters.Add(new SQLiteParameter("@cid", usersID));
                                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", enumAId.Key.ToString()));
                                    cmd.Parameters.Add(new SQLiteParameter("@isCleared", iscleared));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                        transaction.Commit();
                    }
                }
            }

            log.Info("Inserting activities end");

            // insert nh
            IDictionaryEnumerator enumNH = htNH.GetEnumerator();

            log.Info("Inserting N/H begin");

            // send all 
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        // Phase three: note histories. htNH maps a note-history GUID to its
                        // contact GUID, so Value supplies the contact to look up and Key the GUID
                        // stored in the row.
                        while (enumNH.MoveNext())
                        {
                            // get contactkey
                            string sqlContactKey = "SELECT Contacts.cid " +
                                                   "FROM Contacts " +
                                                   "INNER JOIN Users ON Contacts.uid = Users.uid " +
                                                   "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                                                   "WHERE (Contacts.contactGUID = @contactGUID) " +
                                                   "AND (Users.userGUID = @userGUID) " +
                                                   "AND (Users.hhcusername = @pelteriaUserName) " +
                                                   "AND (Databases.dbname= @dbName)";

                            object scalar = null;
                            // Here the contact key is queried with a command on this phase's own
                            // connection rather than through IsContactGUIDExist. The query matches
                            // contact GUID, user GUID, user name and database name together.
                            using (SQLiteCommand oCommand = new SQLiteCommand(conn))
                            {
                                oCommand.CommandText = sqlContactKey;
                                oCommand.Parameters.Add(new SQLiteParameter("@contactGUID", enumNH.Value.ToString()));
                                oCommand.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                                oCommand.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                                oCommand.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                                scalar = oCommand.ExecuteScalar();
                                // ExecuteScalar yields null when no contact matches. The -1 set
                                // here makes the insert below be skipped for that note history.
                                if (scalar == null)
                                {
                                    usersID = -1;
                                }
                                else
                                {
                                    usersID = Convert.ToInt64(scalar);
                                }
                            }

                            if (usersID > -1)
                            {
                                cmd.CommandText = "INSERT INTO NHistories (cid,nhistoryGUID) VALUES " +
                                                   "( " +
                                                   "@cid, " +
                                                   "@nhistoryguid" + ");";

                                cmd.Parameters.Add(new SQLiteParameter("@cid", usersID));
                                cmd.Parameters.Add(new SQLiteParameter("@nhistoryguid", enumNH.Key.ToString()));

                                cmd.ExecuteNonQuery();

                            }


                        }
                        transaction.Commit();
                    }
                }
            }

            log.Info("Inserting N/H end");

            // insert opportunities
            IDictionaryEnumerator enumOpp = htOpportunities.GetEnumerator();

            log.Info("Inserting Opportunities begin");

            // send all 
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        // Phase four: opportunities. htOpportunities maps an opportunity GUID to
                        // its contact GUID and is read the same way as htNH.
                        while (enumOpp.MoveNext())
                        {
                            usersID = IsContactGUIDExist(enumOpp.Value.ToString(), userGUID, dbName, pelteriaUserName);
                            if (usersID > -1)
                            {
                                cmd.CommandText = "INSERT INTO SalesOpportunities (cid,salesOppGUID) VALUES " +
                                                   "( " +
                                                   "@cid, " +
                                                   "@salesOppGUID" + ");";

                                cmd.Parameters.Add(new SQLiteParameter("@cid", usersID));
                                cmd.Parameters.Add(new SQLiteParameter("@salesOppGUID", enumOpp.Key.ToString()));
                                cmd.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                    }
                }
            }

            log.Info("Inserting Opportunities end");

            // insert opp product
            IDictionaryEnumerator enumOppProduct = htOpportunityProducts.GetEnumerator();

            log.Info("Inserting Opportunity products begin");
            PELTERIATempOppProduct oTempOppProduct = null;

            // send all 
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        // Phase five: opportunity products. It must follow phase four, because the
                        // soid stored here is the key of a SalesOpportunities row inserted and
                        // committed there.
                        while (enumOppProduct.MoveNext())
                        {
                            // Each value carries both the owning opportunity id and the contact
                            // id, stored when AddOpportunityProductsToHashtable recorded the
                            // product.
                            oTempOppProduct = (PELTERIATempOppProduct)enumOppProduct.Value;
                            // A -1 result means no opportunity row was found for that opportunity
                            // and contact, and the product is skipped.
                            contactsID = IsOpportunityGUIDExist(oTempOppProduct.OpportunityId, oTempOppProduct.ContactId, userGUID, dbName, pelteriaUserName);
                            if (contactsID > -1)
                            {
                                cmd.CommandText = "INSERT INTO OpportunityProducts (soid,oppProductGUID) " +
                                                    "values ( " +
                                                    "@soid, " +
                                                    "@oppProductGUID);";

                                cmd.Parameters.Add(new SQLiteParameter("@soid", contactsID));
                                cmd.Parameters.Add(new SQLiteParameter("@oppProductGUID", enumOppProduct.Key.ToString()));
                                cmd.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                    }
                }
            }

            log.Info("Inserting Opportunities end");

            // insert SecondaryConatcts
            IDictionaryEnumerator enumSC = htSecondaryContacts.GetEnumerator();

            log.Info("Inserting Secondary contacts begin");

            // send all 
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        // Phase six: secondary contacts. They are keyed like htNH, with the
                        // secondary contact GUID as key and the owning contact GUID as value.
                        while (enumSC.MoveNext())
                        {
                            usersID = IsContactGUIDExist(enumSC.Value.ToString(), userGUID, dbName, pelteriaUserName);
                            if (usersID > -1)
                            {
                                cmd.CommandText = "INSERT INTO SecondaryContact (cid,secondaryContactGUID) VALUES " +
                                                    "( " +
                                                    "@cid, " +
                                                    "@secondarycontactguid" + ");";

                                cmd.Parameters.Add(new SQLiteParameter("@cid", usersID));
                                cmd.Parameters.Add(new SQLiteParameter("@secondarycontactguid", enumSC.Key.ToString()));
                                cmd.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                    }
                }
            }

            log.Info("Inserting Secondary contacts end");

        }

        /// <summary>
        /// Records each activity's GUID and cleared flag against contactID in htActivities; a null
        /// list adds nothing. The flag is read from the activity's 'Cleared' value through getBool.
        /// </summary>
        private void PrepareActivitiesToSyncLoggerForSendAllData(PELTERIAActivity[] activityList, string contactID, string userID, string databaseName, string pelteriaUserName)
        {
            ArrayList aGUIDs = new ArrayList();


            if (activityList != null)
            {
                bool isCleared;
                for (int i = 0; i < activityList.Length; i++)
                {
                    isCleared = ((PELTERIAActivity)activityList[i]).getBool("Cleared");
                    AddActivitiesToHashtable(activityList[i].ID, contactID, isCleared);
                }
            }
        }

        /// <summary>
        /// Records each note-history GUID against contactID in htNH. A null list adds nothing, and
        /// a GUID already recorded keeps its first contact.
        /// </summary>
        private void PrepareNoteHistoriesToSyncLoggerForSendAllData(PELTERIANoteHistory[] noteHistoryList, string contactID, string userID, string databaseName, string pelteriaUserName)
        {
            if (noteHistoryList != null)
            {
                for (int i = 0; i < noteHistoryList.Length; i++)
                {
                    AddNHToHashtable(noteHistoryList[i].ID, contactID);
                }
            }
        }

        /// <summary>
        /// Records each secondary-contact GUID against contactID in htSecondaryContacts. A null
        /// list adds nothing, and the first contact recorded for a GUID is kept.
        /// </summary>
        private void PrepareSecondaryContactsToSyncLoggerForSendAllData(PELTERIASecondaryContact[] secondaryContactsList, string contactID, string userID, string databaseName, string pelteriaUserName)
        {
            if (secondaryContactsList != null)
            {
                for (int i = 0; i < secondaryContactsList.Length; i++)
                {
                    AddSecondaryContactsToHashtable(secondaryContactsList[i].ID, contactID);
                }
            }
        }

        /// <summary>
        /// Records each opportunity against contactID and, below it, each of its products against
        /// both the opportunity and the contact. A null opportunity list adds nothing, and
        /// opportunities with a null or empty product list add no products.
        /// </summary>
        private void PrepareOpportunitiesToSyncLoggerForSendAllData(PELTERIAOpportunity[] opportunityList, string contactID, string userID, string databaseName, string pelteriaUserName)
        {
            if (opportunityList != null)
            {
                PELTERIAOpportunity oOpp = null;
                for (int i = 0; i < opportunityList.Length; i++)
                {
                    oOpp = (PELTERIAOpportunity)opportunityList[i];
                    AddOpportunitiesToHashtable(opportunityList[i].ID, contactID);
                    if (oOpp.OpportunityProductList != null && oOpp.OpportunityProductList.Length != 0)
                    {
                        for (int j = 0; j < oOpp.OpportunityProductList.Length; j++)
                        {
                            AddOpportunityProductsToHashtable(oOpp.OpportunityProductList[j].ID, oOpp.ID, contactID);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Inserts one Contacts row per GUID under the user's uid. The user must exist for this
        /// database and user name, else InvalidUserIDException. Rows are executed one at a time on
        /// one connection with no wrapping transaction, so a failure keeps the rows already
        /// written.
        /// </summary>
        public override void InsertContactGUIDs(string[] contactGUIDs, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting {0} contactGUIDs", contactGUIDs.Length));

            long userKey;
            string sql = "INSERT INTO Contacts (uid,contactGUID) VALUES (@uid, @contactGUID)";

            // get userKey
            userKey = IsUserGUIDExist(userGUID, dbName, pelteriaUserName);
            if (userKey == -1)
            {
                throw new InvalidUserIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@uid", userKey));

                    for (int i = 0; i < contactGUIDs.Length; i++)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUIDs[i]));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            log.Debug(string.Format("/Inserting {0} contactGUIDs", contactGUIDs.Length)); ;
        }

        /// <summary>
        /// Single-contact form of InsertContactGUIDs, with the same user check and the same
        /// exception when the user is unknown.
        /// </summary>
        public override void InsertContactGUID(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Inserting contact GUID:" + contactGUID);

            long userKey; ;
            string sql = "INSERT INTO Contacts (uid,contactGUID) VALUES (@uid, @contactGUID)";

            // get userKey
            userKey = IsUserGUIDExist(userGUID, dbName, pelteriaUserName);
            if (userKey == -1)
            {
                throw new InvalidUserIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@uid", userKey));
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        // Send all activity GUIDs - performance
        public override void InsertActivityGUIDForSendAllData(string activityGUID, bool isCleared, string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool islast)
        {
        }

        /// <summary>
        /// Adds one Activities row under the contact's cid. An empty activityGUID returns at once
        /// without touching the database. An unknown contact raises InvalidContactIDException
        /// before any insert.
        /// </summary>
        public override void InsertActivityGUID(string activityGUID, bool isCleared, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            if (activityGUID == "")
            {
                return;
            }

            log.Debug("Inserting activityGUID " + activityGUID);

            long contactKey;
            string sql = "INSERT INTO Activities (cid,activityGUID, isCleared) VALUES (@cid, @activityGUID, @isCleared)";

            // get contactKey

            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);

            string strIsCleared = getClearedAsString(isCleared);

            if (contactKey == -1)
            {
                throw new InvalidContactIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cid", contactKey));
                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", activityGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@isCleared", isCleared));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Sets the stored cleared flag of one activity under one contact. Unlike
        /// InsertActivityGUID, an empty GUID and an unknown contact both return quietly without an
        /// exception. The debug entry is written before the empty-GUID test, so it appears even for
        /// calls that change nothing.
        /// </summary>
        public override void UpdateActivityClearGUID(string activityGUID, bool isCleared, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Updating Clear field for activity {0}", activityGUID));

            if (activityGUID == "")
            {
                return;
            }

            long contactKey;

            // get hierarchy key

            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);

            if (contactKey == -1)
            {
                return;
            }

            string cleared = getClearedAsString(isCleared);

            // The flag is placed directly into the SQL text rather than bound. It always comes
            // from getClearedAsString, so the statement only ever contains the literal 1 or 0.
            string sqlActivity = "UPDATE Activities SET IsCleared = " + cleared +
                                " WHERE (Activities.activityGUID = @activityGUID) AND (Activities.cid = @cID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sqlActivity;
                    cmd.Parameters.Add(new SQLiteParameter("@cID", contactKey));
                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", activityGUID));

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Encodes a cleared flag as the text stored in Activities.isCleared: true gives '1', false
        /// gives '0'.
        /// </summary>
        private string getClearedAsString(bool isCleared)
        {
            if (isCleared)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }
        /// <summary>
        /// Decodes Activities.isCleared. Only the exact text '1' gives true; '0', an empty string
        /// or any other text gives false.
        /// </summary>
        private bool getClearedAsBool(string strCleared)
        {
            if (strCleared == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts one Activities row per GUID under a single contact. isCleared is read at the
        /// same index as activityGUIDs, so if it is shorter an IndexOutOfRangeException is thrown
        /// once the loop passes its end. An unknown contact raises InvalidContactIDException before
        /// any insert.
        /// </summary>
        public override void InsertActivityGUIDs(string[] activityGUIDs, bool[] isCleared, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting {0} activityGUIDs", activityGUIDs.Length));

            long contactKey;
            string sql = "insert into Activities (cid,activityGUID, isCleared) values (@cid, @activityGUID, @isCleared)";

            // get hierarchy key

            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);

            if (contactKey == -1)
            {
                throw new InvalidContactIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cid", contactKey));
                    cmd.Parameters.Add(new SQLiteParameter("@isCleared", isCleared));

                    for (int i = 0; i < activityGUIDs.Length; i++)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@activityGUID", activityGUIDs[i]));

                        string strIsCleared = getClearedAsString(isCleared[i]);

                        cmd.Parameters.Add(new SQLiteParameter("@isCleared", strIsCleared));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            log.Debug(string.Format("/Inserting {0} activityGUIDs", activityGUIDs.Length));
        }
        #endregion // #region Activity GUID
        #region Note-History GUID

        /// <summary>
        /// No-op in this store; note histories are bulk-written by InsertContactGUIDForSendAllData.
        /// </summary>
        public override void InsertNHistoryGUIDForSendAllData(string nHistoryGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool isLast)
        {

        }

        /// <summary>
        /// Adds one NHistories row under the contact. An unknown contact makes it return without
        /// inserting and without an exception, whereas the plural InsertNHistoryGUIDs throws
        /// InvalidContactIDException in that case.
        /// </summary>
        public override void InsertNHistoryGUID(string nHistoryGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Inserting noteHistoryGUID");

            long contactKey;
            string sql = "INSERT INTO NHistories (cid,nhistoryGUID) VALUES (@cid, @nHistoryGUID)";

            // get contactKey

            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactKey == -1)
            {
                return;
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cid", contactKey));
                    cmd.Parameters.Add(new SQLiteParameter("@nHistoryGUID", nHistoryGUID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Inserts one NHistories row per GUID under a single contact, after checking that the
        /// contact exists (InvalidContactIDException otherwise). No transaction wraps the loop.
        /// </summary>
        public override void InsertNHistoryGUIDs(string[] nHistoryGUIDs, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting {0} noteHistoryGUIDs", nHistoryGUIDs.Length));

            long contactKey;
            string sql = "INSERT INTO NHistories (cid,nhistoryGUID) VALUES (@cid, @nHistoryGUID)";

            // get contactKey

            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactKey == -1)
            {
                throw new InvalidContactIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cid", contactKey));

                    for (int i = 0; i < nHistoryGUIDs.Length; i++)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@nHistoryGUID", nHistoryGUIDs[i]));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            log.Debug(string.Format("/Inserting {0} noteHistoryGUIDs", nHistoryGUIDs.Length));
        }
        #endregion // #region Note-History GUID
        #region Opportunity GUID

        // Send all opportunities GUIDs - performance
        public override void InsertOpportunityGUIDForSendAllData(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool isLast)
        {

        }

        /// <summary>
        /// Adds one SalesOpportunities row under the contact; an unknown contact raises
        /// InvalidContactIDException. Product inserts and deletes later find the opportunity
        /// through this row's cid.
        /// </summary>
        public override void InsertOpportunityGUID(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Inserting opportunityGUID");

            long contactKey;
            string sql = "INSERT INTO SalesOpportunities (cid,salesOppGUID) VALUES (@cid, @salesOppGUID)";

            // get hierarchy key

            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactKey == -1)
            {
                throw new InvalidContactIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cid", contactKey));
                    cmd.Parameters.Add(new SQLiteParameter("@salesOppGUID", salesOppGUID));
                    cmd.ExecuteNonQuery();
                }
            }

        }

        /// <summary>
        /// Batch form of InsertOpportunityGUID. It runs the same contact check, then executes one
        /// insert per GUID on one connection.
        /// </summary>
        public override void InsertOpportunityGUIDs(string[] salesOppGUIDs, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting {0} salesOppGUIDs", salesOppGUIDs.Length));

            long contactKey;
            string sql = "INSERT INTO SalesOpportunities (cid,salesOppGUID) VALUES (@cid, @salesOppGUID)";

            // get hierarchy key
            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactKey == -1)
            {
                throw new InvalidContactIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cid", contactKey));

                    for (int i = 0; i < salesOppGUIDs.Length; i++)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@salesOppGUID", salesOppGUIDs[i]));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            log.Debug(string.Format("/Inserting {0} salesOppGUIDs", salesOppGUIDs.Length));
        }

        /// <summary>
        /// Adds one OpportunityProducts row under the opportunity's soid. The opportunity must
        /// already be stored for this contact, else InvalidContactIDException is thrown, so
        /// InsertOpportunityGUID has to run first for a new opportunity.
        /// </summary>
        public override void InsertOpportunityProductGUID(string oppProductGUID, string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Inserting opportunityGUID");

            long opportunityKey;

            string sql = "INSERT INTO OpportunityProducts (soid,oppProductGUID) VALUES (@soid, @oppProductGUID)";

            // get hierarchy key
            opportunityKey = IsOpportunityGUIDExist(salesOppGUID, contactGUID, userGUID, dbName, pelteriaUserName);
            if (opportunityKey == -1)
            {
                throw new InvalidContactIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@soid", opportunityKey));
                    cmd.Parameters.Add(new SQLiteParameter("@oppProductGUID", oppProductGUID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// No-op; opportunity products reach the log in bulk through
        /// InsertContactGUIDForSendAllData.
        /// </summary>
        public override void InsertOpportunityProductGUIDForSendAllData(string oppProductGUID, string salesOppGUID, string userGUID, string dbName, string pelteriaUserName, bool isLast, string contactId)
        {

        }

        #endregion // #region Opportunity GUID
        #region SecondaryContacts GUID

        // Send all Secondary Contact GUIDs - performance
        public override void InsertSecondaryContactsGUIDForSendAllData(string secondaryContactGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName, bool isLast)
        {
            // Batches secondary-contact inserts as SQL text across calls and runs them together
            // when isLast is true. Connect must have run first, since builderSC is null until
            // then. A call with an unknown contact logs a warning and returns before the isLast
            // test, so a last call with an unknown contact does not execute the batch.
            log.Debug("Inserting secondaryContactsGUID " + secondaryContactGUID);

            long contactKey;

            // The contact key is resolved once per call, so each batched statement already carries
            // a numeric cid.
            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactKey == -1)
            {
                log.Warn("Invalid ContactID - InsertScGUIDForSendAllData: " + contactGUID);
                return;
            }

            // The GUID is embedded as a quoted SQL literal with each single quote doubled, so ab'c
            // becomes 'ab''c', and a null GUID becomes ''. Each statement ends with ';', so the
            // buffer holds a sequence of complete statements.
            builderSC.Append(String.Format(" INSERT INTO SecondaryContact (cid,secondaryContactGUID) VALUES " +
                                         "( " +
                                         "{0}, " +
                                         "{1})" + ";", contactKey, "'" + (secondaryContactGUID ?? "").Replace("'", "''") + "'"));

            // Only the last call runs the buffer. All the statements go through one
            // ExecuteNonQuery inside one transaction.
            if (isLast)
            {
                // insert only if length is positive
                if (builderSC.ToString().Length > 0)
                {
                    string strSql = builderSC.ToString();
                    // Failures are logged and swallowed. Callers receive no exception and cannot
                    // tell from the return whether the batch was stored.
                    try
                    {
                        using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
                        {
                            conn.Open();
                            using (SQLiteCommand cmd = new SQLiteCommand(conn))
                            {
                                using (SQLiteTransaction transaction = conn.BeginTransaction())
                                {
                                    cmd.CommandText = strSql;
                                    cmd.ExecuteNonQuery();
                                    transaction.Commit();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error1 inserting secondary contact for contact: " + contactGUID, ex);
                    }
                }
            }
        }
        /// <summary>
        /// Adds one SecondaryContact row under the contact; an unknown contact raises
        /// InvalidContactIDException.
        /// </summary>
        public override void InsertSecondaryContactGUID(string secondaryContactGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Inserting SecondaryContactGUID");

            long contactKey;
            string sql = "INSERT INTO SecondaryContact (cid,secondaryContactGUID) VALUES " +
                            "(@cid, @secondaryContactGUID)";

            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactKey == -1)
            {
                throw new InvalidContactIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cid", contactKey));
                    cmd.Parameters.Add(new SQLiteParameter("@secondaryContactGUID", secondaryContactGUID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Batch form of InsertSecondaryContactGUID with the same contact check. It inserts one row
        /// per GUID without a wrapping transaction.
        /// </summary>
        public override void InsertSecondaryContactGUIDs(string[] secondaryContactGUIDs, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting {0} secondaryContactGUIDs", secondaryContactGUIDs.Length));

            long contactKey;
            string sql = "INSERT INTO SecondaryContact (cid,secondaryContactGUID) VALUES (@cid, @secondaryContactGUID)";

            // get hierarchy key
            contactKey = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactKey == -1)
            {
                throw new InvalidContactIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cid", contactKey));

                    for (int i = 0; i < secondaryContactGUIDs.Length; i++)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@secondaryContactGUID", secondaryContactGUIDs[i]));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            log.Debug(string.Format("/Inserting {0} secondaryContactGUIDs", secondaryContactGUIDs.Length));
        }
        #endregion // #region SecondaryContacts GUID
        #region Exceptions

        /// <summary>
        /// Adds one Exceptions row dated exceptionDate under the activity's aid. The activity must
        /// exist under the given contact, user and database, else InvalidActivityIDException. The
        /// ref overload of the activity lookup is the one called here, and it also fills the local
        /// cleared flag.
        /// </summary>
        public override void InsertException(DateTime exceptionDate, string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting activity exception:{0} - date:{1}", activityGUID, exceptionDate));


            bool isCleared = false;
            long activityKey;
            string sql = "INSERT INTO Exceptions ( aid, exceptionDate ) VALUES (@aid, @exceptionDate)";

            // get activityKey

            activityKey = IsActivityGUIDExist(activityGUID, contactGUID, userGUID, dbName, ref isCleared, pelteriaUserName);
            if (activityKey == -1)
            {
                throw new InvalidActivityIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@aid", activityKey));
                    cmd.Parameters.Add(new SQLiteParameter("@exceptionDate", exceptionDate));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Batch form of InsertException. It adds one Exceptions row per element of exceptionDates,
        /// all under the same aid, executed one by one without a wrapping transaction; an empty
        /// list inserts nothing.
        /// </summary>
        public override void InsertExceptions(ArrayList exceptionDates, string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting {0} activity exceptions", exceptionDates.Count));

            bool isCleared = false;
            long activityKey;
            string sql = "INSERT INTO Exceptions ( aid, exceptionDate ) VALUES (@aid, @exceptionDate)";

            // get activityKey

            activityKey = IsActivityGUIDExist(activityGUID, contactGUID, userGUID, dbName, ref isCleared, pelteriaUserName);
            if (activityKey == -1)
            {
                throw new InvalidActivityIDException();
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@aid", activityKey));

                    for (int i = 0; i < exceptionDates.Count; i++)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@exceptionDate", exceptionDates[i]));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            log.Debug(string.Format("/Inserting {0} activity exceptions", exceptionDates.Count));
        }
        #endregion // #region Exceptions
        #region Delete

        /// <summary>
        /// Removes every logged child row and every Contacts row of one user in one database,
        /// leaving the Users row in place. Statements run in dependency order: Exceptions and
        /// OpportunityProducts are found through joins on Activities and SalesOpportunities, and
        /// every child is found through Contacts, so deleting a parent first would leave its
        /// children unreachable. No transaction wraps the seven statements.
        /// </summary>
        public override void DeleteALLDataForUser(string userGUID, string dbName, bool deleteUserGUID, bool syncSecondaryContacts, string pelteriaUserName)
        {
            log.Debug("Deleting all data for User");

            string sqlCommandText = "";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // first delete all Exceptions

                    sqlCommandText = "DELETE FROM Exceptions " +
                                        "WHERE Exceptions.aid in " +
                                        "(SELECT AID" +
                                        " FROM Activities inner join Contacts ON Activities.cid = Contacts.cid" +
                                        " INNER JOIN Users ON Contacts.uid = Users.uid" +
                                        " INNER JOIN Databases ON Users.dbid = Databases.dbid" +
                                        " WHERE (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

                    // Parameters are cleared before each statement so that only the three values
                    // of the current query are bound.
                    cmd.Parameters.Clear();
                    cmd.CommandText = sqlCommandText;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();

                    // delete all activities

                    sqlCommandText = "DELETE FROM Activities " +
                                        "WHERE Activities.aid in " +
                                        "(SELECT AID" +
                                        " FROM Activities" +
                                        " INNER JOIN Contacts ON Activities.cid = Contacts.cid" +
                                        " INNER JOIN Users ON Contacts.uid = Users.uid" +
                                        " INNER JOIN Databases ON Users.dbid = Databases.dbid" +
                                        " WHERE (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

                    // The subquery selects AID from Activities joined through Contacts, Users and
                    // Databases, so only activities of this user's contacts in this database are
                    // removed.
                    cmd.Parameters.Clear();
                    cmd.CommandText = sqlCommandText;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();

                    // delete all noteHistories

                    sqlCommandText = "DELETE FROM NHistories " +
                                        "WHERE CID in " +
                                        "(SELECT CID" +
                                        " FROM Contacts" +
                                        " INNER JOIN Users ON Contacts.uid = Users.uid" +
                                        " INNER JOIN Databases ON Users.dbid = Databases.dbid" +
                                        " WHERE (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

                    // Note histories are matched by cid, using the user's contacts in this
                    // database.
                    cmd.Parameters.Clear();
                    cmd.CommandText = sqlCommandText;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();

                    // delete all opportunity products

                    sqlCommandText = "DELETE FROM OpportunityProducts " +
                                                          "WHERE OpportunityProducts.soid IN " +
                                                          "(SELECT SOID" +
                                                          " FROM SalesOpportunities" +
                                                          " INNER JOIN Contacts ON SalesOpportunities.cid = Contacts.cid" +
                                                          " INNER JOIN Users ON Contacts.uid = Users.uid" +
                                                          " INNER JOIN Databases ON Users.dbid = Databases.dbid" +
                                                          " WHERE (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

                    // Must run before SalesOpportunities are deleted, because products are located
                    // through their join on soid.
                    cmd.Parameters.Clear();
                    cmd.CommandText = sqlCommandText;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();

                    // delete all Opportunities

                    sqlCommandText = "DELETE FROM SalesOpportunities " +
                                        "WHERE CID in " +
                                        "(SELECT CID" +
                                        " FROM Contacts" +
                                        " INNER JOIN Users ON Contacts.uid = Users.uid" +
                                        " INNER JOIN Databases ON Users.dbid = Databases.dbid" +
                                        " WHERE (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

                    cmd.Parameters.Clear();
                    cmd.CommandText = sqlCommandText;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();

                    // delete all SecondaryContacts
                    sqlCommandText = "DELETE FROM SecondaryContact " +
                                        "WHERE CID in " +
                                        "(SELECT CID" +
                                        " FROM Contacts" +
                                        " INNER JOIN Users ON Contacts.uid = Users.uid" +
                                        " INNER JOIN Databases ON Users.dbid = Databases.dbid" +
                                        " WHERE (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

                    cmd.Parameters.Clear();
                    cmd.CommandText = sqlCommandText;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();


                    // delete all contacts

                    sqlCommandText = "DELETE FROM Contacts " +
                                        "WHERE UID in " +
                                        "(SELECT UID" +
                                        " FROM Users" +
                                        " INNER JOIN Databases ON Users.dbid = Databases.dbid" +
                                        " WHERE (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

                    // Contacts go last, because every earlier subquery needed these rows to find
                    // the user's children.
                    cmd.Parameters.Clear();
                    cmd.CommandText = sqlCommandText;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();
                }
            }
            log.Debug("/Deleting all data for User");
        }

        /// <summary>
        /// Removes only the user's Exceptions and Activities rows. Exceptions go first because they
        /// are found through their activity rows; contacts, note histories, opportunities and
        /// secondary contacts stay.
        /// </summary>
        public override void DeleteALLActivitiesForUser(string userGUID, string dbName, bool deleteUserGUID, bool syncSecondaryContacts, string pelteriaUserName)
        {
            log.Debug("Deleting all activities for User");

            string sqlCommandText = "";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // first delete all Exceptions
                    sqlCommandText = "DELETE FROM Exceptions " +
                                        "WHERE Exceptions.aid in " +
                                        "(SELECT AID" +
                                        " FROM Activities inner join Contacts ON Activities.cid = Contacts.cid" +
                                        " INNER JOIN Users ON Contacts.uid = Users.uid" +
                                        " INNER JOIN Databases ON Users.dbid = Databases.dbid" +
                                        " WHERE (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

                    cmd.Parameters.Clear();
                    cmd.CommandText = sqlCommandText;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();

                    // delete all activities
                    sqlCommandText = "DELETE FROM Activities " +
                                        "WHERE Activities.aid in " +
                                        "(SELECT AID" +
                                        " FROM Activities" +
                                        " INNER JOIN Contacts ON Activities.cid = Contacts.cid" +
                                        " INNER JOIN Users ON Contacts.uid = Users.uid" +
                                        " INNER JOIN Databases ON Users.dbid = Databases.dbid" +
                                        " WHERE (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

                    cmd.Parameters.Clear();
                    cmd.CommandText = sqlCommandText;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();
                }
            }
            log.Debug("/Deleting all activities for User");
        }

        /// <summary>
        /// Removes one contact and everything logged under it, one helper at a time. Each helper
        /// resolves its own keys and opens its own connection. Secondary contacts are removed only
        /// when syncSecondaryContacts is true.
        /// </summary>
        public override void DeleteAllDataForContact(string contactGUID, string userGUID, string dbName, bool syncSecondaryContacts, string pelteriaUserName)
        {
            log.Debug("Deleting all data for contact");

            // Exceptions go first: DeleteAllExceptions finds them through GetActivityGUIDs, which
            // returns nothing once the activities are gone.
            DeleteAllExceptions(contactGUID, userGUID, dbName, pelteriaUserName);

            DeleteAllActivityGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);

            DeleteAllNHistoryGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);

            // Products go before opportunities for the same reason: they are found through
            // GetOpportunityGUIDs.
            DeleteAllOpportunityProductsGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);

            DeleteAllOpportunityGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);

            if (syncSecondaryContacts)
            {
                DeleteAllSecondaryContactGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);
            }

            // The contact row goes last, because every helper above resolves the contact's key
            // from it.
            DeleteContactGUID(contactGUID, userGUID, dbName, pelteriaUserName);

            log.Debug("/Deleting all data for contact");
        }

        /// <summary>
        /// Removes the Databases row for dbName after checking that it exists
        /// (InvalidDBNameException otherwise). Only the Databases table is targeted; Users and
        /// lower rows are not deleted by this statement.
        /// </summary>
        public override void DeleteDatabase(string dbName)
        {
            log.Debug("Deleting database: " + dbName);
            // get table key
            if (IsDBExist(dbName) == -1)
            {
                throw new InvalidDBNameException();
            }

            string sql = "DELETE FROM Databases WHERE dbName = @dbName";

            // delete all info inside the specified dbName
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Empties the Databases table with one unconditional DELETE; no lower table is touched by
        /// this statement.
        /// </summary>
        public override void DeleteAllDatabases()
        {
            log.Debug("Deleting all databases");

            string sql = "DELETE FROM Databases";

            // delete all info
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes the Users row for this GUID and user name within one database. An unknown
        /// database returns quietly. The user's Contacts and lower rows are not deleted here;
        /// DeleteALLDataForUser is the call that clears them.
        /// </summary>
        public override void DeleteUserGUID(string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting userGuid:{0} from database:{1}", userGUID, dbName));
            long dbID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            string sql = "DELETE FROM Users WHERE (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Users.dbid = @dbID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbID", dbID));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    cmd.ExecuteNonQuery();
                }
            }
        }


        /// <summary>
        /// Deletes every Users row of one database; an unknown database returns without an
        /// exception.
        /// </summary>
        public override void DeleteUserGUIDs(string dbName)
        {
            log.Debug(string.Format("Deleting all userGuids from database:{0}", dbName));
            long dbID;


            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            string sql = "DELETE FROM Users WHERE (Users.dbid = @dbID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbID", dbID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes one Contacts row after resolving the database and then the user within it,
        /// returning quietly if either is missing. Rows logged under the contact are not touched;
        /// DeleteAllDataForContact removes them before calling this.
        /// </summary>
        public override void DeleteContactGUID(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting contact {0}", contactGUID));


            long dbID, uID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            string sql = "DELETE FROM Contacts WHERE (Contacts.contactGUID = @contactGUID) AND (Contacts.uID = @uID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@uID", uID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes one activity row after resolving the database, user and contact keys in turn;
        /// the first -1 ends the call silently. The activity's Exceptions rows are not removed
        /// here; DeleteExceptions handles those.
        /// </summary>
        public override void DeleteActivityGUID(string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting activity {0}", activityGUID));

            long dbID, uID, cID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            string sql = "DELETE FROM Activities WHERE (Activities.activityGUID = @activityGUID) AND (Activities.cid = @cID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", activityGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@cID", cID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Uses the same key chain as DeleteActivityGUID and deletes one NHistories row under the
        /// contact.
        /// </summary>
        public override void DeleteNHistoryGUID(string nHistoryGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting noteHistory {0}", nHistoryGUID));

            long dbID, uID, cID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            string sql = "DELETE FROM NHistories WHERE (NHistories.nhistoryGUID = @nHistoryGUID) AND (NHistories.cID = @cID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@nHistoryGUID", nHistoryGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@cID", cID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Uses the same key chain and deletes one SalesOpportunities row. Its OpportunityProducts
        /// rows are not removed by this statement.
        /// </summary>
        public override void DeleteOpportunityGUID(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting opportunity {0}", salesOppGUID));

            long dbID, uID, cID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            string sql = "DELETE FROM SalesOpportunities WHERE (SalesOpportunities.salesOppGUID = @salesOppGUID) AND (SalesOpportunities.cID = @cID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@salesOppGUID", salesOppGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@cID", cID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Walks the database, user, contact and opportunity keys; any missing level returns
        /// silently. Otherwise one OpportunityProducts row is deleted by GUID under that soid.
        /// </summary>
        public override void DeleteOpportunityProductGUID(string oppProductGUID, string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting opportunity product {0}", oppProductGUID));

            long dbID, uID, cID, oID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            oID = GetOpportunityKey(salesOppGUID, cID);
            if (oID == -1)
            {
                return;
            }

            string sql = "DELETE FROM OpportunityProducts WHERE (OpportunityProducts.oppProductGUID = @oppProductGUID) AND (OpportunityProducts.soid = @soID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@oppProductGUID", oppProductGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@soID", oID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Uses the same key chain as DeleteActivityGUID and deletes one SecondaryContact row.
        /// </summary>
        public override void DeleteSecondaryContactGUID(string secondaryContactGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting SecondaryContact {0}", secondaryContactGUID));

            long dbID, uID, cID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            string sql = "DELETE FROM SecondaryContact WHERE (SecondaryContact.secondaryContactGUID = @secondaryContactGUID) " +
                                            "AND (SecondaryContact.cID = @cID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@secondaryContactGUID", secondaryContactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@cID", cID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes all Exceptions rows of one activity after resolving the database, user, contact
        /// and activity keys. The count logged is the number of rows ExecuteNonQuery reports as
        /// deleted.
        /// </summary>
        public override void DeleteExceptions(string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Deleting exceptions for activity");

            long dbID, uID, cID, aID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            aID = GetActivityKey(activityGUID, cID);
            if (aID == -1)
            {
                return;
            }

            string sql = "DELETE FROM Exceptions WHERE (Exceptions.aid = @aID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@aID", aID));
                    int rtn = cmd.ExecuteNonQuery();
                    log.Debug(string.Format("/Deleting {0} exceptions for activity", rtn));
                }
            }
        }

        /// <summary>
        /// Deletes every Activities row of the contact. DeleteAllDataForContact calls it after the
        /// exceptions have been removed.
        /// </summary>
        private void DeleteAllActivityGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Deleting activities for contact");

            long dbID, uID, cID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            string sql = "DELETE FROM Activities WHERE (Activities.cid = @cID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cID", cID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes the Exceptions of every activity logged under the contact. The activity GUIDs
        /// come from GetActivityGUIDs, so this must run while the Activities rows still exist. An
        /// unknown contact yields an empty list, and nothing is deleted.
        /// </summary>
        private void DeleteAllExceptions(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Deleting activities for contact");

            string[] activityGUIDs;
            long aID;

            activityGUIDs = GetActivityGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);

            string sql = "DELETE FROM Exceptions WHERE (Exceptions.aid = @aID) ";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;

                    for (int i = 0; i < activityGUIDs.Length; i++)
                    {
                        // The contact key is looked up again for every activity, costing a query
                        // and a connection per pass. Activities whose key cannot be resolved are
                        // skipped.
                        aID = GetActivityKey(activityGUIDs[i], IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName));

                        if (aID != -1)
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@aID", aID));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every NHistories row of the contact after the usual database, user and contact
        /// key chain.
        /// </summary>
        private void DeleteAllNHistoryGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Deleting noteHistories for contact");

            long dbID, uID, cID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            string sql = "DELETE FROM NHistories WHERE (NHistories.cid = @cID) ";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cID", cID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes every SalesOpportunities row of the contact. DeleteAllDataForContact calls it
        /// after the products have been removed.
        /// </summary>
        private void DeleteAllOpportunityGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Deleting opps for contact");

            long dbID, uID, cID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            string sql = "DELETE FROM SalesOpportunities WHERE (SalesOpportunities.cid = @cID) ";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cID", cID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes the OpportunityProducts of every opportunity logged under the contact. The GUIDs
        /// come from GetOpportunityGUIDs, so the SalesOpportunities rows must still exist when this
        /// runs.
        /// </summary>
        private void DeleteAllOpportunityProductsGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Deleting opportunity products for contact");

            string[] opportunityGUIDs;
            long oID;

            opportunityGUIDs = GetOpportunityGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);

            string sql = "DELETE FROM OpportunityProducts WHERE (OpportunityProducts.soid = @soID) ";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;

                    for (int i = 0; i < opportunityGUIDs.Length; i++)
                    {
                        // As in DeleteAllExceptions, the contact key is resolved anew on each
                        // pass, and unresolved opportunities are skipped.
                        oID = GetOpportunityKey(opportunityGUIDs[i], IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName));
                        if (oID != -1)
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@soID", oID));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every SecondaryContact row of the contact after the usual key chain.
        /// </summary>
        private void DeleteAllSecondaryContactGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Deleting SecondaryContacts for contact");

            long dbID, uID, cID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            string sql = "DELETE FROM SecondaryContact WHERE (SecondaryContact.cid = @cID) ";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@cID", cID));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes all products of one opportunity. Unlike DeleteOpportunityProductGUID, it matches
        /// on soid alone, and it logs the count reported by ExecuteNonQuery.
        /// </summary>
        public override void DeleteOpportunityProducts(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Deleting opportunity products for opportunity");

            long dbID, uID, cID, oID;

            dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            uID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (uID == -1)
            {
                return;
            }

            cID = GetContactKey(contactGUID, uID);
            if (cID == -1)
            {
                return;
            }

            oID = GetOpportunityKey(salesOppGUID, cID);
            if (oID == -1)
            {
                return;
            }

            string sql = "DELETE FROM OpportunityProducts WHERE (OpportunityProducts.soid = @soID)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@soID", oID));
                    int rtn = cmd.ExecuteNonQuery();
                    log.Debug(string.Format("/Deleting {0} opportunity products for opportunity", rtn));
                }
            }
        }

        #endregion // #region Delete
        #region Gets

        /// <summary>
        /// Returns the dbid for dbName, or -1 when ExecuteScalar finds no row and returns null. If
        /// several rows share the name, the first row the query returns is used.
        /// </summary>
        public override long IsDBExist(string dbName)
        {
            long dbID = -1;

            // is there an entry with the same dbname?
            log.Debug("looking for database:" + dbName);
            string sql = "SELECT dbid FROM Databases WHERE dbName = @dbName";
            object scalar = null;


            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    scalar = cmd.ExecuteScalar();
                }
            }

            if (scalar == null)
            {
                dbID = -1;
            }
            else
            {
                dbID = Convert.ToInt64(scalar);
            }
            return dbID;
        }

        /// <summary>
        /// Returns the uid of the Users row matching the GUID, the user name and the database name,
        /// or -1. Most insert methods call this to turn the caller's identifiers into the uid
        /// stored in Contacts.
        /// </summary>
        public override long IsUserGUIDExist(string userGUID, string dbName, string pelteriaUserName)
        {
            long userID = -1;

            string sql = "SELECT Users.uid " +
                         "FROM Users " +
                         "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                         "WHERE (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname= @dbName)";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    scalar = cmd.ExecuteScalar();

                    if (scalar == null)
                    {
                        userID = -1;
                    }
                    else
                    {
                        userID = Convert.ToInt64(scalar);
                    }
                }
            }
            return userID;
        }

        /// <summary>
        /// Returns the cid of a contact reached through its user and database, or -1. Nearly every
        /// child insert and every send-all phase uses this to find the cid to store, and each call
        /// opens its own connection.
        /// </summary>
        public override long IsContactGUIDExist(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {

            long contactID = -1;

            string sql = "SELECT Contacts.cid " +
                         "FROM Contacts " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                         "WHERE (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.userGUID = @userGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName) " +
                            "AND (Databases.dbname= @dbName)";

            object scalar = null;


            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        contactID = -1;
                    }
                    else
                    {
                        contactID = Convert.ToInt64(scalar);
                    }
                }
            }
            return contactID;
        }

        /// <summary>
        /// Returns the aid of an activity identified by its own GUID and its full parent path, or
        /// -1.
        /// </summary>
        public override long IsActivityGUIDExist(string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {

            long activityID = -1;

            string sql = "SELECT Activities.aid " +
                         "FROM Activities " +
                         "INNER JOIN Contacts ON Activities.cid = Contacts.cid " +
                         "inner join Users ON Contacts.uid = Users.uid " +
                         "inner join Databases ON Users.dbid = Databases.dbid " +
                         "WHERE (Activities.activityGUID = @activityGUID) " +
                        "AND (Contacts.contactGUID = @contactGUID) " +
                        "AND (Users.userGUID = @userGUID) " +
                        "AND (Users.hhcusername = @pelteriaUserName) " +
                        "AND (Databases.dbname = @dbName)";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", activityGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        activityID = -1;
                    }
                    else
                    {
                        activityID = Convert.ToInt64(scalar);
                    }
                }
            }
            return activityID;
        }

        /// <summary>
        /// Same lookup as the overload above, also reading the stored cleared flag. When a row is
        /// found, isCleared is set from the text column through getClearedAsBool. When none is
        /// found, isCleared keeps the caller's value and -1 is returned.
        /// </summary>
        public override long IsActivityGUIDExist(string activityGUID, string contactGUID, string userGUID, string dbName, ref bool isCleared, string pelteriaUserName)
        {

            long activityID = -1;

            string sql = "SELECT Activities.aid, isCleared " +
                         "FROM Activities " +
                         "INNER JOIN Contacts ON Activities.cid = Contacts.cid " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                         "WHERE (Activities.activityGUID = @activityGUID) " +
                         "AND (Contacts.contactGUID = @contactGUID) " +
                         "AND (Users.userGUID = @userGUID) " +
                         "AND (Users.hhcusername = @pelteriaUserName) " +
                         "AND (Databases.dbname = @dbName)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", activityGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                    if (reader.Read())
                    {
                        activityID = reader.GetInt64(0);
                        isCleared = getClearedAsBool(reader.GetString(1));
                    }

                    reader.Close();
                }
            }
            return activityID;
        }

        /// <summary>
        /// Returns the nhid of a note history matched on its GUID, the contact GUID and the user
        /// name, or -1. The query joins only Contacts and Users.
        /// </summary>
        public override long IsNHistoryGUIDExist(string nHistoryGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {

            long nHistoryID = -1;

            string sql = "SELECT NHistories.nhid " +
                         "FROM NHistories " +
                         "INNER JOIN Contacts ON NHistories.cid = Contacts.cid " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "WHERE (NHistories.nhistoryGUID = @nHistoryGUID) " +
                            "AND (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName)";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@nHistoryGUID", nHistoryGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        nHistoryID = -1;
                    }
                    else
                    {
                        nHistoryID = Convert.ToInt64(scalar);
                    }
                }
            }
            return nHistoryID;
        }

        /// <summary>
        /// Returns the soid of an opportunity matched on its GUID, the contact GUID and the user
        /// name, or -1. The query joins only Contacts and Users. The send-all product phase and
        /// InsertOpportunityProductGUID rely on it to find the parent soid.
        /// </summary>
        public override long IsOpportunityGUIDExist(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {

            long salesOppID = -1;

            string sql = "SELECT SalesOpportunities.soid " +
                         "FROM SalesOpportunities " +
                         "INNER JOIN Contacts ON SalesOpportunities.cid = Contacts.cid " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "WHERE (SalesOpportunities.salesOppGUID = @salesOppGUID) " +
                            "AND (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName)";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {

                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@salesOppGUID", salesOppGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        salesOppID = -1;
                    }
                    else
                    {
                        salesOppID = Convert.ToInt64(scalar);
                    }
                }
            }
            return salesOppID;
        }

        /// <summary>
        /// Returns the opid of a product matched through its opportunity GUID, contact GUID and
        /// user name, or -1.
        /// </summary>
        public override long IsOpportunityProductGUIDExist(string oppProductGUID, string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {

            long oppProductID = -1;

            string sql = "SELECT OpportunityProducts.opid " +
                         "FROM OpportunityProducts " +
                         "INNER JOIN SalesOpportunities ON OpportunityProducts.soid = SalesOpportunities.soid " +
                         "INNER JOIN Contacts ON SalesOpportunities.cid = Contacts.cid " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "WHERE (OpportunityProducts.oppProductGUID = @oppProductGUID) " +
                            "AND (SalesOpportunities.salesOppGUID = @salesOppGUID) " +
                            "AND (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName)";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@oppProductGUID", oppProductGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@salesOppGUID", salesOppGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        oppProductID = -1;
                    }
                    else
                    {
                        oppProductID = Convert.ToInt64(scalar);
                    }
                }
            }
            return oppProductID;
        }

        /// <summary>
        /// Returns the scid of a secondary contact under the given contact GUID and user name, or
        /// -1.
        /// </summary>
        public override long IsSecondaryContactGUIDExist(string secondaryContactGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {

            long secondaryContactID = -1;

            string sql = "select SecondaryContact.scid " +
                         "from SecondaryContact " +
                         "inner join Contacts on SecondaryContact.cid = Contacts.cid " +
                         "inner join Users on Contacts.uid = Users.uid " +
                         "where (SecondaryContact.secondaryContactGUID = @secondaryContactGUID) " +
                            "AND (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName)";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@secondaryContactGUID", secondaryContactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        secondaryContactID = -1;
                    }
                    else
                    {
                        secondaryContactID = Convert.ToInt64(scalar);
                    }
                }
            }
            return secondaryContactID;
        }

        /// <summary>
        /// Lists every contact GUID logged for one user in one database, in the order SQLite
        /// returns them. An unknown user or database gives an empty array rather than null.
        /// </summary>
        public override string[] GetContactGUIDs(string userGUID, string dbName, string pelteriaUserName)
        {
            ArrayList oContactGUIDs = new ArrayList();

            string sql = "SELECT contactGUID " +
                         "FROM Contacts " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                         "WHERE (Users.userGUID = @userGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName) " +
                             "AND (Databases.dbname = @dbName)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                    int i = 0;
                    while (reader.Read())
                    {
                        oContactGUIDs.Add(reader.GetString(0));
                        i++;
                    }
                    reader.Close();

                    string[] contactGUIDs = new string[oContactGUIDs.Count];
                    return (string[])oContactGUIDs.ToArray(typeof(string));
                }
            }
        }

        /// <summary>
        /// Lists the activity GUIDs of one contact through the full user and database path.
        /// DeleteAllExceptions and GetUserSyncLogInfo build on this list.
        /// </summary>
        public override string[] GetActivityGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            ArrayList oActivityGUIDs = new ArrayList();

            string sql = "SELECT activityGUID " +
                         "FROM Activities " +
                         "INNER JOIN Contacts ON Activities.cid = Contacts.cid " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                         "WHERE (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.userGUId = @userGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName) " +
                            "AND (Databases.dbname = @dbName)";
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                    int i = 0;
                    while (reader.Read())
                    {
                        oActivityGUIDs.Add(reader.GetString(0));
                        i++;
                    }
                    reader.Close();

                    string[] activityGUIDs = new string[oActivityGUIDs.Count];
                    return (string[])oActivityGUIDs.ToArray(typeof(string));
                }
            }
        }

        /// <summary>
        /// Returns the activity GUIDs of one contact together with their cleared flags. The ref
        /// array is replaced, and entry i of isCleared belongs to entry i of the returned array.
        /// Example: rows (a, '1') and (b, '0') give {a, b} and {true, false}.
        /// </summary>
        public override string[] GetActivityGUIDs(string contactGUID, string userGUID, string dbName, ref bool[] isCleared, string pelteriaUserName)
        {
            ArrayList oActivityGUIDs = new ArrayList();
            ArrayList Cleared = new ArrayList();
            string sql = "SELECT activityGUID, isCleared " +
                            "FROM Activities " +
                            "INNER JOIN Contacts ON Activities.cid = Contacts.cid " +
                            "INNER JOIN Users ON Contacts.uid = Users.uid " +
                            "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                            "WHERE (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.userGUId = @userGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName) " +
                            "AND (Databases.dbname = @dbName)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                    int i = 0;
                    while (reader.Read())
                    {
                        oActivityGUIDs.Add(reader.GetString(0));

                        bool cleared = getClearedAsBool(reader.GetString(1));
                        Cleared.Add(cleared);
                        i++;
                    }
                    reader.Close();

                    string[] activityGUIDs = new string[oActivityGUIDs.Count];
                    isCleared = new bool[oActivityGUIDs.Count];
                    string[] outActivityGUIDs = (string[])oActivityGUIDs.ToArray(typeof(string));
                    isCleared = (bool[])Cleared.ToArray(typeof(bool));
                    return outActivityGUIDs;
                }
            }
        }

        /// <summary>
        /// Returns the exception dates of one activity as DateTime values read with GetDateTime, in
        /// the order SQLite returns them. An unknown path yields an empty list.
        /// </summary>
        public override ArrayList GetExceptions(string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            ArrayList exceptionDates = new ArrayList();

            string sql = "SELECT exceptionDate FROM Exceptions " +
                        "INNER JOIN Activities ON Exceptions.aid = Activities.aid " +
                        "INNER JOIN Contacts ON Activities.cid = Contacts.cid " +
                        "INNER JOIN Users ON Contacts.uid = Users.uid " +
                        "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                        "WHERE (Activities.activityGUID = @activityGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.userGUID = @userGUID) " +
                        "AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", activityGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                    int i = 0;
                    while (reader.Read())
                    {
                        exceptionDates.Add(reader.GetDateTime(0));
                        i++;
                    }
                    reader.Close();
                    return exceptionDates;
                }
            }
        }

        /// <summary>
        /// Lists the note-history GUIDs of one contact through the full user and database path.
        /// </summary>
        public override string[] GetNHistoryGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            ArrayList oNHistoryGUIDs = new ArrayList();

            string sql = "SELECT nhistoryGUID " +
                         "FROM NHistories INNER JOIN Contacts ON NHistories.cid = Contacts.cid " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                         "WHERE (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.userGUId = @userGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName) " +
                            "AND (Databases.dbname = @dbName)";
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                    int i = 0;
                    while (reader.Read())
                    {
                        oNHistoryGUIDs.Add(reader.GetString(0));
                        i++;
                    }
                    reader.Close();
                    string[] nHistoryGUIDs = new string[oNHistoryGUIDs.Count];
                    return (string[])oNHistoryGUIDs.ToArray(typeof(string));
                }
            }
        }


        /// <summary>
        /// Lists the opportunity GUIDs of one contact; DeleteAllOpportunityProductsGUIDs iterates
        /// over this list.
        /// </summary>
        public override string[] GetOpportunityGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            ArrayList oOpportunityGUIDs = new ArrayList();

            string sql = "SELECT salesOppGUID " +
                         "FROM SalesOpportunities " +
                         "INNER JOIN Contacts ON SalesOpportunities.cid = Contacts.cid " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                         "WHERE (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.userGUId = @userGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName) " +
                            "AND (Databases.dbname = @dbName)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                    int i = 0;
                    while (reader.Read())
                    {
                        oOpportunityGUIDs.Add(reader.GetString(0));
                        i++;
                    }
                    reader.Close();

                    string[] salesOppGUIDs = new string[oOpportunityGUIDs.Count];
                    return (string[])oOpportunityGUIDs.ToArray(typeof(string));
                }
            }
        }

        /// <summary>
        /// Lists the product GUIDs of one opportunity, filtered by opportunity GUID, user GUID,
        /// user name and database name.
        /// </summary>
        public override string[] GetOpportunityProductsGUIDs(string salesOppGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            ArrayList oOppProductGUIDs = new ArrayList();

            string sql = "SELECT oppProductGUID " +
                         "FROM OpportunityProducts " +
                         "INNER JOIN SalesOpportunities ON OpportunityProducts.soid = SalesOpportunities.soid " +
                         "INNER JOIN Contacts ON SalesOpportunities.cid = Contacts.cid " +
                         "INNER JOIN Users ON Contacts.uid = Users.uid " +
                         "Inner JOIN Databases ON Users.dbid = Databases.dbid " +
                         "WHERE (SalesOpportunities.salesOppGUID = @salesOppGUID) " +
                            "AND (Users.userGUId = @userGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName) " +
                            "AND (Databases.dbname = @dbName)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@salesOppGUID", salesOppGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                    int i = 0;
                    while (reader.Read())
                    {
                        oOppProductGUIDs.Add(reader.GetString(0));
                        i++;
                    }
                    reader.Close();

                    string[] oppProductGUIDs = new string[oOppProductGUIDs.Count];
                    return (string[])oOppProductGUIDs.ToArray(typeof(string));
                }
            }
        }


        /// <summary>
        /// Lists the secondary-contact GUIDs of one contact through the full user and database
        /// path.
        /// </summary>
        public override string[] GetSecondaryContactGUIDs(string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            ArrayList oSecondaryContactGUIDs = new ArrayList();

            string sql = "SELECT secondaryContactGUID " +
                            "FROM SecondaryContact " +
                            "INNER JOIN Contacts ON SecondaryContact.cid = Contacts.cid " +
                            "INNER JOIN Users ON Contacts.uid = Users.uid " +
                            "INNER JOIN Databases ON Users.dbid = Databases.dbid " +
                            "WHERE (Contacts.contactGUID = @contactGUID) " +
                            "AND (Users.userGUId = @userGUID) " +
                            "AND (Users.hhcusername = @pelteriaUserName) " +
                            "AND (Databases.dbname = @dbName)";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));

                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                    int i = 0;
                    while (reader.Read())
                    {
                        oSecondaryContactGUIDs.Add(reader.GetString(0));
                        i++;
                    }
                    reader.Close();

                    string[] secondaryContactGUIDs = new string[oSecondaryContactGUIDs.Count];
                    return (string[])oSecondaryContactGUIDs.ToArray(typeof(string));
                }
            }
        }


        /// <summary>
        /// Builds a snapshot of what is logged for one user: one ContactIDHolder per contact, each
        /// holding that contact's activity and note-history GUIDs. It costs one query for the
        /// contacts plus two per contact, so 3 contacts mean 7 queries, each on a fresh connection.
        /// Opportunities and secondary contacts are not part of the snapshot.
        /// </summary>
        public override SyncLogInfo GetUserSyncLogInfo(string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("SyncLogInfo for user: " + userGUID);

            SyncLogInfo oInfo = new SyncLogInfo();
            string[] contactGUIDs;
            string[] activityGUIDs;
            string[] nhistoryGUIDs;

            contactGUIDs = GetContactGUIDs(userGUID, dbName, pelteriaUserName);

            oInfo.contactIDHolder = new ContactIDHolder[contactGUIDs.Length];
            for (int i = 0; i < contactGUIDs.Length; i++)
            {

                ContactIDHolder oContactIDHolder = new ContactIDHolder();
                oContactIDHolder.contactGUID = contactGUIDs[i];

                activityGUIDs = GetActivityGUIDs(contactGUIDs[i], userGUID, dbName, pelteriaUserName);

                oContactIDHolder.activityGUIDs = new string[activityGUIDs.Length];
                oContactIDHolder.activityGUIDs = activityGUIDs;

                nhistoryGUIDs = GetNHistoryGUIDs(contactGUIDs[i], userGUID, dbName, pelteriaUserName);

                oContactIDHolder.nhistoryGUIDs = new string[nhistoryGUIDs.Length];
                oContactIDHolder.nhistoryGUIDs = nhistoryGUIDs;

                oInfo.contactIDHolder[i] = oContactIDHolder;
            }
            log.Debug(string.Format("/SyncLogInfo - contacts:{0}", oInfo.contactIDHolder.Length));
            return oInfo;
        }

        /// <summary>
        /// Returns one SyncLogInfo per GUID, in input order; all users share the same dbName and
        /// user name.
        /// </summary>
        public override SyncLogInfo[] GetUsersSyncLogInfo(string[] userGUIDs, string dbName, string pelteriaUserName)
        {
            SyncLogInfo[] oInfos = new SyncLogInfo[userGUIDs.Length];

            for (int i = 0; i < userGUIDs.Length; i++)
            {
                oInfos[i] = GetUserSyncLogInfo(userGUIDs[i], dbName, pelteriaUserName);
            }
            return oInfos;
        }

        #endregion // #region Gets

        #region Keys

        /// <summary>
        /// Resolves a database name to its dbid, or -1 when no row exists. The delete and status
        /// methods start their key chains here.
        /// </summary>
        private long GetDBKey(string dbName)
        {
            long dbID = -1;

            string sql = "SELECT dbid " +
                         "FROM Databases " +
                         "WHERE dbName = @dbName";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbName", dbName));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        dbID = -1;
                    }
                    else
                    {
                        dbID = Convert.ToInt64(scalar);
                    }
                }
            }
            return dbID;
        }

        /// <summary>
        /// Finds a uid by GUID and user name in any database. The first matching row is returned
        /// when several databases hold the same pair.
        /// </summary>
        private long GetUserKey(string userGUID, string pelteriaUserName)
        {
            long userID = -1;

            string sql = "SELECT uid " +
                         "FROM Users " +
                         "WHERE userGUID = @userGUID AND hhcusername = @pelteriaUserName";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        userID = -1;
                    }
                    else
                    {
                        userID = Convert.ToInt64(scalar);
                    }
                }
            }
            return userID;
        }

        /// <summary>
        /// Finds a uid by GUID and user name within one database, or -1; this is the overload the
        /// delete methods use.
        /// </summary>
        private long GetUserKey(string userGUID, long dbID, string pelteriaUserName)
        {
            long userID = -1;

            string sql = "SELECT uid " +
                         "FROM Users " +
                         "WHERE userGUID = @userGUID AND hhcusername = @pelteriaUserName AND dbID = @dbID";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbID", dbID));
                    cmd.Parameters.Add(new SQLiteParameter("@pelteriaUserName", pelteriaUserName));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        userID = -1;
                    }
                    else
                    {
                        userID = Convert.ToInt64(scalar);
                    }
                }
            }
            return userID;
        }

        /// <summary>
        /// Finds a cid by contact GUID across all users, returning the first match or -1.
        /// </summary>
        private long GetContactKey(string contactGUID)
        {
            long contactID = -1;

            string sql = "SELECT cid " +
                         "FROM Contacts " +
                         "WHERE contactGUID = @contactGUID";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        contactID = -1;
                    }
                    else
                    {
                        contactID = Convert.ToInt64(scalar);
                    }
                }
            }
            return contactID;
        }

        /// <summary>
        /// Finds a cid by contact GUID under one uid, or -1; the delete key chains use this.
        /// </summary>
        private long GetContactKey(string contactGUID, long uid)
        {
            long contactID = -1;

            string sql = "SELECT cid " +
                         "FROM Contacts " +
                         "WHERE contactGUID = @contactGUID AND uid = @uid";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@contactGUID", contactGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@uid", uid));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        contactID = -1;
                    }
                    else
                    {
                        contactID = Convert.ToInt64(scalar);
                    }
                }
            }
            return contactID;
        }

        /// <summary>
        /// Finds an aid by activity GUID across all contacts, returning the first match or -1.
        /// </summary>
        private long GetActivityKey(string activityGUID)
        {
            long activityID = -1;

            string sql = "SELECT aid " +
                         "FROM Activities " +
                         "WHERE activityGUID = @activityGUID";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", activityGUID));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        activityID = -1;
                    }
                    else
                    {
                        activityID = Convert.ToInt64(scalar);
                    }
                }
            }
            return activityID;
        }

        /// <summary>
        /// Finds an aid by activity GUID under one cid, or -1. A cid of -1 from a failed contact
        /// lookup matches nothing unless a row actually carries cid -1.
        /// </summary>
        private long GetActivityKey(string activityGUID, long cid)
        {
            long activityID = -1;

            string sql = "SELECT aid " +
                         "FROM Activities " +
                         "WHERE activityGUID = @activityGUID AND cid = @cid";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@activityGUID", activityGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@cid", cid));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        activityID = -1;
                    }
                    else
                    {
                        activityID = Convert.ToInt64(scalar);
                    }
                }
            }
            return activityID;
        }

        /// <summary>
        /// Finds an soid by opportunity GUID across all contacts, returning the first match or -1.
        /// </summary>
        private long GetOpportunityKey(string salesOppGUID)
        {
            long opportunityID = -1;

            string sql = "SELECT soid " +
                         "FROM SalesOpportunities " +
                         "WHERE salesOppGUID = @salesOppGUID";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@salesOppGUID", salesOppGUID));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        opportunityID = -1;
                    }
                    else
                    {
                        opportunityID = Convert.ToInt64(scalar);
                    }
                }
            }
            return opportunityID;
        }

        /// <summary>
        /// Finds an soid by opportunity GUID under one cid, or -1.
        /// </summary>
        private long GetOpportunityKey(string salesOppGUID, long cid)
        {
            long opportunityID = -1;

            string sql = "SELECT soid " +
                         "FROM SalesOpportunities " +
                         "WHERE salesOppGUID = @salesOppGUID AND cid = @cid";

            object scalar = null;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@salesOppGUID", salesOppGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@cid", cid));
                    scalar = cmd.ExecuteScalar();
                    if (scalar == null)
                    {
                        opportunityID = -1;
                    }
                    else
                    {
                        opportunityID = Convert.ToInt64(scalar);
                    }
                }
            }
            return opportunityID;
        }

        #endregion // #region Keys

        #region Column

        /// <summary>
        /// The primary-key add and remove methods in this region do nothing for the SQLite store.
        /// </summary>
        public override void RemovePrimaryKeyForContactsTable()
        {
        }

        public override void RemovePrimaryKeyForActivitiesTable()
        {
        }

        public override void RemovePrimaryKeyForNHistoriesTable()
        {
        }

        public override void RemovePrimaryKeyForOpportunitiesTable()
        {
        }

        public override void RemovePrimaryKeyForOpportunityProductsTable()
        {
        }

        public override void AddPrimaryKeyForContactsTable()
        {
        }

        public override void AddPrimaryKeyForActivitiesTable()
        {
        }

        public override void AddPrimaryKeyForNHistoriesTable()
        {
        }

        public override void AddPrimaryKeyForOpportunitiesTable()
        {
        }

        public override void AddPrimaryKeyForOpportunityProductsTable()
        {
        }


        /// <summary>
        /// Records a note history for the send-all batch. A GUID already present keeps its first
        /// contact, so a GUID listed under several contacts is stored once.
        /// </summary>
        public override void AddNHToHashtable(string nHId, string contactID)
        {
            if (!htNH.ContainsKey(nHId))
            {
                htNH.Add(nHId, contactID);
            }
        }

        /// <summary>
        /// Records an opportunity for the send-all batch; the first contact recorded for a GUID
        /// wins.
        /// </summary>
        public override void AddOpportunitiesToHashtable(string oppId, string contactID)
        {
            if (!htOpportunities.ContainsKey(oppId))
            {
                htOpportunities.Add(oppId, contactID);
            }
        }

        /// <summary>
        /// Records a product with both its opportunity id and its contact id, because the send-all
        /// product phase needs both to find the parent soid. The first occurrence of a product GUID
        /// wins.
        /// </summary>
        public override void AddOpportunityProductsToHashtable(string oppProductId, string oppID, string contactId)
        {
            if (!htOpportunityProducts.ContainsKey(oppProductId))
            {
                htOpportunityProducts.Add(oppProductId, new PELTERIATempOppProduct(contactId, oppID));
            }
        }

        /// <summary>
        /// Records a secondary contact for the send-all batch; the first contact recorded for a
        /// GUID wins.
        /// </summary>
        public override void AddSecondaryContactsToHashtable(string scId, string contactID)
        {
            if (!htSecondaryContacts.ContainsKey(scId))
            {
                htSecondaryContacts.Add(scId, contactID);
            }
        }


        /// <summary>
        /// Records an activity with its contact and cleared flag as a one-entry inner table.
        /// Example: activity A listed first under C1 as cleared and then under C2 stays as {A → {C1
        /// → true}}; the second call builds an inner table and discards it.
        /// </summary>
        public override void AddActivitiesToHashtable(string aId, string contactID, bool isCleared)
        {
            Hashtable cIDcleared = new Hashtable();
            cIDcleared.Add(contactID, isCleared);
            if (!htActivities.ContainsKey(aId))
            {
                htActivities.Add(aId, cIDcleared);
            }
        }

        #endregion  // #region Column

        #region SecondaryContactSync

        /// <summary>
        /// No-op for this store. The secondary-contact counter columns are read and written
        /// directly by the status methods.
        /// </summary>
        public override void InserSecondaryContactsColumnsIfNotExist()
        {
        }

        #endregion //#region SecondaryContactSync

        #region GetStatus

        /// <summary>
        /// Send-all work lists, keyed by child GUID with the owning contact (or contact and
        /// opportunity) as value. They live on the instance, are cleared at the start of each
        /// send-all run and are filled by the Add...ToHashtable methods. Hashtable keeps no order,
        /// so the order of inserts within each phase is not fixed.
        /// </summary>
        Hashtable htNH = new Hashtable();
        Hashtable htActivities = new Hashtable();
        Hashtable htOpportunities = new Hashtable();
        Hashtable htOpportunityProducts = new Hashtable();
        Hashtable htSecondaryContacts = new Hashtable();

        /// <summary>
        /// Records the outcome of one user's sync. The database and user must exist, else
        /// InvalidDBNameException or InvalidUserIDException. The stored counters are then added
        /// into status, the sums are written back, and NSync is incremented. status is modified in
        /// place, so afterwards the caller's object holds the running totals.
        /// </summary>
        public override void SetSyncStatus(UserSyncStatusInfo status, bool syncSecondaryContacts, string pelteriaUserName)
        {

            log.Debug("SetSyncStatus");

            // Verify that the DB and user exist
            if (IsDBExist(status.DatabaseName) == -1)
            {
                throw new InvalidDBNameException();
            }

            if (IsUserGUIDExist(status.UserGUID, status.DatabaseName, pelteriaUserName) == -1)
            {
                throw new InvalidUserIDException();
            }

            // Must run before setUserSyncStatus. That UPDATE overwrites the counter columns with
            // status's values, so without this step each sync would replace the totals instead of
            // adding to them.
            setTotalSyncStatus(status);

            setUserSyncStatus(status, syncSecondaryContacts);
            incrementUserNSyncs(status.UserGUID, status.DatabaseName);

            log.Debug("/SetSyncStatus");
        }

        /// <summary>
        /// Adds the counters stored on the user's row to the matching fields of status. Example: a
        /// stored ContactSent of 5 and a status.ContactSent of 3 leave status.ContactSent at 8,
        /// which setUserSyncStatus then stores.
        /// </summary>
        private void setTotalSyncStatus(UserSyncStatusInfo status)
        {
            string sql = "";
            sql = "select ContactReceived,ContactSent,";
            sql += "ActivityReceived,ActivitySent,";
            sql += "NHReceived,NHSent,";
            sql += "OpportunityReceived,OpportunitySent from Users where (userGUID = @userGUID) AND (dbid = @dbid)";

            long dbID = GetDBKey(status.DatabaseName);

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", status.UserGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                    int contactRecieved = 0;
                    int contactSent = 0;
                    int activityRecieved = 0;
                    int activitySent = 0;
                    int nhRecieved = 0;
                    int nhSent = 0;
                    int oppRecieved = 0;
                    int oppSent = 0;

                    reader.Read();
                    contactRecieved = (reader.IsDBNull(0) ? 0 : reader.GetInt32(0));
                    contactSent = (reader.IsDBNull(0) ? 0 : reader.GetInt32(1));

                    activityRecieved = (reader.IsDBNull(0) ? 0 : reader.GetInt32(2));
                    activitySent = (reader.IsDBNull(0) ? 0 : reader.GetInt32(3));

                    nhRecieved = (reader.IsDBNull(0) ? 0 : reader.GetInt32(4));
                    nhSent = (reader.IsDBNull(0) ? 0 : reader.GetInt32(5));

                    oppRecieved = (reader.IsDBNull(0) ? 0 : reader.GetInt32(6));
                    oppSent = (reader.IsDBNull(0) ? 0 : reader.GetInt32(7));

                    reader.Close();

                    status.ContactSent += contactSent;
                    status.ContactReceived += contactRecieved;
                    status.ActivitySent += activitySent;
                    status.ActivityReceived += activityRecieved;
                    status.NHSent += nhSent;
                    status.NHReceived += nhRecieved;
                    status.OpportunitySent += oppSent;
                    status.OpportunityReceived += oppRecieved;
                }
            }

        }

        /// <summary>
        /// Produces the text report for all databases. For each database it gathers the sync count,
        /// users syncing, summed counters and users not yet synced, and appends them as one block;
        /// the grand total of syncs is put first. With no database rows, the localized 'no
        /// database' message is returned instead.
        /// </summary>
        public override string GetSyncStatus(bool syncSecondaryContacts)
        {
            log.Debug("GetSyncStatus");

            string status = "";
            long noSyncs = 0;
            UserSyncStatusInfo userStatusInfo;
            int nUsersSyncing = 0;
            long nSync;
            int nUsersNotSynced = 0;

            if (!IsAnyDatabaseExist())
            {
                status = ResourceMgr.getResourceString("status.alerts.NoDatabaseExist");
                return status;
            }

            string[] dbNames = GetDBNames();
            for (int i = 0; i < dbNames.Length; i++)
            {
                // Each helper resolves the database key again and opens its own connection, so
                // every database costs several queries.
                nUsersSyncing = getDBNUsersSyncing(dbNames[i]);
                nSync = getDBNSyncs(dbNames[i]);
                noSyncs += nSync;
                userStatusInfo = getDBUsersSyncStatus(dbNames[i], syncSecondaryContacts);
                nUsersNotSynced = getNUsersNotSynced(dbNames[i]);
                status += makeStatusString(dbNames[i], nSync, nUsersSyncing, nUsersNotSynced,
                                            userStatusInfo, syncSecondaryContacts);
            }

            // The total line goes in front of the per-database blocks. Two databases with 3 and 4
            // syncs give a total of 7.
            status = string.Format("\r\n" + ResourceMgr.getResourceString("status.alerts.totalNoSyncs"), noSyncs) + "\r\n" + status;

            log.Debug("/GetSyncStatus");
            return status;
        }

        /// <summary>
        /// Resets the counters of every user in every database listed by GetDBNames by delegating
        /// to ResetDBSyncStatus for each name.
        /// </summary>
        public override void ResetSyncStatus(bool syncSecondaryContacts)
        {
            log.Debug("ResetSyncStatus");

            UserSyncStatusInfo status = new UserSyncStatusInfo();

            string[] dbNames = GetDBNames();
            for (int i = 0; i < dbNames.Length; i++)
            {
                ResetDBSyncStatus(dbNames[i], syncSecondaryContacts);
            }
            log.Debug("/ResetSyncStatus");
        }

        /// <summary>
        /// For each user of the database, writes the counter fields of one shared
        /// UserSyncStatusInfo, changing only its UserGUID and DatabaseName between users, then sets
        /// NSync to 0. Secondary-contact counters are written only when syncSecondaryContacts is
        /// true.
        /// </summary>
        public override void ResetDBSyncStatus(string dbName, bool syncSecondaryContacts)
        {
            log.Debug("ResetDBSyncStatus");

            // Verify that the DB exists
            if (IsDBExist(dbName) == -1)
            {
                throw new InvalidUserIDException();
            }

            UserSyncStatusInfo status = new UserSyncStatusInfo();

            string[] userGUIDs = getDBUserGUIDs(dbName);
            for (int i = 0; i < userGUIDs.Length; i++)
            {
                status.UserGUID = userGUIDs[i];
                status.DatabaseName = dbName;
                setUserSyncStatus(status, syncSecondaryContacts);
                resetUserNSync(status.UserGUID, status.DatabaseName);

            }
            log.Debug("/ResetDBSyncStatus");
        }

        /// <summary>
        /// True when the Databases table has at least one row with a non-null dbname, since
        /// COUNT(dbname) skips nulls.
        /// </summary>
        private bool IsAnyDatabaseExist()
        {
            // Verify that the DB exists
            log.Debug("IsDatabasesExist");

            string sql = "SELECT COUNT(dbname) FROM Databases";
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns every dbname in the table, in the order SQLite returns them; an empty table
        /// gives an empty array.
        /// </summary>
        public override string[] GetDBNames()
        {
            log.Debug("\tGetDBNames");

            ArrayList dbNames = new ArrayList();

            string sql = "SELECT dbname FROM Databases";

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                    int i = 0;
                    while (reader.Read())
                    {
                        dbNames.Add(reader.GetString(0));
                        i++;
                    }
                    reader.Close();

                    string[] dbNamesOut = new string[dbNames.Count];
                    dbNamesOut = (string[])dbNames.ToArray(typeof(string));
                    log.Debug("\t/GetDBNames");
                    return dbNamesOut;
                }
            }
        }

        /// <summary>
        /// Lists the user GUIDs of one database. An unknown name resolves to -1, and that key is
        /// bound as it is.
        /// </summary>
        private string[] getDBUserGUIDs(string dbName)
        {
            long dbID;

            ArrayList uGUIDs = new ArrayList();

            log.Debug("GetDBUserGUIDs");
            string sql = "SELECT userGUID FROM Users WHERE dbid = @dbid";
            dbID = GetDBKey(dbName);

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                    int i = 0;
                    while (reader.Read())
                    {
                        uGUIDs.Add(reader.GetString(0));
                        i++;
                    }
                    reader.Close();

                    string[] uGUIDsOut = new string[uGUIDs.Count];
                    uGUIDsOut = (string[])uGUIDs.ToArray(typeof(string));
                    log.Debug("/GetDBUserGUIDs");
                    return uGUIDsOut;
                }
            }
        }

        /// <summary>
        /// Writes status's counters onto the user's row, selected by userGUID and dbid. When
        /// syncSecondaryContacts is true, the statement also sets the two secondary-contact columns
        /// and binds their two extra parameters; otherwise those columns keep their stored values.
        /// </summary>
        private void setUserSyncStatus(UserSyncStatusInfo status, bool syncSecondaryContacts)
        {
            log.Info("SetUserSyncStatus");

            string sql = "update Users set ";
            if (syncSecondaryContacts)
            {
                sql += "ContactReceived = @nContactReceived,";
                sql += "ContactSent = @nContactSent,";
                sql += "ActivityReceived = @nActivityReceived,";
                sql += "ActivitySent = @nActivitySent,";
                sql += "NHReceived = @nNHReceived,";
                sql += "NHSent = @nNHSent,";
                sql += "OpportunityReceived = @nOpportunityReceived,";
                sql += "OpportunitySent = @nOpportunitySent,";
                sql += "SecondaryContactReceived = @nSecondaryContactsReceived,";
                sql += "SecondaryContactSent = @nSecondaryContactsSent";
                sql += "\twhere (userGUID = @userGUID) AND (dbid = @dbid)";
            }
            else
            {
                sql += "ContactReceived = @nContactReceived,";
                sql += "ContactSent = @nContactSent,";
                sql += "ActivityReceived = @nActivityReceived,";
                sql += "ActivitySent = @nActivitySent,";
                sql += "NHReceived = @nNHReceived,";
                sql += "NHSent = @nNHSent,";
                sql += "OpportunityReceived = @nOpportunityReceived,";
                sql += "OpportunitySent = @nOpportunitySent";
                sql += "\twhere (userGUID = @userGUID) AND (dbid = @dbid)";
            }

            long dbID = GetDBKey(status.DatabaseName);

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", status.UserGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    cmd.Parameters.Add(new SQLiteParameter("@nContactReceived", status.ContactReceived));
                    cmd.Parameters.Add(new SQLiteParameter("@nContactSent", status.ContactSent));
                    cmd.Parameters.Add(new SQLiteParameter("@nActivityReceived", status.ActivityReceived));
                    cmd.Parameters.Add(new SQLiteParameter("@nActivitySent", status.ActivitySent));
                    cmd.Parameters.Add(new SQLiteParameter("@nNHReceived", status.NHReceived));
                    cmd.Parameters.Add(new SQLiteParameter("@nNHSent", status.NHSent));
                    cmd.Parameters.Add(new SQLiteParameter("@nOpportunityReceived", status.OpportunityReceived));
                    cmd.Parameters.Add(new SQLiteParameter("@nOpportunitySent", status.OpportunitySent));
                    if (syncSecondaryContacts)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@nSecondaryContactsReceived", status.SecondaryContactsReceived));
                        cmd.Parameters.Add(new SQLiteParameter("@nSecondaryContactsSent", status.SecondaryContactsSent));
                    }
                    cmd.ExecuteNonQuery();
                }
            }
            log.Info("/SetUserSyncStatus");
        }

        /// <summary>
        /// Reads NSync and writes it back plus one, as two separate statements on separate
        /// connections. Example: NSync 4 becomes 5; a missing row or a NULL value reads as 0 and is
        /// written as 1.
        /// </summary>
        private void incrementUserNSyncs(string userGUID, string dbName)
        {
            long dbID;

            string sql = "UPDATE Users SET ";

            sql += "NSync = @nSync";
            sql += "\tWHERE (userGUID = @userGUID) AND (dbid = @dbid)";

            dbID = GetDBKey(dbName);

            int nSyncs = getUserNSyncs(userGUID, dbName);

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    cmd.Parameters.Add(new SQLiteParameter("@nSync", nSyncs + 1));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Sets NSync to 0 for one user in one database, which moves the user from the 'syncing'
        /// count to the 'not synced' count in the report.
        /// </summary>
        private void resetUserNSync(string userGUID, string dbName)
        {
            log.Debug("ResetUserNoSync");

            long dbID;

            string sql = "UPDATE Users SET ";

            sql += "NSync = 0";
            sql += "\tWHERE (userGUID = @userGUID) AND (dbid = @dbid)";

            dbID = GetDBKey(dbName);

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    cmd.ExecuteNonQuery();
                }
            }
            log.Debug("/ResetUserNoSync");
        }

        /// <summary>
        /// Returns the user's NSync. A NULL column arrives as DBNull and is mapped to 0. When no
        /// row matches, ExecuteScalar returns null, which passes the DBNull test, and
        /// Convert.ToInt32 also turns it into 0.
        /// </summary>
        private int getUserNSyncs(string userGUID, string dbName)
        {
            log.Debug("GetUserNoSyncs");

            long dbID;

            string sql = "SELECT NSync FROM Users WHERE (userGUID = @userGUID) AND (dbid = @dbid)";
            dbID = GetDBKey(dbName);
            object scalar;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@userGUID", userGUID));
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    scalar = cmd.ExecuteScalar();
                    if (scalar != System.DBNull.Value)
                    {
                        return Convert.ToInt32(scalar);
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Sums NSync over the database's users. SUM over no rows, or over only NULLs, returns
        /// NULL, which arrives as DBNull and is reported as 0.
        /// </summary>
        private long getDBNSyncs(string dbName)
        {
            log.Debug("\tGetDBNoSyncs");

            long dbID;

            string sql = "SELECT SUM(NSync) FROM Users WHERE dbid = @dbid";
            dbID = GetDBKey(dbName);
            object scalar;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    scalar = cmd.ExecuteScalar();
                    log.Debug("\t/GetDBNoSyncs");
                    if (scalar != System.DBNull.Value)
                    {
                        return Convert.ToInt64(scalar);
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Counts the users of the database with at least one recorded sync.
        /// </summary>
        private int getDBNUsersSyncing(string dbName)
        {
            log.Debug("\tGetDBNoUsersSyncing");

            long dbID;

            // A row whose NSync is NULL satisfies neither NSync>0 here nor NSync=0 in
            // getNUsersNotSynced, so it is counted in neither figure.
            string sql = "SELECT COUNT(userGUID) FROM Users WHERE dbid = @dbid AND NSync>0";
            dbID = GetDBKey(dbName);

            object scalar;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    scalar = cmd.ExecuteScalar();
                    if (scalar != System.DBNull.Value)
                    {
                        return Convert.ToInt32(scalar);
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Totals the counter columns over all users of one database into a new UserSyncStatusInfo.
        /// The ten-column query is used only when syncSecondaryContacts is true, and columns 8 and
        /// 9 are read only then, so the two branches must stay in step.
        /// </summary>
        private UserSyncStatusInfo getDBUsersSyncStatus(string dbName, bool syncSecondaryContacts)
        {
            log.Debug("\tUserSyncStatusInfo");

            long dbID;

            string sql;
            if (syncSecondaryContacts)
            {
                sql = "select ContactReceived,ContactSent,";
                sql += "ActivityReceived,ActivitySent,";
                sql += "NHReceived,NHSent,";
                sql += "OpportunityReceived,OpportunitySent,";
                sql += "SecondaryContactReceived,SecondaryContactSent from Users where dbid = @dbid";
            }
            else
            {
                sql = "select ContactReceived,ContactSent,";
                sql += "ActivityReceived,ActivitySent,";
                sql += "NHReceived,NHSent,";
                sql += "OpportunityReceived,OpportunitySent from Users where dbid = @dbid";
            }


            dbID = GetDBKey(dbName);
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                    UserSyncStatusInfo totalDBstatus = new UserSyncStatusInfo();

                    int i = 0;
                    // Each row's values are added to the totals, so three users with ContactSent
                    // 2, 0 and 5 give 7.
                    while (reader.Read())
                    {
                        totalDBstatus.ContactReceived += reader.GetInt32(0);
                        totalDBstatus.ContactSent += reader.GetInt32(1);

                        totalDBstatus.ActivityReceived += reader.GetInt32(2);
                        totalDBstatus.ActivitySent += reader.GetInt32(3);

                        totalDBstatus.NHReceived += reader.GetInt32(4);
                        totalDBstatus.NHSent += reader.GetInt32(5);

                        totalDBstatus.OpportunityReceived += reader.GetInt32(6);
                        totalDBstatus.OpportunitySent += reader.GetInt32(7);

                        if (syncSecondaryContacts)
                        {
                            totalDBstatus.SecondaryContactsReceived += reader.GetInt32(8);
                            totalDBstatus.SecondaryContactsSent += reader.GetInt32(9);
                        }
                        i++;
                    }
                    reader.Close();
                    log.Debug("\t/UserSyncStatusInfo");
                    return totalDBstatus;
                }
            }
        }

        /// <summary>
        /// Counts the users whose NSync is 0, that is, users registered but not synced since the
        /// last reset.
        /// </summary>
        private int getNUsersNotSynced(string dbName)
        {
            log.Debug("\tgetUsersNotSynced");

            long dbID;

            string sql = "SELECT COUNT(userGUID) FROM Users WHERE dbid = @dbid AND NSync=0";
            dbID = GetDBKey(dbName);

            object scalar;

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    scalar = cmd.ExecuteScalar();
                    if (scalar != System.DBNull.Value)
                    {
                        return Convert.ToInt32(scalar);
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the GUIDs of those same users, using the NSync=0 condition of getNUsersNotSynced.
        /// </summary>
        public override string[] getUserGUIDsNotSynced(string dbName)
        {
            log.Debug("getUserGUIDsNotSynced");

            ArrayList oUserGUIDs = new ArrayList();

            long dbID;

            string sql = "SELECT userGUID FROM Users WHERE dbid = @dbid AND NSync=0";
            dbID = GetDBKey(dbName);

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@dbid", dbID));
                    SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                    int i = 0;
                    while (reader.Read())
                    {
                        oUserGUIDs.Add(reader.GetString(0));
                        i++;
                    }
                    reader.Close();

                    string[] userGUIDs = new string[oUserGUIDs.Count];
                    return (string[])oUserGUIDs.ToArray(typeof(string));
                }
            }
        }

        /// <summary>
        /// Formats one database block of the status report. Each localized resource string is a
        /// format string whose {0} receives the value. Every line is preceded by CRLF and the last
        /// line is also followed by one, so consecutive blocks start on new lines.
        /// </summary>
        private string makeStatusString(string dbName, long nSync, int nUsers, int nUserNotSynced,
                                        UserSyncStatusInfo usersStatus, bool syncSecondaryContacts)
        {
            log.Debug("\tMakeStatusString");

            // This local builder hides the class field of the same name; the field is left
            // untouched.
            StringBuilder builder = new StringBuilder();

            builder.Append(ResourceMgr.getResourceString("status.alerts.databaseLevelSyncs"));
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.databaseName"), dbName);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.nSyncs"), nSync);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.nUserSyncing"), nUsers);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.contactReceived"), usersStatus.ContactReceived);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.contactSent"), usersStatus.ContactSent);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.activityReceived"), usersStatus.ActivityReceived);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.activitySent"), usersStatus.ActivitySent);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.nhReceived"), usersStatus.NHReceived);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.nhSent"), usersStatus.NHSent);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.oppReceived"), usersStatus.OpportunityReceived);
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.oppSent"), usersStatus.OpportunitySent);
            if (syncSecondaryContacts)
            {
                builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.secondaryContactReceived"), usersStatus.SecondaryContactsReceived);
                builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.secondaryContactSent"), usersStatus.SecondaryContactsSent);
            }
            builder.AppendFormat("\r\n" + ResourceMgr.getResourceString("status.alerts.nUserNotSynced") + "\r\n", nUserNotSynced);

            log.Debug("\t/MakeStatusString");
            return builder.ToString();
        }

        #endregion // #region GetStatus
    }
}
