using System;
using Act.Framework.Users;
using Act.UI;
using Act.UI.Core;
using System.Runtime.InteropServices;
using ERPAdaptor;
using ERPAdaptor.Diagnostics;

namespace AccountingActivityPlugin
{
    [ComVisible(false)]
	public abstract class AccountingPluginBase : IPlugin
	{
		#region Data Members
		//Activator application.
		protected ActApplication actApplication = null;
		//Activator framework data.
		protected Act.Framework.ActFramework actFramework = null;
		//Exception or error messages.
		protected string strExceptionErrorMsg;
		private bool bRemoveCalled = false;

		//To enable Tracing information.
		private static bool bOPCOTrace = false;
		private static ERPTraceListener cALFTrace;
		#endregion
		#region Constructors
		public ActApplication ActApp
		{
			get
			{
				return actApplication;
			}
		}

		public Act.Framework.ActFramework Framework
		{
			get
			{
				return actFramework;
			}
		}

		public AccountingPluginBase()
		{
			OPCOTrace = ERPTraceListener.OPCOTrace;
			ALFTrace = ERPTraceListener.GetInstance();
		}

		public static bool OPCOTrace
		{
			get
			{
				return bOPCOTrace;
			}
			set
			{
				bOPCOTrace = value;
			}
		}

		public static ERPTraceListener ALFTrace
		{
			get
			{
				return cALFTrace;
			}
			set
			{
				cALFTrace = value;
			}
		}

		#endregion

		#region OnLoad
		/// <summary>
		/// OnLoad will be triggerred whenever the activator application is loaded.
		/// </summary>
		/// <param name="actApp">Activator application</param>
		public void OnLoad(ActApplication actApp)
		{
			if (OPCOTrace)
			{
				ALFTrace.WriteLine(new object[] {actApp});
			}

			actApplication = actApp;
			actFramework = actApplication.ActFramework;
			try
			{
				actApplication.BeforeLogoff += new EventHandler(OnBeforeLogoff);
				actApplication.AfterLogon += new EventHandler(OnAfterLogon);
				ActMessageHandler.PluginEventHandler += new ActMessageHandler.AsyncEventHandler(OnEvent);
				ActMessageHandler.PluginMenuEventHandler += new ActMessageHandler.AsyncMenuEventHandler(OnMenuStateChangeEvent);
			}
			catch(Exception e)
			{
				strExceptionErrorMsg = string.Format("Error in On Load {0} ", e.Message);
				if(OPCOTrace)
				{
					ALFTrace.WriteException(strExceptionErrorMsg);
				}
			}
			finally
			{
				if(OPCOTrace)
				{
					ALFTrace.WriteLine("\r\nLeaving OnLoad method");
				}
			}

		}
		#endregion

		/// <summary>
		/// Everytime the activator is unloaded the RemoveMessageHandlers() will get called, unless it was already called.
		/// </summary>
		public void OnUnLoad()
		{
			if(OPCOTrace)
			{
				ALFTrace.WriteLine("");
			}
			if(!bRemoveCalled)
			{
				RemoveMessageHandlers();
			}
		}



		protected void RemoveMessageHandlers()
		{
			if (OPCOTrace)
			{
				ALFTrace.WriteLine("");
			}
			try
			{
				if (actApplication != null)
				{
					actApplication.BeforeLogoff -= new EventHandler(OnBeforeLogoff);
					actApplication.AfterLogon -= new EventHandler(OnAfterLogon);
					ActMessageHandler.PluginEventHandler -= new ActMessageHandler.AsyncEventHandler(OnEvent);
					ActMessageHandler.PluginMenuEventHandler -= new ActMessageHandler.AsyncMenuEventHandler(OnMenuStateChangeEvent);
					bRemoveCalled = true;
				}
			}
			catch (Exception e)
			{
				if (OPCOTrace)
				{
					ALFTrace.WriteException(e);
				}
			}
		}

		/// <summary>
		/// OnAfterLogon will be triggerred whenever the activator application is logged in.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		public void OnAfterLogon(object sender, EventArgs args)
		{
			if(OPCOTrace)
			{
				ALFTrace.WriteLine(new object[] {sender,args});
			}
			try
			{
				//Adds the event handler for the event of OnUserDelete.
				Framework.Users.OnBeforeRemoveUser += new UserManager.BeforeRemoveUserEvent(OnRemoveUser);
			}
			catch(Exception e)
			{
				if(OPCOTrace)
				{
					ALFTrace.WriteLine(e.Message);
				}
			}
		}

		/// <summary>
		/// OnBeforeLogOff will be triggerred whenever the activator application is logged off.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		public void OnBeforeLogoff(object sender, EventArgs args)
		{
			if(OPCOTrace)
			{
				ALFTrace.WriteLine("Removing menus");
			}
			RemoveMenus();
			try
			{
				//Removes the event handler for the event of OnUserDelete
				Framework.Users.OnBeforeRemoveUser -= new UserManager.BeforeRemoveUserEvent(OnRemoveUser);
			}
			catch(Exception e)
			{
				strExceptionErrorMsg = string.Format("Error in UnLoad {0} ", e.Message);
				if(OPCOTrace)
				{
					ALFTrace.WriteException(strExceptionErrorMsg);
				}
			}
			finally
			{
				try
				{
					if(OPCOTrace)
					{
						ALFTrace.WriteLine("\r\n*************************  SESSION END *******************\r\n");
						OPCOTrace = false;
						ERPTraceListener.OPCOTrace = false;
					}
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// OnRemove User will be triggerred whenever user are removed in activator application.
		/// </summary>
		/// <param name="user"></param>
		public void OnRemoveUser(User user)
		{
			strExceptionErrorMsg = string.Format("Removing user {0}", user.DisplayName);
			try
			{
				RemoveUser(user);
				if(OPCOTrace)
				{	
					ALFTrace.WriteLine(strExceptionErrorMsg);
				}
			}
			catch(Exception e)
			{
				if(OPCOTrace)
				{
					ALFTrace.WriteException(e);
				}
			}
		}

		/// <summary>
		/// OnEvent function will be called whenever the content under the contact history/output(Preview) method changes.
		/// 
		/// The user can do operations based on the current content of the parameters contact,activity,document and user.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public abstract void OnEvent(object sender, AccountingPluginEventArgs e);

		/// <summary>
		/// OnMenuStateChangeEvent will be triggerred whenever the content under the context changes. 
		/// 
		/// The user can enable the menu items based on the context of the parameters contact,activity,document and user.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public abstract void OnMenuStateChangeEvent(object sender, AccountingMenuPluginEventArgs e);

		/// <summary>
		/// This method is called when the title bar of the window gets clicked. This enables the menu items
		/// accordingly.
		/// </summary>
		/// <param name="accountingMenu">accountingMenu is the top level menu under which the other submenus are added</param>
		public abstract void LoadMenus(CommandBarButton accountingMenu);
		
		/// <summary>
		/// This method will remove all the menus added.
		/// </summary>
		public abstract void RemoveMenus();

		/// <summary>
		/// This will be called whenever the user is removed from the database.
		/// </summary>
		/// <param name="user">The user object removed from the database.</param>
		public abstract void RemoveUser(User user);
	}
}
