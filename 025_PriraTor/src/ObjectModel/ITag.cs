/*
 * Describes a tag as an entity whose only own member is a settable name.
 */
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Tag
    /// </summary>
    public interface ITag : IEntityBase
    {
        string Name { get; set; }
    }
}
