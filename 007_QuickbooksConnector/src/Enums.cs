using System;
using System.Xml;

namespace QuickbooksConnector
{
  internal enum LinkTabRecordType
  {
    Unknown,
    Customer,
    Vendor
  }

  public enum SyncStatusCode
  {
    ITEM_ADDED = 1,
    ITEM_DELETED = 2,
    ITEM_UPDATED = 3,
    EXCEPTION = 24
  }

  public enum MarkupType
  {
    FlatAmount,
    Percent
  }

  internal enum eFilters
  {
    CONTACT,
    COMPANY,
    PHONE
  }

  enum eQueryType { AllRecords, ModifiedCustomers, ModifiedVendors, AddCustomer, AddVendor, UpdateCustomer, UpdateVendor, DeleteCustomer, DeleteVendor };

  public enum eLogonResult { success, invalidCredentials, schemaMismatch, dbLocked, otherError, syncNotEnabled }

  /// <summary>
  /// This will keep track of all the various response types available.
  /// </summary>
  public enum ResponseType
  {
    CustomerQueryRs = 0,
    CustomerAddRs,
    CustomerModRs,
    VendorQueryRs,
    VendorAddRs,
    VendorModRs,
    InvoiceQueryRs,
    InvoiceAddRs,
    ReceivePaymentQueryRs,
    EstimateQueryRs,
    EstimateAddRs,
    SalesReceiptQueryRs,
    PurchaseOrderQueryRs,
    BillQueryRs,
    ItemQueryRs,
    TermsQueryRs,
    TxnDelRs
  }

  public enum GridInvoiceColumnIndexes
  {
    Item = 0,
    Quantity,
    Description,
    Rate,
    Amount,
    Tax
  }


  public enum GridEstimateColumnIndexes
  {
    Item = 0,
    Quantity,
    Description,
    Rate,
    MarkupAmt,
    MarkupType,
    Amount,
    Tax
  }

  public interface IXmlSerializedClass
  {
    //this will write this instance to xml
    void Serialize(XmlWriter writer);

    //this will create this instance from xml
    void Deserialize(XmlReader reader);

    void SetDefaultValues();

    //distinguishes an item from a sales tax item
    string Type { get; set; }
  }

  public interface IXmlSerializedBaseClass
  {
    //this will create this instance from xml
    void DeserializeElement(XmlReader reader);

    void SetDefaultValues();
  }

  // HEADS UP!! if you need to set some common attribute or method, it will very likely
  //need to be in this class so all instances have a common method/access to this		
	public interface IResponse
	{
		//this will create this instance from xml
		void Deserialize(XmlReader reader);
	}
}
