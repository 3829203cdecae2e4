/*
 * Plain holder for a tax code's id, name, description and two tax rates, each rate paired with an
 * exemption flag.
 */
namespace QuickbooksConnector
{
  public class TaxCode
  {
    #region Private Members
    private string _id;
    private string _name;
    private string _description;
    private double _tax1Rate;
    private double _tax2Rate;
    private bool _isTax1Exempt;
    private bool _isTax2Exempt;
    #endregion

    #region Public Getters/Setters
    /// <summary>
    /// Every accessor is internal, so only code in this assembly can read or change a tax code;
    /// nothing here ties a rate to its exemption flag.
    /// </summary>
    internal string Id
    {
      get { return _id; }
      set { _id = value; }
    }
    internal string Name
    {
      get { return _name; }
      set { _name = value; }
    }
    internal string Description
    {
      get { return _description; }
      set { _description = value; }
    }
    internal double Tax1Rate
    {
      get { return _tax1Rate; }
      set { _tax1Rate = value; }
    }
    internal double Tax2Rate
    {
      get { return _tax2Rate; }
      set { _tax2Rate = value; }
    }
    internal bool IsTax1Exempt
    {
      get { return _isTax1Exempt; }
      set { _isTax1Exempt = value; }
    }
    internal bool IsTax2Exempt
    {
      get { return _isTax2Exempt; }
      set { _isTax2Exempt = value; }
    }
    #endregion
  }

}
