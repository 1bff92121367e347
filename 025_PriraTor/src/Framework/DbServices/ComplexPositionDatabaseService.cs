/*
 * Passes complex-position calls straight to the data classes, with no caching. A complex position
 * is one row, created for an account and instrument with an underlying symbol and a closed flag.
 * Its link rows join it to open trade IDs through ComplexPosition_X_OpenTradeID, so a trade's
 * complex positions are found through those links.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class ComplexPositionDatabaseService : IComplexPositionDatabaseService
    {
        public IComplexPosition Create(string underlyingSymbol, bool closed, long accountID, long instrumentID)
        { return ComplexPosition.Create(underlyingSymbol, closed, accountID, instrumentID); }

        public IComplexPosition Load(long id)
        { return ComplexPosition.Load(id); }

        public IEnumerable<IComplexPosition> GetByAccountID(long accountID)
        { return ComplexPosition.GetByAccountID(accountID); }

        /// <summary>
        /// Creates one link row joining an open trade to an existing complex position.
        /// </summary>
        public IComplexPosition_X_OpenTradeID Create_X_OpenTradeIDCreate(long openTradeID, long complexPositionID)
        { return ComplexPosition_X_OpenTradeID.Create(openTradeID, complexPositionID); }

        /// <summary>
        /// Returns the link rows for one open trade, one row per complex position it belongs to.
        /// </summary>
        public IEnumerable<IComplexPosition_X_OpenTradeID> LoadByOpenTradeID(long openTradeID)
        { return ComplexPosition_X_OpenTradeID.LoadByOpenTradeID(openTradeID); }

        public IEnumerable<IComplexPosition_X_OpenTradeID> LoadByComplexPositionID(long complexPositionID)
        { return ComplexPosition_X_OpenTradeID.LoadByComplexPositionID(complexPositionID); }

        /// <summary>
        /// Removes the link rows of one complex position. The position row itself is not touched by
        /// this call.
        /// </summary>
        public IEnumerable<IComplexPosition_X_OpenTradeID> DeleteByComplexPositionID(long complexPositionID)
        { return ComplexPosition_X_OpenTradeID.DeleteByComplexPositionID(complexPositionID); }
    }
}
