using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores drawdown chart settings.
    /// </summary>
    [Serializable]
    public class DrawdownChartSettings : ChartSettingsBase
    {
        private bool _BasedOnClosedPositions;
        private bool _Intraday;
        /// <summary>
        /// The area line defaults on here, whereas the number of positions chart defaults it off.
        /// </summary>
        private bool _AreaLine = true;
        /// <summary>
        /// The default of 135 is used as an alpha-style transparency value; this setter does not
        /// clamp it, unlike the number of positions chart which limits it to 0 to 255.
        /// </summary>
        private int _Transparency = 135;

        public DrawdownChartSettings()
        {
        }

        /// <summary>
        /// Gets or sets the value whether to show the area-line.
        /// </summary>
        public bool AreaLine
        {
            get => _AreaLine;
            set => this.ChangeAndNotify(ref _AreaLine, value, nameof(AreaLine));
        }

        /// <summary>
        /// Gets or sets the transparency.
        /// </summary>
        public int Transparency
        {
            get => _Transparency;
            // Any int is stored as given, including negatives or values above 255.
            set => this.ChangeAndNotify(ref _Transparency, value, nameof(Transparency));
        }

        /// <summary>
        /// Gets or sets whether is based on closed positions.
        /// </summary>
        public bool BasedOnClosedPositions
        {
            get => _BasedOnClosedPositions;
            set => this.ChangeAndNotify(ref _BasedOnClosedPositions, value, nameof(BasedOnClosedPositions));
        }

        /// <summary>
        /// Gets or sets the value whether intraday drawdown.
        /// </summary>
        public bool Intraday
        {
            get => _Intraday;
            set => this.ChangeAndNotify(ref _Intraday, value, nameof(Intraday));
        }
    }
}
