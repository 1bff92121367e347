// Stand-in for dotnetCHARTING's drawing: paints title, legend, axes, grid, markers and the series (columns/bars, lines, splines,
// areas, donut) with GDI+, and saves the same picture as an image file or a one-page PDF.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace dotnetCHARTING.WinForms
{
    public partial class Chart
    {
        private static readonly Color[] DefaultPalette =
        {
            Color.FromArgb(49, 99, 206), Color.FromArgb(255, 153, 0), Color.FromArgb(34, 160, 70), Color.FromArgb(204, 0, 0),
            Color.FromArgb(128, 0, 160), Color.FromArgb(0, 153, 153), Color.FromArgb(160, 110, 40), Color.FromArgb(120, 120, 120)
        };

        private sealed class Range
        {
            public double Min = double.MaxValue, Max = double.MinValue;

            public void Add(double v)
            {
                if (double.IsNaN(v) || double.IsInfinity(v))
                    return;
                Min = Math.Min(Min, v);
                Max = Math.Max(Max, v);
            }

            public double Span
            {
                get { return Max - Min; }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Render(e.Graphics, ClientRectangle);
        }

        internal void Render(Graphics g, Rectangle bounds)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Or(Background.Color, Color.White));
            if (bounds.Width < 40 || bounds.Height < 40)
                return;
            Font font = ChartArea.Label.Font ?? Font;
            Rectangle area = Rectangle.Inflate(bounds, -8, -8);

            if (!string.IsNullOrEmpty(Title) && TitleBox.Visible)
            {
                using (var titleFont = new Font(TitleBox.Label.Font ?? font, FontStyle.Bold))
                using (var brush = new SolidBrush(Or(TitleBox.Label.Color, Color.Black)))
                {
                    int h = (int)g.MeasureString(Title, titleFont).Height + 4;
                    g.DrawString(Title, titleFont, brush, new RectangleF(area.X, area.Y, area.Width, h), new StringFormat { Alignment = StringAlignment.Center });
                    area = new Rectangle(area.X, area.Y + h, area.Width, area.Height - h);
                }
            }

            List<Series> series = SeriesCollection.Where(s => s.Elements.Count > 0).ToList();
            if (series.Count == 0)
            {
                using (var noDataFont = NoDataLabel.Font ?? new Font(font.FontFamily, 10))
                    g.DrawString(NoDataLabel.Text ?? "", noDataFont, Brushes.Gray, area, new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                return;
            }

            bool donut = Type == ChartType.Donut;
            var legend = donut
                ? series[0].Elements.Select((e, i) => Tuple.Create(e.Name, ElementColor(e, i)))
                : series.Select((s, i) => Tuple.Create(s.Name, SeriesColor(i)));
            if (LegendBox.Visible)
                area = DrawLegend(g, area, legend.Where(t => !string.IsNullOrEmpty(t.Item1)).ToList(), LegendBox.LabelStyle.Font ?? font);

            if (donut)
                DrawDonut(g, area, series[0], font);
            else
                DrawCartesian(g, area, series, font);
        }

        private Rectangle DrawLegend(Graphics g, Rectangle area, List<Tuple<string, Color>> entries, Font font)
        {
            if (entries.Count == 0)
                return area;
            int lineHeight = (int)g.MeasureString("Ag", font).Height + 2;
            float x = area.X, y = area.Bottom - lineHeight;
            int rows = 1;
            foreach (var entry in entries)
            {
                float w = g.MeasureString(entry.Item1, font).Width + 24;
                if (x + w > area.Right && x > area.X)
                {
                    x = area.X;
                    rows++;
                }
                x += w;
            }
            y = area.Bottom - rows * lineHeight;
            x = area.X;
            foreach (var entry in entries)
            {
                float w = g.MeasureString(entry.Item1, font).Width + 24;
                if (x + w > area.Right && x > area.X)
                {
                    x = area.X;
                    y += lineHeight;
                }
                using (var brush = new SolidBrush(entry.Item2))
                    g.FillRectangle(brush, x, y + lineHeight / 2 - 5, 10, 10);
                g.DrawString(entry.Item1, font, Brushes.Black, x + 14, y);
                x += w;
            }
            return new Rectangle(area.X, area.Y, area.Width, area.Height - rows * lineHeight - 4);
        }

        private void DrawDonut(Graphics g, Rectangle area, Series series, Font font)
        {
            double total = series.Elements.Sum(e => Math.Abs(Value(e.YValue)));
            if (total <= 0)
                return;
            int size = Math.Min(area.Width, area.Height) - 8;
            var pie = new Rectangle(area.X + (area.Width - size) / 2, area.Y + (area.Height - size) / 2, size, size);
            float start = -90;
            for (int i = 0; i < series.Elements.Count; i++)
            {
                Element e = series.Elements[i];
                float sweep = (float)(Math.Abs(Value(e.YValue)) / total * 360);
                using (var brush = new SolidBrush(ElementColor(e, i)))
                    g.FillPie(brush, pie, start, sweep);
                double mid = (start + sweep / 2) * Math.PI / 180;
                string text = (Math.Abs(Value(e.YValue)) / total).ToString("P1");
                float r = size * (PieLabelMode == PieLabelMode.Inside ? 0.37f : 0.56f);
                SizeF textSize = g.MeasureString(text, font);
                g.DrawString(text, font, Brushes.Black, pie.X + size / 2f + r * (float)Math.Cos(mid) - textSize.Width / 2, pie.Y + size / 2f + r * (float)Math.Sin(mid) - textSize.Height / 2);
                start += sweep;
            }
            using (var hole = new SolidBrush(Or(Background.Color, Color.White)))
                g.FillEllipse(hole, Rectangle.Inflate(pie, -size / 4, -size / 4));
        }

        private void DrawCartesian(Graphics g, Rectangle area, List<Series> series, Font font)
        {
            bool horizontal = Type == ChartType.Horizontal || Type == ChartType.ComboHorizontal;
            bool category = series.Any(s => s.Elements.Any(e => !e.HasXValue && e.XDateTime == default(DateTime)));
            bool time = !category && series.Any(s => s.Elements.Any(e => e.XDateTime != default(DateTime)));
            var categories = new List<string>();
            if (category)
                foreach (Series s in series)
                    for (int i = 0; i < s.Elements.Count; i++)
                        if (!categories.Contains(Key(s.Elements[i], i)))
                            categories.Add(Key(s.Elements[i], i));
            Func<Element, int, double> xOf = (e, i) => category ? categories.IndexOf(Key(e, i)) : time ? e.XDateTime.ToOADate() : e.XValue;

            // X range and the width of one slot (category, or the smallest step between X values).
            var xRange = new Range();
            var xs = new SortedSet<double>();
            foreach (Series s in series)
                for (int i = 0; i < s.Elements.Count; i++)
                {
                    double x = xOf(s.Elements[i], i);
                    xRange.Add(x);
                    if (!double.IsNaN(x))
                        xs.Add(x);
                }
            double slot = category ? 1 : xs.Zip(xs.Skip(1), (a, b) => b - a).DefaultIfEmpty(Math.Max(xRange.Span, 1)).Min();
            bool anyBars = series.Any(s => IsBar(EffectiveType(s)));
            if (XAxis.ScaleRange != null)
            {
                xRange.Min = ToDouble(XAxis.ScaleRange.ValueLow);
                xRange.Max = ToDouble(XAxis.ScaleRange.ValueHigh);
            }
            else if (category || anyBars)
            {
                xRange.Min -= slot / 2;
                xRange.Max += slot / 2;
            }
            if (xRange.Span <= 0)
            {
                xRange.Min -= 1;
                xRange.Max += 1;
            }

            // One value range per Y axis; stacked axes add up the bars that share an X value.
            var axes = series.Select(s => s.YAxis ?? YAxis).Distinct().ToList();
            var ranges = new Dictionary<Axis, Range>();
            foreach (Axis axis in axes)
            {
                var range = new Range();
                var stacks = new Dictionary<double, double[]>();
                foreach (Series s in series.Where(s => (s.YAxis ?? YAxis) == axis))
                {
                    bool bar = IsBar(EffectiveType(s));
                    if (bar || IsArea(EffectiveType(s)))
                        range.Add(0);
                    for (int i = 0; i < s.Elements.Count; i++)
                    {
                        double y = Value(s.Elements[i].YValue);
                        if (bar && axis.Scale == WinForms.Scale.Stacked)
                        {
                            double[] stack;
                            if (!stacks.TryGetValue(xOf(s.Elements[i], i), out stack))
                                stacks[xOf(s.Elements[i], i)] = stack = new double[2];
                            stack[y < 0 ? 0 : 1] += y;
                            range.Add(stack[0]);
                            range.Add(stack[1]);
                        }
                        else
                            range.Add(y);
                    }
                }
                foreach (AxisMarker marker in axis.Markers)
                    range.Add(ToDouble(marker.Value));
                if (axis.ScaleRange != null)
                {
                    range.Min = ToDouble(axis.ScaleRange.ValueLow);
                    range.Max = ToDouble(axis.ScaleRange.ValueHigh);
                }
                else if (range.Span > 0)
                {
                    double pad = range.Span * 0.05;
                    range.Min = range.Min == 0 ? 0 : range.Min - pad;
                    range.Max = range.Max == 0 ? 0 : range.Max + pad;
                }
                if (!(range.Span > 0))
                {
                    range.Min = (range.Min == double.MaxValue ? 0 : range.Min) - 1;
                    range.Max = range.Min + 2;
                }
                ranges[axis] = range;
            }

            bool secondAxis = axes.Count > 1;
            int lineHeight = (int)g.MeasureString("Ag", font).Height;
            int top = string.IsNullOrEmpty(YAxis.Label.Text) ? 6 : lineHeight + 4;
            int bottom = lineHeight + 6 + (string.IsNullOrEmpty(XAxis.Label.Text) ? 0 : lineHeight + 2);
            var plot = Rectangle.FromLTRB(area.Left + 70, area.Top + top, area.Right - (secondAxis ? 70 : 12), area.Bottom - bottom);
            if (plot.Width < 10 || plot.Height < 10)
                return;
            using (var plotBrush = new SolidBrush(Or(ChartArea.Background.Color, Color.White)))
                g.FillRectangle(plotBrush, plot);

            Func<double, double, Range, Axis, PointF> map = (x, y, range, axis) =>
            {
                double fx = (x - xRange.Min) / xRange.Span, fy = (y - range.Min) / range.Span;
                if (axis.InvertScale)
                    fy = 1 - fy;
                return horizontal
                    ? new PointF((float)(plot.Left + fy * plot.Width), (float)(plot.Top + fx * plot.Height))
                    : new PointF((float)(plot.Left + fx * plot.Width), (float)(plot.Bottom - fy * plot.Height));
            };

            // Value grid and labels of each Y axis (the first on the left, or at the bottom when horizontal; a second on the right).
            for (int a = 0; a < axes.Count && a < 2; a++)
            {
                Axis axis = axes[a];
                Range range = ranges[axis];
                CultureInfo culture = Culture(axis.CultureName);
                using (var gridPen = new Pen(Or(axis.DefaultTick.GridLine.Color, Color.Gainsboro)))
                    foreach (double t in Ticks(range.Min, range.Max))
                    {
                        PointF p0 = map(xRange.Min, t, range, axis), p1 = map(xRange.Max, t, range, axis);
                        if (a == 0)
                            g.DrawLine(gridPen, p0, p1);
                        string text = t.ToString(string.IsNullOrEmpty(axis.FormatString) ? "G6" : axis.FormatString, culture);
                        SizeF size = g.MeasureString(text, font);
                        if (horizontal)
                            g.DrawString(text, font, Brushes.Black, p0.X - size.Width / 2, plot.Bottom + 2);
                        else
                            g.DrawString(text, font, Brushes.Black, a == 0 ? plot.Left - size.Width - 3 : plot.Right + 3, p0.Y - size.Height / 2);
                    }
                if (a == 0 && !string.IsNullOrEmpty(axis.Label.Text))
                    g.DrawString(axis.Label.Text, font, Brushes.Black, area.Left, area.Top);
            }

            // Category, date or number labels along X (down the left side when horizontal).
            var xLabels = new List<Tuple<double, string>>();
            CultureInfo xCulture = Culture(XAxis.CultureName);
            if (category)
                xLabels.AddRange(categories.Select((c, i) => Tuple.Create((double)i, c.StartsWith("#") ? "" : c)));
            else
                foreach (double t in time ? Enumerable.Range(0, 7).Select(i => xRange.Min + xRange.Span * (i + 0.5) / 7) : Ticks(xRange.Min, xRange.Max))
                    xLabels.Add(Tuple.Create(t, time
                        ? DateTime.FromOADate(t).ToString(string.IsNullOrEmpty(XAxis.FormatString) ? "d" : XAxis.FormatString, xCulture)
                        : t.ToString(string.IsNullOrEmpty(XAxis.FormatString) ? "G6" : XAxis.FormatString, xCulture)));
            float room = horizontal ? plot.Height : plot.Width;
            int every = Math.Max(1, (int)Math.Ceiling(xLabels.Count * (horizontal ? lineHeight : 70f) / room));
            for (int i = 0; i < xLabels.Count; i += every)
            {
                PointF p = map(xLabels[i].Item1, ranges[axes[0]].Min, ranges[axes[0]], axes[0]);
                SizeF size = g.MeasureString(xLabels[i].Item2, font);
                if (horizontal)
                    g.DrawString(xLabels[i].Item2, font, Brushes.Black, plot.Left - size.Width - 3, p.Y - size.Height / 2);
                else
                    g.DrawString(xLabels[i].Item2, font, Brushes.Black, p.X - size.Width / 2, plot.Bottom + 2);
            }
            if (!string.IsNullOrEmpty(XAxis.Label.Text))
                g.DrawString(XAxis.Label.Text, font, Brushes.Black, new RectangleF(plot.Left, area.Bottom - lineHeight, plot.Width, lineHeight), new StringFormat { Alignment = StringAlignment.Center });
            using (var axisPen = new Pen(Or(ChartArea.Line.Color, Color.Gray)))
                g.DrawRectangle(axisPen, plot);

            // Series: bars side by side (or stacked), then areas and lines over them.
            g.SetClip(plot);
            var barSeries = series.Where(s => IsBar(EffectiveType(s))).ToList();
            var stackBase = new Dictionary<Tuple<Axis, double, bool>, double>();
            for (int si = 0; si < series.Count; si++)
            {
                Series s = series[si];
                Axis axis = s.YAxis ?? YAxis;
                Range range = ranges[axis];
                SeriesType type = EffectiveType(s);
                Color color = SeriesColor(si);
                if (IsBar(type))
                {
                    bool stacked = axis.Scale == WinForms.Scale.Stacked;
                    int count = stacked ? 1 : barSeries.Count;
                    double width = slot * 0.8 / count;
                    double offset = -slot * 0.4 + width * (stacked ? 0 : barSeries.IndexOf(s));
                    for (int i = 0; i < s.Elements.Count; i++)
                    {
                        Element e = s.Elements[i];
                        double x = xOf(e, i), y = Value(e.YValue), from = Math.Max(range.Min, Math.Min(0, range.Max));
                        if (stacked)
                        {
                            var key = Tuple.Create(axis, x, y < 0);
                            double below;
                            stackBase.TryGetValue(key, out below);
                            from = below;
                            y += below;
                            stackBase[key] = y;
                        }
                        PointF a = map(x + offset, from, range, axis), b = map(x + offset + width, y, range, axis);
                        var rect = RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
                        using (var brush = new SolidBrush(ElementColor(e, -1, color)))
                            g.FillRectangle(brush, rect);
                        DrawElementText(g, font, e, s, horizontal ? new PointF(rect.Right, rect.Top) : new PointF(rect.Left + rect.Width / 2, rect.Top));
                    }
                    continue;
                }
                var points = Enumerable.Range(0, s.Elements.Count)
                    .Where(i => !double.IsNaN(xOf(s.Elements[i], i)) && !double.IsNaN(s.Elements[i].YValue))
                    .OrderBy(i => xOf(s.Elements[i], i))
                    .Select(i => map(xOf(s.Elements[i], i), s.Elements[i].YValue, range, axis)).ToArray();
                if (points.Length == 0)
                    continue;
                bool spline = type == SeriesType.Spline || type == SeriesType.AreaSpline || type == SeriesType.SplineArea;
                if (IsArea(type) && points.Length > 1)
                {
                    double baseValue = Math.Max(range.Min, Math.Min(0, range.Max));
                    var path = new GraphicsPath();
                    if (spline && points.Length > 2)
                        path.AddCurve(points);
                    else
                        path.AddLines(points);
                    PointF last = points[points.Length - 1], first = points[0];
                    PointF lastBase = horizontal ? new PointF(map(0, baseValue, range, axis).X, last.Y) : new PointF(last.X, map(0, baseValue, range, axis).Y);
                    PointF firstBase = horizontal ? new PointF(lastBase.X, first.Y) : new PointF(first.X, lastBase.Y);
                    path.AddLine(last, lastBase);
                    path.AddLine(lastBase, firstBase);
                    path.CloseFigure();
                    using (var brush = new SolidBrush(Color.FromArgb(110, color)))
                        g.FillPath(brush, path);
                }
                using (var pen = new Pen(color, Math.Max(1.5f, s.Line.Width)))
                {
                    if (points.Length == 1)
                        g.FillEllipse(new SolidBrush(color), points[0].X - 3, points[0].Y - 3, 6, 6);
                    else if (spline && points.Length > 2)
                        g.DrawCurve(pen, points);
                    else
                        g.DrawLines(pen, points);
                }
                for (int i = 0; i < s.Elements.Count; i++)
                {
                    Element e = s.Elements[i];
                    if (double.IsNaN(e.YValue) || double.IsNaN(xOf(e, i)))
                        continue;
                    PointF p = map(xOf(e, i), e.YValue, range, axis);
                    if (!e.Color.IsEmpty)
                        using (var brush = new SolidBrush(e.Color))
                            g.FillEllipse(brush, p.X - 2.5f, p.Y - 2.5f, 5, 5);
                    DrawElementText(g, font, e, s, p);
                }
            }

            // Axis markers: a line across the plot at the marker value, with its label.
            foreach (Axis axis in axes)
                foreach (AxisMarker marker in axis.Markers)
                {
                    PointF p0 = map(xRange.Min, ToDouble(marker.Value), ranges[axis], axis), p1 = map(xRange.Max, ToDouble(marker.Value), ranges[axis], axis);
                    using (var pen = new Pen(Or(marker.Line.Color, Color.Red), Math.Max(1, marker.Line.Width)))
                        g.DrawLine(pen, p0, p1);
                    g.DrawString(marker.Label.Text ?? "", font, Brushes.Black, p1.X - g.MeasureString(marker.Label.Text ?? "", font).Width - 2, p1.Y - lineHeight);
                }
            g.ResetClip();
        }

        // The value above a point when ShowValue is set, and the element's annotation in a small box.
        private void DrawElementText(Graphics g, Font font, Element e, Series s, PointF p)
        {
            if (e.ShowValue || s.DefaultElement.ShowValue || DefaultSeries.DefaultElement.ShowValue)
            {
                string text = e.YValue.ToString("G6", Culture(YAxis.CultureName));
                SizeF size = g.MeasureString(text, font);
                g.DrawString(text, font, Brushes.Black, p.X - size.Width / 2, p.Y - size.Height);
            }
            if (e.Annotation != null && e.Annotation.Visible && !string.IsNullOrEmpty(e.Annotation.Label.Text))
            {
                SizeF size = g.MeasureString(e.Annotation.Label.Text, font);
                var box = new RectangleF(p.X + 4, p.Y - size.Height - 8, size.Width + 4, size.Height + 2);
                using (var brush = new SolidBrush(Or(e.Annotation.Background.Color, Color.FromArgb(255, 255, 219))))
                    g.FillRectangle(brush, box);
                g.DrawRectangle(Pens.Gray, box.X, box.Y, box.Width, box.Height);
                g.DrawString(e.Annotation.Label.Text, font, Brushes.Black, box.X + 2, box.Y + 1);
            }
        }

        private SeriesType EffectiveType(Series s)
        {
            if (s.Type != SeriesType.Combo)
                return s.Type;
            if (Series.Type != SeriesType.Combo)
                return Series.Type;
            return DefaultSeries.Type != SeriesType.Combo ? DefaultSeries.Type : SeriesType.Column;
        }

        private static bool IsBar(SeriesType type)
        {
            return type == SeriesType.Column || type == SeriesType.Bar || type == SeriesType.Combo;
        }

        private static bool IsArea(SeriesType type)
        {
            return type == SeriesType.Area || type == SeriesType.AreaLine || type == SeriesType.AreaSpline || type == SeriesType.SplineArea;
        }

        private Color SeriesColor(int index)
        {
            Color[] palette = Palette != null && Palette.Length > 0 ? Palette : DefaultPalette;
            return palette[index % palette.Length];
        }

        private Color ElementColor(Element e, int index, Color fallback = default(Color))
        {
            return !e.Color.IsEmpty ? e.Color : index >= 0 ? SeriesColor(index) : fallback;
        }

        private static string Key(Element e, int index)
        {
            return e.Name ?? "#" + index;
        }

        private static double Value(double v)
        {
            return double.IsNaN(v) ? 0 : v;
        }

        private static Color Or(Color color, Color fallback)
        {
            return color.IsEmpty || color.A == 0 ? fallback : color;
        }

        private static double ToDouble(object value)
        {
            if (value is DateTime)
                return ((DateTime)value).ToOADate();
            return value == null ? double.NaN : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static CultureInfo Culture(string name)
        {
            try
            {
                return string.IsNullOrEmpty(name) ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.CurrentCulture;
            }
        }

        // About six round steps (1, 2 or 5 times a power of ten) between min and max.
        private static IEnumerable<double> Ticks(double min, double max)
        {
            double raw = (max - min) / 6, power = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double step = power * (raw / power < 1.5 ? 1 : raw / power < 3.5 ? 2 : raw / power < 7.5 ? 5 : 10);
            for (double t = Math.Ceiling(min / step) * step; t <= max + step * 1e-9; t += step)
                yield return Math.Abs(t) < step * 1e-9 ? 0 : t;
        }
    }

    public class FileManager
    {
        private readonly Chart _chart;

        internal FileManager(Chart chart)
        {
            _chart = chart;
        }

        // Saves the chart as drawn on screen to TempDirectory\FileName in the chart's ImageFormat.
        public void SaveImage()
        {
            int width = _chart.Width > 40 ? _chart.Width : 800, height = _chart.Height > 40 ? _chart.Height : 600;
            string path = Path.Combine(_chart.TempDirectory ?? Path.GetTempPath(), _chart.FileName ?? "chart." + _chart.ImageFormat.ToString().ToLowerInvariant());
            using (var bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    _chart.Render(g, new Rectangle(0, 0, width, height));
                switch (_chart.ImageFormat)
                {
                    case ImageFormat.Jpg:
                        bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case ImageFormat.Bmp:
                        bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case ImageFormat.Gif:
                        bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Gif);
                        break;
                    case ImageFormat.Pdf:
                        SavePdf(bitmap, path);
                        break;
                    default:
                        bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                }
            }
        }

        // A one-page PDF whose page is the chart picture, embedded as a JPEG.
        private static void SavePdf(Bitmap bitmap, string path)
        {
            var jpeg = new MemoryStream();
            bitmap.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
            string content = string.Format("q {0} 0 0 {1} 0 0 cm /Im0 Do Q", bitmap.Width, bitmap.Height);
            var pdf = new MemoryStream();
            var offsets = new List<long>();
            Action<string> write = text =>
            {
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                pdf.Write(bytes, 0, bytes.Length);
            };
            write("%PDF-1.4\n");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                string.Format("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>", bitmap.Width, bitmap.Height),
                null,
                string.Format("<< /Length {0} >>\nstream\n{1}\nendstream", content.Length, content)
            };
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Position);
                write(string.Format("{0} 0 obj\n", i + 1));
                if (objects[i] != null)
                    write(objects[i]);
                else
                {
                    write(string.Format("<< /Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length {2} >>\nstream\n",
                        bitmap.Width, bitmap.Height, jpeg.Length));
                    jpeg.WriteTo(pdf);
                    write("\nendstream");
                }
                write("\nendobj\n");
            }
            long xref = pdf.Position;
            write(string.Format("xref\n0 {0}\n0000000000 65535 f \n", objects.Length + 1));
            foreach (long offset in offsets)
                write(offset.ToString("D10") + " 00000 n \n");
            write(string.Format("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Length + 1, xref));
            File.WriteAllBytes(path, pdf.ToArray());
        }
    }
}
