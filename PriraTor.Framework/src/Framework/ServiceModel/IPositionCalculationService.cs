/*
 * Calculates position figures: current and initial risk, stop and target, offsets, points and net
 * P&L to equity. It also offers RecalculateAll, an OrdersChanged hook, and futures rollover either
 * for a whole account or between two positions. None of the methods returns a value.
 */
using PriraTor.Framework.ModelExtension;
using System.Linq;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Framework.ServiceModel
{
    public interface IPositionCalculationService
    {
        void CalculateCurrentRisk(PositionExt pos);
        void CalculateInitialRisk(PositionExt pos);
        void CalculateNetPLToEquity(PositionExt pos);
        void CalculateOffsets(PositionExt pos);
        void CalculatePoints(PositionExt pos);
        void CalculateStopAndTarget(PositionExt pos);
        void OrdersChanged(PositionExt pos);
        void RecalculateAll(PositionExt pos);
        void RolloverFutures(AccountExt account);
        void RolloverFuturesPair(PositionExt from, PositionExt to);
    }
}
