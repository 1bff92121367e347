// The open positions' last price and currency rate job (ConvertCurrencyDialog, run headless): OK stores the edited price
// as a daily close and the rate for the accounts, so the next opening of the dialog shows them again.
using System;
using System.Linq;
using System.Windows.Forms;
using Autofac;
using PriraTor.Common;
using PriraTor.Common.Services;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockSuite;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class ConvertCurrencyTests : IClassFixture<JournalFixture>
    {
        private readonly IContainer _c;

        public ConvertCurrencyTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        private ConvertCurrencyDialog Dialog(params InstrumentExt[] instruments)
        {
            return new ConvertCurrencyDialog(instruments, _c.Resolve<IAccountDatabaseService>(), _c.Resolve<IPriceHistoryDatabaseService>(), _c.Resolve<ICurrencyRateSeachService>(),
                _c.Resolve<ICurrencyRateDatabaseService>(), _c.Resolve<ISettingsService>(), _c.Resolve<ICurrencyRateDownloader>());
        }

        private static ConvertCurrencyDialog.Row[] Rows(Form dialog)
        {
            return (ConvertCurrencyDialog.Row[])FormDriver.Find<DataGridView>(dialog, g => true).DataSource;
        }

        private AccountExt Account(string name, bool master = false, bool portfolio = false)
        {
            var accounts = _c.Resolve<IAccountDatabaseService>();
            var account = (master ? accounts.MasterAccount() : null) ?? accounts.Create(name, "", name, "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            account.Master = master;
            account.Virtual = portfolio;
            accounts.Update(account);
            return account;
        }

        private InstrumentExt Instrument(string ticker, string currency)
        {
            return _c.Resolve<IInstrumentDatabaseService>().Create(ticker, ticker, ticker, currency, InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
        }

        [Fact]
        public void OkStoresTheEditedPriceAndRateThatTheDialogShowsNextTime()
        {
            Account("Master", master: true);
            var instrument = Instrument("CNV", "EUR");

            using (var dialog = Dialog(instrument))
            {
                var row = Rows(dialog).Single();
                row.Price = 42.5m;
                row.ExchangeRate = 1.25m;
                FormDriver.Click(dialog, "OK");
            }

            using (var dialog = Dialog(instrument))
            {
                var row = Rows(dialog).Single();
                Assert.Equal(42.5m, row.Price);
                Assert.Equal(1.25m, row.ExchangeRate);
            }
        }

        [Fact]
        public void UnchangedRowsStoreNothingAndARateGoesToEveryRealAccountOnly()
        {
            Account("Master", master: true);
            var other = Account("Other");
            var portfolio = Account("Portfolio", portfolio: true);
            var unchanged = Instrument("UNCH", "GBP");
            var changed = Instrument("CHGD", "GBP");
            using (var dialog = Dialog(unchanged, changed))
            {
                Rows(dialog)[1].ExchangeRate = 1.3m;
                FormDriver.Click(dialog, "OK");
            }

            var prices = _c.Resolve<IPriceHistoryDatabaseService>();
            Assert.Null(prices.GetLastPrice(unchanged.ID));
            Assert.NotNull(prices.GetLastPrice(changed.ID));
            var rates = _c.Resolve<ICurrencyRateDatabaseService>();
            Assert.Equal(1.3m, rates.GetLastRate("GBP", other.ID).Value);
            Assert.Null(rates.GetLastRate("GBP", portfolio.ID));
        }
    }
}
