/*
 * Stand-in for the CRM host's content mapper: the field map a back-office connector returns for
 * GET_FIELDMAPPING, read into record types and links. The map's shape:
 *   <ServiceDescription>
 *     <RecordType Name="Customers" DisplayName="Customers" FrontOfficeType="CONTACT">
 *       <Field Name="BillAddress/Addr1" DisplayName="Bill Address 1" FrontOfficeField="Address 1"/>...
 * A field is linked when it names a front-office field (a contact or company field's display name); its
 * Name is the element of the exchanged records, '/' written '_'.
 */
using System;
using System.Collections;
using System.Xml;

namespace Act.Framework.BusinessLink.LinkConnector.Content
{
    /// <summary>One back-office field of the map and the front-office field it is linked to.</summary>
    public class Link
    {
        internal Link(string connectorLinkID, string displayName, string backOfficeRecordType, string frontOfficeType, string frontOfficeName)
        {
            ConnectorLinkID = connectorLinkID;
            DisplayName = displayName;
            BackOfficeRecordType = backOfficeRecordType;
            FrontOfficeType = frontOfficeType;
            FrontOfficeName = frontOfficeName;
        }

        public string ConnectorLinkID { get; private set; }

        public string DisplayName { get; private set; }

        public string BackOfficeRecordType { get; private set; }

        public bool IsLinked
        {
            get { return FrontOfficeName.Length > 0; }
        }

        /// <summary>A user-defined field; the maps here define none.</summary>
        public bool IsCustom { get; private set; }

        /// <summary>CONTACT or COMPANY.</summary>
        internal string FrontOfficeType { get; private set; }

        /// <summary>The display name of the linked front-office field, empty when not linked.</summary>
        internal string FrontOfficeName { get; private set; }

        /// <summary>The element carrying the field in the exchanged records.</summary>
        internal string ElementName
        {
            get { return ConnectorLinkID.Replace('/', '_'); }
        }
    }

    public class ConnectorFieldList : ArrayList
    {
    }

    public class LinkedFieldList : ConnectorFieldList
    {
    }

    public class ERPContentMapper
    {
        private readonly BusinessLinkManager manager;

        internal ERPContentMapper(BusinessLinkManager manager)
        {
            this.manager = manager;
            Load(null);
        }

        /// <summary>The map read, saved with the connector.</summary>
        internal XmlDocument Map { get; private set; }

        /// <summary>Record type display name -> record type name.</summary>
        public Hashtable BackOfficeRecordTypes { get; private set; }

        public SortedList SortedBackOfficeRecordTypes
        {
            get { return new SortedList(BackOfficeRecordTypes); }
        }

        /// <summary>Record type name -> front-office type (CONTACT or COMPANY).</summary>
        internal Hashtable FrontOfficeTypes { get; private set; }

        public LinkedFieldList LinkableFieldList { get; private set; }

        /// <summary>The linked fields, keyed "front-office display name.record type".</summary>
        public Hashtable LinkByFrontOfficeName { get; private set; }

        /// <summary>Reads the map saved with the connector again.</summary>
        public void Initialize(Guid entityId)
        {
            XmlDocument map = null;
            manager.Database.Read("SELECT FIELDMAP FROM TBL_BL_CONNECTOR WHERE ENTITYID = @ID AND FIELDMAP IS NOT NULL",
                new object[] { "@ID", entityId }, r => map = XMLUtilities.Load(r.GetString(0)));
            Load(map);
        }

        internal void Load(XmlDocument map)
        {
            Map = map;
            BackOfficeRecordTypes = new Hashtable();
            FrontOfficeTypes = new Hashtable();
            LinkableFieldList = new LinkedFieldList();
            LinkByFrontOfficeName = new Hashtable();
            if (map == null)
                return;
            foreach (XmlElement type in map.SelectNodes("ServiceDescription/RecordType"))
            {
                string name = type.GetAttribute("Name");
                BackOfficeRecordTypes[type.GetAttribute("DisplayName")] = name;
                FrontOfficeTypes[name] = type.GetAttribute("FrontOfficeType");
                foreach (XmlElement field in type.SelectNodes("Field"))
                {
                    Link link = new Link(field.GetAttribute("Name"), field.GetAttribute("DisplayName"), name,
                        type.GetAttribute("FrontOfficeType"), field.GetAttribute("FrontOfficeField"));
                    LinkableFieldList.Add(link);
                    if (link.IsLinked)
                        LinkByFrontOfficeName[link.FrontOfficeName + "." + name] = link;
                }
            }
        }

        /// <summary>
        /// The linked fields of the contacts ("contacts", "Contact") or companies ("Company") keyed by
        /// front-office display name, or of the companies keyed by column name ("TBL_COMPANY").
        /// </summary>
        public SortedList GetSortedFrontOfficeFields(string entity)
        {
            string frontOfficeType = entity == "Company" || entity == "TBL_COMPANY" ? "COMPANY" : "CONTACT";
            SortedList fields = new SortedList();
            foreach (Link link in LinkableFieldList)
            {
                if (!link.IsLinked || link.FrontOfficeType != frontOfficeType)
                    continue;
                string key = entity == "TBL_COMPANY" ? manager.ColumnOf(frontOfficeType, link.FrontOfficeName) : link.FrontOfficeName;
                if (key != null)
                    fields[key] = link;
            }
            return fields;
        }
    }
}
