/*
 * Panel that lists the cash transactions of the current filters in a read-only grid, newest first.
 * It refreshes when first shown, on every filter change, and when the update service reports a
 * cash-transaction change. That notification is passed through AppState.InvokeOnUi before the grid
 * is touched. The subscription made in the constructor is removed in CleanUp, which has to run
 * when the panel is discarded, or the update service keeps a reference to it.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// List of the cash transactions (deposits, withdrawals, dividends, interest, fees) of the
    /// filtered accounts.
    /// </summary>
    public class CashTransactionsDockContent : FilterBarBaseDockContent
    {
        private readonly IViewFactory _ViewFactory;
        private readonly GridControl gridControl = new GridControl { Dock = DockStyle.Fill };
        private readonly GridView gridView = new GridView();

        public CashTransactionsDockContent(IEquityDatabaseService equityDatabaseService, ICashTransactionDatabaseService cashTransactionDatabaseService,
            ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService, IFilterDatabaseService filterDatabaseService,
            IPositionDatabaseService positionDatabaseService, ISettingsService settingsService, IUpdateService updateService, IViewFactory viewFactory)
            : base(equityDatabaseService, cashTransactionDatabaseService, tradeDatabaseService, accountDatabaseService, filterDatabaseService, positionDatabaseService, settingsService, updateService)
        {
            _ViewFactory = viewFactory;
            gridControl.MainView = gridView;
            gridView.OptionsBehavior.Editable = false;
            // Each name must match a property of the view objects the factory produces, since
            // columns are bound by field name.
            foreach (var field in new[] { "Date", "Type", "Description", "Value", "Currency", "ConversionRate", "ValueInBase" })
                gridView.Columns.AddField(field).Visible = true;
            Controls.Add(gridControl);
            gridControl.BringToFront();
            Name = "CashTransactionsDockContent";
            Text = StringResources.GetNgCashTransactions();
            // The handler is hooked only outside design mode; CleanUp removes it either way.
            if (!DesignMode)
                _UpdateService.CashTransactionsChanged += UpdateService_CashTransactionsChanged;
        }

        private void UpdateService_CashTransactionsChanged(object sender, System.EventArgs e)
        {
            // A data change reuses the filter path, so it applies the same filters and ordering as
            // a filter change does.
            AppState.InvokeOnUi(OnFiltersChanged);
        }

        public override void UIShown()
        {
            base.UIShown();
            OnFiltersChanged();
        }

        protected override void OnFiltersChanged()
        {
            base.OnFiltersChanged();
            if (_ViewFactory != null)
                gridControl.DataSource = _ViewFactory.CreateCashTransactionsViewBindingList(FilterCashTransactions(true).OrderByDescending(c => c.Date));
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // This pairs with the constructor's subscription; without it the update service would
            // keep calling this panel after it is gone.
            _UpdateService.CashTransactionsChanged -= UpdateService_CashTransactionsChanged;
        }
    }
}
