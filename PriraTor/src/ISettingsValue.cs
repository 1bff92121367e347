/*
 * Event data that carries a property binding and a value. Handlers can replace the value through
 * SetValue, while the source stays fixed after construction and is returned by both Option and
 * GetSource.
 */
using System;

internal sealed class ISettingsValue : EventArgs
{
    private PropertyBinding source;
    private object value;

    public ISettingsValue(PropertyBinding source, object value)
    {
        this.source = source;
        this.value = value;
    }

    public PropertyBinding Option => this.source;

    public PropertyBinding GetSource()
    {
        return this.source;
    }

    public object GetValue()
    {
        return this.value;
    }

    public void SetValue(object value)
    {
        this.value = value;
    }
}
