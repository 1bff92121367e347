/*
 * Holds a date and five decimal values set by the constructor. Date, Value2 and Value3 are
 * read-only afterwards; the rest stay writable.
 */
using System;

internal sealed class QueryExampleModel
{
    public readonly DateTime Date;
    public decimal Value1;
    public readonly decimal Value2;
    public readonly decimal Value3;
    public decimal Value5;
    public decimal Value4;

    /// <summary>
    /// Arguments run value1 to value5 and then date, though the fields declare Value5 before
    /// Value4.
    /// </summary>
    public QueryExampleModel(decimal value1, decimal value2, decimal value3, decimal value4, decimal value5, DateTime date)
    {
        Value1 = value1;
        Value2 = value2;
        Value3 = value3;
        Value5 = value5;
        Value4 = value4;
        Date = date;
    }
}
