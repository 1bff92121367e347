/*
 * Holds the chart's appearance settings: brushes for the border, background, text and title bar,
 * colors for rising and falling prices, candle outlines and volume, plus stroke, precision and
 * spacing numbers. The constructor assigns every property a default, so a new instance has none
 * left null or zero.
 */
using System.Windows.Media;

namespace StockChartXDevExpress
{
    public class Configuration
    {
        public Brush BorderBrush { get; set; }
        public Brush Background { get; set; }
        public Brush FontForeground { get; set; }
        public Brush TitleBarBackground { get; set; }
        public Brush TitleBarButtonForeground { get; set; }
        public Color UpColor { get; set; }
        public Color DownColor { get; set; }
        public Color VolumeUpColor { get; set; }
        public Color VolumeDownColor { get; set; }
        public Color CandleUpOutlineColor { get; set; }
        public Color CandleDownOutlineColor { get; set; }
        public Color StrokeColor { get; set; }
        public int StrokeTickness { get; set; }
        public bool UseVolumeUpDownColors { get; set; }
        public int ScalePrecision { get; set; }
        public int RightChartSpace { get; set; }

        public Configuration()
        {
            // Default configurations are here

            BorderBrush = Brushes.White;
            Background = Brushes.White;
            FontForeground = Brushes.Black;
            // The angle of 90 makes the gradient run vertically, from LightSkyBlue at the top to
            // LightSlateGray at the bottom.
            TitleBarBackground = new LinearGradientBrush(Colors.LightSkyBlue, Colors.LightSlateGray, 90);
            TitleBarButtonForeground = Brushes.Black;
            UpColor = Colors.Green;
            DownColor = Colors.Red;
            CandleDownOutlineColor = Colors.Black;
            CandleUpOutlineColor = Colors.Black;
            StrokeColor = Colors.Black;
            UseVolumeUpDownColors = true;
            ScalePrecision = 4;
            StrokeTickness = 2;
            // The volume colors are separate copies of the price defaults, green for up and red
            // for down, so changing UpColor alone leaves VolumeUpColor green.
            VolumeUpColor = Colors.Green;
            VolumeDownColor = Colors.Red;
            RightChartSpace = 10;
        }
    }
}
