/*
 * Stand-in for QBXMLRP2Lib, the COM request processor through which 007 reaches the accounting back
 * office (neither can be had here). A session opens a company file: plain XML whose root holds list
 * records (CustomerRet, VendorRet, Item...Ret, StandardTermsRet) and transactions (InvoiceRet,
 * ReceivePaymentRet, SalesReceiptRet, EstimateRet, PurchaseOrderRet, BillRet) in the shapes of their
 * qbXML Ret elements. ProcessRequest answers qbXML queries, adds, mods and transaction deletes from that
 * file and saves changes back to it. Failures are COMExceptions with the processor's HRESULTs
 * (0x80040400 + code). Balances are computed from the file when answered; the fiscal year is the
 * calendar year.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace QBXMLRP2Lib
{
    public enum QBXMLRPConnectionType { localQBD = 1 }

    public enum QBFileMode { qbFileOpenDoNotCare = 2 }

    public interface RequestProcessor2
    {
        void OpenConnection2(string appID, string appName, QBXMLRPConnectionType connPref);
        string BeginSession(string qbFileName, QBFileMode reqFileMode);
        string GetCurrentCompanyFileName(string ticket);
        Array get_QBXMLVersionsForSession(string ticket);
        string ProcessRequest(string ticket, string inputRequest);
        void EndSession(string ticket);
        void CloseConnection();
    }

    public class RequestProcessor2Class : RequestProcessor2
    {
        const int ParseError = unchecked((int)0x80040400), Failed = unchecked((int)0x80040408),
            FileNotFound = unchecked((int)0x8004041A), NoCompanyOpen = unchecked((int)0x8004041D);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        // Iterators outlive a session: 007 may end its session between Start and Continue.
        static readonly Dictionary<string, List<XElement>> Iterators = new Dictionary<string, List<XElement>>();
        readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        bool _connected;
        XElement _file;
        long _nextId;
        string _now;

        class Status : Exception
        {
            public readonly int Code;
            public Status(int code, string message) : base(message) { Code = code; }
        }

        public void OpenConnection2(string appID, string appName, QBXMLRPConnectionType connPref)
        {
            // Only notes that a connection is open: appID, appName and connPref are ignored,
            // unlike the real request processor, which connects to the running back office and
            // asks the user there to admit the named application.
            _connected = true;
        }

        public string BeginSession(string qbFileName, QBFileMode reqFileMode)
        {
            if (!_connected) throw new COMException("OpenConnection2 must be called before BeginSession.", Failed);
            // An empty file name is refused here, whereas the real request processor takes it to
            // mean the company file currently open in the back office.
            if (string.IsNullOrEmpty(qbFileName)) throw new COMException("No company file is open.", NoCompanyOpen);
            if (!File.Exists(qbFileName)) throw new COMException("Could not find the company file \"" + qbFileName + "\".", FileNotFound);
            Load(qbFileName);
            string ticket = Guid.NewGuid().ToString("B");
            _sessions[ticket] = Path.GetFullPath(qbFileName);
            return ticket;
        }

        public string GetCurrentCompanyFileName(string ticket)
        {
            return FileOf(ticket);
        }

        public Array get_QBXMLVersionsForSession(string ticket)
        {
            Load(FileOf(ticket));
            string prefix = (string)_file.Attribute("country") == "CA" ? "CA" : "";
            // The version list is fixed, up to 5.0 (with a CA prefix for a Canadian file), whereas
            // the real request processor reports the versions that the installed back office
            // supports.
            return new[] { "1.0", "1.1", "2.0", "2.1", "3.0", "4.0", "4.1", "5.0" }.Select(v => prefix + v).ToArray();
        }

        public void EndSession(string ticket)
        {
            FileOf(ticket);
            _sessions.Remove(ticket);
        }

        public void CloseConnection()
        {
            _sessions.Clear();
            _connected = false;
        }

        public string ProcessRequest(string ticket, string inputRequest)
        {
            string path = FileOf(ticket);
            XElement msgs;
            // The qbxml version processing instruction is never read, so every request gets the
            // same response shapes whatever version it names; the real request processor checks
            // the request against that version.
            try { msgs = XDocument.Parse(inputRequest).Root.Element("QBXMLMsgsRq"); }
            catch (Exception e) when (e is XmlException || e is ArgumentException) { throw Parse(e.Message); }
            if (msgs == null) throw Parse("QBXMLMsgsRq is missing.");
            Load(path);
            _now = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", Inv);
            bool changed = false, stop = (string)msgs.Attribute("onError") != "continueOnError";
            XElement answers = new XElement("QBXMLMsgsRs");
            try
            {
                foreach (XElement rq in msgs.Elements())
                {
                    XElement rs = Answer(rq, ref changed);
                    answers.Add(rs);
                    if (stop && (string)rs.Attribute("statusSeverity") == "Error") break;
                }
            }
            catch (FormatException e) { throw Parse(e.Message); }
            if (changed) _file.Document.Save(path);
            return "<?xml version=\"1.0\" ?>\r\n" + new XElement("QBXML", answers);
        }

        string FileOf(string ticket)
        {
            string path;
            if (ticket == null || !_sessions.TryGetValue(ticket, out path)) throw new COMException("The ticket belongs to no open session.", NoCompanyOpen);
            return path;
        }

        void Load(string path)
        {
            try { _file = XDocument.Load(path).Root; }
            catch (XmlException e) { throw new COMException("The company file could not be read: " + e.Message, Failed); }
            _nextId = _file.Descendants().Where(e => e.Name == "ListID" || e.Name == "TxnID" || e.Name == "TxnLineID")
                .Select(e => { long n; return long.TryParse(e.Value.Split('-')[0], NumberStyles.HexNumber, Inv, out n) ? n : 0; })
                .DefaultIfEmpty(0x7FFFFFFF).Max() + 1;
        }

        static COMException Parse(string detail)
        {
            return new COMException("QuickBooks found an error when parsing the provided XML text stream. " + detail, ParseError);
        }

        XElement Answer(XElement rq, ref bool changed)
        {
            string name = rq.Name.LocalName, op = Regex.Match(name, "(Query|Add|Mod|Del)Rq$").Groups[1].Value;
            if (op == "") throw Parse("The request " + name + " is not supported.");
            string type = name.Substring(0, name.Length - op.Length - 2);
            XElement rs = new XElement(name.Substring(0, name.Length - 2) + "Rs", rq.Attribute("requestID"),
                new XAttribute("statusCode", 0), new XAttribute("statusSeverity", "Info"), new XAttribute("statusMessage", "Status OK"));
            try
            {
                switch (op)
                {
                    case "Query":
                        if (Query(rq, type, rs) == 0) throw new Status(1, "A query request did not find a matching object in QuickBooks");
                        break;
                    case "Add":
                        XElement add = Aggregate(rq, type + "Add");
                        // Only Customer and Vendor adds build list records. Any other add, item
                        // and terms adds included, goes through AddTxn and gets a TxnID, where the
                        // real request processor would create a list record with a ListID.
                        rs.Add(Present(type == "Customer" || type == "Vendor" ? AddList(add, type) : AddTxn(add, type), true));
                        changed = true;
                        break;
                    case "Mod":
                        rs.Add(Present(Mod(Aggregate(rq, type + "Mod"), type), true));
                        changed = true;
                        break;
                    default:
                        // A ListDelRq also arrives here, but Delete reads only TxnDelType and
                        // TxnID, so it is answered with status 3120, whereas the real request
                        // processor deletes the list record.
                        Delete(rq, rs);
                        changed = true;
                        break;
                }
            }
            catch (Status s)
            {
                rs.SetAttributeValue("statusCode", s.Code);
                rs.SetAttributeValue("statusSeverity", s.Code <= 1 ? "Info" : "Error");
                rs.SetAttributeValue("statusMessage", s.Message);
            }
            return rs;
        }

        static XElement Aggregate(XElement rq, string name)
        {
            return rq.Element(name) ?? throw Parse(name + " is missing in " + rq.Name + ".");
        }

        int Query(XElement rq, string type, XElement rs)
        {
            string iterator = (string)rq.Attribute("iterator"), id = (string)rq.Attribute("iteratorID");
            List<XElement> hits;
            if (iterator == "Continue")
            {
                if (id == null || !Iterators.TryGetValue(id, out hits)) throw new Status(3, "The iteratorID \"" + id + "\" is not valid.");
            }
            else
            {
                bool lines = (string)rq.Element("IncludeLineItems") == "true";
                List<string> only = rq.Elements("IncludeRetElement").Select(e => e.Value).ToList();
                hits = Records(type).Where(r => Matches(rq, r)).Select(r => Present(r, lines)).ToList();
                if (only.Count > 0) hits.ForEach(h => h.Elements().Where(e => !only.Contains(e.Name.LocalName)).Remove());
            }
            int max = (int?)rq.Element("MaxReturned") ?? hits.Count;
            if (iterator != null)
            {
                if (iterator == "Start") id = Guid.NewGuid().ToString("B");
                if (hits.Count > max) Iterators[id] = hits.Skip(max).ToList(); else Iterators.Remove(id);
                rs.SetAttributeValue("iteratorRemainingCount", Math.Max(0, hits.Count - max));
                rs.SetAttributeValue("iteratorID", id);
            }
            hits = hits.Take(max).ToList();
            rs.SetAttributeValue("retCount", hits.Count);
            if ((string)rq.Attribute("metaData") != "MetaDataOnly") rs.Add(hits);
            return hits.Count;
        }

        /// <summary>
        /// No ActiveStatus filter is applied, so list queries return inactive records as well; the
        /// real request processor returns only active ones unless ActiveStatus asks for more.
        /// </summary>
        bool Matches(XElement rq, XElement r)
        {
            string name = NameOf(r), x;
            List<string> ids = rq.Elements("ListID").Concat(rq.Elements("TxnID")).Select(e => e.Value).ToList();
            if (ids.Count > 0 && !ids.Contains(IdOf(r))) return false;
            if (rq.Elements("FullName").Any() && !rq.Elements("FullName").Any(e => Same(e.Value, name))) return false;
            if (rq.Elements("RefNumber").Any() && !rq.Elements("RefNumber").Any(e => Same(e.Value, (string)r.Element("RefNumber")))) return false;
            XElement f = rq.Element("NameFilter");
            if (f != null)
            {
                string crit = (string)f.Element("MatchCriterion"), part = ((string)f.Element("Name") ?? "").ToLowerInvariant(), n = (name ?? "").ToLowerInvariant();
                if (!(crit == "StartsWith" ? n.StartsWith(part) : crit == "EndsWith" ? n.EndsWith(part) : n.Contains(part))) return false;
            }
            f = rq.Element("NameRangeFilter");
            if (f != null && (Before(name, (string)f.Element("FromName")) || Before((string)f.Element("ToName"), name))) return false;
            f = rq.Element("EntityFilter");
            if (f != null)
            {
                XElement who = r.Element("CustomerRef") ?? r.Element("VendorRef");
                string id = (string)who?.Element("ListID"), full = (string)who?.Element("FullName") ?? "";
                if ((x = (string)f.Element("ListID")) != null && x != id) return false;
                if ((x = (string)f.Element("FullName")) != null && !Same(x, full)) return false;
                if ((x = (string)f.Element("ListIDWithChildren")) != null && !Under(id, x)) return false;
                if ((x = (string)f.Element("FullNameWithChildren")) != null && !Same(x, full) && !full.StartsWith(x + ":", StringComparison.OrdinalIgnoreCase)) return false;
            }
            f = rq.Element("TxnDateRangeFilter");
            if (f != null)
            {
                DateTime? from = Date(f.Element("FromTxnDate")), to = Date(f.Element("ToTxnDate"));
                if (f.Element("DateMacro") != null) Macro(f.Element("DateMacro").Value, out from, out to);
                if (!Between(Date(r.Element("TxnDate")), from, to)) return false;
            }
            f = rq.Element("ModifiedDateRangeFilter") ?? rq;
            return Between(Date(r.Element("TimeModified")), Date(f.Element("FromModifiedDate")), Date(f.Element("ToModifiedDate")));
        }

        // A date macro as a range of days around today; weeks start on Sunday, fiscal periods are calendar ones.
        static void Macro(string macro, out DateTime? from, out DateTime? to)
        {
            DateTime t = DateTime.Today;
            from = to = null;
            if (macro == "All") return;
            if (macro == "Today" || macro == "Yesterday")
            {
                from = to = macro == "Today" ? t : t.AddDays(-1);
                return;
            }
            if (macro == "NextFourWeeks")
            {
                from = t.AddDays(7 - (int)t.DayOfWeek);
                to = from.Value.AddDays(27);
                return;
            }
            Match m = Regex.Match(macro, "^(This|Last|Next)(Week|Month|CalendarQuarter|FiscalQuarter|CalendarYear|FiscalYear)(ToDate)?$");
            if (!m.Success) throw Parse("The DateMacro \"" + macro + "\" is not valid.");
            int shift = m.Groups[1].Value == "This" ? 0 : m.Groups[1].Value == "Last" ? -1 : 1;
            string unit = m.Groups[2].Value;
            Func<DateTime, int, DateTime> add = (d, k) => unit == "Week" ? d.AddDays(7 * k) : unit == "Month" ? d.AddMonths(k)
                : unit.EndsWith("Quarter") ? d.AddMonths(3 * k) : d.AddYears(k);
            DateTime start = unit == "Week" ? t.AddDays(-(int)t.DayOfWeek) : unit == "Month" ? new DateTime(t.Year, t.Month, 1)
                : unit.EndsWith("Quarter") ? new DateTime(t.Year, (t.Month - 1) / 3 * 3 + 1, 1) : new DateTime(t.Year, 1, 1);
            from = add(start, shift);
            to = m.Groups[3].Success ? add(t, shift) : add(from.Value, 1).AddDays(-1);
        }

        // A copy of a stored record as answered: balances computed from the file, line items only when asked for.
        XElement Present(XElement r, bool lines)
        {
            XElement c = new XElement(r);
            if (!lines) c.Elements().Where(e => e.Name.LocalName.EndsWith("LineRet")).Remove();
            string id = IdOf(r);
            switch (r.Name.LocalName)
            {
                case "CustomerRet":
                    Set(c, "Balance", Money(Owed(who => who == id)));
                    Set(c, "TotalBalance", Money(Owed(who => Under(who, id))));
                    break;
                case "VendorRet":
                    Set(c, "Balance", Money(_file.Elements("BillRet").Where(b => RefId(b, "VendorRef") == id && (string)b.Element("IsPaid") != "true").Sum(b => Dec(b, "AmountDue"))));
                    break;
                case "InvoiceRet":
                    decimal paid = Paid(id);
                    Set(c, "AppliedAmount", Money(-paid));
                    Set(c, "BalanceRemaining", Money(Total(r) - paid));
                    Set(c, "IsPaid", Total(r) - paid <= 0 ? "true" : "false");
                    break;
                case "ReceivePaymentRet":
                    foreach (XElement a in c.Elements("AppliedToTxnRet"))
                    {
                        XElement invoice = ById((string)a.Element("TxnID"));
                        if (invoice != null) Set(a, "BalanceRemaining", Money(Total(invoice) - Paid(IdOf(invoice))));
                    }
                    break;
                case "ItemSalesTaxGroupRet":
                    Set(c, "TaxRate", Rate(r).ToString("0.00##", Inv));
                    break;
            }
            return c;
        }

        decimal Owed(Func<string, bool> who)
        {
            return _file.Elements("InvoiceRet").Where(i => who(RefId(i, "CustomerRef"))).Sum(i => Total(i) - Paid(IdOf(i)));
        }

        decimal Paid(string txnId)
        {
            return _file.Elements("ReceivePaymentRet").Elements("AppliedToTxnRet").Where(a => (string)a.Element("TxnID") == txnId).Sum(a => Dec(a, "Amount"));
        }

        static decimal Total(XElement t)
        {
            return Dec(t, "Subtotal") + Dec(t, "SalesTaxTotal") + Dec(t, "Tax1Total") + Dec(t, "Tax2Total");
        }

        decimal Rate(XElement tax)
        {
            return tax.Name == "ItemSalesTaxGroupRet"
                ? tax.Elements("ItemSalesTaxRef").Select(x => Find(x, "Item")).Where(t => t != null).Sum(t => Dec(t, "TaxRate"))
                : Dec(tax, "TaxRate");
        }

        XElement AddList(XElement src, string type)
        {
            Clean(src);
            if (src.Element("Name") == null) throw Parse("Name is missing in " + type + "Add.");
            XElement r = new XElement(type + "Ret", new XElement("ListID", NewId()), new XElement("TimeCreated", _now),
                new XElement("TimeModified", _now), new XElement("EditSequence", Sequence(null)), src.Elements());
            r.Element("Name").AddAfterSelf(new XElement("FullName", src.Element("Name").Value), new XElement("IsActive", "true"));
            Link(r);
            Names(r);
            _file.Add(r);
            return r;
        }

        XElement AddTxn(XElement src, string type)
        {
            Clean(src);
            List<XElement> same = _file.Elements(type + "Ret").ToList();
            XElement r = new XElement(type + "Ret", new XElement("TxnID", NewId()), new XElement("TimeCreated", _now),
                new XElement("TimeModified", _now), new XElement("EditSequence", Sequence(null)),
                new XElement("TxnNumber", _file.Elements().Select(e => (int?)e.Element("TxnNumber") ?? 0).DefaultIfEmpty().Max() + 1),
                src.Elements().Where(e => !e.Name.LocalName.EndsWith("LineAdd")));
            Link(r);
            // What the request leaves out comes from the customer or vendor, as the back office does it.
            XElement who = r.Element("CustomerRef") ?? r.Element("VendorRef");
            XElement entity = who == null ? null : Find(who, Kind(who.Name.LocalName));
            foreach (string d in new[] { "BillAddress", "ShipAddress", "VendorAddress", "TermsRef", "ItemSalesTaxRef" })
                if (r.Element(d) == null && entity?.Element(d) != null) r.Add(new XElement(entity.Element(d)));
            if (r.Element("TxnDate") == null) r.Add(new XElement("TxnDate", DateTime.Today.ToString("yyyy-MM-dd", Inv)));
            if (r.Element("RefNumber") == null)
                r.Add(new XElement("RefNumber", same.Select(t => { long n; return long.TryParse((string)t.Element("RefNumber"), out n) ? n : 0; }).DefaultIfEmpty().Max() + 1));
            XElement terms = r.Element("TermsRef") == null ? null : Find(r.Element("TermsRef"), "Terms");
            DateTime? date = Date(r.Element("TxnDate"));
            if (r.Element("DueDate") == null && terms?.Element("StdDueDays") != null && date != null)
                r.Add(new XElement("DueDate", date.Value.AddDays((int)terms.Element("StdDueDays")).ToString("yyyy-MM-dd", Inv)));

            List<XElement> lines = src.Elements().Where(e => e.Name.LocalName.EndsWith("LineAdd")).Select(Line).ToList();
            decimal subtotal = lines.Sum(l => Dec(l, "Amount"));
            decimal taxable = lines.Where(l => Same((string)(l.Element("SalesTaxCodeRef") ?? l.Element("TaxCodeRef"))?.Element("FullName"), "Tax")).Sum(l => Dec(l, "Amount"));
            XElement taxItem = r.Element("ItemSalesTaxRef") == null ? null : Find(r.Element("ItemSalesTaxRef"), "Item");
            decimal rate = taxItem == null ? 0 : Rate(taxItem);
            r.Add(new XElement("Subtotal", Money(subtotal)));
            // Canadian requests bring their own Tax1Total / Tax2Total.
            if (r.Element("Tax1Total") == null && r.Element("Tax2Total") == null)
                r.Add(new XElement("SalesTaxPercentage", rate.ToString("0.00##", Inv)),
                    new XElement("SalesTaxTotal", Money(Math.Round(taxable * rate / 100, 2, MidpointRounding.AwayFromZero))));
            if (type == "Invoice") r.Add(new XElement("AppliedAmount", "0.00"), new XElement("BalanceRemaining", Money(Total(r))), new XElement("IsPaid", "false"));
            else r.Add(new XElement("TotalAmount", Money(Total(r))));
            if (type == "Estimate") r.Add(new XElement("IsActive", "true"));
            r.Add(lines);
            _file.Add(r);
            return r;
        }

        XElement Line(XElement add)
        {
            string n = add.Name.LocalName;
            XElement l = new XElement(n.Substring(0, n.Length - 3) + "Ret", new XElement("TxnLineID", NewId()), add.Elements());
            Link(l);
            XElement item = l.Element("ItemRef") == null ? null : Find(l.Element("ItemRef"), "Item");
            if (item != null)
            {
                string desc = Pick(item, "Desc", "SalesDesc"), price = Pick(item, "Price", "SalesPrice");
                XElement code = item.Element("SalesTaxCodeRef") ?? item.Element("TaxCodeRef");
                if (l.Element("Desc") == null && desc != null) l.Add(new XElement("Desc", desc));
                if (l.Element("Rate") == null && l.Element("Cost") == null && price != null) l.Add(new XElement("Rate", price));
                if (l.Element("SalesTaxCodeRef") == null && l.Element("TaxCodeRef") == null && code != null) l.Add(new XElement(code));
            }
            if (l.Element("Amount") == null)
                l.Add(new XElement("Amount", Money(Math.Round((l.Element("Quantity") == null ? 1 : Dec(l, "Quantity")) * (Dec(l, "Rate") + Dec(l, "Cost")), 2))));
            return l;
        }

        XElement Mod(XElement src, string type)
        {
            string id = (string)src.Element("ListID") ?? (string)src.Element("TxnID"), seq = (string)src.Element("EditSequence");
            XElement r = Records(type).FirstOrDefault(e => IdOf(e) == id) ?? throw new Status(3120, "Object \"" + id + "\" specified in the request cannot be found.");
            if (seq != (string)r.Element("EditSequence")) throw new Status(3200, "The provided edit sequence \"" + seq + "\" is out-of-date.");
            XElement m = new XElement(r);
            // Line mods (elements ending in LineMod) are merged as plain child elements, and
            // Subtotal, the tax totals and TotalAmount are not recomputed, whereas the real
            // request processor edits the lines and updates the transaction's totals.
            foreach (XElement e in src.Elements().Where(e => e.Name != "ListID" && e.Name != "TxnID" && e.Name != "EditSequence")) Merge(m, e);
            Clean(m);
            Link(m);
            r.ReplaceWith(m);
            if (m.Element("Name") != null)
            {
                try { Names(m); }
                catch (Status) { m.ReplaceWith(r); throw; }
            }
            Set(m, "EditSequence", Sequence(seq));
            Set(m, "TimeModified", _now);
            return m;
        }

        // A mod sets what it names: aggregates field by field, a reference whole, an empty value clears.
        static void Merge(XElement target, XElement e)
        {
            XElement old = target.Element(e.Name);
            if (e.HasElements && !e.Name.LocalName.EndsWith("Ref"))
            {
                if (old == null) target.Add(old = new XElement(e.Name));
                foreach (XElement c in e.Elements()) Merge(old, c);
            }
            else if (e.HasElements || e.Value != "")
            {
                if (old != null) old.ReplaceWith(new XElement(e)); else target.Add(new XElement(e));
            }
            else old?.Remove();
        }

        void Delete(XElement rq, XElement rs)
        {
            string type = (string)rq.Element("TxnDelType"), id = (string)rq.Element("TxnID");
            XElement r = _file.Elements(type + "Ret").FirstOrDefault(e => IdOf(e) == id)
                ?? throw new Status(3120, "Object \"" + id + "\" specified in the request cannot be found.");
            r.Remove();
            rs.Add(new XElement("TxnDelType", type), new XElement("TxnID", id), new XElement("TimeDeleted", _now));
        }

        // Full names of customers (jobs carry their parents' names) and vendors; names are unique among both.
        void Names(XElement changed)
        {
            List<XElement> all = Records("Customer").Concat(Records("Vendor")).Where(e => e != changed).ToList();
            string full = FullOf(changed);
            if (all.Any(e => Same(NameOf(e), full))) throw new Status(3100, "The name \"" + full + "\" of the list element is already in use.");
            foreach (XElement e in all.Concat(new[] { changed })) Set(e, "FullName", FullOf(e));
            foreach (XElement x in _file.Descendants().ToList())
            {
                XElement t = Kind(x.Name.LocalName) == null ? null : Find(x, Kind(x.Name.LocalName));
                if (t != null) Point(x, t);
            }
        }

        string FullOf(XElement c)
        {
            XElement parent = c.Element("ParentRef") == null ? null : Find(c.Element("ParentRef"), "Customer");
            return (parent == null ? "" : FullOf(parent) + ":") + (string)c.Element("Name");
        }

        // Completes every reference to a list record with its ListID and FullName; an unknown one is refused.
        void Link(XElement r)
        {
            foreach (XElement x in r.Descendants().ToList())
            {
                string kind = Kind(x.Name.LocalName), key = (string)x.Element("ListID") ?? (string)x.Element("FullName");
                if (kind != null) Point(x, Find(x, kind) ?? throw new Status(3140, "There is an invalid reference to QuickBooks " + kind + " \"" + key + "\"."));
            }
        }

        static void Point(XElement x, XElement target)
        {
            x.ReplaceNodes(new XElement("ListID", IdOf(target)), new XElement("FullName", NameOf(target)));
        }

        static string Kind(string refName)
        {
            switch (refName)
            {
                case "CustomerRef": case "ParentRef": return "Customer";
                case "VendorRef": return "Vendor";
                case "ItemRef": case "ItemSalesTaxRef": return "Item";
                case "TermsRef": return "Terms";
                default: return null;
            }
        }

        XElement Find(XElement x, string kind)
        {
            string id = (string)x.Element("ListID"), name = (string)x.Element("FullName");
            return Records(kind).FirstOrDefault(e => id != null ? IdOf(e) == id : Same(NameOf(e), name));
        }

        IEnumerable<XElement> Records(string type)
        {
            return _file.Elements().Where(e =>
            {
                string n = e.Name.LocalName;
                return type == "Item" ? n.StartsWith("Item") && n.EndsWith("Ret") : type == "Terms" ? n.EndsWith("TermsRet") : n == type + "Ret";
            });
        }

        XElement ById(string id)
        {
            return _file.Elements().FirstOrDefault(e => IdOf(e) == id);
        }

        bool Under(string id, string ancestor)
        {
            for (; id != null; id = RefId(ById(id), "ParentRef"))
                if (id == ancestor) return true;
            return false;
        }

        string NewId()
        {
            return (_nextId++).ToString("X", Inv) + "-" + DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static string Sequence(string old)
        {
            long n;
            return Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), (long.TryParse(old, out n) ? n : 0) + 1).ToString(Inv);
        }

        static void Clean(XElement x)
        {
            foreach (XElement d in x.Descendants().Reverse().ToList())
                if (!d.HasElements && d.Value.Trim().Length == 0) d.Remove();
        }

        static string IdOf(XElement r) => (string)r.Element("ListID") ?? (string)r.Element("TxnID");

        static string NameOf(XElement r) => (string)r.Element("FullName") ?? (string)r.Element("Name");

        static string RefId(XElement r, string name) => (string)r?.Element(name)?.Element("ListID");

        static string Pick(XElement item, params string[] names) => names.Select(n => (string)item.Descendants(n).FirstOrDefault()).FirstOrDefault(v => v != null);

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        static bool Before(string a, string b) => !string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b) && string.Compare(a, b, StringComparison.OrdinalIgnoreCase) < 0;

        static bool Between(DateTime? v, DateTime? from, DateTime? to) => (from == null || v >= from) && (to == null || v <= to);

        static DateTime? Date(XElement e)
        {
            DateTime d;
            return e != null && DateTime.TryParse(e.Value, Inv, DateTimeStyles.None, out d) ? d : (DateTime?)null;
        }

        static decimal Dec(XElement x, string name)
        {
            decimal d;
            return decimal.TryParse((string)x.Element(name), NumberStyles.Number, Inv, out d) ? d : 0;
        }

        static string Money(decimal d) => d.ToString("0.00", Inv);

        static void Set(XElement x, string name, string value)
        {
            XElement e = x.Element(name);
            if (e != null) e.Value = value; else x.Add(new XElement(name, value));
        }
    }
}
