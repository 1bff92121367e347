// The open positions' last price and currency rate job (ConvertCurrencyDialog, run headless): OK stores the edited price
// as a daily close and the rate for the accounts, so the next opening of the dialog shows them again. SetLastPricesXtraForm,
// its grid twin, stores the rate its lookup found and none where the lookup failed.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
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
            // Builds the dialog from the fixture container's services, with the instruments whose
            // rows it shows.
            return new ConvertCurrencyDialog(instruments, _c.Resolve<IAccountDatabaseService>(), _c.Resolve<IPriceHistoryDatabaseService>(), _c.Resolve<ICurrencyRateSeachService>(),
                _c.Resolve<ICurrencyRateDatabaseService>(), _c.Resolve<ISettingsService>(), _c.Resolve<ICurrencyRateDownloader>());
        }

        private static ConvertCurrencyDialog.Row[] Rows(Form dialog)
        {
            // The predicate accepts the first DataGridView found, and its DataSource is expected
            // to be the dialog's Row array.
            return (ConvertCurrencyDialog.Row[])FormDriver.Find<DataGridView>(dialog, g => true).DataSource;
        }

        private AccountExt Account(string name, bool master = false, bool portfolio = false)
        {
            var accounts = _c.Resolve<IAccountDatabaseService>();
            // The fixture's journal is shared, so a master account made by an earlier test is
            // reused rather than created again. The flags are then set and saved either way, so a
            // reused master keeps Master true and takes Virtual as asked.
            var account = (master ? accounts.MasterAccount() : null) ?? accounts.Create(name, "", name, "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            account.Master = master;
            account.Virtual = portfolio;
            accounts.Update(account);
            return account;
        }

        private InstrumentExt Instrument(string ticker, string currency)
        {
            // Each instrument is a stock priced in the given currency, and the stored rate is
            // later looked up by that currency.
            return _c.Resolve<IInstrumentDatabaseService>().Create(ticker, ticker, ticker, currency, InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
        }

        [Fact]
        public void OkStoresTheEditedPriceAndRateThatTheDialogShowsNextTime()
        {
            Account("Master", master: true);
            var instrument = Instrument("CNV", "EUR");

            // The dialog is disposed after OK, and a new one reads back what was stored.
            using (var dialog = Dialog(instrument))
            {
                var row = Rows(dialog).Single();
                // Both the price and the rate are edited before OK.
                row.Price = 42.5m;
                row.ExchangeRate = 1.25m;
                FormDriver.Click(dialog, "OK");
            }

            using (var dialog = Dialog(instrument))
            {
                var row = Rows(dialog).Single();
                // The second dialog shows the stored values, so OK wrote a price for the
                // instrument and a rate for its currency.
                Assert.Equal(42.5m, row.Price);
                Assert.Equal(1.25m, row.ExchangeRate);
            }
        }

        [Fact]
        public void UnchangedRowsStoreNothingAndARateGoesToEveryRealAccountOnly()
        {
            // The master, a plain account and a virtual portfolio account; the rate is expected
            // for the plain account and not for the portfolio.
            Account("Master", master: true);
            var other = Account("Other");
            var portfolio = Account("Portfolio", portfolio: true);
            var unchanged = Instrument("UNCH", "GBP");
            var changed = Instrument("CHGD", "GBP");
            using (var dialog = Dialog(unchanged, changed))
            {
                // Only the second row is edited, and only its rate; the first row stays as loaded.
                Rows(dialog)[1].ExchangeRate = 1.3m;
                FormDriver.Click(dialog, "OK");
            }

            var prices = _c.Resolve<IPriceHistoryDatabaseService>();
            // The untouched row wrote no price, while the edited row wrote one even though only
            // its rate changed.
            Assert.Null(prices.GetLastPrice(unchanged.ID));
            Assert.NotNull(prices.GetLastPrice(changed.ID));
            var rates = _c.Resolve<ICurrencyRateDatabaseService>();
            // The rate is stored per account: Other gets 1.3 and the virtual Portfolio gets none.
            Assert.Equal(1.3m, rates.GetLastRate("GBP", other.ID).Value);
            Assert.Null(rates.GetLastRate("GBP", portfolio.ID));
        }

        // A rate server that finds 0.8 for JPY and fails for any other currency.
        private sealed class RateServer : ICurrencyRateDownloader
        {
            public object[] GetExchangeRate(DateTime date, string from, string to)
            {
                // Each answer is an array holding the rate as a double, the date as text and a
                // number, 0 for JPY and 2 otherwise. The other two members throw, so any use of
                // them fails the test.
                return from == "JPY" ? new object[] { 0.8d, date.ToString(), 0 } : new object[] { 0d, date.ToString(), 2 };
            }

            public object[][] GetExchangeRateMultiple(DateTime[] dates, string from, string to) { throw new NotSupportedException(); }

            public object[][] GetAvailableTaxCurrencies() { throw new NotSupportedException(); }
        }

        [Fact]
        public void SetLastPricesStoresTheFoundRateAndNoneWhereTheLookupFailed()
        {
            Account("Master", master: true);
            var other = Account("Other");
            var found = Instrument("LPJ", "JPY");
            var failed = Instrument("LPC", "CHF");
            // The program assembly is reached through SettingsForm, and AppState and MainForm are
            // taken from it by name.
            var program = typeof(SettingsForm).Assembly;
            var mainForm = program.GetType("AppState").GetProperty("MainForm");
            const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
            // The container is built from the program's own modules, so MainForm's constructor,
            // searched among non-public ones too, gets the services it resolves.
            using (var container = ContainerTests.ProgramModules().Build())
            using (var main = (Form)Activator.CreateInstance(program.GetType("MainForm"), Hidden | BindingFlags.Public, null, new object[] { container }, null))
            {
                // The lookups' results reach the rows on the main window's thread, as in the program.
                Assert.NotEqual(IntPtr.Zero, main.Handle);
                // The static AppState.MainForm points at this window during the test and is
                // cleared in finally, so later tests do not see a disposed form.
                mainForm.SetValue(null, main);
                try
                {
                    // The rows as the form's LoadRows makes them; the form's designer resources are missing, so its Save runs on a
                    // form given only what Save reads.
                    var rows = new System.ComponentModel.BindingList<SetLastPricesXtraForm.SetLastPricesView>(new[] { found, failed }.Select(i => new SetLastPricesXtraForm.SetLastPricesView(i,
                        _c.Resolve<ICurrencyRateSeachService>(), _c.Resolve<IAccountDatabaseService>(), _c.Resolve<ICurrencyRateDatabaseService>(), _c.Resolve<IPriceHistoryDatabaseService>(),
                        _c.Resolve<ISettingsService>(), new RateServer())).ToList());
                    // IsRatePending is non-public, and the wait below polls it on every row.
                    var pending = typeof(SetLastPricesXtraForm.SetLastPricesView).GetProperty("IsRatePending", Hidden);
                    // Application.DoEvents pumps queued calls onto this thread while spinning. The
                    // wait gives up after 10,000 ms, and the assertion fails if any lookup is
                    // still pending.
                    Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return rows.All(r => !(bool)pending.GetValue(r)); }, 10000));
                    foreach (var row in rows)
                        row.Price = 7m;
                    // GetUninitializedObject makes the form without running its constructor. Only
                    // the four fields set below are filled, and the save handler is invoked by
                    // reflection with the form as sender.
                    var form = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(SetLastPricesXtraForm));
                    typeof(SetLastPricesXtraForm).GetField("rows", Hidden).SetValue(form, rows);
                    typeof(SetLastPricesXtraForm).GetField("accountDatabaseService", Hidden).SetValue(form, _c.Resolve<IAccountDatabaseService>());
                    typeof(SetLastPricesXtraForm).GetField("priceHistoryDatabaseService", Hidden).SetValue(form, _c.Resolve<IPriceHistoryDatabaseService>());
                    typeof(SetLastPricesXtraForm).GetField("currencyRateDatabaseService", Hidden).SetValue(form, _c.Resolve<ICurrencyRateDatabaseService>());
                    typeof(SetLastPricesXtraForm).GetMethod("buttonSave_Click", Hidden).Invoke(form, new object[] { form, EventArgs.Empty });
                }
                finally
                {
                    mainForm.SetValue(null, null);
                }
            }

            var rates = _c.Resolve<ICurrencyRateDatabaseService>();
            // The JPY lookup's 0.8 is stored for the real account, while the failed CHF lookup
            // stores no rate.
            Assert.Equal(0.8m, rates.GetLastRate("JPY", other.ID).Value);
            Assert.Null(rates.GetLastRate("CHF", other.ID));
        }
    }
}
