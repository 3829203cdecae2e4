/*
 * Builds XML transaction documents for a back-office connector from Act contacts and companies.
 * Each public Create method loads the resourced transaction template, sets the root Action
 * attribute and finds Transactions/Records. The private helpers then append one Record per
 * selected shell, reading Act field values and naming elements through the content mapper's links.
 * AddConnectorHeaderInfo stamps connector id, connection string, start date and record count onto
 * the template, but only the relink and add-link builders call it. Failures inside each try are
 * traced and swallowed, so callers can receive partly built documents.
 */
using System;
using System.Collections;
using System.Xml;

using Act.Framework;
using Act.Framework.BusinessLink;
using Act.Framework.BusinessLink.LinkConnector.Connectors;
using Act.Framework.BusinessLink.LinkConnector.Content;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;
using Act.Shared.Win32;

namespace ERPAdaptor
{
	/// <summary>
	/// Summary description for XmlDocHelper.
	/// </summary>
	public class XmlDocHelper
	{
		/// <summary>
		/// This field has the same name as its type, so inside the class ERPAdaptor means the
		/// field, and static members such as OPCOTrace are reached through
		/// global::ERPAdaptor.ERPAdaptor.
		/// </summary>
		ERPAdaptor ERPAdaptor;
		/// <summary>
		/// Both are taken from the adaptor once in the constructor and shared by every builder;
		/// framework supplies the contact and company managers and their field descriptors.
		/// </summary>
		BusinessLinkManager blm;
		ActFramework framework;

		public XmlDocHelper(ERPAdaptor erpAdaptor)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");

			ERPAdaptor = erpAdaptor;
			blm = ERPAdaptor.BusinessLink;
			framework = ERPAdaptor.ActApp.ActFramework;
		}

		/// <summary>
		/// Builds a single-record ReLink transaction from only the first shell of erh.RecordArray,
		/// copying its back-office ID and type and its Act ID. With an empty RecordArray the
		/// indexing throws inside the try after the Record was appended, so the traced result is
		/// the template holding an empty ReLink Record.
		/// </summary>
		public XmlDocument CreateRelinkDocument(EntityRetrievalHelper erh, ConnectorFacade connector)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");

			XmlElement recordElements = null;
			XmlElement actRecordID = null;

			// Grab resourced template.
			XmlDocument doc = ERPAdaptor.BusinessLink.XMLUtilities.GetResourcedDoc((int)InterAppMessageHandler.msgResourceEnum["TRANSACTION_TEMPLATE"]);
			if(doc == null) throw new Exception("Could not load transaction template.");

			// The header is stamped before the try with a count of 1, so a template without the
			// expected header attributes or info node throws to the caller instead of being
			// traced.
			AddConnectorHeaderInfo(connector.Connector, ref doc, 1);

			try
			{
				// Add Transactions stuff.
				XmlNode transactionsNode = doc.SelectSingleNode("Transactions");
				recordElements = doc.DocumentElement;
				recordElements.SetAttribute("Action","ReLink");

				XmlNode rootNode = doc.SelectSingleNode("Transactions/Records");
				if(rootNode != null)
				{
					recordElements = doc.CreateElement("Record");
					recordElements.SetAttribute("Action","ReLink");
					rootNode.AppendChild(recordElements);

					actRecordID = doc.CreateElement("RecordID");;
					actRecordID.InnerText = ((EntityRetrievalHelper.ElementShell)erh.RecordArray[0]).BackOfficeID;
					recordElements.AppendChild(actRecordID);

					actRecordID = doc.CreateElement("RecordType");;
					actRecordID.InnerText = ((EntityRetrievalHelper.ElementShell)erh.RecordArray[0]).BackOfficeType;
					recordElements.AppendChild(actRecordID);

					actRecordID = doc.CreateElement("ACTRecordID");
					actRecordID.InnerText = ((EntityRetrievalHelper.ElementShell)erh.RecordArray[0]).FrontOfficeID;
					recordElements.AppendChild(actRecordID);

					// The Record is already the last child of rootNode, so this second AppendChild
					// moves it to where it already is and leaves the tree unchanged.
					rootNode.AppendChild(recordElements);
				}
				else
				{
					// Without a Transactions/Records node the caller gets null rather than a
					// template, and the root Action set above is discarded with it.
					doc = null;
				}
			}
			catch(Exception e)
			{
				if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
					global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
			}

			return doc;
		}

		/// <summary>
		/// Turns the first Record of an existing transaction document into an Add transaction for
		/// one Act contact. Its ACTRecordID is parsed as a Guid to fetch the contact, and its
		/// RecordType is reused. These lookups on doc run outside the try, so a missing Record,
		/// ACTRecordID or RecordType node throws to the caller. No connector header is written
		/// here.
		/// </summary>
		public XmlDocument CreateMassLinkDocument(XmlDocument doc, ConnectorFacade connector)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");

			XmlNode node			 = doc.SelectSingleNode("Transactions/Records/Record");
			string frontOfficeID	 = node.SelectSingleNode("ACTRecordID").InnerText;
			string backOfficeType	 = node.SelectSingleNode("RecordType").InnerText;

			// The cast requires the connector's content mapper to be an ERPContentMapper; any
			// other type throws InvalidCastException before the template is loaded.
			ERPContentMapper contentMapper = (ERPContentMapper)connector.Connector.ContentMapper;	

			// Grab resourced template.
			XmlDocument transDoc = ERPAdaptor.BusinessLink.XMLUtilities.GetResourcedDoc((int)InterAppMessageHandler.msgResourceEnum["TRANSACTION_TEMPLATE"]);
			if(transDoc == null) throw new Exception("Could not load transaction template.");
			
			try
			{
				// Add Transactions stuff.
				node = transDoc.SelectSingleNode("Transactions");
				XmlElement recordElements = transDoc.DocumentElement;
				recordElements.SetAttribute("Action","Add");

				XmlNode rootNode = transDoc.SelectSingleNode("Transactions/Records");
				if(rootNode == null)
				{
					// Template format must be wrong.
					throw new Exception("Mal formed XML please check template format");
				}
			
				XmlElement childElement = null;

				// frontOfficeFields decides which Act fields are sent, matched by display name.
				// LinkByFrontOfficeName maps "DisplayName.BackOfficeType" to the Link whose
				// ConnectorLinkID becomes the element name.
				SortedList frontOfficeFields			 = contentMapper.GetSortedFrontOfficeFields("contacts");
				Hashtable linkHashTableByFrontOfficeName = contentMapper.LinkByFrontOfficeName;

				ContactFieldDescriptor[] descriptors	 = framework.Contacts.GetContactFieldDescriptors();
				ContactManager cm						 = framework.Contacts;
				// Only the first contact returned for the Guid is used.
				Contact myContact						 = cm.GetContactsByID(null, new System.Guid(frontOfficeID))[0];

				// START - create a record node for each contact
				recordElements = transDoc.CreateElement("Record");
				recordElements.SetAttribute("Action", "Add");
				// The Record is attached before its children are filled, so an exception part way
				// through leaves a partly filled Record in the returned document.
				rootNode.AppendChild(recordElements);

				// sales type
				childElement = transDoc.CreateElement("RecordType");
				childElement.InnerText = backOfficeType;
				recordElements.AppendChild(childElement);

				// front office id
				childElement = transDoc.CreateElement("ACTRecordID");
				childElement.InnerText = myContact.ID.ToString();
				recordElements.AppendChild(childElement);

				// full name
				childElement = transDoc.CreateElement("Contact");
				childElement.InnerText = myContact.FullName;
				recordElements.AppendChild(childElement);

				// company
				childElement = transDoc.CreateElement("Company");
				childElement.InnerText = myContact.Company;
				recordElements.AppendChild(childElement);

				// START the rest of the contact elements
				foreach (ContactFieldDescriptor fieldDescriptor in descriptors)
				{
					try
					{
						if (frontOfficeFields.Contains(fieldDescriptor.DisplayName))
						{
							// Key example: display name "Phone" with back-office type "Customer"
							// looks up "Phone.Customer". A missing key gives a null link. When the
							// value is non-empty, link.ConnectorLinkID then throws, and the catch
							// below skips just that field.
							Link link = (Link)linkHashTableByFrontOfficeName[fieldDescriptor.DisplayName + "." + backOfficeType];
					
							// get the value out of the contact
							string fieldValue = myContact.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] != null ? (string)myContact.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] : string.Empty;
							if (fieldValue != string.Empty)
							{
								childElement = transDoc.CreateElement(link.ConnectorLinkID);
								childElement.InnerText = fieldValue;
								recordElements.AppendChild(childElement);
							}		
						}
					}
					catch
					{
						// just igore fields I dotn understand
					}				
				}
				// END the rest of the record elements

				// add the recordElement to the records
				rootNode.AppendChild(recordElements);
				// END - add record nodes for each contact
			}
			catch(Exception e)
			{
				if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
					global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
			}

			return transDoc;
		}

		/// <summary>
		/// Builds one Add transaction with a Record per COMPANY or CONTACT shell; shells of other
		/// front-office types get no Record. The header count is shells.Count, so three shells of
		/// which one is neither type give info text 3 with two Records.
		/// </summary>
		public XmlDocument CreateAddLinkDocument(EntityRetrievalHelper erh, ConnectorFacade connector)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");
			
			ERPContentMapper contentMapper = (ERPContentMapper)connector.Connector.ContentMapper;
			// Grab resourced template.
			XmlDocument doc = ERPAdaptor.BusinessLink.XMLUtilities.GetResourcedDoc((int)InterAppMessageHandler.msgResourceEnum["TRANSACTION_TEMPLATE"]);
			if(doc == null) throw new Exception("Could not load transaction template.");
			
			try
			{
				// Add Transactions stuff.
				XmlNode transactionsNode = doc.SelectSingleNode("Transactions");
				XmlElement recordElements = doc.DocumentElement;
				recordElements.SetAttribute("Action","Add");

				XmlNode rootNode = doc.SelectSingleNode("Transactions/Records");
				if(rootNode == null)
				{
					// Template format must be wrong.
					throw new Exception("Mal formed XML please check template format");
				}
			
				ArrayList shells=erh.RecordArray;

				foreach(EntityRetrievalHelper.ElementShell shell in shells)
				{
					switch(shell.FrontOfficeType)
					{
						case "COMPANY":
							// doc, rootNode and recordElements go by ref. The helpers reassign
							// only recordElements, so after a helper creates its Record the
							// variable here refers to that Record.
							AddCompanyToNode(shell, ref doc, ref rootNode, ref recordElements, contentMapper);
							break;
						case "CONTACT":
							AddContactToNode(shell, ref doc, ref rootNode, ref recordElements, contentMapper);
							break;
					}
				}
				// The header is written inside the try after the records, so a header failure is
				// traced and the records already built are still returned.
				this.AddConnectorHeaderInfo(connector.Connector, ref doc, shells.Count);
			}
			
			catch(Exception e)
			{
				if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
					global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
			}

			return doc;
		}

		/// <summary>
		/// Appends one Add Record for the company whose Guid is in shell.FrontOfficeID. RecordType,
		/// ACTRecordID and the company name come first, then each mapped company field that has a
		/// value. A FrontOfficeID that is not a valid Guid throws FormatException, which is traced
		/// and leaves no Record for this shell.
		/// </summary>
		private void AddCompanyToNode(EntityRetrievalHelper.ElementShell shell, ref XmlDocument doc, ref XmlNode rootNode, ref XmlElement recordElements, ERPContentMapper contentMapper)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");
			
			string fieldValue = null; 

			try
			{
				XmlElement childElement = null;
				Guid   frontOfficeID	= new Guid(shell.FrontOfficeID);
				
				// Mapped fields are fetched under "Company" and matched by display name here,
				// while the mass-link path asks for "TBL_COMPANY" and matches column names.
				SortedList frontOfficeFields				= contentMapper.GetSortedFrontOfficeFields("Company");
				Hashtable linkHashTableByFrontOfficeName	= contentMapper.LinkByFrontOfficeName;

				CompanyFieldDescriptor[] descriptors	  = framework.Companies.GetCompanyFieldDescriptors();
				CompanyManager cm						  = framework.Companies;
				Company myCompany						  = cm.GetCompaniesByID(null, frontOfficeID)[0];
				
				if(myCompany == null)
					throw new Exception("Could not locate company for " + shell.FrontOfficeID);

				recordElements = doc.CreateElement("Record");
				recordElements.SetAttribute("Action", "Add");
				rootNode.AppendChild(recordElements);

				// sales type
				childElement = doc.CreateElement("RecordType");
				childElement.InnerText = shell.BackOfficeType;
				recordElements.AppendChild(childElement);

				// front office id
				childElement = doc.CreateElement("ACTRecordID");
				childElement.InnerText = myCompany.ID.ToString();
				recordElements.AppendChild(childElement);

				// company
				childElement = doc.CreateElement("Company");
				childElement.InnerText = myCompany.Name;
				recordElements.AppendChild(childElement);

				// START the rest of the company elements
				foreach (CompanyFieldDescriptor fieldDescriptor in descriptors)
				{
					try
					{
						if (frontOfficeFields.Contains(fieldDescriptor.DisplayName))
						{
							// A missing link surfaces as an exception on ConnectorLinkID when the
							// value is non-empty, and the catch below drops just that field.
							Link link = (Link)linkHashTableByFrontOfficeName[fieldDescriptor.DisplayName + "." + shell.BackOfficeType];
					
							// get the value out of the company
							fieldValue = myCompany.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] != null ? (string)myCompany.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] : string.Empty;
							if (fieldValue != string.Empty)
							{
								// The ConnectorLinkID is used unchanged as the element name.
								// CreateElement throws on a name that is not valid XML, and the
								// field is then skipped.
								childElement = doc.CreateElement(link.ConnectorLinkID);
								childElement.InnerText = fieldValue;
								recordElements.AppendChild(childElement);
							}		
						}
					}
					catch
					{
						// just igore fields I dotn understand
					}				
				}
					// END the rest of the record elements

					// add the recordElement to the records
				rootNode.AppendChild(recordElements);
			}
			catch(Exception e)
			{
				if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
					global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
			}
		}
		/// <summary>
		/// Contact counterpart of AddCompanyToNode that also writes FullName and Company. Fields
		/// are matched by display name against the "contacts" mapping.
		/// </summary>
		private void AddContactToNode(EntityRetrievalHelper.ElementShell shell, ref XmlDocument doc, ref XmlNode rootNode, ref XmlElement recordElements, ERPContentMapper contentMapper)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");
			
			string fieldValue = null;

			try
			{
				XmlElement childElement = null;
				Guid   frontOfficeID	= new Guid(shell.FrontOfficeID);
				
				SortedList frontOfficeFields				= contentMapper.GetSortedFrontOfficeFields("contacts");
				Hashtable linkHashTableByFrontOfficeName	= contentMapper.LinkByFrontOfficeName;

				ContactFieldDescriptor[] descriptors		= framework.Contacts.GetContactFieldDescriptors();
				ContactManager cm							= framework.Contacts;
				Contact myContact							= cm.GetContactsByID(null, frontOfficeID)[0];

				// START - create a record node for each contact
				recordElements = doc.CreateElement("Record");
				recordElements.SetAttribute("Action", "Add");
				rootNode.AppendChild(recordElements);

				// sales type
				childElement = doc.CreateElement("RecordType");
				childElement.InnerText = shell.BackOfficeType;
				recordElements.AppendChild(childElement);

				// front office id
				childElement = doc.CreateElement("ACTRecordID");
				childElement.InnerText = myContact.ID.ToString();
				recordElements.AppendChild(childElement);

				// full name
				childElement = doc.CreateElement("Contact");
				childElement.InnerText = myContact.FullName;
				recordElements.AppendChild(childElement);

				// company
				childElement = doc.CreateElement("Company");
				childElement.InnerText = myContact.Company;
				recordElements.AppendChild(childElement);

				// START the rest of the contact elements
				foreach (ContactFieldDescriptor fieldDescriptor in descriptors)
				{
					try
					{
						if (frontOfficeFields.Contains(fieldDescriptor.DisplayName))
						{
							Link link = (Link)linkHashTableByFrontOfficeName[fieldDescriptor.DisplayName + "." + shell.BackOfficeType];
					
							// get the value out of the contact
							fieldValue = myContact.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] != null ? (string)myContact.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] : string.Empty;
							// Both an empty value and a missing link skip the field here without
							// relying on the catch.
							if((fieldValue!= string.Empty) && (link != null))
							{
								// '/' is not allowed in an XML element name, so "Phone/Home"
								// becomes the element Phone_Home instead of making CreateElement
								// throw.
								childElement = doc.CreateElement(link.ConnectorLinkID.Replace('/', '_'));
								childElement.InnerText = fieldValue;
								recordElements.AppendChild(childElement);
							}		
						}
					}
					catch
					{
						// just igore fields I dotn understand
					}				
				}
					// END the rest of the record elements

					// add the recordElement to the records
				rootNode.AppendChild(recordElements);
					// END - add record nodes for each contact
			}
			catch(Exception e)
			{
				if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
					global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
			}
		}

		/// <summary>
		/// Returns only the template with root Action GetCustomerCount. No Record and no connector
		/// header are added, and a missing Transactions/Records node is only traced while the
		/// document is still returned.
		/// </summary>
		public XmlDocument CreateCustomerCountQueryDocument(ConnectorFacade connectorFacade)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");
			
			ERPContentMapper contentMapper = (ERPContentMapper)connectorFacade.Connector.ContentMapper;
			// Grab resourced template.
			XmlDocument doc = ERPAdaptor.BusinessLink.XMLUtilities.GetResourcedDoc((int)InterAppMessageHandler.msgResourceEnum["TRANSACTION_TEMPLATE"]);
			if(doc == null) throw new Exception("Could not load transaction template.");
			
			try
			{
				// Add Transactions stuff.
				XmlNode transactionsNode = doc.SelectSingleNode("Transactions");
				XmlElement recordElements = doc.DocumentElement;
				recordElements.SetAttribute("Action","GetCustomerCount");

				XmlNode rootNode = doc.SelectSingleNode("Transactions/Records");
				if(rootNode == null)
				{
					// Template format must be wrong.
					throw new Exception("Mal formed XML please check template format");
				}			
			}			
			catch(Exception e)
			{
				if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
					global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
			}

			return doc;
		}

		/// <summary>
		/// Builds a MassLink transaction with one Link Record per matching shell. COMPANY shells
		/// are handled as companies, while CONTACT and "Advanced Query" shells are both handled as
		/// contacts. filter supplies the booleans written as Filter attributes, and no connector
		/// header is written here.
		/// </summary>
		public XmlDocument CreateLinkToExistingDocument(EntityRetrievalHelper erh, Hashtable filter, ConnectorFacade connectorFacade)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");

			ERPContentMapper contentMapper = (ERPContentMapper)connectorFacade.Connector.ContentMapper;
			// Grab resourced template.
			XmlDocument doc = ERPAdaptor.BusinessLink.XMLUtilities.GetResourcedDoc((int)InterAppMessageHandler.msgResourceEnum["TRANSACTION_TEMPLATE"]);
			if(doc == null) throw new Exception("Could not load transaction template.");
			
			try
			{
				// Add Transactions stuff.
				XmlNode transactionsNode = doc.SelectSingleNode("Transactions");
				XmlElement recordElements = doc.DocumentElement;
				recordElements.SetAttribute("Action","MassLink");

				XmlNode rootNode = doc.SelectSingleNode("Transactions/Records");
				if(rootNode == null)
				{
					// Template format must be wrong.
					throw new Exception("Mal formed XML please check template format");
				}
			
				ArrayList shells=erh.RecordArray;
				foreach(EntityRetrievalHelper.ElementShell shell in shells)
				{
					switch(shell.FrontOfficeType)
					{
						case "COMPANY":
							// recordElements goes by value here, so the helpers' new Record
							// elements never replace this variable, which keeps pointing at the
							// document root.
							AddMassLinkCompanyToNode(shell, doc, rootNode, recordElements, filter, contentMapper);
							break;
						case "CONTACT":
						case "Advanced Query":
							AddMassLinkContactToNode(shell, doc, rootNode, recordElements, filter, contentMapper);
							break;

					}
				}
			}			
			catch(Exception e)
			{
				if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
					global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
			}

			return doc;
		}

		/// <summary>
		/// Appends one Link Record for a company with filter flags as attributes. Besides
		/// RecordType, ACTRecordID and Company, it sends only the BUSINESS_PHONE field.
		/// </summary>
		private void AddMassLinkCompanyToNode(EntityRetrievalHelper.ElementShell shell, XmlDocument doc, XmlNode rootNode, XmlElement recordElements, Hashtable filter, ERPContentMapper contentMapper)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");
			
			string fieldValue = string.Empty;
			try
			{
				XmlElement childElement = null;
				Guid   frontOfficeID	= new Guid(shell.FrontOfficeID);
				
				SortedList frontOfficeFields				= contentMapper.GetSortedFrontOfficeFields("TBL_COMPANY");
				Hashtable linkHashTableByFrontOfficeName	= contentMapper.LinkByFrontOfficeName;

				CompanyFieldDescriptor[] descriptors		= framework.Companies.GetCompanyFieldDescriptors();
				CompanyManager cm							= framework.Companies;
				Company myCompany							= cm.GetCompaniesByID(null, frontOfficeID)[0];
				
				if(myCompany == null)
					throw new Exception("Could not locate company for " + shell.FrontOfficeID);

				recordElements = doc.CreateElement("Record");
				recordElements.SetAttribute("Action", "Link");
				// Each filter entry is unboxed to bool. A missing key yields null and the unboxing
				// throws, which is traced, and the shell gets no Record because the Record is not
				// yet attached.
				recordElements.SetAttribute("FilterCompany", (bool)filter[FilterEnum.COMPANY_COMPANY] ? "true" : "false");
				recordElements.SetAttribute("FilterCompanyPhone", (bool)filter[FilterEnum.COMPANY_PHONE] ? "true" : "false");
				rootNode.AppendChild(recordElements);

				// sales type
				childElement = doc.CreateElement("RecordType");
				childElement.InnerText = shell.BackOfficeType;
				recordElements.AppendChild(childElement);

				// front office id
				childElement = doc.CreateElement("ACTRecordID");
				childElement.InnerText = myCompany.ID.ToString();
				recordElements.AppendChild(childElement);

				// company
				childElement = doc.CreateElement("Company");
				childElement.InnerText = myCompany.Name;
				recordElements.AppendChild(childElement);

				// START the rest of the company elements
				foreach (CompanyFieldDescriptor fieldDescriptor in descriptors)
				{
					try
					{

						// Fields are matched here by ColumnName against the TBL_COMPANY mapping,
						// but the link is still looked up by DisplayName plus back-office type.
						if (frontOfficeFields.Contains(fieldDescriptor.ColumnName))
						{
							
							// only the business phone is sent
							if(fieldDescriptor.ColumnName != "BUSINESS_PHONE")
								continue;

							Link link = (Link)linkHashTableByFrontOfficeName[fieldDescriptor.DisplayName + "." + shell.BackOfficeType];
					
							// get the value out of the company
							fieldValue = myCompany.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] != null ? (string)myCompany.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] : string.Empty;
							if (fieldValue != string.Empty)
							{
								childElement = doc.CreateElement(link.ConnectorLinkID);
								childElement.InnerText = fieldValue;
								recordElements.AppendChild(childElement);
							}		
						}
					}
					catch
					{
						// just igore fields I dotn understand
					}
					// This runs once per descriptor. The Record is already the last child of
					// rootNode, so each repeat leaves the tree as it is.
					rootNode.AppendChild(recordElements);	
				}																						
				// END the rest of the record elements
			}
			catch(Exception e)
			{
				if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
					global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
			}
		}

		/// <summary>
		/// Contact form of the mass-link Record: three filter attributes, then RecordType,
		/// ACTRecordID and FullName. After those come only the fields displayed as "Phone" or
		/// "Company" that are mapped under "Contact" and have a value.
		/// </summary>
		private void AddMassLinkContactToNode(EntityRetrievalHelper.ElementShell shell, XmlDocument doc, XmlNode rootNode, XmlElement recordElements, Hashtable filter, ERPContentMapper contentMapper)
		{
			if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
				global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("");
			
			string fieldValue = string.Empty;
			try
			{
				XmlElement childElement = null;
				Guid   frontOfficeID	= new Guid(shell.FrontOfficeID);
				
				SortedList frontOfficeFields				= contentMapper.GetSortedFrontOfficeFields("Contact");
				Hashtable linkHashTableByFrontOfficeName	= contentMapper.LinkByFrontOfficeName;

				ContactFieldDescriptor[] descriptors		= framework.Contacts.GetContactFieldDescriptors();
				ContactManager cm							= framework.Contacts;
				Contact myContact							= cm.GetContactsByID(null, frontOfficeID)[0];

				// START - create a record node for each contact
				recordElements = doc.CreateElement("Record");
				recordElements.SetAttribute("Action", "Link");
				recordElements.SetAttribute("FilterFullName", (bool)filter[FilterEnum.CONTACT_FULLNAME] ? "true" : "false");
				recordElements.SetAttribute("FilterCompany", (bool)filter[FilterEnum.CONTACT_COMPANY] ? "true" : "false");
				recordElements.SetAttribute("FilterPhone", (bool)filter[FilterEnum.CONTACT_PHONE] ? "true" : "false");
				rootNode.AppendChild(recordElements);

				// front office type
				childElement = doc.CreateElement("RecordType");
				childElement.InnerText = shell.BackOfficeType;
				recordElements.AppendChild(childElement);

				// front office id
				childElement = doc.CreateElement("ACTRecordID");
				childElement.InnerText = myContact.ID.ToString();
				recordElements.AppendChild(childElement);

				// full name
				childElement = doc.CreateElement("Contact");
				childElement.InnerText = myContact.FullName;
				recordElements.AppendChild(childElement);

				// START the rest of the contact elements
				foreach (ContactFieldDescriptor fieldDescriptor in descriptors)
				{
					try
					{
						if (frontOfficeFields.Contains(fieldDescriptor.DisplayName))
						{
							if(fieldDescriptor.DisplayName=="Phone" || fieldDescriptor.DisplayName=="Company")
							{
								Link link = (Link)linkHashTableByFrontOfficeName[fieldDescriptor.DisplayName + "." + shell.BackOfficeType];
					
								// get the value out of the contact
								fieldValue = myContact.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] != null ? (string)myContact.Fields[fieldDescriptor.TableName + "." + fieldDescriptor.ColumnName , true] : string.Empty;
								if (fieldValue != string.Empty)
								{
									childElement = doc.CreateElement(link.ConnectorLinkID);
									childElement.InnerText = fieldValue;
									recordElements.AppendChild(childElement);
								}		
							}
						}
					}
					catch
					{
						// just igore fields I dotn understand
					}				
				}
				// END the rest of the record elements

				// add the recordElement to the records
				rootNode.AppendChild(recordElements);
				// END - add record nodes for each contact
			}
			catch(Exception e)
			{
				if(global::ERPAdaptor.ERPAdaptor.OPCOTrace)
					global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
			}
		}


		/// <summary>
		/// Stamps connector identity onto the template: the root's CONNECTORID and
		/// CONNECTION_STRING attributes, the local date as yyyy-MM-dd in STARTDATE of
		/// Parms/Identity/info, and iCount as that node's text, so 2 gives "2". These attributes
		/// and the node must already exist, or the null lookup result makes the assignment throw. A
		/// root with any other name is left untouched.
		/// </summary>
		internal void AddConnectorHeaderInfo(ERPConnector connector, ref XmlDocument doc, int iCount)
		{
			XmlNode recordsRoot = doc.DocumentElement;

			if(recordsRoot.Name == "Transactions")
			{
				recordsRoot.Attributes.GetNamedItem("CONNECTORID").Value      = connector.ID.ToString();
				recordsRoot.Attributes.GetNamedItem("CONNECTION_STRING").Value = connector.Credentials.ConnectionString;
				
				XmlNode infoNode = doc.SelectSingleNode(recordsRoot.Name + "/Parms/Identity/info");
				infoNode.Attributes.GetNamedItem("STARTDATE").Value = DateTime.Now.ToString("yyyy-MM-dd");
				infoNode.InnerText = iCount.ToString();
			}
		}

	}
}
