// Array helpers of the chart cells and the performance report.
internal static class ArrayHelper
{
    public static bool IsNotEmpty<T>(T[] items)
    {
        return items != null && items.Length > 0;
    }

    public static T FirstOrDefault<T>(T[] items)
    {
        return items == null || items.Length == 0 ? default(T) : items[0];
    }
}
