// Collection helper the preset menus call.
using System.Collections.Generic;
using System.Linq;

internal static class CollectionExtensions
{
    public static bool IsNotNullORemptyCollection<T>(this IEnumerable<T> items)
    {
        return items != null && items.Any();
    }
}
