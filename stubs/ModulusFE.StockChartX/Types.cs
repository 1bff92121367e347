// Stand-in for the StockChartX panel, series, enum and line-study types that StockChartXDevExpress uses.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using ModulusFE.ChartElementProperties;

namespace ModulusFE
{
    public enum PriceStyleEnum { Standard, Kagi, EquiVolume, CandleVolume, EquiVolumeShadow, PointAndfigure, Renko, ThreeLineBreak, HeikinAshi }

    public enum SymbolType { NV_SM_ARROW_DIR_UP, NV_SM_ARROW_DIR_DOWN, NV_SM_ARROW_DIR_LEFT, NV_SM_ARROW_DIR_RIGHT, NV_SM_ARROW_DIR_2 }

    public enum IndicatorType { SimpleMovingAverage, ExponentialMovingAverage, BollingerBands, RelativeStrengthIndex, MACD }

    public static class StockChartX_IndicatorsParameters
    {
        public class IndicatorParameters
        {
            public IndicatorType IndicatorType { get; set; }
            public string IndicatorRealName { get; set; }

            public override string ToString()
            {
                return IndicatorRealName;
            }
        }

        public static readonly IndicatorParameters[] Indicators = Array.ConvertAll((IndicatorType[])Enum.GetValues(typeof(IndicatorType)),
            t => new IndicatorParameters { IndicatorType = t, IndicatorRealName = t.ToString() });
    }

    public class ChartPanel : Control
    {
        public enum PositionType { None, Bottom }

        public int Index { get; internal set; }
        public Brush YAxesBackground { get; set; }
        public Brush TitleBarBackground { get; set; }
        public Brush TitleBarButtonForeground { get; set; }
        public bool MinimizeBox { get; set; }
        public bool MaximizeBox { get; set; }
        public bool CloseBox { get; set; }
    }

    public class SeriesPoint
    {
        public double? Value { get; set; }
    }

    public class Series
    {
        private readonly List<SeriesPoint> _Points = new List<SeriesPoint>();

        internal Series(string name, ChartPanel panel)
        {
            Name = name;
            Panel = panel;
        }

        public string Name { get; private set; }
        public ChartPanel Panel { get; private set; }
        public Color StrokeColor { get; set; }
        public double StrokeThickness { get; set; }
        public Color UpColor { get; set; }
        public Color DownColor { get; set; }
        public int Count => _Points.Count;
        public SeriesPoint this[int index] => _Points[index];

        internal void Set(int index, double? value)
        {
            while (_Points.Count <= index)
                _Points.Add(new SeriesPoint());
            _Points[index].Value = value;
        }
    }
}

namespace ModulusFE.ChartElementProperties
{
    public class ChartElementProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}

namespace ModulusFE.LineStudies
{
    public interface IShapeAble
    {
        Brush Fill { get; set; }
    }

    public class LineStudy
    {
        public enum StudyTypeEnum
        {
            TrendLine, HorizontalLine, VerticalLine, Rectangle, Ellipse, ErrorChannel, FibonacciRetracements,
            SE_LS_STATIC_TEXT, SE_LS_TEXTBOX, SE_LS_IMAGE
        }

        public string Key { get; set; }
        public StudyTypeEnum StudyType { get; set; }
        public ChartPanel Panel { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public bool Selectable { get; set; } = true;
        public double X1Value { get; private set; }
        public double Y1Value { get; private set; }
        public double X2Value { get; private set; }
        public double Y2Value { get; private set; }
        public List<ChartElementProperty> Properties { get; } = new List<ChartElementProperty>();

        public void SetXYValues(double x1, double y1, double x2, double y2)
        {
            X1Value = x1;
            Y1Value = y1;
            X2Value = x2;
            Y2Value = y2;
        }
    }

    public class StaticText : LineStudy
    {
        public string Text { get; set; }
    }

    public class ImageObject : LineStudy
    {
        public string Tooltip { get; set; }
    }
}
