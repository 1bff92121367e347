/*
 * Stacked-chart settings that add a DistType choice among hours of day, days of week, days of
 * month and months of year, starting at DaysOfWeek.
 */
using System;
using System.ComponentModel;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class TimeDistributionChartSettings : StackedChartSettings
    {
        public TimeDistributionChartSettings()
        {
        }

        /// <summary>
        /// Property grids and other TypeDescriptor users convert this enum through
        /// EnumDescriptionConverter instead of the default enum converter.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum DistType
        {
            HoursOfDay,
            DaysOfWeek,
            DaysOfMonth,
            MonthsOfYear
        }

        private DistType _DistributionType = DistType.DaysOfWeek;
        public DistType DistributionType
        {
            get { return _DistributionType; }
            set
            {
                if (_DistributionType != value)
                {
                    _DistributionType = value;
                    OnPropertyChanged("DistributionType");
                }
            }
        }
    }
}
