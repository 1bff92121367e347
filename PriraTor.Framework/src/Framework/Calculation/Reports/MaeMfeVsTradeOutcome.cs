/*
 * Turns positions into points for MAE- or MFE-versus-outcome charts: X is the position's profit in
 * base and Y its MAE or MFE value, with commission added to both when net P&L is asked for.
 */
namespace PriraTor.Framework.Calculation.Reports
{
    using System.Collections.Generic;
    using ModelExtension;

    /// <summary>
    /// Class MaeMfeVsTradeOutcome
    /// </summary>
    public class MaeMfeVsTradeOutcome
    {
        public static IEnumerable<Point> CalculateOutcome(PositionExt[] positions, ReportType reportType, bool netPnL, bool inPips)
        {
            // Being an iterator, this check runs only on enumeration; null gives an empty
            // sequence.
            if (positions == null)
                yield break;
            foreach (var pos in positions)
            {
                var commission = netPnL ? pos.CommissionInBase : 0;
                var desc = CreateDescription(pos);
                switch (reportType)
                {
                    case ReportType.MAE:
                        // Positions without the chosen value give no point; other report types
                        // give none.
                        if (pos.MAE != null)
                            yield return new Point { X = pos.ProfitInBase + commission, Y = pos.MAE.Value + commission, Position = pos };
                        break;
                    case ReportType.MFE:
                        if (pos.MFE != null)
                            yield return new Point { X = pos.ProfitInBase + commission, Y = pos.MFE.Value + commission, Position = pos };
                        break;
                }
            }
        }

        public static string CreateDescription(PositionExt pos)
        {
            // Ticker "ABC" with 100 shares formats as "ABC 100".
            string desc = "{0} {1}";
            return string.Format(desc, pos.Instrument.Ticker, pos.Shares);
        }
    }
}
