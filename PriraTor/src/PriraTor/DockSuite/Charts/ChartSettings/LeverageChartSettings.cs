using System;
using System.Drawing;
using System.Xml.Serialization;
using PriraTor.ServicesAndTools;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class LeverageChartSettings : ChartSettingsBase
    {
        private bool _ConstantLine1Visible;
        /// <summary>
        /// The labels start as string.Empty rather than null, so reading a label gives a string
        /// until something assigns null.
        /// </summary>
        private string _ConstantLine1Label = string.Empty;
        private decimal _ConstantLine1Value;
        private Color _ConstantLine1Color = Color.Black;
        private int _ConstantLine1Tickness = 1;
        private bool _ConstantLine2Visible;
        private string _ConstantLine2Label = string.Empty;
        private decimal _ConstantLine2Value;
        private Color _ConstantLine2Color = Color.Black;
        private int _ConstantLine2Tickness = 1;

        #region Properties
        public bool ConstantLine1Visible
        {
            get { return _ConstantLine1Visible; }
            set { ChangeAndNotify(ref _ConstantLine1Visible, value); }
        }
        
        /// <summary>
        /// The XML element is named after the property ContstantLine1Label, not after the field.
        /// Renaming the property changes the saved format, and older files would then leave the
        /// label at its default.
        /// </summary>
        public string ContstantLine1Label
        {
            get { return _ConstantLine1Label; }
            set { ChangeAndNotify(ref _ConstantLine1Label, value); }
        }
        
        public decimal ConstantLine1Value
        {
            get { return _ConstantLine1Value; }
            set { ChangeAndNotify(ref _ConstantLine1Value, value); }
        }

        /// <summary>
        /// Color's public properties are read-only, so XmlSerializer could not restore it directly.
        /// The attribute routes this element through XmlColor instead.
        /// </summary>
        [XmlElement(Type = typeof (XmlColor))]
        public Color ConstantLine1Color
        {
            get { return _ConstantLine1Color; }
            set { ChangeAndNotify(ref _ConstantLine1Color, value); }
        }
        
        public int ConstantLine1Tickness
        {
            get { return _ConstantLine1Tickness; }
            set { ChangeAndNotify(ref _ConstantLine1Tickness, value); }
        }

        public bool ConstantLine2Visible
        {
            get { return _ConstantLine2Visible; }
            set { ChangeAndNotify(ref _ConstantLine2Visible, value); }
        }
        
        /// <summary>
        /// The same naming rule as for ContstantLine1Label applies: the saved element takes this
        /// property's name.
        /// </summary>
        public string ContstantLine2Label
        {
            get { return _ConstantLine2Label; }
            set { ChangeAndNotify(ref _ConstantLine2Label, value); }
        }
        
        public decimal ConstantLine2Value
        {
            get { return _ConstantLine2Value; }
            set { ChangeAndNotify(ref _ConstantLine2Value, value); }
        }

        /// <summary>
        /// Like the first line's color, this color is written and read through XmlColor.
        /// </summary>
        [XmlElement(Type = typeof (XmlColor))]
        public Color ConstantLine2Color
        {
            get { return _ConstantLine2Color; }
            set { ChangeAndNotify(ref _ConstantLine2Color, value); }
        }
        
        public int ConstantLine2Tickness
        {
            get { return _ConstantLine2Tickness; }
            set { ChangeAndNotify(ref _ConstantLine2Tickness, value); }
        }
        #endregion
    }
}
