/*
 * A named chart template whose content is kept as a raw byte array and saved or removed through
 * IEntityBase.
 */
namespace PriraTor.ObjectModel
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
