/*
 * Holds a postal address that can be read from XML and written back as a partial update. Each
 * setter compares the new value with the current one and sets a matching change flag, and
 * Serialize writes only flagged fields. Deserialize assigns fields directly by reference,
 * bypassing the setters, so an address just read from XML reports no changes until a property is
 * set. Both constructors end in SetDefaultValues, which passes every text field to
 * ResponseHandler.SetDefaultValue with String.Empty as the fallback.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
	#region Custom Create Code
	/// <summary>
	/// Summary description for LinkAddress.
	/// </summary>
	public class LinkAddress: IXmlSerializedClass
	{
		// Private Member Variables
		private string _addressLine1;
		private string _addressLine2;
		private string _addressLine3;
		private string _city;
		private string _state;
		private string _province;
		private string _postalCode;
		private string _country;

		/// <summary>
		/// Flags are only ever set, never cleared, in this class: setting City from "A" to "B" and
		/// back to "A" leaves _cityChanged true, so City is still written.
		/// </summary>
		private bool _addressLine1Changed = false;
		private bool _addressLine2Changed = false;
		private bool _addressLine3Changed = false;
		private bool _cityChanged = false;
		private bool _stateChanged = false;
		private bool _provinceChanged = false;
		private bool _postalCodeChanged = false;
		private bool _countryChanged = false;

		private string _type;

		/// <summary>
		/// Builds a blank address with fallback values and no flags set; Job,
		/// PurchaseOrderTransaction and Copy use it.
		/// </summary>
		internal LinkAddress()
		{
			this.SetDefaultValues();
		}
		/// <summary>
		/// Reads the address from the element the reader is on; once that element's end tag is
		/// found, the reader is left on it.
		/// </summary>
		public LinkAddress(XmlReader reader)
		{
			this.Deserialize(reader);
		}

		#region Properties
		public string AddressLine1
		{
			get { return this._addressLine1; }
			set
			{
				// Strings compare by value and null differs from the empty string, so assigning
				// the same text leaves the flag alone, while replacing an empty line with null
				// sets it.
				if (this._addressLine1 != value)
					this._addressLine1Changed = true;
				this._addressLine1 = value;
			}
		}
		public string AddressLine2
		{
			get { return this._addressLine2; }
			set
			{
				if (this._addressLine2 != value)
					this._addressLine2Changed = true;
				this._addressLine2 = value;
			}
		}
		public string AddressLine3
		{
			get { return this._addressLine3; }
			set
			{
				if (this._addressLine3 != value)
					this._addressLine3Changed = true;
				this._addressLine3 = value;
			}
		}
		public string City
		{
			get { return this._city; }
			set
			{
				if (this._city != value)
					this._cityChanged = true;
				this._city = value;
			}
		}
		public string State
		{ 
			get { return this._state; }
			set
			{
				if (this._state != value)
					this._stateChanged = true;
				this._state = value; 
			}
		}
		public string Province
		{ 
			get { return this._province; }
			set
			{
				if (this._province != value)
					this._provinceChanged = true;
				this._province = value; 
			}
		}
		public string PostalCode
		{ 
			get { return this._postalCode; }
			set
			{
				if (this._postalCode != value)
					this._postalCodeChanged = true;
				this._postalCode = value; 
			}
		}
		public string Country
		{ 
			get { return this._country; }
			set
			{
				if (this._country != value)
					this._countryChanged = true;
				this._country = value; 
			}
		}
		/// <summary>
		/// True only when all eight text fields have length zero; Length is read directly, so no
		/// field may be null here.
		/// </summary>
		internal bool IsEmpty
		{
			get
			{
				if (this.AddressLine1.Length == 0 &&
					this.AddressLine2.Length == 0 &&
					this.AddressLine3.Length == 0 &&
					this.City.Length == 0 &&
					this.Country.Length == 0 &&
					this.PostalCode.Length == 0 &&
					this.Province.Length == 0 && 
					this.State.Length == 0)
					return true;
				else
					return false;
			}
		}
		#endregion

		#region IXmlSerializedClass Implementation
		public void Serialize(XmlWriter writer)
		{
			// No wrapping element is written here, so the caller supplies the enclosing address
			// element; fields go out in a fixed order, each only when its flag is set.
			if (this._addressLine1Changed)
				writer.WriteElementString("Addr1", this.AddressLine1);
			if (this._addressLine2Changed)
				writer.WriteElementString("Addr2", this.AddressLine2);
			if (this._addressLine3Changed)
				writer.WriteElementString("Addr3", this.AddressLine3);
			if (this._cityChanged)
				writer.WriteElementString("City", this.City);
			// Only one region field is written, chosen by Session.IsCanadian; a changed value in
			// the other one is not sent. State and Country are upper-cased on output, so "ma" is
			// written as "MA".
			if (Session.IsCanadian)
			{
				if (this._provinceChanged)
					writer.WriteElementString("Province", this.Province);
			}
			else
			{
				if (this._stateChanged)
					writer.WriteElementString("State", this.State.ToUpper());
			}
			if (this._postalCodeChanged)
				writer.WriteElementString("PostalCode", this.PostalCode);
			if (this._countryChanged)
				writer.WriteElementString("Country", this.Country.ToUpper());
		}
		public bool HasChanges
		{
			get
			{
				// True when at least one of the eight flags is set, whatever Session.IsCanadian
				// says.
				return this._addressLine1Changed || 
					this._addressLine2Changed || 
					this._addressLine3Changed ||
					this._cityChanged ||
					this._countryChanged ||
					this._postalCodeChanged ||
					this._provinceChanged ||
					this._stateChanged;
			}
		}
		public void Deserialize(XmlReader reader)
		{
			if (reader != null && reader.EOF == false && reader.ReadState != ReadState.Error)
			{
				// Direct children of the address element are one level deeper than the reader's
				// starting depth.
				int depth = reader.Depth + 1;
				string elementName = reader.Name;
				bool exit = false;

				while (exit == false && reader.Read())
				{
					if (reader.Depth == depth)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (reader.Name)
							{
								case "Addr1":
									ResponseHandler.ReadElementAsString(ref this._addressLine1, reader);
									break;
								case "Addr2":
									ResponseHandler.ReadElementAsString(ref this._addressLine2, reader);
									break;
								case "Addr3":
									ResponseHandler.ReadElementAsString(ref this._addressLine3, reader);
									break;
								case "City":
									ResponseHandler.ReadElementAsString(ref this._city, reader);
									break;
								case "State":
									ResponseHandler.ReadElementAsString(ref this._state, reader);
									break;
								case "Province":
									ResponseHandler.ReadElementAsString(ref this._province, reader);
									break;
								case "PostalCode":
									ResponseHandler.ReadElementAsString(ref this._postalCode, reader);
									break;
								case "Country":
									ResponseHandler.ReadElementAsString(ref this._country, reader);
									break;
							}
						}
					}
					else if (reader.Depth < depth && reader.NodeType == XmlNodeType.EndElement && reader.Name == elementName)
					{
						exit = true;
					}
				}
			}

			this.SetDefaultValues();
		}
		public void SetDefaultValues()
		{
			ResponseHandler.SetDefaultValue(ref this._addressLine1, String.Empty);
			ResponseHandler.SetDefaultValue(ref this._addressLine2, String.Empty);
			ResponseHandler.SetDefaultValue(ref this._addressLine3, String.Empty);
			ResponseHandler.SetDefaultValue(ref this._city, String.Empty);
			ResponseHandler.SetDefaultValue(ref this._state, String.Empty);
			ResponseHandler.SetDefaultValue(ref this._province, String.Empty);
			ResponseHandler.SetDefaultValue(ref this._province, String.Empty);
			ResponseHandler.SetDefaultValue(ref this._postalCode, String.Empty);
			ResponseHandler.SetDefaultValue(ref this._country, String.Empty);
		}
		#endregion 

		#region Custom Serialization / Deserialization
		public string Type {
			get { return this._type; }
			set { this._type = value; }
		}
		#endregion

		/// <summary>
		/// Copies values through the setters onto a blank address, so each field that differs from
		/// the blank address's fallback is flagged changed. Serialize on the copy then writes those
		/// fields even if the source had no changes. Type is not copied.
		/// </summary>
		internal LinkAddress Copy()
		{
			LinkAddress tempAddress = new LinkAddress();
			tempAddress.AddressLine1 = this.AddressLine1;
			tempAddress.AddressLine2 = this.AddressLine2;
			tempAddress.AddressLine3 = this.AddressLine3;
			tempAddress.City = this.City;
			tempAddress.Country = this.Country;
			tempAddress.PostalCode = this.PostalCode;
			tempAddress.Province = this.Province;
			tempAddress.State = this.State;
			return tempAddress;
		}
	}
	#endregion
}
