/*
 * Builds the HTML pages for a record's link tab when that record is tied to a QuickBooks customer
 * or vendor, and runs the estimate and invoice dialogs those pages ask for. GetPage takes the
 * method name after "actlink:" in the URL and any posted form fields. It reuses or reloads the
 * cached contact, and it may show a dialog that sends add or delete requests through the session.
 * When such a request succeeds, it reloads the contact and switches to the receivables view.
 * GetHtml then joins a header, which defines the page scripts, with a body, which holds the forms
 * and calls those scripts. The contact and customer caches are static, so every instance shares
 * them from one call to the next.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;

using Act.Framework;
using Act.UI;

using QuickbooksConnector;
using QuickbooksConnector.Requests;

namespace QuickbooksConnector
{
	/// <summary>
	/// Each instance holds one record type, one QuickBooks list id and one session. The cached
	/// contact lives in static fields, so it outlives the instance and is shared with all others.
	/// </summary>
	internal class LinkTab
	{
		// Constant strings for linking between html pages
		//
		internal const string Method_Home							= "Home";
		internal const string Method_CustomerSummary				= "CustomerSummary";
		internal const string Method_VendorSummary					= "VendorSummary";
		internal const string Method_AccountsReceivable				= "AccountsReceivable";
		internal const string Method_AccountsPayable				= "AccountsPayable";
		internal const string Method_AccountsReceivableDetail		= "AccountsReceivableDetail";
		internal const string Method_AccountsPayableDetail			= "AccountsPayableDetail";
		internal const string Method_CreateInvoice					= "CreateInvoice";
		internal const string Method_CreateEstimate					= "CreateEstimate";

		/// <summary>
		/// Opening cell tags for a seven-column summary row. The widths 30+13+2+20+13+2+20 add up
		/// to 100%, and the summary bodies write the same widths inline.
		/// </summary>
		private const string tdColumn1 = "      <td width=\"30%\">";
		private const string tdColumn2 = "      <td width=\"13%\" align=\"right\">";
		private const string tdColumn3 = "      <td width=\"2%\">";
		private const string tdColumn4 = "      <td width=\"20%\">";

		private const string tdColumn5 = "      <td width=\"13%\" align=\"right\">";
		private const string tdColumn6 = "      <td width=\"2%\">";
		private const string tdColumn7 = "      <td width=\"20%\">";

		/// <summary>
		/// The two cells of the Sales/Averages heading row split the width 45% to 55%.
		/// </summary>
		private const string tdSeparator1 = "            <td width=\"45%\">";
		private const string tdSeparator2 = "            <td width=\"55%\">";

		/// <summary>
		/// Stays Unknown unless the constructor receives exactly "Customers" or "Vendors". With
		/// Unknown, GetPage loads no contact and returns an empty string.
		/// </summary>
		private LinkTabRecordType	_recordType = LinkTabRecordType.Unknown;
		private string				_recordId = string.Empty;
		/// <summary>
		/// Shared cache of the last loaded contact. GetPage reuses it while its ListId equals the
		/// requested record id and no refresh was posted. _currentCustomer points to the same
		/// object when that contact is a customer and is null after a vendor load.
		/// </summary>
		private static ContactInfo	_currentContact = null;
		private static CustomerInfo	_currentCustomer = null;

		/// <summary>
		/// Carries the QuickBooks requests, the contact loads and the dialogs. Estimate messages
		/// read their strings from its Strings table.
		/// </summary>
		private Session				_session = null;

		/// <summary>
		/// Reads string resources from this assembly. The invoice paths take their message text and
		/// dialog titles from here.
		/// </summary>
		private System.Resources.ResourceManager _resMgr;

		/// <summary>
		/// The match on recordType is exact and case-sensitive. Any other value, including null,
		/// falls through the switch and leaves the type Unknown. The id is stored without any
		/// check.
		/// </summary>
		public LinkTab(string recordType, string recordId, Session session)
		{
			_resMgr = new System.Resources.ResourceManager("QuickbooksConnector.Properties.Resources", 
				System.Reflection.Assembly.GetExecutingAssembly());
			_session = session;
			switch (recordType)
			{
				case "Customers":
					_recordType = LinkTabRecordType.Customer;
					break;
				case "Vendors":
					_recordType = LinkTabRecordType.Vendor;
					break;
			}
			_recordId = recordId;
		}



		/// <summary>
		/// Works in a fixed order. First it parses the posted fields, then it makes sure a contact
		/// is loaded. Next it runs any create dialog, and last it renders. It returns an empty
		/// string when no contact with loaded details exists, for example when the record type is
		/// Unknown.
		/// </summary>
		public string GetPage(string url, string postData, ref bool deleted)
		{
			// The HTML we are going to return
			//
			string html = string.Empty;

			// The following flags are used to control the behavior of 
			// the active callback method
			//
			bool refreshData = false;
			bool editEstimate = false;
			EstimateTransaction estimate = null;

			// method can later be changed to the receivables view after a dialog succeeds.
			// methodType keeps the value taken from the URL.
			string methodType = GetMethodFromUrl(url);
			string method = methodType;

			ContactInfo contact = null;

			// GET requests carry no form data, so this parsing only happens on a post.
			if (postData != null && postData.Length > 0)
			{
				Dictionary<string, string> postInfo = GetPostVariables(postData);
				if (postInfo.ContainsKey("refresh"))
				{
					// The hidden "refresh" field forces a reload only when its value is exactly
					// "true".
					refreshData = postInfo["refresh"] == "true";
				}
				if (postInfo.ContainsKey("selView"))
				{
					// The select's "-- Refresh Data --" option posts the value "Refresh", so this
					// choice also forces a reload.
					string tempStr = postInfo["selView"];
					// Check for view selection of "Refresh"
					if (tempStr.Contains("Refresh"))
					{
						refreshData = true;
					}
				}

				// The receivables form posts the hidden estimateId field. An empty value means no
				// estimate was picked.
				if (postInfo.ContainsKey("estimateId"))
				{
					string estimateId = postInfo["estimateId"];
					// See if we have a valid estimate value
					if (estimateId.Length > 0)
					{
						// If we have an estimate id and we are dealing with
						// create estimate we want to edit the estimate
						if (method == Method_CreateEstimate)
						{
							// Editing applies only to the create-estimate method. For
							// create-invoice, a matched estimate instead becomes the source for
							// the new invoice.
							editEstimate = true;
						}

						// We also need to retrieve the estimate from 
						// our estimates collection
						foreach (EstimateTransaction est in _currentCustomer.EstimatesAll)
						{
							if (estimateId == est.Id)
							{
								estimate = est;
								break;
							}
						}
					}
				}
			}

			// With an Unknown record type, contact stays null here, and no HTML is produced at the
			// end.
			if (_recordType != LinkTabRecordType.Unknown)
			{
				// See if we need to update the contact info
				if (_currentContact != null && _currentContact.Contact != null
					&& _currentContact.Contact.ListId == _recordId && !refreshData)
				{
					// Reusing the cached object avoids a QuickBooks round trip when the same
					// record is shown again without a refresh request.
					contact = _currentContact;
				}
				else
				{
					// See if we have to create a new object
					//
					if (_recordType == LinkTabRecordType.Customer)
					{
						// The concrete type follows _recordType, and GetHtml's casts depend on
						// that match.
						contact = new CustomerInfo(_session);
					}
					else
					{
						contact = new VendorInfo(_session);
					}
					// Get the data from Quickbooks
					//
					contact.LoadFromQuickbooks(_recordId);
					_currentContact = contact;
					// A vendor load clears the customer cache, so a later estimate lookup does not
					// search an unrelated customer's estimates.
					if (contact is CustomerInfo)
					{
						_currentCustomer = (CustomerInfo)contact;
					}
					else
					{
						_currentCustomer = null;
					}
				}
			}


			// See if we were told to create an invoice or estimate
			//
			if (method == Method_CreateInvoice)
			{
				// An estimate found from the posted id becomes the template for the invoice.
				// Without one, a blank invoice form opens for the current contact.
				if (estimate != null)
				{
					// If we have an estimate we want to actually create
					// an invoice for that specific estimate
					refreshData = ShowInvoiceDialog(estimate);
				}
				else
				{
					// Create invoice for our current contact
					refreshData = ShowInvoiceDialog();
				}
				// refreshData is true only when QuickBooks accepted the new record. In that case
				// the contact is reloaded in place, and the page switches to the receivables view
				// so the new transaction appears.
				if (refreshData)
				{
					// After the form is closed change the view to acconts
					// receivable since this views have been refreshed
					//
					method = Method_AccountsReceivable;
					contact.LoadFromQuickbooks(_recordId);
				}
			}
			else if (method == Method_CreateEstimate)
			{
				// editEstimate is true only on this method when an id was posted. With it set, the
				// dialog may delete and re-add the chosen estimate.
				if (estimate != null)
				{
					// If we have an estimate we want to actually edit that
					// estimate.
					refreshData = ShowEstimateDialog(estimate, editEstimate);
				}
				else
				{
					// Create estimate for our current contact
					refreshData = ShowEstimateDialog();
				}
				// Same reload-and-switch as the invoice branch, so a newly added estimate shows up
				// in the receivables list.
				if (refreshData)
				{
					// After the form is closed change the view to acconts
					// receivable since these views have been refreshed
					//
					method = Method_AccountsReceivable;
					contact.LoadFromQuickbooks(_recordId);
				}
			}

			// The check on contact.Contact skips rendering when the load returned no details for
			// this id.
			if (contact != null && contact.Contact != null)
			{
				html = GetHtml(contact, method);
			}

			// Return our HTML
			//
			return html;
		}

		/// <summary>
		/// Split the posted form data into name/value pairs
		/// </summary>
		/// <param name="postData"></param>
		/// <returns></returns>
		private Dictionary<string, string> GetPostVariables(string postData)
		{
			// Splits on '&' and then on the first '='. Values are not URL-decoded. For
			// "refresh=true&selView=Refresh", the first '&' is at 12, which gives refresh=true.
			// The search from 13 finds none, so the end becomes 28, which gives selView=Refresh,
			// and the loop stops. Pairs without '=' or starting with '=' are skipped. A repeated
			// name makes Dictionary.Add throw. An empty string returns an empty dictionary.
			Dictionary<string, string> retval = new Dictionary<string,string>();

			if (postData.Length > 0)
			{
				int andIndex = -1;
				int startIndex = 0;
				do
				{
					andIndex = postData.IndexOf('&', startIndex);
					// When IndexOf returns -1, the rest of the string is taken as the last pair. A
					// '&' at index 0 also counts as "not found", so that input becomes one pair.
					if (andIndex <= 0)
					{
						andIndex = postData.Length;
					}

					string name_Value_Pair = postData.Substring(startIndex, andIndex - startIndex);

					int equalSign = name_Value_Pair.IndexOf('=');
					if (equalSign > 0)
					{
						string name = name_Value_Pair.Substring(0, equalSign);

						string value = name_Value_Pair.Substring(equalSign + 1);
						retval.Add(name, value);

					}
					// For a trailing '&', as in "a=1&", the next pass reads an empty pair with no
					// '='. It is skipped, and the loop then ends because the end index equals the
					// length.
					startIndex = andIndex+1;/* skip past the '&' */

				}
				while (andIndex > 0 && andIndex < postData.Length);


			}

			return retval;
		}

		/// <summary>
		/// Get the method type call from the URL
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		private string GetMethodFromUrl(string url)
		{
			// With no "actlink:" marker, the home method is returned, and the page renders as a
			// summary.
			string method = Method_Home;

			// Process the url to determine the method type
			//
			if (url.Contains("actlink:") && url.Length > 8)
			{
				// Returns the text after the first "actlink:", so "actlink:CreateInvoice" gives
				// "CreateInvoice". A URL ending in the marker gives an empty string, which matches
				// no method constant.
				method = url.Substring(url.IndexOf("actlink:") + 8);
			}

			return method;
		}

		/// <summary>
		/// Get our HTML for display
		/// </summary>
		/// <param name="contact"></param>
		/// <param name="methodType"></param>
		/// <returns></returns>
		private string GetHtml(ContactInfo contact, string methodType)
		{
			// The HTML is pretty large so we are using a 
			// StringBuilder to accumulate the string
			//
			StringBuilder sb = new StringBuilder("<html>");

			// The casts rely on GetPage having created a CustomerInfo for customers and a
			// VendorInfo for vendors. Receivables and payables each get their own header because
			// those bodies call script functions that only those headers define.
			switch (_recordType)
			{
				case LinkTabRecordType.Customer:
					if (methodType == Method_AccountsReceivable)
					{
						sb.Append(GetAccountsReceivableHeader((CustomerInfo)contact));
						sb.Append(GetAccountsReceivableBody((CustomerInfo)contact));
					}
					else
					{
						sb.Append(GetSummaryHeader());
						sb.Append(GetCustomerSummaryBody((CustomerInfo)contact));
					}
					break;
				case LinkTabRecordType.Vendor:
					if (methodType == Method_AccountsPayable)
					{
						sb.Append(GetAccountsPayableHeader((VendorInfo)contact));
						sb.Append(GetAccountsPayableBody((VendorInfo)contact));
					}
					else
					{
						sb.Append(GetSummaryHeader());
						sb.Append(GetVendorSummaryBody((VendorInfo)contact));
					}
					break;
				default:
					sb.Append(GetSummaryHeader());
					sb.Append(GetInvalidTypeBody());
					break;
			}

			sb.Append("</html>");

			// Return the accumulated string
			//
			return sb.ToString();
		}

		/// <summary>
		/// Get the HTML for our page header
		/// </summary>
		/// <returns></returns>
		private string GetSummaryHeader()
		{
			// Both summary bodies use this shared header. It defines backup, the customerChanged
			// or vendorChanged handler that the select's OnChange calls, and RefreshData, which
			// the refresh image link calls.
			StringBuilder sb = new StringBuilder("<head>\n");
			sb.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">\n");
			sb.Append(JavaScriptBuilder.GetStyleSheetHTML());

			switch (_recordType)
			{
				case LinkTabRecordType.Customer:
					sb.Append("<title>Customer Information</title>\n");
					sb.Append("<script language=\"javascript\">\n");
					sb.Append("function backup(){ history.back() }\n");
					sb.Append(JavaScriptBuilder.GetJsCustomerChanged());
					break;
				case LinkTabRecordType.Vendor:
					sb.Append("<title>Vendor Information</title>\n");
					sb.Append("<script language=\"javascript\">\n");
					sb.Append("function backup(){ history.back() }\n");
					sb.Append(JavaScriptBuilder.GetJsVendorChanged());
					break;
			}
			sb.Append(JavaScriptBuilder.GetJsRefreshData());
			sb.Append("</script>\n");
			sb.Append("</head>\n");
			return sb.ToString();
		}

		/// <summary>
		/// Get the HTML for the Accounts Receivable header
		/// </summary>
		/// <param name="customer"></param>
		/// <returns></returns>
		private string GetAccountsReceivableHeader(CustomerInfo customer)
		{
			// This static session flag is passed only to the invoice, estimate and sales detail
			// script builders.
			bool bCanadian = Session.IsCanadian;
			StringBuilder sb = new StringBuilder("<head>\n");
			sb.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">\n");
			sb.Append(JavaScriptBuilder.GetStyleSheetHTML());
			sb.Append("<title>Customer Information</title>\n");
			sb.Append("<script language=\"javascript\">\n");
			sb.Append("function backup(){ history.back() }\n");
			// The globals come first, then the function definitions, so everything exists before
			// the body's closing script calls InitializeARTable, InitializeARData and
			// DisplayARTable.
			sb.Append(JavaScriptBuilder.GetJsARGlobals());
			sb.Append(JavaScriptBuilder.GetJsCustomerChanged());
			sb.Append(JavaScriptBuilder.GetJsRefreshData());
			sb.Append(JavaScriptBuilder.GetJsQBAddress());
			sb.Append(JavaScriptBuilder.GetJsQBInvoiceLineItem());
			sb.Append(JavaScriptBuilder.GetJsQBPaymentLineItem());
			sb.Append(JavaScriptBuilder.GetJsTransactionPopup());
			sb.Append(JavaScriptBuilder.GetJsShowPaymentDetail());
			sb.Append(JavaScriptBuilder.GetJsShowInvoiceDetail(bCanadian));
			sb.Append(JavaScriptBuilder.GetJsShowEstimateDetail(bCanadian));
			sb.Append(JavaScriptBuilder.GetJsShowSalesDetail(bCanadian));
			sb.Append(JavaScriptBuilder.GetJsARTransaction());
			sb.Append(JavaScriptBuilder.GetJsInitializeARTable());
			// This is the only part of the header built from the customer's own data. The other
			// scripts here do not depend on the customer.
			sb.Append(JavaScriptBuilder.GetJsInitializeARData(customer));
			sb.Append(JavaScriptBuilder.GetJsDisplayARTable());
			sb.Append(JavaScriptBuilder.GetJsClearARTable());
			sb.Append(JavaScriptBuilder.GetJsFilterARTypes());
			sb.Append(JavaScriptBuilder.GetJsEditEstimate());
			sb.Append(JavaScriptBuilder.GetJsCreateInvoice());
			sb.Append("</script>\n");
			sb.Append("</head>\n");
			return sb.ToString();
		}

		/// <summary>
		/// Get the HTML for the Accounts Payable header
		/// </summary>
		/// <param name="vendor"></param>
		/// <returns></returns>
		private string GetAccountsPayableHeader(VendorInfo vendor)
		{
			// The payables counterpart of the receivables header. It defines the AP functions
			// called at the end of GetAccountsPayableBody, and the vendor data enters only through
			// GetJsInitializeAPData.
			StringBuilder sb = new StringBuilder("<head>\n");
			sb.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">\n");
			sb.Append(JavaScriptBuilder.GetStyleSheetHTML());
			sb.Append("<title>Customer Information</title>\n");
			sb.Append("<script language=\"javascript\">\n");
			sb.Append("function backup(){ history.back() }\n");
			sb.Append(JavaScriptBuilder.GetJsAPGlobals());
			sb.Append(JavaScriptBuilder.GetJsVendorChanged());
			sb.Append(JavaScriptBuilder.GetJsRefreshData());
			sb.Append(JavaScriptBuilder.GetJsQBAddress());
			sb.Append(JavaScriptBuilder.GetJsQBInvoiceLineItem());
			sb.Append(JavaScriptBuilder.GetJsQBBillLineItem());
			sb.Append(JavaScriptBuilder.GetJsQBExpenseLineItem());
			sb.Append(JavaScriptBuilder.GetJsAPTransaction());
			sb.Append(JavaScriptBuilder.GetJsInitializeAPTable());
			sb.Append(JavaScriptBuilder.GetJsInitializeAPData(vendor));
			sb.Append(JavaScriptBuilder.GetJsDisplayAPTable());
			sb.Append(JavaScriptBuilder.GetJsClearAPTable());
			sb.Append(JavaScriptBuilder.GetJsFilterAPTypes());
			sb.Append("</script>\n");
			sb.Append("</head>\n");
			return sb.ToString();
		}

		/// <summary>
		/// Get the HTML for the customer summary page body
		/// </summary>
		/// <param name="customer"></param>
		/// <returns></returns>
		private string GetCustomerSummaryBody(CustomerInfo customer)
		{
			// The form name "CustomerSummary" is passed to customerChanged when the view selection
			// changes. The hidden "refresh" input is the field GetPage reads to force a reload.
			StringBuilder sb = new StringBuilder("<body>\n");
			sb.Append("<form name=\"CustomerSummary\">\n");
			sb.Append("<input type=\"hidden\" name=\"refresh\">\n");
			sb.Append("  <table border=\"0\" width=\"100%\" class=\"TableHeader\">\n");
			sb.Append("  <tbody class=\"TableHeader\">\n");
			sb.Append("    <tr>\n");
			sb.Append("      <td width=\"40\">");
			sb.Append(GetQBLogoHtml());
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"250\">\n");
			sb.Append("        <p align=\"left\"><b>Select View:</b>\n");
			sb.Append("          <select size=\"1\" name=\"selView\" OnChange=\"customerChanged(this.form.name)\">\n");
			sb.Append("            <option selected value=\"CustomerSummary\">Customer Summary\n");
			sb.Append("            <option value=\"AccountsReceivable\">Accounts Receivable\n");
			// Users whose role is Browse or Restricted do not get the create-estimate and
			// create-invoice choices. All other roles see them.
			if (ActApplication.Instance.ActFramework.CurrentUser.Role != ActApplication.Instance.ActFramework.Roles.Role_Browse
				&& ActApplication.Instance.ActFramework.CurrentUser.Role != ActApplication.Instance.ActFramework.Roles.Role_Restricted)
			{
				sb.Append("            <option value=\"CreateEstimate\">Create Estimate\n");
				sb.Append("            <option value=\"CreateInvoice\">Create Invoice\n");
			}
			sb.Append("            <option value=\"Refresh\">-- Refresh Data --\n");
            sb.Append("          </select>\n");
            sb.Append("        </p>\n");
            sb.Append("      </td>\n");
            sb.Append("      <td width=\"24\" align=\"left\">\n");
            sb.Append(GetRefreshImageHtml());
            sb.Append("      </td>\n");
            sb.Append("      <td>Refresh</td>\n");
            sb.Append("    </tr>\n");
            sb.Append("  </tbody>\n");
            sb.Append("  </table>\n");
            sb.Append("  <hr>\n");
			sb.Append(GetContactTableHtml(customer.Contact));
			sb.Append("  <hr>\n");
			sb.Append("  <table border=\"0\" width=\"100%\">\n");
			sb.Append("    <tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Balance Due:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			// The "C" format uses the current culture's currency style. In en-US, 1234.5 prints as
			// "$1,234.50".
			sb.Append(customer.Contact.Balance.ToString("C"));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("<b>Last Purchase:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.LastPurchaseAmt.ToString("C"));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append(Utility.DateToHTML(customer.LastPurchaseDate));
			sb.Append("</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Amount Past Due:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.Contact.PastDue.ToString("C"));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("<b>Last Payment:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.Contact.LastPaymentAmount.ToString("C"));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append(Utility.DateToHTML(customer.Contact.LastPaymentDate));
			sb.Append("</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Credit Limit:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.Contact.CreditLimit.ToString("C"));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("<b>First Purchase:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.FirstPurchaseAmount.ToString("C"));
            sb.Append("      <td width=\"2%\">");
            sb.Append("&nbsp;</td>\n");
            sb.Append("      <td width=\"20%\">");
			sb.Append(Utility.DateToHTML(customer.FirstPurchaseDate));
			sb.Append("</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Terms:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			// Terms is free text from QuickBooks, so it is HTML-encoded. The amounts and dates are
			// formatted values and are appended as they are.
			sb.Append(EncodeHtml(customer.Contact.Terms));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			// A nested table spans all seven columns to draw the Sales/Averages heading band
			// between the account rows and the purchase statistics.
			sb.Append("      <td width=\"100%\" colspan=\"7\">\n");
			sb.Append("        <table border=\"0\" width=\"100%\" class=\"SummarySeparator\">\n");
			sb.Append("          <tr class=\"SummarySeparator\">\n");
			sb.Append(tdSeparator1);
			sb.Append("<b>Sales:</b></td>\n");
			sb.Append(tdSeparator2);
			sb.Append("<b>Averages:</b></td>\n");
			sb.Append("          </tr>\n");
			sb.Append("        </table>\n");
			sb.Append("      </td>\n");
			sb.Append("    </tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Current Month:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.TotalPurchasesMTD.ToString("C"));
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("<b>Purchases:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.AvgPurchaseAmount.ToString("C"));
			sb.Append("      </td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Current Fiscal Year to Date:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.TotalPurchasesYTD.ToString("C"));
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("<b>Days Between Purchases:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			// Day counts use the default ToString with no currency or number format.
			sb.Append(customer.DaysBetweenPurchase.ToString());
			sb.Append("      </td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Since Customer Creation</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.TotalPurchasesAll.ToString("C"));
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("<b>Days to Receive Payment:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(customer.DaysToRcvPmt.ToString());
			sb.Append("      </td>\n");
			sb.Append("    </tr>\n");
			sb.Append("  </table>\n");
			sb.Append("</form>\n");
			sb.Append("</body>\n");

			return sb.ToString();
		}

		/// <summary>
		/// Get the HTML for the customer Accounts Receivable page body
		/// </summary>
		/// <param name="contact"></param>
		/// <returns></returns>
		private string GetAccountsReceivableBody(CustomerInfo contact)
		{
			// Like the summary form, this form posts "refresh". It also posts the hidden
			// "estimateId" field, which GetPage uses to find the estimate chosen for editing or
			// invoicing.
			StringBuilder sb = new StringBuilder("<body>\n");
			sb.Append("<form name=\"AccountsReceivable\">\n");
			sb.Append("<input type=\"hidden\" name=\"refresh\">\n");
            sb.Append("<input type=\"hidden\" name=\"estimateId\">\n");
            sb.Append("  <table border=\"0\" width=\"100%\" class=\"TableHeader\"> <!-- outside Nav band -->\n");
			sb.Append("  <tbody class=\"TableHeader\">\n");
			sb.Append("    <tr>\n");
			sb.Append("      <td width=\"40\">");
			sb.Append(GetQBLogoHtml());
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"250\">\n");
			sb.Append("        <p align=\"left\"><b>Select View:</b>\n");
			sb.Append("          <select size=\"1\" name=\"selView\" OnChange=\"customerChanged(this.form.name)\">\n");
			sb.Append("            <option value=\"CustomerSummary\">Customer Summary\n");
			sb.Append("            <option selected value=\"AccountsReceivable\">Accounts Receivable\n");
			// Uses the same role rule as the customer summary, so both customer views offer the
			// same create choices.
			if (ActApplication.Instance.ActFramework.CurrentUser.Role != ActApplication.Instance.ActFramework.Roles.Role_Browse
				&& ActApplication.Instance.ActFramework.CurrentUser.Role != ActApplication.Instance.ActFramework.Roles.Role_Restricted)
			{
				sb.Append("            <option value=\"CreateEstimate\">Create Estimate\n");
				sb.Append("            <option value=\"CreateInvoice\">Create Invoice\n");
			}
			sb.Append("            <option value=\"Refresh\">-- Refresh Data --\n");
			sb.Append("          </select>\n");
			sb.Append("        </p>\n");
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"24\" align=\"left\">\n");
			sb.Append(GetRefreshImageHtml());
			sb.Append("      </td>\n");
			sb.Append("      <td>Refresh</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("  </tbody>\n");
			sb.Append("  </table> <!-- outside Nav band -->\n");
			sb.Append("  <table border=\"0\" width=\"100%\" class=\"SummarySeparator\"> <!-- Filter Bar -->\n");
			sb.Append("  <tr class=\"SummarySeparator\">\n");
			sb.Append("      <td width=\"35%\">\n");
			sb.Append("        <p align=\"left\"><b>Date Range:</b>\n");
			// The date range and the type checkboxes all call FilterARTypes in the browser.
			// Filtering happens on the client, with no new request to this class.
			sb.Append("        <select size=\"1\" name=\"selDate\" OnChange=\"FilterARTypes()\">\n");
			sb.Append("        <option value=\"MTD\">Current Month to Date\n");
			sb.Append("        <option value=\"YTD\">Current Fiscal Year to Date\n");
			sb.Append("        <option selected value=\"ALL\">All\n");
			sb.Append("        </select></p></td>\n");
			sb.Append("      <td width=\"10%\" align=\"center\">Show Type</td>\n");
			sb.Append("      <td width=\"10%\"><input type=\"checkbox\" name=\"ckInvoices\" value=\"ON\" OnClick=\"FilterARTypes()\" checked>Invoices</td>\n");
			sb.Append("      <td width=\"10%\"><input type=\"checkbox\" name=\"ckEstimates\" value=\"ON\" OnClick=\"FilterARTypes()\" checked>Estimates</td>\n");
			sb.Append("      <td width=\"10%\"><input type=\"checkbox\" name=\"ckPayments\" value=\"ON\" OnClick=\"FilterARTypes()\" checked>Payments</td>\n");
			sb.Append("      <td width=\"10%\"><input type=\"checkbox\" name=\"ckSales\" value=\"ON\" OnClick=\"FilterARTypes()\" checked>Sales</td>\n");
			sb.Append("      <td width=\"15%\">&nbsp;</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("  </table> <!-- Filter Bar -->\n");
			sb.Append("  <hr>\n");
			sb.Append(GetContactTableHtml(contact.Contact));
			sb.Append("  <hr>\n");
			sb.Append("</form>\n");
			// The table starts empty and is filled by the script that follows. That script must
			// come after the table so the element exists when InitializeARTable runs.
			sb.Append("<table id=\"AccountsReceivableTable\" border=\"1\" width=\"100%\" cellspacing=\"0\" cellpadding=\"2\">\n");
			sb.Append("<tbody>\n");
			sb.Append("</table>\n");
			sb.Append("<script language=\"javascript\">\n");
			sb.Append("  InitializeARTable()\n");
			sb.Append("  InitializeARData()\n");
			sb.Append("  DisplayARTable()\n");
			sb.Append("</script>\n");
			sb.Append("</body>\n");
			return sb.ToString();
		}

		/// <summary>
		/// Get the HTML for the Vendor Summary page body
		/// </summary>
		/// <param name="contact"></param>
		/// <returns></returns>
		private string GetVendorSummaryBody(VendorInfo contact)
		{
			// The vendor view has no create choices. Its select offers only the summary, payables
			// and refresh values.
			StringBuilder sb = new StringBuilder("<body>\n");
			sb.Append("<form name=\"VendorSummary\">\n");
			sb.Append("<input type=\"hidden\" name=\"refresh\">\n");
			sb.Append("  <table border=\"0\" width=\"100%\" class=\"TableHeader\"> <!-- outside Nav band -->\n");
			sb.Append("  <tbody class=\"TableHeader\">\n");
			sb.Append("    <tr>\n");
			sb.Append("      <td width=\"40\">");
			sb.Append(GetQBLogoHtml());
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"250\">\n");
			sb.Append("        <p align=\"left\"><b>Select View:</b>\n");
			sb.Append("          <select size=\"1\" name=\"selView\" OnChange=\"vendorChanged(this.form.name)\">\n");
			sb.Append("            <option selected value=\"VendorSummary\">Vendor Summary\n");
			sb.Append("            <option value=\"AccountsPayable\">Accounts Payable\n");
			sb.Append("\t\t\t<option value=\"Refresh\">-- Refresh Data --\n");
			sb.Append("          </select>\n");
			sb.Append("        </p>\n");
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"24\" align=\"left\">\n");
			sb.Append(GetRefreshImageHtml());
			sb.Append("      </td>\n");
			sb.Append("      <td>Refresh</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("  </tbody>\n");
			sb.Append("  </table> <!-- outside Nav band -->\n");
			sb.Append("  <hr>\n");
			sb.Append(GetContactTableHtml(contact.Contact));
			sb.Append("  <hr>\n");
			sb.Append("  <table border=\"0\" width=\"100%\">\n");
			sb.Append("    <tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Balance Due:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(contact.Contact.Balance.ToString("C"));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("<b>Last Purchase Order:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(contact.LastPurchaseOrderAmount.ToString("C"));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append(Utility.DateToHTML(contact.LastPurchaseOrderDate));
			sb.Append("</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Amount Past Due:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(contact.Contact.PastDue.ToString("C"));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			// The "Last Bill" row shows the contact's LastPaymentAmount and LastPaymentDate
			// fields.
			sb.Append("<b>Last Bill:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(contact.Contact.LastPaymentAmount.ToString("C"));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append(Utility.DateToHTML(contact.Contact.LastPaymentDate));
			sb.Append("</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			sb.Append(tdColumn1);
			sb.Append("<b>Terms:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(EncodeHtml(contact.Contact.Terms));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"2%\">");
			sb.Append("&nbsp;</td>\n");
			sb.Append("      <td width=\"20%\">");
			sb.Append("<b>First Purchase Order:</b></td>\n");
			sb.Append("      <td width=\"13%\" align=\"right\">");
			sb.Append(contact.FirstPurchaseOrderAmount.ToString("C"));
            sb.Append("      <td width=\"2%\">");
            sb.Append("&nbsp;</td>\n");
            sb.Append("      <td width=\"20%\">");
			sb.Append(Utility.DateToHTML(contact.FirstPurchaseOrderDate));
			sb.Append("</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			// A full-width rule ends the summary table across all seven columns.
			sb.Append("      <td width=\"100%\" colspan=\"7\"><hr></td>\n");
			sb.Append("    </tr>\n");
			sb.Append("</table>\n");
			sb.Append("</form>\n");
			sb.Append("</body>\n");

			return sb.ToString();
		}

		/// <summary>
		/// Get the HTML for the vendor Accounts Payable page body
		/// </summary>
		/// <param name="contact"></param>
		/// <returns></returns>
		private string GetAccountsPayableBody(VendorInfo contact)
		{
			// Mirrors the receivables body for vendors. The purchase-order and bill checkboxes
			// call FilterAPTypes, and the empty AccountsPayableTable is filled by the script at
			// the end.
			StringBuilder sb = new StringBuilder("<body>\n");
			sb.Append("<form name=\"AccountsPayable\">\n");
			sb.Append("<input type=\"hidden\" name=\"refresh\">\n");
			sb.Append("  <table border=\"0\" width=\"100%\" class=\"TableHeader\"> <!-- outside Nav band -->\n");
			sb.Append("  <tbody class=\"TableHeader\">\n");
			sb.Append("    <tr>\n");
			sb.Append("      <td width=\"40\">");
			sb.Append(GetQBLogoHtml());
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"250\" align=\"left\">\n");
			sb.Append("        <p align=\"left\"><b>Select View:</b>\n");
			sb.Append("\t\t   <select size=\"1\" name=\"selView\" OnChange=\"vendorChanged(this.form.name)\">\n");
			sb.Append("\t\t     <option value=\"VendorSummary\">Vendor Summary\n");
			sb.Append("\t\t     <option selected value=\"AccountsPayable\">Accounts Payable\n");
			sb.Append("\t\t\t <option value=\"Refresh\">-- Refresh Data --\n");
			sb.Append("          </select>\n");
			sb.Append("        </p>\n");
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"24\" align=\"left\">\n");
			sb.Append(GetRefreshImageHtml());
			sb.Append("      </td>\n");
			sb.Append("      <td>Refresh</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("  </tbody>\n");
			sb.Append("  </table> <!-- outside Nav band -->\n");
			sb.Append("  <table border=\"0\" width=\"100%\" class=\"SummarySeparator\"> <!-- Filter Bar -->\n");
			sb.Append("  <tr class=\"SummarySeparator\">\n");
			sb.Append("      <td width=\"35%\">\n");
			sb.Append("        <p align=\"left\"><b>Date Range:</b>\n");
			sb.Append("        <select size=\"1\" name=\"selDate\" OnChange=\"FilterAPTypes()\">\n");
			sb.Append("        <option value=\"MTD\">Current Month to Date\n");
			sb.Append("        <option value=\"YTD\">Current Fiscal Year to Date\n");
			sb.Append("        <option selected value=\"ALL\">All\n");
			sb.Append("        </select></p></td>\n");
			sb.Append("      <td width=\"10%\" align=\"center\">Show Type</td>\n");
			sb.Append("      <td width=\"15%\"><input type=\"checkbox\" name=\"ckPurchaseOrders\" value=\"ON\" OnClick=\"FilterAPTypes()\" checked>Purchase Orders</td>\n");
			sb.Append("      <td width=\"10%\"><input type=\"checkbox\" name=\"ckBills\" value=\"ON\" OnClick=\"FilterAPTypes()\" checked>Bills</td>\n");
			sb.Append("      <td width=\"20%\">&nbsp;</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("  </table> <!-- Filter Bar -->\n");
			sb.Append("  <hr>\n");
			sb.Append(GetContactTableHtml(contact.Contact));
			sb.Append("  <hr>\n");
			sb.Append("</form>\n");
			sb.Append("<table id=\"AccountsPayableTable\" border=\"1\" width=\"100%\" cellspacing=\"0\" cellpadding=\"2\">\n");
			sb.Append("<tbody>\n");
			sb.Append("</table>\n");
			sb.Append("<script language=\"javascript\">\n");
			sb.Append("  InitializeAPTable()\n");
			sb.Append("  InitializeAPData()\n");
			sb.Append("  DisplayAPTable()\n");
			sb.Append("</script>\n");
			sb.Append("</body>\n");
			return sb.ToString();
		}

		/// <summary>
		/// Get the HTML for the invalid record type page body
		/// </summary>
		/// <returns></returns>
		private string GetInvalidTypeBody()
		{
			// Has no form and no select. It only points the user to the Accounting menu command to
			// link the contact.
			StringBuilder sb = new StringBuilder("<body>\n");
			sb.Append("  <table border=\"0\" width=\"100%\" class=\"TableHeader\"> <!-- outside Nav band -->\n");
			sb.Append("  <tbody class=\"TableHeader\">\n");
			sb.Append("    <tr>\n");
			sb.Append("      <td width=\"5%\">");
			sb.Append(GetQBLogoHtml());
			sb.Append("      </td>\n");
			sb.Append("      <td width=\"35%\">\n");
			sb.Append("        <p align=\"left\"><b>Contact Not Currently Linked</b>\n");
			sb.Append("      <td width=\"60%\">&nbsp;</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("  </tbody>\n");
			sb.Append("  </table> <!-- outside Nav band -->\n");
			sb.Append("  <br><br><br>\n");
			sb.Append("  <p align=\"center\"><b>\n");
			sb.Append("  If you would like to link this contact to a QB contact\n");
			sb.Append("  select 'Create/Edit Contact Link' from the Accounting menu\n");
			sb.Append("  </b>\n");
			sb.Append("</body>\n");
			return sb.ToString();
		}

		/// <summary>
		/// Get the top part of the contact table HTML common to all
		/// </summary>
		/// <param name="contact"></param>
		/// <returns></returns>
		private string GetContactTableHtml(ContactBase contact)
		{
			// Both summary and both detail pages share this contact block. Every text field passes
			// through EncodeHtml before it goes into the markup.
			StringBuilder sb = new StringBuilder("  <table border=\"0\" width=\"100%\" cellpadding=\"1\" cellspacing=\"0\">\n");
			sb.Append("    <tr>\n");
			sb.Append("      <td width=\"10%\"><b>Contact:</b></td>\n");
			sb.Append("      <td width=\"40%\">");
			sb.Append(EncodeHtml(contact.Contact));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"10%\"><b>Phone:</b></td>\n");
			sb.Append("      <td width=\"40%\">");
			sb.Append(EncodeHtml(contact.Phone));
			sb.Append("</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			sb.Append("      <td width=\"10%\"><b>Company:</b></td>\n");
			sb.Append("      <td width=\"40%\">");
			sb.Append(EncodeHtml(contact.CompanyName));
			sb.Append("</td>\n");
			sb.Append("      <td width=\"10%\"><b>Fax:</b></td>\n");
			sb.Append("      <td width=\"40%\">");
			sb.Append(EncodeHtml(contact.Fax));
			sb.Append("</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("    <tr>\n");
			sb.Append("      <td colspan=\"2\">&nbsp;</td>\n");
			sb.Append("      <td width=\"10%\"><b>E-Mail:</b></td>\n");
			sb.Append("      <td width=\"40%\">");
			sb.Append(EncodeHtml(contact.Email));
			sb.Append("</td>\n");
			sb.Append("    </tr>\n");
			sb.Append("  </table>\n");

			return sb.ToString();
		}

		/// <summary>
		/// Convert.ToString turns null into an empty string, so missing fields render as empty
		/// cells. HtmlEncode turns "A&amp;B" into "A&amp;amp;B".
		/// </summary>
		private static string EncodeHtml(object value)
		{
			return System.Net.WebUtility.HtmlEncode(Convert.ToString(value));
		}

		/// <summary>
		/// Get the HTML for the Quickbooks logo image
		/// </summary>
		/// <returns></returns>
		private string GetQBLogoHtml()
		{
			// The image source is a file path built from the application base directory plus
			// "plugins\\", not a web URL.
			StringBuilder sb = new StringBuilder("<img src=\"");
			sb.Append(AppDomain.CurrentDomain.BaseDirectory + "plugins\\button_32x32_green.bmp\" width=\"32\" height=\"32\">");
			return sb.ToString();
		}

		/// <summary>
		/// Get the HTML for the Refresh image
		/// </summary>
		/// <returns></returns>
		private string GetRefreshImageHtml()
		{
			StringBuilder sb = new StringBuilder();
			// The link passes the first form's name to RefreshData. Each page built here has at
			// most one form.
			sb.Append("<a href=\"javascript:RefreshData(document.forms[0].name)\"><img src=\"");
			sb.Append(AppDomain.CurrentDomain.BaseDirectory + "plugins\\refresh.bmp\" width=\"18\" height=\"23\" border=\"0\"></a>");
			return sb.ToString();
		}

		/// <summary>
		/// Opens a blank estimate form for the cached contact, with no edit-in-place.
		/// </summary>
		private bool ShowEstimateDialog()
		{
			return ShowEstimateDialog((EstimateTransaction)null, false);
		}

		/// <summary>
		/// Execute an estimate add transaction through quickbooks
		/// </summary>
		/// <returns></returns>
		private EstimateTransaction AddEstimate(CreateEstimateForm dlg)
		{
			// Sends one EstimateAddRq built from the dialog's Estimate. Status 0 returns the first
			// returned estimate. Status 3250 shows the IDS_NO_EST_FEATURE message, and any other
			// status shows QuickBooks' own message. Both of those return null. Any exception is
			// written to the rotating trace log and also gives null.
			EstimateTransaction estimate = null;
			try
			{
				EstimateAddRq estimateAddRq = new EstimateAddRq();
				// Add the estimate info
				//
				estimateAddRq.Estimate = dlg.Estimate;
				Request requestAddEstimate = new Request(estimateAddRq);

				ResponseHandler response = new ResponseHandler(_session.ProcessRequest(requestAddEstimate.GetXml()));

				System.Xml.XmlReader reader = response.LocateResponse(ResponseType.EstimateAddRs);
				EstimateAddRs estimateAddRs = new EstimateAddRs();
				estimateAddRs.Deserialize(reader);

				switch (estimateAddRs.StatusCode)
				{
					case 0:
						estimate = estimateAddRs.Items[0];
						break;
					case 3250:
						MessageBox.Show(_session.Strings.GetString("IDS_NO_EST_FEATURE"), 
							_session.Strings.GetString("IDS_DIALOG_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					default:
						MessageBox.Show(estimateAddRs.StatusMessage, _session.Strings.GetString("IDS_DIALOG_TITLE"), 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
				}
			}
			catch (Exception ex)
			{
				Act.Framework.BusinessLink.Synchronization.Logging.RotatingTracer.Instance.WriteException(ex);
			}

			return estimate;
		}

		/// <summary>
		/// Passes null so the invoice form opens blank for the cached contact.
		/// </summary>
		private bool ShowInvoiceDialog()
		{
			return ShowInvoiceDialogForInvoice(null);
		}

		/// <summary>
		/// Execute an invoice add transaction through quickbooks
		/// </summary>
		/// <returns></returns>
		private bool AddInvoice(InvoiceTransaction invoiceTransaction)
		{
			// Returns true only when QuickBooks answers the InvoiceAddRq with status 0. If no
			// InvoiceAddRs is found in the response, it returns false without showing a message.
			// Exceptions are logged and also give false.
			bool bRetVal = false;
			try
			{
				InvoiceAddRq invoiceAddRq = new InvoiceAddRq();
				// Add the invoice info
				//
                invoiceAddRq.Invoice = invoiceTransaction;
				Request requestAddInvoice = new Request(invoiceAddRq);

				ResponseHandler response = new ResponseHandler(_session.ProcessRequest(requestAddInvoice.GetXml()));

				System.Xml.XmlReader reader = response.LocateResponse(ResponseType.InvoiceAddRs);
				if (reader != null)
				{
					InvoiceAddRs invoiceAddRs = new InvoiceAddRs();
					invoiceAddRs.Deserialize(reader);
					if (invoiceAddRs.StatusCode == 0)
					{
						bRetVal = true;
					}
					else
					{
						MessageBox.Show(invoiceAddRs.StatusMessage, _resMgr.GetString("IDS_DIALOG_TITLE"), 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			catch (Exception ex)
			{
				Act.Framework.BusinessLink.Synchronization.Logging.RotatingTracer.Instance.WriteException(ex);
			}

			return bRetVal;
		}

		/// <summary>
		/// The reference number is saved before the dialog opens so it can be compared afterwards.
		/// The return value is true only when something was added in QuickBooks, and GetPage uses
		/// it to decide whether to reload and switch views.
		/// </summary>
		private bool ShowEstimateDialog(EstimateTransaction estimate, bool editEstimate)
		{
			bool refreshData = false;
			DialogResult result = DialogResult.None;

			CreateEstimateForm dlg = null;
			string strOldRefNo = string.Empty;
			EstimateTransaction newEstimate = null;

			if (estimate != null)
			{
				strOldRefNo = estimate.RefNumber;
				dlg = new CreateEstimateForm(_session, estimate);
			}
			else
			{
				// The cast assumes the cached contact is a customer. Only customer pages offer the
				// create-estimate choice.
				dlg = new CreateEstimateForm(_session, (CustomerInfo)_currentContact);
			}
            result = dlg.ShowDialog();

			if (result == DialogResult.OK)
			{
				// If the user asked to turn the estimate straight into an invoice, the path below
				// replaces the plain add.
				if (!dlg.CreateInvoice)
				{
					// We only need to create an estimate if we are not
					// immediately converting the estimate to an invoice
					//
					// The flag below indicates that we can safely create an estimate.
					// The estimate can be safely created if this is a new estimate
					// or if we our reference number was changed when the user edited
					// the estimate.
					//
					bool okToCreateEstimate = true;

					// If the user was editing the estimate but did not change the 
					// reference number, then we want to delete the estimate and fall
					// down to where we create a new one.  This was decided since the 
					// estimate is a child of the quickbooks object the line items
					// were giving us a lot of problems.
					//
					if (editEstimate && (estimate.RefNumber == strOldRefNo))
					{
						// First we want to delete the estimate
						//
						okToCreateEstimate = DeleteEstimate(estimate.Id);
					}

					if (okToCreateEstimate)
					{
						// Try to create a new estimate
						//
						newEstimate = AddEstimate(dlg);
						refreshData = newEstimate != null ? true : false;
					}
				}
				else
				{
					// We were asked to create an invoice, so we want to create
					// an estimate here always even if the user is editing.  We
					// do this so the invoice will have an estimate reference
					//
					newEstimate = AddEstimate(dlg);
					if (newEstimate == null)
					{
						// If the estimate add failed, the user can still go on. A Yes answer
						// builds the invoice from the dialog's unsaved Estimate data.
						result = MessageBox.Show("Estimate was not added.  Do you want to add the invoice anyway?",
							"No estimate", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
						if (result == DialogResult.Yes || result == DialogResult.None)
						{
							InvoiceTransaction invoice = new InvoiceTransaction();
							refreshData = ShowInvoiceDialog(dlg.Estimate);
						}
					}
					else
					{
						// After a successful estimate add, the result is true whether or not the
						// invoice is then saved, because the new estimate alone already needs a
						// reload.
						ShowInvoiceDialog(newEstimate);
						refreshData = true;
					}
				}
			}

			// Disposed on every path once the outcome has been read from the form.
			dlg.Dispose();
			return refreshData;
		}

		/// <summary>
		/// Execute an estimate delete transaction through quickbooks
		/// </summary>
		/// <returns></returns>
		private bool DeleteEstimate(string estimateId)
		{
			// Sends a TxnDelRq of type Estimate for the given id. It uses the same status handling
			// as AddEstimate: true only on status 0, the feature message on 3250, QuickBooks'
			// message otherwise, and exceptions are logged.
			bool okToCreateEstimate = false;
			try
			{
				TxnDelRq request = new TxnDelRq();
				// Set the estimate to delete
				//
                request.TxnType = TxnDeleteTypes.Estimate;
                request.TxnId = estimateId;
				
				Request requestAddEstimate = new Request(request);

				ResponseHandler response = new ResponseHandler(_session.ProcessRequest(requestAddEstimate.GetXml()));

				System.Xml.XmlReader reader = response.LocateResponse(ResponseType.TxnDelRs);
				TxnDelRs txnDelRs = new TxnDelRs();
				txnDelRs.Deserialize(reader);

				switch (txnDelRs.StatusCode)
				{
					case 0:
						okToCreateEstimate = true;
						break;
					case 3250:
						MessageBox.Show(_session.Strings.GetString("IDS_NO_EST_FEATURE"), 
							_session.Strings.GetString("IDS_DIALOG_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					default:
						MessageBox.Show(txnDelRs.StatusMessage, _session.Strings.GetString("IDS_DIALOG_TITLE"), 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
				}
			}
			catch (Exception ex)
			{
				Act.Framework.BusinessLink.Synchronization.Logging.RotatingTracer.Instance.WriteException(ex);
			}

			return okToCreateEstimate;
		}

		/// <summary>
		/// Copies the estimate's contact, job, sales tax reference and line items into a new
		/// invoice dated now. Before the dialog opens, it requires every line item's RefId to exist
		/// in the session company's Items.
		/// </summary>
		private bool ShowInvoiceDialog(EstimateTransaction estimate)
		{
			bool refreshData = false;
			bool foundItems = false;

			// Set up our invoice
			//
			InvoiceTransaction invoice = new InvoiceTransaction();
			
			// Here we set the date
			invoice.CreateDate = DateTime.Now;
			invoice.DueDate = DateTime.Now;
			invoice.Date = DateTime.Now;
			invoice.Contact = estimate.Contact;
			invoice.Job = estimate.Job;
			invoice.SalesTaxRefId = estimate.SalesTaxRefId;
			invoice.SalesTaxRefName = estimate.SalesTaxRefName;
			invoice.LineItems = estimate.LineItems;

			// Make sure every line item still refers to an item in quickbooks
			if (estimate.LineItems.Count > 0)
			{
				foreach (InvoiceLineItem lineItem in invoice.LineItems)
				{
					foundItems = false;
					foreach (Item item in _session.Company.Items)
					{
						// Compare refIds to determine if the current line item item is valid
						if (lineItem.RefId == item.RefId)
						{
							foundItems = true;
							break;
						}
					}
					if (!foundItems)
					{
						break;
					}
				}
			}
			else
			{
				// No line items to check
				foundItems = true;
			}

			if (foundItems)
			{
				refreshData = ShowInvoiceDialogForInvoice(invoice);
			}
			else
			{
				MessageBox.Show(_resMgr.GetString("IDS_CANT_EDIT_ESTIMATE"), _resMgr.GetString("IDS_DIALOG_TITLE"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			return refreshData;
		}

		/// <summary>
		/// Shows the invoice dialog for the passed in invoice.  If no invoice 
		/// is passed in then display dialog blank to create new invoice.
		/// </summary>
		/// <param name="invoice">InvoiceTransaction or null</param>
		/// <returns></returns>
		private bool ShowInvoiceDialogForInvoice(InvoiceTransaction invoice)
		{
			// Returns true only if the user pressed OK and AddInvoice got status 0 from
			// QuickBooks. Cancel returns false with nothing sent.
			bool refreshData = false;
			CreateInvoiceForm dlg = null;

			if (invoice == null)
			{
				// With no invoice, the form opens blank for the cached contact. With an invoice,
				// the form uses the cached customer and is filled in from that invoice.
				dlg = new CreateInvoiceForm(_session, (CustomerInfo)_currentContact);
			}
			else
			{
				dlg = new CreateInvoiceForm(_session, _currentCustomer, invoice);
			}
			
			DialogResult dlgRes = dlg.ShowDialog();
			if (dlgRes == DialogResult.OK)
			{
				refreshData = AddInvoice(dlg.Invoice);
			}

			dlg.Dispose();
			return refreshData;
		}
	}

}
