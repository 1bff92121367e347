/*
 * Plots the points that MaeMfeVsTradeOutcome.CalculateOutcome returns for the filtered positions.
 * Profit or loss runs along X, and MAE or MFE along Y, depending on Type. OnRedraw filters
 * positions on a background task, then builds a single point series, the axes and a zero line on
 * X. The crosshair override rewrites each label from the point's Tag. Type chooses the titles, the
 * labels and the calculation mode, so it needs to be set before a redraw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using PriraTor.Database.Extensibility.Model;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using Point = PriraTor.Framework.Calculation.Reports.Point;

namespace PriraTor.DockSuite.Charts.Controls
{
	public class MaeMfeVsTradeOutcomeChartControl : XtraChartBaseControl<PriceActionChartSettingsBase>
	{
		#region Ctors

		public MaeMfeVsTradeOutcomeChartControl
		(
			ISettingsService settingsService
		)
			: base(settingsService)
		{
			InitializeComponent();

			_XAxisType = AxisType.Price;
			_YAxisType = AxisType.Price;
			_ColorByArgumentX = true;

		}
		#endregion

		#region Redraw

		/// <summary>
		/// Settable from outside but readable only inside the control. Until it is set it holds the
		/// enum's default value.
		/// </summary>
		public ReportType Type { private get; set; }

		protected override async Task OnRedraw()
		{
			// Only the position filtering runs in the background task. CalculateOutcome and all
			// chart building run in the code after the await.
			var positions = await Task.Factory.StartNew
			(
				() =>
				{
					return _DataProvider.FilterPositions().ToArray();
				}
			);

			Title = Type == ReportType.MAE ? StringResources.GetChMaeVsTradeOutcome() : StringResources.GetChMfeVsTradeOutcome();

			var series = new Series(Title, ViewType.Point);

			// ToList gives the chart a concrete list to bind. Point.X becomes the argument and
			// Point.Y the value.
			series.DataSource 		= MaeMfeVsTradeOutcome.CalculateOutcome (positions, Type, _SpecificSettings.UseNetPnL, _SpecificSettings.InPips).ToList();
			series.ArgumentDataMember = nameof(Point.X);
			series.ValueDataMembers.AddRange (nameof(Point.Y));

			_Chart.Series.Clear();
			_Chart.Series.Add(series);

			var diagram = (XYDiagram) _Chart.Diagram;
			if (diagram != null)
			{
				diagram.AxisX.Title.Text = StringResources.GetChProfitLoss();
				diagram.AxisX.Title.Visibility = DefaultBoolean.True;
				diagram.AxisX.VisualRange.Auto = true;
				diagram.AxisX.WholeRange.AlwaysShowZeroLevel = true;

				diagram.AxisY.Title.Text = Type == ReportType.MAE ? StringResources.GetChMae() : StringResources.GetChMfe();
				diagram.AxisY.Title.Visibility = DefaultBoolean.True;
				diagram.AxisY.VisualRange.Auto = true;
				diagram.AxisY.WholeRange.Auto = true;
				diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;

				diagram.EnableAxisXZooming = true;
				diagram.EnableAxisXScrolling = true;
				diagram.EnableAxisYZooming = true;
				diagram.EnableAxisYScrolling = true;

				// A thick line at zero on the profit/loss axis separates losing outcomes from
				// winning ones. ShowBehind keeps it beneath the points.
				var line = new ConstantLine ();
				line.AxisValue = 0;
				line.ShowInLegend = false;
				line.ShowBehind = true;
				line.Title.Visible = false;
				line.LineStyle.Thickness = 2;

				diagram.AxisX.ConstantLines.Add (line);

				// Common settings are applied only when a diagram exists. ReloadSpecificSettings
				// below is empty, so this chart has no specific settings to apply.
				ReloadCommonSettings ();
			}
		}
		#endregion

		protected override void ReloadSpecificSettings(string propertyName="")
		{
				
		}

		/// <summary>
		/// Only the first crosshair group is relabelled. Its first line shows the ticker and share
		/// count, and its second shows MAE or MFE and the profit or loss as currency in the base
		/// format culture. Elements whose tag is not a Point keep their default text but are still
		/// coloured.
		/// </summary>
		protected override void _Chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
		{
			if (e.CrosshairElementGroups.Any())
			{
				foreach (CrosshairElement crosshairElement in e.CrosshairElementGroups.First().CrosshairElements) 
				{
					if (crosshairElement.SeriesPoint.Tag is Point tag)
					{
						crosshairElement.LabelElement.Text = $"{tag.Position.Instrument.Ticker} {tag.Position.Shares.ToString("G29")}\r\n" +
						                                     $"{(Type == ReportType.MAE ? StringResources.GetChMae() : StringResources.GetChMfe())}:{tag.Y.ToString("C", AppState.BaseFormatCulture)} {StringResources.GetChPnl()}:{tag.X.ToString("C", AppState.BaseFormatCulture)}";
					}
					
					DoColoring(crosshairElement);
				}
			}
		}

		#region Designer
		
		private System.ComponentModel.IContainer components = null;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			
		}
		
		#endregion
	}
}
