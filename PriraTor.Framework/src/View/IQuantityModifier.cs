/*
 * Declares a read-only decimal Percentage for modifying a quantity.
 */
namespace PriraTor.View
{
	public interface IQuantityModifier
	{
		decimal Percentage { get; }
	}
}
