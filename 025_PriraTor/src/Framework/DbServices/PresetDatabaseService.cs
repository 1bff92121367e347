/*
 * Passes preset operations straight to the static Preset methods, returning their IPreset results
 * with no caching or mapping. Presets are looked up by ID, by type, or by type and name, and
 * Delete uses only the preset's ID.
 */
using System;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class PresetDatabaseService : IPresetDatabaseService
    {
        public IPreset Create(string name, PresetType type, byte[] content)
        {
            return PriraTor.ObjectModel.Preset.Create(name, type, content);
        }

        public void Update(IPreset preset)
        {
            // Flags is cast to int for the static Update. The other fields are passed as they are,
            // keyed by preset.ID.
            PriraTor.ObjectModel.Preset.Update(preset.ID, preset.Name, preset.Type, preset.Content, (int)preset.Flags);
        }

        public IPreset Load(long id)
        {
            return PriraTor.ObjectModel.Preset.Load(id);
        }

        public IPreset[] LoadByType(PresetType type)
        {
            // Returns the array from Preset.LoadByType unchanged; this wrapper does not filter or
            // sort it.
            return PriraTor.ObjectModel.Preset.LoadByType(type);
        }

        public IPreset[] LoadByTypeAndName(PresetType type, String name)
        {
            return PriraTor.ObjectModel.Preset.LoadByTypeAndName(type, name);
        }

        public void Delete(IPreset preset)
        {
            PriraTor.ObjectModel.Preset.Delete(preset.ID);
        }
    }
}
