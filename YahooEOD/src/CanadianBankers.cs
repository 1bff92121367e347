/*
 * Turns rows of end-of-day futures data into HistoricalPrice bars, with one IParser per column
 * layout. Each parser's Match tests the header names, and its Parse reads a row through a map from
 * column name to row index. Numbers and dates are converted with en-US rules, so the machine's
 * locale does not change the result. Every bar is stamped 18:00 on the row's date with an
 * end-of-day bar size. Parsers that read open, high and low columns replace any zero among them
 * with the closing or settlement price.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PriraTor.Common;
using PriraTor.Plugin.Model;

namespace YahooEOD
{
    /// <summary>
    /// Matches tables that carry all four price columns; Parse also reads Date and Volume through
    /// the map, which this test does not check.
    /// </summary>
    public class CanadianBankers : IParser  // Canadian Bankers Acceptance 3 month futures
    {
        private const string OPEN = "Open Price";
        private const string LOW = "Low Price";
        private const string SETTLEMENT = "Settlement Price";
        private const string HIGH = "High Price";
        /// <summary>
        /// A fixed culture makes the decimal conversions and the yyyy-MM-dd date parse independent
        /// of the user's regional settings.
        /// </summary>
        private static readonly CultureInfo _Culture = new CultureInfo("en-US");
        public bool Match(List<string> columnNames)
        {
            if (columnNames.Contains(OPEN) && columnNames.Contains(LOW) && columnNames.Contains(SETTLEMENT) && columnNames.Contains(HIGH))
                return true;
            else
                return false;
        }

        public HistoricalPrice Parse(List<object> row, Dictionary<string, int> columns)
        {
            // Convert.ToDecimal turns a null cell into 0, which the steps below then treat like
            // any other zero price.
            decimal open = Convert.ToDecimal(row[columns[OPEN]], _Culture), high = Convert.ToDecimal(row[columns[HIGH]], _Culture), low = Convert.ToDecimal(row[columns[LOW]], _Culture), settlementPrice = Convert.ToDecimal(row[columns[SETTLEMENT]], _Culture);

            // A zero open, high or low is replaced by the settlement, so open 0 with settlement
            // 97.25 gives open 97.25.
            if (open == 0)
                open = settlementPrice;

            if (high == 0)
                high = settlementPrice;

            if (low == 0)
                low = settlementPrice;

            // The close is the settlement price; the date text must be exactly yyyy-MM-dd or
            // ParseExact throws, and AddHours(18) places the bar at 18:00 that day.
            return new HistoricalPrice
            {
                Date = DateTime.ParseExact(row[columns["Date"]].ToString(), "yyyy-MM-dd", _Culture).AddHours(18),
                BarSize = BarSize.END_OF_DAY,
                Open = open,
                Close = settlementPrice,
                High = high,
                Low = low,
                Volume = Convert.ToDecimal(row[columns["Volume"]], _Culture)
            };
        }
    }

    /// <summary>
    /// Handles any table with exactly two columns, whatever their names, taking the first as the
    /// date and the second as the settlement.
    /// </summary>
    public class AustralianBankNote : IParser
    {
        private static readonly CultureInfo _Culture = new CultureInfo("en-US");
        public bool Match(List<string> columnNames)
        {
            return columnNames.Count == 2;
        }
        public HistoricalPrice Parse(List<object> row, Dictionary<string, int> columns)
        {
            // This conversion is fixed to en-US, like the date parse.
            var settlementValue = Convert.ToDecimal(row[1], _Culture);
            // Positional access ignores the columns map; open, high, low and close all equal the
            // settlement, and the two trailing arguments are 0.
            return new HistoricalPrice(DateTime.ParseExact(row[0].ToString(), "yyyy-MM-dd", _Culture).AddHours(18), BarSize.END_OF_DAY, settlementValue, settlementValue, settlementValue, settlementValue, 0, 0);
        }
    }

    /// <summary>
    /// Builds a flat bar from a settlement-only table: Match needs Settle, Date and Volume, and
    /// every price field gets the settlement value.
    /// </summary>
    public class DateSettlementParser : IParser
    {
        private static readonly CultureInfo _Culture = new CultureInfo("en-US");

        private const string SETTLE = "Settle";
        private const string DATE = "Date";
        private const string VOLUME = "Volume";
        private const string OPEN_INTEREST = "Interest";

        public bool Match(List<string> columnNames)
        {
            return columnNames.Contains(SETTLE) && columnNames.Contains(DATE) && columnNames.Contains(VOLUME);
        }

        public HistoricalPrice Parse(List<object> row, Dictionary<string, int> columns)
        {
            var settlementValue = Convert.ToDecimal(row[columns[SETTLE]], _Culture);
            // Open interest is found by substring, so any column whose name contains Interest
            // qualifies; when several do, the last one enumerated from the map wins.
            int oiIndex = -1;
            foreach (var kv in columns)
            {
                if (kv.Key.Contains(OPEN_INTEREST))
                {
                    oiIndex = kv.Value;
                }
            }
            decimal oi = 0;
            // Only an index above 0 is read, so a missing column, or one at position 0, leaves
            // open interest at 0.
            if (oiIndex > 0)
            {
                oi = Convert.ToDecimal(row[oiIndex], _Culture);
            }

            return new HistoricalPrice(DateTime.ParseExact(
                                       row[columns[DATE]].ToString(), "yyyy-MM-dd", _Culture).AddHours(18),
                                       BarSize.END_OF_DAY,
                                       settlementValue,
                                       settlementValue,
                                       settlementValue,
                                       settlementValue,
                                       Convert.ToDecimal(row[columns[VOLUME]], _Culture),
                                       oi);
        }
    }

    /// <summary>
    /// Parses full OHLC rows whose close column is named Settle; Match requires Date, Settle, Open,
    /// High and Volume.
    /// </summary>
    public class DefaultParser : IParser
    {
        private static readonly CultureInfo _Culture = new CultureInfo("en-US");

        private const string DATE = "Date";
        private const string LAST = "Settle";
        private const string OPEN = "Open";
        private const string LOW = "Low";
        private const string HIGH = "High";
        private const string VOLUME = "Volume";
        private const string OPEN_INTEREST = "Interest";

        public bool Match(List<string> columnNames)
        {
            return columnNames.Contains(DATE) && columnNames.Contains(LAST) && columnNames.Contains(OPEN) && columnNames.Contains(HIGH) && columnNames.Contains(VOLUME);
        }

        public HistoricalPrice Parse(List<object> row, Dictionary<string, int> columns)
        {
            var lastValue = Convert.ToDecimal(row[columns[LAST]], _Culture);
            // The open price is converted with en-US, like the other prices.
            var openValue = Convert.ToDecimal(row[columns[OPEN]], _Culture);
            var highValue = Convert.ToDecimal(row[columns[HIGH]], _Culture);
            var lowValue = Convert.ToDecimal(row[columns[LOW]], _Culture);
            // Same substring lookup as DateSettlementParser: the last column containing Interest
            // supplies open interest, and index 0 counts as absent.
            int oiIndex = -1;
            foreach (var kv in columns)
            {
                if (kv.Key.Contains(OPEN_INTEREST))
                {
                    oiIndex = kv.Value;
                }
            }
            decimal oi = 0;
            if (oiIndex > 0)
            {
                oi = Convert.ToDecimal(row[oiIndex], _Culture);
            }

            // A zero open, high or low falls back to the settle value, e.g. high 0 and settle 1.5
            // give high 1.5.
            if (openValue == 0)
                openValue = lastValue;

            if (highValue == 0)
                highValue = lastValue;

            if (lowValue == 0)
                lowValue = lastValue;

            // The oi value is already a decimal, so its second conversion leaves it unchanged.
            return new HistoricalPrice(DateTime.ParseExact(
                row[columns[DATE]].ToString(), "yyyy-MM-dd", _Culture)
                .AddHours(18),
                BarSize.END_OF_DAY,
                openValue,
                lastValue,
                highValue,
                lowValue,
                Convert.ToDecimal(row[columns[VOLUME]], _Culture),
                Convert.ToDecimal(oi, _Culture));
        }
    }

    /// <summary>
    /// Same logic as DefaultParser, except that the closing price comes from a column named Last
    /// instead of Settle.
    /// </summary>
    public class DefaultParserLast : IParser
    {
        private static readonly CultureInfo _Culture = new CultureInfo("en-US");

        private const string DATE = "Date";
        private const string LAST = "Last";
        private const string OPEN = "Open";
        private const string LOW = "Low";
        private const string HIGH = "High";
        private const string VOLUME = "Volume";
        private const string OPEN_INTEREST = "Interest";

        public bool Match(List<string> columnNames)
        {
            return columnNames.Contains(DATE) && columnNames.Contains(LAST) && columnNames.Contains(OPEN) && columnNames.Contains(HIGH) && columnNames.Contains(VOLUME);
        }

        public HistoricalPrice Parse(List<object> row, Dictionary<string, int> columns)
        {
            // Last supplies the close and the fallback for any zero open, high or low.
            var lastValue = Convert.ToDecimal(row[columns[LAST]], _Culture);
            var openValue = Convert.ToDecimal(row[columns[OPEN]], _Culture);
            var highValue = Convert.ToDecimal(row[columns[HIGH]], _Culture);
            var lowValue = Convert.ToDecimal(row[columns[LOW]], _Culture);
            int oiIndex = -1;
            foreach (var kv in columns)
            {
                if (kv.Key.Contains(OPEN_INTEREST))
                {
                    oiIndex = kv.Value;
                }
            }
            decimal oi = 0;
            if (oiIndex > 0)
            {
                oi = Convert.ToDecimal(row[oiIndex], _Culture);
            }

            if (openValue == 0)
                openValue = lastValue;

            if (highValue == 0)
                highValue = lastValue;

            if (lowValue == 0)
                lowValue = lastValue;

            return new HistoricalPrice(DateTime.ParseExact(
                row[columns[DATE]].ToString(), "yyyy-MM-dd", _Culture)
                .AddHours(18),
                BarSize.END_OF_DAY,
                openValue,
                lastValue,
                highValue,
                lowValue,
                Convert.ToDecimal(row[columns[VOLUME]], _Culture),
                Convert.ToDecimal(oi, _Culture));
        }
    }
}
