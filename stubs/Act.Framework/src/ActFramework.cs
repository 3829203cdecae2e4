/*
 * Stand-in for the CRM host's framework object: the database logged on to, its users and roles, and the
 * logged-on user; its contacts, companies, lookups and smaller services.
 */
using System;
using System.Collections.Generic;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using Act.Framework.MetaData;
using Act.Framework.Phones;
using Act.Framework.Users;

namespace Act.Framework
{
    public partial class ActFramework
    {
        public delegate void ConversionHandler(object sender, EventArgs e);

        public ActFramework()
        {
            Roles = new Roles();
            Users = new UserManager(this);
            Contacts = new ContactManager(this);
            Companies = new CompanyManager(this);
            Activities = new ActivityManager(this);
            Lookups = new LookupManager(this);
            PhoneManager = new PhoneManager();
            SchemaMetaData = new SchemaMetaData(this);
            SupplementalFileManager = new SupplementalFileManager(this);
            SynchronizationManager = new SynchronizationManager();
        }

        /// <summary>Raised when a database connection opens (at logon).</summary>
        public event ConnectionEventHandler Connect;

        /// <summary>Raised when a database has been converted from an older version; no conversion happens here.</summary>
        public event ConversionHandler Converted;

        public ContactManager Contacts { get; private set; }

        public CompanyManager Companies { get; private set; }

        public ActivityManager Activities { get; private set; }

        public LookupManager Lookups { get; private set; }

        public PhoneManager PhoneManager { get; private set; }

        public SchemaMetaData SchemaMetaData { get; private set; }

        public SupplementalFileManager SupplementalFileManager { get; private set; }

        public SynchronizationManager SynchronizationManager { get; private set; }

        /// <summary>The name of the database logged on to (its file name without extension).</summary>
        public string CurrentDatabase
        {
            get { return Database == null ? null : System.IO.Path.GetFileNameWithoutExtension(Database.File); }
        }

        public Roles Roles { get; private set; }

        public UserManager Users { get; private set; }

        public User CurrentUser { get; set; }

        public bool IsLoggedOn
        {
            get { return CurrentUser != null; }
        }

        internal Database Database { get; private set; }

        /// <summary>Opens the database file (created with its schema and seed records at first use) and logs the user on.</summary>
        public void LogOn(string databaseFile, string userLogOn)
        {
            Database = new Database(databaseFile);
            Users.Load();
            User user = Users.GetUser(userLogOn);
            if (user == null || !user.IsActive)
                throw new InvalidOperationException("No active user " + userLogOn + " in " + databaseFile);
            CurrentUser = user;
            if (Connect != null)
                Connect(this, new ConnectionEventArgs());
        }

        public void LogOff()
        {
            CurrentUser = null;
        }
    }
}

namespace Act.Framework.Users
{
    public class Role
    {
        public Role(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Roles
    {
        public readonly Role Role_Administrator = new Role("Administrator");
        public readonly Role Role_Manager = new Role("Manager");
        public readonly Role Role_Standard = new Role("Standard");
        public readonly Role Role_Restricted = new Role("Restricted");
        public readonly Role Role_Browse = new Role("Browse");

        internal Role GetRole(string name)
        {
            foreach (Role role in new[] { Role_Administrator, Role_Manager, Role_Standard, Role_Restricted, Role_Browse })
                if (role.Name == name)
                    return role;
            return Role_Standard;
        }
    }

    public class User
    {
        public User(string userLogOn, Role role)
        {
            UserLogOn = userLogOn;
            Role = role;
        }

        public Guid ID { get; internal set; }

        public string UserLogOn { get; private set; }

        public string DisplayName { get; internal set; }

        public Role Role { get; set; }

        internal bool IsActive { get; set; }

        public bool UseAccountingLink { get; internal set; }

        /// <summary>Records whether the user may use the accounting link.</summary>
        public void SetUseAccountingLink(UserManager users, bool allowed)
        {
            users.SaveUseAccountingLink(this, allowed);
        }
    }

    /// <summary>The users of the database logged on to (TBL_USER).</summary>
    public class UserManager
    {
        private readonly ActFramework framework;
        private readonly List<User> users = new List<User>();

        public delegate void AccountingPermissionChanged(string userName, bool allowed);

        public delegate void BeforeRemoveUserEvent(User user);

        internal UserManager(ActFramework framework)
        {
            this.framework = framework;
        }

        public event AccountingPermissionChanged OnAccountingPermissionChanged;

        public event BeforeRemoveUserEvent OnBeforeRemoveUser;

        public User[] ActiveUsers
        {
            get { return users.FindAll(u => u.IsActive).ToArray(); }
        }

        internal User[] AllUsers
        {
            get { return users.ToArray(); }
        }

        public User GetUser(string userLogOn)
        {
            return users.Find(u => string.Equals(u.UserLogOn, userLogOn, StringComparison.OrdinalIgnoreCase));
        }

        public User GetUser(Guid id)
        {
            return users.Find(u => u.ID == id);
        }

        internal void SaveUseAccountingLink(User user, bool allowed)
        {
            framework.Database.Execute("UPDATE TBL_USER SET USEACCOUNTINGLINK = @ALLOWED WHERE USERID = @ID", "@ALLOWED", allowed, "@ID", user.ID);
            user.UseAccountingLink = allowed;
        }

        /// <summary>Grants or withdraws the user's accounting-link permission and announces the change.</summary>
        internal void ChangeAccountingPermission(User user, bool allowed)
        {
            SaveUseAccountingLink(user, allowed);
            if (OnAccountingPermissionChanged != null)
                OnAccountingPermissionChanged(user.UserLogOn, allowed);
        }

        /// <summary>Announces the removal, then deletes the user.</summary>
        internal void RemoveUser(User user)
        {
            if (OnBeforeRemoveUser != null)
                OnBeforeRemoveUser(user);
            framework.Database.Execute("DELETE FROM TBL_USER WHERE USERID = @ID", "@ID", user.ID);
            users.Remove(user);
        }

        internal void Load()
        {
            users.Clear();
            framework.Database.Read("SELECT USERID, USERLOGON, DISPLAYNAME, ROLE, ISACTIVE, USEACCOUNTINGLINK FROM TBL_USER ORDER BY USERLOGON", null,
                r => users.Add(new User(r.GetString(1), framework.Roles.GetRole(r.GetString(3)))
                {
                    ID = r.GetGuid(0),
                    DisplayName = r.GetString(2),
                    IsActive = r.GetBoolean(4),
                    UseAccountingLink = r.GetBoolean(5)
                }));
        }
    }
}
