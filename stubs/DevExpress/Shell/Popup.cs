// Stand-in for DevExpress (DevExpress.XtraEditors.Popup, .Calendar): the drop-down forms of the popup editors.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Popup
{
	/// <summary>A borderless form shown under its editor; it closes when it loses the focus and hands its value to the editor.</summary>
	public class PopupBaseForm : Form
	{
		bool closing;

		public PopupBaseForm(PopupBaseEdit ownerEdit)
		{
			OwnerEdit = ownerEdit;
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Text = "";
			KeyPreview = true;
		}

		public PopupBaseEdit OwnerEdit { get; }
		public object ResultValue { get; set; }

		internal void ShowAt(Control edit)
		{
			ResultValue = OwnerEdit.EditValue;
			Location = edit.PointToScreen(new Point(0, edit.Height));
			Show(edit.FindForm());
		}

		public void ClosePopup(bool accept)
		{
			if (closing) return;
			closing = true;
			Hide();
			OwnerEdit.OnPopupClosed(this, accept);
			Close();
		}

		protected override void OnDeactivate(EventArgs e) { base.OnDeactivate(e); if (!closing) BeginInvoke((Action)(() => ClosePopup(true))); }
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape) ClosePopup(false);
			else if (e.KeyCode == Keys.Enter) ClosePopup(true);
			base.OnKeyDown(e);
		}
	}

	/// <summary>
	/// Built on the WinForms MonthCalendar, so it has only MonthCalendar's members plus DateTime.
	/// The DevExpress calendar of this name is not a MonthCalendar.
	/// </summary>
	public class DateEditCalendar : MonthCalendar
	{
		public DateEditCalendar() { MaxSelectionCount = 1; }
		public DateTime DateTime { get { return SelectionStart; } set { SetDate(value); } }
	}

	public class PopupDateEditForm : PopupBaseForm
	{
		public PopupDateEditForm(DateEdit ownerEdit) : base(ownerEdit)
		{
			var p = ownerEdit.Properties;
			Calendar = new DateEditCalendar { Location = Point.Empty };
			if (p.MinValue > DateTime.MinValue) Calendar.MinDate = p.MinValue;
			if (p.MaxValue > p.MinValue) Calendar.MaxDate = p.MaxValue;
			if (ownerEdit.EditValue is DateTime d) Calendar.DateTime = d;
			Calendar.DateSelected += (s, e) => OnCalendar_EditDateModified(s, e);
			Controls.Add(Calendar);
			ClientSize = Calendar.Size;
		}

		public new DateEdit OwnerEdit => (DateEdit)base.OwnerEdit;
		public DateEditCalendar Calendar { get; }

		protected virtual void OnCalendar_EditDateModified(object sender, EventArgs e)
		{
			var old = OwnerEdit.EditValue as DateTime?;
			ResultValue = old.HasValue ? Calendar.DateTime.Date + old.Value.TimeOfDay : Calendar.DateTime.Date;
			ClosePopup(true);
		}
	}

	/// <summary>Lists rows by their display text; picking one takes its value.</summary>
	public class PopupListForm : PopupBaseForm
	{
		public PopupListForm(PopupBaseEdit ownerEdit, IList rows, Func<object, string> text, Func<object, object> value) : base(ownerEdit)
		{
			var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
			foreach (var r in rows) list.Items.Add(new Entry { Text = text(r), Value = value(r) });
			for (int i = 0; i < list.Items.Count; i++) if (Equals(((Entry)list.Items[i]).Value, ownerEdit.EditValue)) list.SelectedIndex = i;
			list.Click += (s, e) => { if (list.SelectedItem is Entry en) { ResultValue = en.Value; ClosePopup(true); } };
			Controls.Add(list);
			ClientSize = new Size(Math.Max(ownerEdit.Width, 150), Math.Min(300, Math.Max(60, rows.Count * list.ItemHeight + 6)));
		}

		class Entry { public string Text; public object Value; public override string ToString() => Text; }
	}

	/// <summary>The checked list of a CheckedComboBoxEdit; its value is the checked values joined by the separator.</summary>
	public class PopupCheckedListForm : PopupBaseForm
	{
		public PopupCheckedListForm(CheckedComboBoxEdit ownerEdit) : base(ownerEdit)
		{
			var p = ownerEdit.Properties;
			var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
			var sep = p.SeparatorChar.ToString();
			var current = (Convert.ToString(ownerEdit.EditValue) ?? "").Split(new[] { p.SeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var i in p.Items) list.Items.Add(i, i.CheckState == CheckState.Checked || Array.IndexOf(current, Convert.ToString(i.Value).Trim()) >= 0 || Array.IndexOf(current, " " + Convert.ToString(i.Value)) >= 0);
			list.ItemCheck += (s, e) => BeginInvoke((Action)(() =>
			{
				var vals = new System.Collections.Generic.List<string>();
				for (int k = 0; k < list.Items.Count; k++) { var item = p.Items[k]; item.SetState(list.GetItemCheckState(k)); if (list.GetItemChecked(k)) vals.Add(Convert.ToString(item.Value)); }
				ResultValue = string.Join(sep + " ", vals);
			}));
			Controls.Add(list);
			ClientSize = new Size(Math.Max(ownerEdit.Width, 150), Math.Min(300, Math.Max(60, p.Items.Count * list.ItemHeight + 6)));
		}
	}

	/// <summary>Shows the PopupContainerControl of a PopupContainerEdit and gives it back when closed.</summary>
	public class PopupContainerForm : PopupBaseForm
	{
		readonly PopupContainerControl content;
		readonly Control oldParent;

		public PopupContainerForm(PopupContainerEdit ownerEdit, PopupContainerControl content) : base(ownerEdit)
		{
			this.content = content;
			oldParent = content.Parent;
			content.OwnerEdit = ownerEdit;
			ClientSize = content.Size;
			content.Dock = DockStyle.Fill;
			content.Visible = true;
			Controls.Add(content);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Controls.Remove(content);
			content.Dock = DockStyle.None;
			content.Visible = false;
			oldParent?.Controls.Add(content);
			base.OnFormClosed(e);
		}
	}
}

namespace DevExpress.XtraEditors.Calendar
{
	/// <summary>
	/// Carries only the date, the style and the Handled flag. The DevExpress arguments also supply
	/// the Graphics and the bounds of the cell to draw into, so a handler here cannot paint the
	/// cell.
	/// </summary>
	public class CustomDrawDayNumberCellEventArgs : EventArgs
	{
		public CustomDrawDayNumberCellEventArgs(DateTime date, AppearanceObject style) { Date = date; Style = style; }
		public DateTime Date { get; }
		public AppearanceObject Style { get; }
		public bool Handled { get; set; }
	}
	public delegate void CustomDrawDayNumberCellEventHandler(object sender, CustomDrawDayNumberCellEventArgs e);
}
