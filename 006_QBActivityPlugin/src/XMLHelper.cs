/*
 * Converts between XML strings and the plugin's activity objects. GenerateXMLQuery builds a query
 * document from an ID and a day offset. Transactions parses a returned activities document into
 * one ActivityTransaction, and the Activities property parses the parent's Types() output into
 * Activity objects. Both parsers select activities/activity nodes, catch every exception, and
 * write trace output only when AccountingPluginBase.OPCOTrace is set.
 */
namespace QBActivityPlugin
{
	using System;
	using System.Xml;
	using System.Collections;
	using System.Runtime.InteropServices;
	using System.Diagnostics;
	using AccountingActivityPlugin;

	public class XMLHelper
	{
		/// <summary>
		/// Parent plugin, passed to each ActivityTransaction; it also supplies Types(),
		/// CurrentDriver and Framework to the Activities getter.
		/// </summary>
		private QBActivityPlugin pParent = null;
		/// <summary>
		/// Holds the list from the latest Activities read, rebuilt on every get and set to null
		/// when parsing fails.
		/// </summary>
		private ArrayList m_activities = null;

		public XMLHelper(QBActivityPlugin pParent)
		{
			if(AccountingPluginBase.OPCOTrace)
				AccountingPluginBase.ALFTrace.WriteLine("");
			this.pParent = pParent;
		}

		#region "Activity Methods"

		/// <summary>
		/// Both integers go in through String.Format, so iID 5 and iDayOffset -3 give
		/// &lt;id&gt;5&lt;/id&gt; &lt;dateOffset&gt;-3&lt;/dateOffset&gt;.
		/// </summary>
		public string GenerateXMLQuery(int iID, int iDayOffset)
		{
			string a = @"<?xml version=""1.0"" encoding=""UTF-16"" ?> <activities-query> <id>{0}</id> <dateOffset>{1}</dateOffset></activities-query>";
			return System.String.Format(a, iID, iDayOffset);
		}

		/// <summary>
		/// Returns null for empty input, for a document with no activity nodes, or when a failure
		/// comes before the first node is reached; a null string also lands in the general catch
		/// and returns null.
		/// </summary>
		public ActivityTransaction Transactions(ActivityData qbActivityType, string strXMLResults)
		{
			ActivityTransaction result = null;

			try
			{
				if(strXMLResults.Length == 0)
					return null;

				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml(strXMLResults);
				XmlNodeList nodelistA = xmldoc.SelectNodes("activities/activity");
				if((nodelistA != null) && (nodelistA.Count >0))
				{
					// Created before the loop, so a node lacking the id attribute, details or
					// parameters throws, and the transactions already added are still returned.
					result = new ActivityTransaction(pParent);
					string sAID = "", sInnerText="", sDate="", sLinkID="";
					XmlNode xNode;

					foreach (XmlNode n in nodelistA)
					{
						sAID = n.Attributes.GetNamedItem("id").Value;
						// Reset for each node so values from the previous activity never carry
						// over.
						sLinkID = ""; sDate = "";
						sInnerText = n.SelectSingleNode("details").InnerText;

						xNode = n.SelectSingleNode("./parameters");
						XmlNode xln = xNode.SelectSingleNode("./linkID");
						if(xln != null)
							sLinkID = xln.InnerText;

						// The date falls back from transactionDate to estimateDate to dueDate, and
						// stays empty if none of them exists.
						xln = xNode.SelectSingleNode("./transactionDate");
						if(xln != null)
							sDate = xln.InnerText;
						else
						{
							xln = xNode.SelectSingleNode("./estimateDate");
							if(xln != null)
								sDate = xln.InnerText;
							else
							{
								xln = xNode.SelectSingleNode("./dueDate");
								if(xln != null)
									sDate = xln.InnerText;
							}
						}

						result.Add(qbActivityType, sAID, sInnerText, sDate, sLinkID);
					}
				}
			}
			catch(System.Runtime.InteropServices.COMException exc)
			{
				if(AccountingPluginBase.OPCOTrace)
				{
					string sTrace = System.String.Format("Error in XMLHelper Transactions Method {0}", exc.Message);
					AccountingPluginBase.ALFTrace.WriteLine(sTrace);
				}
			}
			catch(System.Exception exc)
			{
				if(AccountingPluginBase.OPCOTrace)
				{
					string sTrace = System.String.Format("Error in XMLHelper Transactions Method  {0}", exc.Message);
					AccountingPluginBase.ALFTrace.WriteLine(sTrace);
				}
			}

			//Should be last would be debug logs
			if(AccountingPluginBase.OPCOTrace)
			{
				// Logs the result together with the raw XML it came from.
				string strTrace = System.String.Format("\r\n\tReturn from Transactions {0} XMLString {1}", result, strXMLResults);
				AccountingPluginBase.ALFTrace.WriteLine(strTrace);
			}
			return result;
		}

		public ArrayList Activities
		{
			//If caller gets ArrayList check for Zero.
			get
			{
				try
				{
					// Empty XML gives a fresh empty list without updating m_activities or writing
					// a trace.
					string strXML = pParent.Types();
					if(strXML.Length == 0)
						return new ArrayList();

					XmlDocument xmldoc = new XmlDocument();
					xmldoc.LoadXml(strXML);
					XmlNodeList nodelistA = xmldoc.SelectNodes("activities/activity");
					m_activities = new ArrayList();
					if((nodelistA != null) && (nodelistA.Count >0))
					{
						m_activities = new ArrayList(nodelistA.Count);
						string strQueryValue="0", strID="", strName="", strDisplayQuery="";
						XmlNode xn;

						foreach (XmlNode n in nodelistA)
						{
							//att id
							strID = n.Attributes.GetNamedItem("id").Value;
							// Defaults used when child elements are missing: an empty name, query
							// value "0" and an empty display query.
							strName = ""; strQueryValue = "0"; strDisplayQuery = "";

							xn = n.SelectSingleNode("activity-name");
							if(xn != null)
								strName = xn.InnerText;

							xn = n.SelectSingleNode("default-query-value");
							if(xn != null)
								strQueryValue = xn.InnerText;

							// A min-value or max-value that is not an integer makes Parse throw,
							// so the whole getter returns null rather than a partial list.
							xn = n.SelectSingleNode("min-value");
							if(xn != null)
								System.Int32.Parse(xn.InnerText);

							xn = n.SelectSingleNode("max-value");
							if(xn != null)
								System.Int32.Parse(xn.InnerText);

							xn = n.SelectSingleNode("display-query");
							if(xn != null)
								strDisplayQuery = xn.InnerText;

							// Each Activity also receives the current driver and the framework's
							// current user and user list.
							Activity act = new Activity(pParent.CurrentDriver, strID, strName, strQueryValue, strDisplayQuery, pParent.Framework.CurrentUser, pParent.Framework.Users);
							m_activities.Add(act);
						}
					}
				}
				catch(System.Runtime.InteropServices.COMException exc)
				{
					// Null tells callers that parsing failed, which is distinct from an empty
					// list.
					m_activities = null;
					if(AccountingPluginBase.OPCOTrace)
					{
						string sTrace = System.String.Format("Error in ActivityScheduler GetActivities Method {0}", exc.Message);
						AccountingPluginBase.ALFTrace.WriteLine(sTrace);
					}
				}
				catch(System.Exception exc)
				{
					m_activities = null;
					if(AccountingPluginBase.OPCOTrace)
					{
						string sTrace = System.String.Format("Error in ActivityScheduler GetActivities Method {0}", exc.Message);
						AccountingPluginBase.ALFTrace.WriteLine(sTrace);
					}
				}

				//Should be last would be debug logs
				if(AccountingPluginBase.OPCOTrace)
				{
					string strTrace = System.String.Format("\r\n\tReturn from GetActivities {0}", m_activities);
					AccountingPluginBase.ALFTrace.WriteLine(strTrace);
				}
				return m_activities;
			}
		}
		#endregion

	}//end XMLHelper class

}//end namespace
