/*
 * Display options for a total-equity chart on top of ChartSettingsBase: area-line and aggregation
 * flags, a clamped transparency, moving-average options and an account minimum. Most setters
 * either compare the value and call OnPropertyChanged, or delegate to ChangeAndNotify;
 * AggregationEnabled is a bare field write.
 */
using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class TotalEquityChartSettings : ChartSettingsBase
    {
        public TotalEquityChartSettings()
        {
        }


        private bool _AreaLine = false;
        public bool AreaLine
        {
            get { return _AreaLine; }
            set
            {
                if (_AreaLine != value)
                {
                    _AreaLine = value;
                    OnPropertyChanged("AreaLine");
                }
            }
        }

        /// <summary>
        /// The setter keeps Transparency within 0 to 255, a byte's range; for example, 300 is
        /// stored as 255 and -5 as 0.
        /// </summary>
        private int _Transparency = 135;
        public int Transparency
        {
            get { return _Transparency; }
            set { 
                // The equality test uses the unclamped value, so assigning 300 while 255 is stored
                // still reassigns 255 and raises the notification.
                if (_Transparency != value) {
                    if (value > 255)
                    {
                        value = 255;
                    }
                    else if (value < 0)
                    {
                        value = 0;
                    }
                    _Transparency = value;
                    OnPropertyChanged("Transparency");
            }
            }
        }

        private bool _PlotAggregation;
        public bool PlotAggregation
        {
            get { return _PlotAggregation; }
            set
            {
                if (_PlotAggregation != value)
                {
                    _PlotAggregation = value;
                    OnPropertyChanged("PlotAggregation");
                }
            }
        }

        private bool _AggregationEnabled;
        public bool AggregationEnabled
        {
            get { return _AggregationEnabled; }
            // Unlike the other properties, assigning this raises no change notification.
            set { _AggregationEnabled = value; }
        }

        private bool _ShowMovingAverage;
        public bool ShowMovingAverage
        {
            get { return _ShowMovingAverage; }
            set { ChangeAndNotify(ref _ShowMovingAverage, value, "ShowMovingAverage"); }
        }
   
        /// <summary>
        /// Defaults to 50; the setter itself checks no range before handing the value to
        /// ChangeAndNotify.
        /// </summary>
        private int _MovingAverageDays = 50;
        public int MovingAverageDays
        {
            get { return _MovingAverageDays; }
            set { ChangeAndNotify(ref _MovingAverageDays, value, "MovingAverageDays"); }
        }

        private decimal _AccountMinimum = 0;
        public decimal AccountMinimum
        {
            get { return _AccountMinimum; }
            set { ChangeAndNotify(ref _AccountMinimum, value, "AccountMinimum"); }
        }
    }
}
