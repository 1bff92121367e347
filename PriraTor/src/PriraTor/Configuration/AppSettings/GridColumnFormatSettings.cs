/*
 * Holds one flag per money, price or risk grid column, saying whether that column gets money
 * formatting. A new instance takes its defaults from the field initializers, and the constructor
 * adds nothing. Deserialization skips both, so stored values are kept. The property setters only
 * write their field. Changes are announced only when a caller invokes RaisePropertyChanged. The
 * event's backing field is not serialized, so a loaded instance starts with no subscribers.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class GridColumnFormatSettings : ISettingsEntry, IDeserializationCallback, INotifyPropertyChanged
    {
        /// <summary>
        /// These initializers set the defaults for a new instance. Fields without an initializer,
        /// from Commission on, start false.
        /// </summary>
        private bool _Profit = true;
        private bool _ProfitInBase = true;
        private bool _NetProfit = true;
        private bool _NetProfitInBase = true;
        private bool _UnrealizedProfit = true;
        private bool _UnrealizedProfitInBase = true;
        private bool _UnrealizedNetProfit = true;
        private bool _UnrealizedNetProfitInBase = true;
        private bool _RealizedProfit = true;
        private bool _RealizedProfitInBase = true;
        private bool _InitialRisk = true;
        private bool _CurrentRisk = true;
        /// <summary>
        /// SetDefault never assigns Commission or CommissionInBase, so a reset leaves these two
        /// flags as they were.
        /// </summary>
        private bool _Commission;
        private bool _CommissionInBase;
        private bool _AveragePrice;
        private bool _AverageClosePrice;
        private bool _Stop;
        private bool _Target;
        private bool _Price = true;
        private bool _PriceInBase = true;
        private bool _Amount;
        private bool _AmountInBase;
        private bool _Value;
        private bool _ValueInBase;

        /// <summary>
        /// Left empty because the field initializers already match most of SetDefault.
        /// </summary>
        public GridColumnFormatSettings()
        {
        }

        /// <summary>
        /// The setter raises no PropertyChanged. Code that needs a notification calls
        /// RaisePropertyChanged with the property name.
        /// </summary>
        public bool Profit
        {
            get { return _Profit; }
            set { _Profit = value; }
        }

        public bool ProfitInBase
        {
            get { return _ProfitInBase; }
            set { _ProfitInBase = value; }
        }

        public bool NetProfit
        {
            get { return _NetProfit; }
            set { _NetProfit = value; }
        }

        public bool NetProfitInBase
        {
            get { return _NetProfitInBase; }
            set { _NetProfitInBase = value; }
        }

        public bool UnrealizedProfit
        {
            get { return _UnrealizedProfit; }
            set { _UnrealizedProfit = value; }
        }

        public bool UnrealizedProfitInBase
        {
            get { return _UnrealizedProfitInBase; }
            set { _UnrealizedProfitInBase = value; }
        }

        public bool UnrealizedNetProfit
        {
            get { return _UnrealizedNetProfit; }
            set { _UnrealizedNetProfit = value; }
        }

        public bool UnrealizedNetProfitInBase
        {
            get { return _UnrealizedNetProfitInBase; }
            set { _UnrealizedNetProfitInBase = value; }
        }

        public bool RealizedProfit
        {
            get { return _RealizedProfit; }
            set { _RealizedProfit = value; }
        }

        public bool RealizedProfitInBase
        {
            get { return _RealizedProfitInBase; }
            set { _RealizedProfitInBase = value; }
        }

        public bool InitialRisk
        {
            get { return _InitialRisk; }
            set { _InitialRisk = value; }
        }

        public bool CurrentRisk
        {
            get { return _CurrentRisk; }
            set { _CurrentRisk = value; }
        }

        public bool Commission
        {
            get { return _Commission; }
            set { _Commission = value; }
        }

        public bool CommissionInBase
        {
            get { return _CommissionInBase; }
            set { _CommissionInBase = value; }
        }

        public bool AveragePrice
        {
            get { return _AveragePrice; }
            set { _AveragePrice = value; }
        }

        public bool AverageClosePrice
        {
            get { return _AverageClosePrice; }
            set { _AverageClosePrice = value; }
        }

        public bool Stop
        {
            get { return _Stop; }
            set { _Stop = value; }
        }

        public bool Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        public bool Price
        {
            get { return _Price; }
            set { _Price = value; }
        }

        public bool PriceInBase
        {
            get { return _PriceInBase; }
            set { _PriceInBase = value; }
        }

        public bool Amount
        {
            get { return _Amount; }
            set { _Amount = value; }
        }

        public bool AmountInBase
        {
            get { return _AmountInBase; }
            set { _AmountInBase = value; }
        }

        public bool Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public bool ValueInBase
        {
            get { return _ValueInBase; }
            set { _ValueInBase = value; }
        }

        /// <summary>
        /// Resolves to the Name property below, so Description and Name always return the same
        /// text.
        /// </summary>
        public string Description
        {
            get { return ((ISettingsEntry) this).Name; }
        }

        public string Name
        {
            get { return UiStrings.GridColumnFormatSettingsName(); }
        }

        /// <summary>
        /// The field: target puts NonSerialized on the delegate backing field. Subscribed handlers
        /// are therefore not written to the stream, and after loading the event is null until
        /// something subscribes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns the same values as the field initializers, but it skips Commission and
        /// CommissionInBase, which keep their current values. It raises no PropertyChanged for
        /// the values it changes.
        /// </summary>
        public void SetDefault()
        {
            Price = true;
            PriceInBase = true;
            Value = false;
            ValueInBase = false;
            Amount = false;
            AmountInBase = false;
            Profit = true;
            ProfitInBase = true;
            NetProfit = true;
            NetProfitInBase = true;
            UnrealizedProfit = true;
            UnrealizedProfitInBase = true;
            UnrealizedNetProfit = true;
            UnrealizedNetProfitInBase = true;
            RealizedProfit = true;
            RealizedProfitInBase = true;
            InitialRisk = true;
            CurrentRisk = true;
            Stop = false;
            Target = false;
            AveragePrice = false;
            AverageClosePrice = false;
        }

        /// <summary>
        /// A fixed value; the other entries here return 4 and 2.
        /// </summary>
        public int Index
        {
            get { return 3; }
        }

        /// <summary>
        /// Does nothing: every stored field is a bool, and the event field is meant to be null
        /// after loading.
        /// </summary>
        public void OnDeserialization(object sender)
        {
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            // The null check means a call with no subscribers does nothing. The name passed
            // becomes PropertyChangedEventArgs.PropertyName, so it should match one of the
            // property names above.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
