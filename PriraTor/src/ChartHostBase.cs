// Base of the chart cells of the position grids (SalesChart, PayoffChartWrapper): a chart control showing the row's data (the cell's edit value), drawn into the cell.
using System;
using System.Drawing;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors.CustomEditor;

/// <summary>
/// Every data setter goes through EditValue, which binds the data to the chart and raises
/// EditValueChanged; Draw renders the chart off screen into a bitmap and paints it at the cell
/// bounds.
/// </summary>
public abstract class ChartHostBase : IAnyControlEdit
{
    private ChartControl chart;
    private object data;

    /// <summary>
    /// Leaves the chart null: until one is supplied, EditValue only stores the data and Draw paints
    /// nothing.
    /// </summary>
    protected ChartHostBase()
    {
    }

    protected ChartHostBase(ChartControl chart)
    {
        this.chart = chart;
        // ConfigureChart runs before the derived constructor body, so an override cannot rely on
        // fields that constructor sets.
        ConfigureChart(chart);
    }

    public event EventHandler EditValueChanged;

    protected abstract void ConfigureChart(ChartControl chart);

    public object EditValue
    {
        get { return data; }
        set
        {
            data = value;
            if (chart != null)
                chart.DataSource = value;
            // Raised on every assignment, even when the same value is set again.
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public ChartControl GetChart() { return chart; }
    /// <summary>
    /// SetChart and SetChartControl only store the chart; they neither call ConfigureChart nor bind
    /// the current data to it.
    /// </summary>
    public void SetChart(ChartControl value) { chart = value; }
    public ChartControl GetChartControl() { return chart; }
    public void SetChartControl(ChartControl value) { chart = value; }

    public object GetTradingOperations() { return data; }
    public void SetTradingOperations(object value) { EditValue = value; }
    public object GetPositions() { return data; }
    public void SetPositions(object value) { EditValue = value; }

    /// <summary>
    /// Null when the chart has no diagram or its diagram is not an XYDiagram.
    /// </summary>
    protected AxisBase GetXAxis(ChartControl chart) { return (chart.Diagram as XYDiagram)?.AxisX; }
    protected AxisBase GetYAxis(ChartControl chart) { return (chart.Diagram as XYDiagram)?.AxisY; }
    protected AxisBase GetArgumentAxis(ChartControl chart) { return GetXAxis(chart); }
    protected AxisBase GetValueAxis(ChartControl chart) { return GetYAxis(chart); }

    public void Draw(Graphics g, Rectangle bounds)
    {
        // A zero or negative size would make the Bitmap constructor throw, so such bounds are
        // skipped.
        if (chart == null || bounds.Width <= 0 || bounds.Height <= 0)
            return;
        // The chart is resized first so it lays itself out for the cell size before being drawn
        // into a bitmap of that size.
        chart.Size = bounds.Size;
        using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height))
        {
            chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bounds.Size));
            g.DrawImage(bitmap, bounds.Location);
        }
    }

    public void Dispose()
    {
        // The host disposes the chart it holds, including one set through SetChart.
        chart?.Dispose();
    }
}
