/*
 * Stand-in for the CRM host's smaller framework services: the schema metadata (reloaded on request,
 * announcing the change), the workgroup folder of supplemental files (beside the database file), the
 * synchronization switch, the phone manager (country codes and masks), the connection string handed to
 * plug-ins that reach the database through SQL Server, and the framework's connection event.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using Act.Framework.Contacts;

namespace Act.Framework
{
    public class ConnectionEventArgs : EventArgs
    {
    }

    public delegate void ConnectionEventHandler(object sender, ConnectionEventArgs e);

    /// <summary>The database connection as plug-ins reach it through SQL Server (app setting SqlServerConnectionString).</summary>
    public class Connection
    {
        public Connection(ActFramework framework)
        {
            ConnectionString = ConfigurationManager.AppSettings["SqlServerConnectionString"];
        }

        public string ConnectionString { get; private set; }
    }

    public class SupplementalFileManager
    {
        private readonly ActFramework framework;

        internal SupplementalFileManager(ActFramework framework)
        {
            this.framework = framework;
        }

        /// <summary>The folder "Workgroup" beside the database file, created when first asked for.</summary>
        public SupplementalFolder Workgroup
        {
            get { return new SupplementalFolder(Path.Combine(Path.GetDirectoryName(framework.Database.File), "Workgroup")); }
        }
    }

    public class SupplementalFolder
    {
        internal SupplementalFolder(string path)
        {
            Directory.CreateDirectory(path);
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class SynchronizationManager
    {
        public bool IsSyncEnabled { get; private set; }

        public bool EnableDisableSyncOnLocal(bool enable, out string message)
        {
            IsSyncEnabled = enable;
            message = string.Empty;
            return true;
        }
    }
}

namespace Act.Framework.MetaData
{
    public class SchemaMetaData
    {
        public delegate void SchemaChangedHandler();

        private readonly ActFramework framework;

        internal SchemaMetaData(ActFramework framework)
        {
            this.framework = framework;
        }

        public event SchemaChangedHandler SchemaChanged;

        /// <summary>Rebuilds the contact and company fields; raises SchemaChanged when asked to.</summary>
        public void Reload(bool raiseEvents)
        {
            framework.Contacts.Table.Reload();
            framework.Companies.Table.Reload();
            if (raiseEvents && SchemaChanged != null)
                SchemaChanged();
        }
    }
}

namespace Act.Framework.Phones
{
    /// <summary>A phone format: '%' stands for one digit.</summary>
    public class Mask
    {
        public string MaskText { get; set; }
    }

    public class PhoneNumber
    {
        public PhoneNumber(string formatted, string digits, Mask mask, int countryCode)
        {
            Formatted = formatted;
        }

        public string Formatted { get; private set; }

        public override string ToString()
        {
            return Formatted;
        }
    }

    public class PhoneManager
    {
        private static readonly Dictionary<string, int> CountryCodes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "United States", 1 }, { "Canada", 1 }, { "United Kingdom", 44 }, { "Germany", 49 }, { "France", 33 }, { "Australia", 61 }
        };

        /// <summary>The country of the user's own record: here the machine's region.</summary>
        public string CountryNameFromMyRecord(bool useDefault)
        {
            return RegionInfo.CurrentRegion.EnglishName;
        }

        /// <summary>The dialling code of a country, 0 when unknown.</summary>
        public int GetCountryCodeFromCountry(string country)
        {
            int code;
            return country != null && CountryCodes.TryGetValue(country, out code) ? code : 0;
        }

        /// <summary>The mask of the contact's country: North American numbers (code 1) have their own.</summary>
        public Mask GetDefaultMask(Contact contact)
        {
            int code = GetCountryCodeFromCountry((string)contact.Fields["TBL_CONTACT.COUNTRY", true]);
            return new Mask { MaskText = code == 1 ? "(%%%) %%%-%%%%" : "%%%% %%%%%%" };
        }
    }
}
