/*
 * Defines why a position changed, together with the application-wide change notifications. Every
 * Before event has a matching change event, and only assigned documents lack a Before event. The
 * Raise methods are the entry points for these notifications; some overloads take a recalculate
 * flag, and instrument and position raises carry IDs.
 */
using System;

namespace PriraTor.ServiceModel
{
    /// <summary>
    /// Only five distinct values exist: All is 0, MaeMfe 1, Risk 2, SpreadType 3 and TradingPlan 4;
    /// every later name is an alias sharing one of those values.
    /// </summary>
    public enum PositionChangeReason
    {
        All,
        MaeMfe,
        Risk,
        SpreadType,
        TradingPlan,
        /// <summary>
        /// Aliases compare equal to their target, so RiskNumberChanged equals Risk. A switch cannot
        /// list both as case labels, and ToString may print either name.
        /// </summary>
        MaeMfeRecalculated = MaeMfe,
        StrategyModified = SpreadType,
        CashTransactionCategoryChanged = All,
        CleanUp = MaeMfe,
        RiskNumberChanged = Risk,
        SpreadTypeChanged = SpreadType,
        NewTradingPlanAssigned = SpreadType,
        TradingPlanChanged = TradingPlan,
        TradingPlanDeleted = TradingPlan,
    }

    public interface IUpdateService
    {
        event EventHandler<EventArgs> AccountsChangedOnUI;
        event EventHandler<EventArgs> AssignedDocsChanged;
        event EventHandler<EventArgs> BeforeAccountsChanged;
        event EventHandler<EventArgs> BeforeCashTransactionsChanged;
        event EventHandler<EventArgs> BeforeEquityChanged;
        event EventHandler<EventArgs> BeforeFiltersChanged;
        event EventHandler<EventArgs> BeforeInstrumentsChanged;
        event EventHandler<EventArgs> BeforeOrdersChanged;
        /// <summary>
        /// Position events use PositionsChangedEventArgs and InstrumentsChanged uses
        /// InstrumentChangedEventArgs; all other events pass plain EventArgs.
        /// </summary>
        event EventHandler<PositionsChangedEventArgs> BeforePositionsChanged;
        event EventHandler<EventArgs> BeforeSettingsChanged;
        event EventHandler<EventArgs> BeforeTradesChanged;
        event EventHandler<EventArgs> CashTransactionsChanged;
        event EventHandler<EventArgs> EquityChanged;
        event EventHandler<EventArgs> FiltersChanged;
        event EventHandler<InstrumentChangedEventArgs> InstrumentsChanged;
        event EventHandler<EventArgs> OrdersChangedOnUI;
        event EventHandler<PositionsChangedEventArgs> PositionsChanged;
        event EventHandler<EventArgs> SettingsChangedOnUI;
        event EventHandler<EventArgs> TradesChanged;

        void RaiseAccountsChanged();
        void RaiseAssignedDocChanged();
        void RaiseCashTransactionsChanged();
        void RaiseCashTransactionsChanged(bool recalculate);
        void RaiseEquityChanged();
        void RaiseEquityChanged(bool recalculate);
        void RaiseFilterChanged();
        /// <summary>
        /// Both ID arrays default to null.
        /// </summary>
        void RaiseInstrumentsChanged(long[] updatedIDs = null, long[] deletedIDs = null);
        void RaiseOrdersChanged();
        void RaiseOrdersChanged(bool recalculatePositions);
        void RaisePositionChanged(PositionChangeReason reason, long positionId);
        /// <summary>
        /// One reason applies to every ID in the array.
        /// </summary>
        void RaisePositionChangedMultiple(PositionChangeReason reason, long[] positionId);
        void RaisePositionsChanged();
        void RaiseSettingsChanged();
        void RaiseTradesChanged();
    }
}
