/*
 * Pairs a read-only value fixed at construction with a freely writable Value field.
 */
using System;
using System.Windows;
using PriraTor;

public sealed class ValueHolder
{
    /// <summary>
    /// Read from string resources once, when the type is first used.
    /// </summary>
    public static readonly System.String DefaultText = StringResources.GetPgGeneralStatitics();
    public System.Object Value;
    public readonly System.Object ReadOnlyValue;

    public ValueHolder(System.Object readOnlyValue)
    {
        ReadOnlyValue = readOnlyValue;
    }
}
