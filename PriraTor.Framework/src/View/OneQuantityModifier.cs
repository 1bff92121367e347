/*
 * Quantity modifier whose Percentage is always 1.0, shared through the static One field.
 */
namespace PriraTor.View
{
    public class OneQuantityModifier : IQuantityModifier
    {
        public static IQuantityModifier One = new OneQuantityModifier();

        public decimal Percentage { get { return 1.0m; } }
    }
}
