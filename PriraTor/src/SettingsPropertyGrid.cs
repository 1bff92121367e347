using System.Collections.Generic;
using DevExpress.XtraVerticalGrid;

/// <summary>
/// Property grid of a settings editor: the rows (Options) and the handlers that read (GetOption) and write (SetOption) their values.
/// </summary>
internal sealed class SettingsPropertyGrid : PropertyGridControl
{
    public readonly List<PropertyBinding> Options = new List<PropertyBinding>();

    public event PanelEventHandler SetOption;

    public event PanelEventHandler GetOption;

    public object ReadOption(PropertyBinding option)
    {
        var e = new ISettingsValue(option, option.DefaultValue);
        GetOption?.Invoke(this, e);
        return e.GetValue();
    }

    public void WriteOption(PropertyBinding option, object value)
    {
        SetOption?.Invoke(this, new ISettingsValue(option, value));
    }
}
