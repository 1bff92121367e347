/*
 * Typed copy of a NanoTrader Transaction, whose fields arrive as text. Create parses the timestamp
 * strictly and each numeric field leniently. A numeric field that is missing or fails to parse
 * stays null, while a timestamp in the wrong layout throws. All parsing uses the shared en-US
 * culture.
 */
using System;
using System.Globalization;
using System.Linq;
using PriraTor.Plugin.Utils;
using PriraTor.Plugin.Import;

namespace ExcelBasedImporters.NanoTrader
{
    public class ParsedTransaction
    {
        public DateTime Date { get; set; }
        
        public string Details { get; set; }
        
        public string CloseID { get; set; }
        
        public string OpenID { get; set; }

        public string Action { get; set; }

        public string ClosedBy { get; set; }

        public Decimal? Quantity { get; set; }

        public Decimal? RemainingQuantity { get; set; }

        public Decimal? OpenPrice { get; set; }

        public Decimal? ClosePrice { get; set; }

        public string AccountCcy { get; set; }

        public Decimal? PnL { get; set; }

        public Decimal? ConvertRate { get; set; }

        public string TradeCcy { get; set; }

        public Decimal? TradeProfitLoss { get; set; }

        public static ParsedTransaction Create(Transaction transaction)
        {
            // The day comes before the month and hours run 0 to 23. ParseExact throws
            // FormatException on any other layout, so a bad date stops the whole conversion.
            var parsedTransaction = new ParsedTransaction
            {
                Date = DateTime.ParseExact(transaction.Date, "dd/MM/yyyy HH:mm:ss", _Culture),
                Details = transaction.Details,
                CloseID = transaction.CloseID,
                OpenID = transaction.OpenID,
                Action = transaction.Action,
                ClosedBy = transaction.ClosedBy,
                AccountCcy = transaction.AccountCcy,
                TradeCcy = transaction.TradeCcy
            };

            // One scratch variable serves every field. A property is assigned only when its
            // TryParse succeeds, so an earlier field's value never leaks into a later one.
            decimal value;

            // NumberStyles.Any with en-US accepts grouping commas, currency signs and negatives in
            // parentheses: "1,234.50" gives 1234.50 and "(12.5)" gives -12.5. A comma is never
            // read as a decimal point, so "1,5" gives 15.
            if (Decimal.TryParse(transaction.Quantity, NumberStyles.Any, _Culture, out value))
            {
                parsedTransaction.Quantity = value;
            }

            if (Decimal.TryParse(transaction.RemainingQuantity, NumberStyles.Any, _Culture, out value))
            {
                parsedTransaction.RemainingQuantity = value;
            }

            if (Decimal.TryParse(transaction.OpenPrice, NumberStyles.Any, _Culture, out value))
            {
                parsedTransaction.OpenPrice = value;
            }

            if (Decimal.TryParse(transaction.ClosePrice, NumberStyles.Any, _Culture, out value))
            {
                parsedTransaction.ClosePrice = value;
            }

            if (Decimal.TryParse(transaction.PnL, NumberStyles.Any, _Culture, out value))
            {
                parsedTransaction.PnL = value;
            }

            if (Decimal.TryParse(transaction.ConvertRate, NumberStyles.Any, _Culture, out value))
            {
                parsedTransaction.ConvertRate = value;
            }

            if (Decimal.TryParse(transaction.TradeProfitLoss, NumberStyles.Any, _Culture, out value))
            {
                parsedTransaction.TradeProfitLoss = value;
            }

            return parsedTransaction;
        }

        /// <summary>
        /// Shared by every call and only read.
        /// </summary>
        static CultureInfo _Culture = new CultureInfo("en-US");
    }
}
