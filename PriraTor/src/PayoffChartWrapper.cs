/*
 * Sets up a chart control as a profit-and-loss area chart plotted against the underlying price.
 * Point labels, crosshair labels and value-axis labels are formatted as currency. The currency
 * symbol comes from the first OptionsRisk in the chart's data source and falls back to the master
 * account's base currency. A culture is built for each symbol by cloning the base format culture,
 * and it is cached in a dictionary. Clone copies the chart control, configures the copy and copies
 * the positions.
 */
using System;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.Calculation;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

public sealed class PayoffChartWrapper : ChartHostBase, ICloneable
{
    /// <summary>
    /// Keyed by currency symbol. Entries are never removed, so the cache gains one culture for each
    /// distinct symbol seen.
    /// </summary>
    private readonly Dictionary<string, CultureInfo> _formatCultures = new Dictionary<string, CultureInfo>();

    public PayoffChartWrapper()
    {
    }

    public PayoffChartWrapper(ChartControl control) : base(control)
    {
    }

    object ICloneable.Clone()
    {
        // A wrapper without a chart control clones to a blank wrapper, and no positions are
        // copied.
        var model = new PayoffChartWrapper();
        if (this.GetChartControl() != null)
        {
            var other = this.GetChartControl().Clone() as ChartControl;
            if (other != null)
            {
                model.SetChartControl(other);
                // The copy gets its own series and handlers, but those handlers are bound to this
                // wrapper and its culture cache, not to the clone.
                this.ConfigureChart(other);
            }
            model.SetPositions(this.GetPositions());
        }
        return model;
    }

    private void ChartControl_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
    {
        // Only the elements of the first crosshair group are relabeled.
        if (e.CrosshairElementGroups.Any())
        {
            foreach (CrosshairElement item in e.CrosshairElementGroups.First().CrosshairElements)
            {
                double arg = item.SeriesPoint.NumericalArgument;
                string str = arg.ToString();
                // The price is written with the current culture's default number format, and the
                // value is written as currency in the point's culture.
                item.LabelElement.Text = string.Format("{0}: {1}, {2}: {3}", StringResources.GetPvUnderlyingPrice(), str, item.Series.Name, item.SeriesPoint.Values[0].ToString("C", this.GetFormatCulture(sender)));
            }
        }
    }

    private void ChartControl_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
    {
        e.LabelText = e.SeriesPoint.Values[0].ToString("C", this.GetFormatCulture(sender));
    }

    private CultureInfo GetFormatCulture(object sender)
    {
        ChartControl cc = sender as ChartControl;
        // The account's base currency is looked up first and serves as the fallback symbol.
        string currenSymbol = AppState.Resolve<IAccountDatabaseService>().MasterAccount().BaseCurrency;
        if (cc != null)
        {
            // The data source is cast to an OptionsRisk array, and the currency of its first
            // element decides the symbol.
            OptionsRisk source = ArrayHelper.FirstOrDefault<OptionsRisk>((OptionsRisk[]) cc.DataSource);
            if (source != null)
            {
                currenSymbol = source.Currency;
            }
        }
        if (!this._formatCultures.ContainsKey(currenSymbol))
        {
            // The base culture is cloned so that changing the symbol leaves the shared culture
            // alone. For example, "EUR" yields a copy that formats 12.5 with "C" using EUR in the
            // base culture's currency pattern.
            CultureInfo provider = (CultureInfo) AppState.BaseFormatCulture.Clone();
            provider.NumberFormat.CurrencySymbol = currenSymbol;
            this._formatCultures[currenSymbol] = provider;
        }
        return this._formatCultures[currenSymbol];
    }

    private void ChartControl_CustomDrawAxis(object sender, CustomDrawAxisLabelEventArgs e)
    {
        ChartControl cc = sender as ChartControl;
        // Only value-axis labels are rewritten; argument-axis labels keep their default text.
        if ((cc != null) && (e.Item.Axis == this.GetValueAxis(cc)))
        {
            if (e.Item.AxisValue is double)
            {
                double amount = (double) e.Item.AxisValue;
                e.Item.Text = amount.ToString("C", this.GetFormatCulture(sender));
            }
        }
    }

    protected override void ConfigureChart(ChartControl ch)
    {
        ch.Dock = DockStyle.Fill;
        ch.CrosshairEnabled = DefaultBoolean.True;
        ch.CacheToMemory = true;
        ch.PaletteBaseColorNumber = 0;
        ch.Font = new Font("Tahoma", 10f);
        ch.Legend.AlignmentHorizontal = LegendAlignmentHorizontal.Left;
        ch.Legend.AlignmentVertical = LegendAlignmentVertical.Top;
        Series series = new Series(StringResources.GetPvPnl(), ViewType.Area)
        {
            ArgumentDataMember = "StockPrice"
        };
        // Each data item supplies StockPrice as the argument and PnL as the value.
        series.ValueDataMembers.AddRange(new string[] { "PnL" });
        ch.Series.Clear();
        ch.Series.Add(series);

        AxisBase argAxis = this.GetArgumentAxis(ch);
        AxisBase valueAxis = this.GetValueAxis(ch);
        ch.CustomDrawSeriesPoint += new CustomDrawSeriesPointEventHandler(this.ChartControl_CustomDrawSeriesPoint);
        ch.CustomDrawCrosshair += new CustomDrawCrosshairEventHandler(this.ChartControl_CustomDrawCrosshair);
        ch.CustomDrawAxisLabel += new CustomDrawAxisLabelEventHandler(this.ChartControl_CustomDrawAxis);
        // Axis titles, ranges and zoom settings are applied only when both axes are found.
        if ((argAxis != null) && (valueAxis != null))
        {
            argAxis.Interlaced = true;
            argAxis.DateTimeScaleOptions.WorkdaysOnly = true;
            if (valueAxis is Axis)
            {
                ((Axis)valueAxis).Title.Visibility = DefaultBoolean.True;
                ((Axis)valueAxis).Title.Text = StringResources.GetPvPnl();
            }
            if (argAxis is Axis)
            {
                ((Axis)argAxis).Title.Visibility = DefaultBoolean.True;
                ((Axis)argAxis).Title.Text = StringResources.GetPvUnderlyingPrice();
            }
            argAxis.VisualRange.Auto = true;
            valueAxis.VisualRange.Auto = true;
            valueAxis.WholeRange.Auto = true;
            // Zero stays inside the value range, so the line where profit turns to loss is always
            // on screen.
            valueAxis.WholeRange.AlwaysShowZeroLevel = true;
            XYDiagram d = ch.Diagram as XYDiagram;
            if (d != null)
            {
                d.EnableAxisXZooming = true;
                d.EnableAxisXScrolling = true;
                d.EnableAxisYZooming = true;
                d.EnableAxisYScrolling = true;
            }
        }
    }
}
