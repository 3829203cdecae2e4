/*
 * Builds, as C# strings, the CSS and client-side JavaScript for the receivable and payable tab
 * pages and their popups. The script covers global data arrays and bit constants, constructors for
 * transaction, address and line-item objects, table setup and filtering, detail popups, and
 * handlers that navigate or post to actlink: URLs. Most GetJs* methods return fixed script text,
 * shaped only by the color fields, a Canadian-tax flag or the current user's role.
 * GetJsInitializeARData and GetJsInitializeAPData turn a customer's or vendor's transaction
 * collections into assignments that fill the All, YTD and MTD arrays. The generated functions
 * share page-level globals, so the globals script must be on the page before they run, and
 * Initialize*Table must run before any Display, Clear or Filter call.
 */
namespace QuickbooksConnector {
	using System;
	using System.Text;
	using Act.UI;

	/// <summary>
	/// Summary description for JavaScriptBuilder.
	/// </summary>
	internal class JavaScriptBuilder
	{
		//Color Properties
		public static string QBTAB_COLOR_BG = "#F4F5FB";
		/// <summary>
		/// The page background (QBTAB_COLOR_BG) and this text color feed BODY, TBODY and
		/// .SummarySeparator in both stylesheet builders. Like the other colors, these are mutable
		/// statics that are read each time a builder concatenates its output. Assigning a new value
		/// before a Get call therefore changes the text of that call and of later ones, but not
		/// script that was already generated.
		/// </summary>
		public static string QBTAB_COLOR_TEXT = "black";
		/// <summary>
		/// The header color is used in more places than any other color. It sets the THEAD and
		/// .TableHeader backgrounds and the border of the #BillToAddress and #ShipToAddress boxes.
		/// InitializeARTable and InitializeAPTable also write it into the bgColor of their header
		/// rows.
		/// </summary>
		public static string QBTAB_COLOR_HEADER = "#8DA2CA";
		/// <summary>
		/// This is the foreground for THEAD and .TableHeader, so it must stay readable against
		/// QBTAB_COLOR_HEADER.
		/// </summary>
		public static string QBTAB_COLOR_HEADER_TEXT = "white";
		/// <summary>
		/// This color is the background of the .SummarySeparator class in both stylesheet builders.
		/// </summary>
		public static string QBTAB_COLOR_SEPARATOR = "#CED7E8";
		public static string QBTAB_COLOR_SEPARATOR_TEXT = "black";

		
		/// <summary>
		/// Returns a complete &lt;style&gt; element for direct inclusion in a page. The rules sit
		/// inside an HTML comment (&lt;!-- --&gt;), so browsers that do not process style blocks do
		/// not show the CSS as text. The same rules are written a second time, as script, by
		/// GetStyleSheetInnerHTML for the popups. Any rule changed here has to be changed there
		/// too, or the tab page and its popups will look different.
		/// </summary>
		internal static string GetStyleSheetHTML() 
		{
			// The color fields are spliced into the string when this expression is evaluated, once
			// per call. The #BillToAddress and #ShipToAddress selectors match the table ids
			// written by the detail popups, and they give those tables a thin solid border in the
			// header color.
			string styleSheet =   "<style TYPE=\"text/css\">\n"+
											"<!--\n"+
											"BODY\n" +
											"{\n" +
											"    FONT-FAMILY: Verdana, Arial, Helvetica;\n" +
											"    FONT-SIZE: 8pt;\n" +
											"    COLOR: " + QBTAB_COLOR_TEXT + ";\n" +
											"    BACKGROUND-COLOR: " + QBTAB_COLOR_BG + ";\n" +
											"}\n" +
											"THEAD\n" +
											"{\n" +
											"    FONT-FAMILY: Verdana, Arial, Helvetica;\n" +
											"    FONT-SIZE: 8pt;\n" +
											"    FONT-WEIGHT: Bold;\n" +
											"    TEXT-ALIGN: Left;\n" +
											"    COLOR: " + QBTAB_COLOR_HEADER_TEXT + ";\n" +
											"    BACKGROUND-COLOR: " + QBTAB_COLOR_HEADER + ";\n" +
											"}\n" +
											"TBODY\n" +
											"{\n" +
											"    FONT-FAMILY: Verdana, Arial, Helvetica;\n" +
											"    FONT-SIZE: 8pt;\n" +
											"    COLOR: " + QBTAB_COLOR_TEXT + ";\n" +
											"    BACKGROUND-COLOR: " + QBTAB_COLOR_BG + ";\n" +
											"}\n" +
											"TD\n" +
											"{\n" +
											"    FONT-FAMILY: Verdana, Arial, Helvetica;\n" +
											"    FONT-SIZE: 8pt;\n" +
											"}\n" +
											"TH\n" +
											"{\n" +
											"    FONT-FAMILY: Verdana, Arial, Helvetica;\n" +
											"    FONT-SIZE: 8pt;\n" +
											"}\n" +
											"SELECT\n" +
											"{\n" +
											"    FONT-FAMILY: Verdana, Arial, Helvetica;\n" +
											"    FONT-SIZE: 8pt;\n" +
											"}\n" +
											"CAPTION\n" +
											"{\n" +
											"    FONT-FAMILY: Verdana, Arial, Helvetica;\n" +
											"    FONT-SIZE: 8pt;\n" +
											"    TEXT-ALIGN: left;\n" +
											"}\n" +
											".TableHeader\n" +
											"{\n" +
											"    FONT-FAMILY: Verdana, Arial, Helvetica;\n" +
											"    FONT-SIZE: 8pt;\n" +
											"    FONT-WEIGHT: Bold;\n" +
											"    TEXT-ALIGN: Left;\n" +
											"    COLOR: " + QBTAB_COLOR_HEADER_TEXT + ";\n" +
											"    BACKGROUND-COLOR: " + QBTAB_COLOR_HEADER + ";\n" +
											"}\n" +
											".SummarySeparator\n" +
											"{\n" +
											"\tFONT-FAMILY: Verdana, Arial, Helvetica;\n" +
											"\tFONT-SIZE: 8pt;\n" +
											"    COLOR: " + QBTAB_COLOR_TEXT + ";\n" +
											"    BACKGROUND-COLOR: " + QBTAB_COLOR_SEPARATOR + ";\n" +
											"}\n" +
											"#ShipToAddress\n" +
											"{\n" +
											"\tborder-width:thin;\n" +
											"\tborder-style:solid;\n" +
											"\tborder-color: " + QBTAB_COLOR_HEADER + ";\n" +
											"}\n" +
											"#BillToAddress\n" +
											"{\n" +
											"\tborder-width:thin;\n" +
											"\tborder-style:solid;\n" +
											"\tborder-color: " + QBTAB_COLOR_HEADER + ";\n" +
											"}\n" +
											"-->\n" +
											"</style>\n";

			return styleSheet;
		}

		/// <summary>
		/// Emits the same stylesheet as GetStyleSheetHTML, but as JavaScript statements. Each
		/// statement has the form "&lt;var&gt; += \"...\"", so a popup script can append the CSS to
		/// an HTML string it is building. innerStringVar is pasted verbatim as the left-hand side
		/// of every statement. Callers pass "   innerHtml", where the leading spaces only indent
		/// the generated code. The variable must already hold a string before these statements run,
		/// otherwise the first += starts from undefined.
		/// </summary>
		internal static string GetStyleSheetInnerHTML(string innerStringVar)
		{
			// Escaping is layered three deep. C# \\\" becomes \" in the JS source and " in the
			// final HTML. C# \\n becomes the JS escape \n, a newline in the HTML. The trailing C#
			// \n ends each JS statement, because the generated code relies on line breaks rather
			// than semicolons. For example, the first statement comes out as: innerHtml += "<style
			// TYPE=\"text/css\">\n". The \t in the .SummarySeparator and address lines puts a raw
			// tab inside the JS literal.
			string innerStyleSheet = innerStringVar + " += \"" +
											"<style TYPE=\\\"text/css\\\">\\n\"\n" +
											innerStringVar + " += \"<!--\\n\"\n" + 
											innerStringVar + " += \"BODY \\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"    FONT-FAMILY: Verdana, Arial, Helvetica;\\n\"\n" +
											innerStringVar + " += \"    FONT-SIZE: 8pt;\\n\"\n" +
											innerStringVar + " += \"    COLOR: " + QBTAB_COLOR_TEXT + ";\\n\"\n" +
											innerStringVar + " += \"    BACKGROUND-COLOR: " + QBTAB_COLOR_BG + ";\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \"THEAD\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"    FONT-FAMILY: Verdana, Arial, Helvetica;\\n\"\n" +
											innerStringVar + " += \"    FONT-SIZE: 8pt;\\n\"\n" +
											innerStringVar + " += \"    FONT-WEIGHT: Bold;\\n\"\n" +
											innerStringVar + " += \"    TEXT-ALIGN: Left;\\n\"\n" +
											innerStringVar + " += \"    COLOR: " + QBTAB_COLOR_HEADER_TEXT + ";\\n\"\n" +
											innerStringVar + " += \"    BACKGROUND-COLOR: " + QBTAB_COLOR_HEADER + ";\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \"TBODY\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"    FONT-FAMILY: Verdana, Arial, Helvetica;\\n\"\n" +
											innerStringVar + " += \"    FONT-SIZE: 8pt;\\n\"\n" +
											innerStringVar + " += \"    COLOR: " + QBTAB_COLOR_TEXT + ";\\n\"\n" +
											innerStringVar + " += \"    BACKGROUND-COLOR: " + QBTAB_COLOR_BG + ";\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \"TD\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"    FONT-FAMILY: Verdana, Arial, Helvetica;\\n\"\n" +
											innerStringVar + " += \"    FONT-SIZE: 8pt;\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \"TH\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"    FONT-FAMILY: Verdana, Arial, Helvetica;\\n\"\n" +
											innerStringVar + " += \"    FONT-SIZE: 8pt;\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \"SELECT\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"    FONT-FAMILY: Verdana, Arial, Helvetica;\\n\"\n" +
											innerStringVar + " += \"    FONT-SIZE: 8pt;\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \"CAPTION\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"    FONT-FAMILY: Verdana, Arial, Helvetica;\\n\"\n" +
											innerStringVar + " += \"    FONT-SIZE: 8pt;\\n\"\n" +
											innerStringVar + " += \"    TEXT-ALIGN: left;\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \".TableHeader\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"    FONT-FAMILY: Verdana, Arial, Helvetica;\\n\"\n" +
											innerStringVar + " += \"    FONT-SIZE: 8pt;\\n\"\n" +
											innerStringVar + " += \"    FONT-WEIGHT: Bold;\\n\"\n" +
											innerStringVar + " += \"    TEXT-ALIGN: Left;\\n\"\n" +
											innerStringVar + " += \"    COLOR: " + QBTAB_COLOR_HEADER_TEXT + ";\\n\"\n" +
											innerStringVar + " += \"    BACKGROUND-COLOR: " + QBTAB_COLOR_HEADER + ";\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \".SummarySeparator\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"\tFONT-FAMILY: Verdana, Arial, Helvetica;\\n\"\n" +
											innerStringVar + " += \"\tFONT-SIZE: 8pt;\\n\"\n" +
											innerStringVar + " += \"    COLOR: " + QBTAB_COLOR_TEXT + ";\\n\"\n" +
											innerStringVar + " += \"    BACKGROUND-COLOR: " + QBTAB_COLOR_SEPARATOR + ";\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \"#ShipToAddress\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"\tborder-width:thin;\\n\"\n" +
											innerStringVar + " += \"\tborder-style:solid;\\n\"\n" +
											innerStringVar + " += \"\tborder-color: " + QBTAB_COLOR_HEADER + ";\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \"#BillToAddress\\n\"\n" +
											innerStringVar + " += \"{\\n\"\n" +
											innerStringVar + " += \"\tborder-width:thin;\\n\"\n" +
											innerStringVar + " += \"\tborder-style:solid;\\n\"\n" +
											innerStringVar + " += \"\tborder-color: " + QBTAB_COLOR_HEADER + ";\\n\"\n" +
											innerStringVar + " += \"}\\n\"\n" +
											innerStringVar + " += \"-->\\n\"\n" +
											innerStringVar + " += \"</style>\\n\"\n";

			return innerStyleSheet;
		}

		
		/// <summary>
		/// Declares the receivable-side globals. The three data arrays (All, YTD, MTD) are filled
		/// by InitializeARData, ARTable and ARTableBody are set by InitializeARTable, and txnPopup
		/// holds the last popup window opened. The bm values are distinct powers of two (1, 2, 4,
		/// 8), so DisplayARTable can OR them into one filter mask. Each ARTransaction carries
		/// exactly one of them as its bitMaskVal.
		/// </summary>
		internal static string GetJsARGlobals()
		{
			return	"var ARTableData = new Array()\n" +
						"var ARTableDataYTD = new Array()\n" +
						"var ARTableDataMTD = new Array()\n" +
						"var ARTable\n" +
						"var ARTableBody\n" +
						"var bmINVOICE = 1\n" +
						"var bmESTIMATE = 2\n" +
						"var bmPAYMENT = 4\n" +
						"var bmSALE = 8\n" +
						"var txnPopup\n";
		}

		/// <summary>
		/// Declares the payable-side globals, with the same roles as the receivable set. There are
		/// only two type bits: purchase orders use 1 and bills use 2.
		/// </summary>
		internal static string GetJsAPGlobals()
		{
			return	"var APTableData = new Array()\n" +
						"var APTableDataYTD = new Array()\n" +
						"var APTableDataMTD = new Array()\n" +
						"var APTable\n" +
						"var APTableBody\n" +
						"var bmPURCHASE_ORDER = 1\n" +
						"var bmBILL = 2\n";
		}


		/// <summary>
		/// Generates customerChanged, which acts on the value of the selView control in the page's
		/// first form. Four of the values navigate by assigning an actlink: URL of the same name to
		/// location. "Refresh" instead posts the form to actlink:&lt;callingForm&gt; with the
		/// element named refresh set to "true". Any other value does nothing. The page must have a
		/// form containing both a selView control and a refresh element.
		/// </summary>
		internal static string GetJsCustomerChanged()
		{
			return "function customerChanged(callingForm)\n" +
						"{\n" +
						"\tswitch(document.forms[0].selView.value)\n" +
						"\t{\n" +
						"\tcase \"CustomerSummary\":\n" +
						"\t\tlocation = \"actlink:CustomerSummary\"\n" +
						"\t\tbreak \n" +
						"\tcase \"AccountsReceivable\":\n" +
						"\t\tlocation = \"actlink:AccountsReceivable\"\n" +
						"\t\tbreak \n" +
						"\tcase \"CreateEstimate\":\n" +
						"\t\tlocation = \"actlink:CreateEstimate\"\n" +
						"\t\tbreak \n" +
						"\tcase \"CreateInvoice\":\n" +
						"\t\tlocation = \"actlink:CreateInvoice\"\n" +
						"\t\tbreak \n" +
						"\tcase \"Refresh\":\n" +
						"\t\tdocument.forms[0].action = \"actlink:\" + callingForm\n" +
						"\t\tdocument.forms[0].method = \"POST\"\n" +
						"\t\tdocument.forms[0].elements[\"refresh\"].value = \"true\"\n" +
						"\t\tdocument.forms[0].submit()\n" +
						"\t\tbreak \n" +
						"\t}\n" +
						"}\n";
		}

		/// <summary>
		/// The vendor counterpart of customerChanged. It uses the same switch on selView with two
		/// views plus Refresh, and the Refresh branch has the same form-post steps.
		/// </summary>
		internal static string GetJsVendorChanged()
		{
			return "function vendorChanged(callingForm)\n" +
				"{\n" +
				"\tswitch(document.forms[0].selView.value)\n" +
				"\t{\n" +
				"\tcase \"VendorSummary\":\n" +
				"\t\tlocation = \"actlink:VendorSummary\"\n" +
				"\t\tbreak \n" +
				"\tcase \"AccountsPayable\":\n" +
				"\t\tlocation = \"actlink:AccountsPayable\"\n" +
				"\t\tbreak \n" +
				"\tcase \"Refresh\":\n" +
				"\t\tdocument.forms[0].action = \"actlink:\" + callingForm\n" +
				"\t\tdocument.forms[0].method = \"POST\"\n" +
				"\t\tdocument.forms[0].elements[\"refresh\"].value = \"true\"\n" +
				"\t\tdocument.forms[0].submit()\n" +
				"\t\tbreak \n" +
				"\t}\n" +
				"}\n";
		}

		/// <summary>
		/// Generates RefreshData, which posts the first form back to actlink:&lt;callingForm&gt;
		/// with refresh="true". It sets selView to "Refresh" first, so the posted form carries the
		/// same view value as the Refresh branch of customerChanged and vendorChanged.
		/// </summary>
		internal static string GetJsRefreshData()
		{
			return "function RefreshData(callingForm)\n" +
						"{\n" +
						"\tdocument.forms[0].selView.value = \"Refresh\"\n" +
						"\tdocument.forms[0].action = \"actlink:\" + callingForm\n" +
						"\tdocument.forms[0].method = \"POST\"\n" +
						"\tdocument.forms[0].elements[\"refresh\"].value = \"true\"\n" +
						"\tdocument.forms[0].submit()\n" +
						"}\n";
		}

		/// <summary>
		/// Generates the address constructor. Its seven positional parameters must stay in the
		/// order used by every QBAddress AppendFormat in the builders below: three lines, city,
		/// state, zip (filled from PostalCode) and country. The detail popups read Line1 to Line3,
		/// City, State and Zip.
		/// </summary>
		internal static string GetJsQBAddress()
		{
			return	"function QBAddress(line1, line2, line3, city, state, zip, country)\n" +
						"{\n" +
						"\tthis.Line1 = line1\n" +
						"\tthis.Line2 = line2\n" +
						"\tthis.Line3 = line3\n" +
						"\tthis.City = city\n" +
						"\tthis.State = state\n" +
						"\tthis.Zip = zip\n" +
						"\tthis.Country = country\n" +
						"}\n";
		}

		/// <summary>
		/// Generates two line-item constructors in one string. The estimate version inserts markup
		/// between rate and amount. Argument order must match the tmpLineItems AppendFormat calls:
		/// QBInvoiceLineItem for invoices, sales and purchase orders, and QBEstimateLineItem for
		/// estimates. The popups call .length on ItemRefName, Desc and Taxable, so those fields
		/// must arrive as strings. The builders always pass them quoted.
		/// </summary>
		internal static string GetJsQBInvoiceLineItem()
		{
			return	"function QBInvoiceLineItem(txnLineId, itemRefName, itemRefID, desc, quantity, rate, amount, taxable)\n" +
						"{\n" +
						"\tthis.TxnLineId = txnLineId\n" +
						"\tthis.ItemRefName = itemRefName\n" +
						"\tthis.ItemRefID = itemRefID\n" +
						"\tthis.Desc = desc\n" +
						"\tthis.Quantity = quantity\n" +
						"\tthis.Rate = rate\n" +
						"\tthis.Amount = amount\n" +
						"\tthis.Taxable = taxable\n" +
						"}\n" +

						"function QBEstimateLineItem(txnLineId, itemRefName, itemRefID, desc, quantity, rate, markup, amount, taxable)\n" +
						"{\n" +
						"\tthis.TxnLineId = txnLineId\n" +
						"\tthis.ItemRefName = itemRefName\n" +
						"\tthis.ItemRefID = itemRefID\n" +
						"\tthis.Desc = desc\n" +
						"\tthis.Quantity = quantity\n" +
						"\tthis.Rate = rate\n" +
						"\tthis.MarkUp = markup\n" +
						"\tthis.Amount = amount\n" +
						"\tthis.Taxable = taxable\n" +
						"}\n";
		}

		/// <summary>
		/// Generates the constructor for one transaction that a payment was applied to.
		/// BuildPaymentJavaScript passes balanceRemaining before appliedAmount, which matches this
		/// parameter order. ShowPaymentDetail reads TxnDate, RefNumber, AppliedAmount and
		/// BalanceRemaining.
		/// </summary>
		internal static string GetJsQBPaymentLineItem()
		{
			return	"function QBPaymentLineItem(txnId, txnType, txnDate, refNumber, balanceRemaining, appliedAmount)\n" +
						"{\n" +
						"\t//alert(\"QBPaymentLineItem: date = \" + txnDate)\n" +
						"\tthis.TxnId = txnId\n" +
						"\tthis.TxnType = txnType\n" +
						"\tthis.TxnDate = txnDate\n" +
						"\tthis.RefNumber = refNumber\n" +
						"\tthis.BalanceRemaining = balanceRemaining\n" +
						"\tthis.AppliedAmount = appliedAmount\n" +
						"}\n";
		}

		/// <summary>
		/// Generates the bill line-item constructor. The rate argument is stored under the property
		/// name Cost, not Rate.
		/// </summary>
		internal static string GetJsQBBillLineItem()
		{
			return	"function QBBillLineItem(txnLineId, itemRefName, itemRefID, desc, quantity, rate, amount, customerRefName, classRefName, billable)\n" +
						"{\n" +
						"\tthis.TxnLineId = txnLineId\n" +
						"\tthis.ItemRefName = itemRefName\n" +
						"\tthis.ItemRefID = itemRefID\n" +
						"\tthis.Desc = desc\n" +
						"\tthis.Quantity = quantity\n" +
						"\tthis.Cost = rate\n" +
						"\tthis.Amount = amount\n" +
						"\tthis.CustomerRefName = customerRefName\n" +
						"\tthis.ClassRefName = classRefName\n" +
						"\tthis.Billable = billable\n" +
						"}\n";
		}

		/// <summary>
		/// Generates the expense-line constructor. Its seven parameters must match, in order, the
		/// tmpExpenseLineItems AppendFormat in BuildAPBillJavaScript.
		/// </summary>
		internal static string GetJsQBExpenseLineItem()
		{
			return	"function QBExpenseLineItem(txnLineId, accountRefName, amount, memo, customerRefName, classRefName, billable)\n" +
						"{\n" +
						"\tthis.TxnLineId = txnLineId\n" +
						"\tthis.AccountRefName = accountRefName\n" +
						"\tthis.Amount = amount\n" +
						"\tthis.Memo = memo\n" +
						"\tthis.CustomerRefName = customerRefName\n" +
						"\tthis.ClassRefName = classRefName\n" +
						"\tthis.Billable = billable\n" +
						"}\n";
		}

		/// <summary>
		/// Generates the dispatcher behind the Type links that DisplayARTable writes. It switches
		/// on txn.Type, whose values are the strings the builders emit ("Payment", "Invoice",
		/// "Estimate", "Sale"). Any other value falls through to the invoice popup. All four
		/// Show*Detail functions must be present on the page.
		/// </summary>
		internal static string GetJsTransactionPopup()
		{
			return	"function TransactionPopup(txn)\n" +
						"{\n" +
						"\tswitch(txn.Type)\n" +
						"\t{\n" +
						"\tcase \"Payment\":\n" +
						"\t\tShowPaymentDetail(txn)\n" +
						"\t\tbreak\n" +
						"\tcase \"Invoice\":\n" +
						"\t\tShowInvoiceDetail(txn)\n" +
						"\t\tbreak\n" +
						"\tcase \"Estimate\":\n" +
						"\t\tShowEstimateDetail(txn)\n" +
						"\t\tbreak\n" +
						"\tcase \"Sale\":\n" +
						"\t\tShowSalesDetail(txn)\n" +
						"\t\tbreak\n" +
						"\tdefault:\n" +
						"\t\tShowInvoiceDetail(txn)\n" +
						"\t\tbreak\n" +
						"\t}\n" +
						"}\n";
		}

		/// <summary>
		/// Generates ShowPaymentDetail. It opens a window with an empty URL and the fixed name
		/// qbpaymentwin, then builds the whole document in innerHtml. It writes the document once
		/// and calls document.close so the popup finishes loading. Because the name is fixed, a
		/// second payment click reuses the same window and replaces its contents. The handle is
		/// stored in the shared txnPopup global.
		/// </summary>
		internal static string GetJsShowPaymentDetail()
		{
			// The Method column shows txn.Terms, which BuildPaymentJavaScript fills with the
			// payment method. The loop writes one row per applied transaction. A final row of four
			// &nbsp; cells always follows the loop, so the table has a body row even when the
			// payment has no line items.
			return    "function ShowPaymentDetail(txn)\n" +
						 "{\n" +
						 "\ttxnPopup = window.open(\"\", \"qbpaymentwin\", \"height=250,width=400,title,scrollbars,resizable,alwaysRaised=yes\")\n" +
						 "\tvar innerHtml = \"<html><head>\"\n" +

						 "   innerHtml += \"<title>Payment Details</title>\"\n" +
			GetStyleSheetInnerHTML("   innerHtml") +
						 "   innerHtml += \"</head>\"\n"+
						 "   innerHtml += \"<body>\"\n" +
						 "   innerHtml += \"<div align=\\\"left\\\">\"\n" +
						 "   innerHtml += \"  <table id=\\\"PayInfo\\\" border=\\\"1\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\">\"\n" +
						 "   innerHtml += \"    <thead>\"\n" +
						 "   innerHtml += \"      <tr>\"\n" +
						 "   innerHtml += \"        <th width=\\\"15%\\\">Ref #</th>\"\n" +
						 "   innerHtml += \"        <th width=\\\"28%\\\">Date</th>\"\n" +
						 "   innerHtml += \"        <th width=\\\"28%\\\">Amount</th>\"\n" +
						 "   innerHtml += \"        <th width=\\\"29%\\\">Method</th>\"\n" +
						 "   innerHtml += \"      </tr>\"\n" +
						 "   innerHtml += \"    </thead>\"\n" +
						 "   innerHtml += \"    <tbody>\"\n" +
						 "   innerHtml += \"      <tr>\"\n" +
						 "   innerHtml += \"        <td>\" + txn.Ref + \"</td>\"\n" +
						 "   innerHtml += \"        <td>\" + txn.Date + \"</td>\"\n" +
						 "   innerHtml += \"        <td>\" + txn.Amount + \"</td>\"\n" +
						 "   innerHtml += \"        <td>\" + txn.Terms + \"</td>\"\n" +
						 "   innerHtml += \"      </tr>\"\n" +
						 "   innerHtml += \"    </tbody>\"\n" +
						 "   innerHtml += \"  </table>\"\n" +
						 "   innerHtml += \"</div>\"\n" +
						 "   innerHtml += \"<br>\"\n" +
						 "   innerHtml += \"<div align=\\\"left\\\">\"\n" +
						 "   innerHtml += \"  <table id=\\\"InvDetails\\\" border=\\\"1\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\">\"\n" +
						 "   innerHtml += \"    <caption>Transactions paid with this payment</caption>\"\n" +
						 "   innerHtml += \"    <thead>\"\n" +
						 "   innerHtml += \"      <tr>\"\n" +
						 "   innerHtml += \"        <th width=\\\"25%\\\">Date</th>\"\n" +
						 "   innerHtml += \"        <th width=\\\"15%\\\">Ref #</th>\"\n" +
						 "   innerHtml += \"        <th width=\\\"30%\\\">Applied Amount</th>\"\n" +
						 "   innerHtml += \"        <th width=\\\"30%\\\">Balance</th>\"\n" +
						 "   innerHtml += \"      </tr>\"\n" +
						 "   innerHtml += \"    </thead>\"\n" +
						 "   innerHtml += \"    <tbody>\"\n" +
						 "\tfor(var i=0; i < txn.LineItems.length; ++i)\n" +
						 "   {\n" +
						 "   \t\tinnerHtml += \"      <tr>\"\n" +
						 "\t   innerHtml += \"        <td>\" + txn.LineItems[i].TxnDate + \"</td>\"\n" +
						 "\t   innerHtml += \"        <td>\" + txn.LineItems[i].RefNumber + \"</td>\"\n" +
						 "\t   innerHtml += \"        <td align=\\\"right\\\">\" + txn.LineItems[i].AppliedAmount + \"</td>\"\n" +
						 "\t   innerHtml += \"        <td align=\\\"right\\\">\" + txn.LineItems[i].BalanceRemaining + \"</td>\"\n" +
						 "\t   innerHtml += \"      </tr>\"\n" +
						 "\t}\n" +
						 "   innerHtml += \"      <tr>\"\n" +
						 "   innerHtml += \"        <td>&nbsp;</td>\"\n" +
						 "   innerHtml += \"        <td>&nbsp;</td>\"\n" +
						 "   innerHtml += \"        <td>&nbsp;</td>\"\n" +
						 "   innerHtml += \"        <td>&nbsp;</td>\"\n" +
						 "   innerHtml += \"      </tr>\"\n" +
						 "   innerHtml += \"    </tbody>\"\n" +
						 "   innerHtml += \"  </table>\"\n" +
						 "   innerHtml += \"</div>\"\n" +
						 "   innerHtml += \"\t<br><br><p align=\\\"right\\\"><input type=button value=\\\"Close\\\" onClick=javascript:window.close(); style=\\\"width:50;\\\"></p>\\n\"\n" +
						 "   innerHtml += \"</body>\"\n" +
						 "   innerHtml += \"</html>\"\n" +
						 "\ttxnPopup.document.write(innerHtml)\n" +
						 "\ttxnPopup.document.close()\n" +
						 "}\n";
		}

		/// <summary>
		/// Generates ShowInvoiceDetail. The showCanadian choice is made here in C#, so the emitted
		/// function contains only one tax layout and cannot switch at run time.
		/// </summary>
		internal static string GetJsShowInvoiceDetail(bool showCanadian)
		{
			// mySalesTax is spliced between an opening <tr> and a closing </tr> in the totals
			// table. Each variant therefore has a fixed shape: fill the first row's two cells,
			// close that row, open a second row, and leave it open with two cells.
			string mySalesTax = "";
			
			// The Canadian layout shows two tax rows: GST from txn.TaxAmount and PST from
			// txn.Tax2Amount. These come from the Tax1Amount/TaxAmount and Tax2Amount slots of
			// ARTransaction.
			if (showCanadian)
			{
				mySalesTax =	"   innerHtml += \"        <td width=\\\"85%\\\" align=\\\"right\\\">GST</td>\\n\"\n" +
					"   innerHtml += \"        <td width=\\\"15%\\\" align=\\\"right\\\">\" + txn.TaxAmount + \"</td>\\n\"\n" +
					"   innerHtml += \"      </tr>\\n\"\n" +

					"   innerHtml += \"      <tr>\\n\"\n" +
					"   innerHtml += \"\t\t<td align=\\\"right\\\">PST</td>\\n\"\n" +
					"   innerHtml += \"        <td align=\\\"right\\\">\" + txn.Tax2Amount + \"</td>\\n\"\n";
			}
			else
			{
				// The other layout shows Subtotal followed by a labeled tax line. For example,
				// SalesTaxRefName "County" with TaxPercent 7.5 gives a label like "Tax (County -
				// 7.5%)", formatted by the browser's toLocaleString. TaxPercent reaches the script
				// as an unquoted number (F2), which is why toLocaleString can be called on it.
				mySalesTax = "   innerHtml += \"        <td width=\\\"85%\\\" align=\\\"right\\\">Subtotal</td>\\n\"\n" +
					"   innerHtml += \"        <td width=\\\"15%\\\" align=\\\"right\\\">\" + txn.SubTotal + \"</td>\\n\"\n" +
					"   innerHtml += \"      </tr>\\n\"\n" +

					"   innerHtml += \"      <tr>\\n\"\n" +
					"   innerHtml += \"\t\t\t <td align=\\\"right\\\">Tax (\" + txn.SalesTaxRefName + \" - \" + txn.TaxPercent.toLocaleString(2) + \"%)</td>\\n\"\n" +
					"   innerHtml += \"        <td align=\\\"right\\\">\" + txn.TaxAmount + \"</td>\\n\"\n";
			}			

			// The popup opens in a window named qbInvoicewin, and focus() brings a reused window
			// to the front. The city line concatenates City, ", ", State, " " and Zip. If all
			// three are empty the result is ",  " (length 3), which fails the length-4 test and is
			// replaced with &nbsp;. Any real value makes the string longer, for example ", ON "
			// has length 5. Address lines, due date and terms are compared with null before use
			// and shown as &nbsp; when they are null.
			string popupHTML =
													"function ShowInvoiceDetail(txn)\n" +
													"{\n" +
													"\ttxnPopup = window.open(\"\", \"qbInvoicewin\", \"height=400,width=600,title,scrollbars,resizable,alwaysRaised=yes\")\n" +
											        "  txnPopup.focus()\n" +
													"\tvar billCityStateZip = txn.BillAddress.City + \", \" + txn.BillAddress.State + \" \" + txn.BillAddress.Zip\n" +
													"\tvar shipCityStateZip = txn.ShipAddress.City + \", \" + txn.ShipAddress.State + \" \" + txn.ShipAddress.Zip\n" +
													"\tif(billCityStateZip.length < 4)\n" +
													"\t{\n" +
													"\t\tbillCityStateZip = \"&nbsp;\\n\"\n" +
													"\t}\n" +
													"\t\n" +
													"\tif(shipCityStateZip.length < 4)\n" +
													"\t{\n" +
													"\t\tshipCityStateZip = \"&nbsp;\\n\"\n" +
													"\t}\n" +
													"\tvar innerHtml = \"<html><head>\\n\"\n" +
													"   innerHtml += \"<title>Invoice Details</title>\\n\"\n" +
											GetStyleSheetInnerHTML("   innerHtml") +
													"   innerHtml += \"</head>\\n\"\n" +
													"   innerHtml += \"<body>\\n\"\n" +
													"   innerHtml += \"<div align=\\\"left\\\">\\n\"\n" +
													"   innerHtml += \"  <table id=\\\"AddressContainer\\\" border=\\\"0\\\" cellspacing=\\\"0\\\" height=\\\"72\\\">\\n\"\n" +
													"   innerHtml += \"    <tr>\\n\"\n" +
													"   innerHtml += \"      <td width=\\\"175\\\" height=\\\"72\\\">\\n\"\n" +
													"   innerHtml += \"        <table id=\\\"BillToAddress\\\" border=\\\"0\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\" height=\\\"72\\\">\\n\"\n" +
													"   innerHtml += \"          <thead>\\n\"\n" +
													"   innerHtml += \"        \t   <tr>\\n\"\n" +
													"   innerHtml += \"        \t\t <th align=\\\"left\\\" height=\\\"20\\\">Bill To:</th>\\n\"\n" +
													"   innerHtml += \"            </tr>\\n\"\n" +
													"   innerHtml += \"          </thead>\\n\"\n" +
													"   innerHtml += \"          <tbody>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + (txn.BillAddress.Line1 == null ? \"&nbsp;\" : txn.BillAddress.Line1) + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + (txn.BillAddress.Line2 == null ? \"&nbsp;\" : txn.BillAddress.Line2) + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + (txn.BillAddress.Line3 == null ? \"&nbsp;\" : txn.BillAddress.Line3) + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + billCityStateZip  + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"          </tbody>\\n\"\n" +
													"   innerHtml += \"        </table>\\n\"\n" +
													"   innerHtml += \"      </td>\\n\"\n" +
													"   innerHtml += \"      <td width=\\\"5\\\" height=\\\"72\\\"></td>\\n\"\n" +
													"   innerHtml += \"      <td width=\\\"175\\\" height=\\\"72\\\">\\n\"\n" +
													"   innerHtml += \"              <table id=\\\"ShipToAddress\\\" border=\\\"0\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\" height=\\\"72\\\">\\n\"\n" +
													"   innerHtml += \"          <thead>\\n\"\n" +
													"   innerHtml += \"        \t   <tr>\\n\"\n" +
													"   innerHtml += \"        \t\t <th align=\\\"left\\\" height=\\\"20\\\">Ship To:</th>\\n\"\n" +
													"   innerHtml += \"            </tr>\\n\"\n" +
													"   innerHtml += \"          </thead>\\n\"\n" +
													"   innerHtml += \"          <tbody>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + (txn.ShipAddress.Line1 == null ? \"&nbsp;\" : txn.ShipAddress.Line1) + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + (txn.ShipAddress.Line2 == null ? \"&nbsp;\" : txn.ShipAddress.Line2) + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + (txn.ShipAddress.Line3 == null ? \"&nbsp;\" : txn.ShipAddress.Line3) + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + shipCityStateZip  + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"          </tbody>\\n\"\n" +
													"   innerHtml += \"        </table>\\n\"\n" +
													"   innerHtml += \"      </td>\\n\"\n" +
													"   innerHtml += \"    </tr>\\n\"\n" +
													"   innerHtml += \"  </table>\\n\"\n" +
													"   innerHtml += \"</div>\\n\"\n" +
													"   innerHtml += \"<br><br>\\n\"\n" +
													"   innerHtml += \"<div align=\\\"left\\\">\\n\"\n" +
													"   innerHtml += \"  <table id=\\\"InvInfo\\\" border=\\\"1\\\" cellspacing=\\\"0\\\">\\n\"\n" +
													"   innerHtml += \"    <thead>\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"50\\\">Ref #</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"100\\\">Date</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"100\\\">Due Date</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"100\\\">Terms</th>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"    </thead>\\n\"\n" +
													"   innerHtml += \"    <tbody>\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <td>\" + txn.Ref + \"</td>\\n\"\n" +
													"   innerHtml += \"        <td>\" + txn.Date + \"</td>\\n\"\n" +
													"   innerHtml += \"        <td>\" + (txn.DueDate == null ? \"&nbsp;\" : txn.DueDate) + \"</td>\\n\"\n" +
													"   innerHtml += \"        <td>\" + (txn.Terms == null ? \"&nbsp;\" : txn.Terms) + \"</td>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"    </tbody>\\n\"\n" +
													"   innerHtml += \"  </table>\\n\"\n" +
													"   innerHtml += \"</div>\\n\"\n" +
													"   innerHtml += \"\\n\"\n" +
													"   innerHtml += \"<div align=\\\"left\\\">\\n\"\n" +
													"   innerHtml += \"  <table id=\\\"InvDetails\\\" border=\\\"1\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\" cellpadding=\\\"2\\\">\\n\"\n" +
													"   innerHtml += \"    <thead>\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"20%\\\">Item</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"60\\\">Quantity</th>\\n\"\n" +
													"   innerHtml += \"        <th>Description</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"75\\\">Rate</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"75\\\">Amount</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"40\\\">Tax</th>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"    </thead>\\n\"\n" +
													"   innerHtml += \"    <tbody>\\n\"\n" +
													"\tfor(var i=0; i < txn.LineItems.length; ++i)\n" +
													"   {\n" +
													"   \t\tinnerHtml += \"      <tr>\\n\"\n" +
													"\t   innerHtml += \"        <td>\" + (txn.LineItems[i].ItemRefName.length == 0 ? \"&nbsp;\" : txn.LineItems[i].ItemRefName) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Quantity == -1 ? \"&nbsp;\" : txn.LineItems[i].Quantity) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td>\" + (txn.LineItems[i].Desc.length == 0 ? \"&nbsp;\" : txn.LineItems[i].Desc) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Rate == -1 ? \"&nbsp;\" : txn.LineItems[i].Rate) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Amount == -1 ? \"&nbsp;\" : txn.LineItems[i].Amount) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td>\" + (txn.LineItems[i].Taxable.length == 0 ? \"&nbsp;\" : txn.LineItems[i].Taxable) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"      </tr>\\n\"\n" +
													"\t}\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"    </tbody>\\n\"\n" +
													"   innerHtml += \"  </table>\\n\"\n" +
													"   innerHtml += \"  <table border=\\\"0\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\">\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" + mySalesTax +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <td align=\\\"right\\\">Total</td>\\n\"\n" +
													"   innerHtml += \"        <td align=\\\"right\\\">\" + txn.Amount + \"</td>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"  </table>\\n\"\n" +
													"   innerHtml += \"</div>\\n\"\n" +
													"   innerHtml += \"\t<br><br><p align=\\\"right\\\"><input type=button value=\\\"Close\\\" onClick=javascript:window.close(); style=\\\"width:50;\\\"></p>\\n\"\n" +
													"   innerHtml += \"</body>\\n\"\n" +
													"   innerHtml += \"</html>\\n\"\n" +
													"\ttxnPopup.document.write(innerHtml)\n" +
													"\ttxnPopup.document.close()\n" +
													"}\n";

			// In the item loop, an empty item name, description or taxable flag shows as &nbsp;,
			// and so does a Quantity, Rate or Amount equal to -1. A quantity written as -1.00 by
			// the builders is a JS number equal to -1. A row of six blank cells always follows the
			// items, ahead of the totals table.
			return popupHTML;
		}

		/// <summary>
		/// Generates ShowEstimateDetail. It has the same tax choice as the invoice popup, plus Edit
		/// and Create Invoice buttons that depend on the current user's role.
		/// </summary>
		internal static string GetJsShowEstimateDetail(bool showCanadian)
		{
			// The tax fragment has the same shape rule and the same two layouts as in
			// GetJsShowInvoiceDetail. The three copies of this fragment must be changed together.
			string mySalesTax = "";
			
			if (showCanadian)
			{
				mySalesTax =	"   innerHtml += \"        <td width=\\\"85%\\\" align=\\\"right\\\">GST</td>\\n\"\n" +
					"   innerHtml += \"        <td width=\\\"15%\\\" align=\\\"right\\\">\" + txn.TaxAmount + \"</td>\\n\"\n" +
					"   innerHtml += \"      </tr>\\n\"\n" +
					"   innerHtml += \"      <tr>\\n\"\n" +
					"   innerHtml += \"\t\t<td align=\\\"right\\\">PST</td>\\n\"\n" +
					"   innerHtml += \"        <td align=\\\"right\\\">\" + txn.Tax2Amount + \"</td>\\n\"\n";
			}
			else
			{
				mySalesTax =	"   innerHtml += \"        <td width=\\\"85%\\\" align=\\\"right\\\">Subtotal</td>\\n\"\n" +
					"   innerHtml += \"        <td width=\\\"15%\\\" align=\\\"right\\\">\" + txn.SubTotal + \"</td>\\n\"\n" +
					"   innerHtml += \"      </tr>\\n\"\n" +

					"   innerHtml += \"      <tr>\\n\"\n" +
					"   innerHtml += \"\t\t\t <td align=\\\"right\\\">Tax (\" + txn.SalesTaxRefName + \" - \" + txn.TaxPercent.toLocaleString(2) + \"%)</td>\\n\"\n" +
					"   innerHtml += \"        <td align=\\\"right\\\">\" + txn.TaxAmount + \"</td>\\n\"\n";
			}			

			// A StringBuilder is used here because the role-dependent buttons are appended in the
			// middle of the function text. This splits the output into three appends.
			StringBuilder popupHTML = new StringBuilder();

			// The window is named qbEstwin (680x430). Only the bill address is shown, because
			// BuildEstimateJavaScript passes null for the estimate's ship address. The popup
			// document gets its own script defining EditEstimate and CreateInvoice. For an id of
			// 42, for example, the emitted text is opener.EditEstimate(self, "42"). The closing
			// tag is written as "</s" + "cript>", so the literal text </script> never appears
			// inside the tab page's own script block and does not end it early.
			popupHTML.Append(	 "function ShowEstimateDetail(txn)\n" +
				"{\n" +
				"\ttxnPopup = window.open(\"\", \"qbEstwin\", \"height=430,width=680,title,scrollbars,resizable,alwaysRaised=yes\")\n" +
				"  txnPopup.focus()\n" +
				"\tvar billCityStateZip = txn.BillAddress.City + \", \" + txn.BillAddress.State + \" \" + txn.BillAddress.Zip\n" +
				"\tif(billCityStateZip.length < 4)\n" +
				"\t{\n" +
				"\t\tbillCityStateZip = \"&nbsp;\"\n" +
				"\t}\n" +
				"\t\n" +
				"\tvar innerHtml = \"<html><head>\\n\"\n" +
				"   innerHtml += \"<title>Estimate Details</title>\\n\"\n" +
				GetStyleSheetInnerHTML("   innerHtml") +
				"   innerHtml += \"<script language=\\\"javascript\\\">\\n\"\n" +
				"   innerHtml += \"function EditEstimate()\\n{\\n\"\n" +
				"   innerHtml += \"opener.EditEstimate(self, \\\"" + "\" + txn.TxnId + \"" + "\\\")\\n\"\n" +
				"   innerHtml += \"}\\n\"\n" +
				"   innerHtml += \"function CreateInvoice()\\n{\\n\"\n" +
				"   innerHtml += \"opener.CreateInvoice(self, \\\"" + "\" + txn.TxnId + \"" + "\\\")\\n\"\n" +
				"   innerHtml += \"}\\n\"\n" +
				"   innerHtml += \"</s\" + \"cript>\\n\"\n" +
				"   innerHtml += \"</head>\\n\"\n" +
				"   innerHtml += \"<body>\\n\"\n" +
				"   innerHtml += \"<form name=\\\"CustomerSummary\\\">\\n\"\n" +
				"   innerHtml += \"<input type=\\\"hidden\\\" name=\\\"estimateId\\\">\\n\"\n" +
				"   innerHtml += \"<div align=\\\"left\\\">\\n\"\n" +
				"   innerHtml += \"  <table id=\\\"AddressContainer\\\" border=\\\"0\\\" cellspacing=\\\"0\\\" height=\\\"72\\\">\\n\"\n" +
				"   innerHtml += \"    <tr>\\n\"\n" +
				"   innerHtml += \"      <td width=\\\"175\\\" height=\\\"72\\\">\\n\"\n" +
				"   innerHtml += \"        <table id=\\\"BillToAddress\\\" border=\\\"0\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\" height=\\\"72\\\">\\n\"\n" +
				"   innerHtml += \"          <thead>\\n\"\n" +
				"   innerHtml += \"        \t   <tr>\\n\"\n" +
				"   innerHtml += \"        \t\t <th align=\\\"left\\\" height=\\\"20\\\">Bill To:</th>\\n\"\n" +
				"   innerHtml += \"            </tr>\\n\"\n" +
				"   innerHtml += \"          </thead>\\n\"\n" +
				"   innerHtml += \"          <tbody>\\n\"\n" +
				"   innerHtml += \"        \t  <tr>\\n\"\n" +
				"   innerHtml += \"        \t    <td>\" + (txn.BillAddress.Line1 == null ? \"&nbsp;\" : txn.BillAddress.Line1) + \"</td>\\n\"\n" +
				"   innerHtml += \"        \t  </tr>\\n\"\n" +
				"   innerHtml += \"        \t  <tr>\\n\"\n" +
				"   innerHtml += \"        \t    <td>\" + (txn.BillAddress.Line2 == null ? \"&nbsp;\" : txn.BillAddress.Line2) + \"</td>\\n\"\n" +
				"   innerHtml += \"        \t  </tr>\\n\"\n" +
				"   innerHtml += \"        \t  <tr>\\n\"\n" +
				"   innerHtml += \"        \t    <td>\" + (txn.BillAddress.Line3 == null ? \"&nbsp;\" : txn.BillAddress.Line3) + \"</td>\\n\"\n" +
				"   innerHtml += \"        \t  </tr>\\n\"\n" +
				"   innerHtml += \"        \t  <tr>\\n\"\n" +
				"   innerHtml += \"        \t    <td>\" + billCityStateZip  + \"</td>\\n\"\n" +
				"   innerHtml += \"        \t  </tr>\\n\"\n" +
				"   innerHtml += \"          </tbody>\\n\"\n" +
				"   innerHtml += \"        </table>\\n\"\n" +
				"   innerHtml += \"      </td>\\n\"\n" +
				"   innerHtml += \"    </tr>\\n\"\n" +
				"   innerHtml += \"  </table>\\n\"\n" +
				"   innerHtml += \"</div>\\n\"\n" +
				"   innerHtml += \"<br><br>\\n\"\n" +
				"   innerHtml += \"<div align=\\\"left\\\">\\n\"\n" +
				"   innerHtml += \"  <table id=\\\"InvInfo\\\" border=\\\"1\\\" cellspacing=\\\"0\\\">\\n\"\n" +
				"   innerHtml += \"    <thead>\\n\"\n" +
				"   innerHtml += \"      <tr>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"50\\\">Ref #</th>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"100\\\">Date</th>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"100\\\">Due Date</th>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"100\\\">Terms</th>\\n\"\n" +
				"   innerHtml += \"      </tr>\\n\"\n" +
				"   innerHtml += \"    </thead>\\n\"\n" +
				"   innerHtml += \"    <tbody>\\n\"\n" +
				"   innerHtml += \"      <tr>\\n\"\n" +
				"   innerHtml += \"        <td>\" + txn.Ref + \"</td>\\n\"\n" +
				"   innerHtml += \"        <td>\" + txn.Date + \"</td>\\n\"\n" +
				"   innerHtml += \"        <td>\" + (txn.DueDate == null ? \"&nbsp;\" : txn.DueDate) + \"</td>\\n\"\n" +
				"   innerHtml += \"        <td>\" + (txn.Terms == null ? \"&nbsp;\" : txn.Terms) + \"</td>\\n\"\n" +
				"   innerHtml += \"      </tr>\\n\"\n" +
				"   innerHtml += \"    </tbody>\\n\"\n" +
				"   innerHtml += \"  </table>\\n\"\n" +
				"   innerHtml += \"</div>\\n\"\n" +
				"   innerHtml += \"\\n\"\n" +
				"   innerHtml += \"<br><div align=\\\"left\\\">\\n\"\n" +
				"   innerHtml += \"  <table id=\\\"InvDetails\\\" border=\\\"0\\\" cellspacing=\\\"0\\\" width=\\\"610px\\\" cellpadding=\\\"2\\\">\\n\"\n" +
				"   innerHtml += \"    <thead>\\n\"\n" +
				"   innerHtml += \"      <tr>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"104px\\\" align=\\\"center\\\">Item</th>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"51px\\\" align=\\\"center\\\">Qty.</th>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"167px\\\" align=\\\"center\\\">Description</th>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"84px\\\" align=\\\"center\\\">&nbsp;&nbsp;Rate&nbsp;&nbsp;</th>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"50px\\\" align=\\\"center\\\">&nbsp;&nbsp;&nbsp;&nbsp;Mark Up</th>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"82px\\\" align=\\\"center\\\">&nbsp;&nbsp;&nbsp;&nbsp;Amount</th>\\n\"\n" +
				"   innerHtml += \"        <th width=\\\"60px\\\" align=\\\"center\\\">Tax</th>\\n\"\n" +
				"   innerHtml += \"      </tr>\\n\"\n" +
				"   innerHtml += \"    </thead>\\n\"\n" +
				"   innerHtml += \" <tbody>\\n\"\n" +
				"   innerHtml += \" <tr>\\n\"\n" +
				"   innerHtml += \"  <td colspan=\\\"7\\\"> <div valign=\\\"top\\\" STYLE='overflow: auto; height: 75px;'>\\n\"\n" +
				"   innerHtml += \"   <table border=\\\"1\\\" cellspacing=\\\"0\\\" width=\\\"610px\\\" cellpadding=\\\"2\\\">\\n\"\n" +
				"   innerHtml += \" \t<tr>\\n\"\n" +
				"   innerHtml += \" \t\t<td width=\\\"90px\\\" height=\\\"0\\\"></td>\\n\"\n" +
				"   innerHtml += \" \t\t<td width=\\\"50px\\\" height=\\\"0\\\"></td>\\n\"\n" +
				"   innerHtml += \" \t\t<td width=\\\"205px\\\" height=\\\"0\\\"></td>\\n\"\n" +
				"   innerHtml += \" \t\t<td width=\\\"75px\\\" height=\\\"0\\\"></td>\\n\"\n" +
				"   innerHtml += \" \t\t<td width=\\\"55px\\\" height=\\\"0\\\"></td>\\n\"\n" +
				"   innerHtml += \" \t\t<td width=\\\"75px\\\" height=\\\"0\\\"></td>\\n\"\n" +
				"   innerHtml += \" \t\t<td width=\\\"40px\\\" height=\\\"0\\\"></td>\\n\"\n" +
				"   innerHtml += \"   \t</tr>\\n\"\n" +
				"\tfor(var i=0; i < txn.LineItems.length; ++i)\n" +
				"   {\n" +
				"     innerHtml += \"      <tr>\\n\"\n" +
				"\t   innerHtml += \"        <td align=\\\"left\\\">\"  + (txn.LineItems[i].ItemRefName.length == 0 ? \"&nbsp;\" : txn.LineItems[i].ItemRefName) + \"</td>\\n\"\n" +
				"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Quantity == -1 ? \"&nbsp;\" : txn.LineItems[i].Quantity) + \"</td>\\n\"\n" +
				"\t   innerHtml += \"        <td align=\\\"left\\\">\"  + (txn.LineItems[i].Desc.length == 0 ? \"&nbsp;\" : txn.LineItems[i].Desc) + \"</td>\\n\"\n" +
				"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Rate == -1 ? \"&nbsp;\" : txn.LineItems[i].Rate) + \"</td>\\n\"\n" +
				"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].MarkUp) + \"</td>\\n\"\n" +
				"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Amount == -1 ? \"&nbsp;\" : txn.LineItems[i].Amount) + \"</td>\\n\"\n" +
				"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Taxable.length == 0 ? \"NA\" : txn.LineItems[i].Taxable) + \"</td>\\n\"\n" +
				"\t   innerHtml += \"      </tr>\\n\"\n" +
				"\t}\n" +
				"   innerHtml += \"      <tr>\\n\"\n" +
				"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
				"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
				"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
				"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
				"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
				"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
				"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
				"   innerHtml += \"      </tr>\\n\"\n" +
				"   innerHtml += \"     </table>\\n\"\n" +
				"   innerHtml += \"    </td>\\n\"\n" +
				"   innerHtml += \"   </tr>\\n\"\n" +
				"   innerHtml += \"  </table>\\n\"\n" +
				"   innerHtml += \" </td>\\n\"\n" +
				"   innerHtml += \" </tr>\\n\"\n" +
				"   innerHtml += \" </tbody>\\n\"\n" +
				"   innerHtml += \" </div>\\n\"\n" +
				"   innerHtml += \"  <table border=\\\"0\\\" cellspacing=\\\"0\\\" width=\\\"640px\\\" bgColor=\\\"#FFFFFF\\\">\\n\"\n" +
				"   innerHtml += \"      <tr>\\n\"\n" + mySalesTax +
				"   innerHtml += \"      </tr>\\n\"\n" +
				"   innerHtml += \"      <tr>\\n\"\n" +
				"   innerHtml += \"        <td align=\\\"right\\\">Total</td>\\n\"\n" +
				"   innerHtml += \"        <td align=\\\"right\\\">\" + txn.Amount + \"</td>\\n\"\n" +
				"   innerHtml += \"      </tr>\\n\"\n" +
				"   innerHtml += \"    </table>\\n\"\n" +
				"   innerHtml += \"    <br/>\\n\"\n" +
				"   innerHtml += \"    <table border=\\\"0\\\" cellspacing=\\\"0\\\" width=\\\"640px\\\" bgColor=\\\"#FFFFFF\\\">\\n\"\n" +
				"   innerHtml += \"      <tr>\\n\"\n" +
				"   innerHtml += \"        <td align=\\\"right\\\" colspan=\\\"2\\\">\\n\"\n"
			);
			// The role test runs in C# when the script is generated, not in the browser. Users
			// whose role is Role_Browse or Role_Restricted get a popup without Edit and Create
			// Invoice, so that popup offers no way to call the opener's EditEstimate or
			// CreateInvoice. The current user is read from ActApplication.Instance on every call.
			if (Act.UI.ActApplication.Instance.ActFramework.CurrentUser.Role != Act.UI.ActApplication.Instance.ActFramework.Roles.Role_Browse &&
				Act.UI.ActApplication.Instance.ActFramework.CurrentUser.Role != Act.UI.ActApplication.Instance.ActFramework.Roles.Role_Restricted)
			{
				// These buttons call the popup's own EditEstimate and CreateInvoice, which forward
				// to the opener page. That page must therefore include the functions from
				// GetJsEditEstimate and GetJsCreateInvoice, and its first form must have an
				// estimateId element.
				popupHTML.Append(
				"   innerHtml += \"          <input type=button value=\\\"Create Invoice\\\" onClick=\\\"CreateInvoice()\\\" style=\\\"width:95;\\\">\\n\"\n" +
				"   innerHtml += \"          <input type=button value=\\\"Edit\\\" onClick=\\\"EditEstimate()\\\" style=\\\"width:50;\\\">\\n\"\n"
				);
			}
			
			// The Close button is always appended, whatever the role. The remaining tags close the
			// button table, the layout and the form. The function then writes and closes the popup
			// document, as the other detail popups do.
			popupHTML.Append(
				 "   innerHtml += \"          <input type=button value=\\\"Close\\\" onClick=\\\"javascript:window.close();\\\" style=\\\"width:50;\\\">\\n\"\n" +
				"   innerHtml += \"        </td>\\n\"\n" +
				"   innerHtml += \"      <tr>\\n\"\n" +
				"   innerHtml += \"    </table>\\n\"\n" +
				"   innerHtml += \"   </td>\\n\"\n" +
				"   innerHtml += \"  </tr>\\n\"\n" +
				"   innerHtml += \" </tbody>\\n\"\n" +
				"   innerHtml += \"</div>\\n\"\n" +
				"   innerHtml += \"</form>\\n\"\n" +
				"   innerHtml += \"</body>\\n\"\n" +
				"   innerHtml += \"</html>\\n\"\n" +
				"\ttxnPopup.document.write(innerHtml)\n" +
				"\ttxnPopup.document.close()\n" +
				"}\n"
			);

			// The items sit in a scrolling div 75px high inside a cell spanning all seven header
			// columns. The first inner row has seven zero-height cells with fixed widths, which
			// set the scrolling table's column widths. MarkUp is printed as given, and
			// BuildEstimateJavaScript always supplies a string, "0.00" when there is no markup. An
			// empty Taxable prints "NA" here, where the invoice and sales popups print &nbsp;.
			return popupHTML.ToString();


		}

		/// <summary>
		/// Generates ShowSalesDetail, which follows the invoice popup with three differences. The
		/// address header reads "Sold To:", there is no ship-to block, and the info table has only
		/// Ref # and Date columns. It opens in a window named qbSaleswin.
		/// </summary>
		internal static string GetJsShowSalesDetail(bool showCanadian)
		{
			// The tax fragment has the same shape rule and the same two layouts as in
			// GetJsShowInvoiceDetail.
			string mySalesTax = "";
			
			if (showCanadian)
			{
				mySalesTax =	"   innerHtml += \"        <td width=\\\"85%\\\" align=\\\"right\\\">GST</td>\\n\"\n" +
					"   innerHtml += \"        <td width=\\\"15%\\\" align=\\\"right\\\">\" + txn.TaxAmount + \"</td>\\n\"\n" +
					"   innerHtml += \"      </tr>\\n\"\n" +
					"   innerHtml += \"      <tr>\\n\"\n" +
					"   innerHtml += \"\t\t<td align=\\\"right\\\">PST</td>\\n\"\n" +
					"   innerHtml += \"        <td align=\\\"right\\\">\" + txn.Tax2Amount + \"</td>\\n\"\n";
			}
			else
			{
				mySalesTax =	"   innerHtml += \"        <td width=\\\"85%\\\" align=\\\"right\\\">Subtotal</td>\\n\"\n" +
					"   innerHtml += \"        <td width=\\\"15%\\\" align=\\\"right\\\">\" + txn.SubTotal + \"</td>\\n\"\n" +
					"   innerHtml += \"      </tr>\\n\"\n" +

					"   innerHtml += \"      <tr>\\n\"\n" +
					"   innerHtml += \"\t\t\t <td align=\\\"right\\\">Tax (\" + txn.SalesTaxRefName + \" - \" + txn.TaxPercent.toLocaleString(2) + \"%)</td>\\n\"\n" +
					"   innerHtml += \"        <td align=\\\"right\\\">\" + txn.TaxAmount + \"</td>\\n\"\n";
			}			

			// The city line uses the same length-4 fallback to &nbsp;. mySalesTax is spliced into
			// the totals table between its first <tr> and </tr>, and Total always shows
			// txn.Amount.
			string popupHTML =
													"function ShowSalesDetail(txn)\n" +
													"{\n" +
													"\ttxnPopup = window.open(\"\", \"qbSaleswin\", \"height=400,width=600,title,scrollbars,resizable,alwaysRaised=yes\")\n" +
											        "  txnPopup.focus()\n" +
													"\tvar billCityStateZip = txn.BillAddress.City + \", \" + txn.BillAddress.State + \" \" + txn.BillAddress.Zip\n" +
													"\tif(billCityStateZip.length < 4)\n" +
													"\t{\n" +
													"\t\tbillCityStateZip = \"&nbsp;\"\n" +
													"\t}\n" +
													"\t\n" +
													"\tvar innerHtml = \"<html><head>\\n\"\n" +
													"   innerHtml += \"<title>Sales Details</title>\\n\"\n" +
											GetStyleSheetInnerHTML("   innerHtml") +
													"   innerHtml += \"</head>\\n\"\n" +
													"   innerHtml += \"<body>\\n\"\n" +
													"   innerHtml += \"<div align=\\\"left\\\">\\n\"\n" +
													"   innerHtml += \"  <table id=\\\"AddressContainer\\\" border=\\\"0\\\" cellspacing=\\\"0\\\" height=\\\"72\\\">\\n\"\n" +
													"   innerHtml += \"    <tr>\\n\"\n" +
													"   innerHtml += \"      <td width=\\\"175\\\" height=\\\"72\\\">\\n\"\n" +
													"   innerHtml += \"        <table id=\\\"BillToAddress\\\" border=\\\"0\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\" height=\\\"72\\\">\\n\"\n" +
													"   innerHtml += \"          <thead>\\n\"\n" +
													"   innerHtml += \"        \t   <tr>\\n\"\n" +
													"   innerHtml += \"        \t\t <th align=\\\"left\\\" height=\\\"20\\\">Sold To:</th>\\n\"\n" +
													"   innerHtml += \"            </tr>\\n\"\n" +
													"   innerHtml += \"          </thead>\\n\"\n" +
													"   innerHtml += \"          <tbody>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + (txn.BillAddress.Line1 == null ? \"&nbsp;\" : txn.BillAddress.Line1) + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + (txn.BillAddress.Line2 == null ? \"&nbsp;\" : txn.BillAddress.Line2) + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + (txn.BillAddress.Line3 == null ? \"&nbsp;\" : txn.BillAddress.Line3) + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"        \t  <tr>\\n\"\n" +
													"   innerHtml += \"        \t    <td>\" + billCityStateZip  + \"</td>\\n\"\n" +
													"   innerHtml += \"        \t  </tr>\\n\"\n" +
													"   innerHtml += \"          </tbody>\\n\"\n" +
													"   innerHtml += \"        </table>\\n\"\n" +
													"   innerHtml += \"      </td>\\n\"\n" +
													"   innerHtml += \"    </tr>\\n\"\n" +
													"   innerHtml += \"  </table>\\n\"\n" +
													"   innerHtml += \"</div>\\n\"\n" +
													"   innerHtml += \"<br><br>\\n\"\n" +
													"   innerHtml += \"<div align=\\\"left\\\">\\n\"\n" +
													"   innerHtml += \"  <table id=\\\"InvInfo\\\" border=\\\"1\\\" cellspacing=\\\"0\\\" cellpadding=\\\"2\\\">\\n\"\n" +
													"   innerHtml += \"    <thead>\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"50\\\">Ref #</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"100\\\">Date</th>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"    </thead>\\n\"\n" +
													"   innerHtml += \"    <tbody>\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <td>\" + txn.Ref + \"</td>\\n\"\n" +
													"   innerHtml += \"        <td>\" + txn.Date + \"</td>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"    </tbody>\\n\"\n" +
													"   innerHtml += \"  </table>\\n\"\n" +
													"   innerHtml += \"</div>\\n\"\n" +
													"   innerHtml += \"\\n\"\n" +
													"   innerHtml += \"<div align=\\\"left\\\">\\n\"\n" +
													"   innerHtml += \"  <table id=\\\"InvDetails\\\" border=\\\"1\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\">\\n\"\n" +
													"   innerHtml += \"    <thead>\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"20%\\\">Item</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"60\\\">Quantity</th>\\n\"\n" +
													"   innerHtml += \"        <th>Description</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"75\\\">Rate</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"75\\\">Amount</th>\\n\"\n" +
													"   innerHtml += \"        <th width=\\\"40\\\">Tax</th>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"    </thead>\\n\"\n" +
													"   innerHtml += \"    <tbody>\\n\"\n" +
													"\tfor(var i=0; i < txn.LineItems.length; ++i)\n" +
													"   {\n" +
													"   \t\tinnerHtml += \"      <tr>\\n\"\n" +
													"\t   innerHtml += \"        <td>\" + (txn.LineItems[i].ItemRefName.length == 0 ? \"&nbsp;\" : txn.LineItems[i].ItemRefName) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Quantity == -1 ? \"&nbsp;\" : txn.LineItems[i].Quantity) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td>\" + (txn.LineItems[i].Desc.length == 0 ? \"&nbsp;\" : txn.LineItems[i].Desc) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Rate == -1 ? \"&nbsp;\" : txn.LineItems[i].Rate) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td align=\\\"right\\\">\" + (txn.LineItems[i].Amount == -1 ? \"&nbsp;\" : txn.LineItems[i].Amount) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"        <td>\" + (txn.LineItems[i].Taxable.length == 0 ? \"&nbsp;\" : txn.LineItems[i].Taxable) + \"</td>\\n\"\n" +
													"\t   innerHtml += \"      </tr>\\n\"\n" +
													"\t}\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"        <td>&nbsp;</td>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"    </tbody>\\n\"\n" +
													"   innerHtml += \"  </table>\\n\"\n" +
													"   innerHtml += \"  <table border=\\\"0\\\" cellspacing=\\\"0\\\" width=\\\"100%\\\" bgColor=\\\"#FFFFFF\\\">\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" + mySalesTax +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"      <tr>\\n\"\n" +
													"   innerHtml += \"        <td align=\\\"right\\\">Total</td>\\n\"\n" +
													"   innerHtml += \"        <td align=\\\"right\\\">\" + txn.Amount + \"</td>\\n\"\n" +
													"   innerHtml += \"      </tr>\\n\"\n" +
													"   innerHtml += \"  </table>\\n\"\n" +
													"   innerHtml += \"</div>\\n\"\n" +
													"   innerHtml += \"\t<br><br><p align=\\\"right\\\"><input type=button value=\\\"Close\\\" onClick=javascript:window.close(); style=\\\"width:50;\\\"></p>\\n\\n\"\n" +
													"   innerHtml += \"</body>\\n\"\n" +
													"   innerHtml += \"</html>\\n\"\n" +
													"\ttxnPopup.document.write(innerHtml)\n" +
													"\ttxnPopup.document.close()\n" +
													"}\n";

			return popupHTML;
		}

		/// <summary>
		/// Generates ARTransaction, which takes 19 positional parameters. The order must match the
		/// four ARTransaction AppendFormat calls in the Build* methods, and each transaction type
		/// leaves different slots null. Payments leave the subtotal and tax slots, balance, due
		/// date, days over and both addresses null. Sales leave due date, days over and terms null.
		/// Estimates leave balance through terms and the ship address null. bitMaskVal drives
		/// filtering in DisplayARTable, and Type drives the choice in TransactionPopup.
		/// </summary>
		internal static string GetJsARTransaction()
		{
			return	"function ARTransaction(bitMaskVal, txnId, type, ref, date, job, subTotal, salesTaxRefName, taxPercent, taxAmount, tax2Amount, amount, balance, dueDate, daysOver, terms, billAddr, shipAddr, lineItems)\n" +
						"{\n" +
						"\tthis.bitMaskVal = bitMaskVal\n" +
						"\tthis.TxnId = txnId\n" +
						"\tthis.Type = type\n" +
						"\tthis.Ref = ref\n" +
						"\tthis.Date = date\n" +
						"\tthis.Job = job\n" +
						"\tthis.SubTotal = subTotal\n" +
						"\tthis.SalesTaxRefName = salesTaxRefName\n" +
						"\tthis.TaxPercent = taxPercent\n" +
						"\tthis.TaxAmount = taxAmount\n" +
						"\tthis.Tax2Amount = tax2Amount\n" +
						"\tthis.Amount = amount\n" +
						"\tthis.Balance = balance\n" +
						"\tthis.DueDate = dueDate\n" +
						"\tthis.DaysOver = daysOver\n" +
						"\tthis.Terms = terms\t//this is payment Method for Payments\n" +
						"\tthis.BillAddress = billAddr\n" +
						"\tthis.ShipAddress = shipAddr\n" +
						"\tthis.LineItems = lineItems\n" +
						"}\n";
		}

		/// <summary>
		/// Generates APTransaction, which takes 11 positional parameters. Bills pass null for both
		/// addresses and an empty array as line items. Purchase orders always pass 0 for daysOver.
		/// </summary>
		internal static string GetJsAPTransaction()
		{
			return	"function APTransaction(bitMaskVal, type, ref, date, amount, dueDate, daysOver, terms, vendorAddr, shipAddr, lineItems)\n" +
						"{\n" +
						"\tthis.bitMaskVal = bitMaskVal\n" +
						"\tthis.Type = type\n" +
						"\tthis.Ref = ref\n" +
						"\tthis.Date = date\n" +
						"\tthis.Amount = amount\n" +
						"\tthis.DueDate = dueDate\n" +
						"\tthis.DaysOver = daysOver\n" +
						"\tthis.Terms = terms\t//this is payment Method for Payments\n" +
						"\tthis.VendorAddress = vendorAddr\n" +
						"\tthis.ShipAddress = shipAddr\n" +
						"\tthis.LineItems = lineItems\n" +
						"}\n";
		}

		/// <summary>
		/// Generates InitializeARTable. The page must contain an element with id
		/// AccountsReceivableTable that already has a tbody, because tBodies[0] becomes the
		/// ARTableBody used by the Display and Clear functions. createTHead returns the existing
		/// head if there is one, and insertRow(-1) appends to it, so each call adds another header
		/// row. The function should run once per page.
		/// </summary>
		internal static string GetJsInitializeARTable()
		{
			// THeadData and THeadWidths must be the same length and follow the order in which
			// DisplayARTable inserts its nine cells. The nine widths add to 100%: eight columns at
			// 10% and Job at 20%.
			return "function InitializeARTable()\n" +
						"{\n" +
						"\t//Initialize Table\n" +
						"\tARTable = document.getElementById(\"AccountsReceivableTable\")\n" +
						"\tvar ARTableHead = ARTable.createTHead()\n" +
						"\tvar newRow = ARTableHead.insertRow(-1)\n" +
						"\tnewRow.bgColor = \"" + QBTAB_COLOR_HEADER + "\"\n" +
						"\tvar newCell\n" +
						"\tvar THeadData = [\"Type\", \"Ref #\", \"Date\", \"Job\", \"Amount\", \"Balance\", \"Due Date\", \"Days Over\", \"Terms\"]\n" +
						"\tvar THeadWidths = [\"10%\", \"10%\", \"10%\", \"20%\", \"10%\", \"10%\", \"10%\", \"10%\", \"10%\"]\n" +
						"\tfor(i=0; i< THeadData.length; ++i)\n" +
						"\t{\n" +
						"\t\tnewCell = newRow.insertCell(i)\n" +
						"\t\tnewCell.innerHTML = THeadData[i]\n" +
						"\t\tnewCell.width = THeadWidths[i]\n" +
						"\t\tnewCell.align = \"center\"\n" +
						"\t}\n" +
						"\t\n" +
						"\tARTableBody = ARTable.tBodies[0]\n" +
						"}\n";
		}

		/// <summary>
		/// Generates InitializeAPTable, the payable counterpart. It has the same preconditions,
		/// with the table id AccountsPayableTable, and sets the APTableBody global.
		/// </summary>
		internal static string GetJsInitializeAPTable()
		{
			// The seven labels follow the cell order in DisplayAPTable. Their widths add to 100%:
			// 15+10+15+20+15+10+15.
			return	"function InitializeAPTable()\n" +
						"{\n" +
						"\t//Initialize Table\n" +
						"\tAPTable = document.getElementById(\"AccountsPayableTable\")\n" +
						"\tvar APTableHead = APTable.createTHead()\n" +
						"\tvar newRow = APTableHead.insertRow(-1)\n" +
						"\tnewRow.bgColor = \"" + QBTAB_COLOR_HEADER + "\"\n" +
						"\tvar newCell\n" +
						"\tvar THeadData = [\"Type\", \"Ref #\", \"Date\", \"Amount\", \"Due Date\", \"Days Over\", \"Terms\"]\n" +
						"\tvar THeadWidths = [\"15%\", \"10%\", \"15%\", \"20%\", \"15%\", \"10%\", \"15%\"]\n" +
						"\tfor(i=0; i< THeadData.length; ++i)\n" +
						"\t{\n" +
						"\t\tnewCell = newRow.insertCell(i)\n" +
						"\t\tnewCell.innerHTML = THeadData[i]\n" +
						"\t\tnewCell.width = THeadWidths[i]\n" +
						"\t\tnewCell.align = \"center\"\n" +
						"\t}\n" +
						"\t\n" +
						"\tAPTableBody = APTable.tBodies[0]\n" +
						"}\n";
		}


		/// <summary>
		/// Generates DisplayARTable. It builds a mask from four checkboxes, chooses an array by
		/// selDate ("ALL", "YTD" or "MTD"), and appends one row per matching record. Any other
		/// selDate value adds nothing. Rows are only appended, never removed, so the body must be
		/// cleared first, as FilterARTypes does. The Type cell links to TransactionPopup(array[i])
		/// by position, so each array needs its entries at contiguous indices from 0.
		/// </summary>
		internal static string GetJsDisplayARTable()
		{
			// A record is shown only when all of its bits are in the mask. For example, with
			// Invoices and Payments checked the mask is 1|4 = 5. An invoice gives 5&1 = 1, which
			// equals 1, so it is shown. An estimate gives 5&2 = 0, which is not 2, so it is
			// hidden. With nothing checked the mask is 0 and every record is hidden. Null fields
			// show as &nbsp;, and Amount and Balance are right-aligned.
			return "function DisplayARTable()\n" +
						"{\n" +
						"\tvar newRow\n" +
						"\tvar newCell\n" +
						"\t\n" +
						"\t//figure out bitmasking based on filter checkboxes\n" +
						"\tvar FilterBitMask = 0\n" +
						"\tif(document.forms[0].ckInvoices.checked)\n" +
						"\t{\n" +
						"\t\tFilterBitMask |= bmINVOICE\n" +
						"\t}\n" +
						"\tif(document.forms[0].ckEstimates.checked)\n" +
						"\t{\n" +
						"\t\tFilterBitMask |= bmESTIMATE\n" +
						"\t}\n" +
						"\tif(document.forms[0].ckPayments.checked)\n" +
						"\t{\n" +
						"\t\tFilterBitMask |= bmPAYMENT\n" +
						"\t}\n" +
						"\t\n" +
						"\tif(document.forms[0].ckSales.checked)\n" +
						"\t{\n" +
						"\t\tFilterBitMask |= bmSALE\n" +
						"\t}\n" +
						"\tswitch(document.forms[0].selDate.value)\n" +
						"\t{\n" +
						"\tcase \"ALL\":\n" +
						"\t\tfor (i=0; i<ARTableData.length; ++i)\n" +
						"\t\t{\n" +
						"\t\t\t//Check bitmask\n" +
						"\t\t\tif((FilterBitMask & ARTableData[i].bitMaskVal) == ARTableData[i].bitMaskVal)\n" +
						"\t\t\t{\n" +
						"\t\t\t\tvar cellPos = 0\n" +
						"\t\t\t\tnewRow = ARTableBody.insertRow(-1)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \"<A href=\\\"javascript:TransactionPopup(ARTableData[\" + i + \"])\\\">\" + ARTableData[i].Type + \"</A>\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (ARTableData[i].Ref == null ? \"&nbsp;\" : ARTableData[i].Ref)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (ARTableData[i].Date == null ? \"&nbsp;\" : ARTableData[i].Date)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (ARTableData[i].Job == null ? \"&nbsp;\" : ARTableData[i].Job)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (ARTableData[i].Amount == null ? \"&nbsp;\" : ARTableData[i].Amount)\n" +
						"\t\t\t\tnewCell.align = \"right\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (ARTableData[i].Balance == null ? \"&nbsp;\" : ARTableData[i].Balance)\n" +
						"\t\t\t\tnewCell.align = \"right\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (ARTableData[i].DueDate == null ? \"&nbsp;\" : ARTableData[i].DueDate)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (ARTableData[i].DaysOver == null ? \"&nbsp;\" : ARTableData[i].DaysOver)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (ARTableData[i].Terms == null ? \"&nbsp;\" : ARTableData[i].Terms)\n" +
						"\t\t\t} // if Filter\n" +
						"\t\t} // for each record\n" +
						"\t\tbreak\n" +
						"\tcase \"YTD\":\n" +
						"\t\tfor (i=0; i<ARTableDataYTD.length; ++i)\n" +
						"\t\t{\n" +
						"\t\t\t//Check bitmask\n" +
						"\t\t\tif((FilterBitMask & ARTableDataYTD[i].bitMaskVal) == ARTableDataYTD[i].bitMaskVal)\n" +
						"\t\t\t{\n" +
						"\t\t\t\tvar cellPos = 0\n" +
						"\t\t\t\tnewRow = ARTableBody.insertRow(-1)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \"<A href=\\\"javascript:TransactionPopup(ARTableDataYTD[\" + i + \"])\\\">\" + ARTableDataYTD[i].Type + \"</A>\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataYTD[i].Ref == null ? \"&nbsp;\" : ARTableDataYTD[i].Ref)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataYTD[i].Date == null ? \"&nbsp;\" : ARTableDataYTD[i].Date)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataYTD[i].Job == null ? \"&nbsp;\" : ARTableDataYTD[i].Job)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataYTD[i].Amount == null ? \"&nbsp;\" : ARTableDataYTD[i].Amount)\n" +
						"\t\t\t\tnewCell.align = \"right\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataYTD[i].Balance == null ? \"&nbsp;\" : ARTableDataYTD[i].Balance)\n" +
						"\t\t\t\tnewCell.align = \"right\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataYTD[i].DueDate == null ? \"&nbsp;\" : ARTableDataYTD[i].DueDate)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataYTD[i].DaysOver == null ? \"&nbsp;\" : ARTableDataYTD[i].DaysOver)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataYTD[i].Terms == null ? \"&nbsp;\" : ARTableDataYTD[i].Terms)\n" +
						"\t\t\t} // if Filter\n" +
						"\t\t} // for each record\n" +
						"\t\tbreak\n" +
						"\tcase \"MTD\":\n" +
						"\t\tfor (i=0; i<ARTableDataMTD.length; ++i)\n" +
						"\t\t{\n" +
						"\t\t\t//Check bitmask\n" +
						"\t\t\tif((FilterBitMask & ARTableDataMTD[i].bitMaskVal) == ARTableDataMTD[i].bitMaskVal)\n" +
						"\t\t\t{\n" +
						"\t\t\t\tvar cellPos = 0\n" +
						"\t\t\t\tnewRow = ARTableBody.insertRow(-1)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \"<A href=\\\"javascript:TransactionPopup(ARTableDataMTD[\" + i + \"])\\\">\" + ARTableDataMTD[i].Type + \"</A>\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataMTD[i].Ref == null ? \"&nbsp;\" : ARTableDataMTD[i].Ref)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataMTD[i].Date == null ? \"&nbsp;\" : ARTableDataMTD[i].Date)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataMTD[i].Job == null ? \"&nbsp;\" : ARTableDataMTD[i].Job)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataMTD[i].Amount == null ? \"&nbsp;\" : ARTableDataMTD[i].Amount)\n" +
						"\t\t\t\tnewCell.align = \"right\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataMTD[i].Balance == null ? \"&nbsp;\" : ARTableDataMTD[i].Balance)\n" +
						"\t\t\t\tnewCell.align = \"right\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataMTD[i].DueDate == null ? \"&nbsp;\" : ARTableDataMTD[i].DueDate)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataMTD[i].DaysOver == null ? \"&nbsp;\" : ARTableDataMTD[i].DaysOver)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = \t(ARTableDataMTD[i].Terms == null ? \"&nbsp;\" : ARTableDataMTD[i].Terms)\n" +
						"\t\t\t} // if Filter\n" +
						"\t\t} // for each record\n" +
						"\t\tbreak\n" +
						"\t} //switch(date)\n" +
						"}\n";
		}

		/// <summary>
		/// Generates DisplayAPTable, with the same filter-and-append logic over two checkboxes and
		/// the AP arrays. It writes seven cells in header order, and Type is plain text with no
		/// popup link.
		/// </summary>
		internal static string GetJsDisplayAPTable()
		{
			// Example: with only Bills checked the mask is 2. A purchase order gives 2&1 = 0,
			// which is not 1, so it is hidden. A bill gives 2&2 = 2, so it is shown.
			return	"function DisplayAPTable()\n" +
						"{\n" +
						"\tvar newRow\n" +
						"\tvar newCell\n" +
						"\t\n" +
						"\t//figure out bitmasking based on filter checkboxes\n" +
						"\tvar FilterBitMask = 0\n" +
						"\tif(document.forms[0].ckPurchaseOrders.checked)\n" +
						"\t{\n" +
						"\t\tFilterBitMask |= bmPURCHASE_ORDER\n" +
						"\t}\n" +
						"\tif(document.forms[0].ckBills.checked)\n" +
						"\t{\n" +
						"\t\tFilterBitMask |= bmBILL\n" +
						"\t}\n" +
						"\tswitch(document.forms[0].selDate.value)\n" +
						"\t{\n" +
						"\tcase \"ALL\":\n" +
						"\t\tfor (i=0; i<APTableData.length; ++i)\n" +
						"\t\t{\n" +
						"\t\t\t//Check bitmask\n" +
						"\t\t\tif((FilterBitMask & APTableData[i].bitMaskVal) == APTableData[i].bitMaskVal)\n" +
						"\t\t\t{\n" +
						"\t\t\t\tvar cellPos = 0\n" +
						"\t\t\t\tnewRow = APTableBody.insertRow(-1)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = APTableData[i].Type\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableData[i].Ref == null ? \"&nbsp;\" : APTableData[i].Ref)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableData[i].Date == null ? \"&nbsp;\" : APTableData[i].Date)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableData[i].Amount == null ? \"&nbsp;\" : APTableData[i].Amount)\n" +
						"\t\t\t\tnewCell.align = \"right\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableData[i].DueDate == null ? \"&nbsp;\" : APTableData[i].DueDate)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableData[i].DaysOver == null ? \"&nbsp;\" : APTableData[i].DaysOver)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableData[i].Terms == null ? \"&nbsp;\" : APTableData[i].Terms)\n" +
						"\t\t\t} // if Filter\n" +
						"\t\t} // for each record\n" +
						"\t\tbreak\n" +
						"\tcase \"YTD\":\n" +
						"\t\tfor (i=0; i<APTableDataYTD.length; ++i)\n" +
						"\t\t{\n" +
						"\t\t\t//Check bitmask\n" +
						"\t\t\tif((FilterBitMask & APTableDataYTD[i].bitMaskVal) == APTableDataYTD[i].bitMaskVal)\n" +
						"\t\t\t{\n" +
						"\t\t\t\tvar cellPos = 0\n" +
						"\t\t\t\tnewRow = APTableBody.insertRow(-1)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = APTableDataYTD[i].Type\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataYTD[i].Ref == null ? \"&nbsp;\" : APTableDataYTD[i].Ref)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataYTD[i].Date == null ? \"&nbsp;\" : APTableDataYTD[i].Date)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataYTD[i].Amount == null ? \"&nbsp;\" : APTableDataYTD[i].Amount)\n" +
						"\t\t\t\tnewCell.align = \"right\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataYTD[i].DueDate == null ? \"&nbsp;\" : APTableDataYTD[i].DueDate)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataYTD[i].DaysOver == null ? \"&nbsp;\" : APTableDataYTD[i].DaysOver)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataYTD[i].Terms == null ? \"&nbsp;\" : APTableDataYTD[i].Terms)\n" +
						"\t\t\t} // if Filter\n" +
						"\t\t} // for each record\n" +
						"\t\tbreak\n" +
						"\tcase \"MTD\":\n" +
						"\t\tfor (i=0; i<APTableDataMTD.length; ++i)\n" +
						"\t\t{\n" +
						"\t\t\t//Check bitmask\n" +
						"\t\t\tif((FilterBitMask & APTableDataMTD[i].bitMaskVal) == APTableDataMTD[i].bitMaskVal)\n" +
						"\t\t\t{\n" +
						"\t\t\t\tvar cellPos = 0\n" +
						"\t\t\t\tnewRow = APTableBody.insertRow(-1)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = APTableDataMTD[i].Type\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataMTD[i].Ref == null ? \"&nbsp;\" : APTableDataMTD[i].Ref)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataMTD[i].Date == null ? \"&nbsp;\" : APTableDataMTD[i].Date)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataMTD[i].Amount == null ? \"&nbsp;\" : APTableDataMTD[i].Amount)\n" +
						"\t\t\t\tnewCell.align = \"right\"\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataMTD[i].DueDate == null ? \"&nbsp;\" : APTableDataMTD[i].DueDate)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataMTD[i].DaysOver == null ? \"&nbsp;\" : APTableDataMTD[i].DaysOver)\n" +
						"\t\t\t\tnewCell = newRow.insertCell(-1)\n" +
						"\t\t\t\tnewCell.innerHTML = (APTableDataMTD[i].Terms == null ? \"&nbsp;\" : APTableDataMTD[i].Terms)\n" +
						"\t\t\t} // if Filter\n" +
						"\t\t} // for each record\n" +
						"\t\tbreak\n" +
						"\t} //switch(date)\n" +
						"}\n";
		}

		/// <summary>
		/// Generates ClearARTable, which deletes row 0 until ARTableBody is empty. The header lives
		/// in the thead and is left alone. InitializeARTable must have run first so that
		/// ARTableBody is set.
		/// </summary>
		internal static string GetJsClearARTable()
		{
			return "function ClearARTable()\n" +
						"{\n" +
						"\t//delete the rows\n" +
						"\twhile(ARTableBody.rows.length > 0)\n" +
						"\t{\n" +
						"\t\tARTableBody.deleteRow(0)\n" +
						"\t}\n" +
						"}\n";
		}

		/// <summary>
		/// The payable counterpart, which empties APTableBody in the same way.
		/// </summary>
		internal static string GetJsClearAPTable()
		{
			return "function ClearAPTable()\n" +
						"{\n" +
						"\t//delete the rows\n" +
						"\twhile(APTableBody.rows.length > 0)\n" +
						"\t{\n" +
						"\t\tAPTableBody.deleteRow(0)\n" +
						"\t}\n" +
						"}\n";
		}

		/// <summary>
		/// Generates FilterARTypes, which rebuilds the table from the current checkboxes and date
		/// choice. The clear must come before the display, because DisplayARTable only appends. In
		/// the other order every row would be deleted, and without the clear the rows would be
		/// duplicated.
		/// </summary>
		internal static string GetJsFilterARTypes()
		{
			return "function FilterARTypes()\n" +
						"{\n" +
						"\tClearARTable()\n" +
						"\tDisplayARTable()\n" +
						"}\t\n";
		}

		/// <summary>
		/// The payable counterpart, with the same clear-then-display order.
		/// </summary>
		internal static string GetJsFilterAPTypes()
		{
			return "function FilterAPTypes()\n" +
						"{\n" +
						"\tClearAPTable()\n" +
						"\tDisplayAPTable()\n" +
						"}\t\n";
		}

		/// <summary>
		/// Generates EditEstimate, which runs in the tab page when the estimate popup calls
		/// opener.EditEstimate(self, id). It closes the popup, then posts the page's first form to
		/// actlink:CreateEstimate with estimateId set to the transaction id.
		/// </summary>
		internal static string GetJsEditEstimate()
		{
			return "function EditEstimate(wnd, txnId)\n" +
						"{\n" +
						"   wnd.close()\n" +
						"   document.forms[0].action = \"actlink:CreateEstimate\"\n" +
						"   document.forms[0].method = \"POST\"\n" +
						"   document.forms[0].elements[\"estimateId\"].value = txnId\n" +
						"   document.forms[0].submit()\n" +
						"}\t\n";
		}

		/// <summary>
		/// Generates CreateInvoice, which uses the same steps as EditEstimate but posts to
		/// actlink:CreateInvoice. The estimate's TxnId still travels in the estimateId field.
		/// </summary>
		internal static string GetJsCreateInvoice()
		{
			return "function CreateInvoice(wnd, txnId)\n" +
						"{\n" +
						"   wnd.close()\n" +
						"   document.forms[0].action = \"actlink:CreateInvoice\"\n" +
						"   document.forms[0].method = \"POST\"\n" +
						"   document.forms[0].elements[\"estimateId\"].value = txnId\n" +
						"   document.forms[0].submit()\n" +
						"}\t\n";
		}

		/// <summary>
		/// Generates InitializeARData, which fills the three receivable arrays. For each period it
		/// calls the builders in the fixed order invoices, payments, sales, estimates. The tmp
		/// variables are declared once and overwritten for each transaction. This works because
		/// every ARTransaction statement uses them right after they are assigned.
		/// </summary>
		internal static string GetJsInitializeARData(CustomerInfo contact)
		{
			StringBuilder javaScript = new StringBuilder();
			// nJSIdx is the next free slot in the array for the current period, and each builder
			// returns it advanced past the entries it wrote.
			int nJSIdx = 0;

			javaScript.Append("function InitializeARData()\n");
			javaScript.Append("{\n");
			javaScript.Append("\tvar tmpBillAddr\n");
			javaScript.Append("\tvar tmpShipAddr\n");
			javaScript.Append("\tvar tmpLineItems\n");
			javaScript.Append("\tvar tmpPaymentLineItems\n");
			javaScript.Append("\t//Populate All Array\n");
			// Example: with three invoices, two payments, no sales and one estimate, invoices take
			// slots 0 to 2 and payments take 3 and 4. The estimate takes 5, and nJSIdx ends at 6.
			nJSIdx = BuildInvoiceJavaScript(contact.InvoicesAll, javaScript, nJSIdx, "");
			nJSIdx = BuildPaymentJavaScript(contact.PaymentsAll, javaScript, nJSIdx, "");
			nJSIdx = BuildSaleJavaScript(contact.SalesAll, javaScript, nJSIdx, "");
			nJSIdx = BuildEstimateJavaScript(contact.EstimatesAll, javaScript, nJSIdx, "");

			javaScript.Append("\t//Populate YTD Array\n");
			// The reset is needed because the YTD rows go to the separate ARTableDataYTD array.
			// Without it, YTD would start at slot 6 in the example above, leaving undefined
			// entries at 0 to 5 that DisplayARTable would try to read bitMaskVal from.
			nJSIdx =0;
			nJSIdx = BuildInvoiceJavaScript(contact.InvoicesYTD, javaScript, nJSIdx, "YTD");
			nJSIdx = BuildPaymentJavaScript(contact.PaymentsYTD, javaScript, nJSIdx, "YTD");
			nJSIdx = BuildSaleJavaScript(contact.SalesYTD, javaScript, nJSIdx, "YTD");
			nJSIdx = BuildEstimateJavaScript(contact.EstimatesYTD, javaScript, nJSIdx, "YTD");

			javaScript.Append("\t//Populate MTD Array\n");
			// MTD starts its own array at slot 0 for the same reason.
			nJSIdx = 0;
			nJSIdx = BuildInvoiceJavaScript(contact.InvoicesMTD, javaScript, nJSIdx, "MTD");
			nJSIdx = BuildPaymentJavaScript(contact.PaymentsMTD, javaScript, nJSIdx, "MTD");
			nJSIdx = BuildSaleJavaScript(contact.SalesMTD, javaScript, nJSIdx, "MTD");
			nJSIdx = BuildEstimateJavaScript(contact.EstimatesMTD, javaScript, nJSIdx, "MTD");
			javaScript.Append("}\n");
			// The finished script is also passed to Utility.DumpXML with a fixed file name, and
			// the same text is then returned.
			Utility.DumpXML(javaScript.ToString(), "GetJsInitializeARData.js", false);

			return javaScript.ToString();		
		}

		/// <summary>
		/// Writes the assignments for one period's invoices. For each invoice it emits the two
		/// addresses and the line-item array, then the ARTransaction that captures them. That order
		/// matters: the next invoice overwrites the tmp variables. It returns the slot after the
		/// last one written.
		/// </summary>
		internal static int BuildInvoiceJavaScript(System.Collections.ObjectModel.Collection<InvoiceTransaction> invoices, StringBuilder javaScript, int nJSIdx, string accountingPeriod)
		{
			foreach(InvoiceTransaction invoice in invoices)
			{
				// daysOver stays 0 unless the invoice still has a positive balance.
				int daysOver=0;
				if(invoice.BalanceRemaining > 0)
				{
					// ts.Days is the whole-day part of the difference, and it is negative when the
					// due date is still ahead. For example, 2.9 days past due gives 2, and a due
					// date three days away gives -3, which is then clamped to 0.
					TimeSpan ts = DateTime.Now.Subtract(invoice.DueDate);
					daysOver = (ts.Days > 0 ? ts.Days : 0);
				}
				// Each address field goes through JsText, so it is HTML-encoded and then escaped
				// for the quoted literal. The placeholders {02} to {06} parse as indexes 2 to 6,
				// the same as {2} to {6}.
				javaScript.AppendFormat("tmpBillAddr = new QBAddress(\"{0}\", \"{1}\", \"{02}\", \"{03}\", \"{04}\", \"{05}\", \"{06}\")\n", JsText(invoice.BillAddress.AddressLine1), JsText(invoice.BillAddress.AddressLine2), JsText(invoice.BillAddress.AddressLine3), JsText(invoice.BillAddress.City), JsText(invoice.BillAddress.State), JsText(invoice.BillAddress.PostalCode), JsText(invoice.BillAddress.Country));
				javaScript.AppendFormat("tmpShipAddr = new QBAddress(\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\")\n", JsText(invoice.ShipAddress.AddressLine1), JsText(invoice.ShipAddress.AddressLine2), JsText(invoice.ShipAddress.AddressLine3), JsText(invoice.ShipAddress.City), JsText(invoice.ShipAddress.State), JsText(invoice.ShipAddress.PostalCode), JsText(invoice.ShipAddress.Country));
				javaScript.Append("tmpLineItems = new Array()\n");
				System.Collections.Generic.IEnumerator<InvoiceLineItem> ie3;
				ie3 = invoice.LineItems.GetEnumerator();
				// The line index restarts for each invoice because each invoice gets a fresh
				// tmpLineItems array.
				int nLineIdx = 0;
				while(ie3.MoveNext()) 
				{
					InvoiceLineItem lineItem = ie3.Current;
					// Quantity is written unquoted with two decimals (3 becomes 3.00), so the
					// script receives a number. Rate and Amount are quoted currency strings in the
					// current culture. RefName and Description go through Utility.StringToHTML and
					// then JsString, while the ids go through JsString alone.
					javaScript.AppendFormat("tmpLineItems[{0:D}] = new QBInvoiceLineItem(\"{1}\", \"{2}\", \"{3}\", \"{4}\", {5:F2}, \"{6:C}\", \"{7:C}\", \"{8}\")\n", nLineIdx++, JsString(lineItem.LineId), JsString(Utility.StringToHTML(lineItem.RefName)), JsString(lineItem.RefId), JsString(Utility.StringToHTML(lineItem.Description)), lineItem.Quantity, lineItem.Rate, lineItem.Amount, JsText(lineItem.Taxable));
				}//while
				// accountingPeriod chooses the target array. For example, "YTD" with nJSIdx 4
				// writes ARTableDataYTD[4] = new ARTransaction(bmINVOICE, ...), while "" writes
				// into ARTableData. TaxPercent and daysOver are unquoted numbers. The dates use
				// ToShortDateString, so their format follows the current culture.
				javaScript.AppendFormat("ARTableData{0}[{1:D}] = new ARTransaction(bmINVOICE, \"{2}\", \"Invoice\", \"{3}\", \"{4}\", \"{5}\", \"{6:C}\", \"{7}\", {8:F2}, \"{9:C}\", \"{10:C}\", \"{11:C}\", \"{12:C}\", \"{13}\", {14:D}, \"{15}\", tmpBillAddr, tmpShipAddr, tmpLineItems)\n", accountingPeriod, nJSIdx++, JsString(invoice.Id), JsText(invoice.RefNumber), invoice.Date.ToShortDateString(), JsText(invoice.Job), invoice.Subtotal, JsText(invoice.SalesTaxRefName), invoice.TaxPercent, invoice.Tax1Amount, invoice.Tax2Amount, invoice.TotalAmount, invoice.BalanceRemaining, invoice.DueDate.ToShortDateString(), daysOver, JsText(invoice.Terms));
			}//foreach
			return nJSIdx;
		}

		/// <summary>
		/// Writes the assignments for the payments. Payments have no addresses. Their applied-to
		/// transactions go into tmpPaymentLineItems, which is created fresh for each payment.
		/// </summary>
		private static int BuildPaymentJavaScript(System.Collections.ObjectModel.Collection<PaymentTransaction> payments, StringBuilder javaScript, int nJSIdx, string accountingPeriod)
		{
			foreach(PaymentTransaction payment in payments)
			{
				javaScript.Append("tmpPaymentLineItems = new Array()\n");
				System.Collections.Generic.IEnumerator<AppliedToTransaction> ie3;
				int nLineIdx = 0;
				ie3 = payment.AppliedToTransactions.GetEnumerator();
				while(ie3.MoveNext()) 
				{
					AppliedToTransaction appliedTo = ie3.Current;
					// The arguments are id, type, date, reference, remaining balance and applied
					// amount. The last two are currency strings in the order QBPaymentLineItem
					// expects.
					javaScript.AppendFormat("tmpPaymentLineItems[{0:D}] = new QBPaymentLineItem(\"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5:C}\", \"{6:C}\")\n", nLineIdx++, JsString(appliedTo.Id), JsText(appliedTo.TransactionType), appliedTo.Date.ToShortDateString(), JsText(appliedTo.RefNumber), appliedTo.BalanceRemaining, appliedTo.AppliedAmount);
				}
				// An empty RefNumber becomes a literal &nbsp; without escaping, so the table shows
				// a blank cell. The Terms slot receives PaymentMethod, which ShowPaymentDetail
				// shows under Method.
				javaScript.AppendFormat("ARTableData{0}[{1:D}] = new ARTransaction(bmPAYMENT, \"{2}\", \"Payment\", \"{3}\", \"{4}\", \"{5}\", null, null, null, null, null, \"{6:C}\", null, null, null, \"{7}\", null, null, tmpPaymentLineItems)\n", accountingPeriod, nJSIdx++, JsString(payment.Id), ((payment.RefNumber.Length > 0) ? JsText(payment.RefNumber) : "&nbsp;"), payment.Date.ToShortDateString(), JsText(payment.Job), payment.TotalAmount, JsText(payment.PaymentMethod));
			}
			return nJSIdx;
		}
		
		/// <summary>
		/// Writes the assignments for the sales, with the same structure as the invoice builder.
		/// Line items come from SalesLineItems and are built with QBInvoiceLineItem.
		/// </summary>
		private static int BuildSaleJavaScript(System.Collections.ObjectModel.Collection<SalesTransaction> sales, StringBuilder javaScript, int nJSIdx, string AccountingPeriod)
		{
			foreach(SalesTransaction sale in sales)
			{
				javaScript.AppendFormat("tmpBillAddr = new QBAddress(\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\")\n", JsText(sale.BillAddress.AddressLine1), JsText(sale.BillAddress.AddressLine2), JsText(sale.BillAddress.AddressLine3), JsText(sale.BillAddress.City), JsText(sale.BillAddress.State), JsText(sale.BillAddress.PostalCode), JsText(sale.BillAddress.Country));
				javaScript.AppendFormat("tmpShipAddr = new QBAddress(\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\")\n", JsText(sale.ShipAddress.AddressLine1), JsText(sale.ShipAddress.AddressLine2), JsText(sale.ShipAddress.AddressLine3), JsText(sale.ShipAddress.City), JsText(sale.ShipAddress.State), JsText(sale.ShipAddress.PostalCode), JsText(sale.ShipAddress.Country));
				javaScript.Append("tmpLineItems = new Array()\n");
				System.Collections.Generic.IEnumerator<InvoiceLineItem> ie3;
				ie3 = sale.SalesLineItems.GetEnumerator();
				int nLineIdx = 0;
				while(ie3.MoveNext()) 
				{
					InvoiceLineItem lineItem = ie3.Current;
					// Here Description goes through JsText, whereas the invoice builder uses
					// Utility.StringToHTML followed by JsString.
					javaScript.AppendFormat("tmpLineItems[{0:D}] = new QBInvoiceLineItem(\"{1}\", \"{2}\", \"{3}\", \"{4}\", {5:F2}, \"{6:C}\", \"{7:C}\", \"{8}\")\n", nLineIdx++, JsString(lineItem.LineId), JsString(Utility.StringToHTML(lineItem.RefName)), JsString(lineItem.RefId), JsText(lineItem.Description), lineItem.Quantity, lineItem.Rate, lineItem.Amount, JsText(lineItem.Taxable));
				}//while
				// The balance slot gets an unquoted 0 ({12:D}), so sales show a balance of 0. Due
				// date, days over and terms are null.
				javaScript.AppendFormat("ARTableData{0}[{1:D}] = new ARTransaction(bmSALE, \"{2}\", \"Sale\", \"{3}\", \"{4}\", \"{5}\", \"{6:C}\", \"{7}\", {8:F2}, \"{9:C}\", \"{10:C}\", \"{11:C}\", {12:D}, null, null, null, tmpBillAddr, tmpShipAddr, tmpLineItems)\n", AccountingPeriod, nJSIdx++, JsString(sale.Id), JsText(sale.RefNumber), sale.Date.ToShortDateString(), JsText(sale.Job), sale.Subtotal, JsText(sale.SalesTaxRefName), sale.TaxPercent, sale.TaxAmount, sale.Tax2Amount, sale.TotalAmount, 0);
			}//foreach
			return nJSIdx;
		}

		/// <summary>
		/// Writes the assignments for the estimates. Only a bill address is emitted, and
		/// tmpShipAddr is not touched, so the ARTransaction gets null in its ship slot.
		/// </summary>
		private static int BuildEstimateJavaScript(System.Collections.ObjectModel.Collection<EstimateTransaction> estimates, StringBuilder javaScript, int nJSIdx, string accountingPeriod)
		{
			foreach(EstimateTransaction estimate in estimates)
			{
				javaScript.AppendFormat("tmpBillAddr = new QBAddress(\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\")\n", JsText(estimate.BillAddress.AddressLine1), JsText(estimate.BillAddress.AddressLine2), JsText(estimate.BillAddress.AddressLine3), JsText(estimate.BillAddress.City), JsText(estimate.BillAddress.State), JsText(estimate.BillAddress.PostalCode), JsText(estimate.BillAddress.Country));
				javaScript.Append("tmpLineItems = new Array()\n");
				System.Collections.Generic.IEnumerator<InvoiceLineItem> ie3;
				ie3 = estimate.LineItems.GetEnumerator();
				int nLineIdx = 0;
				while(ie3.MoveNext()) 
				{
					InvoiceLineItem lineItem = ie3.Current;
					// Markup defaults to "0.00", and the default is kept for any value of zero or
					// below. For a positive value: a percent markup of 12.5 gives "12.50 %", and
					// any other markup type gives a currency string such as $12.50 under a US
					// culture.
					string sMarkUp = "0.00";
					if(lineItem.Markup > 0)
					{
						if(lineItem.MarkupType == MarkupType.Percent)
						{
							sMarkUp = string.Format("{0:F2} %", lineItem.Markup);
						}
						else
						{
							sMarkUp = string.Format("{0:C}", lineItem.Markup);
						}
					}
					
					// The markup is inserted as the preformatted sMarkUp string ({7} has no
					// format), and rate and amount stay currency-formatted.
					javaScript.AppendFormat("tmpLineItems[{0:D}] = new QBEstimateLineItem(\"{1}\", \"{2}\", \"{3}\", \"{4}\", {5:F2}, \"{6:C}\", \"{7}\", \"{8:C}\", \"{9}\")\n", nLineIdx++, JsString(lineItem.LineId), JsString(Utility.StringToHTML(lineItem.RefName)), JsString(lineItem.RefId), JsString(Utility.StringToHTML(lineItem.Description)), lineItem.Quantity, lineItem.Rate, sMarkUp, lineItem.Amount, JsText(lineItem.Taxable));
				}//while
				// After the total there are four nulls (balance, due date, days over, terms), then
				// tmpBillAddr, null for the ship address, and the line items.
				javaScript.AppendFormat("ARTableData{0}[{1:D}] = new ARTransaction(bmESTIMATE, \"{2}\", \"Estimate\", \"{3}\", \"{4}\", \"{5}\", \"{6:C}\", \"{7}\", {8:F2}, \"{9:C}\", \"{10:C}\", \"{11:C}\", null, null, null, null, tmpBillAddr, null, tmpLineItems)\n", accountingPeriod, nJSIdx++, JsString(estimate.Id), JsText(estimate.RefNumber), estimate.Date.ToShortDateString(), JsText(estimate.Job), estimate.Subtotal, JsText(estimate.SalesTaxRefName), estimate.TaxPercent, estimate.TaxAmount, estimate.Tax2Amount, estimate.TotalAmount);
			}//foreach
			return nJSIdx;
		}

		/// <summary>
		/// Generates InitializeAPData, with the same three-period structure as the receivable
		/// builder. Purchase orders are written before bills within each period, and nJSIdx is
		/// shared between the two so their slots are contiguous.
		/// </summary>
		internal static string GetJsInitializeAPData(VendorInfo contact)
		{
			StringBuilder javaScript = new StringBuilder();
			int nJSIdx = 0;

			javaScript.Append("function InitializeAPData()\n");
			javaScript.Append("{\n");
			javaScript.Append("\tvar tmpVendorAddr\n");
			javaScript.Append("\tvar tmpShipAddr\n");
			javaScript.Append("\tvar tmpLineItems\n");
			javaScript.Append("\tvar tmpBillLineItems\n");
			javaScript.Append("\tvar tmpExpenseLineItems\n");
			javaScript.Append("\t//Populate All Array\n");
			nJSIdx = BuildAPPurchaseOrderJavaScript(contact.PurchaseOrdersAll, javaScript, nJSIdx, "");
			nJSIdx = BuildAPBillJavaScript(contact.BillsAll, javaScript, nJSIdx, "");

			javaScript.Append("\t//Populate YTD Array\n");
			// The reset is needed because YTD writes to the separate APTableDataYTD array starting
			// at slot 0, and MTD does the same below.
			nJSIdx =0;
			nJSIdx = BuildAPPurchaseOrderJavaScript(contact.PurchaseOrdersYTD, javaScript, nJSIdx, "YTD");
			nJSIdx = BuildAPBillJavaScript(contact.BillsYTD, javaScript, nJSIdx, "YTD");

			javaScript.Append("\t//Populate MTD Array\n");
			nJSIdx = 0;
			nJSIdx = BuildAPPurchaseOrderJavaScript(contact.PurchaseOrdersMTD, javaScript, nJSIdx, "MTD");
			nJSIdx = BuildAPBillJavaScript(contact.BillsMTD, javaScript, nJSIdx, "MTD");
			javaScript.Append("}\n");
			// The finished script is also passed to Utility.DumpXML with a fixed file name before
			// it is returned.
			Utility.DumpXML(javaScript.ToString(), "GetJsInitializeAPData.js", false);

			return javaScript.ToString();		
		}

		/// <summary>
		/// Writes the assignments for the bills using an explicit enumerator. nBillCtr counts the
		/// expense lines within one bill, not the bills themselves. Bill slots advance through
		/// nJSIdx.
		/// </summary>
		private static int BuildAPBillJavaScript(System.Collections.ObjectModel.Collection<BillTransaction> bills, StringBuilder javaScript, int nJSIdx, string accountingPeriod)
		{
			System.Collections.Generic.IEnumerator<BillTransaction> ieBill;
			ieBill = bills.GetEnumerator();
			int nBillCtr = 0;
			while(ieBill.MoveNext()) 
			{
				BillTransaction bill = ieBill.Current;
				int daysOver = 0;
				// Days overdue are computed only for unpaid bills, using the same
				// truncate-and-clamp rule as invoices.
				if(bill.IsPaid == false)
				{
					TimeSpan ts = DateTime.Now.Subtract(bill.DueDate);
					daysOver = (ts.Days > 0 ? ts.Days : 0);
				}
				//Write Expense Line Items Array
				javaScript.Append("tmpExpenseLineItems = new Array()\n");
				// The reset is needed because each bill writes a fresh tmpExpenseLineItems array
				// starting at index 0.
				nBillCtr = 0;
				System.Collections.Generic.IEnumerator<ExpenseLineItem> ieET;
				ieET = bill.ExpenseLineItems.GetEnumerator();
				while(ieET.MoveNext()) 
				{
					ExpenseLineItem itemET = ieET.Current;
					// Amount is a currency string. The account, memo, customer, class and billable
					// values all pass through JsText.
					javaScript.AppendFormat("tmpExpenseLineItems[{0:D}] = new QBExpenseLineItem(\"{1}\", \"{2}\", \"{3:C}\", \"{4}\", \"{5}\", \"{6}\", \"{7}\")\n", nBillCtr++, JsString(itemET.LineId), JsText(itemET.AccountRefName), itemET.Amount, JsText(itemET.Memo), JsText(itemET.CustomerRefName), JsText(itemET.ClassRefName), JsText(itemET.Billable));
				}
				javaScript.Append("tmpBillLineItems = new Array()\n");
				// The transaction gets the empty tmpBillLineItems array and null addresses. Its
				// amount is AmountDue, and an empty reference becomes &nbsp;. The leading tab in
				// the format string only indents the generated line.
				javaScript.AppendFormat("	APTableData{0}[{1:D}] = new APTransaction(bmBILL, \"Bill\", \"{2}\", \"{3}\", \"{4:C}\", \"{5}\", {6:D}, \"{7}\", null, null, tmpBillLineItems)\n", accountingPeriod, nJSIdx++, ((bill.RefNumber.Length > 0) ? JsText(bill.RefNumber) : "&nbsp;"), bill.Date.ToShortDateString(), bill.AmountDue, bill.DueDate.ToShortDateString(), daysOver, JsText(bill.Terms));
			}
			return nJSIdx;
		}

		/// <summary>
		/// Writes the assignments for the purchase orders. Each one gets a vendor address, a ship
		/// address and QBInvoiceLineItem rows. Here RefName goes through JsText, not
		/// Utility.StringToHTML.
		/// </summary>
		private static int BuildAPPurchaseOrderJavaScript(System.Collections.ObjectModel.Collection<PurchaseOrderTransaction> purchaseOrders, StringBuilder javaScript, int nJSIdx, string accountingPeriod)
		{
			foreach(PurchaseOrderTransaction purchaseOrder in purchaseOrders)
			{
				javaScript.AppendFormat("tmpVendorAddr = new QBAddress(\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\")\n", JsText(purchaseOrder.VendorAddress.AddressLine1), JsText(purchaseOrder.VendorAddress.AddressLine2), JsText(purchaseOrder.VendorAddress.AddressLine3), JsText(purchaseOrder.VendorAddress.City), JsText(purchaseOrder.VendorAddress.State), JsText(purchaseOrder.VendorAddress.PostalCode), JsText(purchaseOrder.VendorAddress.Country));
				javaScript.AppendFormat("tmpShipAddr = new QBAddress(\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\")\n", JsText(purchaseOrder.ShipAddress.AddressLine1), JsText(purchaseOrder.ShipAddress.AddressLine2), JsText(purchaseOrder.ShipAddress.AddressLine3), JsText(purchaseOrder.ShipAddress.City), JsText(purchaseOrder.ShipAddress.State), JsText(purchaseOrder.ShipAddress.PostalCode), JsText(purchaseOrder.ShipAddress.Country));
				javaScript.Append("tmpLineItems = new Array()\n");
				System.Collections.Generic.IEnumerator<InvoiceLineItem> ie3;
				ie3 = purchaseOrder.LineItems.GetEnumerator();
				int nLineIdx = 0;
				while(ie3.MoveNext()) 
				{
					InvoiceLineItem lineItem = ie3.Current;
					javaScript.AppendFormat("tmpLineItems[{0:D}] = new QBInvoiceLineItem(\"{1}\", \"{2}\", \"{3}\", \"{4}\", {5:F2}, \"{6:C}\", \"{7:C}\", \"{8}\")\n", nLineIdx++, JsString(lineItem.LineId), JsText(lineItem.RefName), JsString(lineItem.RefId), JsString(Utility.StringToHTML(lineItem.Description)), lineItem.Quantity, lineItem.Rate, lineItem.Amount, JsText(lineItem.Taxable));
				}//while
				// daysOver is always written as 0 for purchase orders, and the amount is
				// TotalAmount.
				javaScript.AppendFormat("	APTableData{0}[{1:D}] = new APTransaction(bmPURCHASE_ORDER, \"Purchase Order\", \"{2}\", \"{3}\", \"{4:C}\", \"{5}\", {6:D}, \"{7}\", tmpVendorAddr, tmpShipAddr, tmpLineItems)\n", accountingPeriod, nJSIdx++, ((purchaseOrder.RefNumber.Length > 0) ? JsText(purchaseOrder.RefNumber) : "&nbsp;"), purchaseOrder.Date.ToShortDateString(), purchaseOrder.TotalAmount, purchaseOrder.DueDate.ToShortDateString(), 0, JsText(purchaseOrder.Terms));
			}
			return nJSIdx;
		}

		/// <summary>
		/// Escapes a value for display text inside a quoted script literal: it is HTML-encoded
		/// first, then JS-escaped. For example, Smith &amp; "Sons" becomes Smith &amp;amp;
		/// &amp;quot;Sons&amp;quot;, which contains no quote characters left for JsString to
		/// escape. Null passes straight to JsString, which returns an empty string.
		/// </summary>
		private static string JsText(object value)
		{
			return JsString(value == null ? null : System.Net.WebUtility.HtmlEncode(value.ToString()));
		}

		/// <summary>
		/// Escapes any value for use inside a single- or double-quoted JavaScript string literal.
		/// Null gives an empty string, so a "{0}" slot becomes "" in the script rather than null.
		/// For example, C:\a"b becomes C:\\a\"b.
		/// </summary>
		private static string JsString(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			string text = value.ToString();
			// Escaping only ever adds characters, so the input length is a lower bound for the
			// builder's capacity.
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				switch (c)
				{
					// The backslash is doubled so the script reads it as a literal character
					// rather than the start of an escape sequence.
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					// Single quotes are escaped as well as double quotes, so the result also fits
					// inside a single-quoted literal.
					case '\'': sb.Append("\\'"); break;
					// A raw newline or carriage return would end the JS string literal, so both
					// are written as escape sequences.
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '<': sb.Append("\\u003c"); break;
					case '>': sb.Append("\\u003e"); break;
					// U+2028 and U+2029 count as line terminators in older JavaScript engines, so
					// they are escaped like the newline characters.
					case '\u2028': sb.Append("\\u2028"); break;
					case '\u2029': sb.Append("\\u2029"); break;
					// All other characters, including tabs and non-ASCII text, are copied
					// unchanged.
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		
	}
}
