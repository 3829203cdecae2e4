using System;

namespace ERPAdaptor
{
	/// <summary>
	/// Summary description for RemindMeArgs.
	/// </summary>
	public class RemindMeArgs : EventArgs
	{
		private bool bShow;

		public RemindMeArgs() : base()
		{
		}

		public bool Visible
		{
			get { return bShow;}
			set { bShow = value;}
		}
	}
}
