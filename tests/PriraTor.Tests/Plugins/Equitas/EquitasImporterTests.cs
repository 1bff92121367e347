/*
 * Parses a semicolon-separated file with EquitasImporter's non-public ParseFile. It checks that
 * rows continuing one trade are merged and that a private company is marked as such.
 */
using System;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class EquitasImporterTests
    {
        [Fact]
        public void MergesContinuationRowsAndMarksPrivateCompanies()
        {
            var file =
                "Értékpapír;Dátum;Mennyiség;Megjegyzés;Típus;Árfolyam;Összeg;Jutalék\r\n" +
                "OTP;2021-03-01;10;Vétel 1;;10000;100000;500\r\n" +
                "OTP;2021-03-01;30;Vétel 1;;12000;360000;700\r\n" +
                "1234ABC;2021-03-02;5;Vétel 2;;100;500;10\r\n";

            var statement = ImportTestContext.Parse<Statement>(new PriraTor.EquitasImportPlugin.EquitasImporter(), "ParseFile", file, ".csv");

            Assert.Equal("HUF", statement.BaseCurrency);
            Assert.Collection(statement.Trades,
                merged =>
                {
                    Assert.Equal("OTP", merged.Ticker);
                    Assert.Equal(new DateTime(2021, 3, 1, 10, 0, 0), merged.Date);
                    Assert.Equal(40m, merged.Quantity);
                    Assert.Equal(11500m, merged.OriginalPrice);
                    Assert.Equal(1200m, merged.CommissionInBaseCurrency);
                    Assert.Equal(InstrumentType.Stock, merged.Type);
                },
                otc =>
                {
                    // The 1234ABC row becomes a PrivateCompany with exchange OTC.
                    Assert.Equal(InstrumentType.PrivateCompany, otc.Type);
                    Assert.Equal("OTC", otc.Exchange);
                });
        }
    }
}
