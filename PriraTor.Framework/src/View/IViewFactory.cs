/*
 * Declares the single contract for turning account, trade, position, equity, instrument, order,
 * portfolio and trading-plan data into view objects. Most kinds come as a per-item method, a
 * sequence method and a method returning a BindingList, whose ListChanged notifications let bound
 * UI controls follow additions and removals. Several builders also take a quantity modifier, a
 * date or an account so one source object can yield different views.
 */
namespace PriraTor.View
{
    using Autofac;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using PriraTor.Common.Interfaces;
    using PriraTor.Database;
    using PriraTor.Database.Extensibility.Extensions;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Framework;
    using PriraTor.Framework.ModelExtension;
    using PriraTor.Framework.StrategyRecognition;
    using PriraTor.ObjectModel;

    public interface IViewFactory
    {
        IEnumerable<AccountView> CreateAccountView(IEnumerable<AccountExt> accounts);
        BindingList<AccountView> CreateAccountViewBindingList(IEnumerable<AccountExt> accounts);
        /// <summary>
        /// Overloads differ only by the date argument, so callers without a date use the second
        /// form.
        /// </summary>
        BindingList<PTradeView> CreatePTradeViewBindingList(IEnumerable<IPTrade> trades, DateTime date, IQuantityModifier quantityModifier);
        BindingList<PTradeView> CreatePTradeViewBindingList(IEnumerable<IPTrade> trades, IQuantityModifier quantityModifier);

        IEnumerable<CashTransactionsView> CreateCashTransactionsView(IEnumerable<CashTransactionExt> cashTransactions);
        BindingList<CashTransactionsView> CreateCashTransactionsViewBindingList(IEnumerable<CashTransactionExt> cashTransactions);
        ComplexPositionHelperView CreateComplexPositionHelperView(ComplexPositionHelper position);
        IEnumerable<ComplexPositionHelperView> CreateComplexPositionHelperView(IEnumerable<ComplexPositionHelper> positions);
        BindingList<ComplexPositionHelperView> CreateComplexPositionHelperViewBindingList(IEnumerable<ComplexPositionHelper> positions);

        IEnumerable<EquityView> CreateEquityView(IEnumerable<IEquity> equityList, IEnumerable<CashTransactionExt> cashTransactions);
        /// <summary>
        /// previousElement and ctOffset default to null and 0, so a standalone equity view can be
        /// built without neighbouring data; the sequence overloads take cash transactions instead.
        /// </summary>
        EquityView CreateEquityView(IEquity equity, IEquity previousElement = null, decimal ctOffset = 0);
        BindingList<EquityView> CreateEquityViewBindingList(IEnumerable<IEquity> equityList, IEnumerable<CashTransactionExt> cashTransactions);

        IEnumerable<InstrumentView> CreateInstrumentView(IEnumerable<InstrumentExt> instruments);
        InstrumentView CreateInstrumentView(InstrumentExt instrument);
        BindingList<InstrumentView> CreateInstrumentViewBindingList(IEnumerable<InstrumentExt> instruments);

        /// <summary>
        /// The price data provider is optional and defaults to null, so callers without chart data
        /// may omit it.
        /// </summary>
        OpenPositionView CreateOpenPositionView(PositionExt position, PositionSnapshot snapshot, IQuantityModifier quantityModifier, AccountExt account, IStockChartDataProvider priceDataProvider = null);
        /// <summary>
        /// Unlike the other list builders, this one wraps views that are already built rather than
        /// source objects.
        /// </summary>
        BindingList<OpenPositionView> CreateOpenPositionViewBindingList(IEnumerable<OpenPositionView> positions);

        IEnumerable<OrderView> CreateOrderView(IEnumerable<IOrder> orders);
        /// <summary>
        /// The BindingList form needs an instrument that the plain sequence form does not take.
        /// </summary>
        BindingList<OrderView> CreateOrderViewBindingList(IEnumerable<IOrder> orders, InstrumentExt instrument);

        IEnumerable<PortfolioView> CreatePortfolioView(IEnumerable<IVirtualAccount_X_Positions> virtualPositions);
        PortfolioView CreatePortfolioView(IVirtualAccount_X_Positions virtualPos);
        BindingList<PortfolioView> CreatePortfolioViewBindingList(IEnumerable<IVirtualAccount_X_Positions> virtualPositions);
        /// <summary>
        /// accountId defaults to -1 when omitted; openPositionsMode and dateEnd must always be
        /// supplied here.
        /// </summary>
        IEnumerable<IPositionView> CreatePositionView(IEnumerable<PositionExt> positions, DateTime dateEnd, bool openPositionsMode, long accountId = -1);
        PositionView CreatePositionView(PositionExt position, IQuantityModifier quantityModifier, IEquity equity, AccountExt account);
        BindingList<IPositionView> CreatePositionViewBindingList(IEnumerable<PositionExt> positions, DateTime dateEnd, bool openPositionsMode = false, long accountId = -1);
        /// <summary>
        /// This overload takes neither a date nor an open-positions flag, only the account id.
        /// </summary>
        BindingList<IPositionView> CreatePositionViewBindingList(IEnumerable<PositionExt> positions, long accountId);

        IEnumerable<PTradeView> CreatePTradeView(IEnumerable<IPTrade> trades, IQuantityModifier quantityModifier);
        IEnumerable<TradeView> CreateTradeView(IEnumerable<TradeExt> trades);
        TradeView CreateTradeView(TradeExt trade);
        BindingList<TradeView> CreateTradeViewBindingList(IEnumerable<TradeExt> trades);

        TradingPlanLineDefinitionView CreateTradingPlanLineDefinitionView(ITradingPlanLineDefinition line);
        /// <summary>
        /// Returns a dedicated list type rather than a BindingList, and is keyed by the owning
        /// trading plan's id.
        /// </summary>
        TradingPlanLineDefinitionViewBindingList CreateTradingPlanLineDefinitionViewBindingList(IEnumerable<ITradingPlanLineDefinition> elements, long tradingPlanID);
        TradingPlanView CreateTradingPlanView(ITradingPlan line);
        BindingList<TradingPlanView> CreateTradingPlanViewBindingList(IEnumerable<ITradingPlan> elements);
        /// <summary>
        /// Builds legs from an existing position view, not from source data, using the account,
        /// quantity modifier and open-position flag.
        /// </summary>
        BindingList<LegsView> GenerateLegs(AccountExt account, IPositionView position, IQuantityModifier qm, bool openPosition);
    }
}
