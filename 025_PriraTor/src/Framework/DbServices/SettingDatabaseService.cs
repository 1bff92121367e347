/*
 * Exposes Setting persistence as SettingExt objects. The base class's Map converts the Setting
 * returned by Create, GetByName and Ensure. Update and Delete write back using the extension's ID,
 * and for Update also its name and value.
 */
using System;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.ObjectModel;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    class SettingDatabaseService : ServiceBaseWithAutoMapper<Setting, SettingExt>, ISettingDatabaseService
    {
        public SettingDatabaseService(IAutoMapperService autoMapperService)
            : base(autoMapperService)
        {

        }

        public SettingExt Create(string name, string asciiValue)
        {
            // The stored row is created from the name and ASCII value, and the caller gets the
            // mapped SettingExt.
            return Map(Setting.Create(name, asciiValue));
        }

        public void Update(SettingExt setting)
        {
            // Only the name and value are written, keyed by the setting's ID.
            Setting.Update(setting.ID, setting.Name, setting.Value);
        }

        public SettingExt GetByName(String name)
        {
            return Map(Setting.GetByName(name));
        }

        public SettingExt Ensure(String name)
        {
            // The setting returned by Setting.Ensure for the name is mapped to SettingExt.
            return Map(Setting.Ensure(name));
        }

        public void Delete(SettingExt setting)
        {
            Setting.Delete(setting.ID);
        }
    }
}
