// Stand-in for DevExpress (DevExpress.XtraCharts): a chart control that draws its series' points with GDI+ (bars, lines, areas, points, pies; 3D views as 2D).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraCharts.Printing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraCharts.Printing
{
	public enum PrintImageFormat { Bitmap, Metafile }
	public enum PrintSizeMode { None, Stretch, Zoom }
}

namespace DevExpress.XtraCharts.Native
{
	public static class ChartNativeMarker { }
}

namespace DevExpress.XtraCharts.Designer
{
	/// <summary>The chart designer: shows the chart's series in a property grid.</summary>
	public class ChartDesigner
	{
		readonly ChartControl chart;
		public ChartDesigner(ChartControl chart) { this.chart = chart; }
		public DialogResult ShowDialog()
		{
			using (var f = new Form { Text = "Chart Designer", Width = 500, Height = 500 })
			{
				f.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = chart });
				var r = f.ShowDialog();
				chart.Invalidate();
				return r;
			}
		}
	}
}

namespace DevExpress.XtraCharts
{
	public enum ViewType { Bar, StackedBar, FullStackedBar, SideBySideStackedBar, SideBySideFullStackedBar, Pie, Doughnut, Funnel, Point, Bubble, Line, StepLine, Spline, ScatterLine, SwiftPlot, Area, StepArea, SplineArea, StackedArea, StackedSplineArea, FullStackedArea, FullStackedSplineArea, RangeArea, Stock, CandleStick, SideBySideRangeBar, RangeBar, SideBySideGantt, Gantt, RadarPoint, RadarLine, RadarArea, PolarPoint, PolarLine, PolarArea, Bar3D, StackedBar3D, FullStackedBar3D, ManhattanBar, Pie3D, Doughnut3D, Line3D, StepLine3D, Area3D, StackedArea3D, FullStackedArea3D, Spline3D, SplineArea3D }
	public enum ScaleType { Qualitative, Numerical, DateTime, Auto }
	public enum DateTimeMeasureUnit { Millisecond, Second, Minute, Hour, Day, Week, Month, Quarter, Year }
	public enum DateTimeGridAlignment { Millisecond, Second, Minute, Hour, Day, Week, Month, Quarter, Year }
	public enum ScaleMode { Automatic, Continuous, Manual }
	public enum AggregateFunction { None, Average, Sum, Minimum, Maximum, Count, Histogram, Financial }
	public enum ChartTitleDockStyle { Top, Bottom, Left, Right }
	public enum LegendAlignmentHorizontal { Left, LeftOutside, Center, Right, RightOutside }
	public enum LegendAlignmentVertical { Top, TopOutside, Center, Bottom, BottomOutside }
	public enum LegendDirection { TopToBottom, BottomToTop, LeftToRight, RightToLeft }
	public enum NumericFormat { General, Scientific, FixedPoint, Currency, Percent, Number }
	public enum DashStyle { Empty, Solid, Dash, Dot, DashDot, DashDotDot }
	public enum FillMode { Empty, Solid, Gradient, Hatch }
	public enum PieSeriesLabelPosition { Inside, Outside, TwoColumns, Radial, Tangent }
	public enum BarSeriesLabelPosition { Auto, Top, Center, InsideEnd, InsideBase }
	public enum ResolveOverlappingMode { None, Default, HideOverlapped, JustifyAroundPoint, JustifyAllAroundPoint }
	public enum CrosshairSnapMode { NearestArgument, NearestValue }
	public enum StringAlignmentMode { Near, Center, Far }

	public class ValueDataMemberCollection : Collection<string>
	{
		public void AddRange(params string[] members) { foreach (var m in members) Add(m); }
		public string[] ToArray() => this.ToList().ToArray();
	}

	/// <summary>One point: an argument (text, number or date) and its values.</summary>
	public class SeriesPoint
	{
		public SeriesPoint() { Values = new double[] { 0 }; }
		public SeriesPoint(object argument, params double[] values) { SetArgument(argument); Values = values ?? new double[0]; }
		public SeriesPoint(object argument, params object[] values) { SetArgument(argument); Values = values.Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToArray(); }
		public SeriesPoint(double argument, params double[] values) : this((object)argument, values) { }
		public SeriesPoint(DateTime argument, params double[] values) : this((object)argument, values) { }
		internal void SetArgument(object argument)
		{
			ArgumentObject = argument;
			if (argument is DateTime d) { DateTimeArgument = d; NumericalArgument = d.ToOADate(); }
			else if (argument is IConvertible && !(argument is string) && !(argument is Enum) && !(argument is bool)) NumericalArgument = Convert.ToDouble(argument, CultureInfo.InvariantCulture);
			Argument = Convert.ToString(argument, CultureInfo.CurrentCulture);
		}
		internal object ArgumentObject;
		public string Argument { get; set; }
		public double NumericalArgument { get; set; }
		public DateTime DateTimeArgument { get; set; }
		public double[] Values { get; set; }
		public object Tag { get; set; }
		public Color Color { get; set; }
		public bool IsEmpty { get; set; }
		public Series Series { get; internal set; }
		public double GetValue(ValueLevel level) => Values.Length > (int)level ? Values[(int)level] : 0;
	}
	public enum ValueLevel { Value, Value_1, Value_2, Low, High, Open, Close }
	public class SeriesPointCollection : Collection<SeriesPoint>
	{
		public void AddRange(SeriesPoint[] points) { foreach (var p in points) Add(p); }
		/// <summary>
		/// Both calls do nothing in this stub, and adding points never repaints the chart by
		/// itself. DevExpress holds change notifications between BeginUpdate and EndUpdate and then
		/// refreshes once.
		/// </summary>
		public void BeginUpdate() { }
		public void EndUpdate() { }
	}

	public class NumericOptions
	{
		public NumericFormat Format { get; set; }
		public int Precision { get; set; } = 2;
		internal string Apply(double v) => Format == NumericFormat.Percent ? v.ToString("P" + Precision) : Format == NumericFormat.Currency ? v.ToString("C" + Precision) : Format == NumericFormat.FixedPoint ? v.ToString("F" + Precision) : Format == NumericFormat.Number ? v.ToString("N" + Precision) : Format == NumericFormat.Scientific ? v.ToString("E" + Precision) : v.ToString("G");
	}
	public class DateTimeOptions
	{
		public string FormatString { get; set; }
	}
	public class PointOptions
	{
		public NumericOptions ValueNumericOptions { get; } = new NumericOptions();
	}
	public class ChartElement : ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public object Tag { get; set; }
	}

	/// <summary>The text drawn at a point; TextPattern uses {A} (argument), {V} (value), {S} (series) and {VP} (percent).</summary>
	public class SeriesLabelBase : ChartElement
	{
		public string TextPattern { get; set; } = "";
		public Font Font { get; set; } = new Font("Tahoma", 8);
		public Color TextColor { get; set; }
		public Color BackColor { get; set; }
		public DefaultBoolean LineVisibility { get; set; } = DefaultBoolean.Default;
		public int LineLength { get; set; } = 10;
		public bool Visible { get; set; } = true;
		public PointOptions PointOptions { get; } = new PointOptions();
		public BorderOptions Border { get; } = new BorderOptions();
		internal string Format(SeriesPoint p, Series s, double percent)
		{
			if (string.IsNullOrEmpty(TextPattern)) return p.Values.Length > 0 ? p.Values[0].ToString("G", CultureInfo.CurrentCulture) : "";
			return Pattern.Apply(TextPattern, p, s, percent);
		}
	}
	public class SideBySideBarSeriesLabel : SeriesLabelBase { public BarSeriesLabelPosition Position { get; set; } }
	public class StackedBarSeriesLabel : SideBySideBarSeriesLabel { }
	public class FullStackedBarSeriesLabel : SideBySideBarSeriesLabel { }
	public class PointSeriesLabel : SeriesLabelBase { }
	/// <summary>
	/// This stub never reads Position or ColumnIndent. Pie labels are always centred at 1.2 times
	/// the radius from the middle, just outside the slice, and bar labels sit just above the bar
	/// top. LineVisibility, LineLength, BackColor and Border are not drawn either, while DevExpress
	/// uses all of these.
	/// </summary>
	public class PieSeriesLabel : SeriesLabelBase { public PieSeriesLabelPosition Position { get; set; } public int ColumnIndent { get; set; } }
	public class BorderOptions { public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default; public Color Color { get; set; } }
	public class AreaSeriesLabel : PointSeriesLabel { }

	static class Pattern
	{
		/// <summary>Replaces {A}, {V}, {S}, {VP} with optional :format, e.g. "{V:P0}".</summary>
		public static string Apply(string pattern, SeriesPoint p, Series s, double percent)
		{
			return System.Text.RegularExpressions.Regex.Replace(pattern, @"\{(A|V|S|VP|VP)(?::([^}]*))?\}", m =>
			{
				string f = m.Groups[2].Success ? m.Groups[2].Value : null;
				switch (m.Groups[1].Value)
				{
					case "A": return p.ArgumentObject is IFormattable fa && f != null ? fa.ToString(f, CultureInfo.CurrentCulture) : p.Argument;
					case "S": return s?.Name ?? "";
					case "VP": return percent.ToString(f ?? "P0", CultureInfo.CurrentCulture);
					default: return p.Values.Length == 0 ? "" : p.Values[0].ToString(f ?? "G", CultureInfo.CurrentCulture);
				}
			});
		}
	}

	public class LineStyle
	{
		/// <summary>
		/// This stub reads DashStyle only for constant lines, where Dash and Dot map to GDI+ styles
		/// and DashDot and DashDotDot come out solid. Series lines are always solid and use only
		/// Thickness.
		/// </summary>
		public DashStyle DashStyle { get; set; } = DashStyle.Solid;
		public int Thickness { get; set; } = 2;
	}
	public class MarkerOptions
	{
		public int Size { get; set; } = 8;
		public Color Color { get; set; }
		public DefaultBoolean Visible { get; set; } = DefaultBoolean.Default;
	}
	public class FillStyle
	{
		public FillMode FillMode { get; set; }
	}

	/// <summary>How a series is drawn.</summary>
	public abstract class SeriesViewBase : ChartElement
	{
		public Color Color { get; set; }
		internal abstract ViewType Kind { get; }
		internal bool IsPie => Kind == ViewType.Pie || Kind == ViewType.Doughnut || Kind == ViewType.Pie3D || Kind == ViewType.Doughnut3D || Kind == ViewType.Funnel;
		internal bool IsRadar => Kind.ToString().StartsWith("Radar") || Kind.ToString().StartsWith("Polar");
		internal bool Is3D => Kind.ToString().EndsWith("3D") || Kind == ViewType.ManhattanBar;
		internal bool IsBar => Kind.ToString().Contains("Bar") || Kind == ViewType.Gantt || Kind == ViewType.SideBySideGantt;
		internal bool IsStacked => Kind.ToString().Contains("Stacked");
		internal bool IsFull => Kind.ToString().Contains("FullStacked");
		internal bool IsArea => Kind.ToString().Contains("Area");
		internal bool IsPoint => Kind == ViewType.Point || Kind == ViewType.Bubble || Kind == ViewType.RadarPoint || Kind == ViewType.PolarPoint;
		internal bool IsStep => Kind.ToString().StartsWith("Step");
		internal bool IsRange => Kind == ViewType.RangeBar || Kind == ViewType.SideBySideRangeBar || Kind == ViewType.RangeArea || Kind == ViewType.Gantt || Kind == ViewType.SideBySideGantt;
		internal bool IsFinancial => Kind == ViewType.Stock || Kind == ViewType.CandleStick;
	}
	/// <summary>A line drawn over a series from its values, such as a moving average.</summary>
	public abstract class Indicator : ChartElement
	{
		public string Name { get; set; }
		public bool Visible { get; set; } = true;
		public bool ShowInLegend { get; set; }
		public Color Color { get; set; }
		internal abstract List<PointF> Compute(List<PointF> values);
	}
	public class SimpleMovingAverage : Indicator
	{
		public int PointsCount { get; set; } = 5;
		internal override List<PointF> Compute(List<PointF> v)
		{
			var r = new List<PointF>();
			for (int i = PointsCount - 1; i < v.Count; i++) r.Add(new PointF(v[i].X, v.Skip(i - PointsCount + 1).Take(PointsCount).Average(p => p.Y)));
			return r;
		}
	}
	public class IndicatorCollection : Collection<Indicator>
	{
		public void AddRange(Indicator[] indicators) { foreach (var i in indicators) Add(i); }
	}
	public abstract class XYDiagram2DSeriesViewBase : SeriesViewBase
	{
		public IndicatorCollection Indicators { get; } = new IndicatorCollection();
		/// <summary>
		/// This stub never reads these axes, so every series is plotted on the diagram's primary
		/// axes. DevExpress plots a series against the secondary axis assigned here.
		/// </summary>
		public Axis AxisX { get; set; }
		public Axis AxisY { get; set; }
	}
	public abstract class XYDiagram3DSeriesViewBase : SeriesViewBase { }
	public class BarSeriesView : XYDiagram2DSeriesViewBase
	{
		internal ViewType kind = ViewType.Bar;
		internal override ViewType Kind => kind;
		public double BarWidth { get; set; } = 0.6;
		/// <summary>
		/// This stub never reads FillStyle or Transparency for bars, so bars are always filled
		/// solid and opaque, while DevExpress applies both.
		/// </summary>
		public FillStyle FillStyle { get; } = new FillStyle();
		public int Transparency { get; set; }
	}
	public class SideBySideBarSeriesView : BarSeriesView { }
	public class StackedBarSeriesView : BarSeriesView { public StackedBarSeriesView() { kind = ViewType.StackedBar; } }
	public class FullStackedBarSeriesView : BarSeriesView { public FullStackedBarSeriesView() { kind = ViewType.FullStackedBar; } }
	public class SideBySideRangeBarSeriesView : BarSeriesView { public SideBySideRangeBarSeriesView() { kind = ViewType.SideBySideRangeBar; } }
	public class LineSeriesView : XYDiagram2DSeriesViewBase
	{
		internal ViewType kind = ViewType.Line;
		internal override ViewType Kind => kind;
		public LineStyle LineStyle { get; } = new LineStyle();
		public DefaultBoolean MarkerVisibility { get; set; } = DefaultBoolean.Default;
	}
	public class StepLineSeriesView : LineSeriesView { public StepLineSeriesView() { kind = ViewType.StepLine; } }
	public class SplineSeriesView : LineSeriesView { public SplineSeriesView() { kind = ViewType.Spline; } }
	public class ScatterLineSeriesView : LineSeriesView { public ScatterLineSeriesView() { kind = ViewType.ScatterLine; } }
	public class PointSeriesView : XYDiagram2DSeriesViewBase
	{
		internal override ViewType Kind => ViewType.Point;
	}
	public class AreaSeriesView : XYDiagram2DSeriesViewBase
	{
		internal ViewType kind = ViewType.Area;
		internal override ViewType Kind => kind;
		public int Transparency { get; set; } = 135;
		public DefaultBoolean MarkerVisibility { get; set; } = DefaultBoolean.Default;
		public FillStyle FillStyle { get; } = new FillStyle();
	}
	public class StackedAreaSeriesView : AreaSeriesView { public StackedAreaSeriesView() { kind = ViewType.StackedArea; } }
	public class FullStackedAreaSeriesView : AreaSeriesView { public FullStackedAreaSeriesView() { kind = ViewType.FullStackedArea; } }
	public class StepAreaSeriesView : AreaSeriesView { public StepAreaSeriesView() { kind = ViewType.StepArea; } }
	public class SplineAreaSeriesView : AreaSeriesView { public SplineAreaSeriesView() { kind = ViewType.SplineArea; } }
	public class RangeAreaSeriesView : AreaSeriesView { public RangeAreaSeriesView() { kind = ViewType.RangeArea; } }
	public class CandleStickSeriesView : XYDiagram2DSeriesViewBase { internal override ViewType Kind => ViewType.CandleStick; }
	public class StockSeriesView : XYDiagram2DSeriesViewBase { internal override ViewType Kind => ViewType.Stock; }
	public class PieSeriesView : SeriesViewBase
	{
		internal ViewType kind = ViewType.Pie;
		internal override ViewType Kind => kind;
		public int HoleRadiusPercent { get; set; }
	}
	public class DoughnutSeriesView : PieSeriesView { public DoughnutSeriesView() { kind = ViewType.Doughnut; HoleRadiusPercent = 60; } }
	public class Pie3DSeriesView : PieSeriesView { public Pie3DSeriesView() { kind = ViewType.Pie3D; } }
	public class RadarSeriesView : SeriesViewBase { internal ViewType kind = ViewType.RadarLine; internal override ViewType Kind => kind; }
	/// <summary>The 3D views, drawn in their 2D form.</summary>
	public class Generic3DSeriesView : XYDiagram3DSeriesViewBase { internal ViewType kind; internal override ViewType Kind => kind; public int Transparency { get; set; } }
	public class Bar3DSeriesView : Generic3DSeriesView { public Bar3DSeriesView() { kind = ViewType.Bar3D; } }
	public class Line3DSeriesView : Generic3DSeriesView { public Line3DSeriesView() { kind = ViewType.Line3D; } }
	public class Area3DSeriesView : Generic3DSeriesView { public Area3DSeriesView() { kind = ViewType.Area3D; } }

	static class Views
	{
		public static SeriesViewBase Create(ViewType t)
		{
			switch (t)
			{
				case ViewType.Bar: return new SideBySideBarSeriesView();
				// SideBySideStackedBar shares the plain stacked view in this stub, so all stacked
				// bar series pile into one column per argument. DevExpress keeps separate stacks
				// for separate stack groups.
				case ViewType.StackedBar: case ViewType.SideBySideStackedBar: return new StackedBarSeriesView();
				case ViewType.FullStackedBar: case ViewType.SideBySideFullStackedBar: return new FullStackedBarSeriesView();
				case ViewType.RangeBar: case ViewType.SideBySideRangeBar: case ViewType.Gantt: case ViewType.SideBySideGantt: return new SideBySideRangeBarSeriesView();
				// Funnel falls back to a pie view in this stub, so funnel series are drawn as pie
				// slices, not as a funnel shape.
				case ViewType.Pie: case ViewType.Funnel: return new PieSeriesView();
				case ViewType.Doughnut: return new DoughnutSeriesView();
				// Pie3DSeriesView keeps HoleRadiusPercent at 0, so a Doughnut3D series is drawn as
				// a full flat pie with no hole.
				case ViewType.Pie3D: case ViewType.Doughnut3D: return new Pie3DSeriesView();
				// Bubble becomes a plain point view in this stub. Every point gets the same
				// 8-pixel marker, and the weight value that DevExpress uses for bubble size is
				// ignored.
				case ViewType.Point: case ViewType.Bubble: return new PointSeriesView();
				case ViewType.Line: case ViewType.SwiftPlot: return new LineSeriesView();
				case ViewType.StepLine: return new StepLineSeriesView();
				case ViewType.Spline: return new SplineSeriesView();
				case ViewType.ScatterLine: return new ScatterLineSeriesView();
				case ViewType.Area: return new AreaSeriesView();
				case ViewType.StepArea: return new StepAreaSeriesView();
				case ViewType.SplineArea: return new SplineAreaSeriesView();
				case ViewType.StackedArea: case ViewType.StackedSplineArea: return new StackedAreaSeriesView();
				case ViewType.FullStackedArea: case ViewType.FullStackedSplineArea: return new FullStackedAreaSeriesView();
				case ViewType.RangeArea: return new RangeAreaSeriesView();
				case ViewType.Stock: return new StockSeriesView();
				case ViewType.CandleStick: return new CandleStickSeriesView();
				// Radar and polar kinds get a RadarDiagram, but DrawXY still plots them on
				// rectangular axes instead of the circular grid DevExpress draws.
				case ViewType.RadarPoint: case ViewType.RadarLine: case ViewType.RadarArea: case ViewType.PolarPoint: case ViewType.PolarLine: case ViewType.PolarArea: return new RadarSeriesView { kind = t };
				default: return new Generic3DSeriesView { kind = t };
			}
		}
	}

	public class SeriesBase : ChartElement
	{
		SeriesViewBase view = new SideBySideBarSeriesView();
		SeriesLabelBase label = new SideBySideBarSeriesLabel();
		public SeriesViewBase View { get { return view; } set { view = value ?? view; } }
		public SeriesLabelBase Label { get { return label; } set { label = value ?? label; } }
		public string ArgumentDataMember { get; set; } = "";
		public ValueDataMemberCollection ValueDataMembers { get; } = new ValueDataMemberCollection();
		public ScaleType ArgumentScaleType { get; set; } = ScaleType.Auto;
		public ScaleType ValueScaleType { get; set; } = ScaleType.Numerical;
		DefaultBoolean labelsVisibility = DefaultBoolean.Default;
		public DefaultBoolean LabelsVisibility { get { return labelsVisibility; } set { labelsVisibility = value; (this as Series)?.Owner?.Invalidate(); } }
		public PointOptions LegendPointOptions { get; } = new PointOptions();
		public PointOptions PointOptions { get; } = new PointOptions();
		/// <summary>
		/// The drawing code in this stub never reads ToolTipPointPattern, LegendPointOptions,
		/// PointOptions or ShowInLegend. DevExpress uses them for tooltips, legend text and whether
		/// a series appears in the legend.
		/// </summary>
		public string ToolTipPointPattern { get; set; }
		public bool CheckableInLegend { get; set; } = true;
		public bool CheckedInLegend { get; set; } = true;
		public DefaultBoolean ShowInLegend { get; set; } = DefaultBoolean.Default;
		public bool Visible { get; set; } = true;
		public void ChangeView(ViewType viewType) { View = Views.Create(viewType); if (View is PieSeriesView) Label = new PieSeriesLabel(); }
	}
	public class SeriesTemplate : SeriesBase { }

	/// <summary>A named set of points, given directly or read from DataSource by ArgumentDataMember and ValueDataMembers.</summary>
	public class Series : SeriesBase
	{
		public Series() { }
		public Series(string name, ViewType viewType) { Name = name; ChangeView(viewType); }
		public string Name { get; set; } = "";
		public object DataSource { get; set; }
		public SeriesPointCollection Points { get; } = new SeriesPointCollection();
		/// <summary>
		/// This stub never reads Legend, so every series goes into the chart's single legend. In
		/// DevExpress a series can be shown in another legend.
		/// </summary>
		public Legend Legend { get; set; }
		public string LegendText { get; set; }
		internal ChartControl Owner;
		/// <summary>The points drawn: the Points collection, or those built from the data source.</summary>
		internal List<SeriesPoint> Bound(object fallbackSource)
		{
			var src = DataSource ?? fallbackSource;
			if (src == null || string.IsNullOrEmpty(ArgumentDataMember) || ValueDataMembers.Count == 0) { foreach (var p in Points) p.Series = this; return Points.ToList(); }
			var list = ListBindingHelper.GetList(src) as IEnumerable;
			var r = new List<SeriesPoint>();
			if (list == null) return r;
			PropertyDescriptorCollection props = null;
			foreach (var row in list)
			{
				props = props ?? TypeDescriptor.GetProperties(row);
				var a = props.Find(ArgumentDataMember, true)?.GetValue(row);
				var vals = ValueDataMembers.Select(m => { var v = props.Find(m, true)?.GetValue(row); try { return v == null || v is DBNull ? 0 : Convert.ToDouble(v, CultureInfo.InvariantCulture); } catch (Exception) { return 0; } }).ToArray();
				var p = new SeriesPoint(a, vals) { Tag = row, Series = this };
				r.Add(p);
			}
			return r;
		}
		public override string ToString() => Name;
	}
	public class SeriesCollection : Collection<Series>
	{
		readonly ChartControl owner;
		internal SeriesCollection(ChartControl owner) { this.owner = owner; }
		public Series this[string name] => this.FirstOrDefault(s => s.Name == name);
		public void AddRange(Series[] series) { foreach (var s in series) Add(s); }
		protected override void InsertItem(int index, Series item) { item.Owner = owner; base.InsertItem(index, item); owner.Invalidate(); }
		protected override void ClearItems() { base.ClearItems(); owner.Invalidate(); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); owner.Invalidate(); }
	}

	public class ChartTitle : ChartElement
	{
		public string Text { get; set; } = "";
		public string[] Lines { get { return Text.Split('\n'); } set { Text = string.Join("\n", value); } }
		public ChartTitleDockStyle Dock { get; set; }
		public DefaultBoolean Visibility { get; set; } = DefaultBoolean.True;
		public Font Font { get; set; } = new Font("Tahoma", 12);
		public Color TextColor { get; set; }
		public StringAlignment Alignment { get; set; } = StringAlignment.Center;
		public bool WordWrap { get; set; }
	}
	public class ChartTitleCollection : Collection<ChartTitle>
	{
		public void AddRange(ChartTitle[] titles) { foreach (var t in titles) Add(t); }
	}
	public class Legend : ChartElement
	{
		public string Name { get; set; }
		public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;
		public LegendAlignmentHorizontal AlignmentHorizontal { get; set; } = LegendAlignmentHorizontal.RightOutside;
		public LegendAlignmentVertical AlignmentVertical { get; set; }
		public LegendDirection Direction { get; set; }
		public bool UseCheckBoxes { get; set; }
		public Font Font { get; set; } = new Font("Tahoma", 8);
		public Color TextColor { get; set; }
		public Color BackColor { get; set; }
	}

	public class AxisTitle : ChartElement
	{
		public string Text { get; set; } = "";
		public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;
		public Font Font { get; set; } = new Font("Tahoma", 9);
		public StringAlignment Alignment { get; set; } = StringAlignment.Center;
	}
	public class AxisLabel : ChartElement
	{
		public string TextPattern { get; set; } = "";
		public Font Font { get; set; } = new Font("Tahoma", 8);
		public Color TextColor { get; set; }
		public bool Visible { get; set; } = true;
		public NumericOptions NumericOptions { get; } = new NumericOptions();
	}
	public class RangeBase
	{
		public bool Auto { get; set; } = true;
		/// <summary>
		/// This stub never reads SideMarginsValue or AutoSideMargins. The value axis always gets 5%
		/// padding, and the argument axis gets the margin DrawXY chooses.
		/// </summary>
		public double SideMarginsValue { get; set; }
		public bool AutoSideMargins { get; set; } = true;
		public object MinValue { get; set; }
		public object MaxValue { get; set; }
		public void SetMinMaxValues(object min, object max) { MinValue = min; MaxValue = max; Auto = false; }
	}
	public class VisualRange : RangeBase { }
	public class WholeRange : RangeBase
	{
		public bool AlwaysShowZeroLevel { get; set; } = true;
	}
	public class DateTimeScaleOptions
	{
		public DateTimeMeasureUnit MeasureUnit { get; set; } = DateTimeMeasureUnit.Day;
		public AggregateFunction AggregateFunction { get; set; } = AggregateFunction.Average;
		public ScaleMode ScaleMode { get; set; }
		/// <summary>
		/// This stub never reads WorkdaysOnly, so weekends keep their space on a date axis.
		/// DevExpress skips non-working days when it is set.
		/// </summary>
		public bool WorkdaysOnly { get; set; }
	}
	public class NumericScaleOptions
	{
		public ScaleMode ScaleMode { get; set; } = ScaleMode.Continuous;
		public AggregateFunction AggregateFunction { get; set; }
	}
	public class GridLines
	{
		public bool Visible { get; set; } = true;
		public Color Color { get; set; }
		public LineStyle LineStyle { get; } = new LineStyle();
	}
	public class ConstantLineTitle : ChartElement
	{
		public string Text { get; set; } = "";
		public bool Visible { get; set; } = true;
		public Font Font { get; set; } = new Font("Tahoma", 8);
		public Color TextColor { get; set; }
	}
	public class ConstantLine : ChartElement
	{
		public ConstantLine() { }
		public ConstantLine(string name) { Name = name; Title.Text = name; }
		public ConstantLine(string name, object axisValue) : this(name) { AxisValue = axisValue; }
		public string Name { get; set; }
		public object AxisValue { get; set; }
		public Color Color { get; set; } = Color.DarkRed;
		public LineStyle LineStyle { get; } = new LineStyle { Thickness = 1 };
		public ConstantLineTitle Title { get; } = new ConstantLineTitle();
		public bool ShowInLegend { get; set; }
		/// <summary>
		/// This stub never reads ShowBehind or ShowInLegend. Constant lines are always drawn after
		/// the series, on top of them, and are never listed in the legend.
		/// </summary>
		public bool ShowBehind { get; set; }
		public bool Visible { get; set; } = true;
		public string LegendText { get; set; }
	}
	public class ConstantLineCollection : Collection<ConstantLine>
	{
		public void AddRange(ConstantLine[] lines) { foreach (var l in lines) Add(l); }
	}
	/// <summary>
	/// This stub stores strips but never draws them, while DevExpress shades the band between
	/// MinLimit and MaxLimit.
	/// </summary>
	public class Strip : ChartElement
	{
		public Strip() { }
		public Strip(string name, object min, object max) { Name = name; MinLimit.AxisValue = min; MaxLimit.AxisValue = max; }
		public string Name { get; set; }
		public Color Color { get; set; } = Color.FromArgb(40, Color.Gray);
		public StripLimit MinLimit { get; } = new StripLimit();
		public StripLimit MaxLimit { get; } = new StripLimit();
		public bool Visible { get; set; } = true;
	}
	public class StripLimit { public object AxisValue { get; set; } public bool Enabled { get; set; } = true; }
	public class StripCollection : Collection<Strip>
	{
		public void AddRange(Strip[] strips) { foreach (var s in strips) Add(s); }
	}

	/// <summary>An axis: titles, labels, ranges, scale options and the lines drawn across it.</summary>
	public class AxisBase : ChartElement
	{
		public AxisTitle Title { get; } = new AxisTitle();
		public AxisLabel Label { get; } = new AxisLabel();
		public VisualRange VisualRange { get; } = new VisualRange();
		public WholeRange WholeRange { get; } = new WholeRange();
		public DateTimeScaleOptions DateTimeScaleOptions { get; } = new DateTimeScaleOptions();
		public GridLines GridLines { get; } = new GridLines();
		public bool Interlaced { get; set; }
		public Color InterlacedColor { get; set; } = Color.FromArgb(245, 245, 245);
		public bool Logarithmic { get; set; }
		public double LogarithmicBase { get; set; } = 10;
		public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;
		/// <summary>
		/// The drawing code in this stub never reads Visibility, Visible or the label's Visible, so
		/// axis lines and labels are always drawn.
		/// </summary>
		public bool Visible { get { return Visibility != DefaultBoolean.False; } set { Visibility = value ? DefaultBoolean.True : DefaultBoolean.False; } }
		/// <summary>
		/// This stub never reads Reverse, so values always grow upward and to the right. DevExpress
		/// flips the axis when Reverse is set.
		/// </summary>
		public bool Reverse { get; set; }
		public Color Color { get; set; } = Color.Gray;
		public string Name { get; set; }
	}
	public class Axis : AxisBase
	{
		public ConstantLineCollection ConstantLines { get; } = new ConstantLineCollection();
		public StripCollection Strips { get; } = new StripCollection();
	}
	public class Axis2D : Axis { }
	public class AxisX : Axis2D { }
	public class AxisY : Axis2D { }
	public class Axis3D : AxisBase { }
	public class AxisX3D : Axis3D { }
	public class AxisY3D : Axis3D { }
	public class RadarAxis : AxisBase { }
	public class RadarAxisX : RadarAxis { }
	public class RadarAxisY : RadarAxis { }
	public class SecondaryAxisY : AxisY { }
	public class SecondaryAxisYCollection : Collection<SecondaryAxisY> { }

	public abstract class Diagram : ChartElement { }
	public class SimpleDiagram : Diagram { }
	public class SimpleDiagram3D : SimpleDiagram { }
	public class XYDiagram2D : Diagram
	{
		/// <summary>
		/// This stub only stores these switches and handles no wheel or drag input. DevExpress lets
		/// the user zoom and scroll the axes when they are on.
		/// </summary>
		public bool EnableAxisXZooming { get; set; }
		public bool EnableAxisXScrolling { get; set; }
		public bool EnableAxisYZooming { get; set; }
		public bool EnableAxisYScrolling { get; set; }
	}
	public class XYDiagram : XYDiagram2D
	{
		public AxisX AxisX { get; } = new AxisX();
		public AxisY AxisY { get; } = new AxisY();
		/// <summary>
		/// This stub never reads Rotated, so arguments always run along the horizontal axis.
		/// DevExpress swaps the axes when Rotated is true.
		/// </summary>
		public bool Rotated { get; set; }
	}
	public class XYDiagram3D : Diagram
	{
		public AxisX3D AxisX { get; } = new AxisX3D();
		public AxisY3D AxisY { get; } = new AxisY3D();
	}
	public class RadarDiagram : Diagram
	{
		public RadarAxisX AxisX { get; } = new RadarAxisX();
		public RadarAxisY AxisY { get; } = new RadarAxisY();
	}

	public class CrosshairOptions
	{
		public bool ShowArgumentLine { get; set; } = true;
		public bool ShowValueLine { get; set; }
		public bool ShowArgumentLabels { get; set; }
		public bool ShowValueLabels { get; set; }
	}
	public class ChartOptionsPrint
	{
		public PrintSizeMode SizeMode { get; set; }
		public PrintImageFormat ImageFormat { get; set; }
	}

	public class DrawOptions { public Color Color { get; set; } }
	public class BarDrawOptions : DrawOptions { public FillStyle FillStyle { get; } = new FillStyle(); }
	public class LineDrawOptions : DrawOptions { }
	public class PointDrawOptions : DrawOptions { }
	public class AreaDrawOptions : DrawOptions { }
	public class PieDrawOptions : DrawOptions { }
	public class CustomDrawSeriesPointEventArgs : EventArgs
	{
		internal CustomDrawSeriesPointEventArgs(Series s, SeriesPoint p, DrawOptions o, string label) { Series = s; SeriesPoint = p; SeriesDrawOptions = o; LabelText = label; LegendText = s.Name; }
		public Series Series { get; }
		public SeriesPoint SeriesPoint { get; }
		public DrawOptions SeriesDrawOptions { get; }
		public string LabelText { get; set; }
		public string LegendText { get; set; }
	}
	public delegate void CustomDrawSeriesPointEventHandler(object sender, CustomDrawSeriesPointEventArgs e);
	public class CrosshairLabelElement
	{
		public string Text { get; set; }
		public Color MarkerColor { get; set; }
		public bool Visible { get; set; } = true;
		public Font Font { get; set; }
	}
	public class CrosshairAxisLabelElement
	{
		public string Text { get; set; }
		public object AxisValue { get; set; }
		public bool Visible { get; set; } = true;
		public Color BackColor { get; set; }
	}
	public class CrosshairElement
	{
		internal CrosshairElement(Series s, SeriesPoint p, string text, Color color) { Series = s; SeriesPoint = p; LabelElement = new CrosshairLabelElement { Text = text, MarkerColor = color }; AxisLabelElement.AxisValue = p.Values.Length > 0 ? p.Values[0] : 0d; }
		public Series Series { get; }
		public SeriesPoint SeriesPoint { get; }
		public CrosshairLabelElement LabelElement { get; }
		public CrosshairAxisLabelElement AxisLabelElement { get; } = new CrosshairAxisLabelElement { Visible = false };
		public bool Visible { get; set; } = true;
	}
	public class CrosshairElementGroup
	{
		internal CrosshairElementGroup(List<CrosshairElement> e) { CrosshairElements = e; }
		public IList<CrosshairElement> CrosshairElements { get; }
	}
	public class CrosshairGroupHeaderElement { public string Text { get; set; } public bool Visible { get; set; } = true; }
	public class CustomDrawCrosshairEventArgs : EventArgs
	{
		internal CustomDrawCrosshairEventArgs(List<CrosshairElementGroup> g) { CrosshairElementGroups = g; }
		public IList<CrosshairElementGroup> CrosshairElementGroups { get; }
		public IEnumerable<CrosshairElement> CrosshairElements => CrosshairElementGroups.SelectMany(x => x.CrosshairElements);
	}
	public delegate void CustomDrawCrosshairEventHandler(object sender, CustomDrawCrosshairEventArgs e);
	public class AxisLabelItem
	{
		internal AxisLabelItem(AxisBase axis, object value, string text) { Axis = axis; AxisValue = value; Text = text; }
		public AxisBase Axis { get; }
		public object AxisValue { get; }
		public string Text { get; set; }
	}
	public class CustomDrawAxisLabelEventArgs : EventArgs
	{
		internal CustomDrawAxisLabelEventArgs(AxisLabelItem item) { Item = item; }
		public AxisLabelItem Item { get; }
	}
	public delegate void CustomDrawAxisLabelEventHandler(object sender, CustomDrawAxisLabelEventArgs e);
	public class LegendItemCheckedEventArgs : EventArgs
	{
		internal LegendItemCheckedEventArgs(object element, bool state) { CheckedElement = element; NewCheckState = state; }
		public object CheckedElement { get; }
		public bool NewCheckState { get; }
	}
	public delegate void LegendItemCheckedEventHandler(object sender, LegendItemCheckedEventArgs e);

	/// <summary>Draws its titles, diagram (axes, grid, constant lines), series and legend with GDI+; hovering shows the crosshair values.</summary>
	public partial class ChartControl : Control, ISupportInitialize
	{
		/// <summary>
		/// PaletteName and AppearanceName are only stored and copied by Clone. Colors always come
		/// from this fixed list, shifted by PaletteBaseColorNumber, while DevExpress picks the
		/// palette and appearance by those names.
		/// </summary>
		static readonly Color[] Palette = { Color.FromArgb(91, 155, 213), Color.FromArgb(237, 125, 49), Color.FromArgb(165, 165, 165), Color.FromArgb(255, 192, 0), Color.FromArgb(68, 114, 196), Color.FromArgb(112, 173, 71), Color.FromArgb(38, 68, 120), Color.FromArgb(158, 72, 14), Color.FromArgb(99, 99, 99), Color.FromArgb(153, 115, 0) };
		Diagram diagram;
		object dataSource;
		readonly ToolTip tip = new ToolTip();
		readonly List<KeyValuePair<RectangleF, Series>> legendBoxes = new List<KeyValuePair<RectangleF, Series>>();
		readonly List<Tuple<Series, SeriesPoint, PointF, Color>> drawn = new List<Tuple<Series, SeriesPoint, PointF, Color>>();
		string lastTip;
		public ChartControl()
		{
			Series = new SeriesCollection(this);
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			BackColor = Color.White;
		}
		public SeriesCollection Series { get; }
		public Series[] SeriesSerializable { get { return Series.ToArray(); } set { Series.Clear(); Series.AddRange(value ?? new Series[0]); } }
		public SeriesTemplate SeriesTemplate { get; } = new SeriesTemplate();
		public string SeriesDataMember { get; set; }
		public object DataSource
		{
			get { return dataSource; }
			set
			{
				if (dataSource is DevExpress.XtraPivotGrid.PivotGridControl op) op.DataChanged -= OnSourceChanged;
				if (dataSource is IBindingList ob) ob.ListChanged -= OnSourceChanged;
				dataSource = value;
				if (value is DevExpress.XtraPivotGrid.PivotGridControl p) p.DataChanged += OnSourceChanged;
				else if (value is IBindingList b) b.ListChanged += OnSourceChanged;
				RefreshData();
			}
		}
		void OnSourceChanged(object sender, EventArgs e) { RefreshData(); }
		public Diagram Diagram
		{
			get
			{
				var v = Series.FirstOrDefault(s => s.Visible)?.View ?? SeriesTemplate.View;
				bool ok = diagram != null && (v.IsPie ? diagram is SimpleDiagram : v.Is3D ? diagram is XYDiagram3D : v.IsRadar ? diagram is RadarDiagram : diagram is XYDiagram);
				if (!ok) diagram = v.IsPie ? new SimpleDiagram() : v.Is3D ? new XYDiagram3D() : v.IsRadar ? new RadarDiagram() : (Diagram)new XYDiagram();
				return diagram;
			}
			set { diagram = value; Invalidate(); }
		}
		public Legend Legend { get; } = new Legend();
		public ChartTitleCollection Titles { get; } = new ChartTitleCollection();
		/// <summary>
		/// This stub never reads CrosshairOptions. Hovering shows a tooltip with the argument and
		/// one line per series at the nearest drawn position, with no crosshair lines or axis
		/// labels, which DevExpress draws according to these options.
		/// </summary>
		public CrosshairOptions CrosshairOptions { get; } = new CrosshairOptions();
		public DefaultBoolean CrosshairEnabled { get; set; } = DefaultBoolean.Default;
		public bool CacheToMemory { get; set; }
		public int PaletteBaseColorNumber { get; set; }
		public string PaletteName { get; set; } = "Office";
		public string AppearanceName { get; set; } = "Default";
		public ChartOptionsPrint OptionsPrint { get; } = new ChartOptionsPrint();
		public event CustomDrawSeriesPointEventHandler CustomDrawSeriesPoint;
		public event CustomDrawCrosshairEventHandler CustomDrawCrosshair;
		public event CustomDrawAxisLabelEventHandler CustomDrawAxisLabel;
		public event LegendItemCheckedEventHandler LegendItemChecked;
		public event EventHandler BoundDataChanged;
		/// <summary>
		/// Both name lists are fixed in this stub, and picking a name changes no colors. DevExpress
		/// returns the appearances and palettes it has registered.
		/// </summary>
		public string[] GetAppearanceNames() => new[] { "Default", "Light", "Gray", "Dark" };
		public string[] GetPaletteNames() => new[] { "Office", "Default", "Grayscale", "Pastel" };
		public void BeginInit() { }
		public void EndInit() { Invalidate(); }
		public void RefreshData() { BoundDataChanged?.Invoke(this, EventArgs.Empty); Invalidate(); }
		/// <summary>A chart of the same look, without series (the caller adds its own).</summary>
		public object Clone() => new ChartControl { Size = Size, BackColor = BackColor, Font = Font, CrosshairEnabled = CrosshairEnabled, CacheToMemory = CacheToMemory, PaletteName = PaletteName, PaletteBaseColorNumber = PaletteBaseColorNumber, AppearanceName = AppearanceName };
		/// <summary>
		/// CacheToMemory is only stored and cloned and nothing is cached, so this call only
		/// repaints.
		/// </summary>
		public void ClearCache() { Invalidate(); }
		public void ShowPrintPreview() { ExportWriter.Preview(this); }
		/// <summary>
		/// In this stub Print opens the same preview as ShowPrintPreview, while DevExpress's Print
		/// sends the chart to the printer.
		/// </summary>
		public void Print() { ExportWriter.Preview(this); }
		public void ExportToImage(string path, ImageFormat format) { ExportWriter.Image(this, path, format); }
		public void ExportToImage(Stream stream, ImageFormat format) { ExportWriter.Image(this, stream, format); }
		/// <summary>
		/// In this stub the PDF receives only the titles' text and one line per point (series,
		/// argument, values), not the drawn chart that DevExpress exports.
		/// </summary>
		public void ExportToPdf(string path) { ExportWriter.Pdf(path, TextLines()); }
		/// <summary>
		/// RTF, HTML, MHT, XLS and XLSX exports all get the same series/argument/value table
		/// instead of the chart picture. MHT goes through the HTML writer, and the overloads that
		/// take export options ignore them.
		/// </summary>
		public void ExportToRtf(string path) { ExportWriter.Rtf(path, Headers, Rows()); }
		public void ExportToHtml(string path) { ExportWriter.Html(path, Headers, Rows()); }
		public void ExportToMht(string path) { ExportWriter.Html(path, Headers, Rows()); }
		public void ExportToXls(string path) { ExportWriter.Xls(path, Headers, Rows()); }
		public void ExportToXls(string path, XlsExportOptions options) { ExportToXls(path); }
		public void ExportToXlsx(string path) { ExportWriter.Xlsx(path, Headers, Rows()); }
		public void ExportToXlsx(string path, XlsxExportOptions options) { ExportToXlsx(path); }
		string[] Headers => new[] { "Series", "Argument", "Value" };
		IEnumerable<string[]> Rows() => ActualSeries().SelectMany(s => s.Item2.Select(p => new[] { s.Item1.Name, p.Argument, string.Join(" ", p.Values.Select(v => v.ToString(CultureInfo.CurrentCulture))) })).ToList();
		IEnumerable<string> TextLines() => Titles.Select(t => t.Text).Concat(Rows().Select(r => string.Join("  ", r)));

		/// <summary>The series to draw with their points: the Series collection, plus those built by the template from a bound pivot grid or SeriesDataMember.</summary>
		List<Tuple<Series, List<SeriesPoint>>> ActualSeries()
		{
			var r = Series.Where(s => s.Visible && s.CheckedInLegend).Select(s => Tuple.Create(s, s.Bound(dataSource))).ToList();
			if (dataSource is DevExpress.XtraPivotGrid.PivotGridControl pivot)
			{
				foreach (var g in pivot.GetChartData().GroupBy(i => i.Series))
				{
					var s = Template(g.Key);
					if (!s.CheckedInLegend) continue;
					r.Add(Tuple.Create(s, g.Select(i => new SeriesPoint(i.Argument, Convert.ToDouble(i.Value, CultureInfo.InvariantCulture)) { Series = s, Tag = i }).ToList()));
				}
			}
			else if (dataSource != null && !string.IsNullOrEmpty(SeriesDataMember) && ListBindingHelper.GetList(dataSource) is IEnumerable list)
			{
				var rows = list.Cast<object>().ToList();
				foreach (var g in rows.GroupBy(x => Convert.ToString(TypeDescriptor.GetProperties(x).Find(SeriesDataMember, true)?.GetValue(x))))
				{
					var s = Template(g.Key);
					s.DataSource = g.ToList(); s.ArgumentDataMember = SeriesTemplate.ArgumentDataMember; s.ValueDataMembers.Clear(); s.ValueDataMembers.AddRange(SeriesTemplate.ValueDataMembers.ToArray());
					if (s.CheckedInLegend) r.Add(Tuple.Create(s, s.Bound(null)));
				}
			}
			return r;
		}
		readonly Dictionary<string, Series> templates = new Dictionary<string, Series>();
		Series Template(string name)
		{
			if (!templates.TryGetValue(name ?? "", out var s))
			{
				// Only the view's type is copied from the template, plus MarkerVisibility for line
				// views. The template view's Color, BarWidth, LineStyle, indicators and other
				// settings are not copied, while DevExpress clones the whole template view into
				// each generated series.
				templates[name ?? ""] = s = new Series { Name = name, Owner = this, View = (SeriesViewBase)Activator.CreateInstance(SeriesTemplate.View.GetType()), Label = SeriesTemplate.Label, LabelsVisibility = SeriesTemplate.LabelsVisibility };
				if (s.View is LineSeriesView lv && SeriesTemplate.View is LineSeriesView tv) lv.MarkerVisibility = tv.MarkerVisibility;
			}
			return s;
		}

		Color SeriesColor(Series s, int index) => !s.View.Color.IsEmpty ? s.View.Color : Palette[(index + PaletteBaseColorNumber) % Palette.Length];
		string lastLegend;
		Color PointColor(Series s, SeriesPoint p, Color c, string label, out string text)
		{
			var o = s.View.IsBar ? new BarDrawOptions() : s.View.IsArea ? new AreaDrawOptions() : s.View.IsPie ? new PieDrawOptions() : s.View.IsPoint ? new PointDrawOptions() : (DrawOptions)new LineDrawOptions();
			o.Color = p.Color.IsEmpty ? c : p.Color;
			var e = new CustomDrawSeriesPointEventArgs(s, p, o, label);
			CustomDrawSeriesPoint?.Invoke(this, e);
			text = e.LabelText; lastLegend = e.LegendText == s.Name ? p.Argument : e.LegendText;
			return o.Color.IsEmpty ? c : o.Color;
		}
		string AxisText(AxisBase axis, object value, string text)
		{
			if (CustomDrawAxisLabel == null) return text;
			var e = new CustomDrawAxisLabelEventArgs(new AxisLabelItem(axis, value, text));
			CustomDrawAxisLabel(this, e);
			return e.Item.Text;
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			var g = pe.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			drawn.Clear(); legendBoxes.Clear();
			var area = new RectangleF(4, 4, Width - 8, Height - 8);
			foreach (var t in Titles.Where(t => t.Visibility != DefaultBoolean.False && !string.IsNullOrEmpty(t.Text)))
			{
				var sz = g.MeasureString(t.Text, t.Font, (int)area.Width);
				// Only Bottom gets its own placement, so Left and Right titles are drawn at the
				// top, where DevExpress docks them on their side. Text always wraps to the width,
				// whatever WordWrap says.
				var r = t.Dock == ChartTitleDockStyle.Bottom ? new RectangleF(area.X, area.Bottom - sz.Height, area.Width, sz.Height) : new RectangleF(area.X, area.Y, area.Width, sz.Height);
				using (var b = new SolidBrush(t.TextColor.IsEmpty ? Color.Black : t.TextColor))
					g.DrawString(t.Text, t.Font, b, r, new StringFormat { Alignment = t.Alignment });
				if (t.Dock == ChartTitleDockStyle.Bottom) area.Height -= sz.Height + 4; else { area.Y += sz.Height + 4; area.Height -= sz.Height + 4; }
			}
			var all = ActualSeries();
			var series = all.Where(s => s.Item1.View.IsPie == (Diagram is SimpleDiagram)).ToList();
			var colors = all.Select((s, i) => SeriesColor(s.Item1, i)).ToList();
			if (Legend.Visibility != DefaultBoolean.False && (all.Count > 1 || Legend.Visibility == DefaultBoolean.True || Legend.UseCheckBoxes) && all.Count > 0 && !(Diagram is SimpleDiagram))
				area.Width -= DrawLegend(g, area, Series.Where(s => s.Visible).Select(s => Tuple.Create(s, s.CheckedInLegend)).Concat(templates.Values.Select(s => Tuple.Create(s, s.CheckedInLegend))).Distinct().ToList(), all) + 6;
			if (series.Count == 0 || area.Width < 20 || area.Height < 20) return;
			if (Diagram is SimpleDiagram) DrawPies(g, area, series);
			else DrawXY(g, area, series, series.Select(s => colors[all.IndexOf(s)]).ToList());
		}

		/// <summary>
		/// The legend always sits at the right edge in this stub. AlignmentHorizontal and Direction
		/// are not read, and AlignmentVertical honours only Center and Bottom, with every other
		/// value giving the top.
		/// </summary>
		float DrawLegend(Graphics g, RectangleF area, List<Tuple<Series, bool>> items, List<Tuple<Series, List<SeriesPoint>>> all)
		{
			if (items.Count == 0) return 0;
			float w = items.Max(i => g.MeasureString(i.Item1.LegendText ?? i.Item1.Name, Legend.Font).Width) + 30, h = Legend.Font.Height + 4;
			float x = area.Right - w, y = area.Y + (Legend.AlignmentVertical == LegendAlignmentVertical.Center ? (area.Height - h * items.Count) / 2 : Legend.AlignmentVertical == LegendAlignmentVertical.Bottom ? area.Height - h * items.Count : 0);
			using (var tb = new SolidBrush(Legend.TextColor.IsEmpty ? Color.Black : Legend.TextColor))
				for (int i = 0; i < items.Count; i++)
				{
					var s = items[i].Item1;
					int ci = all.FindIndex(a => a.Item1 == s);
					var c = SeriesColor(s, ci < 0 ? i : ci);
					var box = new RectangleF(x + 2, y + i * h + 3, 12, h - 6);
					if (Legend.UseCheckBoxes) ControlPaint.DrawCheckBox(g, Rectangle.Round(box), s.CheckedInLegend ? ButtonState.Checked : ButtonState.Normal);
					else using (var b = new SolidBrush(c)) g.FillRectangle(b, box);
					if (Legend.UseCheckBoxes) using (var b = new SolidBrush(c)) g.FillRectangle(b, box.Right + 2, box.Y, 4, box.Height);
					g.DrawString(s.LegendText ?? s.Name, Legend.Font, tb, x + 22, y + i * h + 2);
					legendBoxes.Add(new KeyValuePair<RectangleF, Series>(new RectangleF(x, y + i * h, w, h), s));
				}
			return w;
		}

		void DrawPies(Graphics g, RectangleF area, List<Tuple<Series, List<SeriesPoint>>> series)
		{
			if (Legend.Visibility != DefaultBoolean.False)
			{
				var items = series.SelectMany(t => t.Item2.Where(p => p.Values.Length > 0 && p.Values[0] > 0).Select((p, i) => Tuple.Create(PointColor(t.Item1, p, Palette[(i + PaletteBaseColorNumber) % Palette.Length], "", out _), lastLegend))).ToList();
				float lw = items.Select(i => g.MeasureString(i.Item2, Legend.Font).Width + 26).DefaultIfEmpty(0).Max(), h = Legend.Font.Height + 4;
				using (var tb = new SolidBrush(Legend.TextColor.IsEmpty ? Color.Black : Legend.TextColor))
					for (int i = 0; i < items.Count; i++)
					{
						using (var b = new SolidBrush(items[i].Item1)) g.FillRectangle(b, area.Right - lw + 2, area.Y + i * h + 3, 12, h - 6);
						g.DrawString(items[i].Item2, Legend.Font, tb, area.Right - lw + 20, area.Y + i * h + 2);
					}
				area.Width -= lw;
			}
			float w = area.Width / series.Count;
			for (int k = 0; k < series.Count; k++)
			{
				var s = series[k].Item1; var pts = series[k].Item2.Where(p => p.Values.Length > 0 && p.Values[0] > 0).ToList();
				double total = pts.Sum(p => p.Values[0]);
				float d = Math.Min(w, area.Height) * 0.7f;
				var r = new RectangleF(area.X + k * w + (w - d) / 2, area.Y + (area.Height - d) / 2, d, d);
				float start = -90;
				for (int i = 0; i < pts.Count; i++)
				{
					var p = pts[i];
					float sweep = (float)(p.Values[0] / total * 360);
					string format = s.Label.Format(p, s, p.Values[0] / total);
					var c = PointColor(s, p, Palette[(i + PaletteBaseColorNumber) % Palette.Length], format, out string text);
					using (var b = new SolidBrush(c)) g.FillPie(b, r.X, r.Y, r.Width, r.Height, start, sweep);
					g.DrawPie(Pens.White, r.X, r.Y, r.Width, r.Height, start, sweep);
					double mid = (start + sweep / 2) * Math.PI / 180;
					var lp = new PointF(r.X + r.Width / 2 + (float)Math.Cos(mid) * d * 0.6f, r.Y + r.Height / 2 + (float)Math.Sin(mid) * d * 0.6f);
					// A label text that the custom-draw handler set replaces the whole label.
					string label = s.LabelsVisibility == DefaultBoolean.False ? null : text != format ? text : p.Argument + (string.IsNullOrEmpty(text) ? "" : ": " + text);
					if (label != null) { var sz = g.MeasureString(label, s.Label.Font); g.DrawString(label, s.Label.Font, Brushes.Black, lp.X - sz.Width / 2, lp.Y - sz.Height / 2); }
					drawn.Add(Tuple.Create(s, p, lp, c));
					start += sweep;
				}
				if (s.View is PieSeriesView pv && pv.HoleRadiusPercent > 0)
				{
					float hd = d * pv.HoleRadiusPercent / 100f;
					using (var b = new SolidBrush(BackColor)) g.FillEllipse(b, r.X + (d - hd) / 2, r.Y + (d - hd) / 2, hd, hd);
				}
			}
		}

		static DateTime Floor(DateTime d, DateTimeMeasureUnit u)
		{
			switch (u)
			{
				case DateTimeMeasureUnit.Year: return new DateTime(d.Year, 1, 1);
				case DateTimeMeasureUnit.Quarter: return new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1);
				case DateTimeMeasureUnit.Month: return new DateTime(d.Year, d.Month, 1);
				case DateTimeMeasureUnit.Week: return d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7));
				case DateTimeMeasureUnit.Day: return d.Date;
				case DateTimeMeasureUnit.Hour: return new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0);
				case DateTimeMeasureUnit.Minute: return new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
				default: return d;
			}
		}
		/// <summary>
		/// Histogram and Financial fall back to the average here, while DevExpress builds counts or
		/// open-high-low-close values for them.
		/// </summary>
		static double Combine(AggregateFunction f, List<double> v) => f == AggregateFunction.Sum ? v.Sum() : f == AggregateFunction.Minimum ? v.Min() : f == AggregateFunction.Maximum ? v.Max() : f == AggregateFunction.Count ? v.Count : v.Average();
		static double Num(object v)
		{
			if (v is DateTime d) return d.ToOADate();
			try { return Convert.ToDouble(v, CultureInfo.InvariantCulture); } catch (Exception) { return double.NaN; }
		}

		void DrawXY(Graphics g, RectangleF area, List<Tuple<Series, List<SeriesPoint>>> series, List<Color> colors)
		{
			var d = Diagram;
			AxisBase ax = d is XYDiagram xy ? xy.AxisX : d is XYDiagram3D x3 ? (AxisBase)x3.AxisX : ((RadarDiagram)d).AxisX;
			AxisBase ay = d is XYDiagram xy2 ? xy2.AxisY : d is XYDiagram3D y3 ? (AxisBase)y3.AxisY : ((RadarDiagram)d).AxisY;
			// Dates in a manual scale are grouped by the measure unit and combined by the aggregate function.
			var o = ax.DateTimeScaleOptions;
			// Aggregation runs only in Manual mode here, and only the first value of each point
			// survives, so range and financial points collapse to one value. DevExpress also
			// aggregates in Automatic mode.
			if (o.ScaleMode == ScaleMode.Manual && o.AggregateFunction != AggregateFunction.None && series.SelectMany(s => s.Item2).All(p => p.ArgumentObject is DateTime))
				series = series.Select(s => Tuple.Create(s.Item1, s.Item2.GroupBy(p => Floor(p.DateTimeArgument, o.MeasureUnit)).Select(g => new SeriesPoint(g.Key, Combine(o.AggregateFunction, g.Select(p => p.Values.FirstOrDefault()).ToList())) { Series = s.Item1, Tag = g.First().Tag, Color = g.First().Color }).ToList())).ToList();
			var pts = series.SelectMany(s => s.Item2).ToList();
			// Arguments: categories for text, numbers or dates otherwise.
			bool qualitative = series.Any(s => s.Item1.ArgumentScaleType == ScaleType.Qualitative) || pts.Any(p => p.ArgumentObject != null && !(p.ArgumentObject is DateTime) && (p.ArgumentObject is string || p.ArgumentObject is Enum || p.ArgumentObject is bool));
			bool dates = !qualitative && pts.Count > 0 && pts.All(p => p.ArgumentObject is DateTime);
			var cats = qualitative ? pts.Select(p => p.Argument).Distinct().ToList() : null;
			Func<SeriesPoint, double> argOf = p => qualitative ? cats.IndexOf(p.Argument) : p.NumericalArgument;
			double xmin = pts.Count == 0 ? 0 : pts.Min(argOf), xmax = pts.Count == 0 ? 1 : pts.Max(argOf);
			bool anyBar = series.Any(s => s.Item1.View.IsBar);
			var args = pts.Select(argOf).Distinct().OrderBy(v => v).ToList();
			double slot = qualitative ? 1 : args.Zip(args.Skip(1), (u, w) => w - u).DefaultIfEmpty(1).Min();
			double side = qualitative || anyBar ? slot / 2 : series.Any(s => s.Item1.View.IsPoint) ? (xmax - xmin) * 0.05 : 0;
			xmin -= side; xmax += side;
			// This stub never reads AxisX.WholeRange. Only a VisualRange with both limits set
			// replaces the computed argument range.
			if (!ax.VisualRange.Auto && ax.VisualRange.MinValue != null && ax.VisualRange.MaxValue != null) { xmin = Num(ax.VisualRange.MinValue); xmax = Num(ax.VisualRange.MaxValue); }
			if (xmax <= xmin) { xmin -= 1; xmax += 1; }
			// Values: stacked series add up per argument; full-stacked show shares.
			var stackPos = new Dictionary<string, double>(); var stackNeg = new Dictionary<string, double>();
			var totals = series.Where(s => s.Item1.View.IsFull).SelectMany(s => s.Item2).GroupBy(p => p.Argument).ToDictionary(x => x.Key, x => x.Sum(p => Math.Abs(p.Values.FirstOrDefault())));
			var stacked = new Dictionary<SeriesPoint, Tuple<double, double>>();
			foreach (var s in series)
				foreach (var p in s.Item2)
				{
					double v = p.Values.Length > 0 ? p.Values[0] : 0;
					if (s.Item1.View.IsFull && totals.TryGetValue(p.Argument, out var t) && t != 0) v /= t;
					if (s.Item1.View.IsStacked)
					{
						var dict = v >= 0 ? stackPos : stackNeg;
						dict.TryGetValue(p.Argument, out var b);
						dict[p.Argument] = b + v;
						stacked[p] = Tuple.Create(b, b + v);
					}
					else if (s.Item1.View.IsRange || s.Item1.View.IsFinancial) stacked[p] = Tuple.Create(p.Values.Min(), p.Values.Max());
					else stacked[p] = Tuple.Create(0d, v);
				}
			var vals = stacked.Values.SelectMany(x => new[] { x.Item2 }.Concat(stacked.Count > 0 && (anyBar || series.Any(s => s.Item1.View.IsArea)) ? new[] { x.Item1 } : new double[0])).ToList();
			if (vals.Count == 0) vals.Add(0);
			double ymin = vals.Min(), ymax = vals.Max();
			if (ay.WholeRange.AlwaysShowZeroLevel || anyBar) { ymin = Math.Min(ymin, 0); ymax = Math.Max(ymax, 0); }
			foreach (var cl in (ay as Axis)?.ConstantLines ?? new ConstantLineCollection()) { var c = Num(cl.AxisValue); if (!double.IsNaN(c)) { ymin = Math.Min(ymin, c); ymax = Math.Max(ymax, c); } }
			if (!ay.VisualRange.Auto && ay.VisualRange.MinValue != null && ay.VisualRange.MaxValue != null) { ymin = Num(ay.VisualRange.MinValue); ymax = Num(ay.VisualRange.MaxValue); }
			else if (!ay.WholeRange.Auto && ay.WholeRange.MinValue != null && ay.WholeRange.MaxValue != null) { ymin = Num(ay.WholeRange.MinValue); ymax = Num(ay.WholeRange.MaxValue); }
			bool log = ay.Logarithmic && ymin > 0 && ay.LogarithmicBase > 1;
			Func<double, double> ty = v => log ? Math.Log(Math.Max(v, double.Epsilon), ay.LogarithmicBase) : v;
			double lymin = ty(ymin), lymax = ty(ymax);
			if (lymax <= lymin) { lymin -= 1; lymax += 1; }
			double pad = (lymax - lymin) * 0.05; lymax += pad; if (!(ay.WholeRange.AlwaysShowZeroLevel && ymin == 0) && !log) lymin -= pad;
			// Plot rectangle.
			var lf = ay.Label.Font; var xf = ax.Label.Font;
			float left = area.X + 60 + (ay.Title.Visibility == DefaultBoolean.True ? ay.Title.Font.Height + 4 : 0);
			float bottom = area.Bottom - xf.Height - 8 - (ax.Title.Visibility == DefaultBoolean.True ? ax.Title.Font.Height + 4 : 0);
			var plot = new RectangleF(left, area.Y + 6, Math.Max(10, area.Right - left - 10), Math.Max(10, bottom - area.Y - 6));
			Func<double, float> X = v => plot.X + (float)((v - xmin) / (xmax - xmin) * plot.Width);
			Func<double, float> Y = v => plot.Bottom - (float)((ty(v) - lymin) / (lymax - lymin) * plot.Height);
			// Y grid and labels.
			double step = Nice((lymax - lymin) / 6);
			// The Y grid uses this fixed light gray pen and ignores GridLines.Color and LineStyle.
			// No X grid lines are drawn, whatever AxisX.GridLines.Visible says.
			using (var grid = new Pen(Color.FromArgb(225, 225, 225)))
			using (var tb = new SolidBrush(ay.Label.TextColor.IsEmpty ? Color.DimGray : ay.Label.TextColor))
			{
				int band = 0;
				for (double v = Math.Ceiling(lymin / step) * step; v <= lymax; v += step, band++)
				{
					double real = log ? Math.Pow(ay.LogarithmicBase, v) : v;
					float py = Y(real);
					if (ay.Interlaced && band % 2 == 1) using (var ib = new SolidBrush(ay.InterlacedColor)) g.FillRectangle(ib, plot.X, py, plot.Width, (float)(plot.Height * step / (lymax - lymin)));
					if (ay.GridLines.Visible) g.DrawLine(grid, plot.X, py, plot.Right, py);
					string text = AxisText(ay, real, FormatValue(ay, real));
					var sz = g.MeasureString(text, lf);
					g.DrawString(text, lf, tb, plot.X - sz.Width - 3, py - sz.Height / 2);
				}
			}
			// X labels.
			using (var tb = new SolidBrush(ax.Label.TextColor.IsEmpty ? Color.DimGray : ax.Label.TextColor))
			{
				var ticks = new List<double>();
				if (qualitative) { int every = Math.Max(1, (int)Math.Ceiling(cats.Count * 60.0 / plot.Width)); for (int i = 0; i < cats.Count; i += every) ticks.Add(i); }
				else { double xs = Nice((xmax - xmin) / Math.Max(2, plot.Width / 90)); for (double v = Math.Ceiling(xmin / xs) * xs; v <= xmax; v += xs) ticks.Add(v); }
				float lastRight = float.MinValue;
				foreach (var v in ticks)
				{
					object value = qualitative ? (object)cats[(int)v] : dates ? (object)DateTime.FromOADate(v) : v;
					string text = qualitative ? cats[(int)v] : dates ? FormatDate(ax, (DateTime)value) : FormatValue(ax, v);
					text = AxisText(ax, value, text);
					var sz = g.MeasureString(text, xf); float px = X(v);
					if (px - sz.Width / 2 < lastRight) continue;
					g.DrawString(text, xf, tb, px - sz.Width / 2, plot.Bottom + 3);
					lastRight = px + sz.Width / 2 + 4;
				}
			}
			using (var axisPen = new Pen(ay.Color)) { g.DrawLine(axisPen, plot.X, plot.Y, plot.X, plot.Bottom); g.DrawLine(axisPen, plot.X, plot.Bottom, plot.Right, plot.Bottom); }
			if (ax.Title.Visibility == DefaultBoolean.True) { var sz = g.MeasureString(ax.Title.Text, ax.Title.Font); g.DrawString(ax.Title.Text, ax.Title.Font, Brushes.Black, plot.X + (plot.Width - sz.Width) / 2, area.Bottom - sz.Height); }
			if (ay.Title.Visibility == DefaultBoolean.True)
			{
				var st = g.Save(); var sz = g.MeasureString(ay.Title.Text, ay.Title.Font);
				g.TranslateTransform(area.X, plot.Y + (plot.Height + sz.Width) / 2); g.RotateTransform(-90);
				g.DrawString(ay.Title.Text, ay.Title.Font, Brushes.Black, 0, 0); g.Restore(st);
			}
			var clip = g.Clip; g.SetClip(plot);
			// Series.
			int bars = series.Count(s => s.Item1.View.IsBar && !s.Item1.View.IsStacked) + (series.Any(s => s.Item1.View.IsBar && s.Item1.View.IsStacked) ? 1 : 0);
			float slotPx = Math.Max(2, (float)(slot / (xmax - xmin) * plot.Width));
			int barIndex = 0; bool stackedBarPlaced = false; int stackedBarIndex = 0;
			for (int k = 0; k < series.Count; k++)
			{
				var s = series[k].Item1; var list = series[k].Item2.OrderBy(argOf).ToList(); var c = colors[k]; var view = s.View;
				bool showLabels = s.LabelsVisibility == DefaultBoolean.True;
				if (view.IsBar)
				{
					int bi = view.IsStacked ? (stackedBarPlaced ? stackedBarIndex : (stackedBarIndex = barIndex++)) : barIndex++;
					if (view.IsStacked) stackedBarPlaced = true;
					float bw = slotPx * (float)((view as BarSeriesView)?.BarWidth ?? 0.6) / Math.Max(1, bars);
					foreach (var p in list)
					{
						var pc = PointColor(s, p, c, s.Label.Format(p, s, 0), out string text);
						var sv = stacked[p];
						float px = X(argOf(p)) - bw * bars / 2 + bi * bw, y1 = Y(sv.Item2), y0 = Y(sv.Item1);
						var r = new RectangleF(px, Math.Min(y0, y1), Math.Max(1, bw - 1), Math.Abs(y1 - y0));
						using (var b = new SolidBrush(pc)) g.FillRectangle(b, r);
						drawn.Add(Tuple.Create(s, p, new PointF(px + bw / 2, y1), pc));
						if (showLabels && !string.IsNullOrEmpty(text)) DrawLabel(g, s, text, new PointF(px + bw / 2, y1 - 2), true);
					}
				}
				else if (view.IsFinancial)
				{
					// Stock and CandleStick look the same here: a low-high line and an unfilled
					// box between open and close. DevExpress draws stock points with open and
					// close ticks instead.
					foreach (var p in list)
					{
						var pc = PointColor(s, p, c, "", out _);
						float px = X(argOf(p));
						double lo = p.GetValue(ValueLevel.Value), hi = p.GetValue(ValueLevel.Value_1), op = p.Values.Length > 2 ? p.Values[2] : lo, cl = p.Values.Length > 3 ? p.Values[3] : hi;
						using (var pen = new Pen(pc)) { g.DrawLine(pen, px, Y(lo), px, Y(hi)); g.DrawRectangle(pen, px - 3, Math.Min(Y(op), Y(cl)), 6, Math.Max(1, Math.Abs(Y(op) - Y(cl)))); }
						drawn.Add(Tuple.Create(s, p, new PointF(px, Y(cl)), pc));
					}
				}
				else
				{
					var line = new List<PointF>(); var baseLine = new List<PointF>();
					Color lc = c;
					foreach (var p in list)
					{
						var pc = PointColor(s, p, c, s.Label.Format(p, s, 0), out string text);
						if (p == list[0]) lc = pc;
						var sv = stacked[p];
						var pt = new PointF(X(argOf(p)), Y(sv.Item2));
						if (view.IsStep && line.Count > 0) line.Add(new PointF(pt.X, line[line.Count - 1].Y));
						line.Add(pt); baseLine.Add(new PointF(pt.X, Y(view.IsStacked || view.IsRange ? sv.Item1 : 0)));
						drawn.Add(Tuple.Create(s, p, pt, pc));
						bool marker = view.IsPoint || (view as LineSeriesView)?.MarkerVisibility == DefaultBoolean.True || (view as AreaSeriesView)?.MarkerVisibility == DefaultBoolean.True;
						if (marker) using (var b = new SolidBrush(pc)) g.FillEllipse(b, pt.X - 4, pt.Y - 4, 8, 8);
						if (showLabels && !string.IsNullOrEmpty(text)) DrawLabel(g, s, text, new PointF(pt.X, pt.Y - 4), true);
					}
					if (view.IsArea && line.Count > 1)
					{
						var poly = line.Concat(Enumerable.Reverse(baseLine)).ToArray();
						int alpha = 255 - Math.Min(255, Math.Max(0, (view as AreaSeriesView)?.Transparency ?? 0));
						using (var b = new SolidBrush(Color.FromArgb(Math.Max(60, alpha), lc))) g.FillPolygon(b, poly);
					}
					foreach (var ind in (view as XYDiagram2DSeriesViewBase)?.Indicators.Where(i => i.Visible) ?? Enumerable.Empty<Indicator>())
					{
						// Compute receives the drawn pixel points, including the corner points
						// that step views insert, so the average is taken over screen positions.
						// On a logarithmic axis or a step line this differs from DevExpress, which
						// averages the series values.
						var ip = ind.Compute(line);
						if (ip.Count > 1) using (var pen = new Pen(ind.Color.IsEmpty ? ControlPaint.Dark(lc) : ind.Color) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash }) g.DrawLines(pen, ip.ToArray());
					}
					if (!view.IsPoint && line.Count > 1)
						using (var pen = new Pen(lc, (view as LineSeriesView)?.LineStyle.Thickness ?? 2))
						{
							if (view.Kind == ViewType.Spline || view.Kind == ViewType.SplineArea) g.DrawCurve(pen, line.ToArray()); else g.DrawLines(pen, line.ToArray());
						}
				}
			}
			// Constant lines.
			foreach (var pair in new[] { Tuple.Create(ay as Axis, true), Tuple.Create(ax as Axis, false) })
				foreach (var cl in pair.Item1?.ConstantLines.Where(l => l.Visible) ?? Enumerable.Empty<ConstantLine>())
				{
					double v = cl.AxisValue is string cs && qualitative ? cats.IndexOf(cs) : Num(cl.AxisValue);
					if (double.IsNaN(v)) continue;
					using (var pen = new Pen(cl.Color, cl.LineStyle.Thickness) { DashStyle = cl.LineStyle.DashStyle == DashStyle.Dash ? System.Drawing.Drawing2D.DashStyle.Dash : cl.LineStyle.DashStyle == DashStyle.Dot ? System.Drawing.Drawing2D.DashStyle.Dot : System.Drawing.Drawing2D.DashStyle.Solid })
					using (var tb = new SolidBrush(cl.Title.TextColor.IsEmpty ? cl.Color : cl.Title.TextColor))
					{
						if (pair.Item2) { float py = Y(v); g.DrawLine(pen, plot.X, py, plot.Right, py); if (cl.Title.Visible) g.DrawString(cl.Title.Text, cl.Title.Font, tb, plot.X + 4, py - cl.Title.Font.Height - 1); }
						else { float px = X(v); g.DrawLine(pen, px, plot.Y, px, plot.Bottom); if (cl.Title.Visible) g.DrawString(cl.Title.Text, cl.Title.Font, tb, px + 2, plot.Y + 2); }
					}
				}
			g.Clip = clip;
		}
		void DrawLabel(Graphics g, Series s, string text, PointF at, bool above)
		{
			var sz = g.MeasureString(text, s.Label.Font);
			using (var b = new SolidBrush(s.Label.TextColor.IsEmpty ? Color.Black : s.Label.TextColor)) g.DrawString(text, s.Label.Font, b, at.X - sz.Width / 2, above ? at.Y - sz.Height : at.Y);
		}
		static double Nice(double raw)
		{
			if (raw <= 0 || double.IsNaN(raw) || double.IsInfinity(raw)) return 1;
			double e = Math.Pow(10, Math.Floor(Math.Log10(raw))), f = raw / e;
			return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * e;
		}
		static string FormatValue(AxisBase a, double v)
		{
			if (!string.IsNullOrEmpty(a.Label.TextPattern)) return Pattern.Apply(a.Label.TextPattern, new SeriesPoint(v, v), null, v);
			return a.Label.NumericOptions.Format != NumericFormat.General ? a.Label.NumericOptions.Apply(v) : v.ToString("G6", CultureInfo.CurrentCulture);
		}
		static string FormatDate(AxisBase a, DateTime d)
		{
			if (!string.IsNullOrEmpty(a.Label.TextPattern)) return Pattern.Apply(a.Label.TextPattern, new SeriesPoint(d, 0), null, 0);
			switch (a.DateTimeScaleOptions.MeasureUnit)
			{
				case DateTimeMeasureUnit.Year: return d.ToString("yyyy");
				case DateTimeMeasureUnit.Month: case DateTimeMeasureUnit.Quarter: return d.ToString("MMM yyyy");
				case DateTimeMeasureUnit.Hour: case DateTimeMeasureUnit.Minute: case DateTimeMeasureUnit.Second: case DateTimeMeasureUnit.Millisecond: return d.ToString("g");
				default: return d.ToShortDateString();
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			var hit = legendBoxes.FirstOrDefault(b => b.Key.Contains(e.Location));
			if (hit.Value == null || !Legend.UseCheckBoxes || !hit.Value.CheckableInLegend) return;
			hit.Value.CheckedInLegend = !hit.Value.CheckedInLegend;
			LegendItemChecked?.Invoke(this, new LegendItemCheckedEventArgs(hit.Value, hit.Value.CheckedInLegend));
			Invalidate();
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (CrosshairEnabled == DefaultBoolean.False || drawn.Count == 0) return;
			var nearest = drawn.OrderBy(d => Math.Abs(d.Item3.X - e.X)).First();
			if (Math.Abs(nearest.Item3.X - e.X) > 20) { if (lastTip != null) { tip.Hide(this); lastTip = null; } return; }
			var elements = drawn.Where(d => Math.Abs(d.Item3.X - nearest.Item3.X) < 0.5f).Select(d => new CrosshairElement(d.Item1, d.Item2, d.Item1.Name + ": " + (d.Item2.Values.Length > 0 ? d.Item2.Values[0].ToString("G", CultureInfo.CurrentCulture) : ""), d.Item4)).ToList();
			var args = new CustomDrawCrosshairEventArgs(new List<CrosshairElementGroup> { new CrosshairElementGroup(elements) });
			CustomDrawCrosshair?.Invoke(this, args);
			var text = string.Join(Environment.NewLine, new[] { nearest.Item2.Argument }.Concat(elements.Where(x => x.Visible && x.LabelElement.Visible).Select(x => x.LabelElement.Text)));
			if (text != lastTip) { lastTip = text; tip.Show(text, this, e.X + 12, e.Y + 12); }
		}
		protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); tip.Hide(this); lastTip = null; }
		protected override void Dispose(bool disposing) { if (disposing) tip.Dispose(); base.Dispose(disposing); }
	}
}
