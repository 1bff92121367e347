using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.View;

namespace PriraTor.DomainControls.AddNewStrategy
{
    /// <summary>
    /// Shows a strategy model: its account and underlying, and its leg rows in an editable grid.
    /// </summary>
    public class AddNewStrategyControl : XtraUserControl
    {
        private readonly LabelControl labelHeader = new LabelControl { Dock = DockStyle.Top };
        private readonly DataGridView gridRows = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };

        public AddNewStrategyControl()
        {
            Controls.Add(gridRows);
            Controls.Add(labelHeader);
        }

        /// <summary>
        /// In close mode the rows come from the position and only their prices, dates and close marks are edited.
        /// </summary>
        public void BindViewModels(AddNewStrategyModel model, bool closeMode, IAccountDatabaseService accountDatabaseService,
            IInstrumentDatabaseService instrumentDatabaseService, IViewFactory viewFactory)
        {
            var account = accountDatabaseService.Load(model.AccountId);
            var underlying = instrumentDatabaseService.Load(model.InstrumentId);
            labelHeader.Text = $"{account?.Name} - {underlying?.Ticker}";
            gridRows.DataSource = model.Rows;
            if (closeMode && gridRows.Columns.Contains(nameof(TradeRow.Instrument)))
                gridRows.Columns[nameof(TradeRow.Instrument)].ReadOnly = true;
        }
    }
}
