/*
 * Reads an item from a response into a flat record of reference ID and name, description, price
 * and tax code name. Deserialize takes price and description from any depth of the element's
 * subtree. It takes identity and tax code only from direct children, then passes every field with
 * a fallback to ResponseHandler.SetDefaultValue.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
    public class Item : IXmlSerializedClass
    {
        string _type;
        string _refName;
        string _refId;
        string _description;
        double _price;
        string _taxable;
        
        public Item() { }

        public Item Self { get { return this; } }

        public Item(XmlReader reader)
        {
            Deserialize(reader);
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string RefName
        {
            get{return _refName;}
            set{_refName = value;}
        }

        public string RefId
        {
            get { return _refId; }
            set { _refId = value; }
        }

        public string Description
        {
            get{return _description;}
            set{_description = value;}
        }

        public double Price
        {
            get{return _price;}
            set{_price = value;}
        }

        public string Taxable
        {
            get { return _taxable; }
            set { _taxable = value; }
        }

        public void Serialize(XmlWriter writer)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Price, SalesPrice, Desc and SalesDesc are matched at any depth below the start, so a
        /// nested price or description also sets the field, and the last one read wins. The loop
        /// ends at the end tag with the starting name.
        /// </summary>
        public void Deserialize(XmlReader reader)
        {
            if (reader == null || reader.EOF || reader.ReadState == ReadState.Error) return;
            int startDepth = reader.Depth + 1;
            string startName = reader.Name;
            bool endLoop = false;

            while (!endLoop && reader.Read())
            {
                if (reader.Depth < startDepth && reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == startName)
                        endLoop = true;
                }
                else if ((reader.Depth >= startDepth) && (reader.NodeType == XmlNodeType.Element))
                {
                    switch (reader.Name)
                    {
                        // Price and SalesPrice fill the same field, as do Desc and SalesDesc.
                        case "Price":
                        case "SalesPrice":
                            ResponseHandler.ReadElementAsDouble(ref _price, reader);
                            break;
                        case "Desc":
                        case "SalesDesc":
                            ResponseHandler.ReadElementAsString(ref _description, reader);
                            break;

                    }

                    // FullName and ListID are taken only at the first child level, so a FullName
                    // nested inside a reference element does not overwrite _refName.
                    if (reader.Depth == startDepth)
                    {
                        switch (reader.Name)
                        {
                            case "FullName":
                                ResponseHandler.ReadElementAsString(ref _refName,reader);
                                break;
                            case "ListID":
                                ResponseHandler.ReadElementAsString(ref _refId, reader);
                                break;
                            case "TaxCodeRef":
                                ObjectRef taxRef = new ObjectRef(reader);
                                _taxable = taxRef.FullName;
                                break;
                            case "SalesTaxCodeRef":
                                ObjectRef taxer = new ObjectRef(reader);
                                _taxable = taxer.FullName;
                                break;
                        }
                    }
                }
            }

            SetDefaultValues();
        }

        /// <summary>
        /// Deserialize reads no type element, so _type comes only from the Type setter or from the
        /// fallback passed here.
        /// </summary>
        public void SetDefaultValues()
        {
            ResponseHandler.SetDefaultValue(ref _type, "N/A");
            ResponseHandler.SetDefaultValue(ref _refName, String.Empty);
            ResponseHandler.SetDefaultValue(ref _refId, String.Empty);
            ResponseHandler.SetDefaultValue(ref _description, String.Empty);
            ResponseHandler.SetDefaultValue(ref _price, 0.0);
            ResponseHandler.SetDefaultValue(ref _taxable, String.Empty);
        }
    }
}
