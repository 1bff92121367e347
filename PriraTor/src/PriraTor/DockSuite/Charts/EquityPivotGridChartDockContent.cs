/*
 * Builds per-account monthly return-on-investment rows from filtered equity snapshots and cash
 * transactions, shows them in a pivot grid, and charts that grid in the lower split panel. ReDraw
 * runs CreateBindingList on a background task inside a calculation scope, then assigns the result
 * to the binding source after the await; the pivot grid binds to that source and the chart binds
 * to the pivot grid. CustomSummary recomputes each ROI cell from the drill-down rows by indexing
 * back into the bound list, so the grid and the list must describe the same rows. Draw handlers
 * colour values by sign, and the splitter position is saved and restored under one state key.
 */
using DevExpress.Utils;
using DevExpress.XtraPivotGrid;
using System;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using PriraTor.Framework.ModelExtension;
using System.Threading.Tasks;

using TDPExtension.Framework;
using PriraTor.Configuration.AppSettings;
using PriraTor.DockPanels;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    internal class EquityPivotGridChartDockContent : ReportBaseDockContent
    {
        private readonly IAccountDatabaseService _AccountDatabaseService;
        private readonly IDatabaseCalculationService _DatabaseCalculationService;
        private readonly ISettingsService _SettingsService;

        /// <summary>
        /// Maps month names in Application.CurrentCulture to 1..12 so CustomFieldSort can order the
        /// Month column by calendar order instead of alphabetically.
        /// </summary>
        private readonly Dictionary<string, int> _MonthNames = new Dictionary<string, int>();

        public EquityPivotGridChartDockContent(IAccountDatabaseService accountDatabaseService,
            IDatabaseCalculationService databaseCalculationService, 
            ISettingsService settingsService, IUpdateService updateService) : base(updateService)
        {
            this._AccountDatabaseService = accountDatabaseService;
            this._DatabaseCalculationService = databaseCalculationService;
            this._SettingsService = settingsService;
            this.InitializeComponent();

            for (int i = 1; i <= 12; i++)
            {
                // The year only serves to build a date; the name depends on the month alone.
                var dt = new DateTime(2014, i, 1);
                _MonthNames[dt.ToString("MMMM", Application.CurrentCulture)] = i;
            }

            // The chart reads its series from the pivot grid, so any change to the grid layout
            // changes the chart.
            this.chartControl1.DataSource = this.pivotGridControl1;

            this.pivotGridControl1.CustomFieldSort += this.pivotGridControl1_CustomFieldSort;
            this.pivotGridControl1.FieldValueDisplayText += this.pivotGridControl1_FieldValueDisplayText;
            this.pivotGridControl1.CustomDrawCell += this.pivotGridControl1_CustomDrawCell;

            // Required because the ROI field's SummaryType is Custom, so its cell values come only
            // from this handler.
            this.pivotGridControl1.CustomSummary += this.pivotGridControl1_CustomSummary;

            this.chartControl1.BoundDataChanged += this.chartControl1_BoundDataChanged;
            this.chartControl1.SeriesTemplate.LegendPointOptions.ValueNumericOptions.Format = DevExpress.XtraCharts.NumericFormat.Percent;
            this.chartControl1.CustomDrawSeriesPoint += this.chartControl1_CustomDrawSeriesPoint;
            this.chartControl1.CustomDrawCrosshair += this.chartControl1_CustomDrawCrosshair;
            this.chartControl1.CustomDrawAxisLabel += this.chartControl1_CustomDrawAxisLabel;
            this.splitContainerControl1.ImplementSaveState();
        }

        private void chartControl1_CustomDrawAxisLabel(object sender, DevExpress.XtraCharts.CustomDrawAxisLabelEventArgs e)
        {
            // Numeric axis values are ratios, so 0.0525 is shown as about 5.25%, with separators
            // taken from the culture.
            if (e.Item.AxisValue is double) e.Item.Text = ((double)e.Item.AxisValue).ToString("P2", AppState.BaseFormatCulture);
        }

        private void chartControl1_CustomDrawCrosshair(object sender, DevExpress.XtraCharts.CustomDrawCrosshairEventArgs e)
        {
            // Only the first group's labels are rewritten, each as series name, argument and value
            // in P2.
            if (e.CrosshairElementGroups.Any())
            {
                var crosshairElementGroup = e.CrosshairElementGroups.First();
                foreach (var crosshairElement in crosshairElementGroup.CrosshairElements)
                {
                    crosshairElement.LabelElement.Text =
                        $"{crosshairElement.Series.Name} - {crosshairElement.SeriesPoint.Argument}:{crosshairElement.SeriesPoint.Values[0].ToString("P2", AppState.BaseFormatCulture)}";
                }
            }
        }

        private void pivotGridControl1_CustomSummary(object sender, PivotGridCustomSummaryEventArgs e)
        {
            // Null until a ReDraw finishes, or after a failed load; the cell then keeps the grid's
            // own value.
            var eq = this.equityPivotDataBindingSource.DataSource as IList<EquityPivotData>;
            if (eq == null) return;

            var list = new List<EquityPivotData>();

            var drillDown = e.CreateDrillDownDataSource();
            if (drillDown.RowCount > 0)
            {
                for (int i = 0; i < drillDown.RowCount; i++)
                {
                    var dataRow = drillDown[i];
                    // ListSourceRowIndex points into the bound list, which is why eq must be the
                    // same list the grid is bound to.
                    list.Add(eq[dataRow.ListSourceRowIndex]);
                }
            }
            // Row value with no column field, such as one year across all months: each account's
            // period return is recomputed from its earliest StartingEquity to its latest
            // EndingEquity, minus all offsets, and the accounts are averaged. Example: start 1000,
            // end 1200, offsets 100 gives (1200 - 1000 - 100) / 1000 = 0.1.
            if (e.ColumnField == null && e.RowField != null)
            {
                // Sorting before GroupBy keeps each group in date order, so First and Last below
                // are the earliest and latest periods.
                Dictionary<string, List<EquityPivotData>> groups = list.OrderBy(p => p.Date).GroupBy(x => x.AccountName).ToDictionary(p => p.Key, v => v.ToList());
                Dictionary<string, decimal> groupsoff = list.GroupBy(x => x.AccountName).ToDictionary(p => p.Key, p => p.Sum(z => z.Offset));
                Dictionary<string, decimal> groupsResult = new Dictionary<string, decimal>();
                foreach (var kv in groups)
                {
                    var first = kv.Value.First();
                    var last = kv.Value.Last();
                    
                    decimal offset;
                    groupsoff.TryGetValue(kv.Key, out offset);
                    // Accounts starting at zero are left out of the average; if every account
                    // does, CustomValue stays unset.
                    if (first.StartingEquity != 0)
                        groupsResult[kv.Key] = Math.Round((last.EndingEquity - first.StartingEquity - offset) / first.StartingEquity, 5);
                }

                if (groupsResult.Count > 0) e.CustomValue = groupsResult.Values.Average();
            }
            else if (e.ColumnField != null && e.RowField == null)
            {
                // A column value with no row field, that is one month in the row grand total,
                // averages the monthly ROIs, which is why that row is labelled as an average.
                e.CustomValue = list.Average(a => a.ROI);
            }
            else if (e.ColumnField != null || e.RowField != null)
            {
                // Reached only when both fields are set, so a normal year-by-month cell sums the
                // ROIs of its rows. With neither field set, no value is assigned.
                e.CustomValue = list.Sum(f => f.ROI);
            }
        }

        private void pivotGridControl1_CustomDrawCell(object sender, PivotCustomDrawCellEventArgs e)
        {
            // Zero counts as profit; cells that are not decimal keep their default colour.
            if (e.Value != null && e.Value is decimal)
            {
                if ((decimal)e.Value >= 0)
                    e.Appearance.ForeColor = ((LookAndFeelSettings)this._SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ProfitColor;
                else
                    e.Appearance.ForeColor = ((LookAndFeelSettings)this._SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).LossColor;
            }
        }

        private void chartControl1_CustomDrawSeriesPoint(object sender, DevExpress.XtraCharts.CustomDrawSeriesPointEventArgs e)
        {
            // Same sign rule as the grid cells, applied to each chart point.
            if ((decimal)e.SeriesPoint.Values[0] >= 0)
                e.SeriesDrawOptions.Color = ((LookAndFeelSettings)this._SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ProfitColor;
            else
                e.SeriesDrawOptions.Color = ((LookAndFeelSettings)this._SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).LossColor;
        }

        private void chartControl1_BoundDataChanged(object sender, EventArgs e)
        {
            // Series are rebuilt from the pivot grid on each rebind, so the percent label format
            // is set again every time.
            foreach (DevExpress.XtraCharts.Series series in this.chartControl1.Series)
            {
                series.Label.PointOptions.ValueNumericOptions.Format = DevExpress.XtraCharts.NumericFormat.Percent;
            }
        }

        private void pivotGridControl1_FieldValueDisplayText(object sender, PivotFieldDisplayTextEventArgs e)
        {
            // Only the row grand total is renamed, because its cells are averages built in
            // CustomSummary.
            if (e.ValueType == PivotGridValueType.GrandTotal && !e.IsColumn)
                e.DisplayText = StringResources.GetReAverage();
        }

        private void pivotGridControl1_CustomFieldSort(object sender, PivotGridCustomFieldSortEventArgs e)
        {
            // Both values must be known month names; otherwise Handled stays false and the grid's
            // default comparison is used.
            if (e.Field == this.pivotGridFieldMonth && e.Value1 != null && e.Value2 != null &&
                this._MonthNames.ContainsKey((string)e.Value1) && this._MonthNames.ContainsKey((string)e.Value2))
            {
                e.Handled = true;
                e.Result = this._MonthNames[(string)e.Value1].CompareTo(this._MonthNames[(string)e.Value2]);
            }
        }

        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);
            // Same key that InitState reads back.
            statesOnly["EquityPivotSplitter"] = this.splitContainerControl1.SplitterPosition.ToString();
        }

        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            base.InitState(statesOnly);
            // The stored text is parsed back to an int and applied to the splitter.
            PriraTorDockBaseUserControl.SafeInvokeStateValue(
                statesOnly,
                "EquityPivotSplitter",
                res => this.splitContainerControl1.SplitterPosition = int.Parse(res),
                false);
        }

        public override void OnFilterChanged()
        {
            this.ReDraw();
        }

        /// <summary>
        /// Loading runs off the UI thread; the assignment after the await resumes on the captured
        /// context, so the grid and chart are updated from there. If loading throws, list stays
        /// null and the binding source is cleared.
        /// </summary>
        protected async override void ReDraw()
        {
            BindingList<EquityPivotData> list = null;
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    // The calculation scope lasts only as long as building the list.
                    using (_DatabaseCalculationService.StartCalculation())
                        list = CreateBindingList();
                }
                catch (Exception e)
                {
                    UiFeedbackHost.ShowExceptionReport(e);
                }
            });
            this.equityPivotDataBindingSource.DataSource = list;
        }

        private BindingList<EquityPivotData> CreateBindingList()
        {
            // Walks each account's snapshots in date order and emits one row per calendar month. A
            // month's starting equity is the last snapshot of the previous month, and its end is
            // that month's last snapshot. Example: Jan 5 = 100, Jan 20 = 110, Feb 3 = 115, Feb 25
            // = 120 gives a January row 100→110 dated Jan 20 and a February row 110→120 dated Feb
            // 25.
            AccountExt[] accounts = _AccountDatabaseService.GetAll();
            var accountsById = accounts.ToDictionary(a => a.ID);
            BindingList<EquityPivotData> list = new BindingList<EquityPivotData>();
            var equities = DataProvider.FilterEquities().ToArray();
            var cashTransactions = DataProvider.FilterCashTransactions().ToArray();

            // No accounts or no equities yields an empty list, not null.
            if (accountsById.Count == 0 || equities.Count() == 0)
                return list;

            // Snapshots are sorted by date within each account; the month-change logic below
            // depends on that order.
            Dictionary<long, List<IEquity>> groups = equities.GroupBy(e => e.AccountID).ToDictionary(k => k.Key, v => v.OrderBy(p => p.Date).ToList());

            foreach (long accountId in groups.Keys)
            {
                // The final snapshot triggers the closing row at the end of the loop. An account
                // with one snapshot yields one row where start equals end.
                IEquity last = groups[accountId].LastOrDefault();
                decimal equityEnd = 0;
                decimal? equityStart = null;
                DateTime? startingDate = null;
                DateTime? previousDate = null;
                if (groups.ContainsKey(accountId))
                {
                    foreach (IEquity eq in groups[accountId])
                    {
                        if (!equityStart.HasValue)
                        {
                            equityStart = eq.Value;
                            startingDate = eq.Date;
                            previousDate = eq.Date;
                        }
                        // The month changed, so the previous month is closed with the last value
                        // seen before this snapshot.
                        if (previousDate.Value.Month != eq.Date.Month)
                        {
                            // Offset sums deposits and withdrawals in base currency within the
                            // period, so ROI leaves out cash moved in or out.
                            list.Add(new EquityPivotData
                            {
                                StartingEquity = equityStart.Value,
                                EndingEquity = equityEnd,
                                Date = previousDate.Value,
                                AccountName = accountsById[accountId].Name,
                                Offset = cashTransactions.Where(ct =>
                                ct.AccountID == accountId
                                && ct.Date >= startingDate.Value
                                && ct.Date <= previousDate.Value
                                && (ct.Type == CashTransactionType.Deposit || ct.Type == CashTransactionType.Withdraw)
                                ).Sum(p => p.ValueInBase)
                            });
                            equityStart = equityEnd;
                            // Moving one tick past the period end keeps a transaction at that
                            // exact time from counting in both months.
                            startingDate = previousDate.Value.AddTicks(1);
                        }
                        if (last == eq)
                        {
                            list.Add(new EquityPivotData
                            {
                                StartingEquity = equityStart.Value,
                                EndingEquity = last.Value,
                                Date = last.Date,
                                AccountName = accountsById[accountId].Name,
                                Offset = cashTransactions.Where(ct =>
                                ct.AccountID == accountId
                                && ct.Date >= startingDate.Value
                                && ct.Date <= last.Date
                                && (ct.Type == CashTransactionType.Deposit || ct.Type == CashTransactionType.Withdraw)
                                ).Sum(p => p.ValueInBase)
                            });
                        }
                        // Updated only after the checks, so at a month change equityEnd still
                        // holds the previous snapshot's value.
                        equityEnd = eq.Value;
                        previousDate = eq.Date;
                    }
                }
            }
            return list;
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // Removes the save-state hook the constructor attached to the splitter.
            this.splitContainerControl1.RemoveSaveState();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Year goes in the row area, Month in the column area with custom sort, and ROI in the
        /// data area with a custom summary and P2 format. AccountName gets no area assignment here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::PriraTor.DockSuite.Charts.EquityPivotGridChartDockContent));
            DevExpress.XtraPivotGrid.PivotGridCustomTotal pivotGridCustomTotal1 = new DevExpress.XtraPivotGrid.PivotGridCustomTotal();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.pivotGridControl1 = new DevExpress.XtraPivotGrid.PivotGridControl();
            this.equityPivotDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.pivotGridFieldAccountName = new DevExpress.XtraPivotGrid.PivotGridField();
            this.pivotGridFieldYear = new DevExpress.XtraPivotGrid.PivotGridField();
            this.pivotGridFieldROI = new DevExpress.XtraPivotGrid.PivotGridField();
            this.pivotGridFieldMonth = new DevExpress.XtraPivotGrid.PivotGridField();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.chartControl1 = new DevExpress.XtraCharts.ChartControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pivotGridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.equityPivotDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // progressPanel1
            // 
            this.progressPanel1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.BackColor")));
            this.progressPanel1.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.ForeColor")));
            this.progressPanel1.Appearance.Options.UseBackColor = true;
            this.progressPanel1.Appearance.Options.UseForeColor = true;
            // 
            // splitContainerControl1
            // 
            resources.ApplyResources(this.splitContainerControl1, "splitContainerControl1");
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.pivotGridControl1);
            resources.ApplyResources(this.splitContainerControl1.Panel1, "splitContainerControl1.Panel1");
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.chartControl1);
            resources.ApplyResources(this.splitContainerControl1.Panel2, "splitContainerControl1.Panel2");
            this.splitContainerControl1.SplitterPosition = 297;
            // 
            // pivotGridControl1
            // 
            this.pivotGridControl1.DataSource = this.equityPivotDataBindingSource;
            resources.ApplyResources(this.pivotGridControl1, "pivotGridControl1");
            this.pivotGridControl1.Fields.AddRange(new DevExpress.XtraPivotGrid.PivotGridField[] {
            this.pivotGridFieldAccountName,
            this.pivotGridFieldYear,
            this.pivotGridFieldROI,
            this.pivotGridFieldMonth});
            this.pivotGridControl1.Name = "pivotGridControl1";
            this.pivotGridControl1.OptionsChartDataSource.ProvideColumnGrandTotals = true;
            this.pivotGridControl1.OptionsChartDataSource.ProvideDataByColumns = false;
            this.pivotGridControl1.OptionsChartDataSource.UpdateDelay = 500;
            this.pivotGridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1});
            // 
            // equityPivotDataBindingSource
            // 
            this.equityPivotDataBindingSource.DataSource = typeof(EquityPivotGridChartDockContent.EquityPivotData);
            // 
            // pivotGridFieldAccountName
            // 
            this.pivotGridFieldAccountName.AreaIndex = 0;
            resources.ApplyResources(this.pivotGridFieldAccountName, "pivotGridFieldAccountName");
            this.pivotGridFieldAccountName.FieldName = "AccountName";
            this.pivotGridFieldAccountName.Name = "pivotGridFieldAccountName";
            // 
            // pivotGridFieldYear
            // 
            this.pivotGridFieldYear.Area = DevExpress.XtraPivotGrid.PivotArea.RowArea;
            this.pivotGridFieldYear.AreaIndex = 0;
            resources.ApplyResources(this.pivotGridFieldYear, "pivotGridFieldYear");
            this.pivotGridFieldYear.FieldName = "Year";
            this.pivotGridFieldYear.Name = "pivotGridFieldYear";
            // 
            // pivotGridFieldROI
            // 
            this.pivotGridFieldROI.Area = DevExpress.XtraPivotGrid.PivotArea.DataArea;
            this.pivotGridFieldROI.AreaIndex = 0;
            resources.ApplyResources(this.pivotGridFieldROI, "pivotGridFieldROI");
            this.pivotGridFieldROI.CellFormat.FormatString = "P2";
            this.pivotGridFieldROI.CellFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            pivotGridCustomTotal1.SummaryType = DevExpress.Data.PivotGrid.PivotSummaryType.Average;
            this.pivotGridFieldROI.CustomTotals.AddRange(new DevExpress.XtraPivotGrid.PivotGridCustomTotal[] {
            pivotGridCustomTotal1});
            this.pivotGridFieldROI.FieldName = "ROI";
            this.pivotGridFieldROI.Name = "pivotGridFieldROI";
            this.pivotGridFieldROI.SummaryType = DevExpress.Data.PivotGrid.PivotSummaryType.Custom;
            this.pivotGridFieldROI.ToolTips.ValueText = resources.GetString("pivotGridFieldROI.ToolTips.ValueText");
            // 
            // pivotGridFieldMonth
            // 
            this.pivotGridFieldMonth.Area = DevExpress.XtraPivotGrid.PivotArea.ColumnArea;
            this.pivotGridFieldMonth.AreaIndex = 0;
            resources.ApplyResources(this.pivotGridFieldMonth, "pivotGridFieldMonth");
            this.pivotGridFieldMonth.CellFormat.FormatString = "MMMM";
            this.pivotGridFieldMonth.CellFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.pivotGridFieldMonth.FieldName = "Month";
            this.pivotGridFieldMonth.Name = "pivotGridFieldMonth";
            this.pivotGridFieldMonth.SortMode = DevExpress.XtraPivotGrid.PivotSortMode.Custom;
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.DisplayFormat.FormatString = "c";
            this.repositoryItemTextEdit1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // chartControl1
            // 
            resources.ApplyResources(this.chartControl1, "chartControl1");
            this.chartControl1.Name = "chartControl1";
            this.chartControl1.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            // 
            // EquityPivotGridChartDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerControl1);
            this.Name = "EquityPivotGridChartDockContent";
            this.Controls.SetChildIndex(this.splitContainerControl1, 0);
            this.Controls.SetChildIndex(this.progressPanel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pivotGridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.equityPivotDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).EndInit();
            this.ResumeLayout(false);

        }


        private System.ComponentModel.IContainer components;
        private DevExpress.XtraPivotGrid.PivotGridControl pivotGridControl1;
        private System.Windows.Forms.BindingSource equityPivotDataBindingSource;
        private PivotGridField pivotGridFieldAccountName;
        private PivotGridField pivotGridFieldYear;
        private PivotGridField pivotGridFieldROI;
        private PivotGridField pivotGridFieldMonth;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraCharts.ChartControl chartControl1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;

        /// <summary>
        /// One row per account and month period; Year and Month are derived from Date for the pivot
        /// fields.
        /// </summary>
        public class EquityPivotData
        {
            private DateTime _Date;
            private decimal _StartingEquity;
            private decimal _EndingEquity;
            private decimal _Offset;
            private string _AccountName;

            public DateTime Date
            {
                get { return _Date; }
                set { _Date = value; }
            }

            public string Year
            {
                get { return this.Date.Year.ToString(); }
            }

            public string Month
            {
                // Uses the current thread culture; only names that match _MonthNames keys get
                // calendar sorting.
                get { return this.Date.ToString("MMMM"); }
            }

            /// <summary>
            /// Hidden from the binding's field list, but CustomSummary reads it directly.
            /// </summary>
            [Browsable(false)]
            public decimal StartingEquity
            {
                get { return _StartingEquity; }
                set { _StartingEquity = value; }
            }

            [Browsable(false)]
            public decimal EndingEquity
            {
                get { return _EndingEquity; }
                set { _EndingEquity = value; }
            }

            public decimal Offset
            {
                get { return _Offset; }
                set { _Offset = value; }
            }

            /// <summary>
            /// Example: start 1000, end 1100, offset 50 gives (1100 - 1000 - 50) / 1000 = 0.05,
            /// rounded to five places. A zero start returns 0 instead of dividing.
            /// </summary>
            public decimal ROI
            {
                get
                {
                    if (StartingEquity != 0)
                    {
                        return Math.Round((EndingEquity - StartingEquity - Offset) / StartingEquity, 5);
                    }
                    return 0;
                }
            }

            public string AccountName
            {
                get { return _AccountName; }
                set { _AccountName = value; }
            }
        }
    }
}
