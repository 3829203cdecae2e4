/*
 * Shows a dialog, then stores its returned choice as the Complete value under a current-user
 * registry key.
 */
using Microsoft.Win32;
namespace SerializationHelper
{
class SerializationHelper
{
static void Main(string[] args)
{
RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\ACT! Link for Use With QuickBooks 4.0 Gold\RegistrationData");
Decrypt.Shim shim = new Decrypt.Shim();
long result = shim.ShowDialog(234);
if (rk != null)
{
// Results other than 0, 1 or 2 leave Complete unchanged.
if (result == 0)
{
rk.SetValue("Complete", "No");
}
if (result == 1)
{
rk.SetValue("Complete", "Yes");
}
if (result == 2)
{
rk.SetValue("Complete", "Back");
}
}
}
}
}
