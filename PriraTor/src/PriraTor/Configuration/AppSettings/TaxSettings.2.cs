/*
 * Holds the tax report options as a serializable settings entry: report format, sorting by
 * acquired date, the long-term holding definition with a custom day count, and whether dividend
 * reports include taxes. Only a change of LongTerm raises PropertyChanged, and that change also
 * announces UseDays. UseDays is a visibility value derived from LongTerm, so a bound layout can
 * show the day count field just when the custom definition is chosen. SetDefault, reached through
 * ISettingsEntry, fills in the starting values.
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
        private bool _Sort;
        private LongTermDefinition _LongTerm;
        private int _Days;
        private bool _IncludeTaxesIntoDividentReport;
        /// <summary>
        /// The event is not serialized, so a deserialized instance starts with no subscribers, and
        /// the empty OnDeserialization attaches none.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public ReportFormat Format
        {
            get { return _ReportFormat; }
            set
            {
                _ReportFormat = value;
            }
        }

        public bool SortByAcquiredDate
        {
            get { return _Sort; }
            set
            {
                _Sort = value;
            }
        }

        public LongTermDefinition LongTerm
        {
            get { return _LongTerm; }
            set
            {
                _LongTerm = value;
                RaisePropertyChanged("LongTerm");
                // UseDays is computed from LongTerm, so it is announced here too; without this, a
                // bound layout would keep showing or hiding the day count field for the old
                // definition.
                RaisePropertyChanged("UseDays");
            }
        }

        public int Days
        {
            get { return _Days; }
            set
            {
                _Days = value;
            }
        }

        public LayoutVisibility UseDays
        {
             get { return (LongTerm == LongTermDefinition.Custom) ? LayoutVisibility.Always : LayoutVisibility.Never; }
        }

        string ISettingsEntry.Description
        {
            get { return ((ISettingsEntry)this).Name; }
        }

        string ISettingsEntry.Name
        {
            get { return StringResources.GetSsTaxSettings(); }
        }

        void ISettingsEntry.SetDefault()
        {
            _ReportFormat = ReportFormat.Simple;
            _Sort = false;
            // LongTerm is set through its property so listeners are notified. The other values are
            // written without notification, and Days is set to 180 even though LongTerm is not
            // Custom.
            LongTerm = LongTermDefinition.OneYear;
            Days = 180;

        }

        int ISettingsEntry.Index
        {
            get { return 5; }
        }

        public bool IncludeTaxesInTheDividendReport
        {
            get { return _IncludeTaxesIntoDividentReport; }
            set
            {
                _IncludeTaxesIntoDividentReport = value;
            }
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum ReportFormat
        {
            Simple = 1,
            Detailed = 2
        }

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum LongTermDefinition
        {
            OneYear,
            TwoYears,
            ThreeYears,
            Custom
        }

        void IDeserializationCallback.OnDeserialization(object sender)
        {
        }
    }
}
