/*
 * Stand-in for the CRM host's command bars: the "Connected Menus" bar is the main window's menu strip.
 * Each control carries a command name; a click runs the handler registered for it with
 * ActApplication.RegisterCommand, and a control is enabled while its command is registered (a menu on
 * the bar also while one of its items is enabled).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Act.UI
{
    public class Explorer
    {
        internal Explorer(ToolStripItemCollection menuItems)
        {
            CommandBarCollection = new Core.CommandBarCollection();
            CommandBarCollection.Add(new Core.CommandBar("Connected Menus", menuItems));
        }

        public Core.CommandBarCollection CommandBarCollection { get; private set; }
    }
}

namespace Act.UI.Core
{
    public class CommandBarCollection
    {
        private readonly Dictionary<string, CommandBar> bars = new Dictionary<string, CommandBar>(StringComparer.OrdinalIgnoreCase);

        public CommandBar this[string name]
        {
            get
            {
                CommandBar bar;
                return bars.TryGetValue(name, out bar) ? bar : null;
            }
        }

        internal void Add(CommandBar bar)
        {
            bars[bar.Name] = bar;
        }

        internal IEnumerable<CommandBar> Bars
        {
            get { return bars.Values; }
        }
    }

    public class CommandBar
    {
        internal CommandBar(string name, ToolStripItemCollection items)
        {
            Name = name;
            ControlCollection = new ControlCollection(items) { IsBar = true };
        }

        public string Name { get; private set; }

        public ControlCollection ControlCollection { get; private set; }
    }

    /// <summary>The controls of a bar or the sub-items of a button, shown in a tool strip item list; keys (commands) ignore case.</summary>
    public class ControlCollection
    {
        private readonly List<CommandBarControl> controls = new List<CommandBarControl>();
        private readonly ToolStripItemCollection items;

        internal ControlCollection(ToolStripItemCollection items)
        {
            this.items = items;
        }

        /// <summary>True for a bar's own controls (the menus), false for a button's sub-items.</summary>
        internal bool IsBar { get; set; }

        public CommandBarControl this[string key]
        {
            get { return controls.Find(c => string.Equals(c.Command, key, StringComparison.OrdinalIgnoreCase)); }
        }

        public void Add(CommandBarControl control)
        {
            controls.Add(control);
            control.Owner = this;
            Render();
        }

        public void Remove(CommandBarControl control)
        {
            if (controls.Remove(control))
                control.Owner = null;
            Render();
        }

        internal CommandBarControl[] ToArray()
        {
            return controls.ToArray();
        }

        internal void Render()
        {
            items.Clear();
            foreach (CommandBarControl control in controls)
            {
                if (control.HasSeparator && items.Count > 0)
                    items.Add(new ToolStripSeparator());
                items.Add(control.Item);
            }
            if (ActApplication.Instance != null)
                ActApplication.Instance.UpdateCommandState();
        }
    }

    public class CommandBarControl
    {
        public enum ItemDisplayStyle
        {
            ImageAndText
        }

        private bool enabled = true;
        private bool hasSeparator;

        internal CommandBarControl(string text, string toolTip, string command, bool beginGroup)
        {
            Item = new ToolStripMenuItem(text) { ToolTipText = toolTip };
            Command = command;
            hasSeparator = beginGroup;
            Item.Click += delegate { ActApplication.Instance.RunCommand(Command); };
        }

        internal ToolStripMenuItem Item { get; private set; }

        internal ControlCollection Owner { get; set; }

        public string Command { get; private set; }

        public string Text
        {
            get { return Item.Text; }
            set { Item.Text = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if (ActApplication.Instance != null)
                    ActApplication.Instance.UpdateCommandState();
            }
        }

        public bool HasSeparator
        {
            get { return hasSeparator; }
            set
            {
                hasSeparator = value;
                if (Owner != null)
                    Owner.Render();
            }
        }

        /// <summary>Enables the menu item while its command is registered; returns the state.</summary>
        internal virtual bool UpdateState(ActApplication app)
        {
            Item.Enabled = enabled && app.IsCommandRegistered(Command);
            return Item.Enabled;
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        private readonly ControlCollection subItems;

        public CommandBarButton(string text, string toolTip, string command)
            : this(text, toolTip, command, false)
        {
        }

        public CommandBarButton(string text, string toolTip, string command, bool beginGroup)
            : base(text, toolTip, command, beginGroup)
        {
            subItems = new ControlCollection(Item.DropDownItems);
        }

        public CommandBarButton(string text, string toolTip, EventHandler click, string command, Image image, Image largeImage,
            ItemDisplayStyle displayStyle, bool beginGroup)
            : this(text, toolTip, command, beginGroup)
        {
            if (click != null)
                Item.Click += click;
            Item.Image = image;
        }

        public CommandBarButton(string text, string toolTip, EventHandler click, string command, Image image, Image largeImage,
            ItemDisplayStyle displayStyle, bool beginGroup, string category)
            : this(text, toolTip, click, command, image, largeImage, displayStyle, beginGroup)
        {
        }

        public CommandBarControl[] SubItems
        {
            get { return subItems.ToArray(); }
        }

        public void AddSubItem(CommandBarControl control)
        {
            subItems.Add(control);
        }

        public void RemoveSubItem(CommandBarControl control)
        {
            subItems.Remove(control);
        }

        internal override bool UpdateState(ActApplication app)
        {
            bool anySubItem = false;
            foreach (CommandBarControl control in subItems.ToArray())
                anySubItem |= control.UpdateState(app);
            // A menu on the bar opens while one of its items is enabled; a nested button follows its own command.
            Item.Enabled = Enabled && (app.IsCommandRegistered(Command) || (anySubItem && Owner != null && Owner.IsBar));
            return Item.Enabled;
        }
    }
}
