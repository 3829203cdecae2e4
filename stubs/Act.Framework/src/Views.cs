/*
 * Stand-in for the CRM host's views and UI managers. The main window shows one view at a time: the
 * contact list, the company list (grids of the current lists, whose columns are the lists' field
 * descriptors), the contact detail view (the current contact's fields above the tab control "Tabs" in
 * the panel "PanelTabs", where plug-ins add tabs) and the company detail view. The View menu and the UI
 * managers switch views; each switch raises CurrentViewChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.UI.LayoutDesigner;

namespace Act.UI.LayoutDesigner
{
    public enum LayoutType
    {
        Form,
        ContactDetailPlugin,
        TemporaryContactDetailPlugin
    }

    public class LayoutFileInfo
    {
        public LayoutType layoutType;

        public string Name;

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Act.UI
{
    public interface IView
    {
        string InterfaceDisplayName();

        void OnViewActivate();
    }

    public interface IEnsureValidEntity
    {
        bool EnsureValidEntity();
    }

    /// <summary>What the user is looking at: the current contact, the current lists and the query behind the contact list.</summary>
    public class ActApplicationState
    {
        public delegate void LayoutChangeHandler(LayoutFileInfo layoutFileInfo);

        private readonly ActApplication app;

        internal ActApplicationState(ActApplication app)
        {
            this.app = app;
        }

        /// <summary>Raised when a layout is edited or another one is loaded; the single layout here never changes.</summary>
        public event LayoutChangeHandler LayoutChanged, LayoutLoaded;

        public Contact CurrentContact { get; private set; }

        public Company CurrentCompany { get; private set; }

        public ContactList CurrentContactList { get; private set; }

        public object CurrentContactQuery { get; private set; }

        public CompanyList CurrentCompanyList { get; private set; }

        public void SetCurrentContactList(ContactList list, object query)
        {
            CurrentContactList = list;
            CurrentContactQuery = query;
            app.OnCurrentContactListChanged();
            if (list == null || CurrentContact == null || IndexOf(list, CurrentContact) < 0)
                SetCurrentContact(list != null && list.Count > 0 ? list[0] : null);
        }

        internal void SetCurrentCompanyList(CompanyList list)
        {
            CurrentCompanyList = list;
            app.OnCurrentCompanyListChanged();
            SetCurrentCompany(list != null && list.Count > 0 ? list[0] : null);
        }

        internal void SetCurrentContact(Contact contact)
        {
            CurrentContact = contact;
            app.OnCurrentContactChanged();
        }

        internal void SetCurrentCompany(Company company)
        {
            CurrentCompany = company;
            app.OnCurrentCompanyChanged();
        }

        /// <summary>Takes the current contact and company afresh from their lists, once those are read again.</summary>
        internal void ReloadCurrent()
        {
            int contact = CurrentContactList == null ? -1 : IndexOf(CurrentContactList, CurrentContact);
            if (contact >= 0)
                CurrentContact = CurrentContactList[contact];
            int company = CurrentCompanyList == null ? -1 : IndexOf(CurrentCompanyList, CurrentCompany);
            if (company >= 0)
                CurrentCompany = CurrentCompanyList[company];
        }

        internal static int IndexOf(MutableEntityList list, MutableEntity entity)
        {
            for (int i = 0; entity != null && i < list.Count; i++)
                if (list[i].ID == entity.ID)
                    return i;
            return -1;
        }
    }

    /// <summary>A grid of the current contact or company list.</summary>
    internal class EntityListView : UserControl, IView
    {
        private readonly string displayName;
        private readonly Func<MutableEntityList> list;
        private readonly Action<int> open;
        private static readonly Image NoImage = new Bitmap(1, 1);
        private readonly DataGridView grid = new DataGridView();
        private MutableEntityList shown;

        internal EntityListView(string name, string displayName, Func<MutableEntityList> list, Action<int> open)
        {
            Name = name;
            this.displayName = displayName;
            this.list = list;
            this.open = open;
            Dock = DockStyle.Fill;
            grid.Dock = DockStyle.Fill;
            grid.AutoGenerateColumns = false;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.CellDoubleClick += (sender, e) =>
            {
                if (e.RowIndex >= 0)
                    this.open(e.RowIndex);
            };
            // An empty picture cell shows nothing (not the "missing image" sign).
            grid.CellFormatting += (sender, e) =>
            {
                if (e.Value == null && grid.Columns[e.ColumnIndex] is DataGridViewImageColumn)
                {
                    e.Value = NoImage;
                    e.FormattingApplied = true;
                }
            };
            Controls.Add(grid);
        }

        public string InterfaceDisplayName()
        {
            return displayName;
        }

        /// <summary>Binds the current list and makes one column per field descriptor (pictures for image fields).</summary>
        public void OnViewActivate()
        {
            if (shown != null)
                shown.ListChanged -= OnListChanged;
            shown = list();
            grid.DataSource = null;
            grid.Columns.Clear();
            if (shown == null)
                return;
            foreach (PropertyDescriptor field in shown.FieldDescriptors)
            {
                if (field == null)
                    continue;
                DataGridViewColumn column;
                if (typeof(Image).IsAssignableFrom(field.PropertyType))
                {
                    column = new DataGridViewImageColumn { Width = 28, ToolTipText = field.DisplayName };
                }
                else
                    column = new DataGridViewTextBoxColumn { HeaderText = field.DisplayName, Width = 150 };
                column.DataPropertyName = field.Name;
                grid.Columns.Add(column);
            }
            grid.DataSource = shown;
            shown.ListChanged += OnListChanged;
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.PropertyDescriptorChanged)
                BeginInvoke(new MethodInvoker(OnViewActivate));
        }
    }

    /// <summary>The fields of the current contact or company, with buttons to the previous and next record of the list.</summary>
    internal class EntityDetailView : UserControl, IView
    {
        private readonly string displayName;
        private readonly Func<MutableEntityList> list;
        private readonly Func<MutableEntity> current;
        private readonly Action<int> select;
        private readonly Func<MutableEntityFieldDescriptor[]> fields;
        private readonly TableLayoutPanel values = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 4 };
        private readonly Label position = new Label { AutoSize = true, Padding = new Padding(6) };

        internal EntityDetailView(string name, string displayName, Func<MutableEntityList> list, Func<MutableEntity> current, Action<int> select,
            Func<MutableEntityFieldDescriptor[]> fields, bool withTabs)
        {
            Name = name;
            this.displayName = displayName;
            this.list = list;
            this.current = current;
            this.select = select;
            this.fields = fields;
            Dock = DockStyle.Fill;

            if (withTabs)
            {
                Panel panelTabs = new Panel { Name = "PanelTabs", Dock = DockStyle.Fill };
                Tabs = new TabControl { Name = "Tabs", Dock = DockStyle.Fill };
                Tabs.TabPages.Add(new TabPage("Notes"));
                panelTabs.Controls.Add(Tabs);
                Controls.Add(panelTabs);
            }
            Controls.Add(values);
            FlowLayoutPanel navigation = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            Button previous = new Button { Text = "< Previous", AutoSize = true };
            Button next = new Button { Text = "Next >", AutoSize = true };
            previous.Click += delegate { Step(-1); };
            next.Click += delegate { Step(1); };
            navigation.Controls.AddRange(new Control[] { previous, next, position });
            Controls.Add(navigation);
        }

        internal TabControl Tabs { get; private set; }

        public string InterfaceDisplayName()
        {
            return displayName;
        }

        /// <summary>Shows the current record's fields.</summary>
        public void OnViewActivate()
        {
            MutableEntity entity = current();
            MutableEntityList records = list();
            values.SuspendLayout();
            values.Controls.Clear();
            if (entity != null)
                foreach (MutableEntityFieldDescriptor field in fields())
                    if (field.PropertyType == typeof(string))
                    {
                        values.Controls.Add(new Label { Text = field.DisplayName + ":", AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
                        values.Controls.Add(new Label { Text = (string)field.GetValue(entity), AutoSize = true, MinimumSize = new Size(220, 0) });
                    }
            values.ResumeLayout();
            position.Text = entity == null || records == null ? "No record"
                : string.Format("Record {0} of {1}", ActApplicationState.IndexOf(records, entity) + 1, records.Count);
        }

        private void Step(int step)
        {
            MutableEntityList records = list();
            if (records == null || records.Count == 0)
                return;
            int index = ActApplicationState.IndexOf(records, current()) + step;
            select(Math.Max(0, Math.Min(records.Count - 1, index)));
        }
    }

    public class UIContactManager
    {
        private readonly ActApplication app;

        internal UIContactManager(ActApplication app)
        {
            this.app = app;
        }

        public void ShowListView()
        {
            app.ShowView(app.ContactListView);
        }

        public void ShowDetailView()
        {
            app.ShowView(app.ContactDetailView);
        }

        /// <summary>Makes the contact current and shows it in the detail view.</summary>
        public void ShowContact(Contact contact)
        {
            app.ApplicationState.SetCurrentContact(contact);
            ShowDetailView();
        }
    }

    public class UICompanyManager
    {
        private readonly ActApplication app;

        internal UICompanyManager(ActApplication app)
        {
            this.app = app;
        }

        public void ShowListView()
        {
            app.ShowView(app.CompanyListView);
        }

        public void ShowDetailView()
        {
            app.ShowView(app.CompanyDetailView);
        }
    }

    public class UILookupManager
    {
        private readonly ActApplication app;

        internal UILookupManager(ActApplication app)
        {
            this.app = app;
        }

        /// <summary>Makes all contacts the current contact list.</summary>
        public void LookupAllContacts()
        {
            app.ApplicationState.SetCurrentContactList(app.ActFramework.Contacts.GetContacts(null), null);
        }

        /// <summary>Lets the user build a query (starting from the given criteria); on OK returns its criteria.</summary>
        public DialogResult ShowAdvancedQuery(Criteria[] criteria, out Criteria[] result)
        {
            using (AdvancedQueryDialog dialog = new AdvancedQueryDialog(app.ActFramework, criteria))
            {
                DialogResult answer = dialog.ShowDialog(app);
                result = answer == DialogResult.OK ? dialog.Result : null;
                return answer;
            }
        }
    }

    public class UILayoutDesignerManager
    {
        private readonly ActApplication app;

        internal UILayoutDesignerManager(ActApplication app)
        {
            this.app = app;
        }

        /// <summary>The layout in use for the given kind of window: here always the one contact detail layout.</summary>
        public LayoutFileInfo GetCurrentLayout(LayoutType type)
        {
            return new LayoutFileInfo { layoutType = LayoutType.ContactDetailPlugin, Name = "Contact Detail" };
        }

        /// <summary>Adds the tab to the contact detail view's tabs.</summary>
        public void AddTabToCurrentLayout(TabPage tab)
        {
            if (!app.ContactDetailView.Tabs.TabPages.Contains(tab))
                app.ContactDetailView.Tabs.TabPages.Add(tab);
        }
    }

    public partial class ActApplication
    {
        private const string ContactListViewName = "Act.UI.IContactListView";
        private const string ContactDetailViewName = "Act.UI.IContactDetailView";
        private const string CompanyListViewName = "Act.UI.ICompanyListView";
        private const string CompanyDetailViewName = "Act.UI.ICompanyDetailView";

        private readonly Panel viewHost = new Panel { Dock = DockStyle.Fill };

        public ActApplicationState ApplicationState { get; private set; }

        public UIContactManager UIContactManager { get; private set; }

        public UICompanyManager UICompanyManager { get; private set; }

        public UILookupManager UILookupManager { get; private set; }

        public UILayoutDesignerManager UILayoutDesignerManager { get; private set; }

        public IView CurrentView { get; private set; }

        /// <summary>The interface name of the current view, e.g. "Act.UI.IContactDetailView".</summary>
        public string CurrentViewName
        {
            get { return CurrentView == null ? null : ((Control)CurrentView).Name; }
        }

        internal EntityListView ContactListView { get; private set; }

        internal EntityListView CompanyListView { get; private set; }

        internal EntityDetailView ContactDetailView { get; private set; }

        internal EntityDetailView CompanyDetailView { get; private set; }

        private void CreateViews()
        {
            ApplicationState = new ActApplicationState(this);
            UIContactManager = new UIContactManager(this);
            UICompanyManager = new UICompanyManager(this);
            UILookupManager = new UILookupManager(this);
            UILayoutDesignerManager = new UILayoutDesignerManager(this);

            ContactListView = new EntityListView(ContactListViewName, "Contact List", () => ApplicationState.CurrentContactList,
                row => UIContactManager.ShowContact(ApplicationState.CurrentContactList[row]));
            CompanyListView = new EntityListView(CompanyListViewName, "Company List", () => ApplicationState.CurrentCompanyList,
                row =>
                {
                    ApplicationState.SetCurrentCompany(ApplicationState.CurrentCompanyList[row]);
                    UICompanyManager.ShowDetailView();
                });
            ContactDetailView = new EntityDetailView(ContactDetailViewName, "Contact Detail", () => ApplicationState.CurrentContactList,
                () => ApplicationState.CurrentContact, row => ApplicationState.SetCurrentContact(ApplicationState.CurrentContactList[row]),
                () => ActFramework.Contacts.GetMutableEntityFieldDescriptors(), true);
            CompanyDetailView = new EntityDetailView(CompanyDetailViewName, "Company Detail", () => ApplicationState.CurrentCompanyList,
                () => ApplicationState.CurrentCompany, row => ApplicationState.SetCurrentCompany(ApplicationState.CurrentCompanyList[row]),
                () => ActFramework.Companies.GetMutableEntityFieldDescriptors(), false);
            Controls.Add(viewHost);
            viewHost.BringToFront();
            // Data reloaded with its events (as after an update) shows in the open views.
            ActFramework.SchemaMetaData.SchemaChanged += RefreshLoadedViews;
        }

        /// <summary>After logon: all contacts and companies become the current lists and the contact detail view shows.</summary>
        private void LoadViews()
        {
            ApplicationState.SetCurrentCompanyList(ActFramework.Companies.Query(null, null, null));
            ApplicationState.SetCurrentContactList(ActFramework.Contacts.GetContacts(null), null);
            UIContactManager.ShowDetailView();
        }

        /// <summary>After logoff: no view, no current lists.</summary>
        private void UnloadViews()
        {
            viewHost.Controls.Clear();
            CurrentView = null;
            ApplicationState.SetCurrentContactList(null, null);
            ApplicationState.SetCurrentCompanyList(null);
        }

        internal void ShowView(IView view)
        {
            // Plug-ins also ask for a view from their worker threads; the window changes on its own thread.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ShowView(view)));
                return;
            }
            viewHost.Controls.Clear();
            viewHost.Controls.Add((Control)view);
            CurrentView = view;
            view.OnViewActivate();
            Raise(CurrentViewChanged);
        }

        /// <summary>Reads the current lists and records again and redraws the current view.</summary>
        public void RefreshLoadedViews()
        {
            // Also reached from worker threads (SchemaChanged during an update): the lists are bound to this window's grids.
            // Posted, not waited for: the worker may hold a lock that this window's thread is waiting for.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(RefreshLoadedViews));
                return;
            }
            if (ApplicationState.CurrentContactList != null)
                ApplicationState.CurrentContactList.Refresh();
            if (ApplicationState.CurrentCompanyList != null)
                ApplicationState.CurrentCompanyList.Refresh();
            ApplicationState.ReloadCurrent();
            if (CurrentView != null)
                CurrentView.OnViewActivate();
        }

        internal void OnCurrentContactChanged()
        {
            if (CurrentView == ContactDetailView)
                ContactDetailView.OnViewActivate();
            Raise(CurrentContactChanged);
        }

        internal void OnCurrentCompanyChanged()
        {
            if (CurrentView == CompanyDetailView)
                CompanyDetailView.OnViewActivate();
            Raise(CurrentCompanyChanged);
        }

        internal void OnCurrentContactListChanged()
        {
            if (CurrentView == ContactListView)
                ContactListView.OnViewActivate();
            Raise(CurrentContactListChanged);
        }

        internal void OnCurrentCompanyListChanged()
        {
            if (CurrentView == CompanyListView)
                CompanyListView.OnViewActivate();
            Raise(CurrentCompanyListChanged);
        }
    }
}
