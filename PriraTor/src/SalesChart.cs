/*
 * Plots a single running profit-and-loss line over dates on a chart control and shows every money
 * value as currency in AppState.BaseFormatCulture. ConfigureChart swaps in that series, hooks
 * three custom-draw handlers for point labels, crosshair text and Y-axis labels, then sets axis
 * ranges and zooming. Cloning copies the chart control, reconfigures the copy and carries the
 * trading operations over.
 */
using System;
using System.Linq;

public sealed class SalesChart : ChartHostBase, ICloneable
{
    public SalesChart()
    {
    }

    public SalesChart(DevExpress.XtraCharts.ChartControl chart) : base(chart)
    {
    }

    #region ICloneable Members

    object ICloneable.Clone()
    {
        var clone = new SalesChart();
        // The clone gets a chart and trading operations only when this instance already holds a
        // chart.
        if (this.GetChart() != null)
        {
            DevExpress.XtraCharts.ChartControl chart = null;
            chart = GetChart().Clone() as DevExpress.XtraCharts.ChartControl;
            if (chart != null)
            {
                clone.SetChart(chart);
                // ConfigureChart clears the copy's series and adds the line series and handlers
                // again.
                ConfigureChart(chart);
            }
            // Trading operations are copied even when the cast above fails, leaving the clone with
            // data but no chart.
            clone.SetTradingOperations(GetTradingOperations());
        }
        return clone;
    }

    #endregion

    void chart_CustomDrawCrosshair(object sender, DevExpress.XtraCharts.CustomDrawCrosshairEventArgs e)
    {
        // Only the first crosshair group is relabelled; with no groups the default text stays.
        if (e.CrosshairElementGroups.Any())
        {
            var group = e.CrosshairElementGroups.First();
            foreach (var element in group.CrosshairElements)
            {
                var dt = element.SeriesPoint.DateTimeArgument;
                var dateStr = dt.ToShortDateString();
                // The date uses the current culture's short form while the amount uses the base
                // culture, e.g. a point of 1234.5 shows the series name, its date and 1234.5 as
                // currency.
                element.LabelElement.Text = String.Format("{0} - {1}: {2}", element.Series.Name, dateStr, element.SeriesPoint.Values[0].ToString("C", AppState.BaseFormatCulture));
            }
        }
    }

    void chart_CustomDrawSeriesPoint(object sender, DevExpress.XtraCharts.CustomDrawSeriesPointEventArgs e)
    {
        // Only the first value is read, matching the single "Value" member bound in
        // ConfigureChart.
        e.LabelText = e.SeriesPoint.Values[0].ToString("C", AppState.BaseFormatCulture);
    }

    void chart_CustomDrawAxisLabel(object sender, DevExpress.XtraCharts.CustomDrawAxisLabelEventArgs e)
    {
        var chart = sender as DevExpress.XtraCharts.ChartControl;
        if (chart != null)
        {
            DevExpress.XtraCharts.AxisBase axisY = GetYAxis(chart);
            // X-axis labels keep their default date text; Y-axis labels with non-double values are
            // also left alone.
            if (e.Item.Axis == axisY)
            {
                if (e.Item.AxisValue is double)
                {
                    double money = (double)e.Item.AxisValue;
                    e.Item.Text = money.ToString("C", AppState.BaseFormatCulture);
                }
            }
        }
    }

    protected override void ConfigureChart(DevExpress.XtraCharts.ChartControl chart)
    {
        // Základní
        chart.Dock = System.Windows.Forms.DockStyle.Fill;
        chart.CrosshairEnabled = DevExpress.Utils.DefaultBoolean.True;
        chart.CacheToMemory = true;
        chart.PaletteBaseColorNumber = 0;
        chart.Font = new System.Drawing.Font("Tahoma", 10.0F);

        // Legenda
        chart.Legend.AlignmentHorizontal = DevExpress.XtraCharts.LegendAlignmentHorizontal.Left;
        chart.Legend.AlignmentVertical = DevExpress.XtraCharts.LegendAlignmentVertical.Top;

        // Série
        var profitSeries = new DevExpress.XtraCharts.Series(StringResources.GetPvRunningPnl(), DevExpress.XtraCharts.ViewType.Line);
        profitSeries.ArgumentDataMember = "Date";
        profitSeries.ValueDataMembers.AddRange(new string[] {"Value"});
        // Clearing first leaves this series as the chart's only one.
        chart.Series.Clear();
        chart.Series.Add(profitSeries);

        // Osy
        DevExpress.XtraCharts.AxisBase axisX = GetXAxis(chart);
        DevExpress.XtraCharts.AxisBase axisY = GetYAxis(chart);
        // Handlers are attached before the axis check, so values are still formatted when axes are
        // missing; each call subscribes them once more.
        chart.CustomDrawSeriesPoint += new DevExpress.XtraCharts.CustomDrawSeriesPointEventHandler(chart_CustomDrawSeriesPoint);
        chart.CustomDrawCrosshair += new DevExpress.XtraCharts.CustomDrawCrosshairEventHandler(chart_CustomDrawCrosshair);
        chart.CustomDrawAxisLabel += new DevExpress.XtraCharts.CustomDrawAxisLabelEventHandler(chart_CustomDrawAxisLabel);

        if (axisX == null || axisY == null)
            return;

        axisX.Interlaced = true;
        // Non-working days are dropped from the date scale.
        axisX.DateTimeScaleOptions.WorkdaysOnly = true;

        if (axisY is DevExpress.XtraCharts.Axis)
        {
            ((DevExpress.XtraCharts.Axis)axisY).Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            ((DevExpress.XtraCharts.Axis)axisY).Title.Text = StringResources.GetPvRunningPnl();
        }

        axisX.VisualRange.Auto = true;
        axisY.VisualRange.Auto = true;
        axisY.WholeRange.Auto = true;
        // Keeps zero on the Y range so gains and losses show against break-even.
        axisY.WholeRange.AlwaysShowZeroLevel = true;

        // Zooming and scrolling are set only on an XY diagram.
        if (chart.Diagram is DevExpress.XtraCharts.XYDiagram)
        {
            var diagram = (DevExpress.XtraCharts.XYDiagram) chart.Diagram;
            diagram.EnableAxisXZooming = true;
            diagram.EnableAxisXScrolling = true;
            diagram.EnableAxisYZooming = true;
            diagram.EnableAxisYScrolling = true;   
        }
    }
}
