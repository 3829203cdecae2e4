/*
 * Holds the branding names in static fields, so every instance and the static getters share them,
 * and substitutes those names into resource strings. The constructor takes the names from the
 * connector's branding values, or sets them all to the Accounting Link constant when there is no
 * connector; Reset reads the vendor name from the ERPBranding resources instead. Whichever of
 * these ran last decides every name. OemBrandString looks up a resource and replaces its %…%
 * placeholders, and OemBrandControl and OemBrandControls run it over controls' Text.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Text;

using Act.Framework;

namespace ERPAdaptor
{
    /// <summary>
    /// Summary description for Branding.
    /// </summary>
    public partial class Branding
    {
        /// <summary>
        /// Static initializers run in textual order. Because this one comes first, the branding
        /// fields at the bottom start as "Accounting Link".
        /// </summary>
        private static string driverVendor = "Accounting Link";
        public const string ACCOUNTING_LINK = "Accounting Link";
        private ERPAdaptor framework;
        private ResourceManager rm;

        public Branding(ERPAdaptor framework, ConnectorFacade erpConnector)
        {
            try
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    object[] logarr = new object[] { framework, (erpConnector != null ? erpConnector.BrandingProductName : string.Empty) };
                    ERPAdaptor.ALFTrace.WriteLine(logarr);
                }
                this.framework = framework;
                rm = new ResourceManager("ERPAdaptor.ERPBranding", Assembly.GetExecutingAssembly());
                if (erpConnector != null)
                {
                    // With a connector, the product name also fills the back-office and vowel
                    // names, and the link name also becomes the driver vendor.
                    brandingLinkName = erpConnector.BrandingLinkName;
                    brandingProductName = erpConnector.BrandingProductName;
                    brandingBackOfficeName = erpConnector.BrandingProductName;
                    driverVendor = erpConnector.BrandingLinkName;
                    brandingVowelProductName = erpConnector.BrandingProductName;
                    brandingSearchInternetURL = "Need the search internet URL";
                }
                else
                {
                    // Without a connector, every name is set to the constant, so placeholders
                    // still expand to readable text.
                    driverVendor = ACCOUNTING_LINK;
                    brandingLinkName = driverVendor;
                    brandingProductName = driverVendor;
                    brandingBackOfficeName = driverVendor;
                    brandingVowelProductName = driverVendor;
                    brandingSearchInternetURL = driverVendor;
                }
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(ex);
                }
                throw ex;
            }
        }

        /// <summary>
        /// Uses the rm set in the constructor. If the resource lookup throws, the catch sets every
        /// name to the constant instead.
        /// </summary>
        public void Reset()
        {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            try
            {
                driverVendor = rm.GetString("ACCOUNTINGLINK");
                if (ERPAdaptor.OPCOTrace)
                    ERPAdaptor.ALFTrace.WriteLine("Driver vendor is: " + driverVendor);

                // An empty resource value falls back to the constant rather than blanking every
                // placeholder.
                if (driverVendor == string.Empty)
                    driverVendor = ACCOUNTING_LINK;
                brandingLinkName = driverVendor;
                brandingProductName = driverVendor;
                brandingBackOfficeName = driverVendor;
                brandingVowelProductName = driverVendor;
                brandingSearchInternetURL = driverVendor;
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(ex);
                }
                driverVendor = ACCOUNTING_LINK;
                brandingLinkName = driverVendor;
                brandingProductName = driverVendor;
                brandingBackOfficeName = driverVendor;
                brandingVowelProductName = driverVendor;
                brandingSearchInternetURL = driverVendor;
            }
        }

        /// <summary>
        /// These getters are static and need no instance. They return whatever the last constructor
        /// or Reset stored.
        /// </summary>
        public static string BrandLinkName
        {
            get
            {
                return brandingLinkName;
            }
        }
        public static string BrandProductName
        {
            get
            {
                return brandingProductName;
            }
        }
        public static string BrandBackOfficeName
        {
            get
            {
                return brandingBackOfficeName;
            }
        }
        public static string BrandVowelProductName
        {
            get
            {
                return brandingVowelProductName;
            }
        }
        public static string BrandSearchInternetURL
        {
            get
            {
                return brandingSearchInternetURL;
            }
        }
        /// <summary>
        /// Returns the same field as BrandBackOfficeName.
        /// </summary>
        public static string BackOfficeName
        {
            get
            {
                return brandingBackOfficeName;
            }
        }
        public static string DriverVendor
        {
            get
            {
                return driverVendor;
            }
        }
        /// <summary>
        /// Looks textIn up in the caller's ResourceManager rather than ERPBranding. An empty
        /// resource value returns empty without substitution.
        /// </summary>
        public string OemBrandString(string textIn, ResourceManager rm)
        {
            if (ERPAdaptor.OPCOTrace)
            {
                object[] logarr = new object[] { textIn, rm };
                ERPAdaptor.ALFTrace.WriteLine(logarr);
            }
            string str = rm.GetString(textIn);

            if (str == string.Empty)
                return string.Empty;

            return DoReplace(str);
        }
        public string OemBrandString(string textIn)//just another overload to rely upon its own resource manager
        {
            if (ERPAdaptor.OPCOTrace)
            {
                object[] logarr = new object[] { textIn };
                ERPAdaptor.ALFTrace.WriteLine(logarr);
            }
            // A key missing from ERPBranding makes GetString return null, and then textIn itself
            // is branded. OemBrandControls relies on this, because it passes each control's Text
            // as the key.
            string str = rm.GetString(textIn);

            if (str == string.Empty)
                return string.Empty;

            return DoReplace(str != null ? str : textIn);
        }
        private string DoReplace(string text)
        {
            // Each placeholder is replaced everywhere, in this order. For example, with product
            // name Ledger, "Open %ProductName%" becomes "Open Ledger".
            StringBuilder sb = new StringBuilder(text.Replace("%ProductName%", brandingProductName));

            sb.Replace("%BackOfficeName%", brandingBackOfficeName);
            sb.Replace("%VowelProductName%", brandingVowelProductName);
            sb.Replace("%LinkName%", brandingLinkName);
            sb.Replace("%SearchInternetURL%", brandingSearchInternetURL);
            if (ERPAdaptor.OPCOTrace)
            {
                // Display the return value
                string str = string.Format("\r\n\t Return value from OemBrandString Method {0}", sb.ToString());
                ERPAdaptor.ALFTrace.WriteLine(str);
            }

            return sb.ToString();
        }
        public void OemBrandControl(UserControl uc)
        {
            if (ERPAdaptor.OPCOTrace)
            {
                object[] logarr = new object[] { uc };
                ERPAdaptor.ALFTrace.WriteLine(logarr);
            }
            // Brands the user control's children through OemBrandControls.
            OemBrandControls(uc.Controls);
        }
        public void OemBrandControls(Control.ControlCollection controls)
        {
            if (ERPAdaptor.OPCOTrace)
            {
                object[] logarr = new object[] { controls };
                ERPAdaptor.ALFTrace.WriteLine(logarr);
            }
            // Only the controls directly in the collection are branded. Controls nested inside
            // panels or group boxes are not visited.
            foreach(Control c in controls)
            {
                c.Text = OemBrandString(c.Text);
            }
        }

        /// <summary>
        /// These read driverVendor while the static fields are initialized. That happens before any
        /// constructor or Reset runs.
        /// </summary>
        private static string brandingLinkName = driverVendor;
        private static string brandingProductName = driverVendor;
        private static string brandingBackOfficeName = driverVendor;

        private static string brandingVowelProductName = driverVendor;
        private static string brandingSearchInternetURL = driverVendor;
    }
}
