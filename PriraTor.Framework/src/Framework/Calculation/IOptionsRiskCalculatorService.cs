/*
 * Produces the profit and loss curve of an options position as risk points.
 */
using System.Collections.Generic;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation
{
    public interface IOptionsRiskCalculatorService
    {
        IEnumerable<OptionsRisk> GetPnLCurve(PositionExt position);
    }
}
