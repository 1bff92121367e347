using System.Collections.Generic;

/// <summary>
/// Display text to enum value, for one culture. Aliased enum values share a text; the first one is kept.
/// </summary>
internal sealed class StringLookupCollection : Dictionary<string, object>
{
    public new void Add(string text, object value)
    {
        if (!ContainsKey(text))
            base.Add(text, value);
    }
}
