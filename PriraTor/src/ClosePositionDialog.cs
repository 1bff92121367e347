/*
 * Builds an AddNewStrategyModel from a multi-leg position view, binds it to an
 * AddNewStrategyControl for editing, and saves it through the static
 * AddNewStrategyModel.SaveTrades when OK is clicked. The constructor has to run in a fixed order:
 * build the model, then call InitializeComponent, then call BindViewModels. The injected services
 * are kept in fields because the save runs later, on a thread-pool task. viewFactory is only
 * passed to the binding. Layout, text and sizes of the controls come from the form's resource
 * file, not from code.
 */
using System;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DomainControls.AddNewStrategy;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.View;

/// <summary>
/// Turns a multi-leg position into a new strategy. The model is built once in the constructor and
/// saved only when OK is clicked.
/// </summary>
public sealed class ClosePositionDialog : XtraForm
{
	/// <summary>
	/// The same instance goes to BindViewModels and, on OK, to SaveTrades. It is written only once,
	/// in the constructor.
	/// </summary>
	private AddNewStrategyModel strategyModel;

	private readonly IPositionCalculationService calculationService;
	private readonly IAccountDatabaseService accountDatabaseService;
	private readonly IInstrumentDatabaseService instrumentDatabaseService;
	private readonly IPositionAssignmentService positionAssignmentService;
	private readonly ITradeDatabaseService tradeDatabaseService;
	private readonly IUpdateService updateService;

	private System.ComponentModel.IContainer components;
	private DevExpress.XtraEditors.PanelControl panel5;
	private DevExpress.XtraEditors.LabelControl labelControl1;
	private DevExpress.XtraEditors.PanelControl panel1;
	private DevExpress.XtraEditors.SimpleButton buttonOk;
	private DevExpress.XtraEditors.SimpleButton buttonCancel;
	private AddNewStrategyControl addNewStrategyUserControl1;

	public ClosePositionDialog(IPositionView positionView, IPositionCalculationService calculationService,
		IAccountDatabaseService accountDatabaseService, IInstrumentDatabaseService instrumentDatabaseService,
		ITradeDatabaseService tradeDatabaseService, IPositionAssignmentService positionAssignmentService,
		IViewFactory viewFactory, IUpdateService updateService)
	{
		this.calculationService = calculationService;
		this.accountDatabaseService = accountDatabaseService;
		this.instrumentDatabaseService = instrumentDatabaseService;
		this.positionAssignmentService = positionAssignmentService;
		this.tradeDatabaseService = tradeDatabaseService;
		this.updateService = updateService;

		// The model has to exist before the binding below, which reads it through
		// GetStrategyModel.
		SetStrategyModel(AddNewStrategyModel.CreateFromComplexPosition(positionView, instrumentDatabaseService,
			tradeDatabaseService, accountDatabaseService));

		InitializeComponent();
		// Binding must wait for InitializeComponent, which creates addNewStrategyUserControl1;
		// before that call the field is still null.
		this.addNewStrategyUserControl1.BindViewModels(GetStrategyModel(), true, accountDatabaseService, instrumentDatabaseService, viewFactory);
	}

	public AddNewStrategyModel GetStrategyModel() => this.strategyModel;

	private void SetStrategyModel(AddNewStrategyModel model) {
		strategyModel = model;
	}

	/// <summary>
	/// The click starts the save on a thread-pool task and returns at once. Because buttonOk's
	/// DialogResult is OK, the dialog closes without waiting, so the save can still be running
	/// after it closes; an error in it is reported.
	/// </summary>
	private void buttonOk_Click(object sender, System.EventArgs e) {
		// The lambda captures the form, so the form stays reachable until the save finishes, even
		// after the dialog has closed. SaveTrades reads only fields, not controls.
		System.Threading.Tasks.Task.Factory.StartNew(() => {
			try {
				this.SaveTrades();
			} catch (System.Exception ex) {
				// Without this catch, a failing save would end in a faulted task that nothing
				// awaits, and the error would never be seen.
				UiFeedbackHost.ShowExceptionReport(ex);
			}
		});
	}

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// panel5 holds the header label and panel1 holds the OK and Cancel buttons. Dock, position and
	/// text for each control come from ApplyResources, and buttonOk's Click handler is wired here
	/// next to its OK DialogResult.
	/// </summary>
	private void InitializeComponent() {
		var component = new System.ComponentModel.ComponentResourceManager(typeof(ClosePositionDialog));
		this.panel5 = new DevExpress.XtraEditors.PanelControl();
		this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
		this.panel1 = new DevExpress.XtraEditors.PanelControl();
		this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
		this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
		this.addNewStrategyUserControl1 = new AddNewStrategyControl();
		((System.ComponentModel.ISupportInitialize) (this.panel5)).BeginInit();
		((System.Windows.Forms.Control) (this.panel5)).SuspendLayout();
		((System.ComponentModel.ISupportInitialize) (this.panel1)).BeginInit();
		((System.Windows.Forms.Control) (this.panel1)).SuspendLayout();
		base.SuspendLayout();
		((DevExpress.XtraEditors.XtraScrollableControl) (this.panel5)).Appearance.BackColor =
			((System.Drawing.Color) (component.GetObject("panel5.Appearance.BackColor")));
		((DevExpress.XtraEditors.XtraScrollableControl) (this.panel5)).Appearance.Options.UseBackColor = true;
		((System.Windows.Forms.Control) (this.panel5)).Controls.Add((System.Windows.Forms.Control) (this.labelControl1));
		component.ApplyResources(this.panel5, "panel5");
		((System.Windows.Forms.Control) (this.panel5)).Name = "panel5";
		component.ApplyResources(this.labelControl1, "labelControl1");
		((System.Windows.Forms.Control) (this.labelControl1)).Name = "labelControl1";
		((System.Windows.Forms.Control) (this.panel1)).Controls.Add((System.Windows.Forms.Control) (this.buttonOk));
		((System.Windows.Forms.Control) (this.panel1)).Controls.Add((System.Windows.Forms.Control) (this.buttonCancel));
		component.ApplyResources(this.panel1, "panel1");
		((System.Windows.Forms.Control) (this.panel1)).Name = "panel1";
		component.ApplyResources(this.buttonOk, "buttonOk");
		((DevExpress.XtraEditors.BaseButton) (this.buttonOk)).DialogResult =
			System.Windows.Forms.DialogResult.OK;
		((System.Windows.Forms.Control) (this.buttonOk)).Name = "buttonOk";
		((System.Windows.Forms.Control) (this.buttonOk)).Click += this.buttonOk_Click;
		component.ApplyResources(this.buttonCancel, "buttonCancel");
		((DevExpress.XtraEditors.BaseButton) (this.buttonCancel)).DialogResult =
			System.Windows.Forms.DialogResult.Cancel;
		((System.Windows.Forms.Control) (this.buttonCancel)).Name = "buttonCancel";
		component.ApplyResources(this.addNewStrategyUserControl1, "addNewStrategyUserControl1");
		((System.Windows.Forms.Control) (this.addNewStrategyUserControl1)).Name = "addNewStrategyUserControl1";
		component.ApplyResources(this, "$this");
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.Controls.Add((System.Windows.Forms.Control) (this.addNewStrategyUserControl1));
		base.Controls.Add((System.Windows.Forms.Control) (this.panel1));
		base.Controls.Add((System.Windows.Forms.Control) (this.panel5));
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = "AddNewStrategyForm";
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		((System.ComponentModel.ISupportInitialize) (this.panel5)).EndInit();
		((System.Windows.Forms.Control) (this.panel5)).ResumeLayout(false);
		((System.Windows.Forms.Control) (this.panel5)).PerformLayout();
		((System.ComponentModel.ISupportInitialize) (this.panel1)).EndInit();
		((System.Windows.Forms.Control) (this.panel1)).ResumeLayout(false);
		base.ResumeLayout(false);
	}

	/// <summary>
	/// This runs off the UI thread, so it works only from the stored model and services and touches
	/// no controls.
	/// </summary>
	private void SaveTrades() {
		PriraTor.DomainControls.AddNewStrategy.AddNewStrategyModel.SaveTrades(GetStrategyModel(),
			instrumentDatabaseService, tradeDatabaseService, positionAssignmentService, accountDatabaseService, updateService);
	}
}
