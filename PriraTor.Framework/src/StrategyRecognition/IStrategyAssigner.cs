/*
 * Recognizes option strategies and turns them into complex positions. It finds candidates per
 * underlying symbol and account, and assigns standard, custom or hedge strategies. It creates
 * complex positions from helpers, adjusts or breaks them up, restores earlier assignments and
 * names spread types.
 */
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.StrategyRecognition;

namespace PriraTor.StrategyRecognition
{
    public interface IStrategyAssigner
    {
        void AdjustComplexPosition(PositionExt pos, PositionExt[] adjustments);
        List<ComplexPositionHelper> AssignCustomStrategy(PositionExt[] positions);
        List<ComplexPositionHelper> AssignHedgeStrategy(PositionExt[] positions);
        /// <summary>
        /// Overloads come with and without an account, both here and for RestoreAssignedStrategies.
        /// </summary>
        List<ComplexPositionHelper> AssignStrategies();
        List<ComplexPositionHelper> AssignStrategies(AccountExt account);
        void BreakUpComplexPosition(PositionExt pos);
        PositionExt CreateComplexPosition(ComplexPositionHelper cpHelper);
        void CreateComplexPositions(List<ComplexPositionHelper> complexPositions);
        IEnumerable<ComplexPositionHelper> GetStrategyCandidates(string underlyingSymbol,
            List<PositionExt> positions, long accountID);
        void RestoreAssignedStrategies();
        void RestoreAssignedStrategies(AccountExt account);
        string GetStrategyName(SpreadType spreadType);
    }
}
