using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using QuickbooksConnector;
using Xunit;
using static ERPAdaptor.Tests.AccountingMenuTests;

namespace ERPAdaptor.Tests
{
    /// <summary>
    /// Setup with its connection test, the connect at logon and Remove connection, worked through the
    /// accounting menu and the wizard's windows in the shared host. Each test leaves no connector behind.
    /// </summary>
    public class SetupConnectionTests
    {
        private const string Setup = "Set&up Link...", Help = "Accounting Link &Help", Remove = "&Remove Link Connection...";
        private static readonly ResourceManager Strings = new ResourceManager("ERPAdaptor.ERPStrings", typeof(ERPAdaptor).Assembly);

        /// <summary>Clicks the window's visible button of that text (without its "&amp;"); it may open modal windows.</summary>
        internal static void Press(Form form, string text)
        {
            Button button = null;
            Ui(() => button = All<Button>(form).Single(b => b.Visible && b.Text.Replace("&", "") == text));
            App.BeginInvoke((MethodInvoker)button.PerformClick);
        }

        internal static T[] All<T>(Control parent) where T : Control
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All<Control>(c))).OfType<T>().ToArray();
        }

        private static void Until(Func<bool> condition, string what)
        {
            for (int i = 0; i < 600 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition(), what);
        }

        /// <summary>Waits until a visible window of the type shows (and the condition holds for it).</summary>
        internal static T Await<T>(Func<T, bool> condition = null) where T : Form
        {
            T form = null;
            Until(() =>
            {
                Ui(() => form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (condition == null || condition(f))));
                return form != null;
            }, typeof(T).Name + " shows");
            return form;
        }

        /// <summary>Whether the accounting menu offers Remove; while logon rebuilds it there may be none.</summary>
        private static bool Connected()
        {
            bool connected = false;
            Ui(() => connected = AccountingMenu()?.DropDownItems.OfType<ToolStripMenuItem>().Any(i => i.Enabled && i.Text == Remove) == true);
            return connected;
        }

        /// <summary>Opens the wizard, picks the company file that the back office lists, and runs the connection test from the driver page.</summary>
        private static Setup_DriverSelection StartSetup(string companyFile)
        {
            // The list of company files is machine-wide: the file is listed only while the list is read.
            RegistryKey finder = Registry.CurrentUser.CreateSubKey(@"Software\Intuit\QuickBooksCommon\QBFinder");
            object listed = finder.GetValue("0");
            finder.SetValue("0", companyFile);
            Press(ClickToModal(null, Setup), "Next >");
            Setup_DriverSelection driver = Await<Setup_DriverSelection>();
            // The connector's RTF description keeps its non-ASCII provider sign.
            Ui(() => Assert.Contains(All<Label>(driver), l => l.Text.Contains("Ltd\u2122")));
            Press(driver, "Browse...");
            // The list shows the file; a connection string it does not hold leaves nothing selected, so the user picks it.
            ModifyConnectionForm files = Await<ModifyConnectionForm>();
            if (listed != null)
                finder.SetValue("0", listed);
            finder.Close();
            Ui(() => { });
            Ui(() => Find<ListBox>(files).SelectedIndex = 0);
            Ui(() => Assert.Equal(Path.GetFileName(companyFile), Find<ListBox>(files).Text));
            Press(files, "OK");
            Until(() => { string shown = null; Ui(() => shown = All<TextBox>(driver).Single().Text); return shown == companyFile; }, "company file chosen");
            Press(driver, "Next >");
            return driver;
        }

        /// <summary>The feedback of the failed step shows its cause and solution.</summary>
        private static Setup_ConnectionTestFeedback Feedback(int step)
        {
            Setup_ConnectionTestFeedback feedback = Await<Setup_ConnectionTestFeedback>();
            string[] texts = null;
            Ui(() => texts = All<Label>(feedback).Select(l => l.Text).ToArray());
            Assert.Contains(Strings.GetString("QBConnectionTest-Step" + step + "-Diag-Causes"), texts);
            Assert.Contains(Strings.GetString("QBConnectionTest-Step" + step + "-Diag-Solutions"), texts);
            return feedback;
        }

        [Fact]
        public void SetupConnectsAtLogonAndRemoveTakesTheConnectorAway()
        {
            // The back office's window step always fails here; going on finishes the wizard, which saves and connects.
            StartSetup(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleCompany.xml"));
            Press(Feedback(1), "Go on");
            Press(Await<Setup_LinkBehavior>(), "Next >");
            Press(Await<Setup_FieldMapping>(), "Next >");
            Press(Await<Setup_Summary>(), "Finish");
            Until(Connected, "connected after setup");
            // Logon connects the saved connector while the connecting dialog shows.
            Click("&File", "Log O&ff");
            App.BeginInvoke((MethodInvoker)(() => MenuItem("&File", "Log &On").PerformClick()));
            Await<ConnectingDialog>();
            Until(Connected, "connected at logon");
            // The ticked connector goes (the tick as the grid's click handler sets it); the menus fall back.
            Form dialog = ClickToModal(null, Remove);
            Ui(() => Find<DataGridView>(dialog).Rows[0].Cells[0].Value = true);
            Press(dialog, "Remove");
            Press(Await<Form>(f => f != dialog && f.Modal), "Yes");
            Until(() => Enabled().SequenceEqual(new[] { Setup, Help }), "menus back to Setup and Help");
            Ui(() => Assert.Equal(0, Find<DataGridView>(dialog).Rows.Count));
            Ui(dialog.Close);
            Assert.Null(SavedConnector());
        }

        [Fact]
        public void AFailedConnectionTestShowsCauseAndSolutionAndStopSavesNothing()
        {
            Setup_DriverSelection driver = StartSetup(Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N") + ".xml"));
            Setup_ConnectionTestFeedback feedback = Feedback(0);
            Press(feedback, "Stop");
            Until(() => { bool shown = true; Ui(() => shown = feedback.Visible); return !shown; }, "feedback closed");
            Ui(() => Assert.True(driver.Visible));
            Press(driver, "Cancel");
            Press(Await<Setup_ConfirmationPrompt>(), "Yes");
            WizardClosed();
            Assert.Equal(new[] { Setup, Help }, Enabled());
            Assert.Null(SavedConnector());
        }

        /// <summary>Waits until no page of the setup wizard shows.</summary>
        internal static void WizardClosed()
        {
            Until(() => { bool open = true; Ui(() => open = Application.OpenForms.OfType<SetupPage>().Any(f => f.Visible)); return !open; }, "wizard closed");
        }

        /// <summary>The active connector as saved, read afresh from the database, or null.</summary>
        internal static ConnectorFacade SavedConnector()
        {
            ConnectorFacade saved = null;
            Ui(() =>
            {
                ConnectorFacadeList list = new ConnectorFacadeList(ERPAdaptor.Instance());
                list.InitializeFacade();
                saved = list.ActiveConnector();
            });
            return saved;
        }
    }
}
