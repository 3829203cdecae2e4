using System.Reflection;


namespace ERPAdaptor
{
	/// <summary>
	/// Summary description for Branding
	/// </summary>
	public partial class Branding
	{
        private ERPAdaptor erpAdaptor;

        System.Resources.ResourceManager errorRM;


        public Branding(ERPAdaptor comBridge)
		{
            if (ERPAdaptor.OPCOTrace)
            {
                ERPAdaptor.ALFTrace.WriteLine("");
            }

			this.erpAdaptor = comBridge;

            // Create a resource manager for loading culture-specific resources.
            errorRM = new System.Resources.ResourceManager(
                "ERPAdaptor.ErrorCollection", Assembly.GetExecutingAssembly());
		}
        

        /// <summary>
        /// Returns name of ERP Adaptor as returned from the GetApplicationProperties web service API.
        /// e.g.: 
        ///     <Settings>
        ///         <DisplayName>ERP Adaptor</DisplayName>
        ///         <Description>Integrates with ERP</Description>
        ///     </Settings>
        /// </summary>
        public string GetName()
		{
            string strDisplayName = erpAdaptor.XMLHelper.GetAppProperty("", "DisplayName");

            if ( strDisplayName == "" )
            {
                strDisplayName = errorRM.GetString("ERPAdaptor");
            }

            return strDisplayName ;
		}


        public string GetDescription()
		{
            string strDescription = erpAdaptor.XMLHelper.GetAppProperty("", "Description");

            if ( strDescription == "" )
            {
                strDescription = errorRM.GetString("ERPAdaptor_Description");
            }

            return strDescription ;
		}

        
        /// <summary>
        /// Returns path to image file for large icon – 48x36 pixels.
        /// </summary>
        public string GetLargePictureUrl()
		{
            string strLargePictureUrl = erpAdaptor.XMLHelper.GetAppProperty("Icons", "Large");
            
            // Bug 1152860.  Ensure the image exists.  If not return null.
            if ( strLargePictureUrl == "" )
            {
                return null ;
            }
            else if ( System.IO.File.Exists( strLargePictureUrl ) == false )
            {
                return null ;
            }
            else
            {
                return strLargePictureUrl ;
            }
		}


        /// <summary>
        /// Path to image file for small icon – 24x24 pixels.
        /// </summary>
        public string GetSmallPictureUrl()
		{
            string strSmallPictureUrl = erpAdaptor.XMLHelper.GetAppProperty("Icons", "Small");

            // Bug 1152860.  Ensure the image exists.  If not return null.
            if ( strSmallPictureUrl == "" )
            {
                return null ;
            }
            else if ( System.IO.File.Exists( strSmallPictureUrl ) == false )
            {
                return null ;
            }
            else
            {
                return strSmallPictureUrl ;
            }
		}
	}
}
