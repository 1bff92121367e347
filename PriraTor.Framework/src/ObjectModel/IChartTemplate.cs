/*
 * A named chart template whose content is kept as a raw byte array and saved or removed through
 * IEntityBase.
 */
using PriraTor.ObjectModel;
namespace PriraTor.Database.Extensibility.Model
{
    public interface IChartTemplate : IEntityBase
    {
        /// <summary>
        /// Template Xml representation
        /// </summary>
        byte[] Content { get; set; }

        /// <summary>
        /// Name of the template
        /// </summary>
        string Name { get;}
    }
}
