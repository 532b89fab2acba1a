/*
 * Tests the sync logger against its SQLite file. Each test instance registers a fresh database
 * name and three users under a fresh ann value. The first test records contact trees, activities,
 * notes, opportunities, products and exceptions, reads them back, and checks that deletes remove
 * children while other users' rows stay. The second checks per-user sync counters and the
 * not-synced user list. The third deletes the database and queries the tables directly for
 * leftover rows.
 */
using System;
using System.Data.SQLite;
using MelneBex.PELTERIA.DBSyncLog;
using MelneBex.PELTERIA.DomainModel;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    public class SyncLogTests
    {
        // As the engine does: the factory's logger, connected, in InstallDir; a database and users of its own per test.
        readonly string db = InstallDirFixture.Dir + "act" + Guid.NewGuid().ToString("N") + ".pad", ann = "ann" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// xUnit builds a new instance for every fact, so each test gets its own logger, and the
        /// constructor calls Connect before anything else.
        /// </summary>
        readonly SyncLogger log = SyncLoggerFactory.CreateSyncLogger();

        /// <summary>
        /// Registers the database first, then u1 alone and u2, u3 in bulk; getUserGUIDsNotSynced
        /// later returns them in this order.
        /// </summary>
        public SyncLogTests()
        {
            log.Connect();
            log.InsertDatabase(db);
            log.InsertUserGUID("u1", db, ann);
            log.InsertUserGUIDs(new[] { "u2", "u3" }, db, ann);
        }

        /// <summary>
        /// Builds a contact with exactly one activity (carrying the Cleared property), one note,
        /// and one opportunity holding one product, so a single send-all insert fills every child
        /// table.
        /// </summary>
        static PELTERIAContact Contact(string id, string activity, bool cleared, string note, string opp, string product)
        {
            var a = new PELTERIAActivity { ID = activity };
            a.Properties["Cleared"] = cleared;
            return new PELTERIAContact
            {
                ID = id,
                ActivityList = new[] { a },
                NHistoryList = new[] { new PELTERIANoteHistory { ID = note } },
                OpportunityList = new[] { new PELTERIAOpportunity { ID = opp, OpportunityProductList = new[] { new PELTERIAOpportunityProduct { ID = product } } } }
            };
        }

        [Fact]
        public void RecordsWhatWasSentAndForgetsWhatWasDeleted()
        {
            // The log file name is fixed under InstallDir, whatever database name is registered.
            Assert.True(System.IO.File.Exists(InstallDirFixture.Dir + "HHCSYNCLOG.sqlite"));
            Assert.True(log.IsUserGUIDExist("u2", db, ann) > 0);
            // Lookups are scoped by the last argument as well: the same user and database under
            // "bob" gives -1.
            Assert.Equal(-1, log.IsUserGUIDExist("u2", db, "bob"));
            log.InsertContactGUIDForSendAllData(new[] { Contact("c9", "a9", false, "n9", "o9", "p9") }, "u2", db, ann, true);
            log.InsertContactGUIDForSendAllData(new[] { Contact("c1", "a8", false, "n8", "o8", "p8") }, "u3", db, ann, true);

            log.InsertContactGUIDForSendAllData(new[] { Contact("c1", "a1", true, "n1", "o1", "p1"), Contact("c2", "a2", false, "n2", "o2", "p2") }, "u1", db, ann, true);
            log.InsertContactGUIDs(new[] { "c3", "c4" }, "u1", db, ann);
            // The ID and cleared arrays are parallel: a3 is false and a4 is true.
            log.InsertActivityGUIDs(new[] { "a3", "a4" }, new[] { false, true }, "c3", "u1", db, ann);
            log.InsertNHistoryGUID("n3", "c3", "u1", db, ann);
            log.InsertOpportunityGUID("o3", "c3", "u1", db, ann);
            log.InsertOpportunityProductGUID("p3", "o3", "c3", "u1", db, ann);
            log.InsertException(new DateTime(2024, 5, 6), "a3", "c3", "u1", db, ann);

            // Contact IDs come back in insertion order, bulk-inserted ones after the send-all
            // ones.
            Assert.Equal(new[] { "c1", "c2", "c3", "c4" }, log.GetContactGUIDs("u1", db, ann));
            // Passed by ref and replaced with an array parallel to the returned activity IDs.
            bool[] cleared = null;
            Assert.Equal(new[] { "a1" }, log.GetActivityGUIDs("c1", "u1", db, ref cleared, ann));
            Assert.True(cleared[0]);
            Assert.Equal(new[] { "a3", "a4" }, log.GetActivityGUIDs("c3", "u1", db, ref cleared, ann));
            Assert.Equal(new[] { false, true }, cleared);
            Assert.Equal(new[] { "n2" }, log.GetNHistoryGUIDs("c2", "u1", db, ann));
            Assert.True(log.IsOpportunityGUIDExist("o2", "c2", "u1", db, ann) > 0);
            Assert.Equal(new[] { "p2" }, log.GetOpportunityProductsGUIDs("o2", "c2", "u1", db, ann));
            Assert.True(log.IsOpportunityProductGUIDExist("p3", "o3", "c3", "u1", db, ann) > 0);
            // The exceptions come back as a collection, and ToArray is compared element by element
            // with an object array.
            Assert.Equal(new object[] { new DateTime(2024, 5, 6) }, log.GetExceptions("a3", "c3", "u1", db, ann).ToArray());

            log.UpdateActivityClearGUID("a3", true, "c3", "u1", db, ann);
            log.InsertActivityGUID("a5", true, "c4", "u1", db, ann);
            bool isCleared = false;
            Assert.True(log.IsActivityGUIDExist("a3", "c3", "u1", db, ref isCleared, ann) > 0 && isCleared);
            Assert.True(log.IsActivityGUIDExist("a5", "c4", "u1", db, ref isCleared, ann) > 0 && isCleared);
            log.DeleteActivityGUID("a4", "c3", "u1", db, ann);
            log.DeleteAllDataForContact("c1", "u1", db, true, ann);
            log.DeleteOpportunityGUID("o3", "c3", "u1", db, ann);

            SyncLogInfo info = log.GetUserSyncLogInfo("u1", db, ann);
            Assert.Equal(new[] { "c2", "c3", "c4" }, Array.ConvertAll(info.contactIDHolder, h => h.contactGUID));
            // Index 1 is c3, whose only remaining activity is a3 after a4 was deleted.
            Assert.Equal(new[] { "a3" }, info.contactIDHolder[1].activityGUIDs);
            Assert.Equal(-1, log.IsNHistoryGUIDExist("n1", "c1", "u1", db, ann));
            Assert.Equal(-1, log.IsOpportunityProductGUIDExist("p3", "o3", "c3", "u1", db, ann));

            log.DeleteALLDataForUser("u1", db, false, true, ann);
            Assert.Empty(log.GetContactGUIDs("u1", db, ann));
            Assert.True(log.IsOpportunityProductGUIDExist("p9", "o9", "c9", "u2", db, ann) > 0);
            // u1's contacts are gone, so inserting under c2 throws the contact error rather than
            // the user error.
            Assert.Throws<InvalidContactIDException>(() => log.InsertActivityGUID("a9", false, "c2", "u1", db, ann));
            Assert.Throws<InvalidDBNameException>(() => log.InsertUserGUID("u3", "no such db", ann));
            log.Disconnect();
        }

        [Fact]
        public void KeepsEachUsersSyncCounts()
        {
            var status = new UserSyncStatusInfo { UserGUID = "u1", DatabaseName = db, ContactSent = 3, ActivitySent = 2, NHReceived = 1, SecondaryContactsSent = 4 };
            log.SetSyncStatus(status, true, ann);
            // Counts add up per user: contacts sent 3 + 5 = 8, two syncs by one user, and
            // activities sent stay 2 because this status leaves them at 0.
            log.SetSyncStatus(new UserSyncStatusInfo { UserGUID = "u1", DatabaseName = db, ContactSent = 5 }, true, ann);

            Assert.Contains("Database: " + db + "\r\nSyncs: 2\r\nUsers syncing: 1\r\nContacts received: 0\r\nContacts sent: 8\r\n" +
                "Activities received: 0\r\nActivities sent: 2\r\nNotes/histories received: 1\r\n", log.GetSyncStatus(true));
            Assert.Contains(db, log.GetDBNames());
            // Only u1 has set a status, so u2 and u3 remain.
            Assert.Equal(new[] { "u2", "u3" }, log.getUserGUIDsNotSynced(db));

            // Resetting the database returns every registered user to the not-synced list.
            log.ResetDBSyncStatus(db, true);
            Assert.Equal(new[] { "u1", "u2", "u3" }, log.getUserGUIDsNotSynced(db));
            // u9 was never registered for this database.
            Assert.Throws<InvalidUserIDException>(() => log.SetSyncStatus(new UserSyncStatusInfo { UserGUID = "u9", DatabaseName = db }, true, ann));
        }

        [Fact]
        public void DeletingADatabaseDeletesItsRecords()
        {
            // Gives every child table, including Exceptions, a row tied to this database, so the
            // cascade below has something to remove.
            log.InsertContactGUIDForSendAllData(new[] { Contact("c1", "a1", false, "n1", "o1", "p1") }, "u1", db, ann, true);
            log.InsertException(DateTime.Today, "a1", "c1", "u1", db, ann);
            log.DeleteDatabase(db);
            Assert.Equal(-1, log.IsDBExist(db));
            // nothing is left that belonged to a deleted database
            using (var conn = new SQLiteConnection(log.ConnectionString))
            using (var cmd = new SQLiteCommand("SELECT (SELECT COUNT(*) FROM Users WHERE dbid NOT IN (SELECT dbid FROM Databases))" +
                " + (SELECT COUNT(*) FROM Contacts WHERE uid NOT IN (SELECT uid FROM Users)) + (SELECT COUNT(*) FROM Activities WHERE cid NOT IN (SELECT cid FROM Contacts))" +
                " + (SELECT COUNT(*) FROM Exceptions WHERE aid NOT IN (SELECT aid FROM Activities)) + (SELECT COUNT(*) FROM NHistories WHERE cid NOT IN (SELECT cid FROM Contacts))" +
                " + (SELECT COUNT(*) FROM SalesOpportunities WHERE cid NOT IN (SELECT cid FROM Contacts)) + (SELECT COUNT(*) FROM OpportunityProducts WHERE soid NOT IN (SELECT soid FROM SalesOpportunities))", conn))
            {
                conn.Open();
                // SQLite returns COUNT sums as a boxed Int64, so the expected value must be 0L to
                // compare equal.
                Assert.Equal(0L, cmd.ExecuteScalar());
            }
            // Once the database is gone, deleting it again throws the same error as an unknown
            // name.
            Assert.Throws<InvalidDBNameException>(() => log.DeleteDatabase(db));
        }
    }
}
