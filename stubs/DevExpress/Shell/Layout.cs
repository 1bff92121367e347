// Stand-in for DevExpress (DevExpress.XtraLayout): a layout control that places each item's control, with the item's text as
// a label beside it, at the item's designed bounds (stretched to the width), or one under the other when no bounds were set.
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
	}

	public class LayoutControlItem : BaseLayoutItem
	{
		Control control;
		public LayoutControlItem() { }
		public LayoutControlItem(LayoutControl layoutControl, Control control) { Control = control; layoutControl.Root.Items.Add(this); }
		public Control Control { get { return control; } set { control = value; Owner?.PerformLayout(); } }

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
			if (!showText) { control.Bounds = r; return; }
			label.Text = Text;
			var gap = Parent?.OptionsItemText.TextToControlDistance ?? TextToControlDistance;
			if (TextLocation == Locations.Top)
			{
				int th = label.PreferredHeight;
				label.Bounds = new Rectangle(r.X, r.Y, r.Width, th);
				control.Bounds = new Rectangle(r.X, r.Y + th + 2, r.Width, Math.Max(1, r.Height - th - 2));
			}
			else
			{
				int tw = Math.Min(r.Width / 2, TextSize.Width > 0 ? TextSize.Width : Math.Max(label.PreferredWidth, Parent?.labelWidth ?? 0));
				label.Bounds = new Rectangle(r.X, r.Y, tw, Math.Min(r.Height, control.Height));
				control.Bounds = new Rectangle(r.X + tw + gap, r.Y, Math.Max(1, r.Width - tw - gap), control is TextBoxBase || control is DevExpress.XtraEditors.BaseEdit ? Math.Min(r.Height, Math.Max(control.Height, 20)) : r.Height);
			}
		}
	}

	public class EmptySpaceItem : BaseLayoutItem { }

	public class SimpleSeparator : BaseLayoutItem { }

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

	/// <summary>A group of items; with designed bounds the items keep them, else they go one under the other.</summary>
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

		internal override void Arrange(LayoutControl owner, Rectangle r)
		{
			if (ShowsBorder) r = new Rectangle(r.X + 4, r.Y + (TextVisible ? 18 : 4), Math.Max(1, r.Width - 8), Math.Max(1, r.Height - (TextVisible ? 22 : 8)));
			var visible = Items.Where(i => !i.IsHidden || i is LayoutControlItem).ToList();
			labelWidth = visible.OfType<LayoutControlItem>().Where(i => i.TextVisible && i.Text.Length > 0 && i.TextLocation != Locations.Top).Select(i => TextRenderer.MeasureText(i.Text, owner.Font).Width + 2).DefaultIfEmpty(0).Max();
			if (Items.Any(i => i.Size.Width > 0 && i.Size.Height > 0))
			{
				int designedWidth = Math.Max(1, Items.Max(i => i.Location.X + i.Size.Width));
				double sx = Math.Max(1.0, r.Width / (double)designedWidth);
				foreach (var i in visible)
				{
					int x = (int)(i.Location.X * sx), right = (int)((i.Location.X + i.Size.Width) * sx);
					i.Arrange(owner, new Rectangle(r.X + x, r.Y + i.Location.Y, right - x, i.Size.Height));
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

	public class TabbedControlGroup : LayoutControlGroup { }

	/// <summary>Places its items' controls; the root group fills the control.</summary>
	public class LayoutControl : ContainerControl, ISupportInitialize
	{
		LayoutControlGroup root;
		readonly Dictionary<LayoutControlItem, Label> labels = new Dictionary<LayoutControlItem, Label>();
		int initializing;

		public LayoutControl() { Root = new LayoutControlGroup { GroupBordersVisible = false }; }
		public LayoutControlGroup Root { get { return root; } set { root = value; if (root != null) root.ownerControl = this; PerformLayout(); } }
		public LayoutItemCollection Items => root.Items;
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public object MenuManager { get; set; }
		public void BeginInit() { initializing++; }
		public void EndInit() { if (--initializing <= 0) { initializing = 0; PerformLayout(); } }
		public void BeginUpdate() { initializing++; }
		public void EndUpdate() { EndInit(); }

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
			base.OnLayout(e);
			if (initializing > 0 || root == null || !IsHandleCreated && Parent == null) return;
			root.Arrange(this, new Rectangle(Padding.Left, Padding.Top, Math.Max(1, ClientSize.Width - Padding.Horizontal), Math.Max(1, ClientSize.Height - Padding.Vertical)));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (var g in AllItems(root).OfType<LayoutControlGroup>().Where(x => x.ShowsBorder && !x.IsHidden))
			{
				var first = AllItems(g).OfType<LayoutControlItem>().Select(i => i.Control).Where(c => c != null && c.Visible).ToList();
				if (first.Count == 0) continue;
				var r = first.Select(c => c.Bounds).Aggregate(Rectangle.Union);
				r.Inflate(6, 6);
				r = Rectangle.FromLTRB(r.Left, r.Top - (g.TextVisible ? 14 : 0), r.Right, r.Bottom);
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
