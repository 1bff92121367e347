// The filters the filter dialogs and the tag import set, applied to positions of a journal as the program joins it
// (AppState given the container as Program.Main gives it).
using System;
using System.Linq;
using System.Reflection;
using Autofac;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DomainModel;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.StrategyRecognition;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Program
{
    /// <summary>
    /// Shares one JournalFixture across the class, so each helper call makes its own account and
    /// instrument named after a distinct ticker.
    /// </summary>
    public class FilterJobsTests : IClassFixture<JournalFixture>
    {
        private readonly IContainer _c;

        public FilterJobsTests(JournalFixture journal)
        {
            _c = journal.Container;
            FormDriver.UseContainer(_c);
        }

        // Two closed round trips of 100 shares, the first at a profit of 100, the second at a loss of 200.
        private PositionExt[] Positions(string ticker, Action<TradeExt> eachOpening = null)
        {
            // GetByInstrumentID below returns only this call's positions because the instrument is
            // new for each ticker.
            var account = _c.Resolve<IAccountDatabaseService>().Create(ticker, "", ticker, "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = _c.Resolve<IInstrumentDatabaseService>().Create(ticker, ticker, ticker, "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var trades = _c.Resolve<ITradeDatabaseService>();
            // Trades are +100 at 10 on 1 Apr, -100 at 11 on 2 Apr, +100 at 20 on 5 Apr and -100 at
            // 18 on 6 Apr, giving 100 × (11 - 10) = 100 and 100 × (18 - 20) = -200.
            var opening = trades.Create(100, 10, new DateTime(2021, 4, 1), ticker + "1", 0, "", instrument, 0, account, 1);
            trades.Create(-100, 11, new DateTime(2021, 4, 2), ticker + "2", 0, "", instrument, 0, account, 1);
            trades.Create(100, 20, new DateTime(2021, 4, 5), ticker + "3", 0, "", instrument, 0, account, 1);
            trades.Create(-100, 18, new DateTime(2021, 4, 6), ticker + "4", 0, "", instrument, 0, account, 1);
            // Runs only on the first opening trade and before repartition, so what it attaches,
            // such as a tag, is there when the positions are built.
            eachOpening?.Invoke(opening);
            _c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);
            // Ordered by StartDate, so index 0 is the profitable trip and index 1 the loser.
            return _c.Resolve<IPositionDatabaseService>().GetByInstrumentID(instrument.ID).OrderBy(p => p.StartDate).ToArray();
        }

        /// <summary>
        /// Every service argument is null; the tests call IsMatch on this filter.
        /// </summary>
        private static FilterSettings NewFilter()
        {
            return new FilterSettings(null, null, null, null, null);
        }

        [Fact]
        public void ProfitOrLossFilterKeepsTheLosers()
        {
            var positions = Positions("PNL");
            var losers = NewFilter();
            losers.ProfitOrLossSettings.Include.SetEnabled(true);
            losers.ProfitOrLossSettings.Include.GetItems().Add(ProfitOrLoss.Loss);
            // The first trip gains 100 and is not kept; the second loses 200 and is kept.
            Assert.Equal(new[] { false, true }, positions.Select(losers.IsMatch));
        }

        [Fact]
        public void PortfolioFilterKeepsThePositionsBookedOnThePortfolio()
        {
            var positions = Positions("PORT");
            var accounts = _c.Resolve<IAccountDatabaseService>();
            var portfolio = accounts.Create("Portfolio", "", "P1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            // The account is marked virtual and saved before a position is booked on it.
            portfolio.Virtual = true;
            accounts.Update(portfolio);
            // Books only the second position's opening trade on the portfolio, so only
            // positions[1] matches.
            accounts.CreateVirtualPosition(positions[1].OpenTradeID, portfolio.ID, 100);

            var filter = NewFilter();
            filter.PortfolioSettings.Include.SetEnabled(true);
            filter.PortfolioSettings.Include.GetItems().Add(portfolio.ID);
            Assert.Equal(new[] { false, true }, positions.Select(filter.IsMatch));
        }

        [Fact]
        public void APercentTypedInAPortfoliosSubmenuBooksThePositionOnThatPortfolio()
        {
            var positions = Positions("BOOK");
            var accounts = _c.Resolve<IAccountDatabaseService>();
            var portfolios = new[] { "Book A", "Book B" }.Select(name =>
            {
                var portfolio = accounts.Create(name, "", name, "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
                portfolio.Virtual = true;
                accounts.Update(portfolio);
                return portfolio;
            }).ToArray();
            // The grid lists only the first position and its row is focused, so the controller's
            // menu acts on that position.
            var grid = new GridView();
            new GridControl { MainView = grid, DataSource = _c.Resolve<PriraTor.View.IViewFactory>().CreatePositionViewBindingList(positions.Take(1), -1) };
            grid.FocusedRowHandle = 0;
            // The menu gets a BarManager so its items can be found in menu.Manager.Items.
            var menu = new PopupMenu { Manager = new BarManager() };
            var controller = new PositionGridController(grid, null, null, menu, _c.Resolve<IStrategyAssigner>(), _c.Resolve<IPositionAssignmentService>(),
                _c.Resolve<IPositionCalculationService>(), _c.Resolve<IMaeMfeCalculator>(), _c.Resolve<IPositionDatabaseService>(), _c.Resolve<IOrderDatabaseService>(),
                accounts, _c.Resolve<ISplitEventDatabaseService>(), _c.Resolve<IUpdateService>());
            // Invokes a non-public handler of the controller by name.
            Action<string, object[]> call = (method, args) => typeof(PositionGridController).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, args);

            // The user opens the menu, then the first portfolio's submenu, and types 30 into its custom value.
            call("contextMenuPosition_BeforePopup", new object[] { menu, new System.ComponentModel.CancelEventArgs() });
            // Single throws unless exactly one submenu is captioned Book A.
            var submenu = menu.Manager.Items.OfType<BarSubItem>().Single(i => i.Caption == "Book A");
            ((EventHandler)typeof(BarSubItem).GetField("Popup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(submenu))?.Invoke(submenu, EventArgs.Empty);
            // The handler gets a SpinEdit holding 30 as its sender.
            call("_spinPortfolioPercentage_EditValueChanged", new object[] { new SpinEdit { Value = 30 }, EventArgs.Empty });

            // The 30 typed is stored as 0.3 on Book A, whose submenu was opened; Book B gets no
            // virtual position.
            Assert.Equal(0.3m, accounts.LoadVirtualPositionByOpenTradeID(portfolios[0].ID, positions[0].OpenTradeID)?.Percentage);
            Assert.Null(accounts.LoadVirtualPositionByOpenTradeID(portfolios[1].ID, positions[0].OpenTradeID));
        }

        [Fact]
        public void ATagImportedTwiceMakesOneFilterThatKeepsTheTaggedPositions()
        {
            var tags = _c.Resolve<ITagDatabaseService>();
            // Tags the first opening trade, so only the first round trip carries Breakout.
            var positions = Positions("TAGS", opening => tags.AddTrade(opening, "Breakout"));
            FilterSettings.CreateTagFilter("Breakout");
            // Called a second time with the same tag; Assert.Single below shows only one filter
            // exists under a name starting with Breakout.
            FilterSettings.CreateTagFilter("Breakout");

            var filter = Assert.Single(FilterSettings.All, f => f.Name.StartsWith("Breakout"));
            // The filter keeps the tagged first trip and drops the second.
            Assert.Equal(new[] { true, false }, positions.Select(filter.IsMatch));
        }

        [Fact]
        public void AFilterSavedToTheJournalIsReadBackWithItsCriteria()
        {
            FilterSettings.CreateTagFilter("Saved filter");
            var filter = FilterSettings.All.Single(f => f.Name == "Saved filter");
            // The tag criterion is switched off, so the saved filter holds only the loss criterion
            // and the excluded 10 to 20 day range.
            filter.TagSettings.Include.SetEnabled(false);
            filter.ProfitOrLossSettings.Include.SetEnabled(true);
            filter.ProfitOrLossSettings.Include.GetItems().Add(ProfitOrLoss.Loss);
            filter.DurationSettings.Exclude.SetEnabled(true);
            filter.DurationSettings.Exclude.GetItems().Add(new FilterSettings.DurationFilterSettings.Duration());
            filter.DurationSettings.Exclude.GetItems()[0].SetFrom(TimeSpan.FromDays(10));
            filter.DurationSettings.Exclude.GetItems()[0].SetTo(TimeSpan.FromDays(20));
            // Calls the non-public Save with the journal's filter service.
            typeof(FilterSettings).GetMethod("Save", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(filter, new object[] { _c.Resolve<IFilterDatabaseService>() });

            // The asserts check the criteria on the filter found in FilterSettings.All under the
            // same name after Save.
            var read = FilterSettings.All.Single(f => f.Name == "Saved filter");
            Assert.Equal(ProfitOrLoss.Loss, read.ProfitOrLossSettings.Include.GetItems().Single());
            Assert.Equal(TimeSpan.FromDays(20), read.DurationSettings.Exclude.GetItems().Single().GetTo());
        }

        [Theory]
        [InlineData(System.Windows.Forms.DialogResult.OK, "After rename")]
        [InlineData(System.Windows.Forms.DialogResult.Cancel, "Before rename")]
        public void ANameEditedInTheFilterEditorGoesIntoTheFilterOnClosingWithOkOnly(System.Windows.Forms.DialogResult result, string name)
        {
            FilterSettings.CreateTagFilter("Before rename");
            var filter = FilterSettings.All.Single(f => f.Name == "Before rename");
            // FilterSettingsForm is looked up by name in the assembly of SettingsForm and built
            // through a public or non-public constructor taking the filter.
            using (var form = (System.Windows.Forms.Form)Activator.CreateInstance(typeof(SettingsForm).Assembly.GetType("FilterSettingsForm"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { filter }, null))
            {
                FormDriver.Find<System.Windows.Forms.Control>(form, c => c.Name == "textBoxFilterName").Text = "After rename";
                form.DialogResult = result;
                // The textbox is edited and DialogResult set before OnFormClosing is raised as a
                // user close, so the handler sees both.
                FormDriver.Raise(form, "OnFormClosing", new System.Windows.Forms.FormClosingEventArgs(System.Windows.Forms.CloseReason.UserClosing, false));
            }

            // With OK the edited name goes into the filter; with Cancel it stays Before rename.
            Assert.Equal(name, filter.Name);
            // The caller reloads the criteria of a cancelled filter from the journal, not the text built from them.
            Assert.Equal(result == System.Windows.Forms.DialogResult.Cancel, filter.Text == null);
        }

        [Fact]
        public void TotalLeverageIsTheOpenExposureOverTheLastEquity()
        {
            var account = _c.Resolve<IAccountDatabaseService>().Create("LEV", "", "LEV", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = _c.Resolve<IInstrumentDatabaseService>().Create("LEV", "LEV", "LEV", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            // One open long of 100 shares at 10, i.e. 1000, against an equity of 4000 gives 1000 /
            // 4000 = 25 %.
            _c.Resolve<ITradeDatabaseService>().Create(100, 10, new DateTime(2021, 4, 1), "LEV1", 0, "", instrument, 0, account, 1);
            _c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);
            _c.Resolve<IEquityDatabaseService>().Create(new DateTime(2021, 4, 1), 4000, account.ID);
            // The figures are formatted in the base currency's culture, which AppState finds through the services
            // AppState.Initialize gives it.
            var appState = typeof(SettingsForm).Assembly.GetType("AppState");
            appState.GetField("settingsService", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, _c.Resolve<ISettingsService>());
            appState.GetField("accountService", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, _c.Resolve<IAccountDatabaseService>());
            var filter = new FilterSettings(null, _c.Resolve<ITradeDatabaseService>(), _c.Resolve<IAccountDatabaseService>(), null, _c.Resolve<PriraTor.View.IViewFactory>());

            // Statistics are taken on 2 Apr 2021, a day after the trade and the equity point.
            var statistics = filter.CreateGeneralStatistics(_c.Resolve<IPositionDatabaseService>().GetByInstrumentID(instrument.ID).ToArray(), true, new DateTime(2021, 4, 2));

            // The result is keyed by account; the entry for this account is indexed by the total
            // leverage label and read as a ValueHolder.
            var leverage = (ValueHolder)statistics.Single(a => a.Key.ID == account.ID).Value[StringResources.GetGsTotalLeverage()];
            // Shown with two decimals and a spaced percent sign.
            Assert.Equal("25.00 %", leverage.ReadOnlyValue);
        }

        [Fact]
        public void AnOpenPositionWhoseOnlyStopIsDeletedShowsNoStop()
        {
            var account = _c.Resolve<IAccountDatabaseService>().Create("STOP", "", "STOP", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = _c.Resolve<IInstrumentDatabaseService>().Create("STOP", "STOP", "STOP", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            _c.Resolve<ITradeDatabaseService>().Create(100, 50, new DateTime(2021, 5, 3), "STOP1", 0, "", instrument, 0, account, 1);
            _c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);
            var position = _c.Resolve<IPositionDatabaseService>().GetByInstrumentID(instrument.ID).Single();
            var orders = _c.Resolve<IOrderDatabaseService>();
            // A stop at 45 tied to the position's opening trade.
            var stop = orders.Create(45, new DateTime(2021, 5, 4), null, position.OpenTradeID, OrdrType.Stop, instrument.ID, account.ID);
            // Built while the stop exists, so its Stop reads 45.
            var view = (PriraTor.View.OpenPositionView)_c.Resolve<PriraTor.View.IViewFactory>().CreatePositionView(new[] { position }, DateTime.Now, true).Single();
            Assert.Equal(45m, view.Stop);

            // The order grid deletes the row, then the position grid recomputes what hangs on the orders.
            orders.Delete(stop);
            // After the delete the view is told its orders changed; Stop is then null because no
            // stop order remains.
            view.OrdersChanged();
            Assert.Null(view.Stop);
        }
    }
}
