/*
 * Describes a tag entity whose only own member is a settable name.
 */
namespace PriraTor.ObjectModel
{
	using PriraTor.Database.Extensibility.Model;
	using PriraTor.Database.Extensibility.Services;

	using PriraTor.Framework.DbServices;
    using PriraTor.ServiceModel;

    //-------------------------------------------------------------------

	public interface ITag : IEntityBase
	{
		string Name { get; set; }
	}
}
