/*
 * Presents one expired option position for review. The instrument's option details and the
 * snapshot's open contracts are exposed as read-only pass-throughs, alongside an editable Close
 * flag and ClosePrice. Only ClosePrice changes raise PropertyChanged, so bound views see price
 * edits but not Close toggles. Subscriptions to that event are added and removed with a lock-free
 * compare-and-swap loop.
 */
using System.ComponentModel;
using System.Threading;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Calculations
{
    public class ExpiredOptions : INotifyPropertyChanged
    {
        private readonly InstrumentExt instrument;
        private readonly PositionSnapshot snapshot;
        private decimal closePrice;
        /// <summary>
        /// Defaults to true, so each new row is marked for closing until a caller clears it.
        /// </summary>
        private bool close = true;
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Leaves instrument and snapshot null, and the pass-through properties then throw, so only
        /// the two-argument constructor gives a usable row.
        /// </summary>
        public ExpiredOptions()
        {
        }

        public ExpiredOptions(InstrumentExt instrument, PositionSnapshot snapshot)
        {
            this.instrument = instrument;
            this.snapshot = snapshot;
        }

        public string Ticker => instrument.Ticker;

        public string Description => instrument.Description;

        public OptionType OptionType => instrument.OptType;

        public decimal Multiplier => instrument.Multiplier;

        public decimal Strike => instrument.Strike;

        /// <summary>
        /// Requires the instrument to carry an expiration date; an empty one makes Value throw.
        /// </summary>
        public System.DateTime ExpirationDate => instrument.ExpirationDate.Value;

        public decimal OpenContract => snapshot.OpenShares;

        public bool Close
        {
            get
            {
                return close;
            }
            set
            {
                close = value;
            }
        }

        public decimal ClosePrice
        {
            get
            {
                return closePrice;
            }
            set
            {
                // Skipping equal values keeps repeated assignments from firing redundant change
                // notifications.
                if (closePrice == value)
                    return;
                closePrice = value;
                OnPropertyChanged("ClosePrice");
            }
        }

        public InstrumentExt Instrument => instrument;

        public PositionSnapshot PositionSnapshot => snapshot;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler comparand;
                var propertyChangedEventHandler = propertyChanged;
                // Retries when another thread replaced the handler between the read and
                // CompareExchange, so concurrent subscriptions are not lost.
                do
                {
                    comparand = propertyChangedEventHandler;
                    var combined = (PropertyChangedEventHandler)System.Delegate.Combine(comparand, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, combined, comparand);
                }
                while (propertyChangedEventHandler != comparand);
            }
            remove
            {
                PropertyChangedEventHandler comparand;
                var propertyChangedEventHandler = propertyChanged;
                do
                {
                    comparand = propertyChangedEventHandler;
                    var remaining = (PropertyChangedEventHandler)System.Delegate.Remove(comparand, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, remaining, comparand);
                }
                while (propertyChangedEventHandler != comparand);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional reads the field once, so a concurrent unsubscribe cannot null
            // it between the check and the call.
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
