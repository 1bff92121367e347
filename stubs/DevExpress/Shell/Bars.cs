// Stand-in for DevExpress (DevExpress.XtraBars): bars as ToolStrips, the main menu as a MenuStrip, the status bar as a StatusStrip,
// popup menus as ContextMenuStrips; clicking an item raises its ItemClick.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// Each bar, popup menu and sub-menu owns a BarItemLinkCollection that calls its owner back
	/// when links are added or removed; a Bar then rebuilds its ToolStrip through
	/// ToolStripExtensions.Fill, which asks each link's item for a new ToolStripItem. An item keeps
	/// the ToolStripItems made for it, so setting Caption, Enabled, Visibility or ImageIndex
	/// updates all of them. Bars get their strips only once BarManager has a form and is outside
	/// BeginInit/EndInit. Sub-menus and popup menus rebuild their items each time they open.
	/// </summary>
	public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
	public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
	[Flags] public enum BarCanDockStyle { None = 0, Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }
	public enum BarItemLinkAlignment { Default, Left, Right }
	public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
	public enum BarItemEventFireMode { Default, Immediate, Postponed }
	public enum BarLinkUserDefines { None = 0, Caption = 1, Glyph = 2, PaintStyle = 4, Width = 8 }

	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
		public BarItem Item { get; }
		public BarItemLink Link { get; }
	}
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class ListItemClickEventArgs : EventArgs
	{
		public ListItemClickEventArgs(int index) { Index = index; }
		public int Index { get; }
	}
	public delegate void ListItemClickEventHandler(object sender, ListItemClickEventArgs e);

	public class BarItemImageOptions
	{
		public Image Image { get; set; }
		public int ImageIndex { get; set; } = -1;
		public int LargeImageIndex { get; set; } = -1;
		public int ImageIndexDisabled { get; set; } = -1;
		public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
		public Size SvgImageSize { get; set; }
	}

	/// <summary>A command of a bar or menu. Each link of the item gets a ToolStripItem; property changes update them all.</summary>
	public class BarItem : Component
	{
		string caption = "";
		bool enabled = true;
		BarItemVisibility visibility;
		readonly List<ToolStripItem> views = new List<ToolStripItem>();

		public BarManager Manager { get; set; }
		public int Id { get; set; }
		public string Name { get; set; }
		public object Tag { get; set; }
		public string Hint { get; set; }
		public string Caption { get { return caption; } set { caption = value ?? ""; UpdateViews(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; UpdateViews(); } }
		public BarItemVisibility Visibility { get { return visibility; } set { visibility = value; UpdateViews(); } }
		public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
		public int ImageIndex { get { return ImageOptions.ImageIndex; } set { ImageOptions.ImageIndex = value; UpdateViews(); } }
		public int LargeImageIndex { get { return ImageOptions.LargeImageIndex; } set { ImageOptions.LargeImageIndex = value; } }
		public int ImageIndexDisabled { get { return ImageOptions.ImageIndexDisabled; } set { ImageOptions.ImageIndexDisabled = value; } }
		public BarItemLinkAlignment Alignment { get; set; }
		public BarItemPaintStyle PaintStyle { get; set; }
		public BarItemEventFireMode ItemClickFireMode { get; set; }
		public BorderStyles Border { get; set; }
		public int Width { get; set; }
		public event ItemClickEventHandler ItemClick;

		public void PerformClick() { OnClick(null); }

		protected internal virtual void OnClick(BarItemLink link)
		{
			var e = new ItemClickEventArgs(this, link);
			ItemClick?.Invoke(this, e);
			Manager?.RaiseItemClick(e);
		}

		protected internal virtual BarItemLink CreateLink() => new BarItemLink(this);

		protected virtual ToolStripItem CreateViewCore(BarItemLink link, bool inMenu)
		{
			if (inMenu) return new ToolStripMenuItem();
			return new ToolStripButton { DisplayStyle = PaintStyle == BarItemPaintStyle.Caption || PaintStyle == BarItemPaintStyle.CaptionGlyph ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.ImageAndText };
		}

		internal ToolStripItem CreateView(BarItemLink link, bool inMenu)
		{
			var v = CreateViewCore(link, inMenu);
			v.Tag = link;
			v.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
			if (!(this is BarSubItem) && !(this is BarEditItem) && !(this is BarListItem)) v.Click += (s, e) => OnClick(link);
			views.RemoveAll(x => x.IsDisposed || x.Owner == null && x.OwnerItem == null);
			views.Add(v);
			UpdateView(v);
			return v;
		}

		protected void UpdateViews() { foreach (var v in views.ToArray()) UpdateView(v); }

		protected virtual void UpdateView(ToolStripItem v)
		{
			if (!(v is ToolStripControlHost)) v.Text = Caption;
			v.Enabled = Enabled;
			bool available = Visibility != BarItemVisibility.Never && Visibility != BarItemVisibility.OnlyInCustomizing && (!(v.Tag is BarItemLink l) || l.Visible);
			// A strip lays out again only when told: an item shown or hidden later (the status bar's progress) needs it.
			if (v.Available != available) { v.Available = available; v.Owner?.PerformLayout(); }
			// The separator that Fill put before a link beginning a group shows only with its item.
			int index = v.Owner?.Items.IndexOf(v) ?? -1;
			if (index > 0 && v.Owner.Items[index - 1] is ToolStripSeparator separator) separator.Available = available;
			v.ToolTipText = Hint;
			var img = GetImage();
			if (img != null) v.Image = img;
		}

		Image GetImage()
		{
			if (ImageOptions.Image != null) return ImageOptions.Image;
			int i = ImageOptions.ImageIndex;
			if (i < 0 || Manager == null) return null;
			if (Manager.Images is DevExpress.Utils.ImageCollection c) return i < c.Images.Count ? c.Images[i] : null;
			if (Manager.Images is ImageList l) return i < l.Images.Count ? l.Images[i] : null;
			return null;
		}
	}

	static class ToolStripExtensions
	{
		/// <summary>Fills a ToolStrip item list from links: a separator before a link that begins a group; right-aligned links keep their order from the right end.</summary>
		public static void Fill(ToolStripItemCollection target, BarItemLinkCollection links, bool inMenu)
		{
			target.Clear();
			foreach (var link in links)
			{
				if (link.Item == null) continue;
				var separator = link.BeginGroup && target.Count > 0 ? new ToolStripSeparator() : null;
				if (separator != null) target.Add(separator);
				var view = link.Item.CreateView(link, inMenu);
				target.Add(view);
				if (separator != null) separator.Available = view.Available;
			}
			foreach (var v in target.Cast<ToolStripItem>().Where(i => i.Alignment == ToolStripItemAlignment.Right).Reverse().ToList()) { target.Remove(v); target.Add(v); }
		}
	}

	public class BarBaseButtonItem : BarItem
	{
		bool isChecked;
		protected internal bool CheckedCore => isChecked;

		protected void SetChecked(bool value)
		{
			if (isChecked == value) return;
			isChecked = value;
			UpdateViews();
			OnCheckedChanged();
		}

		protected virtual void OnCheckedChanged() { }

		protected override void UpdateView(ToolStripItem v)
		{
			base.UpdateView(v);
			if (v is ToolStripMenuItem m) m.Checked = isChecked;
			else if (v is ToolStripButton b) b.Checked = isChecked;
		}
	}

	public class BarButtonItem : BarBaseButtonItem
	{
		public BarButtonItem() { }
		public BarButtonItem(BarManager manager, string caption) { Caption = caption; manager?.Items.Add(this); }
		protected internal override BarItemLink CreateLink() => new BarButtonItemLink(this);
	}

	public class BarCheckItem : BarBaseButtonItem
	{
		public bool Checked { get { return CheckedCore; } set { SetChecked(value); } }
		public event ItemClickEventHandler CheckedChanged;
		protected internal override BarItemLink CreateLink() => new BarCheckItemLink(this);
		protected override void OnCheckedChanged() { base.OnCheckedChanged(); CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null)); }

		protected internal override void OnClick(BarItemLink link)
		{
			Checked = !Checked;
			base.OnClick(link);
		}
	}

	public class BarStaticItem : BarItem
	{
		public StringAlignment TextAlignment { get; set; }
		public bool AutoSize { get; set; } = true;
		protected override ToolStripItem CreateViewCore(BarItemLink link, bool inMenu)
		{
			if (inMenu) return new ToolStripMenuItem { Enabled = false };
			return new ToolStripStatusLabel { Spring = !AutoSize && Width == 0, AutoSize = AutoSize || Width == 0, Width = Width > 0 ? Width : 100, TextAlign = TextAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : TextAlignment == StringAlignment.Center ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft, BorderSides = Border == BorderStyles.NoBorder ? ToolStripStatusLabelBorderSides.None : ToolStripStatusLabelBorderSides.All };
		}
	}

	/// <summary>A menu of links; opening it raises Popup first, so handlers may change its links.</summary>
	public class BarSubItem : BarItem, ILinksOwner
	{
		public BarSubItem() { LinksPersistInfo = new LinksInfo(this); ItemLinks = new BarItemLinkCollection(this); }
		public BarSubItem(BarManager manager, string caption) : this() { Caption = caption; manager?.Items.Add(this); }
		public LinksInfo LinksPersistInfo { get; }
		public BarItemLinkCollection ItemLinks { get; }
		public event EventHandler Popup, CloseUp;
		public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
		public void RemoveLink(BarItemLink link) { ItemLinks.Remove(link); }
		public void Reset() { ItemLinks.Clear(); }
		void ILinksOwner.OnLinksChanged() { }

		protected override ToolStripItem CreateViewCore(BarItemLink link, bool inMenu)
		{
			var v = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton { ShowDropDownArrow = true };
			v.DropDownItems.Add(new ToolStripSeparator());
			v.DropDownOpening += (s, e) =>
			{
				Popup?.Invoke(this, EventArgs.Empty);
				ToolStripExtensions.Fill(v.DropDownItems, ItemLinks, true);
				if (v.DropDownItems.Count == 0) v.DropDownItems.Add(new ToolStripMenuItem("(empty)") { Enabled = false });
			};
			v.DropDownClosed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
			return v;
		}
	}

	/// <summary>An editor on a bar: the repository item Edit makes the editor; EditValue follows it.</summary>
	public class BarEditItem : BarItem
	{
		object editValue;
		readonly List<BaseEdit> editors = new List<BaseEdit>();
		public RepositoryItem Edit { get; set; }
		/// <summary>
		/// ShownEditor and HiddenEditor are never raised in this stub, and the editor stays on the
		/// strip as a control at all times, unlike DevExpress, which opens an in-place editor when
		/// the item is activated and raises these events as it opens and closes.
		/// </summary>
		public event EventHandler EditValueChanged, ShownEditor, HiddenEditor;
		public object EditValue
		{
			get { return editValue; }
			set
			{
				if (Equals(editValue, value)) return;
				editValue = value;
				foreach (var ed in editors) if (!ed.IsDisposed) ed.EditValue = value;
				EditValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override ToolStripItem CreateViewCore(BarItemLink link, bool inMenu)
		{
			var ed = (Edit ?? new RepositoryItemTextEdit()).CreateEditor();
			ed.Width = Width > 0 ? Width : 100;
			ed.EditValue = editValue;
			ed.EditValueChanged += (s, e) => { if (s == ed) EditValue = ed.EditValue; };
			editors.RemoveAll(x => x.IsDisposed || x.Parent == null);
			editors.Add(ed);
			var host = new ToolStripControlHost(ed) { AutoSize = false, Width = ed.Width, Height = ed.Height };
			if (inMenu || PaintStyle == BarItemPaintStyle.Caption || PaintStyle == BarItemPaintStyle.CaptionGlyph) host.ToolTipText = Caption;
			return host;
		}

		protected override void UpdateView(ToolStripItem v) { base.UpdateView(v); ((ToolStripControlHost)v).Control.Enabled = Enabled; ((ToolStripControlHost)v).Control.Visible = v.Available; }
	}

	/// <summary>A list of strings shown as menu items; clicking one raises ListItemClick with its index.</summary>
	public class BarListItem : BarItem
	{
		public List<string> Strings { get; } = new List<string>();
		public bool ShowMenuCaption { get; set; }
		public string MenuCaption { get; set; }
		public int DataIndex { get; set; } = -1;
		public event ListItemClickEventHandler ListItemClick;

		protected override ToolStripItem CreateViewCore(BarItemLink link, bool inMenu)
		{
			var v = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
			v.DropDownItems.Add(new ToolStripSeparator());
			v.DropDownOpening += (s, e) =>
			{
				v.DropDownItems.Clear();
				if (ShowMenuCaption && !string.IsNullOrEmpty(MenuCaption)) { v.DropDownItems.Add(new ToolStripLabel(MenuCaption)); v.DropDownItems.Add(new ToolStripSeparator()); }
				for (int i = 0; i < Strings.Count; i++)
				{
					int index = i;
					var m = new ToolStripMenuItem(Strings[i]) { Checked = i == DataIndex };
					m.Click += (s2, e2) => { DataIndex = index; ListItemClick?.Invoke(this, new ListItemClickEventArgs(index)); OnClick(link); };
					v.DropDownItems.Add(m);
				}
			};
			return v;
		}
	}

	public class BarItemLink
	{
		public BarItemLink(BarItem item) { Item = item; }
		public BarItem Item { get; }
		public bool BeginGroup { get; set; }
		public bool Visible { get; set; } = true;
		public object Data { get; set; }
		public string Caption => Item?.Caption;
		internal bool FromInfo;
	}

	public class BarButtonItemLink : BarItemLink
	{
		public BarButtonItemLink(BarButtonItem item) : base(item) { }
		public new BarButtonItem Item => (BarButtonItem)base.Item;
	}

	public class BarCheckItemLink : BarItemLink
	{
		public BarCheckItemLink(BarCheckItem item) : base(item) { }
		public new BarCheckItem Item => (BarCheckItem)base.Item;
	}

	interface ILinksOwner { BarItemLinkCollection ItemLinks { get; } void OnLinksChanged(); }

	public class BarItemLinkCollection : Collection<BarItemLink>
	{
		readonly ILinksOwner owner;
		internal BarItemLinkCollection(ILinksOwner owner) { this.owner = owner; }
		public BarItemLink Add(BarItem item) => Insert(Count, item);
		public BarItemLink Add(BarItem item, bool beginGroup) { var l = Add(item); l.BeginGroup = beginGroup; return l; }
		public BarItemLink Insert(int index, BarItem item)
		{
			var p = this.FirstOrDefault(x => x.Item == item && x.FromInfo);
			if (p != null) { p.FromInfo = false; return p; }
			var l = item.CreateLink();
			Insert(index < 0 ? Count : index, l);
			return l;
		}
		public void Remove(BarItem item) { foreach (var l in this.Where(x => x.Item == item).ToArray()) Remove(l); }
		protected override void InsertItem(int index, BarItemLink item) { base.InsertItem(index, item); owner.OnLinksChanged(); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); owner.OnLinksChanged(); }
		protected override void ClearItems() { base.ClearItems(); owner.OnLinksChanged(); }
	}

	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item) : this(item, false) { }
		public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, bool beginGroup) : this(item, beginGroup) { }
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, BarItemPaintStyle paintStyle) : this(item, false) { }
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup) : this(item, beginGroup) { }
		/// <summary>
		/// This constructor and the other overloads keep only the item and the group start, plus a
		/// positive width, which is written onto the item and so affects all its links. The
		/// user-define flags, caption, visibility, glyph and paint style are dropped, unlike
		/// DevExpress, which applies them to this one link.
		/// </summary>
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool visible, bool mostRecentlyUsed, int width, Image glyph, BarItemPaintStyle paintStyle, string keyTip, string dropDownKeyTip) : this(userDefine, item, caption, beginGroup, visible, mostRecentlyUsed, width) { }
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool visible, bool mostRecentlyUsed, int width) : this(item, beginGroup) { if (width > 0) item.Width = width; }
		public BarItem Item { get; }
		public bool BeginGroup { get; set; }
	}

	/// <summary>The designer's list of links: each one added becomes a link of the owner, which a following ItemLinks.Add of the item reuses.</summary>
	public class LinksInfo : Collection<LinkPersistInfo>
	{
		readonly ILinksOwner owner;
		internal LinksInfo(ILinksOwner owner) { this.owner = owner; }
		public void AddRange(LinkPersistInfo[] infos) { foreach (var i in infos) Add(i); }
		protected override void InsertItem(int index, LinkPersistInfo item)
		{
			base.InsertItem(index, item);
			var l = item.Item == null ? null : owner.ItemLinks.FirstOrDefault(x => x.Item == item.Item);
			if (l != null) l.BeginGroup |= item.BeginGroup;
			else if (item.Item != null) owner.ItemLinks.Add(item.Item, item.BeginGroup).FromInfo = true;
		}
	}

	public class BarOptions
	{
		public bool AllowQuickCustomization { get; set; } = true;
		public bool DisableClose { get; set; }
		public bool DisableCustomization { get; set; }
		public bool DrawDragBorder { get; set; } = true;
		public bool UseWholeRow { get; set; }
	}

	/// <summary>A toolbar (or the main menu or status bar of its manager), shown as a ToolStrip docked on the manager's form.</summary>
	public class Bar : ILinksOwner
	{
		bool visible = true, changed;
		int updating;
		internal ToolStrip strip;

		public Bar() { LinksPersistInfo = new LinksInfo(this); ItemLinks = new BarItemLinkCollection(this); }
		public BarManager Manager { get; internal set; }
		public string BarName { get; set; }
		public string Text { get; set; }
		public int DockCol { get; set; }
		public int DockRow { get; set; }
		public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
		public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
		public int Offset { get; set; }
		public Point FloatLocation { get; set; }
		public BarOptions OptionsBar { get; } = new BarOptions();
		public LinksInfo LinksPersistInfo { get; }
		public BarItemLinkCollection ItemLinks { get; }
		public bool Visible { get { return visible; } set { visible = value; if (strip != null) strip.Visible = value; } }
		public bool IsMainMenu => Manager != null && Manager.MainMenu == this;
		public bool IsStatusBar => Manager != null && Manager.StatusBar == this;

		public void BeginUpdate() { updating++; }
		public void EndUpdate() { if (--updating <= 0) { updating = 0; if (changed) Rebuild(); } }
		void ILinksOwner.OnLinksChanged() { if (updating == 0) Rebuild(); else changed = true; }

		internal ToolStrip CreateStrip()
		{
			strip = IsMainMenu ? new MenuStrip() : IsStatusBar ? (ToolStrip)new StatusStrip { LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow } : new ToolStrip { GripStyle = OptionsBar.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden };
			strip.Text = Text ?? BarName;
			// None and Standalone both dock at the top here, and CanDockStyle, Offset and
			// FloatLocation are not read, unlike DevExpress, where None leaves the bar floating.
			strip.Dock = DockStyle == BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : DockStyle == BarDockStyle.Left ? System.Windows.Forms.DockStyle.Left : DockStyle == BarDockStyle.Right ? System.Windows.Forms.DockStyle.Right : System.Windows.Forms.DockStyle.Top;
			strip.Visible = visible;
			Rebuild();
			return strip;
		}

		internal void Rebuild()
		{
			changed = false;
			if (strip == null) return;
			strip.SuspendLayout();
			ToolStripExtensions.Fill(strip.Items, ItemLinks, IsMainMenu);
			strip.ResumeLayout();
		}
	}

	public class BarDockControl : Panel
	{
		public BarDockControl() { AutoSize = true; AutoSizeMode = AutoSizeMode.GrowAndShrink; }
		public BarManager Manager { get; set; }
	}

	public class BarsCollection : Collection<Bar>
	{
		readonly BarManager manager;
		internal BarsCollection(BarManager manager) { this.manager = manager; }
		public void AddRange(Bar[] bars) { foreach (var b in bars) Add(b); }
		public Bar this[string name] => this.FirstOrDefault(b => b.BarName == name);
		protected override void InsertItem(int index, Bar item) { item.Manager = manager; base.InsertItem(index, item); manager.Layout(); }
	}

	public class BarManagerItemsCollection : Collection<BarItem>
	{
		readonly BarManager manager;
		internal BarManagerItemsCollection(BarManager manager) { this.manager = manager; }
		public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
		public BarItem this[string name] => this.FirstOrDefault(i => i.Name == name);
		protected override void InsertItem(int index, BarItem item) { if (Contains(item)) return; item.Manager = manager; base.InsertItem(index, item); }

		/// <summary>An item taken out of the manager loses its links in the bars and menus.</summary>
		protected override void RemoveItem(int index)
		{
			var item = this[index];
			base.RemoveItem(index);
			foreach (var o in manager.Bars.Cast<ILinksOwner>().Concat(this.OfType<ILinksOwner>())) o.ItemLinks.Remove(item);
		}
	}

	public class BarDockControlsCollection : Collection<BarDockControl>
	{
		static readonly DockStyle[] order = { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right };
		readonly BarManager manager;
		internal BarDockControlsCollection(BarManager manager) { this.manager = manager; }
		protected override void InsertItem(int index, BarDockControl item)
		{
			if (item.Dock == DockStyle.None && index < 4) item.Dock = order[index];
			item.Manager = manager;
			base.InsertItem(index, item);
		}
	}

	/// <summary>Holds the bars and items of a form; on EndInit (or when the form is set) it puts the bars on the form.</summary>
	public class BarManager : DevExpress.XtraEditors.Container.ComponentEditorContainer, ISupportInitialize
	{
		Control form;
		Bar mainMenu, statusBar;
		int initializing;
		readonly Dictionary<Control, PopupMenu> contextMenus = new Dictionary<Control, PopupMenu>();

		public BarManager() { Bars = new BarsCollection(this); Items = new BarManagerItemsCollection(this); DockControls = new BarDockControlsCollection(this); }
		public BarManager(IContainer container) : this() { container?.Add(this); }
		public BarsCollection Bars { get; }
		public BarManagerItemsCollection Items { get; }
		public BarDockControlsCollection DockControls { get; }
		public object Images { get; set; }
		public object LargeImages { get; set; }
		public int MaxItemId { get; set; }
		public BarAndDockingController Controller { get; set; }
		public DevExpress.XtraBars.Docking.DockManager DockManager { get; set; }
		public bool HideBarsWhenMerging { get; set; }
		public bool ShowFullMenus { get; set; }
		public event ItemClickEventHandler ItemClick;
		public Bar MainMenu { get { return mainMenu; } set { mainMenu = value; } }
		public Bar StatusBar { get { return statusBar; } set { statusBar = value; } }
		public Control Form { get { return form; } set { form = value; Layout(); } }
		internal void RaiseItemClick(ItemClickEventArgs e) { ItemClick?.Invoke(this, e); }

		public void BeginInit() { initializing++; }
		public void EndInit() { if (--initializing <= 0) { initializing = 0; Layout(); } }
		public void BeginUpdate() { foreach (var b in Bars) b.BeginUpdate(); }
		public void EndUpdate() { foreach (var b in Bars) b.EndUpdate(); }

		/// <summary>Puts each bar's ToolStrip into the dock control of its side (or straight on the form).</summary>
		internal void Layout()
		{
			if (initializing > 0 || form == null) return;
			form.SuspendLayout();
			foreach (var bar in Bars.Where(b => b.strip == null).OrderByDescending(b => b.IsMainMenu ? -1 : b.DockRow).ThenByDescending(b => b.DockCol))
			{
				var strip = bar.CreateStrip();
				var host = (Control)DockControls.FirstOrDefault(d => d.Dock == strip.Dock) ?? form;
				host.Controls.Add(strip);
				if (host == form) form.Controls.SetChildIndex(strip, form.Controls.Count - 1);
				if (bar.IsMainMenu && form is Form f && strip is MenuStrip ms) f.MainMenuStrip = ms;
			}
			form.ResumeLayout(true);
		}

		public void SetPopupContextMenu(Control control, PopupMenu menu)
		{
			if (control == null) return;
			if (!contextMenus.ContainsKey(control)) control.MouseUp += (s, e) => { PopupMenu m; if (e.Button == MouseButtons.Right && contextMenus.TryGetValue(control, out m) && m != null) m.ShowPopup(control.PointToScreen(e.Location)); };
			contextMenus[control] = menu;
		}

	}

	/// <summary>A context menu of links, shown as a ContextMenuStrip.</summary>
	public class PopupMenu : Component, ILinksOwner, ISupportInitialize
	{
		ContextMenuStrip menu;
		public PopupMenu() { LinksPersistInfo = new LinksInfo(this); ItemLinks = new BarItemLinkCollection(this); }
		public PopupMenu(IContainer container) : this() { container?.Add(this); }
		public BarManager Manager { get; set; }
		public string Name { get; set; }
		public LinksInfo LinksPersistInfo { get; }
		public BarItemLinkCollection ItemLinks { get; }
		public event CancelEventHandler BeforePopup;
		public event EventHandler Popup, CloseUp;
		public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);

		public void BeginUpdate() { }
		public void EndUpdate() { }
		public void BeginInit() { }
		public void EndInit() { }
		void ILinksOwner.OnLinksChanged() { }

		public void ShowPopup(Point screenPoint)
		{
			var e = new CancelEventArgs();
			BeforePopup?.Invoke(this, e);
			if (e.Cancel) return;
			Popup?.Invoke(this, EventArgs.Empty);
			if (menu == null)
			{
				menu = new ContextMenuStrip();
				menu.Closed += (s, a) => CloseUp?.Invoke(this, EventArgs.Empty);
			}
			ToolStripExtensions.Fill(menu.Items, ItemLinks, true);
			menu.Show(screenPoint);
		}

		protected override void Dispose(bool disposing) { if (disposing) menu?.Dispose(); base.Dispose(disposing); }
	}

	public class BarAndDockingControllerPropertiesBar
	{
		public bool AllowLinkLighting { get; set; } = true;
		public Size DefaultGlyphSize { get; set; } = new Size(16, 16);
		public Size DefaultLargeGlyphSize { get; set; } = new Size(32, 32);
	}

	public class BarAndDockingController : Component, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public BarAndDockingController() { }
		public BarAndDockingController(IContainer container) { container?.Add(this); }
		public BarAndDockingControllerPropertiesBar PropertiesBar { get; } = new BarAndDockingControllerPropertiesBar();
		public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
	}
}

namespace DevExpress.XtraBars.Helpers
{
	public static class SkinHelper
	{
		/// <summary>
		/// This stub offers only this fixed list of skin names, unlike DevExpress, which lists the
		/// skins registered in the application.
		/// </summary>
		static readonly string[] skins = { "DevExpress Style", "DevExpress Dark Style", "Office 2013", "Visual Studio 2013 Dark", "Visual Studio 2013 Light", "Black", "Blue" };

		/// <summary>Fills the menu with the skin names; picking one makes it the default skin.</summary>
		public static void InitSkinPopupMenu(BarSubItem menu)
		{
			foreach (var name in skins)
			{
				var item = new BarCheckItem { Caption = name, Checked = DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName == name };
				item.ItemClick += (s, e) => DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(name);
				menu.Manager?.Items.Add(item);
				menu.AddItem(item);
			}
			menu.Popup += (s, e) => { foreach (var l in menu.ItemLinks) if (l.Item is BarCheckItem c && Array.IndexOf(skins, c.Caption) >= 0) c.Checked = DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName == c.Caption; };
		}
	}
}
