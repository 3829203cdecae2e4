/*
 * Holds a sales tax item read from a response: ID, name, description, rate and full name, plus a
 * display string made of the name and rate. Deserialize matches only direct children of the
 * starting element. It then passes each field except Type with a fallback to
 * ResponseHandler.SetDefaultValue.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
    public class ItemSalesTax : IXmlSerializedClass
    {
        string _id, _name, _description;
        double _taxRate;
        string _fullName;
        string _type;

        /// <summary>
        /// Gives the name, four spaces, then the rate with two decimals in parentheses, e.g. Tax A
        /// at 5 gives "Tax A    (5.00%)"; the rate is shown as stored, not multiplied by 100.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}    ({1:f2}%)", _name, _taxRate);
        }

        /// <summary>
        /// These members are internal, so only code in this assembly reads or changes them, while
        /// Type is public.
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

        internal double TaxRate
        {
            get { return _taxRate; }
            set { _taxRate = value; }
        }

        internal string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        public void Serialize(XmlWriter writer)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Only elements exactly one level below the start are matched. The loop stops at the end
        /// tag with the starting name, or when input runs out.
        /// </summary>
        public void Deserialize(XmlReader reader)
        {
            if (reader == null || reader.EOF || reader.ReadState == ReadState.Error) return;
            int startDepth = reader.Depth + 1;
            string startName = reader.Name;
            bool endLoop = false;

            while (!endLoop && reader.Read())
            {
                if (reader.Depth == startDepth)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "ListID":
                                ResponseHandler.ReadElementAsString(ref _id, reader);
                                break;
                            case "Name":
                                ResponseHandler.ReadElementAsString(ref _name, reader);
                                break;
                            case "ItemDesc":
                                ResponseHandler.ReadElementAsString(ref _description, reader);
                                break;
                            case "TaxRate":
                                ResponseHandler.ReadElementAsDouble(ref _taxRate, reader);
                                break;
                            case "FullName":
                                ResponseHandler.ReadElementAsString(ref _fullName, reader);
                                break;
                        }
                    }
                }
                else if (reader.Depth < startDepth && reader.NodeType == XmlNodeType.EndElement)
                    if (reader.Name == startName)
                        endLoop = true;
            }

            SetDefaultValues();
        }
        /// <summary>
        /// _type gets no fallback here and is not read by Deserialize, so it is set only through
        /// the Type property.
        /// </summary>
        public void SetDefaultValues()
        {
            ResponseHandler.SetDefaultValue(ref _id, string.Empty);
            ResponseHandler.SetDefaultValue(ref _name, string.Empty);
            ResponseHandler.SetDefaultValue(ref _description, string.Empty);
            ResponseHandler.SetDefaultValue(ref _taxRate, 0.0);
            ResponseHandler.SetDefaultValue(ref _fullName, string.Empty);
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }
}
