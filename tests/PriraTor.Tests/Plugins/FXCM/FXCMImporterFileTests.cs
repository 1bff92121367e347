/*
 * Feeds hand-built HTML statements to FXCMImporterFile through ImportTestContext with a .html
 * extension and checks the single statement it returns. The first test covers the English layout:
 * account, base currency and period end come from the header lines, a closed trade is split into
 * an opening and a closing trade, and a deposit comes from the activity table. The theory repeats
 * the account and deposit checks with Italian and French headings.
 */
using System;
using System.Linq;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class FXCMImporterFileTests
    {
        /// <summary>
        /// Each cell becomes a td inside one tr, with one row per line. An empty string still
        /// yields an empty cell, which keeps the later cells at their positions.
        /// </summary>
        private static string Row(params string[] cells) => "<tr>" + string.Concat(cells.Select(c => "<td>" + c + "</td>")) + "</tr>\n";

        [Fact]
        public void ImportsClosedTradesAndDepositsOfAnHtmlStatement()
        {
            var file = "<html>\n<body>\n" +
                "<div>Combined Account Statement</div>\n" +
                "<div>Statement Period from 01/01/2021 through 01/31/2021 User Name: demo</div>\n" +
                "<div>Trade account: 12345 Base currency: USD</div>\n" +
                "<table><tbody>\n" +
                Row("CLOSED TRADE LIST") + Row("Ticket", "Symbol", "Volume") + Row("Sold", "Bought") +
                Row("1001", "EUR/USD", "10,000", "01/05/2021 10:00", "", "1.2000", "", "", "", "", "", "") +
                Row("", "", "", "01/06/2021 11:00", "1.2100", "", "1.2100", "100.00", "0", "", "", "100.00") +
                Row("Total") +
                "</tbody></table>\n" +
                "<table><tbody>\n" +
                Row("ACCOUNT ACTIVITY") +
                Row("01/02/2021", "1", "Deposit", "", "", "5000.00") +
                "</tbody></table>\n" +
                "</body>\n</html>";

            var statement = Assert.Single(ImportTestContext.Import(new FXCM.FXCMImporterFile(), file, ".html"));

            Assert.Equal("12345", statement.AccountID);
            Assert.Equal("USD", statement.BaseCurrency);
            // The end date is expected from the through-date of the Statement Period line, not
            // from the first date.
            Assert.Equal(new DateTime(2021, 1, 31), statement.EndDate);
            Assert.Collection(statement.Trades,
                open =>
                {
                    Assert.Equal("EUR/USD", open.Ticker);
                    Assert.Equal(InstrumentType.Forex, open.Type);
                    Assert.Equal(new DateTime(2021, 1, 5, 10, 0, 0), open.Date);
                    Assert.Equal(10000m, open.Quantity);
                    Assert.Equal(1.2m, open.OriginalPrice);
                },
                close =>
                {
                    Assert.Equal(-10000m, close.Quantity);
                    Assert.Equal(1.21m, close.OriginalPrice);
                    // The close is expected to point back at its opening by the ticket plus _Open,
                    // here 1001_Open.
                    Assert.Equal("1001_Open", close.OpenTransactionID);
                });
            var deposit = Assert.Single(statement.CashTransactions);
            Assert.Equal(CashTransactionType.Deposit, deposit.TransactionType);
            Assert.Equal(5000m, deposit.Value);
        }

        [Theory]
        [InlineData("Estratto conto", "Conto di trading: 12345 Valuta base: EUR", "Attivit&agrave; del Conto", "Deposito")]
        [InlineData("Releve de Compte Global", "Compte de trading &#8470; 12345 Base currency: EUR", "ACTIVITEE DU COMPTE", "Depot")]
        public void ReadsTheAccountAndDepositsOfAStatementInItsLanguage(string title, string account, string activity, string deposit)
        {
            // Headings are HTML-escaped, and the deposit amount uses a decimal comma: 5000,00 is
            // expected as 5000.
            var file = "<html>\n<body>\n" +
                "<div>" + title + "</div>\n" +
                "<div>Statement Period</div>\n" +
                "<div>" + account + "</div>\n" +
                "<table><tbody>\n" +
                Row(activity) +
                Row("02/01/2021", "1", deposit, "", "", "5000,00") +
                "</tbody></table>\n" +
                "</body>\n</html>";

            var statement = Assert.Single(ImportTestContext.Import(new FXCM.FXCMImporterFile(), file, ".html"));

            Assert.Equal("12345", statement.AccountID);
            Assert.Equal("EUR", statement.BaseCurrency);
            var cash = Assert.Single(statement.CashTransactions);
            Assert.Equal(CashTransactionType.Deposit, cash.TransactionType);
            Assert.Equal(5000m, cash.Value);
        }
    }
}
