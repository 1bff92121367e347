using System;
using System.Drawing;
using System.Xml.Serialization;
using PriraTor.ServicesAndTools;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores leverage chart settings.
    /// </summary>
    [Serializable]
    public class LeverageChartSettings : ChartSettingsBase
    {
        /// <summary>
        /// The two reference lines are configured independently; both start hidden at value 0,
        /// black, one unit thick and with an empty label.
        /// </summary>
        private bool _ConstantLine1Visible;
        private decimal _ConstantLine1Value;
        private bool _ConstantLine2Visible;
        private decimal _ConstantLine2Value;
        /// <summary>
        /// Labels start as empty strings rather than null, so consumers reading a default object
        /// get a non-null string.
        /// </summary>
        private string _ConstantLine1Label = string.Empty;
        private Color _ConstantLine1Color = Color.Black;
        private int _ConstantLine1Tickness = 1;
        private string _ConstantLine2Label = string.Empty;
        private Color _ConstantLine2Color = Color.Black;
        private int _ConstantLine2Tickness = 1;

        public LeverageChartSettings()
        {
        }

        /// <summary>
        /// Gets or sets the visibility of the first constant line.
        /// </summary>
        public bool ConstantLine1Visible
        {
            get => _ConstantLine1Visible;
            set => this.ChangeAndNotify(ref _ConstantLine1Visible, value, nameof(ConstantLine1Visible));
        }

        /// <summary>
        /// Gets or sets the constant line1 label.
        /// </summary>
        public string ContstantLine1Label
        {
            // The public property name is spelled ContstantLine1Label while the field is
            // _ConstantLine1Label; the notification uses the property name, so listeners and
            // serialised data key on that spelling.
            get => _ConstantLine1Label;
            set => ChangeAndNotify(ref _ConstantLine1Label, value, nameof(ContstantLine1Label));
        }

        /// <summary>
        /// Gets or sets the constant line1 value.
        /// </summary>
        public decimal ConstantLine1Value
        {
            get => _ConstantLine1Value;
            set => this.ChangeAndNotify(ref _ConstantLine1Value, value, nameof(ConstantLine1Value));
        }

        /// <summary>
        /// Gets or sets the constant line1 color.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color ConstantLine1Color
        {
            get => _ConstantLine1Color;
            set => this.ChangeAndNotify(ref _ConstantLine1Color, value, nameof(ConstantLine1Color));
        }

        /// <summary>
        /// Gets or sets the value line tickness.
        /// </summary>
        public int ConstantLine1Tickness
        {
            // Thickness is stored unclamped, so zero or negative values pass through to whatever
            // draws the line.
            get => _ConstantLine1Tickness;
            set => this.ChangeAndNotify(ref _ConstantLine1Tickness, value, nameof(ConstantLine1Tickness));
        }

        /// <summary>
        /// Gets or sets the visibility of the second constant line.
        /// </summary>
        public bool ConstantLine2Visible
        {
            get => _ConstantLine2Visible;
            set => this.ChangeAndNotify(ref _ConstantLine2Visible, value, nameof(ConstantLine2Visible));
        }

        /// <summary>
        /// Gets or sets the constant line2 label.
        /// </summary>
        public string ContstantLine2Label
        {
            // Same spelling as the first label property; renaming either would change the notified
            // and serialised name.
            get => _ConstantLine2Label;
            set => ChangeAndNotify(ref _ConstantLine2Label, value, nameof(ContstantLine2Label));
        }

        /// <summary>
        /// Gets or sets the constant line2 value.
        /// </summary>
        public decimal ConstantLine2Value
        {
            get => _ConstantLine2Value;
            set => this.ChangeAndNotify(ref _ConstantLine2Value, value, nameof(ConstantLine2Value));
        }

        /// <summary>
        /// Gets or sets the constant line color.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color ConstantLine2Color
        {
            get => _ConstantLine2Color;
            set => this.ChangeAndNotify(ref _ConstantLine2Color, value, nameof(ConstantLine2Color));
        }

        /// <summary>
        /// Gets or sets the constant line tickness.
        /// </summary>
        public int ConstantLine2Tickness
        {
            get => _ConstantLine2Tickness;
            set => this.ChangeAndNotify(ref _ConstantLine2Tickness, value, nameof(ConstantLine2Tickness));
        }
    }
}
