/*
 * Holds one named query parameter with a fixed DbType and a nullability flag. The Value setter
 * stores an object only when its runtime type fits the DbType, and throws ArgumentException
 * otherwise. Nullable parameters turn null and DBNull into a stored null. Clone copies every field
 * into a new instance, and ToString builds a short label from the name and type.
 */
using System;
using System.Data.SqlTypes;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace QBActivityPlugin
{
	/// <summary>
	/// Summary description for Parameter.
	/// </summary>
	public class Parameter : ICloneable
	{
		private string			name;
		private DbType			type;
		private bool			isNullable;
		private Object			pValue;

		/// <summary>
		/// Used only by Clone, which then fills every field itself.
		/// </summary>
		private Parameter()
		{
		}

		//Used when creating the collection
		internal Parameter( string name, DbType Type, bool isNullable )
		{
			this.name		= name;
			this.type		= Type;
			this.isNullable	= isNullable;
			if( this.IsNullable )
			{
				this.pValue = null;
			}
		}

		#region ICloneable Members

		public object Clone()
		{
			Parameter clone = new Parameter();
			// Name must be non-null here. The value is copied by reference, so a byte[] value is
			// shared between the original and the clone.
			clone.name		= (string)this.name.Clone();
			clone.type		= this.type;
			clone.isNullable= this.isNullable;
			clone.pValue	= this.pValue;
			return( (object)clone );
		}

		#endregion

		public string Name
		{
			get
			{
				return( this.name );
			}
			set
			{
				this.name = value;
			}
		}

		public DbType DbType
		{
			get
			{
				return( this.type );
			}
		}

		public Object Value
		{
			get
			{
				return( this.pValue );
			}
			set
			{
				// For a nullable parameter, null or DBNull is stored as null and the type check is
				// skipped. A non-nullable parameter given null falls through to the chain, where
				// only DbType.Object accepts it; every other type throws.
				if( this.isNullable )
				{
					if( value == null || value == DBNull.Value )
					{
						pValue = null;
						return;
					}
				}

				bool exception = false;

				// Each branch pairs one DbType with the exact CLR type it accepts, and no
				// conversion is attempted. For example, DbType.Int32 with 5 stores 5, but 5L fails
				// every branch and throws. Currency accepts decimal or float, and Date, Time and
				// DateTime all accept DateTime.
				if( this.DbType == DbType.AnsiString
					&& value is string )
					pValue = ((string)value);
				else if( this.DbType == DbType.Binary
					&& value is byte[] )
					pValue = ((byte[])value);
				else if( this.DbType == DbType.Boolean
					&& value is bool )
					pValue = ((bool)value);
				else if( this.DbType == DbType.Currency
					&& value is decimal )
					pValue = ((decimal)value);
				else if( this.DbType == DbType.Currency
					&& value is float )
					pValue = ((float)value);
				else if( this.DbType == DbType.Date
					&& value is DateTime )
					pValue = ((DateTime)value);
				else if( this.DbType == DbType.Decimal
					&& value is decimal )
					pValue = ((decimal)value);
				else if( this.DbType == DbType.Double
					&& value is double )
					pValue = ((double)value);
				else if( this.DbType == DbType.Guid
					&& value is Guid )
					pValue = ((Guid)value);
				else if( this.DbType == DbType.Int16
					&& value is Int16 )
					pValue = ((Int16)value);
				else if( this.DbType == DbType.Int32
					&& value is Int32 )
					pValue = ((Int32)value);
				else if( this.DbType == DbType.Int64
					&& value is Int64 )
					pValue = ((Int64)value);
				else if( this.DbType == DbType.Object )
					pValue = value;
				else if( this.DbType == DbType.Byte
					&& value is byte )
					pValue = ((byte)value);
				else if( this.DbType == DbType.SByte
					&& value is sbyte )
					pValue = ((sbyte)value);
				else if( this.DbType == DbType.Single
					&& value is Single )
					pValue = ((Single)value);
				else if( this.DbType == DbType.String
					&& value is string )
					pValue = ((string)value);
				else if( this.DbType == DbType.Time
					&& value is DateTime )
					pValue = ((DateTime)value);
				else if( this.DbType == DbType.UInt16
					&& value is UInt16 )
					pValue = ((UInt16)value);
				else if( this.DbType == DbType.UInt32
					&& value is UInt32 )
					pValue = ((UInt32)value);
				else if( this.DbType == DbType.UInt64
					&& value is UInt64 )
					pValue = ((UInt64)value);
				else if( this.DbType == DbType.VarNumeric
					&& value is decimal )
					pValue = ((decimal)value);
				else if( this.DbType == DbType.DateTime
					&& value is DateTime )
					pValue = ((DateTime)value);
				else if( this.DbType == DbType.StringFixedLength
					&& value is string )
					pValue = ((string)value);
				else
					exception = true;
				
				// On failure, pValue keeps its previous value.
				if(exception)
					throw new ArgumentException("Bad data type");
			}
		}

		public bool IsNullable
		{
			get
			{
				return( this.isNullable );
			}
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			result.Append("[@Parameter] ");
			result.Append( this.Name );
			result.Append("(");
			result.Append(this.type);
			result.Append(")");
			return( result.ToString() );
		}
	}
}
