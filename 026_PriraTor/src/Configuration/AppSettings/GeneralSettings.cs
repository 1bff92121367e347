/*
 * Exposes one boolean application setting through the settings interface, reading it straight from
 * the shared user settings store and saving the whole store each time it is written.
 */
using System;
using PriraTor.Common.Settings;
using PriraTor.Winforms.Util.Properties;


namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    class GeneralSettings : IGeneralSettings
    {
        public bool ShowSpecialImportModules
        {
            get
            {
                return global::PriraTor.Winforms.Util.Properties.Settings.Default.ShowSpecialImportModules;
            }
            set
            {
                global::PriraTor.Winforms.Util.Properties.Settings.Default.ShowSpecialImportModules = value;
                global::PriraTor.Winforms.Util.Properties.Settings.Default.Save();
            }
        }
    }
}
