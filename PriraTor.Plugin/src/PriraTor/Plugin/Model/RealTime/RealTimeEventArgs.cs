/*
 * Carries one real-time price update for an instrument in an account, in readonly fields that are
 * set once by whichever constructor fits the quote.
 */
using System;

namespace PriraTor.Plugin.Model.RealTime
{
    public class RealTimeEventArgs : EventArgs
    {
        public readonly long AccountID;

        public readonly Instrument Instrument;

        public readonly decimal Bid;

        public readonly decimal Ask;

        public readonly decimal Last;

        /// <summary>
        /// Last-price update; Bid and Ask keep their default of zero, so a zero there cannot be
        /// told apart from an unquoted side.
        /// </summary>
        public RealTimeEventArgs(long accountID, Instrument instrument, decimal last)
        {
            AccountID = accountID;
            Instrument = instrument;
            Last = last;
        }

        /// <summary>
        /// Bid/ask update; Last stays at its default of zero.
        /// </summary>
        public RealTimeEventArgs(long accountID, Instrument instrument, decimal bid, decimal ask)
        {
            AccountID = accountID;
            Instrument = instrument;
            Bid = bid;
            Ask = ask;
        }

        public RealTimeEventArgs(long accountID, Instrument instrument, decimal bid, decimal ask, decimal last)
        {
            AccountID = accountID;
            Instrument = instrument;
            Last = last;
            Bid = bid;
            Ask = ask;
        }
    }
}
