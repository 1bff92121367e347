/*
 * Shows the filtered equity records, newest first, in a read-only grid built by the view factory
 * from those equities and the filtered cash transactions. The list is rebuilt when the content is
 * shown, when the filters change and when the update service raises EquityChanged. The
 * EquityChanged subscription made in the constructor is removed in CleanUp.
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
    /// List of the equity records of the filtered accounts, with the daily gain.
    /// </summary>
    public class EquityListDockContent : FilterBarBaseDockContent
    {
        private readonly IViewFactory _ViewFactory;
        private readonly GridControl gridControl = new GridControl { Dock = DockStyle.Fill };
        private readonly GridView gridView = new GridView();

        public EquityListDockContent(IEquityDatabaseService equityDatabaseService, ICashTransactionDatabaseService cashTransactionDatabaseService,
            ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService, IFilterDatabaseService filterDatabaseService,
            IPositionDatabaseService positionDatabaseService, ISettingsService settingsService, IUpdateService updateService, IViewFactory viewFactory)
            : base(equityDatabaseService, cashTransactionDatabaseService, tradeDatabaseService, accountDatabaseService, filterDatabaseService, positionDatabaseService, settingsService, updateService)
        {
            _ViewFactory = viewFactory;
            gridControl.MainView = gridView;
            gridView.OptionsBehavior.Editable = false;
            foreach (var field in new[] { "Date", "Value", "Gain" })
                gridView.Columns.AddField(field).Visible = true;
            Controls.Add(gridControl);
            // WinForms docks from the back of the z-order forward, so the fill grid brought to the
            // front takes only the space the other docked controls leave.
            gridControl.BringToFront();
            Name = "EquityListDockContent";
            Text = StringResources.GetNgEquity();
            if (!DesignMode)
                _UpdateService.EquityChanged += UpdateService_EquityChanged;
        }

        private void UpdateService_EquityChanged(object sender, System.EventArgs e)
        {
            // The handler does not rebuild the grid itself; it hands OnFiltersChanged to
            // AppState.InvokeOnUi.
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
            // _ViewFactory has no initializer and is set only in the constructor body. A call that
            // arrives before then, for example during base construction, finds it null and leaves
            // the grid unbound.
            if (_ViewFactory != null)
                gridControl.DataSource = _ViewFactory.CreateEquityViewBindingList(FilterEquities().OrderByDescending(e => e.Date), FilterCashTransactions(true));
        }

        public override void CleanUp()
        {
            base.CleanUp();
            _UpdateService.EquityChanged -= UpdateService_EquityChanged;
        }
    }
}
