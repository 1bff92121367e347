/*
 * Builds one editable row per instrument and binds the rows to a plain grid. Each row starts with
 * the instrument's last stored close. If the instrument's currency differs from the master
 * account's base currency, the row also gets the rate found for the current time. Each row keeps a
 * snapshot of its starting values. The OK button's Click handler runs Save, which writes only rows
 * whose date, price or rate differ from that snapshot. A changed row adds a one-day price bar and,
 * for a foreign currency, ensures its rate on every account from GetAllNonVirtual.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Common;
using PriraTor.Common.Services;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Last price (and, for a foreign currency, the exchange rate to the base currency) of each
    /// instrument of the open positions. Edited rows are stored as a daily close and as the
    /// currency rate of every real account on OK.
    /// </summary>
    public class ConvertCurrencyDialog : XtraForm
    {
        /// <summary>
        /// The grid shows only the public properties; Ticker and Currency are get-only, so only
        /// Date, Price and ExchangeRate can be edited.
        /// </summary>
        public class Row
        {
            internal InstrumentExt Instrument;
            internal DateTime InitialDate;
            internal decimal InitialPrice;
            internal decimal InitialRate;

            public string Ticker => Instrument.Ticker;
            public string Currency => Instrument.ISOCurrencySymbol;
            public DateTime Date { get; set; }
            public decimal Price { get; set; }
            public decimal ExchangeRate { get; set; }

            /// <summary>
            /// True as soon as any one of the three values differs from its snapshot; typing the
            /// original value back makes it false again.
            /// </summary>
            internal bool Changed => Date != InitialDate || Price != InitialPrice || ExchangeRate != InitialRate;
        }

        private readonly IAccountDatabaseService _AccountDatabaseService;
        private readonly IPriceHistoryDatabaseService _PriceHistoryDatabaseService;
        private readonly ICurrencyRateDatabaseService _CurrencyRateDatabaseService;
        private readonly Row[] _Rows;

        public ConvertCurrencyDialog(InstrumentExt[] instruments, IAccountDatabaseService accountDatabaseService, IPriceHistoryDatabaseService priceHistoryDatabaseService,
            ICurrencyRateSeachService currencyRateSeachService, ICurrencyRateDatabaseService currencyRateDatabaseService, ISettingsService settingsService,
            ICurrencyRateDownloader currencyRateDownloader)
        {
            _AccountDatabaseService = accountDatabaseService;
            _PriceHistoryDatabaseService = priceHistoryDatabaseService;
            _CurrencyRateDatabaseService = currencyRateDatabaseService;
            var master = accountDatabaseService.MasterAccount();
            var now = DateTime.Now;
            _Rows = instruments.Select(instrument =>
            {
                // A missing last price gives 0. The rate starts at 1 and stays 1 for instruments
                // in the base currency.
                var row = new Row { Instrument = instrument, Date = now, Price = priceHistoryDatabaseService.GetLastPrice(instrument.ID)?.Close ?? 0, ExchangeRate = 1 };
                if (instrument.ISOCurrencySymbol != master.BaseCurrency)
                    row.ExchangeRate = currencyRateSeachService.BinarySearch(instrument.ISOCurrencySymbol, now, master.ID)?.Value ?? 1;
                // The snapshot is taken after both lookups, so a row the user never touches counts
                // as unchanged and Save skips it.
                row.InitialDate = row.Date;
                row.InitialPrice = row.Price;
                row.InitialRate = row.ExchangeRate;
                return row;
            }).ToArray();

            var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, DataSource = _Rows };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // Save runs in the Click handler, before the modal dialog closes with OK's
            // DialogResult; Cancel closes it without writing anything.
            ok.Click += (s, e) => Save();
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(560, 320);
            Text = StringResources.GetNgOpenPositions();
        }

        private void Save()
        {
            var baseCurrency = _AccountDatabaseService.MasterAccount().BaseCurrency;
            var accounts = _AccountDatabaseService.GetAllNonVirtual();
            // A changed foreign-currency row writes its rate even when only the price or date was
            // edited, and both writes use the row's date.
            foreach (var row in _Rows.Where(r => r.Changed))
            {
                _PriceHistoryDatabaseService.Add(row.Instrument, row.Date, BarSize.OneDay, null, row.Price, null, null, null);
                if (row.Currency != baseCurrency)
                    foreach (var account in accounts)
                        _CurrencyRateDatabaseService.Ensure(row.Date, row.Currency, account.ID, row.ExchangeRate);
            }
        }
    }
}
