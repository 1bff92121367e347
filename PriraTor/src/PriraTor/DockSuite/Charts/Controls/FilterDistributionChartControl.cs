/*
 * Draws a bar chart of profit and loss per saved filter. OnRedraw totals the matching positions
 * for each filter on a worker task (GetFiltersPL, then GetFilteredPL). It then binds the result on
 * _UIScheduler, either as one PnL bar series or as stacked profit and absolute-loss series,
 * depending on the Stacked setting. If the calculation fails, the error is shown through
 * UiFeedbackHost instead. UseNetPnL switches both the title and which position profit field is
 * summed, and FilterData is the per-filter total that the series read by property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DomainModel;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class FilterDistributionChartControl : StackedXtraChartBaseControl<FilterDistributionChartSettings>
    {
        private readonly IContainer components = default(IContainer);

        public FilterDistributionChartControl( ISettingsService settingsService ) : base( settingsService )
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the data off the calling thread and binds it afterwards. The returned task
        /// completes only once the bind or the error report has run, so a caller awaiting it sees
        /// the finished chart.
        /// </summary>
        protected override Task OnRedraw()
        {
            // Captured on the calling thread because the worker below runs on a pool thread whose
            // UI culture may differ.
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            // The title is resolved here, before the worker starts, so it uses the caller's
            // culture.
            var title = $"{ (_SpecificSettings.UseNetPnL ? StringResources.GetChFilterDistributionNet() : StringResources.GetChFilterDistribution()) }";

            var calculateTask = Task.Factory.StartNew( () =>
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture; // Resolve localization problems in Culture
                var data = GetFiltersPL();
                // Checked after the calculation with the same token the task was started with, so
                // a cancellation during it ends the task as cancelled and nothing is bound.
                AppState.CancellationToken.ThrowIfCancellationRequested();
                return data;
            }, AppState.CancellationToken );

            // Runs only when the calculation finished normally. Its own token is None, so it is
            // never cancelled separately, and _UIScheduler runs the chart changes on that
            // scheduler rather than on the worker thread.
            var runTask = calculateTask.ContinueWith( o =>
            {
                // Stacked mode shows each part as a share of the bar, so the Y axis becomes
                // Percent; otherwise it shows amounts as Price.
                if( _SpecificSettings.Stacked )
                {
                    _YAxisType = AxisType.Percent;
                    BindStackedChart( title, o.Result );
                }
                else
                {
                    _YAxisType = AxisType.Price;
                    BindNormalChart( title, o.Result );
                }
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler );

            // Runs only when the calculation threw; a cancellation is neither success nor fault,
            // so neither continuation runs then.
            var faultTask = calculateTask.ContinueWith( ( result ) =>
            {
                UiFeedbackHost.ShowExceptionReport( result.Exception );
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler );

            // Completes when both continuations have run or been cancelled, so the one whose
            // condition fails does not end the wait early. After a cancellation both are
            // cancelled, so this completes at once.
            var completedTask = Task.Factory.ContinueWhenAll( new []
            {
                runTask, faultTask
            }, tasks => { } );

            return completedTask;
        }

        /// <summary>
        /// Every specific-setting change triggers a full redraw; the task is not awaited, so this
        /// returns before the chart is rebound.
        /// </summary>
        protected override void ReloadSpecificSettings( string propertyName = "" )
        {
            var drawTask = OnRedraw();
        }

        /// <summary>
        /// One bar per filter, whose height is PnL (Profit + Loss); for example, Profit 50 and Loss
        /// -20 give a bar of 30.
        /// </summary>
        private void BindNormalChart( string title, FilterData[] dataSource )
        {
            Title = title;

            var series = new Series( Title, ViewType.Bar );
            series.DataSource = dataSource;
            series.ArgumentDataMember = "FilterName";
            series.ValueDataMembers.AddRange( new[] { "PnL" } );

            // Old series are cleared first, so repeated redraws do not pile up series.
            _Chart.Series.Clear();
            _Chart.Series.Add( series );
            // Without a diagram, the series stays bound but the axis title and base settings are
            // skipped.
            if (_Chart.Diagram == null)
                return;
            ((XYDiagram)_Chart.Diagram).AxisX.Title.Text = title;

            SetChartBaseSettings( (XYDiagram)_Chart.Diagram );
            ReloadCommonSettings();
        }

        /// <summary>
        /// Two stacked series share the filter names as arguments. The loss series uses LossAbs
        /// because Loss is zero or negative, so both parts stack upward. With Profit 50 and Loss
        /// -20, the parts are 50 and 20, and the {VP:P1} labels show their share of the stack as
        /// 71.4% and 28.6%.
        /// </summary>
        private void BindStackedChart( string title, FilterData[] dataSource )
        {
            Title = title;

            var profitSeries = new Series( StringResources.GetChProfit(), ViewType.StackedBar );
            profitSeries.DataSource = dataSource;
            profitSeries.ArgumentDataMember = "FilterName";
            profitSeries.ValueDataMembers.AddRange( new[] { "Profit" } );
            profitSeries.Tag = STACK_PROFIT;
            profitSeries.Label.TextPattern = "{VP:P1}";

            var lossSeries = new Series( StringResources.GetChLoss(), ViewType.StackedBar );
            lossSeries.DataSource = dataSource;
            lossSeries.ArgumentDataMember = "FilterName";
            lossSeries.ValueDataMembers.AddRange( new[] { "LossAbs" } );

            _Chart.Series.Clear();
            lossSeries.Tag = STACK_LOSS;
            lossSeries.Label.TextPattern = "{VP:P1}";

            _Chart.Series.Add( profitSeries );
            _Chart.Series.Add( lossSeries );

            if (_Chart.Diagram == null)
                return;
            ((XYDiagram)_Chart.Diagram).AxisX.Title.Text = title;

            SetChartBaseSettings( (XYDiagram)_Chart.Diagram );
            ReloadCommonSettings();
        }

        /// <summary>
        /// Results are keyed by filter name, so two filters with the same name produce one entry,
        /// and the later filter overwrites the earlier one.
        /// </summary>
        private FilterData[] GetFiltersPL()
        {
            var result = new Dictionary<string, FilterData>();
            // Positions are fetched once and reused for every filter.
            var positions = _DataProvider.FilterPositions();

            foreach( var filter in FilterSettings.All )
            {
                // if 'filter include all' OR this is not default filter
                if( _SpecificSettings.IncludeDefaultFilters
                  || !filter.IsGlobal )
                {
                    result[filter.Name] = GetFilteredPL( filter, positions );
                }
            }

            return result.Values.ToArray();
        }

        /// <summary>
        /// Splits the matching positions' profit into a positive Profit sum and a Loss sum of zero
        /// or less. A position at exactly 0 goes to Loss and changes nothing; for example, 50, -20
        /// and 0 give Profit 50 and Loss -20.
        /// </summary>
        private FilterData GetFilteredPL( FilterSettings filter, IEnumerable<Framework.ModelExtension.PositionExt> allPos )
        {
            var data = new FilterData
            {
                FilterName = filter.Name
            };

            foreach( var position in allPos )
            {
                if( filter.IsMatch(position) )
                {
                    // UseNetPnL chooses NetProfitInBase over ProfitInBase, matching the title
                    // chosen in OnRedraw.
                    if( _SpecificSettings.UseNetPnL )
                    {
                        if( position.NetProfitInBase > 0 )
                            data.Profit += position.NetProfitInBase;
                        else
                            data.Loss += position.NetProfitInBase;
                    }
                    else
                    {
                        if( position.ProfitInBase > 0 )
                            data.Profit += position.ProfitInBase;
                        else
                            data.Loss += position.ProfitInBase;
                    }
                }
            }

            return data;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager( typeof( FilterDistributionChartControl ) );
            ((ISupportInitialize)( this._Chart ) ).BeginInit();
            this.SuspendLayout();
            // 
            // FilterDistributionChartControl
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FilterDistributionChartControl";
            ((ISupportInitialize)( this._Chart ) ).EndInit();
            this.ResumeLayout( false );

        }

        #region Inner classes

        /// <summary>
        /// Per-filter totals. The chart series bind to FilterName, PnL, Profit and LossAbs by
        /// string name, so renaming these properties would break the binding.
        /// </summary>
        private class FilterData
        {
            private string _filterName;
            private decimal _profit;
            private decimal _loss;

            public string FilterName { get => _filterName; set => _filterName = value; }
            public decimal Profit { get => _profit; set => _profit = value; }
            public decimal Loss { get => _loss; set => _loss = value; }
            /// <summary>
            /// PnL and LossAbs are computed on each read, so they always follow the current sums.
            /// </summary>
            public decimal PnL => Profit + Loss;
            public decimal LossAbs => Math.Abs( Loss );
        }

        #endregion
    }
}
