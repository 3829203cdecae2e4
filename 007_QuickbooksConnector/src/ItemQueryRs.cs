namespace QuickbooksConnector {
	/// <summary>
	/// Represents data returned by a ItemQueryRequest.
	/// </summary>
	public class ItemQueryRs : Response<Item> {

		protected override string ResponseName {
			get { return "ItemQueryRs"; }
		}

		protected override string ElementName {
			get { return "ItemServiceRet,ItemNonInventoryRet,ItemOtherChargeRet,ItemInventoryRet"; }
		}
	}

	/// <summary>
	/// Represents data returned by a ItemQueryRequest for Sales Tax Items.
	/// </summary>
	public class ItemSalesTaxQueryRs : Response<ItemSalesTax> {

		protected override string ResponseName {
			get { return "ItemQueryRs"; }
		}

		protected override string ElementName {
			get { return "ItemSalesTaxRet"; }
		}
	}

	/// <summary>
	/// Represents data returned by a ItemQueryRequest for Sales Tax Groups.
	/// </summary>
	public class ItemSalesTaxGroupQueryRs : Response<ItemSalesTaxGroup> {

		protected override string ResponseName {
			get { return "ItemQueryRs"; }
		}

		protected override string ElementName {
			get { return "ItemSalesTaxGroupRet"; }
		}
	}
}
