// Picks the import module of an account (Import → Select import module); its items also list the modules in the setup wizard.
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

/// <summary>
/// Lists every import plugin view of the import service, preselects the account's current module
/// and leaves the choice to be read through GetSelectedModule after OK; Settings opens the selected
/// module's setup while the dialog stays open.
/// </summary>
internal sealed class ImportDialog : XtraForm
{
    internal sealed class ImportModuleItem
    {
        public ImportModuleItem(ImportPluginView module)
        {
            Module = module;
        }

        public ImportPluginView Module { get; private set; }

        public override string ToString()
        {
            return Module.ToString();
        }
    }

    private readonly ListBoxControl listBoxModules = new ListBoxControl();

    public ImportDialog(AccountExt account, IImportService importService)
    {
        foreach (ImportPluginView module in importService.ImportPluginViews)
        {
            listBoxModules.Items.Add(new ImportModuleItem(module));
            // If several modules carry the account's ID the last one stays selected; if none does,
            // nothing is selected.
            if (module.ID == account.ImporterModule)
                listBoxModules.SelectedIndex = listBoxModules.Items.Count - 1;
        }
        // DialogResult.None keeps the dialog open after the setup window.
        SimpleButton settingsButton = DialogLayout.Button("Settings...", DialogResult.None);
        settingsButton.Click += (sender, e) =>
        {
            // Ignored when nothing is selected or the module has no setup.
            if (GetSelectedModule() != null && GetSelectedModule().HasSetup)
                importService.ShowSetup(account, GetSelectedModule());
        };
        // Buttons flow right to left: Cancel ends up rightmost, then OK, then Settings.
        DialogLayout.Arrange(this, "Select import module: " + account.Name, listBoxModules,
            DialogLayout.Button("Cancel", DialogResult.Cancel), DialogLayout.Button("OK", DialogResult.OK), settingsButton);
    }

    public ImportPluginView GetSelectedModule()
    {
        ImportModuleItem item = listBoxModules.SelectedItem as ImportModuleItem;
        // Null when no module is selected, also after OK.
        return item == null ? null : item.Module;
    }
}
