/*
 * Two outcomes for a mapping case: skip it or report an error.
 */
namespace CookComputing.XmlRpc
{
    public enum MappingAction
    {
        Ignore,
        Error
    }
}
