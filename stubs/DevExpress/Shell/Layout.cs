// Stand-in for DevExpress (DevExpress.XtraLayout): a layout control that places each item's control, with the item's text as
// a label beside it, at the item's designed bounds scaled to the control's size (each item at least one text line tall), or one
// under the other when no bounds were set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
	public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }

	public struct Padding
	{
		public Padding(int all) : this(all, all, all, all) { }
		public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
		public int Left { get; set; }
		public int Right { get; set; }
		public int Top { get; set; }
		public int Bottom { get; set; }
	}
}

namespace DevExpress.XtraLayout
{
	public class BaseLayoutItem : Component, ISupportInitialize
	{
		string text = "";
		LayoutVisibility visibility;

		public string Name { get; set; }
		public string Text { get { return text; } set { text = value ?? ""; Owner?.PerformLayout(); } }
		public string CustomizationFormText { get; set; }
		public bool TextVisible { get; set; } = true;
		public Size TextSize { get; set; }
		public Locations TextLocation { get; set; }
		public int TextToControlDistance { get; set; } = 5;
		public Point Location { get; set; }
		public Size Size { get; set; }
		public int Width { get { return Size.Width; } set { Size = new Size(value, Size.Height); } }
		public int Height { get { return Size.Height; } set { Size = new Size(Size.Width, value); } }
		public Utils.Padding Padding { get; set; }
		public bool AllowHotTrack { get; set; }
		public object Tag { get; set; }
		public LayoutControlGroup Parent { get; internal set; }
		public LayoutControl Owner => Parent != null ? Parent.Owner : ownerControl;
		internal LayoutControl ownerControl;
		public bool IsHidden => visibility == LayoutVisibility.Never || visibility == LayoutVisibility.OnlyInCustomization || Parent != null && Parent.IsHidden;

		public LayoutVisibility Visibility
		{
			get { return visibility; }
			set { visibility = value; Owner?.PerformLayout(); }
		}

		public virtual void BeginInit() { }
		public virtual void EndInit() { }
		internal virtual void Arrange(LayoutControl owner, Rectangle bounds) { }
		/// <summary>The least vertical scale of the designed height that leaves room for the item's content.</summary>
		internal virtual double Need(LayoutControl owner) => 0;
		/// <summary>Whether the item takes more height than its designed one (grids, lists, trees...).</summary>
		internal virtual bool Grows => false;
	}

	public class LayoutControlItem : BaseLayoutItem
	{
		Control control;
		public LayoutControlItem() { }
		public LayoutControlItem(LayoutControl layoutControl, Control control) { Control = control; layoutControl.Root.Items.Add(this); }
		public Control Control { get { return control; } set { control = value; Owner?.PerformLayout(); } }

		internal bool Line => control is TextBox t && !t.Multiline || control is ComboBox || control is DevExpress.XtraEditors.BaseEdit && !(control is DevExpress.XtraEditors.PictureEdit);
		internal override bool Grows => control != null && !IsHidden && !Line && !(control is ButtonBase) && !(control is Label);
		internal override double Need(LayoutControl owner) => control == null || IsHidden || Height <= 0 ? 0 : (owner.LineHeight + Padding.Top + Padding.Bottom + 4 + (TextVisible && Text.Length > 0 && TextLocation == Locations.Top ? owner.Font.Height + 2 : 0)) / (double)Height;

		internal override void Arrange(LayoutControl owner, Rectangle r)
		{
			var label = owner.LabelFor(this);
			bool hidden = IsHidden;
			bool showText = TextVisible && Text.Length > 0 && !hidden;
			label.Visible = showText;
			if (control == null) return;
			if (control.Parent != owner) owner.Controls.Add(control);
			control.Visible = !hidden;
			if (hidden) return;
			r = new Rectangle(r.X + Padding.Left + 2, r.Y + Padding.Top + 2, Math.Max(1, r.Width - Padding.Left - Padding.Right - 4), Math.Max(1, r.Height - Padding.Top - Padding.Bottom - 4));
			if (showText && TextLocation == Locations.Top)
			{
				label.Text = Text;
				int th = owner.Font.Height + 2;
				label.Bounds = new Rectangle(r.X, r.Y, r.Width, th);
				r = new Rectangle(r.X, r.Y + th, r.Width, Math.Max(1, r.Height - th));
			}
			int h = Line ? Math.Min(r.Height, owner.LineHeight) : r.Height, y = r.Y;
			// Text placed Left, Right or Bottom all ends up to the left of the control in this
			// stub, with the control beside it; DevExpress puts the label on the side that
			// TextLocation names.
			if (!showText || TextLocation == Locations.Top) { control.Bounds = new Rectangle(r.X, y, r.Width, h); return; }
			label.Text = Text;
			var gap = Parent?.OptionsItemText.TextToControlDistance ?? TextToControlDistance;
			int tw = Math.Min(r.Width / 2, Math.Max(label.PreferredWidth, Parent?.labelWidth ?? 0));
			label.Bounds = new Rectangle(r.X, y, tw, h);
			control.Bounds = new Rectangle(r.X + tw + gap, y, Math.Max(1, r.Width - tw - gap), h);
		}
	}

	public class EmptySpaceItem : BaseLayoutItem { }

	/// <summary>
	/// The separator takes its designed area but draws nothing here, unlike the DevExpress
	/// separator, which draws a thin line between neighbouring items.
	/// </summary>
	public class SimpleSeparator : BaseLayoutItem { }

	/// <summary>
	/// The splitter is inert in this stub and only takes its designed area; the DevExpress splitter
	/// lets the user drag it to resize the items on either side.
	/// </summary>
	public class SplitterItem : BaseLayoutItem { }

	public class OptionsItemText
	{
		public int TextToControlDistance { get; set; } = 5;
	}

	public class LayoutItemCollection : Collection<BaseLayoutItem>
	{
		readonly LayoutControlGroup owner;
		internal LayoutItemCollection(LayoutControlGroup owner) { this.owner = owner; }
		public void AddRange(BaseLayoutItem[] items) { foreach (var i in items) Add(i); }
		protected override void InsertItem(int index, BaseLayoutItem item) { item.Parent = owner; base.InsertItem(index, item); owner.Owner?.PerformLayout(); }
	}

	/// <summary>A group of items; with designed bounds these are scaled to the group, else the items go one under the other.</summary>
	public class LayoutControlGroup : BaseLayoutItem
	{
		public LayoutControlGroup() { Items = new LayoutItemCollection(this); }
		public LayoutItemCollection Items { get; }
		public bool GroupBordersVisible { get; set; } = true;
		public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
		public OptionsItemText OptionsItemText { get; } = new OptionsItemText();
		public LayoutControlItem AddItem(string text, Control control) { var i = new LayoutControlItem { Text = text, Control = control }; Items.Add(i); return i; }
		public LayoutControlItem AddItem() { var i = new LayoutControlItem(); Items.Add(i); return i; }

		internal bool ShowsBorder => GroupBordersVisible && Parent != null;
		internal int labelWidth;
		internal Rectangle bounds;
		int Border => ShowsBorder ? (TextVisible ? 22 : 8) : 0;
		internal bool Designed => Items.Any(i => i.Size.Width > 0 && i.Size.Height > 0);
		internal override bool Grows => !IsHidden && Items.Any(i => i.Grows);
		internal override double Need(LayoutControl owner) => IsHidden || Height <= 0 || !Designed ? 0 : MinHeight(owner) / (double)Height;
		internal int MinHeight(LayoutControl owner) => Border + (int)Rows(owner).Sum(x => x.len * x.min);

		/// <summary>The designed rows between the items' top and bottom edges, each with its least scale; a row beside a growing item grows,
		/// a row with no shown item closes up.</summary>
		List<(int y, int len, bool grow, double min, bool used)> Rows(LayoutControl owner)
		{
			var shown = Items.Where(i => !i.IsHidden).ToList();
			var ys = Items.SelectMany(i => new[] { i.Location.Y, i.Location.Y + i.Height }).Concat(new[] { 0 }).Distinct().OrderBy(y => y).ToList();
			return ys.Zip(ys.Skip(1), (a, b) =>
			{
				var over = shown.Where(i => i.Location.Y <= a && i.Location.Y + i.Height >= b).ToList();
				return (a, b - a, over.Any(i => i.Grows), over.Select(i => i.Need(owner)).DefaultIfEmpty(0).Max(), over.Count > 0);
			}).ToList();
		}

		internal override void Arrange(LayoutControl owner, Rectangle r)
		{
			bounds = r;
			if (ShowsBorder) r = new Rectangle(r.X + 4, r.Y + Border - 4, Math.Max(1, r.Width - 8), Math.Max(1, r.Height - Border));
			var visible = Items.Where(i => !i.IsHidden || i is LayoutControlItem).ToList();
			labelWidth = visible.OfType<LayoutControlItem>().Where(i => i.TextVisible && i.Text.Length > 0 && i.TextLocation != Locations.Top).Select(i => TextRenderer.MeasureText(i.Text, owner.Font).Width + 2).DefaultIfEmpty(0).Max();
			if (Designed)
			{
				int designedWidth = Math.Max(1, Items.Max(i => i.Location.X + i.Size.Width));
				var rows = Rows(owner);
				double sx = r.Width / (double)designedWidth, fill = Math.Min(1, r.Height / Math.Max(1.0, rows.Where(x => x.used).Sum(x => x.len))), growLen = rows.Where(x => x.grow).Sum(x => x.len);
				double sg = growLen > 0 ? (r.Height - rows.Where(x => !x.grow && x.used).Sum(x => x.len * Math.Max(x.min, fill))) / growLen : 0, at = 0;
				var edge = new Dictionary<int, double> { [0] = 0 };
				foreach (var x in rows) edge[x.y + x.len] = at += x.used ? x.len * Math.Max(x.min, x.grow ? sg : fill) : 0;
				foreach (var i in visible)
				{
					int x = (int)(i.Location.X * sx), right = (int)((i.Location.X + i.Size.Width) * sx);
					int y = (int)edge[i.Location.Y], bottom = (int)edge[i.Location.Y + i.Size.Height];
					i.Arrange(owner, new Rectangle(r.X + x, r.Y + y, right - x, bottom - y));
				}
			}
			else
			{
				int y = r.Y;
				foreach (var i in visible)
				{
					int h = i.IsHidden ? 0 : i is LayoutControlItem c ? (c.Control?.Height ?? 20) + 4 : i is LayoutControlGroup g ? g.Items.Count * 28 + 24 : 8;
					i.Arrange(owner, new Rectangle(r.X, y, r.Width, h));
					y += h;
				}
			}
		}
	}

	/// <summary>
	/// The tabbed group shows no tabs in this stub. Its items are laid out like any group's, inside
	/// one border with the group's text as caption. DevExpress instead shows its child groups as
	/// tab pages, one page at a time.
	/// </summary>
	public class TabbedControlGroup : LayoutControlGroup { }

	/// <summary>Places its items' controls; the root group fills the control, which scrolls when the items need more height.</summary>
	public class LayoutControl : ContainerControl, ISupportInitialize
	{
		LayoutControlGroup root;
		readonly Dictionary<LayoutControlItem, Label> labels = new Dictionary<LayoutControlItem, Label>();
		int initializing;
		Point scrolled;

		public LayoutControl() { Root = new LayoutControlGroup { GroupBordersVisible = false }; }
		public LayoutControlGroup Root { get { return root; } set { root = value; if (root != null) root.ownerControl = this; PerformLayout(); } }
		public LayoutItemCollection Items => root.Items;
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public object MenuManager { get; set; }
		public void BeginInit() { initializing++; }
		public void EndInit() { if (--initializing <= 0) { initializing = 0; PerformLayout(); } }
		public void BeginUpdate() { initializing++; }
		public void EndUpdate() { EndInit(); }
		internal int LineHeight => Font.Height + 9;

		static IEnumerable<BaseLayoutItem> AllItems(LayoutControlGroup g)
		{
			foreach (var i in g.Items)
			{
				yield return i;
				if (i is LayoutControlGroup sub) foreach (var s in AllItems(sub)) yield return s;
			}
		}

		internal Label LabelFor(LayoutControlItem item)
		{
			Label l;
			if (!labels.TryGetValue(item, out l))
			{
				labels[item] = l = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
				Controls.Add(l);
			}
			return l;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			if (initializing == 0 && root != null && (IsHandleCreated || Parent != null)) Arrange();
			base.OnLayout(e);
		}

		void Arrange()
		{
			int need = (root.Designed ? root.MinHeight(this) : 0) + Padding.Vertical, width = Width - (need > Height ? SystemInformation.VerticalScrollBarWidth : 0);
			AutoScroll = need > Height;
			AutoScrollMinSize = new Size(0, AutoScroll ? need : 0);
			scrolled = AutoScrollPosition;
			root.Arrange(this, new Rectangle(Padding.Left + scrolled.X, Padding.Top + scrolled.Y, Math.Max(1, width - Padding.Horizontal), Math.Max(1, Math.Max(Height, need) - Padding.Vertical)));
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (var g in AllItems(root).OfType<LayoutControlGroup>().Where(x => x.ShowsBorder && !x.IsHidden))
			{
				var r = Rectangle.FromLTRB(g.bounds.Left + 1, g.bounds.Top + 1, g.bounds.Right - 2, g.bounds.Bottom - 2);
				r.Offset(AutoScrollPosition.X - scrolled.X, AutoScrollPosition.Y - scrolled.Y);
				e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
				if (g.TextVisible) TextRenderer.DrawText(e.Graphics, g.Text, Font, new Point(r.X + 4, r.Y + 2), ForeColor);
			}
		}
	}
}

namespace DevExpress.XtraLayout.Converter
{
	public class LayoutConverter : Component
	{
		public LayoutConverter() { }
		public LayoutConverter(IContainer container) { container?.Add(this); }
	}
}
