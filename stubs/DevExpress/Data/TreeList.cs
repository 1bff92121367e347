// Stand-in for DevExpress (DevExpress.XtraTreeList, DevExpress.XtraVerticalGrid): a TreeView-backed tree list and a DataGridView-backed vertical grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraTreeList.Columns
{
	public class TreeListOptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
		public bool AllowFocus { get; set; } = true;
		public bool AllowMove { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
		public bool ShowInCustomizationForm { get; set; } = true;
		public bool ReadOnly { get; set; }
	}
	public class TreeListColumn
	{
		public string Name { get; set; }
		public string FieldName { get; set; }
		public string Caption { get; set; }
		public bool Visible { get; set; } = true;
		public int VisibleIndex { get; set; }
		public int Width { get; set; }
		public RepositoryItem ColumnEdit { get; set; }
		public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
		public int AbsoluteIndex { get; internal set; }
	}
	public class TreeListColumnCollection : Collection<TreeListColumn>
	{
		public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) Add(c); }
		public TreeListColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
		protected override void InsertItem(int index, TreeListColumn item) { item.AbsoluteIndex = index; base.InsertItem(index, item); }
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	public class TreeListNodes : IEnumerable<TreeListNode>
	{
		internal readonly TreeNodeCollection Inner;
		readonly TreeList owner;
		internal TreeListNodes(TreeList owner, TreeNodeCollection inner) { this.owner = owner; Inner = inner; }
		public int Count => Inner.Count;
		public TreeListNode this[int index] => (TreeListNode)Inner[index].Tag;
		public void Clear() { Inner.Clear(); }
		public void Remove(TreeListNode node) { Inner.Remove(node.Inner); }
		public IEnumerator<TreeListNode> GetEnumerator() => Inner.Cast<TreeNode>().Select(n => (TreeListNode)n.Tag).ToList().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
	/// <summary>A node: its cell values by column, shown as a TreeNode with the first column's text.</summary>
	public class TreeListNode
	{
		internal readonly TreeNode Inner = new TreeNode();
		readonly Dictionary<int, object> values = new Dictionary<int, object>();
		internal TreeListNode(TreeList tree, int id) { TreeList = tree; Id = id; Inner.Tag = this; Nodes = new TreeListNodes(tree, Inner.Nodes); }
		public TreeList TreeList { get; }
		public int Id { get; }
		public object Tag { get; set; }
		public TreeListNodes Nodes { get; }
		public bool Expanded { get { return Inner.IsExpanded; } set { if (value) Inner.Expand(); else Inner.Collapse(); } }
		public int ImageIndex { get { return Inner.ImageIndex; } set { Inner.ImageIndex = value; } }
		public int SelectImageIndex { get { return Inner.SelectedImageIndex; } set { Inner.SelectedImageIndex = value; } }
		/// <summary>
		/// Stored only: a node set to hidden still shows in the TreeView, unlike DevExpress.
		/// </summary>
		public bool Visible { get; set; } = true;
		public bool Checked { get { return Inner.Checked; } set { Inner.Checked = value; } }
		public object GetValue(int columnIndex) => values.TryGetValue(columnIndex, out var v) ? v : null;
		public object GetValue(TreeListColumn column) => column == null ? null : GetValue(column.AbsoluteIndex);
		public object GetValue(string fieldName) => GetValue(TreeList.Columns[fieldName]);
		public string GetDisplayText(TreeListColumn column) => Convert.ToString(GetValue(column));
		/// <summary>
		/// Only column 0 reaches the screen, as the TreeView node's text; values of other columns
		/// are kept but never drawn.
		/// </summary>
		public void SetValue(int columnIndex, object value) { values[columnIndex] = value; if (columnIndex == 0) Inner.Text = Convert.ToString(value); }
		public void SetValue(TreeListColumn column, object value) { if (column != null) SetValue(column.AbsoluteIndex, value); }
		public void SetValue(string fieldName, object value) { SetValue(TreeList.Columns[fieldName], value); }
		public override string ToString() => Inner.Text;
	}
}

namespace DevExpress.XtraTreeList
{
	public class TreeListOptionsView
	{
		public bool ShowColumns { get; set; } = true;
		public bool ShowHorzLines { get; set; } = true;
		public bool ShowVertLines { get; set; } = true;
		public bool ShowIndicator { get; set; } = true;
		public bool ShowFocusedFrame { get; set; } = true;
	}
	public class TreeListOptionsSelection
	{
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool MultiSelect { get; set; }
	}
	public class TreeListOptionsBehavior
	{
		public bool Editable { get; set; } = true;
		public bool AllowExpandOnDblClick { get; set; } = true;
		public bool ReadOnly { get; set; }
	}
	public class FocusedNodeChangedEventArgs : EventArgs
	{
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) { OldNode = oldNode; Node = node; }
		public TreeListNode OldNode { get; }
		public TreeListNode Node { get; }
	}
	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	/// <summary>A tree of nodes with column values, drawn by a TreeView from the first column.</summary>
	public class TreeList : TreeView, ISupportInitialize
	{
		int nextId;
		TreeListNode focused;
		object selectImageList;
		public TreeList()
		{
			HideSelection = false;
			Nodes = new TreeListNodes(this, base.Nodes);
			AfterSelect += (s, e) => SetFocused(e.Node?.Tag as TreeListNode);
		}
		public new TreeListNodes Nodes { get; }
		public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();
		/// <summary>
		/// These option objects are stored but never read, so setting them changes nothing on
		/// screen.
		/// </summary>
		public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
		public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
		public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		/// <summary>
		/// Stored only; the TreeView's own border is not changed.
		/// </summary>
		public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		/// <summary>
		/// Stored only: nodes are never built from the data source, so only AppendNode fills the
		/// tree.
		/// </summary>
		public object DataSource { get; set; }
		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public object SelectImageList
		{
			get { return selectImageList; }
			set { selectImageList = value; ImageList = value as ImageList ?? (value as ImageCollection)?.ToImageList(); }
		}
		public TreeListNode FocusedNode
		{
			get { return focused; }
			set { SelectedNode = value?.Inner; SetFocused(value); }
		}
		void SetFocused(TreeListNode node)
		{
			if (node == focused) return;
			var old = focused; focused = node;
			FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
		}
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
		{
			var n = new TreeListNode(this, nextId++);
			if (nodeData is object[] vals) for (int i = 0; i < vals.Length; i++) n.SetValue(i, vals[i]);
			(parentNode?.Inner.Nodes ?? base.Nodes).Add(n.Inner);
			if (ImageList == null) { n.Inner.ImageIndex = -1; }
			if (focused == null && parentNode == null && base.Nodes.Count == 1) SelectedNode = n.Inner;
			return n;
		}
		public TreeListNode AppendNode(object nodeData, int parentNodeId) => AppendNode(nodeData, parentNodeId < 0 ? null : FindNodeByID(parentNodeId));
		public TreeListNode FindNodeByID(int id) => All(Nodes).FirstOrDefault(n => n.Id == id);
		static IEnumerable<TreeListNode> All(TreeListNodes nodes) => nodes.SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
		int lastDown, downGap;
		/// <summary>Focuses the clicked node first, as its Click and DoubleClick handlers read FocusedNode.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			downGap = Environment.TickCount - lastDown;
			lastDown = Environment.TickCount;
			var n = GetNodeAt(e.Location);
			if (n != null && e.X >= n.Bounds.Left - (ImageList != null ? ImageList.ImageSize.Width + 3 : 0)) FocusedNode = (TreeListNode)n.Tag;
			base.OnMouseDown(e);
		}
		/// <summary>Only two clicks in the double-click time make a double-click (mono counts a click whose release a dialog took).</summary>
		protected override void OnDoubleClick(EventArgs e) { if (downGap <= SystemInformation.DoubleClickTime) base.OnDoubleClick(e); }
		public void BeginUnboundLoad() { BeginUpdate(); }
		public void EndUnboundLoad() { EndUpdate(); }
		public void BeginInit() { }
		public void EndInit() { }
	}
}

namespace DevExpress.XtraVerticalGrid.Rows
{
	public class RowProperties
	{
		public string Caption { get; set; }
		public string FieldName { get; set; }
		public object Value { get; set; }
		public bool ReadOnly { get; set; }
		public UnboundColumnType UnboundType { get; set; }
		public RepositoryItem RowEdit { get; set; }
		public FormatInfo Format { get; } = new FormatInfo();
	}
	public abstract class BaseRow
	{
		public string Name { get; set; }
		public object Tag { get; set; }
		public bool Expanded { get; set; } = true;
		public bool Visible { get; set; } = true;
		public int Height { get; set; } = -1;
		public AppearanceObjectEx Appearance { get; } = new AppearanceObjectEx();
		public VGridRows ChildRows { get; } = new VGridRows();
		public RowProperties Properties { get; set; } = new RowProperties();
	}
	public class CategoryRow : BaseRow
	{
		public CategoryRow() { }
		public CategoryRow(string caption) { Properties.Caption = caption; }
	}
	public class EditorRow : BaseRow
	{
		public EditorRow() { }
		public EditorRow(string fieldName) { Properties.FieldName = fieldName; Properties.Caption = fieldName; }
	}
	public class VGridRows : Collection<BaseRow>
	{
		public void AddRange(BaseRow[] rows) { foreach (var r in rows) Add(r); }
		public event EventHandler Changed;
		protected override void InsertItem(int index, BaseRow item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
		protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
	}
	public class CustomDrawRowHeaderCellEventArgs : EventArgs
	{
		public CustomDrawRowHeaderCellEventArgs(BaseRow row, AppearanceObject appearance) { Row = row; Appearance = appearance; }
		public BaseRow Row { get; }
		public AppearanceObject Appearance { get; }
		public string Caption { get; set; }
		public bool Handled { get; set; }
	}
	public class CustomDrawRowValueCellEventArgs : EventArgs
	{
		public CustomDrawRowValueCellEventArgs(BaseRow row, AppearanceObject appearance) { Row = row; Appearance = appearance; }
		public BaseRow Row { get; }
		public AppearanceObject Appearance { get; }
		public object CellValue => Row.Properties.Value;
		public bool Handled { get; set; }
	}
	/// <summary>Saves and restores the expanded state of a vertical grid's rows as XML, keyed by caption path.</summary>
	public static class LayoutStore
	{
		public static string WriteXmlToString(DevExpress.XtraVerticalGrid.VGridControl grid)
		{
			var root = new XElement("Layout");
			Walk(grid.Rows, "", (row, path) => root.Add(new XElement("Row", new XAttribute("Path", path), new XAttribute("Expanded", row.Expanded))));
			return root.ToString();
		}
		public static void ReadXmlFromString(DevExpress.XtraVerticalGrid.VGridControl grid, string xml)
		{
			if (string.IsNullOrEmpty(xml)) return;
			var map = XElement.Parse(xml).Elements("Row").ToDictionary(e => (string)e.Attribute("Path"), e => (bool)e.Attribute("Expanded"));
			Walk(grid.Rows, "", (row, path) => { if (map.TryGetValue(path, out bool x)) row.Expanded = x; });
			grid.Invalidate();
		}
		static void Walk(VGridRows rows, string prefix, Action<BaseRow, string> f)
		{
			foreach (var r in rows) { var p = prefix + "/" + r.Properties.Caption; f(r, p); Walk(r.ChildRows, p, f); }
		}
	}
}

namespace DevExpress.XtraVerticalGrid.Events
{
	public delegate void CustomDrawRowHeaderCellEventHandler(object sender, CustomDrawRowHeaderCellEventArgs e);
	public delegate void CustomDrawRowValueCellEventHandler(object sender, CustomDrawRowValueCellEventArgs e);
}

namespace DevExpress.XtraVerticalGrid
{
	public class VGridAppearances
	{
		public AppearanceObject Category { get; } = new AppearanceObject();
		public AppearanceObject RecordValue { get; } = new AppearanceObject();
		public AppearanceObject ReadOnlyRecordValue { get; } = new AppearanceObject();
		public AppearanceObject ReadOnlyRow { get; } = new AppearanceObject();
		public AppearanceObject DisabledRecordValue { get; } = new AppearanceObject();
		public AppearanceObject DisabledRow { get; } = new AppearanceObject();
	}
	public class VGridOptionsView
	{
		public bool AutoScaleBands { get; set; }
		public bool ShowRootCategories { get; set; } = true;
		public bool ShowFocusedFrame { get; set; } = true;
	}
	/// <summary>Rows of caption and value: category rows (click to expand or collapse) over editor rows, in a two-column DataGridView.</summary>
	public class VGridControl : DevExpress.XtraEditors.Container.EditorContainer, ISupportInitialize, DevExpress.Utils.Serializing.ISupportXtraSerializer
	{
		/// <summary>
		/// A read-only grid: rows cannot be edited in place, and RowEdit only formats the shown
		/// value, unlike DevExpress editor rows.
		/// </summary>
		readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, ColumnHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window };
		bool pending;
		public VGridControl()
		{
			grid.Columns.Add("Caption", ""); grid.Columns.Add("Value", "");
			Controls.Add(grid);
			Rows.Changed += (s, e) => Schedule();
			grid.CellClick += (s, e) => { if (e.RowIndex >= 0 && grid.Rows[e.RowIndex].Tag is CategoryRow c) { c.Expanded = !c.Expanded; Fill(); } };
			grid.CellFormatting += OnFormat;
		}
		public VGridRows Rows { get; } = new VGridRows();
		public VGridAppearances Appearance { get; } = new VGridAppearances();
		/// <summary>
		/// ShowRootCategories and the other options are stored but not read by Fill or OnFormat.
		/// </summary>
		public VGridOptionsView OptionsView { get; } = new VGridOptionsView();
		public event CustomDrawRowHeaderCellEventHandler CustomDrawRowHeaderCell;
		public event CustomDrawRowValueCellEventHandler CustomDrawRowValueCell;
		public void BeginInit() { }
		public void EndInit() { Fill(); }
		/// <summary>
		/// Layouts hold only each row's expanded flag, keyed by its caption path, in an XML shape
		/// of their own rather than the DevExpress layout format.
		/// </summary>
		public void SaveLayoutToStream(System.IO.Stream stream) { var w = new System.IO.StreamWriter(stream); w.Write(LayoutStore.WriteXmlToString(this)); w.Flush(); }
		public void RestoreLayoutFromStream(System.IO.Stream stream) { LayoutStore.ReadXmlFromString(this, new System.IO.StreamReader(stream).ReadToEnd()); }
		public void SaveLayoutToXml(string xmlFile) { System.IO.File.WriteAllText(xmlFile, LayoutStore.WriteXmlToString(this)); }
		public void RestoreLayoutFromXml(string xmlFile) { if (System.IO.File.Exists(xmlFile)) LayoutStore.ReadXmlFromString(this, System.IO.File.ReadAllText(xmlFile)); }
		public void BeginUpdate() { }
		public void EndUpdate() { Fill(); }
		static void Set(VGridRows rows, bool x) { foreach (var r in rows) { r.Expanded = x; Set(r.ChildRows, x); } }
		public new void Invalidate() { Fill(); base.Invalidate(); }
		void Schedule()
		{
			if (pending) return;
			pending = true;
			if (IsHandleCreated) BeginInvoke((Action)Fill); else Fill();
		}
		protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Fill(); }
		void Fill()
		{
			pending = false;
			grid.Rows.Clear();
			Add(Rows, 0);
		}
		void Add(VGridRows rows, int level)
		{
			foreach (var r in rows)
			{
				if (!r.Visible) continue;
				var cat = r is CategoryRow;
				string text = cat ? (r.Expanded ? "- " : "+ ") + r.Properties.Caption : r.Properties.Caption;
				var value = cat ? "" : r.Properties.RowEdit != null ? r.Properties.RowEdit.DisplayFormat.GetDisplayText(r.Properties.Value) : r.Properties.Format.GetDisplayText(r.Properties.Value);
				int i = grid.Rows.Add(new string(' ', level * 3) + text, value);
				grid.Rows[i].Tag = r;
				if (cat) grid.Rows[i].DefaultCellStyle.Font = new Font(Font, FontStyle.Bold);
				if (!cat || r.Expanded) Add(r.ChildRows, level + 1);
			}
		}
		void OnFormat(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.RowIndex < 0 || !(grid.Rows[e.RowIndex].Tag is BaseRow r)) return;
			var a = new AppearanceObject();
			var src = r is CategoryRow ? Appearance.Category : r.Properties.ReadOnly ? Appearance.ReadOnlyRecordValue : Appearance.RecordValue;
			if (e.ColumnIndex == 0 && !(r is CategoryRow)) src = r.Properties.ReadOnly ? Appearance.ReadOnlyRow : null;
			if (src != null) a.Assign(src);
			if (r.Appearance.Options.UseForeColor) a.ForeColor = r.Appearance.ForeColor;
			if (r.Appearance.Options.UseBackColor) a.BackColor = r.Appearance.BackColor;
			// Handlers can only change the fore and back colors of the passed appearance; Handled,
			// a changed Caption and any drawing are ignored, as the DataGridView draws the cell.
			if (e.ColumnIndex == 0) CustomDrawRowHeaderCell?.Invoke(this, new CustomDrawRowHeaderCellEventArgs(r, a));
			else CustomDrawRowValueCell?.Invoke(this, new CustomDrawRowValueCellEventArgs(r, a));
			// Only colors carry over to the cell style; fonts and other appearance settings are
			// not applied.
			if (a.Options.UseForeColor && !a.ForeColor.IsEmpty) e.CellStyle.ForeColor = a.ForeColor;
			if (a.Options.UseBackColor && !a.BackColor.IsEmpty) e.CellStyle.BackColor = a.BackColor;
		}
	}
}

namespace DevExpress.XtraVerticalGrid
{
	/// <summary>The property grid of the selected object: a Windows Forms PropertyGrid.</summary>
	public class PropertyGridControl : PropertyGrid, ISupportInitialize
	{
		/// <summary>
		/// OptionsView below is stored but not read.
		/// </summary>
		public PropertyGridControl() { ToolbarVisible = false; }
		public VGridOptionsView OptionsView { get; } = new VGridOptionsView();
		public void BeginInit() { }
		public void EndInit() { }
	}

	/// <summary>Shows the description of the property focused in its PropertyGrid.</summary>
	public class PropertyDescriptionControl : Label
	{
		PropertyGridControl grid;
		public PropertyGridControl PropertyGrid
		{
			get { return grid; }
			set
			{
				if (grid != null) grid.SelectedGridItemChanged -= OnItemChanged;
				grid = value;
				if (grid != null) { grid.HelpVisible = false; grid.SelectedGridItemChanged += OnItemChanged; }
			}
		}
		void OnItemChanged(object sender, SelectedGridItemChangedEventArgs e) { Text = e.NewSelection?.PropertyDescriptor?.Description ?? ""; }
	}
}
