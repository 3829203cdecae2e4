using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using AccountingActivityPlugin;
using Act.Shared;
using Act.Shared.Collections;
using Act.UI;
using Act.Framework.Activities;
using Act.Framework.Users;
using Act.Framework.Contacts;


namespace QBActivityPlugin
{
	/// <summary>
	/// Summary description for ActivityGenerator.
	/// </summary>
	public class QBActActivityGenerator
	{
		private QBActivityPlugin	pParent;
		private string				m_connectionString;
		private ActivityTransactionProgress atp;

		private static Thread		updateThread;
		private delegate void ShowMessageDel(IWin32Window parent, string message);
		public QBActActivityGenerator(QBActivityPlugin pParent)
		{
			this.pParent	= pParent;
			updateThread	= null;
		}

		public Guid DoesContactExist( string linkID )
		{
			Hashtable queryCopy		= (Hashtable)QBActivityPlugin.QueryLoader.Commands.Clone();
			m_connectionString		= QBActivityPlugin.ConnectionString;
			SqlDataReader	reader	= null;
			Guid			result	= Guid.Empty;
			SqlCommand cmd  = null;
			try
			{
				using ( SqlConnection cn = new SqlConnection(m_connectionString) )
				{
					cn.Open();
					Command q = (Command)queryCopy["DoesContactExist"];

					ParameterCollection parameters = q.Parameters;
					parameters["LINKID"].Value = linkID;
					string cmdText = q.Text;
					cmd = new SqlCommand( cmdText, cn );
					QBActivityPlugin.QueryLoader.MapParameters( q, cmd );
					reader = cmd.ExecuteReader();
						
					while( reader.Read() )
					{
						result	= reader.GetGuid(reader.GetOrdinal("ACT_RECORDID"));
					}
				}
			}
			catch(SqlException sqle)
			{
				if(AccountingPluginBase.OPCOTrace)
					AccountingPluginBase.ALFTrace.WriteLine(sqle.Message);
			}
			catch(Exception e)
			{
				if(AccountingPluginBase.OPCOTrace)
					AccountingPluginBase.ALFTrace.WriteLine(e.Message);
			}
			finally
			{
				if(reader != null)
					reader.Close();
				if(cmd != null)
					cmd.Dispose();
			}
			return result;
		}

		// Get count of activities of given external ID
		// If > 0, then it already exists.
		// Should be performed for each transaction. 
		// A transaction has different external IDs for different activities
		public bool DoesActivityExist( string transactionID )
		{
			Hashtable queryCopy		= (Hashtable)QBActivityPlugin.QueryLoader.Commands.Clone();
			m_connectionString		= QBActivityPlugin.ConnectionString;
			SqlDataReader	reader	= null;
			bool result				= false; 
			SqlCommand cmd			= null;
			try
			{
				using ( SqlConnection cn = new SqlConnection(m_connectionString) )
				{
					cn.Open();
					Command q = (Command)queryCopy["DoesActivityExist"];

					ParameterCollection parameters = q.Parameters;
					parameters["EXTERNALID"].Value = transactionID;
					string cmdText = q.Text;
					cmd = new SqlCommand( cmdText, cn );
					QBActivityPlugin.QueryLoader.MapParameters( q, cmd );
					reader = cmd.ExecuteReader();

					int val = 0;
						
					while( reader.Read() )
					{
						val	= reader.GetInt32(reader.GetOrdinal("COUNTS"));
					}

					if(val > 0)
					{
						result = true;
					}
				}
			}
			catch(SqlException sqle)
			{
				if(AccountingPluginBase.OPCOTrace)
					AccountingPluginBase.ALFTrace.WriteLine(sqle.Message);
				throw;
			}
			catch(Exception e)
			{
				if(AccountingPluginBase.OPCOTrace)
					AccountingPluginBase.ALFTrace.WriteLine(e.Message);
				throw;
			}
			finally
			{
				if(reader != null)
					reader.Close();
				if(cmd != null)
					cmd.Dispose();
			}

			return result;
		}

		// This method generates the transaction that are to be put
		// into the database.
		public void GenerateTransactions()
		{
			ArrayList		pActArr				= new ArrayList();
			m_connectionString					= QBActivityPlugin.ConnectionString;

			SqlDataReader	reader				= null;
			SqlCommand cmd						= null;

			System.Threading.Timer		timer	= null;

			ResourceManager rm					= pParent.Resources;
			try
			{
				Hashtable queryCopy				= (Hashtable)QBActivityPlugin.QueryLoader.Commands.Clone();

				using ( SqlConnection cn		= new SqlConnection(m_connectionString) )
				{
					cn.Open();
					// Gets all active activities for the current driver.
					Command q					= (Command)queryCopy["SelectActiveActivities"];
					ParameterCollection parameters = q.Parameters;
					parameters["DRIVERID"].Value = pParent.CurrentDriver.ToString();
					string cmdText 				= q.Text;
					cmd 						= new SqlCommand( cmdText, cn );
					QBActivityPlugin.QueryLoader.MapParameters( q, cmd );
					reader 						= cmd.ExecuteReader();

					// loads each of the activities.
					while( reader.Read() )
					{
						pActArr.Add ( new ActivityData( reader ) );
					}	
				}
				updateThread = new Thread( new ThreadStart(Progress));
				updateThread.Priority = ThreadPriority.Normal;
				timer = new System.Threading.Timer( new TimerCallback(TransactionProgress), null,10000, 0);
				
				string	returnStr			= string.Empty;
				{
					StringBuilder msg		= new StringBuilder();
					{
						bool newItem		= false;
						{
							int Index		= 0;
							// Iterate through all the activities to be generated.
							foreach( ActivityData data in pActArr)
							{
								// Gets all of the transactions and saves them, and collects the number of
								// transactions that are created in each account. used to display a message
								// at the termination of the activity generation.
								ActivityTransaction transaction	= pParent.GetTransactions(data);
								if(transaction != null)
								{
									transaction.Save();
									// only needed once, putting a header in the message.
									if(Index++ == 0)
									{
										msg.Append(rm.GetString("Automatically") + "\r\n");
									}
									string temp = rm.GetString("ScheduledTransactionsFor");
									msg.Append("\t");
									msg.Append(string.Format(temp, transaction.AddCount, GetTransactionName(data), NameFromGuid(data.ScheduledForId)));
									msg.Append("\r\n");
								
								
									if(transaction.AddCount > 0)
									{
										newItem			= true;
									}
						
								}

							}

							timer.Change(Timeout.Infinite, Timeout.Infinite);
							updateThread.Abort();
							// the progress thread closes its own form; wait until it has
							if(updateThread.IsAlive)
								updateThread.Join();

					
							{
								// this determines what time some of the frequencies start to generate transactions.
								DateTime time		= DateTime.UtcNow ;
								string LastRun		= time.ToString("yyyy-MM-dd HH:mm:ss");
								pParent.SecurityManager.ReminderTime(ref LastRun);
								
								returnStr			= msg.ToString(); 
								// if there are no new transactions that have been created.
								if((!newItem) || returnStr.Length == 0)
								{
									returnStr		= rm.GetString("NoTransactions");
								}
							
								// needed to create a new delegate to display the transactions, because
								// the thread has to be called on the parent thread, because it is a
								// different thread than the one that created the ActApp. The
								// ActApp has to be created in the class's parent thread so displays
								// the Activity and messages behind the application.
								ActApplication app			= pParent.ActApp;
								ShowMessageDel SMD			= new ShowMessageDel(ShowMessageInParentThread);
								app.BeginInvoke(SMD, new object[]{pParent.ActApp,returnStr});
							}
						}
					}
				}
			}
			catch(SqlException sqle)
			{
				if(AccountingPluginBase.OPCOTrace)
					AccountingPluginBase.ALFTrace.WriteLine(sqle.Message);
			}
			catch(Exception e)
			{
				if(AccountingPluginBase.OPCOTrace)
					AccountingPluginBase.ALFTrace.WriteLine(e.Message);
				pParent.ActApp.BeginInvoke(new ShowMessageDel(ShowMessageInParentThread), new object[]{pParent.ActApp, e.Message});
			}
			finally
			{
				if(reader != null)
					reader.Close();
				if(cmd != null)
					cmd.Dispose();
				if(timer != null)
				{
					timer.Change(Timeout.Infinite, Timeout.Infinite);	
					timer.Dispose();
				}
				if(updateThread != null)
				{
					if(updateThread.ThreadState == ThreadState.WaitSleepJoin || updateThread.ThreadState == ThreadState.Running)
					{
						updateThread.Abort();
						updateThread.Join();
					}
				}
			}
		}

		// This show the message of the count of the number of transactions created.
		// works on the parent thread.
		private void ShowMessageInParentThread(IWin32Window parent, string msg)
		{
			MessageBox.Show(parent, msg);
		}

		// This updates the link table in the datavase. This table allows you to 
		// view an activity in the QB or BMS transaction, and clicking a link will launch
		// ABL and bring up a summary screen for the activity generated.
		public void UpdateLinkTable(Guid ActivityID, Guid ActActivityID, string ExternalID, DateTime TransactionDate)
		{
			m_connectionString					= QBActivityPlugin.ConnectionString;
			SqlCommand cmd						= null;
			try
			{
				Hashtable queryCopy				= (Hashtable)QBActivityPlugin.QueryLoader.Commands.Clone();
				using ( SqlConnection cn		= new SqlConnection(m_connectionString) )
				{
					cn.Open();
					Command q					= (Command)queryCopy["InsertIDLink"];

					ParameterCollection parameters = q.Parameters;
					parameters["EXTERNALID"].Value = ExternalID;
					parameters["ACTIVITYID"].Value = ActActivityID.ToString();
					parameters["ABL_ACTIVITYID"].Value = ActivityID.ToString();
					parameters["BACKOFFICE_RECORDID"].Value = ExternalID;
					parameters["CREATEDATE"].Value = TransactionDate;
					string cmdText 				= q.Text;
					cmd 						= new SqlCommand( cmdText, cn );
					QBActivityPlugin.QueryLoader.MapParameters( q, cmd );
					cmd.ExecuteNonQuery();
				}
			}
			catch(SqlException sqle)
			{
				if(AccountingPluginBase.OPCOTrace)
					AccountingPluginBase.ALFTrace.WriteLine(sqle.Message);
				throw new System.Exception(sqle.Message);
			}
			finally
			{
				if(cmd != null)
					cmd.Dispose();
			}
		}

		// Indicates to the user, the program is running.
		public void TransactionProgress( object state)
		{
			updateThread.Start();
		}

		// sets up the engine to report to the user that the program is still executing.
		public void Progress()
		{
			try
			{
				atp				= new ActivityTransactionProgress();
				int Index		= 0;
				if(updateThread.ThreadState == ThreadState.Running)
				{
					atp.StartPosition	= FormStartPosition.CenterScreen;
					atp.Show();
				}
				else
				{
					return;
				}
				while(updateThread.ThreadState == ThreadState.Running && Index < 100)
				{
					atp.IDC_progressBar.PerformStep();
					atp.Refresh();
					Thread.Sleep(1000);
					Index++;
				}
			}
			catch(ThreadAbortException)
			{
			}
			finally
			{
				// the form was made on this thread, so it is closed here, also when the generator aborts the thread
				if(atp != null && atp.Visible)
				{
					atp.Visible		= false;
					atp.Close();
				}
			}
		}

		// gets the transaction name from the generated activity.
		private string GetTransactionName(ActivityData data)
		{
			string returnStr		= "Unknown";
			for(int Index=0; Index < pParent.Activities.Count; Index++ )
			{
				Activity act		= (Activity) pParent.Activities[Index];
				// compares the driveractivity type to the ActivityID's to get the name of the transaction.
				if(data.DriverActivityType  == System.Convert.ToInt32(act.Id))
				{
					return act.ActivityName;
				}
			}
			return returnStr;
		}

		// Gets the user that the transaction was for. 
		private string NameFromGuid(string ScheduledForId)
		{
			string result		= "Unknown User";
			User result1		= pParent.Framework.Users.GetUser(new Guid(ScheduledForId)); 
			if( result1 != null)
			{
				return result1.DisplayName;
			}
			return result;
		}



	}
}
