/*
 * Splits trades and positions into one group per instrument, yielded in descending instrument Type
 * order. GroupByInstrument runs only when its result is enumerated, including the database
 * lookups. It fills per-instrument lists through Push and records each instrument as it appears.
 * When destroy is false, trades belonging to closed positions of the Sell type are left out. Each
 * group copies its inputs into arrays.
 */
using System;
using System.Collections;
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
        /// <summary>
        /// These shared empty arrays replace null inputs, so Trades and Positions never return
        /// null; every group built from a null input holds the same instance.
        /// </summary>
        private static readonly PositionExt[] EmptyPositions = new PositionExt[0];
        private static readonly TradeExt[] EmptyTrades = new TradeExt[0];
        private readonly InstrumentExt _instrument;
        private readonly TradeExt[] _trades;
        private readonly PositionExt[] _positions;

        public InstrumentGroup(InstrumentExt instrument, IEnumerable<TradeExt> trades, IEnumerable<PositionExt> positions)
        {
            _instrument = instrument;
            _positions = positions == null ? EmptyPositions : positions.ToArray();
            _trades = trades == null ? EmptyTrades : trades.ToArray();
        }

        public InstrumentExt Instrument => _instrument;

        public TradeExt[] Trades => _trades;

        public PositionExt[] Positions => _positions;

        public static IEnumerable<InstrumentGroup> GroupByInstrument(
            IEnumerable<TradeExt> trades,
            IEnumerable<PositionExt> positions,
            bool destroy,
            ITradeDatabaseService tradeDatabaseService)
        {
            var instruments = new Dictionary<long, InstrumentExt>();
            var mapByTrade = new Dictionary<long, List<TradeExt>>();
            var mapByPosition = new Dictionary<long, List<PositionExt>>();
            // Trade IDs to leave out; this set is only filled while positions are read, so the
            // positions loop must run before the trades loop.
            var destroyIds = new HashSet<long>();

            if (positions != null)
            {
                foreach (var position in positions)
                {
                    Push(mapByPosition, position.Instrument.ID).Add(position);
                    instruments[position.Instrument.ID] = position.Instrument;

                    // Example: with destroy false, a closed Sell-type position whose PTrades carry
                    // TradeIDs 7 and 9 keeps trades 7 and 9 out of every group; with destroy true,
                    // no lookup is made.
                    if (!destroy && position.Instrument.Type == InstrumentType.Sell && position.IsClosed)
                    {
                        foreach (var ptrade in tradeDatabaseService.GetPTradesByPositionID(position.ID))
                        {
                            destroyIds.Add(ptrade.TradeID);
                        }
                    }
                }
            }

            if (trades != null)
            {
                foreach (var trade in trades)
                {
                    if (!destroyIds.Contains(trade.ID))
                    {
                        Push(mapByTrade, trade.Instrument.ID).Add(trade);
                        instruments[trade.Instrument.ID] = trade.Instrument;
                    }
                }
            }

            // An instrument seen only through positions finds no trade list, so tr stays null and
            // the constructor substitutes an empty array; positions work the same way.
            foreach (var kv in from x in instruments orderby x.Value.Type descending select x)
            {
                mapByPosition.TryGetValue(kv.Key, out var pos);
                mapByTrade.TryGetValue(kv.Key, out var tr);
                yield return new InstrumentGroup(kv.Value, tr, pos);
            }
        }

        /// <summary>
        /// Returns the list for key, creating and storing an empty one on first use so callers can
        /// Add to it directly.
        /// </summary>
        private static List<V> Push<K, V>(Dictionary<K, List<V>> map, K key)
        {
            if (!map.TryGetValue(key, out var result))
            {
                result = new List<V>();
                map[key] = result;
            }
            return result;
        }
    }
}
