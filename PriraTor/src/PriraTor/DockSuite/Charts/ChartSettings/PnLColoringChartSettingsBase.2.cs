using System;
using System.Drawing;
using System.Xml.Serialization;
using PriraTor.ServicesAndTools;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Represents the base class for the PnL inverted coloring charts.
    /// </summary>
    [Serializable]
    public class PnLColoringChartSettingsBase : ChartSettingsBase
    {
        /// <summary>
        /// Profit and loss colours start as Color.Empty, the struct default, so consumers must
        /// handle an unset colour.
        /// </summary>
        private Color _ProfitColor;
        private Color _LossColor;
        private bool _InPips;
        /// <summary>
        /// ColoringState starts at TreeState.Default and is shared by every PnL-coloured chart
        /// deriving from this class.
        /// </summary>
        private TreeState _ColoringState = TreeState.Default;

        public PnLColoringChartSettingsBase()
        {
        }

        /// <summary>
        /// Gets or sets the coloring state.
        /// </summary>
        public TreeState ColoringState
        {
            get => _ColoringState;
            set
            {
                // Only a real change raises PropertyChanged, so assigning the same value never
                // triggers a redraw.
                if (_ColoringState != value)
                {
                    _ColoringState = value;
                    OnPropertyChanged(nameof(ColoringState));
                }
            }
        }

        /// <summary>
        /// Gets or sets the profit color.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color ProfitColor
        {
            get => _ProfitColor;
            set
            {
                // Color equality compares ARGB and the name, so a named colour and its equal ARGB
                // value count as different and notify.
                if (_ProfitColor != value)
                {
                    _ProfitColor = value;
                    OnPropertyChanged(nameof(ProfitColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets the loss color.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color LossColor
        {
            get => _LossColor;
            set
            {
                if (_LossColor != value)
                {
                    _LossColor = value;
                    OnPropertyChanged(nameof(LossColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value whether to show PnL in pips.
        /// </summary>
        public bool InPips
        {
            get => _InPips;
            set
            {
                // Notifies only on a real change, like the other coloring options.
                if (_InPips != value)
                {
                    _InPips = value;
                    OnPropertyChanged(nameof(InPips));
                }
            }
        }
    }
}
