/*
 * Draws leverage over time as one scatter-line series per account. OnRedraw runs the leverage
 * calculation on a background task over the data provider's filtered positions and equities. The
 * result goes to one of two continuations on the UI scheduler: one rebuilds the series and axes,
 * the other reports a failure. Both continuations close the progress indicator that OnRedraw
 * opens. ReloadSpecificSettings draws up to two horizontal constant lines from the chart settings,
 * and a successful redraw also calls it once the axes are set up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using PriraTor.Database.Extensibility.Model;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
	public class LeverageChartControl : XtraChartBaseControl<LeverageChartSettings>
	{
		#region Ctors

		public LeverageChartControl
		(
			ISettingsService settingsService
		)
			: base(settingsService)
		{
			_XAxisType = AxisType.DateTime;
			_YAxisType = AxisType.Percent;

			// Resolved once when the control is created and used by every redraw.
			_LeverageCalculator = AppState.Resolve<ILeverageCalculator>();

			InitializeComponent();
		}

		#endregion

		#region Redraw

		protected override Task OnRedraw()
		{
			// Captured before the task starts, so the calculation uses the value held when the
			// redraw began.
			var virtualAccount = _DataProvider.VirtualAccount;

			// Every path below must reach EndProgress: the success continuation calls it even
			// after a caught error, and the fault continuation covers a failed or cancelled calculation.
			_DataProvider.StartProgress ();

			// The task is given the application cancellation token. If that token is already
			// cancelled before the task runs, the task ends cancelled and only the fault
			// continuation below runs.
			var calculationTask = Task<Dictionary<AccountExt, List<DateAndValue>>>.Factory.StartNew
			(
				() =>
				{
					var data = _LeverageCalculator.Calculate (_DataProvider.FilterPositions (), _DataProvider.FilterEquities ().ToArray (), virtualAccount);

					// A cancel after the calculation ends the task as cancelled, so only the
					// fault continuation runs and the chart is left untouched.
					AppState.CancellationToken.ThrowIfCancellationRequested ();

					return data;
				},
				AppState.CancellationToken
			);

			var runTask = calculationTask
				.ContinueWith
				(
					result =>
					{
						try
						{
							Title = StringResources.GetChLeverage();
							// The title is set even on this early return. A cancel that arrives
							// after the calculation has finished leaves the previous series on the
							// chart.
							if (AppState.CancellationToken.IsCancellationRequested)
								return;

							// Series are rebuilt from scratch, so accounts missing from the new
							// result drop off the chart. An empty dictionary leaves the chart with
							// no series.
							_Chart.Series.Clear ();
							foreach (var account in result.Result.Keys)
							{
								var series = new Series (account.Name, ViewType.ScatterLine);

								// Each account's list is bound as it is: Date becomes the DateTime
								// argument and Value the numeric Y value.
								series.DataSource = result.Result [account];
								series.ArgumentDataMember = nameof(DateAndValue.Date);
								series.ArgumentScaleType = ScaleType.DateTime;
								series.ValueDataMembers.AddRange(nameof(DateAndValue.Value));
								series.ValueScaleType = ScaleType.Numerical;
								series.LabelsVisibility = _CommonChartSettings.ShowLabels ? DefaultBoolean.True : DefaultBoolean.False;

								_Chart.Series.Add (series);
							}

							// This is a direct cast, so a diagram of another type throws and the
							// catch below reports it. A null diagram skips the axis setup and the
							// constant lines.
							var diagram = (XYDiagram) _Chart.Diagram;
							if (diagram != null)
							{
								diagram.AxisX.Title.Text = StringResources.GetChDate();
								diagram.AxisX.VisualRange.Auto = true;

								diagram.AxisY.Title.Text = StringResources.GetChLeverage();
								diagram.AxisY.Title.Visibility = DefaultBoolean.True;
								diagram.AxisY.VisualRange.Auto = true;
								diagram.AxisY.WholeRange.Auto = true;
								diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;

								_Chart.Legend.UseCheckBoxes = true;

								// Re-adds the constant lines to the Y axis just configured.
								ReloadSpecificSettings ();
							}
						} 
						catch (Exception error)
						{
							UiFeedbackHost.ShowExceptionReport (error);
						}
						finally
						{
							_DataProvider.EndProgress ();
						}
					},
					CancellationToken.None,
					TaskContinuationOptions.OnlyOnRanToCompletion,
					_UIScheduler
				);

			// NotOnRanToCompletion runs this for both faulted and cancelled calculations. A cancel
			// shows no report but still ends the progress.
			var faultTask = calculationTask.ContinueWith
			(
				result =>
				{
					if (result.IsFaulted)
						UiFeedbackHost.ShowExceptionReport (result.Exception);
					_DataProvider.EndProgress ();
				},
				CancellationToken.None,
				TaskContinuationOptions.NotOnRanToCompletion,
				_UIScheduler
			);

			// Only one of the two continuations ever runs and the other is cancelled; waiting for
			// both to complete covers whichever path was taken.
			return Task.Factory.ContinueWhenAll (new[] { runTask, faultTask }, _ => { });
		}

		#endregion

		#region Reload settings
        
		/// <summary>
		/// Clears and re-adds the Y-axis constant lines on every call, so repeated calls never
		/// stack duplicate lines. The property name passed in is not used.
		/// </summary>
		protected override void ReloadSpecificSettings(string propertyName="")
		{
			var diagram = _Chart.Diagram as XYDiagram;
			
			if (diagram != null)
			{
				diagram.AxisY.ConstantLines.Clear();

				if (_SpecificSettings.ConstantLine1Visible)
				{
					// The setting is divided by 100 before it becomes the axis value, so a setting
					// of 150 places the line at 1.5.
					var cl = new ConstantLine(_SpecificSettings.ContstantLine1Label, _SpecificSettings.ConstantLine1Value/100M);
					cl.ShowInLegend = false;
					cl.LineStyle.DashStyle = DashStyle.Solid;
					cl.Color = _SpecificSettings.ConstantLine1Color;
					cl.LineStyle.Thickness = _SpecificSettings.ConstantLine1Tickness;
					diagram.AxisY.ConstantLines.Add (cl);
				}

				if (_SpecificSettings.ConstantLine2Visible)
				{
					// Built the same way as the first line from its own settings, including the
					// divide by 100.
					var cl = new ConstantLine(_SpecificSettings.ContstantLine2Label, _SpecificSettings.ConstantLine2Value/100M);
					cl.ShowInLegend = false;
					cl.LineStyle.DashStyle = DashStyle.Solid;
					cl.Color = _SpecificSettings.ConstantLine2Color;
					cl.LineStyle.Thickness = _SpecificSettings.ConstantLine2Tickness;
					diagram.AxisY.ConstantLines.Add (cl);
				}
			}
		}
		#endregion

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
		
		private readonly ILeverageCalculator _LeverageCalculator;
		
		#endregion
    }
}
