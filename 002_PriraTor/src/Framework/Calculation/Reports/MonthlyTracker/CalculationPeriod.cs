using PriraTor.Common;
using PriraTor.DependencyInjection;
using PriraTor.Framework.ModelExtension;
using PriraTor.View;
using PriraTor.Database.Extensibility.Extensions;
using Autofac;
using PriraTor.Framework.Services;

namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
    /// <summary>
    /// Period length used for the monthly tracker.
    /// </summary>
    public enum CalculationPeriod
    {
        Monthly,
        Quaterly,
        Yearly
    }
}
