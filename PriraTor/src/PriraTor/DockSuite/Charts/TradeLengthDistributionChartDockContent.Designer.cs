using System.Windows.Forms;
using DevExpress.XtraBars;
using dotnetCHARTING.WinForms;

namespace PriraTor.DockSuite.Charts
{
	internal sealed partial class TradeLengthDistributionChartDockContent
	{
		#region Designer methods
		private System.ComponentModel.IContainer components;
		private BarCheckItem barCheckItemShowPL;
		private BarCheckItem barCheckItemStackedBare;

		/// <summary>
		/// Освободить все используемые ресурсы.
		/// </summary>
		/// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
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
			var boxHeaderOptions1 = new BoxHeaderOptions();
			var boxHeaderOptions2 = new BoxHeaderOptions();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeLengthDistributionChartDockContent));
			this.barCheckItemShowPL = new BarCheckItem();
			this.barCheckItemStackedBare = new BarCheckItem();
			((System.ComponentModel.ISupportInitialize)(this.cachingChartControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popUpMenu)).BeginInit();
			this.SuspendLayout();
			// 
			// cachingChartControl
			// 
			this.cachingChartControl.Background.Color = System.Drawing.Color.White;
			this.cachingChartControl.ChartArea.Background.Color = System.Drawing.Color.FromArgb(232, 235, 238);
			this.cachingChartControl.ChartArea.CornerTopLeft = BoxCorner.Round;
			this.cachingChartControl.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(93, 28, 59);
			this.cachingChartControl.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
			this.cachingChartControl.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
			this.cachingChartControl.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
			this.cachingChartControl.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
			this.cachingChartControl.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
			this.cachingChartControl.ChartArea.LegendBox.CornerBottomRight = BoxCorner.Bevel;
			this.cachingChartControl.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
			boxHeaderOptions1.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
			boxHeaderOptions1.Background.ShadingEffectMode = ShadingEffectMode.Two;
			boxHeaderOptions1.Label.Alignment = System.Drawing.StringAlignment.Center;
			boxHeaderOptions1.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
			boxHeaderOptions1.Line.Color = System.Drawing.Color.Gray;
			boxHeaderOptions1.Shadow.Color = System.Drawing.Color.Transparent;
			this.cachingChartControl.ChartArea.LegendBox.Header = boxHeaderOptions1;
			this.cachingChartControl.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
			this.cachingChartControl.ChartArea.LegendBox.HeaderEntry.Name = "Name";
			this.cachingChartControl.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
			this.cachingChartControl.ChartArea.LegendBox.HeaderEntry.Value = "Value";
			this.cachingChartControl.ChartArea.LegendBox.HeaderEntry.Visible = false;
			this.cachingChartControl.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
			this.cachingChartControl.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
			this.cachingChartControl.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
			this.cachingChartControl.ChartArea.LegendBox.Padding = 4;
			this.cachingChartControl.ChartArea.LegendBox.Position = LegendBoxPosition.BottomLeft;
			this.cachingChartControl.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
			this.cachingChartControl.ChartArea.LegendBox.Visible = true;
			this.cachingChartControl.ChartArea.Line.Color = System.Drawing.Color.Gray;
			this.cachingChartControl.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(180, 100, 100, 100);
			this.cachingChartControl.ChartArea.Shadow.Depth = 1;
			this.cachingChartControl.ChartArea.Shadow.ExpandBy = 2F;
			this.cachingChartControl.ChartArea.StartDateOfYear = new System.DateTime(0L);
			this.cachingChartControl.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
			boxHeaderOptions2.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
			boxHeaderOptions2.Background.ShadingEffectMode = ShadingEffectMode.Two;
			boxHeaderOptions2.Label.Alignment = System.Drawing.StringAlignment.Center;
			boxHeaderOptions2.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
			boxHeaderOptions2.Line.Color = System.Drawing.Color.Gray;
			boxHeaderOptions2.Shadow.Color = System.Drawing.Color.Transparent;
			this.cachingChartControl.ChartArea.TitleBox.Header = boxHeaderOptions2;
			this.cachingChartControl.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
			this.cachingChartControl.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(97, 45, 38);
			this.cachingChartControl.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.cachingChartControl.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
			this.cachingChartControl.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
			this.cachingChartControl.ChartArea.TitleBox.Position = TitleBoxPosition.Left;
			this.cachingChartControl.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
			this.cachingChartControl.ChartArea.TitleBox.Visible = true;
			this.cachingChartControl.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(230, 230, 230);
			this.cachingChartControl.ChartArea.XAxis.DefaultTick.Line.Length = 3;
			this.cachingChartControl.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(0L);
			this.cachingChartControl.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = TimeInterval.Minute;
			this.cachingChartControl.ChartArea.XAxis.TimeInterval = TimeInterval.Default;
			this.cachingChartControl.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(0L);
			this.cachingChartControl.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
			this.cachingChartControl.ChartArea.XAxis.TimeIntervalAdvanced.Unit = TimeInterval.Default;
			this.cachingChartControl.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
			this.cachingChartControl.ChartArea.XAxis.ZeroTick.Line.Length = 3;
			this.cachingChartControl.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(198, 198, 198);
			this.cachingChartControl.ChartArea.YAxis.DefaultTick.Line.Length = 3;
			this.cachingChartControl.ChartArea.YAxis.TimeInterval = TimeInterval.Default;
			this.cachingChartControl.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(0L);
			this.cachingChartControl.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
			this.cachingChartControl.ChartArea.YAxis.TimeIntervalAdvanced.Unit = TimeInterval.Default;
			this.cachingChartControl.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
			this.cachingChartControl.ChartArea.YAxis.ZeroTick.Line.Length = 3;
			this.cachingChartControl.DefaultElement.DefaultSubValue.Visible = true;
			this.cachingChartControl.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
			this.cachingChartControl.DefaultShadow.ExpandBy = 2F;
			this.cachingChartControl.NoDataLabel.Text = "No Data";
			resources.ApplyResources(this.cachingChartControl, "DNChart");
			this.cachingChartControl.ToolTipTemplate = "";
			//
			// popUpMenu
			//
			var linkPersistInfos = new[] {
				new LinkPersistInfo(this.barCheckItemShowPL, true), 
				new LinkPersistInfo(this.barCheckItemStackedBare) };
			this.popUpMenu.LinksPersistInfo.AddRange(linkPersistInfos);
			//
			// barCheckItemShowPL
			//
			resources.ApplyResources(this.barCheckItemShowPL, "barCheckItemShowPL");
			this.barCheckItemShowPL.Id = 30;
			this.barCheckItemShowPL.Name = "barCheckItemShowPL";
			this.barCheckItemShowPL.ItemClick += (e, args) => {
				showP_L_Set(!showP_L_Get());
				UpdateChartSettings();
			};
			//
			// barCheckItemStackedBare
			//
			resources.ApplyResources(this.barCheckItemStackedBare, "barCheckItemStackedBarStyle");
			this.barCheckItemStackedBare.Id = 31;
			this.barCheckItemStackedBare.Name = "barCheckItemStackedBarStyle";
			this.barCheckItemStackedBare.ItemClick += (e, args) => {
				stackedSeries_Set(!stackedSeries_Get());
				UpdateChartSettings();
			};
			//
			// TradeLengthDistributionChartDockContent
			//
			resources.ApplyResources(this, "$this");
			Name = "TradeLengthDistributionChartDockContent";
			HelpRequested += (e, args) => UIHelper.ShowHelp(this, "Trade length distribution");

			((System.ComponentModel.ISupportInitialize)(this.cachingChartControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popUpMenu)).EndInit();
			ResumeLayout(false);
		}
		#endregion

		#region Visual properties
		private bool showP_L;
		private bool showP_L_Get()
		{
			return showP_L;
		}
		private void showP_L_Set(bool value)
		{
			showP_L = value;
		}
		private bool stackedSeries;
		private bool stackedSeries_Get()
		{
			return stackedSeries;
		}
		private void stackedSeries_Set(bool value)
		{
			stackedSeries = value;
		}
		#endregion
	}
}
