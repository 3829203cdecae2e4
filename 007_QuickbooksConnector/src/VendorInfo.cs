/*
 * Gathers a vendor's record, purchase orders and bills from QuickBooks and derives summary figures
 * from them. LoadFromQuickbooks sends one request of seven queries for a list id and passes the
 * response to PopulateFromHandler, which deserializes the vendor and then the purchase order and
 * bill responses into the all, month-to-date and year-to-date collections.
 * PopulateCalculatedFields then scans the full lists for the first and last purchase order and
 * updates the vendor's past-due total and last payment fields.
 */
using System;
using System.Xml;
using System.Collections.ObjectModel;
using QuickbooksConnector.Requests;

namespace QuickbooksConnector
{
  public class VendorInfo : ContactInfo
  {
    #region Constructor

    /// <summary>
    /// Empty collections are created so the getters return something before any load;
    /// PopulateFromHandler later replaces them with the deserialized lists.
    /// </summary>
    public VendorInfo(Session session)
      : base(session)
    {
      _purchaseOrdersAll = new Collection<PurchaseOrderTransaction>();
      _purchaseOrdersMTD = new Collection<PurchaseOrderTransaction>();
      _purchaseOrdersYTD = new Collection<PurchaseOrderTransaction>();

      _billsAll = new Collection<BillTransaction>();
      _billsMTD = new Collection<BillTransaction>();
      _billsYTD = new Collection<BillTransaction>();
    }

    #endregion

    #region Public Getters
    private Vendor _vendor;

    /// <summary>
    /// Null until PopulateFromHandler finds at least one vendor in the response.
    /// </summary>
    public override ContactBase Contact{
      get { return _vendor; }
    }

    private double _lastPOAmt;
    public double LastPurchaseOrderAmount
    {
      get { return _lastPOAmt; }
      set { _lastPOAmt = value; }
    }

    private DateTime _lastPODate;
    public DateTime LastPurchaseOrderDate
    {
      get { return _lastPODate; }
      set { _lastPODate = value; }
    }

    private double _firstPOAmount;
    public double FirstPurchaseOrderAmount
    {
      get { return _firstPOAmount; }
      set { _firstPOAmount = value; }
    }

    private DateTime _firstPODate;
    public DateTime FirstPurchaseOrderDate
    {
      get { return _firstPODate; }
      set { _firstPODate = value; }
    }

    #region Purchase Orders & Bill info
    Collection<PurchaseOrderTransaction> _purchaseOrdersAll;
    public Collection<PurchaseOrderTransaction> PurchaseOrdersAll
    {
      get { return _purchaseOrdersAll; }
    }

    Collection<PurchaseOrderTransaction> _purchaseOrdersMTD;
    public Collection<PurchaseOrderTransaction> PurchaseOrdersMTD
    {
      get { return _purchaseOrdersMTD; }
    }

    Collection<PurchaseOrderTransaction> _purchaseOrdersYTD;
    public Collection<PurchaseOrderTransaction> PurchaseOrdersYTD
    {
      get { return _purchaseOrdersYTD; }
    }

    Collection<BillTransaction> _billsAll;
    public Collection<BillTransaction> BillsAll
    {
      get { return _billsAll; }
    }

    Collection<BillTransaction> _billsMTD;
    public Collection<BillTransaction> BillsMTD
    {
      get { return _billsMTD; }
    }

    Collection<BillTransaction> _billsYTD;
    public Collection<BillTransaction> BillsYTD
    {
      get { return _billsYTD; }
    }

    #endregion

    #endregion

    #region Populate from Quickbooks
    internal void PopulateCalculatedFields()
    {
      foreach (PurchaseOrderTransaction po in _purchaseOrdersAll)
      {
        // An unset date equals DateTime.MinValue, so the first order seeds both values; afterwards
        // a strictly earlier order wins, e.g. orders on day 3 for 100 and day 1 for 50 give a
        // first order of day 1 and 50, and a last of day 3 and 100.
        if (Utility.DateTimeInvalid(_firstPODate) || po.Date < _firstPODate)
        {
          _firstPODate = po.Date;
          _firstPOAmount = po.TotalAmount;
        }
        if (Utility.DateTimeInvalid(_lastPODate) || po.Date > _lastPODate)
        {
          _lastPODate = po.Date;
          _lastPOAmt = po.TotalAmount;
        }
      }
      foreach (BillTransaction bill in _billsAll)
      {
        // Each unpaid bill whose due date has passed adds its amount due onto whatever PastDue
        // already holds, so running this twice counts those bills twice.
        if (!bill.IsPaid && System.DateTime.Now > bill.DueDate)
        {
          _vendor.PastDue = _vendor.PastDue + bill.AmountDue;
        }
        // Uses >=, so among bills sharing the latest date the one listed last sets the last
        // payment amount.
        if (Utility.DateTimeInvalid(_vendor.LastPaymentDate) || bill.Date >= _vendor.LastPaymentDate)
        {
          _vendor.LastPaymentDate = bill.Date;
          _vendor.LastPaymentAmount = bill.AmountDue;
        }
      }
    }

    /// <summary>
    /// Populate this object from Quickbooks based on the list id
    /// </summary>
    /// <param name="listId"></param>
    public override void LoadFromQuickbooks(string listId)
    {
      // Query order matters: PopulateFromHandler reads purchase order and bill responses in pairs
      // as all, then month-to-date, then fiscal year-to-date.
      Requests.Request sqan = new Requests.Request();

      Requests.VendorQueryRq vendors = new Requests.VendorQueryRq();
      vendors.ListIds.Add(listId);
      sqan.AddQuery(vendors);

      Requests.GenericQueryRq allPO = new GenericQueryRq(QueryRqType.PurchaseOrder);
      allPO.ListId = listId;
      sqan.AddQuery(allPO);

      Requests.GenericQueryRq allBill = new GenericQueryRq(QueryRqType.Bill);
      allBill.ListId = listId;
      sqan.AddQuery(allBill);

      GenericQueryRq poMTD = new GenericQueryRq(QueryRqType.PurchaseOrder);
      poMTD.ListId = listId;
      poMTD.TransactionDateRangeType = TransactionDateRangeType.ThisMonthToDate;
      sqan.AddQuery(poMTD);

      GenericQueryRq poMTD2 = new GenericQueryRq(QueryRqType.Bill);
      poMTD2.ListId = listId;
      poMTD2.TransactionDateRangeType = TransactionDateRangeType.ThisMonthToDate;
      sqan.AddQuery(poMTD2);

      GenericQueryRq poYTD = new GenericQueryRq(QueryRqType.PurchaseOrder);
      poYTD.ListId = listId;
      poYTD.TransactionDateRangeType = TransactionDateRangeType.ThisFiscalYearToDate;
      sqan.AddQuery(poYTD);

      GenericQueryRq poYTD2 = new GenericQueryRq(QueryRqType.Bill);
      poYTD2.ListId = listId;
      poYTD2.TransactionDateRangeType = TransactionDateRangeType.ThisFiscalYearToDate;
      sqan.AddQuery(poYTD2);

      // The whole batch goes to the session in one call, and the response is then handed to
      // PopulateFromHandler.
      ResponseHandler handler = new ResponseHandler(_session.ProcessRequest(sqan.GetXml()));
      this.PopulateFromHandler(handler);
    }

    /// <summary>
    /// Populates this object from a response handler
    /// </summary>
    /// <param name="handler"></param>
    public void PopulateFromHandler(ResponseHandler handler)
    {
      System.Xml.XmlReader xr;

      VendorQueryRs vrs = new VendorQueryRs();
      xr = handler.LocateResponse(ResponseType.VendorQueryRs);
      // A missing vendor response throws; an empty one leaves _vendor unchanged.
      if (xr == null)
      {
        throw new QuickbooksConnectorException("Could not locate vendor in response");
      }
      vrs.Deserialize(xr);
      if (vrs.Items.Count > 0)
      {
        _vendor = vrs.Items[0];
      }

      // Each pass takes the next purchase order response and then the next bill response; passes
      // 0, 1 and 2 fill the all, MTD and YTD collections, matching the order in which the queries
      // were added.
      for (int i = 0; i < 3; i++)
      {
        // For pass 1 this yields "Could not locate {0} MTD in response", later formatted to e.g.
        // "Could not locate bills MTD in response".
        string message = "Could not locate {0}" + (i == 1 ? " MTD" : (i == 2 ? " YTD" : "")) + " in response";
        PurchaseOrderQueryRs pors = new PurchaseOrderQueryRs();
        xr = handler.LocateResponse(ResponseType.PurchaseOrderQueryRs);
        if (xr == null)
        {
          throw new QuickbooksConnectorException(string.Format(message, "purchase orders"));
        }
        pors.Deserialize(xr);

        BillQueryRs brs = new BillQueryRs();
        xr = handler.LocateResponse(ResponseType.BillQueryRs);
        if (xr == null)
        {
          throw new QuickbooksConnectorException(string.Format(message, "bills"));
        }
        brs.Deserialize(xr);

        switch (i)
        {
          case(0):
            _purchaseOrdersAll = pors.Items;
            _billsAll = brs.Items;
            break;
          case(1):
            _purchaseOrdersMTD = pors.Items;
            _billsMTD = brs.Items;
            break;
          case(2):
            _purchaseOrdersYTD = pors.Items;
            _billsYTD = brs.Items;
            break;
        }
      }

      // Calculated fields come last because they read the all-time lists assigned in the first
      // pass.
      PopulateCalculatedFields();
    }
    #endregion
  }
}
