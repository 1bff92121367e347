/*
 * Delivers OnlineEvent updates for tickers subscribed by name, optionally qualified by a
 * TickerType.
 */
using System;

namespace PriraTor.Plugin.Online
{
	public interface IOnlineConnection : IDisposable
	{
		event EventHandler<OnlineEventArgs> OnlineEvent;

		void Subscribe(string ticker);
		void Unsubscribe(string ticker);

		void Subscribe(string ticker, TickerType type);
		void Unsubscribe(string ticker, TickerType type);
	}
}
