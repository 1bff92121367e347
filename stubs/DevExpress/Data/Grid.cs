// Stand-in for DevExpress (DevExpress.XtraGrid): a DataGridView-backed grid showing the bound list's rows in the view's visible columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
	/// <summary>
	/// Imitates the DevExpress XtraGrid types on top of a WinForms DataGridView. GridControl hosts
	/// the grid, a footer label and its main view. A ColumnView, usually a GridView, rebuilds the
	/// DataGridView's columns and rows from the bound list in Populate after changes such as a new
	/// data source, a column shown or hidden, new sort info or a restored layout. The view keeps
	/// its own list of source row indexes, ordered by the sorted and grouped columns, and a row
	/// handle is a position in that list. Edits made in grid cells are written back to the row
	/// objects and reported through the view's events.
	/// </summary>
	public enum ColumnSortMode { Default, Value, DisplayText, Custom }
	public enum ColumnFilterMode { Value, DisplayText }

	public class GridSummaryItem
	{
		public GridSummaryItem() { }
		public GridSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat) { SummaryType = summaryType; FieldName = fieldName; DisplayFormat = displayFormat; }
		public SummaryItemType SummaryType { get; set; }
		public string FieldName { get; set; }
		public string DisplayFormat { get; set; }
		public object Tag { get; set; }
	}
	public class GridColumnSummaryItem : GridSummaryItem
	{
		public GridColumnSummaryItem() { }
		public GridColumnSummaryItem(SummaryItemType summaryType) { SummaryType = summaryType; }
		public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat) : base(summaryType, fieldName, displayFormat) { }
	}
	public class GridColumnSummaryItemCollection : Collection<GridSummaryItem>
	{
		public void AddRange(GridSummaryItem[] items) { foreach (var i in items) Add(i); }
	}

	public class GridLevelNode
	{
		public BaseView LevelTemplate { get; set; }
		public string RelationName { get; set; }
		public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
	}
	public class GridLevelNodeCollection : Collection<GridLevelNode>
	{
		public void AddRange(GridLevelNode[] nodes) { foreach (var n in nodes) Add(n); }
	}
	public class ViewRepositoryCollection : Collection<BaseView>
	{
		public void AddRange(BaseView[] views) { foreach (var v in views) Add(v); }
	}
	public class NavigatorButton { public bool Visible { get; set; } = true; public bool Enabled { get; set; } = true; }
	public class NavigatorButtons
	{
		public NavigatorButton Append { get; } = new NavigatorButton();
		public NavigatorButton Remove { get; } = new NavigatorButton();
		public NavigatorButton Edit { get; } = new NavigatorButton();
		public NavigatorButton EndEdit { get; } = new NavigatorButton();
		public NavigatorButton CancelEdit { get; } = new NavigatorButton();
	}
	public class ControlNavigator : Control
	{
		public NavigatorButtons Buttons { get; } = new NavigatorButtons();
		public bool ShowToolTips { get; set; }
	}

	/// <summary>Hosts the main view in a DataGridView.</summary>
	public class GridControl : DevExpress.XtraEditors.Container.EditorContainer, ISupportInitialize
	{
		public const int InvalidRowHandle = int.MinValue;
		internal readonly DataGridView Grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersWidth = 24, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoGenerateColumns = false, BackgroundColor = SystemColors.Window };
		object dataSource;
		BaseView mainView;
		internal readonly Label Footer = new Label { Dock = DockStyle.Bottom, Height = 20, Visible = false, TextAlign = ContentAlignment.MiddleLeft, BorderStyle = BorderStyle.FixedSingle };
		public GridControl()
		{
			Controls.Add(Grid);
			Controls.Add(Footer);
			Grid.MouseDown += (s, e) => OnMouseDown(e);
			Grid.MouseUp += (s, e) => OnMouseUp(e);
			Grid.DoubleClick += (s, e) => OnDoubleClick(e);
			Grid.Click += (s, e) => OnClick(e);
			Grid.KeyDown += (s, e) => OnKeyDown(e);
			// A row focused before the grid is first drawn (at its first, small size) would scroll it for good: the focus
			// is applied to the grid once it is drawn at its laid-out size.
			Grid.Paint += (s, e) =>
			{
				if (Drawn) return;
				Drawn = true;
				if (mainView is ColumnView v && v.IsValidRowHandle(v.FocusedRowHandle)) BeginInvoke(new Action(() => v.FocusedRowHandle = v.FocusedRowHandle));
			};
		}
		internal bool Drawn;
		internal bool Undrawn => Grid.IsHandleCreated && !Drawn;
		public object DataSource { get { return dataSource; } set { dataSource = value; (mainView as ColumnView)?.Populate(); } }
		public BaseView MainView
		{
			get { return mainView; }
			set { mainView = value; if (value != null) { value.GridControl = this; if (!ViewCollection.Contains(value)) ViewCollection.Add(value); (value as ColumnView)?.Populate(); } }
		}
		/// <summary>
		/// The setter does nothing in this stub and the getter always gives the main view; in
		/// DevExpress, setting it moves focus to the given view, such as a detail view.
		/// </summary>
		public BaseView FocusedView { get { return mainView; } set { } }
		public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();
		/// <summary>
		/// The level tree and the detail settings are only stored, so no detail view is ever shown;
		/// in DevExpress, LevelTree defines master-detail levels that the grid opens.
		/// </summary>
		public GridLevelNode LevelTree { get; } = new GridLevelNode();
		/// <summary>
		/// This navigator is never added to the control, so UseEmbeddedNavigator shows nothing;
		/// DevExpress shows the embedded navigator along the grid's bottom edge.
		/// </summary>
		public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();
		public bool UseEmbeddedNavigator { get; set; }
		public bool ShowOnlyPredefinedDetails { get; set; }
		public object MenuManager { get; set; }
		internal int Locks;
		public void BeginInit() { Locks++; }
		public void EndInit() { if (Locks > 0) Locks--; (mainView as ColumnView)?.Populate(); }
		public void RefreshDataSource() { (mainView as ColumnView)?.Populate(); }
		public void BeginUpdate() { Locks++; }
		public void EndUpdate() { if (Locks > 0) Locks--; RefreshDataSource(); }
		public void ExportToXls(string path) { (mainView as ColumnView)?.ExportToXls(path); }
		public void ExportToXlsx(string path) { (mainView as ColumnView)?.ExportToXlsx(path); }
		public void ExportToText(string path) { (mainView as ColumnView)?.ExportToText(path); }
		public void ExportToHtml(string path) { (mainView as ColumnView)?.ExportToHtml(path); }
		public void ExportToPdf(string path) { (mainView as ColumnView)?.ExportToPdf(path); }
		public void ExportToRtf(string path) { (mainView as ColumnView)?.ExportToRtf(path); }
		/// <summary>
		/// Writes HTML rather than an MHT web archive as DevExpress does.
		/// </summary>
		public void ExportToMht(string path) { (mainView as ColumnView)?.ExportToHtml(path); }
		public void ShowPrintPreview() { (mainView as ColumnView)?.ShowPrintPreview(); }
		/// <summary>
		/// Opens the preview instead of sending the grid to a printer, as DevExpress's Print does.
		/// </summary>
		public void Print() { (mainView as ColumnView)?.Print(); }
	}
}

namespace DevExpress.XtraGrid.Columns
{
	public class OptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
		public bool ReadOnly { get; set; }
		public bool AllowFocus { get; set; } = true;
		public bool AllowIncrementalSearch { get; set; } = true;
		public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
		public DefaultBoolean AllowGroup { get; set; } = DefaultBoolean.Default;
		public bool AllowMove { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
		public bool ShowInCustomizationForm { get; set; } = true;
		public bool ShowInExpressionEditor { get; set; } = true;
		public bool ShowCaption { get; set; } = true;
		public bool TabStop { get; set; } = true;
	}
	public class OptionsColumnFilter
	{
		public bool AllowFilter { get; set; } = true;
		public bool AllowAutoFilter { get; set; } = true;
	}

	public class GridColumn : Component
	{
		int visibleIndex = -1;
		bool visible;
		string fieldName = "", caption;
		public string Name { get; set; }
		public string FieldName { get { return fieldName; } set { fieldName = value ?? ""; } }
		public string Caption { get { return caption ?? fieldName; } set { caption = value; } }
		public string ToolTip { get; set; }
		public bool Visible { get { return visible; } set { visible = value; if (value && visibleIndex < 0) visibleIndex = View?.Columns.Count(c => c.visibleIndex >= 0 && c != this) ?? 0; if (!value) visibleIndex = -1; View?.Populate(); } }
		public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value; visible = value >= 0; View?.Populate(); } }
		public int Width { get; set; } = 75;
		public int MaxWidth { get; set; }
		public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
		public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
		public RepositoryItem ColumnEdit { get; set; }
		public FormatInfo DisplayFormat { get; } = new FormatInfo();
		public FormatInfo GroupFormat { get; } = new FormatInfo();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
		public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
		public ColumnView View { get; internal set; }
		public UnboundColumnType UnboundType { get; set; }
		public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();
		/// <summary>
		/// SortMode and FilterMode are only stored, and Populate always compares raw cell values;
		/// in DevExpress, DisplayText and Custom sort modes change how rows are ordered.
		/// </summary>
		public ColumnSortMode SortMode { get; set; }
		public ColumnFilterMode FilterMode { get; set; }
		public ColumnSortOrder SortOrder { get; set; }
		public int SortIndex { get; set; } = -1;
		public int GroupIndex { get; set; } = -1;
		public object Tag { get; set; }
		public Type ColumnType => View?.GetColumnType(this) ?? typeof(object);
		public override string ToString() => Caption;
	}

	public class GridColumnCollection : Collection<GridColumn>
	{
		readonly ColumnView view;
		public GridColumnCollection(ColumnView view) { this.view = view; }
		public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
		public GridColumn ColumnByFieldName(string fieldName) => this.FirstOrDefault(c => c.FieldName == fieldName);
		public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName }; Add(c); return c; }
		public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }
		protected override void InsertItem(int index, GridColumn item) { item.View = view; base.InsertItem(index, item); }
	}

	public class GridColumnSortInfo
	{
		public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
		public GridColumn Column { get; }
		public ColumnSortOrder SortOrder { get; }
	}
	public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
	{
		readonly ColumnView view;
		internal GridColumnSortInfoCollection(ColumnView view) { this.view = view; }
		public void AddRange(GridColumnSortInfo[] infos) { foreach (var i in infos) { Add(i); i.Column.SortOrder = i.SortOrder; } view.Populate(); }
		public void ClearAndAddRange(GridColumnSortInfo[] infos, int groupCount)
		{
			Clear();
			foreach (var c in view.Columns) { c.SortOrder = ColumnSortOrder.None; c.GroupIndex = -1; }
			for (int i = 0; i < infos.Length; i++) { Add(infos[i]); infos[i].Column.SortOrder = infos[i].SortOrder; if (i < groupCount) infos[i].Column.GroupIndex = i; }
			view.Populate();
		}
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
	public class FocusedRowChangedEventArgs : EventArgs
	{
		public FocusedRowChangedEventArgs(int prev, int focused) { PrevFocusedRowHandle = prev; FocusedRowHandle = focused; }
		public int PrevFocusedRowHandle { get; }
		public int FocusedRowHandle { get; }
	}
	public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);
	public class RowObjectEventArgs : EventArgs
	{
		public RowObjectEventArgs(int rowHandle, object row) { RowHandle = rowHandle; Row = row; }
		public int RowHandle { get; }
		public object Row { get; }
	}
	public delegate void RowObjectEventHandler(object sender, RowObjectEventArgs e);
	public class ValidateRowEventArgs : RowObjectEventArgs
	{
		public ValidateRowEventArgs(int rowHandle, object row) : base(rowHandle, row) { }
		public bool Valid { get; set; } = true;
		public string ErrorText { get; set; } = "";
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
	public class CellValueChangedEventArgs : EventArgs
	{
		public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object Value { get; }
	}
	public class CustomColumnDisplayTextEventArgs : EventArgs
	{
		public GridColumn Column { get; internal set; }
		public object Value { get; internal set; }
		public int ListSourceRowIndex { get; internal set; }
		public string DisplayText { get; set; }
	}
	public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
	public class CustomColumnDataEventArgs : EventArgs
	{
		public GridColumn Column { get; internal set; }
		public int ListSourceRowIndex { get; internal set; }
		public object Row { get; internal set; }
		public bool IsGetData { get; internal set; }
		public object Value { get; set; }
	}
	public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);
	public class RowCellStyleEventArgs : EventArgs
	{
		public int RowHandle { get; internal set; }
		public GridColumn Column { get; internal set; }
		public object CellValue { get; internal set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
	}

	/// <summary>A view of a GridControl: name, layout and the link to its control.</summary>
	public abstract class BaseView : Component, ISupportInitialize, DevExpress.Utils.Serializing.ISupportXtraSerializer
	{
		GridControl grid;
		public string Name { get; set; }
		public GridControl GridControl { get { return grid; } set { if (value != grid) { grid = value; if (value != null) OnAttach(value); } } }
		internal virtual void OnAttach(GridControl g) { }
		public object Tag { get; set; }
		internal int Locks;
		public virtual void RefreshData() { }
		public void BeginUpdate() { Locks++; }
		public void EndUpdate() { if (Locks > 0) Locks--; RefreshData(); }
		public void BeginInit() { BeginUpdate(); }
		public void EndInit() { EndUpdate(); }
		public void SaveLayoutToXml(string path) { using (var s = File.Create(path)) SaveLayoutToStream(s); }
		public void RestoreLayoutFromXml(string path) { if (File.Exists(path)) using (var s = File.OpenRead(path)) RestoreLayoutFromStream(s); }
		public void SaveLayoutToStream(Stream stream) { SaveLayout().Save(stream); }
		public void RestoreLayoutFromStream(Stream stream) { RestoreLayout(XElement.Load(stream)); }
		/// <summary>
		/// The options argument is ignored here and in the restore overload below; in DevExpress it
		/// chooses what the layout stores or restores.
		/// </summary>
		public void SaveLayoutToStream(Stream stream, object options) { SaveLayoutToStream(stream); }
		public void RestoreLayoutFromStream(Stream stream, object options) { RestoreLayoutFromStream(stream); }
		protected virtual XElement SaveLayout() => new XElement("Layout");
		protected virtual void RestoreLayout(XElement e) { }
	}

	/// <summary>The rows and columns of a view over the GridControl's data source.</summary>
	public abstract class ColumnView : BaseView
	{
		internal IList list;
		internal PropertyDescriptorCollection props;
		internal List<int> rows = new List<int>();
		int focused = GridControl.InvalidRowHandle;
		bool populating;
		protected ColumnView() { Columns = new GridColumnCollection(this); SortInfo = new GridColumnSortInfoCollection(this); }
		public GridColumnCollection Columns { get; }
		public GridColumnSortInfoCollection SortInfo { get; }
		/// <summary>
		/// The filter string is kept and written into saved layouts but never applied to the rows;
		/// in DevExpress, setting it leaves only the matching rows visible.
		/// </summary>
		public string ActiveFilterString { get; set; } = "";
		public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		public void Invalidate() { Grid?.Invalidate(); }
		public int RowCount => rows.Count;
		public int DataRowCount => rows.Count;
		public object DataSource => list;
		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event CellValueChangedEventHandler CellValueChanged;
		public event CellValueChangedEventHandler CellValueChanging;
		public event ValidateRowEventHandler ValidateRow;
		public event RowObjectEventHandler RowUpdated;
		public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
		public event CustomColumnDataEventHandler CustomUnboundColumnData;
		public event CancelEventHandler ShowingEditor;
		public event EventHandler ShownEditor;
		public event EventHandler SelectionChanged;
		public event EventHandler DoubleClick;
		public event EventHandler Click;
		public event KeyEventHandler KeyDown;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseUp;
		internal DataGridView Grid => GridControl?.MainView == this ? GridControl.Grid : null;
		internal Type GetColumnType(GridColumn c) => c.UnboundType != UnboundColumnType.Bound ? typeof(object) : props?.Find(c.FieldName, true)?.PropertyType ?? typeof(object);
		public GridColumn FocusedColumn
		{
			get { var g = Grid; return g?.CurrentCell != null ? g.Columns[g.CurrentCell.ColumnIndex].Tag as GridColumn : null; }
			set { var g = Grid; if (g?.CurrentRow != null && value != null) foreach (DataGridViewColumn dc in g.Columns) if (dc.Tag == value) g.CurrentCell = g.CurrentRow.Cells[dc.Index]; }
		}
		public int FocusedRowHandle
		{
			get { return focused; }
			set { var g = Grid; if (g != null && !GridControl.Undrawn && value >= 0 && value < g.Rows.Count && g.Columns.Count > 0) g.CurrentCell = g.Rows[value].Cells[Math.Max(0, g.CurrentCell?.ColumnIndex ?? 0)]; SetFocused(value); }
		}
		void SetFocused(int handle)
		{
			if (handle == focused) return;
			int prev = focused; focused = handle;
			FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, handle));
		}
		public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < rows.Count;
		public int GetRowHandle(int dataSourceIndex) => rows.IndexOf(dataSourceIndex) is int i && i >= 0 ? i : GridControl.InvalidRowHandle;
		public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) && rows[rowHandle] < list.Count ? list[rows[rowHandle]] : null;
		public object GetFocusedRow() => GetRow(focused);
		public object GetRowCellValue(int rowHandle, string fieldName) => GetRowCellValue(rowHandle, Columns[fieldName] ?? new GridColumn { FieldName = fieldName });
		public object GetRowCellValue(int rowHandle, GridColumn column) => IsValidRowHandle(rowHandle) && column != null ? GetValue(rows[rowHandle], column) : null;
		public string GetRowCellDisplayText(int rowHandle, GridColumn column) => IsValidRowHandle(rowHandle) ? DisplayText(rows[rowHandle], column) : "";
		public void SetRowCellValue(int rowHandle, GridColumn column, object value) { if (IsValidRowHandle(rowHandle)) { SetValue(rows[rowHandle], column, value); RefreshRow(rowHandle); CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value)); } }
		public int[] GetSelectedRows()
		{
			var g = Grid;
			if (g == null) return IsValidRowHandle(focused) ? new[] { focused } : new int[0];
			var r = g.SelectedRows.Cast<DataGridViewRow>().Select(x => x.Index).Union(g.SelectedCells.Cast<DataGridViewCell>().Select(x => x.RowIndex)).Distinct().OrderBy(x => x).ToArray();
			return r.Length == 0 && IsValidRowHandle(focused) ? new[] { focused } : r;
		}
		public int SelectedRowsCount => GetSelectedRows().Length;
		public void SelectRow(int rowHandle) { var g = Grid; if (g != null && rowHandle >= 0 && rowHandle < g.Rows.Count) g.Rows[rowHandle].Selected = true; }
		public void ClearSelection() { Grid?.ClearSelection(); }
		public void DeleteSelectedRows() { foreach (var h in GetSelectedRows().OrderByDescending(x => x)) if (IsValidRowHandle(h) && !list.IsFixedSize) list.RemoveAt(rows[h]); Populate(); }
		public void MoveNext() { FocusedRowHandle = focused + 1; }
		public override void RefreshData() { Populate(); }
		public void RefreshRow(int rowHandle)
		{
			var g = Grid;
			if (g == null || !IsValidRowHandle(rowHandle) || rowHandle >= g.Rows.Count || populating) return;
			populating = true;
			try { foreach (DataGridViewColumn dc in g.Columns) SetCell(g, rowHandle, dc.Index, CellValue(rows[rowHandle], (GridColumn)dc.Tag)); }
			finally { populating = false; }
		}
		static void SetCell(DataGridView g, int row, int col, object v)
		{
			if (g.Columns[col] is DataGridViewComboBoxColumn cc && !cc.Items.Contains(v)) cc.Items.Add(v);
			g.Rows[row].Cells[col].Value = v;
		}
		public void Focus() { Grid?.Focus(); }
		public GridColumn[] VisibleColumns => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToArray();

		void Bind()
		{
			var src = GridControl?.DataSource;
			if (src == null) { if (list is IBindingList ob0) ob0.ListChanged -= OnListChanged; list = new object[0]; props = null; return; }
			var l = ListBindingHelper.GetList(src) as IList ?? (src is IEnumerable e ? e.Cast<object>().ToList() : new List<object> { src });
			if (!ReferenceEquals(l, list))
			{
				if (list is IBindingList ob) ob.ListChanged -= OnListChanged;
				if (l is IBindingList nb) nb.ListChanged += OnListChanged;
			}
			list = l;
			props = ListBindingHelper.GetListItemProperties(list);
		}
		void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (populating) return;
			var g = Grid;
			if (g != null && g.InvokeRequired) { g.BeginInvoke((Action)(() => OnListChanged(sender, e))); return; }
			if (e.ListChangedType == ListChangedType.ItemChanged && rows.Count == list.Count) RefreshRow(GetRowHandle(e.NewIndex));
			else Populate();
		}
		internal object GetValue(int index, GridColumn c)
		{
			if (index < 0 || index >= list.Count) return null;
			var row = list[index];
			if (c.UnboundType != UnboundColumnType.Bound)
			{
				var a = new CustomColumnDataEventArgs { Column = c, ListSourceRowIndex = index, Row = row, IsGetData = true };
				CustomUnboundColumnData?.Invoke(this, a);
				return a.Value;
			}
			var p = props?.Find(c.FieldName, true);
			if (p != null) return p.GetValue(row);
			if (c.FieldName.Contains("."))
			{
				object o = row;
				foreach (var part in c.FieldName.Split('.')) { if (o == null) return null; var pp = TypeDescriptor.GetProperties(o).Find(part, true); if (pp == null) return null; o = pp.GetValue(o); }
				return o;
			}
			return null;
		}
		internal void SetValue(int index, GridColumn c, object value)
		{
			var row = list[index];
			if (c.UnboundType != UnboundColumnType.Bound) { CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs { Column = c, ListSourceRowIndex = index, Row = row, Value = value }); return; }
			var p = props?.Find(c.FieldName, true);
			if (p == null || p.IsReadOnly) return;
			if (value is string d && c.ColumnEdit is RepositoryItemImageComboBox ic) value = ic.Items.OfType<DevExpress.XtraEditors.Controls.ImageComboBoxItem>().FirstOrDefault(i => i.Description == d)?.Value ?? value;
			if (value != null && !p.PropertyType.IsInstanceOfType(value))
			{
				var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
				if (value is string s && s.Length == 0 && !t.IsValueType) value = null;
				else value = t.IsEnum ? Enum.Parse(t, value.ToString()) : TypeDescriptor.GetConverter(t).ConvertFrom(null, System.Globalization.CultureInfo.CurrentCulture, value is string ? value : value.ToString());
			}
			p.SetValue(row, value);
		}
		internal string DisplayText(int index, GridColumn c)
		{
			var v = GetValue(index, c);
			bool fmt = c.DisplayFormat.FormatType != FormatType.None || !string.IsNullOrEmpty(c.DisplayFormat.FormatString);
			var text = c.ColumnEdit == null ? c.DisplayFormat.GetDisplayText(v) : fmt ? c.ColumnEdit.GetDisplayText(c.DisplayFormat, v) : c.ColumnEdit.GetDisplayText(v);
			var a = new CustomColumnDisplayTextEventArgs { Column = c, Value = v, ListSourceRowIndex = index, DisplayText = text };
			CustomColumnDisplayText?.Invoke(this, a);
			return a.DisplayText;
		}
		object CellValue(int index, GridColumn c) => IsCheck(c) ? GetValue(index, c) as bool? ?? false : (object)DisplayText(index, c);
		bool IsCheck(GridColumn c) => c.ColumnEdit is RepositoryItemCheckEdit || (c.ColumnEdit == null && GetColumnType(c) == typeof(bool));
		/// <summary>The texts a combo box editor of the column offers, or null.</summary>
		static object[] Choices(GridColumn c)
		{
			if (c.ColumnEdit is RepositoryItemImageComboBox ic) return ic.Items.OfType<DevExpress.XtraEditors.Controls.ImageComboBoxItem>().Select(i => (object)i.Description).Distinct().ToArray();
			if (c.ColumnEdit is RepositoryItemComboBox cb) return cb.Items.Cast<object>().Select(i => (object)Convert.ToString(i)).Distinct().ToArray();
			return null;
		}
		/// <summary>Shows the columns' summaries (sum, count, min, max, average) in the footer line below the grid.</summary>
		void UpdateFooter(GridColumn[] vis)
		{
			// All visible columns' summaries are joined into one text line in a label docked below
			// the grid; DevExpress shows each summary in the footer cell under its own column.
			var items = vis.SelectMany(c => c.Summary.Select(i => new { c, i })).Where(x => x.i.SummaryType != SummaryItemType.None).ToList();
			var footer = GridControl.Footer;
			footer.Visible = ShowFooter && items.Count > 0;
			if (!footer.Visible) return;
			footer.Text = string.Join("     ", items.Select(x =>
			{
				var col = string.IsNullOrEmpty(x.i.FieldName) ? x.c : Columns[x.i.FieldName] ?? x.c;
				var vals = rows.Select(r => GetValue(r, col)).Where(v => v != null && !(v is DBNull)).ToList();
				object v = null;
				try
				{
					var d = vals.Select(o => Convert.ToDecimal(o, System.Globalization.CultureInfo.InvariantCulture)).ToList();
					switch (x.i.SummaryType)
					{
						case SummaryItemType.Count: v = vals.Count; break;
						case SummaryItemType.Sum: v = d.Sum(); break;
						case SummaryItemType.Min: v = d.Count > 0 ? d.Min() : (object)null; break;
						case SummaryItemType.Max: v = d.Count > 0 ? d.Max() : (object)null; break;
						case SummaryItemType.Average: v = d.Count > 0 ? d.Average() : (object)null; break;
					}
				}
				catch (Exception ex) when (ex is FormatException || ex is InvalidCastException) { v = x.i.SummaryType == SummaryItemType.Count ? vals.Count : (object)null; }
				var f = string.IsNullOrEmpty(x.i.DisplayFormat) ? "{0}" : x.i.DisplayFormat.Contains("{") ? x.i.DisplayFormat : "{0:" + x.i.DisplayFormat + "}";
				return x.c.Caption + ": " + string.Format(System.Globalization.CultureInfo.CurrentCulture, f, v);
			}));
		}
		internal virtual bool ShowFooter => false;
		internal virtual bool Editable => true;
		internal virtual bool MultiSelect => false;
		internal virtual bool ShowHeaders => true;
		internal virtual bool AutoWidth => false;

		/// <summary>Reads the data source, sorts it by the sorted/grouped columns and fills the DataGridView.</summary>
		internal void Populate()
		{
			if (GridControl == null || populating || Locks > 0 || GridControl.Locks > 0) return;
			populating = true;
			try
			{
				Bind();
				rows = Enumerable.Range(0, list.Count).ToList();
				// GroupIndex only makes a column a leading sort key, and no group rows are built.
				// Row handles therefore run from 0 to the row count, and RowCount equals
				// DataRowCount; in DevExpress, group rows appear with negative handles.
				var sorted = Columns.Where(c => c.GroupIndex >= 0 || c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.GroupIndex < 0 ? int.MaxValue : c.GroupIndex).ThenBy(c => c.SortIndex).ToList();
				if (sorted.Count > 0)
				{
					Comparison<int> cmp = (a, b) =>
					{
						foreach (var c in sorted)
						{
							int r = Comparer.Default.Compare(GetValue(a, c) ?? "", GetValue(b, c) ?? "");
							if (r != 0) return c.SortOrder == ColumnSortOrder.Descending ? -r : r;
						}
						return a.CompareTo(b);
					};
					try { rows.Sort(cmp); } catch (InvalidOperationException) { }
				}
				var g = Grid;
				if (g == null) return;
				int prevFocus = focused;
				g.SuspendLayout();
				g.Rows.Clear();
				var vis = VisibleColumns;
				g.AutoSizeColumnsMode = AutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
				if (g.Columns.Count != vis.Length || vis.Where((c, i) => g.Columns[i].Tag != c || (g.Columns[i] is DataGridViewCheckBoxColumn) != IsCheck(c)).Any())
				{
					g.Columns.Clear();
					foreach (var c in vis)
					{
						var choices = Choices(c);
						DataGridViewColumn dc = IsCheck(c) ? new DataGridViewCheckBoxColumn() : choices != null ? new DataGridViewComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing, FlatStyle = FlatStyle.Flat } : (DataGridViewColumn)new DataGridViewTextBoxColumn();
						if (choices != null) ((DataGridViewComboBoxColumn)dc).Items.AddRange(choices);
						dc.HeaderText = c.OptionsColumn.ShowCaption ? c.Caption : ""; dc.Tag = c; dc.Width = Math.Max(c.Width, 20); dc.FillWeight = dc.Width; dc.SortMode = DataGridViewColumnSortMode.Programmatic;
						dc.ReadOnly = !Editable || !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
						if (c.AppearanceCell.Options.UseBackColor) dc.DefaultCellStyle.BackColor = c.AppearanceCell.BackColor;
						if (c.AppearanceCell.Options.UseForeColor) dc.DefaultCellStyle.ForeColor = c.AppearanceCell.ForeColor;
						g.Columns.Add(dc);
					}
				}
				for (int i = 0; i < g.Columns.Count; i++)
				{
					var c = (GridColumn)g.Columns[i].Tag;
					g.Columns[i].HeaderCell.SortGlyphDirection = c.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : c.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
				}
				g.ColumnHeadersVisible = ShowHeaders;
				g.MultiSelect = MultiSelect;
				if (vis.Length > 0)
					foreach (var r in rows)
					{
						var cells = vis.Select(c => CellValue(r, c)).ToArray();
						for (int i = 0; i < cells.Length; i++)
							if (g.Columns[i] is DataGridViewComboBoxColumn cc && !cc.Items.Contains(cells[i])) cc.Items.Add(cells[i]);
						g.Rows.Add(cells);
					}
				g.ResumeLayout();
				UpdateFooter(vis);
				if (rows.Count > 0 && vis.Length > 0)
				{
					int f = prevFocus >= 0 && prevFocus < rows.Count ? prevFocus : 0;
					if (!GridControl.Undrawn) g.CurrentCell = g.Rows[f].Cells[0];
					SetFocused(f);
				}
				else SetFocused(GridControl.InvalidRowHandle);
			}
			finally { populating = false; }
		}

		internal override void OnAttach(GridControl control)
		{
			var g = control.Grid;
			g.CurrentCellChanged += (s, e) => { if (!populating && Grid == g && !control.Undrawn && (g.CurrentCell != null || g.Rows.Count == 0)) SetFocused(g.CurrentCell?.RowIndex ?? GridControl.InvalidRowHandle); };
			g.SelectionChanged += (s, e) => { if (!populating && Grid == g) SelectionChanged?.Invoke(this, EventArgs.Empty); };
			g.CellBeginEdit += (s, e) => { if (Grid != g) return; var a = new CancelEventArgs(); ShowingEditor?.Invoke(this, a); e.Cancel = a.Cancel; };
			g.EditingControlShowing += (s, e) => { if (Grid == g) ShownEditor?.Invoke(this, EventArgs.Empty); };
			g.CurrentCellDirtyStateChanged += (s, e) => { if (Grid == g && g.CurrentCell is DataGridViewCheckBoxCell) g.CommitEdit(DataGridViewDataErrorContexts.Commit); };
			g.CellMouseClick += (s, e) =>
			{
				if (Grid != g || e.RowIndex < 0 || e.ColumnIndex < 0 || e.Button != MouseButtons.Left || !(g[e.ColumnIndex, e.RowIndex] is DataGridViewCheckBoxCell c) || c.ReadOnly || c.ContentBounds.Contains(e.Location)) return;
				var a = new CancelEventArgs();
				ShowingEditor?.Invoke(this, a);
				if (a.Cancel) return;
				g.EndEdit();
				c.Value = !(c.Value as bool? ?? false);
			};
			g.CellValueChanged += (s, e) =>
			{
				if (populating || Grid != g || e.RowIndex < 0 || !IsValidRowHandle(e.RowIndex)) return;
				var c = (GridColumn)g.Columns[e.ColumnIndex].Tag;
				var v = g.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
				try { SetValue(rows[e.RowIndex], c, v); }
				catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is NotSupportedException) { }
				populating = true;
				try { SetCell(g, e.RowIndex, e.ColumnIndex, CellValue(rows[e.RowIndex], c)); } finally { populating = false; }
				var nv = GetValue(rows[e.RowIndex], c);
				// CellValueChanging is raised only after the new value has been written to the
				// row, right before CellValueChanged; DevExpress raises it while the editor value
				// is still changing, before the value is posted.
				CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, c, nv));
				CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, c, nv));
			};
			g.RowValidating += (s, e) =>
			{
				if (populating || Grid != g || !g.IsCurrentRowDirty || !IsValidRowHandle(e.RowIndex)) return;
				var a = new ValidateRowEventArgs(e.RowIndex, GetRow(e.RowIndex));
				ValidateRow?.Invoke(this, a);
				if (!a.Valid) { e.Cancel = true; if (!string.IsNullOrEmpty(a.ErrorText)) MessageBox.Show(a.ErrorText); }
				else RowUpdated?.Invoke(this, new RowObjectEventArgs(e.RowIndex, a.Row));
			};
			g.CellFormatting += (s, e) => { if (Grid == g && e.RowIndex >= 0) FormatCell(e, (GridColumn)g.Columns[e.ColumnIndex].Tag); };
			g.CellPainting += (s, e) =>
			{
				if (Grid != g || e.RowIndex < 0 || e.ColumnIndex < 0 || !(((GridColumn)g.Columns[e.ColumnIndex].Tag).ColumnEdit is RepositoryItemAnyControl a) || a.Control == null) return;
				e.PaintBackground(e.CellBounds, false);
				a.Control.EditValue = GetRowCellValue(e.RowIndex, (GridColumn)g.Columns[e.ColumnIndex].Tag);
				a.Control.Draw(e.Graphics, e.CellBounds);
				e.Handled = true;
			};
			g.ColumnHeaderMouseClick += (s, e) =>
			{
				var c = (GridColumn)g.Columns[e.ColumnIndex].Tag;
				if (e.Button != MouseButtons.Left || c.OptionsColumn.AllowSort == DefaultBoolean.False || !AllowSort) return;
				var o = c.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
				foreach (var x in Columns) if (x.GroupIndex < 0) x.SortOrder = ColumnSortOrder.None;
				c.SortOrder = o;
				Populate();
			};
			g.CellDoubleClick += (s, e) => { if (Grid == g) DoubleClick?.Invoke(this, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0)); };
			g.CellClick += (s, e) => { if (Grid == g) Click?.Invoke(this, EventArgs.Empty); };
			g.KeyDown += (s, e) => { if (Grid == g) KeyDown?.Invoke(this, e); };
			g.MouseDown += (s, e) => { if (Grid == g) MouseDown?.Invoke(this, e); };
			g.MouseUp += (s, e) => { if (Grid == g) { MouseUp?.Invoke(this, e); OnMouseUp(e); } };
			g.DataError += (s, e) => { e.ThrowException = false; };
		}
		internal virtual bool AllowSort => true;
		internal virtual void FormatCell(DataGridViewCellFormattingEventArgs e, GridColumn c) { }
		internal virtual void OnMouseUp(MouseEventArgs e) { }

		internal string[] Headers => VisibleColumns.Select(c => c.Caption).ToArray();
		internal IEnumerable<string[]> TextRows => rows.Select(r => VisibleColumns.Select(c => DisplayText(r, c)).ToArray());
		/// <summary>
		/// The Xls and Xlsx exports hand the header and display-text rows to a tab-separated text
		/// writer, so the file is not an Excel workbook as DevExpress writes.
		/// </summary>
		public void ExportToXls(string path) { DevExpress.XtraPrinting.ExportWriter.Csv(path, Headers, TextRows, '\t'); }
		public void ExportToXls(string path, DevExpress.XtraPrinting.XlsExportOptions options) { ExportToXls(path); }
		public void ExportToXlsx(string path) { DevExpress.XtraPrinting.ExportWriter.Csv(path, Headers, TextRows, '\t'); }
		public void ExportToXlsx(string path, DevExpress.XtraPrinting.XlsxExportOptions options) { ExportToXlsx(path); }
		public void ExportToCsv(string path) { DevExpress.XtraPrinting.ExportWriter.Csv(path, Headers, TextRows, ','); }
		public void ExportToText(string path) { DevExpress.XtraPrinting.ExportWriter.Csv(path, Headers, TextRows, '\t'); }
		public void ExportToHtml(string path) { DevExpress.XtraPrinting.ExportWriter.Html(path, Headers, TextRows); }
		public void ExportToRtf(string path) { DevExpress.XtraPrinting.ExportWriter.Rtf(path, Headers, TextRows); }
		/// <summary>
		/// The PDF gets plain text lines, header first, with each row's cells joined by two spaces;
		/// DevExpress renders the grid as a table.
		/// </summary>
		public void ExportToPdf(string path) { DevExpress.XtraPrinting.ExportWriter.Pdf(path, new[] { Headers }.Concat(TextRows).Select(r => string.Join("  ", r))); }
		public void ShowPrintPreview() { DevExpress.XtraPrinting.ExportWriter.Preview(GridControl); }
		public void Print() { DevExpress.XtraPrinting.ExportWriter.Preview(GridControl); }

		protected override XElement SaveLayout()
		{
			// Only each column's name, field, visible index, width, sort order and group index are
			// saved, along with the filter string, in this stub's own XML shape. A DevExpress
			// layout file holds the view's serialized properties in another format, so the two
			// cannot be exchanged.
			return new XElement("Layout", Columns.Select(c => new XElement("Column", new XAttribute("Name", c.Name ?? ""), new XAttribute("FieldName", c.FieldName),
				new XAttribute("VisibleIndex", c.VisibleIndex), new XAttribute("Width", c.Width), new XAttribute("SortOrder", c.SortOrder), new XAttribute("GroupIndex", c.GroupIndex))),
				new XElement("Filter", ActiveFilterString ?? ""));
		}
		protected override void RestoreLayout(XElement e)
		{
			foreach (var x in e.Elements("Column"))
			{
				var c = Columns.FirstOrDefault(k => !string.IsNullOrEmpty(k.Name) && k.Name == (string)x.Attribute("Name")) ?? Columns.ColumnByFieldName((string)x.Attribute("FieldName"));
				if (c == null) continue;
				c.Width = (int)x.Attribute("Width"); c.GroupIndex = (int)x.Attribute("GroupIndex");
				c.SortOrder = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), (string)x.Attribute("SortOrder"));
				c.VisibleIndex = (int)x.Attribute("VisibleIndex");
			}
			ActiveFilterString = (string)e.Element("Filter") ?? "";
			Populate();
		}
	}
}

namespace DevExpress.XtraGrid.Views.Grid
{
	public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
	public enum NewItemRowPosition { None, Top, Bottom }
	public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }
	public enum DetailExpandButtonMode { Default, AlwaysEnabled, CheckDefaultDetail, CheckAllDetails }
	public enum GridMenuType { User, Summary, Column, Group, Row, AutoFilter }
	public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }
	public enum ShowFilterPanelMode { Default, ShowAlways, Never }

	/// <summary>
	/// GridView reads only ShowFooter, ShowColumnHeaders and ColumnAutoWidth from these options;
	/// the rest, such as ShowGroupPanel, ShowIndicator and NewItemRowPosition, are only stored,
	/// whereas in DevExpress they change what the grid shows.
	/// </summary>
	public class GridOptionsView
	{
		public bool ShowGroupPanel { get; set; } = true;
		public bool ShowIndicator { get; set; } = true;
		public DefaultBoolean ShowVerticalLines { get; set; } = DefaultBoolean.Default;
		public DefaultBoolean ShowHorizontalLines { get; set; } = DefaultBoolean.Default;
		public bool ShowGroupExpandCollapseButtons { get; set; } = true;
		public bool ShowFooter { get; set; }
		public bool ShowColumnHeaders { get; set; } = true;
		public bool ShowBands { get; set; } = true;
		public bool ColumnAutoWidth { get; set; } = true;
		public bool AutoScaleBands { get; set; }
		public NewItemRowPosition NewItemRowPosition { get; set; }
	}
	public class GridOptionsBehavior
	{
		public bool Editable { get; set; } = true;
		public bool ReadOnly { get; set; }
		public DefaultBoolean AllowAddRows { get; set; } = DefaultBoolean.Default;
		public DefaultBoolean AllowDeleteRows { get; set; } = DefaultBoolean.Default;
		public bool AllowIncrementalSearch { get; set; }
		public DefaultBoolean AlignGroupSummaryInGroupRow { get; set; } = DefaultBoolean.Default;
		public bool SmartVertScrollBar { get; set; } = true;
		public EditorShowMode EditorShowMode { get; set; }
	}
	public class GridOptionsCustomization
	{
		public bool AllowFilter { get; set; } = true;
		public bool AllowGroup { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool AllowQuickHideColumns { get; set; } = true;
		public bool AllowColumnMoving { get; set; } = true;
		public bool AllowColumnResizing { get; set; } = true;
		public bool AllowRowSizing { get; set; }
		public bool AllowBandMoving { get; set; } = true;
		public bool AllowBandResizing { get; set; } = true;
	}
	public class GridOptionsSelection
	{
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool MultiSelect { get; set; }
		public GridMultiSelectMode MultiSelectMode { get; set; }
	}
	public class OptionsColumnLayout
	{
		public bool AddNewColumns { get; set; } = true;
		public bool RemoveOldColumns { get; set; } = true;
		public bool StoreAppearance { get; set; }
		public bool StoreAllOptions { get; set; }
	}
	public class OptionsLayoutGrid
	{
		public bool StoreAppearance { get; set; }
		public bool StoreAllOptions { get; set; }
		public bool StoreFormatRules { get; set; }
		public OptionsColumnLayout Columns { get; } = new OptionsColumnLayout();
	}
	public class GridOptionsFilter
	{
		public bool AllowFilterEditor { get; set; } = true;
		public bool AllowColumnMRUFilterList { get; set; } = true;
		public bool AllowMRUFilterList { get; set; } = true;
		public bool AllowFilterIncrementalSearch { get; set; } = true;
		public bool AllowMultiSelectInCheckedFilterPopup { get; set; } = true;
		public bool FilterEditorUseMenuForOperandsAndOperators { get; set; } = true;
		public bool AllowFilter { get; set; } = true;
		public bool AllowAutoFilter { get; set; } = true;
	}
	public class GridOptionsMenu
	{
		public bool EnableColumnMenu { get; set; } = true;
		public bool EnableFooterMenu { get; set; } = true;
		public bool EnableGroupPanelMenu { get; set; } = true;
		public bool ShowGroupSummaryEditorItem { get; set; }
		public bool ShowConditionalFormattingItem { get; set; }
		public bool ShowGroupSortSummaryItems { get; set; } = true;
	}
	public class GridOptionsDetail
	{
		public bool AllowZoomDetail { get; set; } = true;
		public bool AllowExpandEmptyDetails { get; set; }
		public bool EnableMasterViewMode { get; set; } = true;
		public DetailExpandButtonMode SmartDetailExpandButtonMode { get; set; }
	}
	public class GridOptionsClipboard
	{
		public DefaultBoolean AllowHtmlFormat { get; set; }
		public DefaultBoolean CopyCollapsedData { get; set; }
		public DefaultBoolean AllowCopy { get; set; }
		public DevExpress.Export.ClipboardMode ClipboardMode { get; set; }
	}
	public class GridOptionsFind
	{
		public bool AllowFindPanel { get; set; } = true;
	}
	public class GridViewAppearances
	{
		public AppearanceObject Row { get; } = new AppearanceObject();
		public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
		public AppearanceObject Empty { get; } = new AppearanceObject();
	}

	public class RowCellCustomDrawEventArgs : EventArgs
	{
		internal RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, object value, string text, AppearanceObject appearance) { RowHandle = rowHandle; Column = column; CellValue = value; DisplayText = text; Appearance = appearance; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object CellValue { get; }
		public string DisplayText { get; set; }
		public AppearanceObject Appearance { get; }
		public bool Handled { get; set; }
	}
	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
	public class RowStyleEventArgs : EventArgs
	{
		public RowStyleEventArgs(int rowHandle) { RowHandle = rowHandle; }
		public int RowHandle { get; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
	}
	public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);
	public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);
	public class InitNewRowEventArgs : EventArgs
	{
		public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
		public int RowHandle { get; }
	}
	public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);
	public class PopupMenuShowingEventArgs : EventArgs
	{
		public PopupMenuShowingEventArgs(GridMenuType menuType, DevExpress.XtraGrid.Menu.GridViewMenu menu, Point point, ViewInfo.GridHitInfo hitInfo) { MenuType = menuType; Menu = menu; Point = point; HitInfo = hitInfo; }
		public GridMenuType MenuType { get; }
		public DevExpress.XtraGrid.Menu.GridViewMenu Menu { get; }
		public Point Point { get; }
		public ViewInfo.GridHitInfo HitInfo { get; }
		public bool Allow { get; set; } = true;
	}
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

	/// <summary>The rows-and-columns view.</summary>
	public class GridView : ColumnView
	{
		public GridView() { }
		public GridView(GridControl grid) { GridControl = grid; }
		public GridOptionsView OptionsView { get; } = new GridOptionsView();
		public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
		public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
		public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
		public OptionsLayoutGrid OptionsLayout { get; } = new OptionsLayoutGrid();
		public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();
		public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
		public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
		public GridOptionsClipboard OptionsClipboard { get; } = new GridOptionsClipboard();
		public GridOptionsFind OptionsFind { get; } = new GridOptionsFind();
		public GridViewAppearances Appearance { get; } = new GridViewAppearances();
		public DrawFocusRectStyle FocusRectStyle { get; set; }
		public int ColumnPanelRowHeight { get; set; } = -1;
		public int RowHeight { get; set; } = -1;
		public object SourceRow => GetFocusedRow();
		public string GroupFormat { get; set; }
		public event RowCellStyleEventHandler RowCellStyle;
		public event RowCellCustomDrawEventHandler CustomDrawCell;
		public event RowStyleEventHandler RowStyle;
		public event InitNewRowEventHandler InitNewRow;
		public event PopupMenuShowingEventHandler PopupMenuShowing;
		public event EventHandler RowClick;
		internal override bool Editable => OptionsBehavior.Editable && !OptionsBehavior.ReadOnly;
		internal override bool ShowFooter => OptionsView.ShowFooter;
		internal override bool MultiSelect => OptionsSelection.MultiSelect;
		internal override bool ShowHeaders => OptionsView.ShowColumnHeaders;
		internal override bool AutoWidth => OptionsView.ColumnAutoWidth;
		internal override bool AllowSort => OptionsCustomization.AllowSort;
		public ViewInfo.GridHitInfo CalcHitInfo(Point pt)
		{
			var h = new ViewInfo.GridHitInfo { HitPoint = pt };
			var g = Grid;
			if (g == null) return h;
			var t = g.HitTest(pt.X, pt.Y);
			h.RowHandle = t.RowIndex >= 0 ? t.RowIndex : GridControl.InvalidRowHandle;
			h.Column = t.ColumnIndex >= 0 ? g.Columns[t.ColumnIndex].Tag as GridColumn : null;
			h.HitTest = t.Type == DataGridViewHitTestType.Cell ? ViewInfo.GridHitTest.RowCell : t.Type == DataGridViewHitTestType.ColumnHeader ? ViewInfo.GridHitTest.Column : t.Type == DataGridViewHitTestType.RowHeader ? ViewInfo.GridHitTest.RowIndicator : ViewInfo.GridHitTest.None;
			return h;
		}
		public ViewInfo.GridHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));
		internal override void FormatCell(DataGridViewCellFormattingEventArgs e, GridColumn c)
		{
			int rowHandle = e.RowIndex;
			var rs = new RowStyleEventArgs(rowHandle);
			RowStyle?.Invoke(this, rs);
			Apply(rs.Appearance, e.CellStyle);
			if (RowCellStyle != null)
			{
				var a = new RowCellStyleEventArgs { RowHandle = rowHandle, Column = c, CellValue = GetRowCellValue(rowHandle, c) };
				RowCellStyle(this, a);
				Apply(a.Appearance, e.CellStyle);
			}
			if (CustomDrawCell != null && e.Value is string text)
			{
				// Only the handler's appearance and DisplayText are used; the arguments carry no
				// Graphics or bounds, and Handled is ignored. In DevExpress, the handler can paint
				// the cell itself.
				var d = new RowCellCustomDrawEventArgs(rowHandle, c, GetRowCellValue(rowHandle, c), text, new AppearanceObject());
				CustomDrawCell(this, d);
				Apply(d.Appearance, e.CellStyle);
				if (d.DisplayText != text) { e.Value = d.DisplayText; e.FormattingApplied = true; }
			}
		}
		static void Apply(AppearanceObject a, DataGridViewCellStyle s)
		{
			if (a.Options.UseBackColor && !a.BackColor.IsEmpty) s.BackColor = a.BackColor;
			if (a.Options.UseForeColor && !a.ForeColor.IsEmpty) s.ForeColor = a.ForeColor;
			if (a.Options.UseFont) s.Font = a.Font;
		}
		internal override void OnMouseUp(MouseEventArgs e)
		{
			var h = CalcHitInfo(e.Location);
			if (h.InRow) RowClick?.Invoke(this, new RowClickEventArgs(e, h.RowHandle));
			if (e.Button != MouseButtons.Right || PopupMenuShowing == null) return;
			if (h.InRow && Grid != null && !Grid.Rows[h.RowHandle].Selected) { if (!MultiSelect) ClearSelection(); FocusedRowHandle = h.RowHandle; }
			// The menu starts empty for both column-header and row clicks and is shown only if the
			// handler adds items; DevExpress supplies column headers with a filled default column
			// menu.
			var menu = new DevExpress.XtraGrid.Menu.GridViewMenu(this);
			var a = new PopupMenuShowingEventArgs(h.InColumn ? GridMenuType.Column : GridMenuType.Row, menu, e.Location, h);
			PopupMenuShowing(this, a);
			if (a.Allow && menu.Items.Count > 0) menu.Show(Grid, e.Location);
		}
		internal void RaiseInitNewRow(int h) { InitNewRow?.Invoke(this, new InitNewRowEventArgs(h)); }
	}

	public class RowClickEventArgs : MouseEventArgs
	{
		public RowClickEventArgs(MouseEventArgs e, int rowHandle) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; }
		public int RowHandle { get; }
		public bool Handled { get; set; }
	}
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public enum GridHitTest { None, RowCell, Row, RowIndicator, Column, ColumnPanel, GroupPanel, Footer, EmptyRow }
	public class GridHitInfo
	{
		public Point HitPoint { get; internal set; }
		public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
		public GridColumn Column { get; internal set; }
		public GridHitTest HitTest { get; internal set; }
		public bool InRow => RowHandle >= 0;
		public bool InColumn => HitTest == GridHitTest.Column;
	}
}

namespace DevExpress.XtraGrid.Menu
{
	/// <summary>The context menu passed to PopupMenuShowing: the items the handler adds are shown as a ContextMenuStrip.</summary>
	public class GridViewMenu : ContextMenuStrip
	{
		public GridViewMenu(GridView view) { View = view; }
		public GridView View { get; }
	}
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
	public class BandedGridColumn : GridColumn
	{
	}
	public class BandedGridColumnCollection : Collection<BandedGridColumn>
	{
		public void AddRange(BandedGridColumn[] columns) { foreach (var c in columns) Add(c); }
	}
	public class GridBand
	{
		public string Name { get; set; }
		public string Caption { get; set; }
		public int VisibleIndex { get; set; }
		public bool Visible { get; set; } = true;
		public int Width { get; set; }
		public BandedGridColumnCollection Columns { get; } = new BandedGridColumnCollection();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
	}
	public class GridBandCollection : Collection<GridBand>
	{
		public void AddRange(GridBand[] bands) { foreach (var b in bands) Add(b); }
	}
	/// <summary>A grid view whose columns sit under bands; shown as a plain grid with the band's columns in order.</summary>
	public class BandedGridView : GridView
	{
		public BandedGridView() { }
		public BandedGridView(GridControl grid) : base(grid) { }
		/// <summary>
		/// Bands are only stored and no band headers are drawn; DevExpress shows band headers above
		/// their columns.
		/// </summary>
		public GridBandCollection Bands { get; } = new GridBandCollection();
	}
}

namespace DevExpress.XtraGrid.Views.Layout
{
	/// <summary>The card layout view, shown as a grid.</summary>
	public class LayoutView : DevExpress.XtraGrid.Views.Grid.GridView { }
}

namespace DevExpress.XtraGrid.Views.Layout.ViewInfo
{
	public class LayoutViewHitInfo : DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo { }
}
