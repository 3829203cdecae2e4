using System;
using System.Globalization;

namespace QuickbooksConnector
{
	/// <summary>
	///  This object uses the Framework to decipher and describe errors sent back from Quickbooks 
	/// </summary>
	public sealed class ComError
	{
		private ComError()
		{
		}

		public static int HResultCode(Int32 hResult)
		{
			//to get the actual error, you need to get the last 16 bits
			//you can do this by doing an and operation with the hex number
			//indicated by the last 16 0's in the HResult 
			//i.e. HexResult = 8004 0400
			//HResult = 1000 0000 0000 0100 0000 0100 0000 0000
			//Hex Error = 0000 0000 0000 0100 0000 0100 0000 0000
			//because we and with the error code marked by the 16 1's
			//this shows us the actual error code, in this case hex 0400
			//this in decimal is 1024, which equals a error code of 1024
			//to learn more, please go to the msdn entry on HRESULT

			return hResult & 0xFFFF;
		}

		/// <summary>
		///  Tells if an HRESULT returned back from a failure or success
		/// </summary>
		/// <param name="hResult">The HResult returned</param>
		/// <returns>TRUE if a failure, FALSE if an success</returns>
		public static bool HResultFailed(Int32 hResult)
		{
			//anything that is less than 0 is a failure
			return hResult < 0;
		}

		public static string FormatErrorText(string message, Int32 hResult)
		{
			return string.Format(CultureInfo.CurrentCulture, "COM Error:  {0}\r\n{1}", HResultCode(hResult), message);
		}
	}
}
