// Stand-in for DevExpress (DevExpress.XtraEditors.Controls, .Mask): editor buttons, item lists and event arguments.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// Button kinds, item types, item collections and event argument classes for text, combo and
	/// list editors, with mask settings kept as plain properties. The item collections raise
	/// CollectionChanged when an item is inserted or removed or the list is cleared. A checked list
	/// item passes a new CheckState to its owning list through SyncState.
	/// </summary>
	public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, Plus, Minus, Redo, Undo, Delete, Search, Clear, OK, DropDown }
	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
	public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
	public enum ShowDropDown { SingleClick, DoubleClick, Never }
	public enum CheckStyles { Standard, Radio, UserDefined, Style1, Style2, Style3, Style4, Style5, Style6, Style7, Style8, Style9, Style10, Style11, Style12, Style13, Style14, Style15, Style16 }

	public class EditorButton
	{
		public EditorButton() : this(ButtonPredefines.Ellipsis) { }
		public EditorButton(ButtonPredefines kind) { Kind = kind; }
		public EditorButton(ButtonPredefines kind, string caption) { Kind = kind; Caption = caption; }
		public ButtonPredefines Kind { get; set; }
		public string Caption { get; set; } = "";
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public object Tag { get; set; }
		public Image Image { get; set; }
		public string ToolTip { get; set; }
		/// <summary>The text the stand-in shows on the button.</summary>
		public string DisplayText
		{
			get
			{
				if (!string.IsNullOrEmpty(Caption)) return Caption;
				switch (Kind)
				{
					case ButtonPredefines.Combo: case ButtonPredefines.DropDown: case ButtonPredefines.Down: return "\u25BE";
					case ButtonPredefines.Close: case ButtonPredefines.Delete: case ButtonPredefines.Clear: return "\u00D7";
					case ButtonPredefines.Plus: return "+";
					case ButtonPredefines.Minus: return "-";
					case ButtonPredefines.OK: return "OK";
					default: return "...";
				}
			}
		}
	}

	public class EditorButtonCollection : Collection<EditorButton>
	{
		public event EventHandler CollectionChanged;
		internal bool Defaults;
		/// <summary>The designer lists every button: its list replaces the editor's default button.</summary>
		public void AddRange(EditorButton[] buttons) { if (Defaults) Clear(); Defaults = false; foreach (var b in buttons) Add(b); }
		protected override void InsertItem(int index, EditorButton item) { base.InsertItem(index, item); CollectionChanged?.Invoke(this, EventArgs.Empty); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); CollectionChanged?.Invoke(this, EventArgs.Empty); }
		protected override void ClearItems() { base.ClearItems(); CollectionChanged?.Invoke(this, EventArgs.Empty); }
	}

	public class ButtonPressedEventArgs : EventArgs
	{
		public ButtonPressedEventArgs(EditorButton button) { Button = button; }
		public EditorButton Button { get; }
	}
	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	public class ImageComboBoxItem
	{
		public ImageComboBoxItem() { }
		public ImageComboBoxItem(object value) : this(Convert.ToString(value), value, -1) { }
		public ImageComboBoxItem(string description, object value) : this(description, value, -1) { }
		public ImageComboBoxItem(string description, object value, int imageIndex) { Description = description; Value = value; ImageIndex = imageIndex; }
		public string Description { get; set; }
		public object Value { get; set; }
		public int ImageIndex { get; set; } = -1;
		public override string ToString() => Description ?? Convert.ToString(Value);
	}

	public class ImageComboBoxItemCollection : Collection<object>
	{
		public event EventHandler CollectionChanged;
		public void AddRange(object[] items) { foreach (var i in items) Add(i); }
		public ImageComboBoxItem GetItem(object value)
		{
			foreach (var o in this) if (o is ImageComboBoxItem i && Equals(i.Value, value)) return i;
			return null;
		}
		/// <summary>
		/// BeginUpdate is empty in this stub, so each insert, removal or clear still raises
		/// CollectionChanged, and EndUpdate raises it once more. DevExpress holds change
		/// notifications back until EndUpdate.
		/// </summary>
		public void BeginUpdate() { }
		public void EndUpdate() { CollectionChanged?.Invoke(this, EventArgs.Empty); }
		protected override void InsertItem(int index, object item) { base.InsertItem(index, item); CollectionChanged?.Invoke(this, EventArgs.Empty); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); CollectionChanged?.Invoke(this, EventArgs.Empty); }
		protected override void ClearItems() { base.ClearItems(); CollectionChanged?.Invoke(this, EventArgs.Empty); }
	}

	public class ComboBoxItemCollection : Collection<object>
	{
		public event EventHandler CollectionChanged;
		public void AddRange(object[] items) { foreach (var i in items) Add(i); }
		public void AddRange(System.Collections.ICollection items) { foreach (var i in items) Add(i); }
		/// <summary>
		/// As above, BeginUpdate does nothing here, unlike DevExpress, so no notifications are held
		/// back.
		/// </summary>
		public void BeginUpdate() { }
		public void EndUpdate() { CollectionChanged?.Invoke(this, EventArgs.Empty); }
		protected override void InsertItem(int index, object item) { base.InsertItem(index, item); CollectionChanged?.Invoke(this, EventArgs.Empty); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); CollectionChanged?.Invoke(this, EventArgs.Empty); }
		protected override void ClearItems() { base.ClearItems(); CollectionChanged?.Invoke(this, EventArgs.Empty); }
	}

	public class ListBoxItem
	{
		public ListBoxItem() { }
		public ListBoxItem(object value) { Value = value; }
		public object Value { get; set; }
		public string Description { get; set; }
		public override string ToString() => Description ?? Convert.ToString(Value);
	}

	public class CheckedListBoxItem : ListBoxItem
	{
		public CheckedListBoxItem() { }
		public CheckedListBoxItem(object value) : base(value) { }
		public CheckedListBoxItem(object value, bool isChecked) : base(value) { CheckState = isChecked ? CheckState.Checked : CheckState.Unchecked; }
		public CheckedListBoxItem(object value, string description) : base(value) { Description = description; }
		internal CheckedListBoxControl owner;
		CheckState state;
		public CheckState CheckState { get { return state; } set { state = value; owner?.SyncState(this); } }
		internal void SetState(CheckState value) { state = value; }
		public bool Enabled { get; set; } = true;
	}

	public class ConvertEditValueEventArgs : EventArgs
	{
		public ConvertEditValueEventArgs() { }
		public ConvertEditValueEventArgs(object value) { Value = value; }
		public object Value { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);

	public class ChangingEventArgs : CancelEventArgs
	{
		public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
		public object OldValue { get; }
		public object NewValue { get; set; }
	}
	public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

	public class CloseUpEventArgs : EventArgs
	{
		public CloseUpEventArgs(object value) : this(value, true) { }
		public CloseUpEventArgs(object value, bool accept) { Value = value; AcceptValue = accept; }
		public object Value { get; set; }
		public bool AcceptValue { get; set; }
	}
	public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

	public class ItemCheckEventArgs : EventArgs
	{
		public ItemCheckEventArgs(int index, CheckState state) { Index = index; State = state; }
		public int Index { get; }
		public CheckState State { get; }
	}
	public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

}

namespace DevExpress.XtraEditors.Mask
{
	public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }
	public enum AutoCompleteType { Default, None, Strong, Optimistic }

	public class MaskProperties
	{
		public MaskType MaskType { get; set; }
		public string EditMask { get; set; } = "";
		public bool UseMaskAsDisplayFormat { get; set; }
		public AutoCompleteType AutoComplete { get; set; }
		public bool BeepOnError { get; set; }
		public bool IgnoreMaskBlank { get; set; } = true;
		public char PlaceHolder { get; set; } = '_';
		public bool SaveLiteral { get; set; } = true;
		public bool ShowPlaceHolders { get; set; } = true;
	}
}
