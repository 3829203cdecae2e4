/*
 * Holds payment terms read from a qbXML response: list id, name, standard due and discount days,
 * and discount percentage. The reader constructor deserializes straight away; Deserialize reads
 * the direct children of the current element, ignores names it does not know, and then always
 * applies SetDefaultValues. Writing back to XML is not supported, since Serialize throws.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
  public class Terms : IXmlSerializedClass
  {

    #region Private Members
    private string _id;
    private string _name;
    private int _stdDueDays;
    private int _stdDiscountDays;
    private double _discountPercent;
    /// <summary>
    /// Type is never set by Deserialize or SetDefaultValues; it only changes through its setter.
    /// </summary>
    private string _type;
    #endregion

    #region Constructor
    public Terms()
    {
    }
    /// <summary>
    /// Expects the reader to sit on the element holding the terms, since that element's name is
    /// taken as the end tag to stop at.
    /// </summary>
    public Terms(System.Xml.XmlReader reader)
    {
      Deserialize(reader);
    }
    #endregion

    #region Public Getters/Setters
    public string Id
    {
      get { return _id; }
      set { _id = value; }
    }
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }
    public int StdDueDays
    {
      get { return _stdDueDays; }
      set { _stdDueDays = value; }
    }
    public int StdDiscountDays
    {
      get { return _stdDiscountDays; }
      set { _stdDiscountDays = value; }
    }
    public double DiscountPercent
    {
      get { return _discountPercent; }
      set { _discountPercent = value; }
    }
    public string Type
    {
      get { return _type; }
      set { _type = value; }
    }
    #endregion

    #region IXmlSerializedClass implementation

    public void Serialize(System.Xml.XmlWriter writer)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public void Deserialize(System.Xml.XmlReader reader)
    {
      if (reader != null && !reader.EOF && reader.ReadState != ReadState.Error)
      {
        // Children are matched only one level below the start; a child name with no case here is
        // skipped.
        int elementDepth = reader.Depth + 1;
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
                case ("ListID"):
                  ResponseHandler.ReadElementAsString(ref _id, reader);
                  break;
                case ("Name"):
                  ResponseHandler.ReadElementAsString(ref _name, reader);
                  break;
                case ("StdDueDays"):
                  ResponseHandler.ReadElementAsInt(ref _stdDueDays, reader);
                  break;
                case ("StdDiscountDays"):
                  ResponseHandler.ReadElementAsInt(ref _stdDiscountDays, reader);
                  break;
                case ("DiscountPct"):
                  ResponseHandler.ReadElementAsDouble(ref _discountPercent,reader);
                  break;
              }
            }
          }
          else if (reader.Depth < elementDepth)
          {
            // Stopping on the start element's own end tag keeps the reader from moving past the
            // terms.
            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == endElement)
            {
              complete = true;
            }
          }
        }
      }
      SetDefaultValues();
    }
    public void SetDefaultValues()
    {
      // Defaults are "N/A" for a missing id, an empty name, and zero for the day counts and
      // percentage.
      ResponseHandler.SetDefaultValue<string>(
          ref _id, "N/A");
      ResponseHandler.SetDefaultValue<string>(
          ref _name, string.Empty);
      ResponseHandler.SetDefaultValue<int>(
          ref _stdDueDays,0);
      ResponseHandler.SetDefaultValue<int>(
          ref _stdDiscountDays,0);
      ResponseHandler.SetDefaultValue<double>(
          ref _discountPercent,0);
    }
    #endregion
  }
}
