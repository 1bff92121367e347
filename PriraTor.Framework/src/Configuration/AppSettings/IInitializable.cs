/*
 * Lets a component set itself up from the settings service.
 */
using PriraTor.ServiceModel;

namespace PriraTor.Configuration.AppSettings
{
    public interface IInitializable
    {
        void Initialize(ISettingsService settingsService);
    }
}
