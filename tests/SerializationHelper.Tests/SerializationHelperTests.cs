/*
 * Runs the program's entry point on its own STA thread, presses one button on the window it opens,
 * and reads the outcome the program leaves under the current user's registry key. RunAndPress
 * waits for the program to exit before reading, so each press sees the value written by its own
 * run.
 */
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace SerializationHelper.Tests
{
    public class SerializationHelperTests
    {
        private const string KeyPath = @"Software\ACT! Link for Use With QuickBooks 4.0 Gold\RegistrationData";

        // Runs the program's Main and presses the named button of the registration page it shows.
        private static string RunAndPress(string buttonName)
        {
            Thread program = new Thread(() => Assembly.Load("SerializationHelper").EntryPoint.Invoke(null, new object[] { new string[0] }));
            program.SetApartmentState(ApartmentState.STA);
            program.Start();
            Form page = null;
            // Polls every 100 ms until a form is open or the program has ended; if several forms
            // are open, the last one is kept.
            while (page == null && program.IsAlive)
            {
                Thread.Sleep(100);
                foreach (Form open in Application.OpenForms) page = open;
            }
            Assert.NotNull(page);
            // The button is found by its control name, for example back, and clicked on the
            // program's UI thread.
            page.Invoke(new MethodInvoker(() => ((Button)page.Controls[buttonName]).PerformClick()));
            // The program must exit within 10 seconds of the click, so the registry is read only
            // after that run has written to it.
            Assert.True(program.Join(10000));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return (string)key.GetValue("Complete");
            }
        }

        [Fact]
        public void RecordsTheRegistrationPageOutcome()
        {
            // Back records Back, while next and cancel both record No.
            Assert.Equal("Back", RunAndPress("back"));
            Assert.Equal("No", RunAndPress("next"));
            Assert.Equal("No", RunAndPress("cancel"));
        }
    }
}
