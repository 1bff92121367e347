/*
 * Holds the on/off chart display flags shared by the chart screens, together with a
 * RiskAnalysisSettings object and a Chart1Settings object that is built with a reference back to
 * this instance. The constructor creates both child objects and then calls SetDefault, so every
 * new instance starts from the default flags. Serialization does not run the constructor, so
 * OnDeserialization recreates any child object that comes back null. The RiskAnalysisSettings
 * getter also creates its object on demand.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class ChartCommonSettings : ISettingsEntry, IDeserializationCallback
    {
        /// <summary>
        /// Holds a reference back to this instance; it is rebuilt in OnDeserialization if the
        /// stream leaves it null.
        /// </summary>
        private Chart1Settings _ChartSettings;
        private bool _Use3D;
        private RiskAnalysisSettings _RiskAnalysisSettings;

        public ChartCommonSettings()
        {
            _ChartSettings = new Chart1Settings(this);

            _RiskAnalysisSettings = new RiskAnalysisSettings();

            // Runs after both child objects exist, so a new instance never has unset display
            // flags.
            SetDefault();
        }

        public bool MainTitle { get; set; }

        public bool Markers { get; set; }

        public bool Legend { get; set; }

        public bool Labels { get; set; }

        public bool CrosshairX { get; set; }

        public bool CrosshairY { get; set; }

        public bool TitleX { get; set; }

        public bool TitleY { get; set; }

        public bool InterlacedX { get; set; }

        public bool InterlacedY { get; set; }

        public bool Rotated { get; set; }

        public bool AxisLabelY { get; set; }

        public bool Use3D
        {
            get { return _Use3D; }
            set { _Use3D = value; }
        }

        string ISettingsEntry.Description
        {
            // Casting to ISettingsEntry reaches the explicitly implemented Name, so Description
            // always shows the same text as Name.
            get { return ((ISettingsEntry) this).Name; }
        }

        string ISettingsEntry.Name
        {
            get { return UiStrings.ChartCommonSettingsName(); }
        }

        /// <summary>
        /// Resets only the display flags; the RiskAnalysisSettings and Chart1Settings objects keep
        /// their state.
        /// </summary>
        public void SetDefault()
        {
            Use3D = false;

            MainTitle = true;
            Markers = false;
            Legend = true;
            Labels = false;
            CrosshairX = true;
            CrosshairY = true;
            TitleX = true;
            TitleY = true;
            InterlacedX = false;
            InterlacedY = true;
            Rotated = false;
            AxisLabelY = true;
        }

        int ISettingsEntry.Index
        {
            // A fixed value; the other entries here return 3 and 2.
            get { return 4; }
        }

        #region RiskAnalysisSettings

        public RiskAnalysisSettings RiskAnalysisSettings
        {
            get
            {
                // Creates the object on first access whenever the field is still null.
                if (_RiskAnalysisSettings == null)
                {
                    _RiskAnalysisSettings = new RiskAnalysisSettings();
                }

                return _RiskAnalysisSettings;
            }
        }

        #endregion RiskAnalysisSettings


        /// <summary>
        /// Fills in only null child objects, so deserialized flags and existing children are kept
        /// as stored.
        /// </summary>
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            if (_ChartSettings == null) 
            { 
                _ChartSettings = new Chart1Settings(this);
            }

            if (_RiskAnalysisSettings == null)
            {
                _RiskAnalysisSettings = new RiskAnalysisSettings();
            }
        }
    }
}
