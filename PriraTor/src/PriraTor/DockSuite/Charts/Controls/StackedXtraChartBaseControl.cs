/*
 * Generic base for chart controls that can render profit and loss as two stacked series. When the
 * Stacked setting is on, it takes over point and crosshair drawing. It recognizes series by the
 * STACK_PROFIT and STACK_LOSS tags that derived controls assign, and colors them from the settings
 * colors or the defaults according to ColoringState. When Stacked is off, it passes both events to
 * the XtraChartBaseControl handlers. OnRedraw and ReloadSpecificSettings are empty here, and
 * derived controls call SetChartBaseSettings after binding to configure the axes.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class StackedXtraChartBaseControl<T> : XtraChartBaseControl<T> where T : StackedChartSettings
    {
        /// <summary>
        /// The draw handlers compare Series.Tag against these exact strings; a series with any
        /// other tag is left uncolored in stacked mode.
        /// </summary>
        protected const string STACK_PROFIT = "StackProfit";
        protected const string STACK_LOSS = "StackLoss";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        public StackedXtraChartBaseControl(ISettingsService settingsService) : base(settingsService)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns an already completed task, so a redraw on this class finishes at once without
        /// touching the chart.
        /// </summary>
        protected override Task OnRedraw()
        {
            return Task.CompletedTask;
        }

        protected override void ReloadSpecificSettings(string propertyName = "")
        {
        }

        /// <summary>
        /// In stacked mode, a ColoringState other than SpecificSettings or Default, or an unmatched
        /// tag, leaves the chart's own color, and the base handler is not called.
        /// </summary>
        protected override void _Chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            if (_SpecificSettings.Stacked)
            {
                if (_SpecificSettings.ColoringState == TreeState.SpecificSettings)
                {
                    var seriesTag = e.Series.Tag as string;

                    if (seriesTag == STACK_PROFIT)
                    {
                        e.SeriesDrawOptions.Color = _SpecificSettings.ProfitColor;
                    }
                    else if (seriesTag == STACK_LOSS)
                    {
                        e.SeriesDrawOptions.Color = _SpecificSettings.LossColor;
                    }
                }
                else if (_SpecificSettings.ColoringState == TreeState.Default)
                {
                    var seriesTag = e.Series.Tag as string;

                    if (seriesTag == STACK_PROFIT)
                    {
                        e.SeriesDrawOptions.Color = ProfitColorDefault;
                    }
                    else if (seriesTag == STACK_LOSS)
                    {
                        e.SeriesDrawOptions.Color = LossColorDefault;
                    }
                }
            }
            else
            {
                base._Chart_CustomDrawSeriesPoint(sender, e);
            }
        }

        protected override void _Chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            // In non-stacked mode the base handler formats the crosshair instead.
            if (_SpecificSettings.Stacked)
            {
                // Only the first element group is rewritten, and the check avoids calling First on
                // an empty sequence.
                if (e.CrosshairElementGroups.Any())
                {
                    foreach (CrosshairElement crosshairElement in e.CrosshairElementGroups.First().CrosshairElements)
                    {
                        var argument = crosshairElement.SeriesPoint.Argument;
                        // Each label becomes "series - argument:value", with the first point value
                        // formatted as currency in _Culture; for example, series Profit, argument
                        // X and value 300 give "Profit - X:" followed by 300 in that currency
                        // format.
                        crosshairElement.LabelElement.Text = string.Format("{0} - {1}:{2}", crosshairElement.Series.Name, argument, crosshairElement.SeriesPoint.Values[0].ToString("C", _Culture));
                        // Marker colors follow the same rule as the bar colors, so the crosshair
                        // legend matches the drawn series.
                        if (_SpecificSettings.ColoringState == TreeState.SpecificSettings)
                        {
                            var seriesTag = crosshairElement.Series.Tag as string;

                            if (seriesTag == STACK_PROFIT)
                            {
                                crosshairElement.LabelElement.MarkerColor = _SpecificSettings.ProfitColor;
                            }
                            else if (seriesTag == STACK_LOSS)
                            {
                                crosshairElement.LabelElement.MarkerColor = _SpecificSettings.LossColor;
                            }

                            continue;
                        }
                        else if (_SpecificSettings.ColoringState == TreeState.Default)
                        {
                            var seriesTag = crosshairElement.Series.Tag as string;

                            if (seriesTag == STACK_PROFIT)
                            {
                                crosshairElement.LabelElement.MarkerColor = ProfitColorDefault;
                            }
                            else if (seriesTag == STACK_LOSS)
                            {
                                crosshairElement.LabelElement.MarkerColor = LossColorDefault;
                            }

                            continue;
                        }
                    }
                }
            }
            else
            {
                base._Chart_CustomDrawCrosshair(sender, e);
            }
        }

        /// <summary>
        /// A null diagram, for example from an as XYDiagram cast that fails, is ignored.
        /// </summary>
        protected virtual void SetChartBaseSettings(XYDiagram diagram)
        {
            if (diagram != null)
            {
                diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                diagram.AxisX.VisualRange.Auto = true;
                // The Y title shows pips or profit/loss according to InPips.
                diagram.AxisY.Title.Text = _SpecificSettings.InPips ? StringResources.GetChPips() : StringResources.GetChProfitLoss();
                diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                diagram.AxisY.VisualRange.Auto = true;
                diagram.AxisY.WholeRange.Auto = true;
                // Automatic ranges that always include zero keep positive and negative bars
                // anchored on a visible zero line.
                diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;
                // Zooming and scrolling are enabled on both axes.
                diagram.EnableAxisXZooming = true;
                diagram.EnableAxisXScrolling = true;
                diagram.EnableAxisYZooming = true;
                diagram.EnableAxisYScrolling = true;
            }
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
