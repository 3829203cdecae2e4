/*
 * Holds one QuickBooks customer or vendor and converts it between four formats: QuickBooks
 * response XML read by Deserialize, request XML written by Serialize, record-node lists read by
 * DeserializeToRecord, and Import or Transactions record documents written through
 * DeserializeForExport. Property setters raise per-field change flags, and Serialize reads those
 * flags so that an update request carries only the fields that were altered. The address lines go
 * through several rewrites. The read paths pack contact or company names into the address lines.
 * RunBusinessRules shifts those names back out before export. SetDefaultValues, which Deserialize
 * calls at its end, puts "N/A" into missing text fields, and most other methods test for that
 * marker.
 */
using System;
using System.Resources;
using System.Xml;
using System.Text.RegularExpressions;

namespace QuickbooksConnector
{
	/// <summary>
	/// Business object base
	/// </summary>
	public abstract class ContactBase : IXmlSerializedClass
	{
		#region Private data members

		/// <summary>
		/// An empty value means the record has no QuickBooks ListID yet. The ContactAddress setter
		/// then flags the address as changed whatever the old address held.
		/// </summary>
		private string			_listId;
		private string			_contact;
		private string			_name;
		private string			_fullName;
		private string			_companyName;
		private string			_email;
		private string			_phone;
		private string			_fax;
		/// <summary>
		/// QuickBooks fills either Balance or TotalBalance, and both are kept. The Balance property
		/// reports the larger of the two.
		/// </summary>
		private double			_balance;
		private double			_totalBalance;
		private double			_creditLimit;
		private double			_pastDue;
		private DateTime		_lastPaymentDate;
		private double			_lastPaymentAmount;
		private string	        _terms;
		private string	        _termsId;
		private string			_firstName;
		private string			_lastName;
		private string			_salutation;
		/// <summary>
		/// For a Customer this is the bill address and for a Vendor the vendor address. The read
		/// paths, the business rules and export all modify this one object in place.
		/// </summary>
		private LinkAddress		_contactAddress;
		private LinkAddress		_shipAddress;
		private string			_altContact;
		private string			_altPhone;

		/// <summary>
		/// Read from the QuickBooks response and only exposed here. It is never written by
		/// Serialize.
		/// </summary>
		private string			_editSequence;

		// QB3.0
		private DateTime		_timeCreated;
		private DateTime		_timeModified;

		// used for serialization
		private bool			_nameChanged;
		private bool			_companyNameChanged;
		private bool			_salutationChanged;
		private bool			_phoneChanged;
		private bool			_faxChanged;
		private bool			_altPhoneChanged;
		private bool			_emailChanged;
		private bool			_contactChanged;
		private bool			_altContactChanged;
		/// <summary>
		/// Only the ContactAddress setter raises this flag. Serialize writes the BillAddress or
		/// VendorAddress block only when it is set.
		/// </summary>
		private bool			_busAddressChanged;

		private string			_type;
		/// <summary>
		/// Set when the response contains a ParentRef element. It is never cleared.
		/// </summary>
		private bool			_isChild;

		#endregion

		#region Public properties

		public abstract string ContactType
		{
			get;
		}

		public string ListId
		{
			get { return _listId; }
		}

		public string EditSequence
		{
			get { return _editSequence; }
		}

		/// <summary>
		/// Every flagged setter follows this pattern: the flag is raised only when the new value
		/// differs from the old one, and nothing in this class clears it. Assigning the same value
		/// therefore keeps the field out of Serialize unless it was already flagged.
		/// </summary>
		public string Contact
		{
			get { return _contact; }
			set
			{
				if (_contact != value)
					_contactChanged = true;
				
				_contact = value;
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				if (_name != value)
					_nameChanged = true;
				
				_name = value;
			}
		}

		public string FullName
		{
			get { return _fullName; }
		}

		public string CompanyName
		{
			get { return _companyName; }
			set
			{
				if (_companyName != value)
					_companyNameChanged = true;

				_companyName = value;
			}
		}

		public string Email
		{
			get { return _email; }
			set
			{
				if (_email != value)
					_emailChanged = true;

				_email = value;
			}
		}

		public string Phone
		{
			get { return _phone; }
			set
			{
				if (_phone != value)
					_phoneChanged = true;

				_phone = value;
			}
		}

		public string Fax
		{
			get { return _fax; }
			set
			{
				if (_fax != value)
					_faxChanged = true;

				_fax = value;
			}
		}
		
		/// <summary>
		/// Returns the larger of the two balances read from the response. For example, a Balance of
		/// 100 and a TotalBalance of 250 give 250.
		/// </summary>
		public double Balance
		{
			get
			{
				if (_totalBalance > _balance) return _totalBalance;
				else return _balance;
			}
		}

		public double CreditLimit
		{
			get { return _creditLimit; }
		}

		public double PastDue
		{
			get { return _pastDue; }
			set { _pastDue = value; }
		}

		public DateTime LastPaymentDate
		{
			get { return _lastPaymentDate; }
			set { _lastPaymentDate = value; }
		}

		public double LastPaymentAmount
		{
			get { return _lastPaymentAmount; }
			set { _lastPaymentAmount = value; }
		}

		public string Terms
		{
			get { return _terms; }
		}

		public string TermsId
		{
			get { return _termsId; }
		}

		public string FirstName
		{
			get { return _firstName; }
		}

		public string LastName
		{
			get { return _lastName; }
		}

		public string Salutation
		{
			get { return _salutation; }
			set
			{
				if (_salutation != value)
					_salutationChanged = true;

				_salutation = value;
			}
		}

		/// <summary>
		/// The setter dereferences the current _contactAddress, so it must already exist, which
		/// SetDefaultValues ensures. The flag depends on the address being replaced, not the new
		/// value: it is raised when any old line is non-empty or _listId is empty.
		/// </summary>
		public LinkAddress ContactAddress
		{
			get { return _contactAddress; }
			set
			{
				// Set the changed flag when the current address holds data or the record is new
				if (_contactAddress.AddressLine1 != string.Empty ||
					_contactAddress.AddressLine2 != string.Empty ||
					_contactAddress.AddressLine3 != string.Empty ||
					_contactAddress.City != string.Empty ||
					_contactAddress.Country != string.Empty ||
					_contactAddress.PostalCode != string.Empty ||
					_contactAddress.Province != string.Empty ||
					_contactAddress.State != string.Empty ||
					_listId == string.Empty)
				{
					_busAddressChanged = true;
				}

				// This stores the reference and does not copy the object. Later edits to the
				// assigned LinkAddress show up here.
				_contactAddress = value;
			}
		}

		/// <summary>
		/// Has no change flag. Serialize decides on the ship address from its own IsEmpty and
		/// HasChanges.
		/// </summary>
		public LinkAddress ShipAddress
		{
			get { return _shipAddress; }
			set
			{
				_shipAddress = value;
			}
		}

		public string AltPhone
		{
			get { return _altPhone; }
			set
			{
				if (_altPhone != value)
					_altPhoneChanged = true;

				_altPhone = value;
			}
		}

		public string AltContact
		{
			get { return _altContact; }
			set
			{
				if (_altContact != value)
					_altContactChanged = true;

				_altContact = value;
			}
		}

		// QB3.0
		public bool IsChild
		{
			get { return _isChild; }
		}

		public DateTime TimeCreated
		{
			get { return _timeCreated; }
			set { _timeCreated = value; }
		}

		public DateTime TimeModified
		{
			get { return _timeModified; }
			set { _timeModified = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Copies a flat list of named nodes into this object. The name fields go through setters
		/// so their change flags are raised, and the address is rebuilt from the collected parts.
		/// With isAdd true a fresh address is composed. Otherwise the existing address is patched
		/// by RunUpdateBusinessRules and by the non-empty city, state, postal code and country
		/// values.
		/// </summary>
		public void DeserializeToRecord(XmlNodeList nodeList, bool isAdd)
		{
			string addressLine1 = string.Empty;
			string addressLine2 = string.Empty;
			string addressLine3 = string.Empty;
			string city = string.Empty;
			string state = string.Empty;
			string postal = string.Empty;
			string country = string.Empty;
			LinkAddress tempAddress = null;

			// Unknown node names are ignored. A repeated name keeps the last value read.
			foreach (XmlNode node in nodeList)
			{
				switch (node.Name)
				{
					// The ID goes straight into the field and raises no flag, so it is never
					// emitted by Serialize.
					case "RecordID":
						_listId = node.InnerText;
						break;
					case "Contact":
						Contact = node.InnerText;
						break;
					case "CompanyName":
						CompanyName = node.InnerText;
						break;
					case "Name":
						Name = node.InnerText;
						break;
					case "Phone":
						Phone = node.InnerText;
						break;
					case "Fax":
						Fax = node.InnerText;
						break;
					case "Email":
						Email = node.InnerText;
						break;
					// First and last names also bypass any flag. Serialize sends them whenever
					// they are non-empty.
					case "FirstName":
						_firstName = node.InnerText;
						break;
					case "LastName":
						_lastName = node.InnerText;
						break;
					case "Salutation":
						Salutation = node.InnerText;
						break;
					// Bill and vendor node names feed the same local variables, so either spelling
					// works for either contact type.
					case "BillAddress_Addr1":
					case "VendorAddress_Addr1":
						addressLine1 = node.InnerText;
						break;
					case "BillAddress_Addr2":
					case "VendorAddress_Addr2":
						addressLine2 = node.InnerText;
						break;
					case "BillAddress_Addr3":
					case "VendorAddress_Addr3":
						addressLine3 = node.InnerText;
						break;
					case "BillAddress_City":
					case "VendorAddress_City":
						city = node.InnerText;
						break;
					case "BillAddress_State":
					case "VendorAddress_State":
						state = node.InnerText;
						break;
					case "BillAddress_PostalCode":
					case "VendorAddress_PostalCode":
						postal = node.InnerText;
						break;
					case "BillAddress_Country":
					case "VendorAddress_Country":
						country = node.InnerText;
						break;
					case "AltPhone":
						AltPhone = node.InnerText;
						break;
					case "AltContact":
						AltContact = node.InnerText;
						break;
					default:
						break;
				}
			}

			// The pattern matches anywhere in the name. For example, "XREFERREDBY2" matches as
			// well as "REFERREDBY7".
			Regex r = new Regex("REFERREDBY[0-9]");

			// A placeholder name is replaced by the company name, then by the contact. If neither
			// is usable, Name and CompanyName are cleared. For example, Name "REFERREDBY1" with
			// CompanyName "Acme" becomes "Acme". This step needs _name to be non-null.
			if ((_name == "N/A" || r.IsMatch(_name))
				&& (_companyName == null || _companyName == "N/A" || _companyName.Trim().Length == 0) 
				&& (_contact == null || _contact == "N/A" || _contact.Trim().Length == 0))
			{
				Name = string.Empty;
				CompanyName = string.Empty;
			}
			else if ((_name == "N/A" || r.IsMatch(_name)) && _companyName != null && _companyName != "N/A" && _companyName.Trim().Length != 0)
			{
				Name = _companyName;
			}
			else if ((_name == "N/A" || r.IsMatch(_name)) && _contact != "N/A")
			{
				Name = _contact;
			}

			// Composition of a new address only happens for adds that carry a first street line.
			// Adds without one fall through to the update rules below.
			if (isAdd && addressLine1 != string.Empty)
			{
				tempAddress = new LinkAddress();

				// For Customers address rules: Contact->AddressLine1, Addr1->AddressLine2, Addr2->AddressLine3
				if (this is Customer)
				{
					// A customer address always leads with the contact. For example, contact "Jo",
					// addr1 "1 Main", addr2 "Apt 4" give lines "Jo", "1 Main", "Apt 4", and addr3
					// is dropped.
					tempAddress.AddressLine1 = _contact;
					tempAddress.AddressLine2 = addressLine1;
					tempAddress.AddressLine3 = addressLine2;
				}


				// For Vendors address rules:
				// 1A: CompanyName=AddressLine1, Contact->AddressLine2, Addr1->AddressLine3, Addr2->N/A
				// 1B: CompanyName!=AddressLine1, CompanyName=AddressLine2, Addr1->AddressLine3, Addr2->N/A 
				// 1C: CompanyName!=AddressLine1, CompanyName!=AddressLine2, CompanyName->AddressLine3 Addr1->N/A, Addr2->N/A
				// 2A: CompanyName=AddressLine1, Contact->AddressLine2, Addr1=AddressLine3, Addr2=AddressLine4
				// 2B: CompanyName=AddressLine1, Contact!=AddressLine2, Addr1=AddressLine2, Addr2=AddressLine3
				// 2C: CompanyName!=AddressLine1, CompanyName=AddressLine2, Addr1=AddressLine3, Addr2=AddressLine4
				// 2D: CompanyName!=AddressLine1, CompanyName=AddressLine2, Addr1!=AddressLine3, Addr2=AddressLine3
				// 2E: CompanyName!=AddressLine1, CompanyName!=AddressLine2, Addr1=AddressLine2, Addr2=AddressLine3
				else
				{
					// Vendor lines are filled in this order: company name, contact, then street
					// lines, each in the next slot still equal to string.Empty. For example,
					// "Acme", "Jo", "1 Main", "Ste 2" give "Acme", "Jo", "1 Main", and "Ste 2" is
					// dropped.
					if (CompanyName != string.Empty)
					{
						tempAddress.AddressLine1 = CompanyName;
					}


					if (Contact != string.Empty)
					{
						if (tempAddress.AddressLine1 == string.Empty)
						{
							tempAddress.AddressLine1 = Contact;
						}
						else
						{
							tempAddress.AddressLine2 = Contact;
						}
					}

					if (tempAddress.AddressLine1 == string.Empty)
					{
						tempAddress.AddressLine1 = addressLine1;
						tempAddress.AddressLine2 = addressLine2;
						tempAddress.AddressLine3 = addressLine3;
					}
					else if (tempAddress.AddressLine2 == string.Empty)
					{
						tempAddress.AddressLine2 = addressLine1;
						tempAddress.AddressLine3 = addressLine2;
					}
					else
					{
						tempAddress.AddressLine3 = addressLine1;
					}
				}
			}
			else if (addressLine1 != string.Empty || addressLine2 != string.Empty || addressLine3 != string.Empty)
			{
				// Reached for updates, and for adds without a first street line, when any street
				// line came in. These rules write into the existing ContactAddress object in
				// place.
				RunUpdateBusinessRules(addressLine1, addressLine2, addressLine3);
			}

			if (isAdd)
			{
				if (tempAddress == null)
				{
					tempAddress = new LinkAddress();
				}

				// For an add, the city, state, postal code and country are set even when empty, so
				// a new record gets exactly what arrived.
				tempAddress.City = city;
				tempAddress.State = state;
				tempAddress.PostalCode = postal;
				tempAddress.Country = country;
			}
			else
			{
				// For an update, tempAddress is the current address object itself. Only non-empty
				// incoming values overwrite what it already holds.
				tempAddress = _contactAddress;

				if (city != string.Empty)
				{
					tempAddress.City = city;
				}

				if (state != string.Empty)
				{
					tempAddress.State = state;
				}

				if (postal != string.Empty)
				{
					tempAddress.PostalCode = postal;
				}

				if (country != string.Empty)
				{
					tempAddress.Country = country;
				}
			}

			if (tempAddress != null)
			{
				// The address is assigned through the setter only when something is filled. On the
				// update path the setter inspects this same object, so the change flag is raised
				// whenever this assignment happens.
				if (tempAddress.AddressLine1 != string.Empty || tempAddress.AddressLine2 != string.Empty || tempAddress.AddressLine3 != string.Empty || tempAddress.City != string.Empty
				    || tempAddress.State != string.Empty || tempAddress.PostalCode != string.Empty || tempAddress.Country != string.Empty || tempAddress.Province != string.Empty)
					ContactAddress = tempAddress;
			}

		}

		/// <summary>
		/// Requires the document to contain an Import/Records node already. One Record child is
		/// appended per call.
		/// </summary>
		public void DeserializeToXML(ref XmlDocument doc)
		{
			XmlNode records = doc.SelectSingleNode("Import/Records");
			XmlElement recordElements = null;
			recordElements = doc.CreateElement("Record");
			records.AppendChild(recordElements);

			DeserializeForExport(recordElements, doc);
		}

		/// <summary>
		/// The same as DeserializeToXML but for a Transactions/Records document. The Action
		/// attribute tells the consumer whether the record is an add or an update.
		/// </summary>
		public void DeserializeQBAddModifyToXML(ref XmlDocument doc, bool isAdd)
		{
			XmlNode records = doc.SelectSingleNode("Transactions/Records");
			XmlElement recordElements = null;
			recordElements = doc.CreateElement("Record");

			if (isAdd)
			{
				recordElements.SetAttribute("Action", "Add");
			}
			else
			{
				recordElements.SetAttribute("Action", "Update");
			}

			records.AppendChild(recordElements);

			DeserializeForExport(recordElements, doc);
		}

		/// <summary>
		/// Writes one record's child elements. RunBusinessRules runs first and permanently changes
		/// the stored address, company name and (for vendors) contact, so repeated exports of one
		/// object each act on the already rewritten data.
		/// </summary>
		private void DeserializeForExport(XmlElement recordElements, XmlDocument doc)
		{
			if (this is Customer)
			{
				CreateElement(doc, recordElements, "RecordType", "Customers");
			}
			else
			{
				CreateElement(doc, recordElements, "RecordType", "Vendors");
			}

			//Run business rules to match SBO behavior
			RunBusinessRules();

			// The placeholder "N/A" is turned into an empty string for Name. Most other text
			// fields below get the same treatment.
			CreateElement(doc, recordElements, "RecordID", _listId);
			CreateElement(doc, recordElements, "Name", _name == "N/A" ? "" : _name);


			if (this is Customer)
			{
				// A customer's contact is taken from the first and last names, then the contact,
				// then the name, then "Unknown". For example, first "Ann" with last null gives
				// "Ann " with a trailing space.
				if ((_firstName != null && _firstName.Trim() != "") || (_lastName != null && _lastName.Trim() != ""))
				{
					CreateElement(doc, recordElements, "Contact", (_firstName != null ? _firstName + " " : "") + (_lastName != null ? _lastName : ""));
				}
				else if (_contact != "N/A")
				{
					CreateElement(doc, recordElements, "Contact", _contact);
				}
				else if (_name != "" && _name != "N/A")
				{
					CreateElement(doc, recordElements, "Contact", _name);
				}
				else
				{
					CreateElement(doc, recordElements, "Contact", "Unknown");
				}
			}
			else
			{
				// By this point RunBusinessRules has turned a vendor contact of "N/A" into "", so
				// a blank contact exports as "Unknown".
				CreateElement(doc, recordElements, "Contact", (_contact != "N/A" && _contact.Trim().Length > 0) ? _contact : "Unknown");
			}

            // The comparison ignores case here, so "n/a" also counts as empty, unlike the exact
            // "N/A" tests elsewhere.
            bool isCompanyNameEmpty = _companyName == null || _companyName == string.Empty || _companyName.ToUpper() == "N/A";

            // Set the Company name to unknown if it is empty or N/A.
            if (isCompanyNameEmpty)
            {
                CreateElement(doc, recordElements, "CompanyName", "Unknown");
            }
            else // Otherwise...
            {
                CreateElement(doc, recordElements, "CompanyName", _companyName);
            }

			CreateElement(doc, recordElements, "Phone", _phone == "N/A" ? "" : _phone);
			CreateElement(doc, recordElements, "Fax", _fax == "N/A" ? "" : _fax);
			CreateElement(doc, recordElements, "Email", _email == "N/A" ? "" : _email);
			CreateElement(doc, recordElements, "FirstName", _firstName == "N/A" ? "" : _firstName);
			CreateElement(doc, recordElements, "LastName", _lastName == "N/A" ? "" : _lastName);
			CreateElement(doc, recordElements, "Salutation", _salutation == "N/A" ? "" : _salutation);

			// The element prefix follows the runtime type. A subclass that is neither Customer nor
			// Vendor gets no address elements.
			if (this is Customer)
			{
				CreateElement(doc, recordElements, "BillAddress_Addr1", _contactAddress.AddressLine1);
				CreateElement(doc, recordElements, "BillAddress_Addr2", _contactAddress.AddressLine2);
				CreateElement(doc, recordElements, "BillAddress_Addr3", _contactAddress.AddressLine3);
				CreateElement(doc, recordElements, "BillAddress_City", _contactAddress.City);
				CreateElement(doc, recordElements, "BillAddress_State", _contactAddress.State);
				CreateElement(doc, recordElements, "BillAddress_PostalCode", _contactAddress.PostalCode);
				CreateElement(doc, recordElements, "BillAddress_Country", _contactAddress.Country);
			}

			if (this is Vendor)
			{
				CreateElement(doc, recordElements, "VendorAddress_Addr1", _contactAddress.AddressLine1);
				CreateElement(doc, recordElements, "VendorAddress_Addr2", _contactAddress.AddressLine2);
				CreateElement(doc, recordElements, "VendorAddress_Addr3", _contactAddress.AddressLine3);
				CreateElement(doc, recordElements, "VendorAddress_City", _contactAddress.City);
				CreateElement(doc, recordElements, "VendorAddress_State", _contactAddress.State);
				CreateElement(doc, recordElements, "VendorAddress_PostalCode", _contactAddress.PostalCode);
				CreateElement(doc, recordElements, "VendorAddress_Country", _contactAddress.Country);
			}

			// The alternate phone and contact are written raw, without the "N/A" blanking used for
			// the other text fields.
			CreateElement(doc, recordElements, "AltPhone", _altPhone);
			CreateElement(doc, recordElements, "AltContact", _altContact);
		}

		/// <summary>
		/// Appends a child element with the given text. A null value yields an empty element.
		/// </summary>
		private void CreateElement(XmlDocument doc, XmlElement recordElement, string elementName, string elementValue)
		{
			XmlElement element = doc.CreateElement(elementName);
			element.InnerText = elementValue;
			recordElement.AppendChild(element);
		}

        /// <summary>
        /// Places the contact and company names and the incoming street lines into the existing
        /// address for an update. These edits go through the getter, so the change flag is raised
        /// later by the ContactAddress assignment in DeserializeToRecord.
        /// </summary>
        private void RunUpdateBusinessRules(string addressLine1, string addressLine2, string addressLine3)
        {
            if (this is Customer)
            {
                // Use Contact, then Name, then First/Last name
                string contact = _contact != "N/A" ? _contact : (_name != "N/A" ? _name : (_firstName + " " + _lastName));
                // A fallback that is only spaces, such as first and last names both empty giving "
                // ", counts as no contact.
                if (contact.Trim().Length == 0) contact = string.Empty;

                // Contact goes to Addressline1
                if (ContactAddress.AddressLine1 != contact && contact != string.Empty)
                {
                    // A line is overwritten only with a non-empty value that differs, so blank
                    // input leaves the stored line in place.
                    ContactAddress.AddressLine1 = contact;
                }

                // addressLine1 goes to Addressline2
                if (ContactAddress.AddressLine2 != addressLine1 && addressLine1 != string.Empty)
                {
                    ContactAddress.AddressLine2 = addressLine1;
                }

                // addressLine2 goes to Addressline3
                if (ContactAddress.AddressLine3 != addressLine2 && addressLine2 != string.Empty)
                {
                    ContactAddress.AddressLine3 = addressLine2;
                }
            }
			else
			{
				// Use Contact, then Name, then First/Last name
				string contact = _contact != "N/A" ? _contact : (_name != "N/A" ? _name : (_firstName + " " + _lastName));
				if (contact.Trim().Length == 0) contact = string.Empty;

				// The vendor path follows the same fallback for the contact and also uses the
				// company name. addressLine3 is not placed on this path.
				string company = _companyName != "N/A" ? _companyName : "";
				if (company.Trim().Length == 0) company = string.Empty;

				int count = 0;
				if (contact != string.Empty || company != string.Empty)
				{
					count = PatchAddress(contact, company);
				}

				if (addressLine1 != string.Empty)
				{
					count = AddVendorAddress(addressLine1, count);
				}

				if (addressLine2 != string.Empty)
				{
					count = AddVendorAddress(addressLine2, count);
				}
			}
        }

        /// <summary>
        /// Check to see if the addresslistlines are set to the SBO values and adjust
        /// them according to our temp1(contact), temp2(vendor). This step is done to match
        /// the QBLink generated search italic strings to match our QBXML requests.
        /// </summary>
        /// <param name="temp1"></param>
        /// <param name="temp2"></param>
        /// <returns></returns>
        private int PatchAddress(string temp1, string temp2)
        {
            bool addressMatched = false;
            bool addressMatched2 = false;
            bool matched3 = false;
            bool matched4 = false;

            int lineCount = 0;

            // The checks use exact equality with each line, not Contains as the Parse methods do.
            if (temp1 != string.Empty)
            {
                if (temp1 == ContactAddress.AddressLine1) addressMatched = true;
                if (temp1 == ContactAddress.AddressLine2) addressMatched2 = true;
            }
            if (temp2 != string.Empty)
            {
                if (temp2 == ContactAddress.AddressLine1) matched3 = true;
                if (temp2 == ContactAddress.AddressLine2) matched4 = true;
            }

            //Run check to see if neither address pair matches the SBO values
            //If that happens then there is not much that we can do without
            //loss of data and module is more rigid on its stance to maintain
            //specific behavior. For other cases below we make additional assumption
            //where we position the current info to have QB master data and QBLink functional
            if ((addressMatched && matched4 != false) || (addressMatched2 && matched3 != false))
            {
                //Time for custom adjustments!
                return 2;
            }

            //Check to make sure none of the values match then restructure and add to free lines
            if (!addressMatched && !addressMatched2 && !matched3 && !matched4)
            {
                //Just add to the free lines if it is empty if it is not add it if does not exist
                if (temp1 != string.Empty)
                {
                    ContactAddress.AddressLine1 = temp1;
                    lineCount = 1;
                }

                if (temp2 != string.Empty)
                {
                    ContactAddress.AddressLine2 = temp2;
                    lineCount = 2;
                }

                return lineCount;
            }

            if (addressMatched2 || matched4) lineCount = 2;
            else if (addressMatched || matched3) lineCount = 1;

            return lineCount;
        }
        
        /// <summary>
		/// Method to arrange the Addressline 
		/// </summary>
		/// <param name="address"></param>
		/// <param name="iLine"></param>
		/// <returns></returns>
		private int AddVendorAddress(string address, int iLine)
		{
			int count = iLine;
			
			switch (count)
			{
				case 0:
					ContactAddress.AddressLine1 = address;
					break;
				case 1:
					ContactAddress.AddressLine2 = address;
					break;
				case 2:
					ContactAddress.AddressLine3 = address;
					break;
				default:
					break;
			}

			return iLine + 1;
		}

		/// <summary>
		/// Removes the name lines that the read paths put at the top of the address, so that export
		/// shows only street lines. This is done by shifting lines up and blanking the vacated
		/// ones. For example, a customer with lines "Jo", "1 Main", "Apt 4" ends up as "1 Main",
		/// "Apt 4", "".
		/// </summary>
		private void RunBusinessRules()
		{
			if (this is Customer) // Method for customer address
			{
                // A Company Name of N/A caused issues so clear it.
                if (this._companyName == "N/A") _companyName = "";

				// 1A: Name=AddressLine1, Contact=AddressLine2, Addr1=AddressLine3, Addr2=N/A
				// 1B: Name=AddressLine1, Contact!=AddressLine2, Addr1=AddressLine2, Addr2=N/A
				// 1C: Name=AddressLine1, Contact!=AddressLine2, Addr2!=AddressLine2, Addr2=AddressLine2
				if (ParseForName(_contactAddress.AddressLine1))
				{
					if (ParseForContact(_contactAddress.AddressLine2) || ParseForCompany(_contactAddress.AddressLine2))
					{
						_contactAddress.AddressLine1 = this._contactAddress.AddressLine3;
						this._contactAddress.AddressLine2 = "";
						this._contactAddress.AddressLine3 = "";
					}
					else
					{
						_contactAddress.AddressLine1 = this._contactAddress.AddressLine2;
						this._contactAddress.AddressLine2 = this._contactAddress.AddressLine3;
						this._contactAddress.AddressLine3 = "";
					}
				}

				// 2A: Name!=AddressLine1, Contact=AddressLine2, Addr1=AddressLine3, Addr2=N/A
				else if (ParseForContact(_contactAddress.AddressLine1))
				{
					_contactAddress.AddressLine1 = this._contactAddress.AddressLine2;
					this._contactAddress.AddressLine2 = this._contactAddress.AddressLine3;
					this._contactAddress.AddressLine3 = "";
				}
				else
				{
					// 3A: (Name != AddressLine1 AND Contact != AddressLine2), then Addr1=AddressLine1, Addr2=AddressLine2
					if (ParseForCompany(_contactAddress.AddressLine1))
					{
						// 3B: Company=AddressLine1, (Contact or Name != AddressLine2), Addr1=AddressLine2, Addr2=N/A
						_contactAddress.AddressLine1 = this._contactAddress.AddressLine2;
						this._contactAddress.AddressLine2 = this._contactAddress.AddressLine3;
						this._contactAddress.AddressLine3 = "";
					}

					// Retaining 4.0 behavior for customers but need to validate this for specific business requirements:
					// Vendors has a different address request than customers
					// 3C: Company=AddressLine1, (Contact or Name)=AddressLine2, Addr1=AddressLine3, Addr2=N/A
				}
			}
			// A Customer never takes this branch. Any other subclass that is not a Vendor passes
			// through both branches without change.
			if (this is Vendor)
			{
				// Use the Name as Company Name when the Company Name is "N/A"
                if (this._companyName == "N/A" && this._name != "N/A") _companyName = _name;

				// The contact is cleared for good so that the Contains test below skips it. Export
				// then writes "Unknown" for the contact.
				if (_contact == "N/A") _contact = "";

				// 1A: CompanyName=AddressLine1, Contact->AddressLine2, Addr1->AddressLine3, Addr2->N/A
				// 1B: CompanyName!=AddressLine1, CompanyName=AddressLine2, Addr1->AddressLine3, Addr2->N/A 
				// 1C: CompanyName!=AddressLine1, CompanyName!=AddressLine2, CompanyName->AddressLine3 Addr1->N/A, Addr2->N/A
				// 2A: CompanyName=AddressLine1, Contact->AddressLine2, Addr1=AddressLine3, Addr2=AddressLine4
				// 2B: CompanyName=AddressLine1, Contact!=AddressLine2, Addr1=AddressLine2, Addr2=AddressLine3
				// 2C: CompanyName!=AddressLine1, CompanyName=AddressLine2, Addr1=AddressLine3, Addr2=AddressLine4
				// 2D: CompanyName!=AddressLine1, CompanyName=AddressLine2, Addr1!=AddressLine3, Addr2=AddressLine3 
				// 2E: CompanyName!=AddressLine1, CompanyName!=AddressLine2, Addr1=AddressLine2, Addr2=AddressLine3

				if (this._contactAddress.AddressLine1 == this._companyName || this._contactAddress.AddressLine1 == this._name || (this._contact.Trim().Length > 0 && this._contactAddress.AddressLine1.Contains(this._contact.TrimStart())))
				{
					if (ParseForContact(this._contactAddress.AddressLine2) || ParseForCompany(this._contactAddress.AddressLine2))
					{
						this._contactAddress.AddressLine1 = this._contactAddress.AddressLine3;
						this._contactAddress.AddressLine2 = "";
						this._contactAddress.AddressLine3 = "";
					}
					else
					{
						this._contactAddress.AddressLine1 = this._contactAddress.AddressLine2;
						this._contactAddress.AddressLine2 = this._contactAddress.AddressLine3;
						this._contactAddress.AddressLine3 = "";
					}
				}
			}
		}

		/// <summary>
		/// Tests whether the line contains the full name, the last name or the contact. Contains
		/// throws on a null argument and a null compareString throws as well, and the catch turns
		/// either case into false.
		/// </summary>
		private bool ParseForName(string compareString)
		{
			try
			{
				if (_fullName != string.Empty && compareString.Contains(_fullName)) return true;
				if (_lastName != null && _lastName != string.Empty && compareString.Contains(_lastName)) return true;
				if (_contact != string.Empty && compareString.Contains(_contact)) return true;
			}
			catch
			{
				return false;
			}
			return false;
		}

		/// <summary>
		/// Leading spaces of the contact are ignored. For example, a contact " Jo" matches the line
		/// "Attn Jo".
		/// </summary>
		private bool ParseForContact(string compareString)
		{
			try
			{
				if (_contact != string.Empty && compareString.Contains(_contact.TrimStart())) return true;
			}
			catch
			{
				return false;
			}
			return false;
		}

		/// <summary>
		/// Also matches on Name, so a line holding the customer name counts as a company line in
		/// RunBusinessRules.
		/// </summary>
		private bool ParseForCompany(string compareString)
		{
			try
			{
				if (_companyName != string.Empty && compareString.Contains(_companyName)) return true;
				if (_name != string.Empty && compareString.Contains(_name)) return true;
			}
			catch
			{
				return false;
			}
			return false;
		}

		/// <summary>
		/// Writes request elements in this fixed order, emitting each name-type field only if its
		/// flag is set. Values loaded by Deserialize bypass the setters, so an object read and
		/// written back unchanged sends almost nothing.
		/// </summary>
		public void Serialize(XmlWriter writer)
		{
			// Make sure name won't be sent if it didn't change
			if (_nameChanged) writer.WriteElementString("Name", Name);

			// Make sure company name won't be sent if it didn't change
			if (_companyNameChanged) writer.WriteElementString("CompanyName", CompanyName);

            // Make sure salutation won't be sent if it didn't change
            if (_salutationChanged) writer.WriteElementString("Salutation", Salutation);

			// Make sure the element won't be added if empty for new records.
			if (_firstName != null && _firstName.Length > 0) writer.WriteElementString("FirstName", _firstName);
			// First and last names have no change flags and are sent whenever they are non-empty.
			if (_lastName != null && _lastName.Length > 0) writer.WriteElementString("LastName", _lastName);

			// Both address objects must exist here, which SetDefaultValues ensures. Other
			// subclasses only get a trace line.
			if (this is Customer || this is Vendor)
			{
				// Check the contents of ContactAddress so none of the elements are blank
				if (!_contactAddress.IsEmpty && _contactAddress.HasChanges)
				{
					// The start element and the matching end element below depend on the same
					// _busAddressChanged test, which keeps the XML balanced.
					if (this is Customer)
					{
						if (_busAddressChanged)
							writer.WriteStartElement("BillAddress");
					}
					else if (this is Vendor && _busAddressChanged)
					{
						writer.WriteStartElement("VendorAddress");
					}

					if (_busAddressChanged)
					{
						_contactAddress.Serialize(writer);
						writer.WriteEndElement();
					}
				}
			}
			else
			{
				// Logs through the shared rotating tracer instead of throwing, so the other fields
				// are still written.
				Act.Framework.BusinessLink.Synchronization.Logging.RotatingTracer.Instance.WriteLine("Contact type is invalid");
			}

			// Check the contents of ShipAddress so none of the elements are blank
			if (this is Customer && !_shipAddress.IsEmpty && _shipAddress.HasChanges)
			{
				// Only customers send a ship address, and only when it has data and changes of its
				// own.
				writer.WriteStartElement("ShipAddress");
				_shipAddress.Serialize(writer);
				writer.WriteEndElement();
			}

			// Make sure phone won't be sent if it didn't change
			if (_phoneChanged) writer.WriteElementString("Phone", Phone);

			// Custom v4.4 - Make sure altphone won't be sent if it didn't change
			if (_altPhoneChanged) writer.WriteElementString("AltPhone", AltPhone);

			// Make sure fax won't be sent if it didn't change
			if (_faxChanged) writer.WriteElementString("Fax", Fax);

			// Make sure email won't be sent if it didn't change
			if (_emailChanged) writer.WriteElementString("Email", Email);

			// Make sure contact won't be sent if it didn't change
			if (_contactChanged) writer.WriteElementString("Contact", Contact);

			// Custom v4.4 - Make sure alt contact won't be sent if it didn't change
			if (_altContactChanged) writer.WriteElementString("AltContact", AltContact);
		}

		/// <summary>
		/// Reads the children of the element the reader is positioned on. Fields are set directly,
		/// so no change flags are raised. Unknown children are skipped. SetDefaultValues then runs
		/// even when nothing could be read.
		/// </summary>
		public void Deserialize(XmlReader reader)
		{
			// Make sure we have a valid reader with something to read
			if (reader != null && !reader.EOF && reader.ReadState != ReadState.Error)
			{
				// Only elements exactly one level below the starting element are handled. Anything
				// deeper is left to the handlers of the elements that own it.
				int				depth		= reader.Depth + 1;
				string          elementName = reader.Name;
				bool            isReadDone  = false;
                ObjectRef       termsRef;

				// Ends at the end tag of the starting element. It also stops when the reader runs
				// out of input.
				while (!isReadDone && reader.Read())
				{
					// Only process elements at the current level
					if (reader.Depth == depth)
					{
						// Identify the elements we want to save off
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (reader.Name)
							{
								// Each ResponseHandler call consumes the element through the
								// reader and stores its value in the referenced field.
								case "ListID":          ResponseHandler.ReadElementAsString(ref this._listId, reader);          break;
								case "Name":            ResponseHandler.ReadElementAsString(ref this._name, reader);            break;
								case "FullName":        ResponseHandler.ReadElementAsString(ref this._fullName, reader);            break;
								case "CompanyName":     ResponseHandler.ReadElementAsString(ref this._companyName, reader);     break;
								case "Phone":           ResponseHandler.ReadElementAsString(ref this._phone, reader);           break;
								case "Fax":             ResponseHandler.ReadElementAsString(ref this._fax, reader);             break;
								case "Email":           ResponseHandler.ReadElementAsString(ref this._email, reader);           break;
								case "Contact":         ResponseHandler.ReadElementAsString(ref this._contact, reader);         break;
                                // When TermsRef has no FullName the terms become "N/A", while
                                // TermsId is taken as it is.
                                case "TermsRef":        termsRef = new ObjectRef(reader); 
                                                        this._terms = string.IsNullOrEmpty(termsRef.FullName) ? "N/A" : termsRef.FullName;
                                                        this._termsId = termsRef.ListId;        
                                                        break;
								case "TotalBalance":    ResponseHandler.ReadElementAsDouble(ref this._totalBalance, reader);    break;
								case "Balance":         ResponseHandler.ReadElementAsDouble(ref this._balance, reader);         break;
								case "CreditLimit":     ResponseHandler.ReadElementAsDouble(ref this._creditLimit, reader);     break;
								case "FirstName":       ResponseHandler.ReadElementAsString(ref this._firstName, reader);       break;
								case "LastName":        ResponseHandler.ReadElementAsString(ref this._lastName, reader);        break;
								case "Salutation":      ResponseHandler.ReadElementAsString(ref this._salutation, reader);      break;
								// The bill and vendor address elements are read into the same
								// object, but only the one that matches the runtime type is used.
								case "BillAddress":     if (this is Customer) this._contactAddress.Deserialize(reader);         break;
								case "VendorAddress":   if (this is Vendor) this._contactAddress.Deserialize(reader);           break;
								// The ship address is read for any contact type, though only
								// customers send it back.
								case "ShipAddress":     this._shipAddress.Deserialize(reader);                                  break;
								// Custom Change for 4.4
								case "AltPhone":        ResponseHandler.ReadElementAsString(ref this._altPhone, reader);        break;
								case "AltContact":      ResponseHandler.ReadElementAsString(ref this._altContact, reader);      break;
								// End of custom change for 4.4		
								case "EditSequence":    ResponseHandler.ReadElementAsString(ref this._editSequence, reader);    break;
								// QB3.0
								case "ParentRef":       this._isChild = true;                                                   break;
								// These creation and modification times are stored here but are
								// not used elsewhere in this class.
								case "TimeCreated":     ResponseHandler.ReadElementAsDateTime(ref _timeCreated, reader);        break;
								case "TimeModified":    ResponseHandler.ReadElementAsDateTime(ref _timeModified, reader);       break;
								default:                                                                                        break;
							}
						}
					}
					else if (reader.Depth < depth && reader.NodeType == XmlNodeType.EndElement && reader.Name == elementName)
					{
						// The end tag must have the same name as the starting element at a
						// shallower depth. Other end tags, such as the end tag of a child element,
						// do not stop the loop.
						isReadDone = true;
					}
				}
			}

			// This also runs when the reader was null or at EOF, so the object still gets address
			// objects and placeholders.
			SetDefaultValues();
		}

		/// <summary>
		/// Creates the address objects when they are missing and gives each field a default through
		/// ResponseHandler.SetDefaultValue. The "N/A" markers set here are what the name fallback,
		/// export blanking and business rules test for.
		/// </summary>
		public void SetDefaultValues()
		{
			#region Add default values

			// Both addresses must exist before the ContactAddress setter, Serialize,
			// RunBusinessRules or export read them.
			if (this._contactAddress == null) this._contactAddress = new LinkAddress();
			if (this._shipAddress == null) this._shipAddress = new LinkAddress();

			ResponseHandler.SetDefaultValue(ref this._listId, string.Empty);
            // The contact defaults to "N/A", not to empty. DeserializeToRecord and
            // RunUpdateBusinessRules treat "N/A" as "no contact".
            ResponseHandler.SetDefaultValue(ref this._contact, "N/A");            
			ResponseHandler.SetDefaultValue(ref this._name, "N/A");
			ResponseHandler.SetDefaultValue(ref this._fullName, "N/A");
			ResponseHandler.SetDefaultValue(ref this._companyName, "N/A");
			ResponseHandler.SetDefaultValue(ref this._phone, "N/A");
			ResponseHandler.SetDefaultValue(ref this._email, "N/A");
			ResponseHandler.SetDefaultValue(ref this._fax, "N/A");
			ResponseHandler.SetDefaultValue(ref this._terms, "N/A");
			ResponseHandler.SetDefaultValue(ref this._balance, 0);
			ResponseHandler.SetDefaultValue(ref this._totalBalance, 0);
			ResponseHandler.SetDefaultValue(ref this._creditLimit, 0);
			ResponseHandler.SetDefaultValue(ref this._pastDue, 0);
			// DateTime.MaxValue is used as the default last payment date.
			ResponseHandler.SetDefaultValue(ref this._lastPaymentDate, DateTime.MaxValue);
			ResponseHandler.SetDefaultValue(ref this._lastPaymentAmount, 0);

			// Custom Change for 4.4
			ResponseHandler.SetDefaultValue(ref this._altContact, string.Empty);
			// The alternate fields default to empty, not "N/A", which matches their raw export in
			// DeserializeForExport.
			ResponseHandler.SetDefaultValue(ref this._altPhone, string.Empty);
			// End of custom change for 4.4				

			#endregion
		}

		#endregion

		#region Type

		/// <summary>
		/// A free-form value that is only stored and returned here.
		/// </summary>
		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		#endregion
	}
}
