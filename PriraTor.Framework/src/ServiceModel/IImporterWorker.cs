/*
 * Performs one import run. Initialize takes the plugin, context, button and account, optionally in
 * test mode, because Start takes no arguments. AddStatement adds a statement to an account and can
 * force commissions negative.
 */
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.View;

namespace PriraTor.ServiceModel
{
    public interface IImporterWorker
    {
        bool ImportRunning { get; }

        void AddStatement(AccountExt account, Statement statement, 
            bool setCommissionAlwaysNegative);
        void Initialize(IImportPlugin plugin, ImportContext context,
            ImportService.ImportButton button, AccountExt account, 
            bool test = false);
        void Start();
    }
}
