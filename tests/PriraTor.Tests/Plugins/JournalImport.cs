// A broker plugin's import into a new journal account, with the broker stand-ins (stubs/start.sh) answering: the
// plugin gets the context the program gives it and the settings its setup writes; what DoImport returns is written by
// ImporterWorker's own steps, those AddStatement takes after its licence check (as StatementImportTests does).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
            ImportContext = ContextFor(_c, Account, this);
            for (int i = 0; i < settings.Length; i += 2)
                ImportContext.SecureContainer.AddData(settings[i], settings[i + 1]);
        }

        public List<Statement> Run(IImportPlugin plugin)
        {
            plugin.Initialize(ImportContext);
            var statements = plugin.DoImport(ImportContext, ImportButton.First);
            foreach (var statement in statements)
                Store(_c, Account, plugin, ImportContext, statement);
            return statements;
        }

        /// <summary>Answers the next dialog of type T that matches, once it is open, as a user does.</summary>
        public static void Answer<T>(Func<T, bool> match, Action<T> answer) where T : Form
        {
            EventHandler fill = null;
            fill = (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(match);
                if (form == null)
                    return;
                Application.Idle -= fill;
                answer(form);
            };
            Application.Idle += fill;
        }

        /// <summary>The context the program gives a plugin of the account.</summary>
        public static ImportContext ContextFor(IContainer c, AccountExt account, IUIFeedbackService feedback)
            => (ImportContext)typeof(ImportService).GetMethod("GetImportContext", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] {
                account, feedback, c.Resolve<ICurrencyRateSeachService>(), c.Resolve<ISettingsService>(), c.Resolve<ITradeDatabaseService>(),
                c.Resolve<IInstrumentDatabaseService>(), c.Resolve<IPositionDatabaseService>(), c.Resolve<Common.Services.ICurrencyRateDownloader>(),
                c.Resolve<IAccountDatabaseService>(), c.Resolve<IOrderDatabaseService>() });

        /// <summary>Writes a statement into the account with the steps AddStatement takes after its licence check, passing
        /// setCommissionAlwaysNegative as the worker thread does.</summary>
        public static void Store(IContainer c, AccountExt account, IImportPlugin plugin, ImportContext context, Statement statement)
        {
            var worker = c.Resolve<IImporterWorker>();
            worker.Initialize(plugin, context, ImportService.ImportButton.First, account, true);
            var cache = new ImportCacheWorkingContext(account, c.Resolve<ITradeDatabaseService>(), c.Resolve<IPositionDatabaseService>(), c.Resolve<IInstrumentDatabaseService>(),
                c.Resolve<IAccountDatabaseService>(), c.Resolve<IOrderDatabaseService>());
            foreach (var step in new[] { "RequestConversionRates", "AddTransfers", "UpdateTemporaryTrades", "RemoveKnownData", "ImportData", "AssignPositions" })
            {
                var method = worker.GetType().GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic);
                var args = step == "RequestConversionRates" ? new object[] { statement } : step == "ImportData" ? new object[] { account, statement, cache, true } : new object[] { account, statement, cache };
                try { method.Invoke(worker, args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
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
