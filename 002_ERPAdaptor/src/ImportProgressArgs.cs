/*
 * Wraps a synchronization status XML document and exposes its expected, succeeded and failed
 * record totals as integers. The document is reparsed on every property read, and all three
 * properties read 0 while no document is set.
 */
using System;

namespace ERPAdaptor
{
	/// <summary>
	/// Summary description for ImportProgressArgs.
	/// </summary>
	public class ImportProgressArgs
	{
		private System.Xml.XmlDocument statusDoc;

		private int iTotal;
		private int iCurrent;
		private int iFailed;

		public System.Xml.XmlDocument RawStatus
		{
			get { return statusDoc; }
			set { statusDoc = value; } 
		}
		public int TotalRecords 
		{ 
			get 
			{ 
				if(statusDoc == null) return 0;
				ParseDoc();
				return iTotal;
			}
		}
		public int Current 
		{ 
			get 
			{ 
				if(statusDoc == null) return 0;
				ParseDoc();
				return iCurrent;
			}
		}
		public int Failed 
		{ 
			get 
			{ 
				if(statusDoc == null) return 0;
				ParseDoc();
				return iFailed;
			}
		}

		public ImportProgressArgs()
		{
		}

		/// <summary>
		/// Reads the three totals by absolute XPath under /SyncStatistics, and Current is filled
		/// from GrandTotalSucceeded. A missing node leaves its field at the last parsed value, 0 at
		/// first, so a new RawStatus without that node keeps the old number. Non-numeric text makes
		/// Convert.ToInt32 throw.
		/// </summary>
		private void ParseDoc()
		{
			string kTotalExpectedImports	= "/SyncStatistics/TotalExpectedRecords";
			string kTotalSucceded			= "/SyncStatistics/GrandTotalSucceeded";
			string kTotalFailed				= "/SyncStatistics/GrandTotalFailed";

			if(statusDoc.SelectSingleNode(kTotalExpectedImports)!=null)
			{
				string total = statusDoc.SelectSingleNode(kTotalExpectedImports).InnerText;
				iTotal = Convert.ToInt32(total);
			}
			if(statusDoc.SelectSingleNode(kTotalSucceded)!=null)
			{
				string total = statusDoc.SelectSingleNode(kTotalSucceded).InnerText;
				iCurrent = Convert.ToInt32(total);
			}
			if(statusDoc.SelectSingleNode(kTotalFailed)!=null)
			{
				string total = statusDoc.SelectSingleNode(kTotalFailed).InnerText;
				iFailed = Convert.ToInt32(total);
			}
		}
		

	}
}
