/*
 * Collects the trades of one instrument into a list of ExtendedTrade entries, each built with a
 * booked quantity and the exchange rate provider given at construction. The AddTrade overload with
 * an out parameter picks the booked quantity from the running sum of quantities already in the
 * list and reports any rest through remainingQuantity. The other overload books the caller's
 * quantity as given. Both overloads then return the result of _DoBookKeeping.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ModelExtension;

#endregion

namespace PriraTor.Tax
{
    public class ACBContext
    {
        InstrumentExt _instrument;
        /// <summary>
        /// Trades in the order they were added; summing their Quantity values gives the open
        /// position.
        /// </summary>
        List<ExtendedTrade> list = new List<ExtendedTrade>();
        decimal _currentSharesSwaped;
        decimal _sharesAtTime;
        IExchangeRateProvider _exchRateProvider;

        TradeDirection _tradeDirection;

        /// <summary>
        /// The provider may be null; it is handed as is to every ExtendedTrade.
        /// </summary>
        public ACBContext(IExchangeRateProvider exchangeRateProvider = null)
        {
            _exchRateProvider = exchangeRateProvider;
        }

        public InstrumentExt Instrument
        {
            get { return _instrument; }
            set { _instrument = value; }
        }

        public AdjustedCostBaseElement AddTrade(TradeExt trade, out decimal remainingQuantity)
        {
            if (list.IsEmptyOrNull())
                _tradeDirection = trade.TradeDirection;
            // The sum over an empty list is 0.
            var currentTradeBookQuantity = list.Sum(e=> e.Quantity);
            if (list.IsEmptyOrNull() == false && (currentTradeBookQuantity * trade.Shares <= 0) && Math.Abs(currentTradeBookQuantity) < Math.Abs(trade.Shares))
            {
                list.Add(new ExtendedTrade(trade, currentTradeBookQuantity * -1, _exchRateProvider));
                remainingQuantity = currentTradeBookQuantity + trade.Shares;
            }
            else
            {
                // In every case not matched above, the trade's full share count is booked.
                list.Add(new ExtendedTrade(trade,trade.Shares, _exchRateProvider));
                remainingQuantity = 0;
            }
            return _DoBookKeeping();
        }

        /// <summary>
        /// Books exactly the given quantity, with no check against the open position and no
        /// remainder reported.
        /// </summary>
        public AdjustedCostBaseElement AddTrade(TradeExt trade, decimal quantity)
        {
            list.Add(new ExtendedTrade(trade, quantity, _exchRateProvider));
            return _DoBookKeeping();
        }

        public void AdjustACB(decimal acb)
        {
            
        }

        AdjustedCostBaseElement _DoBookKeeping()
        {
            return new AdjustedCostBaseElement(null, null);
        }
    }
}
