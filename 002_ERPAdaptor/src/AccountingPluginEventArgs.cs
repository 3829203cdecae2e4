using System;
using Act.UI.Core;

namespace ERPAdaptor
{
	/// <summary>
	/// All event args passed from ERPAdaptor to Connector
	/// </summary>
	public class AccountingPluginEventArgs: EventArgs
	{
		#region local vars 
		private string strDrivername;
		private string strVendor;
		private Act.UI.Core.CommandBarButton accountingMenu;
		private string dbConnectionString;
		private Guid guidCurrentDriver;
		private ERPHelp pHelp;
		#endregion //local vars

		#region constructor and properties

		/// <summary>
        /// The AccountingPluginEventArgs classes constructor
		/// </summary>
		/// <param name="strDrivername">string with the name of the driver to be used</param>
		/// <param name="strVendor">string with the name of the vendor</param>
		/// <param name="accountingMenu">the CommandBarButton to use as a root for the accounting menu</param>
		/// <param name="dbConnectionString">datbase connection information</param>
		/// <param name="guidCurrentDriver">Guid of the driver to be used</param>
		/// <param name="pHelp">help file manager</param>
		public AccountingPluginEventArgs( string strDrivername, string strVendor, 
			ref CommandBarButton accountingMenu, string dbConnectionString, Guid guidCurrentDriver, ERPHelp pHelp)
		{
			this.strDrivername		= strDrivername;
			this.strVendor			= strVendor;
			this.guidCurrentDriver	= guidCurrentDriver;
			this.accountingMenu		= accountingMenu;
			this.dbConnectionString = dbConnectionString;

			this.pHelp	= pHelp;
		}

		/// <summary>
		/// Database connection string
		/// </summary>
		public string ConnectionString
		{
			get
			{
				return this.dbConnectionString;
			}
		}

		/// <summary>
		/// Driver name
		/// </summary>
		public string DriverName
		{
			get
			{
				return this.strDrivername;
			}
		}

		/// <summary>
		/// Vendor name
		/// </summary>
		public string Vendor
		{
			get
			{
				return this.strVendor;
			}
		}

		/// <summary>
		/// Current driver
		/// </summary>
		public Guid CurrentDriver
		{
			get
			{
				return this.guidCurrentDriver;
			}
		}
	
		/// <summary>
		/// CommandBarButton to use as a root for the accounting menu
		/// </summary>
		public CommandBarButton Menu
		{
			get
			{
				return this.accountingMenu;
			}
		}
	
		/// <summary>
		/// Help file manager
		/// </summary>
		public ERPHelp ERPHelp
		{
			get
			{
				return this.pHelp;
			}
		}
		#endregion
	} // end class
} //end namespace
