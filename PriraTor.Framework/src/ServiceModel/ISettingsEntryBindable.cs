/*
 * Lets an object be bound to a settings entry.
 */
using PriraTor.Common.Settings;

namespace PriraTor.ServiceModel
{
    public interface ISettingsEntryBindable
    {
        ISettingsEntry Entry { get; set; }
    }
}
