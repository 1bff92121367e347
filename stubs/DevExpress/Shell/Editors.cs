// Stand-in for DevExpress (DevExpress.XtraEditors): editors built on the Windows Forms controls, with EditValue and Properties.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>An editor: holds EditValue, shows it in an inner Windows Forms control and raises EditValueChanging/EditValueChanged.
	/// The events belong to Properties, as a grid's in-cell editor shares them.</summary>
	[DefaultBindingProperty("EditValue"), DefaultEvent("EditValueChanged")]
	public class BaseEdit : Control, ISupportInitialize
	{
		RepositoryItem properties;
		object editValue;
		protected bool updating;

		public BaseEdit()
		{
			properties = CreateRepositoryItem();
			properties.OwnerEdit = this;
			Size = new Size(100, 20);
		}

		protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItem();
		public RepositoryItem Properties => properties;
		public virtual string EditorTypeName => GetType().Name;
		/// <summary>
		/// StyleController and BorderStyle are only stored here and nothing reads them, unlike
		/// DevExpress, where a style controller supplies the editor's appearance and border and
		/// BorderStyle changes the editor's frame.
		/// </summary>
		public object StyleController { get; set; }
		public object MenuManager { get; set; }
		public BorderStyles BorderStyle { get; set; }
		public virtual void BeginInit() { }
		public virtual void EndInit() { UpdateDisplay(); }
		public bool ReadOnly { get { return properties.ReadOnly; } set { properties.ReadOnly = value; UpdateDisplay(); } }

		internal void SetProperties(RepositoryItem item)
		{
			properties = item;
			if (item.OwnerEdit == null) item.OwnerEdit = this;
			OnPropertiesChanged();
		}

		protected virtual void OnPropertiesChanged() { UpdateDisplay(); }
		protected override void OnCreateControl() { base.OnCreateControl(); UpdateDisplay(); }

		public event EventHandler EditValueChanged { add { properties.EditValueChanged += value; } remove { properties.EditValueChanged -= value; } }
		public event ChangingEventHandler EditValueChanging { add { properties.EditValueChanging += value; } remove { properties.EditValueChanging -= value; } }

		[Bindable(true)]
		public virtual object EditValue
		{
			get { return editValue; }
			set
			{
				if (value is DBNull) value = null;
				if (Equals(editValue, value)) return;
				if (!properties.RaiseEditValueChanging(this, editValue, value)) { UpdateDisplay(); return; }
				editValue = value;
				UpdateDisplay();
				OnEditValueChanged();
			}
		}

		protected virtual void OnEditValueChanged() { properties.RaiseEditValueChanged(this); }

		/// <summary>The text the value shows while the editor has no focus.</summary>
		public virtual string DisplayText => properties.GetDisplayText(editValue);

		/// <summary>Puts the value in the inner control.</summary>
		protected virtual void UpdateDisplay() { }

		/// <summary>Sets the value from the inner control without writing it back into it.</summary>
		protected void SetValueFromInner(object value)
		{
			if (updating) return;
			updating = true;
			try { EditValue = value; }
			finally { updating = false; }
		}

		protected void Host(Control inner)
		{
			inner.Dock = DockStyle.Fill;
			Controls.Add(inner);
			inner.KeyDown += (s, e) => OnKeyDown(e);
			inner.KeyPress += (s, e) => OnKeyPress(e);
			inner.KeyUp += (s, e) => OnKeyUp(e);
			inner.Click += (s, e) => OnClick(e);
			inner.DoubleClick += (s, e) => OnDoubleClick(e);
			inner.MouseDown += (s, e) => OnMouseDown(e);
			inner.MouseUp += (s, e) => OnMouseUp(e);
		}

		public virtual void SelectAll() { }
		public void Reset() { EditValue = null; }
	}

	public class TextEdit : BaseEdit
	{
		protected readonly TextBox textBox = new TextBox { BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };

		public TextEdit()
		{
			Host(textBox);
			textBox.TextChanged += (s, e) => { if (!updating) SetValueFromInner(Properties.ParseTyped(textBox.Text, EditValue)); OnTextChanged(e); };
			textBox.Enter += (s, e) => UpdateDisplay();
			textBox.Leave += (s, e) => UpdateDisplay();
			Height = textBox.PreferredHeight;
		}

		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();
		public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;
		public override string Text { get { return textBox.Text; } set { textBox.Text = value; } }
		public override void SelectAll() { textBox.SelectAll(); }
		public void DisableTextEditor() { textBox.ReadOnly = true; }

		protected override void UpdateDisplay()
		{
			var p = Properties;
			textBox.ReadOnly = p.ReadOnly || (p is RepositoryItemButtonEdit b && b.TextEditStyle != TextEditStyles.Standard);
			if (p.PasswordChar != '\0') textBox.PasswordChar = p.PasswordChar;
			p.Appearance.ApplyTo(textBox);
			string t = textBox.Focused && !textBox.ReadOnly ? (EditValue == null ? "" : p.EditFormat.GetDisplayText(EditValue)) : DisplayText;
			if (textBox.Text == t) return;
			bool u = updating;
			updating = true;
			try { textBox.Text = t; }
			finally { updating = u; }
		}
	}

	/// <summary>A text editor with the buttons of Properties.Buttons on its right; a click raises ButtonClick.</summary>
	public class ButtonEdit : TextEdit
	{
		readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };

		public ButtonEdit()
		{
			Controls.Add(buttonPanel);
			BuildButtons();
		}

		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemButtonEdit();
		public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;
		public event ButtonPressedEventHandler ButtonClick { add { Properties.ButtonClick += value; } remove { Properties.ButtonClick -= value; } }

		protected override void OnPropertiesChanged() { BuildButtons(); base.OnPropertiesChanged(); }
		public override void EndInit() { BuildButtons(); base.EndInit(); }

		void BuildButtons()
		{
			buttonPanel.Controls.Clear();
			foreach (var b in Properties.Buttons)
			{
				if (!b.Visible) continue;
				var eb = b;
				var btn = new Button { Text = b.DisplayText, Image = b.Image, Enabled = b.Enabled, Width = 22, Height = textBox.PreferredHeight, Margin = Padding.Empty, FlatStyle = FlatStyle.System, TabStop = false };
				btn.Click += (s, e) => OnButtonClick(eb);
				buttonPanel.Controls.Add(btn);
			}
		}

		protected virtual void OnButtonClick(EditorButton button) { Properties.RaiseButtonClick(this, button); }
		public void PerformClick(EditorButton button) { OnButtonClick(button); }
		protected override void OnLayout(LayoutEventArgs e)
		{
			foreach (Control b in buttonPanel.Controls) b.Size = new Size(22, Math.Max(1, ClientSize.Height));
			base.OnLayout(e);
		}
	}

	/// <summary>A button editor whose drop-down button opens a popup form under the editor.</summary>
	public class PopupBaseEdit : ButtonEdit
	{
		PopupBaseForm popup;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPopupBase();
		public new RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)base.Properties;
		public event CloseUpEventHandler CloseUp { add { Properties.CloseUp += value; } remove { Properties.CloseUp -= value; } }
		public event EventHandler Popup { add { Properties.Popup += value; } remove { Properties.Popup -= value; } }
		public bool IsPopupOpen => popup != null && popup.Visible;

		protected override void OnButtonClick(EditorButton button)
		{
			if (button.Kind == ButtonPredefines.Combo || button.Kind == ButtonPredefines.DropDown) { if (IsPopupOpen) ClosePopup(); else ShowPopup(); }
			base.OnButtonClick(button);
		}

		protected virtual PopupBaseForm CreatePopupForm() => null;

		public virtual void ShowPopup()
		{
			if (Properties.ReadOnly) return;
			popup = CreatePopupForm();
			if (popup == null) return;
			Properties.RaisePopup(this);
			popup.ShowAt(this);
		}

		public void ClosePopup() { popup?.ClosePopup(true); }

		internal void OnPopupClosed(PopupBaseForm form, bool accept)
		{
			if (popup != form) return;
			popup = null;
			var e = Properties.RaiseCloseUp(this, form.ResultValue, accept);
			if (e.AcceptValue && accept) EditValue = e.Value;
		}
	}

	public class DateEdit : PopupBaseEdit
	{
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemDateEdit();
		public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;
		public event DevExpress.XtraEditors.Calendar.CustomDrawDayNumberCellEventHandler DrawItem { add { Properties.DrawItem += value; } remove { Properties.DrawItem -= value; } }
		public DateTime DateTime
		{
			get { return EditValue is DateTime d ? d : DateTime.MinValue; }
			set { EditValue = value; }
		}
		protected override PopupBaseForm CreatePopupForm() => new PopupDateEditForm(this);
	}

	/// <summary>
	/// TimeEdit here is a plain button editor, so a click on its buttons only raises ButtonClick
	/// and changes no value, unlike DevExpress, where the spin buttons step the time.
	/// </summary>
	public class TimeEdit : ButtonEdit
	{
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTimeEdit();
		public new RepositoryItemTimeEdit Properties => (RepositoryItemTimeEdit)base.Properties;
		public DateTime Time { get { return EditValue is DateTime d ? d : DateTime.MinValue; } set { EditValue = value; } }
	}

	public class SpinEdit : ButtonEdit
	{
		public SpinEdit()
		{
			// The stub replaces the buttons with separate Plus and Minus buttons, unlike
			// DevExpress, where SpinEdit shows up and down spin arrows; here a click on either
			// button steps Value by Increment in OnButtonClick.
			Properties.Buttons.Clear();
			Properties.Buttons.Add(new EditorButton(ButtonPredefines.Plus));
			Properties.Buttons.Add(new EditorButton(ButtonPredefines.Minus));
			Properties.Buttons.Defaults = false;
			base.EditValue = 0m;
		}
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemSpinEdit();
		public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;
		public decimal Value { get { try { return Convert.ToDecimal(EditValue ?? 0m); } catch (FormatException) { return 0m; } } set { EditValue = value; } }

		public override object EditValue
		{
			get { return base.EditValue; }
			set
			{
				if (value is string s) { decimal d; if (!decimal.TryParse(s, out d)) return; value = d; }
				if (value != null && !(value is decimal)) value = Convert.ToDecimal(value);
				if (value is decimal v)
				{
					if (!Properties.IsFloatValue) v = Math.Round(v);
					if (Properties.MaxValue > Properties.MinValue) v = Math.Max(Properties.MinValue, Math.Min(Properties.MaxValue, v));
					value = v;
				}
				base.EditValue = value;
			}
		}

		protected override void OnButtonClick(EditorButton button)
		{
			if (button.Kind == ButtonPredefines.Plus) Value += Properties.Increment;
			else if (button.Kind == ButtonPredefines.Minus) Value -= Properties.Increment;
			base.OnButtonClick(button);
		}
	}

	/// <summary>
	/// CalcEdit here is a plain text editor with no buttons and no drop-down calculator, unlike
	/// DevExpress, where CalcEdit is a popup editor that opens a calculator.
	/// </summary>
	public class CalcEdit : TextEdit
	{
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCalcEdit();
		public decimal Value { get { return EditValue == null ? 0m : Convert.ToDecimal(EditValue); } set { EditValue = value; } }
	}

	/// <summary>A drop-down editor over a Windows Forms ComboBox filled from Properties.Items.</summary>
	public class ComboBoxEdit : BaseEdit
	{
		protected readonly ComboBox combo = new ComboBox { FlatStyle = FlatStyle.Standard };

		public ComboBoxEdit()
		{
			Host(combo);
			combo.SelectedIndexChanged += (s, e) =>
			{
				if (updating) return;
				SetValueFromInner(ItemValue(combo.SelectedItem));
				Properties.RaiseSelected(this);
				OnSelectedIndexChanged(e);
			};
			combo.TextChanged += (s, e) => { if (!updating && combo.DropDownStyle == ComboBoxStyle.DropDown && combo.SelectedIndex < 0) SetValueFromInner(combo.Text); OnTextChanged(e); };
			Properties.Items.CollectionChanged += (s, e) => FillItems();
			Height = combo.PreferredHeight;
		}

		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemComboBox();
		public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;
		public event EventHandler SelectedIndexChanged, SelectedValueChanged;
		protected virtual void OnSelectedIndexChanged(EventArgs e) { SelectedIndexChanged?.Invoke(this, e); SelectedValueChanged?.Invoke(this, e); }
		public override string Text { get { return combo.Text; } set { combo.Text = value; } }
		protected virtual IList SourceItems => Properties.Items;
		protected virtual object ItemValue(object item) => item;

		public int SelectedIndex
		{
			get { return IndexOfValue(EditValue); }
			set { int old = SelectedIndex; EditValue = value >= 0 && value < SourceItems.Count ? ItemValue(SourceItems[value]) : null; if (SelectedIndex != old) OnSelectedIndexChanged(EventArgs.Empty); }
		}

		public object SelectedItem
		{
			get { int i = SelectedIndex; return i >= 0 ? SourceItems[i] : (this is ImageComboBoxEdit ? null : EditValue); }
			set { EditValue = ItemValue(value); }
		}

		protected int IndexOfValue(object value)
		{
			var items = SourceItems;
			for (int i = 0; i < items.Count; i++) if (Equals(ItemValue(items[i]), value)) return i;
			return -1;
		}

		protected override void OnPropertiesChanged() { Properties.Items.CollectionChanged += (s, e) => FillItems(); base.OnPropertiesChanged(); }
		public override void EndInit() { FillItems(); base.EndInit(); }

		protected void FillItems()
		{
			bool u = updating;
			updating = true;
			try
			{
				combo.BeginUpdate();
				combo.Items.Clear();
				foreach (var i in SourceItems) combo.Items.Add(i);
				combo.EndUpdate();
			}
			finally { updating = u; }
			UpdateDisplay();
		}

		protected override void UpdateDisplay()
		{
			if (combo.Items.Count != SourceItems.Count) { FillItems(); return; }
			var p = Properties;
			combo.DropDownStyle = p.TextEditStyle == TextEditStyles.Standard && !(this is ImageComboBoxEdit) ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
			// The stub disables the whole combo box when ReadOnly is set, so it greys out and
			// takes no focus, unlike DevExpress, where a read-only editor stays enabled and
			// focusable but refuses edits.
			combo.Enabled = !p.ReadOnly;
			combo.MaxDropDownItems = Math.Max(1, p.DropDownRows);
			bool u = updating;
			updating = true;
			try
			{
				int i = IndexOfValue(EditValue);
				combo.SelectedIndex = i;
				if (i < 0 && combo.DropDownStyle == ComboBoxStyle.DropDown) combo.Text = DisplayText;
			}
			finally { updating = u; }
		}
	}

	public class ImageComboBoxEdit : ComboBoxEdit
	{
		public ImageComboBoxEdit()
		{
			combo.DrawMode = DrawMode.OwnerDrawFixed;
			combo.DrawItem += (s, e) =>
			{
				e.DrawBackground();
				if (e.Index < 0) return;
				var item = combo.Items[e.Index] as ImageComboBoxItem;
				var img = item != null ? Properties.GetImage(item.Value) : null;
				int x = e.Bounds.X + 2;
				if (img != null) { e.Graphics.DrawImage(img, x, e.Bounds.Y, Math.Min(16, e.Bounds.Height), Math.Min(16, e.Bounds.Height)); x += 18; }
				TextRenderer.DrawText(e.Graphics, Convert.ToString(combo.Items[e.Index]), e.Font, new Point(x, e.Bounds.Y), e.ForeColor);
			};
			Properties.Items.CollectionChanged += (s, e) => FillItems();
		}
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemImageComboBox();
		public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;
		protected override IList SourceItems => Properties.Items;
		protected override object ItemValue(object item) => item is ImageComboBoxItem i ? i.Value : item;
		public new ImageComboBoxItem SelectedItem
		{
			get { int i = SelectedIndex; return i >= 0 ? Properties.Items[i] as ImageComboBoxItem : null; }
			set { EditValue = value?.Value; }
		}
		protected override void OnPropertiesChanged() { Properties.Items.CollectionChanged += (s, e) => FillItems(); base.OnPropertiesChanged(); }
	}

	/// <summary>A drop-down that lists the rows of Properties.DataSource by DisplayMember; EditValue is the ValueMember of the picked row.</summary>
	public class GridLookUpEdit : PopupBaseEdit
	{
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemGridLookUpEdit();
		public new RepositoryItemGridLookUpEdit Properties => (RepositoryItemGridLookUpEdit)base.Properties;
		protected override PopupBaseForm CreatePopupForm() => new PopupListForm(this, Properties.GetRows(), r => Convert.ToString(RepositoryItemLookUpEditBase.GetMember(r, Properties.DisplayMember)), r => RepositoryItemLookUpEditBase.GetMember(r, Properties.ValueMember));
	}

	/// <summary>A drop-down with a checked list; EditValue is the checked values joined by the separator.</summary>
	public class CheckedComboBoxEdit : PopupBaseEdit
	{
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckedComboBoxEdit();
		public new RepositoryItemCheckedComboBoxEdit Properties => (RepositoryItemCheckedComboBoxEdit)base.Properties;
		protected override PopupBaseForm CreatePopupForm() => new PopupCheckedListForm(this);
	}

	public class PopupContainerEdit : PopupBaseEdit
	{
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPopupContainerEdit();
		public new RepositoryItemPopupContainerEdit Properties => (RepositoryItemPopupContainerEdit)base.Properties;
		protected override PopupBaseForm CreatePopupForm() => Properties.PopupControl == null ? null : new PopupContainerForm(this, Properties.PopupControl);
	}

	/// <summary>The panel a PopupContainerEdit shows as its drop-down.</summary>
	public class PopupContainerControl : Panel, ISupportInitialize
	{
		public PopupContainerControl() { Visible = false; }
		public void BeginInit() { }
		public void EndInit() { }
		public PopupContainerEdit OwnerEdit { get; internal set; }
		public void ClosePopup() { OwnerEdit?.ClosePopup(); }
	}

	public class CheckEdit : BaseEdit
	{
		readonly CheckBox check = new CheckBox();

		public CheckEdit()
		{
			Host(check);
			check.CheckStateChanged += (s, e) =>
			{
				if (updating) return;
				SetValueFromInner(check.CheckState == CheckState.Indeterminate ? null : check.Checked ? Properties.ValueChecked : Properties.ValueUnchecked);
				OnCheckedChanged(e);
			};
			base.EditValue = Properties.ValueUnchecked;
		}

		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckEdit();
		public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;
		public event EventHandler CheckedChanged;
		protected virtual void OnCheckedChanged(EventArgs e) { CheckedChanged?.Invoke(this, e); }

		[Bindable(true)]
		public bool Checked
		{
			get { return Equals(EditValue, Properties.ValueChecked); }
			set { if (value == Checked) return; EditValue = value ? Properties.ValueChecked : Properties.ValueUnchecked; OnCheckedChanged(EventArgs.Empty); }
		}

		public CheckState CheckState
		{
			get { return EditValue == null ? CheckState.Indeterminate : Checked ? CheckState.Checked : CheckState.Unchecked; }
			set { Checked = value == CheckState.Checked; }
		}

		public override string Text { get { return Properties?.Caption ?? ""; } set { Properties.Caption = value; UpdateDisplay(); } }

		protected override void UpdateDisplay()
		{
			bool u = updating;
			updating = true;
			try
			{
				check.Text = Properties.Caption;
				check.AutoCheck = !Properties.ReadOnly;
				check.ThreeState = Properties.AllowGrayed;
				check.CheckState = CheckState;
				Properties.Appearance.ApplyTo(check);
			}
			finally { updating = u; }
		}
	}

	public enum PictureSizeMode { Clip, Stretch, Zoom, StretchHorizontal, StretchVertical, Squeeze }

	public class PictureEdit : BaseEdit
	{
		readonly PictureBox picture = new PictureBox();
		public PictureEdit() { Host(picture); }
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPictureEdit();
		public new RepositoryItemPictureEdit Properties => (RepositoryItemPictureEdit)base.Properties;
		public Image Image { get { return EditValue as Image; } set { EditValue = value; } }

		protected override void UpdateDisplay()
		{
			picture.Image = EditValue as Image ?? (EditValue is byte[] b ? Image.FromStream(new System.IO.MemoryStream(b)) : null);
			// Only Clip and Stretch get their own Windows Forms mode; StretchHorizontal,
			// StretchVertical and Squeeze all fall to Zoom here, unlike DevExpress, where each
			// stretches along one axis or, for Squeeze, shows the image at full size when it fits.
			picture.SizeMode = Properties.SizeMode == PictureSizeMode.Clip ? PictureBoxSizeMode.Normal : Properties.SizeMode == PictureSizeMode.Stretch ? PictureBoxSizeMode.StretchImage : PictureBoxSizeMode.Zoom;
			Properties.Appearance.ApplyTo(picture);
		}
	}

	public class MarqueeProgressBarControl : BaseEdit
	{
		readonly ProgressBar bar = new ProgressBar { Style = ProgressBarStyle.Marquee };
		public MarqueeProgressBarControl() { Host(bar); }
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemMarqueeProgressBar();
		public new RepositoryItemMarqueeProgressBar Properties => (RepositoryItemMarqueeProgressBar)base.Properties;
		protected override void UpdateDisplay() { bar.MarqueeAnimationSpeed = Properties.Stopped ? 0 : 100; }
	}

	public class ProgressBarControl : BaseEdit
	{
		readonly ProgressBar bar = new ProgressBar();
		public ProgressBarControl() { Host(bar); }
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemProgressBar();
		protected override void UpdateDisplay() { var p = (RepositoryItemProgressBar)Properties; bar.Minimum = p.Minimum; bar.Maximum = p.Maximum; bar.Value = Math.Max(p.Minimum, Math.Min(p.Maximum, Convert.ToInt32(EditValue ?? p.Minimum))); }
	}

	public class TrackBarControl : BaseEdit
	{
		readonly TrackBar bar = new TrackBar { TickStyle = TickStyle.None };

		public TrackBarControl()
		{
			Host(bar);
			bar.ValueChanged += (s, e) => { if (updating) return; SetValueFromInner(bar.Value); Properties.RaiseValueChanged(this); };
			base.EditValue = 0;
		}

		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemZoomTrackBar();
		public new RepositoryItemZoomTrackBar Properties => (RepositoryItemZoomTrackBar)base.Properties;
		public int Value { get { return EditValue == null ? 0 : Convert.ToInt32(EditValue); } set { EditValue = value; } }
		public event EventHandler ValueChanged { add { Properties.ValueChanged += value; } remove { Properties.ValueChanged -= value; } }

		protected override void UpdateDisplay()
		{
			bool u = updating;
			updating = true;
			try
			{
				bar.Minimum = Properties.Minimum;
				bar.Maximum = Math.Max(Properties.Minimum, Properties.Maximum);
				bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, Value));
			}
			finally { updating = u; }
		}
	}

	public class ZoomTrackBarControl : TrackBarControl { }

	public class LabelControl : Label
	{
		public LabelControl() { AutoSize = true; }
		public object StyleController { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public new BorderStyles BorderStyle { get; set; }
		/// <summary>
		/// Horizontal and Vertical both just turn AutoSize on, unlike DevExpress, where Vertical
		/// keeps the width fixed, wraps the text and grows the label in height.
		/// </summary>
		public LabelAutoSizeMode AutoSizeMode { get { return AutoSize ? LabelAutoSizeMode.Default : LabelAutoSizeMode.None; } set { AutoSize = value != LabelAutoSizeMode.None; } }
		protected override void OnPaint(PaintEventArgs e) { Appearance.ApplyTo(this); base.OnPaint(e); }
	}

	public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

	public class SimpleButtonImageOptions
	{
		public Image Image { get; set; }
		public object ImageList { get; set; }
		public int ImageIndex { get; set; } = -1;
		public ImageLocation Location { get; set; }
	}

	public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }

	public class BaseButton : Button
	{
		public object StyleController { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
	}

	public class SimpleButton : BaseButton
	{
		public SimpleButtonImageOptions ImageOptions { get; } = new SimpleButtonImageOptions();
		protected override void OnCreateControl()
		{
			if (ImageOptions.Image != null) Image = ImageOptions.Image;
			else if (ImageOptions.ImageList is ImageCollection c && ImageOptions.ImageIndex >= 0 && ImageOptions.ImageIndex < c.Images.Count) Image = c.Images[ImageOptions.ImageIndex];
			else if (ImageOptions.ImageList is ImageList l && ImageOptions.ImageIndex >= 0) { ImageList = l; ImageIndex = ImageOptions.ImageIndex; }
			// ImageOptions.Location is ignored, so any image is always put at the left before the
			// text, unlike DevExpress, where Location places the image.
			if (Image != null) { ImageAlign = ContentAlignment.MiddleLeft; TextImageRelation = TextImageRelation.ImageBeforeText; }
			Appearance.ApplyTo(this);
			base.OnCreateControl();
		}
	}

	public class ListBoxControl : ListBox, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public object StyleController { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
	}

	/// <summary>A CheckedListBox whose items are CheckedListBoxItem objects; ItemCheck comes after the item's state has changed.</summary>
	public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		bool syncing;

		public CheckedListBoxControl()
		{
			Items = new CheckedListBoxItemCollection(this);
			base.ItemCheck += (s, e) =>
			{
				if (syncing || e.Index < 0 || e.Index >= Items.Count) return;
				Items[e.Index].SetState(e.NewValue);
				int index = e.Index;
				var state = e.NewValue;
				// The stub posts ItemCheck with BeginInvoke, so handlers run only after the
				// current message finishes, unlike DevExpress, which raises ItemCheck right after
				// the item's state changes.
				BeginInvoke((Action)(() => ItemCheck?.Invoke(this, new DevExpress.XtraEditors.Controls.ItemCheckEventArgs(index, state))));
			};
		}

		public object StyleController { get; set; }
		public new CheckedListBoxItemCollection Items { get; }
		public new event DevExpress.XtraEditors.Controls.ItemCheckEventHandler ItemCheck;

		internal void SyncItems()
		{
			syncing = true;
			try
			{
				BeginUpdate();
				base.Items.Clear();
				foreach (var i in Items) base.Items.Add(i, i.CheckState);
				EndUpdate();
			}
			finally { syncing = false; }
		}

		internal void SyncState(CheckedListBoxItem item)
		{
			int i = Items.IndexOf(item);
			if (i < 0 || i >= base.Items.Count || GetItemCheckState(i) == item.CheckState) return;
			syncing = true;
			try { SetItemCheckState(i, item.CheckState); }
			finally { syncing = false; }
		}
	}

	public class XtraForm : Form
	{
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		/// <summary>
		/// LookAndFeel is created but never applied, unlike DevExpress, where a form's
		/// look-and-feel settings choose its skin.
		/// </summary>
		public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
		public bool AllowMdiBar { get; set; }
		protected ImageLayout BackgroundImageLayoutStore { get { return BackgroundImageLayout; } set { BackgroundImageLayout = value; } }
		protected Image BackgroundImageStore { get { return BackgroundImage; } set { BackgroundImage = value; } }
		protected override void OnLoad(EventArgs e) { Appearance.ApplyTo(this); base.OnLoad(e); }
	}

	public class XtraUserControl : UserControl
	{
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
		protected override void OnLoad(EventArgs e) { Appearance.ApplyTo(this); base.OnLoad(e); }
	}


	public class GroupControl : PanelControl
	{
		public GroupControl() { Padding = new Padding(2, 20, 2, 2); }
		protected override void OnPaint(PaintEventArgs e) { base.OnPaint(e); TextRenderer.DrawText(e.Graphics, Text, Font, new Point(4, 3), ForeColor); }
	}

	public class XtraScrollableControl : Panel
	{
		public XtraScrollableControl() { AutoScroll = true; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public bool AllowTouchScroll { get; set; }
		public new event XtraScrollEventHandler Scroll;
		protected override void OnScroll(ScrollEventArgs se) { base.OnScroll(se); Scroll?.Invoke(this, new XtraScrollEventArgs(se.Type, se.NewValue)); }
		protected override void OnCreateControl() { Appearance.ApplyTo(this); base.OnCreateControl(); }
	}

	public class PanelControl : XtraScrollableControl, ISupportInitialize
	{
		public PanelControl() { AutoScroll = false; }
		/// <summary>
		/// Every value other than NoBorder becomes a single line and reads back as Default, unlike
		/// DevExpress, which keeps and draws the chosen border style.
		/// </summary>
		public new BorderStyles BorderStyle { get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; } set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; } }
		public void BeginInit() { }
		public void EndInit() { Appearance.ApplyTo(this); }
	}

	public class XtraScrollEventArgs : ScrollEventArgs
	{
		public XtraScrollEventArgs(ScrollEventType type, int newValue) : base(type, newValue) { }
	}
	public delegate void XtraScrollEventHandler(object sender, XtraScrollEventArgs e);

	public class SplitGroupPanel : Panel { }

	/// <summary>Two panels with a splitter, over a Windows Forms SplitContainer.</summary>
	public class SplitContainerControl : Control, ISupportInitialize
	{
		readonly SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };

		public SplitContainerControl()
		{
			Panel1 = new SplitGroupPanel { Dock = DockStyle.Fill };
			Panel2 = new SplitGroupPanel { Dock = DockStyle.Fill };
			split.Panel1.Controls.Add(Panel1);
			split.Panel2.Controls.Add(Panel2);
			Controls.Add(split);
		}

		public SplitGroupPanel Panel1 { get; }
		public SplitGroupPanel Panel2 { get; }
		public bool Horizontal { get { return split.Orientation == Orientation.Vertical; } set { split.Orientation = value ? Orientation.Vertical : Orientation.Horizontal; } }
		int position; bool placed;
		public int SplitterPosition { get { return placed || position <= 0 ? split.SplitterDistance : position; } set { position = value; placed = false; Place(); } }
		void Place() { if (!placed && position > 0 && (Horizontal ? split.Width : split.Height) > position + split.SplitterWidth) try { split.SplitterDistance = position; placed = true; } catch (InvalidOperationException) { } }
		protected override void OnLayout(LayoutEventArgs e) { base.OnLayout(e); Place(); }
		public void BeginInit() { }
		public void EndInit() { }
	}

	public static class XtraMessageBox
	{
		/// <summary>
		/// Each overload hands its arguments straight to the Windows Forms MessageBox, so the
		/// standard system dialog appears, unlike DevExpress, where XtraMessageBox shows its own
		/// skinned dialog.
		/// </summary>
		public static DialogResult Show(string text) => MessageBox.Show(text);
		public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton def) => MessageBox.Show(text, caption, buttons, icon, def);
		public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
		public static DialogResult Show(IWin32Window owner, string text, string caption) => MessageBox.Show(owner, text, caption);
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(owner, text, caption, buttons);
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton def) => MessageBox.Show(owner, text, caption, buttons, icon, def);
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public class CheckedListBoxItemCollection : System.Collections.ObjectModel.Collection<CheckedListBoxItem>
	{
		readonly CheckedListBoxControl owner;
		public CheckedListBoxItemCollection() { }
		internal CheckedListBoxItemCollection(CheckedListBoxControl owner) { this.owner = owner; }
		public void Add(object value) { base.Add(value as CheckedListBoxItem ?? new CheckedListBoxItem(value)); }
		public void Add(object value, bool isChecked) { base.Add(new CheckedListBoxItem(value, isChecked)); }
		public void AddRange(CheckedListBoxItem[] items) { foreach (var i in items) base.Add(i); }
		public void AddRange(object[] items) { foreach (var i in items) Add(i); }
		public void BeginUpdate() { }
		public void EndUpdate() { owner?.SyncItems(); }
		protected override void InsertItem(int index, CheckedListBoxItem item) { item.owner = owner; base.InsertItem(index, item); owner?.SyncItems(); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); owner?.SyncItems(); }
		protected override void ClearItems() { base.ClearItems(); owner?.SyncItems(); }
		protected override void SetItem(int index, CheckedListBoxItem item) { item.owner = owner; base.SetItem(index, item); owner?.SyncItems(); }
	}
}
