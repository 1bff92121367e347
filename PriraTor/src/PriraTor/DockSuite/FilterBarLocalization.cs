/*
 * Extension methods that map the filter bar's date-mode and date-period enum values to caption
 * texts from ActionCaptions.
 */
namespace PriraTor.DockSuite
{
    /// <summary>
    /// Display texts of the filter bar's date choices.
    /// </summary>
    internal static class FilterBarLocalization
    {
        /// <summary>
        /// Callers write mode.LocalizedText(); every enum value maps to some caption.
        /// </summary>
        public static string LocalizedText(this FilterBarBaseDockContent.DateFilterMode mode)
        {
            switch (mode)
            {
                case FilterBarBaseDockContent.DateFilterMode.StartDate:
                    return ActionCaptions.DateFilterModeStartDate();
                case FilterBarBaseDockContent.DateFilterMode.EndDate:
                    return ActionCaptions.DateFilterModeEndDate();
                default:
                    // Both, and any mode without its own case, gets the "both" caption.
                    return ActionCaptions.DateFilterModeBoth();
            }
        }

        public static string LocalizedText(this FilterBarBaseDockContent.DatePeriods period)
        {
            switch (period)
            {
                case FilterBarBaseDockContent.DatePeriods.Day:
                    return ActionCaptions.DatePeriodsDay();
                case FilterBarBaseDockContent.DatePeriods.OneWeek:
                    return ActionCaptions.DatePeriodsOneWeek();
                case FilterBarBaseDockContent.DatePeriods.OneMonth:
                    return ActionCaptions.DatePeriodsOneMonth();
                case FilterBarBaseDockContent.DatePeriods.Quater:
                    return ActionCaptions.DatePeriodsQuarter();
                default:
                    // Year, and any period without its own case, gets the year caption.
                    return ActionCaptions.DatePeriodsYear();
            }
        }
    }
}
