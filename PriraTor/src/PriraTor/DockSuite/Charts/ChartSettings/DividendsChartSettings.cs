/*
 * Selects which dividend-related parts a dividends chart includes, through five independent flags
 * whose setters all forward to ChangeAndNotify.
 */
using System;
using System.Xml.Serialization;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class DividendsChartSettings : ChartSettingsBase
    {
        /// <summary>
        /// AddPaymentInLieu and WithholdingTax start true and the other three start false.
        /// XmlSerializer builds the object with the default constructor and only overwrites
        /// elements present in the XML, so a saved file that lacks an element keeps these initial
        /// values.
        /// </summary>
        private bool _AddPaymentInLieu = true;
        private bool _IncludeTax;
        private bool _WithholdingTax = true;
        private bool _Interest;
        private bool _Other;

        #region Properties

        public bool IncludeTax
        {
            get { return _IncludeTax; }
            set { ChangeAndNotify(ref _IncludeTax, value); }
        }

        public bool AddPaymentInLieu
        {
            get { return _AddPaymentInLieu; }
            set { ChangeAndNotify(ref _AddPaymentInLieu, value); }
        }

        public bool WithholdingTax
        {
            get { return _WithholdingTax; }
            set { ChangeAndNotify(ref _WithholdingTax, value); }
        }

        public bool Interest
        {
            get { return _Interest; }
            set { ChangeAndNotify(ref _Interest, value); }
        }

        public bool Other
        {
            get { return _Other; }
            set { ChangeAndNotify(ref _Other, value); }
        }

        #endregion
    }
}
