// Stand-in for DevExpress: validation, tabs, wizard, splash and wait forms, flyout panel, taskbar progress, editor registration
// and the custom in-cell control editor, over Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.DXErrorProvider
{
	public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3, User4, User5, User6, User7, User8, User9 }
	public enum ConditionOperator { None, Equals, NotEquals, Between, NotBetween, Less, Greater, GreaterOrEqual, LessOrEqual, BeginsWith, EndsWith, Contains, NotContains, Like, NotLike, IsBlank, IsNotBlank, AnyOf, NotAnyOf }

	public abstract class ValidationRule
	{
		public string ErrorText { get; set; } = "Invalid value";
		public ErrorType ErrorType { get; set; } = ErrorType.Default;
		public abstract bool Validate(Control control, object value);
	}

	/// <summary>Compares the editor's value with Value1 (and Value2) by the condition.</summary>
	public class ConditionValidationRule : ValidationRule
	{
		public ConditionValidationRule() { }
		public ConditionValidationRule(string name, ConditionOperator op, object value1 = null, object value2 = null) { ConditionOperator = op; Value1 = value1; Value2 = value2; }
		public ConditionOperator ConditionOperator { get; set; }
		public object Value1 { get; set; }
		public object Value2 { get; set; }

		public override bool Validate(Control control, object value)
		{
			bool blank = value == null || value is DBNull || Convert.ToString(value).Trim().Length == 0;
			string s = Convert.ToString(value) ?? "", s1 = Convert.ToString(Value1) ?? "";
			var cmp = StringComparison.CurrentCultureIgnoreCase;
			switch (ConditionOperator)
			{
				case ConditionOperator.IsBlank: return blank;
				case ConditionOperator.IsNotBlank: return !blank;
				case ConditionOperator.Equals: return Compare(value, Value1) == 0;
				case ConditionOperator.NotEquals: return Compare(value, Value1) != 0;
				case ConditionOperator.Less: return !blank && Compare(value, Value1) < 0;
				case ConditionOperator.Greater: return !blank && Compare(value, Value1) > 0;
				case ConditionOperator.LessOrEqual: return !blank && Compare(value, Value1) <= 0;
				case ConditionOperator.GreaterOrEqual: return !blank && Compare(value, Value1) >= 0;
				case ConditionOperator.Between: return !blank && Compare(value, Value1) >= 0 && Compare(value, Value2) <= 0;
				case ConditionOperator.NotBetween: return blank || Compare(value, Value1) < 0 || Compare(value, Value2) > 0;
				case ConditionOperator.BeginsWith: return s.StartsWith(s1, cmp);
				case ConditionOperator.EndsWith: return s.EndsWith(s1, cmp);
				case ConditionOperator.Contains: return s.IndexOf(s1, cmp) >= 0;
				case ConditionOperator.NotContains: return s.IndexOf(s1, cmp) < 0;
				// Like, NotLike, AnyOf and NotAnyOf reach this case and always pass in this stub,
				// as None does, while DevExpress tests the value against the pattern or the list
				// of values for those four.
				default: return true;
			}
		}

		static int Compare(object a, object b)
		{
			decimal x, y;
			if (decimal.TryParse(Convert.ToString(a), out x) && decimal.TryParse(Convert.ToString(b), out y)) return x.CompareTo(y);
			if (a is IComparable c && b != null && a.GetType() == b.GetType()) return c.CompareTo(b);
			return string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.CurrentCulture);
		}
	}

	/// <summary>Shows error icons beside controls through a Windows Forms ErrorProvider.</summary>
	public class DXErrorProvider : Component, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		readonly ErrorProvider provider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
		readonly HashSet<Control> withErrors = new HashSet<Control>();
		public DXErrorProvider() { }
		public DXErrorProvider(IContainer container) { container?.Add(this); }
		public ContainerControl ContainerControl { get { return provider.ContainerControl; } set { provider.ContainerControl = value; } }
		public void SetError(Control control, string text)
		{
			provider.SetError(control, text ?? "");
			if (string.IsNullOrEmpty(text)) withErrors.Remove(control); else withErrors.Add(control);
		}
		public void ClearErrors() { foreach (var c in withErrors.ToArray()) provider.SetError(c, ""); withErrors.Clear(); }
		protected override void Dispose(bool disposing) { if (disposing) provider.Dispose(); base.Dispose(disposing); }
	}

	/// <summary>Checks the controls' values against their rules; failing ones get an error icon.</summary>
	public class DXValidationProvider : Component, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		readonly Dictionary<Control, ValidationRule> rules = new Dictionary<Control, ValidationRule>();
		readonly ErrorProvider provider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
		public DXValidationProvider() { }
		public DXValidationProvider(IContainer container) { container?.Add(this); }
		public ContainerControl Owner { get; set; }
		public void SetValidationRule(Control control, ValidationRule rule) { if (rule == null) rules.Remove(control); else rules[control] = rule; }

		public bool Validate() => rules.Keys.ToList().Select(Validate).ToList().All(ok => ok);

		public bool Validate(Control control)
		{
			ValidationRule rule;
			if (!rules.TryGetValue(control, out rule)) return true;
			object value = control is BaseEdit e ? e.EditValue : control.Text;
			bool ok = rule.Validate(control, value);
			provider.SetError(control, ok ? "" : rule.ErrorText);
			return ok;
		}

		protected override void Dispose(bool disposing) { if (disposing) provider.Dispose(); base.Dispose(disposing); }
	}
}

namespace DevExpress.XtraTab
{
	public class XtraTabPage : TabPage
	{
		public bool PageVisible { get; set; } = true;
		public AppearanceObject Appearance { get; } = new AppearanceObject();
	}

	public class TabPageChangedEventArgs : EventArgs
	{
		public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
		public XtraTabPage PrevPage { get; }
		public XtraTabPage Page { get; }
	}
	public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

	/// <summary>A TabControl; pages with PageVisible false are left out of the tab strip.</summary>
	public class XtraTabControl : TabControl, ISupportInitialize
	{
		XtraTabPage selected;
		readonly List<XtraTabPage> hidden = new List<XtraTabPage>();

		public XtraTabControl()
		{
			SelectedIndexChanged += (s, e) =>
			{
				var old = selected;
				selected = SelectedTab as XtraTabPage;
				SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(old, selected));
			};
		}

		public XtraTabPage SelectedTabPage { get { return SelectedTab as XtraTabPage; } set { SelectedTab = value; } }
		public event TabPageChangedEventHandler SelectedPageChanged;
		public void BeginInit() { }
		public void EndInit() { UpdatePages(); }

		/// <summary>Takes hidden pages out of the strip and puts visible ones back.</summary>
		public void UpdatePages()
		{
			// Hidden pages are taken out of TabPages here and added back at the end when shown
			// again, so page indexes shift and the order can change. In DevExpress, a page with
			// PageVisible false stays in TabPages at its place.
			foreach (var p in TabPages.OfType<XtraTabPage>().Where(p => !p.PageVisible).ToList()) { TabPages.Remove(p); hidden.Add(p); }
			foreach (var p in hidden.Where(p => p.PageVisible).ToList()) { hidden.Remove(p); TabPages.Add(p); }
		}

		protected override void OnLayout(LayoutEventArgs levent) { UpdatePages(); base.OnLayout(levent); }
	}
}

namespace DevExpress.XtraWizard
{
	public class BaseWizardPage : Panel
	{
		public BaseWizardPage() { Dock = DockStyle.Fill; }
		public bool AllowBack { get; set; } = true;
		/// <summary>The introduction or finish text of the welcome and completion pages, at the page's top.</summary>
		internal Label Body;
		internal Label EnsureBody() { if (Body == null) Controls.Add(Body = new Label { Dock = DockStyle.Top, Height = 80, Padding = new Padding(8) }); return Body; }
	}
	public class WizardPage : BaseWizardPage { }
	public class WelcomeWizardPage : BaseWizardPage { public string IntroductionText { get { return Body?.Text; } set { EnsureBody().Text = value; } } }
	public class CompletionWizardPage : BaseWizardPage { public string FinishText { get { return Body?.Text; } set { EnsureBody().Text = value; } } }

	public enum Direction { Forward, Backward }

	public class WizardPageChangedEventArgs : EventArgs
	{
		public WizardPageChangedEventArgs(BaseWizardPage prevPage, BaseWizardPage page, Direction direction) { PrevPage = prevPage; Page = page; Direction = direction; }
		public BaseWizardPage PrevPage { get; }
		public BaseWizardPage Page { get; }
		public Direction Direction { get; }
	}
	public delegate void WizardPageChangedEventHandler(object sender, WizardPageChangedEventArgs e);

	public class WizardPageCollection : Collection<BaseWizardPage>
	{
		public void AddRange(BaseWizardPage[] pages) { foreach (var p in pages) Add(p); }
	}

	/// <summary>Shows one page at a time with Back, Next/Finish and Cancel buttons.</summary>
	public class WizardControl : Control, ISupportInitialize
	{
		readonly Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
		readonly Label header = new Label { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 0, 0, 0), TextAlign = ContentAlignment.MiddleLeft, BackColor = SystemColors.Window };
		readonly Button back = new Button { Text = "< Back", Width = 80 }, next = new Button { Text = "Next >", Width = 80 }, cancel = new Button { Text = "Cancel", Width = 80 };
		BaseWizardPage selected;

		public WizardControl()
		{
			Dock = DockStyle.Fill;
			buttons.Controls.AddRange(new Control[] { back, next, cancel });
			buttons.Resize += (s, e) => { cancel.Location = new Point(buttons.Width - 90, 8); next.Location = new Point(buttons.Width - 180, 8); back.Location = new Point(buttons.Width - 265, 8); };
			Controls.Add(buttons);
			Controls.Add(header);
			header.Font = new Font(header.Font.FontFamily, 11f, FontStyle.Bold);
			back.Click += (s, e) => Move(-1);
			next.Click += (s, e) => { if (IsLast) Finish(); else Move(1); };
			cancel.Click += (s, e) => { var f = FindForm(); if (f != null) { f.DialogResult = DialogResult.Cancel; f.Close(); } };
		}

		public WizardPageCollection Pages { get; } = new WizardPageCollection();
		public event WizardPageChangedEventHandler SelectedPageChanged;
		public event CancelEventHandler FinishClick;
		bool IsLast => selected != null && Pages.IndexOf(selected) == Pages.Count - 1;

		public BaseWizardPage SelectedPage
		{
			get { return selected; }
			set { Show(value, Pages.IndexOf(value) >= Pages.IndexOf(selected) ? Direction.Forward : Direction.Backward); }
		}

		public void BeginInit() { }
		public void EndInit() { foreach (var p in Pages) p.Visible = false; if (Pages.Count > 0) Show(Pages[0], Direction.Forward); }

		void Show(BaseWizardPage page, Direction direction)
		{
			if (page == null || page == selected) return;
			var old = selected;
			if (old != null) old.Visible = false;
			selected = page;
			if (page.Parent != this) Controls.Add(page);
			page.Visible = true;
			page.BringToFront();
			header.Text = page.Text;
			UpdateButtons();
			SelectedPageChanged?.Invoke(this, new WizardPageChangedEventArgs(old, page, direction));
			UpdateButtons();
		}

		void UpdateButtons()
		{
			int i = Pages.IndexOf(selected);
			back.Enabled = i > 0 && selected.AllowBack;
			next.Text = IsLast ? "Finish" : "Next >";
		}

		void Move(int step)
		{
			int i = Pages.IndexOf(selected) + step;
			if (i >= 0 && i < Pages.Count) Show(Pages[i], step > 0 ? Direction.Forward : Direction.Backward);
		}

		void Finish()
		{
			var a = new CancelEventArgs();
			FinishClick?.Invoke(this, a);
			if (a.Cancel) return;
			var f = FindForm();
			if (f != null) { f.DialogResult = DialogResult.OK; f.Close(); }
		}

	}
}

namespace DevExpress.XtraSplashScreen
{
	public class SplashScreen : DevExpress.XtraEditors.XtraForm
	{
		public SplashScreen() { FormBorderStyle = FormBorderStyle.None; StartPosition = FormStartPosition.CenterScreen; ShowInTaskbar = false; }
		public virtual void ProcessCommand(Enum cmd, object arg) { }
	}

	/// <summary>A small "please wait" form with a marquee bar.</summary>
	public class WaitForm : SplashScreen
	{
		public WaitForm()
		{
			ClientSize = new Size(240, 60);
			Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Bottom, Height = 16 });
			Controls.Add(new Label { Text = "Please wait", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
		}
	}

	/// <summary>Shows a splash or wait form of the given type over its parent form and closes it.</summary>
	public class SplashScreenManager : Component
	{
		static SplashScreenManager active;
		readonly Form parent;
		readonly Type formType;
		Form form;

		public SplashScreenManager() { }
		/// <summary>
		/// useFadeIn and useFadeOut are ignored, so the form appears and closes at once, while
		/// DevExpress fades it in and out when they are true.
		/// </summary>
		public SplashScreenManager(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut) { parent = parentForm; formType = splashFormType; }
		public static SplashScreenManager Default => active;
		/// <summary>
		/// ClosingDelay is kept but never read in this stub, while DevExpress waits that many
		/// milliseconds before closing the form.
		/// </summary>
		public int ClosingDelay { get; set; }

		/// <summary>
		/// The form is created and shown on the calling thread here, so it paints only when that
		/// thread pumps messages or when Refresh forces a paint. DevExpress runs splash and wait
		/// forms on a thread of their own.
		/// </summary>
		public void ShowWaitForm()
		{
			if (form != null) return;
			form = (Form)Activator.CreateInstance(formType ?? typeof(WaitForm));
			form.StartPosition = parent != null && parent.Visible ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
			form.TopMost = true;
			if (parent != null && parent.Visible) { form.StartPosition = FormStartPosition.Manual; form.Location = new Point(parent.Left + (parent.Width - form.Width) / 2, parent.Top + (parent.Height - form.Height) / 2); }
			form.Show();
			form.Refresh();
			active = this;
		}

		public void CloseWaitForm()
		{
			var f = form;
			form = null;
			if (active == this) active = null;
			f?.Close();
			f?.Dispose();
		}


		/// <summary>
		/// throwExceptionIfAlreadyOpened is ignored, and a form that is already open is closed and
		/// replaced, while DevExpress throws when the flag is true and a form is already shown.
		/// </summary>
		public static void ShowForm(Form parentForm, Type formType, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened) { CloseForm(false); new SplashScreenManager(parentForm, formType, useFadeIn, useFadeOut).ShowWaitForm(); }
		public static void ShowForm(Type formType) { ShowForm(null, formType, true, true, false); }
		/// <summary>
		/// throwExceptionIfAlreadyClosed is ignored, and the call does nothing when no form is
		/// open, while DevExpress throws in that case when the flag is true.
		/// </summary>
		public static void CloseForm(bool throwExceptionIfAlreadyClosed) { active?.CloseWaitForm(); }
		public static void CloseForm() { CloseForm(false); }
		protected override void Dispose(bool disposing) { if (disposing) CloseWaitForm(); base.Dispose(disposing); }
	}
}

namespace DevExpress.Utils.Win
{
	public enum PopupToolWindowAnimation { None, Fade, Slide }
}

namespace DevExpress.Utils.Drawing
{
	public enum ShadowType { None, Drop, Shadow }
}

namespace DevExpress.XtraEditors.ButtonPanel
{
	public interface IBaseButton { string Caption { get; set; } bool Visible { get; set; } }

	public class BaseButton : IBaseButton
	{
		public string Caption { get; set; }
		public bool Visible { get; set; } = true;
	}
}

namespace DevExpress.Utils
{
	public class PeekFormButton : DevExpress.XtraEditors.ButtonPanel.BaseButton { }

	public class FlyoutPanelOptions
	{
		public bool CloseOnOuterClick { get; set; }
		public int HorzIndent { get; set; }
		/// <summary>
		/// AnimationType and ShadowType are kept, but neither ShowPopup nor HidePopup uses them, so
		/// the panel shows and hides at once without a shadow, unlike DevExpress.
		/// </summary>
		public Win.PopupToolWindowAnimation AnimationType { get; set; }
		public Drawing.ShadowType ShadowType { get; set; }
	}

	public class FlyoutPanelButtonOptions
	{
		public List<DevExpress.XtraEditors.ButtonPanel.IBaseButton> Buttons { get; } = new List<DevExpress.XtraEditors.ButtonPanel.IBaseButton>();
	}

	/// <summary>A panel that shows over the top of its owner control and hides again.</summary>
	public class FlyoutPanel : Panel, ISupportInitialize
	{
		public FlyoutPanel() { Visible = false; BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; }
		public Control OwnerControl { get; set; }
		public FlyoutPanelOptions Options { get; } = new FlyoutPanelOptions();
		public FlyoutPanelButtonOptions OptionsButtonPanel { get; } = new FlyoutPanelButtonOptions();
		public bool IsPopupOpen => Visible;
		public event EventHandler Shown, Hidden;
		public void BeginInit() { }
		public void EndInit() { }

		public void ShowPopup()
		{
			if (OwnerControl != null && Parent != OwnerControl) OwnerControl.Controls.Add(this);
			var owner = OwnerControl ?? Parent;
			if (owner != null) Bounds = new Rectangle(Options.HorzIndent, 0, Math.Max(50, owner.ClientSize.Width - 2 * Options.HorzIndent), Height);
			Visible = true;
			BringToFront();
			if (Options.CloseOnOuterClick && outerClick == null) Application.AddMessageFilter(outerClick = new OuterClick(this));
			Shown?.Invoke(this, EventArgs.Empty);
		}

		public void HidePopup()
		{
			if (outerClick != null) { Application.RemoveMessageFilter(outerClick); outerClick = null; }
			Visible = false;
			Hidden?.Invoke(this, EventArgs.Empty);
		}

		OuterClick outerClick;

		/// <summary>Hides the panel on a mouse press outside it, as CloseOnOuterClick asks.</summary>
		sealed class OuterClick : IMessageFilter
		{
			readonly FlyoutPanel panel;
			public OuterClick(FlyoutPanel panel) { this.panel = panel; }
			public bool PreFilterMessage(ref Message m)
			{
				const int LeftButtonDown = 0x201, NonClientLeftButtonDown = 0xA1;
				if (m.Msg != LeftButtonDown && m.Msg != NonClientLeftButtonDown) return false;
				var target = Control.FromChildHandle(m.HWnd);
				if (target != null && target != panel && !panel.Contains(target)) panel.HidePopup();
				return false;
			}
		}
	}

	public class FlyoutPanelControl : Panel, ISupportInitialize
	{
		public FlyoutPanel FlyoutPanel { get; set; }
		public void BeginInit() { }
		public void EndInit() { }
	}
}

namespace DevExpress.Utils.Taskbar.Core
{
	public enum TaskbarButtonProgressMode { NoProgress, Indeterminate, Normal, Error, Paused }
}

namespace DevExpress.Utils.Taskbar
{
	/// <summary>Keeps the taskbar progress state of its form; the stand-in shows it as the wait cursor.</summary>
	public class TaskbarAssistant : Component
	{
		Core.TaskbarButtonProgressMode mode;
		public TaskbarAssistant() { }
		public TaskbarAssistant(IContainer container) { container?.Add(this); }
		public Control ParentControl { get; set; }
		public Core.TaskbarButtonProgressMode ProgressMode
		{
			get { return mode; }
			set { mode = value; Refresh(); }
		}
		public void Refresh()
		{
			var c = ParentControl;
			if (c == null || c.IsDisposed || !c.IsHandleCreated) return;
			Action a = () => c.UseWaitCursor = mode == Core.TaskbarButtonProgressMode.Indeterminate;
			if (c.InvokeRequired) c.BeginInvoke(a); else a();
		}
	}
}

namespace DevExpress.XtraEditors.CustomEditor
{
	/// <summary>A control shown in a grid cell through RepositoryItemAnyControl.</summary>
	public interface IAnyControlEdit : IDisposable
	{
		object EditValue { get; set; }
		event EventHandler EditValueChanged;
		void Draw(Graphics g, Rectangle bounds);
	}
}

namespace DevExpress.XtraEditors.Repository
{
	public class RepositoryItemAnyControl : RepositoryItem
	{
		public DevExpress.XtraEditors.CustomEditor.IAnyControlEdit Control { get; set; }
		public override string GetDisplayText(object editValue) => "";
		protected override BaseEdit CreateEditorCore() => new AnyControlEdit();
	}
}

namespace DevExpress.XtraEditors
{
	/// <summary>Hosts the control of a RepositoryItemAnyControl.</summary>
	public class AnyControlEdit : BaseEdit
	{
		protected override DevExpress.XtraEditors.Repository.RepositoryItem CreateRepositoryItem() => new DevExpress.XtraEditors.Repository.RepositoryItemAnyControl();
		public new DevExpress.XtraEditors.Repository.RepositoryItemAnyControl Properties => (DevExpress.XtraEditors.Repository.RepositoryItemAnyControl)base.Properties;
		protected override void UpdateDisplay()
		{
			var c = Properties.Control;
			if (c == null) return;
			c.EditValue = EditValue;
			if (c is Control ctl && ctl.Parent != this) { ctl.Dock = DockStyle.Fill; Controls.Add(ctl); }
		}
	}

	public static class WindowsFormsSettings
	{
		/// <summary>
		/// Does nothing in this stub, while in DevExpress it makes its controls paint through
		/// DirectX.
		/// </summary>
		public static void ForceDirectXPaint() { }
		public static void EnableFormSkins() { }
	}
}

namespace DevExpress.XtraEditors.Registrator
{
	/// <summary>Marks a custom repository item and names its static registration method.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class UserRepositoryItemAttribute : Attribute
	{
		public UserRepositoryItemAttribute(string registerMethodName) { RegisterMethodName = registerMethodName; }
		public string RegisterMethodName { get; }
	}

	/// <summary>An editor kind: its name and the editor and repository item types.</summary>
	public class EditorClassInfo
	{
		/// <summary>
		/// Only the name, the editor and properties types and the image are kept. viewInfoType,
		/// painter, designTimeVisible and accessibleType are dropped, while DevExpress keeps them
		/// on the registered editor.
		/// </summary>
		public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, object painter, bool designTimeVisible, Image image = null, Type accessibleType = null)
		{
			Name = name; EditorType = editorType; PropertiesType = propertiesType; Image = image;
		}
		public string Name { get; }
		public Type EditorType { get; }
		public Type PropertiesType { get; }
		public Image Image { get; }
	}

	public class EditorInfoCollection : Collection<EditorClassInfo>
	{
		public EditorClassInfo this[string name] => this.FirstOrDefault(e => e.Name == name);
		public bool Contains(string name) => this[name] != null;
		protected override void InsertItem(int index, EditorClassInfo item)
		{
			var old = this[item.Name];
			if (old != null) Remove(old);
			base.InsertItem(Math.Min(index, Count), item);
		}
	}

	/// <summary>The known editor kinds, by name.</summary>
	public class EditorRegistrationInfo
	{
		public static EditorRegistrationInfo Default { get; } = new EditorRegistrationInfo();
		public EditorInfoCollection Editors { get; } = new EditorInfoCollection();
		public DevExpress.XtraEditors.Repository.RepositoryItem CreateRepositoryItem(string editorName)
		{
			var info = Editors[editorName];
			return info == null ? null : (DevExpress.XtraEditors.Repository.RepositoryItem)Activator.CreateInstance(info.PropertiesType);
		}
	}
}

namespace DevExpress.XtraEditors.ViewInfo
{
	public class BaseEditViewInfo { }
	public class TextEditViewInfo : BaseEditViewInfo { }
	public class ButtonEditViewInfo : TextEditViewInfo { }
	public class PopupBaseEditViewInfo : ButtonEditViewInfo { }
	public class ComboBoxViewInfo : PopupBaseEditViewInfo { }
	public class ImageComboBoxEditViewInfo : ComboBoxViewInfo { }
	public class DateEditViewInfo : PopupBaseEditViewInfo { }
}

namespace DevExpress.XtraEditors.Drawing
{
	public class BaseEditPainter { }
	public class TextEditPainter : BaseEditPainter { }
	public class ButtonEditPainter : TextEditPainter { }
	public class ImageComboBoxEditPainter : ButtonEditPainter { }
}

namespace DevExpress.Accessibility
{
	public class BaseAccessible { }
	public class TextEditAccessible : BaseAccessible { }
	public class PopupEditAccessible : TextEditAccessible { }
}

namespace DevExpress.XtraEditors.Container
{
	/// <summary>A control that keeps the repository items of its in-place editors.</summary>
	public class EditorContainer : UserControl
	{
		public DevExpress.XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new DevExpress.XtraEditors.Repository.RepositoryItemCollection();
	}

	public class ComponentEditorContainer : Component
	{
		public DevExpress.XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new DevExpress.XtraEditors.Repository.RepositoryItemCollection();
	}
}

namespace DevExpress.Images
{
	/// <summary>The gallery images by path; the stand-in gives blank placeholders of the size the path names.</summary>
	public class ImageResourceCache
	{
		public static ImageResourceCache Default { get; } = new ImageResourceCache();
		public Image GetImage(string path)
		{
			int size = path != null && path.Contains("32x32") ? 32 : 16;
			return new Bitmap(size, size);
		}
	}
}
