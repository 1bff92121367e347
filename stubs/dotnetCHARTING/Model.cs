// Stand-in for dotnetCHARTING's chart model: styling parts, boxes, axes, series, elements and annotations the chart windows set.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace dotnetCHARTING.WinForms
{
    public class Background
    {
        public Color Color { get; set; } = Color.Empty;
        public ShadingEffectMode ShadingEffectMode { get; set; }
        public bool Bevel { get; set; }
    }

    public class Line
    {
        public Color Color { get; set; } = Color.Empty;
        public int Length { get; set; } = 3;
        public float Width { get; set; } = 1;
    }

    public class Shadow
    {
        public Color Color { get; set; } = Color.Empty;
        public int Depth { get; set; }
        public float ExpandBy { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class Label
    {
        public Label() { }

        public Label(string text)
        {
            Text = text;
        }

        public string Text { get; set; } = "";
        public Font Font { get; set; }
        public Color Color { get; set; } = Color.Empty;
        public StringAlignment Alignment { get; set; }
        public StringAlignment LineAlignment { get; set; }
    }

    public class BoxHeaderOptions
    {
        public Background Background { get; } = new Background();
        public Label Label { get; } = new Label();
        public Line Line { get; } = new Line();
        public Shadow Shadow { get; } = new Shadow();
    }

    public class Box
    {
        public Background Background { get; } = new Background();
        public BoxHeaderOptions Header { get; set; } = new BoxHeaderOptions();
        public Line InteriorLine { get; } = new Line();
        public Line Line { get; } = new Line();
        public Shadow Shadow { get; } = new Shadow();
        public Label Label { get; set; } = new Label();
        public int Padding { get; set; }
        public bool Visible { get; set; } = true;
        public BoxCorner CornerTopLeft { get; set; }
        public BoxCorner CornerBottomRight { get; set; }
        public BoxCorner DefaultCorner { get; set; }
    }

    public class Annotation : Box
    {
        public Annotation() { }

        public Annotation(string text)
        {
            Label.Text = text;
        }

        public bool DynamicSize { get; set; }
        public Orientation Orientation { get; set; }
        public Size Size { get; set; }
    }

    public class LegendEntry
    {
        public Line DividerLine { get; } = new Line();
        public string Name { get; set; }
        public string Value { get; set; }
        public int SortOrder { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class LegendBox : Box
    {
        public object Position { get; set; } = LegendBoxPosition.TopLeft;
        public LegendEntry DefaultEntry { get; } = new LegendEntry();
        public LegendEntry HeaderEntry { get; } = new LegendEntry();
        public Label LabelStyle { get; } = new Label();
        public string Template { get; set; }
    }

    public class TitleBox : Box
    {
        public object Position { get; set; } = TitleBoxPosition.Full;
    }

    public class View3D { }

    public class Hotspot
    {
        public string ToolTip { get; set; }
    }

    public class SmartLabel
    {
        public string Text { get; set; }
        public Hotspot Hotspot { get; } = new Hotspot();
    }

    public class SubValue
    {
        public Line Line { get; } = new Line();
        public bool Visible { get; set; }
    }

    public class Marker
    {
        public bool Visible { get; set; } = true;
    }

    public class Element
    {
        public Element() { }

        public Element(string name)
        {
            Name = name;
        }

        private double _xValue;

        public double XValue
        {
            get { return _xValue; }
            set
            {
                _xValue = value;
                HasXValue = true;
            }
        }

        internal bool HasXValue { get; private set; }
        public double YValue { get; set; }
        public DateTime XDateTime { get; set; }
        public string Name { get; set; }
        public Color Color { get; set; } = Color.Empty;
        public Annotation Annotation { get; set; }
        public string ToolTip { get; set; }
        public Hotspot Hotspot { get; } = new Hotspot();
        public SmartLabel SmartLabel { get; } = new SmartLabel();
        public SubValue DefaultSubValue { get; } = new SubValue();
        public LegendEntry LegendEntry { get; } = new LegendEntry();
        public Marker Marker { get; } = new Marker();
        public bool ShowValue { get; set; }
    }

    public class ElementCollection : List<Element> { }

    public class Series
    {
        public Series() { }

        public Series(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public SeriesType Type { get; set; } = SeriesType.Combo;
        public ElementCollection Elements { get; } = new ElementCollection();
        public Element DefaultElement { get; } = new Element();
        public Line Line { get; } = new Line();
        public Axis YAxis { get; set; }
    }

    public class SeriesCollection : List<Series>
    {
        public void Add(SeriesCollection series)
        {
            AddRange(series);
        }
    }

    public class ScaleRange
    {
        public ScaleRange(object valueLow, object valueHigh)
        {
            ValueLow = valueLow;
            ValueHigh = valueHigh;
        }

        public object ValueLow { get; set; }
        public object ValueHigh { get; set; }
    }

    public class TimeIntervalAdvanced
    {
        public DateTime Start { get; set; }
        public TimeSpan TimeSpan { get; set; }
        public TimeInterval Unit { get; set; }
        public int StartDayOfWeek { get; set; }
    }

    public class Tick
    {
        public Line GridLine { get; } = new Line();
        public Line Line { get; } = new Line();
    }

    public class AxisMarker
    {
        public Label Label { get; } = new Label();
        public Line Line { get; } = new Line();
        public object Value { get; set; }
    }

    public class Axis
    {
        public Label Label { get; } = new Label();
        public string FormatString { get; set; }
        public string CultureName { get; set; }
        public TimeInterval TimeInterval { get; set; }
        public TimeIntervalAdvanced TimeIntervalAdvanced { get; } = new TimeIntervalAdvanced();
        public TimeIntervalAdvanced MinorTimeIntervalAdvanced { get; } = new TimeIntervalAdvanced();
        public Tick DefaultTick { get; } = new Tick();
        public Tick ZeroTick { get; } = new Tick();
        public ScaleRange ScaleRange { get; set; }
        public List<AxisMarker> Markers { get; } = new List<AxisMarker>();
        public Scale Scale { get; set; }
        public Orientation Orientation { get; set; }
        public bool InvertScale { get; set; }
        public double Interval { get; set; }
    }

    public class ChartArea : Box
    {
        public Element DefaultElement { get; } = new Element();
        public LegendBox LegendBox { get; } = new LegendBox();
        public TitleBox TitleBox { get; } = new TitleBox();
        public DateTime StartDateOfYear { get; set; }
        public Axis XAxis { get; set; } = new Axis();
        public Axis YAxis { get; set; } = new Axis();
    }
}
