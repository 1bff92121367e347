/*
 * Selects which excursion a report shows: MAE or MFE.
 */
namespace PriraTor.Framework.Calculation.Reports
{
    public enum ReportType
    {
        MAE,
        MFE,
    }
}
