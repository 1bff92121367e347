/*
 * On each redraw, lists the filtered cash transactions whose type is an income type, plus tax
 * types when the tax settings include them. They appear date-ascending in a read-only DevExpress
 * grid with six bound columns.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Common;
using PriraTor.Configuration.AppSettings;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    /// <summary>
    /// Dividend and interest report: the dividend, payment-in-lieu and interest cash transactions
    /// of the report page's filter, with the withholding taxes when the tax settings include them.
    /// </summary>
    internal class DividendsAndInterestsDockContentXtra : ReportBaseDockContent
    {
        /// <summary>
        /// These types are listed whatever the tax settings say.
        /// </summary>
        private static readonly CashTransactionType[] _IncomeTypes =
        {
            CashTransactionType.Dividend, CashTransactionType.DividendsPaid, CashTransactionType.PaymentInLieu, CashTransactionType.DividendCorrection,
            CashTransactionType.Interest, CashTransactionType.InterestReceived, CashTransactionType.InterestPaid, CashTransactionType.MarginInterest,
            CashTransactionType.BondInterest, CashTransactionType.BondInterestReceived, CashTransactionType.BondInterestPaid
        };
        /// <summary>
        /// These types are listed only while IncludeTaxesInTheDividendReport is true.
        /// </summary>
        private static readonly CashTransactionType[] _TaxTypes = { CashTransactionType.WithholdingTax, CashTransactionType.Tax, CashTransactionType.TaxRefund };

        private readonly ISettingsService _SettingsService;
        private readonly GridControl gridControl = new GridControl { Dock = DockStyle.Fill };
        private readonly GridView gridView = new GridView();

        public DividendsAndInterestsDockContentXtra(ISettingsService settingsService, IUpdateService updateService)
            : base(updateService)
        {
            _SettingsService = settingsService;
            // The columns below are added to this view, so it must be the grid's main view for
            // them to appear.
            gridControl.MainView = gridView;
            gridView.OptionsBehavior.Editable = false;
            // Columns bind by name, so each string must match a property of the cash transaction
            // items. Visible is set so each added column shows.
            foreach (var field in new[] { "Date", "Type", "Description", "Value", "ISOCurrencySymbol", "ValueInBase" })
                gridView.Columns.AddField(field).Visible = true;
            Controls.Add(gridControl);
            // Brought to front so this fill-docked grid is laid out last and takes the space left
            // by other docked controls.
            gridControl.BringToFront();
            Name = "DividendsAndInterestsDockContentXtra";
            Text = StringResources.GetNgDividendAndInterest();
        }

        protected override void ReDraw()
        {
            if (DataProvider == null)
                return;
            // The tax settings are read on every redraw, so a change to them shows the next time
            // the report redraws.
            var taxSettings = (TaxSettings)_SettingsService.EnsureSettings(typeof(TaxSettings));
            // With the flag off, a WithholdingTax row is dropped and a Dividend row is kept. With
            // it on, both rows appear, ordered by Date.
            gridControl.DataSource = DataProvider.FilterCashTransactions()
                .Where(c => _IncomeTypes.Contains(c.Type) || (taxSettings.IncludeTaxesInTheDividendReport && _TaxTypes.Contains(c.Type)))
                .OrderBy(c => c.Date)
                .ToList();
        }
    }
}
