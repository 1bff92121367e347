/*
 * Quantity modifier backed by a virtual account's position link; it reads that link's Percentage
 * on every access instead of copying it.
 */
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.View
{
    public class QuantityModifier : IQuantityModifier
    {
        public static IQuantityModifier One = new OneQuantityModifier();

        private readonly IVirtualAccount_X_Positions virtualPosition;

        public QuantityModifier(IVirtualAccount_X_Positions virtualPosition)
        {
            this.virtualPosition = virtualPosition;
        }

        public decimal Percentage { get { return virtualPosition.Percentage; } }
        public static IQuantityModifier Create(IVirtualAccount_X_Positions virtualPosition)
        {
            // A null link gives the shared One, whose Percentage is 1.0.
            return (virtualPosition == null) ? One : new QuantityModifier(virtualPosition);
        }
    }
}
