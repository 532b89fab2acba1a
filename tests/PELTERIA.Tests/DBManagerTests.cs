/*
 * Runs the DatabaseManager singleton's DBGateway against a private copy of the example database.
 * The fixture copies the .pad file into a fresh temp directory. The tests log on as the seeded
 * users, check the refusals for a wrong password and for role-restricted users, and check the
 * sizes of the lists the console shows. They also read contacts through a group filter, write a
 * contact with related records and read it back in a new session, and build a user's field
 * mapping. Every test logs off in a finally block, so the next LogOn starts without an open
 * connection.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.DBManager;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using Microsoft.Win32;
using Xunit;

namespace PELTERIA.Tests
{
    /// <summary>A copy of the example ACT! database and the install dir that names the ACT gateway.</summary>
    public class ExampleDatabaseFixture
    {
        public readonly string PadPath;

        public ExampleDatabaseFixture()
        {
            // Normalises the base directory to end in exactly one separator, and the source path
            // is resolved relative to it.
            string installDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            Assert.NotNull(MelneBex.PELTERIA.Tests.InstallDirFixture.Dir);
            // A GUID-named directory gives each fixture instance its own copy, so the tests'
            // writes never reach the source file.
            string dir = Path.Combine(Path.GetTempPath(), "pelteria-db-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            PadPath = Path.Combine(dir, "Example.pad");
            string src = Path.GetFullPath(Path.Combine(installDir, "../../../stubs/Act.Framework/ExampleDB/Example.pad"));
            File.Copy(src, PadPath);
        }
    }

    public class DBManagerTests : IClassFixture<ExampleDatabaseFixture>
    {
        readonly ExampleDatabaseFixture db;
        readonly DBGateway gateway = DatabaseManager.GetInstance().DBGateway;

        // the desktop's culture (PhoneNumberHelper reads its region); a bare test environment has none
        public DBManagerTests(ExampleDatabaseFixture db)
        {
            this.db = db;
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
        }

        DBCredentials Login(string user, string pwd) { return new DBCredentials(db.PadPath, user, pwd, ""); }

        /// <summary>
        /// Maps each handheld field name to a table of database field name and data type. The
        /// company entry uses the table-qualified name, and the others use bare names.
        /// </summary>
        static SortedList Mapping()
        {
            var map = new SortedList();
            map.Add("firstName", new Hashtable { { "FIRSTNAME", PELTERIADataType.STRING } });
            map.Add("lastName", new Hashtable { { "LASTNAME", PELTERIADataType.STRING } });
            map.Add("company", new Hashtable { { "TBL_CONTACT.COMPANYNAME", PELTERIADataType.STRING } });
            map.Add("phone", new Hashtable { { "BUSINESS_PHONE", PELTERIADataType.PHONENUMBER } });
            return map;
        }

        PELTERIAContact[] ContactsOf(string groupName)
        {
            // Cleared on every call, so both reads in the write-back test start from an empty
            // registry.
            gateway.ClearRegistry();
            // Keeps only groups with the given name, or none if it is absent. Up to ten histories
            // and ten notes, all activities and secondary contacts are included.
            var filter = new DTOFilter
            {
                MappedFieldsList = Mapping(),
                Groups = gateway.GetPELTERIAGroupList().Where(g => g.Name == groupName).ToArray(),
                NHistoryTypes = gateway.GetPELTERIANoteHistoryTypeList(),
                HistoryNumber = 10, NotesNumber = 10, SyncActivitiesFor = SyncActivitiesFor.AllActivities, SyncSecondaryContacts = true,
            };
            // First throws if no user named Chris is in the database.
            PELTERIAUser user = gateway.GetPELTERIAUserList().First(u => u.DBUserName == "Chris");
            return gateway.GetContacts(filter, true, null, false, true, user, gateway.CurrentDatabaseName, false, "", "", "", "", "", "");
        }

        [Fact]
        public void LogOnKeepsPasswordsAndRefusesBrowseAndRestrictedUsers()
        {
            // A wrong password throws rather than returning false.
            Assert.Throws<PELTERIAInvalidLogonException>(() => gateway.LogOn(Login("Admin", "wrong")));
            foreach (string user in new[] { "Brett", "Robin" })
            {
                // Each user's password is their lowercased name plus "1", for example "Brett"
                // becomes "brett1". The logon is still refused, with a message about the security
                // role.
                var e = Assert.Throws<PELTERIAInvalidLogonException>(() => gateway.LogOn(Login(user, user.ToLower() + "1")));
                Assert.Contains("Security role", e.Message);
            }
            Assert.True(gateway.LogOn(Login("Admin", "Admin123")));
            Assert.Equal("Admin", gateway.GetDBLoginInfo().CurrentUserName);
            Assert.Equal("Alex Morgan", gateway.GetDBLoginInfo().MyRecordFullName);
            gateway.LogOff();
            // After LogOff the connection is reported as not live.
            Assert.False(gateway.IsConnectionLive);
        }

        [Fact]
        public void ListsWhatTheConsoleShows()
        {
            gateway.LogOn(Login("Admin", "Admin123"));
            try
            {
                // These counts and names are fixed by the example database's contents.
                Assert.Equal(6, gateway.GetPELTERIAUserList().Length);
                PELTERIAGroup customers = gateway.GetPELTERIAGroupList().Single(g => g.Name == "Customers");
                Assert.Equal("Key Accounts", ((PELTERIAGroup)customers.SubGroupList[0]).Name);
                Assert.Equal(new[] { "Call", "Meeting" }, gateway.GetDefaultActivityTypes().Select(t => t.name).ToArray());
                Assert.Equal(5, gateway.GetPELTERIAActivityTypeList().Length);
                Assert.Equal("High", gateway.GetPELTERIAPriorities()[0].name);
                Assert.Equal(new[] { "Note" }, gateway.GetDefaultHistoryTypes().Select(t => t.name).ToArray());
                Assert.Equal(5, gateway.GetPELTERIANoteHistoryTypeList().Length);
                Assert.Contains(gateway.GetPELTERIAProcessList(), p => p.process == "Standard Sales Process" && p.stages.Length == 5);
                Assert.Equal(3, gateway.GetPELTERIAProducts().Length);
                Assert.Equal(11, gateway.GetDBContactsNumber());
                Assert.Equal("en-US", gateway.GetDBCultureInfo().CultureInfoName);
                PELTERIAFieldStruct category = gateway.GetContactFieldStruct("TBL_CONTACT.CATEGORY");
                Assert.Equal("ID/Status", category.DisplayName);
                Assert.Equal(4, category.DropDown.itemCount);
                Assert.Equal(PELTERIADataType.Date, gateway.GetOpportunityFieldStruct("OPENDATE").PELTERIADataType);
                // Adds the custom field to the contact table, after which it shows up among the
                // custom fields. BuildsAUsersFieldMapping also calls this on the same copy.
                gateway.AddIsCreatedByPELTERIAFieldToContactTable();
                Assert.Contains("TBL_CONTACT.CUST_IsCreatedByPELTERIA", gateway.GetContactCustomFields().Cast<string>());
            }
            finally { gateway.LogOff(); }
        }

        [Fact]
        public void ReadsGroupContactsAndTakesHandheldWritesBack()
        {
            gateway.LogOn(Login("Chris", "chris1"));
            try
            {
                // Single throws unless exactly one contact in Customers has that last name.
                PELTERIAContact maria = ContactsOf("Customers").Single(c => (string)c.Properties["lastName"] == "Garcia");
                Assert.Contains(maria.activities, a => a.regarding == "Confirm Widget Pro order" && a.type == "Call");
                Assert.Contains(maria.notesHistory, n => n.isNote && n.details == "Prefers calls in the morning.");
                Assert.Contains(maria.notesHistory, n => n.type == "Call Completed");

                PELTERIAGroup vendors = gateway.GetPELTERIAGroupList().Single(g => g.Name == "Vendors");
                var contact = new PELTERIAContact { firstName = "Nina", lastName = "Berg", company = "Berg AB", phone = "(555) 201-0142", bbid = "7" };
                gateway.InsertContact(ref contact, vendors, Mapping());
                var activity = new PELTERIAActivity { regarding = "Visit warehouse", type = "Meeting", priority = "High", durationMins = 30, startTime = DateTime.UtcNow.AddDays(3), Public = true };
                gateway.InsertActivity(ref activity, contact, AccountTypeName.ALL);
                var note = new PELTERIANoteHistory(new Hashtable { { "type", "Note" } }) { type = "Note", details = "Asked for a quote." };
                gateway.InsertNoteHistory(ref note, contact);
                gateway.InsertSecondaryContact(new PELTERIASecondaryContact { firstName = "Ola", lastName = "Berg", Public = "True", bbid = "8" }, contact);
                // After the inserts, the contact passed by ref is expected to carry update type
                // "U".
                Assert.Equal("U", contact.UpdateType);
            }
            finally { gateway.LogOff(); }

            // A second logon reads the records back through a new session, not from the objects
            // just written.
            gateway.LogOn(Login("Chris", "chris1"));
            try
            {
                PELTERIAContact nina = ContactsOf("Vendors").Single(c => (string)c.Properties["lastName"] == "Berg");
                Assert.Equal("Berg AB", nina.Properties["company"]);
                Assert.Equal("(555) 201-0142", nina.Properties["phone"]); // formatted with the default country's mask
                Assert.Contains(nina.activities, a => a.regarding == "Visit warehouse" && a.priority == "High" && a.durationMins == 30);
                Assert.Contains(nina.notesHistory, n => n.isNote && n.details == "Asked for a quote.");
                Assert.Equal("Nina Berg", gateway.GetContactFullName(nina.id));
                Assert.Equal("True", nina.secondaryContacts.Single().Properties["public"]);
            }
            finally { gateway.LogOff(); }
        }

        [Fact]
        public void BuildsAUsersFieldMappingFromTheDatabaseAndTakesItBack()
        {
            // The mapping rows are built for an Android account.
            var user = new PELTERIAUser { id = "5e1e0000-0000-4000-8000-000000000002", AccountTypeName = AccountTypeName.Android };
            var syncConfig = new SyncConfigMUP();
            DTOFieldInfo[] rows;
            gateway.LogOn(Login("Admin", "Admin123"));
            try
            {
                gateway.AddIsCreatedByPELTERIAFieldToContactTable();
                // The rows are built while logged on. Everything checked afterwards works on them
                // after LogOff.
                rows = syncConfig.CreateFieldMappingDataSource(gateway.GetContactCustomFields(), DatabaseManager.GetInstance(), user, user.AccountTypeName);
            }
            finally { gateway.LogOff(); }
            DTOFieldInfo company = rows.Single(r => r.HHName == "company"), title = rows.Single(r => r.HHName == "title");
            Assert.Equal(new object[] { "TBL_CONTACT.COMPANYNAME", "Company", "Company" }, new object[] { company.DBName, company.DisplayName, company.UserDefinedName });
            Assert.Contains("TBL_CONTACT.CUST_IsCreatedByPELTERIA", company.getMappedOptions().Cast<string>());
            Assert.False(rows.Single(r => r.HHName == "personalEmailAddress").IsMapped);
            // the admin leaves the company unmapped in the grid
            company.DBName = "";
            // The field struct is cleared along with the database name, so the row no longer
            // refers to any database field.
            company.SetFieldStruct(null);
            // Copies the rows into the user's FieldInfoList, one entry per row. The cleared
            // company row becomes unmapped, and title keeps its job-title mapping with length 128
            // and type Character.
            syncConfig.setFieldInfoList(rows, user);
            Assert.Equal(rows.Length, user.FieldInfoList.Length);
            Assert.False(user.FieldInfoList.Single(f => f.bbName == "company").isMapped);
            PELTERIAFieldInfo titleField = user.FieldInfoList.Single(f => f.bbName == "title");
            Assert.Equal(new object[] { "TBL_CONTACT.JOBTITLE", 128, PELTERIADataType.Character }, new object[] { titleField.dbName, titleField.length, titleField.dataType });
        }
    }
}
