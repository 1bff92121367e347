/*
 * Presents one option position as a row for a closing choice, exposing its instrument's contract
 * terms and the snapshot's open contracts as read-only properties. Close starts true, so every row
 * begins selected, and ClosePrice notifies bound views when it changes. The instrument and
 * snapshot come only from the two-argument constructor.
 */
using System;
using System.ComponentModel;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Calculations
{
    public class ExpiredOptions : INotifyPropertyChanged
    {
        private readonly InstrumentExt _instrument;
        private readonly PositionSnapshot _snapshot;
        private bool _close = true;

        /// <summary>
        /// Leaves the instrument and snapshot null, so every forwarding property except Close and
        /// ClosePrice throws on such an instance.
        /// </summary>
        public ExpiredOptions()
        {
        }

        public ExpiredOptions(InstrumentExt instrument, PositionSnapshot snapshot)
        {
            _instrument = instrument;
            _snapshot = snapshot;
        }
        public string Ticker => _instrument.Ticker;

        public string Description => _instrument.Description;

        public OptionType OptionType => _instrument.OptType;

        public decimal Multiplier => _instrument.Multiplier;

        public decimal Strike => _instrument.Strike;

        /// <summary>
        /// Needs the instrument to have an expiration date, because Value on a null one throws
        /// InvalidOperationException.
        /// </summary>
        public DateTime ExpirationDate => _instrument.ExpirationDate.Value;

        public decimal OpenContract => _snapshot.OpenShares;

        /// <summary>
        /// Changing Close raises no PropertyChanged event, unlike ClosePrice.
        /// </summary>
        public bool Close { get { return _close; } set { _close = value; } }

        private decimal _closePrice;
        public decimal ClosePrice
        {
            get { return _closePrice; }
            set
            {
                // Only a real change raises the event, so setting the same price twice notifies
                // once.
                if (_closePrice != value)
                {
                    _closePrice = value;
                    RaisePropertyChanged("ClosePrice");
                }
            }
        }

        public InstrumentExt Instrument => _instrument;

        public PositionSnapshot PositionSnapshot => _snapshot;

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
