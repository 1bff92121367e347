/*
 * Declares the entry point for online quote plugins: Connect takes a parameter dictionary and
 * returns an IOnlineConnection.
 */
using System.Collections.Generic;

namespace PriraTor.Plugin.Online
{
	public enum TickerType
	{
		Stock,
		Future,
		FutureOption,
		Option,
		Forex,
		Bond
	}

	public interface IOnlinePlugin
	{
		/// <summary>
		/// Connect. Stays in a busy loop and throws an Online event on any change
		/// </summary>
		IOnlineConnection Connect(IDictionary<string, object> param);
	}
}
