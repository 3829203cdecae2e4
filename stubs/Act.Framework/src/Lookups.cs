/*
 * Stand-in for the CRM host's lookups: a query is a list of criteria (column, operator, value, the
 * parentheses around it and the logical operator to the next one), turned into SQL on TBL_CONTACT or
 * TBL_COMPANY. The virtual view VWT_<CONTACT|COMPANY>_BUSINESSLINK is answered from TBL_BUSINESSLINK:
 * IS_ABL_LINKED is Yes/No for a record with or without a link, any other of its columns compares the
 * linked back-office record type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Lookups
{
    public enum LogicalOperator
    {
        None,
        And,
        Or,
        AND = And
    }

    public enum OperatorEnum
    {
        Equal,
        Contains,
        Equals = Equal
    }

    public enum ValueEnum
    {
        No,
        Yes,
        True = Yes
    }

    public class CriteriaEntity
    {
        internal CriteriaEntity(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }
    }

    public class CriteriaField
    {
        internal CriteriaField(string tableName, string aliasName, string displayName)
        {
            TableName = tableName;
            AliasName = aliasName;
            DisplayName = displayName;
        }

        public string TableName { get; private set; }

        public string AliasName { get; private set; }

        public string DisplayName { get; private set; }
    }

    public class CriteriaColumn
    {
        internal CriteriaColumn(EntityTable table, CriteriaEntity entity, CriteriaField column)
        {
            Table = table;
            Entity = entity;
            Column = column;
        }

        internal EntityTable Table { get; private set; }

        public CriteriaEntity Entity { get; private set; }

        public CriteriaField Column { get; private set; }

        public override string ToString()
        {
            return Column.DisplayName;
        }
    }

    public class Criteria
    {
        public Criteria(LogicalOperator logicalOperator, byte leftParentheses, byte rightParentheses, CriteriaColumn column,
            OperatorEnum operatorEnum, object value)
        {
            LogicalOperator = logicalOperator;
            LeftParentheses = leftParentheses;
            RightParentheses = rightParentheses;
            Column = column;
            Operator = operatorEnum;
            Value = value;
        }

        public LogicalOperator LogicalOperator { get; set; }

        public byte LeftParentheses { get; set; }

        public byte RightParentheses { get; set; }

        public CriteriaColumn Column { get; private set; }

        public OperatorEnum Operator { get; private set; }

        public object Value { get; private set; }

        /// <summary>The WHERE clause (on alias T) of the criteria, with its parameters added as name, value pairs.</summary>
        internal static string ToSql(Criteria[] criteria, List<object> parameters)
        {
            StringBuilder sql = new StringBuilder();
            for (int i = 0; i < criteria.Length; i++)
            {
                Criteria c = criteria[i];
                string parameter = "@P" + parameters.Count / 2;
                sql.Append('(', c.LeftParentheses);
                if (c.Column.Column.TableName == c.Column.Table.LinkView)
                {
                    if (c.Column.Column.AliasName == EntityTable.LinkedColumn)
                        sql.Append(Equals(c.Value, ValueEnum.Yes) ? "" : "NOT ").Append(c.Column.Table.LinkTest(null));
                    else
                    {
                        sql.Append(c.Column.Table.LinkTest(parameter));
                        parameters.Add(parameter);
                        parameters.Add(Convert.ToString(c.Value));
                    }
                }
                else
                {
                    sql.Append("T.").Append(c.Column.Column.AliasName).Append(c.Operator == OperatorEnum.Contains ? " LIKE " : " = ").Append(parameter);
                    parameters.Add(parameter);
                    parameters.Add(c.Operator == OperatorEnum.Contains ? "%" + c.Value + "%" : Convert.ToString(c.Value));
                }
                sql.Append(')', c.RightParentheses);
                if (i < criteria.Length - 1)
                    sql.Append(c.LogicalOperator == LogicalOperator.Or ? " OR " : " AND ");
            }
            return sql.ToString();
        }
    }

    public class ContactLookup
    {
        private readonly ContactManager contacts;
        private readonly string where;
        private readonly object[] parameters;

        internal ContactLookup(ContactManager contacts, string where, object[] parameters)
        {
            this.contacts = contacts;
            this.where = where;
            this.parameters = parameters;
        }

        public ContactList GetContacts(SortCriteria[] sortCriteria)
        {
            return contacts.Query(where, parameters, sortCriteria);
        }
    }

    public class CompanyLookup
    {
        private readonly CompanyManager companies;
        private readonly string where;
        private readonly object[] parameters;

        internal CompanyLookup(CompanyManager companies, string where, object[] parameters)
        {
            this.companies = companies;
            this.where = where;
            this.parameters = parameters;
        }

        public CompanyList GetCompanies(SortCriteria[] sortCriteria)
        {
            return companies.Query(where, parameters, sortCriteria);
        }
    }

    public class LookupManager
    {
        private readonly ActFramework framework;

        internal LookupManager(ActFramework framework)
        {
            this.framework = framework;
        }

        /// <summary>The column of a contact or company table or of its link view, or null when there is none.</summary>
        public CriteriaColumn GetCriteriaColumn(string tableName, string columnName, bool realName)
        {
            foreach (EntityTable table in new[] { framework.Contacts.Table, framework.Companies.Table })
            {
                CriteriaEntity entity = new CriteriaEntity(table == framework.Contacts.Table ? "Contact" : "Company");
                if (string.Equals(tableName, table.LinkView, StringComparison.OrdinalIgnoreCase))
                    return new CriteriaColumn(table, entity, new CriteriaField(table.LinkView, columnName,
                        columnName == EntityTable.LinkedColumn ? EntityTable.LinkedDisplayName : columnName));
                if (string.Equals(tableName, table.Table, StringComparison.OrdinalIgnoreCase))
                {
                    MutableEntityFieldDescriptor field = table.Find(tableName + "." + columnName);
                    return field == null ? null : new CriteriaColumn(table, entity, new CriteriaField(table.Table, field.ColumnName, field.DisplayName));
                }
            }
            return null;
        }

        public ContactLookup LookupContactsReplace(Criteria[] criteria, bool replace, bool showDialog)
        {
            List<object> parameters = new List<object>();
            string where = Criteria.ToSql(criteria, parameters);
            return new ContactLookup(framework.Contacts, where, parameters.ToArray());
        }

        public CompanyLookup LookupCompaniesReplace(Criteria[] criteria)
        {
            List<object> parameters = new List<object>();
            string where = Criteria.ToSql(criteria, parameters);
            return new CompanyLookup(framework.Companies, where, parameters.ToArray());
        }
    }
}
