/*
 * Configures capital gains: a long-term test for a holding, a per-date time offset, and the lot
 * method.
 */
using System;

namespace PriraTor.Tax
{
    public interface ICapitalGainsConfiguration
    {
        bool LongTerm(DateTime entryDate, DateTime exitDate);
        TimeSpan Offset(DateTime date);
        CalculationMethod Method { get; }
    }
}
