/*
 * Rebuilds how trades are grouped into positions at several scopes: one instrument, an account
 * with given instruments, an account with an underlying symbol, a whole account, or everything.
 * Five of the eight repartition methods take a destroy flag. RemoveFirstCloseFlagTrades returns a
 * sequence from a trade array.
 */
using PriraTor.Framework.ModelExtension;
using System.Collections.Generic;

namespace PriraTor.Framework.PositionAssignment
{
    public interface IPositionAssignmentService
    {
        IEnumerable<TradeExt> RemoveFirstCloseFlagTrades(TradeExt[] trades);
        void RepartitionPositionsAllByAccountAndInstruments(AccountExt account, InstrumentExt[] instruments);
        void RepartitionPositionsAllByAccountAndUnderlyingSymbol(AccountExt account, string underlyingSymbol, bool destroy);
        void RepartitionPositionsAllByAccount(AccountExt account, bool destroy);
        void RepartitionPositions(bool destroy, InstrumentExt instrument);
        void RepartitionPositions(InstrumentExt instrument);
        void RepartitionPositionsAll();
        void RepartitionPositionsAll(bool destroy);
        void RepartitionPositionsForAnAccount(bool destroy, AccountExt account, InstrumentExt instrument);
    }
}
