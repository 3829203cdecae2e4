/*
 * Extends ItemSalesTax with a list of member tax item IDs, which stays null until it is assigned.
 */
using System.Collections.Generic;

namespace QuickbooksConnector
{
    public class ItemSalesTaxGroup : ItemSalesTax
    {
        List<string> _taxItemIds;

        internal List<string> TaxItemIds
        {
            get { return _taxItemIds; }
            set { _taxItemIds = value; }
        }
    }
}
