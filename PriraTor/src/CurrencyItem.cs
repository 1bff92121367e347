// A value of the database section of the Properties panel, with the editor it is shown in ("Currency" or none).
public sealed class CurrencyItem
{
    public CurrencyItem(object value, object editor = null)
    {
        Object = value;
        Editor = editor;
    }

    public object Object { get; private set; }

    public object Editor { get; private set; }
}
