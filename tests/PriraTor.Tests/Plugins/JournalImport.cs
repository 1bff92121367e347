// A broker plugin's import into a new journal account, with the broker stand-ins (stubs/start.sh) answering: the
// plugin gets the context the program gives it and the settings its setup writes; what DoImport returns is written by
// ImporterWorker's own steps, those AddStatement takes after its licence check (as StatementImportTests does).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using PriraTor.Common.Feedback;
using PriraTor.Common.Import;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.ServiceModel;

namespace PriraTor.Tests.Plugins
{
    public sealed class JournalImport : PluginServices, IUIFeedbackService
    {
        private readonly IContainer _c;
        public readonly AccountExt Account;
        public readonly ImportContext ImportContext;

        /// <param name="settings">Pairs of a setting's key and value, as the plugin's setup stores them.</param>
        public JournalImport(IContainer container, string plugin, string currency, params string[] settings)
        {
            _c = container;
            string id = plugin.Substring(0, 4) + Guid.NewGuid().ToString("N").Substring(0, 6);
            Account = _c.Resolve<IAccountDatabaseService>().Create(id, "", id, "", plugin, "", null, currency, ForexPositionSortingMethod.FirstInFirstOut, "");
            ImportContext = (ImportContext)typeof(ImportService).GetMethod("GetImportContext", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] {
                Account, this, _c.Resolve<ICurrencyRateSeachService>(), _c.Resolve<ISettingsService>(), _c.Resolve<ITradeDatabaseService>(),
                _c.Resolve<IInstrumentDatabaseService>(), _c.Resolve<IPositionDatabaseService>(), _c.Resolve<Common.Services.ICurrencyRateDownloader>(),
                _c.Resolve<IAccountDatabaseService>(), _c.Resolve<IOrderDatabaseService>() });
            for (int i = 0; i < settings.Length; i += 2)
                ImportContext.SecureContainer.AddData(settings[i], settings[i + 1]);
        }

        public List<Statement> Run(IImportPlugin plugin)
        {
            plugin.Initialize(ImportContext);
            var statements = plugin.DoImport(ImportContext, ImportButton.First);
            var worker = _c.Resolve<IImporterWorker>();
            worker.Initialize(plugin, ImportContext, ImportService.ImportButton.First, Account, true);
            foreach (var statement in statements)
            {
                var cache = new ImportCacheWorkingContext(Account, _c.Resolve<ITradeDatabaseService>(), _c.Resolve<IPositionDatabaseService>(), _c.Resolve<IInstrumentDatabaseService>(),
                    _c.Resolve<IAccountDatabaseService>(), _c.Resolve<IOrderDatabaseService>());
                foreach (var step in new[] { "RequestConversionRates", "AddTransfers", "UpdateTemporaryTrades", "RemoveKnownData", "ImportData", "AssignPositions" })
                {
                    var method = worker.GetType().GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic);
                    var args = step == "RequestConversionRates" ? new object[] { statement } : step == "ImportData" ? new object[] { Account, statement, cache, false } : new object[] { Account, statement, cache };
                    try { method.Invoke(worker, args); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                }
            }
            return statements;
        }

        /// <summary>The tickers of the account's trades, oldest first, and of its open positions with their quantities.</summary>
        public string Trades => string.Join(" ", Account.Trades.OrderBy(t => t.Date).Select(t => t.Instrument.Ticker + ":" + t.Shares.ToString("0.##")));
        public string OpenPositions => string.Join(" ", Account.Positions.Where(p => !p.IsClosed).OrderBy(p => p.Instrument.Ticker).Select(p => p.Instrument.Ticker + ":" + p.ActualShares.ToString("0.##")));
        public decimal[] Cash => Account.CashTransactions.OrderBy(c => c.Date).Select(c => c.Value).ToArray();
        public int Prices(string ticker) => _c.Resolve<IInstrumentDatabaseService>().GetAll().Where(i => i.Ticker == ticker).Sum(i => _c.Resolve<IPriceHistoryDatabaseService>().GetByInstrumentID(i.ID).Length);

        public AccountIDResult RequestAccountIDDiff(string currentAccountID, string statementAccountID) => AccountIDResult.OriginalAccount;
        public DialogResultEx RequestAnswer(string question) => DialogResultEx.No;
        public DialogResultEx RequestTransfersForm(List<ITransfer> transfer) => DialogResultEx.Cancel;
    }
}
