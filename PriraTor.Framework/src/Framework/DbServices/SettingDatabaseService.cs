/*
 * Exposes stored settings to extensions by calling the static Setting persistence methods and
 * turning each returned Setting into a SettingExt through the base class's Map. Update is the
 * exception: it writes the extension object's ID, name and value straight back.
 */
using System;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
	public class SettingDatabaseService : ServiceBaseWithAutoMapper<Setting, SettingExt>, ISettingDatabaseService
	{
		public SettingExt Create(string name, string asciiValue)
		{
			return Map(Setting.Create(name, asciiValue));
		}

		public void Update(SettingExt setting)
		{
			Setting.Update(setting.ID, setting.Name, setting.Value);
		}

		public SettingExt GetByName(String name)
		{
			return Map(Setting.GetByName(name));
		}

		public SettingExt Ensure(string name)
		{
			return Map(Setting.Ensure(name));
		}
	}
}
