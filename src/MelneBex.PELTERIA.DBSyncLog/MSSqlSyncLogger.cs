/*
 * Records in a SQL Server database which databases, users, contacts, activities, activity
 * exception dates and note histories have been synchronized, and keeps per-user sync counters. The
 * rows form a chain: Databases, then Users, then Contacts, then Activities and their Exceptions,
 * with NHistories also hanging off Contacts. Most statements therefore join up that chain and
 * match on each level's GUID or name. Connect must run before any other data method, because it
 * creates the one connection and the single SqlCommand that nearly every method reuses by clearing
 * its parameters and replacing its text. Lookups return -1 when nothing matches, and inserts throw
 * when the parent row they need cannot be found.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using MelneBex.Logging;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using Resources = MelneBex.PELTERIA.Shared.Resources;

namespace MelneBex.PELTERIA.DBSyncLog
{
    /// <summary>
    /// Sync logger that keeps its records in a SQL Server database.
    /// </summary>
    public class MSSqlSyncLogger : SyncLogger
    {
        /// <summary>
        /// Static logger shared by every instance; each statement and batch writes debug lines
        /// here, and the sync-counter update writes info lines.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("DBSyncLog");

        /// <summary>
        /// The one connection every statement runs on. It is created and opened in Connect and
        /// closed in Disconnect or Dispose; until Connect runs it is null.
        /// </summary>
        private SqlConnection sqlConnection;
        /// <summary>
        /// Shared command bound to sqlConnection. Each method clears Parameters and sets
        /// CommandText before running it, so a helper such as IsDBExist or GetDBKey called in the
        /// middle of building a statement would wipe it. Callers therefore do their lookups first
        /// and build their own statement afterwards.
        /// </summary>
        private System.Data.SqlClient.SqlCommand myCommand;


        #region MsSqlSyncLogger Methods
        /// <summary>
        /// Constructor.
        /// </summary>
        public MSSqlSyncLogger()
        {
        }

        /// <summary>
        /// Opens the connection to the database
        /// </summary>
        public override void Connect()
        {
            // ConnectionString is rebuilt from the registry on each read, so the instance name in
            // effect at the moment of connecting is the one used.
            sqlConnection = new System.Data.SqlClient.SqlConnection(ConnectionString);

            // Opening here means an unreachable server or a bad instance name fails at Connect
            // rather than at the first statement.
            sqlConnection.Open();
            // Starts with empty text; every method sets CommandText itself before executing, so no
            // statement is ever run from here.
            myCommand = new System.Data.SqlClient.SqlCommand("", sqlConnection);

            log.Debug("Connected to :" + sqlConnection.ConnectionString);
        }

        /// <summary>
        /// Closes the connection to the database.
        /// </summary>
        public override void Disconnect()
        {
            // sqlConnection is only assigned in Connect, so calling this first fails on a null
            // reference. myCommand keeps pointing at the closed connection; a later Connect
            // replaces both objects.
            log.Debug("Disconnecting from :" + sqlConnection.ConnectionString);
            sqlConnection.Close();
        }

        /// <summary>
        /// No transaction is opened or committed here. Each statement below is sent on its own, so
        /// a batch insert that fails partway leaves the rows it already inserted in place.
        /// </summary>
        public override void StartTransaction()
        {

        }

        public override void EndTransaction()
        {
        }
        /// <summary>
        /// This logger makes no schema changes: the primary-key and secondary-column methods below
        /// return without touching the database.
        /// </summary>
        public override void RemovePrimaryKeyForContactsTable()
        {
        }
        public override void InserSecondaryContactsColumnsIfNotExist()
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
        /// The hashtable methods keep nothing in this logger; each call returns at once without
        /// storing the ids it is given.
        /// </summary>
        public override void AddActivitiesToHashtable(
            string aId,
            string contactID,
            bool isCleared)
        {
        }

        public override void AddNHToHashtable(string nHId, string contactID)
        {
        }
        public override void AddSecondaryContactsToHashtable(string scId, string contactID)
        {
        }

        public override void AddOpportunitiesToHashtable(string oppId, string contactID)
        {
        }

        public override void AddOpportunityProductsToHashtable(string oppId, string oppId1, string contactID)
        {
        }

        /// <summary>
        /// Adds one Databases row. The new key is not read back; callers that need it call GetDBKey
        /// afterwards. Nothing here checks for an existing row with the same name, so what a
        /// duplicate does depends on the table's constraints.
        /// </summary>
        public override void InsertDatabase(string dbName)
        {
            log.Debug("Inserting database: " + dbName);

            string insertStatement = "insert into Databases (dbName) values (@dbName)";

            // Clearing first drops parameters left on the shared command by whichever statement
            // ran before.
            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            // Declared size 100: SqlClient sends at most that many characters of a longer name.
            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar, 100));
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.ExecuteNonQuery();

        }

        /// <summary>
        /// Declares the parameter once and only swaps its value for each name, so each name costs
        /// one round trip. With three names where the second insert fails, the first row stays, the
        /// exception propagates and the third is never tried. An empty array inserts nothing and
        /// writes only the two log lines.
        /// </summary>
        public override void InsertDatabases(string[] dbNames)
        {
            log.Debug("Inserting databases");

            string insertStatement = "insert into Databases (dbName) values (@dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar, 100));

            for (int i = 0; i < dbNames.Length; i++)
            {
                log.Debug("\tInserting database: " + dbNames[i]);
                myCommand.Parameters["@dbName"].Value = dbNames[i];
                myCommand.ExecuteNonQuery();
            }

            log.Debug("/Inserting databases");
        }

        /// <summary>
        /// Has no effect in this logger; no trigger or generator is created.
        /// </summary>
        public override void InsertTriggerAndGeneratorForSecondaryContacts(string dbName)
        {
        }

        /// <summary>
        /// The existence check runs before GetDBKey because GetDBKey reads without checking for a
        /// row and would throw on an unknown name. Both use myCommand, so both finish before the
        /// insert is built on it. The new Users row carries only dbid and the GUID; the sync
        /// counters are set later by SetSyncStatus.
        /// </summary>
        public override void InsertUserGUID(
            string userGUID,
            string dbName,
            string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting userGUID:{0} in database:{1}",
                userGUID, dbName));
            long id;
            string insertStatement = "insert into Users (dbid,userGUID) values (@dbid, @userGUID)";

            if (IsDBExist(dbName) == -1)
            {
                // the database does not exist
                throw new InvalidDBNameException();
            }
            // Safe to read directly here because the check above proved a row with this name
            // exists.
            id = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = id;

            // No size is given, so SqlClient sizes the VarChar from each value it sends.
            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;


            myCommand.ExecuteNonQuery();

        }

        /// <summary>
        /// Batch form of InsertUserGUID: the database key is resolved once and every GUID in the
        /// array is inserted under that same dbid, one statement per GUID. If the database name is
        /// unknown it throws before inserting anything; an empty array inserts nothing.
        /// </summary>
        public override void InsertUserGUIDs(
            string[] userGUIDs,
            string dbName,
            string pelteriaUserName)
        {
            log.Debug("Inserting userGUIDs in " + dbName);
            long id;
            string insertStatement = "insert into Users (dbid,userGUID) values (@dbid, @userGUID)";

            if (IsDBExist(dbName) == -1)
            {
                // the database does not exist
                throw new InvalidDBNameException();
            }
            id = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = id;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            // @dbid keeps its value across iterations; only @userGUID changes per row.
            for (int i = 0; i < userGUIDs.Length; i++)
            {
                log.Debug(string.Format("\tInserting userGUID:{0}",
                    userGUIDs[i]));

                myCommand.Parameters["@userGUID"].Value = userGUIDs[i];
                myCommand.ExecuteNonQuery();
            }

            log.Debug("/Inserting userGUIDs");
        }

        /// <summary>
        /// The contact, activity, note-history, opportunity and secondary-contact overloads with
        /// empty bodies store nothing in this logger; only the overloads with a body below write
        /// rows.
        /// </summary>
        public override void InsertContactGUID(
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        { }

        public override void InsertContactGUIDForSendAllData(
            PELTERIAContact[] contacts,
            string userGUID,
            string dbName,
            string pelteriaUserName,
            bool isLast)
        { }

        public override void InsertActivityGUIDForSendAllActivities(
            PELTERIAContact[] contacts,
            string userGUID,
            string dbName,
            string pelteriaUserName,
            bool islast)
        { }

        /// <summary>
        /// Inserts one Contacts row under the uid that IsUserGUIDExist finds for this user GUID
        /// within this database name. The same user GUID under another database resolves to a
        /// different uid, so the database name must match the one used in InsertUserGUID.
        /// </summary>
        public override void InsertContactGUIDForSendAllData(
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName,
            bool isLast)
        {
            log.Debug("Inserting contact GUID:" + contactGUID);
            long id;

            string insertStatement = "insert into Contacts (uid,contactGUID) values (@uid, @contactGUID)";

            // This lookup reuses myCommand, so it must complete before the insert statement is set
            // on it below.
            id = IsUserGUIDExist(userGUID, dbName, pelteriaUserName);

            if (id == -1)
            {
                // the user does not exist
                throw new InvalidUserIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@uid", SqlDbType.BigInt));
            myCommand.Parameters["@uid"].Value = id;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.ExecuteNonQuery();

        }

        public override void InsertContactGUIDs(
        string[] contactGUIDs,
        string userGUID,
        string dbName,
        string pelteriaUserName)
        {

            log.Debug(string.Format("Inserting {0} contactGUIDs", contactGUIDs.Length));

            long id;

            string insertStatement = "insert into Contacts (uid,contactGUID) values (@uid, @contactGUID)";

            id = IsUserGUIDExist(userGUID, dbName, pelteriaUserName);

            if (id == -1)
            {
                // the user does not exist
                throw new InvalidUserIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@uid", SqlDbType.BigInt));
            myCommand.Parameters["@uid"].Value = id;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            for (int i = 0; i < contactGUIDs.Length; i++)
            {
                myCommand.Parameters["@contactGUID"].Value = contactGUIDs[i];
                myCommand.ExecuteNonQuery();
            }
            log.Debug(string.Format("/Inserting {0} contactGUIDs", contactGUIDs.Length));
        }

        public override void InsertActivityGUID(
            string activityGUID,
            bool isCleared,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        { }

        /// <summary>
        /// Resolves the contact's cid through the full chain of contact GUID, user GUID and
        /// database name, then inserts the activity with its cleared flag stored as a bit. A
        /// contact that does not exist under that exact user and database throws
        /// InvalidContactIDException.
        /// </summary>
        public override void InsertActivityGUIDForSendAllData(
            string activityGUID,
            bool isCleared,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName,
            bool islast)
        {
            log.Debug("Inserting activityGUID");
            long id;

            string insertStatement = "insert into Activities (cid,activityGUID, isCleared) values (@cid, @activityGUID, @isCleared)";

            // Runs on myCommand before the insert is built, since the lookup clears and replaces
            // the command's parameters.
            id = IsContactGUIDExist(
               contactGUID,
               userGUID,
               dbName,
               pelteriaUserName);

            if (id == -1)
            {
                // the contact does not exist
                throw new InvalidContactIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@cid", SqlDbType.BigInt));
            myCommand.Parameters["@cid"].Value = id;

            myCommand.Parameters.Add(new SqlParameter("@activityGUID", SqlDbType.VarChar));
            myCommand.Parameters["@activityGUID"].Value = activityGUID;

            myCommand.Parameters.Add(new SqlParameter("@isCleared", SqlDbType.Bit));
            myCommand.Parameters["@isCleared"].Value = isCleared;

            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts several activities under one contact; activityGUIDs and isCleared are read as
        /// parallel arrays, entry i of each describing the same activity.
        /// </summary>
        public override void InsertActivityGUIDs(
            string[] activityGUIDs,
            bool[] isCleared,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        {

            log.Debug(string.Format("Inserting {0} activityGUIDs",
                activityGUIDs.Length));

            long id;

            // Because this command is separate from myCommand, the lookup below, which clears and
            // rewrites myCommand, leaves the @cid parameter already added here intact. Both
            // commands share sqlConnection, and the lookup closes its reader before this command
            // runs.
            SqlCommand command = new SqlCommand(
                "insert into Activities (cid,activityGUID, isCleared) values (@cid, @activityGUID, @isCleared)"
                , sqlConnection);

            command.Parameters.Add(new SqlParameter("@cid", SqlDbType.BigInt));

            id = IsContactGUIDExist(
                contactGUID,
                userGUID,
                dbName,
                pelteriaUserName);

            if (id == -1)
            {
                // the contact does not exist
                throw new InvalidContactIDException();
            }

            command.Parameters["@cid"].Value = id;
            command.Parameters.Add(new SqlParameter("@activityGUID", SqlDbType.VarChar));
            command.Parameters.Add(new SqlParameter("@isCleared", SqlDbType.Bit));

            // isCleared must have at least as many entries as activityGUIDs; a shorter array
            // throws IndexOutOfRangeException after the earlier rows are already inserted.
            // Example: two GUIDs with one flag inserts the first activity, then throws.
            for (int i = 0; i < activityGUIDs.Length; i++)
            {
                command.Parameters["@activityGUID"].Value = activityGUIDs[i];
                command.Parameters["@isCleared"].Value = isCleared[i];
                command.ExecuteNonQuery();
            }
            log.Debug(string.Format("/Inserting {0} activityGUIDs",
                activityGUIDs.Length));
        }


        public override void InsertNHistoryGUID(
            string nHistoryGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        { }

        /// <summary>
        /// Inserts one NHistories row under the contact's cid, found through the contact, user and
        /// database chain; an unmatched contact throws InvalidContactIDException before anything is
        /// written.
        /// </summary>
        public override void InsertNHistoryGUIDForSendAllData(
            string nHistoryGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName,
            bool islast)
        {
            log.Debug("Inserting noteHistoryGUID");
            long id;

            string insertStatement = "insert into NHistories (cid,nhistoryGUID) values (@cid, @nHistoryGUID)";

            id = IsContactGUIDExist(
                    contactGUID,
                    userGUID,
                     dbName,
                    pelteriaUserName);

            if (id == -1)
            {
                // the contact does not exist
                throw new InvalidContactIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@cid", SqlDbType.BigInt));
            myCommand.Parameters["@cid"].Value = id;

            myCommand.Parameters.Add(new SqlParameter("@nHistoryGUID", SqlDbType.VarChar));
            myCommand.Parameters["@nHistoryGUID"].Value = nHistoryGUID;

            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Batch form: the cid is looked up once and each note-history GUID is inserted under it,
        /// one statement per GUID, in array order.
        /// </summary>
        public override void InsertNHistoryGUIDs(
            string[] nHistoryGUIDs,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        {

            log.Debug(string.Format("Inserting {0} noteHistoryGUIDs",
                nHistoryGUIDs.Length));

            long id;

            string insertStatement = "insert into NHistories (cid,nhistoryGUID) values (@cid, @nHistoryGUID)";

            id = IsContactGUIDExist(
                contactGUID,
                userGUID,
                dbName,
                pelteriaUserName);

            if (id == -1)
            {
                // the contact does not exist
                throw new InvalidContactIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@cid", SqlDbType.BigInt));
            myCommand.Parameters["@cid"].Value = id;

            myCommand.Parameters.Add(new SqlParameter("@nHistoryGUID", SqlDbType.VarChar));
            for (int i = 0; i < nHistoryGUIDs.Length; i++)
            {
                myCommand.Parameters["@nHistoryGUID"].Value = nHistoryGUIDs[i];
                myCommand.ExecuteNonQuery();
            }
            log.Debug(string.Format("/Inserting {0} noteHistoryGUIDs",
                nHistoryGUIDs.Length));
        }


        public override void InsertOpportunityGUID(
            string oppGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        { }

        public override void InsertOpportunityProductGUID(
            string oppProductId,
            string oppGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        { }

        public override void InsertOpportunityGUIDForSendAllData(
            string oppGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName,
            bool islast)
        { }

        public override void InsertOpportunityProductGUIDForSendAllData(
            string oppProductGUID,
            string oppGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName,
            bool islast,
            string cid)
        { }

        public override void InsertSecondaryContactsGUIDForSendAllData(
            string scGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName,
            bool islast)
        { }

        public override void InsertOpportunityGUIDs(
               string[] oppGUIDs,
               string contactGUID,
               string userGUID,
               string dbName,
               string pelteriaUserName)
        { }

        /// <summary>
        /// Adds one exception date to an activity. The activity is found through the overload that
        /// also reads its stored isCleared flag into the local variable; only the returned aid is
        /// used by the insert.
        /// </summary>
        public override void InsertException(
            DateTime exceptionDate,
            string activityGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        {
            log.Debug(string.Format("Inserting activity exception:{0} - date:{1}",
                activityGUID, exceptionDate));

            bool isCleared = false;
            long id;

            string insertStatement = "insert into Exceptions ( aid, exceptionDate ) values (@aid, @exceptionDate)";

            // Must run before the insert is set up, because the lookup itself runs on myCommand.
            id = IsActivityGUIDExist(activityGUID,
                contactGUID, userGUID, dbName, ref isCleared,
                pelteriaUserName);

            if (id == -1)
            {
                // the activity does not exist
                throw new InvalidActivityIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@aid", SqlDbType.BigInt));
            myCommand.Parameters["@aid"].Value = id;

            myCommand.Parameters.Add(new SqlParameter("@exceptionDate", SqlDbType.DateTime));
            myCommand.Parameters["@exceptionDate"].Value = exceptionDate;

            myCommand.ExecuteNonQuery();
        }

        public override void InsertExceptions(
            ArrayList exceptionDates,
            string activityGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        {

            log.Debug(string.Format("Inserting {0} activity exceptions",
                exceptionDates.Count));

            bool isCleared = false;
            long id;

            string insertStatement = "insert into Exceptions ( aid, exceptionDate ) values (@aid, @exceptionDate)";

            id = IsActivityGUIDExist(activityGUID,
                contactGUID, userGUID, dbName, ref isCleared,
                pelteriaUserName);

            if (id == -1)
            {
                // the activity does not exist
                throw new InvalidActivityIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = insertStatement;
            myCommand.Parameters.Add(new SqlParameter("@aid", SqlDbType.BigInt));
            myCommand.Parameters["@aid"].Value = id;

            myCommand.Parameters.Add(new SqlParameter("@exceptionDate", SqlDbType.DateTime));

            for (int i = 0; i < exceptionDates.Count; i++)
            {

                // Elements are taken as stored in the ArrayList; no conversion is done before
                // sending.
                myCommand.Parameters["@exceptionDate"].Value = exceptionDates[i];
                myCommand.ExecuteNonQuery();
            }

            log.Debug(string.Format("/Inserting {0} activity exceptions",
                exceptionDates.Count));
        }

        public override void InsertSecondaryContactGUID(
            string secondaryContactGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        { }

        public override void InsertSecondaryContactGUIDs(
               string[] secondaryContactGUIDs,
               string contactGUID,
               string userGUID,
               string dbName,
               string pelteriaUserName)
        { }





        /// <summary>
        /// Removes the exceptions of an activity.
        /// </summary>
        /// <param name="activityGUID">The identifier of the activity whose exceptions are removed</param>
        /// <param name="contactGUID">The identifier of the contact for which the exceptions are deleted</param>
        /// <param name="userGUID">The identifier of the user for which the exceptions are deleted</param>
        /// <param name="dbName">The name of the database for which the exceptions are deleted</param>
        public override void DeleteExceptions(string activityGUID, string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        {
            log.Debug("Deleting exceptions for activity");

            // The joins limit the delete to exceptions of this activity under this exact contact,
            // user and database; the same activity GUID under another contact is left alone. The
            // Activities row must still exist, since the match runs through it.
            string deleteStatement = "delete Exceptions " +
                "from Exceptions inner join Activities on Exceptions.aid = Activities.aid " +
                "inner join Contacts on Activities.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Activities.activityGUID = @activityGUID) AND " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;

            myCommand.Parameters.Add(new SqlParameter("@activityGUID", SqlDbType.VarChar));
            myCommand.Parameters["@activityGUID"].Value = activityGUID;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            // Number of rows removed; zero when nothing matched, which is logged and not treated
            // as an error.
            int count = myCommand.ExecuteNonQuery();

            log.Debug(string.Format("/Deleting {0} exceptions for activity", count));
        }

        public override void DeleteOpportunityProducts(
            string activityGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        { }

        public override void DeleteOpportunityProductGUID(
            string oppProductGUID,
            string salesOppGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        { }


        /// <summary>
        /// Unlike the other deletes, an unknown name is an error here: it throws
        /// InvalidDBNameException before issuing the delete.
        /// </summary>
        public override void DeleteDatabase(string dbName)
        {
            log.Debug("Deleting database: " + dbName);

            if (IsDBExist(dbName) == -1)
            {
                throw new InvalidDBNameException();
            }

            // Only the Databases row is named in this statement; whether rows under it in Users
            // and below go too depends on the table definitions.
            string deleteStatement = "delete from Databases where dbName = @dbName";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;
            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            myCommand.ExecuteNonQuery();

        }

        /// <summary>
        /// Removes every Databases row in one statement, with no existence check; an empty table
        /// simply affects nothing.
        /// </summary>
        public override void DeleteAllDatabases()
        {
            log.Debug("Deleting all databases");

            string deleteStatement = "delete from Databases";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;
            myCommand.ExecuteNonQuery();

        }

        /// <summary>
        /// Deletes the Users row whose GUID matches within the named database only. No existence
        /// check is made, so an unmatched GUID affects zero rows without an error.
        /// </summary>
        public override void DeleteUserGUID(
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            log.Debug(string.Format("Deleting userGuid:{0} from database:{1}",
                userGUID, dbName));

            string deleteStatement =
                "delete Users from Users " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Users.userGUID = @userGUID) AND (Databases.dbname= @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;
            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            myCommand.ExecuteNonQuery();


        }

        public override void DeleteALLActivitiesForUser(
        string userGUID,
        string dbName,
        bool deleteUserGUID,
        bool syncSecondaryContacts,
        string pelteriaUserName)
        { }


        /// <summary>
        /// Removes every Users row that belongs to the named database, matched through the join on
        /// dbid; an unknown database name affects nothing.
        /// </summary>
        public override void DeleteUserGUIDs(string dbName)
        {
            log.Debug(
                string.Format("Deleting all userGuids from database:{0}",
                dbName));

            string deleteStatement =
                "delete Users from Users " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Databases.dbname= @dbName)";


            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;
            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes only the Contacts row. DeleteAllDataForContact calls this last, after removing
        /// the contact's exceptions, activities and note histories, because those deletes reach
        /// their rows through this contact row.
        /// </summary>
        public override void DeleteContactGUID(
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting contact {0}", contactGUID));

            string deleteStatement =
                "delete Contacts from Contacts " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where (Contacts.contactGUID = @contactGUID) " +
                "AND (Users.userGUID = @userGUID) AND (Databases.dbname= @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            myCommand.ExecuteNonQuery();



        }

        /// <summary>
        /// Removes one activity matched through its contact, user and database. Its Exceptions rows
        /// are not part of this statement; DeleteExceptions must run before this one, since its
        /// join goes through the Activities row that is removed here.
        /// </summary>
        public override void DeleteActivityGUID(
            string activityGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting activity {0}", activityGUID));

            string deleteStatement =
                "delete Activities " +
                "from Activities inner join Contacts " +
                "on Activities.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Activities.activityGUID = @activityGUID) AND " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;

            myCommand.Parameters.Add(new SqlParameter("@activityGUID", SqlDbType.VarChar));
            myCommand.Parameters["@activityGUID"].Value = activityGUID;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes one note-history row matched through its contact, user and database; zero rows
        /// are affected when any level does not match.
        /// </summary>
        public override void DeleteNHistoryGUID(
            string nHistoryGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        {
            log.Debug(string.Format("Deleting noteHistory {0}",
                nHistoryGUID));

            string deleteStatement =
                "delete NHistories from NHistories " +
                "inner join Contacts on NHistories.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(NHistories.nhistoryGUID = @nHistoryGUID) AND " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;

            myCommand.Parameters.Add(new SqlParameter("@nHistoryGUID", SqlDbType.VarChar));
            myCommand.Parameters["@nHistoryGUID"].Value = nHistoryGUID;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            myCommand.ExecuteNonQuery();
        }

        public override void DeleteOpportunityGUID(
            string oppGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUserName)
        { }

        public override void DeleteSecondaryContactGUID(
        string secondaryContactGUID,
        string contactGUID,
        string userGUID,
        string dbName,
        string pelteriaUserName)
        { }


        /// <summary>
        /// Checks to see if the database already had been imported, incase
        /// of such an error condition no data will be imported because
        /// of duplication problem.
        /// </summary>
        /// <param name="dbName">Database name to look for</param>
        /// <returns></returns>
        public override long IsDBExist(string dbName)
        {
            long id = -1;

            log.Debug("looking for database:" + dbName);

            // select * with GetInt64(0) takes the row's first column as the key, so the result is
            // the key only when that column is the bigint key. With several rows of the same name
            // only the first one returned is read.
            string queryString =
                "select * from Databases where dbName = @dbName";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;
            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            // HasRows guards the single Read, so a missing name leaves id at -1 instead of failing
            // on GetInt64.
            if (sqlDataReader.HasRows)
            {
                sqlDataReader.Read();
                id = sqlDataReader.GetInt64(0);

            }

            // The reader must be closed before anything else runs on the shared connection; every
            // lookup below closes its reader before returning.
            sqlDataReader.Close();
            return id;
        }

        /// <summary>
        /// Returns the uid of the user with this GUID inside the named database, or -1 when there
        /// is none. The match goes through the Databases join, so a GUID registered only under
        /// another database gives -1.
        /// </summary>
        public override long IsUserGUIDExist(
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            long id = -1;
            string queryString =
                "select uid from Users inner join Databases on Users.dbid = Databases.dbid" +
                " where (Users.userGUID = @userGUID) AND (Databases.dbname= @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;
            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            if (sqlDataReader.HasRows)
            {
                sqlDataReader.Read();
                id = sqlDataReader.GetInt64(0);

            }

            sqlDataReader.Close();
            return id;
        }


        /// <summary>
        /// Returns the contact's cid, or -1 when the contact GUID, user GUID and database name do
        /// not all match one chain of rows. The insert methods for activities and note histories
        /// use this value as their parent key.
        /// </summary>
        public override long IsContactGUIDExist(
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            long id = -1;
            string queryString =
                "select cid from Contacts " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid "
                + "where (Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUID = @userGUID) AND (Databases.dbname= @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;
            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            if (sqlDataReader.HasRows)
            {
                sqlDataReader.Read();
                id = sqlDataReader.GetInt64(0);

            }

            sqlDataReader.Close();
            return id;
        }



        /// <summary>
        /// Returns the activity's aid for the full chain of activity, contact, user and database,
        /// or -1 when no such chain exists; only the first matching row is read.
        /// </summary>
        public override long IsActivityGUIDExist(
            string activityGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            long id = -1;
            string queryString =
                "select aid from Activities " +
                "inner join Contacts on Activities.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Activities.activityGUID = @activityGUID) AND " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUID = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;

            myCommand.Parameters.Add(new SqlParameter("@activityGUID", SqlDbType.VarChar));
            myCommand.Parameters["@activityGUID"].Value = activityGUID;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();


            if (sqlDataReader.HasRows)
            {
                sqlDataReader.Read();
                id = sqlDataReader.GetInt64(0);
            }

            sqlDataReader.Close();
            return id;
        }

        /// <summary>
        /// Same lookup as the overload above, but also reads the isCleared bit of the matched
        /// activity into the caller's variable. When nothing matches, isCleared keeps whatever
        /// value the caller passed in, and -1 is returned.
        /// </summary>
        public override long IsActivityGUIDExist(
            string activityGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            ref bool isCleared,
            string pelteriaUsername)
        {
            long id = -1;
            string queryString =
                "select aid, isCleared from Activities " +
                "inner join Contacts on Activities.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Activities.activityGUID = @activityGUID) AND " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUID = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();

            myCommand.CommandText = queryString;

            myCommand.Parameters.Add(new SqlParameter("@activityGUID", SqlDbType.VarChar));
            myCommand.Parameters["@activityGUID"].Value = activityGUID;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();


            if (sqlDataReader.HasRows)
            {
                sqlDataReader.Read();
                id = sqlDataReader.GetInt64(0);
                // Column 1 is the isCleared bit; GetBoolean reads it as a .NET bool.
                isCleared = sqlDataReader.GetBoolean(1);
            }

            sqlDataReader.Close();
            return id;
        }

        /// <summary>
        /// Returns the nhid of the note history matched through contact, user and database, or -1
        /// when any level is missing.
        /// </summary>
        public override long IsNHistoryGUIDExist(
            string nHistoryGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            long id = -1;
            string queryString =
                "select nhid from NHistories " +
                "inner join Contacts on NHistories.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(NHistories.nhistoryGUID = @nHistoryGUID) AND " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;

            myCommand.Parameters.Add(new SqlParameter("@nHistoryGUID", SqlDbType.VarChar));
            myCommand.Parameters["@nHistoryGUID"].Value = nHistoryGUID;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            if (sqlDataReader.HasRows)
            {
                sqlDataReader.Read();
                id = sqlDataReader.GetInt64(0);
            }

            sqlDataReader.Close();
            return id;
        }

        /// <summary>
        /// The opportunity, opportunity-product and secondary-contact lookups always report not
        /// found (-1) in this logger.
        /// </summary>
        public override long IsOpportunityGUIDExist(
            string oppGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            return -1;
        }

        public override long IsOpportunityProductGUIDExist(
            string oppProductGUID,
            string oppGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            return -1;
        }

        public override long IsSecondaryContactGUIDExist(
            string secondaryContactGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            return -1;
        }


        /// <summary>
        /// Returns all contact GUIDs stored for the user within the named database, in whatever
        /// order the server returns them, since the query has no ORDER BY. No matches give an empty
        /// array, not null.
        /// </summary>
        public override string[] GetContactGUIDs(
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            ArrayList guids = new ArrayList();

            string queryString =
                "select contactGUID from Contacts " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where (Users.userGUID = @userGUID) AND" +
                " (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            int count = 0;

            while (sqlDataReader.Read())
            {
                guids.Add(sqlDataReader.GetString(0));
                count++;
            }



            sqlDataReader.Close();
            return (string[])guids.ToArray(typeof(string));

        }

        /// <summary>
        /// Returns the activity GUIDs of one contact, matched through user and database; an
        /// unmatched chain gives an empty array.
        /// </summary>
        public override string[] GetActivityGUIDs(
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            ArrayList guids = new ArrayList();

            string queryString =
                "select activityGUID from Activities " +
                "inner join Contacts on Activities.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();

            myCommand.CommandText = queryString;
            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            int count = 0;

            while (sqlDataReader.Read())
            {
                guids.Add(sqlDataReader.GetString(0));
                count++;
            }

            sqlDataReader.Close();
            return (string[])guids.ToArray(typeof(string));

        }

        /// <summary>
        /// Returns activity GUIDs and, through isCleared, their cleared flags as parallel arrays:
        /// index i of both refers to the same Activities row, because both lists are filled from
        /// the same reader row.
        /// </summary>
        public override string[] GetActivityGUIDs(
                string contactGUID,
                string userGUID,
                string dbName,
                ref bool[] isCleared,
                string pelteriaUsername)
        {
            ArrayList guids = new ArrayList();
            ArrayList isClearedArr = new ArrayList();

            string queryString =
                "select activityGUID, isCleared from Activities " +
                "inner join Contacts on Activities.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();

            myCommand.CommandText = queryString;
            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            int count = 0;

            while (sqlDataReader.Read())
            {
                guids.Add(sqlDataReader.GetString(0));
                isClearedArr.Add(sqlDataReader.GetBoolean(1));
                count++;
            }



            sqlDataReader.Close();
            isCleared = new bool[guids.Count];
            string[] activityGUIDs1 = (string[])guids.ToArray(typeof(string));
            // Replaces the array allocated on the line above; the caller receives one flag per
            // GUID, in the same order.
            isCleared = (bool[])isClearedArr.ToArray(typeof(bool));
            return activityGUIDs1;

        }

        /// <summary>
        /// Returns the exception dates of one activity as an ArrayList whose elements are DateTime
        /// values; an activity with no exceptions, or an unmatched chain, gives an empty list.
        /// </summary>
        public override ArrayList GetExceptions(
            string activityGUID,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            ArrayList guids = new ArrayList(); ;

            string queryString =
                "select exceptionDate from Exceptions " +
                "inner join Activities on Exceptions.aid = Activities.aid " +
                "inner join Contacts on Activities.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where (Activities.activityGUID = @activityGUID) " +
                "AND (Contacts.contactGUID = @contactGUID) " +
                "AND (Users.userGUID = @userGUID) " +
                "AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;

            myCommand.Parameters.Add(new SqlParameter("@activityGUID", SqlDbType.VarChar));
            myCommand.Parameters["@activityGUID"].Value = activityGUID;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            int count = 0;

            while (sqlDataReader.Read())
            {
                guids.Add(sqlDataReader.GetDateTime(0));
                count++;
            }

            sqlDataReader.Close();
            return guids;
        }

        /// <summary>
        /// Returns the note-history GUIDs of one contact under the given user and database; no
        /// matches give an empty array.
        /// </summary>
        public override string[] GetNHistoryGUIDs(
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            ArrayList guids = new ArrayList(); ;
            string queryString =
                "select nhistoryGUID from NHistories " +
                "inner join Contacts on NHistories.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where (Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            int count = 0;

            while (sqlDataReader.Read())
            {
                guids.Add(sqlDataReader.GetString(0));
                count++;
            }

            sqlDataReader.Close();

            return (string[])guids.ToArray(typeof(string));
        }

        /// <summary>
        /// The opportunity, opportunity-product and secondary-contact GUID getters return null
        /// rather than an empty array, so callers must check for null before reading a length.
        /// </summary>
        public override string[] GetOpportunityGUIDs(
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            return null;
        }

        public override string[] GetOpportunityProductsGUIDs(
            string oppGuid,
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            return null;
        }

        public override string[] GetSecondaryContactGUIDs(
            string contactGUID,
            string userGUID,
            string dbName,
            string pelteriaUsername)
        {
            return null;
        }

        /// <summary>
        /// Deletes every contact of the user, with each contact's exceptions, activities and note
        /// histories, and then the Users row itself when deleteUserGUID is true. With
        /// deleteUserGUID false, the user stays registered with no contacts left.
        /// </summary>
        public override void DeleteALLDataForUser(
           string userGUID,
            string dbName,
            bool deleteUserGUID,
            bool syncSecondaryContacts,
            string pelteriaUserName)
        {

            // The full list is read, and its reader closed, before any delete starts; each delete
            // reuses myCommand on the same connection.
            string[] contactGUIDS =
                GetContactGUIDs(userGUID, dbName, pelteriaUserName);

            for (int i = 0; i < contactGUIDS.Length; i++)
            {
                DeleteAllDataForContact(contactGUIDS[i], userGUID, dbName, syncSecondaryContacts, pelteriaUserName);
            }

            if (deleteUserGUID)
            {
                DeleteUserGUID(userGUID, dbName, pelteriaUserName);
            }
        }

        /// <summary>
        /// Deletes all activities of one contact at once through the join. The contact's exceptions
        /// must be deleted before this, since DeleteAllExceptions finds them through these
        /// Activities rows.
        /// </summary>
        private void DeleteAllActivityGUIDs(string contactGUID, string userGUID, string dbName)
        {
            log.Debug("Deleting activities for contact");

            string deleteStatement =
                "delete Activities " +
                "from Activities inner join Contacts " +
                "on Activities.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            myCommand.ExecuteNonQuery();

        }

        /// <summary>
        /// Deletes every exception of every activity of one contact. It has to run while the
        /// Activities rows still exist, because the join goes Exceptions to Activities to Contacts.
        /// </summary>
        private void DeleteAllExceptions(string contactGUID, string userGUID, string dbName)
        {
            log.Debug("Deleting activities for contact");

            string deleteStatement = "delete Exceptions " +
                "from Exceptions inner join Activities on Exceptions.aid = Activities.aid " +
                "inner join Contacts on Activities.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes all note histories of one contact, matched through contact, user and database;
        /// it must run before the contact row itself is removed.
        /// </summary>
        private void DeleteAllNHistoryGUIDs(string contactGUID, string userGUID, string dbName)
        {
            log.Debug("Deleting noteHistories for contact");

            string deleteStatement =
                "delete NHistories from NHistories " +
                "inner join Contacts on NHistories.cid = Contacts.cid " +
                "inner join Users on Contacts.uid = Users.uid " +
                "inner join Databases on Users.dbid = Databases.dbid " +
                "where " +
                "(Contacts.contactGUID = @contactGUID) AND " +
                "(Users.userGUId = @userGUID) AND " +
                "(Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteStatement;

            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;

            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Order matters: exceptions are reached through activities, and activities and note
        /// histories through the contact, so each level is deleted before the rows its join depends
        /// on. Deleting the contact first would leave its child rows with no path left for these
        /// statements to match.
        /// </summary>
        public override void DeleteAllDataForContact(
            string contactGUID,
            string userGUID,
            string dbName,
            bool syncSecondaryContacts,
            string pelteriaUserName)
        {
            log.Debug("Deleting all data for contact");

            DeleteAllExceptions(contactGUID, userGUID, dbName);
            DeleteAllActivityGUIDs(contactGUID, userGUID, dbName);
            DeleteAllNHistoryGUIDs(contactGUID, userGUID, dbName);

            DeleteContactGUID(contactGUID, userGUID, dbName, pelteriaUserName);
        }

        /// <summary>
        /// Builds a snapshot of everything stored for one user: one ContactIDHolder per contact,
        /// each holding that contact's activity GUIDs and note-history GUIDs. It costs one query
        /// for the contacts plus two per contact; for example, three contacts make seven queries.
        /// </summary>
        public override SyncLogInfo GetUserSyncLogInfo(
            string userGUID,
            string dbName,
            string pelteriaUserName)
        {
            log.Debug("SyncLogInfo for user: " + userGUID);
            SyncLogInfo syncLog = new SyncLogInfo();

            string[] contactGUIDs = GetContactGUIDs(userGUID, dbName, pelteriaUserName);
            // Sized from the contact list, so slot i always pairs with contactGUIDs[i] in the loop
            // below.
            syncLog.contactIDHolder = new ContactIDHolder[contactGUIDs.Length];

            for (int i = 0; i < contactGUIDs.Length; i++)
            {
                ContactIDHolder contact = new ContactIDHolder();
                contact.contactGUID = contactGUIDs[i];

                string[] activityGUIDs =
                    GetActivityGUIDs(contactGUIDs[i], userGUID, dbName, pelteriaUserName);
                contact.activityGUIDs = new string[activityGUIDs.Length];
                // The holder keeps the array returned by GetActivityGUIDs itself, replacing the
                // one allocated on the line above.
                contact.activityGUIDs = activityGUIDs;

                string[] nhitoryGUIDs =
                    GetNHistoryGUIDs(contactGUIDs[i], userGUID, dbName, pelteriaUserName);
                contact.nhistoryGUIDs = new string[nhitoryGUIDs.Length];
                contact.nhistoryGUIDs = nhitoryGUIDs;

                syncLog.contactIDHolder[i] = contact;
            }

            log.Debug(string.Format("/SyncLogInfo - contacts:{0}",
                syncLog.contactIDHolder.Length));

            return syncLog;
        }

        /// <summary>
        /// Returns one SyncLogInfo per input GUID, at the same index. An unknown user still gets an
        /// entry, with an empty contact array.
        /// </summary>
        public override SyncLogInfo[] GetUsersSyncLogInfo(
             string[] userGUIDs, string dbName, string pelteriaUserName)
        {
            SyncLogInfo[] allUsersSyncLogInfo = new SyncLogInfo[userGUIDs.Length];
            for (int i = 0; i < userGUIDs.Length; i++)
            {
                allUsersSyncLogInfo[i] = GetUserSyncLogInfo(
                    userGUIDs[i], dbName, pelteriaUserName);
            }
            return allUsersSyncLogInfo;
        }

        /// <summary>
        /// Returns the dbid for a database name without checking that a row exists. Read's result
        /// is ignored, so an unknown name makes GetInt64 throw; callers therefore run IsDBExist
        /// first.
        /// </summary>
        private long GetDBKey(
              string dbName)
        {

            long id;

            string queryString =
                "select dbid from Databases where dbName = @dbName";


            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;
            myCommand.Parameters.Add(new SqlParameter("@dbName", SqlDbType.VarChar));
            myCommand.Parameters["@dbName"].Value = dbName;


            // SingleRow asks the server for one row; if several databases share the name, only the
            // first is seen.
            SqlDataReader sqlDataReader
                = myCommand.ExecuteReader(CommandBehavior.SingleRow);
            sqlDataReader.Read();
            id = sqlDataReader.GetInt64(0);

            sqlDataReader.Close();

            return id;
        }

        /// <summary>
        /// Looks up a uid by user GUID alone, across all databases. If the same GUID is registered
        /// under several databases, the single row read is whichever the server returns first; with
        /// no match GetInt64 throws.
        /// </summary>
        private long GetUserKey(
                   string userGUID)
        {

            long id;

            string queryString =
                "select uid from Users where userGUID = @userGUID";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;
            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;


            SqlDataReader sqlDataReader =
                myCommand.ExecuteReader(CommandBehavior.SingleRow);
            sqlDataReader.Read();
            id = sqlDataReader.GetInt64(0);

            sqlDataReader.Close();

            return id;
        }

        /// <summary>
        /// Looks up a cid by contact GUID alone, without user or database scoping; with no matching
        /// row the GetInt64 call throws.
        /// </summary>
        private long GetContactKey(
                   string contactGUID)
        {

            long id;

            string queryString =
                "select cid from Contacts where contactGUID = @contactGUID";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;
            myCommand.Parameters.Add(new SqlParameter("@contactGUID", SqlDbType.VarChar));
            myCommand.Parameters["@contactGUID"].Value = contactGUID;

            SqlDataReader sqlDataReader =
                myCommand.ExecuteReader(CommandBehavior.SingleRow);
            sqlDataReader.Read();
            id = sqlDataReader.GetInt64(0);

            sqlDataReader.Close();

            return id;
        }

        /// <summary>
        /// Looks up an aid by activity GUID alone, ignoring the contact, user and database levels;
        /// with no matching row the GetInt64 call throws.
        /// </summary>
        private long GetActivityKey(
                 string activityGUID)
        {
            long id;
            string queryString =
                "select aid from Activities where activityGUID = @activityGUID";

            myCommand.Parameters.Clear();
            myCommand.CommandText = queryString;
            myCommand.Parameters.Add(new SqlParameter("@activityGUID", SqlDbType.VarChar));
            myCommand.Parameters["@activityGUID"].Value = activityGUID;

            SqlDataReader sqlDataReader =
                myCommand.ExecuteReader(CommandBehavior.SingleRow);
            sqlDataReader.Read();
            id = sqlDataReader.GetInt64(0);

            sqlDataReader.Close();

            return id;
        }

        /// <summary>
        /// createConnectionString.  Create a connection string with the
        /// PELTERIA SQL Server
        /// </summary>
        /// <param name="databaseName">
        /// the database name to 
        /// connect to
        /// </param>
        protected override string createConnectionString(string databaseName)
        {
            // The SQL Server instance name is read from the registry each time a connection string
            // is built.
            string instanceName =
                (string)GlobalUtils.getRegistryValue(
               @"Software\MelneBex\PELTERIA", "InstanceName");
            // Targets the named instance on the local machine. Example: machine HOST, instance
            // INST and database master give data source=HOST\INST;initial catalog=master, followed
            // by the remaining settings. Pooling='false' makes each Open create a new physical
            // connection and each Close end it.
            return string.Format(
                @"data source={0}\{1};initial catalog={2};Integrated Security=true;" +
                "Pooling='false'", System.Environment.MachineName, instanceName, databaseName) +
            ";user id=sa" +
            ";password=<password>";
        }

        #endregion

        #region Properties

        /// <summary>
        /// ConnectionString. This proriatary is used to 
        /// get the sql server db connection
        /// string
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                // Every data method here works against the sync-log catalog through this string,
                // which Connect opens.
                return createConnectionString("PELTERIASyncLog");
            }
        }

        public override string MasterConnectionString
        {
            get
            {
                // Same server and instance, but the master catalog, for callers that need to work
                // outside the sync-log database.
                return createConnectionString("master");
            }
        }

        #endregion


        #region IDisposable
        /// <summary>
        /// With disposing true, closes an open connection and disposes the shared command. The
        /// command is set to null, so any data method called afterwards fails until Connect runs
        /// again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // called by user code.  Ok to dispose other resources
                if ((sqlConnection != null)
                    && (sqlConnection.State != ConnectionState.Closed))
                {
                    // Closed only when not already closed; a connection that never opened, or was
                    // already closed by Disconnect, is left as is.
                    sqlConnection.Close();
                }
                if (myCommand != null)
                {
                    myCommand.Dispose();
                    myCommand = null;
                }
            }
            else
            {
                // called due to garbage collection
                // don't dispose other objects since they may have already been
                // dequeued for garbage collection
            }
        }


        /// <summary>
        /// Finalizer path: Dispose(false) touches no managed objects, so a connection not disposed
        /// explicitly is not closed from here.
        /// </summary>
        ~MSSqlSyncLogger()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Stores a user's six transfer counters and adds one to its sync count. Both the database
        /// and the user must exist, or it throws before anything is written, since the helpers
        /// below read keys without checking for rows.
        /// </summary>
        public override void SetSyncStatus(
    UserSyncStatusInfo status,
    bool syncSecondaryContacts,
            string pelteriaUserName)
        {
            log.Debug("SetSyncStatus");

            if (IsDBExist(status.DatabaseName) == -1)
            {
                // the database does not exist
                throw new InvalidDBNameException();
            }

            if (IsUserGUIDExist(status.UserGUID, status.DatabaseName, pelteriaUserName) == -1)
            {
                // the user does not exist
                throw new InvalidUserIDException();
            }
            // Counters are written first and the sync count is raised after; these are two
            // separate statements, not one unit.
            setUserSyncStatus(status);
            incrementUserNSyncs(status.UserGUID, status.DatabaseName);

            log.Debug("/SetSyncStatus");
        }

        /// <summary>
        /// Builds a text report: a total sync count line, then one block per database with sync
        /// counts, user counts and the summed counters. With no Databases rows it returns only the
        /// resource message for that case.
        /// </summary>
        public override string GetSyncStatus(bool syncSecondaryContacts)
        {
            log.Debug("GetSyncStatus");

            string statusString = "";
            int totalNSync = 0;
            UserSyncStatusInfo usersStatus;
            int nUsers = 0;
            int nSync = 0;
            int nUserNotSynced = 0;


            if (IsAnyDatabaseExist() == false)
            {
                statusString = Resources.ResourceMgr.getResourceString("status.alerts.NoDatabaseExist");
                return statusString;
            }

            // Each database costs eight round trips, since each of the four helpers first calls
            // GetDBKey on myCommand. Example: two databases take 16 queries after the count and
            // name queries.
            string[] dbNames = GetDBNames();
            for (int i = 0; i < dbNames.Length; i++)
            {
                nUsers = getDBNUsersSyncing(dbNames[i]);
                nSync = getDBNSyncs(dbNames[i]);
                // Running total across databases. Example: database A with 2 syncs and B with 3
                // gives 5.
                totalNSync = totalNSync + nSync;
                usersStatus = getDBUsersSyncStatus(dbNames[i]);
                nUserNotSynced = getNUsersNotSynced(dbNames[i]);
                statusString = statusString + makeStatusString(dbNames[i], nSync, nUsers, nUserNotSynced, usersStatus);
            }

            // The total line is put ahead of the per-database blocks, so it reads first even
            // though it is known only after the loop.
            statusString = "\r\n" + string.Format(Resources.ResourceMgr.getResourceString("status.alerts.totalNoSyncs"), totalNSync) + "\r\n" + statusString;

            log.Debug("/GetSyncStatus");

            return statusString;
        }

        /// <summary>
        /// Resets counters and sync counts for every registered database in turn, by calling
        /// ResetDBSyncStatus for each name.
        /// </summary>
        public override void ResetSyncStatus(bool syncSecondaryContacts)
        {
            log.Debug("ResetSyncStatus");
            string[] dbNames = GetDBNames();
            for (int i = 0; i < dbNames.Length; i++)
            {
                ResetDBSyncStatus(dbNames[i], syncSecondaryContacts);
            }
            log.Debug("/ResetSyncStatus");
        }

        /// <summary>
        /// For each user of the database, overwrites the six counters with those of a newly
        /// constructed UserSyncStatusInfo and sets NSync to 0. An unknown database name throws
        /// InvalidUserIDException before any change.
        /// </summary>
        public override void ResetDBSyncStatus(string dbName, bool syncSecondaryContacts)
        {
            log.Debug("ResetDBSyncStatus");
            if (IsDBExist(dbName) == -1)
            {
                // the database does not exist
                throw new InvalidUserIDException();
            }


            // One status object is reused for every user; only UserGUID and DatabaseName change
            // between iterations, so the counter values written are the same for all users.
            UserSyncStatusInfo usersStatus = new UserSyncStatusInfo();
            string[] userGUIDs = getDBUserGUIDs(dbName);
            for (int i = 0; i < userGUIDs.Length; i++)
            {
                usersStatus.UserGUID = userGUIDs[i];
                usersStatus.DatabaseName = dbName;
                setUserSyncStatus(usersStatus);
                resetUserNSync(usersStatus.UserGUID, usersStatus.DatabaseName);
            }
            log.Debug("/ResetDBSyncStatus");
        }

        /// <summary>
        /// True when at least one Databases row exists.
        /// </summary>
        private bool IsAnyDatabaseExist()
        {
            log.Debug("IsDatabasesExist");
            string scString = "select count(dbname) from Databases";

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;
            // SQL count returns int, so the boxed result unboxes directly to int; it is 0 for an
            // empty table, never null.
            int nDatabases = (int)myCommand.ExecuteScalar();
            if (nDatabases < 1)
                return false;
            else
                return true;

        }

        /// <summary>
        /// Returns every database name in the Databases table in server order; an empty table gives
        /// an empty array.
        /// </summary>
        public override string[] GetDBNames()
        {
            log.Debug("	GetDBNames");
            string scString = "select dbname from Databases";

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;
            SqlDataReader sqlDataReader = myCommand.ExecuteReader();


            ArrayList guids = new ArrayList();
            int count = 0;

            while (sqlDataReader.Read())
            {
                guids.Add(sqlDataReader.GetString(0));
                count++;
            }

            sqlDataReader.Close();
            string[] dbNames = new string[guids.Count];
            dbNames = (string[])guids.ToArray(typeof(string));


            log.Debug("	/GetDBNames");

            return dbNames;

        }

        /// <summary>
        /// Returns the GUIDs of all users under a database. GetDBKey runs first, on myCommand, so
        /// the key is known before the select is set up; an unknown name makes GetDBKey throw.
        /// </summary>
        private string[] getDBUserGUIDs(string dbName)
        {
            log.Debug("GetDBUserGUIDs");
            long dbid;
            string scString = "select userGUID from Users where dbid = @dbid";
            dbid = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;


            SqlDataReader sqlDataReader = myCommand.ExecuteReader();


            ArrayList guids = new ArrayList();
            int count = 0;

            while (sqlDataReader.Read())
            {
                guids.Add(sqlDataReader.GetString(0));
                count++;
            }

            sqlDataReader.Close();
            string[] dbUserGUIDS = new string[guids.Count];

            dbUserGUIDS = (string[])guids.ToArray(typeof(string));
            log.Debug("/GetDBUserGUIDs");
            return dbUserGUIDS;

        }

        /// <summary>
        /// Overwrites the six transfer counters of the Users row matching the user GUID within the
        /// database's dbid. When no row matches, zero rows change and no error is raised.
        /// </summary>
        private void setUserSyncStatus(UserSyncStatusInfo status)
        {
            //update
            log.Info("SetUserSyncStatus");

            string scString = "update Users set ";
            scString = scString + "ContactReceived = @nContactReceived," +
                "ContactSent = @nContactSent," +
                "ActivityReceived = @nActivityReceived," +
                "ActivitySent = @nActivitySent," +
                "NHReceived = @nNHReceived," +
                "NHSent = @nNHSent";
            // The tab only separates the SET list from the WHERE clause in the statement text.
            scString = scString + "\twhere (userGUID = @userGUID) AND (dbid = @dbid)";

            long dbid = GetDBKey(status.DatabaseName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = status.UserGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;

            myCommand.Parameters.Add(new SqlParameter("@nContactReceived", SqlDbType.Int));
            myCommand.Parameters["@nContactReceived"].Value = status.ContactReceived;

            myCommand.Parameters.Add(new SqlParameter("@nContactSent", SqlDbType.Int));
            myCommand.Parameters["@nContactSent"].Value = status.ContactSent;

            myCommand.Parameters.Add(new SqlParameter("@nActivityReceived", SqlDbType.Int));
            myCommand.Parameters["@nActivityReceived"].Value = status.ActivityReceived;

            myCommand.Parameters.Add(new SqlParameter("@nActivitySent", SqlDbType.Int));
            myCommand.Parameters["@nActivitySent"].Value = status.ActivitySent;

            myCommand.Parameters.Add(new SqlParameter("@nNHReceived", SqlDbType.Int));
            myCommand.Parameters["@nNHReceived"].Value = status.NHReceived;

            myCommand.Parameters.Add(new SqlParameter("@nNHSent", SqlDbType.Int));
            myCommand.Parameters["@nNHSent"].Value = status.NHSent;

            myCommand.ExecuteNonQuery();
            log.Info("/SetUserSyncStatus");
        }

        /// <summary>
        /// Adds one to the user's NSync by reading the current value and then writing value plus
        /// one, in two separate statements.
        /// </summary>
        private void incrementUserNSyncs(string userGUID, string dbName)
        {
            //update
            long dbid;
            string scString = "update Users set ";
            scString = scString + "NSync = @nSync";
            scString = scString + "\twhere (userGUID = @userGUID) AND (dbid = @dbid)";
            dbid = GetDBKey(dbName);

            // Read before the update is set up, because getUserNSyncs runs on myCommand and would
            // clear it.
            int nSyncs = getUserNSyncs(userGUID, dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;

            myCommand.Parameters.Add(new SqlParameter("@nSync", SqlDbType.Int));
            // Example: a stored NSync of 4 is written back as 5.
            myCommand.Parameters["@nSync"].Value = nSyncs + 1;

            myCommand.ExecuteNonQuery();

        }

        /// <summary>
        /// Sets the user's NSync to 0 within the database; the transfer counters are left to
        /// setUserSyncStatus.
        /// </summary>
        private void resetUserNSync(string userGUID, string dbName)
        {
            log.Debug("ResetUserNoSync");
            long dbid;
            string scString = "update Users set ";
            scString = scString + "NSync = 0";
            scString = scString + "\twhere (userGUID = @userGUID) AND (dbid = @dbid)";
            dbid = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;

            myCommand.ExecuteNonQuery();
            log.Debug("/ResetUserNoSync");

        }

        /// <summary>
        /// Returns the user's NSync. The cast needs a non-null int: when no row matches, or NSync
        /// is NULL, it throws, so callers check the user exists first.
        /// </summary>
        private int getUserNSyncs(string userGUID, string dbName)
        {
            log.Debug("GetUserNoSyncs");
            long dbid;
            string scString = "select NSync from Users where (userGUID = @userGUID) AND (dbid = @dbid)";
            dbid = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@userGUID", SqlDbType.VarChar));
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;

            Int32 result = (Int32)myCommand.ExecuteScalar();

            log.Debug("/GetUserNoSyncs");
            return result;
        }

        /// <summary>
        /// Returns the total NSync over all users of a database.
        /// </summary>
        private int getDBNSyncs(string dbName)
        {
            log.Debug("	GetDBNoSyncs");
            long dbid;
            string scString = "select sum(NSync) from Users where dbid = @dbid";
            dbid = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;

            object sum = myCommand.ExecuteScalar();
            // sum over no rows yields NULL, which is mapped to 0. Example: users with NSync 2 and
            // 3 give 5; a database with no users gives 0.
            Int32 result = (sum == null || sum == DBNull.Value) ? 0 : (Int32)sum;
            log.Debug("	/GetDBNoSyncs");

            return result;
        }

        /// <summary>
        /// Counts users of the database whose NSync is above zero, that is, users that have synced
        /// since the last reset.
        /// </summary>
        private int getDBNUsersSyncing(string dbName)
        {
            log.Debug("	GetDBNoUsersSyncing");
            long dbid;
            string scString = "select count(userGUID) from Users where dbid = @dbid and NSync>0";
            dbid = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;

            Int32 result = (Int32)myCommand.ExecuteScalar();
            log.Debug("	/GetDBNoUsersSyncing");

            return result;
        }

        /// <summary>
        /// Adds up the six counters over all users of the database into one UserSyncStatusInfo.
        /// Each column is read with GetInt32, so each must hold a non-null int. Example: two users
        /// with ContactSent 3 and 5 give 8.
        /// </summary>
        private UserSyncStatusInfo getDBUsersSyncStatus(string dbName)
        {
            log.Debug("	UserSyncStatusInfo");
            long dbid;
            string scString = "select ContactReceived,ContactSent,";
            scString = scString + "ActivityReceived,ActivitySent,";
            scString = scString + "NHReceived,NHSent from Users where dbid = @dbid";
            dbid = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            UserSyncStatusInfo usersStatus = new UserSyncStatusInfo();

            int count = 0;

            while (sqlDataReader.Read())
            {
                // Sums start from the fields of a newly constructed UserSyncStatusInfo; a database
                // with no users returns that object unchanged.
                usersStatus.ContactReceived = usersStatus.ContactReceived + sqlDataReader.GetInt32(0);
                usersStatus.ContactSent = usersStatus.ContactSent + sqlDataReader.GetInt32(1);
                usersStatus.ActivityReceived = usersStatus.ActivityReceived + sqlDataReader.GetInt32(2);
                usersStatus.ActivitySent = usersStatus.ActivitySent + sqlDataReader.GetInt32(3);
                usersStatus.NHReceived = usersStatus.NHReceived + sqlDataReader.GetInt32(4);
                usersStatus.NHSent = usersStatus.NHSent + sqlDataReader.GetInt32(5);
                count++;
            }

            sqlDataReader.Close();

            log.Debug("	/UserSyncStatusInfo");

            return usersStatus;
        }

        /// <summary>
        /// Counts users of the database whose NSync is exactly zero, that is, users with no sync
        /// since the last reset.
        /// </summary>
        private int getNUsersNotSynced(string dbName)
        {
            log.Debug("	getUsersNotSynced");
            long dbid;
            string scString = "select count(userGUID) from Users where dbid = @dbid and NSync=0";
            dbid = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;

            Int32 result = (Int32)myCommand.ExecuteScalar();
            log.Debug("	/getUsersNotSynced");

            return result;
        }

        /// <summary>
        /// Returns the GUIDs of the users counted by getNUsersNotSynced, those with NSync equal to
        /// zero; an unknown database name makes GetDBKey throw.
        /// </summary>
        public override string[] getUserGUIDsNotSynced(string dbName)
        {
            log.Debug("getUserGUIDsNotSynced");

            ArrayList guids = new ArrayList();

            long dbid;
            string scString = "select userGUID from Users where dbid = @dbid and NSync=0";
            dbid = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = scString;

            myCommand.Parameters.Add(new SqlParameter("@dbid", SqlDbType.BigInt));
            myCommand.Parameters["@dbid"].Value = dbid;

            SqlDataReader sqlDataReader = myCommand.ExecuteReader();

            int count = 0;

            while (sqlDataReader.Read())
            {
                guids.Add(sqlDataReader.GetString(0));
                count++;
            }

            sqlDataReader.Close();

            return (string[])guids.ToArray(typeof(string));
        }

        /// <summary>
        /// Formats one database's block of the status report. Each line is a resource format string
        /// with one {0} placeholder, filled by AppendFormat with the matching count and preceded by
        /// a newline; the database-name line is preceded by two, leaving a gap under the heading.
        /// </summary>
        private string makeStatusString(string dbName, int nSync, int nUsers, int nUserNotSynced, UserSyncStatusInfo usersStatus)
        {
            log.Debug("	MakeStatusString");

            System.Text.StringBuilder statusString = new System.Text.StringBuilder();

            statusString.Append(Resources.ResourceMgr.getResourceString("status.alerts.databaseLevelSyncs"));

            statusString.AppendFormat("\n\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.databaseName"), dbName);

            statusString.AppendFormat("\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.nSyncs"), nSync);

            statusString.AppendFormat("\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.nUserSyncing"), nUsers);

            statusString.AppendFormat("\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.contactReceived"), usersStatus.ContactReceived);

            statusString.AppendFormat("\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.contactSent"), usersStatus.ContactSent);

            statusString.AppendFormat("\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.activityReceived"), usersStatus.ActivityReceived);

            statusString.AppendFormat("\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.activitySent"), usersStatus.ActivitySent);

            statusString.AppendFormat("\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.nhReceived"), usersStatus.NHReceived);

            statusString.AppendFormat("\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.nhSent"), usersStatus.NHSent);

            statusString.AppendFormat("\n" +
                Resources.ResourceMgr.getResourceString("status.alerts.nUserNotSynced"), nUserNotSynced);


            log.Debug("	/MakeStatusString");

            return statusString.ToString();
        }

        /// <summary>
        /// Has no effect in this logger; an activity's stored isCleared value is set only when it
        /// is inserted.
        /// </summary>
        public override void UpdateActivityClearGUID(string activityGUID, bool IsCleared,
            string contactGUID, string userGUID, string dbName, string pelteriaUserName)
        { }
    }
}
