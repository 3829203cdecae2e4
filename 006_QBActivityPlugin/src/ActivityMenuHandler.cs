namespace QBActivityPlugin 
{
	using System;
	using AccountingActivityPlugin;
	/// <summary>
	/// Handles the Activity Generation Menus and Commands.
	/// </summary>
	public class ActivityMenuHandler 
	{
		private Act.UI.ActApplication actApp;
		private QBActivityPlugin pParent;
		
		/// <summary>
		/// Constructor for the ActivityMenuHandler
		/// </summary>
		/// <param name="pParent">Referenece to the QBActivityPlugin</param>
		/// <param name="actApplication">Reference to the ActApplication</param>
		public ActivityMenuHandler(QBActivityPlugin pParent, Act.UI.ActApplication actApplication)
		{
			if (AccountingPluginBase.OPCOTrace)
			{
				object[] parms = {pParent, actApplication};
				AccountingPluginBase.ALFTrace.WriteLine(parms);
			}
			this.actApp = actApplication;
			this.pParent = pParent;
		}

		/// <summary>
		/// Builds the Activity Menus in each AccountingEvent dervied Entity
		/// </summary>
		/// <param name="accountingMenu">The parent CommandBarButton</param>
		public void BuildActivityMenus(Act.UI.Core.CommandBarButton accountingMenu) 
		{
			if (AccountingPluginBase.OPCOTrace)  
			{
				object[] parms = {accountingMenu};
				AccountingPluginBase.ALFTrace.WriteLine(parms);
			}
			Act.UI.Core.CommandBarControl[] subMenus = accountingMenu.SubItems;

			Act.UI.Core.CommandBarButton relinkButton = null;
			Act.UI.Core.CommandBarButton separateOwnerButton = null;
			int numButtons = subMenus.Length;
			if (numButtons > 1) 
			{
				relinkButton = (Act.UI.Core.CommandBarButton)subMenus[subMenus.Length - 1];
				separateOwnerButton = (Act.UI.Core.CommandBarButton)subMenus[subMenus.Length - 2];
				accountingMenu.RemoveSubItem(separateOwnerButton);
				accountingMenu.RemoveSubItem(relinkButton);
			}
			try 
			{
				string menuTitle = pParent.Resources.GetString("ManageScheduling");
				actApp.RegisterCommand("AccountingLink-MaintainActivities", new Act.UI.CommandHandler(handleMaint));
				Act.UI.Core.CommandBarButton maintButton = 
					new Act.UI.Core.CommandBarButton(menuTitle, menuTitle, "AccountingLink-MaintainActivities");
				accountingMenu.AddSubItem(maintButton);  
				

				menuTitle = pParent.Resources.GetString("ScheduleActivities");
				actApp.RegisterCommand("AccountingLink-ScheduleActivities", new Act.UI.CommandHandler(handleActivities));
				Act.UI.Core.CommandBarButton generateButton = 
					new Act.UI.Core.CommandBarButton(menuTitle, menuTitle, "AccountingLink-ScheduleActivities", false);
				accountingMenu.AddSubItem(generateButton);  

				if (numButtons <= 2) 
				{
					UnloadActivityMenus();
				}
			} 
			catch(Exception e) 
			{
				if (AccountingPluginBase.OPCOTrace) 
					AccountingPluginBase.ALFTrace.WriteLine(e.Message);
			} 
			finally 
			{
				if (numButtons > 1) 
				{
					separateOwnerButton.HasSeparator = true;
					accountingMenu.AddSubItem(separateOwnerButton);
					accountingMenu.AddSubItem(relinkButton);
				}
			}
		}

		/// <summary>
		/// Unloads the Activity Menus from the UI
		/// </summary>
		public void UnloadActivityMenus() 
		{
			if (AccountingPluginBase.OPCOTrace)  
			{
				AccountingPluginBase.ALFTrace.WriteLine("");
			}
			try
			{
				if(actApp != null)
				{
					actApp.RevokeCommand("AccountingLink-ScheduleActivities");					
					actApp.RevokeCommand("AccountingLink-MaintainActivities");					
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Enables the Activity Menus
		/// </summary>
		public void EnableMenus() 
		{
			if (AccountingPluginBase.OPCOTrace)  
			{
				AccountingPluginBase.ALFTrace.WriteLine("");
			}
			if(null != actApp)
			{
				actApp.RegisterCommand("AccountingLink-MaintainActivities", new Act.UI.CommandHandler(handleMaint));
				actApp.RegisterCommand("AccountingLink-ScheduleActivities", new Act.UI.CommandHandler(handleActivities));				
			}
		}

		/// <summary>
		/// Handles the generation of Activities
		/// </summary>
		/// <param name="target">The current entityname that the UI is focused on.</param>
		public void handleActivities(string target) 
		{
			if (AccountingPluginBase.OPCOTrace)  
			{
				AccountingPluginBase.ALFTrace.WriteLine("");
			}
			QBActivityPlugin.ActivityGenerator.GenerateTransactions();
			pParent.SecurityManager.RemoveReminder();
			pParent.SecurityManager.RemoveReminderTime();
		}

		/// <summary>
		/// Handles the UI for Managing the Activities
		/// </summary>
		/// <param name="target">The current entityname that the UI is focused on.</param>
		public void handleMaint(string target) 
		{
			if (AccountingPluginBase.OPCOTrace)  
			{
				AccountingPluginBase.ALFTrace.WriteLine("");
			}
			ActivityTransactionTypes fmActivities = new ActivityTransactionTypes(pParent);
			
			pParent.SecurityManager.CheckForStatusChange();
			fmActivities.ShowDialog();
			fmActivities.Dispose();
		}
	}
}
