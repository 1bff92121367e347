// Stands in for WPF's PresentationCore on mono: the colours and brushes of System.Windows.Media that the start and the chart settings use.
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
    }

    public abstract class Brush
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public sealed class LinearGradientBrush : Brush
    {
        public LinearGradientBrush(Color startColor, Color endColor, double angle)
        {
            StartColor = startColor;
            EndColor = endColor;
            Angle = angle;
        }

        public Color StartColor { get; }
        public Color EndColor { get; }
        public double Angle { get; }
    }

    public static class Brushes
    {
        public static SolidColorBrush Black { get; } = new SolidColorBrush(Colors.Black);
        public static SolidColorBrush White { get; } = new SolidColorBrush(Colors.White);
    }
}
