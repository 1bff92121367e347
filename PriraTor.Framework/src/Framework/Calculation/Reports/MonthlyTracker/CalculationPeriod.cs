/*
 * Lists the periods a monthly tracker can group by: month, quarter or year.
 */
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.View;
using PriraTor.Database.Extensibility.Extensions;
using Autofac;

namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
    public enum CalculationPeriod
    {
        Monthly,
        Quaterly,
        Yearly
    }
}
