/*
 * Declares an empty class that has no members or behavior.
 */
namespace PriraTor.Framework.Utils
{
    public class SerializationSurrogate
    {
    }
}
