/*
 * Provides a dock window base that hosts one dotnetCHARTING chart and the DevExpress context menu
 * around it. The constructor builds the chart with AddChart, attaches the designer's popup menu to
 * it and loads 3D and shading defaults from the common chart settings. From then on, menu choices,
 * position and account changes and the initialization call all end in RedrawChart. RedrawChart
 * empties the chart and reapplies its settings, so overrides can rebuild the series. Menu check
 * marks are not kept live but are recomputed from the fields each time the popup opens. The
 * options are written to and read from a string dictionary with the layout, and position, cash and
 * equity data come from the host dock content four parents up, or are empty when there is none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.Utils;
using dotnetCHARTING.WinForms;

namespace PriraTor.DockSuite
{
	/// <summary>
	/// <para>Represents a dock window that shows a chart.</para>
	/// </summary>
	partial class ChartBaseDockContent : PriraTorBaseDockContent
	{
		#region Instance methods

		/// <summary>
		/// <para>
		/// Initializes this class.
		/// </para>
		/// </summary>
		public ChartBaseDockContent()
		{
			// Read once at construction into a readonly field, so a later change of the language
			// setting does not reach an existing window.
			this.languageCulture = PriraTor.Properties.Settings.Default.Language;

			PriraTor.Configuration.AppSettings.ChartCommonSettings chartCommonSettings;

			// The scope stays open until the end of this using block, so anything that checks
			// initializationScope sees every step below as part of initialization.
			using (this.initializationScope.CreateNewScope(true))
			{
				// Must run first: it creates barManager1 and popupMenu1, which the next lines use,
				// and the four bar dock controls that AddChart's chart is added after.
				this.InitializeComponent();

				// The chart is docked to fill the window, so it is the control that receives
				// right-clicks; that is why the popup is attached to the chart rather than to the
				// form.
				this.chart = AddChart(this.Controls);
				this.barManager1.SetPopupContextMenu(this.chart, this.popupMenu1);

				// HandleMenuBeforePopup shows shading items against this list each time the menu
				// opens, and an empty list hides the whole shading submenu.
				this.shadingModes.AddRange(new ShadingEffectMode[] {
					ShadingEffectMode.One,
					ShadingEffectMode.Two,
					ShadingEffectMode.Three,
					ShadingEffectMode.Four,
					ShadingEffectMode.Five,
					ShadingEffectMode.Six,
					ShadingEffectMode.Seven,
					ShadingEffectMode.Eight,
					ShadingEffectMode.None
				});

				this.chart.Application = "DOTNETCHARTING_LICENSE_KEY_PLACEHOLDER";
				// Without a current ServiceContext the currency culture falls back to a fixed
				// culture identifier, and the common chart settings below are not read.
				if (ServiceContext.Current != null)
				{
					// The culture comes from es.dmy for the master account's base currency and is
					// kept for the window's lifetime.
					this.currencyCulture = global::es.dmy(ServiceContext.Current.ObjectModelService.MasterAccount.BaseCurrency);
				}
				else
				{
					this.currencyCulture = new System.Globalization.CultureInfo(1033);
				}

				this.UpdateChartSettings();

				this.chart.TitleBox.Position = TitleBoxPosition.FullWithLegend;

				if (ServiceContext.Current != null)
				{
					// Reads the shared 3D and shading defaults that every chart window starts
					// from.
					chartCommonSettings = ServiceContext.Current.SettingsService.EnsureSettings(typeof(PriraTor.Configuration.AppSettings.ChartCommonSettings)) as PriraTor.Configuration.AppSettings.ChartCommonSettings;
					this.use3D = chartCommonSettings.Use3D;
					// Shading is written straight to the chart, while 3D is only stored in the
					// field.
					this.chart.ShadingEffectMode = chartCommonSettings.ShadingMode;
				}

				this.chart.TitleBox.Position = TitleBoxPosition.FullWithLegend;

				// The same HandlePositionsChanged delegate is passed to aw.ake in the FormClosing
				// handler set up by InitializeComponent.
				global::aw.akd(new System.EventHandler<EventArgs>(this.HandlePositionsChanged));

				// The field already starts false, so this keeps the chart on close dates unless
				// layout data or a menu click changes it.
				this.SetUseOpenDate(false);
			}
		}

		/// <summary>
		/// <para>
		/// Applies the 3D setting and the no data text to the chart.
		/// </para>
		/// </summary>
		protected virtual void UpdateChartSettings()
		{
			// This is the only place the use3D field reaches the chart, so SetUse3D and ParseUse3D
			// take effect only when this runs, through RedrawChart or the constructor.
			this.chart.Use3D = this.use3D;
			this.chart.NoDataText = global::bq.beu();
		}

		#region Override methods

		/// <summary>
		/// <para>
		/// Writes the chart options of this object into a dictionary.
		/// </para>
		/// </summary>
		/// <param name="data">
		/// <para>A data container for various data parameters needed to describe
		/// what this object consists of.</para>
		/// </param>
		internal override void __n70183e637f1e7e94f5863b4d(IDictionary<string, string> data)
		{
			// The base writes its entries first; any key written here replaces a base entry with
			// the same name.
			base.__n70183e637f1e7e94f5863b4d(data);
			data["Resoultion"] = this.resolution.ToString();
			// bool.ToString gives "True" or "False", which bool.Parse reads back.
			data["Use3D"] = this.GetUse3D().ToString();
			// The mode is read from the chart, not from a field, so it reflects whatever
			// SetShadingMode or the common settings last applied.
			data["ShadingMode"] = this.GetShadingMode().ToString();
			data["UseOpenDate"] = this.GetUseOpenDate().ToString();
			data["UseNetPL"] = this.GetUseNetPL().ToString();
		}

		/// <summary>
		/// <para>
		/// Reads the chart options of this object from a dictionary.
		/// </para>
		/// </summary>
		/// <param name="data">
		/// <para>A data container for various data parameters needed to describe
		/// what this object consists of.</para>
		/// </param>
		internal override void __nb337801903999a7210286164(IDictionary<string, string> data)
		{
			// These calls only set fields or the chart's shading mode; none redraws, so a restored
			// 3D or resolution value shows at the next RedrawChart.
			base.__nb337801903999a7210286164(data);
			PriraTorBaseDockContent.hma(data, "Resoultion", new Action<System.String>(this.ParseResolution), false);
			PriraTorBaseDockContent.hma(data, "Use3D", new Action<System.String>(this.ParseUse3D), false);
			// Enum.Parse here is case-sensitive and throws ArgumentException for a name that is
			// not a ShadingEffectMode member.
			PriraTorBaseDockContent.hma(data, "ShadingMode", new System.Action<System.String>(delegate(System.String args)
			{ this.SetShadingMode((ShadingEffectMode)Enum.Parse(typeof(ShadingEffectMode), args)); }), false);
			PriraTorBaseDockContent.hma(data, "UseOpenDate", new System.Action<System.String>(delegate(System.String args)
			{ this.useOpenDate = System.Boolean.Parse(args); }), false);
			PriraTorBaseDockContent.hma(data, "UseNetPL", new System.Action<System.String>(delegate(System.String args)
			{ this.useNetPL = System.Boolean.Parse(args); }), false);
		}

		/// <summary>
		/// <para>
		/// Redraws the chart.
		/// </para>
		/// </summary>
		protected virtual void RefreshChart()
		{
			// This is the hook that the Shown, position and account data handlers call, so an
			// override changes what all of them do; the base version only redraws.
			this.RedrawChart();
		}

		/// <summary>
		/// <para>
		/// Provides a place to extend the functionality of a method that processes a collection of Position objects.
		/// </para>
		/// </summary>
		/// <param name="positions">
		/// <para>The positions to process.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// A Position enumerable containing an collection of Position objects of a different,
		/// possibly extended, type.
		/// </para>
		/// </returns>
		protected virtual System.Collections.Generic.IEnumerable<PriraTor.ObjectModel.Position> ProcessPositions(System.Collections.Generic.IEnumerable<PriraTor.ObjectModel.Position> positions)
		{
			// All four Process methods follow this pattern: they hand the sequence to the host
			// dock content found four parents up.
			var parentDock = this.GetHostDockContent();
			// When there is no host the result is an empty array, never null, so callers can
			// enumerate without checking.
			return parentDock != null ? parentDock.__n63cdb626a80e5fbc20f13dd2(positions) : new PriraTor.ObjectModel.Position[0];
		}

		/// <summary>
		/// <para>
		/// Provides a place to extend the functionality of a method that processes a collection of CashTransaction objects.
		/// </para>
		/// </summary>
		/// <param name="cashTransactions">
		/// <para>The CashTransaction objects to process.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// A CashTransaction enumerable containing an collection of CashTransaction objects of a different,
		/// possibly extended, type.
		/// </para>
		/// </returns>
		protected virtual System.Collections.Generic.IEnumerable<CashTransaction> ProcessCashTransactions(IEnumerable<CashTransaction> cashTransactions)
		{
			var parentDock = this.GetHostDockContent();
			return parentDock != null ? parentDock.__nb5b860152d6c40c43bde1b9a(cashTransactions) : new CashTransaction[0];
		}

		/// <summary>
		/// <para>
		/// Provides a place to extend the functionality of a method that processes a collection of Equity objects.
		/// </para>
		/// </summary>
		/// <param name="equities">
		/// <para>The equities to process.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// A Equity enumerable containing an collection of Equity objects of a different,
		/// possibly extended, type.
		/// </para>
		/// </returns>
		protected virtual System.Collections.Generic.IEnumerable<Equity> ProcessEquities(System.Collections.Generic.IEnumerable<Equity> equities)
		{
			var parentDock = this.GetHostDockContent();
			return parentDock != null ? parentDock.__n93e126a0e699de52e7cb2648(equities) : new Equity[0];
		}

		/// <summary>
		/// <para>
		/// Provides a place to extend the functionality of a method that processes a collection of Position objects.
		/// </para>
		/// </summary>
		/// <param name="positions">
		/// <para>The positions to process.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// A Position enumerable containing an collection of Position objects of a different,
		/// possibly extended, type.
		/// </para>
		/// </returns>
		protected virtual System.Collections.Generic.IEnumerable<PriraTor.ObjectModel.Position> ProcessCombinedPositions(System.Collections.Generic.IEnumerable<PriraTor.ObjectModel.Position> positions)
		{
			var parentDock = this.GetHostDockContent();
			return parentDock != null ? parentDock.__n8a0ff8bdb14e899313da9974(positions) : new PriraTor.ObjectModel.Position[0];
		}

		/// <summary>
		/// <para>Initializes this object by redrawing the chart(s).</para>
		/// </summary>
		public override void __n93643e250f42bf7fc644c22e()
		{
			// The base initialization runs first, so the chart is redrawn after it.
			base.__n93643e250f42bf7fc644c22e();
			this.RedrawChart();
		}
		#endregion
		/// <summary>
		/// <para>
		/// Filters a collection of Position objects by the date range of the dock content this object is on.
		/// </para>
		/// </summary>
		/// <param name="positions">
		/// <para>The positions to process.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// A enumerable containing an collection of Position objects that follow certain criteria.
		/// </para>
		/// </returns>
		private IEnumerable<PriraTor.ObjectModel.Position> FilterPositionsInRange(IEnumerable<PriraTor.ObjectModel.Position> positions)
		{
			// Being an iterator, this runs only while the result is enumerated, and each position
			// asks the host again for its open-only flag and end date by walking the parent chain.
			using (var enumerator = positions.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PriraTor.ObjectModel.Position position = default(PriraTor.ObjectModel.Position);

					position = enumerator.Current;
					// In open-only mode the date range plays no part: a position is kept only if
					// it is not closed.
					if (this.ShowOpenPositionsOnly())
					{
						// Only if open in it's lifetime.
						if (position.IsClosed)
						{
							continue;
						}
						yield return position;
						continue;
					}

					// Only contained within the range.
					if (position.StartDate >= this.GetFilterEndDate() || (null != position.EndDate && position.EndDate.Value <= this.GetFilterStartDate()))
					{
						// Otherwise a position is dropped if it starts at or after the filter end
						// date, or has an end date at or before the filter start date. With the
						// range from day 5 to day 10, a position from day 3 to day 8 is kept and
						// one from day 1 to day 4 is dropped.
						continue;
					}
					// When undocked the range runs from DateTime.MinValue to DateTime.MaxValue, so
					// positions are kept whatever their dates.
					yield return position;
				}
			}
		}

		/// <summary>
		/// <para>
		/// Represents a date-value pair.
		/// </para>
		/// </summary>
		internal sealed class DateValuePair : System.IComparable<ChartBaseDockContent.DateValuePair>
		{
			/// <summary>
			/// <para>
			/// Gets the date. 
			/// </para>
			/// </summary>
			public System.DateTime GetDate()
			{
				return this.date;
			}

			/// <summary>
			/// <para>
			/// Sets the date.  
			/// </para>
			/// </summary>
			/// <param name="date">
			/// <para>The date.</para>
			/// </param>
			public void SetDate(System.DateTime date)
			{
				this.date = date;
			}

			/// <summary>
			/// <para>
			/// Gets the value.  
			/// </para>
			/// </summary>
			public decimal GetValue()
			{
				return this.value;
			}

			/// <summary>
			/// <para>
			/// Sets the value.  
			/// </para>
			/// </summary>
			/// <param name="value">
			/// <para>The value.</para>
			/// </param>
			public void SetValue(decimal value)
			{
				this.value = value;
			}

			/// <summary>
			/// <para>
			/// Compares this object to another object.
			/// </para>
			/// </summary>
			/// <param name="other">
			/// <para>The object to compare this object to.</para>
			/// </param>
			/// <returns>
			/// <para>-1 if the value is SMALLER,
			/// 0 if the values ARE EQUAL, or
			/// 1 if the value is GREATER.</para>
			/// </returns>
			public int CompareTo(ChartBaseDockContent.DateValuePair other)
			{
				// Arrange it so two elements with the same date are not considered equal.
				if (this.GetDate() == other.GetDate())
				{
					// The class does not override GetHashCode, so ties use Object.GetHashCode. Two
					// pairs on the same date with values 5 and 7 are ordered by hash, so a sorted
					// collection keeps both, while a pair compared with itself still returns 0.
					return this.GetHashCode().CompareTo(other.GetHashCode());
				}
				// Different dates order chronologically, whatever their values.
				return this.GetDate().CompareTo(other.GetDate());

			}

			private System.DateTime date;
			private decimal value;
		}

		#endregion

		#region Instance fields

		/// <summary>
		/// A scope that is active while this object is being initialized.
		/// </summary>
		protected readonly PriraTor.Utils.Scope<bool> initializationScope = new PriraTor.Utils.Scope<bool>();
		/// <summary>
		/// <para>Determines if the resolution menu is shown.</para>
		/// </summary>
		protected bool showResolutionMenu = true;
		/// <summary>
		/// <para>The resolution of the chart.</para>
		/// </summary>
		protected ChartResolution resolution = ChartResolution.Weekly;
		/// <summary>
		/// <para>
		/// The shading effects that can be chosen from the menu.
		/// </para>
		/// </summary>
		protected List<ShadingEffectMode> shadingModes = new List<ShadingEffectMode>();
		/// <summary>
		/// <para>
		/// A lock.
		/// </para>
		/// </summary>
		protected object syncRoot = new object();
		/// <summary>
		/// The culture of the current language setting.
		/// </summary>
		protected readonly System.Globalization.CultureInfo languageCulture;
		/// <summary>
		/// The culture of the master account's base currency.
		/// </summary>
		protected readonly System.Globalization.CultureInfo currencyCulture;
		protected bool optionFlag;
		protected bool secondOptionFlag = false;
		/// <summary>
		/// <para>
		/// Determines if the chart uses the open date of positions.
		/// </para>
		/// </summary>
		protected bool useOpenDate = false;
		/// <summary>
		/// <para>
		/// Determines if the chart is shown in 3D.
		/// </para>
		/// </summary>
		protected bool use3D = false;
		/// <summary>
		/// <para>The chart shown by this object.</para>
		/// </summary>
		protected dotnetCHARTING.WinForms.Chart chart;
		/// <summary>
		/// <para>
		/// Determines if the chart is calculated with net P/L.
		/// </para>
		/// </summary>
		protected bool useNetPL = false;
		#endregion

		#region Methods

		/// <summary>
		/// <para>
		/// Hides the Use Open Date menu item.
		/// </para>
		/// </summary>
		protected void HideUseOpenDateItem()
		{
			// Nothing in this class sets the item back to visible, so once hidden it stays hidden
			// for this window.
			this.barCheckItemUseOpenDate.Visibility = BarItemVisibility.Never;
		}

		/// <summary>
		/// <para>
		/// Hides the Calculate With Net PL menu item.
		/// </para>
		/// </summary>
		protected void HideCalculateWithNetPLItem()
		{
			this.barCheckItemCalculateWithNetPL.Visibility = BarItemVisibility.Never;
		}

		/// <summary>
		/// <para>
		/// Clears the plot areas by clearing its chart collection.
		/// </para>
		/// </summary>
		protected void ClearChart()
		{
			// Only the series and the axis markers are removed; shading, 3D, titles and other
			// chart styling stay as they are.
			this.chart.SeriesCollection.Clear();
			this.chart.YAxis.Markers.Clear();
			this.chart.XAxis.Markers.Clear();
		}

		/// <summary>
		/// <para>
		/// Gets a value indicating whether 3D is or isn't shown.
		/// </para>
		/// </summary>
		protected bool GetUse3D()
		{
			return this.use3D;
		}

		/// <summary>
		/// <para>
		/// Sets a value indicating whether 3D is shown.
		/// </para>
		/// </summary>
		/// <param name="use3D">
		/// <para>True to show 3D.</para>
		/// </param>
		protected void SetUse3D(bool use3D)
		{
			// Only the field changes; the chart shows it after UpdateChartSettings runs, which
			// RedrawChart does.
			this.use3D = use3D;
		}

		/// <summary>
		/// <para>
		/// Gets the resolution.
		/// </para>
		/// </summary>
		protected ChartResolution GetResolution()
		{
			return this.resolution;
		}

		/// <summary>
		/// <para>
		/// Sets the resolution.
		/// </para>
		/// </summary>
		/// <param name="resolution">
		/// <para>The resolution.</para>
		/// </param>
		protected void SetResolution(ChartResolution resolution)
		{
			// No redraw happens here; HandleResolutionClick calls RedrawChart right after, and
			// layout restore relies on a later redraw.
			this.resolution = resolution;
		}

		/// <summary>
		/// <para>Gets the shading effect of the chart.</para>
		/// </summary>
		protected ShadingEffectMode GetShadingMode()
		{
			// Reads the chart's own property, so there is no separate shading field to keep in
			// step.
			return this.chart.ShadingEffectMode;
		}

		/// <summary>
		/// <para>Sets the shading effect of the chart.</para>
		/// </summary>
		/// <param name="shadingMode">
		/// <para>The shading effect.</para>
		/// </param>
		protected void SetShadingMode(ShadingEffectMode shadingMode)
		{
			// Unlike SetUse3D, this writes straight to the chart.
			this.chart.ShadingEffectMode = shadingMode;
		}

		/// <summary>
		/// <para>Gets a value indicating whether to draw the plots using open date or close date.</para>
		/// </summary>
		protected bool GetUseOpenDate()
		{
			return this.useOpenDate;
		}

		/// <summary>
		/// <para>Sets a value indicating whether to draw the plots using open date or close date.
		/// </para>
		/// </summary>
		/// <param name="useOpenDate">
		/// <para>
		/// Whether to draw the plots using open date or close date.
		/// </para>
		/// </param>
		protected void SetUseOpenDate(bool useOpenDate)
		{
			this.useOpenDate = useOpenDate;
		}

		/// <summary>
		/// <para>Gets a value indicating whether to calculate with net P/L.</para>
		/// </summary>
		protected bool GetUseNetPL()
		{
			return this.useNetPL;
		}

		/// <summary>
		/// <para>Sets a value indicating whether to calculate with net P/L.</para>
		/// </summary>
		/// <param name="useNetPL">
		/// <para>
		/// Whether to calculate with net P/L.
		/// </para>
		/// </param>
		protected void SetUseNetPL(bool useNetPL)
		{
			this.useNetPL = useNetPL;
		}

		/// <summary>
		/// Get the DockPanelHostDockContent this object is docked in.
		/// </summary>
		/// <returns>
		/// The DockPanelHostDockContent this object is docked in or
		/// null if none was found.
		/// </returns>
		private DockPanelHostDockContent GetHostDockContent()
		{
			// Each ancestor is checked before the next is read, so a window nested fewer than four
			// levels deep returns null instead of throwing.
			if (this.Parent == null)
			{
				return null;
			}
			if (this.Parent.Parent == null)
			{
				return null;
			}
			if (this.Parent.Parent.Parent == null)
			{
				return null;
			}
			if (this.Parent.Parent.Parent.Parent == null)
			{
				return null;
			}
			// The as cast also gives null when the fourth ancestor is another type. Every caller
			// then falls back to undocked behaviour: empty data, a DateTime.MinValue to
			// DateTime.MaxValue range and open-only off.
			return this.Parent.Parent.Parent.Parent as DockPanelHostDockContent;
		}

		/// <summary>
		/// <para>The handler that redraws the charts of this object.</para>
		/// </summary>
		protected virtual void RedrawChart()
		{
			// Clearing comes before the settings, so overrides that call this first start from an
			// empty chart; anything they add before calling it is removed.
			this.ClearChart();
			this.UpdateChartSettings();
		}

		#region Handlers

		/// <summary>
		/// <para>Saves the chart in one of the supported file formats, PDF, JPEG, BMP or PNG.</para>
		/// </summary>
		/// <param name="format">
		/// <para>The format in which the chart will be saved.</para>
		/// </param>
		private void SaveChart(string format)
		{
			System.String fileFormat = ".*";
			if (format != null)
				switch (format)
				{
					// The case strings must match the Tag strings the designer puts on the four
					// save buttons. An unmatched format leaves the chart's image format and the
					// default filter as they are.
					case "PDF":
						this.chart.ImageFormat = ImageFormat.Pdf;
						fileFormat = "Pdf files (*.pdf)|*.pdf|All files (*.*)|*.*";
						break;
					case "JPEG":
						this.chart.ImageFormat = ImageFormat.Jpg;
						fileFormat = "Jpg files (*.jpg)|*.jpg|All files (*.*)|*.*";
						break;
					case "BMP":
						this.chart.ImageFormat = ImageFormat.Bmp;
						fileFormat = "Bmp files (*.bmp)|*.bmp|All files (*.*)|*.*";
						break;
					case "PNG":
						this.chart.ImageFormat = ImageFormat.Png;
						fileFormat = "Png files (*.png)|*.png|All files (*.*)|*.*";
						break;
				}
			// The using block disposes the dialog whether or not a file was chosen.
			using (System.Windows.Forms.SaveFileDialog aDialog = new System.Windows.Forms.SaveFileDialog())
			{
				aDialog.Filter = fileFormat;

				// The dialog is modal to this window. On Cancel nothing is saved, though
				// ImageFormat has already been changed above.
				if (aDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					// The chosen path is split because the chart saves to TempDirectory plus
					// FileName. The temp folder set in AddChart is replaced and stays replaced for
					// later saves.
					this.chart.TempDirectory = System.IO.Path.GetDirectoryName(aDialog.FileName);
					this.chart.FileName = System.IO.Path.GetFileName(aDialog.FileName);
					this.chart.FileManager.SaveImage();
				}
			}
		}

		/// <summary>
		/// <para>Handles the change of the positions.</para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event arguments passed along with this event.</para>
		/// </param>
		private void HandlePositionsChanged(System.Object sender, System.EventArgs e)
		{
			// Goes through the virtual RefreshChart, so an override's refresh logic also runs on
			// position changes.
			RefreshChart();
		}

		/// <summary>
		/// <para>Handles the change of a position list.</para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event arguments passed along with this event.</para>
		/// </param>
		private void HandlePositionListChanged(System.Object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			// Same route as HandlePositionsChanged, for list change notifications.
			RefreshChart();
		}

		/// <summary>
		/// <para>Handles the Click event of the Save Chart As menu items for charts.</para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event arguments passed along with this event.</para>
		/// </param>
		private void HandleSaveMenuItemClick(System.Object sender, System.EventArgs e)
		{
			System.Windows.Forms.ToolStripMenuItem aToolButtonMenuItem = null;
			// Only a ToolStripMenuItem sender is handled; any other sender is ignored and nothing
			// is saved.
			System.Windows.Forms.ToolStripMenuItem aToolButtonMenuItemAsToolStripMenuItem = sender as System.Windows.Forms.ToolStripMenuItem;
			if (null != (aToolButtonMenuItem = aToolButtonMenuItemAsToolStripMenuItem))
			{
				// The direct cast throws InvalidCastException if the Tag is not a string.
				System.String aFileData = (System.String)aToolButtonMenuItem.Tag;

				this.SaveChart(aFileData);
			}
		}

		/// <summary>
		/// <para>Handles the Click event of the Use Open Date menu item for charts.</para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event arguments passed along with this event.</para>
		/// </param>
		private void HandleUseOpenDateMenuClick(System.Object sender, System.EventArgs e)
		{
			System.Windows.Forms.ToolStripMenuItem aToolButtonMenuItem = null;
			System.Windows.Forms.ToolStripMenuItem aToolButtonMenuItemAsToolStripMenuItem = sender as System.Windows.Forms.ToolStripMenuItem;
			if (null != (aToolButtonMenuItem = aToolButtonMenuItemAsToolStripMenuItem))
			{
				// The flag flips only when the sender is a ToolStripMenuItem.
				if (this.useOpenDate == true)
				{
					this.useOpenDate = false;
				}
				else
				{
					this.useOpenDate = true;
				}
			}

			// The redraw runs for any sender, even when the flag was not flipped.
			RedrawChart();
		}

		/// <summary>
		/// <para>Handles the Click event of the Use Net PL menu item for charts.</para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event arguments passed along with this event.</para>
		/// </param>
		private void HandleNetPLMenuClick(System.Object sender, System.EventArgs e)
		{
			System.Windows.Forms.ToolStripMenuItem aToolButtonMenuItem = null;
			System.Windows.Forms.ToolStripMenuItem aToolButtonMenuItemAsToolStripMenuItem = sender as System.Windows.Forms.ToolStripMenuItem;
			if (null != (aToolButtonMenuItem = aToolButtonMenuItemAsToolStripMenuItem))
			{
				// As in HandleUseOpenDateMenuClick, the toggle depends on the sender type while
				// the redraw below always runs.
				if (this.useNetPL == true)
				{
					this.useNetPL = false;
				}
				else
				{
					this.useNetPL = true;
				}
			}

			RedrawChart();
		}


		/// <summary>
		/// <para>
		/// Redraws the chart of this object.
		/// </para>
		/// </summary>
		public virtual void UpdateChart()
		{
			// Public entry point for code outside the class; it does the same as the internal
			// redraw path.
			this.RedrawChart();
		}

		/// <summary>
		/// <para>
		/// Colors a chart element by whether its value is a profit or a loss.
		/// </para>
		/// </summary>
		/// <param name="element">
		/// <para>The element that wants to change its color.</para>
		/// </param>
		/// <param name="chartType">
		/// <para>The type of chart, which decides whether the Y or the X value is used.</para>
		/// </param>
		protected void ColorElement(dotnetCHARTING.WinForms.Element element, ChartBaseDockContent.io chartType)
		{
			// When chartType equals io.fgq the element's Y value decides its colour; for any other
			// value the X value does.
			if (chartType == io.fgq)
			{
				// A zero value leaves the element's existing colour unchanged.
				if (element.YValue == 0.0)
				{
					return;
				}

				// For example, a YValue of -12.5 gets LossColor and 3 gets ProfitColor.
				if (element.YValue < 0)
				{
					// The look-and-feel settings are fetched again on each call, so a colour
					// change in settings applies to the next element coloured.
					element.Color = ((PriraTor.Configuration.AppSettings.LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(PriraTor.Configuration.AppSettings.LookAndFeelSettings))).LossColor;
					return;
				}
				element.Color = ((PriraTor.Configuration.AppSettings.LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(PriraTor.Configuration.AppSettings.LookAndFeelSettings))).ProfitColor;
				return;
			}

			// Same three-way rule as above, applied to the X value.
			if (element.XValue == 0.0)
			{
				return;
			}

			if (element.XValue < 0)
			{
				element.Color = ((PriraTor.Configuration.AppSettings.LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(PriraTor.Configuration.AppSettings.LookAndFeelSettings))).LossColor;
				return;
			}
			element.Color = ((PriraTor.Configuration.AppSettings.LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(PriraTor.Configuration.AppSettings.LookAndFeelSettings))).ProfitColor;
		}

		/// <summary>
		/// <para>
		/// Gets the start date of the filter range of the dock content this object is on.
		/// </para>
		/// </summary>
		/// <returns>
		/// <para>
		/// The start date of the filter range, or the minimum date if this object is not docked.
		/// </para>
		/// </returns>
		protected System.DateTime GetFilterStartDate()
		{
			var aParent = this.GetHostDockContent();
			if (aParent != null)
			{
				// The start comes from the host's gme.
				return aParent.gme();
			}
			// Undocked there is no lower bound.
			return System.DateTime.MinValue;
		}

		/// <summary>
		/// <para>
		/// Gets the end date of the filter range of the dock content this object is on.
		/// </para>
		/// </summary>
		/// <returns>
		/// <para>
		/// The end date of the filter range, or the maximum date if this object is not docked.
		/// </para>
		/// </returns>
		protected System.DateTime GetFilterEndDate()
		{
			var aParent = this.GetHostDockContent();
			if (aParent != null)
			{
				// The end comes from the host's gmf.
				return aParent.gmf();
			}
			// Undocked there is no upper bound; FilterPositionsInRange compares against this
			// value.
			return System.DateTime.MaxValue;
		}

		/// <summary>
		/// <para>
		/// Determines if only the open positions should be used instead of those open within the filter range
		/// of the dock content this object is on.
		/// </para>
		/// </summary>
		/// <returns>
		/// <para>
		/// True if only the open positions should be used, otherwise false.
		/// </para>
		/// </returns>
		protected bool ShowOpenPositionsOnly()
		{
			var aParent = this.GetHostDockContent();
			// Short-circuits, so undocked the answer is false and the host's gmg is not called.
			return null != aParent && aParent.gmg();
		}

		/// <summary>
		/// <para>
		/// Redraws the chart when the account data changes.
		/// </para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event arguments passed along with this event.</para>
		/// </param>
		private void HandleAccountDataChanged(System.Object sender, System.EventArgs e)
		{
			// Goes through RefreshChart like the position handlers. The Load and FormClosing
			// delegates pass this same handler to the aw methods.
			RefreshChart();
		}

		/// <summary>
		/// <para>
		/// Saves the chart in the format stored in the tag of the clicked BarItem.
		/// </para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event data.</para>
		/// </param>
		private void HandleSaveImageClick(System.Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// The designer gives the four save buttons the Tags "PDF", "JPEG", "BMP" and "PNG",
			// which SaveChart matches.
			System.String aFileData = (System.String)e.Item.Tag;
			this.SaveChart(aFileData);
		}

		/// <summary>
		/// <para>
		/// The event handler that fires when a chart is to update its resolution.
		/// </para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event arguments passed along with this event.</para>
		/// </param>
		private void HandleResolutionClick(System.Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// The Tag holds a boxed ChartResolution set in InitializeComponent; the cast unboxes
			// it and throws if another item with a different Tag type is wired here.
			this.SetResolution((ChartResolution)e.Item.Tag);
			this.RedrawChart();
		}

		/// <summary>
		/// <para>
		/// The event handler that fires when the shading mode is to be changed.
		/// </para>
		/// </summary>
		private void HandleShadingModeClick(System.Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Same pattern as resolution: the Tag holds a boxed ShadingEffectMode set on each
			// shading item.
			this.SetShadingMode((ShadingEffectMode)e.Item.Tag);
			this.RedrawChart();
		}

		/// <summary>
		/// <para>
		/// The handler that will either enable or disable 3D mode.
		/// </para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event arguments passed along with this event.</para>
		/// </param>
		private void HandleSetUse3D(System.Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Flips the flag through the accessors; the redraw then pushes it to the chart through
			// UpdateChartSettings.
			if (this.GetUse3D())
			{
				this.SetUse3D(false);
			}
			else
			{
				this.SetUse3D(true);
			}
			this.RedrawChart();
		}

		/// <summary>
		/// <para>
		/// The handler called before the popup displays.
		/// </para>
		/// </summary>
		/// <param name="sender">
		/// <para>The object that created this event.</para>
		/// </param>
		/// <param name="e">
		/// <para>The event arguments passed along with this event.</para>
		/// </param>
		private void HandleMenuBeforePopup(System.Object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Check marks are rebuilt from the fields every time the menu opens. This way values
			// restored from layout data or set in code show correctly, and the BarCheckItem's own
			// click toggle is overwritten.
			this.barCheckItemUse3D.Checked = this.GetUse3D();
			this.barCheckItemUseOpenDate.Checked = this.GetUseOpenDate();
			this.barCheckItemCalculateWithNetPL.Checked = this.GetUseNetPL();
			// showResolutionMenu is read on each popup, so changing it takes effect the next time
			// the menu opens.
			this.barSubItemResolution.Visibility = (this.showResolutionMenu ? BarItemVisibility.Always : BarItemVisibility.Never);

			foreach (DevExpress.XtraBars.BarCheckItemLink toolStripShadingMode in this.barSubItemShadingMode.ItemLinks)
			{
				DevExpress.XtraBars.BarCheckItem aToolStripShadingModeMenuItem = null;
				dotnetCHARTING.WinForms.ShadingEffectMode enumT = default(ShadingEffectMode);

				if (null != (aToolStripShadingModeMenuItem = toolStripShadingMode.Item as DevExpress.XtraBars.BarCheckItem))
				{
					ShadingEffectMode nextEnum = (dotnetCHARTING.WinForms.ShadingEffectMode)aToolStripShadingModeMenuItem.Tag;
					if (enumT == ShadingEffectMode.None)
					{
						enumT = nextEnum;
					}

					// Determines if the user wants to show this item in the menu in addition to determining if the user wants to use shading.

					if (this.shadingModes.Contains(enumT))
					{
						aToolStripShadingModeMenuItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

						if (enumT == this.GetShadingMode())
						{
							aToolStripShadingModeMenuItem.Checked = true;
						}
						else
						{
							aToolStripShadingModeMenuItem.Checked = false;
						}
					}
					else
					{
						aToolStripShadingModeMenuItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
					}
				}
			}

			// This code only ever hides the submenu; it never makes it visible again.
			if (shadingModes.Count == 0)
			{
				// If no kinds of shading is shown, the kinds of shading menu itself should be hidden as a result.
				barSubItemShadingMode.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			}

			// Works like a radio group: each resolution item is checked only if its Tag equals the
			// current resolution.
			foreach (DevExpress.XtraBars.BarCheckItemLink toolbarButton in this.barSubItemResolution.ItemLinks)
			{
				DevExpress.XtraBars.BarCheckItem toolbarButtonAsToolStripMenuItem = null;
				ChartResolution flag;

				toolbarButtonAsToolStripMenuItem = toolbarButton.Item as DevExpress.XtraBars.BarCheckItem;
				if (null != toolbarButtonAsToolStripMenuItem)
				{
					// Update the checked state of each resolution.
					flag = (ChartResolution)toolbarButtonAsToolStripMenuItem.Tag;

					// For example, with Monthly current only barCheckItemMonthly ends up checked
					// and the other three are cleared.
					if (flag == this.GetResolution())
					{
						toolbarButtonAsToolStripMenuItem.Checked = true;
					}
					else
					{
						toolbarButtonAsToolStripMenuItem.Checked = false;
					}
				}
			}
		}

		/// <summary>
		/// <para>Restores the resolution from its text.</para>
		/// </summary>
		/// <param name="text">
		/// <para>The text of the resolution.</para>
		/// </param>
		private void ParseResolution(string text)
		{
			// Expects the enum name written by the save method, such as "Weekly"; Enum.Parse
			// throws ArgumentException for other text.
			this.resolution = (ChartResolution)Enum.Parse(typeof(ChartResolution), text);
		}

		/// <summary>
		/// <para>Restores the 3D setting from its text.</para>
		/// </summary>
		/// <param name="text">
		/// <para>The text of the 3D setting.</para>
		/// </param>
		private void ParseUse3D(string text)
		{
			// bool.Parse accepts "True" or "False" in any case and throws FormatException for
			// anything else.
			this.use3D = bool.Parse(text);
		}

		#endregion

		#endregion

		#region Static methods

		/// <summary>
		/// Adds a Chart to aControlsCollection after its instantiation and returns this object.
		/// </summary>
		/// <param name="aControlsCollection">
		/// The ControlsCollection to which the new Chart will be added.
		/// </param>
		/// <returns>
		/// An instantiated and initialized Chart that has been added to
		/// aControlsCollection.
		/// </returns>
		public static dotnetCHARTING.WinForms.Chart AddChart(System.Windows.Forms.Control.ControlCollection aControlsCollection)
		{
			// A static factory that uses no instance state: it builds and styles a chart, adds it
			// to the given collection and returns it.
			dotnetCHARTING.WinForms.Annotation aTitleBoxProperty = new dotnetCHARTING.WinForms.Annotation();
			dotnetCHARTING.WinForms.BoxHeaderOptions aBoxHeaderOptions = new dotnetCHARTING.WinForms.BoxHeaderOptions();
			dotnetCHARTING.WinForms.BoxHeaderOptions aBoxHeaderOptions2 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
			dotnetCHARTING.WinForms.BoxHeaderOptions aBoxHeaderOptions3 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
			dotnetCHARTING.WinForms.View3D aView3DProperty = new dotnetCHARTING.WinForms.View3D();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartBaseDockContent));
			// Every property below is set before the chart is added to the collection at the end.
			dotnetCHARTING.WinForms.Chart dNChart = new dotnetCHARTING.WinForms.Chart();

			dNChart.Background.Color = Color.White;
			// Three-argument FromArgb gives an opaque colour; the four-argument calls below put
			// alpha first, so 200 or 70 there means partly transparent.
			aTitleBoxProperty.Background.Color = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
			aTitleBoxProperty.Background.ShadingEffectMode = ShadingEffectMode.Background;
			aTitleBoxProperty.DynamicSize = true;
			aBoxHeaderOptions.Background.Color = Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			aBoxHeaderOptions.Background.ShadingEffectMode = ShadingEffectMode.Background;
			aBoxHeaderOptions.Label.Alignment = System.Drawing.StringAlignment.Center;
			aBoxHeaderOptions.Label.Font = new Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
			aBoxHeaderOptions.Line.Color = System.Drawing.Color.Gray;
			aBoxHeaderOptions.Shadow.Color = Color.Transparent;
			aTitleBoxProperty.Header = aBoxHeaderOptions;
			aTitleBoxProperty.InteriorLine.Color = Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			aTitleBoxProperty.Line.Color = Color.Gray;
			aTitleBoxProperty.Orientation = (dotnetCHARTING.WinForms.Orientation)5;
			aTitleBoxProperty.Padding = 2;
			aTitleBoxProperty.Shadow.Color = Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
			aTitleBoxProperty.Shadow.Depth = 1;
			aTitleBoxProperty.Shadow.ExpandBy = 2;
			aTitleBoxProperty.Shadow.Visible = false;
			// Fixed initial size for the title box; DynamicSize is set to true just above.
			aTitleBoxProperty.Size = new System.Drawing.Size(730, 294);
			aTitleBoxProperty.Visible = true;
			dNChart.Box = aTitleBoxProperty;
			dNChart.ChartArea.Background.Color = Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(238)))));
			dNChart.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Square;
			dNChart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(28)))), ((int)(((byte)(59)))));
			dNChart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
			dNChart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = Color.Empty;
			dNChart.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
			dNChart.ChartArea.Label.Font = new Font("Tahoma", 8F);
			dNChart.ChartArea.LegendBox.Background.Color = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
			dNChart.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Cut;
			dNChart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = Color.Empty;
			aBoxHeaderOptions2.Background.Color = Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			aBoxHeaderOptions2.Background.ShadingEffectMode = ShadingEffectMode.Background;
			aBoxHeaderOptions2.Label.Alignment = System.Drawing.StringAlignment.Center;
			aBoxHeaderOptions2.Label.Font = new Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
			aBoxHeaderOptions2.Line.Color = System.Drawing.Color.Gray;
			aBoxHeaderOptions2.Shadow.Color = Color.Transparent;
			dNChart.ChartArea.LegendBox.Header = aBoxHeaderOptions2;
			dNChart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
			dNChart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
			dNChart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
			dNChart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
			dNChart.ChartArea.LegendBox.HeaderEntry.Visible = false;
			dNChart.ChartArea.LegendBox.InteriorLine.Color = Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			dNChart.ChartArea.LegendBox.LabelStyle.Font = new Font("Trebuchet MS", 8F);
			dNChart.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
			dNChart.ChartArea.LegendBox.Padding = 4;
			dNChart.ChartArea.LegendBox.Position = (dotnetCHARTING.WinForms.LegendBoxPosition)0;
			dNChart.ChartArea.LegendBox.Shadow.ExpandBy = 2;
			dNChart.ChartArea.LegendBox.Visible = true;
			dNChart.ChartArea.Line.Color = Color.Gray;
			dNChart.ChartArea.Shadow.Color = Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
			dNChart.ChartArea.Shadow.Depth = 1;
			dNChart.ChartArea.Shadow.ExpandBy = 2;
			// Zero ticks is the same instant as DateTime.MinValue.
			dNChart.ChartArea.StartDateOfYear = new System.DateTime(((System.Int64)(0)));
			dNChart.ChartArea.TitleBox.Background.Color = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
			aBoxHeaderOptions3.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			aBoxHeaderOptions3.Background.ShadingEffectMode = ShadingEffectMode.Background;
			aBoxHeaderOptions3.Label.Alignment = System.Drawing.StringAlignment.Center;
			aBoxHeaderOptions3.Label.Font = new Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
			aBoxHeaderOptions3.Line.Color = System.Drawing.Color.Gray;
			aBoxHeaderOptions3.Shadow.Color = Color.Transparent;
			dNChart.ChartArea.TitleBox.Header = aBoxHeaderOptions3;
			dNChart.ChartArea.TitleBox.InteriorLine.Color = Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			dNChart.ChartArea.TitleBox.Label.Color = Color.FromArgb(((int)(((byte)(97)))), ((int)(((byte)(45)))), ((int)(((byte)(38)))));
			dNChart.ChartArea.TitleBox.Label.Font = new Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			dNChart.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
			dNChart.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
			dNChart.ChartArea.TitleBox.Shadow.ExpandBy = 2;
			dNChart.ChartArea.TitleBox.Visible = true;
			dNChart.ChartArea.XAxis.DefaultTick.GridLine.Color = Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			dNChart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
			dNChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(((System.Int64)(0)));
			dNChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = (dotnetCHARTING.WinForms.TimeInterval)13;
			dNChart.ChartArea.XAxis.TimeInterval = (dotnetCHARTING.WinForms.TimeInterval)0;
			dNChart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(((System.Int64)(0)));
			// A zero time span.
			dNChart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
			dNChart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = (dotnetCHARTING.WinForms.TimeInterval)0;
			dNChart.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
			dNChart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
			dNChart.ChartArea.YAxis.DefaultTick.GridLine.Color = Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(198)))), ((int)(((byte)(198)))));
			dNChart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
			dNChart.ChartArea.YAxis.TimeInterval = (dotnetCHARTING.WinForms.TimeInterval)0;
			dNChart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(((System.Int64)(0)));
			dNChart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
			dNChart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = (dotnetCHARTING.WinForms.TimeInterval)0;
			dNChart.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
			dNChart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
			dNChart.DataGrid = null;
			dNChart.DefaultElement.DefaultSubValue.Visible = true;
			dNChart.DefaultElement.LegendEntry.DividerLine.Color = Color.Empty;
			dNChart.DefaultShadow.ExpandBy = 2;
			// Applies the localizable properties stored under "DNChart" in this type's resources
			// after the styling above.
			resources.ApplyResources(dNChart, "DNChart");
			dNChart.LegacyMode = false;
			((System.Windows.Forms.Control)dNChart).Name = "DNChart";
			// The same text that UpdateChartSettings later assigns to NoDataText.
			dNChart.NoDataLabel.Text = global::bq.beu();
			dNChart.StartDateOfYear = new System.DateTime(((System.Int64)(0)));
			// The default folder for image files; SaveChart replaces it with the folder the user
			// picks.
			dNChart.TempDirectory = System.IO.Path.GetTempPath();
			dNChart.View3D = aView3DProperty;
			dNChart.Application = "DOTNETCHARTING_LICENSE_KEY_PLACEHOLDER";
			dNChart.ApplicationDNC = "DOTNETCHARTING_LICENSE_KEY_PLACEHOLDER";
			// Added to the collection first and then docked to fill, so it takes all the space the
			// bar dock controls leave.
			aControlsCollection.Add(dNChart);
			((System.Windows.Forms.Control)dNChart).Dock = System.Windows.Forms.DockStyle.Fill;

			// The caller keeps the returned chart; the constructor stores it in the chart field.
			return dNChart;
		}

		#region Internal

		/// <summary>
		/// <para>
		/// An enumeration of resolutions a chart can be at.
		/// </para>
		/// </summary>
		public enum ChartResolution
		{
			/// <summary>
			/// The designer uses these values as menu item Tags. The layout data stores them by
			/// name, not by number, so renaming a member breaks restoring saved layouts, while
			/// renumbering does not.
			/// </summary>
			Daily = 1,
			Weekly = 2,
			Monthly = 4,
			Yearly = 8
		}
		#endregion

		#endregion
	}
}
