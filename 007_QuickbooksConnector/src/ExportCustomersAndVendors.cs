using System;
using System.Xml;
using System.Windows.Forms;

using QuickbooksConnector.Requests;

namespace QuickbooksConnector
{
	/// <summary>
	/// Each qbXML request must be specified as a qbXML request type, 
	/// even for object queries. An object query must be 
	/// specified as a ObjectTypeQueryRq request type, 
	/// where ObjectType is the query type for an 
	/// object, such as CustomerQueryRq.
	/// </summary>
	internal class ExportCustomersAndVendors : QueryResponseBase
	{
		#region Property: Status
		/// <summary>
		/// Return the export status to the importer
		/// </summary>
		public string Status
		{
			get { return (status); }
		}
		#endregion

		#region members
       
		private static bool isCustomerFirstTime = true;
		private static bool isVendorFirstTime = true;
		private static bool isCustomerDone = false;
		private static int iCustomerCount = 0;
		private static int iVendorCount = 0;
		private static string iteratorID = null;
		private string status = "MORE";
		private static Session _session;
		#endregion
		#region constructors, destructors
        
		internal ExportCustomersAndVendors(Session session)
			: base()
		{
			_session = session;
			ExportCustomersAndVendors.isCustomerFirstTime = true;
			ExportCustomersAndVendors.isVendorFirstTime = true;
			ExportCustomersAndVendors.isCustomerDone = false;
			ExportCustomersAndVendors.iCustomerCount = 0;
			ExportCustomersAndVendors.iVendorCount = 0;
		}
		#endregion
		#region Methods
		/// <summary>
		/// GetBackOfficeRecords is invoked from the interface to request all records from the QuickBooks server
		/// </summary>
		/// <param name="doc"></param>
		public void GetBackOfficeRecords(ref XmlDocument doc)
		{
			// initialize the import document template
			InitializeDocumentTemplate(ref doc);
			XmlNode records = doc.SelectSingleNode("Import/Records");
			// make sure everything is kosher before adding nodes to the document
			records.InnerText = "";
			// start with customer records
			if (ExportCustomersAndVendors.isCustomerDone == false && GetContactRecords(ref doc) == true)
				return;
			ExportCustomersAndVendors.isCustomerDone = true;
			// and do Vendor
			if (GetVendorRecords(ref doc) == false)
			{
				SetStatus(ref doc, false);
				_session.Disconnect();
			}
		}

		internal void InitializeDocumentTemplate(ref XmlDocument doc)
		{
			int j = 1000;  // batch size
			DateTime startDate = DateTime.MinValue;

			XmlNode parent = doc.SelectSingleNode("Import/Parms/ImportTypes");
			XmlNode type = doc.SelectSingleNode("Import/Parms/ImportTypes/type[@ID= 'Customers']");
			type.Attributes.GetNamedItem("STARTDATE").InnerText = startDate.ToString();
			type.Attributes.GetNamedItem("BATCHSIZE").InnerText = j.ToString();
			int customerCount = SetCustomerRecordCount();
			type.InnerText = Convert.ToString(customerCount);
			parent.AppendChild(type); // done for customers

			type = doc.SelectSingleNode("Import/Parms/ImportTypes/type[@ID= 'Vendors']");
			type.Attributes.GetNamedItem("STARTDATE").InnerText = startDate.ToString();
			type.Attributes.GetNamedItem("BATCHSIZE").InnerText = j.ToString();
			int vendorsCount = SetVendorRecordCount();
			type.InnerText = Convert.ToString(vendorsCount);
			parent.AppendChild(type); // done for vendors
			if (customerCount>0 || vendorsCount>0)
				SetStatus(ref doc, true);
			else
				SetStatus(ref doc, false);

		}

		private int SetCustomerRecordCount()
		{
			CustomerQueryRq cust = new CustomerQueryRq();
			cust.ItemCountOnly = true;
			Request request = new Request((IRequest)cust);
			string response = _session.ProcessRequest(request.GetXml());
			ResponseHandler responseHandler = new ResponseHandler(response);


			CustomerQueryRs customerResponse = new CustomerQueryRs();
			customerResponse.Deserialize(responseHandler.LocateResponse(ResponseType.CustomerQueryRs));
			return customerResponse.ReturnedCount;
		}

		private int SetVendorRecordCount()
		{
			VendorQueryRq vendor = new VendorQueryRq();
			vendor.ItemCountOnly = true;
			Request request = new Request((IRequest)vendor);
			string response = _session.ProcessRequest(request.GetXml());
			ResponseHandler responseHandler = new ResponseHandler(response);

			VendorQueryRs vendorResponse = new VendorQueryRs();
			vendorResponse.Deserialize(responseHandler.LocateResponse(ResponseType.VendorQueryRs));
			return vendorResponse.ReturnedCount;
		}
		/// <summary>
		/// SetStatus writes the import status to the export file
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="bFlag"></param>
		private void SetStatus(ref XmlDocument doc, bool bFlag)
		{
			XmlNode node = doc.SelectSingleNode("Import/Status");
			status = node.InnerText = (bFlag ? "MORE" : "DONE");
		}
		/// <summary>
		/// Read customers
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		private bool GetContactRecords(ref XmlDocument doc)
		{
			XmlNode records = doc.SelectSingleNode("Import/Records");
			records.InnerText = "";

			// to get started we need to build a request for the current customer
			CustomerQueryRq cust = new CustomerQueryRq();
			if (ExportCustomersAndVendors.isCustomerFirstTime == true)
			{
				cust.IteratorValue = "Start";
				ExportCustomersAndVendors.isCustomerFirstTime = false;
			}
			else
			{
				cust.IteratorValue = "Continue";
				cust.IteratorID = iteratorID;
			}
			Request request = new Request((IRequest)cust);
			string response = _session.ProcessRequest(request.GetXml(),true);
			ResponseHandler responseHandler = new ResponseHandler(response);

			// we already have a response handler, find the customer response
			CustomerQueryRs customerResponse = new CustomerQueryRs();
			XmlReader reader = responseHandler.LocateResponse(ResponseType.CustomerQueryRs);
			customerResponse.Deserialize(reader);
			iteratorID = customerResponse.IteratorId;
			XmlNode type = doc.SelectSingleNode("Import/Parms/ImportTypes/type[@ID= 'Customers']");
			type.InnerText = customerResponse.IteratorRemainingCount.ToString();
			// iterate and save the returned resultset
			foreach (Customer item in customerResponse.Items)
			{
				if (item.IsChild == false)
				{
					item.DeserializeToXML(ref doc);
				}
			}
			ExportCustomersAndVendors.iCustomerCount++;
			return (Convert.ToInt32(customerResponse.IteratorRemainingCount) > 0 ? true : false);
		}

		private bool GetVendorRecords(ref XmlDocument doc)
		{
			XmlNode records = doc.SelectSingleNode("Import/Records");

			// to get started we need to build a request for the current Vendor
			VendorQueryRq vendorRq = new VendorQueryRq();
			if (ExportCustomersAndVendors.isVendorFirstTime == true)
			{
				vendorRq.IteratorValue = "Start";
				ExportCustomersAndVendors.isVendorFirstTime = false;
			}
			else
			{
				vendorRq.IteratorValue = "Continue";
				vendorRq.IteratorID = iteratorID;
			}
			Request request = new Request((IRequest)vendorRq);
			string response = _session.ProcessRequest(request.GetXml(),true);
			ResponseHandler responseHandler = new ResponseHandler(response);

			VendorQueryRs vendorResponse = new VendorQueryRs();
			vendorResponse.Deserialize(responseHandler.LocateResponse(ResponseType.VendorQueryRs));
			iteratorID = vendorResponse.IteratorId;
			XmlNode type = doc.SelectSingleNode("Import/Parms/ImportTypes/type[@ID= 'Vendors']");
			type.InnerText = vendorResponse.IteratorRemainingCount.ToString();
			foreach (Vendor item in vendorResponse.Items)
			{
				item.DeserializeToXML(ref doc);
			}
			ExportCustomersAndVendors.iVendorCount++;
			return (Convert.ToInt32(vendorResponse.IteratorRemainingCount) > 0 ? true : false);
		}
		#endregion
	}
}
