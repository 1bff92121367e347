/*
 * Carries live quotes: callers subscribe per instrument on an IRealTimeConnection and receive
 * RealTimeEvent with the account, instrument and prices.
 */
using System;

namespace PriraTorPlugins.RealTime
{
	public class RealTimeEventArgs : EventArgs
	{
		public readonly long AccountID;
		public readonly Instrument Instrument;
		public readonly decimal Bid;
		public readonly decimal Ask;
		public readonly decimal Last;

		/// <summary>
		/// Bid and Ask keep their default of 0 here, so a zero means the value was not supplied.
		/// </summary>
		public RealTimeEventArgs(long accountID, Instrument instrument, decimal last)
		{
			this.AccountID = accountID;
			this.Instrument = instrument;
			this.Last = last;
		}

		/// <summary>
		/// Last keeps its default of 0 in this form.
		/// </summary>
		public RealTimeEventArgs(long accountID, Instrument instrument, decimal bid, decimal ask)
		{
			this.AccountID = accountID;
			this.Instrument = instrument;
			this.Bid = bid;
			this.Ask = ask;
		}

		public RealTimeEventArgs(long accountID, Instrument instrument, decimal bid, decimal ask, decimal last)
		{
			this.AccountID = accountID;
			this.Instrument = instrument;
			this.Last = last;
			this.Bid = bid;
			this.Ask = ask;
		}
	}
	public interface IRealTimeConnection : IDisposable
	{
		event EventHandler<RealTimeEventArgs> RealTimeEvent;
		
		void Subscribe(Instrument instrument);

		void Unsubscribe(Instrument instrument);
	}
}
