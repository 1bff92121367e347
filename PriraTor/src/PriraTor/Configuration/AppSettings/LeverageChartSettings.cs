/*
 * Holds the name, level and colour of each of the two horizontal reference lines on the leverage
 * chart. There is no constructor and there are no initializers. A new instance therefore has null
 * names, zero levels and Color.Empty until ISettingsEntry.SetDefault runs. SetDefault is an
 * explicit implementation, so it can only be called through an ISettingsEntry reference.
 * OnDeserialization is empty, so loaded values are kept exactly as stored.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class LeverageChartSettings : ISettingsEntry, IDeserializationCallback
    {
        private string _HorizontalLine1Name;
        private decimal _HorizontalLine1Value;
        private Color _HorizontalLine1Color;

        private string _HorizontalLine2Name;
        private decimal _HorizontalLine2Value;
        private Color _HorizontalLine2Color;

        public string HorizontalLine1Name
        {
            get { return _HorizontalLine1Name; }
            set { _HorizontalLine1Name = value; }
        }

        public decimal HorizontalLine1Value
        {
            get { return _HorizontalLine1Value; }
            set { _HorizontalLine1Value = value; }
        }

        public Color HorizontalLine1Color
        {
            get { return _HorizontalLine1Color; }
            set { _HorizontalLine1Color = value; }
        }

        public string HorizontalLine2Name
        {
            get { return _HorizontalLine2Name; }
            set { _HorizontalLine2Name = value; }
        }

        public decimal HorizontalLine2Value
        {
            get { return _HorizontalLine2Value; }
            set { _HorizontalLine2Value = value; }
        }

        public Color HorizontalLine2Color
        {
            get { return _HorizontalLine2Color; }
            set { _HorizontalLine2Color = value; }
        }

        string ISettingsEntry.Description
        {
            get { return ((ISettingsEntry) this).Name; }
        }

        string ISettingsEntry.Name
        {
            get { return UiStrings.LeverageChartSettingsName(); }
        }

        void ISettingsEntry.SetDefault()
        {
            _HorizontalLine1Name = "";
            _HorizontalLine1Value = 100;

            _HorizontalLine2Name = "";
            _HorizontalLine2Value = 200;

            _HorizontalLine1Color = Color.Red;
            _HorizontalLine2Color = Color.Black;
        }

        int ISettingsEntry.Index
        {
            // A fixed value; the other entries here return 4 and 3.
            get { return 2; }
        }

        /// <summary>
        /// Does nothing, because none of the stored fields needs to be rebuilt after loading.
        /// </summary>
        public void OnDeserialization(object sender)
        { }
    }
}
