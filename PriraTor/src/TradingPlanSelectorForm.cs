/*
 * Shows the repository's trading plans as a checklist so the user can choose which plans filter
 * the loaded deals. The three-argument constructor chains to the one-argument constructor, which
 * builds the controls. It then fills the list: an "all plans" entry first, but only when
 * selectorMode is false, then one TradingPlanItem per plan. On Load the saved filter settings tick
 * the matching plans. The ItemCheck handler keeps the "all" entry and the individual plans
 * exclusive, and the caller reads the result through GetSelectedPlanIds and IsAllSelected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PriraTor.Database.Extensibility.Model;
using static PriraTor.DomainModel.FilterSettings;
using PriraTor.Framework.DbServices;

/// <summary>
/// Форма интерфейса выбора пользователем торгового плана для фильтрации загружаемых сделок
/// </summary>
internal sealed partial class TradingPlanSelectorForm : XtraForm
{
    /// <summary>
    /// Holds the earlier selection that is applied on Load; only the three-argument constructor
    /// assigns it.
    /// </summary>
    private readonly TradingPlanFilterSettings _filterSettings;
    private readonly ITradingPlanDatabaseService _repository;
    /// <summary>
    /// When true, the list has no leading "all" entry, so index 0 is a real plan and the ItemCheck
    /// handler does nothing.
    /// </summary>
    private readonly bool _selectorMode;
    private IContainer components;
    private PanelControl panel;
    private SimpleButton closeButton;
    private SimpleButton okButton;
    private CheckedListBoxControl checkedListBoxControl;

    /// <summary>
    /// Инициализирует экземпляр формы.
    /// </summary>
    /// <param name="repository">Репазиторий торговых планов</param>
    public TradingPlanSelectorForm(ITradingPlanDatabaseService repository)
    {
        _repository = repository;
        // The controls must exist before the chained constructor adds items to
        // checkedListBoxControl; the ": this(repository)" call guarantees this runs first.
        InitTradingPlans();
    }

    /// <summary>
    /// Инициализирует экземпляр формы.
    /// </summary>
    /// <param name="repository">Репазиторий торговых планов</param>
    /// <param name="filterSettings">Объект с предыдущим выбором торговых планов</param>
    /// <param name="selectorMode">Включение режима множественного выбора</param>
    public TradingPlanSelectorForm(ITradingPlanDatabaseService repository, TradingPlanFilterSettings filterSettings, bool selectorMode) : this(repository)
    {
        _selectorMode = selectorMode;
        _filterSettings = filterSettings;

        // The "all" entry's Value is the resource string, not a TradingPlanItem, so _formLoad and
        // GetSelectedPlanIds pass over it.
        if (!selectorMode)
        {
            var valueNull = new CheckedListBoxItem(StringResources.GetFsAllTradingPlans());
            checkedListBoxControl.Items.Add(valueNull);
        }

        // Items appear in the order GetAll returns them, after the optional "all" entry.
        foreach (var tradingPlan in _repository.GetAll())
        {
            var checkedListBoxItem = new CheckedListBoxItem
            {
                Value = new TradingPlanItem(tradingPlan)
            };

            checkedListBoxControl.Items.Add(checkedListBoxItem);
        }
    }

    /// <summary>
    /// Обрабатывает отметку элемента списка торговых планов
    /// </summary>
    /// <param name="e">Параметры события</param>
    private void _chcListBoxControlItemCheck(DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
        // In multi-select mode index 0 is an ordinary plan, so the exclusivity rule must not
        // apply.
        if (_selectorMode) return;

        // With entries [all, A, B]: checking "all" clears A and B, and touching A or B clears
        // "all".
        switch (e.Index)
        {
            case 0:
                // Unchecking "all" leaves the individual plans as they are.
                if (e.State != CheckState.Checked) break;
                for (var i = 1; i < checkedListBoxControl.Items.Count; i++)
                    checkedListBoxControl.Items[i].CheckState = CheckState.Unchecked;
                break;
            // This runs for both checking and unchecking a plan, so any change to a plan clears
            // "all".
            default:
                if (checkedListBoxControl.Items[0].CheckState == CheckState.Checked)
                    checkedListBoxControl.Items[0].CheckState = CheckState.Unchecked;
                break;
        }
    }

    #region Методы

    /// <summary>
    /// Загружает форму
    /// </summary>
    /// <param name="sender">source of event</param>
    /// <param name="e"><see cref="EventArgs"/> instance containing the event data.</param>
    private void _formLoad(object sender, EventArgs e)
    {
        // For each saved ID, every list item is scanned and each plan whose ID matches is ticked;
        // with plans A (ID 5) and B (ID 7) and saved items {7}, only B ends up checked.
        foreach (var planId in _filterSettings.GetItems())
        {
            foreach (CheckedListBoxItem item in checkedListBoxControl.Items)
            {
                if (!(item.Value is TradingPlanItem)) continue;
                var planItem = (TradingPlanItem)item.Value;
                if (planId == planItem.GetPlan().ID)
                    item.CheckState = CheckState.Checked;
            }
        }

        // Restores the "all" choice only when the entry exists, that is, outside selector mode.
        if (!_selectorMode && _filterSettings.IsAll())
            checkedListBoxControl.Items[0].CheckState = CheckState.Checked;
    }

    /// <summary>
    /// Возвращает список ИД выбранных торговых плнов
    /// </summary>
    /// <returns>сирасок ИД выбранных торговых плнов</returns>
    public List<long> GetSelectedPlanIds()
    {
        var planIds = new List<long>();

        // Only checked items holding a TradingPlanItem count; with "all", A (5) checked and B (7)
        // checked, the result is [5, 7] and the "all" entry adds nothing.
        for (var i = 0; i < checkedListBoxControl.Items.Count; i++)
        {
            if (checkedListBoxControl.Items[i].CheckState == CheckState.Checked &&
                checkedListBoxControl.Items[i].Value != null &&
                checkedListBoxControl.Items[i].Value is TradingPlanItem)
            {
                planIds.Add(((TradingPlanItem)checkedListBoxControl.Items[i].Value).GetPlan().ID);
            }
        }
        return planIds;
    }

    /// <summary>
    /// Возвращает, отмечен ли первый элемент списка
    /// </summary>
    /// <returns>true, если первый элемент списка отмечен</returns>
    public bool IsAllSelected()
    {
        // Reads index 0 directly, which is the "all" entry only when the form was built outside
        // selector mode.
        return checkedListBoxControl.Items[0].CheckState == CheckState.Checked;
    }

    /// <summary>
    /// Очищает ресурсы, используемые форме.
    /// </summary>
    /// <param name="disposing">true если управляемые ресурсы должны быть удалены; в противном случае - ложно.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion

    #region Вспомогательные методы

    /// <summary>
    /// Инициализирует компоненты формы
    /// </summary>
    private void InitTradingPlans()
    {
        // The resource manager loads sizes, text and positions from the form's resources, keyed by
        // the names passed to ApplyResources.
        var resources = new ComponentResourceManager(typeof(TradingPlanSelectorForm));
        panel = new PanelControl();
        closeButton = new SimpleButton();
        okButton = new SimpleButton();
        checkedListBoxControl = new CheckedListBoxControl();

        ((ISupportInitialize)panel).BeginInit();
        // Layout is suspended so that the many property changes lead to a single layout pass at
        // ResumeLayout.
        panel.SuspendLayout();
        ((ISupportInitialize)checkedListBoxControl).BeginInit();
        SuspendLayout();

        panel.Controls.Add(closeButton);
        panel.Controls.Add(okButton);
        resources.ApplyResources(panel, "panel");
        panel.Name = "panel";

        // closeButton takes the "buttonOk" resources and returns DialogResult.OK as the
        // AcceptButton; okButton takes "buttonCancel" and returns Cancel as the CancelButton.
        resources.ApplyResources(closeButton, "buttonOk");
        closeButton.DialogResult = DialogResult.OK;
        closeButton.Name = "buttonOk";
        resources.ApplyResources(okButton, "buttonCancel");
        okButton.DialogResult = DialogResult.Cancel;
        okButton.Name = "buttonCancel";
        // A single click toggles an item's check state, and each toggle raises ItemCheck.
        checkedListBoxControl.CheckOnClick = true;
        resources.ApplyResources(checkedListBoxControl, "checkedListBoxControl1");
        checkedListBoxControl.Name = "checkedListBoxControl1";
        checkedListBoxControl.ItemCheck += (s, e) => _chcListBoxControlItemCheck(e);
        AcceptButton = closeButton;

        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = okButton;
        ControlBox = false;
        Controls.Add(checkedListBoxControl);
        Controls.Add(panel);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "TradingPlanSelectorForm";
        ShowInTaskbar = false;
        // The saved selection can only be applied on Load, after the constructors have filled the
        // list.
        Load += (sender, e) => _formLoad(sender, e);

        ((ISupportInitialize)panel).EndInit();
        panel.ResumeLayout(false);
        ((ISupportInitialize)checkedListBoxControl).EndInit();
        ResumeLayout(false);
    }

    /// <summary>
    /// Элемент списка, связанный с торговым планом
    /// </summary>
    private sealed class TradingPlanItem
    {
        /// <summary>
        /// Wraps a plan so the list can display it and the form can get back its ID.
        /// </summary>
        private ITradingPlan _plan;

        public TradingPlanItem(ITradingPlan tradingPlan)
        {
            SetPlan(tradingPlan);
        }

        public ITradingPlan GetPlan()
        {
            return _plan;
        }

        private void SetPlan(ITradingPlan tradingPlan)
        {
            _plan = tradingPlan;
        }

        /// <summary>
        /// The list control shows items through ToString, so each row shows the plan's Name.
        /// </summary>
        public override string ToString()
        {
            return GetPlan().Name;
        }
    }

    #endregion
}
