/*
 * Draws a donut chart of open positions, with one ring per account and one slice per instrument.
 * RefreshChart styles the chart on the UI thread and then queues the data work to the thread pool.
 * There, BuildSeriesCollection groups open-position rows by account ID into a SeriesCollection.
 * The result is handed back through InvokeIfRequired and swapped into _dnChart while holding
 * Padlock. Any exception in that work goes to ExceptionHandler, and the chart keeps its previous
 * series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using dotnetCHARTING.WinForms;

using PriraTor.CommonObjects.Logic;
using PriraTor.Controller;
using PriraTor.Framework;
using PriraTor.ObjectModel;
using PriraTor.Utilities;
using PriraTor.View;
using PriraTor.WorkingWithDB;
using ListSortDirection = System.ComponentModel.ListSortDirection;
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
using DateTime = System.DateTime;
using Section = PriraTor.Controller.Section;
using StringAlignment = System.Drawing.StringAlignment;
using TimeSpan = System.TimeSpan;
using Position = PriraTor.ObjectModel.Position;

namespace PriraTor.DockSuite.Charts
{
	internal sealed class DiversificationPositionsToEachOtherDockContent : ChartBaseDockContent
	{
		#region TopClasses // Объявленные пользователем типы

		/// <summary>
		/// Holds one open-position row: ticker, signed amount, account ID and account name.
		/// </summary>
		public sealed class InstrumentInfo : IComparable <InstrumentInfo>
		{
			private string _ticker;
			private decimal _amount;
			private long _accountID;
			private string _accountName;

			public InstrumentInfo (string ticker, decimal amount, long id, string accName)
			{
				_ticker = ticker;
				_amount = amount;
				_accountID = id;
				_accountName = accName;
			}

			public long AccountID ()
			{
				return _accountID;
			}

			public string AccountName ()
			{
				return _accountName;
			}

			public string Ticker ()
			{
				return _ticker;
			}

			public decimal Amount ()
			{
				return _amount;
			}

			/// <summary>
			/// Orders by signed amount, so a short of -500 sorts before a long of 100.
			/// </summary>
			public int CompareTo (InstrumentInfo e)
			{
				return _amount.CompareTo (e._amount);
			}
		}

		#endregion

		#region TopFields

        private IContainer _components;

		#endregion

		#region TopConstructors

		public DiversificationPositionsToEachOtherDockContent()
		{
			// Designer values are applied first, so the settings and theme calls below override
			// them wherever they touch the same properties.
			InitializeComponent();

			this.DrawAllValues = false;
			this.LastRealDataInCollection = true;

			ShadingEffectModes.Remove (ShadingEffectMode.LightDocumentMonitorBlack);
			ShadingEffectModes.Remove (ShadingEffectMode.LightDocumentMonitorWhite);
			ShadingEffectModes.Remove (ShadingEffectMode.Matte);
			ShadingEffectModes.Remove (ShadingEffectMode.SlateESelect);

			ApplyChartSettings();
			ApplyThemeSettings();
		}

		#endregion

		#region TopMethods

		protected override void RefreshChart()
		{
			base.RefreshChart();

			List <Color> colors = new List <Color>();
			colors.Add (Color.Blue);
			colors.Add (Color.Red);
			colors.Add (Color.Orange);
			colors.Add (Color.Green);
			colors.Add (Color.BlueViolet);
			colors.Add (Color.OrangeRed);
			colors.Add (Color.DarkCyan);
			colors.Add (Color.Yellow);
			colors.Add (Color.Silver);
			colors.Add (Color.DarkOrchid);
			colors.Add (Color.GreenYellow);
			colors.Add (Color.LightPink);
			colors.Add (Color.MediumVioletRed);
			colors.Add (Color.Navy);
			colors.Add (Color.Purple);

			_dnChart.Title = ChartStrings.PositionsToEachOtherTitle();
			_dnChart.Type = ChartType.Donut;
			_dnChart.LegendBox.Template = "%icon %name";
			_dnChart.DefaultSeries.DefaultElement.ShowValue = true;
            _dnChart.PieLabelMode = PieLabelMode.Inside;
            _dnChart.DefaultElement.SmartLabel.Text = "%ElementName: %YValue (<%YPercentOfTotal,S2>)";
            _dnChart.YAxis.FormatString = "C";
            _dnChart.YAxis.CultureName = ChartCulture.IetfLanguageTag;
            _dnChart.Palette = colors.ToArray();
			// Data is loaded and grouped off the UI thread, and the chart is only touched inside
			// the invoked callback.
			ThreadPool.QueueUserWorkItem 
			(
				e =>
				{
					try
					{
						SeriesCollection result = BuildSeriesCollection ((IEnumerable <Position>) Position.GetAll());

						ControlExtensions.InvokeIfRequired 
						(
							() =>
							{
								// Clear and Add run together under Padlock, so code holding the
								// same lock never sees the emptied collection.
								lock (this.Padlock)
								{
									_dnChart.SeriesCollection.Clear();
									_dnChart.SeriesCollection.Add (result);
									this.Invalidate (true);
								}
							}
						);
					}
					catch (Exception ex)
					{
						// Catching here matters because an unhandled exception on a thread-pool
						// thread ends the process.
						ExceptionHandler.Process (ex);
					}
				}
			);
		}

		private SeriesCollection BuildSeriesCollection (IEnumerable <Position> positions)
		{
			List <InstrumentInfo> instrs = new List <InstrumentInfo>();
			// The rows come from GetOpenPositionView, so only open positions become slices.
			foreach (OpenPositionView position in GetOpenPositionView())
			{
				instrs.Add (new InstrumentInfo (position.Ticker, position.OpenAmountInBase, position.AccountID, position.AccountName));
			}

			// Every group has at least one row, so indexing with [0] below is always valid. For
			// example, rows A1/X, A2/Y, A1/Z give A1 → [X, Z] and A2 → [Y].
			var accInstrs = instrs.GroupBy (instr => instr.AccountID()).ToDictionary (t => t.Key, t => t.ToList());

			SeriesCollection serCol = new SeriesCollection();

			foreach (long accID in accInstrs.Keys)
			{
				// Each ring is named after the account of its first row.
				Series ser = new Series (accInstrs [accID] [0].AccountName());

				foreach (InstrumentInfo instr in accInstrs [accID])
				{
					Element el = new Element (string.Format ("{0}, {1}", accInstrs [accID] [0].AccountName(), instr.Ticker()));
					// A short amount of -250 becomes a slice of 250, so shorts and longs are sized
					// by magnitude alone.
					el.YValue = (double) Math.Abs (instr.Amount());

					ser.Elements.Add (el);
				}
				serCol.Add (ser);
			}
			return serCol;
		}

		private void DiversificationPositionsToEachOtherDockContent_HelpRequested (object sender, HelpEventArgs e)
		{
			// Opens the help topic for this chart when the user presses F1.
			this.HelpRequestedDlg ("Positions to each other");
		}

		#region Threading

		protected override void Dispose (bool disposing)
        {
			// _components is only disposed when disposing is true and it has been assigned.
			if (disposing && _components != null)
              	_components.Dispose();
			base.Dispose (disposing);
		}

		#endregion

		#endregion

		#region Windows Form Designer generated code

        
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiversificationPositionsToEachOtherDockContent));
            dotnetCHARTING.WinForms.BoxHeaderOptions boxHeaderOptions1 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            dotnetCHARTING.WinForms.BoxHeaderOptions boxHeaderOptions2 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            ((System.ComponentModel.ISupportInitialize)(this._dnChart)).BeginInit();
            this.SuspendLayout();
            // _dnChart
            resources.ApplyResources(this._dnChart, "DNChart");
            this._dnChart.Background.Color = System.Drawing.Color.White;
            this._dnChart.ChartArea.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(238)))));
            this._dnChart.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Square;
            this._dnChart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(28)))), ((int)(((byte)(59)))));
            this._dnChart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this._dnChart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this._dnChart.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
            this._dnChart.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            this._dnChart.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
            this._dnChart.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Round;
            this._dnChart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
            boxHeaderOptions1.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            boxHeaderOptions1.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.EffectWindows7;
            boxHeaderOptions1.Label.Alignment = System.Drawing.StringAlignment.Center;
            boxHeaderOptions1.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            boxHeaderOptions1.Line.Color = System.Drawing.Color.Gray;
            boxHeaderOptions1.Shadow.Color = System.Drawing.Color.Transparent;
            this._dnChart.ChartArea.LegendBox.Header = boxHeaderOptions1;
            this._dnChart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
            this._dnChart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this._dnChart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this._dnChart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this._dnChart.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this._dnChart.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this._dnChart.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this._dnChart.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
            this._dnChart.ChartArea.LegendBox.Padding = 4;
            this._dnChart.ChartArea.LegendBox.Position = dotnetCHARTING.WinForms.LegendBoxPosition.OutsideBottomRight;
            this._dnChart.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this._dnChart.ChartArea.LegendBox.Visible = true;
            this._dnChart.ChartArea.Line.Color = System.Drawing.Color.Gray;
            this._dnChart.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
            this._dnChart.ChartArea.Shadow.Depth = 1;
            this._dnChart.ChartArea.Shadow.ExpandBy = 2F;
            this._dnChart.ChartArea.StartDateOfYear = new System.DateTime(((long)(0)));
            this._dnChart.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
            boxHeaderOptions2.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            boxHeaderOptions2.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.EffectWindows7;
            boxHeaderOptions2.Label.Alignment = System.Drawing.StringAlignment.Center;
            boxHeaderOptions2.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            boxHeaderOptions2.Line.Color = System.Drawing.Color.Gray;
            boxHeaderOptions2.Shadow.Color = System.Drawing.Color.Transparent;
            this._dnChart.ChartArea.TitleBox.Header = boxHeaderOptions2;
            this._dnChart.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this._dnChart.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(((int)(((byte)(97)))), ((int)(((byte)(45)))), ((int)(((byte)(38)))));
            this._dnChart.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this._dnChart.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
            this._dnChart.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
            this._dnChart.ChartArea.TitleBox.Position = dotnetCHARTING.WinForms.TitleBoxPosition.Full;
            this._dnChart.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this._dnChart.ChartArea.TitleBox.Visible = true;
            this._dnChart.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this._dnChart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this._dnChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this._dnChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Years;
            this._dnChart.ChartArea.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Days;
            this._dnChart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this._dnChart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this._dnChart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Days;
            this._dnChart.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this._dnChart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this._dnChart.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(198)))), ((int)(((byte)(198)))));
            this._dnChart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this._dnChart.ChartArea.YAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Days;
            this._dnChart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this._dnChart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this._dnChart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Days;
            this._dnChart.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this._dnChart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this._dnChart.DefaultElement.DefaultSubValue.Visible = true;
            this._dnChart.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this._dnChart.DefaultShadow.ExpandBy = 2F;
            this._dnChart.NoDataLabel.Text = "No Data";
            this._dnChart.ToolTipTemplate = "";
            // DiversificationPositionsToEachOtherDockContent
            resources.ApplyResources(this, "$this");
            this.Name = "DiversificationPositionsToEachOtherDockContent";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DiversificationPositionsToEachOtherDockContent_HelpRequested);
            this.Controls.SetChildIndex(this._dnChart, 0);
            ((System.ComponentModel.ISupportInitialize)(this._dnChart)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
	}
}
