/*
 * Checks TradeMonsterImporter.ParseFile on a small account-history CSV written to a temporary
 * file. Two header lines give the account number and the date range, and the rows give a stock
 * trade, an option trade and a deposit. The first test reads the file under en-US. The second
 * reads an option row under a day-first culture with comma decimals and expects the same values,
 * so the file's dates and numbers must read alike under either thread culture. Both tests restore
 * the culture and delete the file in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using PriraTor.Common;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class TradeMonsterImporterTests
    {
        [Fact]
        public void ParsesAccountPeriodTradesOptionsAndDeposits()
        {
            var services = new PluginServices();
            var path = Path.GetTempFileName();
            // The account line ends in a space that the expected ID does not have. The column list
            // names Type twice: the first holds the transaction kind, Trade or Deposit, and the
            // second the option kind, CALL.
            File.WriteAllText(path,
                "Account History for # 12345678 \r\n" +
                "Date Range=01/01/2021 to 03/31/2021\r\n" +
                "TransactionID,Date,Time,Type,Description,Strike,Type,Side,Quantity,Symbol,Price per unit,Underlier Symbol,Fee,Commission,Amount,Security Type,Expiration Date,Security Description,Open or Close\r\n" +
                "1,01/15/2021,10:30:00,Trade,Bought AAPL,,,BUY,100,AAPL,130.50,AAPL,0.05,4.95,-13055.00,Equity,,Apple Inc,OPEN\r\n" +
                "2,01/20/2021,11:00:00,Trade,Sold call,140,CALL,SELL,1,AAPL210219C00140000,2.10,AAPL,0.65,4.95,204.40,Option,02/19/2021,AAPL Feb 140 Call,OPEN\r\n" +
                "3,01/05/2021,09:00:00,Deposit,ACH deposit,,,,,,,,,,5000.00,,,,\r\n");
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var importer = new TradeMonster.TradeMonsterImporter();
                importer.Initialize(services.Context());
                var statement = importer.ParseFile(path);

                Assert.Equal("12345678", statement.AccountID);
                Assert.Equal(new DateTime(2021, 3, 31), statement.EndDate);
                // The deposit is not a trade, so only two of the three rows become trades.
                Assert.Equal(2, statement.Trades.Count);
                Assert.Equal(100m, statement.Trades[0].Quantity);
                // Fee plus commission, 0.05 + 4.95, is expected as a positive 5.00.
                Assert.Equal(5.00m, statement.Trades[0].CommissionInBaseCurrency);
                var option = statement.Trades[1];
                // SELL turns the file's quantity of 1 into -1.
                Assert.Equal(-1m, option.Quantity);
                Assert.Equal(100m, option.Multiplier);
                Assert.Equal(OptionType.Call, option.OptionType);
                Assert.Equal(140m, option.Strike);
                Assert.Equal(new DateTime(2021, 2, 19), option.ExpirationDate);
                // The deposit row has only a type, a description and an amount of 5000.00, and it
                // is expected as a single Deposit cash transaction.
                var deposit = Assert.Single(statement.CashTransactions);
                Assert.Equal(CashTransactionType.Deposit, deposit.TransactionType);
                Assert.Equal(5000m, deposit.Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void OptionExpiryStrikeAndPeriodReadTheSameUnderDayMonthAndCommaDecimalSettings()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path,
                "Account History for # 12345678 \r\n" +
                "Date Range=01/01/2021 to 03/31/2021\r\n" +
                "TransactionID,Date,Time,Type,Description,Strike,Type,Side,Quantity,Symbol,Price per unit,Underlier Symbol,Fee,Commission,Amount,Security Type,Expiration Date,Security Description,Open or Close\r\n" +
                "2,01/20/2021,11:00:00,Trade,Sold call,142.50,CALL,SELL,1,AAPL210219C00142500,2.10,AAPL,0.65,4.95,204.40,Option,02/19/2021,AAPL Feb 142.5 Call,OPEN\r\n");
            var culture = Thread.CurrentThread.CurrentCulture;
            // A copy of en-GB with a comma decimal separator and a dot group separator. Under it,
            // 142.50 would parse as 14250 and 03/31/2021 has no month 31, so the assertions expect
            // the importer to give the same strike and dates as under en-US.
            var dayMonthCommaDecimal = (CultureInfo)new CultureInfo("en-GB").Clone();
            dayMonthCommaDecimal.NumberFormat.NumberDecimalSeparator = ",";
            dayMonthCommaDecimal.NumberFormat.NumberGroupSeparator = ".";
            Thread.CurrentThread.CurrentCulture = dayMonthCommaDecimal;
            try
            {
                var importer = new TradeMonster.TradeMonsterImporter();
                importer.Initialize(new PluginServices().Context());
                var statement = importer.ParseFile(path);

                Assert.Equal(new DateTime(2021, 3, 31), statement.EndDate);
                var option = Assert.Single(statement.Trades);
                // The strike column reads 142.50, and the expected strike is 142.5.
                Assert.Equal(142.5m, option.Strike);
                Assert.Equal(new DateTime(2021, 2, 19), option.ExpirationDate);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }
    }
}
