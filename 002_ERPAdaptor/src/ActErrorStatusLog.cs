/*
 * Writes exception details from synchronization status into the HTML log inherited from
 * TransactionLog, as a two-column table with a title cell and a cell of nested "name = value"
 * rows. The log has to be opened with CreateLog first; WriteHeader, the row methods and
 * WriteFooter are then called in that order before CloseLog. XmlToHtmlTableRows reads a status
 * XmlDocument. RecordArrayToHtmlTableRows takes XML strings, and CreateFieldRows parses each one
 * separately.
 */
using System;
using System.Collections;

using Act.UI;
using Act.Framework;
using System.Xml;

namespace ERPAdaptor
{
    class ActErrorStatusLog : TransactionLog
    {
        public ActErrorStatusLog(Act.UI.ActApplication actApp)
            : base(actApp)
        {
        }

        /// <summary>
        /// Opens the outer table and its body; WriteFooter closes them, so the row methods must run
        /// between the two calls.
        /// </summary>
        public void WriteHeader()
        {
            this.transactionLogWriter.WriteLine(@"<div align='center'>" +
                                         @"  <table id=""statuserrors"" width=""1000"" border=""1"" cellspacing=""0"">");
            this.transactionLogWriter.WriteLine(@"    <thead>");
            this.transactionLogWriter.WriteLine(@"      <tr>");
            this.transactionLogWriter.WriteLine(@"        <th width=""50%""></th>");
            this.transactionLogWriter.WriteLine(@"        <th width=""50%""></th>");
            this.transactionLogWriter.WriteLine(@"      </tr>");
            this.transactionLogWriter.WriteLine(@"    </thead>");
            this.transactionLogWriter.WriteLine(@"    <tbody>");
        }

        public void WriteFooter()
        {
            this.transactionLogWriter.WriteLine(@"    </tbody>");
            this.transactionLogWriter.WriteLine(@"    </table></div>");
        }

        /// <summary>
        /// Returns true when nothing is written: a null document, no TransactionStatus/Records
        /// node, no records, or no "EXCEPTION" text anywhere in the document. That last check is a
        /// substring search over the whole document's text, not a per-record test. It returns false
        /// once rows are written.
        /// </summary>
        public bool XmlToHtmlTableRows(string rootNode, string rowTitle, XmlDocument doc)
        {
            if (doc == null) return true;

            XmlNode records = doc.SelectSingleNode(@"TransactionStatus/Records");

            if (records == null) return true;
            if (doc.InnerText.IndexOf(SyncStatusCode.EXCEPTION.ToString()) == -1) return true;
            
            XmlNodeList children = records.ChildNodes;

            if (children.Count == 0) return true;
            
            bool firstTime = true;

            foreach (XmlNode child in children)
            {
                // Only the first record shows rowTitle; later ones get a blank first cell, so they
                // read as grouped under it.
                if (firstTime)
                {
                    firstTime = false;
                    this.transactionLogWriter.WriteLine("<tr><td>" + rowTitle + "</td>");
                }
                else
                {
                    this.transactionLogWriter.WriteLine("<tr><td>&nbsp;</td>");
                }

                XmlNodeList fields = child.ChildNodes;

                // A record without child fields still opens its row but gets no detail cell.
                if (fields.Count != 0)
                {
                    this.transactionLogWriter.WriteLine("<td><table  cellspacing=\"0\" width=\"100%\">");

                    foreach (XmlNode field in fields)
                    {
                        // Fields with empty text are left out of the details.
                        if (field.InnerText.Length > 0)
                        {
                            this.transactionLogWriter.WriteLine("<tr><td>" + field.Name + " = " + field.InnerText + "</td></tr>");
                        }
                    }

                    this.transactionLogWriter.WriteLine(@"</td></tr>");
                    this.transactionLogWriter.WriteLine(@"</table></td></tr>");
                }
            }
            return false;
        }

        /// <summary>
        /// Each entry must be a string holding one XML record, since it is cast to string. An empty
        /// list writes nothing, and only the first record carries rowTitle.
        /// </summary>
        public void RecordArrayToHtmlTableRows(string rootNode, string rowTitle, ArrayList records)
        {
            if (records.Count == 0)
                return;

            this.transactionLogWriter.WriteLine("<tr><td>" + rowTitle + "</td><td>");
            CreateFieldRows(rootNode, (string)records[0]);

            for (int i = 1; i < records.Count; i++)
            {
                this.transactionLogWriter.WriteLine("<tr><td>&nbsp;</td><td>");
                CreateFieldRows(rootNode, (string)records[i]);
            }
        }

        /// <summary>
        /// Parsing throws on malformed XML. The method returns without writing when the root node
        /// is missing, has no children or lacks an Action attribute.
        /// </summary>
        internal void CreateFieldRows(string rootNode, string row)
        {
            XmlDocument doc = new XmlDocument();
            doc.InnerXml = row;
            XmlNode root = doc.SelectSingleNode(rootNode);

            if (root == null)
                return;

            XmlNodeList fields = root.ChildNodes;

            if (fields.Count == 0)
                return;
            if (root.Attributes.GetNamedItem("Action")==null)
                return;

            this.transactionLogWriter.WriteLine(@"<table  cellspacing=""0"" width=""100%"">");
            string action = root.Attributes.GetNamedItem("Action").InnerText;

            // A non-empty Action value is shown as the first detail line, ahead of the fields.
            if (action.Length > 0)
            {
                this.transactionLogWriter.WriteLine("<tr><td>" + "Action = " + action + "</td></tr>");
            }

            foreach (XmlNode field in fields)
            {
                if (field.InnerText.Length > 0)
                {
                    this.transactionLogWriter.WriteLine("<tr><td>" + field.Name + " = " + field.InnerText + "</td></tr>");
                }
            }

            this.transactionLogWriter.WriteLine(@"</td></tr>");
            this.transactionLogWriter.WriteLine(@"</table></td></tr>");
        }
    }
}
