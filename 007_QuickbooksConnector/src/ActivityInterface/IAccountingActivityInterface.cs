/*
 * COM-visible IDispatch contract with strings marshalled as wide-character pointers:
 * AccountingTypes passes type XML through a ref string, and AccountingQuery returns its answer
 * through result.
 */
using System.Runtime.InteropServices;

namespace QuickbooksConnector.ActivityInterface
{
  [GuidAttribute("A6779B5C-B1A2-4c57-8227-22C9DB67664D")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IAccountingActivityInterface
  {
    #region Lookups

    void AccountingTypes([MarshalAs(UnmanagedType.LPWStr)]ref string TypeXML);

    #endregion

    void AccountingQuery([MarshalAs(UnmanagedType.LPWStr)]string query,
    [MarshalAs(UnmanagedType.LPWStr)]ref string result);

  }
}
