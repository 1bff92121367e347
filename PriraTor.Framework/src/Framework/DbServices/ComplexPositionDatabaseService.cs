/*
 * Manages multi-leg positions and the link records that tie open trades to them, forwarding every
 * call to the ComplexPosition and ComplexPosition_X_OpenTradeID classes. A position is created for
 * one account and instrument, with an underlying symbol and a closed flag. Trades are then
 * attached by creating one link per open trade. Links can be read from either side and removed
 * together for one position.
 */
using System.Collections.Generic;

using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;

namespace PriraTor.Framework.DbServices
{
    public class ComplexPositionDatabaseService : IComplexPositionDatabaseService
    {
        public IComplexPosition Create(string underlyingSymbol, bool closed, long accountID, long instrumentID)
        {
            return ComplexPosition.Create(underlyingSymbol, closed, accountID, instrumentID);
        }

        public IComplexPosition Load(long id)
        {
            return ComplexPosition.Load(id);
        }

        public IEnumerable<IComplexPosition> GetByAccountID(long accountID)
        {
            return ComplexPosition.GetByAccountID(accountID);
        }

        /// <summary>
        /// The open trade ID comes first, then the position ID.
        /// </summary>
        public IComplexPosition_X_OpenTradeID Create_X_OpenTradeIDCreate(long openTradeID, long complexPositionID)
        {
            return ComplexPosition_X_OpenTradeID.Create(openTradeID, complexPositionID);
        }

        public IEnumerable<IComplexPosition_X_OpenTradeID> LoadByOpenTradeID(long openTradeID)
        {
            return ComplexPosition_X_OpenTradeID.SelectByOpenTradeID(openTradeID);
        }

        public IEnumerable<IComplexPosition_X_OpenTradeID> LoadByComplexPositionID(long complexPositionID)
        {
            return ComplexPosition_X_OpenTradeID.SelectByComplexPositionID(complexPositionID);
        }

        /// <summary>
        /// Removes every link of the given position and returns the link records the delete call
        /// yields; the position record itself is not deleted by this method.
        /// </summary>
        public IEnumerable<IComplexPosition_X_OpenTradeID> DeleteByComplexPositionID(long complexPositionID)
        {
            return ComplexPosition_X_OpenTradeID.DeleteByComplexPositionID(complexPositionID);
        }
    }
}
