using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using AccountingActivityPlugin;
using Act.Framework.Activities;
using Act.Shared.Collections;

// This class gets the various pieces needed to add an activity
// to the database. 
namespace QBActivityPlugin
{

	/// <summary>
	/// Summary description for ActivityTransaction.
	/// </summary>
	public class ActivityTransaction
	{
		public ArrayList m_Transactions;
		// a reference to the parent activity plugin
		private QBActivityPlugin m_pParent;
		// a counter used to count the number of activities being added.
		private int m_iAddCount;

		/// <summary>
		/// This enumeration defines the different transaction types available.
		/// </summary>
		public enum TransactionTypes
		{
			Sales			= 1,
			Estimate		= 2,
			Receivables		= 3,
			Payables		= 4
		}

		public ActivityTransaction(QBActivityPlugin pParent)
		{
			m_Transactions	= new ArrayList();
			m_pParent		= pParent;
			m_iAddCount		= 0;
		}

		// Exposes the count through a property
		public int AddCount
		{
			get
			{
				return m_iAddCount;
			}
		}

		// When an ActivityTransaction is added. it loads up the data specific to each instance of the ActivityTransaction.
		public void Add(ActivityData acivity, string transactionID, string details, string date, string linkId)
		{
			m_Transactions.Add(new ActActivityTransaction(acivity, transactionID, details, date, linkId));
		}

		// This is the method that determines how many activities are being added and actually 
		// adds the activities as well as the links in the ID Link table.
		public void Save()
		{
			try
			{
				if(AccountingPluginBase.OPCOTrace)
					AccountingPluginBase.ALFTrace.WriteLine("");
				//iterator for each transactions.
				foreach(ActActivityTransaction transaction in m_Transactions)
				{
					// check to see if this activity has already been added or not.
					if(!QBActivityPlugin.ActivityGenerator.DoesActivityExist(transaction.TransactionID))
					{
						// iterate the counter
						m_iAddCount++;
						// Look up the activity type
						ActivityType type	= m_pParent.ActApp.ActFramework.Activities.GetActivityType(transaction.ActActivity.ActivityTypeID);
						// Create the activity.
						Act.Framework.Activities.ActivityTemplate activity	= m_pParent.ActApp.ActFramework.Activities.CreateActivity(type, transaction.DueDate, transaction.DueDate, new Guid(transaction.ActActivity.ScheduledForId));
						activity.IsAlarmed	= transaction.ActActivity.IsAlarmed;
						// if alarmed, then set the leadtime to the proper time.
						if(transaction.ActActivity.IsAlarmed)
						{
							switch(transaction.ActActivity.AlarmLeadMinutes)
							{
								case 0:
									activity.LeadMinutes	= 0;
									break;
								case 1:
									activity.LeadMinutes	= 5;
									break;
								case 2:
									activity.LeadMinutes	= 10;
									break;
								case 3:
									activity.LeadMinutes	= 15;
									break;
								case 4:
									activity.LeadMinutes	= 30;
									break;
								case 5:
									activity.LeadMinutes	= 60;
									break;
								case 6:
									activity.LeadMinutes	= 24 * 60;
									break;
							}
						}
					
						// sets the transations external ID to transaction.TransactionID
						// Otherwise, this value is null, and can't be looked up later.
						activity.ExternalId		= transaction.TransactionID;
						// setattributes to the activity
						activity.Regarding		= transaction.ActActivity.Regarding;
						activity.Priority		= m_pParent.ActApp.ActFramework.Activities.GetActivityPriority(transaction.ActActivity.ActivityPriority);
						activity.Details		= transaction.Details;
						activity.BannerColor	= Color.FromArgb(transaction.ActActivity.BannerColor);
						// if alarmed, sets this activity to be alarmed.
						activity.IsAlarmed		= transaction.ActActivity.IsAlarmed;
						// sets it to be timeless, not in any time period.
						activity.IsTimeless		= true;
						activity.ActivityContacts = new Act.Framework.Activities.ActivityContactCollection();
                        Guid[] Id = new Guid[1];
                        Guid ContactID = QBActivityPlugin.ActivityGenerator.DoesContactExist(transaction.LinkID);
                        // if the contact exists then it sets the value, otherwise, it uses the
                        // scheduled-for id. We need to get the contactID for each transaction, because the
                        // user in the transaction might not be the same as determined by the ActActivity,
                        // which is based off of the transaction type.
                        if (ContactID != Guid.Empty)
                        {
                            Id[0] = ContactID;
                        }
                        else
                        {
                            Id[0] = new Guid(transaction.ActActivity.ScheduledForId);
                        }
                        m_pParent.ActApp.ActFramework.Contacts.GetContactsByID(null, Id);
                        activity.ActivityContacts.Add(m_pParent.ActApp.ActFramework.Contacts.GetContactsByID(null, Id)[0]);
                        // saves the activity 
                        activity.Update();
                        // saves the data for the link of external ID to local transaction.
                        QBActivityPlugin.ActivityGenerator.UpdateLinkTable(transaction.ActActivity.ABLActivityID, activity.ActivityId, transaction.TransactionID, transaction.DueDate.ToUniversalTime());
                    }
                    
				}
			}
			catch(Exception e)
			{
				if(AccountingPluginBase.OPCOTrace)
					AccountingPluginBase.ALFTrace.WriteLine(e.Message);
			}
		}

		// This class contains all of the necessary pieces of a transaction
		// used to create the activity for that transaction.
		private class ActActivityTransaction
		{
			private ActivityData m_activity;
			private string m_transactionId;
			private string m_linkId;
			private string m_details;
			private string m_date;

			/// <summary>
			/// This is the ActActivityTransaction class' constructor.
			/// </summary>
			/// <param name="activity">This is the activity type that gets created</param>
			/// <param name="transactionId">This is the external id sent by the accounting system. Used for lookup later.</param>
			/// <param name="details">This is the generated body of the activity</param>
			/// <param name="date">This is the due date for the activity. Used with the ActivityData.LagDays
			/// property to obtain the Activities due date.</param>
			/// <param name="linkId">This is the Id of the user the activity is being delegated to. Normally
			/// the user of the original transaction.</param>
			public ActActivityTransaction(ActivityData activity, string transactionId, string details, string date, string linkId)
			{
				m_activity		= activity;
				m_transactionId	= transactionId;
				m_details		= details;
				m_date			= date;
				m_linkId		= linkId;
			}

			// Exposes the activity through a property
			internal ActivityData ActActivity
			{
				get
				{
					return m_activity;
				}
			}

			// exposes the transaction ID through a property.
			internal string TransactionID
			{
				get
				{
					return m_transactionId;
				}
			}

			// Exposes the link ID through a property.
			internal string LinkID
			{
				get
				{
					return m_linkId;
				}
			}

			// exposes Activity Details through a property.
			internal string Details
			{
				get
				{
					StringBuilder sb = new StringBuilder();
					// need this to indicate it is a rich text Detail. all activity details are
					// rich text.
                    sb.Append("{\\rtf ");
                    // these removes the tabs because they don't format in activities. They do
                    // format in the expanded details, but don't show up in the printed details.

                    string paragraph = m_details.Replace("\\r\\n", " \\par ");
                    sb.Append(paragraph.Replace("\\t" ," "));
					sb.Append(" }");

					return sb.ToString();
				}
			}

			// This class property determines the amount of days the activitly will be set to due
			// based off of the day it was created.
			internal DateTime DueDate
			{
				get
				{
					DateTime date = DateTime.Parse(m_date);
					int	lagDays		= ActActivity.LagDays;
					if(m_activity.DriverActivityType == (int)TransactionTypes.Payables)
					{
						lagDays *= -1;
					}
					date = date.AddDays(lagDays);
					return date;
				}
			}
		}
   
    }
}
