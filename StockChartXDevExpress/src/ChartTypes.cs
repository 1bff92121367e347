// Own missing code of the chart control, written from its callers (this control and PriraTor's InstrumentListDockContent).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ModulusFE.LineStudies;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using StockChartXCommon;

namespace StockChartXDevExpress
{
    /// <summary>Loads and saves the chart drawings of one instrument, one stored object per bar size.</summary>
    public interface IChartObjectPersistor
    {
        Dictionary<BarSize, IChartObject> ChartObjects { get; }
        IChartObject CreateNew(BarSize barSize, Byte[] content);
    }

    public class HistoricalUpdateEventArgs : EventArgs
    {
        public long InstrumentID { get; set; }
    }

    /// <summary>The value of a stop line as the chart edits it: the price level as text.</summary>
    public class StopLineDefStudyValue : INotifyPropertyChanged
    {
        private string _Value;
        public event PropertyChangedEventHandler PropertyChanged;

        public string Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }

    /// <summary>A horizontal stop or target line; moving it sets LineStudyValue.</summary>
    public class StopLine : LineStudy
    {
        public StopLineDefStudyValue LineStudyValue { get; } = new StopLineDefStudyValue();
        public Restriction Restriction { get; set; }

        public new void SetXYValues(double x1, double y1, double x2, double y2)
        {
            base.SetXYValues(x1, y1, x2, y2);
            LineStudyValue.Value = y2.ToString();
        }
    }

    public static class StopLineExtensions
    {
        public static StopLine CreateStopLine(this ModulusFE.StockChartX chart, string key, int panelIndex, StopLineData data)
        {
            var line = new StopLine
            {
                Key = key,
                StudyType = LineStudy.StudyTypeEnum.HorizontalLine,
                Panel = chart.GetPanelByIndex(panelIndex),
                Stroke = data.Stroke,
                Restriction = data.Restriction
            };
            line.SetXYValues(0, data.Price, 0, data.Price);
            return line;
        }
    }
}
