// Stands in for WPF's PresentationCore on mono: the colours and brushes of System.Windows.Media that the start, the chart settings and StockChartXDevExpress's chart use.
using System.Collections.Generic;

[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
        public static Color Green => Color.FromArgb(255, 0, 128, 0);
        public static Color LightSkyBlue => Color.FromArgb(255, 135, 206, 250);
        public static Color LightSlateGray => Color.FromArgb(255, 119, 136, 153);
        public static Color LightSteelBlue => Color.FromArgb(255, 176, 196, 222);
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
        public static Color Yellow => Color.FromArgb(255, 255, 255, 0);
    }

    public abstract class Brush
    {
        public double Opacity { get; set; } = 1.0;
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public sealed class GradientStop
    {
        public GradientStop(Color color, double offset) { Color = color; Offset = offset; }
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public sealed class GradientStopCollection : List<GradientStop>
    {
    }

    public abstract class GradientBrush : Brush
    {
        public GradientStopCollection GradientStops { get; set; } = new GradientStopCollection();
    }

    public sealed class LinearGradientBrush : GradientBrush
    {
        public LinearGradientBrush()
        {
            EndPoint = new Point(1, 1);
        }

        public LinearGradientBrush(Color startColor, Color endColor, double angle)
        {
            GradientStops.Add(new GradientStop(startColor, 0));
            GradientStops.Add(new GradientStop(endColor, 1));
            EndPoint = new Point(Math.Cos(angle * Math.PI / 180), Math.Sin(angle * Math.PI / 180));
        }

        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
    }

    public static class Brushes
    {
        public static SolidColorBrush Black { get; } = new SolidColorBrush(Colors.Black);
        public static SolidColorBrush White { get; } = new SolidColorBrush(Colors.White);
        public static SolidColorBrush Red { get; } = new SolidColorBrush(Colors.Red);
        public static SolidColorBrush Green { get; } = new SolidColorBrush(Colors.Green);
    }
}
