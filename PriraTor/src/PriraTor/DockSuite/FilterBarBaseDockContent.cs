/*
 * Builds a dock panel base with a toolbar of filter controls: a date interval choice, start and
 * end date editors, a period with Prev and Next steps, a date filter mode, a named filter list and
 * an open positions toggle. Every change to these controls ends in FireFilterChanged, which clears
 * three cached arrays (filtered positions, equities, cash transactions) and then calls
 * OnFiltersChanged, which hands the selection service a value holder built on GetSelection.
 * Derived panels read data through FilterPositions, FilterTrades, FilterEquities and
 * FilterCashTransactions, which combine the date window of FilterByDate with
 * FilterSettings.IsMatch and rebuild a cleared cache on the next read. Update service events clear
 * the same caches, and a set of flags keeps dates written by code from reopening the custom range
 * dialog or refreshing twice. InitState and SaveState carry the toolbar choices through a string
 * dictionary under fixed keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Reactive.Linq;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraLayout;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using PriraTor.ServiceModel;
using PriraTor.DomainModel;
using PriraTor.Framework.Utils;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.DbServices;
using System.ComponentModel;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockPanels;
using DevExpress.XtraCharts;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Basis f?r alle Inhalten, die eine Filterleiste haben
    /// </summary>
    /// <seealso cref="PriraTor.DockPanels.PriraTorDockBaseUserControl" />
    public partial class FilterBarBaseDockContent : PriraTorBaseDockContent
    {
        /// <summary>
        /// True in the constructor and in InitState; OnDateEdited ignores date writes then, and
        /// FireFilterChanged skips OnFiltersChanged.
        /// </summary>
        private bool _IsInItializing = false;
        /// <summary>
        /// True while Prev or Next moves both dates, so the interval handler does not recompute
        /// them after the switch to Custom and OnDateEdited does not refresh once per date.
        /// </summary>
        private bool _IsPrevNext;
        /// <summary>
        /// True while the interval handler writes start and end, so OnDateEdited does not turn
        /// those writes into a switch to Custom.
        /// </summary>
        private bool _IsInDateIntervalSelector = false;
        /// <summary>
        /// True while OnDateEdited sets the interval to Custom, so the interval handler returns
        /// early instead of showing the date range dialog.
        /// </summary>
        private bool _IsInDateTimeChanged = false;

        /// <summary>
        /// Last FilterSettings chosen in the filter list; restored when the create-new entry is
        /// cancelled, and read by VirtualAccount.
        /// </summary>
        private FilterSettings _LastFilterSettings;

        /// <summary>
        /// Cached query results; null means stale and makes the next reader rebuild from the
        /// database. Each is read and cleared under its own lock object below.
        /// </summary>
        private PositionExt[] _FilteredPositions = null;
        private IEquity[] _Equities = null;
        private CashTransactionExt[] _CashTransactions = null;


        private readonly IEquityDatabaseService _EquityDatabaseService;
        private readonly ICashTransactionDatabaseService _CashTransactionDatabaseService;
        protected readonly ITradeDatabaseService _TradeDatabaseService;
        private readonly IFilterDatabaseService _FilterDatabaseService;
        private readonly IPositionDatabaseService _PositionDatabaseService;
        protected readonly IAccountDatabaseService _AccountDatabaseService;
        protected readonly ISettingsService _SettingsService;

        /// <summary>
        /// One lock per cache, so clearing one cache does not wait on a reader of another.
        /// </summary>
        private object _FilterPositionsLock = new object();
        private object _EquitiesLock = new object();
        private object _CashTransactionsLock = new object();



        /// <summary>
        /// Stores the services, builds the designer controls, then fills the combo lists and picks
        /// their first values while _IsInItializing is set. The one refresh for the whole setup
        /// comes in the finally block, and only after that are the update service events hooked.
        /// </summary>
        public FilterBarBaseDockContent(
            IEquityDatabaseService equityDatabaseService,
            ICashTransactionDatabaseService cashTransactionDatabaseService,
            ITradeDatabaseService tradeDatabaseService,
            IAccountDatabaseService accountDatabaseService,
            IFilterDatabaseService filterDatabaseService,
            IPositionDatabaseService positionDatabaseService,
            ISettingsService settingsService,
            IUpdateService updateService)
            : base(updateService)
        {
            _EquityDatabaseService = equityDatabaseService;
            _CashTransactionDatabaseService = cashTransactionDatabaseService;
            _TradeDatabaseService = tradeDatabaseService;
            _FilterDatabaseService = filterDatabaseService;
            _AccountDatabaseService = accountDatabaseService;
            _PositionDatabaseService = positionDatabaseService;
            _SettingsService = settingsService;

            InitializeComponent();

            try
            {
                _IsInItializing = true;

                barEditItemDateStart.EditValue = DateTime.Now.AddDays(7);
                barEditItemDateEnd.EditValue = DateTime.Now;

                // Each enum value is wrapped so the list shows localized text; the wrapper
                // compares by enum value, so a new wrapper set as EditValue matches the list
                // entry.
                foreach (DateIntervalTypes dateType in Enum.GetValues(typeof(DateIntervalTypes)))
                    repositoryItemComboBoxDateIntervals.Items.Add(new DateTypesLocalized(dateType));

                barEditItemDates.EditValue = new DateTypesLocalized(DateIntervalTypes.AllDates);

                foreach (DatePeriods datePeriod in Enum.GetValues(typeof(DatePeriods)))
                    repositoryItemComboBoxPeriod.Items.Add(new DatePeriodsLocalized(datePeriod));

                barEditItemPeriod.EditValue = new DatePeriodsLocalized(DatePeriods.OneWeek);

                barEditItemFilters.EditValue = FilterSettings.AllFilter;

                // Only StartDate and EndDate are offered in the list, though the enum also has
                // Both.
                var items = new[] { DateFilterMode.StartDate, DateFilterMode.EndDate };
                foreach (var item in items)
                    repositoryItemImageComboBoxDateFilterMode.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(item.LocalizedText(), item));

                barEditItemDateFilterMode.EditValue = DateFilterMode.StartDate;
            }
            finally
            {
                // The flag is cleared before FireFilterChanged, or the refresh would skip
                // OnFiltersChanged.
                _IsInItializing = false;

                if (!this.DesignMode)
                    FireFilterChanged();
            }

            // The Before events only clear caches so the next read reloads; InstrumentsChanged
            // reuses the position handler. CleanUp removes each of these subscriptions.
            if (!this.DesignMode)
            {
                _UpdateService.FiltersChanged += UpdateService_FiltersChanged;
                _UpdateService.BeforeCashTransactionsChanged += UpdateService_CashTransactionsChanged;
                _UpdateService.BeforePositionsChanged += UpdateService_PositionsChanged;
                _UpdateService.BeforeEquityChanged += UpdateService_EquityChanged;

                _UpdateService.InstrumentsChanged += UpdateService_PositionsChanged;
            }
        }

        /// <summary>
        /// Clears the equity cache without refreshing; the next FilterEquities call reloads it.
        /// </summary>
        private void UpdateService_EquityChanged(object sender, EventArgs e)
        {
            lock (_EquitiesLock)
            {
                _Equities = null;
            }
        }

        private void UpdateService_PositionsChanged(object sender, EventArgs e)
        {
            lock (_FilterPositionsLock)
            {
                _FilteredPositions = null;
            }
        }

        private void UpdateService_CashTransactionsChanged(object sender, EventArgs e)
        {
            lock (_CashTransactionsLock)
            {
                _CashTransactions = null;
            }
        }

        /// <summary>
        /// Rebuilds the filter list with no settings to reselect, so the current EditValue is not
        /// touched by the refill.
        /// </summary>
        private void UpdateService_FiltersChanged(object sender, EventArgs e)
        {
            FillFiltersComboBox(null, barEditItemFilters, repositoryItemComboBoxFilters);
        }

        /// <summary>
        /// Switches the interval to Custom while _IsPrevNext stops the interval handler from
        /// opening the dialog, then moves both dates back by one period. With OneWeek a window from
        /// day 10 to day 17 becomes day 3 to day 10; month steps use AddMonths, which clamps a 31st
        /// to the last day of a shorter month.
        /// </summary>
        private void barButtonItemPrev_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                _IsPrevNext = true;
                barEditItemDates.EditValue = new DateTypesLocalized(DateIntervalTypes.Custom);
                switch (((DatePeriodsLocalized)barEditItemPeriod.EditValue)._DatePeriod)
                {
                    case DatePeriods.Day: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddDays(-1.0); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddDays(-1.0); break;
                    case DatePeriods.OneWeek: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddDays(-7.0); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddDays(-7.0); break;
                    case DatePeriods.OneMonth: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddMonths(-1); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddMonths(-1); break;
                    case DatePeriods.Quater: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddMonths(-3); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddMonths(-3); break;
                    case DatePeriods.Year: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddMonths(-12); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddMonths(-12); break;
                }
            }
            finally
            {
                // One refresh after both dates moved, instead of one per date edit.
                _IsPrevNext = false;
                if (!this.DesignMode)
                    FireFilterChanged();
            }
        }

        /// <summary>
        /// Same steps as Prev, moving both dates forward by one period.
        /// </summary>
        private void barButtonItemNext_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                _IsPrevNext = true;
                barEditItemDates.EditValue = new DateTypesLocalized(DateIntervalTypes.Custom);
                switch (((DatePeriodsLocalized)barEditItemPeriod.EditValue)._DatePeriod)
                {
                    case DatePeriods.Day: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddDays(1.0); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddDays(1.0); break;
                    case DatePeriods.OneWeek: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddDays(7.0); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddDays(7.0); break;
                    case DatePeriods.OneMonth: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddMonths(1); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddMonths(1); break;
                    case DatePeriods.Quater: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddMonths(3); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddMonths(3); break;
                    case DatePeriods.Year: barEditItemDateStart.EditValue = ((DateTime)barEditItemDateStart.EditValue).AddMonths(12); barEditItemDateEnd.EditValue = ((DateTime)barEditItemDateEnd.EditValue).AddMonths(12); break;
                }
            }
            finally
            {
                _IsPrevNext = false;
                FireFilterChanged();
            }
        }

		/// <summary>
		/// Only non-global filters can be edited, and the panel refreshes only when the dialog
		/// returns OK.
		/// </summary>
		private void barButtonItemEditFilter_ItemClick(object sender, ItemClickEventArgs e)
        {
            var settings = barEditItemFilters.EditValue as FilterSettings;

            if (settings != null && !settings.IsGlobal && AppState.EditFilterSettings(settings, this) == DialogResult.OK)
                    FireFilterChanged();
        }

        /// <summary>
        /// Gives the selection service a new value holder whose factory is GetSelection, so the
        /// selection is computed from the filters in force at that moment. Overrides can add their
        /// own reload steps.
        /// </summary>
        protected virtual void OnFiltersChanged()
        {
            if (!this.DesignMode)
            {
                var valueHolder = new AccountValueHolder();
                valueHolder.SetValueFactory(GetSelection);

                AppState.SelectionServiceRX.SetValueHolder(valueHolder);
            }
        }

        /// <summary>
        /// Returns early when OnDateEdited or Prev/Next set Custom themselves. Otherwise it
        /// computes start and end for the chosen interval with _IsInDateIntervalSelector set, and
        /// refreshes once in finally, also when the Custom dialog is cancelled. A null selection
        /// does nothing.
        /// </summary>
        private void barEditItemDates_EditValueChanged(object sender, EventArgs e)
        {
            if (_IsInDateTimeChanged || _IsPrevNext)
                return;

            DateTime now;
            var dateSelection = barEditItemDates.EditValue as DateTypesLocalized;

            if (dateSelection != null)
            {
                try
                {
                    _IsInDateIntervalSelector = true;
                    switch (dateSelection.DateType)
                    {
                        // The window spans all trades; with no trades a fixed start is used. The
                        // end is the last trade date only when it lies in the future, else the end
                        // of today at 23:59:59.
                        case DateIntervalTypes.AllDates:
                        {
                            var firstDate = _TradeDatabaseService.GetFirstTradeDate();
                            var lastDate = _TradeDatabaseService.GetLastTradeDate();

                            if (firstDate != null)
                                barEditItemDateStart.EditValue = firstDate;
                            else
                                barEditItemDateStart.EditValue = new DateTime(2006, 1, 1);

                            if (lastDate != null && lastDate > DateTime.Now)
                                barEditItemDateEnd.EditValue = lastDate;
                            else
                                barEditItemDateEnd.EditValue = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                        }   break;
                        case DateIntervalTypes.LastWeek:
                        {
                            // DayOfWeek counts Sunday as 0, so on a Wednesday diff is -3 - 7 =
                            // -10, which lands on the Sunday of the previous week; the end is
                            // seven days later, this week's Sunday at midnight.
                            var diff = -(int)DateTime.Now.DayOfWeek - 7;
                            var startDate = (now = DateTime.Today).AddDays(diff);
                            var endDate = startDate.AddDays(7);

                            barEditItemDateStart.EditValue = startDate;
                            barEditItemDateEnd.EditValue = endDate;
                        }   break;
                        case DateIntervalTypes.CurrentWeek:
                        {
                            // From this week's Sunday at midnight to the next Sunday at midnight,
                            // so days still to come are included.
                            var diff = -(int)DateTime.Now.DayOfWeek;
                            var startDate = (now = DateTime.Today).AddDays(diff);
                            var endDate = startDate.AddDays(7);

                            barEditItemDateStart.EditValue = startDate;
                            barEditItemDateEnd.EditValue = endDate;
                        }   break;
                        case DateIntervalTypes.OneWeek:
                        {
                            // Rolling seven days ending at 23:59:59 today.
                            var endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                            var startDate = endDate.AddDays(-7);

                            barEditItemDateStart.EditValue = startDate;
                            barEditItemDateEnd.EditValue = endDate;
                        }   break;
                        case DateIntervalTypes.LastMonth:
                        {
                            now = DateTime.Now;
                            // From the first of the previous month to the first of this month,
                            // both at midnight.
                            var date = new DateTime(now.Year, DateTime.Now.Month, 1, 0, 0, 0);
                            var startDate = date.AddMonths(-1);
                            var endDate = startDate.AddMonths(1);

                            barEditItemDateStart.EditValue = startDate;
                            barEditItemDateEnd.EditValue = endDate;
                        }   break;
                        case DateIntervalTypes.CurrentMonth:
                        {
                            now = DateTime.Now;
                            // From the first of this month to the first of next month, both at
                            // midnight.
                            var startDate = new DateTime(now.Year, DateTime.Now.Month, 1, 0, 0, 0);
                            var endDate = startDate.AddMonths(1);

                            barEditItemDateStart.EditValue = startDate;
                            barEditItemDateEnd.EditValue = endDate;
                        }   break;
                        case DateIntervalTypes.OneMonth:
                        {
                            now = DateTime.Now;
                            // Rolling month ending at 23:59:59 today; AddMonths clamps, so a run
                            // on the 31st can start on the 30th or on a shorter month's last day.
                            var endDate = new DateTime(now.Year, now.Month, DateTime.Now.Day, 23, 59, 59);
                            var startDate = endDate.AddMonths(-1);

                            barEditItemDateStart.EditValue = startDate;
                            barEditItemDateEnd.EditValue = endDate;
                        }   break;
                        case DateIntervalTypes.LastYear:
                        {
                            now = DateTime.Now;
                            // Full previous calendar year, from January 1 at midnight to December
                            // 31 at 23:59:59.
                            var endDate = new DateTime(now.Year - 1, 12, 31, 23, 59, 59);

                            now = DateTime.Now;
                            var startDate = new DateTime(now.Year - 1, 1, 1);

                            barEditItemDateStart.EditValue = startDate;
                            barEditItemDateEnd.EditValue = endDate;
                        }   break;
                        case DateIntervalTypes.CurrentYear:
                        {
                            // Full current calendar year, so the window reaches past today to
                            // December 31.
                            now = DateTime.Now;
                            var endDate = new DateTime(now.Year, 12, 31, 23, 59, 59);

                            now = DateTime.Now;
                            var startDate = new DateTime(now.Year, 1, 1);

                            barEditItemDateStart.EditValue = startDate;
                            barEditItemDateEnd.EditValue = endDate;
                        }   break;
                        case DateIntervalTypes.OneYear:
                        {
                            // Rolling year ending at 23:59:59 today; AddYears turns February 29
                            // into February 28.
                            now = DateTime.Now;
                            var endDate = new DateTime(now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                            var startDate = endDate.AddYears(-1);

                            barEditItemDateStart.EditValue = startDate;
                            barEditItemDateEnd.EditValue = endDate;
                        }   break;
                        case DateIntervalTypes.Custom:
                        // The dialog is skipped while a session loads, leaving the dates to be
                        // restored from saved state. After OK the start is moved to midnight and
                        // the end to 23:59:59 so the whole end day is covered; after Cancel the
                        // dates stay as they were.
                        if (!AppState.IsSessionLoading)
                        {
                            using (var form = new DateRangeDialog())
                            {
                                form.DateStart = (DateTime)barEditItemDateStart.EditValue;
                                form.DateEnd = (DateTime)barEditItemDateEnd.EditValue;

                                if (form.ShowDialog(AppState.MainForm) == DialogResult.OK)
                                {
                                    barEditItemDateStart.EditValue = new DateTime(form.DateStart.Year, form.DateStart.Month, form.DateStart.Day, 0, 0, 0);
                                    barEditItemDateEnd.EditValue = new DateTime(form.DateEnd.Year, form.DateEnd.Month, form.DateEnd.Day, 23, 59, 59);
                                }
                            }
                        }
                        break;
                    }
                }
                finally
                {
                    _IsInDateIntervalSelector = false;
                    FireFilterChanged();
                }
            }
        }

        /// <summary>
        /// Both date editors share OnDateEdited, so an edit of either bound is treated the same
        /// way.
        /// </summary>
        private void barEditItemDateStart_EditValueChanged(object sender, EventArgs e)
        {
            OnDateEdited();
        }

        private void barEditItemDateEnd_EditValueChanged(object sender, EventArgs e)
        {
            OnDateEdited();
        }

        /// <summary>
        /// A date entered by hand switches the interval to Custom without opening the dialog, then
        /// refreshes; dates written by the interval selector or Prev/Next are left to them.
        /// </summary>
        private void OnDateEdited()
        {
            if (_IsInItializing || _IsInDateIntervalSelector || _IsPrevNext || _IsInDateTimeChanged)
                return;
            try
            {
                _IsInDateTimeChanged = true;
                barEditItemDates.EditValue = new DateTypesLocalized(DateIntervalTypes.Custom);
            }
            finally
            {
                _IsInDateTimeChanged = false;
            }
            FireFilterChanged();
        }

        /// <summary>
        /// A FilterSettings value enables editing only for non-global filters, is remembered and
        /// refreshes the panel. Any other value is the create-new text entry or null.
        /// </summary>
        private void barEditItemFilters_EditValueChanged(object sender, EventArgs e)
        {
            var settings = barEditItemFilters.EditValue as FilterSettings;
            if (settings != null)
            {
                barButtonItemEditFilter.Enabled = !settings.IsGlobal;

                _LastFilterSettings = settings;
                FireFilterChanged();
            }
            else
            {
                var name = barEditItemFilters.EditValue as string;

                // The create-new entry is a plain string added by FillFiltersComboBox, so it is
                // recognised by its localized text.
                if (!string.IsNullOrEmpty(name) && name.Contains(StringResources.GetFbCreateNewFilter()))
                {
                    using (var form = AppState.CreateForm<FilterDialog>())
                    {
                        form.SetAutoRefresh(true);
                        if (form.ShowDialog(this) == DialogResult.OK && form.GetSelectedFilter() != null)
                        {
                            // Refilling selects the new filter by name, which sets EditValue and
                            // runs this handler again with a FilterSettings; RaiseFilterChanged
                            // then tells other panels that the filter list changed.
                            FillFiltersComboBox(form.GetSelectedFilter(), barEditItemFilters, repositoryItemComboBoxFilters);
                            FireFilterChanged();
                            _UpdateService.RaiseFilterChanged();
                        }
                        else
                            barEditItemFilters.EditValue = _LastFilterSettings;
                    }
                }

                // The dialog may have selected a filter through a nested change. Otherwise the
                // remembered filter is kept.
                _LastFilterSettings = barEditItemFilters.EditValue as FilterSettings ?? _LastFilterSettings;
            }
        }

        /// <summary>
        /// Clears all three caches before notifying, so GetSelection and the next Filter* calls
        /// rebuild from the new toolbar state. Caches are cleared even in design mode or during
        /// setup; only the notification is skipped there, and it runs under a busy indicator on the
        /// main form.
        /// </summary>
        private void FireFilterChanged()
        {
            lock (_FilterPositionsLock)
            {
                _FilteredPositions = null;
            }

            lock (_EquitiesLock)
            {
               _Equities = null;
            }

            lock (_CashTransactionsLock)
            {
                _CashTransactions = null;
            }

            if (!this.DesignMode && !_IsInItializing)
                using (new BusyIndicator(AppState.MainForm))
                    OnFiltersChanged();
        }

        /// <summary>
        /// Applies only the filter settings, without any date window; a null selection keeps every
        /// position.
        /// </summary>
        protected internal virtual IEnumerable<PositionExt> FilterPositionsExceptDate(IEnumerable<PositionExt> positions)
        {
            var settings = barEditItemFilters.EditValue as FilterSettings;
            return positions.Where(p => settings == null || settings.IsMatch(p));
        }

        /// <summary>
        /// Without includeVirtual the positions booked on virtual accounts are left out.
        /// </summary>
        protected internal IEnumerable<PositionExt> FilterPositions(bool noCache = false, bool includeVirtual = true)
        {
            if (includeVirtual)
                return FilterPositions(noCache);
            // Virtual account IDs are gathered once per call into a set, so each position check is
            // a set lookup.
            var virtualAccounts = new HashSet<long>(_AccountDatabaseService.GetAll().Where(a => a.Virtual).Select(a => a.ID));
            return FilterPositions(noCache).Where(p => !virtualAccounts.Contains(p.AccountID));
        }

        protected internal virtual IEnumerable<PositionExt> FilterPositions(bool noCache)
        {
            // Captured once, so every open position in one rebuild is dated with the same instant.
            var dtnow = DateTime.Now;

            // The cache is filled under the lock and reused until a filter change or an update
            // event clears it. The non-short-circuit "|" only decides whether to rebuild; noCache
            // forces a reload from the database. The array is read under the lock too, so a
            // clear on another thread cannot hand the caller null.
            lock (_FilterPositionsLock)
            {
                if ((_FilteredPositions == null) | noCache)
                {
                    // StartDate mode filters by each position's start; any other mode filters by
                    // its end, and an open position without an end counts as ending now, so it
                    // falls inside any window that reaches the present.
                    _FilteredPositions = FilterPositions(_PositionDatabaseService.GetAll(), FilterMode == DateFilterMode.StartDate ? new Func<PositionExt, DateTime>(p => p.StartDate) : p => p.EndDate ?? dtnow)
                        .ToArray();
                }

                return _FilteredPositions;
            }
        }

        /// <summary>
        /// Date window first, then the filter settings; a null selection keeps every position that
        /// passes the date window.
        /// </summary>
        private IEnumerable<PositionExt> FilterPositions(IEnumerable<PositionExt> positions, Func<PositionExt, DateTime> getDate)
        {
            var settings = barEditItemFilters.EditValue as FilterSettings;
            settings?.PortfolioSettings.Include.GetItems();
            return FilterByDate(positions, getDate)
                .Where(p => (settings == null || settings.IsMatch(p)));
        }

        /// <summary>
        /// Reads the current toolbar values and passes them to the static overlap filter below.
        /// </summary>
        protected internal IEnumerable<PositionExt> FilterPositionsAllOpensInternal(IEnumerable<PositionExt> positions)
        {
            var type = ((DateTypesLocalized)barEditItemDates.EditValue).DateType;
            var dtStart = FilterDateStart;
            var dtEnd = FilterDateEnd;
            var fs = barEditItemFilters.EditValue as FilterSettings;

            return FilterPositionsAllOpens(positions, fs, type, dtStart, dtEnd);
        }

        /// <summary>
        /// Keeps positions that overlap the window: closed inside it, started inside it, or started
        /// before it and still open or closed after its end. With a window of day 10 to day 20, a
        /// position from day 5 to day 25 passes by the last clause and one from day 5 to day 8
        /// fails all three; AllDates keeps every position.
        /// </summary>
        internal static IEnumerable<PositionExt> FilterPositionsAllOpens(IEnumerable<PositionExt> positions, FilterSettings fs, DateIntervalTypes dt, DateTime startDate, DateTime endDate)
        {
            foreach (var p in positions)
                if (
                    (dt == DateIntervalTypes.AllDates) || (p.EndDate != null && p.EndDate <= endDate && p.EndDate >= startDate)
                    || ((p.StartDate >= startDate && p.StartDate <= endDate) || (p.StartDate <= startDate && (p.EndDate == null || p.EndDate >= endDate)))
                    )
                {
                    // The shared AllFilter instance, compared by reference, passes every position
                    // without calling IsMatch; a null filter passes all too.
                    if (fs == FilterSettings.AllFilter)
                    {
                        yield return p;
                        continue;
                    }

                    if ((fs != null && fs.IsMatch(p)))
                    {
                        yield return p;
                        continue;
                    }

                    if (fs == null)
                    {
                        yield return p;
                        continue;
                    }
                }
        }

        /// <summary>
        /// Iterator body: the interval type and both bounds are read when enumeration starts, not
        /// when the method is called. Bounds are shifted by DateUtil.OffsetDateTime using the
        /// general settings, and the window excludes the start and includes the end, so an item
        /// dated exactly at the shifted start is left out.
        /// </summary>
        private IEnumerable<T> FilterByDate<T>(IEnumerable<T> items, Func<T, DateTime> getDate)
        {
            var dateType = ((DateTypesLocalized)barEditItemDates.EditValue).DateType;
            var startDate = DateUtil.OffsetDateTime(FilterDateStart, _SettingsService.GeneralSettings);
            var endDate = DateUtil.OffsetDateTime(FilterDateEnd, _SettingsService.GeneralSettings);

            foreach (var item in items)
            {
                switch (dateType)
                {
                    case DateIntervalTypes.AllDates:
                        yield return item;
                        break;
                    default:
                        var date = getDate(item);
                        if (date > startDate && date <= endDate)
                            yield return item;
                        break;
                }
            }
        }

        /// <summary>
        /// Date window only, using the trade date; no filter settings and no cache.
        /// </summary>
        protected internal virtual IEnumerable<TradeExt> FilterTrades(IEnumerable<TradeExt> trades)
        {
            return FilterByDate(trades, p => p.Date);
        }

        /// <summary>
        /// The lock is held while loading, so a second caller waits for the first load rather than
        /// starting its own.
        /// </summary>
        internal IEnumerable<IEquity> FilterEquities()
        {
            lock (_EquitiesLock)
            {
                if (_Equities == null)
                    _Equities = FilterEquities(_EquityDatabaseService.GetAll()).ToArray();

                return _Equities;
            }
        }

        /// <summary>
        /// Date window on the equity date, then the filter settings.
        /// </summary>
        private IEnumerable<IEquity> FilterEquities(IEnumerable<IEquity> equities)
        {
            var settings = barEditItemFilters.EditValue as FilterSettings;
            return FilterByDate(equities, p => p.Date)
                .Where(p => (settings == null || settings.IsMatch(p)));
        }

        /// <summary>
        /// The cache holds the unfiltered list from the database; date window and filter settings
        /// are applied again on each enumeration. With includeInitial false and AllDates selected,
        /// the first transaction that passes the date window is dropped before the settings check,
        /// so with three transactions only the last two are tested; other intervals drop nothing.
        /// </summary>
        protected internal virtual IEnumerable<CashTransactionExt> FilterCashTransactions(Boolean includeInitial)
        {
            object _lock;
            lock (_lock = _CashTransactionsLock)
            {
                if (_CashTransactions == null)
                    _CashTransactions = _CashTransactionDatabaseService.GetAll();
            }

            var settings = barEditItemFilters.EditValue as FilterSettings;

            var initialAdded = false;

            foreach (var trans in FilterByDate(_CashTransactions, p => p.Date))
            {
                if (!includeInitial && !initialAdded && (((DateTypesLocalized)barEditItemDates.EditValue).DateType == DateIntervalTypes.AllDates))
                {
                    initialAdded = true;
                    continue;
                }

                if (settings != null && settings.IsMatch(trans))
                    yield return trans;
                else if (settings == null)
                    yield return trans;
            }
        }

        /// <summary>
        /// Restores the toolbar while _IsInItializing is set. The interval is read first because
        /// the custom dates are only looked up when it is Custom, and they are written after it so
        /// they are the values that stay.
        /// </summary>
        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            base.InitState(statesOnly);
            try
            {
                _IsInItializing = true;

                PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "__IntervalType", str => { barEditItemDates.EditValue = new DateTypesLocalized((DateIntervalTypes)Enum.Parse(typeof(DateIntervalTypes), str)); }, false);

                if (((DateTypesLocalized)barEditItemDates.EditValue).DateType == DateIntervalTypes.Custom)
                {
                    PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "__IntervalCustomStart", str =>
                    {
                        DateTime date;

                        // Both a text date and the ToBinary number written by SaveState are
                        // accepted; when both parse, the binary value wins because it is applied
                        // second.
                        if (DateTime.TryParse(str, out date))
                            barEditItemDateStart.EditValue = date;

                        long binaryDate;

                        if (long.TryParse(str, out binaryDate))
                            barEditItemDateStart.EditValue = DateTime.FromBinary(binaryDate);
                    }, false);

                    PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "__IntervalCustomEnd", str =>
                    {
                        DateTime date;

                        if (DateTime.TryParse(str, out date))
                            barEditItemDateEnd.EditValue = date;

                        long binaryDate;

                        if (long.TryParse(str, out binaryDate))
                            barEditItemDateEnd.EditValue = DateTime.FromBinary(binaryDate);
                    }, false);
                }

                PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "__Period", str => { barEditItemPeriod.EditValue = new DatePeriodsLocalized((DatePeriods)Enum.Parse(typeof(DatePeriods), str)); }, false);

                PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "__DateFilterMode", str => { barEditItemDateFilterMode.EditValue = (DateFilterMode)Enum.Parse(typeof(DateFilterMode), str); }, false);

                // Global filters are matched by name first; otherwise the name is loaded from the
                // database and converted. An unknown name leaves the current filter in place.
                PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "__Filter", str =>
                {
                    foreach (var predefinedFilter in FilterSettings.GlobalFilters)
                    {
                        if (str == predefinedFilter.Name)
                        {
                            barEditItemFilters.EditValue = predefinedFilter;
                            return;
                        }
                    }
                    var currentFilter = _FilterDatabaseService.GetByName(str);

                    if (currentFilter != null)
                    {
                        var fs = PriraTor.DomainModel.FilterSettings.FromFilter(currentFilter);
                        if (fs != null)
                            barEditItemFilters.EditValue = fs;
                    }
                }, false);

                PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "__FilterOpenPositionsMode", str => barCheckItemOpenPositionMode.Checked = bool.Parse(str), false);
            }
            finally
            {
                // InitState itself does not call FireFilterChanged.
                _IsInItializing = false;
            }
        }

        /// <summary>
        /// Writes the keys InitState reads. Custom dates are stored as ToBinary numbers, which keep
        /// the DateTime kind, and the filter is saved by name, so the filter list must hold a
        /// FilterSettings here.
        /// </summary>
        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);

            var dateType = (DateTypesLocalized)barEditItemDates.EditValue;
            statesOnly["__IntervalType"] = dateType.DateType.ToString();

            if (dateType.DateType == DateIntervalTypes.Custom)
            {
                statesOnly["__IntervalCustomStart"] = ((DateTime)barEditItemDateStart.EditValue).ToBinary().ToString();
                statesOnly["__IntervalCustomEnd"] = ((DateTime)barEditItemDateEnd.EditValue).ToBinary().ToString();
            }
 
            var datePeriod = (DatePeriodsLocalized)barEditItemPeriod.EditValue;
            statesOnly["__Period"] = datePeriod._DatePeriod.ToString();

            statesOnly["__Filter"] = ((FilterSettings)barEditItemFilters.EditValue).Name;
            statesOnly["__FilterOpenPositionsMode"] = barCheckItemOpenPositionMode.Checked.ToString();
            // Stored by enum name and read back with Enum.Parse in InitState.
            statesOnly["__DateFilterMode"] = barEditItemDateFilterMode.EditValue.ToString();
        }

        /// <summary>
        /// Returns null when there is no master account or no FilterSettings is chosen; otherwise
        /// statistics over the cached filtered positions, virtual accounts included, up to the end
        /// date.
        /// </summary>
        protected override Dictionary<AccountExt, Dictionary<string, object>> GetSelection()
        {
            if (this._AccountDatabaseService.MasterAccount() != null)
            {
                var fs = barEditItemFilters.EditValue as FilterSettings;
                if (fs != null)
                    return fs.CreateGeneralStatistics(FilterPositions().ToArray(), false, FilterDateEnd);
            }

            return null;
        }

        /// <summary>
        /// Both bounds are read straight from the editors, so they must hold DateTime values.
        /// </summary>
        protected internal DateTime FilterDateStart
        {
            get { return (DateTime)barEditItemDateStart.EditValue; }
        }

        protected internal DateTime FilterDateEnd
        {
            get { return (DateTime)barEditItemDateEnd.EditValue; }
        }

        protected DateFilterMode FilterMode
        {
            get { return (DateFilterMode)barEditItemDateFilterMode.EditValue; }
        }

        public enum DateIntervalTypes{   AllDates,   LastWeek,   CurrentWeek,   OneWeek,   LastMonth,   CurrentMonth,   OneMonth,   LastYear,   CurrentYear,   OneYear,   Custom};

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum DatePeriods { Day, OneWeek, OneMonth, Quater, Year };

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum DateFilterMode { StartDate, EndDate, Both };

        protected internal bool IsAllDateSelected
        {
            get { return ((DateTypesLocalized)barEditItemDates.EditValue).DateType == DateIntervalTypes.AllDates; }
        }

        /// <summary>
        /// Wraps a period for the combo list: ToString gives the localized text, and Equals and
        /// GetHashCode follow the enum, so two wrappers of one period are equal.
        /// </summary>
        public class DatePeriodsLocalized
        {
            public readonly DatePeriods _DatePeriod;

            public DatePeriodsLocalized(DatePeriods dateType)
            {
                this._DatePeriod = dateType;
            }

            public override String ToString()
            {
                return this._DatePeriod.LocalizedText();
            }

            public override int GetHashCode()
            {
                return this._DatePeriod.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (obj is DatePeriodsLocalized dl)
                {
                    return _DatePeriod.Equals(dl._DatePeriod);
                }

                return false;
            }
        }

        /// <summary>
        /// Wraps an interval type for the combo list with value equality on the enum. ToString maps
        /// each member to its resource string and falls back to the type name for any other value.
        /// </summary>
        public class DateTypesLocalized
        {
            public readonly DateIntervalTypes DateType;

            public DateTypesLocalized(DateIntervalTypes dateType)
            {
                this.DateType = dateType;
            }

            public static DateTypesLocalized AllDates = new DateTypesLocalized(DateIntervalTypes.AllDates);

            public override String ToString()
            {
                switch (DateType)
                {
                    case FilterBarBaseDockContent.DateIntervalTypes.AllDates:
                        return StringResources.GetDitAllDates();
                    case FilterBarBaseDockContent.DateIntervalTypes.LastWeek:
                        return StringResources.GetDitLastWeek();
                    case FilterBarBaseDockContent.DateIntervalTypes.CurrentWeek:
                        return StringResources.GetDitCurrentWeek();
                    case FilterBarBaseDockContent.DateIntervalTypes.OneWeek:
                        return StringResources.GetDitOneWeek();
                    case FilterBarBaseDockContent.DateIntervalTypes.LastMonth:
                        return StringResources.GetDitLastMonth();
                    case FilterBarBaseDockContent.DateIntervalTypes.CurrentMonth:
                        return StringResources.GetDitCurrentMonth();
                    case FilterBarBaseDockContent.DateIntervalTypes.OneMonth:
                        return StringResources.GetDitOneMonth();
                    case FilterBarBaseDockContent.DateIntervalTypes.LastYear:
                        return StringResources.GetDitLastYear();
                    case FilterBarBaseDockContent.DateIntervalTypes.CurrentYear:
                        return StringResources.GetDitCurrentYear();
                    case FilterBarBaseDockContent.DateIntervalTypes.OneYear:
                        return StringResources.GetDitOneYear();
                    case FilterBarBaseDockContent.DateIntervalTypes.Custom:
                        return StringResources.GetDitCustom();
                    default:
                        break;
                }

                return base.ToString();
            }

            public override int GetHashCode()
            {
                return this.DateType.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (!(obj is DateTypesLocalized dl))
                    return false;

                return DateType.Equals(dl.DateType);
            }
        }

        #region --> Virtual Accounts

        /// <summary>
        /// Returns the first virtual account among the IDs included by the last chosen filter,
        /// loading each ID in turn; null when no filter was chosen or none of the included accounts
        /// is virtual.
        /// </summary>
        protected internal AccountExt VirtualAccount
        {
            get
            {
                if (_LastFilterSettings == null)
                    return null;

                foreach (Int64 id in _LastFilterSettings.PortfolioSettings.Include.GetItems())
                {
                    var account = _AccountDatabaseService.Load(id);

                    if (account.Virtual)
                        return account;
                }

                return null;
            }
        }

        #endregion

        /// <summary>
        /// Refills the filter list when the panel is shown, with no filter to reselect.
        /// </summary>
        public override void UIShown()
        {
            base.UIShown();

            if (!this.DesignMode)
            {
                FillFiltersComboBox(null, barEditItemFilters, repositoryItemComboBoxFilters);
            }
        }

        /// <summary>
        /// Starts above the designer Ids, which go up to 21, so added buttons get Ids of their own.
        /// </summary>
        private int _ButtonID = 100;
        /// <summary>
        /// The caption doubles as the item Name; the button is added to the manager and linked at
        /// the end of bar1, with beginGroup drawing a separator before it.
        /// </summary>
        protected T CreateButtonToBar<T>(string caption, bool beginGroup)
            where T : BarBaseButtonItem, new()
        {
            var result = new T();

            result.Caption = caption;
            result.Id = _ButtonID++;
            result.Name = caption;

            barManager.Items.Add(result);
            bar1.LinksPersistInfo.Add(new LinkPersistInfo(result, beginGroup));

            return result;
        }

        /// <summary>
        /// Clears the list, adds every FilterSettings and, when asked, the create-new text at the
        /// end. A given settings is matched by Name because it need not be the same instance as the
        /// list entry; with duplicate names the last match is the one selected.
        /// </summary>
        internal static void FillFiltersComboBox(FilterSettings settings, BarEditItem barEditItem, RepositoryItemComboBox repositoryItem, bool addCreateNew = true)
        {
            repositoryItem.Items.Clear();
            repositoryItem.Items.AddRange(FilterSettings.All);

            if (addCreateNew)
                repositoryItem.Items.Add(StringResources.GetFbCreateNewFilter());

            if (settings != null)
                foreach (var item in repositoryItem.Items)
                {
                    var _settings = item as FilterSettings;

                    if (_settings != null && _settings.Name == settings.Name)
                        barEditItem.EditValue = _settings;
                }
        }

        /// <summary>
        /// Removes each subscription made in the constructor and drops all three caches.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();

            _UpdateService.FiltersChanged -= UpdateService_FiltersChanged;
            _UpdateService.BeforeCashTransactionsChanged -= UpdateService_CashTransactionsChanged;
            _UpdateService.BeforePositionsChanged -= UpdateService_PositionsChanged;
            _UpdateService.BeforeEquityChanged -= UpdateService_EquityChanged;

            _UpdateService.InstrumentsChanged -= UpdateService_PositionsChanged;

            lock (_FilterPositionsLock)
            {
                _FilteredPositions = null;
            }

            lock (_EquitiesLock)
            {
                _Equities = null;
            }

            lock (_CashTransactionsLock)
            {
                _CashTransactions = null;
            }
        }

        /// <summary>
        /// Calls OnFiltersChanged directly, so the caches are kept and only the selection is
        /// recomputed.
        /// </summary>
        protected virtual void barCheckItemOpenPositionsOnly_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            OnFiltersChanged();
        }

        /// <summary>
        /// Goes through FireFilterChanged because the cached positions depend on which date the
        /// mode picks.
        /// </summary>
        private void barEditItemDateFilterMode_EditValueChanged(object sender, EventArgs e)
        {
            FireFilterChanged();
        }

        /// <summary>
        /// True forces AllDates and the AllFilter before disabling every filter control; false only
        /// enables them again and keeps the current values.
        /// </summary>
        protected virtual bool FollowMode
        {
            set
            {
                if (value)
                {
                    barEditItemDates.EditValue = new DateTypesLocalized(DateIntervalTypes.AllDates);
                    barEditItemFilters.EditValue = FilterSettings.AllFilter;
                }

                barCheckItemOpenPositionMode.Enabled = !value;
                barEditItemDates.Enabled = !value;
                barEditItemDateStart.Enabled = !value;
                barEditItemDateEnd.Enabled = !value;
                barEditItemDateFilterMode.Enabled = !value;
                barEditItemPeriod.Enabled = !value;
                barEditItemFilters.Enabled = !value;
            }
        }

        #region --> internal symbols

        /// <summary>
        /// Designer-created toolbar controls; the handler methods above read their EditValue
        /// values.
        /// </summary>
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private DevExpress.XtraBars.BarEditItem barEditItemDates;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBoxDateIntervals;
        private DevExpress.XtraBars.BarStaticItem barStaticItem2;
        private DevExpress.XtraBars.BarEditItem barEditItemDateStart;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
        private DevExpress.XtraBars.BarStaticItem barStaticItem3;
        private DevExpress.XtraBars.BarEditItem barEditItemDateEnd;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit2;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit3;
        private DevExpress.XtraBars.BarButtonItem barButtonItemPrev;
        private DevExpress.XtraBars.BarEditItem barEditItemPeriod;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBoxPeriod;
        private DevExpress.XtraBars.BarButtonItem barButtonItemNext;
        private ImageCollection imageCollection;
        protected DevExpress.XtraBars.BarEditItem barEditItemFilters;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBoxFilters;
        protected DevExpress.XtraBars.BarButtonItem barButtonItemEditFilter;
        protected BarCheckItem barCheckItemOpenPositionMode;
        private BarStaticItem barStaticItemDateFilterMode;
        private BarEditItem barEditItemDateFilterMode;
        private RepositoryItemImageComboBox repositoryItemImageComboBoxDateFilterMode;
        protected DevExpress.XtraBars.Bar bar1;

        /// <summary>
        /// Designer code: creates the bar manager and bar1, links the items in toolbar order,
        /// assigns each item a unique Id below MaxItemId and wires the EditValueChanged and
        /// ItemClick handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterBarBaseDockContent));
            this.barManager = new DevExpress.XtraBars.BarManager();
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.barEditItemDates = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBoxDateIntervals = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.barStaticItem2 = new DevExpress.XtraBars.BarStaticItem();
            this.barEditItemDateStart = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.barStaticItem3 = new DevExpress.XtraBars.BarStaticItem();
            this.barEditItemDateEnd = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemDateEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.barStaticItemDateFilterMode = new DevExpress.XtraBars.BarStaticItem();
            this.barEditItemDateFilterMode = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemImageComboBoxDateFilterMode = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.barButtonItemPrev = new DevExpress.XtraBars.BarButtonItem();
            this.barEditItemPeriod = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBoxPeriod = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.barButtonItemNext = new DevExpress.XtraBars.BarButtonItem();
            this.barEditItemFilters = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBoxFilters = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.barButtonItemEditFilter = new DevExpress.XtraBars.BarButtonItem();
            this.barCheckItemOpenPositionMode = new DevExpress.XtraBars.BarCheckItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.imageCollection = new DevExpress.Utils.ImageCollection();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTextEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxDateIntervals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBoxDateFilterMode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxFilters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).BeginInit();
            this.SuspendLayout();
            // 
            // progressPanel1
            // 
            resources.ApplyResources(this.progressPanel1, "progressPanel1");
            this.progressPanel1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.BackColor")));
            this.progressPanel1.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.ForeColor")));
            this.progressPanel1.Appearance.Options.UseBackColor = true;
            this.progressPanel1.Appearance.Options.UseForeColor = true;
            // 
            // barManager
            // 
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.HideBarsWhenMerging = false;
            this.barManager.Images = this.imageCollection;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barStaticItem1,
            this.barEditItemDates,
            this.barStaticItem2,
            this.barEditItemDateStart,
            this.barStaticItem3,
            this.barEditItemDateEnd,
            this.barButtonItemPrev,
            this.barEditItemPeriod,
            this.barButtonItemNext,
            this.barEditItemFilters,
            this.barButtonItemEditFilter,
            this.barCheckItemOpenPositionMode,
            this.barStaticItemDateFilterMode,
            this.barEditItemDateFilterMode});
            this.barManager.MaxItemId = 22;
            this.barManager.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemComboBoxDateIntervals,
            this.repositoryItemTextEdit1,
            this.repositoryItemTextEdit2,
            this.repositoryItemDateEdit1,
            this.repositoryItemTextEdit3,
            this.repositoryItemDateEdit2,
            this.repositoryItemComboBoxPeriod,
            this.repositoryItemComboBoxFilters,
            this.repositoryItemImageComboBoxDateFilterMode});
            this.barManager.ShowFullMenus = true;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem1),
            new DevExpress.XtraBars.LinkPersistInfo(this.barEditItemDates),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem2, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barEditItemDateStart),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem3),
            new DevExpress.XtraBars.LinkPersistInfo(this.barEditItemDateEnd),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemDateFilterMode, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barEditItemDateFilterMode, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemPrev, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barEditItemPeriod),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemNext),
            new DevExpress.XtraBars.LinkPersistInfo(this.barEditItemFilters, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemEditFilter),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemOpenPositionMode)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DisableClose = true;
            this.bar1.OptionsBar.DisableCustomization = true;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.OptionsBar.UseWholeRow = true;
            resources.ApplyResources(this.bar1, "bar1");
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.barStaticItem1, "barStaticItem1");
            this.barStaticItem1.Id = 1;
            this.barStaticItem1.Name = "barStaticItem1";
            this.barStaticItem1.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barEditItemDates
            // 
            resources.ApplyResources(this.barEditItemDates, "barEditItemDates");
            this.barEditItemDates.Edit = this.repositoryItemComboBoxDateIntervals;
            this.barEditItemDates.Id = 2;
            this.barEditItemDates.Name = "barEditItemDates";
            this.barEditItemDates.EditValueChanged += new System.EventHandler(this.barEditItemDates_EditValueChanged);
            // 
            // repositoryItemComboBoxDateIntervals
            // 
            this.repositoryItemComboBoxDateIntervals.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            resources.ApplyResources(this.repositoryItemComboBoxDateIntervals, "repositoryItemComboBoxDateIntervals");
            this.repositoryItemComboBoxDateIntervals.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBoxDateIntervals.Buttons"))))});
            this.repositoryItemComboBoxDateIntervals.DropDownRows = 11;
            this.repositoryItemComboBoxDateIntervals.Name = "repositoryItemComboBoxDateIntervals";
            this.repositoryItemComboBoxDateIntervals.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // barStaticItem2
            // 
            this.barStaticItem2.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.barStaticItem2, "barStaticItem2");
            this.barStaticItem2.Id = 3;
            this.barStaticItem2.Name = "barStaticItem2";
            this.barStaticItem2.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barEditItemDateStart
            // 
            resources.ApplyResources(this.barEditItemDateStart, "barEditItemDateStart");
            this.barEditItemDateStart.Edit = this.repositoryItemDateEdit1;
            this.barEditItemDateStart.Id = 6;
            this.barEditItemDateStart.Name = "barEditItemDateStart";
            this.barEditItemDateStart.EditValueChanged += new System.EventHandler(this.barEditItemDateStart_EditValueChanged);
            // 
            // repositoryItemDateEdit1
            // 
            this.repositoryItemDateEdit1.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            resources.ApplyResources(this.repositoryItemDateEdit1, "repositoryItemDateEdit1");
            this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit1.Buttons"))))});
            this.repositoryItemDateEdit1.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.False;
            this.repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            // 
            // barStaticItem3
            // 
            this.barStaticItem3.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.barStaticItem3, "barStaticItem3");
            this.barStaticItem3.Id = 7;
            this.barStaticItem3.Name = "barStaticItem3";
            this.barStaticItem3.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barEditItemDateEnd
            // 
            resources.ApplyResources(this.barEditItemDateEnd, "barEditItemDateEnd");
            this.barEditItemDateEnd.Edit = this.repositoryItemDateEdit2;
            this.barEditItemDateEnd.Id = 9;
            this.barEditItemDateEnd.Name = "barEditItemDateEnd";
            this.barEditItemDateEnd.EditValueChanged += new System.EventHandler(this.barEditItemDateEnd_EditValueChanged);
            // 
            // repositoryItemDateEdit2
            // 
            this.repositoryItemDateEdit2.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            resources.ApplyResources(this.repositoryItemDateEdit2, "repositoryItemDateEdit2");
            this.repositoryItemDateEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit2.Buttons"))))});
            this.repositoryItemDateEdit2.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.False;
            this.repositoryItemDateEdit2.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemDateEdit2.Name = "repositoryItemDateEdit2";
            // 
            // barStaticItemDateFilterMode
            // 
            this.barStaticItemDateFilterMode.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.barStaticItemDateFilterMode, "barStaticItemDateFilterMode");
            this.barStaticItemDateFilterMode.Id = 20;
            this.barStaticItemDateFilterMode.Name = "barStaticItemDateFilterMode";
            this.barStaticItemDateFilterMode.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barEditItemDateFilterMode
            // 
            resources.ApplyResources(this.barEditItemDateFilterMode, "barEditItemDateFilterMode");
            this.barEditItemDateFilterMode.Edit = this.repositoryItemImageComboBoxDateFilterMode;
            this.barEditItemDateFilterMode.Id = 21;
            this.barEditItemDateFilterMode.Name = "barEditItemDateFilterMode";
            this.barEditItemDateFilterMode.EditValueChanged += new System.EventHandler(this.barEditItemDateFilterMode_EditValueChanged);
            // 
            // repositoryItemImageComboBoxDateFilterMode
            // 
            resources.ApplyResources(this.repositoryItemImageComboBoxDateFilterMode, "repositoryItemImageComboBoxDateFilterMode");
            this.repositoryItemImageComboBoxDateFilterMode.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemImageComboBoxDateFilterMode.Buttons"))))});
            this.repositoryItemImageComboBoxDateFilterMode.Name = "repositoryItemImageComboBoxDateFilterMode";
            // 
            // barButtonItemPrev
            // 
            resources.ApplyResources(this.barButtonItemPrev, "barButtonItemPrev");
            this.barButtonItemPrev.Id = 10;
            this.barButtonItemPrev.ImageOptions.ImageIndex = 1;
            this.barButtonItemPrev.Name = "barButtonItemPrev";
            this.barButtonItemPrev.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemPrev_ItemClick);
            // 
            // barEditItemPeriod
            // 
            resources.ApplyResources(this.barEditItemPeriod, "barEditItemPeriod");
            this.barEditItemPeriod.Edit = this.repositoryItemComboBoxPeriod;
            this.barEditItemPeriod.Id = 11;
            this.barEditItemPeriod.Name = "barEditItemPeriod";
            // 
            // repositoryItemComboBoxPeriod
            // 
            resources.ApplyResources(this.repositoryItemComboBoxPeriod, "repositoryItemComboBoxPeriod");
            this.repositoryItemComboBoxPeriod.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBoxPeriod.Buttons"))))});
            this.repositoryItemComboBoxPeriod.Name = "repositoryItemComboBoxPeriod";
            this.repositoryItemComboBoxPeriod.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // barButtonItemNext
            // 
            resources.ApplyResources(this.barButtonItemNext, "barButtonItemNext");
            this.barButtonItemNext.Id = 12;
            this.barButtonItemNext.ImageOptions.ImageIndex = 2;
            this.barButtonItemNext.Name = "barButtonItemNext";
            this.barButtonItemNext.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemNext_ItemClick);
            // 
            // barEditItemFilters
            // 
            resources.ApplyResources(this.barEditItemFilters, "barEditItemFilters");
            this.barEditItemFilters.Edit = this.repositoryItemComboBoxFilters;
            this.barEditItemFilters.Id = 13;
            this.barEditItemFilters.Name = "barEditItemFilters";
            this.barEditItemFilters.EditValueChanged += new System.EventHandler(this.barEditItemFilters_EditValueChanged);
            // 
            // repositoryItemComboBoxFilters
            // 
            this.repositoryItemComboBoxFilters.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            resources.ApplyResources(this.repositoryItemComboBoxFilters, "repositoryItemComboBoxFilters");
            this.repositoryItemComboBoxFilters.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBoxFilters.Buttons"))))});
            this.repositoryItemComboBoxFilters.DropDownRows = 18;
            this.repositoryItemComboBoxFilters.Name = "repositoryItemComboBoxFilters";
            this.repositoryItemComboBoxFilters.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // barButtonItemEditFilter
            // 
            resources.ApplyResources(this.barButtonItemEditFilter, "barButtonItemEditFilter");
            this.barButtonItemEditFilter.Id = 14;
            this.barButtonItemEditFilter.ImageOptions.ImageIndex = 0;
            this.barButtonItemEditFilter.Name = "barButtonItemEditFilter";
            this.barButtonItemEditFilter.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemEditFilter_ItemClick);
            // 
            // barCheckItemOpenPositionMode
            // 
            resources.ApplyResources(this.barCheckItemOpenPositionMode, "barCheckItemOpenPositionMode");
            this.barCheckItemOpenPositionMode.Id = 18;
            this.barCheckItemOpenPositionMode.Name = "barCheckItemOpenPositionMode";
            this.barCheckItemOpenPositionMode.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            this.barCheckItemOpenPositionMode.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItemOpenPositionsOnly_CheckedChanged);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager;
            // 
            // imageCollection
            // 
            resources.ApplyResources(this.imageCollection, "imageCollection");
            this.imageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection.ImageStream")));
            this.imageCollection.Images.SetKeyName(0, "funnel.png");
            this.imageCollection.Images.SetKeyName(1, "navigate_left.png");
            this.imageCollection.Images.SetKeyName(2, "navigate_right.png");
            this.imageCollection.Images.SetKeyName(3, "funnel.png_144DPI");
            this.imageCollection.Images.SetKeyName(4, "navigate_left.png_144DPI");
            this.imageCollection.Images.SetKeyName(5, "navigate_right.png_144DPI");
            this.imageCollection.Images.SetKeyName(6, "funnel.png_192DPI");
            this.imageCollection.Images.SetKeyName(7, "navigate_left.png_192DPI");
            this.imageCollection.Images.SetKeyName(8, "navigate_right.png_192DPI");
            this.imageCollection.IsDpiAware = DevExpress.Utils.DefaultBoolean.False;
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // repositoryItemTextEdit2
            // 
            resources.ApplyResources(this.repositoryItemTextEdit2, "repositoryItemTextEdit2");
            this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            // 
            // repositoryItemTextEdit3
            // 
            resources.ApplyResources(this.repositoryItemTextEdit3, "repositoryItemTextEdit3");
            this.repositoryItemTextEdit3.Name = "repositoryItemTextEdit3";
            // 
            // FilterBarBaseDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("FilterBarBaseDockContent.Appearance.BackColor")));
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("FilterBarBaseDockContent.Appearance.Font")));
            this.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("FilterBarBaseDockContent.Appearance.ForeColor")));
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.Appearance.Options.UseForeColor = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.LookAndFeel.SkinName = "DevExpress Dark Style";
            this.Name = "FilterBarBaseDockContent";
            this.Controls.SetChildIndex(this.barDockControlTop, 0);
            this.Controls.SetChildIndex(this.barDockControlBottom, 0);
            this.Controls.SetChildIndex(this.barDockControlRight, 0);
            this.Controls.SetChildIndex(this.barDockControlLeft, 0);
            this.Controls.SetChildIndex(this.progressPanel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxDateIntervals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBoxDateFilterMode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxFilters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Disposes the designer component container, if one was created, before the base class
        /// disposes the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
