using System;

/// <summary>
/// One row of a settings property grid: caption, key the editor's get/set handlers switch on, value type and description.
/// </summary>
internal sealed class PropertyBinding
{
    public PropertyBinding(string name, string categoryID, Type type, object defaultValue, string description)
    {
        Name = name;
        CategoryID = categoryID;
        Type = type;
        DefaultValue = defaultValue;
        Description = description;
    }

    public string Name { get; }

    public string CategoryID { get; }

    public Type Type { get; }

    public object DefaultValue { get; }

    public string Description { get; }
}
