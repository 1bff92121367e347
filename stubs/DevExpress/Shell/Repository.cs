// Stand-in for DevExpress (DevExpress.XtraEditors.Repository): the settings of an editor, shared by a stand-alone editor and a grid cell.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
	public enum CalendarView { Default, Classic, Vista, TouchUI }

	/// <summary>Settings of an editor: formats, appearance and events. A grid creates its cell editors with CreateEditor and
	/// shows cell text with GetDisplayText.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		public string Name { get; set; }
		public object Tag { get; set; }
		public FormatInfo DisplayFormat { get; } = new FormatInfo();
		public FormatInfo EditFormat { get; } = new FormatInfo();
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public bool ReadOnly { get; set; }
		public bool AutoHeight { get; set; } = true;
		public bool AllowFocused { get; set; } = true;
		public BorderStyles BorderStyle { get; set; }
		public string NullText { get; set; } = "";
		public int EditValueChangedDelay { get; set; }
		public string AccessibleName { get; set; }
		public string AccessibleDescription { get; set; }
		public virtual string EditorTypeName => GetType().Name.StartsWith("RepositoryItem") ? GetType().Name.Substring(14) : GetType().Name;
		public BaseEdit OwnerEdit { get; internal set; }
		public event EventHandler EditValueChanged;
		public event ChangingEventHandler EditValueChanging;

		public virtual void BeginInit() { }
		public virtual void EndInit() { }
		/// <summary>
		/// BeginUpdate and EndUpdate do nothing in this stub, unlike DevExpress, where they batch
		/// property changes so the owners refresh once.
		/// </summary>
		public void BeginUpdate() { }
		public void EndUpdate() { }
		internal void RaiseEditValueChanged(object sender) { EditValueChanged?.Invoke(sender, EventArgs.Empty); }
		internal bool RaiseEditValueChanging(object sender, object oldValue, object newValue)
		{
			if (EditValueChanging == null) return true;
			var e = new ChangingEventArgs(oldValue, newValue);
			EditValueChanging(sender, e);
			return !e.Cancel;
		}

		/// <summary>
		/// Returns the value unchanged and raises no event, unlike DevExpress, where a
		/// FormatEditValue event can change the display value; so Handled is only true when a
		/// subclass override sets it.
		/// </summary>
		protected virtual ConvertEditValueEventArgs DoFormatEditValue(object val)
		{
			return new ConvertEditValueEventArgs(val);
		}

		/// <summary>
		/// Returns the value unchanged and raises no event, unlike DevExpress, where a
		/// ParseEditValue event can turn typed text into the value.
		/// </summary>
		protected virtual ConvertEditValueEventArgs DoParseEditValue(object val)
		{
			return new ConvertEditValueEventArgs(val);
		}

		internal object ParseText(object val) => DoParseEditValue(val).Value;

		/// <summary>The text that shows the value (in a cell or an editor that does not have the focus).</summary>
		public virtual string GetDisplayText(object editValue) => GetDisplayText(DisplayFormat, editValue);

		public virtual string GetDisplayText(FormatInfo format, object editValue)
		{
			var e = DoFormatEditValue(editValue);
			if (e.Handled) return Convert.ToString(e.Value);
			if (e.Value == null || e.Value is DBNull) return NullText;
			return (format ?? DisplayFormat).GetDisplayText(e.Value);
		}

		/// <summary>A new editor of this kind that works with these settings.</summary>
		public BaseEdit CreateEditor()
		{
			var ed = CreateEditorCore();
			ed.SetProperties(this);
			return ed;
		}

		protected virtual BaseEdit CreateEditorCore() => new TextEdit();

		/// <summary>
		/// Copies only the display and edit formats, the appearance, ReadOnly and NullText, unlike
		/// DevExpress, where Assign copies every setting of the item; AutoHeight, BorderStyle,
		/// masks, buttons and items keep their own values here.
		/// </summary>
		public virtual void Assign(RepositoryItem item)
		{
			DisplayFormat.Assign(item.DisplayFormat);
			EditFormat.Assign(item.EditFormat);
			Appearance.Assign(item.Appearance);
			ReadOnly = item.ReadOnly;
			NullText = item.NullText;
		}
	}

	public class RepositoryItemCollection : Collection<RepositoryItem>
	{
		public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); }
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
		public MaskProperties Mask { get; } = new MaskProperties();
		public char PasswordChar { get; set; }
		protected override BaseEdit CreateEditorCore() => new TextEdit();

		public override string GetDisplayText(object editValue)
		{
			if (Mask.UseMaskAsDisplayFormat && !string.IsNullOrEmpty(Mask.EditMask) && editValue is IFormattable f && (Mask.MaskType == MaskType.Numeric || Mask.MaskType == MaskType.DateTime))
			{
				var e = DoFormatEditValue(editValue);
				if (e.Handled) return Convert.ToString(e.Value);
				try { return e.Value is IFormattable v ? v.ToString(Mask.EditMask, CultureInfo.CurrentCulture) : Convert.ToString(e.Value); }
				catch (FormatException) { return f.ToString(); }
			}
			return base.GetDisplayText(editValue);
		}

		internal virtual Type ValueType => Mask.MaskType == MaskType.Numeric ? typeof(decimal) : Mask.MaskType == MaskType.DateTime ? typeof(DateTime) : null;

		/// <summary>Turns typed text into the value: a number for a numeric mask, a date for a date mask, else the text.</summary>
		internal object ParseTyped(string text, object oldValue)
		{
			var parsed = ParseText(text);
			if (!(parsed is string s)) return parsed;
			Type t = ValueType ?? (oldValue != null && !(oldValue is string) ? oldValue.GetType() : null);
			if (s.Length == 0 && t != null) return null;
			if (t == null) return s;
			try { return t.IsEnum ? Enum.Parse(t, s) : Convert.ChangeType(s, t, CultureInfo.CurrentCulture); }
			catch (Exception) { return s; }
		}
	}

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		public RepositoryItemButtonEdit() { Buttons.Add(new EditorButton()); Buttons.Defaults = true; }
		public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
		public TextEditStyles TextEditStyle { get; set; }
		public event ButtonPressedEventHandler ButtonClick;
		internal void RaiseButtonClick(object sender, EditorButton b)
		{
			ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(b));
		}
		protected override BaseEdit CreateEditorCore() => new ButtonEdit();
	}

	public class RepositoryItemPopupBase : RepositoryItemButtonEdit
	{
		public RepositoryItemPopupBase() { Buttons.Clear(); Buttons.Add(new EditorButton(ButtonPredefines.Combo)); Buttons.Defaults = true; }
		public ShowDropDown ShowDropDown { get; set; }
		public Size PopupFormSize { get; set; }
		public Size PopupFormMinSize { get; set; }
		public DefaultBoolean AllowNullInput { get; set; }
		public event EventHandler Popup;
		public event CloseUpEventHandler CloseUp;
		public event EventHandler Closed;
		internal void RaisePopup(object sender) { Popup?.Invoke(sender, EventArgs.Empty); }
		internal CloseUpEventArgs RaiseCloseUp(object sender, object value, bool accept)
		{
			var e = new CloseUpEventArgs(value, accept);
			CloseUp?.Invoke(sender, e);
			Closed?.Invoke(sender, EventArgs.Empty);
			return e;
		}
	}

	public class RepositoryItemComboBox : RepositoryItemPopupBase
	{
		public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
		public int DropDownRows { get; set; } = 7;
		public bool Sorted { get; set; }
		public event EventHandler SelectedIndexChanged, SelectedValueChanged;
		internal void RaiseSelected(object sender) { SelectedIndexChanged?.Invoke(sender, EventArgs.Empty); SelectedValueChanged?.Invoke(sender, EventArgs.Empty); }
		protected override BaseEdit CreateEditorCore() => new ComboBoxEdit();
	}

	public class RepositoryItemImageComboBox : RepositoryItemComboBox
	{
		readonly ImageComboBoxItemCollection items = new ImageComboBoxItemCollection();
		public new virtual ImageComboBoxItemCollection Items => items;
		public object SmallImages { get; set; }
		public object LargeImages { get; set; }
		protected override BaseEdit CreateEditorCore() => new ImageComboBoxEdit();

		public override string GetDisplayText(object editValue)
		{
			var e = DoFormatEditValue(editValue);
			if (e.Handled) return Convert.ToString(e.Value);
			var item = Items.GetItem(editValue);
			return item != null ? item.Description : base.GetDisplayText(editValue);
		}

		/// <summary>The image of the item that holds the value, if the item has one.</summary>
		public Image GetImage(object value)
		{
			var item = Items.GetItem(value);
			var imgs = (SmallImages ?? LargeImages) as ImageCollection;
			if (item == null || item.ImageIndex < 0) return null;
			if (imgs != null) return item.ImageIndex < imgs.Images.Count ? imgs.Images[item.ImageIndex] : null;
			var list = (SmallImages ?? LargeImages) as ImageList;
			return list != null && item.ImageIndex < list.Images.Count ? list.Images[item.ImageIndex] : null;
		}
	}

	public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupBase
	{
		public CheckedListBoxItemCollection Items { get; } = new CheckedListBoxItemCollection();
		public char SeparatorChar { get; set; } = ',';
		public object DataSource { get; set; }
		public string DisplayMember { get; set; }
		public string ValueMember { get; set; }
		protected override BaseEdit CreateEditorCore() => new CheckedComboBoxEdit();
	}

	public class RepositoryItemLookUpEditBase : RepositoryItemPopupBase
	{
		public object DataSource { get; set; }
		public string DisplayMember { get; set; } = "";
		public string ValueMember { get; set; } = "";

		/// <summary>The rows of the data source.</summary>
		public IList GetRows()
		{
			var ds = DataSource;
			if (ds is IListSource ls) ds = ls.GetList();
			if (ds is IList l) return l;
			var r = new ArrayList();
			if (ds is IEnumerable en) foreach (var o in en) r.Add(o);
			return r;
		}

		internal static object GetMember(object row, string member)
		{
			if (row == null || string.IsNullOrEmpty(member)) return row;
			var p = TypeDescriptor.GetProperties(row).Find(member, true);
			return p != null ? p.GetValue(row) : row;
		}

		public object GetRowByKeyValue(object key)
		{
			foreach (var row in GetRows()) if (Equals(GetMember(row, ValueMember), key) || key != null && Convert.ToString(GetMember(row, ValueMember)) == Convert.ToString(key)) return row;
			return null;
		}

		public override string GetDisplayText(object editValue)
		{
			var row = GetRowByKeyValue(editValue);
			return row != null ? Convert.ToString(GetMember(row, DisplayMember)) : base.GetDisplayText(null);
		}
	}

	public class RepositoryItemGridLookUpEdit : RepositoryItemLookUpEditBase
	{
		/// <summary>The grid view of the drop-down; the stand-in lists the rows in a plain list.</summary>
		public object PopupView { get; set; }
		public object View { get { return PopupView; } set { PopupView = value; } }
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		protected override BaseEdit CreateEditorCore() => new GridLookUpEdit();
	}

	public class RepositoryItemDateEdit : RepositoryItemPopupBase
	{
		public RepositoryItemDateEdit()
		{
			DisplayFormat.FormatType = EditFormat.FormatType = FormatType.DateTime;
			DisplayFormat.FormatString = EditFormat.FormatString = "d";
		}
		public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
		public RepositoryItemTimeEdit VistaTimeProperties { get; } = new RepositoryItemTimeEdit();
		public DefaultBoolean CalendarTimeEditing { get; set; }
		public DefaultBoolean VistaDisplayMode { get; set; }
		public DefaultBoolean VistaEditTime { get; set; }
		public CalendarView CalendarView { get; set; }
		public DateTime MinValue { get; set; } = DateTime.MinValue;
		public DateTime MaxValue { get; set; } = DateTime.MinValue;
		internal override Type ValueType => typeof(DateTime);
		public event DevExpress.XtraEditors.Calendar.CustomDrawDayNumberCellEventHandler DrawItem;
		protected override BaseEdit CreateEditorCore() => new DateEdit();
	}

	/// <summary>
	/// Has no CreateEditorCore override, so CreateEditor gives a ButtonEdit, unlike DevExpress,
	/// which gives a TimeEdit.
	/// </summary>
	public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
	{
		public RepositoryItemTimeEdit()
		{
			DisplayFormat.FormatType = EditFormat.FormatType = FormatType.DateTime;
			DisplayFormat.FormatString = EditFormat.FormatString = "T";
		}
		internal override Type ValueType => typeof(DateTime);
	}

	public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
	{
		public decimal MinValue { get; set; }
		public decimal MaxValue { get; set; }
		public decimal Increment { get; set; } = 1;
		public bool IsFloatValue { get; set; } = true;
		internal override Type ValueType => typeof(decimal);
		protected override BaseEdit CreateEditorCore() => new SpinEdit();
	}

	/// <summary>
	/// Has no CreateEditorCore override, so CreateEditor falls back to RepositoryItemButtonEdit's
	/// and gives a ButtonEdit, unlike DevExpress, which gives a CalcEdit; the decimal ValueType
	/// still makes typed text parse as a number.
	/// </summary>
	public class RepositoryItemCalcEdit : RepositoryItemPopupBase
	{
		public int Precision { get; set; } = 6;
		internal override Type ValueType => typeof(decimal);
	}

	public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
	{
		public PopupContainerControl PopupControl { get; set; }
		protected override BaseEdit CreateEditorCore() => new PopupContainerEdit();
	}

	public class RepositoryItemCheckEdit : RepositoryItem
	{
		public string Caption { get; set; } = "";
		public CheckStyles CheckStyle { get; set; }
		public bool AllowGrayed { get; set; }
		public object ValueChecked { get; set; } = true;
		public object ValueUnchecked { get; set; } = false;
		public override string GetDisplayText(object editValue) => Equals(editValue, ValueChecked) ? "Checked" : "Unchecked";
		protected override BaseEdit CreateEditorCore() => new CheckEdit();
	}

	public class RepositoryItemPictureEdit : RepositoryItem
	{
		public PictureSizeMode SizeMode { get; set; }
		public bool ShowMenu { get; set; } = true;
		public override string GetDisplayText(object editValue) => "";
		protected override BaseEdit CreateEditorCore() => new PictureEdit();
	}

	public class RepositoryItemProgressBar : RepositoryItem
	{
		public int Minimum { get; set; }
		public int Maximum { get; set; } = 100;
		public int Step { get; set; } = 10;
		protected override BaseEdit CreateEditorCore() => new ProgressBarControl();
	}

	public class RepositoryItemMarqueeProgressBar : RepositoryItem
	{
		public bool Stopped { get; set; }
		public override string GetDisplayText(object editValue) => "";
		protected override BaseEdit CreateEditorCore() => new MarqueeProgressBarControl();
	}

	public class RepositoryItemZoomTrackBar : RepositoryItem
	{
		public int Middle { get; set; }
		public int Minimum { get; set; }
		public int Maximum { get; set; } = 10;
		public event EventHandler ValueChanged;
		internal void RaiseValueChanged(object sender) { ValueChanged?.Invoke(sender, EventArgs.Empty); }
		protected override BaseEdit CreateEditorCore() => new ZoomTrackBarControl();
	}

}
