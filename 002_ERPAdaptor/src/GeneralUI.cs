namespace ERPAdaptor
{
	public enum LoginState
	{
		NotLoggedIn		= 0,
		LoggedIn		= 1,
		LoginCanceled	= 2
	}
	public enum MenuState
	{
		HelpOnly		= 0,
		HelpAndSetupOnly= 1,
		Enabled			= 2
	}
	public enum SyncState
	{
		IDLE			= 0,
		RUNNING			= 1
	}
	public enum SyncAction
	{
		SYNC_DONE					= 0,
		SYNC_BACKOFFICE_RECORDS		= 1,
		CHECK_FOR_FRONTOFFICE_ERRORS= 2,	//Check for Exceptions
		SYNC_FRONTOFFICE_RECORDS	= 3,
		CHECK_FOR_ADD_ACKS			= 4,
		CHECK_FOR_BACKOFFICE_ERRORS	= 5		//Check for Exceptions
	}



	public enum SyncStatusCode      //Used in Validations & status xml from the ERP Business-Layer
	{   
		ITEM_ADDED                  = 1,     // S_STATUS_ADD
        ITEM_DELETED                = 2,     // S_STATUS_DELETE 
        ITEM_UPDATED                = 3,     // S_STATUS_UPDATE 
		EXCEPTION					= 24	 //Used for more than 1 exception set of status codes
	}
    public enum FilterEnum
    {
        CONTACT_FULLNAME,
        CONTACT_COMPANY,
        CONTACT_PHONE,
        COMPANY_COMPANY,
        COMPANY_PHONE
    }



}
