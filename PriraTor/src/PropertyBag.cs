/*
 * Presents the options of a SettingsPropertyGrid as properties of one object, so a property grid
 * can show and edit them. Each call to GetProperties builds a fresh Row descriptor per option, or
 * none before SetGrid. Each Row reads and writes its value through the grid's ReadOption and
 * WriteOption. Before the first write to an option, the row records the value it held, keyed by
 * CategoryID, in a dictionary that GetOldPropertyValues returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

/// <summary>
/// The object a settings grid shows: one property per row of its SettingsPropertyGrid, read and written through the grid's handlers.
/// </summary>
internal sealed class PropertyBag : CustomTypeDescriptor
{
    private readonly Dictionary<string, object> oldPropertyValues = new Dictionary<string, object>();
    private SettingsPropertyGrid grid;

    public Dictionary<string, object> GetOldPropertyValues()
    {
        return oldPropertyValues;
    }

    public void SetGrid(SettingsPropertyGrid grid)
    {
        this.grid = grid;
    }

    public override object GetPropertyOwner(PropertyDescriptor pd)
    {
        return this;
    }

    public override PropertyDescriptorCollection GetProperties()
    {
        return GetProperties(null);
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        // Without a grid the bag has no rows; a Row needs bag.grid to read or write its value.
        var rows = grid == null ? new PropertyDescriptor[0] : grid.Options.Select(option => (PropertyDescriptor)new Row(this, option)).ToArray();
        return new PropertyDescriptorCollection(rows);
    }

    private sealed class Row : PropertyDescriptor
    {
        private readonly PropertyBag bag;
        private readonly PropertyBinding option;

        /// <summary>
        /// The descriptor's name is the CategoryID, while the caption and help text come from the
        /// DisplayName and Description attributes.
        /// </summary>
        public Row(PropertyBag bag, PropertyBinding option)
            : base(option.CategoryID, new Attribute[] { new DisplayNameAttribute(option.Name), new DescriptionAttribute(option.Description) })
        {
            this.bag = bag;
            this.option = option;
        }

        public override Type ComponentType => typeof(PropertyBag);

        public override bool IsReadOnly => false;

        public override Type PropertyType => option.Type;

        public override bool CanResetValue(object component) => false;

        public override void ResetValue(object component) { }

        public override bool ShouldSerializeValue(object component) => false;

        public override object GetValue(object component)
        {
            return bag.grid.ReadOption(option);
        }

        public override void SetValue(object component, object value)
        {
            // Only the first change of an option is kept, so after several edits the dictionary
            // still holds the value from before any edit. Options that share a CategoryID share
            // one entry.
            if (!bag.oldPropertyValues.ContainsKey(option.CategoryID))
                bag.oldPropertyValues[option.CategoryID] = GetValue(component);
            bag.grid.WriteOption(option, value);
            OnValueChanged(component, EventArgs.Empty);
        }
    }
}
