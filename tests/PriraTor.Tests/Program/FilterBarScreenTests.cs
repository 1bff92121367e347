// The screens under a filter bar, over a journal: the cash transactions screen with a custom date range picked in
// DateRangeDialog and an account filter lists the account's cash transactions of the whole days picked; the equity
// screen lists the filtered account's equity with its gain from the day before; the tax report splits the gains of
// closed positions into long and short term by the period of the tax settings; the cumulative profit chart of the
// screen groups its running line by the measure unit of the chart settings; the equity pivot table has a row for
// each month up to the last and counts a deposit in one month only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autofac;
using PriraTor.Common;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockSuite;
using PriraTor.DomainModel;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ServiceModel;
using PriraTor.Tax;
using PriraTor.Tests.Framework;
using PriraTor.View;
using Xunit;

namespace PriraTor.Tests.Program
{
    /// <summary>
    /// IClassFixture gives every test of the class the same JournalFixture and container, so each
    /// test creates its own accounts with distinct names and numbers and filters on them.
    /// </summary>
    public class FilterBarScreenTests : IClassFixture<JournalFixture>
    {
        private readonly IContainer _c;

        public FilterBarScreenTests(JournalFixture journal)
        {
            _c = journal.Container;
            // FormDriver is given the same container before any screen is built.
            FormDriver.UseContainer(_c);
        }

        /// <summary>
        /// Reads a non-public instance field declared on FilterBarBaseDockContent, so it works for
        /// any screen derived from it; a wrong name makes GetField return null and GetValue then
        /// throws.
        /// </summary>
        private static object Field(object screen, string name)
        {
            return typeof(FilterBarBaseDockContent).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
        }

        // The arguments of a filter-bar screen, the last one its own.
        private object[] Services(object own)
        {
            // Activator.CreateInstance matches a constructor by these arguments in this order:
            // equity, cash, trade, account, filter, position, settings, update, then the screen's
            // own service.
            return new[] { _c.Resolve<IEquityDatabaseService>(), _c.Resolve<ICashTransactionDatabaseService>(), _c.Resolve<ITradeDatabaseService>(), _c.Resolve<IAccountDatabaseService>(),
                _c.Resolve<IFilterDatabaseService>(), _c.Resolve<IPositionDatabaseService>(), _c.Resolve<ISettingsService>(), _c.Resolve<IUpdateService>(), own };
        }

        // With the journal's services, as the program makes it: a screen's statistics may run off it at any time.
        private FilterSettings AccountFilter(long accountId)
        {
            // Only the account ID criterion is switched on, with the single given ID; the first
            // constructor argument stays null.
            var filter = new FilterSettings(null, _c.Resolve<ITradeDatabaseService>(), _c.Resolve<IAccountDatabaseService>(), _c.Resolve<IFilterDatabaseService>(), _c.Resolve<IViewFactory>());
            filter.AccountIDSettings.Include.SetEnabled(true);
            filter.AccountIDSettings.Include.GetItems().Add(accountId);
            return filter;
        }

        [Fact]
        public void CustomDateRangeAndAccountFilterPickTheCashTransactionsShown()
        {
            var accounts = _c.Resolve<IAccountDatabaseService>();
            var cash = _c.Resolve<ICashTransactionDatabaseService>();
            var mine = accounts.Create("Mine", "", "CT1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var other = accounts.Create("Other", "", "CT2", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var first = new DateTime(2021, 5, 3);
            // Every transaction is at noon: on 3 and 5 May in the filtered account, on 7 May in it
            // after the range, and on 4 May in the other account.
            foreach (var (day, account, text) in new[] { (0, mine, "first day"), (2, mine, "last day"), (4, mine, "after"), (1, other, "other account") })
                cash.Create(first.AddDays(day).AddHours(12), 100, CashTransactionType.Deposit, account.ID, text, "USD", null, false, 1, text);

            using (var screen = (CashTransactionsDockContent)Activator.CreateInstance(typeof(CashTransactionsDockContent), Services(_c.Resolve<IViewFactory>())))
            {
                ((DevExpress.XtraBars.BarEditItem)Field(screen, "barEditItemFilters")).EditValue = AccountFilter(mine.ID);

                // Choosing Custom opens DateRangeDialog; the days are picked in it and OK pressed.
                var timer = new Timer { Interval = 50 };
                // The handler does nothing until DateRangeDialog appears among
                // Application.OpenForms, then stops the timer so it acts once, sets the range from
                // 3 May to 5 May and sets DialogResult to OK, which closes the modal form.
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<DateRangeDialog>().FirstOrDefault();
                    if (dialog == null) return;
                    timer.Stop();
                    dialog.DateStart = first;
                    dialog.DateEnd = first.AddDays(2);
                    dialog.DialogResult = DialogResult.OK;
                };
                // The timer starts before the next assignment opens the dialog, because the dialog
                // is answered only from the Tick handler.
                timer.Start();
                ((DevExpress.XtraBars.BarEditItem)Field(screen, "barEditItemDates")).EditValue = new FilterBarBaseDockContent.DateTypesLocalized(FilterBarBaseDockContent.DateIntervalTypes.Custom);
                // Disposed once the dialog has been handled, so no further ticks run during the
                // rest of the test.
                timer.Dispose();

                // Calls the non-public FilterCashTransactions with true. The 5 May entry is kept
                // although it lies at noon after the picked end date, so the range covers the
                // whole last day; 7 May is past the range and the 4 May entry fails the account
                // filter.
                var shown = (IEnumerable<CashTransactionExt>)typeof(FilterBarBaseDockContent).GetMethod("FilterCashTransactions", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, new object[] { true });
                Assert.Equal(new[] { "first day", "last day" }, shown.Select(c => c.Description).OrderBy(d => d));
            }
        }

        [Fact]
        public void EquityScreenShowsTheFilteredAccountsEquityWithItsGain()
        {
            var accounts = _c.Resolve<IAccountDatabaseService>();
            var equity = _c.Resolve<IEquityDatabaseService>();
            var mine = accounts.Create("Equity", "", "EQ1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var other = accounts.Create("Other equity", "", "EQ2", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            equity.Create(new DateTime(2021, 7, 1, 12, 0, 0), 1000, mine.ID);
            equity.Create(new DateTime(2021, 7, 2, 12, 0, 0), 1100, mine.ID);
            equity.Create(new DateTime(2021, 7, 2, 12, 0, 0), 5000, other.ID);

            using (var screen = (EquityListDockContent)Activator.CreateInstance(typeof(EquityListDockContent), Services(_c.Resolve<IViewFactory>())))
            {
                ((DevExpress.XtraBars.BarEditItem)Field(screen, "barEditItemFilters")).EditValue = AccountFilter(mine.ID);
                // UIShown fills the grid; Find with a predicate that always matches takes the
                // first grid on the screen.
                screen.UIShown();
                var shown = ((IEnumerable<EquityView>)FormDriver.Find<DevExpress.XtraGrid.GridControl>(screen, g => true).DataSource).OrderBy(e => e.Date).ToArray();
                Assert.Equal(new[] { 1000m, 1100m }, shown.Select(e => e.Value));
                // The first row has no earlier day, so its gain is 0; the second is (1100 - 1000)
                // / 1000 = 0.1. The other account's 5000 on the same day is filtered out and does
                // not enter the gain.
                Assert.Equal(new[] { 0m, 0.1m }, shown.Select(e => e.Gain));
            }
        }

        [Fact]
        public void TaxReportTellsLongFromShortTermByTheTaxSettings()
        {
            var account = _c.Resolve<IAccountDatabaseService>().Create("Tax", "", "TX1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = _c.Resolve<IInstrumentDatabaseService>().Create("TAXR", "TAXR", "TAXR", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var trades = _c.Resolve<ITradeDatabaseService>();
            // Two round trips of 10 shares bought at 10 and sold at 12: held from 2 Jan 2020 to 1
            // Mar 2021, over a year, and from 1 Apr to 1 Jun 2021, 61 days.
            foreach (var (bought, sold) in new[] { (new DateTime(2020, 1, 2), new DateTime(2021, 3, 1)), (new DateTime(2021, 4, 1), new DateTime(2021, 6, 1)) })
            {
                trades.Create(10, 10, bought, "t" + bought.Ticks, 0, "", instrument, 0, account, 1);
                trades.Create(-10, 12, sold, "t" + sold.Ticks, 0, "", instrument, 0, account, 1);
            }
            // Positions are built from the trades before the report reads them.
            _c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);
            // "All dates" starts the range at the journal's first trade, and the report takes the gains after its start only.
            var other = _c.Resolve<IAccountDatabaseService>().Create("Tax other", "", "TX2", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            trades.Create(1, 1, new DateTime(2019, 1, 2), "t0", 0, "", instrument, 0, other, 1);
            var taxSettings = (TaxSettings)_c.Resolve<ISettingsService>().EnsureSettings(typeof(TaxSettings));
            // The asserts read the rows in order, expecting the 2020 lot first.
            taxSettings.SortByAcquiredDate = true;

            using (var screen = (AdvancedTaxReportDockContent)Activator.CreateInstance(typeof(AdvancedTaxReportDockContent), Services(_c.Resolve<ICapitalGainGeneratorService>())))
            {
                ((DevExpress.XtraBars.BarEditItem)Field(screen, "barEditItemFilters")).EditValue = AccountFilter(account.ID);
                // UIShown runs on every call so the report is rebuilt from taxSettings, which is
                // the settings object changed in place below.
                Func<bool[]> longTerm = () =>
                {
                    screen.UIShown();
                    return ((IEnumerable<CapitalGain>)FormDriver.Find<DevExpress.XtraGrid.GridControl>(screen, g => true).DataSource).Select(g => g.LongTerm).ToArray();
                };
                taxSettings.LongTerm = TaxSettings.LongTermDefinition.OneYear;
                // With one year, the 2020 lot is long term and the 61-day lot is short term.
                Assert.Equal(new[] { true, false }, longTerm());
                taxSettings.LongTerm = TaxSettings.LongTermDefinition.Custom;
                taxSettings.Days = 30;
                // With a custom period of 30 days, both holding periods exceed it and both gains
                // are long term.
                Assert.Equal(new[] { true, true }, longTerm());
            }
        }

        [Fact]
        public void TheCumulativeProfitChartGroupsItsRunningLineByTheMillisecond()
        {
            var date = new DateTime(2021, 4, 1, 10, 20, 30, 456);

            // Ten ticks is one microsecond past the date; with the Millisecond unit the point date
            // drops it and equals the date with its 456 milliseconds.
            var point = PriraTor.DockSuite.Charts.Controls.CumulativePnLChartControl.GetPointDate(date.AddTicks(10), DevExpress.XtraCharts.DateTimeMeasureUnit.Millisecond);

            Assert.Equal(date, point);
        }

        [Fact]
        public void EquityPivotTableHasTheLastMonthAndCountsADepositOnce()
        {
            var accounts = _c.Resolve<IAccountDatabaseService>();
            var equity = _c.Resolve<IEquityDatabaseService>();
            var mine = accounts.Create("Pivot", "", "PV1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            // August has two equity points and September only one, yet September still gets its
            // own row, as the two ROI values asserted show.
            equity.Create(new DateTime(2021, 8, 2, 12, 0, 0), 1000, mine.ID);
            equity.Create(new DateTime(2021, 8, 31, 12, 0, 0), 1200, mine.ID);
            equity.Create(new DateTime(2021, 9, 30, 12, 0, 0), 1320, mine.ID);
            _c.Resolve<ICashTransactionDatabaseService>().Create(new DateTime(2021, 8, 31, 12, 0, 0), 100, CashTransactionType.Deposit, mine.ID, "deposit", "USD", null, false, 1, "deposit");

            using (var host = new DockPanelHostDockContent(_c.Resolve<IEquityDatabaseService>(), _c.Resolve<ICashTransactionDatabaseService>(), _c.Resolve<ITradeDatabaseService>(),
                _c.Resolve<IAccountDatabaseService>(), _c.Resolve<IPositionDatabaseService>(), _c.Resolve<IFilterDatabaseService>(), _c.Resolve<ISettingsService>(), _c.Resolve<IUpdateService>()))
            {
                ((DevExpress.XtraBars.BarEditItem)Field(host, "barEditItemFilters")).EditValue = AccountFilter(mine.ID);
                // The chart type is looked up by full name in the assembly of
                // DockPanelHostDockContent; a wrong name gives null.
                var type = typeof(DockPanelHostDockContent).Assembly.GetType("PriraTor.DockSuite.Charts.EquityPivotGridChartDockContent");
                using (var pivot = (PriraTorSubDockContentBase)Activator.CreateInstance(type, _c.Resolve<IAccountDatabaseService>(), _c.Resolve<IDatabaseCalculationService>(), _c.Resolve<ISettingsService>(), _c.Resolve<IUpdateService>()))
                {
                    // The pivot reads its data through the host, whose filter bar carries the
                    // account filter set above.
                    pivot.DataProvider = host;
                    // Calls the non-public CreateBindingList directly; its rows are read by
                    // reflection through their ROI property.
                    var rows = (System.Collections.IEnumerable)type.GetMethod("CreateBindingList", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pivot, null);
                    // August: (1200 - 1000 - 100) / 1000; September starts after the deposit: (1320 - 1200) / 1200.
                    Assert.Equal(new[] { 0.1m, 0.1m }, rows.Cast<object>().Select(r => (decimal)r.GetType().GetProperty("ROI").GetValue(r)));
                }
            }
        }
    }
}
