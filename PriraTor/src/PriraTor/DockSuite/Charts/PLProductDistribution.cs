/*
 * Plots the summed profit or loss of closed positions as one bar per instrument, with options
 * folded under the underlying symbol parsed from their ticker. RefreshChart sets titles and axes
 * on the UI thread. A thread-pool work item then filters all positions, aggregates them through
 * CreateProductDistribution into P records, and hands the finished series back to the UI thread
 * under m_locker. The orientation and sum-by-underlying flags are flipped from the popup menu and
 * saved with the window layout as "True"/"False" strings.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using dotnetCHARTING.WinForms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using DevExpress.XtraBars;
using PriraTor.Controller;
using PriraTor.ObjectModel;

namespace PriraTor.DockSuite.Charts
{
    sealed class PLProductDistribution : ChartBaseDockContent
    {
        public PLProductDistribution()
        {
            InitializeComponent();
            DisableHandlingOfTickNotifications = false;
            InitChart();
            // Captions are recomputed each time the popup opens, so they always match the current
            // flags without the click handlers having to update them.
            popupMenu1.BeforePopup += VerticalVisibleOrNot;
        }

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
        /// Both click handlers flip their flag and call RefreshChart, so the chart is rebuilt at
        /// once. The sum-by-underlying item is set to Visibility Never, so apart from its click
        /// handler its flag is only set by RestoreWindowState.
        /// </summary>
        private void InitializeComponent()
        {
            dotnetCHARTING.WinForms.BoxHeaderOptions BoxHeaderOptions1 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            dotnetCHARTING.WinForms.BoxHeaderOptions BoxHeaderOptions2 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PLProductDistribution));
            this.barButtonItemVerticalHorizontal = new DevExpress.XtraBars.BarButtonItem();
            this.barCheckItemSumByUnderlying = new DevExpress.XtraBars.BarCheckItem();
            ((System.ComponentModel.ISupportInitialize)(this.m_DNCharts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            this.SuspendLayout();
            // 
            // m_DNCharts
            // 
            // 
            // m_DNCharts.Background
            // 
            this.m_DNCharts.Background.Color = System.Drawing.Color.White;
            // 
            // m_DNCharts.ChartArea
            // 
            // 
            // m_DNCharts.ChartArea.Background
            // 
            this.m_DNCharts.ChartArea.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(238)))));
            this.m_DNCharts.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Square;
            // 
            // m_DNCharts.ChartArea.DefaultElement.DefaultSubValue
            // 
            this.m_DNCharts.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(28)))), ((int)(((byte)(59)))));
            this.m_DNCharts.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this.m_DNCharts.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.m_DNCharts.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
            this.m_DNCharts.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            // 
            // m_DNCharts.ChartArea.LegendBox
            // 
            // 
            // m_DNCharts.ChartArea.LegendBox.Background
            // 
            this.m_DNCharts.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
            this.m_DNCharts.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Round;
            this.m_DNCharts.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
            // 
            // m_DNCharts.ChartArea.LegendBox.HeaderEntry
            // 
            // 
            // m_DNCharts.ChartArea.LegendBox.HeaderEntry.Header
            // 
            BoxHeaderOptions1.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            BoxHeaderOptions1.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.One;
            BoxHeaderOptions1.Label.Alignment = System.Drawing.StringAlignment.Center;
            BoxHeaderOptions1.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            BoxHeaderOptions1.Line.Color = System.Drawing.Color.Gray;
            BoxHeaderOptions1.Shadow.Color = System.Drawing.Color.Transparent;
            this.m_DNCharts.ChartArea.LegendBox.Header = BoxHeaderOptions1;
            this.m_DNCharts.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
            this.m_DNCharts.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this.m_DNCharts.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this.m_DNCharts.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this.m_DNCharts.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this.m_DNCharts.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.m_DNCharts.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this.m_DNCharts.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
            this.m_DNCharts.ChartArea.LegendBox.Padding = 4;
            this.m_DNCharts.ChartArea.LegendBox.Position = dotnetCHARTING.WinForms.LegendBoxPosition.TopLeft;
            this.m_DNCharts.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this.m_DNCharts.ChartArea.LegendBox.Visible = true;
            this.m_DNCharts.ChartArea.Line.Color = System.Drawing.Color.Gray;
            this.m_DNCharts.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
            this.m_DNCharts.ChartArea.Shadow.Depth = 1;
            this.m_DNCharts.ChartArea.Shadow.ExpandBy = 2F;
            this.m_DNCharts.ChartArea.StartDateOfYear = new System.DateTime(((long)(0)));
            // 
            // m_DNCharts.ChartArea.TitleBox
            // 
            // 
            // m_DNCharts.ChartArea.TitleBox.Background
            // 
            this.m_DNCharts.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
            // 
            // m_DNCharts.ChartArea.TitleBox.Header
            // 
            BoxHeaderOptions2.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            BoxHeaderOptions2.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.One;
            BoxHeaderOptions2.Label.Alignment = System.Drawing.StringAlignment.Center;
            BoxHeaderOptions2.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            BoxHeaderOptions2.Line.Color = System.Drawing.Color.Gray;
            BoxHeaderOptions2.Shadow.Color = System.Drawing.Color.Transparent;
            this.m_DNCharts.ChartArea.TitleBox.Header = BoxHeaderOptions2;
            this.m_DNCharts.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.m_DNCharts.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(((int)(((byte)(97)))), ((int)(((byte)(45)))), ((int)(((byte)(38)))));
            this.m_DNCharts.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.m_DNCharts.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
            this.m_DNCharts.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
            this.m_DNCharts.ChartArea.TitleBox.Position = dotnetCHARTING.WinForms.TitleBoxPosition.FullWithAxes;
            this.m_DNCharts.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this.m_DNCharts.ChartArea.TitleBox.Visible = true;
            this.m_DNCharts.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.m_DNCharts.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this.m_DNCharts.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.m_DNCharts.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Minutes;
            this.m_DNCharts.ChartArea.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Default;
            this.m_DNCharts.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.m_DNCharts.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.m_DNCharts.ChartArea.XAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Default;
            this.m_DNCharts.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.m_DNCharts.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this.m_DNCharts.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(198)))), ((int)(((byte)(198)))));
            this.m_DNCharts.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this.m_DNCharts.ChartArea.YAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Default;
            this.m_DNCharts.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.m_DNCharts.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.m_DNCharts.ChartArea.YAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Default;
            this.m_DNCharts.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.m_DNCharts.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this.m_DNCharts.DefaultElement.DefaultSubValue.Visible = true;
            this.m_DNCharts.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.m_DNCharts.DefaultShadow.ExpandBy = 2F;
            this.m_DNCharts.NoDataLabel.Text = "No Data";
            resources.ApplyResources(this.m_DNCharts, "DNChart");
            this.m_DNCharts.ToolTipTemplate = "";
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemVerticalHorizontal, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemSumByUnderlying, true)});
            // 
            // barButtonItemVerticalHorizontal
            // 
            resources.ApplyResources(this.barButtonItemVerticalHorizontal, "barButtonItemVerticalHorizontal");
            this.barButtonItemVerticalHorizontal.Id = 30;
            this.barButtonItemVerticalHorizontal.Name = "barButtonItemVerticalHorizontal";
            this.barButtonItemVerticalHorizontal.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(delegate {
                if(m_fVertical) {
                    m_fVertical = false;
                } else {
                    m_fVertical = true;
                }
                RefreshChart();
            });
            // 
            // barCheckItemSumByUnderlying
            // 
            resources.ApplyResources(this.barCheckItemSumByUnderlying, "barCheckItemSumByUnderlying");
            this.barCheckItemSumByUnderlying.Id = 31;
            this.barCheckItemSumByUnderlying.Name = "barCheckItemSumByUnderlying";
            this.barCheckItemSumByUnderlying.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barCheckItemSumByUnderlying.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(delegate {
                if (m_fSumByUnderlying) {
                    m_fSumByUnderlying = false;
                } else {
                    m_fSumByUnderlying = true;
                }
                RefreshChart();
            });
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "PLProductDistribution";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(delegate { BaseForm.OpenHelpLinkForDockContent(this, "Instrument distribution"); });
            ((System.ComponentModel.ISupportInitialize)(this.m_DNCharts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        private System.ComponentModel.IContainer components;

        private DevExpress.XtraBars.BarButtonItem barButtonItemVerticalHorizontal;
        private BarCheckItem barCheckItemSumByUnderlying;
        /// <summary>
        /// Defaults to false, so a new window draws the horizontal chart until a layout restore or
        /// the menu changes it.
        /// </summary>
        private bool m_fVertical;
        private bool m_fSumByUnderlying;

        void VerticalVisibleOrNot(object sender, CancelEventArgs e)
        {
            if(m_fVertical) {
                barButtonItemVerticalHorizontal.Caption = strings.PLorigin_BarButtonItemVertical_Caption_VerticalMode;
            } else {
                barButtonItemVerticalHorizontal.Caption = strings.PLorigin_BarButtonItemVertical_Caption_HorizontalMode;
            }
            barCheckItemSumByUnderlying.Checked = this.m_fSumByUnderlying;
        }

        internal override void SaveWindowState(IDictionary<string, string> state)
        {
            base.SaveWindowState(state);
            // bool.ToString writes "True" or "False", which Boolean.Parse in RestoreWindowState
            // reads back.
            state["VerticalMode"] = m_fVertical.ToString();
            state["SumByUnderlying"] = m_fSumByUnderlying.ToString();
        }

        internal override void RestoreWindowState(IDictionary<string, string> state)
        {
            base.RestoreWindowState(state);
            // Boolean.Parse accepts only true/false text, ignoring case and surrounding white
            // space, and throws FormatException on anything else.
            maybeSet(state, "VerticalMode", s => {
                m_fVertical = Boolean.Parse(s);
            }, false);
            maybeSet(state, "SumByUnderlying", s => {
                m_fSumByUnderlying = Boolean.Parse(s);
            }, false);
        }

        /// <summary>
        /// One bar of the chart: the name, currency and type used to match further positions, plus
        /// their running profit total.
        /// </summary>
        sealed class P
        {
            public readonly String Str;
            public readonly String StrCurrency;
            public Instrument.InstrumentType InstrType { get; private set; }
            /// <summary>
            /// Chooses between NetProfitInBase and ProfitInBase for each position added through
            /// SumProfit; the first position, passed to the constructor, is chosen the same way.
            /// </summary>
            private bool m_fSumByUnderlying { get; set; }
            private decimal m_fProfit;

            /// <summary>
            /// Takes the shortest prefix that is followed by a letter of the class, in either case,
            /// and then a digit. For example, "ESZ5C4000" skips E and S, matches Z5 and gives "ES".
            /// </summary>
            static Regex rgxOptionPart = new Regex(@"(?<ticker>.*?)[F,f,G,g,H,h,J,j,K,k,M,m,N,n,Q,q,U,u,V,v,X,x,Z,z][0-9]");
            /// <summary>
            /// Fallback for tickers with a three-letter upper-case month between white space and
            /// two digits; it returns the text before the white space that precedes the month.
            /// </summary>
            static Regex rgxFuturesPart = new Regex(@"(?<ticker>.*?)\s+(JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|OKT|NOV|DEC)\s\d{2}");
            public P(Position p, bool fMSumByUnderlying)
            {
                m_fSumByUnderlying = fMSumByUnderlying;
                // if option, sum up at underlying level
                if (p.Instrument.Type == Instrument.InstrumentType.Option) {
                    Str = GetOptionUnderlyingBase(p.Instrument.Ticker);
                } else {
                    Str = p.Instrument.Ticker;
                }
                StrCurrency = p.Instrument.ISOCurrencySymbol;
                InstrType = p.Instrument.Type;
                m_fProfit = m_fSumByUnderlying ? p.NetProfitInBase : p.ProfitInBase;
            }

            public void SumProfit(Position p)
            {
                if (m_fSumByUnderlying) {
                    m_fProfit += p.NetProfitInBase;
                } else {
                    m_fProfit += p.ProfitInBase;
                }
            }

            public string Name
            {
                get { return Str; }
            }

            public decimal Profit
            {
                get { return m_fProfit; }
            }

            /// <summary>
            /// The option pattern is tried first. If neither pattern matches, the ticker is
            /// returned unchanged, so such an option becomes a bar of its own.
            /// </summary>
            public static string GetOptionUnderlyingBase(string strTicker)
            {
                Match Underlying;
                Underlying = rgxOptionPart.Match(strTicker);
                if(Underlying.Success) {
                    return Underlying.Groups["ticker"].Value;
                }
                Underlying = rgxFuturesPart.Match(strTicker);
                if(Underlying.Success) {
                    return Underlying.Groups["ticker"].Value;
                }
                //return if failed
                return strTicker;
            }
        }

        protected override void RefreshChart()
        {
            base.RefreshChart();
            if (IsMultiCurrency()) {
                m_DNCharts.Title = strings.PLorigin_ChartTitle_MultiCurrency;
            } else {
                m_DNCharts.Title = strings.PLorigin_ChartTitle;
            }
            m_DNCharts.LegendBox.Template = "%icon %name";
            m_DNCharts.XAxis.FormatString = "currency";
            m_DNCharts.XAxis.CultureName = m_culture.IetfLanguageTag;
            m_DNCharts.DefaultElement.Hotspot.ToolTip = "%XValue: %YValue";
            string strCurrencyUnit;
            if (IsMultiCurrency()) {
                strCurrencyUnit = strings.ProfitTooltip_in_NetBaseCurrency_CB;
            } else {
                strCurrencyUnit = strings.UI_LocalCurrency_SD;
            }
            // Vertical mode uses Combo with money on the Y axis; ComboHorizontal swaps the axes,
            // so the money label moves to the X axis.
            if (m_fVertical) {
                m_DNCharts.Type = ChartType.Combo;
                m_DNCharts.YAxis.Label.Text = strCurrencyUnit;
                m_DNCharts.XAxis.Label.Text = strings.UI_Instruments_SD;
            } else {
                m_DNCharts.Type = ChartType.ComboHorizontal;
                m_DNCharts.XAxis.Label.Text = strCurrencyUnit;
                m_DNCharts.YAxis.Label.Text = strings.UI_Instruments_SD;
            }
            SeriesCollection SC = new dotnetCHARTING.WinForms.SeriesCollection();
            Series S = new Series();
            // While the worker runs, an empty chart shows the filter no-data text. After a
            // successful run it shows the no-positions text, which stays visible when no closed
            // position passes the filter.
            m_DNCharts.NoDataText = strings.FilterResult_NoData;
            m_DNCharts.SeriesCollection.Clear();
            // Series S is filled off the UI thread and is attached to the chart only inside
            // RunInGUIThread.
            ThreadPool.QueueUserWorkItem(delegate {
                try {
                    var positions = FilterPositions(Position.GetAll());
                    P[] aPs = CreateProductDistribution(positions, IsMultiCurrency(), m_fSumByUnderlying);

                    foreach (P p in aPs) {
                        Element e = new Element(p.Name);
                        e.YValue = (Double)p.Profit;
                        S.Elements.Add(e);
                        SetTooltipStyleForElement(e, cpptooltipstyle.item);
                    }
                    RunInGUIThread(delegate {
                        lock (m_locker) {
                            // Cleared again because another refresh may have added its series
                            // since the clear above, so only the latest finished run is shown.
                            m_DNCharts.SeriesCollection.Clear();
                            SC.Add(S);
                            m_DNCharts.SeriesCollection.Add(SC);
                            m_DNCharts.NoDataText = strings.UI_NoPositionsAvailable_SD;
                            Invalidate(true);
                        }
                    });
                } catch(Exception exp) {
                    // Catching here keeps a failure from escaping the thread-pool thread, where an
                    // unhandled exception would end the process; the chart then stays cleared.
                    MainForm.ErrorHandler(exp);
                }
            });
        }

        /// <summary>
        /// Counts only closed positions. Each one is matched by a linear scan of the bars built so
        /// far, and bars keep the order in which they first appear.
        /// </summary>
        static P[] CreateProductDistribution(IEnumerable<Position> positions, bool fMultiCurrency, bool fSumByUnderlying)
        {
            Boolean fIsInList = false;
            List<P> list = new List<P>();
            foreach (Position p in positions) {
                if (p.IsClosed) {
                    foreach (P product in list) {
                        // Options match on underlying name and type alone, so options on one
                        // underlying in different currencies share a bar. Other instruments need
                        // ticker, currency and type to agree.
                        if(product.InstrType == p.Instrument.Type && product.InstrType == Instrument.InstrumentType.Option
                            && product.Name == P.GetOptionUnderlyingBase(p.Instrument.Ticker)) 
                        {
                            product.SumProfit(p);
                            fIsInList = true;
                            break;
                        }
                        if (product.Name == p.Instrument.Ticker 
                            && product.StrCurrency == p.Instrument.ISOCurrencySymbol
                            && product.InstrType == p.Instrument.Type) 
                        {
                            product.SumProfit(p);
                            fIsInList = true;
                            break;
                        }
                    }
                    if (!fIsInList) {
                        list.Add(new P(p, fSumByUnderlying));
                    }
                    // Reset after every closed position so the next one starts unmatched.
                    fIsInList = false;
                }
            }
            return list.ToArray();
        }
    }
}
