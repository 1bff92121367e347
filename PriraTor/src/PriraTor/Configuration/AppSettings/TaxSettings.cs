/*
 * Holds the tax-report options as a serializable settings entry: report format, whether to sort by
 * acquired date, which long-term holding period applies, a day count for the custom period, and
 * whether dividend reports include taxes. Only the LongTerm setter raises PropertyChanged. It
 * raises it for both LongTerm and the derived UseDays, so a bound layout can show or hide the Days
 * editor when the period changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using DevExpress.XtraLayout.Utils;
using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class TaxSettings : ISettingsEntry, IDeserializationCallback, INotifyPropertyChanged
    {
        private ReportFormat _ReportFormat;

        [TypeConverter(typeof(CalculationMethodEditor))]
        public enum ReportFormat
        {
            Simple = 1,

            Detailed = 2,
        }

        /// <summary>
        /// Plain field-backed property that raises no change notification, like Days and the other
        /// flags below.
        /// </summary>
        public ReportFormat Format
        {
            get { return _ReportFormat; }
            set { _ReportFormat = value; }
        }

        private bool _Sort;

        public bool SortByAcquiredDate
        {
            get { return _Sort; }
            set { _Sort = value; }
        }

        private LongTermDefinition _LongTerm;

        [TypeConverter(typeof(CalculationMethodEditor))]
        public enum LongTermDefinition
        {
            OneYear = 0,

            TwoYears = 1,

            ThreeYears = 2,

            Custom = 3,
        }

        public LongTermDefinition LongTerm
        {
            get { return _LongTerm; }
            set
            {
                _LongTerm = value;
                RaisePropertyChanged("LongTerm");
                RaisePropertyChanged("UseDays");
            }
        }

        private int _Days;

        public int Days
        {
            get { return _Days; }
            set { _Days = value; }
        }

        /// <summary>
        /// Computed visibility for a layout item: Always only when LongTerm is Custom, otherwise
        /// Never. For example, choosing TwoYears hides the Days editor. It has no backing field, so
        /// it is notified through the LongTerm setter.
        /// </summary>
        public LayoutVisibility UseDays
        {
            get { return LongTerm == LongTermDefinition.Custom ? LayoutVisibility.Always : LayoutVisibility.Never; }
        }


        #region INotifyPropertyChanged members

        /// <summary>
        /// The field-level NonSerialized attribute keeps the delegate list, and the subscribers it
        /// references, out of the serialized settings.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private bool _IncludeTaxesIntoDividentReport;

        public bool IncludeTaxesInTheDividendReport
        {
            get { return _IncludeTaxesIntoDividentReport; }
            set { _IncludeTaxesIntoDividentReport = value; }
        }

        #region ISettingsEntry members

        string ISettingsEntry.Description
        {
            get { return ((ISettingsEntry) this).Name; }
        }

        string ISettingsEntry.Name
        {
            get { return "Tax Report Setting"; }
        }

        /// <summary>
        /// Resets to Simple, unsorted, OneYear and 180 days. LongTerm goes through its setter, so
        /// listeners receive change notifications for LongTerm and UseDays.
        /// </summary>
        void ISettingsEntry.SetDefault()
        {
            _ReportFormat = ReportFormat.Simple;
            _Sort = false;
            LongTerm = LongTermDefinition.OneYear;
            Days = 180;
        }

        int ISettingsEntry.Index
        {
            get { return 5; }
        }

        #endregion

        void IDeserializationCallback.OnDeserialization(object sender)
        {
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
