/*
 * Builds an in-memory record from one XML record node and pairs it with the contacts that match
 * it. ActMassLinkRecord reads three filter flags from the node's attributes and five text fields
 * from its child elements, and joins the non-empty text fields into a display string.
 * MassLinkHelper holds one such record plus a list of ContactBase matches that AddMatch fills in;
 * ActDisplayInfo passes the record's display string through.
 */
using System.Collections;
using System.Xml;

namespace QuickbooksConnector
{
    internal class ActMassLinkRecord 
    {
        private string actRecordType;
        private string actRecordID;
        private string actContact;
        private string actCompany;
        private string actPhoneNumber;
        private string displayString;

        private bool bFilterContact;
        private bool bFilterCompany;
        private bool bFilterPhone;

        /// <summary>
        /// Parsing happens once, here; any field whose child element is absent stays null.
        /// </summary>
        internal ActMassLinkRecord(XmlNode recordNode)
        {
            ParseRecordNode(recordNode);
        }

        internal string ActContact
        {
            get { return this.actContact; }
        }

        internal string ActCompany
        {
            get { return this.actCompany; }
        }

        internal string ActPhone
        {
            get { return this.actPhoneNumber; }
        }

        public string RecordType
        {
            get { return this.actRecordType; }
        }

        /// <summary>
        /// Overwrites the value read from the RecordType child element.
        /// </summary>
        internal void SetRecordType(string value)
        {
            this.actRecordType = value; 
        }

        public string ActRecordID
        {
            get { return this.actRecordID; } 
        }
 
        public bool FilterContactName
        {
            get { return this.bFilterContact; }
        }

        internal void SetFilterContactName(bool value)
        {
            this.bFilterContact = value;
        }

        public bool FilterCompany
        {
            get { return this.bFilterCompany; }
        }

        public bool FilterPhone
        {
            get { return this.bFilterPhone; }
        }

        /// <summary>
        /// Rebuilt on every read, so it follows later SetRecordType-free changes to nothing but the
        /// parsed fields. Contact "Ann", empty company and phone "555" gives "Ann, 555"; if all
        /// three are null or empty the result is an empty string.
        /// </summary>
        public string DisplayString
        {
            get
            {
                this.displayString = string.Empty;
                if (this.actContact != null && this.actContact != string.Empty)
                    this.displayString = actContact;

                if (this.actCompany != null && this.actCompany != string.Empty)
                {
                    if (this.displayString != string.Empty)
                        displayString += ", ";
                    displayString += actCompany;
                }

                if (this.actPhoneNumber != null && this.actPhoneNumber != string.Empty)
                {
                    if (this.displayString != string.Empty)
                        displayString += ", ";
                    displayString += actPhoneNumber;
                }
                return (this.displayString);
            }
        }

        private void ParseRecordNode(XmlNode record)
        {
            bFilterCompany = false;
            bFilterContact = false;
            bFilterPhone = false;

            // The FilterFullName attribute drives the contact flag. The match is exact and
            // case-sensitive, so "True" or a missing attribute leaves the flag false.
            XmlNode attribute = record.Attributes.GetNamedItem("FilterFullName");
            if (attribute != null && attribute.Value == "true")
                bFilterContact = true;

            attribute = record.Attributes.GetNamedItem("FilterCompany");
            if (attribute != null && attribute.Value == "true")
                bFilterCompany = true;

            attribute = record.Attributes.GetNamedItem("FilterPhone");
            if (attribute != null && attribute.Value == "true")
                bFilterPhone = true;

            XmlNodeList children = record.ChildNodes;
            // Children with other names are ignored, and a repeated element overwrites the earlier
            // value, so the last one wins.
            foreach (XmlNode child in children)
            {
                switch (child.Name)
                {
                    case "ACTRecordID": actRecordID = child.InnerText; break; 
                    case "RecordType": actRecordType = child.InnerText; break;
                    case "Contact": actContact = child.InnerText; break;
                    case "Phone": actPhoneNumber = child.InnerText; break;
                    case "CompanyName": actCompany = child.InnerText; break;
                }
            }
        }
    }

    internal class MassLinkHelper
    {

        private ActMassLinkRecord actInfo;
        private ArrayList contactBaseMatchList;

        internal MassLinkHelper(ActMassLinkRecord actInfo)
        {
            this.actInfo = actInfo;
        }

        /// <summary>
        /// The list is created on the first call, and the same contact can be added more than once.
        /// </summary>
        internal void AddMatch(ContactBase contact)
        {
            if (contactBaseMatchList == null)
            {
                contactBaseMatchList = new ArrayList();
            }
            contactBaseMatchList.Add(contact);
        }

        public string ActDisplayInfo
        {
            get { return this.actInfo.DisplayString; }
        }

        /// <summary>
        /// Stays null until AddMatch has been called, so callers must check for null before
        /// iterating.
        /// </summary>
        public ArrayList MatchList
        {
            get { return this.contactBaseMatchList; }
        }

        internal ActMassLinkRecord ActInfo
        {
            get { return this.actInfo; }
        }
    }
}
