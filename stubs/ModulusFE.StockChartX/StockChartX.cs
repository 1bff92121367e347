// Stand-in for ModulusFE.StockChartX, the WPF stock chart control that StockChartXDevExpress hosts in an ElementHost. It keeps the records,
// series, panels, indicators and line studies the caller adds and saves/loads the indicators and line studies; it draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ModulusFE.LineStudies;

namespace ModulusFE
{
    public class StockChartX : Control
    {
        public enum ChartStatus { CS_IDLE }

        public enum SerializationTypeEnum { SE_ST_OBJECT, SE_ST_HISTORY_ONLY, SE_ST_INDICATORS_AND_STUDIES }

        public class ChartPanelBeforeCloseEventArgs : EventArgs
        {
        }

        public class LineStudiesRightClickEventArgs : EventArgs
        {
            public LineStudy LineStudy { get; set; }
            public Point Position { get; set; }
        }

        public class SeriesRightClickEventArgs : EventArgs
        {
            public Series Series { get; set; }
            public Point Position { get; set; }
        }

        private readonly List<DateTime> _Dates = new List<DateTime>();
        private readonly List<ChartPanel> _Panels = new List<ChartPanel>();
        private readonly List<Series> _Series = new List<Series>();
        private readonly List<LineStudy> _LineStudies = new List<LineStudy>();
        private readonly List<Tuple<IndicatorType, string, int>> _Indicators = new List<Tuple<IndicatorType, string, int>>();
        private Brush _PanelsContainerBackground;

        /// <summary>
        /// None of these three events is ever raised in this stub, while the control raises them on
        /// user actions.
        /// </summary>
        public event EventHandler<ChartPanelBeforeCloseEventArgs> ChartPanelBeforeClose;
        public event EventHandler<LineStudiesRightClickEventArgs> LineStudyRightClick;
        public event EventHandler<SeriesRightClickEventArgs> SeriesRightClick;

        public string SKey { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// Fixed at CS_IDLE in this stub, while the control's status follows what the user is doing
        /// on the chart.
        /// </summary>
        public ChartStatus Status => ChartStatus.CS_IDLE;
        public int FirstVisibleRecord { get; set; }
        public int LastVisibleRecord { get; set; }
        public int MaxVisibleRecords { get; set; }
        public int RightChartSpace { get; set; }
        public int ScalePrecision { get; set; }
        public Brush FontForeground { get; set; }
        public Brush CalendarBackground { get; set; }
        public Color CandleUpOutlineColor { get; set; }
        public Color CandleDownOutlineColor { get; set; }
        public bool ThreeDStyle { get; set; }
        public bool RealTimeXLabels { get; set; }
        public bool UseVolumeUpDownColors { get; set; }
        public bool OptimizePainting { get; set; }
        public bool XGrid { get; set; }
        public bool YGrid { get; set; }
        public PriceStyleEnum PriceStyle { get; set; }
        public Control ChartScrollerProperties { get; } = new Control();
        public Label LabelTitle { get; } = new Label();
        public int RecordCount => _Dates.Count;
        public IEnumerable<ChartPanel> PanelsCollection => _Panels;
        public IEnumerable<LineStudy> LineStudiesCollection => _LineStudies;

        /// <summary>
        /// These three do nothing here, because nothing is painted; the control uses them to
        /// suspend painting, resume it and repaint.
        /// </summary>
        public void Freeze() { }
        public void Melt() { }
        public void Update() { }

        public void ZoomIn(int records)
        {
            FirstVisibleRecord = Math.Max(0, Math.Min(FirstVisibleRecord + records, LastVisibleRecord - 1));
        }

        public void ZoomOut(int records)
        {
            FirstVisibleRecord = Math.Max(0, FirstVisibleRecord - records);
        }

        public void ResetZoom()
        {
            FirstVisibleRecord = 0;
            LastVisibleRecord = RecordCount;
        }

        public void ClearAll()
        {
            _Dates.Clear();
            _Panels.Clear();
            _Series.Clear();
            _LineStudies.Clear();
            _Indicators.Clear();
            FirstVisibleRecord = LastVisibleRecord = 0;
        }

        /// <summary>
        /// The position argument is ignored: each panel is appended with the next index and takes
        /// the container background that was set last.
        /// </summary>
        public ChartPanel AddChartPanel(ChartPanel.PositionType position = ChartPanel.PositionType.None)
        {
            var panel = new ChartPanel { Index = _Panels.Count, Background = _PanelsContainerBackground };
            _Panels.Add(panel);
            return panel;
        }

        public ChartPanel GetPanelByIndex(int index) => index >= 0 && index < _Panels.Count ? _Panels[index] : null;

        public void SetPanelHeight(int index, double height) => _Panels[index].Height = height;

        public void SetPanelsContainerBackground(Brush background) => _PanelsContainerBackground = background;

        public Series[] AddOHLCSeries(string symbol, int panelIndex)
        {
            return new[] { ".open", ".high", ".low", ".close" }.Select(s => AddSeries(symbol + s, panelIndex)).ToArray();
        }

        public Series AddVolumeSeries(string symbol, int panelIndex) => AddSeries(symbol + ".volume", panelIndex);

        private Series AddSeries(string name, int panelIndex)
        {
            var series = new Series(name, GetPanelByIndex(panelIndex));
            _Series.Add(series);
            return series;
        }

        public Series GetSeriesByName(string name) => _Series.FirstOrDefault(s => s.Name == name);

        public void RemoveSeries(Series series) => _Series.Remove(series);

        /// <summary>A record with the same date as the last one replaces it; any other is appended.</summary>
        public void AppendOHLCVValues(string symbol, DateTime date, double? open, double? high, double? low, double? close, double? volume, bool isPartial, bool updateTitle)
        {
            // The isPartial and updateTitle arguments are ignored, and only series named as the
            // symbol plus .open, .high, .low, .close or .volume receive values.
            int index = _Dates.Count;
            if (index > 0 && _Dates[index - 1] == date)
                index--;
            else
                _Dates.Add(date);
            var values = new[] { open, high, low, close, volume };
            var names = new[] { ".open", ".high", ".low", ".close", ".volume" };
            for (int i = 0; i < names.Length; i++)
                GetSeriesByName(symbol + names[i])?.Set(index, values[i]);
        }

        public int GetClosestIndex(DateTime date)
        {
            int i = _Dates.BinarySearch(date);
            if (i >= 0 || _Dates.Count == 0)
                return i < 0 ? -1 : i;
            i = ~i;
            if (i == _Dates.Count)
                return i - 1;
            if (i == 0)
                return 0;
            return date - _Dates[i - 1] <= _Dates[i] - date ? i - 1 : i;
        }

        public int GetIndicatorCountByType(IndicatorType type) => _Indicators.Count(x => x.Item1 == type);

        public bool IsOverlayIndicator(IndicatorType type)
        {
            return type == IndicatorType.SimpleMovingAverage || type == IndicatorType.ExponentialMovingAverage || type == IndicatorType.BollingerBands;
        }

        /// <summary>
        /// Only the type, name and panel index are recorded. No values are computed and userParams
        /// shows nothing, while the control calculates the indicator and can ask the user for its
        /// parameters.
        /// </summary>
        public void AddIndicator(IndicatorType type, string name, ChartPanel panel, bool userParams)
        {
            _Indicators.Add(Tuple.Create(type, name, panel.Index));
        }

        public int GetLineStudyCountByType(LineStudy.StudyTypeEnum type) => _LineStudies.Count(x => x.StudyType == type);

        public LineStudy AddLineStudy(LineStudy.StudyTypeEnum type, string key, Brush stroke, object[] args)
        {
            // The args argument is ignored and each new study is put on panel 0; only static text
            // and image studies get their own types.
            LineStudy study = type == LineStudy.StudyTypeEnum.SE_LS_STATIC_TEXT ? new StaticText()
                : type == LineStudy.StudyTypeEnum.SE_LS_IMAGE ? new ImageObject() : new LineStudy();
            study.StudyType = type;
            study.Key = key;
            study.Stroke = stroke;
            study.Panel = GetPanelByIndex(0);
            _LineStudies.Add(study);
            return study;
        }

        public LineStudy CreateSymbolObject(SymbolType type, string key, int panelIndex, Size size)
        {
            // The symbol type and size are ignored; the symbol is stored as a plain image study on
            // the given panel.
            var study = AddLineStudy(LineStudy.StudyTypeEnum.SE_LS_IMAGE, key, null, null);
            study.Panel = GetPanelByIndex(panelIndex);
            return study;
        }

        public void RemoveObject(LineStudy study) => _LineStudies.Remove(study);

        /// <summary>Writes the line studies, and for SE_ST_INDICATORS_AND_STUDIES the indicators before them.</summary>
        public byte[] Save(SerializationTypeEnum type)
        {
            // Records and series are never written for any type, so SE_ST_OBJECT and
            // SE_ST_HISTORY_ONLY carry no price history here, unlike the control. The layout is
            // this stub's own binary format.
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                var indicators = type == SerializationTypeEnum.SE_ST_INDICATORS_AND_STUDIES ? _Indicators : new List<Tuple<IndicatorType, string, int>>();
                writer.Write(indicators.Count);
                foreach (var x in indicators)
                {
                    writer.Write((int)x.Item1);
                    writer.Write(x.Item2);
                    writer.Write(x.Item3);
                }
                writer.Write(_LineStudies.Count);
                foreach (var s in _LineStudies)
                {
                    writer.Write((int)s.StudyType);
                    writer.Write(s.Key ?? "");
                    writer.Write(s.Panel?.Index ?? 0);
                    foreach (var v in new[] { s.X1Value, s.Y1Value, s.X2Value, s.Y2Value, s.StrokeThickness })
                        writer.Write(v);
                    writer.Write((s as StaticText)?.Text ?? "");
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public void Load(byte[] data, SerializationTypeEnum type)
        {
            // The type argument is ignored: the data must come from this stub's Save, and its
            // indicators and line studies are added to what the chart already holds.
            if (data == null || data.Length == 0)
                return;
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                for (int n = reader.ReadInt32(); n > 0; n--)
                {
                    var indicator = (IndicatorType)reader.ReadInt32();
                    var name = reader.ReadString();
                    AddIndicator(indicator, name, GetPanelByIndex(reader.ReadInt32()) ?? AddChartPanel(), false);
                }
                for (int n = reader.ReadInt32(); n > 0; n--)
                {
                    var study = AddLineStudy((LineStudy.StudyTypeEnum)reader.ReadInt32(), reader.ReadString(), null, null);
                    study.Panel = GetPanelByIndex(reader.ReadInt32());
                    study.SetXYValues(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    study.StrokeThickness = reader.ReadDouble();
                    var text = reader.ReadString();
                    if (study is StaticText)
                        ((StaticText)study).Text = text;
                }
            }
        }
    }
}
