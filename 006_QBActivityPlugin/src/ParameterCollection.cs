/*
 * Keeps parameters in insertion order alongside a parallel list of their upper-cased names, kept
 * at the same indexes. That key list lets Add refuse duplicate names without regard to case. The
 * string indexer scans the parameters with a case-insensitive compare, and Clone rebuilds the
 * collection from cloned parameters.
 */
using System;
using System.Collections;
using System.Windows.Forms;


namespace QBActivityPlugin
{
	/// <summary>
	/// Summary description for ParameterCollection.
	/// </summary>
	public class ParameterCollection : IEnumerable, ICloneable
	{
		private ArrayList	parameters;
		private ArrayList	keys;

		internal ParameterCollection()
		{
			this.parameters	= new ArrayList();
			this.keys		= new ArrayList();
		}

		public object Clone()
		{
			ParameterCollection clone = new ParameterCollection();
			foreach(Parameter p in this.parameters)
			{
				// Each copy goes through Add, so the clone gets its own key list.
				clone.Add((Parameter)p.Clone() );
			}
			return( (object)clone );
		}

		// CALLER MUST check parameter fixed or not!!!!
		internal void Add (Parameter parameter)
		{
			// Names are compared upper-cased, so "linkId" and "LINKID" collide. A duplicate is not
			// added; a message box is shown instead.
			if (!this.keys.Contains (parameter.Name.ToUpper()))
			{
				this.parameters.Add (parameter);
				this.keys.Add (parameter.Name.ToUpper());
			}
			else
			{
				MessageBox.Show("ParameterCollection.InvalidParameter");
			}
		}

		public void Remove(int index)
		{
			// The parameter is read before removal so that its key can be removed too.
			Parameter parameter = (Parameter)this.parameters[index];
			this.parameters.RemoveAt(index);
			this.keys.Remove(parameter.Name.ToUpper());
		}

		public void Remove( Parameter parameter )
		{
			this.parameters.Remove( parameter );
			this.keys.Remove( parameter.Name.ToUpper() );
		}

		// CALLER MUST check parameter fixed or not!!!!
		internal void Insert (Parameter parameter,
			int   idx)
		{
			// Unlike Add, no duplicate check is made here.
			this.parameters.Insert (idx, parameter);
			this.keys.Insert (idx, parameter.Name.ToUpper());
		}

		// CALLER MUST check parameter fixed or not!!!!
		public void Clear ()
		{
			this.parameters.Clear();
			this.keys.Clear();
		}

		// count
		public int Count
		{
			get
			{
				return this.parameters.Count;
			}
		}

		// Indexers
		public Parameter this [int index]
		{
			get
			{
				return ((Parameter)this.parameters [index]);
			}
		}

		public Parameter this[string parameterName]
		{
			get
			{
				Parameter p = null;
				// p is reset after each miss, so it is null after the loop only when no name
				// matched.
				for (int i=0 ; i < this.Count ; i++)
				{
					p = this[i];
					if (String.Equals(p.Name, parameterName, StringComparison.CurrentCultureIgnoreCase))
					{
						break;
					}
					p = null;
				 }

				if (p == null) 
				{
					throw new ArgumentException ("ParameterCollection.InvalidParameter", parameterName);
				}

				return p;
			}
		}

		public IEnumerator GetEnumerator ()
		{
			return this.parameters.GetEnumerator();
		}

		
	}
}
