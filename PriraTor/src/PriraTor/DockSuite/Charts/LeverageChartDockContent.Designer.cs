namespace PriraTor.DockSuite.Charts
{
    #region Using Directives

    using System;
    using PriraTor.Commands;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using global::dotnetCHARTING.WinForms;
    using System.ComponentModel;
    using PriraTor.Framework.Utils;
    using PriraTor.ObjectModel;

    #endregion Using Directives

    internal sealed partial class LeverageChartDockContent
    {
        #region Fields (2)

        private System.ComponentModel.IContainer components = null;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="LeverageChartDockContent"/> class.
        /// </summary>
        public LeverageChartDockContent()
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Methods (5)

        // Protected Methods (2) 

        /// <summary>
        /// Initializes the documents.
        /// </summary>
        protected override void InitializeDocument()
        {
            base.InitializeDocument();

            // Legend box.
            this.DNChart.LegendBox.Visible = false;

            // Title
            this.DNChart.Title = Resources.AccountLeverage;
            this.DNChart.LegendBox.Template = "%icon %name";

            // Horizontal axis
            this.DNChart.XAxis.Label.Text = Resources.Time;

            // Vertical axis
            this.DNChart.YAxis.Label.Text = Resources.Leverage + " (%)";
            this.DNChart.YAxis.FormatString = "P";

            // Tooltip
            this.DNChart.DefaultElement.SmartLabel.Hotspot.ToolTip = "%Name, %Value";
            this.DNChart.DefaultElement.Hotspot.ToolTip = "%XValue: %YValue";

            this.DrawGraph(Position.GetAll(), Equity.GetAll().ToArray());

            this.Invalidate(true);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the System.Windows.Forms.UserControl and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && ((this.components != null)))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Draws the graph.
        /// </summary>
        /// <param name="positions">The positions.</param>
        /// <param name="equities">The equities.</param>
        private void DrawGraph(IEnumerable<Position> positions, Equity[] equities)
        {
            SeriesCollection series = new SeriesCollection();
            decimal maxLeverage = 0;
            decimal minLeverage = decimal.MaxValue;

            this.DNChart.NoDataText = Resources.AnalyzingHistoricalPrice;
            this.DNChart.SeriesCollection.Clear();

            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    // Changes the UI Culture to save as app language.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = PriraTor.Properties.Settings.Default.Language;

                    // Prices.
                    var pricesContext = new ServiceModel.PriceHistoryWorkingContext(true);
                    var rateContext = TickerManager.GetExchangeRateContext();
                    var tradePContext = TickerManager.GetTradePContext();

                    Dictionary<long, Account> accounts = PriraTor.ObjectModel.Account.GetAll().ToDictionary(e => e.ID);

                    foreach (long accountID in accounts.Keys)
                    {
                        System.DateTime[] dates = equities.Where(e => e.Value != 0 && e.AccountID == accountID).Select(eq => eq.Date).Distinct().ToArray();
                        Dictionary<System.DateTime, decimal> fullDates = new Dictionary<System.DateTime, decimal>();
                        foreach (System.DateTime i in dates)
                        {
                            fullDates[i] = 0;
                        }

                        Series s = new Series(string.Format("{0} - {1}", Resources.Leverage, accounts[accountID].Name));

                        // Always an area chart
                        s.Type = SeriesType.SplineArea;

                        Position[] positionsInAccount = positions.Where(e => e.AccountID == accountID).ToArray();
                        foreach (var p in positionsInAccount)
                        {
                            if (!p.DayTrade())
                            {
                                DateTime[] evaluatedDates = dates.Where(e => p.StartDate <= e && ((p.EndDate.HasValue) ? p.EndDate.Value >= e : true)).ToArray();
                                IEnumerable<PositionSnapshot> snapshots = PositionSnapshot.GetSnapshots(accounts[p.AccountID],
                                                                                           p,
                                                                                           evaluatedDates,
                                                                                           p.Instrument.Multiplier,
                                                                                           p.Instrument.ISOCurrencySymbol,
                                                                                           p.Instrument.Type,
                                                                                           pricesContext,
                                                                                           rateContext,
                                                                                           tradePContext);

                                foreach (var psd in snapshots)
                                {
                                    if (!fullDates.ContainsKey(psd.Date))
                                    {
                                        fullDates[psd.Date] = 0;
                                    }

                                    if (psd.OpenAmountInBase != 0)
                                    {
                                        fullDates[psd.Date] += Math.Abs(psd.OpenAmountInBase);
                                    }
                                }
                            }
                        }

                        if (fullDates.Count > 0)
                        {
                            foreach (Equity equity in equities.Where(eq => eq.Value != 0 && eq.AccountID == accountID))
                            {
                                Element e = new Element();
                                e.XDateTime = equity.Date;
                                decimal value = fullDates[equity.Date] / equity.Value;
                                e.YValue = (double)value;
                                s.Elements.Add(e);

                                if (value > maxLeverage)
                                {
                                    maxLeverage = value;
                                }

                                if (value < minLeverage)
                                {
                                    minLeverage = value;
                                }
                            }
                        }

                        series.Add(s);
                    }

                    this.Invoke(new Action(() =>
                    {
                        lock (this.SyncRoot)
                        {
                            this.DNChart.SeriesCollection.Clear();
                            this.DNChart.YAxis.Markers.Clear();
                            this.DNChart.SeriesCollection.Add(series);

                            // Time intervals.
                            switch (this.TimeResolution)
                            {
                                case ChartBaseDockContent.ChartResolution.Daily:
                                    this.DNChart.XAxis.TimeInterval = TimeInterval.Days;
                                    this.DNChart.ChartArea.XAxis.FormatString = "d";
                                    break;
                                case ChartBaseDockContent.ChartResolution.Weekly:
                                    this.DNChart.XAxis.TimeInterval = TimeInterval.Weekdays;
                                    this.DNChart.XAxis.TimeIntervalAdvanced.StartDayOfWeek = 5;
                                    this.DNChart.ChartArea.XAxis.FormatString = "d";
                                    break;
                                case ChartBaseDockContent.ChartResolution.Monthly:
                                    this.DNChart.XAxis.TimeInterval = TimeInterval.Months;
                                    this.DNChart.ChartArea.XAxis.FormatString = "Y";
                                    break;
                                case ChartBaseDockContent.ChartResolution.Yearly:
                                    this.DNChart.XAxis.TimeInterval = TimeInterval.Years;
                                    this.DNChart.ChartArea.XAxis.FormatString = "Y";
                                    break;
                            }

                            if (equities.Length > 0)
                            {
                                this.DNChart.XAxis.ScaleRange = new ScaleRange(equities[0].Date.AddDays(-5), equities[equities.Length - 1].Date.AddDays(5));
                            }

                            var settings = PriraTor.Services.ServiceContext.Current.SettingsService.EnsureSettings(typeof(Configuration.AppSettings.ChartCommonSettings)) as Configuration.AppSettings.ChartCommonSettings;
                            decimal horizontalLine1Value = settings.LeverageSettings.HorizontalLine1Value / 100;
                            decimal horizontalLine2Value = settings.LeverageSettings.HorizontalLine2Value / 100;

                            if (horizontalLine1Value != 0)
                            {
                                if (horizontalLine1Value < maxLeverage * 1.1m)
                                {
                                    AxisMarker marker = new AxisMarker();
                                    marker.Label.Text = settings.LeverageSettings.HorizontalLine1Name;
                                    marker.Line.Color = settings.LeverageSettings.HorizontalLine1Color;
                                    marker.Value = horizontalLine1Value;
                                    this.DNChart.YAxis.Markers.Add(marker);
                                }
                            }

                            if (horizontalLine2Value != 0)
                            {
                                // Filtering.
                                if (horizontalLine2Value < maxLeverage * 1.1m)
                                {
                                    AxisMarker marker = new AxisMarker();
                                    marker.Label.Text = settings.LeverageSettings.HorizontalLine2Name;
                                    marker.Line.Color = settings.LeverageSettings.HorizontalLine2Color;
                                    marker.Value = horizontalLine2Value;
                                    this.DNChart.YAxis.Markers.Add(marker);
                                }
                            }

                            if (minLeverage <= maxLeverage)
                            {
                                this.DNChart.YAxis.ScaleRange = new ScaleRange(minLeverage * 0.9m, maxLeverage * 1.1m);
                            }

                            this.DNChart.NoDataLabel = new global::dotnetCHARTING.WinForms.Label(Resources.NoData);

                            this.Invalidate(true);
                        }
                    }));
                }
                catch (Exception ex)
                {
                    ex.ShowDialog();
                }
            });
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LeverageChartDockContent));
            global::dotnetCHARTING.WinForms.BoxHeaderOptions boxHeaderOptions1 = new global::dotnetCHARTING.WinForms.BoxHeaderOptions();
            global::dotnetCHARTING.WinForms.BoxHeaderOptions boxHeaderOptions2 = new global::dotnetCHARTING.WinForms.BoxHeaderOptions();
            ((System.ComponentModel.ISupportInitialize)(this.DNChart)).BeginInit();
            this.SuspendLayout();
            // 
            // DNChart
            // 
            resources.ApplyResources(this.DNChart, "DNChart");
            this.DNChart.Background.Color = System.Drawing.Color.White;
            this.DNChart.ChartArea.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(238)))));
            this.DNChart.ChartArea.CornerTopLeft = global::dotnetCHARTING.WinForms.BoxCorner.Square;
            this.DNChart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(28)))), ((int)(((byte)(59)))));
            this.DNChart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this.DNChart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.DNChart.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
            this.DNChart.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            this.DNChart.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
            this.DNChart.ChartArea.LegendBox.CornerBottomRight = global::dotnetCHARTING.WinForms.BoxCorner.Cut;
            this.DNChart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
            boxHeaderOptions1.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            boxHeaderOptions1.Background.ShadingEffectMode = global::dotnetCHARTING.WinForms.ShadingEffectMode.Five;
            boxHeaderOptions1.Label.Alignment = System.Drawing.StringAlignment.Center;
            boxHeaderOptions1.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            boxHeaderOptions1.Line.Color = System.Drawing.Color.Gray;
            boxHeaderOptions1.Shadow.Color = System.Drawing.Color.Transparent;
            this.DNChart.ChartArea.LegendBox.Header = boxHeaderOptions1;
            this.DNChart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
            this.DNChart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this.DNChart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this.DNChart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this.DNChart.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this.DNChart.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.DNChart.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this.DNChart.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
            this.DNChart.ChartArea.LegendBox.Padding = 4;
            this.DNChart.ChartArea.LegendBox.Position = global::dotnetCHARTING.WinForms.LegendBoxPosition.BottomLeft;
            this.DNChart.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this.DNChart.ChartArea.LegendBox.Visible = true;
            this.DNChart.ChartArea.Line.Color = System.Drawing.Color.Gray;
            this.DNChart.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
            this.DNChart.ChartArea.Shadow.Depth = 1;
            this.DNChart.ChartArea.Shadow.ExpandBy = 2F;
            this.DNChart.ChartArea.StartDateOfYear = new System.DateTime(((long)(0)));
            this.DNChart.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
            boxHeaderOptions2.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            boxHeaderOptions2.Background.ShadingEffectMode = global::dotnetCHARTING.WinForms.ShadingEffectMode.Five;
            boxHeaderOptions2.Label.Alignment = System.Drawing.StringAlignment.Center;
            boxHeaderOptions2.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            boxHeaderOptions2.Line.Color = System.Drawing.Color.Gray;
            boxHeaderOptions2.Shadow.Color = System.Drawing.Color.Transparent;
            this.DNChart.ChartArea.TitleBox.Header = boxHeaderOptions2;
            this.DNChart.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.DNChart.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(((int)(((byte)(97)))), ((int)(((byte)(45)))), ((int)(((byte)(38)))));
            this.DNChart.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.DNChart.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
            this.DNChart.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
            this.DNChart.ChartArea.TitleBox.Position = global::dotnetCHARTING.WinForms.TitleBoxPosition.Left;
            this.DNChart.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this.DNChart.ChartArea.TitleBox.Visible = true;
            this.DNChart.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.DNChart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this.DNChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.DNChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = global::dotnetCHARTING.WinForms.TimeInterval.Milliseconds;
            this.DNChart.ChartArea.XAxis.TimeInterval = global::dotnetCHARTING.WinForms.TimeInterval.DaysOfYear;
            this.DNChart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.DNChart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.DNChart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = global::dotnetCHARTING.WinForms.TimeInterval.DaysOfYear;
            this.DNChart.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.DNChart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this.DNChart.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(198)))), ((int)(((byte)(198)))));
            this.DNChart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this.DNChart.ChartArea.YAxis.TimeInterval = global::dotnetCHARTING.WinForms.TimeInterval.DaysOfYear;
            this.DNChart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.DNChart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.DNChart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = global::dotnetCHARTING.WinForms.TimeInterval.DaysOfYear;
            this.DNChart.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.DNChart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this.DNChart.DefaultElement.DefaultSubValue.Visible = true;
            this.DNChart.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.DNChart.DefaultShadow.ExpandBy = 2F;
            this.DNChart.NoDataLabel.Text = "No Data";
            this.DNChart.ToolTipTemplate = "";
            // 
            // LeverageChartDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LeverageChartDockContent";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler((o, e) =>
            {
                PriraTor.Commands.HelpCommand.Instance.ExecuteAsync(this, "Leverage");
            });
            this.Controls.SetChildIndex(this.DNChart, 0);
            ((System.ComponentModel.ISupportInitialize)(this.DNChart)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Methods

        #region Properties (1)

        /// <summary>
        /// The zoom restriction.
        /// </summary>
        private const decimal zoomRestriction = 0.1m;

        #endregion Properties
    }
}
