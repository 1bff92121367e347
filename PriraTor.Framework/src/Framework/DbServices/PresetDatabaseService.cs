/*
 * Creates, updates, loads and deletes saved presets by forwarding to the static Preset entity.
 * Presets are found by ID, by type, or by type and name, and their content is kept as bytes.
 */
using System;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Entities;

namespace PriraTor.Framework.DbServices
{
    public class PresetDatabaseService : IPresetDatabaseService
    {
        #region IPresetDatabaseService Members

        public IPreset Create(string name, PresetType type, byte[] content)
        {
            return Preset.Create(name, type, content);
        }

        public void Update(IPreset preset)
        {
            // Flags are passed as an integer, and every field is rewritten for the given ID.
            Preset.Update(preset.ID, preset.Name, preset.Type, preset.Content, (int)preset.Flags);
        }

        public IPreset Load(long id)
        {
            return Preset.Load(id);
        }

        public IPreset[] LoadByType(PresetType type)
        {
            return Preset.LoadByType(type);
        }

        public IPreset[] LoadByTypeAndName(PresetType type, string name)
        {
            // Returns an array, so a single type and name can yield several presets.
            return Preset.LoadByTypeAndName(type, name);
        }

        public void Delete(IPreset preset)
        {
            // Only the ID is used to delete.
            Preset.Delete(preset.ID);
        }

        #endregion
    }
}
