/*
 * Stand-in for the CRM host's entity model: an entity is a database row (contact or company) whose
 * values are keyed "TABLE.COLUMN"; a field descriptor is a PropertyDescriptor over one of those values,
 * so that a list of entities binds to a grid with the descriptors as its columns. The image descriptors
 * show a picture where the wrapped value is true (the "back office linked" column).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Act.Framework.Entities;
using Act.Shared.Collections.DataList;

namespace Act.Framework.Entities
{
    public class Entity
    {
        public Guid ID { get; internal set; }
    }
}

namespace Act.Framework.MutableEntities
{
    public abstract class MutableEntity : Entity
    {
        internal MutableEntity(Dictionary<string, object> values)
        {
            Fields = new FieldValues(values);
            ID = (Guid)values[IdField];
        }

        internal abstract string IdField { get; }

        public FieldValues Fields { get; private set; }

        public class FieldValues
        {
            private readonly Dictionary<string, object> values;

            internal FieldValues(Dictionary<string, object> values)
            {
                this.values = values;
            }

            /// <summary>The value of the field "TABLE.COLUMN" (realName true), or null.</summary>
            public object this[string name, bool realName]
            {
                get
                {
                    object value;
                    return values.TryGetValue(name, out value) ? value : null;
                }
            }
        }
    }

    /// <summary>A field stored in a database column; its name is "TABLE.COLUMN".</summary>
    public abstract class DBFieldDescriptor : PropertyDescriptor
    {
        internal DBFieldDescriptor(string tableName, string columnName)
            : base(tableName + "." + columnName, null)
        {
            TableName = tableName;
            ColumnName = columnName;
        }

        public string TableName { get; private set; }

        public string ColumnName { get; private set; }
    }

    public class MutableEntityFieldDescriptor : DBFieldDescriptor
    {
        private readonly Type valueType;
        private readonly string displayName;

        internal MutableEntityFieldDescriptor(string tableName, string columnName, string displayName, Type valueType)
            : base(tableName, columnName)
        {
            this.displayName = displayName;
            this.valueType = valueType;
        }

        protected MutableEntityFieldDescriptor(MutableEntityFieldDescriptor descriptor)
            : this(descriptor.TableName, descriptor.ColumnName, descriptor.DisplayName, descriptor.valueType)
        {
        }

        public override string DisplayName
        {
            get { return displayName; }
        }

        public override Type ComponentType
        {
            get { return typeof(MutableEntity); }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type PropertyType
        {
            get { return valueType; }
        }

        public override object GetValue(object component)
        {
            return ((MutableEntity)component).Fields[Name, true];
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// Every field is read-only in this stub, and SetValue throws for any field and value,
        /// unlike the host framework, where a field descriptor's SetValue writes the value into the
        /// entity and the change is kept when the entity is updated.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            throw new NotSupportedException(Name + " is read-only here.");
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>A column shown as a picture: Images[0] where the wrapped field's value is true, else nothing.</summary>
    public class ImageMutableEntityFieldDescriptor : MutableEntityFieldDescriptor
    {
        public ImageMutableEntityFieldDescriptor(MutableEntityFieldDescriptor descriptor)
            : base(descriptor)
        {
        }

        public Image[] Images { get; set; }

        public override Type PropertyType
        {
            get { return typeof(Image); }
        }

        public override object GetValue(object component)
        {
            object value = base.GetValue(component);
            return value is bool && (bool)value && Images != null && Images.Length > 0 ? Images[0] : null;
        }
    }

    public class LinkedMutableEntityDescriptor : ImageMutableEntityFieldDescriptor
    {
        public LinkedMutableEntityDescriptor(MutableEntityFieldDescriptor descriptor)
            : base(descriptor)
        {
        }
    }

    public class LinkedCompanyMutableEntityDescriptor : ImageMutableEntityFieldDescriptor
    {
        public LinkedCompanyMutableEntityDescriptor(MutableEntityFieldDescriptor descriptor)
            : base(descriptor)
        {
        }
    }

    public class EditableMutableEntityDescriptor : ImageMutableEntityFieldDescriptor
    {
        public EditableMutableEntityDescriptor(MutableEntityFieldDescriptor descriptor)
            : base(descriptor)
        {
        }
    }

    /// <summary>A bindable, read-only list of entities whose item properties are its field descriptors.</summary>
    public abstract class MutableEntityList : BindingList<MutableEntity>, ITypedList
    {
        private readonly Func<IEnumerable<MutableEntity>> load;

        /// <param name="load">Reads the list's records from the database (again at each Refresh).</param>
        internal MutableEntityList(Func<IEnumerable<MutableEntity>> load, IEnumerable<MutableEntityFieldDescriptor> fields)
        {
            this.load = load;
            AllowNew = false;
            AllowEdit = false;
            AllowRemove = false;
            Refresh();
            FieldDescriptors = new DataDescriptorCollection(fields);
            FieldDescriptors.Changed += delegate { OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, null)); };
        }

        /// <summary>Reads the records again.</summary>
        internal void Refresh()
        {
            RaiseListChangedEvents = false;
            Clear();
            foreach (MutableEntity entity in load())
                Add(entity);
            RaiseListChangedEvents = true;
            ResetBindings();
        }

        public DataDescriptorCollection FieldDescriptors { get; private set; }

        public MutableEntity GetMutableEntity(int index)
        {
            return this[index];
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return new PropertyDescriptorCollection(FieldDescriptors.ToArray());
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return GetType().Name;
        }
    }
}

namespace Act.Shared.Collections.DataList
{
    /// <summary>The columns of a list; edits between BeginEdit and EndEdit are announced once.</summary>
    public class DataDescriptorCollection : IEnumerable
    {
        private readonly List<PropertyDescriptor> items;
        private int editDepth;

        internal DataDescriptorCollection(IEnumerable<PropertyDescriptor> descriptors)
        {
            items = new List<PropertyDescriptor>(descriptors);
        }

        internal event EventHandler Changed;

        public int Count
        {
            get { return items.Count; }
        }

        public PropertyDescriptor this[int index]
        {
            get { return items[index]; }
        }

        public void BeginEdit()
        {
            editDepth++;
        }

        public void EndEdit()
        {
            if (editDepth > 0)
                editDepth--;
            OnChanged();
        }

        public void Add(PropertyDescriptor descriptor)
        {
            items.Add(descriptor);
            OnChanged();
        }

        public void Insert(int index, PropertyDescriptor descriptor)
        {
            items.Insert(index, descriptor);
            OnChanged();
        }

        public void Remove(PropertyDescriptor descriptor)
        {
            items.Remove(descriptor);
            OnChanged();
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
            OnChanged();
        }

        public void Clear()
        {
            items.Clear();
            OnChanged();
        }

        internal PropertyDescriptor[] ToArray()
        {
            return items.ToArray();
        }

        /// <summary>Enumerates a copy, so callers may change the collection while they walk it.</summary>
        public IEnumerator GetEnumerator()
        {
            return items.ToArray().GetEnumerator();
        }

        private void OnChanged()
        {
            if (editDepth == 0 && Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }
}
