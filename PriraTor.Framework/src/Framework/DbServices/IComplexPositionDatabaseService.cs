/*
 * Complex positions group open trades under one underlying symbol. This contract creates them,
 * links them to open trades and queries those links from either side.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Framework.DbServices
{
	public interface IComplexPositionDatabaseService
	{
        IComplexPosition Create(string underlyingSymbol, bool closed, long accountID, long instrumentID);
        IEnumerable<IComplexPosition> GetByAccountID(long accountID);
        IComplexPosition Load(long id);

        /// <summary>
        /// Arguments are openTradeID first, then complexPositionID.
        /// </summary>
        IComplexPosition_X_OpenTradeID Create_X_OpenTradeIDCreate(long openTradeID, long complexPositionID);

        IEnumerable<IComplexPosition_X_OpenTradeID> LoadByOpenTradeID(long openTradeID);
        IEnumerable<IComplexPosition_X_OpenTradeID> LoadByComplexPositionID(long complexPositionID);

        IEnumerable<IComplexPosition_X_OpenTradeID> DeleteByComplexPositionID(long complexPositionID);
    }
}
