using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores number of positions chart settings.
    /// </summary>
    [Serializable]
    public class NumberOfPositionsChartSettings : ChartSettingsBase
    {
        /// <summary>
        /// Defaults to false here, unlike the drawdown chart where the area line starts on.
        /// </summary>
        private bool _AreaLine;
        private int _Transparency = 135;

        public NumberOfPositionsChartSettings()
        {
        }

        /// <summary>
        /// Gets or sets the value whether to show the area-line.
        /// </summary>
        public bool AreaLine
        {
            get => _AreaLine;
            set
            {
                if (_AreaLine != value)
                {
                    _AreaLine = value;
                    OnPropertyChanged(nameof(AreaLine));
                }
            }
        }

        /// <summary>
        /// Gets or sets the transparency, limited to the range 0 to 255.
        /// </summary>
        public int Transparency
        {
            get => _Transparency;
            set
            {
                // Clamp to 0 to 255, e.g. 300 becomes 255 and -5 becomes 0.
                if (value > 255) value = 255;
                else if (value < 0) value = 0;
                if (_Transparency != value)
                {
                    _Transparency = value;
                    OnPropertyChanged(nameof(Transparency));
                }
            }
        }
    }
}
