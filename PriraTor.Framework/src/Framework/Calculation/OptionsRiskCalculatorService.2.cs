/*
 * Builds a position's profit-and-loss curve at expiry by summing each kept trade's intrinsic
 * payoff over a grid of underlying prices. Every trade is looked up by ID through the trade
 * database service to get its instrument, price, option type and strike. The grid step depends on
 * the lowest strike or stock price. The grid runs twenty steps past both ends and also includes
 * each exact strike and stock price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.Calculation
{
  public class OptionsRiskCalculatorService : IOptionsRiskCalculatorService
  {
    private readonly ITradeDatabaseService _tradeDatabaseService;

    public OptionsRiskCalculatorService(
      ITradeDatabaseService tradeDatabaseService)
    {
      _tradeDatabaseService = tradeDatabaseService;
    }

    /// <summary>
    /// The method is an iterator, so nothing runs, database lookups included, until the result is
    /// enumerated. A position with no trades yields nothing.
    /// </summary>
    public IEnumerable<OptionsRisk> GetPnLCurve(PositionExt position)
    {
      var tradesByInstruments = GetTradesByInstruments(position);
      var activeTrades = tradesByInstruments.Values.SelectMany(trades => trades);
      var instruments = tradesByInstruments.Keys;
      // Strike bounds come from option instruments and price bounds from stock trades; each pair
      // is null when that kind of instrument is absent.
      var minStrike = instruments.Any(instrument => instrument.OptType != OptionType.None) ?
        tradesByInstruments.Keys.Where(instrument => instrument.OptType != OptionType.None)
          .Select(instrument => instrument.Strike).Min() : (decimal?)null;
      var maxStrike = instruments.Any(instrument => instrument.OptType != OptionType.None) ?
        tradesByInstruments.Keys.Where(instrument => instrument.OptType != OptionType.None)
          .Select(instrument => instrument.Strike).Max() : (decimal?)null;
      var minActive = instruments.Any(instrument => instrument.OptType == OptionType.None) ?
        activeTrades.Where(IsStockTrade).Select(GetTradePrice).Min() : (decimal?)null;
      var maxActive = instruments.Any(instrument => instrument.OptType == OptionType.None) ?
        activeTrades.Where(IsStockTrade).Select(GetTradePrice).Max() : (decimal?)null;
      decimal step;
      decimal min;
      decimal max;
      // The lower bound is the smaller of the two minima, and the step is chosen from it, so a
      // mixed position uses the mesh of the lower value.
      if (minActive.HasValue && minStrike.HasValue)
      {
        min = minStrike.Value < minActive.Value ? minStrike.Value : minActive.Value;
        step = GetMeshStep(min);
      }
      else if(minActive.HasValue)
      {
        step = GetMeshStep(minActive.Value);
        min = minActive.Value;
      }
      else if (minStrike.HasValue)
      {
        step = GetMeshStep(minStrike.Value);
        min = minStrike.Value;
      }
      else
      {
        yield break;
      }
      if (maxActive.HasValue && maxStrike.HasValue)
      {
        max = maxStrike.Value > maxActive.Value ? maxStrike.Value : maxActive.Value;
      }
      else if (maxActive.HasValue)
      {
        max = maxActive.Value;
      }
      else if (maxStrike.HasValue)
      {
        max = maxStrike.Value;
      }
      else
      {
        yield break;
      }

      // Exact stock prices and strikes are added so the curve is sampled where payoffs change
      // slope.
      var list = new List<decimal>(activeTrades.Where(IsStockTrade).Select(GetTradePrice));
      list.AddRange(activeTrades.Where(IsOptionTrade).Select(GetStrike));
      // Example: a minimum of 150 gives step 0.5, so the grid starts at 140 and runs in half units
      // up to ten above the maximum; Distinct below removes points that repeat a trade price or
      // strike.
      var begining = min - 20 * step;
      
      do
      {
        list.Add(begining);
        begining+=step;
      } while (begining <= max + 20 * step);
      foreach (var price in list.Distinct().OrderBy(value => value))
      {
        decimal pnLValue = 0;
        foreach (var trade in activeTrades)
        {
          // Each trade is fetched twice per price point, so lookups grow with trades times grid
          // points.
          pnLValue += GetIntrinsicPayOff(trade.Shares, price,
            _tradeDatabaseService.GetTradeByID(trade.TradeID).Price,
            _tradeDatabaseService.GetTradeByID(trade.TradeID).Instrument);
        }

        yield return new OptionsRisk
        {
          PnL = pnLValue,
          StockPrice = price,
          Currency = position.Instrument.ISOCurrencySymbol
        };
      }
    }

    /// <summary>
    /// Thresholds on the lowest value: below 2 gives 0.001, below 10 gives 0.1, below 200 gives
    /// 0.5, below 500 gives 1, otherwise 5.
    /// </summary>
    private static decimal GetMeshStep(decimal minValue)
    {
      if (minValue < 2)
      {
        return (decimal) 1 / 1000;
      }

      if (minValue < 10)
      {
        return (decimal) 1 / 10;
      }

      if (minValue < 200)
      {
        return (decimal) 5 / 10;
      }

      return minValue < 500 ? (decimal) 1 : (decimal) 5;
    }

    /// <summary>
    /// Payoff at expiry, scaled by degtrek and the multiplier, with tradePrice acting as the
    /// premium for options. Example: a call struck at 100 bought at 2, degtrek 1, multiplier 100,
    /// gives (110-100-2)*100 = 800 at price 110 and -200 below 100. Any type other than Call or Put
    /// uses the stock formula.
    /// </summary>
    private static decimal GetIntrinsicPayOff(decimal degtrek, decimal basePrice, decimal tradePrice, InstrumentExt instrument)
    {
      return instrument.OptType == OptionType.Call
        ? (basePrice < instrument.Strike
          ? -1 * tradePrice * degtrek * instrument.Multiplier
          : (basePrice - instrument.Strike - tradePrice) * degtrek *
            instrument.Multiplier)
        : (instrument.OptType == OptionType.Put
          ? basePrice > instrument.Strike
            ? -1 * tradePrice * degtrek * instrument.Multiplier
            : (instrument.Strike - tradePrice - basePrice) * degtrek *
              instrument.Multiplier
          : (basePrice - tradePrice) * degtrek * instrument.Multiplier);
    }

    private bool IsStockTrade(IPTrade e)
    {
      return _tradeDatabaseService.GetTradeByID(e.TradeID).Instrument.OptType == OptionType.None;
    }

    private decimal GetTradePrice(IPTrade e)
    {
      return _tradeDatabaseService.GetTradeByID(e.TradeID).Price;
    }

    private bool IsOptionTrade(IPTrade e)
    {
      return _tradeDatabaseService.GetTradeByID(e.TradeID).Instrument.OptType != OptionType.None;
    }

    private decimal GetStrike(IPTrade e)
    {
      return _tradeDatabaseService.GetTradeByID(e.TradeID).Instrument.Strike;
    }

    /// <summary>
    /// Trades are keyed by instrument through InstrumentExtComparer. A trade whose share sign
    /// differs from the first trade stored for its instrument is dropped, so each instrument keeps
    /// one direction; zero-share trades only match other zero-share trades.
    /// </summary>
    private Dictionary<InstrumentExt, List<IPTrade>> GetTradesByInstruments(PositionExt e)
    {
      Dictionary<InstrumentExt, List<IPTrade>> dictionary = new Dictionary<InstrumentExt, List<IPTrade>>(new InstrumentExtComparer());
      foreach (var trade in e.Trades)
      {
        var instrument = _tradeDatabaseService.GetTradeByID(trade.TradeID).Instrument;
        if (!dictionary.ContainsKey(instrument))
        {
          dictionary[instrument] = new List<IPTrade>();
          dictionary[instrument].Add(trade);
        }
        else if (Math.Sign(dictionary[instrument].First().Shares) == Math.Sign(trade.Shares))
        {
          dictionary[instrument].Add(trade);
        }
      }

      return dictionary;
    }

  }
}
