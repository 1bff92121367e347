/*
 * Holds 24 on/off flags for grid column formatting and exposes each one as a plain get/set
 * property. It also implements the settings-entry contract: a resource-backed name that doubles as
 * the description, a fixed index, and a SetDefault reset. It also offers an empty deserialization
 * callback and a PropertyChanged event that only OnPropertyChanged raises. The property setters
 * store values only; they do not raise the event.
 */
using System;
using System.ComponentModel;

using System.Xml.Serialization;
using System.Runtime.Serialization;

using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    /// <summary>
    /// Because the class is marked serializable, the runtime serializer writes the private backing
    /// fields. Renaming or removing a field therefore changes the stored form that existing data
    /// must match.
    /// </summary>
    [Serializable]
    public class GridColumnFormatSettings : ISettingsEntry, IDeserializationCallback, INotifyPropertyChanged
    {
        /// <summary>
        /// Fields with "= true" start switched on: the profit, risk and price flags, fourteen in
        /// all. Every field without an initializer starts as false.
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
        /// This flag and the nine others below it without an initializer default to false;
        /// SetDefault does not touch this one or CommissionInBase.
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

        #region ISettingsEntry Members

        /// <summary>
        /// The cast to ISettingsEntry resolves to the public Name below, so Description always
        /// equals Name.
        /// </summary>
        public string Description
        {
            get { return ((ISettingsEntry)this).Name; }
        }

        public string Name
        {
            // Read from string resources on every call rather than stored, so the value follows
            // whatever the resource lookup returns at that moment.
            get { return StringResources.GetSsGridColumnFormatting(); }
        }

        /// <summary>
        /// Resets the flags to the same values the field initializers give, except Commission and
        /// CommissionInBase, which this method leaves as they are.
        /// </summary>
        public void SetDefault()
        {

            // Assigns through the public properties; since the setters only store the value, a
            // reset raises no PropertyChanged notification.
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
        /// A constant that is the same for every instance and does not depend on any flag.
        /// </summary>
        public int Index
        {
            get { return 3; }
        }

        #endregion

        #region IDeserializationCallback Members

        /// <summary>
        /// The body is empty, so no field is adjusted after deserialization; each flag keeps
        /// whatever value was read from the stored data.
        /// </summary>
        public void OnDeserialization(Object sender)
        {
            
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The "field:" target puts NonSerialized on the event's backing delegate field, so
        /// subscribers are not written out with the settings, and a deserialized instance starts
        /// with no handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Internal, so only code in the same assembly can raise the event; the null check skips
        /// raising it when no handler is attached.
        /// </summary>
        internal void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
