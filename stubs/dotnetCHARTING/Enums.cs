// Stand-in for dotnetCHARTING's enumerations (the members the chart windows name).
namespace dotnetCHARTING.WinForms
{
    public enum TimeInterval { Default, Auto, Undefined, Milliseconds, Seconds, Minute, Minutes, Day, Days, DaysOfYear, DayOfWeek, Weekdays, Week, Weeks, Month, Months, Year, Years }

    public enum ShadingEffectMode { None, Background, One, Two, Three, Four, Five, Six, Seven, Eight, ShadingEffect3, LeftRight, PopOut1, ThreeD11, EffectWindows7, LightDocumentMonitorBlack, LightDocumentMonitorWhite, Matte, SlateESelect }

    public enum BoxCorner { Square, Cut, Round, Bevel, None, Rectangular }

    public enum TitleBoxPosition { Full, FullWithAxes, FullWithLegend, FullWithin, Header, Left, Top, BottomRight }

    public enum LegendBoxPosition { TopLeft, Top, BottomLeft, BottomMiddle, LeftMiddle, OutsideBottomRight }

    public enum Orientation { Top, Bottom, Left, Right, TopLeft, TopRight, BottomLeft, BottomRight }

    public enum SeriesType { Column, Bar, Line, Spline, Area, AreaLine, AreaSpline, SplineArea, Combo }

    public enum ChartType { Combo, ComboHorizontal, Vertical, Horizontal, Donut }

    public enum ImageFormat { Png, Jpg, Bmp, Gif, Pdf }

    public enum Scale { Normal, Stacked }

    public enum PieLabelMode { Outside, Inside }
}
