using System;
using System.Collections.Generic;
using System.Threading;
using PriraTor.ObjectModel;
using PriraTor.Properties;

namespace PriraTor.DockSuite.Charts {
    partial class PLFilterDistributionChartDockContent {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.BarCheckItem barCheckItemVerticalHorizontal;
        private DevExpress.XtraBars.BarButtonItem barButtonItemVerticalHorizontal;

        private System.Windows.Forms.ToolStripMenuItem editorsBarMenu = new System.Windows.Forms.ToolStripMenuItem();
        private System.Windows.Forms.ToolStripSeparator editorsSeparator = new System.Windows.Forms.ToolStripSeparator();
        private bool _vertical = true;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PLFilterDistributionChartDockContent));
            dotnetCHARTING.WinForms.BoxHeaderOptions boxHeaderOptions1 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            dotnetCHARTING.WinForms.BoxHeaderOptions boxHeaderOptions2 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            this.barCheckItemVerticalHorizontal = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonItemVerticalHorizontal = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.dnChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartPopupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // dnChart
            // 
            this.dnChart.Background.Color = System.Drawing.Color.White;
            this.dnChart.ChartArea.Background.Color = System.Drawing.Color.FromArgb(232, 235, 238);
            this.dnChart.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Square;
            this.dnChart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(93, 28, 59);
            this.dnChart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this.dnChart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.dnChart.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
            this.dnChart.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            this.dnChart.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            this.dnChart.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Round;
            this.dnChart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
            boxHeaderOptions1.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            boxHeaderOptions1.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.LeftRight;
            boxHeaderOptions1.Label.Alignment = System.Drawing.StringAlignment.Center;
            boxHeaderOptions1.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            boxHeaderOptions1.Line.Color = System.Drawing.Color.Gray;
            boxHeaderOptions1.Shadow.Color = System.Drawing.Color.Transparent;
            this.dnChart.ChartArea.LegendBox.Header = boxHeaderOptions1;
            this.dnChart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this.dnChart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this.dnChart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this.dnChart.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this.dnChart.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this.dnChart.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this.dnChart.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.LegendBox.Padding = 4;
            this.dnChart.ChartArea.LegendBox.Position = dotnetCHARTING.WinForms.LegendBoxPosition.LeftMiddle;
            this.dnChart.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this.dnChart.ChartArea.LegendBox.Visible = true;
            this.dnChart.ChartArea.Line.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(180, 100, 100, 100);
            this.dnChart.ChartArea.Shadow.Depth = 1;
            this.dnChart.ChartArea.Shadow.ExpandBy = 2F;
            this.dnChart.ChartArea.StartDateOfYear = new System.DateTime(((long)(0)));
            this.dnChart.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            boxHeaderOptions2.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            boxHeaderOptions2.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.LeftRight;
            boxHeaderOptions2.Label.Alignment = System.Drawing.StringAlignment.Center;
            boxHeaderOptions2.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            boxHeaderOptions2.Line.Color = System.Drawing.Color.Gray;
            boxHeaderOptions2.Shadow.Color = System.Drawing.Color.Transparent;
            this.dnChart.ChartArea.TitleBox.Header = boxHeaderOptions2;
            this.dnChart.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this.dnChart.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(97, 45, 38);
            this.dnChart.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.dnChart.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
            this.dnChart.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.TitleBox.Position = dotnetCHARTING.WinForms.TitleBoxPosition.Full;
            this.dnChart.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this.dnChart.ChartArea.TitleBox.Visible = true;
            this.dnChart.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(230, 230, 230);
            this.dnChart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this.dnChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.dnChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Months;
            this.dnChart.ChartArea.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Default;
            this.dnChart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.dnChart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.dnChart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Default;
            this.dnChart.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.dnChart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this.dnChart.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(198, 198, 198);
            this.dnChart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this.dnChart.ChartArea.YAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Default;
            this.dnChart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.dnChart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.dnChart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Default;
            this.dnChart.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.dnChart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this.dnChart.DefaultElement.DefaultSubValue.Visible = true;
            this.dnChart.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.dnChart.DefaultShadow.ExpandBy = 2F;
            this.dnChart.NoDataLabel.Text = "No Data";
            resources.ApplyResources(this.dnChart, "DNChart");
            this.dnChart.ToolTipTemplate = "";
            // 
            // chartPopupMenu
            // 
            this.chartPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemVerticalHorizontal, true)});
            // 
            // barCheckItemVerticalHorizontal
            // 
            this.barCheckItemVerticalHorizontal.Id = 30;
            this.barCheckItemVerticalHorizontal.Name = "barCheckItemVerticalHorizontal";
            // 
            // barButtonItemVerticalHorizontal
            // 
            resources.ApplyResources(this.barButtonItemVerticalHorizontal, "barButtonItemVerticalHorizontal");
            this.barButtonItemVerticalHorizontal.Id = 30;
            this.barButtonItemVerticalHorizontal.Name = "barButtonItemVerticalHorizontal";
            this.barButtonItemVerticalHorizontal.ItemClick += delegate(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
                if (_vertical) _vertical = false;
                else _vertical = true;
                OnPropertiesChanged();
            };
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "PLFilterDistributionChartDockContent";
            this.HelpRequested += delegate(object sender, System.Windows.Forms.HelpEventArgs hlpevent) {
                global::PriraTor.DockSuite.HelpProvider.FormHelpProvider.ShowHelp(this, "Filter distribution");
            };
            ((System.ComponentModel.ISupportInitialize)(this.dnChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartPopupMenu)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        internal override void SetLayout(System.Collections.Generic.IDictionary<string, string> layout) {
            base.SetLayout(layout);
            layout["VerticalMode"] = _vertical.ToString();
        }

        internal override void ApplyLayout(System.Collections.Generic.IDictionary<string, string> layout) {
            base.ApplyLayout(layout);
            TryGet(layout, "VerticalMode", s => _vertical = bool.Parse(s), false);
        }

        protected override void OnPropertiesChanged() {
            base.OnPropertiesChanged();

            if (IsHistoryMode) dnChart.Title = Resources.PlChart_Title;
            else dnChart.Title = Resources.Distribution_Title;
            dnChart.LegendBox.Template = "%icon %name";

            if (_vertical) {
                dnChart.Type = dotnetCHARTING.WinForms.ChartType.Vertical;
                if (IsHistoryMode) dnChart.YAxis.Label.Text = Resources.PlChart_YAxis;
                else dnChart.YAxis.Label.Text = Resources.Distribution_YAxis;
                dnChart.XAxis.Label.Text = Resources.General_XAxis;
            } else {
                dnChart.Type = dotnetCHARTING.WinForms.ChartType.Horizontal;
                if (IsHistoryMode) dnChart.XAxis.Label.Text = Resources.PlChart_YAxis;
                else dnChart.XAxis.Label.Text = Resources.Distribution_YAxis;
                dnChart.YAxis.Label.Text = Resources.General_XAxis;
            }

            dnChart.DefaultSeries.DefaultElement.Marker.Visible = false;

            var series = new dotnetCHARTING.WinForms.Series();
            dnChart.SeriesCollection.Clear();

            System.Threading.ThreadPool.QueueUserWorkItem(o => {
                try {
                    lock (this.ds) {
                        Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;
                        var dict = GetStatistics();

                        BeginInvokeEx(() => {
                            this.dnChart.NoDataText = Resources.Distribution_NoData;
                            this.dnChart.SeriesCollection.Clear();

                            foreach (var pair in dict) {
                                if (pair.Value == 0) continue;
                                var element = new dotnetCHARTING.WinForms.Element(pair.Key);
                                element.YValue = (double)pair.Value;

                                SetFormatting(element, ElementType.Default);
                                series.Elements.Add(element);
                            }

                            this.dnChart.SeriesCollection.Clear();
                            this.dnChart.SeriesCollection.Add(series);
                            this.Invalidate(true);
                        });
                    }
                } catch (Exception ex) {
                    ExceptionHandler.Handle(ex);
                }
            });
        }

        private Dictionary<string, decimal> GetStatistics() {
            var list = new Dictionary<string, decimal>();
            var positions = FilterPositions(Position.GetAll());
            foreach (var item in PriraTor.DomainModel.FilterSettings.GetFilters()) {
                list[item.Title] = GetPLByFilterSettings(item, positions);
            }
            return list;
        }

        private decimal GetPLByFilterSettings(PriraTor.DomainModel.FilterSettings item, IEnumerable<Position> positions) {
            decimal pnl = 0;
            foreach (var position in positions) {
                if (!item.Contains(position)) continue;
                pnl += IsHistoryMode ? position.NetProfitInBase : position.ProfitInBase;
            }
            return pnl;
        }

        private void OnChartPopupMenuBeforePopup(object sender, System.ComponentModel.CancelEventArgs e) {
            if (_vertical) barButtonItemVerticalHorizontal.Caption = Resources.Chart_Rotate2;
            else barButtonItemVerticalHorizontal.Caption = Resources.Chart_Rotate;
        }
    }
}
