/*
 * Holds one named data command: its text, description, timeout, table name, error text and a
 * parameter collection supplied by the caller. Callers append or insert typed parameters into that
 * collection. Both the public constructor and Clone start from the private constructor, which sets
 * empty strings and the default timeout. Clone makes a new command that copies the scalar fields
 * and asks the parameter collection to clone itself. Disposal only sets a flag, and error text can
 * be set only from inside the assembly through SetErrorText.
 */
using System;
using System.Data;
using System.Text;

namespace QBActivityPlugin
{
	public class Command : IDisposable, ICloneable
	{
		#region DEFINES...

		/// <summary>
		/// Starting timeout for every command built by either constructor, kept until
		/// CommandTimeout is set.
		/// </summary>
		private const int DEFAULT_COMMAND_TIMEOUT = 30;

		#endregion

		#region FIELDS...

		/// <summary>
		/// Holds the caller's collection by reference, because the constructor does not copy it, so
		/// parameters added through CreateParameter or InsertParameter also show up in the caller's
		/// collection.
		/// </summary>
		private ParameterCollection	parameters;
		private string				name;
		private string				text;
		private string				description;
		private string				errorMessage;
		private string				tableName;
		private bool				isValid;
		/// <summary>
		/// Set on every Dispose(bool) call and copied by Clone, so a clone of a disposed command is
		/// also marked disposed.
		/// </summary>
		private bool				isDisposed;
		private string				connectionString;
		private int					timeout;

		#endregion

		#region CONSTRUCTOR...

		/// <summary>
		/// Reached directly only from Clone, which then overwrites the defaults with the source
		/// command's values.
		/// </summary>
		private Command()
		{
			this.name = string.Empty;
			this.text = string.Empty;
			this.description = string.Empty;
			this.errorMessage = string.Empty;
			this.tableName = string.Empty;
			this.timeout = DEFAULT_COMMAND_TIMEOUT;
			this.isDisposed = false;
		}

		/// <summary>
		/// Chains to this() first so that error text, table name and timeout, which the caller does
		/// not supply, get their defaults; a null argument replaces the empty-string default with
		/// null.
		/// </summary>
		public Command( string name, string text, string description, ParameterCollection parameters, CommandType type ) : this()
		{
			this.name = name;
			this.text = text;
			this.description = description;
			this.parameters = parameters;
		}

		#endregion

		#region ICloneable implementation...

		public object Clone()
		{
			Command clone = new Command();

			// The public constructor may have stored nulls, and calling Clone on a null string
			// would throw. A null source field is skipped, so the copy keeps the empty string from
			// the private constructor: a command built with a null description clones to one whose
			// Description is "".
			if( this.name != null )
			{
				// String.Clone returns the same instance, so the copy shares these immutable
				// strings.
				clone.name = (string)this.name.Clone();
			}
			if( this.text != null )
			{
				clone.text = (string)this.text.Clone();
			}
			if( this.description != null )
			{
				clone.description = (string)this.description.Clone();
			}
			if( this.errorMessage != null )
			{
				clone.errorMessage = (string)this.errorMessage.Clone();
			}
			if( this.tableName != null )
			{
				clone.tableName = (string)this.tableName.Clone();
			}
			clone.timeout = this.timeout;
			clone.isValid = this.isValid;
			clone.isDisposed = this.isDisposed;
			// This is the only member copied through its own Clone. Unlike the strings it has no
			// null check, so a command must hold a non-null collection before it is cloned.
			clone.parameters = (ParameterCollection)this.parameters.Clone();

			return clone;
		}

		#endregion

		#region PROPERTIES...

		internal string ConnectionString
		{
			get{ return this.connectionString; }
			set{ this.connectionString = value; }
		}

		/// <summary>
		///  Allows you to set/get the timeout for the command.  By default, the
		///  timeout value is 30 seconds.
		/// </summary>
		public int CommandTimeout
		{
			get{ return this.timeout; }
			set{ this.timeout = value; }
		}

		/// <summary>
		///  Gets the command name.
		/// </summary>
		public string Name
		{
			get{ return this.name; }
		}

		/// <summary>
		///  Gets or sets the full name of the table being operated on by the command.
		/// </summary>
		public string TableName
		{
			get{ return this.tableName; }
			set{ this.tableName = value; }
		}

		/// <summary>
		///  Text to be executed by this command.  Typically this will be a Stored
		///  procedure name, table name, or a view name.  If this is a text command
		///  then this will be the full text of the query.
		/// </summary>
		public string Text
		{
			get{ return this.text; }
			set{ this.text = value; }
		}

		/// <summary>
		///  Error text set for the command.
		/// </summary>
		public string ErrorText
		{
			get{ return this.errorMessage; }
		}

		/// <summary>
		///  Indicates whether this is a valid command.  Always returns true.
		/// </summary>
		public bool IsValid
		{
			get{ return true; }
		}

		/// <summary>
		///  Returns a description of the command and what it does.
		/// </summary>
		public string Description
		{
			get{ return this.description; }
		}

		/// <summary>
		///  Creates a parameter of the type DbType.
		/// </summary>
		/// <param name="name">
		///  The name of parameter being created.
		/// </param>
		/// <param name="type">
		///  the type of parameter.  This uses standard ADO defines, which are then
		///  converted to native types when processing.
		/// </param>
		/// <param name="isNullable">
		///  Whether this parameter should allow NULL data, or throw exceptions when
		///  Null is passed (and the underlying database table doesn't allow nulls).
		/// </param>
		public Parameter CreateParameter( string name, DbType type, bool isNullable )
		{
			// The parameter is added to the shared collection and also returned, so the caller can
			// keep setting its properties after it is already in the collection.
			Parameter param = new Parameter( name, type, isNullable );
			this.parameters.Add( param );
			return param;
		}

		/// <summary>
		///  Creates a parameter of the type DbType.
		/// </summary>
		/// <param name="name">
		///  The name of parameter being created.
		/// </param>
		/// <param name="type">
		///  the type of parameter.  This uses standard ADO defines, which are then
		///  converted to native types when processing.
		/// </param>
		/// <param name="isNullable">
		///  Whether this parameter should allow NULL data, or throw exceptions when
		///  Null is passed (and the underlying database table doesn't allow nulls).
		/// </param>
		/// <param name="value">
		///  Value to be assigned to the parameter.
		/// </param>
		public Parameter CreateParameter( string name, DbType type, bool isNullable, object value )
		{
			Parameter param = new Parameter( name, type, isNullable );
			// The value is assigned before the parameter is added, so the collection never holds
			// this parameter without its value.
			param.Value = value;
			this.parameters.Add( param );
			return param;
		}

		/// <summary>
		///  Creates a parameter of the type DbType.
		/// </summary>
		/// <param name="name">
		///  The name of parameter being created.
		/// </param>
		/// <param name="type">
		///  the type of parameter.  This uses standard ADO defines, which are then
		///  converted to native types when processing.
		/// </param>
		/// <param name="isNullable">
		///  Whether this parameter should allow NULL data, or throw exceptions when
		///  Null is passed (and the underlying database table doesn't allow nulls).
		/// </param>
		/// <param name="value">
		///  Value to be assigned to the parameter.
		/// </param>
		/// <param name="idx">
		///   Position to add the parameter in the parameters collection.
		/// </param>
		public Parameter InsertParameter( string name, DbType type, bool isNullable, object value, int idx )
		{
			Parameter param = new Parameter( name, type, isNullable );
			param.Value = value;
			// ParameterCollection.Insert takes the parameter first and the position second. How an
			// out-of-range idx is handled is decided inside that method.
			this.parameters.Insert( param, idx );

			return param;
		}

		/// <summary>
		///  Creates a parameter of the type DbType.
		/// </summary>
		/// <param name="name">
		///  The name of parameter being created.
		/// </param>
		/// <param name="type">
		///  the type of parameter.  This uses standard ADO defines, which are then
		///  converted to native types when processing.
		/// </param>
		/// <param name="isNullable">
		///  Whether this parameter should allow NULL data, or throw exceptions when
		///  Null is passed (and the underlying database table doesn't allow nulls).
		/// </param>
		/// <param name="idx">
		///   Position to add the parameter in the parameters collection.
		/// </param>
		public Parameter InsertParameter( string name, DbType type, bool isNullable, int idx )
		{
			Parameter param = new Parameter( name, type, isNullable );
			this.parameters.Insert( param, idx );
			return param;
		}

		public ParameterCollection Parameters
		{
			get{ return this.parameters; }
		}

		public override string ToString()
		{
			StringBuilder buffer = new StringBuilder();
			// A name of "GetInvoices" and text of "spInvoices" give "[Command] GetInvoices -
			// spInvoices". A null name or text appends nothing, leaving only the separators.
			buffer.Append( "[Command] " );
			buffer.Append( this.Name );
			buffer.Append( " - " );
			buffer.Append( this.Text );
			return buffer.ToString();
		}

		#endregion

		#region IDisposable implementation...

		/// <summary>
		/// Runs only when Dispose() was never called, because Dispose suppresses finalization. It
		/// passes false, so managed references are not touched from the finalizer thread.
		/// </summary>
		~Command()
		{
			this.Dispose( false );
		}

		/// <summary>
		///  Deallocate any resources associated with this object.
		/// </summary>
		public void Dispose()
		{
			this.Dispose( true );
			// Removes the object from the finalization queue so the finalizer cannot run a second
			// disposal.
			GC.SuppressFinalize( this );
		}

		/// <summary>
		///  Implementation of IDisposable...
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			// The disposing branch does no work, so the only effect is the flag set below. That
			// flag is set whether or not the object was already disposed, so repeated calls have
			// no further effect.
			if( !this.isDisposed )
			{
				if( disposing )
				{
					// nothing here, since this object only has managed references
				}
			}

			this.isDisposed = true;
		}

		#endregion

		#region INTERNAL FUNCTIONALITY...

		/// <summary>
		///  Sets error information for the command.
		/// </summary>
		/// <param name="text">
		///  Error message corresponding to what's wrong with the command.
		/// </param>
		internal void SetErrorText( string text )
		{
			// Besides Clone, this is the only place that writes errorMessage; ErrorText exposes it
			// read-only.
			this.errorMessage = text;
		}

		#endregion

	}
}
