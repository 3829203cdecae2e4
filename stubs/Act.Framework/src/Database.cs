/*
 * Stand-in for the CRM host's database (SQL Server there): one SQLite file, through Mono.Data.Sqlite.
 * At first use it gets its tables and a few users, companies and contacts. GUIDs are kept as text.
 */
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace Act.Framework
{
    internal sealed class Database
    {
        private static readonly string[] Schema =
        {
            "CREATE TABLE IF NOT EXISTS TBL_USER (USERID UNIQUEIDENTIFIER PRIMARY KEY, USERLOGON NVARCHAR(64) NOT NULL UNIQUE, " +
                "DISPLAYNAME NVARCHAR(128), ROLE NVARCHAR(32), ISACTIVE BIT NOT NULL, USEACCOUNTINGLINK BIT NOT NULL)",
            "CREATE TABLE IF NOT EXISTS TBL_COMPANY (COMPANYID UNIQUEIDENTIFIER PRIMARY KEY, NAME NVARCHAR(128), PHONE NVARCHAR(32), " +
                "FAX NVARCHAR(32), ADDRESS1 NVARCHAR(128), CITY NVARCHAR(64), STATE NVARCHAR(32), ZIP NVARCHAR(16), COUNTRY NVARCHAR(64), " +
                "RECORDMANAGERID UNIQUEIDENTIFIER, EDITDATE DATETIME)",
            "CREATE TABLE IF NOT EXISTS TBL_CONTACT (CONTACTID UNIQUEIDENTIFIER PRIMARY KEY, COMPANYID UNIQUEIDENTIFIER, FULLNAME NVARCHAR(128), " +
                "FIRSTNAME NVARCHAR(64), LASTNAME NVARCHAR(64), SALUTATION NVARCHAR(64), TITLE NVARCHAR(64), COMPANY NVARCHAR(128), " +
                "PHONE NVARCHAR(32), MOBILEPHONE NVARCHAR(32), FAX NVARCHAR(32), EMAIL NVARCHAR(128), ADDRESS1 NVARCHAR(128), " +
                "ADDRESS2 NVARCHAR(128), ADDRESS3 NVARCHAR(128), CITY NVARCHAR(64), STATE NVARCHAR(32), ZIP NVARCHAR(16), COUNTRY NVARCHAR(64), " +
                "ASSISTANT NVARCHAR(128), RECORDMANAGERID UNIQUEIDENTIFIER, EDITDATE DATETIME)",
            "CREATE TABLE IF NOT EXISTS TBL_ACTIVITY (ACTIVITYID UNIQUEIDENTIFIER PRIMARY KEY, ACTIVITYTYPEID INT, REGARDING NVARCHAR(256), " +
                "STARTTIME DATETIME, ENDTIME DATETIME, PRIORITYID INT, ISALARMED BIT, ALARMLEADMINUTES INT, BANNERCOLOR INT, " +
                "ORGANIZERID UNIQUEIDENTIFIER, CONTACTID UNIQUEIDENTIFIER, CREATEDATE DATETIME, EXTERNALID NVARCHAR(64), DETAILS NTEXT, ISTIMELESS BIT)",
            "CREATE TABLE IF NOT EXISTS TBL_ACTIVITY_ACCESSOR (ACTIVITYID UNIQUEIDENTIFIER NOT NULL, USERID UNIQUEIDENTIFIER NOT NULL, " +
                "PRIMARY KEY (ACTIVITYID, USERID))",
            "CREATE TABLE IF NOT EXISTS TBL_BUSINESSLINK (CONNECTORID UNIQUEIDENTIFIER NOT NULL, FRONTOFFICEID UNIQUEIDENTIFIER NOT NULL, " +
                "FRONTOFFICETYPE NVARCHAR(16), BACKOFFICEID NVARCHAR(64), BACKOFFICETYPE NVARCHAR(32), CREATEDATE DATETIME, SYNCDATE DATETIME, " +
                "QUEUED INT NOT NULL DEFAULT 0)",
            "CREATE TABLE IF NOT EXISTS TBL_BL_CONNECTOR (ENTITYID UNIQUEIDENTIFIER PRIMARY KEY, PLUGINID UNIQUEIDENTIFIER NOT NULL, " +
                "CONNECTIONSTRING NVARCHAR(260), DATABASENAME NVARCHAR(260), PARM1 NVARCHAR(128), PARM2 NVARCHAR(128), ISACTIVE BIT NOT NULL, " +
                "LASTSYNCTIME DATETIME, PREFERENCES NTEXT, BRANDING NTEXT, FIELDMAP NTEXT)",
            "CREATE TABLE IF NOT EXISTS TBL_BL_PREFILTER (RECORDTYPE NVARCHAR(32) NOT NULL, RECORDID NVARCHAR(64) NOT NULL, RECORDXML NTEXT, " +
                "TAGGED BIT NOT NULL, PRIMARY KEY (RECORDTYPE, RECORDID))",
            "CREATE TABLE IF NOT EXISTS TBL_BL_ACCESSOR (CONNECTORID UNIQUEIDENTIFIER NOT NULL, USERID UNIQUEIDENTIFIER NOT NULL, " +
                "NAME NVARCHAR(64) NOT NULL, VALUE NTEXT, PRIMARY KEY (CONNECTORID, USERID, NAME))",
            // The activity plug-in's tables (its query store): activity types per connector, the users they are scheduled for,
            // the transactions they were scheduled from, and per-connector per-user settings.
            "CREATE TABLE IF NOT EXISTS TBL_ABL_ACTIVITY (ABL_ACTIVITYID UNIQUEIDENTIFIER PRIMARY KEY, CONNECTOR_ENTITYID UNIQUEIDENTIFIER NOT NULL, " +
                "ISSELECTED BIT NOT NULL, QUERYVALUE NVARCHAR(64), DRIVERACTIVITYTYPE INT NOT NULL, ACTIVITYTYPEID SMALLINT NOT NULL, " +
                "REGARDING NVARCHAR(256), ACTIVITYPRIORITYID TINYINT NOT NULL, ISALARMED BIT NOT NULL, ALARMLEADMINUTES INT NOT NULL, " +
                "LAGDAYS INT NOT NULL, BANNERCOLOR INT NOT NULL, ORGANIZEUSERID UNIQUEIDENTIFIER NOT NULL)",
            "CREATE TABLE IF NOT EXISTS TBL_ABL_ACTIVITY_SCHEDULEDFOR (ABL_ACTIVITYID UNIQUEIDENTIFIER NOT NULL, SCHEDULEDFORID UNIQUEIDENTIFIER NOT NULL, " +
                "PRIMARY KEY (ABL_ACTIVITYID, SCHEDULEDFORID))",
            "CREATE TABLE IF NOT EXISTS TBL_ABL_ACTIVITY_LINK (EXTERNALID NVARCHAR(64) NOT NULL, ACTIVITYID UNIQUEIDENTIFIER NOT NULL, " +
                "ABL_ACTIVITYID UNIQUEIDENTIFIER NOT NULL, BACKOFFICE_RECORDID NVARCHAR(64), CREATEDATE DATETIME)",
            "CREATE TABLE IF NOT EXISTS TBL_ABL_SETTING (CONNECTOR_ENTITYID UNIQUEIDENTIFIER NOT NULL, USERID UNIQUEIDENTIFIER NOT NULL, " +
                "NAME NVARCHAR(64) NOT NULL, VALUE NVARCHAR(64), PRIMARY KEY (CONNECTOR_ENTITYID, USERID, NAME))"
        };

        // Logon, display name, role.
        private static readonly string[,] SeedUsers =
        {
            { "Pat", "Pat Morgan", "Administrator" },
            { "Sam", "Sam Ortiz", "Standard" },
            { "Robin", "Robin Lee", "Browse" }
        };

        // Name, phone, address, city, state, zip.
        private static readonly string[,] SeedCompanies =
        {
            { "Harbor Supply Co.", "555-0140", "12 Dock Road", "Portland", "OR", "97201" },
            { "Northfield Bakery", "555-0172", "8 Mill Street", "Northfield", "MN", "55057" }
        };

        // First name, last name, company (index into SeedCompanies, or empty), title, phone, e-mail.
        private static readonly string[,] SeedContacts =
        {
            { "Dana", "Whitfield", "0", "Purchasing Manager", "555-0141", "dana@harborsupply.example" },
            { "Marcus", "Bell", "0", "Owner", "555-0142", "marcus@harborsupply.example" },
            { "Elena", "Park", "1", "Head Baker", "555-0173", "elena@northfieldbakery.example" },
            { "Tom", "Fischer", "", "Consultant", "555-0199", "tom.fischer@mail.example" }
        };

        // The country of every seeded company and contact.
        private const string Country = "United States";

        public Database(string file)
        {
            File = System.IO.Path.GetFullPath(file);
            using (SqliteConnection connection = Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                foreach (string statement in Schema)
                    Execute(connection, statement);
                if (Convert.ToInt32(new SqliteCommand("SELECT COUNT(*) FROM TBL_USER", connection).ExecuteScalar()) == 0)
                    Seed(connection);
                transaction.Commit();
            }
        }

        public string File { get; private set; }

        public SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + File + ";Version=3;BinaryGUID=False");
            connection.Open();
            return connection;
        }

        /// <summary>Runs a query with its parameters (name, value, name, value...) and hands each row to the reader.</summary>
        public void Read(string sql, object[] parameters, Action<IDataRecord> row)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, parameters ?? new object[0]))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    row(reader);
            }
        }

        /// <summary>Runs a statement with its parameters (name, value, name, value...) on a connection of its own.</summary>
        public int Execute(string sql, params object[] parameters)
        {
            using (SqliteConnection connection = Open())
                return Execute(connection, sql, parameters);
        }

        public static int Execute(SqliteConnection connection, string sql, params object[] parameters)
        {
            using (SqliteCommand command = Command(connection, sql, parameters))
                return command.ExecuteNonQuery();
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, object[] parameters)
        {
            SqliteCommand command = new SqliteCommand(sql, connection);
            for (int i = 0; i < parameters.Length; i += 2)
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            return command;
        }

        private static void Seed(SqliteConnection connection)
        {
            DateTime now = DateTime.Now;
            Guid manager = Guid.Empty;
            for (int i = 0; i < SeedUsers.GetLength(0); i++)
            {
                Guid id = Guid.NewGuid();
                if (i == 0)
                    manager = id;
                Execute(connection, "INSERT INTO TBL_USER (USERID, USERLOGON, DISPLAYNAME, ROLE, ISACTIVE, USEACCOUNTINGLINK) " +
                    "VALUES (@ID, @LOGON, @NAME, @ROLE, 1, 1)",
                    "@ID", id, "@LOGON", SeedUsers[i, 0], "@NAME", SeedUsers[i, 1], "@ROLE", SeedUsers[i, 2]);
                // Each user's own contact record ("my record") has the user's ID.
                string[] name = SeedUsers[i, 1].Split(' ');
                Execute(connection, "INSERT INTO TBL_CONTACT (CONTACTID, FULLNAME, FIRSTNAME, LASTNAME, EDITDATE) VALUES (@ID, @NAME, @FIRST, @LAST, @NOW)",
                    "@ID", id, "@NAME", SeedUsers[i, 1], "@FIRST", name[0], "@LAST", name[1], "@NOW", now);
            }

            Guid[] companyIds = new Guid[SeedCompanies.GetLength(0)];
            for (int i = 0; i < companyIds.Length; i++)
            {
                companyIds[i] = Guid.NewGuid();
                Execute(connection, "INSERT INTO TBL_COMPANY (COMPANYID, NAME, PHONE, ADDRESS1, CITY, STATE, ZIP, COUNTRY, RECORDMANAGERID, EDITDATE) " +
                    "VALUES (@ID, @NAME, @PHONE, @ADDRESS, @CITY, @STATE, @ZIP, @COUNTRY, @MANAGER, @NOW)",
                    "@ID", companyIds[i], "@NAME", SeedCompanies[i, 0], "@PHONE", SeedCompanies[i, 1], "@ADDRESS", SeedCompanies[i, 2],
                    "@CITY", SeedCompanies[i, 3], "@STATE", SeedCompanies[i, 4], "@ZIP", SeedCompanies[i, 5], "@COUNTRY", Country, "@MANAGER", manager, "@NOW", now);
            }

            for (int i = 0; i < SeedContacts.GetLength(0); i++)
            {
                int company = SeedContacts[i, 2].Length == 0 ? -1 : int.Parse(SeedContacts[i, 2]);
                Execute(connection, "INSERT INTO TBL_CONTACT (CONTACTID, COMPANYID, FULLNAME, FIRSTNAME, LASTNAME, TITLE, COMPANY, PHONE, EMAIL, " +
                    "ADDRESS1, CITY, STATE, ZIP, COUNTRY, RECORDMANAGERID, EDITDATE) VALUES (@ID, @COMPANYID, @FULLNAME, @FIRST, @LAST, @TITLE, " +
                    "@COMPANY, @PHONE, @EMAIL, @ADDRESS, @CITY, @STATE, @ZIP, @COUNTRY, @MANAGER, @NOW)",
                    "@ID", Guid.NewGuid(), "@COMPANYID", company < 0 ? (object)null : companyIds[company],
                    "@FULLNAME", SeedContacts[i, 0] + " " + SeedContacts[i, 1], "@FIRST", SeedContacts[i, 0], "@LAST", SeedContacts[i, 1],
                    "@TITLE", SeedContacts[i, 3], "@COMPANY", company < 0 ? null : SeedCompanies[company, 0],
                    "@PHONE", SeedContacts[i, 4], "@EMAIL", SeedContacts[i, 5],
                    "@ADDRESS", company < 0 ? null : SeedCompanies[company, 2], "@CITY", company < 0 ? null : SeedCompanies[company, 3],
                    "@STATE", company < 0 ? null : SeedCompanies[company, 4], "@ZIP", company < 0 ? null : SeedCompanies[company, 5],
                    "@COUNTRY", Country, "@MANAGER", manager, "@NOW", now);
            }
        }
    }
}
