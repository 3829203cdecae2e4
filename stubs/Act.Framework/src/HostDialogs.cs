/*
 * Stand-in for two of the CRM host's dialogs: the advanced query (one condition on a contact or company
 * field) and the user manager (grant or withdraw a user's accounting-link permission, remove a user),
 * which raises UserManager.OnAccountingPermissionChanged and OnBeforeRemoveUser.
 */
using System;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Users;

namespace Act.UI
{
    internal class AdvancedQueryDialog : Form
    {
        private readonly ActFramework framework;
        private readonly ComboBox entity = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
        private readonly ComboBox fieldBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        private readonly ComboBox comparison = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 90 };
        private readonly TextBox value = new TextBox { Width = 180 };

        internal AdvancedQueryDialog(ActFramework framework, Criteria[] criteria)
        {
            this.framework = framework;
            Text = "Advanced Query";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            entity.Items.AddRange(new object[] { "Contact", "Company" });
            entity.SelectedIndexChanged += delegate { FillFields(); };
            comparison.Items.AddRange(new object[] { OperatorEnum.Equal, OperatorEnum.Contains });
            comparison.SelectedIndex = 0;
            entity.SelectedIndex = 0;
            if (criteria != null && criteria.Length > 0)
            {
                entity.SelectedItem = criteria[0].Column.Entity.DisplayName;
                fieldBox.SelectedItem = Array.Find(Fields(), f => f.ColumnName == criteria[0].Column.Column.AliasName);
                comparison.SelectedItem = criteria[0].Operator;
                value.Text = Convert.ToString(criteria[0].Value);
            }

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            AcceptButton = ok;
            CancelButton = cancel;
            FlowLayoutPanel panel = new FlowLayoutPanel { AutoSize = true, Padding = new Padding(8) };
            panel.Controls.AddRange(new Control[] { entity, fieldBox, comparison, value, ok, cancel });
            Controls.Add(panel);
        }

        /// <summary>The condition entered: the chosen field compared with the value.</summary>
        internal Criteria[] Result
        {
            get
            {
                MutableEntityFieldDescriptor chosen = (MutableEntityFieldDescriptor)fieldBox.SelectedItem;
                CriteriaColumn column = framework.Lookups.GetCriteriaColumn(chosen.TableName, chosen.ColumnName, true);
                return new[] { new Criteria(LogicalOperator.None, 0, 0, column, (OperatorEnum)comparison.SelectedItem, value.Text) };
            }
        }

        private MutableEntityFieldDescriptor[] Fields()
        {
            MutableEntityFieldDescriptor[] all = entity.SelectedIndex == 0
                ? framework.Contacts.GetMutableEntityFieldDescriptors() : framework.Companies.GetMutableEntityFieldDescriptors();
            return Array.FindAll(all, f => f.PropertyType == typeof(string));
        }

        private void FillFields()
        {
            fieldBox.Items.Clear();
            fieldBox.Items.AddRange(Fields());
            fieldBox.SelectedIndex = 0;
        }
    }

    internal class ManageUsersDialog : Form
    {
        internal ManageUsersDialog(UserManager users)
        {
            Text = "Manage Users";
            StartPosition = FormStartPosition.CenterParent;
            Width = 420;
            Height = 300;

            CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            Label caption = new Label { Dock = DockStyle.Top, Text = "Ticked users may use the accounting link.", Padding = new Padding(4), AutoSize = true };
            Button remove = new Button { Text = "Remove User", AutoSize = true };
            Button close = new Button { Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };
            CancelButton = close;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { remove, close });
            Controls.Add(list);
            Controls.Add(caption);
            Controls.Add(buttons);

            foreach (User user in users.AllUsers)
                list.Items.Add(new UserItem(user), user.UseAccountingLink);
            bool onName = false; // a click on a user's name selects the user; only one on the check box changes the permission
            list.MouseDown += (sender, e) => onName = e.X >= list.ItemHeight;
            list.MouseUp += delegate { onName = false; };
            list.ItemCheck += (sender, e) =>
            {
                if (onName)
                    e.NewValue = e.CurrentValue;
                else
                    users.ChangeAccountingPermission(((UserItem)list.Items[e.Index]).User, e.NewValue == CheckState.Checked);
            };
            remove.Click += delegate
            {
                UserItem item = (UserItem)list.SelectedItem;
                if (item == null || item.User == ActApplication.Instance.ActFramework.CurrentUser)
                    return;
                users.RemoveUser(item.User);
                list.Items.Remove(item);
            };
        }

        private class UserItem
        {
            internal UserItem(User user)
            {
                User = user;
            }

            internal User User { get; private set; }

            public override string ToString()
            {
                return User.DisplayName + " (" + User.UserLogOn + ", " + User.Role + ")";
            }
        }
    }
}
