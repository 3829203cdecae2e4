using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Act.Framework.BusinessLink.Synchronization.Logging;

namespace QuickbooksConnector {
	/// <summary>
	/// Manages a connection to QuickBooks.
	/// </summary>
	public class Session {
		static RotatingTracer _tracer;
		#region Member Variables
		ResourceManager _strings;
		static CompanyInfo _company;
		static string _database;
        public static bool IsCanadian;

		private QuickbooksConnection qbConnection;
		private bool isQBConnected;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the name of the database.
		/// </summary>
		/// <value>The name of the database.</value>
		public string DatabaseName{
			get{ return _database;}
			set{_database = value;}
		}

		/// <summary>
		/// Gets a reference to the global resource manager.
		/// </summary>
		/// <value>The resource manager.</value>
		public ResourceManager Strings {
			get { return _strings; }
		}

		/// <summary>
		/// Gets the company information.
		/// </summary>
		/// <value>The company.</value>
		public CompanyInfo Company {
			get { return _company; }
		}
		#endregion

		private bool _initializing = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="Session"/> class.
		/// </summary>
		public Session() {
			_strings = new ResourceManager("QuickbooksConnector.Properties.Resources", Assembly.GetExecutingAssembly());
			_tracer = RotatingTracer.Instance;

		}

		~Session(){
			Disconnect();
		}

		/// <summary>
		/// Disconnects from the database without shutting down Quickbooks.
		/// </summary>
		public void Disconnect() {
			if (isQBConnected) {
				if (qbConnection != null) {
					try {
						qbConnection.Disconnect();						
					} catch (Exception e) {
						RotatingTracer.Instance.WriteException(e.Message);
					}
					qbConnection = null;
				}
				isQBConnected = false;
			}
		}

		/// <summary>
		/// Initializes communication with Quickbooks and the specified database file.
		/// </summary>
		/// <remarks>Invoking this method pops up a modal dialog box warning the user about the app accessing the database.</remarks>
		/// <param name="databaseName">Name of the database.</param>
		public void Init(string databaseName) {
			Init(databaseName, true);
		}

		/// <summary>
		/// Initializes communication with Quickbooks and the specified database file.
		/// </summary>
		/// <param name="databaseName">Name of the database.</param>
		/// <param name="showConnectForm">if set to <c>true</c> [show connect form].</param>
		public void Init(string databaseName, bool showConnectForm) {
			_initializing = showConnectForm;
			_database = databaseName;
			GetCompany();
		}

		/// <summary>
		/// Refreshes the data model with current information from Quickbooks.
		/// </summary>
		public void Refresh() {
			GetCompany();
		}

		/// <summary>
		/// Gets the company file info.
		/// </summary>
		private void GetCompany() {
			_company = new CompanyInfo(this);
			_company.LoadFromQuickbooks();
		}

		/// <summary>
		/// Processes an XML request to Quickbooks and receives the response in an asynchronous manner.  
		/// </summary>
		/// <param name="requestXml">The request XML.</param>
		/// <returns></returns>
		public string ProcessRequest(string requestXml) {
			return ProcessRequest(requestXml, isQBConnected);
		}

		/// <summary>
		/// Processes an XML request to Quickbooks and receives the response in an asynchronous manner.  
		/// </summary>
		/// <param name="requestXml">The request XML.</param>
		/// <param name="keepAlive">if set to <c>true</c> [keep alive].</param>
		/// <returns></returns>
		public string ProcessRequest(string requestXml, bool keepAlive) {
			var response = string.Empty;

            if (string.IsNullOrEmpty(_database))
                throw new QuickbooksConnectorException("Unable to process request.  No current database");

			if (qbConnection == null || !isQBConnected) {
				qbConnection = new QuickbooksConnection(_database);
			}
			if (!isQBConnected || qbConnection.ConnectedDatabaseName == null) {
				isQBConnected = qbConnection.Connect(_initializing);
			}

			if (isQBConnected) {
				_initializing = false;
				try {
					response = qbConnection.ProcessRequest(requestXml);
				} catch (COMException ex) {
					RotatingTracer.Instance.WriteException(ex.Message);
				}
			}

			if (!keepAlive) {
				Disconnect();
			}

			return response;
		}
	}
}
