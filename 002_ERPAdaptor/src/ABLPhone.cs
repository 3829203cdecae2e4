/*
 * Turns a free-form phone string into a PhoneNumber for a contact. The country code comes from the
 * contact's business country name or, failing that, from the current user's own record, and a
 * leading "+digits" in the text replaces it. Every remaining letter or digit is collected as
 * number data. When the data count equals the placeholder slots in the contact's default mask, the
 * data is poured into that mask; otherwise the caller's text is kept for display. With OPCOTrace
 * set, the input and the result are traced.
 */
using Act.Framework;
using Act.Framework.Phones;
using Act.UI;
using Act.Framework.Contacts;
using System.Text;
using Act.Framework.MutableEntities;

namespace ERPAdaptor
{
/// <summary>
/// Summary description for ABLPhone.
/// </summary>
public class ABLPhone
{
	/// <summary>
	/// Source of the running application, through which the framework's contacts and phone manager
	/// are reached.
	/// </summary>
	private ERPAdaptor erpAdaptor;

	public ABLPhone(ERPAdaptor erpAdaptor)
	{
		this.erpAdaptor = erpAdaptor;
	}

    public Act.Framework.Phones.PhoneNumber CreateActPhoneNumber(string formatted, Act.Framework.Contacts.Contact contact)
    {
        if (ERPAdaptor.OPCOTrace)
        {
            object[] logarr = new object[] { formatted, contact };
            ERPAdaptor.ALFTrace.WriteLine(logarr);
        }

        char pluschar = '+';
        char maskchar = '%';
        StringBuilder areacode = new StringBuilder();
        StringBuilder maskbuilder = new StringBuilder();
        StringBuilder countrycode = new StringBuilder();
        int country = 0;
        Mask newmask = new Mask();
        string strCountry = "";


        //make a new phone 
        ActFramework actframework = this.erpAdaptor.ActApp.ActFramework;
        // When the business country field descriptor is found, the country name is read from the
        // contact; otherwise the name on the user's own record is used.
        MutableEntityFieldDescriptor mefd = actframework.Contacts.GetMutableEntityFieldDescriptor("TBL_CONTACT.BUSINESS_COUNTRYNAME", true);
        if (mefd != null)
            strCountry = (string)mefd.GetValue(contact);
        else
            strCountry = actframework.PhoneManager.CountryNameFromMyRecord(true);

        // Default country code, kept unless the text carries a usable "+" prefix.
        country = actframework.PhoneManager.GetCountryCodeFromCountry(strCountry);

        // Leading spaces are skipped so that a "+" after whitespace is still recognised.
        int i = 0;
        while (i < formatted.Length && formatted[i] == ' ') i++;

        if (i < formatted.Length && formatted[i] == pluschar)
        {
            // The pre-increment steps past the '+'. Digits are collected up to the first
            // non-digit, which is left for the next loop; " +44 20 7946" gives "44" and stops at
            // the following space.
            while (++i < formatted.Length && char.IsDigit(formatted[i]))
            {
                countrycode.Append(formatted[i]);
            }
        }

        // Despite its name, areacode gathers every remaining letter and digit, each marked '%' in
        // the mask, and other characters are copied literally; " 20 7946" gives data "207946" and
        // mask " %% %%%%".
        while (i < formatted.Length)
        {
            if (char.IsLetterOrDigit(formatted[i]))
            {
                areacode.Append(formatted[i]);
                maskbuilder.Append(maskchar);
            }
            else
                maskbuilder.Append(formatted[i]);

            i++;
        }

        int parsedCountry;
        // A prefix too long for an int fails TryParse and leaves the derived country in place.
        if (countrycode.Length > 0 && int.TryParse(countrycode.ToString(), out parsedCountry))
            country = parsedCountry;

        newmask.MaskText = maskbuilder.ToString();

        // we don't want to allow an "invalid format" result, so we have to use the
        // contact's default mask and replace it with the data we manually extracted
        // and check them.
        Mask defmask = actframework.PhoneManager.GetDefaultMask(contact);
        // Counts the default mask's '%' slots; "(%%%) %%%-%%%%" gives 10.
        int maxLength = 0;
        for (int j = 0; j < defmask.MaskText.Length; j++)
        {
            if (defmask.MaskText[j] == '%') maxLength++;
        }

        PhoneNumber newPh = null;
        // Only an exact count match fills slots in order, so x never runs past the data:
        // "5551234567" in "(%%%) %%%-%%%%" becomes "(555) 123-4567". A shorter or longer number
        // keeps the original text.
        if (maxLength == areacode.Length)
        {
            StringBuilder newMaskText = new StringBuilder();
            int x = 0;
            for (int j = 0; j < defmask.MaskText.Length; j++)
            {
                if (defmask.MaskText[j] == '%')
                    newMaskText.Append(areacode[x++]);
                else
                    newMaskText.Append(defmask.MaskText[j]);
            }
            newPh = new PhoneNumber(newMaskText.ToString(), areacode.ToString(), defmask, country);
        }
        else
        {
            //else we make the best guess with the data we have.
            newPh = new PhoneNumber(formatted, areacode.ToString(), defmask, country);
        }


        if (ERPAdaptor.OPCOTrace)
        {
            // Display the return value
            string str = string.Format("\r\n\t Return value from CreateActPhoneNumber Method {0}", newPh);
            ERPAdaptor.ALFTrace.WriteLine(str);
        }

        return newPh;
    }
}
}
