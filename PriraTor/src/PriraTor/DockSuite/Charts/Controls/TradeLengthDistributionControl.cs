/*
 * Draws a bar chart of positions grouped by how long they were held, with separate profit, loss
 * and flat series. OnRedraw runs the distribution engine over the data provider's filtered
 * positions and rewrites each bucket's argument into a localized label. It then binds three plain
 * bar series to the results and sets up the axes. ReloadSpecificSettings works on the series that
 * OnRedraw left in the chart. It applies the stacked or side-by-side view, the coloring mode and
 * the flat series' visibility, and swaps each series' value member between profit/loss and count.
 * The string tags set in OnRedraw are how ReloadSpecificSettings tells the three series apart.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class TradeLengthDistributionControl : XtraChartBaseControl<TradeLengthDistributionChartSettings>
    {
        /// <summary>
        /// Tags are compared as strings in ReloadSpecificSettings, so each series needs a distinct
        /// tag value; the text itself is never shown.
        /// </summary>
        private const string PROFIT_SERIES_TAG = "Profit";
        private const string LOSS_SERIES_TAG = "Loss";
        private const string FLAT_SERIES_TAG = "Tag";
        private IContainer components;
        /// <summary>
        /// One engine instance is kept and reused by every redraw.
        /// </summary>
        private PriraTor.Framework.Calculation.Reports.TradeLengthDistribution _Engine = new PriraTor.Framework.Calculation.Reports.TradeLengthDistribution();

        public TradeLengthDistributionControl(ISettingsService settingsService) : base(settingsService)
        {
            InitializeComponent();
            // The X axis is qualitative because Localize turns every bucket into a text label
            // rather than a number or date.
            this._XAxisType = AxisType.Qualitative;
            this._YAxisType = AxisType.Price;
            this._UseOwnColoring = true;
        }

        /// <summary>
        /// In the designer there is no position data, so nothing is drawn.
        /// </summary>
        protected override Task OnRedraw()
        {
            if (base.DesignMode)
            {
                return Task.CompletedTask;
            }
            // Old series are removed first; otherwise each redraw would add another set of three
            // series.
            this._Chart.Series.Clear();

            // Localize must run before the lists are bound so that the chart reads the label text
            // from Argument, not the engine's original values.
            PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.Result result = this._Engine.Calculate(this._DataProvider.FilterPositions());
            this.Localize(result.Profit);
            this.Localize(result.Loss);
            this.Localize(result.Flat);
            // All three start as plain Bar views with no explicit color; stacking, colors and flat
            // visibility come only from ReloadSpecificSettings.
            Series profitSeries = new Series(StringResources.GetTlcProfit(), ViewType.Bar);
            profitSeries.Tag = PROFIT_SERIES_TAG;
            Series lossSeries = new Series(StringResources.GetTlcLoss(), ViewType.Bar);
            lossSeries.Tag = LOSS_SERIES_TAG;
            Series flatSeries = new Series(StringResources.GetTlcFlat(), ViewType.Bar);
            flatSeries.Tag = FLAT_SERIES_TAG;

            profitSeries.DataSource = result.Profit;
            profitSeries.ArgumentDataMember = "Argument";
            // Every series starts on the "Value" member. ReloadSpecificSettings reads
            // ValueDataMembers[0] to decide whether to switch to "Count", so it needs this entry
            // to exist.
            profitSeries.ValueDataMembers.AddRange(new string[] { "Value" });
            lossSeries.DataSource = result.Loss;
            lossSeries.ArgumentDataMember = "Argument";
            lossSeries.ValueDataMembers.AddRange(new string[] { "Value" });
            flatSeries.DataSource = result.Flat;
            flatSeries.ArgumentDataMember = "Argument";
            flatSeries.ValueDataMembers.AddRange(new string[] { "Value" });
            this._Chart.Series.Add(profitSeries);
            this._Chart.Series.Add(lossSeries);
            this._Chart.Series.Add(flatSeries);

            // The cast throws if the diagram is not an XYDiagram. The null check only covers a
            // chart that has no diagram yet, and in that case the title is not set either.
            XYDiagram diagram = (XYDiagram) this._Chart.Diagram;
            if (diagram != null)
            {
                diagram.AxisX.Title.Text = StringResources.GetChPositionHoldingTime();
                diagram.AxisX.Title.Visibility=DefaultBoolean.True;
                diagram.AxisX.VisualRange.Auto = true;
                diagram.AxisY.Title.Text = StringResources.GetChProfitLoss();
                diagram.AxisY.Title.Visibility = DefaultBoolean.True;
                diagram.AxisY.VisualRange.Auto = true;
                diagram.AxisY.WholeRange.Auto = true;
                // Keeps zero on the Y axis so that profit bars and loss bars are measured from the
                // same baseline.
                diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;

                diagram.EnableAxisXZooming = true;
                diagram.EnableAxisXScrolling = true;
                diagram.EnableAxisYZooming = true;
                diagram.EnableAxisYScrolling = true;

                this.Title = StringResources.GetChTradeLengthDistribution();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Overwrites Argument in place for each item with the label for its BarElement. For
        /// example, an item in the OneHour bucket gets GetTlcOneHour(). Any value not listed,
        /// including longer-than-a-year buckets, falls through to the multi-year label. An empty
        /// list leaves nothing to change.
        /// </summary>
        private void Localize(List<PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.Data> data)
        {
            foreach (PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.Data item in data)
            {
                switch (item.BarElement)
                {
                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.OneMin:
                        item.Argument = StringResources.GetTlcOneMin();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.TwoMin:
                        item.Argument = StringResources.GetTlcTwoMins();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.FiveMin:
                        item.Argument = StringResources.GetTlcFiveMins();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.Fifteen:
                        item.Argument = StringResources.GetTlcFifteen();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.OneHour:
                        item.Argument = StringResources.GetTlcOneHour();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.FourHour:
                        item.Argument = StringResources.GetTlcFourHour();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.Oneday:
                        item.Argument = StringResources.GetTlcOneDay();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.OneWeek:
                        item.Argument = StringResources.GetTlcOneWeek();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.OneMonth:
                        item.Argument = StringResources.GetTlcOneMonth();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.ThreeMonth:
                        item.Argument = StringResources.GetTlcThreeMonth();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.HalfYear:
                        item.Argument = StringResources.GetTlcHalfYear();
                        break;

                    case PriraTor.Framework.Calculation.Reports.TradeLengthDistribution.BarElements.Year:
                        item.Argument = StringResources.GetTlcYear();
                        break;

                    default:
                        item.Argument = StringResources.GetTlcMultiYear();
                        break;
                }
            }
        }

        /// <summary>
        /// Runs over whatever series are currently in the chart. If called before OnRedraw has
        /// added any, it does nothing.
        /// </summary>
        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            foreach (Series series in this._Chart.Series)
            {
                series.ChangeView(_SpecificSettings.StackBar ? ViewType.StackedBar : ViewType.Bar);
                // With user-specific coloring, profit and loss get the colors from settings. With
                // default coloring, they get the class defaults. In both cases the flat series
                // keeps whatever color it already had. Any other coloring state clears the
                // explicit color on every series, the flat one included.
                if (_SpecificSettings.ColoringState == TreeState.SpecificSettings)
                {
                    if ((string)series.Tag == PROFIT_SERIES_TAG)
                        series.View.Color = _SpecificSettings.ProfitColor;

                    if ((string)series.Tag == LOSS_SERIES_TAG)
                        series.View.Color = _SpecificSettings.LossColor;
                }
                else if (_SpecificSettings.ColoringState == TreeState.Default)
                {
                    if ((string)series.Tag == PROFIT_SERIES_TAG)
                        series.View.Color = ProfitColorDefault;
                    if ((string)series.Tag == LOSS_SERIES_TAG)
                        series.View.Color = LossColorDefault;
                }
                else
                {
                    series.View.Color = Color.Empty;
                }
                if ((string)series.Tag == FLAT_SERIES_TAG)
                {
                    series.Visible = _SpecificSettings.PlotFlatSeries;
                }

                // Checking the current member makes the swap happen once per change of the Count
                // setting. For example, with Count on and the member "Value", it becomes "Count"
                // and the Y title becomes the number label. Turning Count off reverses this.
                // Repeated calls with the same setting change nothing. The diagram must be an
                // XYDiagram at this point.
                if (_SpecificSettings.Count && series.ValueDataMembers[0] == "Value")
                {
                    series.ValueDataMembers.Clear();
                    series.ValueDataMembers.AddRange(new[] { "Count" });
                    // This is set once per series but always to the same value, so the result does
                    // not depend on how many series there are.
                    _YAxisType = AxisType.Qualitative;
                    ((XYDiagram)_Chart.Diagram).AxisY.Title.Text = StringResources.GetChNumber();
                }
                if (!_SpecificSettings.Count && series.ValueDataMembers[0] == "Count")
                {
                    series.ValueDataMembers.Clear();
                    series.ValueDataMembers.AddRange(new[] { "Value" });
                    _YAxisType = AxisType.Price;
                    ((XYDiagram)_Chart.Diagram).AxisY.Title.Text = StringResources.GetChProfitLoss();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is created in InitializeComponent and is disposed only on
            // an explicit dispose.
            if ((disposing && (components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
