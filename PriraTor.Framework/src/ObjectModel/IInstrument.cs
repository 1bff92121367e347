/*
 * Describes a tradable instrument: ticker and download symbol, currency and exchange, option and
 * spread attributes, multiplier and tick size, an optional underlying, and stored price history
 * with last-update times.
 */
namespace PriraTor.ObjectModel
{
    using System;
    using System.Collections.Generic;
    using PriraTor.Common;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Framework.DbServices;

    //-------------------------------------------------------------------

    public interface IInstrument
    {
		bool Benchmark { get; set; }

		long? ConId { get; set; }

		string Description { get; set; }

		string DownloadSymbol { get; set; }

		DateTime? ExpirationDate { get; set; }

		string ISOCurrencySymbol { get; set; }

		decimal Multiplier { get; set; }

		OptionType OptType { get; set; }

		/// <summary>
		/// PriceHistory is read-only. The two nullable timestamps after it hold the last update
		/// time and the last intraday update time, and either may be null.
		/// </summary>
		IEnumerable<IDbPriceHistory> PriceHistory { get; }

		DateTime? PriceHistoryLastUpdated { get; set; }

		DateTime? PriceHistoryLastUpdatedIntraday { get; set; }

		string PrimaryExchange { get; set; }

		SpreadType SpreadType_ { get; set; }

		decimal Strike { get; set; }

		string Ticker { get; set; }

		decimal TickSize { get; set; }

		InstrumentType Type { get; set; }

		long? UnderlyingInstrumentID { get; set; }

		string UnderlyingSymbol { get; set; }

		bool UpdateHistory { get; set; }

		bool WatchList { get; set; }
    }
}
