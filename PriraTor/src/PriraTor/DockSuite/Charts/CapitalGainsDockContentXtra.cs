/*
 * Report-page panel that shows capital gains in a read-only grid. On each ReDraw it takes the
 * filtered positions, start date and end date from the page's DataProvider. It asks the
 * capital-gain generator for the gains under the current tax settings and binds the grid to them,
 * sorted by date acquired or date sold as those settings choose. The tax settings are read afresh
 * on each redraw, so a change shows on the next one, and before a DataProvider exists ReDraw does
 * nothing.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Configuration.AppSettings;
using PriraTor.ServiceModel;
using PriraTor.Tax;

namespace PriraTor.DockSuite.Charts
{
    /// <summary>
    /// Capital gains of the report page's filtered positions closed in its date range, as the
    /// framework calculates them under the tax settings.
    /// </summary>
    internal class CapitalGainsDockContentXtra : ReportBaseDockContent
    {
        private readonly ICapitalGainGeneratorService _CapitalGainGenerator;
        private readonly ISettingsService _SettingsService;
        private readonly GridControl gridControl = new GridControl { Dock = DockStyle.Fill };
        private readonly GridView gridView = new GridView();

        public CapitalGainsDockContentXtra(ICapitalGainGeneratorService capitalGainGenerator, ISettingsService settingsService, IUpdateService updateService)
            : base(updateService)
        {
            _CapitalGainGenerator = capitalGainGenerator;
            _SettingsService = settingsService;
            gridControl.MainView = gridView;
            gridView.OptionsBehavior.Editable = false;
            // Column names must match properties of the gain records; InstrumentInfo is shown here
            // in place of a ticker column.
            foreach (var field in new[] { "InstrumentInfo", "Quantity", "DateAcquired", "DateSold", "SalesPrice", "CostBasis", "GainOrLoss", "LongTerm" })
                gridView.Columns.AddField(field).Visible = true;
            Controls.Add(gridControl);
            gridControl.BringToFront();
            Name = "CapitalGainsDockContentXtra";
            Text = StringResources.GetNgCapitalGains();
        }

        protected override void ReDraw()
        {
            // Returning early leaves whatever the grid already showed in place.
            if (DataProvider == null)
                return;
            var taxSettings = (TaxSettings)_SettingsService.EnsureSettings(typeof(TaxSettings));
            var gains = _CapitalGainGenerator.CalculateForPositions(new TaxSettingsCapitalGainsConfiguration(taxSettings),
                DataProvider.FilterPositions(), DataProvider.StartDate, DataProvider.EndDate);
            // Gains sharing a date keep the generator's order because OrderBy is stable; ToList
            // binds the grid to a fixed list.
            gridControl.DataSource = (taxSettings.SortByAcquiredDate ? gains.OrderBy(g => g.DateAcquired) : gains.OrderBy(g => g.DateSold)).ToList();
        }
    }
}
