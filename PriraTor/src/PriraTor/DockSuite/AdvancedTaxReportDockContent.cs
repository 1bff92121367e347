/*
 * Tax report panel built on the filter bar base that shows capital gains in a read-only grid. Once
 * when first shown and again on every filter change, it reads the tax settings and asks the
 * capital-gain generator for the gains of the filtered positions between the filter start and end
 * dates. The grid is then rebound to those gains, sorted by date acquired or date sold as the
 * settings choose. Without a generator the grid stays unbound.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.Tax;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Tax report document: the capital gains of the filtered positions closed in the chosen date
    /// range, under the tax settings.
    /// </summary>
    public class AdvancedTaxReportDockContent : FilterBarBaseDockContent
    {
        private readonly ICapitalGainGeneratorService _CapitalGainGenerator;
        private readonly GridControl gridControl = new GridControl { Dock = DockStyle.Fill };
        private readonly GridView gridView = new GridView();

        public AdvancedTaxReportDockContent(IEquityDatabaseService equityDatabaseService, ICashTransactionDatabaseService cashTransactionDatabaseService,
            ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService, IFilterDatabaseService filterDatabaseService,
            IPositionDatabaseService positionDatabaseService, ISettingsService settingsService, IUpdateService updateService, ICapitalGainGeneratorService capitalGainGenerator)
            : base(equityDatabaseService, cashTransactionDatabaseService, tradeDatabaseService, accountDatabaseService, filterDatabaseService, positionDatabaseService, settingsService, updateService)
        {
            _CapitalGainGenerator = capitalGainGenerator;
            gridControl.MainView = gridView;
            gridView.OptionsBehavior.Editable = false;
            // Columns are added by field name, so each name must match a property of the gain
            // records for its values to show.
            foreach (var field in new[] { "Ticker", "Quantity", "DateAcquired", "DateSold", "SalesPrice", "CostBasis", "GainOrLoss", "LongTerm" })
                gridView.Columns.AddField(field).Visible = true;
            Controls.Add(gridControl);
            gridControl.BringToFront();
            Name = "AdvancedTaxReportDockContent";
            Text = StringResources.GetNgTaxReport();
        }

        public override void UIShown()
        {
            base.UIShown();
            // Applying the filters once on show fills the grid without waiting for the first
            // filter change.
            OnFiltersChanged();
        }

        protected override void OnFiltersChanged()
        {
            base.OnFiltersChanged();
            // The base class's filter handling has already run, so a null generator skips only the
            // grid refresh.
            if (_CapitalGainGenerator == null)
                return;
            // The result of EnsureSettings is cast directly, so anything other than TaxSettings
            // throws InvalidCastException here.
            var taxSettings = (TaxSettings)_SettingsService.EnsureSettings(typeof(TaxSettings));
            var gains = _CapitalGainGenerator.CalculateForPositions(new TaxSettingsCapitalGainsConfiguration(taxSettings), FilterPositions(), FilterDateStart, FilterDateEnd);
            // OrderBy is stable, so gains sharing a date keep the generator's order; ToList gives
            // the grid a fixed list instead of a deferred query.
            gridControl.DataSource = (taxSettings.SortByAcquiredDate ? gains.OrderBy(g => g.DateAcquired) : gains.OrderBy(g => g.DateSold)).ToList();
        }
    }
}
