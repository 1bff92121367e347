/*
 * Declares storage operations for named settings held as SettingExt: create with an ASCII value,
 * look up by name, update and delete.
 */
namespace PriraTor.Framework.DbServices
{
    using PriraTor.Database.Extensibility.Extensions;
    using PriraTor.Framework.ModelExtension;

	public interface ISettingDatabaseService
	{
		SettingExt Create(string name, string asciiValue);

		SettingExt Ensure(string name);

		SettingExt GetByName(string name);

		void Delete(SettingExt setting);

		void Update(SettingExt setting);
	}
}
