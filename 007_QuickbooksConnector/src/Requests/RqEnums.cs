using System.Xml;

namespace QuickbooksConnector.Requests
{
  public interface IRequest
  {
    void Serialize(XmlWriter writer);
  }

  /// <summary>
  /// meta data values available for use
  /// </summary>
  public enum MetaDataValues
  {
    NoMetaData,
    MetaDataOnly,
    MetaDataAndResponseData
  }

  /// <summary>
  /// Contains values used in aggregates as well as elements that refer to
  /// transaction date ranges
  /// </summary>
  public enum TransactionDateRangeType
  {
    None,
    All,
    Today, ThisWeek,
    ThisWeekToDate, ThisMonth,
    ThisMonthToDate, ThisCalendarQuarter,
    ThisCalendarQuarterToDate, ThisFiscalQuarter,
    ThisFiscalQuarterToDate, ThisCalendarYear,
    ThisCalendarYearToDate, ThisFiscalYear,
    ThisFiscalYearToDate, Yesterday,
    LastWeek, LastWeekToDate,
    LastMonth, LastMonthToDate,
    LastCalendarQuarter, LastCalendarQuarterToDate,
    LastFiscalQuarter, LastFiscalQuarterToDate,
    LastCalendarYear, LastCalendarYearToDate,
    LastFiscalYear, LastFiscalYearToDate,
    NextWeek, NextFourWeeks,
    NextMonth, NextCalendarQuarter,
    NextCalendarYear, NextFiscalQuarter,
    NextFiscalYear
  }

  public enum QueryRqType
  {
    Invoice = 0,
    Payment = 1,
    Estimate = 2,
    Sales = 3,
    PurchaseOrder = 4,
    Bill = 5,
    Item = 6,
    Terms = 7,
    SalesTaxCode =8,
    Job = 9
  }

  /// <summary>
  /// These substrings are used for finding matches in a query
  /// </summary>
  public enum MatchCriterion
  {
    StartsWith,
    Contains,
    EndsWith
  }
  // TxnDelTypes dictates what kind of transaction to delete. TxnID needs to be included
  // in the request to the Query manager
  internal enum TxnDeleteTypes
  {
    ARRefundCreditCard = 0,
    Bill,
    BillPaymentCheck,
    BillPaymentCreditCard,
    BuildAssembly,
    Charge,
    Check,
    CreditCardCharge,
    CreditCardCredit,
    CreditMemo,
    Deposit,
    Estimate,
    InventoryAdjustment,
    Invoice,
    ItemReceipt,
    JournalEntry,
    PurchaseOrder,
    ReceivePayment,
    SalesOrder,
    SalesReceipt,
    SalesTaxPaymentCheck,
    TimeTracking,
    VehicleMileage,
    VendorCredit
  }
}
