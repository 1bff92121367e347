/*
 * Marks objects that expose their currency as a string.
 */
namespace PriraTor.View
{
    public interface ISupportsCurrency
    {
        string Currency { get; }
    }
}
