/*
 * Lets a property grid show and edit two horizontal chart lines, each with a name, value and
 * color, on a LeverageChartSettings object. InitializeDataBindings adds six bindings, each keyed
 * by a property name. It then attaches ReadSettingValue and ApplySettingValue, which switch on
 * that same key to read from or write to the settings object cast from Instance. All of this
 * happens before base.InitializeDataBindings is called.
 */
using System;
using System.Windows.Forms;

using PriraTor.Configuration.AppSettings;

internal sealed class LeverageChartSettingsEditor : SettingsEditorBase
{
	private System.ComponentModel.IContainer components;

	public LeverageChartSettingsEditor()
	{
		InitializeComponent();
	}

	protected override void InitializeDataBindings()
	{
		LeverageChartSettings settings = (LeverageChartSettings)Instance;

		// The second argument is the key that both handlers compare with CategoryID, so renaming
		// it means renaming the matching case labels too.
		PropertyGridControl.Options.Add(new PropertyBinding(StringResources.GetSeLine1Name(), "HorizontalLine1Name", typeof(String), "", StringResources.GetSeLine1NameDescription()));
		PropertyGridControl.Options.Add(new PropertyBinding(StringResources.GetSeLine1Value(), "HorizontalLine1Value", typeof(Decimal), "", StringResources.GetSeLine1ValueDescription()));
		PropertyGridControl.Options.Add(new PropertyBinding(StringResources.GetSeLine1Color(), "HorizontalLine1Color", typeof(System.Drawing.Color), "", StringResources.GetSeLine1ColorDescription()));

		PropertyGridControl.Options.Add(new PropertyBinding(StringResources.GetSeLine2Name(), "HorizontalLine2Name", typeof(String), "", StringResources.GetSeLine2NameDescription()));
		PropertyGridControl.Options.Add(new PropertyBinding(StringResources.GetSeLine2Value(), "HorizontalLine2Value", typeof(Decimal), "", StringResources.GetSeLine2ValueDescription()));
		PropertyGridControl.Options.Add(new PropertyBinding(StringResources.GetSeLine2Color(), "HorizontalLine2Color", typeof(System.Drawing.Color), "", StringResources.GetSeLine2ColorDescription()));

		PropertyGridControl.SetOption += new PanelEventHandler(ApplySettingValue);
		PropertyGridControl.GetOption += new PanelEventHandler(ReadSettingValue);

		base.InitializeDataBindings();
	}

	#region Events

	private void ReadSettingValue(Object sender, ISettingsValue e)
	{
		LeverageChartSettings settings = (LeverageChartSettings)Instance;

		// A CategoryID with no matching case falls through silently and leaves the value unset.
		switch (e.Option.CategoryID)
		{
			case "HorizontalLine1Name":
				e.SetValue(settings.HorizontalLine1Name);
				break;

			case "HorizontalLine1Value":
				e.SetValue(settings.HorizontalLine1Value);
				break;

			case "HorizontalLine1Color":
				e.SetValue(settings.HorizontalLine1Color);
				break;

			case "HorizontalLine2Name":
				e.SetValue(settings.HorizontalLine2Name);
				break;

			case "HorizontalLine2Value":
				e.SetValue(settings.HorizontalLine2Value);
				break;

			case "HorizontalLine2Color":
				e.SetValue(settings.HorizontalLine2Color);
				break;
		}
	}

	private void ApplySettingValue(Object sender, ISettingsValue e)
	{
		LeverageChartSettings settings = (LeverageChartSettings)Instance;

		switch (e.Option.CategoryID)
		{
			case "HorizontalLine1Name":
				settings.HorizontalLine1Name = (string)e.GetValue();
				break;

			case "HorizontalLine1Value":
				// Only the magnitude is stored, so entering -2.5 saves 2.5. The cast throws
				// InvalidCastException if the boxed value is not a decimal.
				settings.HorizontalLine1Value = Math.Abs((decimal)e.GetValue());
				break;

			case "HorizontalLine1Color":
				settings.HorizontalLine1Color = (System.Drawing.Color)e.GetValue();
				break;

			case "HorizontalLine2Name":
				settings.HorizontalLine2Name = (string)e.GetValue();
				break;

			case "HorizontalLine2Value":
				settings.HorizontalLine2Value = Math.Abs((decimal)e.GetValue());
				break;

			case "HorizontalLine2Color":
				settings.HorizontalLine2Color = (System.Drawing.Color)e.GetValue();
				break;
		}
	}

	#endregion

	protected override void Dispose(bool disposing)
	{
		// InitializeComponent never assigns components, so the null check is what stops this from
		// failing.
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Layout is suspended while properties from the form's resources under "$this" are applied,
	/// then resumed without forcing an immediate relayout.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LeverageChartSettingsEditor));
		this.SuspendLayout();
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Name = "LeverageChartSettingsEditor";
		this.ResumeLayout(false);
	}
}
