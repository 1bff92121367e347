/*
 * Runs imports through plugin views. It lists them, finds one by ID, shows its setup, starts an
 * import for an account from a button, and reports whether an import is running.
 */
using PriraTor.Framework.ModelExtension;

namespace PriraTor.ServiceModel
{
    public interface IImportService
    {
        ImportPluginView[] ImportPluginViews { get; }
        bool ImportRunning { get; }
        void DoImport(AccountExt account, ImportPluginView plugin, 
            ImportService.ImportButton button);
        ImportPluginView GetImportPluginByID(string id);
        void ShowSetup(AccountExt account, ImportPluginView plugin);
    }
}
