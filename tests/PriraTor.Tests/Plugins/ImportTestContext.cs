using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace PriraTor.Tests.Plugins
{
    /// <summary>
    /// Runs a file importer as the host does (Initialize, then DoImport) with simple doubles of the
    /// context services; the file dialog is answered with the given statement file.
    /// </summary>
    public static class ImportTestContext
    {
        public static List<Statement> Import(IImportPlugin plugin, string fileContent, string extension, ImportButton button = ImportButton.First)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(path, fileContent, new UTF8Encoding(false));
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var context = new ImportContext(new SecureContainer(), new Database(), null, new Feedback(path), null);
                plugin.Initialize(context);
                return plugin.DoImport(context, button);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        private class Feedback : IFeedbackService
        {
            private readonly string _file;
            public Feedback(string file) { _file = file; }
            public void AddStatusText(string message, MessageType messageType) { }
            public void AddStatusText(string message, MessageType messageType, MessageCategory category) { }
            public void ReportProgress(string prefix, int all, int current) { }
            public void StartProgress() { }
            public void EndProgress() { }
            public void ShowMessage(string message) { }
            public DialogResultEx ShowMessage(string message, string caption, MessageBoxButtonsEx buttons, MessageBoxIconEx icon) => DialogResultEx.Cancel;
            public void ShowExceptionMessage(Exception ex) { }
            public CultureInfo GetUICulture() => CultureInfo.CurrentCulture;
            public void MarshallToUIThread(Action action) => action();
            public T MarhsallToUIThreadSync<T>(Func<T> func) => func();
            public void ShowHelp(string helpKey) { }
            public DialogResult ShowForm(Form form) => DialogResult.Cancel;

            public DialogResult ShowDialog(CommonDialog dialog)
            {
                ((FileDialog)dialog).FileName = _file;
                return DialogResult.OK;
            }
        }

        private class SecureContainer : ISecuredContainer
        {
            private readonly Dictionary<string, string> _data = new Dictionary<string, string>();
            public void AddData(string key, string data) => _data[key] = data;
            public string GetData(string key) => _data.TryGetValue(key, out var value) ? value : null;
            public bool GetBool(string key) => false;
            public void SetBool(string key, bool data) { }
            public decimal GetDecimal(string key) => 0;
            public void SetDecimal(string key, decimal data) { }
        }

        private class Database : IImportDatabaseService
        {
            public decimal GetConversionRate(string currency) => 1;
            public DateTime GetLastImportDate() => DateTime.MinValue;
            public string GetBaseCurrency() => "USD";
            public string GetAccountID() => "TEST";
            public long GetID() => 1;
            public DateTime? GetLastEODPriceDate(IHistoricalInstrument instrument) => null;
            public Statement.Trade GetTradeByTransactionId(string transactionID) => null;
            public IHistoricalInstrument[] GetInstrumentsByUnderlyingSymbol(string symbol) => new IHistoricalInstrument[0];
            public IHistoricalInstrument[] GetInstrumentsWithoutMultiplier(string ticker, string currency, InstrumentType instrument) => new IHistoricalInstrument[0];
            public IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, string exchange) => null;
            public bool DoesInstrumentExist(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, string exchange) => false;
            public IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, long underlyingInstrumentID, string exchange) => null;
        }
    }
}
