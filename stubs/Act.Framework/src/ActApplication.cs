/*
 * Stand-in for the CRM host program's framework (namespaces Act.*): only the types and members the
 * plug-ins call. ActApplication is the host's main window: its menu strip shows the "Connected Menus"
 * command bar, whose clicks run the registered command handlers; it logs users on and off and raises
 * the host's events on the UI thread. ActFramework is its data layer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Act.Framework;
using Act.UI.Core;

namespace Act.UI
{
    public interface IPlugin
    {
        void OnLoad(ActApplication actApp);
        void OnUnLoad();
    }

    public delegate void CommandHandler(string target);

    public enum RegisterType
    {
        Replace
    }

    public partial class ActApplication : Form
    {
        private const string LogOnCommand = "act-ui://com.act/application/menu/file/logon";
        private const string LogOffCommand = "act-ui://com.act/application/menu/file/logoff";
        private const string ExitCommand = "act-ui://com.act/application/menu/file/exit";
        private const string ContactsCommand = "act-ui://com.act/application/menu/view/contacts";
        private const string ContactListCommand = "act-ui://com.act/application/menu/view/contactlist";
        private const string CompaniesCommand = "act-ui://com.act/application/menu/view/companies";
        private const string ManageUsersCommand = "act-ui://com.act/application/menu/tools/manageusers";

        public static ActApplication Instance { get; private set; }

        private readonly Dictionary<string, CommandHandler> commands = new Dictionary<string, CommandHandler>(StringComparer.OrdinalIgnoreCase);
        private readonly MenuStrip menu = new MenuStrip();
        private readonly StatusStrip statusBar = new StatusStrip();
        private readonly ToolStripStatusLabel statusCenter = new ToolStripStatusLabel { Spring = true };
        private string lastUserLogOn;

        public event EventHandler BeforeLogon, AfterLogon, BeforeLogoff, AfterLogoff, Shutdown;
        public event EventHandler CurrentContactChanged, CurrentContactListChanged, CurrentCompanyChanged, CurrentCompanyListChanged, CurrentViewChanged;

        public ActApplication(ActFramework framework)
        {
            Instance = this;
            ActFramework = framework;
            Text = "CRM host";
            Width = 900;
            Height = 600;
            statusBar.Items.Add(statusCenter);
            Controls.Add(statusBar);
            Controls.Add(menu);
            MainMenuStrip = menu;

            Explorer = new Explorer(menu.Items);
            Core.ControlCollection bar = Explorer.CommandBarCollection["Connected Menus"].ControlCollection;
            CommandBarButton file = new CommandBarButton("&File", "", "act-ui://com.act/application/menu/file");
            file.AddSubItem(new CommandBarButton("Log &On", "", LogOnCommand));
            file.AddSubItem(new CommandBarButton("Log O&ff", "", LogOffCommand));
            file.AddSubItem(new CommandBarButton("E&xit", "", ExitCommand, true));
            bar.Add(file);
            CommandBarButton view = new CommandBarButton("&View", "", "act-ui://com.act/application/menu/view");
            view.AddSubItem(new CommandBarButton("&Contacts", "", ContactsCommand));
            view.AddSubItem(new CommandBarButton("Contact &List", "", ContactListCommand));
            view.AddSubItem(new CommandBarButton("C&ompanies", "", CompaniesCommand));
            bar.Add(view);
            CommandBarButton tools = new CommandBarButton("&Tools", "", "act-ui://com.act/application/menu/tools");
            tools.AddSubItem(new CommandBarButton("Manage &Users...", "", ManageUsersCommand));
            bar.Add(tools);
            CommandBarButton help = new CommandBarButton("&Help", "", "act-ui://com.act/application/menu/help");
            help.AddSubItem(new CommandBarButton("&About", "", "act-ui://com.act/application/menu/help/about"));
            bar.Add(help);
            RegisterCommand(ExitCommand, target => Close());
            RegisterCommand("act-ui://com.act/application/menu/help/about",
                target => MessageBox.Show(this, "Stand-in for the CRM host program.", Text));
            CreateViews();
        }

        public ActFramework ActFramework { get; private set; }

        public Explorer Explorer { get; private set; }

        public string StatusBarTextCenter
        {
            get { return statusCenter.Text; }
            set { statusCenter.Text = value; }
        }

        /// <summary>Registers (or replaces) the handler that a click on the controls with this command runs.</summary>
        public void RegisterCommand(string command, CommandHandler handler, RegisterType registerType = RegisterType.Replace)
        {
            commands[command] = handler;
            UpdateCommandState();
        }

        public void RevokeCommand(string command)
        {
            commands.Remove(command);
            UpdateCommandState();
        }

        internal bool IsCommandRegistered(string command)
        {
            return command != null && commands.ContainsKey(command);
        }

        internal void RunCommand(string command)
        {
            CommandHandler handler;
            if (command != null && commands.TryGetValue(command, out handler))
                handler(command);
        }

        internal void UpdateCommandState()
        {
            foreach (CommandBar bar in Explorer.CommandBarCollection.Bars)
                foreach (CommandBarControl control in bar.ControlCollection.ToArray())
                    control.UpdateState(this);
        }

        /// <summary>Logs the user on to the database file: BeforeLogon, the logon, AfterLogon.</summary>
        public void LogOn(string databaseFile, string userLogOn)
        {
            lastUserLogOn = userLogOn;
            Raise(BeforeLogon);
            ActFramework.LogOn(databaseFile, userLogOn);
            Text = "CRM host - " + ActFramework.CurrentUser.DisplayName;
            RevokeCommand(LogOnCommand);
            RegisterCommand(LogOffCommand, target => LogOff());
            RegisterCommand(ContactsCommand, target => UIContactManager.ShowDetailView());
            RegisterCommand(ContactListCommand, target => UIContactManager.ShowListView());
            RegisterCommand(CompaniesCommand, target => UICompanyManager.ShowListView());
            RegisterCommand(ManageUsersCommand, target =>
            {
                using (ManageUsersDialog dialog = new ManageUsersDialog(ActFramework.Users))
                    dialog.ShowDialog(this);
            });
            Raise(AfterLogon);
            LoadViews();
        }

        /// <summary>BeforeLogoff, the logoff, AfterLogoff.</summary>
        public void LogOff()
        {
            Raise(BeforeLogoff);
            ActFramework.LogOff();
            UnloadViews();
            Text = "CRM host";
            RevokeCommand(LogOffCommand);
            foreach (string command in new[] { ContactsCommand, ContactListCommand, CompaniesCommand, ManageUsersCommand })
                RevokeCommand(command);
            RegisterCommand(LogOnCommand, target => LogOn(ActFramework.Database.File, lastUserLogOn));
            Raise(AfterLogoff);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && ActFramework.IsLoggedOn)
                LogOff();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Raise(Shutdown);
            base.OnFormClosed(e);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
