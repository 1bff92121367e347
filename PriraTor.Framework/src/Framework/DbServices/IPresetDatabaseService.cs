/*
 * Stores named, typed presets as byte content.
 */
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Database.Extensibility.Enums;

namespace PriraTor.Framework.DbServices
{
    public interface IPresetDatabaseService
    {
        IPreset Create(string name, PresetType type, byte[] content);

        void
            Delete(IPreset preset);
        
        IPreset Load(long id);
        
        IPreset[] LoadByType(PresetType type);
        
        /// <summary>
        /// Returns an array, so callers must handle zero or several presets matching one type and
        /// name.
        /// </summary>
        IPreset[] LoadByTypeAndName(PresetType type, string name);
        
        void Update(IPreset preset);
    }
}
