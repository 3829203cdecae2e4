/*
 * Loads a company's item, terms and sales tax lists from Quickbooks in one round trip.
 * LoadFromQuickbooks builds a single request holding four generic queries, sends its XML through
 * the session, and passes the reply to PopulateFromHandler. PopulateFromHandler locates each
 * response by type, deserializes it and stores its items. The collections created by the
 * constructor stay empty until that load runs.
 */
using System.Xml;
using System.Collections.ObjectModel;
using QuickbooksConnector.Requests;

namespace QuickbooksConnector
{
	public class CompanyInfo
	{
		private Session _session;

		private Collection<Item> _items;
		private Collection<ItemSalesTax> _salesTaxItems;
		private Collection<ItemSalesTaxGroup> _salesTaxItemGroups;
		private Collection<Terms> _terms;
		private Collection<TaxCode> _taxCodes;

		public CompanyInfo(Session session)
		{
			_session = session;
			_items = new Collection<Item>();
			_salesTaxItems = new Collection<ItemSalesTax>();
			_salesTaxItemGroups = new Collection<ItemSalesTaxGroup>();
			_terms = new Collection<Terms>();
			_taxCodes = new Collection<TaxCode>();
		}

		public Collection<Item> Items
		{
			get { return _items; }
		}

		public Collection<ItemSalesTax> SalesTaxItems
		{
			get { return _salesTaxItems; }
		}

		public Collection<ItemSalesTaxGroup> SalesTaxItemGroups
		{
			get { return _salesTaxItemGroups; }
		}

		public Collection<Terms> Terms
		{
			get { return _terms; }
		}

		public Collection<TaxCode> TaxCodes
		{
			get { return _taxCodes; }
		}

		/// <summary>
		/// Throws QuickbooksConnectorException from PopulateFromHandler when an expected response
		/// is absent, after the session call has already been made.
		/// </summary>
		public void LoadFromQuickbooks()
		{
			Request request = new Request();

			// Items
			GenericQueryRq itemRequest = new GenericQueryRq(QueryRqType.Item);
			request.AddQuery(itemRequest);

			// Terms
			GenericQueryRq termsRequest = new GenericQueryRq(QueryRqType.Terms);
			request.AddQuery(termsRequest);

			// Sales Tax Items
			GenericQueryRq salesTaxItemRequest = new GenericQueryRq(QueryRqType.Item);
			request.AddQuery(salesTaxItemRequest);
			// Sales Tax Item Groups
			GenericQueryRq salesTaxItemGroupRequest = new GenericQueryRq(QueryRqType.Item);
			request.AddQuery(salesTaxItemGroupRequest);

			// All queries are serialized together so they travel in one ProcessRequest call and
			// come back in one response.
			string xmlRequest = request.GetXml();
			string response = _session.ProcessRequest(xmlRequest);

			ResponseHandler handler = new ResponseHandler(response);
			PopulateFromHandler(handler);
		}

		/// <summary>
		/// Each section replaces the field with the query's own collection rather than filling the
		/// existing one, so a collection obtained earlier through a property keeps its old
		/// contents.
		/// </summary>
		private void PopulateFromHandler(ResponseHandler handler)
		{
			// Items
			ItemQueryRs itemQuery = new ItemQueryRs();
			XmlReader reader = handler.LocateResponse(ResponseType.ItemQueryRs);
			if (reader == null)
				throw new QuickbooksConnectorException("Could not locate items in response");
			itemQuery.Deserialize(reader);
			_items = itemQuery.Items;

			// Terms
			TermsQueryRs termsQuery = new TermsQueryRs();
			reader = handler.LocateResponse(ResponseType.TermsQueryRs);
			if (reader == null)
				throw new QuickbooksConnectorException("Could not locate terms in response");
			termsQuery.Deserialize(reader);
			_terms = termsQuery.Items;

			// Sales Tax Items
			ItemSalesTaxQueryRs salesTaxItemQuery= new ItemSalesTaxQueryRs();
			// Both sales tax sections locate the ItemQueryRs response type, the same type used for
			// the general item list above.
			reader = handler.LocateResponse(ResponseType.ItemQueryRs);
			if (reader == null)
				throw new QuickbooksConnectorException("Could not locate items in response");
			salesTaxItemQuery.Deserialize(reader);
			_salesTaxItems = salesTaxItemQuery.Items;

			// Sales Tax Item Groups
			ItemSalesTaxGroupQueryRs salesTaxItemGroupQuery = new ItemSalesTaxGroupQueryRs();
			reader = handler.LocateResponse(ResponseType.ItemQueryRs);
			if (reader == null)
				throw new QuickbooksConnectorException("Could not locate items in response");
			salesTaxItemGroupQuery.Deserialize(reader);
			_salesTaxItemGroups = salesTaxItemGroupQuery.Items;
		}
	}
}
