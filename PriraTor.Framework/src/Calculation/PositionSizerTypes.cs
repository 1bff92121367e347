/*
 * Names the three position sizing modes: fixed size, fixed amount and percent risk.
 */
namespace PriraTor.Calculation
{
    public enum PositionSizerTypes
    {
        FixedSize,
        FixedAmount,
        PercentRisk,
    }
}
