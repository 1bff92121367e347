// Stand-in for DevExpress (DevExpress.XtraBars.Docking, .Docking2010): dock panels as plain docked panels with a caption,
// container panels split or tabbed, document panels as tabs; the layout is saved to and restored from XML.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;
using DevExpress.XtraBars.Docking2010;

namespace DevExpress.XtraBars.Docking
{
	/// <summary>
	/// DockManager keeps three panel lists: every registered panel, the root panels placed on its
	/// form, and the panels closed or restored as hidden. A panel added to the form joins the root
	/// list, and ApplyDock maps its docking style and saved size to a WinForms Dock. A DockPanel
	/// holds either a ControlContainer for its content or child panels, which it stacks with
	/// draggable splitters or shows one at a time as tabs. Adding a panel beside a content panel
	/// first wraps that panel in a new container. A panel marked as a tabbed document becomes a
	/// page of the form's DocumentManager view, and a Float panel gets its own tool window. Saving
	/// writes the root, document and floating panels and their children to XML, and restoring
	/// matches saved panels by ID, creates unknown ones and docks them again.
	/// </summary>
	public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }
	public enum DockVisibility { Visible, Hidden, AutoHide }

	public class DockPanelEventArgs : EventArgs
	{
		public DockPanelEventArgs(DockPanel panel) { Panel = panel; }
		public DockPanel Panel { get; }
	}
	public delegate void DockPanelEventHandler(object sender, DockPanelEventArgs e);

	public class ActivePanelChangedEventArgs : DockPanelEventArgs
	{
		public ActivePanelChangedEventArgs(DockPanel panel) : base(panel) { }
	}
	public delegate void ActivePanelChangedEventHandler(object sender, ActivePanelChangedEventArgs e);

	/// <summary>
	/// Of these options the stub reads only ShowCloseButton. Unlike DevExpress, a panel here cannot
	/// be dragged by its caption to float or dock elsewhere, and a double click does not float it.
	/// </summary>
	public class DockPanelOptions
	{
		public bool AllowDockBottom { get; set; } = true;
		public bool AllowDockRight { get; set; } = true;
		public bool AllowDockTop { get; set; } = true;
		public bool AllowFloating { get; set; } = true;
		public bool FloatOnDblClick { get; set; } = true;
		public bool ShowCloseButton { get; set; } = true;
		public bool ShowMaximizeButton { get; set; } = true;
	}

	/// <summary>The panel in a dock panel that holds its content.</summary>
	public class ControlContainer : Panel
	{
		public ControlContainer() { Dock = DockStyle.Fill; }
	}

	/// <summary>A docked panel with a caption (and a close button). Child dock panels share its area, one above the other,
	/// or as tabs when Tabbed is set.</summary>
	public class DockPanel : Panel
	{
		const int CaptionHeight = 20, TabHeight = 22, SplitterHeight = 4;
		DockingStyle dock = DockingStyle.Left;
		int share, dragSplit = -1;
		DockVisibility visibility;
		DockPanel activeChild;
		bool tabbed;
		string text = "";
		string tabText;
		int index = -1;

		public DockPanel() { DoubleBuffered = true; ResizeRedraw = true; }

		public DockPanel(bool createControlContainer, DockingStyle dock, DockManager dockManager) : this()
		{
			if (createControlContainer) Controls.Add(new ControlContainer());
			this.dock = dock;
			if (dockManager != null) Register(dockManager);
		}

		public DockManager DockManager { get; private set; }
		public Guid ID { get; set; } = Guid.NewGuid();
		public DockPanelOptions Options { get; } = new DockPanelOptions();
		public Size OriginalSize { get; set; } = new Size(200, 200);
		public Point FloatLocation { get; set; }
		public Size FloatSize { get; set; } = new Size(300, 300);
		public int SavedIndex { get; set; }
		public bool SavedMdiDocument { get; set; }
		public bool DockedAsTabbedDocument { get; set; }
		public Image Image { get; set; }
		public override string Text { get { return text; } set { text = value ?? ""; Invalidate(); Parent?.Invalidate(); Document?.Update(); } }
		public string TabText { get { return tabText ?? text; } set { tabText = value; Parent?.Invalidate(); } }
		public ControlContainer ControlContainer => Controls.OfType<ControlContainer>().FirstOrDefault();
		public DockPanel ParentPanel => Parent as DockPanel;
		public IEnumerable<DockPanel> ChildPanels => Controls.OfType<DockPanel>();
		public int Count => ChildPanels.Count();
		public DockPanel this[int index] => ChildPanels.ElementAt(index);
		public bool IsTab => ParentPanel != null && ParentPanel.Tabbed;
		internal DevExpress.XtraBars.Docking2010.Views.BaseDocument Document { get; set; }
		internal Form FloatForm { get; set; }

		/// <summary>Where the panel docks; Fill is refused for a panel on a form whose documents fill it.</summary>
		public new DockingStyle Dock
		{
			get { return dock; }
			set { if (value == DockingStyle.Fill && DocumentManager.FromContainer(Parent) != null) return; dock = value; if (Parent != null && !(Parent is DockPanel) && Document == null) ApplyDock(); }
		}

		public bool Tabbed { get { return tabbed; } set { tabbed = value; ArrangeChildren(); } }

		public DockPanel ActiveChild
		{
			get { return tabbed ? activeChild ?? ChildPanels.FirstOrDefault() : activeChild; }
			set { activeChild = value; ArrangeChildren(); }
		}

		public DockVisibility Visibility
		{
			get { return visibility; }
			set
			{
				visibility = value;
				// AutoHide is handled like Visible in this stub, so the panel stays fully shown.
				// DevExpress instead collapses it to a tab on the form's edge.
				if (Document != null) { if (value == DockVisibility.Hidden) Document.View.RemoveDocument(Document); }
				else if (FloatForm != null) FloatForm.Visible = value != DockVisibility.Hidden;
				else Visible = value != DockVisibility.Hidden;
				ParentPanel?.ArrangeChildren();
			}
		}

		/// <summary>Makes the panel known to the manager (listed in Panels) without docking it.</summary>
		public void Register(DockManager manager)
		{
			DockManager = manager;
			manager.RegisterPanel(this);
			foreach (var c in ChildPanels) if (c.DockManager == null) c.Register(manager);
		}

		/// <summary>Adds a new panel beside this one: to a container its child, else both go into a new container in its place.</summary>
		public DockPanel AddPanel()
		{
			var child = DockManager != null ? DockManager.CreatePanel(DockingStyle.Fill) : new DockPanel(true, DockingStyle.Fill, null);
			(ControlContainer == null ? this : Wrap()).Controls.Add(child);
			return child;
		}

		/// <summary>Puts the panel into a new container panel that takes its place; returns the container.</summary>
		DockPanel Wrap()
		{
			var c = new DockPanel(false, dock, DockManager) { OriginalSize = OriginalSize };
			var parent = ParentPanel;
			if (parent != null) { int i = parent.Controls.GetChildIndex(this); parent.Controls.Add(c); parent.Controls.SetChildIndex(c, i); }
			else if (DockManager != null && Parent != null && Document == null && FloatForm == null) { Detach(); DockManager.AddPanel(dock, c); }
			c.Controls.Add(this);
			return c;
		}

		/// <summary>The place of the panel among its parent's panels (the tab order); set before docking, it applies on DockAsTab.</summary>
		public int Index
		{
			get { return ParentPanel != null ? ParentPanel.ChildPanels.ToList().IndexOf(this) : index; }
			set { index = value; if (ParentPanel != null) ParentPanel.Controls.SetChildIndex(this, Math.Min(value, ParentPanel.Controls.Count - 1)); }
		}

		/// <summary>Makes the panel a tab of the given panel (of its tab container when it is one already).</summary>
		public void DockAsTab(DockPanel panel)
		{
			var target = panel.IsTab ? panel.ParentPanel : panel.ControlContainer == null ? panel : panel.Wrap();
			Detach();
			target.Controls.Add(this);
			if (index >= 0) Index = index;
			target.Tabbed = true;
			target.ActiveChild = this;
			Visibility = DockVisibility.Visible;
		}

		internal void Detach()
		{
			if (FloatForm != null) { var f = FloatForm; FloatForm = null; f.Controls.Remove(this); f.Dispose(); }
			if (Document != null) Document.View.RemoveDocument(Document);
			Parent?.Controls.Remove(this);
			DockManager?.RootPanels.Remove(this);
			DockManager?.HiddenPanels.Remove(this);
		}

		public void Show() { Visibility = DockVisibility.Visible; DockManager?.ShowPanel(this); }
		public void Hide() { Visibility = DockVisibility.Hidden; }

		/// <summary>Hides the panel and raises the manager's ClosedPanel; a closed panel is listed in HiddenPanels,
		/// a closed tabbed document is then taken out of the manager and disposed.</summary>
		public void Close()
		{
			bool document = Document != null;
			Visibility = DockVisibility.Hidden;
			DockManager?.OnClosedPanel(this);
			if (document) { DockManager?.RemovePanel(this); Dispose(); }
		}


		internal void ApplyDock()
		{
			switch (dock)
			{
				case DockingStyle.Top: base.Dock = DockStyle.Top; Height = OriginalSize.Height; break;
				case DockingStyle.Bottom: base.Dock = DockStyle.Bottom; Height = OriginalSize.Height; break;
				case DockingStyle.Right: base.Dock = DockStyle.Right; Width = OriginalSize.Width; break;
				case DockingStyle.Fill: base.Dock = DockStyle.Fill; break;
				default: base.Dock = DockStyle.Left; Width = OriginalSize.Width; break;
			}
		}

		bool HasCaption => !ChildPanels.Any() && Document == null && FloatForm == null;
		bool HasTabs => tabbed && ChildPanels.Count(p => p.visibility != DockVisibility.Hidden) > 1;
		Rectangle CloseBox => new Rectangle(Width - 18, 2, 16, CaptionHeight - 4);

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (!(e.Control is DockPanel) && !(e.Control is ControlContainer) && ControlContainer != null) { ControlContainer.Controls.Add(e.Control); return; }
			if (e.Control is DockPanel p)
			{
				if (ControlContainer != null && ControlContainer.Controls.Count == 0) Controls.Remove(ControlContainer);
				if (DockManager != null && p.DockManager == null) p.Register(DockManager);
				ArrangeChildren();
			}
			UpdatePadding();
		}

		/// <summary>A container left without panels goes away.</summary>
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			if (!(e.Control is DockPanel)) return;
			if (ControlContainer == null && !ChildPanels.Any() && DockManager != null && !Disposing && !IsDisposed) DockManager.RemovePanel(this);
			else ArrangeChildren();
		}

		void UpdatePadding() { Padding = new Padding(0, HasCaption ? CaptionHeight : 0, 0, HasTabs ? TabHeight : 0); }

		/// <summary>Tabbed: only the active child shows. Otherwise the visible children share the height.</summary>
		internal void ArrangeChildren()
		{
			var children = ChildPanels.Where(p => p.visibility != DockVisibility.Hidden).ToList();
			UpdatePadding();
			foreach (var c in ChildPanels) c.UpdatePadding();
			if (children.Count == 0) { Invalidate(); return; }
			if (tabbed)
			{
				var active = children.Contains(activeChild) ? activeChild : children[0];
				foreach (var c in children) { c.base_Dock(DockStyle.Fill); c.Visible = c == active; }
			}
			else
			{
				// Split children are always stacked one above the other here. A DevExpress split
				// container can also place them side by side.
				var r = new Rectangle(Padding.Left, Padding.Top, Math.Max(1, ClientSize.Width - Padding.Horizontal), Math.Max(1, ClientSize.Height - Padding.Vertical));
				// The children share the height by the sizes a dragged splitter gave them, equally until then.
				int free = Math.Max(children.Count, r.Height - (children.Count - 1) * SplitterHeight), sum = children.Sum(c => c.share), y = r.Y;
				for (int i = 0; i < children.Count; i++)
				{
					int h = i == children.Count - 1 ? r.Bottom - y : children.All(c => c.share > 0) ? free * children[i].share / sum : free / children.Count;
					children[i].Visible = true;
					children[i].base_Dock(DockStyle.None);
					children[i].SetBounds(r.X, y, r.Width, Math.Max(1, h));
					y += h + SplitterHeight;
				}
			}
			Invalidate();
		}

		internal void base_Dock(DockStyle style) { base.Dock = style; }

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			if (!tabbed && ChildPanels.Any()) ArrangeChildren();
		}

		IEnumerable<Tuple<DockPanel, Rectangle>> TabRects()
		{
			int x = 2;
			using (var g = CreateGraphics())
				foreach (var c in ChildPanels.Where(p => p.visibility != DockVisibility.Hidden))
				{
					int w = TextRenderer.MeasureText(g, c.TabText, Font).Width + 12;
					yield return Tuple.Create(c, new Rectangle(x, Height - TabHeight, w, TabHeight - 2));
					x += w + 2;
				}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (HasCaption)
			{
				bool active = DockManager != null && DockManager.ActivePanel == this;
				var r = new Rectangle(0, 0, Width, CaptionHeight);
				e.Graphics.FillRectangle(active ? SystemBrushes.ActiveCaption : SystemBrushes.ControlDark, r);
				TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(4, 0, Width - 24, CaptionHeight), active ? SystemColors.ActiveCaptionText : SystemColors.ControlLightLight, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
				if (Options.ShowCloseButton) TextRenderer.DrawText(e.Graphics, "\u00D7", Font, CloseBox, SystemColors.ControlLightLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
			if (HasTabs)
				foreach (var t in TabRects())
				{
					e.Graphics.FillRectangle(t.Item1 == ActiveChild ? SystemBrushes.Window : SystemBrushes.Control, t.Item2);
					e.Graphics.DrawRectangle(SystemPens.ControlDark, t.Item2);
					TextRenderer.DrawText(e.Graphics, t.Item1.TabText, Font, t.Item2, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
				}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (HasCaption && Options.ShowCloseButton && CloseBox.Contains(e.Location)) { Close(); return; }
			if (HasTabs)
				foreach (var t in TabRects())
					if (t.Item2.Contains(e.Location)) { ActiveChild = t.Item1; if (DockManager != null) DockManager.ActivePanel = t.Item1; return; }
			if ((dragSplit = SplitAt(e.Y)) >= 0) return;
			if (DockManager != null) DockManager.ActivePanel = this;
		}

		/// <summary>The gap between two children one above the other is a splitter: dragging it moves height from one to the other.</summary>
		int SplitAt(int y)
		{
			var children = tabbed ? new List<DockPanel>() : ChildPanels.Where(p => p.visibility != DockVisibility.Hidden).ToList();
			for (int i = 0; i + 1 < children.Count; i++) if (y >= children[i].Bottom && y < children[i + 1].Top) return i;
			return -1;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Cursor = dragSplit >= 0 || SplitAt(e.Y) >= 0 ? Cursors.HSplit : Cursors.Default;
			if (dragSplit < 0 || e.Button != MouseButtons.Left) return;
			var children = ChildPanels.Where(p => p.visibility != DockVisibility.Hidden).ToList();
			if (dragSplit + 1 >= children.Count) return;
			foreach (var c in children) c.share = c.Height;
			int delta = Math.Max(20 - children[dragSplit].share, Math.Min(children[dragSplit + 1].share - 20, e.Y - children[dragSplit].Bottom - SplitterHeight / 2));
			children[dragSplit].share += delta;
			children[dragSplit + 1].share -= delta;
			ArrangeChildren();
		}

		protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); dragSplit = -1; }

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			if (DockManager != null && !ChildPanels.Any()) DockManager.ActivePanel = this;
		}
	}

	public class DockingOptions
	{
		public bool ShowCaptionImage { get; set; }
		public bool ShowCloseButton { get; set; } = true;
		public bool FloatOnDblClick { get; set; } = true;
	}

	public class DockManagerSerializationOptions
	{
		public bool RestoreDockPanelsText { get; set; } = true;
	}

	public class DockPanelCollection : Collection<DockPanel>
	{
		readonly DockManager owner;
		public DockPanelCollection() { }
		internal DockPanelCollection(DockManager owner) { this.owner = owner; }
		protected override void InsertItem(int index, DockPanel item) { base.InsertItem(index, item); if (owner != null && item.DockManager == null) item.Register(owner); }
		public void AddRange(DockPanel[] panels) { foreach (var p in panels) if (!Contains(p)) Add(p); }
		public DockPanel this[string name] => this.FirstOrDefault(p => p.Name == name);
		public DockPanel this[Guid id] => this.FirstOrDefault(p => p.ID == id);
	}

	/// <summary>Holds the dock panels of a form: docks them on its sides, keeps the active one and saves or restores the layout.</summary>
	public class DockManager : Component, ISupportInitialize, ISupportXtraSerializer
	{
		Control form;
		DockPanel activePanel;
		int initializing;

		public DockManager() { RootPanels = new DockPanelCollection(this); }
		public DockManager(IContainer container) : this() { container?.Add(this); }

		public DockPanelCollection Panels { get; } = new DockPanelCollection();
		public DockPanelCollection RootPanels { get; }
		public DockPanelCollection HiddenPanels { get; } = new DockPanelCollection();
		public List<string> TopZIndexControls { get; } = new List<string>();
		public DockingOptions DockingOptions { get; } = new DockingOptions();
		public DockManagerSerializationOptions SerializationOptions { get; } = new DockManagerSerializationOptions();
		/// <summary>
		/// Controller, MenuManager, AllowGlyphSkinning, the two speeds and Images are only stored;
		/// nothing in this stub reads them. DevExpress applies them to appearance, menus, images
		/// and animation.
		/// </summary>
		public BarAndDockingController Controller { get; set; }
		public object MenuManager { get; set; }
		public bool AllowGlyphSkinning { get; set; }
		public int AutoHideSpeed { get; set; }
		public int DockModeVS2005FadeSpeed { get; set; }
		public object Images { get; set; }
		public event ActivePanelChangedEventHandler ActivePanelChanged;
		public event DockPanelEventHandler ClosedPanel;

		public Control Form
		{
			get { return form; }
			set { form = value; if (form != null) form.ControlAdded += (s, e) => { if (e.Control is DockPanel p && !RootPanels.Contains(p)) { if (p.DockManager == null) p.Register(this); RootPanels.Add(p); if (initializing == 0) p.ApplyDock(); } }; }
		}

		public DockPanel ActivePanel
		{
			get { return activePanel; }
			set
			{
				if (activePanel == value) return;
				var old = activePanel;
				activePanel = value;
				old?.Invalidate();
				if (value != null)
				{
					value.Invalidate();
					if (value.Document != null) value.Document.View.ActivateDocument(value);
					else if (value.IsTab) value.ParentPanel.ActiveChild = value;
				}
				ActivePanelChanged?.Invoke(this, new ActivePanelChangedEventArgs(value));
			}
		}

		public void BeginInit() { initializing++; }
		public void EndInit()
		{
			if (--initializing > 0) return;
			initializing = 0;
			foreach (var p in RootPanels) { p.ApplyDock(); p.ArrangeChildren(); }
			if (form != null) ArrangeZOrder();
		}

		internal void RegisterPanel(DockPanel p)
		{
			if (!Panels.Contains(p)) Panels.Add(p);
		}

		internal DockPanel CreatePanel(DockingStyle dock)
		{
			var p = CreateDockPanel(dock, true);
			if (p.DockManager == null) p.Register(this);
			return p;
		}

		protected virtual DockPanel CreateDockPanel(DockingStyle dock, bool createControlContainer) => new DockPanel(createControlContainer, dock, this);

		public DockPanel AddPanel(DockingStyle dock) => AddPanel(dock, CreatePanel(dock));

		/// <summary>Docks the panel on the form: on a side, floating, or as a tabbed document when it is one and the form has a document manager.</summary>
		public DockPanel AddPanel(DockingStyle dock, DockPanel panel)
		{
			if (panel.DockManager == null) panel.Register(this);
			if (!panel.DockedAsTabbedDocument || DocumentManager.FromContainer(form) == null) panel.Dock = dock;
			DockOnForm(panel);
			return panel;
		}

		/// <summary>Takes the panel out of the manager.</summary>
		public void RemovePanel(DockPanel panel)
		{
			panel.Detach();
			Panels.Remove(panel);
			if (activePanel == panel) ActivePanel = null;
		}

		public DockPanel AddPanel(Point floatLocation) { var p = CreatePanel(DockingStyle.Float); p.FloatLocation = floatLocation; return AddPanel(DockingStyle.Float, p); }

		internal void DockOnForm(DockPanel panel)
		{
			HiddenPanels.Remove(panel);
			panel.Parent?.Controls.Remove(panel);
			if (panel.FloatForm != null) { var f = panel.FloatForm; panel.FloatForm = null; f.Controls.Remove(panel); f.Dispose(); }
			var docs = DocumentManager.FromContainer(form);
			if (panel.DockedAsTabbedDocument && docs?.View != null) { if (!RootPanels.Contains(panel)) RootPanels.Add(panel); docs.View.AddDocument(panel); return; }
			if (panel.Dock == DockingStyle.Float || form == null)
			{
				var f = new Form { Text = panel.Text, FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = panel.FloatLocation, ClientSize = panel.FloatSize };
				panel.FloatForm = f;
				panel.base_Dock(DockStyle.Fill);
				f.Controls.Add(panel);
				f.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; panel.Close(); } };
				f.Show(form?.FindForm());
			}
			else
			{
				if (!RootPanels.Contains(panel)) RootPanels.Add(panel);
				form.Controls.Add(panel);
				panel.ApplyDock();
				ArrangeZOrder();
			}
			panel.ArrangeChildren();
		}

		/// <summary>Dock panels go inside the bars and outside the filling controls.</summary>
		void ArrangeZOrder()
		{
			foreach (var p in RootPanels.Where(p => p.Parent == form)) p.BringToFront();
			foreach (Control c in form.Controls.Cast<Control>().Where(c => c.Dock == DockStyle.Fill && !(c is DockPanel)).Reverse().ToArray()) c.BringToFront();
			foreach (Control c in form.Controls.Cast<Control>().Where(c => c is BarDockControl || c is ToolStrip).ToArray()) c.SendToBack();
		}

		internal void ShowPanel(DockPanel panel)
		{
			if (panel.Parent == null && panel.FloatForm == null) DockOnForm(panel);
			HiddenPanels.Remove(panel);
		}

		internal void OnClosedPanel(DockPanel panel)
		{
			if (!HiddenPanels.Contains(panel)) HiddenPanels.Add(panel);
			if (activePanel == panel) ActivePanel = null;
			ClosedPanel?.Invoke(this, new DockPanelEventArgs(panel));
		}

		public void SaveLayoutToStream(Stream stream) { Save().Save(stream); }
		public void SaveLayoutToXml(string xmlFile) { Save().Save(xmlFile); }
		public void RestoreLayoutFromStream(Stream stream) { Restore(XDocument.Load(stream)); }
		public void RestoreLayoutFromXml(string xmlFile) { Restore(XDocument.Load(xmlFile)); }

		XDocument Save()
		{
			// The stub writes its own layout of Panel elements under DockManagerLayout, not the
			// XtraSerializer format DevExpress writes, so layout files do not carry over between
			// the two.
			var root = new XElement("DockManagerLayout");
			foreach (var p in RootPanels.Concat(Panels.Where(p => p.Document != null || p.FloatForm != null)).Distinct()) root.Add(SavePanel(p));
			return new XDocument(root);
		}

		/// <summary>One panel: its place and size, and the values of its properties marked XtraSerializableProperty.</summary>
		static XElement SavePanel(DockPanel p)
		{
			var x = new XElement("Panel",
				new XAttribute("ID", p.ID), new XAttribute("Name", p.Name ?? ""), new XAttribute("Text", p.Text ?? ""),
				new XAttribute("Dock", p.Dock), new XAttribute("Visibility", p.Visibility), new XAttribute("Tabbed", p.Tabbed),
				new XAttribute("Document", p.Document != null), new XAttribute("Width", p.Width), new XAttribute("Height", p.Height),
				new XAttribute("Active", p.ParentPanel != null && p.ParentPanel.ActiveChild == p));
			foreach (var prop in p.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(pr => pr.CanRead && pr.CanWrite && pr.IsDefined(typeof(XtraSerializablePropertyAttribute), true)))
			{
				var v = prop.GetValue(p, null);
				if (v != null) x.Add(new XElement("Property", new XAttribute("Name", prop.Name), Convert.ToString(v, CultureInfo.InvariantCulture)));
			}
			foreach (var c in p.ChildPanels) x.Add(SavePanel(c));
			return x;
		}

		void Restore(XDocument doc)
		{
			var data = doc.Root.Elements("Panel").Select(ReadInfo).ToList();
			RestoreLayoutCore(new XmlXtraSerializer(), data);
		}

		static XtraPropertyInfo ReadInfo(XElement x)
		{
			var info = new XtraPropertyInfo("Panel", null);
			foreach (var a in x.Attributes()) info.ChildProperties.Add(new XtraPropertyInfo("@" + a.Name.LocalName, a.Value));
			foreach (var p in x.Elements("Property")) info.ChildProperties.Add(new XtraPropertyInfo((string)p.Attribute("Name"), p.Value));
			var children = new XtraPropertyInfo("Panels", null);
			foreach (var c in x.Elements("Panel")) children.ChildProperties.Add(ReadInfo(c));
			info.ChildProperties.Add(children);
			return info;
		}

		/// <summary>Restores the panels of a saved layout: a known panel (by ID) takes its saved place, an unknown one is made
		/// through XtraCreatePanelsItem.</summary>
		protected virtual void RestoreLayoutCore(XtraSerializer serializer, object data)
		{
			foreach (var info in (IEnumerable<XtraPropertyInfo>)data) RestorePanel(info, null);
			foreach (var p in RootPanels) p.ArrangeChildren();
		}

		void RestorePanel(XtraPropertyInfo info, DockPanel parent)
		{
			Func<string, string> attr = n => Convert.ToString(info.ChildProperties["@" + n]?.Value);
			Func<string, bool> flag = n => string.Equals(attr(n), "True", StringComparison.OrdinalIgnoreCase);
			Guid id;
			Guid.TryParse(attr("ID"), out id);
			var dock = (DockingStyle)Enum.Parse(typeof(DockingStyle), attr("Dock"));
			var panel = Panels[id] ?? XtraCreatePanelsItem(new XtraItemEventArgs(info)) as DockPanel;
			if (panel == null) return;
			panel.ID = id;
			if (SerializationOptions.RestoreDockPanelsText && attr("Text").Length > 0) panel.Text = attr("Text");
			int w, h;
			if (int.TryParse(attr("Width"), out w) && int.TryParse(attr("Height"), out h)) panel.OriginalSize = new Size(w, h);
			foreach (var prop in panel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(pr => pr.CanWrite && pr.IsDefined(typeof(XtraSerializablePropertyAttribute), true)))
			{
				var v = info.ChildProperties[prop.Name];
				if (v != null) prop.SetValue(panel, prop.PropertyType == typeof(string) ? v.Value : TypeDescriptor.GetConverter(prop.PropertyType).ConvertFromInvariantString((string)v.Value), null);
			}
			panel.Tabbed = flag("Tabbed");
			if (parent != null)
			{
				if (panel.Parent != parent) { panel.Parent?.Controls.Remove(panel); parent.Controls.Add(panel); }
				if (flag("Active")) parent.ActiveChild = panel;
			}
			else
			{
				panel.DockedAsTabbedDocument = flag("Document");
				panel.Dock = dock;
				if (panel.Parent == null || panel.Parent is DockPanel || panel.Document == null && panel.DockedAsTabbedDocument) DockOnForm(panel);
			}
			var children = info.ChildProperties["Panels"];
			if (children != null) foreach (var c in children.ChildProperties) RestorePanel(c, panel);
			panel.Visibility = (DockVisibility)Enum.Parse(typeof(DockVisibility), attr("Visibility"));
			if (panel.Visibility == DockVisibility.Hidden && !HiddenPanels.Contains(panel)) HiddenPanels.Add(panel);
		}

		/// <summary>Makes the panel of a saved layout item that the manager does not have.</summary>
		protected virtual object XtraCreatePanelsItem(XtraItemEventArgs e)
		{
			var dock = (DockingStyle)Enum.Parse(typeof(DockingStyle), Convert.ToString(e.Item.ChildProperties["@Dock"]?.Value ?? "Left"));
			return CreatePanel(dock);
		}
	}
}

namespace DevExpress.XtraBars.Docking2010
{
	using DevExpress.XtraBars.Docking2010.Views;

	/// <summary>Shows the documents of its view in the container control (the form).</summary>
	public class DocumentManager : Component, ISupportInitialize
	{
		static readonly Dictionary<Control, DocumentManager> managers = new Dictionary<Control, DocumentManager>();
		Control container;
		BaseView view;

		public DocumentManager() { }
		public DocumentManager(IContainer container) { container?.Add(this); }
		internal static DocumentManager FromContainer(Control c) { DocumentManager m; return c != null && managers.TryGetValue(c, out m) ? m : null; }

		public BarAndDockingController BarAndDockingController { get; set; }
		public object MenuManager { get; set; }
		public ViewCollectionList ViewCollection { get; } = new ViewCollectionList();
		public Control ContainerControl
		{
			get { return container; }
			set { if (container != null) managers.Remove(container); container = value; if (value != null) managers[value] = this; view?.Attach(value); }
		}
		public BaseView View { get { return view; } set { view = value; if (container != null) view?.Attach(container); } }
		public void BeginInit() { }
		public void EndInit() { }
		public class ViewCollectionList : Collection<BaseView> { public void AddRange(BaseView[] items) { foreach (var v in items) Add(v); } }
	}
}

namespace DevExpress.XtraBars.Docking2010.Views
{
	using DevExpress.XtraBars.Docking;

	public interface IBaseDocumentProperties { bool UseFormIconAsDocumentImage { get; set; } }

	public class DocumentProperties : IBaseDocumentProperties
	{
		public bool UseFormIconAsDocumentImage { get; set; }
	}

	public class BaseDocument
	{
		internal BaseDocument(BaseView view, Control control) { View = view; Control = control; }
		public BaseView View { get; }
		public Control Control { get; }
		public string Caption { get { return Control.Text; } set { Control.Text = value; } }
		internal TabPage Page { get; set; }
		internal void Update() { if (Page != null) Page.Text = Caption; }
	}

	public class DocumentEventArgs : EventArgs
	{
		public DocumentEventArgs(BaseDocument document) { Document = document; }
		public BaseDocument Document { get; }
	}
	public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

	/// <summary>The documents as the tabs of a TabControl that fills the container.</summary>
	public class BaseView : Component, ISupportInitialize, ISupportXtraSerializer
	{
		readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill, Visible = false };
		readonly List<BaseDocument> documents = new List<BaseDocument>();
		BaseDocument active;

		public BaseView() { tabs.SelectedIndexChanged += (s, e) => Activate(tabs.SelectedTab?.Tag as BaseDocument); tabs.MouseUp += OnTabsMouseUp; }
		public BaseView(IContainer container) : this() { container?.Add(this); }
		public IBaseDocumentProperties DocumentProperties { get; } = new DocumentProperties();
		public IReadOnlyList<BaseDocument> Documents => documents;
		public BaseDocument ActiveDocument => active;
		public event DocumentEventHandler DocumentActivated;
		public void BeginInit() { }
		public void EndInit() { }

		internal void Attach(Control container)
		{
			if (tabs.Parent == container) return;
			container.Controls.Add(tabs);
			tabs.BringToFront();
		}

		public BaseDocument AddDocument(Control control)
		{
			var d = documents.FirstOrDefault(x => x.Control == control);
			if (d != null) { ActivateDocument(control); return d; }
			d = new BaseDocument(this, control);
			var page = new TabPage(control.Text) { Tag = d };
			d.Page = page;
			if (control is DockPanel p) { p.Document = d; p.Visibility = DockVisibility.Visible; }
			control.Dock = DockStyle.Fill;
			control.Visible = true;
			page.Controls.Add(control);
			documents.Add(d);
			tabs.TabPages.Add(page);
			tabs.Visible = true;
			tabs.BringToFront();
			tabs.SelectedTab = page;
			Activate(d);
			return d;
		}

		public void ActivateDocument(Control control)
		{
			var d = documents.FirstOrDefault(x => x.Control == control);
			if (d != null) tabs.SelectedTab = d.Page;
		}

		internal void RemoveDocument(BaseDocument d)
		{
			if (!documents.Remove(d)) return;
			if (d.Control is DockPanel p) { p.Document = null; p.DockManager?.RootPanels.Remove(p); }
			d.Page.Controls.Remove(d.Control);
			tabs.TabPages.Remove(d.Page);
			tabs.Visible = documents.Count > 0;
			if (active == d) active = null;
		}

		void Activate(BaseDocument d)
		{
			if (d == null || d == active) return;
			active = d;
			DocumentActivated?.Invoke(this, new DocumentEventArgs(d));
			if (d.Control is DockPanel p && p.DockManager != null) p.DockManager.ActivePanel = p;
		}

		/// <summary>A middle click on a tab closes its document.</summary>
		void OnTabsMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Middle) return;
			for (int i = 0; i < tabs.TabCount; i++)
				if (tabs.GetTabRect(i).Contains(e.Location) && tabs.TabPages[i].Tag is BaseDocument d)
				{
					if (d.Control is DockPanel p) p.Close(); else RemoveDocument(d);
					return;
				}
		}

		/// <summary>Saves the order of the documents (by their controls' names) and which one is active.</summary>
		public void SaveLayoutToStream(Stream stream)
		{
			new XDocument(new XElement("Documents", new XAttribute("Active", active?.Control.Name ?? ""), documents.Select(d => new XElement("Document", new XAttribute("Name", d.Control.Name ?? ""))))).Save(stream);
		}

		public void RestoreLayoutFromStream(Stream stream)
		{
			var x = XDocument.Load(stream).Root;
			// Each saved name takes the first document of that name not placed yet; the pages are then put back in that
			// order at once (pages moved one by one under mono showed other captions than their panels).
			var rest = tabs.TabPages.Cast<TabPage>().ToList();
			var order = new List<TabPage>();
			foreach (var name in x.Elements("Document").Select(e => (string)e.Attribute("Name")))
			{
				var page = rest.FirstOrDefault(pg => ((BaseDocument)pg.Tag).Control.Name == name);
				if (page == null) continue;
				rest.Remove(page);
				order.Add(page);
			}
			tabs.TabPages.Clear();
			tabs.TabPages.AddRange(order.Concat(rest).ToArray());
			var a = documents.FirstOrDefault(doc => doc.Control.Name == (string)x.Attribute("Active"));
			if (a != null) tabs.SelectedTab = a.Page;
		}

		public void SaveLayoutToXml(string xmlFile) { using (var s = File.Create(xmlFile)) SaveLayoutToStream(s); }
		public void RestoreLayoutFromXml(string xmlFile) { using (var s = File.OpenRead(xmlFile)) RestoreLayoutFromStream(s); }
	}
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
	public class DocumentGroup
	{
		public object Element { get; set; }
	}

	public class TabbedView : DevExpress.XtraBars.Docking2010.Views.BaseView
	{
		public TabbedView() { }
		public TabbedView(IContainer container) : base(container) { }
		/// <summary>
		/// The stub has a single group whose Element is only stored, and all documents share one
		/// TabControl. A DevExpress TabbedView can split documents into several groups.
		/// </summary>
		public DocumentGroup RootContainer { get; } = new DocumentGroup();
	}
}
