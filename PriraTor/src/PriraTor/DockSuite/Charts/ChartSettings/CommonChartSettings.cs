/*
 * Serializable bag of display options for chart panels. Every property setter goes through
 * ChangeAndNotify, so PropertyChanged fires only when a value really changes, which lets bound
 * charts and editors react. The parameterless constructor keeps the field initializers and is the
 * one XML deserialization needs. The other constructor copies twelve flags from the global
 * ChartCommonSettings over those defaults. Appearance, palette, the logarithmic options, scale
 * mode and measure unit are never taken from the global settings and keep their initial values.
 */
using System;
using DevExpress.XtraCharts;
using PriraTor.Configuration.AppSettings;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// The settings every chart panel shares (appearance, axes, crosshair, date scale); a new
    /// instance starts from the global chart settings (ChartCommonSettings).
    /// </summary>
    [Serializable]
    public class CommonChartSettings : ChartSettingsBase
    {
        /// <summary>
        /// These initializers are the defaults when no global settings are available; the
        /// settings-service constructor overwrites only the twelve display flags.
        /// </summary>
        private string _Appearance = "Default";
        private string _Palette = "Office";
        private bool _Title = true;
        private bool _ShowLegend = true;
        private bool _ShowLabels;
        private bool _ShowMarkers;
        private bool _ShowCrosshairX = true;
        private bool _ShowCrosshairY = true;
        private bool _TitleX = true;
        private bool _TitleY = true;
        private bool _InterlaceX;
        private bool _InterlaceY = true;
        private bool _Rotated;
        private bool _AxisLabelY = true;
        private bool _LogaritmicScale;
        private double _LogaritmicBase = 10;
        private ScaleMode _ScaleMode = ScaleMode.Manual;
        private DateTimeMeasureUnit _DateTimeMeasurementUnit = DateTimeMeasureUnit.Day;

        public CommonChartSettings()
        {
        }

        /// <summary>
        /// A null service, or an EnsureSettings result that is not ChartCommonSettings, makes the
        /// as-cast yield null, so the instance keeps its field defaults instead of throwing.
        /// </summary>
        public CommonChartSettings(ISettingsService settingsService)
        {
            var global = settingsService?.EnsureSettings(typeof(ChartCommonSettings)) as ChartCommonSettings;
            if (global == null)
                return;
            // Fields are assigned directly, bypassing ChangeAndNotify, so construction raises no
            // PropertyChanged. Several names differ between the two classes, for example MainTitle
            // feeds Title and InterlacedX feeds InterlaceX.
            _Title = global.MainTitle;
            _ShowLegend = global.Legend;
            _ShowLabels = global.Labels;
            _ShowMarkers = global.Markers;
            _ShowCrosshairX = global.CrosshairX;
            _ShowCrosshairY = global.CrosshairY;
            _TitleX = global.TitleX;
            _TitleY = global.TitleY;
            _InterlaceX = global.InterlacedX;
            _InterlaceY = global.InterlacedY;
            _Rotated = global.Rotated;
            _AxisLabelY = global.AxisLabelY;
        }

        /// <summary>
        /// Setters compare with the default equality comparer, strings by value: with Palette at
        /// "Office", assigning "Office" again raises nothing, while assigning any other name stores
        /// it and raises PropertyChanged with "Palette".
        /// </summary>
        public string Appearance { get => _Appearance; set => ChangeAndNotify(ref _Appearance, value, nameof(Appearance)); }
        public string Palette { get => _Palette; set => ChangeAndNotify(ref _Palette, value, nameof(Palette)); }
        public bool Title { get => _Title; set => ChangeAndNotify(ref _Title, value, nameof(Title)); }
        public bool ShowLegend { get => _ShowLegend; set => ChangeAndNotify(ref _ShowLegend, value, nameof(ShowLegend)); }
        public bool ShowLabels { get => _ShowLabels; set => ChangeAndNotify(ref _ShowLabels, value, nameof(ShowLabels)); }
        public bool ShowMarkers { get => _ShowMarkers; set => ChangeAndNotify(ref _ShowMarkers, value, nameof(ShowMarkers)); }
        public bool ShowCrosshairX { get => _ShowCrosshairX; set => ChangeAndNotify(ref _ShowCrosshairX, value, nameof(ShowCrosshairX)); }
        public bool ShowCrosshairY { get => _ShowCrosshairY; set => ChangeAndNotify(ref _ShowCrosshairY, value, nameof(ShowCrosshairY)); }
        public bool TitleX { get => _TitleX; set => ChangeAndNotify(ref _TitleX, value, nameof(TitleX)); }
        public bool TitleY { get => _TitleY; set => ChangeAndNotify(ref _TitleY, value, nameof(TitleY)); }
        public bool InterlaceX { get => _InterlaceX; set => ChangeAndNotify(ref _InterlaceX, value, nameof(InterlaceX)); }
        public bool InterlaceY { get => _InterlaceY; set => ChangeAndNotify(ref _InterlaceY, value, nameof(InterlaceY)); }
        public bool Rotated { get => _Rotated; set => ChangeAndNotify(ref _Rotated, value, nameof(Rotated)); }
        public bool AxisLabelY { get => _AxisLabelY; set => ChangeAndNotify(ref _AxisLabelY, value, nameof(AxisLabelY)); }
        /// <summary>
        /// The spelling Logaritmic is part of the contract: CommonChartSettingsControl looks up
        /// LogaritmicScale by this exact string, and XmlSerializer uses property names as element
        /// names, so a rename breaks both the editor and stored settings.
        /// </summary>
        public bool LogaritmicScale { get => _LogaritmicScale; set => ChangeAndNotify(ref _LogaritmicScale, value, nameof(LogaritmicScale)); }
        public double LogaritmicBase { get => _LogaritmicBase; set => ChangeAndNotify(ref _LogaritmicBase, value, nameof(LogaritmicBase)); }
        public ScaleMode ScaleMode { get => _ScaleMode; set => ChangeAndNotify(ref _ScaleMode, value, nameof(ScaleMode)); }
        public DateTimeMeasureUnit DateTimeMeasurementUnit { get => _DateTimeMeasurementUnit; set => ChangeAndNotify(ref _DateTimeMeasurementUnit, value, nameof(DateTimeMeasurementUnit)); }
    }
}
