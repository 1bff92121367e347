// Stand-in for DevExpress (DevExpress.XtraPivotGrid): a pivot table over the bound rows, summarised by its row, column and data fields, shown in a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data.PivotGrid;
using DevExpress.Utils;
using DevExpress.Utils.Serializing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraPivotGrid.ViewInfo
{
	public static class PivotViewInfoMarker { }
}

namespace DevExpress.XtraPivotGrid
{
	public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }
	public enum PivotGroupInterval { Default, Date, DateDay, DateDayOfWeek, DateDayOfYear, DateWeekOfMonth, DateWeekOfYear, DateMonth, DateQuarter, DateYear, YearAge, MonthAge, WeekAge, DayAge, Alphabetical, Numeric, Hour, Custom, DateMonthYear, DateQuarterYear, DateHour, DateHourMinute, DateHourMinuteSecond, Minute, Second }
	public enum PivotSortMode { Default, Value, DisplayText, Custom, Key, None }
	public enum PivotGridHitTest { None, HeadersArea, Value, Cell }
	public enum PivotGridValueType { Value, Total, GrandTotal, CustomTotal }
	public enum PivotFilterType { Excluded, Included }
	public enum PivotSortOrder { Ascending, Descending }

	public class PivotGridCustomTotal
	{
		public PivotGridCustomTotal() { }
		public PivotGridCustomTotal(PivotSummaryType summaryType) { SummaryType = summaryType; }
		public PivotSummaryType SummaryType { get; set; }
		public FormatInfo Format { get; } = new FormatInfo();
	}
	public class PivotGridCustomTotalCollection : Collection<PivotGridCustomTotal>
	{
		public void AddRange(PivotGridCustomTotal[] totals) { foreach (var t in totals) Add(t); }
	}
	public class PivotGridFieldFilterValues
	{
		public List<object> Values { get; } = new List<object>();
		public PivotFilterType FilterType { get; set; }
		public bool HasFilter => Values.Count > 0 || FilterType == PivotFilterType.Included;
		public void Clear() { Values.Clear(); FilterType = PivotFilterType.Excluded; }
		public void Add(object value) { Values.Add(value); }
	}
	public class PivotGridFieldToolTips
	{
		public string ValueText { get; set; }
	}
	public class PivotGridFieldOptions
	{
		public bool AllowEdit { get; set; } = true;
		public bool AllowFilter { get; set; } = true;
		public bool AllowSort { get; set; } = true;
	}

	/// <summary>A field: where it sits (area, index), how its values group and how the data area sums it.</summary>
	public class PivotGridField : Component
	{
		string caption;
		public PivotGridField() { }
		public PivotGridField(string fieldName, PivotArea area) { FieldName = fieldName; Area = area; }
		public string Name { get; set; }
		public string FieldName { get; set; }
		public string Caption { get { return caption ?? FieldName; } set { caption = value; } }
		public PivotArea Area { get; set; } = PivotArea.FilterArea;
		public int AreaIndex { get; set; }
		public bool Visible { get; set; } = true;
		public int Width { get; set; } = 100;
		public PivotSummaryType SummaryType { get; set; } = PivotSummaryType.Sum;
		public PivotGroupInterval GroupInterval { get; set; }
		public int GroupIntervalNumericRange { get; set; } = 10;
		public PivotSortMode SortMode { get; set; }
		public PivotSortOrder SortOrder { get; set; }
		public FormatInfo CellFormat { get; } = new FormatInfo();
		public FormatInfo ValueFormat { get; } = new FormatInfo();
		public PivotGridCustomTotalCollection CustomTotals { get; } = new PivotGridCustomTotalCollection();
		public PivotGridFieldFilterValues FilterValues { get; } = new PivotGridFieldFilterValues();
		public PivotGridFieldToolTips ToolTips { get; } = new PivotGridFieldToolTips();
		public PivotGridFieldOptions Options { get; } = new PivotGridFieldOptions();
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public object Tag { get; set; }
		public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
		public PivotGridControl PivotGrid { get; internal set; }
		public override string ToString() => Caption;
		/// <summary>The value a row contributes to this field's groups.</summary>
		internal object Group(object v)
		{
			if (v is DateTime d)
				switch (GroupInterval)
				{
					case PivotGroupInterval.Date: return d.Date;
					case PivotGroupInterval.DateDay: return d.Day;
					case PivotGroupInterval.DateDayOfWeek: return d.DayOfWeek;
					case PivotGroupInterval.DateDayOfYear: return d.DayOfYear;
					case PivotGroupInterval.DateWeekOfYear: return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
					case PivotGroupInterval.DateWeekOfMonth: return (d.Day - 1) / 7 + 1;
					case PivotGroupInterval.DateMonth: return d.Month;
					case PivotGroupInterval.DateQuarter: return (d.Month - 1) / 3 + 1;
					case PivotGroupInterval.DateYear: return d.Year;
					case PivotGroupInterval.DateMonthYear: return new DateTime(d.Year, d.Month, 1);
					case PivotGroupInterval.DateQuarterYear: return new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1);
					case PivotGroupInterval.Hour: return d.Hour;
					case PivotGroupInterval.DateHour: return new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0);
				}
			if (GroupInterval == PivotGroupInterval.Alphabetical && v != null) { var s = v.ToString(); return s.Length > 0 ? s.Substring(0, 1) : s; }
			if (GroupInterval == PivotGroupInterval.Numeric && v is IConvertible && !(v is string)) { var x = Convert.ToDouble(v); return Math.Floor(x / GroupIntervalNumericRange) * GroupIntervalNumericRange; }
			// Group intervals without a case above, such as YearAge, Custom or DateHourMinute,
			// fall through to the unchanged value in this stub, unlike DevExpress, which groups by
			// those intervals.
			return v;
		}
		internal string ValueText(object v)
		{
			if (v is int m && GroupInterval == PivotGroupInterval.DateMonth) return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(m);
			return ValueFormat.FormatType != FormatType.None || !string.IsNullOrEmpty(ValueFormat.FormatString) ? ValueFormat.GetDisplayText(v) : Convert.ToString(v, CultureInfo.CurrentCulture);
		}
	}
	public class PivotGridFieldCollection : Collection<PivotGridField>
	{
		readonly PivotGridControl owner;
		internal PivotGridFieldCollection(PivotGridControl owner) { this.owner = owner; }
		public PivotGridField this[string fieldName] => this.FirstOrDefault(f => f.FieldName == fieldName || f.Name == fieldName);
		public void AddRange(PivotGridField[] fields) { foreach (var f in fields) Add(f); }
		public PivotGridField Add(string fieldName, PivotArea area) { var f = new PivotGridField(fieldName, area); Add(f); return f; }
		protected override void InsertItem(int index, PivotGridField item) { item.PivotGrid = owner; base.InsertItem(index, item); }
	}
	public class PivotGridOptionsChartDataSource
	{
		public bool ProvideDataByColumns { get; set; } = true;
		public bool ProvideColumnGrandTotals { get; set; }
		public int UpdateDelay { get; set; }
	}
	public class PivotGridOptionsView
	{
		public bool ShowColumnGrandTotals { get; set; } = true;
		public bool ShowRowGrandTotals { get; set; } = true;
		public bool ShowColumnHeaders { get; set; } = true;
	}

	public class PivotDrillDownDataRow
	{
		internal PivotDrillDownDataRow(int index, object row) { ListSourceRowIndex = index; Row = row; }
		public int ListSourceRowIndex { get; }
		public object Row { get; }
	}
	public class PivotDrillDownDataSource : IEnumerable<PivotDrillDownDataRow>
	{
		readonly List<PivotDrillDownDataRow> rows;
		internal PivotDrillDownDataSource(List<PivotDrillDownDataRow> rows) { this.rows = rows; }
		public int RowCount => rows.Count;
		public PivotDrillDownDataRow this[int index] => rows[index];
		public IEnumerator<PivotDrillDownDataRow> GetEnumerator() => rows.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => rows.GetEnumerator();
	}
	public class PivotGridCustomSummaryEventArgs : EventArgs
	{
		readonly List<PivotDrillDownDataRow> rows;
		internal PivotGridCustomSummaryEventArgs(PivotGridField dataField, PivotGridField rowField, PivotGridField columnField, List<PivotDrillDownDataRow> rows) { DataField = dataField; RowField = rowField; ColumnField = columnField; this.rows = rows; }
		public PivotGridField DataField { get; }
		public PivotGridField RowField { get; }
		public PivotGridField ColumnField { get; }
		public object CustomValue { get; set; }
		public PivotDrillDownDataSource CreateDrillDownDataSource() => new PivotDrillDownDataSource(rows);
	}
	public class PivotGridCustomFieldSortEventArgs : EventArgs
	{
		internal PivotGridCustomFieldSortEventArgs(PivotGridField field, object v1, object v2) { Field = field; Value1 = v1; Value2 = v2; }
		public PivotGridField Field { get; }
		public object Value1 { get; }
		public object Value2 { get; }
		public PivotSortOrder SortOrder => Field.SortOrder;
		public bool Handled { get; set; }
		public int Result { get; set; }
	}
	public class PivotFieldDisplayTextEventArgs : EventArgs
	{
		internal PivotFieldDisplayTextEventArgs(PivotGridField field, object value, PivotGridValueType type, bool isColumn, string text) { Field = field; Value = value; ValueType = type; IsColumn = isColumn; DisplayText = text; }
		public PivotGridField Field { get; }
		public object Value { get; }
		public PivotGridValueType ValueType { get; }
		public bool IsColumn { get; }
		public string DisplayText { get; set; }
	}
	public class PivotCustomDrawCellEventArgs : EventArgs
	{
		internal PivotCustomDrawCellEventArgs(PivotGridField dataField, object value, AppearanceObject appearance, int columnIndex, int rowIndex) { DataField = dataField; Value = value; Appearance = appearance; ColumnIndex = columnIndex; RowIndex = rowIndex; }
		public PivotGridField DataField { get; }
		public object Value { get; }
		public AppearanceObject Appearance { get; }
		public int ColumnIndex { get; }
		public int RowIndex { get; }
		public bool Handled { get; set; }
	}
	public class PopupMenuShowingEventArgs : EventArgs
	{
		internal PopupMenuShowingEventArgs(Point point, ContextMenuStrip menu) { Point = point; Menu = menu; }
		public Point Point { get; }
		public ContextMenuStrip Menu { get; }
		public bool Allow { get; set; } = true;
	}
	public class PivotGridHitInfo
	{
		internal PivotGridHitInfo(PivotGridHitTest hitTest) { HitTest = hitTest; }
		public PivotGridHitTest HitTest { get; }
	}
	public delegate void PivotGridCustomSummaryEventHandler(object sender, PivotGridCustomSummaryEventArgs e);
	public delegate void PivotGridCustomFieldSortEventHandler(object sender, PivotGridCustomFieldSortEventArgs e);
	public delegate void PivotFieldDisplayTextEventHandler(object sender, PivotFieldDisplayTextEventArgs e);
	public delegate void PivotCustomDrawCellEventHandler(object sender, PivotCustomDrawCellEventArgs e);
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

	/// <summary>One summarised point for a chart bound to the pivot.</summary>
	public class PivotChartItem
	{
		public string Series { get; set; }
		public object Argument { get; set; }
		public object Value { get; set; }
	}

	/// <summary>Groups the bound rows by the row and column fields and summarises each data field per cell, with grand totals.</summary>
	public class PivotGridControl : DevExpress.XtraEditors.Container.EditorContainer, ISupportInitialize, ISupportXtraSerializer
	{
		readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, BackgroundColor = SystemColors.Window, SelectionMode = DataGridViewSelectionMode.CellSelect };
		object dataSource;
		bool initializing;
		IList list = new object[0];
		PropertyDescriptorCollection props;
		List<object[]> rowKeys = new List<object[]>(), colKeys = new List<object[]>();
		PivotGridField[] rowFields = new PivotGridField[0], colFields = new PivotGridField[0], dataFields = new PivotGridField[0];
		Dictionary<string, List<int>> cells = new Dictionary<string, List<int>>();
		readonly List<PivotGridField> cellField = new List<PivotGridField>();
		public PivotGridControl()
		{
			Fields = new PivotGridFieldCollection(this);
			Controls.Add(grid);
			grid.CellFormatting += OnCellFormatting;
			grid.MouseUp += (s, e) =>
			{
				OnMouseUp(e);
				if (e.Button != MouseButtons.Right || PopupMenuShowing == null) return;
				// The menu handed to PopupMenuShowing starts empty in this stub and is shown only
				// if a handler adds items, unlike DevExpress, which fills the menu with its own
				// default commands.
				var menu = new ContextMenuStrip();
				var a = new PopupMenuShowingEventArgs(e.Location, menu);
				PopupMenuShowing(this, a);
				if (a.Allow && menu.Items.Count > 0) menu.Show(grid, e.Location);
			};
			grid.MouseDown += (s, e) => OnMouseDown(e);
			grid.DoubleClick += (s, e) => OnDoubleClick(e);
		}
		public PivotGridFieldCollection Fields { get; }
		public object DataSource { get { return dataSource; } set { if (dataSource is IBindingList o) o.ListChanged -= OnListChanged; if (dataSource is BindingSource ob) ob.ListChanged -= OnListChanged; dataSource = value; if (value is BindingSource b) b.ListChanged += OnListChanged; else if (value is IBindingList l) l.ListChanged += OnListChanged; RefreshData(); } }
		public string DataMember { get; set; }
		/// <summary>
		/// The filter string is stored but never applied to the rows in this stub; only
		/// FilterValues on the fields restrict the rows, unlike DevExpress, which filters the data
		/// by this criteria string.
		/// </summary>
		public string ActiveFilterString { get; set; } = "";
		public PivotGridOptionsChartDataSource OptionsChartDataSource { get; } = new PivotGridOptionsChartDataSource();
		public PivotGridOptionsView OptionsView { get; } = new PivotGridOptionsView();
		public object MenuManager { get; set; }
		public event PivotGridCustomSummaryEventHandler CustomSummary;
		public event PivotGridCustomFieldSortEventHandler CustomFieldSort;
		public event PivotFieldDisplayTextEventHandler FieldValueDisplayText;
		public event PivotCustomDrawCellEventHandler CustomDrawCell;
		public event PopupMenuShowingEventHandler PopupMenuShowing;
		/// <summary>Raised after the table is recomputed; a ChartControl bound to the pivot redraws from it.</summary>
		public event EventHandler DataChanged;
		void OnListChanged(object sender, ListChangedEventArgs e) { RefreshData(); }
		public void BeginInit() { initializing = true; }
		public void EndInit() { initializing = false; RefreshData(); }
		/// <summary>
		/// BeginUpdate and BeginInit share one flag with no count, so in nested pairs the first
		/// EndUpdate already recomputes, unlike DevExpress, which counts nested update calls.
		/// </summary>
		public void BeginUpdate() { initializing = true; }
		public void EndUpdate() { initializing = false; RefreshData(); }
		public void RefreshData() { if (!initializing) Compute(); }
		public override void Refresh() { RefreshData(); base.Refresh(); }
		public PivotGridHitInfo CalcHitInfo(Point p)
		{
			var t = grid.HitTest(p.X, p.Y);
			if (t.Type == DataGridViewHitTestType.ColumnHeader) return new PivotGridHitInfo(PivotGridHitTest.HeadersArea);
			if (t.Type != DataGridViewHitTestType.Cell) return new PivotGridHitInfo(PivotGridHitTest.None);
			return new PivotGridHitInfo(t.ColumnIndex < rowFields.Length ? PivotGridHitTest.Value : PivotGridHitTest.Cell);
		}

		object Raw(int index, PivotGridField f)
		{
			var p = props?.Find(f.FieldName ?? "", true);
			return p == null ? null : p.GetValue(list[index]);
		}
		object Key(int index, PivotGridField f) => f.Group(Raw(index, f));
		int Compare(PivotGridField f, object a, object b)
		{
			// The event is raised for every field being sorted whenever a handler is attached,
			// whatever its SortMode, unlike DevExpress, which raises it only for fields whose
			// SortMode is Custom.
			if (CustomFieldSort != null)
			{
				var e = new PivotGridCustomFieldSortEventArgs(f, a, b);
				CustomFieldSort(this, e);
				if (e.Handled) return f.SortOrder == PivotSortOrder.Descending ? -e.Result : e.Result;
			}
			int r = a == null ? (b == null ? 0 : -1) : b == null ? 1 : a.GetType() == b.GetType() && a is IComparable c ? c.CompareTo(b) : string.CompareOrdinal(a.ToString(), b.ToString());
			return f.SortOrder == PivotSortOrder.Descending ? -r : r;
		}
		List<object[]> Keys(PivotGridField[] fields, IEnumerable<int> rows)
		{
			var keys = rows.Select(i => fields.Select(f => Key(i, f)).ToArray()).Distinct(KeyComparer.Instance).ToList();
			keys.Sort((a, b) => { for (int k = 0; k < fields.Length; k++) { int r = Compare(fields[k], a[k], b[k]); if (r != 0) return r; } return 0; });
			return keys;
		}
		sealed class KeyComparer : IEqualityComparer<object[]>
		{
			public static readonly KeyComparer Instance = new KeyComparer();
			public bool Equals(object[] a, object[] b) => a.Length == b.Length && a.Zip(b, (x, y) => object.Equals(x, y)).All(x => x);
			public int GetHashCode(object[] a) => a.Aggregate(17, (h, x) => h * 31 + (x?.GetHashCode() ?? 0));
		}
		static string Id(object[] key) => string.Join("\u0001", key.Select(k => k?.ToString() ?? "\u0002"));

		/// <summary>The summary of one data field over the given rows.</summary>
		object Summary(PivotGridField df, List<int> rows, PivotGridField rowField, PivotGridField colField)
		{
			var type = df.SummaryType;
			if (type == PivotSummaryType.Custom)
			{
				var e = new PivotGridCustomSummaryEventArgs(df, rowField, colField, rows.Select(i => new PivotDrillDownDataRow(i, list[i])).ToList());
				CustomSummary?.Invoke(this, e);
				return e.CustomValue;
			}
			if (type == PivotSummaryType.Count) return rows.Count;
			var vals = rows.Select(i => Raw(i, df)).Where(v => v != null && !(v is DBNull)).ToList();
			if (vals.Count == 0) return null;
			if (vals.All(v => v is decimal))
			{
				var d = vals.Cast<decimal>().ToList();
				switch (type) { case PivotSummaryType.Min: return d.Min(); case PivotSummaryType.Max: return d.Max(); case PivotSummaryType.Average: return d.Average(); case PivotSummaryType.Sum: return d.Sum(); }
			}
			var x = vals.Select(v => { try { return Convert.ToDouble(v, CultureInfo.InvariantCulture); } catch { return double.NaN; } }).Where(v => !double.IsNaN(v)).ToList();
			if (x.Count == 0) return null;
			switch (type)
			{
				case PivotSummaryType.Min: return x.Min();
				case PivotSummaryType.Max: return x.Max();
				case PivotSummaryType.Average: return x.Average();
				case PivotSummaryType.StdDev: case PivotSummaryType.Var: case PivotSummaryType.StdDevp: case PivotSummaryType.Varp:
					{
						double m = x.Average(), ss = x.Sum(v => (v - m) * (v - m));
						bool pop = type == PivotSummaryType.StdDevp || type == PivotSummaryType.Varp;
						double var = x.Count > (pop ? 0 : 1) ? ss / (x.Count - (pop ? 0 : 1)) : 0;
						return type == PivotSummaryType.StdDev || type == PivotSummaryType.StdDevp ? Math.Sqrt(var) : var;
					}
				default: return x.Sum();
			}
		}
		/// <summary>The summary for a row key and column key (null = grand total) of a data field.</summary>
		bool Included(int i)
		{
			foreach (var f in Fields)
			{
				if (!f.FilterValues.HasFilter) continue;
				bool has = f.FilterValues.Values.Contains(Key(i, f));
				if (has != (f.FilterValues.FilterType == PivotFilterType.Included)) return false;
			}
			return true;
		}
		PivotGridField[] InArea(PivotArea a) => Fields.Where(f => f.Visible && f.Area == a).OrderBy(f => f.AreaIndex).ToArray();
		string ValueText(PivotGridField f, object v, bool isColumn)
		{
			var e = new PivotFieldDisplayTextEventArgs(f, v, PivotGridValueType.Value, isColumn, f.ValueText(v));
			FieldValueDisplayText?.Invoke(this, e);
			return e.DisplayText;
		}
		string TotalText(bool isColumn, PivotGridField f)
		{
			var e = new PivotFieldDisplayTextEventArgs(f, null, PivotGridValueType.GrandTotal, isColumn, "Grand Total");
			FieldValueDisplayText?.Invoke(this, e);
			return e.DisplayText;
		}

		void Compute()
		{
			var src = dataSource;
			list = src == null ? new object[0] : ListBindingHelper.GetList(src, DataMember) as IList ?? new object[0];
			props = ListBindingHelper.GetListItemProperties(list);
			rowFields = InArea(PivotArea.RowArea); colFields = InArea(PivotArea.ColumnArea); dataFields = InArea(PivotArea.DataArea);
			var included = Enumerable.Range(0, list.Count).Where(Included).ToList();
			rowKeys = Keys(rowFields, included); colKeys = Keys(colFields, included);
			cells = new Dictionary<string, List<int>>();
			foreach (var i in included)
			{
				string r = Id(rowFields.Select(f => Key(i, f)).ToArray()), c = Id(colFields.Select(f => Key(i, f)).ToArray());
				foreach (var k in new[] { r + "|" + c, r + "|*", "*|" + c, "*|*" })
				{
					if (!cells.TryGetValue(k, out var l)) cells[k] = l = new List<int>();
					l.Add(i);
				}
			}
			grid.SuspendLayout();
			grid.Rows.Clear(); grid.Columns.Clear(); cellField.Clear();
			foreach (var f in rowFields) { grid.Columns.Add(f.Name ?? f.FieldName, f.Caption); cellField.Add(null); }
			if (dataFields.Length > 0)
			{
				bool hasCols = colFields.Length > 0;
				foreach (var ck in colKeys.Where(k => hasCols))
					foreach (var df in dataFields) { grid.Columns.Add("", string.Join(" | ", ck.Select((v, k) => ValueText(colFields[k], v, true))) + (dataFields.Length > 1 ? " - " + df.Caption : "")); cellField.Add(df); }
				if (!hasCols || OptionsView.ShowRowGrandTotals)
					foreach (var df in dataFields) { grid.Columns.Add("", hasCols ? TotalText(true, df) + (dataFields.Length > 1 ? " - " + df.Caption : "") : df.Caption); cellField.Add(df); }
			}
			foreach (DataGridViewColumn c in grid.Columns) { c.SortMode = DataGridViewColumnSortMode.NotSortable; var f = c.Index < rowFields.Length ? rowFields[c.Index] : cellField[c.Index]; if (f != null) c.Width = Math.Max(20, f.Width); }
			var rowsToShow = rowFields.Length > 0 ? rowKeys.Select(k => (object[])k).ToList() : new List<object[]>();
			if (rowFields.Length == 0 || OptionsView.ShowColumnGrandTotals) rowsToShow.Add(null);
			foreach (var rk in rowsToShow)
			{
				var vals = new List<object>();
				for (int k = 0; k < rowFields.Length; k++) vals.Add(rk == null ? (k == 0 ? TotalText(false, rowFields[0]) : "") : ValueText(rowFields[k], rk[k], false));
				string rid = rk == null ? "*" : Id(rk);
				foreach (var ck in colFields.Length > 0 ? colKeys : new List<object[]>())
					foreach (var df in dataFields) vals.Add(Cell(df, rid, Id(ck), rk, ck));
				if (colFields.Length == 0 || OptionsView.ShowRowGrandTotals)
					foreach (var df in dataFields) if (grid.Columns.Count > vals.Count) vals.Add(Cell(df, rid, "*", rk, null));
				if (grid.Columns.Count > 0) { int i = grid.Rows.Add(vals.ToArray()); grid.Rows[i].Tag = rk; }
			}
			grid.ResumeLayout();
			DataChanged?.Invoke(this, EventArgs.Empty);
		}
		PivotGridField RF(object[] rk) => rk == null || rowFields.Length == 0 ? null : rowFields.Last();
		PivotGridField CF(object[] ck) => ck == null || colFields.Length == 0 ? null : colFields.Last();
		object Cell(PivotGridField df, string rid, string cid, object[] rk, object[] ck)
		{
			cells.TryGetValue(rid + "|" + cid, out var rows);
			rows = rows ?? new List<int>();
			return new CellValue(df, rows.Count == 0 && df.SummaryType != PivotSummaryType.Custom ? null : Summary(df, rows, RF(rk), CF(ck)));
		}
		sealed class CellValue
		{
			public CellValue(PivotGridField f, object v) { Field = f; Value = v; }
			public readonly PivotGridField Field; public readonly object Value;
			public override string ToString() => Value == null ? "" : Field.CellFormat.FormatType != FormatType.None || !string.IsNullOrEmpty(Field.CellFormat.FormatString) ? Field.CellFormat.GetDisplayText(Value) : Convert.ToString(Value, CultureInfo.CurrentCulture);
		}
		void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.RowIndex < 0 || !(e.Value is CellValue v)) return;
			e.Value = v.ToString(); e.FormattingApplied = true;
			e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			if (CustomDrawCell == null) return;
			var a = new AppearanceObject();
			// The event is raised while the DataGridView formats the cell, not while it paints it.
			// Handled is ignored, and only the fore colour, back colour and font of the appearance
			// are used, unlike DevExpress, where setting Handled skips the default painting.
			CustomDrawCell(this, new PivotCustomDrawCellEventArgs(v.Field, v.Value, a, e.ColumnIndex - rowFields.Length, e.RowIndex));
			if (a.Options.UseForeColor && !a.ForeColor.IsEmpty) e.CellStyle.ForeColor = a.ForeColor;
			if (a.Options.UseBackColor && !a.BackColor.IsEmpty) e.CellStyle.BackColor = a.BackColor;
			if (a.Options.UseFont) e.CellStyle.Font = a.Font;
		}

		/// <summary>The points a bound chart shows: by default one series per column value, arguments from the row values, values from the first data field.</summary>
		public List<PivotChartItem> GetChartData()
		{
			var r = new List<PivotChartItem>();
			if (dataFields.Length == 0) return r;
			var df = dataFields[0];
			var rks = rowKeys.Select(k => (object[])k).ToList();
			var cks = colKeys.Select(k => (object[])k).ToList();
			if (rowFields.Length == 0) rks = new List<object[]> { null };
			if (colFields.Length == 0) cks = new List<object[]> { null };
			else if (OptionsChartDataSource.ProvideColumnGrandTotals) cks.Add(null);
			Func<object[], PivotGridField[], bool, string> text = (k, fs, col) => k == null ? TotalText(col, df) : string.Join(" | ", k.Select((v, i) => ValueText(fs[i], v, col)));
			foreach (var rk in rks)
				foreach (var ck in cks)
				{
					cells.TryGetValue((rk == null ? "*" : Id(rk)) + "|" + (ck == null ? "*" : Id(ck)), out var rows);
					if (rows == null) continue;
					var v = Summary(df, rows, RF(rk), CF(ck));
					if (v == null) continue;
					string rt = rowFields.Length == 0 ? df.Caption : text(rk, rowFields, false), ct = colFields.Length == 0 ? df.Caption : text(ck, colFields, true);
					r.Add(OptionsChartDataSource.ProvideDataByColumns ? new PivotChartItem { Series = ct, Argument = rt, Value = v } : new PivotChartItem { Series = rt, Argument = ct, Value = v });
				}
			return r;
		}

		string[] Headers => grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).ToArray();
		IEnumerable<string[]> TextRows => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray()).ToList();
		public void ExportToXls(string path) { ExportWriter.Xls(path, Headers, TextRows); }
		/// <summary>
		/// The export options are ignored in this stub and the plain overload runs, unlike
		/// DevExpress, which applies them to the file.
		/// </summary>
		public void ExportToXls(string path, XlsExportOptions options) { ExportToXls(path); }
		public void ExportToXlsx(string path) { ExportWriter.Xlsx(path, Headers, TextRows); }
		/// <summary>
		/// The export options are ignored here too, unlike DevExpress.
		/// </summary>
		public void ExportToXlsx(string path, XlsxExportOptions options) { ExportToXlsx(path); }
		public void ExportToText(string path) { ExportWriter.Csv(path, Headers, TextRows, '\t'); }
		public void ExportToHtml(string path) { ExportWriter.Html(path, Headers, TextRows); }
		/// <summary>
		/// MHT export writes the same plain HTML as ExportToHtml in this stub, unlike DevExpress,
		/// which writes a single-file MHT archive.
		/// </summary>
		public void ExportToMht(string path) { ExportWriter.Html(path, Headers, TextRows); }
		public void ExportToRtf(string path) { ExportWriter.Rtf(path, Headers, TextRows); }
		public void ExportToPdf(string path) { ExportWriter.Pdf(path, new[] { Headers }.Concat(TextRows).Select(r => string.Join("  ", r))); }
		public void ShowPrintPreview() { ExportWriter.Preview(this); }
		/// <summary>
		/// Print opens the same preview as ShowPrintPreview in this stub, unlike DevExpress, which
		/// sends the grid straight to the printer.
		/// </summary>
		public void Print() { ExportWriter.Preview(this); }

		public void SaveLayoutToStream(Stream stream)
		{
			// The layout saved here holds only each field's names, area, area index, visibility,
			// width and sort order, unlike DevExpress, whose saved layout keeps many more
			// settings.
			new XElement("PivotLayout", Fields.Select(f => new XElement("Field", new XAttribute("Name", f.Name ?? ""), new XAttribute("FieldName", f.FieldName ?? ""), new XAttribute("Area", f.Area),
				new XAttribute("AreaIndex", f.AreaIndex), new XAttribute("Visible", f.Visible), new XAttribute("Width", f.Width), new XAttribute("SortOrder", f.SortOrder)))).Save(stream);
		}
		public void RestoreLayoutFromStream(Stream stream)
		{
			XElement e;
			try { e = XElement.Load(stream); } catch (System.Xml.XmlException) { return; }
			foreach (var x in e.Elements("Field"))
			{
				var f = Fields.FirstOrDefault(k => !string.IsNullOrEmpty(k.Name) && k.Name == (string)x.Attribute("Name")) ?? Fields.FirstOrDefault(k => k.FieldName == (string)x.Attribute("FieldName"));
				if (f == null) continue;
				f.Area = (PivotArea)Enum.Parse(typeof(PivotArea), (string)x.Attribute("Area"));
				f.AreaIndex = (int)x.Attribute("AreaIndex"); f.Visible = (bool)x.Attribute("Visible"); f.Width = (int)x.Attribute("Width");
				f.SortOrder = (PivotSortOrder)Enum.Parse(typeof(PivotSortOrder), (string)x.Attribute("SortOrder"));
			}
			RefreshData();
		}
		public void SaveLayoutToXml(string xmlFile) { using (var s = File.Create(xmlFile)) SaveLayoutToStream(s); }
		public void RestoreLayoutFromXml(string xmlFile) { if (File.Exists(xmlFile)) using (var s = File.OpenRead(xmlFile)) RestoreLayoutFromStream(s); }
	}
}
