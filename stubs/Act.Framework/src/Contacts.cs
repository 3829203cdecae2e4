/*
 * Stand-in for the CRM host's contact and company managers: records are read from TBL_CONTACT and
 * TBL_COMPANY; each also carries the virtual field "Backoffice Linked" (VWT_*_BUSINESSLINK.IS_ABL_LINKED),
 * true while TBL_BUSINESSLINK holds a link for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.MutableEntities
{
    /// <summary>One entity table: its fields, and the query that reads its rows with the link flag.</summary>
    internal sealed class EntityTable
    {
        internal const string LinkedColumn = "IS_ABL_LINKED";
        internal const string LinkedDisplayName = "Backoffice Linked";

        private readonly ActFramework framework;
        private readonly string[,] fields;
        private readonly Func<string, string, string, Type, MutableEntityFieldDescriptor> newDescriptor;
        private MutableEntityFieldDescriptor[] descriptors;

        /// <param name="fields">Column and display name of each field.</param>
        internal EntityTable(ActFramework framework, string table, string idColumn, string linkType, string orderBy, string[,] fields,
            Func<string, string, string, Type, MutableEntityFieldDescriptor> newDescriptor)
        {
            this.framework = framework;
            Table = table;
            IdColumn = idColumn;
            LinkType = linkType;
            OrderBy = orderBy;
            this.fields = fields;
            this.newDescriptor = newDescriptor;
        }

        internal string Table { get; private set; }

        internal string IdColumn { get; private set; }

        internal string LinkType { get; private set; }

        internal string OrderBy { get; private set; }

        internal string LinkView
        {
            get { return "VWT_" + LinkType + "_BUSINESSLINK"; }
        }

        internal MutableEntityFieldDescriptor[] Descriptors
        {
            get
            {
                if (descriptors == null)
                {
                    List<MutableEntityFieldDescriptor> list = new List<MutableEntityFieldDescriptor>();
                    for (int i = 0; i < fields.GetLength(0); i++)
                        list.Add(newDescriptor(Table, fields[i, 0], fields[i, 1], typeof(string)));
                    list.Add(newDescriptor(LinkView, LinkedColumn, LinkedDisplayName, typeof(bool)));
                    descriptors = list.ToArray();
                }
                return descriptors;
            }
        }

        /// <summary>Forgets the descriptors; the next use builds them again.</summary>
        internal void Reload()
        {
            descriptors = null;
        }

        internal MutableEntityFieldDescriptor Find(string name)
        {
            return Array.Find(Descriptors, d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The first fields (the list view's default columns).</summary>
        internal MutableEntityFieldDescriptor[] DefaultColumns(int count)
        {
            MutableEntityFieldDescriptor[] columns = new MutableEntityFieldDescriptor[count];
            Array.Copy(Descriptors, columns, count);
            return columns;
        }

        /// <summary>SQL testing whether the row T has a link (of the given back-office type when boType is a parameter name).</summary>
        internal string LinkTest(string boTypeParameter)
        {
            return "EXISTS (SELECT 1 FROM TBL_BUSINESSLINK L WHERE L.FRONTOFFICEID = T." + IdColumn + " COLLATE NOCASE AND L.FRONTOFFICETYPE = '" +
                LinkType + "'" + (boTypeParameter == null ? "" : " AND L.BACKOFFICETYPE = " + boTypeParameter) + ")";
        }

        /// <summary>Reads the rows matching the condition (on alias T) in the given order (else the table's), each as "TABLE.COLUMN" -> value.</summary>
        internal List<Dictionary<string, object>> Select(string where, object[] parameters, SortCriteria[] sort)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            string orderBy = OrderBy;
            if (sort != null && sort.Length > 0)
                orderBy = string.Join(", ", Array.ConvertAll(sort, c => "T." + ((MutableEntityFieldDescriptor)c.Field).ColumnName +
                    (c.Direction == ListSortDirection.Descending ? " DESC" : "")));
            string sql = "SELECT T.*, " + LinkTest(null) + " AS " + LinkedColumn + " FROM " + Table + " T" +
                (string.IsNullOrEmpty(where) ? "" : " WHERE " + where) + " ORDER BY " + orderBy;
            framework.Database.Read(sql, parameters, r =>
            {
                Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < r.FieldCount; i++)
                {
                    object value = r.IsDBNull(i) ? null : r.GetValue(i);
                    if (r.GetName(i) == LinkedColumn)
                        row[LinkView + "." + LinkedColumn] = Convert.ToBoolean(value);
                    else
                        row[Table + "." + r.GetName(i)] = value is Guid || value == null ? value : Convert.ToString(value);
                }
                rows.Add(row);
            });
            return rows;
        }

        internal List<Dictionary<string, object>> SelectByID(Guid[] ids, SortCriteria[] sort)
        {
            StringBuilder where = new StringBuilder("T." + IdColumn + " IN (");
            object[] parameters = new object[ids.Length * 2];
            for (int i = 0; i < ids.Length; i++)
            {
                where.Append(i == 0 ? "@ID" : ", @ID").Append(i);
                parameters[2 * i] = "@ID" + i;
                parameters[2 * i + 1] = ids[i];
            }
            return Select(where.Append(")").ToString(), parameters, sort);
        }
    }
}

namespace Act.Framework.Contacts
{
    public class ContactFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal ContactFieldDescriptor(string tableName, string columnName, string displayName, Type valueType)
            : base(tableName, columnName, displayName, valueType)
        {
        }
    }

    public class Contact : MutableEntity
    {
        internal Contact(Dictionary<string, object> values)
            : base(values)
        {
        }

        internal override string IdField
        {
            get { return "TBL_CONTACT.CONTACTID"; }
        }

        public string FullName
        {
            get { return (string)Fields["TBL_CONTACT.FULLNAME", true]; }
        }

        public string Company
        {
            get { return (string)Fields["TBL_CONTACT.COMPANY", true]; }
        }

        public override string ToString()
        {
            return FullName;
        }
    }

    public class ContactList : MutableEntityList
    {
        internal ContactList(Func<List<Dictionary<string, object>>> rows, IEnumerable<MutableEntityFieldDescriptor> fields)
            : base(() => rows().ConvertAll<MutableEntity>(row => new Contact(row)), fields)
        {
        }

        public new Contact this[int index]
        {
            get { return (Contact)base[index]; }
        }
    }

    /// <summary>The contacts of the database (TBL_CONTACT).</summary>
    public class ContactManager
    {
        // Column and display name; the first five are the contact list's columns.
        private static readonly string[,] Fields =
        {
            { "COMPANY", "Company" }, { "FULLNAME", "Contact" }, { "PHONE", "Phone" }, { "EMAIL", "E-mail" }, { "CITY", "City" },
            { "FIRSTNAME", "First Name" }, { "LASTNAME", "Last Name" }, { "SALUTATION", "Salutation" }, { "TITLE", "Title" },
            { "MOBILEPHONE", "Mobile Phone" }, { "FAX", "Fax" }, { "ADDRESS1", "Address 1" }, { "ADDRESS2", "Address 2" },
            { "ADDRESS3", "Address 3" }, { "STATE", "State" }, { "ZIP", "ZIP Code" }, { "COUNTRY", "Country" }, { "ASSISTANT", "Assistant" }
        };

        internal const int ListColumns = 5;

        internal ContactManager(ActFramework framework)
        {
            Table = new EntityTable(framework, "TBL_CONTACT", "CONTACTID", "CONTACT", "T.LASTNAME, T.FIRSTNAME", Fields,
                (table, column, name, type) => new ContactFieldDescriptor(table, column, name, type));
        }

        internal EntityTable Table { get; private set; }

        public MutableEntityFieldDescriptor[] GetMutableEntityFieldDescriptors()
        {
            return (MutableEntityFieldDescriptor[])Table.Descriptors.Clone();
        }

        public MutableEntityFieldDescriptor GetMutableEntityFieldDescriptor(string name, bool realName)
        {
            return Table.Find(name);
        }

        public ContactFieldDescriptor[] GetContactFieldDescriptors()
        {
            return Array.ConvertAll(Table.Descriptors, d => (ContactFieldDescriptor)d);
        }

        public ContactFieldDescriptor GetContactFieldDescriptor(string name, bool realName)
        {
            return (ContactFieldDescriptor)Table.Find(name);
        }

        public ContactList GetContacts(SortCriteria[] sortCriteria)
        {
            return Query(null, null, sortCriteria);
        }

        public ContactList GetContactsByID(SortCriteria[] sortCriteria, params Guid[] ids)
        {
            return new ContactList(() => Table.SelectByID(ids, sortCriteria), Table.DefaultColumns(ListColumns));
        }

        /// <summary>The users' own contact records (a user's record has the user's ID).</summary>
        public ContactList GetContactsUsers(SortCriteria[] sortCriteria)
        {
            return Query("T.CONTACTID IN (SELECT USERID FROM TBL_USER)", null, sortCriteria);
        }

        internal ContactList Query(string where, object[] parameters, SortCriteria[] sortCriteria)
        {
            return new ContactList(() => Table.Select(where, parameters, sortCriteria), Table.DefaultColumns(ListColumns));
        }
    }
}

namespace Act.Framework.Companies
{
    public class CompanyFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal CompanyFieldDescriptor(string tableName, string columnName, string displayName, Type valueType)
            : base(tableName, columnName, displayName, valueType)
        {
        }
    }

    public class Company : MutableEntity
    {
        internal Company(Dictionary<string, object> values)
            : base(values)
        {
        }

        internal override string IdField
        {
            get { return "TBL_COMPANY.COMPANYID"; }
        }

        public string Name
        {
            get { return (string)Fields["TBL_COMPANY.NAME", true]; }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class CompanyList : MutableEntityList
    {
        internal CompanyList(Func<List<Dictionary<string, object>>> rows, IEnumerable<MutableEntityFieldDescriptor> fields)
            : base(() => rows().ConvertAll<MutableEntity>(row => new Company(row)), fields)
        {
        }

        public new Company this[int index]
        {
            get { return (Company)base[index]; }
        }
    }

    /// <summary>The companies of the database (TBL_COMPANY).</summary>
    public class CompanyManager
    {
        // Column and display name; the first four are the company list's columns.
        private static readonly string[,] Fields =
        {
            { "NAME", "Company" }, { "PHONE", "Phone" }, { "CITY", "City" }, { "STATE", "State" },
            { "FAX", "Fax" }, { "ADDRESS1", "Address 1" }, { "ZIP", "ZIP Code" }, { "COUNTRY", "Country" }
        };

        internal const int ListColumns = 4;

        internal CompanyManager(ActFramework framework)
        {
            Table = new EntityTable(framework, "TBL_COMPANY", "COMPANYID", "COMPANY", "T.NAME", Fields,
                (table, column, name, type) => new CompanyFieldDescriptor(table, column, name, type));
        }

        internal EntityTable Table { get; private set; }

        public MutableEntityFieldDescriptor[] GetMutableEntityFieldDescriptors()
        {
            return (MutableEntityFieldDescriptor[])Table.Descriptors.Clone();
        }

        public CompanyFieldDescriptor[] GetCompanyFieldDescriptors()
        {
            return Array.ConvertAll(Table.Descriptors, d => (CompanyFieldDescriptor)d);
        }

        public CompanyList GetCompaniesByID(SortCriteria[] sortCriteria, params Guid[] ids)
        {
            return new CompanyList(() => Table.SelectByID(ids, sortCriteria), Table.DefaultColumns(ListColumns));
        }

        internal CompanyList Query(string where, object[] parameters, SortCriteria[] sortCriteria)
        {
            return new CompanyList(() => Table.Select(where, parameters, sortCriteria), Table.DefaultColumns(ListColumns));
        }
    }
}

namespace Act.Shared.Collections
{
    /// <summary>One key of a sort: a field and its direction.</summary>
    public class SortCriteria
    {
        public SortCriteria(PropertyDescriptor field, ListSortDirection direction)
        {
            Field = field;
            Direction = direction;
        }

        public PropertyDescriptor Field { get; private set; }

        public ListSortDirection Direction { get; private set; }
    }
}
