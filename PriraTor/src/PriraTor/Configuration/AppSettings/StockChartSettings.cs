/*
 * Price-chart options held by LookAndFeelSettings; the instrument list reads PlotTradesOnChart.
 */
using System;
using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    /// <summary>
    /// Holds one chart option; the constructor runs SetDefault, so a new instance starts with
    /// PlotTradesOnChart true, the same value SetDefault restores later.
    /// </summary>
    [Serializable]
    public class StockChartSettings : ISettingsEntry
    {
        public StockChartSettings()
        {
            SetDefault();
        }

        public bool PlotTradesOnChart { get; set; }

        string ISettingsEntry.Description => StringResources.GetSePlotTradesOnStockChart();

        string ISettingsEntry.Name => StringResources.GetSePlotTradesOnStockChart();

        int ISettingsEntry.Index => 2;

        public void SetDefault()
        {
            PlotTradesOnChart = true;
        }
    }
}
