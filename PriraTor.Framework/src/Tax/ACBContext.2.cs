/*
 * Collects trades for one instrument as ExtendedTrade entries, each paired with a signed quantity
 * and the exchange-rate provider passed to the constructor. The first AddTrade overload splits an
 * incoming trade against the running balance, and the second takes the quantity from the caller;
 * both then return ProcessTrade's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Tax
{
    public class ACBContext
    {
        private InstrumentExt _instrument;
        private IExchangeRateProvider _exchangeRateProvider;
        private TradeDirection _direction;
        private decimal _sumDebitedFx;
        private decimal _sumCreditedFx;
        
        private List<ExtendedTrade> _extendedTrades = new List<ExtendedTrade>();

        public ACBContext(IExchangeRateProvider exchangeRateProvider = null)
        {
            _exchangeRateProvider = exchangeRateProvider;
        }

        public InstrumentExt Instrument
        {
            get
            {
                return _instrument;
            }
            set
            {
                _instrument = value;
            }
        }
        
        public AdjustedCostBaseElement AddTrade(TradeExt trade, out decimal remainingQuantity)
        {
            if (!_extendedTrades.Any())
            {
                // Records the direction of the first trade added to an empty list.
                _direction = trade.TradeDirection;
            }

            // Signed sum of the stored entry quantities, not of the trades' full share counts.
            var balance = _extendedTrades.Sum(e => e.Quantity);
            
            // A trade that crosses zero is cut to close the balance. For example, balance 100 and
            // trade -150 store -100 and report -50 remaining, while trade -60 is stored whole with
            // 0 remaining.
            if (_extendedTrades.Any() && balance * trade.Shares <= 0 && (Math.Abs(balance) < Math.Abs(trade.Shares)))
            {
                _extendedTrades.Add(new ExtendedTrade(trade, -1 * balance, _exchangeRateProvider));
                remainingQuantity = balance + trade.Shares;
            }
            else
            {
                _extendedTrades.Add(new ExtendedTrade(trade, trade.Shares, _exchangeRateProvider));
                remainingQuantity = 0;
            }
            
            return ProcessTrade();
        }

        public AdjustedCostBaseElement AddTrade(TradeExt trade, decimal quantity)
        {
            // The quantity is stored as given, with no check against the balance.
            _extendedTrades.Add(new ExtendedTrade(trade, quantity, _exchangeRateProvider));
            return ProcessTrade();
        }

        public void AdjustACB(decimal acb)
        {
            
        }
        
        private AdjustedCostBaseElement ProcessTrade()
        {
            var rvalue = new AdjustedCostBaseElement(null, null);
            

            return rvalue;
        }
    }
}
