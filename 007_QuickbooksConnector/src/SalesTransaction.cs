/*
 * Represents a sales transaction read from a qbXML response, extending Transaction with addresses,
 * job, ship date, subtotal, tax figures, total and line items. Deserialize walks the direct
 * children of the current element, hands known ones to field readers or to LinkAddress, ObjectRef
 * and InvoiceLineItem, and sends the rest to DeserializeElement. It then always runs
 * SetDefaultValues, which first lets the base class fill its defaults and then derives missing tax
 * and total amounts from the other fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace QuickbooksConnector
{
  public class SalesTransaction : Transaction, IXmlSerializedClass
  {

    #region Constructors

    public SalesTransaction()
    {
      // The line item collection is created up front so Deserialize can add to it and
      // SetDefaultValues can sum it even when no lines were read.
      _salesLineItems = new Collection<InvoiceLineItem>();
    }


    #endregion

    #region Properties

    LinkAddress _billAddress;
    public LinkAddress BillAddress
    {
      get { return _billAddress; }
      set { _billAddress = value; }
    }

    LinkAddress _shipAddress;
    public LinkAddress ShipAddress
    {
      get { return _shipAddress; }
      set { _shipAddress = value; }
    }

    string _job;
    public string Job
    {
      get { return _job; }
      set { _job = value; }
    }

    DateTime _shipDate;
    public DateTime ShipDate
    {
      get { return _shipDate; }
      set { _shipDate = value; }
    }

    double _subTotal;
    public double Subtotal
    {
      get { return _subTotal; }
      set { _subTotal = value; }
    }

    string _salesTaxRefName;
    public string SalesTaxRefName
    {
      get { return _salesTaxRefName; }
      set { _salesTaxRefName = value; }
    }

    double _taxPercent;
    public double TaxPercent
    {
      get { return _taxPercent; }
      set { _taxPercent = value; }
    }

    double _taxAmount;
    public double TaxAmount
    {
      get { return _taxAmount; }
      set { _taxAmount = value; }
    }

    double _tax1Amount;
    public double Tax1Amount
    {
      get { return _tax1Amount; }
      set { _tax1Amount = value; }
    }

    double _tax2Amount;
    public double Tax2Amount
    {
      get { return _tax2Amount; }
      set { _tax2Amount = value; }
    }

    double _totalAmount;
    public double TotalAmount
    {
      get { return _totalAmount; }
      set { _totalAmount = value; }
    }

    Collection<InvoiceLineItem> _salesLineItems;
    /// <summary>
    /// Read-only reference; callers change items in this same collection.
    /// </summary>
    public Collection<InvoiceLineItem> SalesLineItems
    {
      get { return _salesLineItems; }
    }
    #endregion

    #region IXmlSerializedClass implementation

    /// <summary>
    /// Method unused & is not implemented
    /// </summary>
    /// <param name="writer"></param>
    public void Serialize(System.Xml.XmlWriter writer)
    {
      throw new Exception("The method or operation is not implemented."); ;
    }

    /// <summary>
    /// Assumes reader is already at a start element & will leave at an end element
    /// </summary>
    public void Deserialize(System.Xml.XmlReader reader)
    {
      if (reader != null && !reader.EOF && reader.ReadState != ReadState.Error)
      {
        // Only nodes exactly one level below the starting element are matched; deeper nodes are
        // passed over by this loop.
        int elementDepth = reader.Depth + 1;
        // The loop ends at the end tag with this name found above the child depth, or when the
        // reader runs out of input.
        string endElement = reader.Name;
        bool complete = false;
        while (!complete && reader.Read())
        {
          if (reader.Depth == elementDepth)
          {
            if (reader.NodeType == XmlNodeType.Element)
            {
              switch (reader.Name)
              {
                case ("BillAddress"):
                  _billAddress = new LinkAddress(reader);
                  break;

                case ("ShipAddress"):
                  _shipAddress = new LinkAddress(reader);
                  break;

                case ("CustomerRef"):
                  ObjectRef oref = new ObjectRef(reader);
                  // The customer reference supplies both the job name, taken from its full name by
                  // GetJobName, and the Contact of the transaction.
                  _job = ResponseHandler.GetJobName(oref.FullName);
                  Contact = oref;
                  break;

                case ("ShipDate"):
                  ResponseHandler.ReadElementAsDateTime(ref _shipDate, reader);
                  break;

                case ("Subtotal"):
                  ResponseHandler.ReadElementAsDouble(ref _subTotal, reader);
                  break;

                case ("ItemSalesTaxRef"):
                  ObjectRef salesRef = new ObjectRef(reader);
                  _salesTaxRefName = salesRef.FullName;
                  break;

                case ("SalesTaxPercentage"):
                  ResponseHandler.ReadElementAsDouble(ref _taxPercent, reader);
                  break;

                case ("Tax1Total"):
                  ResponseHandler.ReadElementAsDouble(ref _tax1Amount, reader);
                  break;

                case ("Tax2Total"):
                  ResponseHandler.ReadElementAsDouble(ref _tax2Amount, reader);
                  break;

                case ("SalesTaxTotal"):
                  ResponseHandler.ReadElementAsDouble(ref _taxAmount, reader);
                  break;

                case ("TotalAmount"):
                  ResponseHandler.ReadElementAsDouble(ref _totalAmount, reader);
                  break;

                // Each SalesReceiptLineRet child adds one line item, kept in document order.
                case ("SalesReceiptLineRet"):
                  InvoiceLineItem li = new InvoiceLineItem(reader);
                  _salesLineItems.Add(li);
                  break;

                default:
                  // Children not named above are handled by the inherited DeserializeElement.
                  DeserializeElement(reader);
                  break;
              }
            }
          }
          else if (reader.Depth < elementDepth)
          {
            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == endElement)
            {
              complete = true;
            }
          }
        }
      }
      // Runs even when the reader was null, at end of input or in error, so the object still gets
      // its defaults.
      SetDefaultValues();
    }

    public void SetDefaultValues()
    {
      // Base class defaults are applied before this class's fields.
      base.SetDefaultValues();
      
      ResponseHandler.SetDefaultValue<LinkAddress>(
          ref _billAddress, new LinkAddress());
      ResponseHandler.SetDefaultValue<LinkAddress>(
          ref _shipAddress, new LinkAddress());
      ResponseHandler.SetDefaultValue<string>(
          ref _job, "N/A");
      // DateTime.MaxValue is passed as the default for a missing ship date.
      ResponseHandler.SetDefaultValue<DateTime>(
          ref _shipDate, DateTime.MaxValue);
      ResponseHandler.SetDefaultValue<double>(
          ref _subTotal, 0);

      //Sales Tax Info
      ResponseHandler.SetDefaultValue<string>(
          ref _salesTaxRefName, string.Empty);
      ResponseHandler.SetDefaultValue<double>(
          ref _taxPercent, 0);
      ResponseHandler.SetDefaultValue<double>(
          ref _tax1Amount, 0);
      ResponseHandler.SetDefaultValue<double>(
          ref _tax2Amount, 0);
      ResponseHandler.SetDefaultValue<double>(
          ref _taxAmount, (_tax1Amount + _tax2Amount));
      // A zero sales tax total is replaced by the sum of the two partial taxes, e.g. Tax1 1.50 and
      // Tax2 0.75 give 2.25.
      if (_taxAmount == 0)
        _taxAmount = _tax1Amount + _tax2Amount;
      ResponseHandler.SetDefaultValue<double>(
          ref _totalAmount, 0);

      // A zero total is rebuilt from the line amounts plus the tax, e.g. lines of 10 and 20 with
      // 2.25 tax give 32.25; the tax step above has to run first for this sum to include it.
      if (_totalAmount == 0)
      {
        foreach (InvoiceLineItem il in _salesLineItems)
        {
          _totalAmount = _totalAmount + il.Amount;
        }
        _totalAmount = _totalAmount + _taxAmount;
      }
    }
    #endregion
  }
}
