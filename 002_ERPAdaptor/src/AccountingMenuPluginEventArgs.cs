using System;

namespace ERPAdaptor
{
	/// <summary>
	/// 
	/// </summary>
	public class AccountingMenuPluginEventArgs: EventArgs
	{
		#region local vars
		private MenuState m_enumMenuState;
		#endregion

		#region constructor and properties

		/// <summary>
        /// The AccountingMenuPluginEventArgs classes constructor.
		/// </summary>
		/// <param name="enumMenuState">MenuState information about the accounting package.</param>
		public AccountingMenuPluginEventArgs( MenuState enumMenuState )
		{
            this.m_enumMenuState = enumMenuState;
		}

		/// <summary>
		/// MenuState information about the accounting package
		/// </summary>
		public MenuState enumMenuState
		{
			get
			{
				return this.m_enumMenuState;
			}
		}

		#endregion constructor and properties

	} // end class
} //end namespace
