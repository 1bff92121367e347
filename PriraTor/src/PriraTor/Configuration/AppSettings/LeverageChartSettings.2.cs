/*
 * Holds the name, numeric value and color for each of two horizontal lines on a leverage chart.
 * The settings-entry members are implemented explicitly, so callers reach them only through an
 * ISettingsEntry reference. SetDefault writes the fields directly.
 */
using System;
using System.ComponentModel;

using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Drawing;

using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class LeverageChartSettings : ISettingsEntry, IDeserializationCallback
    {
        /// <summary>
        /// No initializers: until SetDefault runs, the names are null, the values are 0 and the
        /// colors are the default Color value.
        /// </summary>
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


        #region ISettingsEntry Members

        /// <summary>
        /// The cast is needed because Name is an explicit interface member and cannot be reached
        /// through "this" alone.
        /// </summary>
        string ISettingsEntry.Description
        {
            get { return ((ISettingsEntry)this).Name; }
        }

        string ISettingsEntry.Name
        {
            get { return StringResources.GetSsLeverageSettings(); }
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
            get { return 2; }
        }
        #endregion

        #region IDeserializationCallback Members

        /// <summary>
        /// The body is empty, so deserialized fields keep their stored values.
        /// </summary>
        public void OnDeserialization(Object sender)
        {
            
        }

        #endregion
    }
}
