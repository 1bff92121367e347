/*
 * Turns Oanda candles into the host's HistoricalPrice. ConvertCandle is used both for instrument
 * price history and for the daily closes that become exchange rates.
 */
namespace Oanda.V20
{
    using Oanda.V20.Model;
    using System;
    using System.Globalization;
    using PriraTor.Common;
    using PriraTor.Plugin.Import;
    using PriraTor.Plugin.Model;

    public static class Util
    {
        /// <summary>
        /// en-US parsing reads '.' as the decimal separator on any machine.
        /// </summary>
        private static CultureInfo _Culture = new CultureInfo("en-US");

        /// <summary>
        /// Returns null in two cases: a warning is reported when the time does not parse, and
        /// nothing is reported when any price does not parse. The &amp;&amp; chain needs all four
        /// prices to succeed before a price is built.
        /// </summary>
        public static HistoricalPrice ConvertCandle(ImportContext importContext, Model.Candle candle, BarSize barSize)
        {
            if (!DateTime.TryParse(candle.time, out DateTime date))
            {
                importContext.FeedbackService.AddStatusText(string.Format(SR.UnableToParseTime, candle.time), PriraTor.Common.Feedback.MessageType.Warning);
                return null;
            }

            decimal open = default(decimal);
            decimal close = default(decimal);
            decimal high = default(decimal);
            decimal low = default(decimal);

            if (decimal.TryParse(candle.mid.o, NumberStyles.Any, _Culture, out open)
              && decimal.TryParse(candle.mid.c, NumberStyles.Any, _Culture, out close)
              && decimal.TryParse(candle.mid.h, NumberStyles.Any, _Culture, out high)
              && decimal.TryParse(candle.mid.l, NumberStyles.Any, _Culture, out low))
            {
                // Volume is passed through unchanged, and the bar size is whatever the caller
                // gave, such as BarSize.OneDay.
                return new HistoricalPrice(date, barSize, open, close, high, low, candle.volume);
            }

            return null;
        }
    }
}
