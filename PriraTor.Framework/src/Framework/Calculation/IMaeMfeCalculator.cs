/*
 * Computes MAE and MFE for a position, optionally within a given account; by default it updates
 * and does not force a recalculation.
 */
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation
{
    public interface IMaeMfeCalculator
    {
        void Calculate(AccountExt account, PositionExt position, bool update = true, bool forceRecalculation = false);
        void Calculate(PositionExt position, bool update = true, bool forceRecalculation = false);
    }
}
