/*
 * Groups trades and positions into one InstrumentGroup per instrument ID. GroupByInstrument first
 * buckets positions, then trades, into per-ID lists and records each ID's instrument object. It
 * then lazily yields the groups in descending order of instrument type. When destroy is false,
 * trades linked to closed positions of type Instruments are looked up through the trade database
 * service and left out of the grouping.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.PositionAssignment
{
	public class InstrumentGroup
	{
		private readonly InstrumentExt instrument;

		private static readonly PositionExt[] EmptyPositions = new PositionExt[0];

		private static readonly TradeExt[] EmptyTrades = new TradeExt[0];

		private readonly TradeExt[] trades;

		private readonly PositionExt[] positions;

		public InstrumentExt Instrument => instrument;

		public TradeExt[] Trades => trades;

		public PositionExt[] Positions => positions;

		public InstrumentGroup(InstrumentExt instrument, IEnumerable<TradeExt> trades, IEnumerable<PositionExt> positions)
		{
			this.instrument = instrument;
			// A null input is replaced by a shared static empty array, so Positions and Trades are
			// never null.
			this.positions = ((positions == null) ? EmptyPositions : positions.ToArray());
			this.trades = ((trades != null) ? trades.ToArray() : EmptyTrades);
		}

		/// <summary>
		/// This is an iterator, so none of the body runs, including the database lookups, until the
		/// caller starts enumerating the result.
		/// </summary>
		public static IEnumerable<InstrumentGroup> GroupByInstrument(IEnumerable<TradeExt> trades, IEnumerable<PositionExt> positions, bool destroy, ITradeDatabaseService tradeDatabaseService)
		{
			Dictionary<long, InstrumentExt> instruments = new Dictionary<long, InstrumentExt>();
			Dictionary<long, List<TradeExt>> tradesByInstrument = new Dictionary<long, List<TradeExt>>();
			Dictionary<long, List<PositionExt>> positionsByInstrument = new Dictionary<long, List<PositionExt>>();
			// Positions are processed before trades because the trade loop needs this set to be
			// complete before it filters.
			HashSet<long> closedTradeIds = new HashSet<long>();
			if (positions != null)
			{
				foreach (PositionExt position in positions)
				{
					GetOrCreateList(positionsByInstrument, position.Instrument.ID).Add(position);
					// If the same ID appears more than once, the last instrument object seen is
					// the one kept.
					instruments[position.Instrument.ID] = position.Instrument;
					if (!destroy && position.Instrument.Type == InstrumentType.Instruments && position.IsClosed)
					{
						foreach (IPTrade pTrade in tradeDatabaseService.GetPTradesByPositionID(position.ID))
						{
							closedTradeIds.Add(pTrade.TradeID);
						}
					}
				}
			}
			if (trades != null)
			{
				foreach (TradeExt trade in trades)
				{
					// An excluded trade does not register its instrument. An instrument therefore
					// yields no group if all its trades are excluded and it has no positions.
					if (!closedTradeIds.Contains(trade.ID))
					{
						GetOrCreateList(tradesByInstrument, trade.Instrument.ID).Add(trade);
						instruments[trade.Instrument.ID] = trade.Instrument;
					}
				}
			}
			// LINQ ordering is stable, so instruments with the same type keep the order in which
			// they were first added.
			foreach (KeyValuePair<long, InstrumentExt> entry in from e in instruments
				orderby e.Value.Type descending
				select e)
			{
				// A missing key leaves the list null, and the constructor turns that into an empty
				// array.
				positionsByInstrument.TryGetValue(entry.Key, out List<PositionExt> instrumentPositions);
				tradesByInstrument.TryGetValue(entry.Key, out List<TradeExt> instrumentTrades);
				yield return new InstrumentGroup(entry.Value, instrumentTrades, instrumentPositions);
			}
		}

		private static List<V> GetOrCreateList<K, V>(Dictionary<K, List<V>> dictionary, K key)
		{
			if (!dictionary.TryGetValue(key, out List<V> value))
			{
				value = new List<V>();
				dictionary[key] = value;
			}
			return value;
		}
	}
}
