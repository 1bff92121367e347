/*
 * Exposes two horizontal lines of a leverage chart, each with a name, a level and a colour, as six
 * rows in the inherited PropertyGridCore, bound to the LeverageChartSettings object held in
 * _controlledObject. Each row is registered under a string key. Two callbacks switch on that key:
 * the get callback reads the matching setting for display, and the set callback writes the user's
 * edit back. Levels are passed through Math.Abs on write, so the settings object only ever
 * receives non-negative levels from this editor.
 */
using System;

internal sealed class LeverageChartSettingsEditor : ManagedEditorForm
{
    /// <summary> 
    /// Обязательная переменная конструктора.
    /// </summary> 
    private System.ComponentModel.IContainer components = null;

    public LeverageChartSettingsEditor()
    {
        InitializeComponent();
    }

    protected override void InitializeDataBindings()
    {
        // The cast throws InvalidCastException right away if _controlledObject holds some other
        // type, before any row or callback is added to the grid.
        var chartSettings = (PriraTor.Configuration.AppSettings.LeverageChartSettings)_controlledObject;

        #region HorizontalLine1Name

        // The second argument is the key that both callbacks switch on, so it must match their
        // case labels exactly. A misspelled key matches no case, and since neither switch has a
        // default branch, that row would quietly neither load nor save.
        PropertyGridCore.Properties.Add(new OptionEntryInfo(
            UiStrings.LeverageChart_HorizontalLine1Name,         //[Property name]
            "HorizontalLine1Name",
            typeof(string),
            String.Empty,
            UiStrings.LeverageChart_HorizontalLine1NameDescription     //[Property description]
            ));
        
        #endregion

        #region HorizontalLine1Value

        // The declared type has to agree with the unboxing casts in the set callback: a level
        // arrives as a boxed decimal, and (decimal) on a value of any other boxed type throws
        // InvalidCastException.
        PropertyGridCore.Properties.Add(new OptionEntryInfo(
            UiStrings.LeverageChart_HorizontalLine1Value,         //[Property name]
            "HorizontalLine1Value",
            typeof(decimal),
            String.Empty,
            UiStrings.LeverageChart_HorizontalLine1ValueDescription     //[Property description]
            ));

        #endregion

        #region HorizontalLine1Color

        PropertyGridCore.Properties.Add(new OptionEntryInfo(
            UiStrings.LeverageChart_HorizontalLine1Color,         //[Property name]
            "HorizontalLine1Color",
            typeof(System.Drawing.Color),
            String.Empty,
            UiStrings.LeverageChart_HorizontalLine1ColorDescription     //[Property description]
            ));

        #endregion

        #region HorizontalLine2Name

        PropertyGridCore.Properties.Add(new OptionEntryInfo(
            UiStrings.LeverageChart_HorizontalLine2Name,         //[Property name]
            "HorizontalLine2Name",
            typeof(string),
            String.Empty,
            UiStrings.LeverageChart_HorizontalLine2NameDescription     //[Property description]
            ));

        #endregion

        #region HorizontalLine2Value

        PropertyGridCore.Properties.Add(new OptionEntryInfo(
            UiStrings.LeverageChart_HorizontalLine2Value,         //[Property name]
            "HorizontalLine2Value",
            typeof(decimal),
            String.Empty,
            UiStrings.LeverageChart_HorizontalLine2ValueDescription     //[Property description]
            ));

        #endregion

        #region HorizontalLine2Color

        PropertyGridCore.Properties.Add(new OptionEntryInfo(
            UiStrings.LeverageChart_HorizontalLine2Color,         //[Property name]
            "HorizontalLine2Color",
            typeof(System.Drawing.Color),
            String.Empty,
            UiStrings.LeverageChart_HorizontalLine2ColorDescription     //[Property description]
            ));

        #endregion

        #region Bind

        //конфигурирование механизма установки\получения значений для свойств, отображаемых с компоненте PropertyGridCore
        PropertyGridCore.SetPropertyValueCallback += new ValueChangedHandler((object sender, PropertyAccessArgs args) =>
        {
            // The field is read again on every call rather than captured once, so the callback
            // always acts on whatever object _controlledObject refers to at that moment.
            var ctrlSettings = (PriraTor.Configuration.AppSettings.LeverageChartSettings)_controlledObject;

            switch (args.PropertyName)
            {
                case "HorizontalLine1Name":
                    ctrlSettings.HorizontalLine1Name = (string)args.LastAssignedValue;
                    break;

                case "HorizontalLine1Value":
                    // Math.Abs keeps levels positive whatever the user types. For example, an
                    // input of -2.5 is stored as 2.5, and 0 stays 0. The next get call then shows
                    // 2.5, so the grid reflects the stored value rather than the typed one.
                    ctrlSettings.HorizontalLine1Value = Math.Abs((decimal)args.LastAssignedValue);
                    break;

                case "HorizontalLine1Color":
                    ctrlSettings.HorizontalLine1Color = (System.Drawing.Color)args.LastAssignedValue;
                    break;

                case "HorizontalLine2Name":
                    ctrlSettings.HorizontalLine2Name = (string)args.LastAssignedValue;
                    break;

                case "HorizontalLine2Value":
                    // Applies the same sign rule as the first line's level, so -1.2 becomes 1.2.
                    ctrlSettings.HorizontalLine2Value = Math.Abs((decimal)args.LastAssignedValue);
                    break;

                case "HorizontalLine2Color":
                    ctrlSettings.HorizontalLine2Color = (System.Drawing.Color)args.LastAssignedValue;
                    break;
            }
        });

        //конфигурирование механизма установки\получения значений для свойств, отображаемых с компоненте PropertyGridCore
        PropertyGridCore.GetPropertyValueCallback += new ValueChangedHandler((object sender, PropertyAccessArgs args) =>
        {
            // Returns values exactly as stored, which means a level that was entered as negative
            // is shown without its sign.
            var ctrlSettings = (PriraTor.Configuration.AppSettings.LeverageChartSettings)_controlledObject;

            // For a key with no matching case, args.Value is left as it was.
            switch (args.PropertyName)
            {
                case "HorizontalLine1Name":
                    args.Value = ctrlSettings.HorizontalLine1Name;
                    break;

                case "HorizontalLine1Value":
                    args.Value = ctrlSettings.HorizontalLine1Value;
                    break;

                case "HorizontalLine1Color":
                    args.Value = ctrlSettings.HorizontalLine1Color;
                    break;

                case "HorizontalLine2Name":
                    args.Value = ctrlSettings.HorizontalLine2Name;
                    break;

                case "HorizontalLine2Value":
                    args.Value = ctrlSettings.HorizontalLine2Value;
                    break;

                case "HorizontalLine2Color":
                    args.Value = ctrlSettings.HorizontalLine2Color;
                    break;
            }
        });
        #endregion

        // The base call comes only after all six rows and both callbacks have been registered.
        base.InitializeDataBindings();
    }

    /// <summary> 
    /// Освободить все используемые ресурсы.
    /// </summary>
    /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
    protected override void Dispose(bool disposing)
    {
        // components stays null unless the designer adds components to it, so the check prevents a
        // NullReferenceException. Managed parts are released only when disposing is true.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Код, автоматически созданный конструктором компонентов

    /// <summary> 
    /// Требуемый метод для поддержки конструктора — не изменяйте 
    /// содержимое этого метода с помощью редактора кода.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LeverageChartSettingsEditor));
        this.SuspendLayout();
        resources.ApplyResources(this, "$this");
        //
        // $this
        //
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = "LeverageChartSettingsEditor";
        this.ResumeLayout(false);
    }

    #endregion
}
