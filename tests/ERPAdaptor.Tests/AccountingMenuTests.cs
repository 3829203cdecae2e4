using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Users;
using Act.UI;
using Microsoft.Win32;
using QuickbooksConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ERPAdaptor.Tests
{
    /// <summary>
    /// Starts the host as the host program does (a new database in a temporary folder, the install path at this
    /// folder, 002 and 007 loaded, the main window on its own UI thread, user Pat logged on) and works the
    /// accounting menu through the main window's menu strip. No connector is set up in the new database.
    /// </summary>
    public class AccountingMenuTests
    {
        private const string Setup = "Set&up Link...", Help = "Accounting Link &Help";
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        internal static readonly ActApplication App = StartHost();

        private static ActApplication StartHost()
        {
            string data = Path.Combine(Path.GetTempPath(), "erp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            EventHandler remove = delegate { try { Directory.Delete(data, true); } catch (IOException) { } };
            AppDomain.CurrentDomain.DomainUnload += remove;
            AppDomain.CurrentDomain.ProcessExit += remove;
            string bin = Bin; // the UI thread may not touch this class's statics while they are being set
            ActApplication app = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                // Other test projects set the install path too: it is ours only while the plug-ins read it. As at the
                // host program's start the key is closed (written) before the plug-ins open it under their own spelling.
                object old;
                using (RegistryKey install = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ACT\Install"))
                {
                    old = install.GetValue("InstallPath");
                    install.SetValue("InstallPath", bin);
                }
                app = new ActApplication(new ActFramework());
                foreach (IPlugin plugin in new IPlugin[] { new ERPAdaptor(), new QuickbooksPlugin() })
                    plugin.OnLoad(app);
                if (old != null)
                    using (RegistryKey install = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ACT\Install"))
                        install.SetValue("InstallPath", old);
                app.Shown += delegate { shown.Set(); };
                Application.Run(app);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            if (!shown.WaitOne(60000))
                throw new TimeoutException("The main window did not show.");
            Ui(() => app.LogOn(Path.Combine(data, "Test.db"), "Pat"), app);
            return app;
        }

        /// <summary>Runs the action on the UI thread; a modal window left open there fails the test instead of hanging it.</summary>
        internal static void Ui(Action action, ActApplication app = null)
        {
            Exception error = null;
            IAsyncResult done = (app ?? App).BeginInvoke((MethodInvoker)delegate
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            Assert.True(done.AsyncWaitHandle.WaitOne(60000), "The UI thread is held, e.g. by a modal window.");
            if (error != null)
                throw new InvalidOperationException("Failed on the UI thread", error);
        }

        private static ToolStripMenuItem Item(ToolStripItemCollection items, string text)
        {
            return items.OfType<ToolStripMenuItem>().SingleOrDefault(i => i.Text == text);
        }

        internal static ToolStripMenuItem AccountingMenu()
        {
            return App.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SingleOrDefault(m => Item(m.DropDownItems, Help) != null);
        }

        /// <summary>Chooses the item of the menu (null: the accounting menu), as the user would.</summary>
        internal static void Click(string menu, string item)
        {
            Ui(() => MenuItem(menu, item).PerformClick());
        }

        internal static ToolStripMenuItem MenuItem(string menu, string item)
        {
            return Item((menu == null ? AccountingMenu() : Item(App.MainMenuStrip.Items, menu)).DropDownItems, item);
        }

        /// <summary>The accounting menu's commands the user can choose.</summary>
        internal static string[] Enabled()
        {
            string[] enabled = null;
            Ui(() => enabled = AccountingMenu().DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Enabled).Select(i => i.Text).ToArray());
            return enabled;
        }

        [Fact]
        public void LogonBuildsTheAccountingMenuAndLogoffRemovesIt()
        {
            Assert.Equal(new[] { Setup, Help }, Enabled());
            Ui(() => Assert.Equal("&Help", App.MainMenuStrip.Items[App.MainMenuStrip.Items.Count - 1].Text));
            Click("&File", "Log O&ff");
            Ui(() => Assert.Null(AccountingMenu()));
            Click("&File", "Log &On");
            Assert.Equal(new[] { Setup, Help }, Enabled());
        }

        [Fact]
        public void ListViewsShowTheLinkedIconColumn()
        {
            Func<int> linkedColumn = () =>
            {
                int index = -1;
                Ui(() => { }); // the columns are added through BeginInvoke
                Ui(() => index = Find<DataGridView>(App).Columns.OfType<DataGridViewImageColumn>().Single(c => c.ToolTipText == "Backoffice Linked").Index);
                return index;
            };
            Click("&View", "Contact &List");
            Assert.Equal(2, linkedColumn());
            Click("&View", "C&ompanies");
            Assert.Equal(0, linkedColumn());
            Click("&View", "&Contacts");
        }

        /// <summary>Chooses the item, which opens a modal window, and returns that window once it shows.</summary>
        internal static Form ClickToModal(string menu, string item)
        {
            Form[] open = null; // a window of an earlier step may still be closing
            Ui(() => open = Application.OpenForms.OfType<Form>().ToArray());
            App.BeginInvoke((MethodInvoker)(() => MenuItem(menu, item).PerformClick()));
            Form modal = null;
            for (int i = 0; i < 600 && modal == null; i++, Thread.Sleep(100))
                Ui(() => modal = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Modal && !open.Contains(f)));
            Assert.NotNull(modal);
            return modal;
        }

        internal static T Find<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }

        [Fact]
        public void PermissionChangeSwitchesMenusAndTellsTheActivityPlugins()
        {
            List<MenuState> told = new List<MenuState>();
            ActMessageHandler.AsyncMenuEventHandler listener = (sender, e) => told.Add(e.enumMenuState);
            ActMessageHandler.PluginMenuEventHandler += listener; // as 001's AccountingPluginBase listens
            Form dialog = ClickToModal("&Tools", "Manage &Users...");
            try
            {
                CheckedListBox users = Find<CheckedListBox>(dialog);
                int pat = -1;
                Ui(() => pat = users.Items.Cast<object>().ToList().FindIndex(u => u.ToString().StartsWith("Pat Morgan")));
                Ui(() => users.SetItemChecked(pat, false));
                Assert.Equal(new[] { Help }, Enabled());
                Assert.NotEmpty(told);
                Assert.All(told, state => Assert.Equal(MenuState.HelpOnly, state));
                told.Clear();
                Ui(() => users.SetItemChecked(pat, true));
                Assert.Equal(new[] { Setup, Help }, Enabled());
                Assert.NotEmpty(told);
                Assert.All(told, state => Assert.Equal(MenuState.HelpAndSetupOnly, state));
            }
            finally
            {
                ActMessageHandler.PluginMenuEventHandler -= listener;
                Ui(dialog.Close);
            }
        }

        [Fact]
        public void MenusFollowTheUsersRoleAndPermission()
        {
            ActFramework framework = App.ActFramework;
            User user = framework.CurrentUser;
            Role role = user.Role;
            Action refresh = () => Ui(() => MenuHandler.GetMenuHandler(ERPAdaptor.Instance()).RefreshMenus());
            try
            {
                foreach (Role limited in new[] { framework.Roles.Role_Browse, framework.Roles.Role_Restricted })
                {
                    user.Role = limited;
                    refresh();
                    Assert.Equal(new[] { Help }, Enabled());
                }
                user.Role = role;
                user.SetUseAccountingLink(framework.Users, false);
                refresh();
                Assert.Equal(new[] { Help }, Enabled());
            }
            finally
            {
                user.Role = role;
                user.SetUseAccountingLink(framework.Users, true);
            }
            refresh();
            Assert.Equal(new[] { Setup, Help }, Enabled());
        }

        [Fact]
        public void HelpOpensTheCompiledHelpFileInTheViewer()
        {
            // 002 opens the help file with Help.ShowHelp; Mono starts the viewer MONO_HELP_VIEWER names with the file's path.
            string viewer = Path.Combine(Path.GetTempPath(), "viewer-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > \"$0.arg\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            try
            {
                Click(null, Help);
                for (int i = 0; i < 600 && !File.Exists(viewer + ".arg"); i++)
                    Thread.Sleep(100);
                string helpFile = File.ReadAllText(viewer + ".arg").Trim();
                Assert.Equal(Bin + "/Plugins/Account.chm", helpFile);
                Assert.Equal("ITSF", new string(File.ReadAllText(helpFile).Take(4).ToArray()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
                File.Delete(viewer);
                File.Delete(viewer + ".arg");
            }
        }
    }
}
