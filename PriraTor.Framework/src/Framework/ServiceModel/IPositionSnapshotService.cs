/*
 * Produces position snapshots, meaning a position's state at given dates, for an account. Single
 * snapshots and sequences can be built from a position or from an instrument with its trades.
 * Spread snapshots already grouped by date can be merged. A standalone helper computes unrealized
 * profit from shares, average price, last price and a multiplier.
 */
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;
using System;

using PriraTor.View;
namespace PriraTor.Framework.ServiceModel
{
    public interface IPositionSnapshotService
    {
        decimal CalculateUnrealizedProfit(decimal shares, decimal averagePrice, 
            decimal lastPrice, decimal multiplier);
        PositionSnapshot GetSnapshot(AccountExt account, PositionExt position, 
            System.DateTime date, IQuantityModifier quantityModifier = null);
        /// <summary>
        /// This overload needs an explicit quantity modifier and an open-position flag, and has no
        /// merge option; getPrice is optional.
        /// </summary>
        IEnumerable<PositionSnapshot> GetSnapshots(AccountExt account, 
            InstrumentExt instrument, IPTrade[] pTrades, IQuantityModifier quantityModifier, 
            bool openPositionMode, Func<System.DateTime, TradeInfo, decimal> getPrice = null);
        /// <summary>
        /// mergeSnapshots defaults to true; the quantity modifier and price function both default
        /// to null.
        /// </summary>
        IEnumerable<PositionSnapshot> GetSnapshots(AccountExt account, PositionExt position, 
            IEnumerable<System.DateTime> enumDate, bool mergeSnapshots = true, 
            IQuantityModifier quantityModifier = null, 
            Func<System.DateTime, TradeInfo, decimal> getPrice = null);
        /// <summary>
        /// Takes snapshots already keyed by date and returns one merged sequence for option spreads
        /// on the instrument.
        /// </summary>
        IEnumerable<PositionSnapshot> MergeSnapshotsOptionSpreads(AccountExt account, 
            InstrumentExt instrument, Dictionary<System.DateTime, List<PositionSnapshot>> 
            snapshotDict);
    }
}
