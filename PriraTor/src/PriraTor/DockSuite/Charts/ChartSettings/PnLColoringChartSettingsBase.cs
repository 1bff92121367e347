/*
 * Base for charts that color profit and loss. It holds the profit and loss colors, a TreeState for
 * the coloring option and a pips flag, and the cumulative, distribution, pivot, price-action and
 * risk settings all inherit these. Each setter compares first and raises OnPropertyChanged with a
 * literal name only on a real change.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using PriraTor.ServicesAndTools;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class PnLColoringChartSettingsBase : ChartSettingsBase
    {
        private TreeState _ColoringState = TreeState.Default;
        /// <summary>
        /// Both colors start as default(Color), which is Color.Empty, until they are set or loaded.
        /// </summary>
        private Color _ProfitColor;
        private Color _LossColor;
        private bool _InPips;

        #region Properties

        public TreeState ColoringState
        {
            get { return _ColoringState; }
            set
            {
                if (_ColoringState != value)
                {
                    _ColoringState = value;
                    OnPropertyChanged("ColoringState");
                }
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color ProfitColor
        {
            get { return _ProfitColor; }
            set
            {
                // Color's != also compares the name and known-color state. As a result, Color.Red
                // and an ARGB-equal FromArgb value count as different, and assigning one over the
                // other still notifies.
                if (_ProfitColor != value)
                {
                    _ProfitColor = value;
                    OnPropertyChanged("ProfitColor");
                }
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color LossColor
        {
            get { return _LossColor; }
            set
            {
                if (_LossColor != value)
                {
                    _LossColor = value;
                    OnPropertyChanged("LossColor");
                }
            }
        }

        public bool InPips
        {
            get { return _InPips; }
            set
            {
                if (_InPips != value)
                {
                    _InPips = value;
                    OnPropertyChanged("InPips");
                }
            }
        }

        #endregion
    }
}
