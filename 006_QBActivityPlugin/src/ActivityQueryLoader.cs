namespace QBActivityPlugin 
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Collections;
	using System.Windows.Forms;
	using System.IO;
	using System.Xml;
	using System.Reflection;

	/// <summary>
	/// Provides access to and parses an embedded xml document to return SQL 
	/// queries based on a specified key name.
	/// </summary>
	/// <remarks>
	/// * Limitations *
	/// Does not handle overrides or multiple versions of the same command
	/// Does not check for SQL injection
	/// 
	/// </remarks>
	public class ActivityQueryLoader : IDisposable 
	{
		#region "XPath/XML Constants"

		// XPath expressions
		private const string COMMAND_XPATH = "./ActCommands/ActCommand";
		private const string PARAM_XPATH = "./ActParameters/ActParameter";
		// Element attributes
		private const string COMMAND_ATTRIB_NAME = "Name";
		private const string COMMAND_ATTRIB_TYPE = "Type";
		private const string COMMAND_TEXT_XPATH = "./Text";
		private const string COMMAND_DESC_XPATH = "./Description";
		private const string PARAM_ATTRIB_NAME = "Name";
		private const string PARAM_ATTRIB_TYPE = "Type";
		private const string PARAM_ATTRIB_NULL = "IsNullable";

		private const string EMBEDDED_RESOURCE = "ActivityQueryStore.xml";
		#endregion

		private Hashtable commands;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActivityQueryLoader"/> class.
		/// Parses the commands in the Embedded file.
		/// </summary>
		public ActivityQueryLoader() 
		{
			try 
			{
				commands = new Hashtable();
				ParseCommands();
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// The names of the different sql commands/statements 
		/// that are stored in the db.
		/// </summary>
		public Hashtable Commands 
		{
			get {return commands;}
		} 

		#region "Methods for loading/parsing of the queries"
		/// <summary>
		/// Extracts and loads the queries from the embedded file.
		/// </summary>
		private void ParseCommands() 
		{
			Stream resource = null;
			try 
			{
				resource = GetResourceFile();
				using (XmlTextReader rdr = new XmlTextReader(resource)) 
				{
					rdr.XmlResolver = null;
					XmlDocument doc = new XmlDocument();
					doc.Load(rdr);
					XmlElement docElement = doc.DocumentElement;
					XmlNodeList xmlCommands = docElement.SelectNodes(COMMAND_XPATH);
					foreach (XmlNode xmlCommand in xmlCommands) 
					{
						ParseCommand(xmlCommand);
					}
				} 
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
			finally 
			{
				if (resource != null) 
				{
					resource.Close();
				}
			}
		}

		/// <summary>
		/// Gets the stream for the embedded resource.
		/// </summary>
		/// <returns>The stream</returns>
		private Stream GetResourceFile() 
		{
			Stream resStream = null;
			Assembly theAssembly = Assembly.GetExecutingAssembly();
			string[] resources = theAssembly.GetManifestResourceNames();
			try 
			{
				resStream = theAssembly.GetManifestResourceStream(
					"QBActivityPlugin.QBActivityDataStore.ActivityQueryStore.xml");
			}
			catch (ArgumentException ex) 
			{
				MessageBox.Show(ex.Message);
			}
			finally 
			{
				if (resStream == null) 
				{
					throw new ArgumentException("Failed to locate resource");
				}
			}
			return resStream;
		}

		/// <summary>
		/// Parses a command from the embedded resource and stores it in internal cache
		/// </summary>
		/// <param name="xmlCommand">The node that contains the command.</param>
		private void ParseCommand(XmlNode xmlCommand) 
		{
			// Get the command attributes
			string name = null;
			string text = null;
			string desc = null;
			CommandType commType;
			Command cmd = null;
			try 
			{
				name = xmlCommand.Attributes[COMMAND_ATTRIB_NAME].InnerText;
				commType = (CommandType)Enum.Parse(typeof(CommandType), xmlCommand.Attributes[COMMAND_ATTRIB_TYPE].InnerText, true); 

				// Get command text
				XmlNode xmlText = xmlCommand.SelectSingleNode(COMMAND_TEXT_XPATH);
				text = xmlText.InnerText;
				XmlNode xmlDesc = xmlCommand.SelectSingleNode(COMMAND_DESC_XPATH);
				desc = xmlDesc.InnerText;

				// Get parameters
				XmlNodeList xmlParameters = xmlCommand.SelectNodes(PARAM_XPATH);
				ParameterCollection parameters = new ParameterCollection();
				foreach (XmlNode xmlParameter in xmlParameters) 
				{
					parameters.Add(ParseParameter(xmlParameter));
				}
				
				// Create and add Command
				cmd = new Command(name, text, desc, parameters, commType);
				if (cmd.IsValid) 
				{
					if (commands.ContainsKey(cmd.Name)) 
					{
						MessageBox.Show("Duplicate");
					} 
					else 
					{
						commands.Add(cmd.Name, cmd);
					}
				} 
				else 
				{
					MessageBox.Show("Command Aborted");
				}
			} 
			catch (Exception) 
			{
				MessageBox.Show("Command Aborted");
			}
		}

		/// <summary>
		/// Parses a parameter from the embedded resource.
		/// </summary>
		/// <param name="xmlParameter">The xmlparameter node</param>
		/// <returns>The parameter that was parsed.</returns>
		private Parameter ParseParameter(XmlNode xmlParameter) 
		{
			DbType dbType;
			bool nullable;
			string name = null;
			try 
			{
				name = xmlParameter.Attributes[PARAM_ATTRIB_NAME].InnerText;
				dbType = (DbType)Enum.Parse(typeof(DbType), xmlParameter.Attributes[PARAM_ATTRIB_TYPE].InnerText, true);
				nullable = Boolean.Parse(xmlParameter.Attributes[PARAM_ATTRIB_NULL].InnerText);
				return new Parameter(name, dbType, nullable);
			} 
			catch (ArgumentException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw ex;
			}
		}
		#endregion

		/// <summary>
		/// Maps the parameters to the sqlCommand object
		/// </summary>
		/// <param name="cmd">The Command Object</param>
		/// <param name="sqlCommand">The SqlCommand Object</param>
		public void MapParameters(Command cmd, SqlCommand sqlCommand) 
		{
			foreach (Parameter commandParameter in cmd.Parameters) 
			{
				SqlParameter parameter = sqlCommand.CreateParameter();
				parameter.IsNullable = commandParameter.IsNullable;
				parameter.DbType = commandParameter.DbType;
				parameter.ParameterName = "@" + commandParameter.Name;
				if (commandParameter.Value == null) 
				{
					parameter.Value = DBNull.Value;
				}
				else 
				{
					parameter.Value = commandParameter.Value;
				}
				sqlCommand.Parameters.Add(parameter);
			}
		}

		
		/// <summary>
		/// Cleanup
		/// </summary>
		public void Dispose() 
		{
		}
	}
}
