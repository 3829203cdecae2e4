namespace QuickbooksConnector.Requests {
    /// <summary>
    /// Represents a request to add a vendor
    /// </summary>
    public class VendorAddRq : ContactAddRq {
        /// <summary>
        /// Initializes a new instance of the <see cref="VendorAddRq"/> class.
        /// </summary>
        public VendorAddRq() 
			: base() 
		{ }

        /// <summary>
        /// Initializes a new instance of the <see cref="VendorAddRq"/> class.
        /// </summary>
        /// <param name="newVendor">The new vendor.</param>
        public VendorAddRq(Vendor newVendor)
			: this()
		{
			Contact = newVendor;
		}
    }


    /// <summary>
    /// Represents a request to modify an existing vendor's information
    /// </summary>
    public class VendorModRq : ContactModRq {
        /// <summary>
        /// Initializes a new instance of the <see cref="VendorModRq"/> class.
        /// </summary>
        public VendorModRq() 
			: base() 
		{ }

        /// <summary>
        /// Initializes a new instance of the <see cref="VendorModRq"/> class.
        /// </summary>
        /// <param name="contact">The contact.</param>
        public VendorModRq(ContactBase contact) 
			: this()
		{
			Contact = contact;
		}
    }

	/// <summary>
	/// Specifies the criteria for a <see cref="VendorQueryRq"/>.
	/// </summary>
	public class VendorQueryRq : CustomerQueryRq {
		/// <summary>
		/// Initializes a new instance of the <see cref="VendorQueryRq"/> class.
		/// </summary>
		public VendorQueryRq()
			: base() {
		}
	}
}
