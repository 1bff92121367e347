/*
 * A read model of one position for display. It combines the account and currency interfaces with
 * property change notification. It exposes prices, profits, risk figures, dates, tags and bindable
 * child lists, plus access to the underlying position and instrument. It also provides methods
 * that refresh MAE/MFE, risk numbers, spread type and trading plan.
 */
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using System;
using System.ComponentModel;

namespace PriraTor.View
{
    public interface IPositionView : ISupportsAccountID, ISupportsCurrency, INotifyPropertyChanged
    {
        /// <summary>
        /// Ticker, SpreadType, TagsAsString, TagsAsArray, TradingPlan, MAE and MFE are the only
        /// settable members; all others are read-only.
        /// </summary>
        string Ticker { get; set; }
        string Description { get; }
        Decimal AveragePrice { get; }
        Decimal? AverageClosePrice { get; }
        Decimal Commission { get; }
        Decimal CommissionInBase { get; }
        Decimal CommissionPerProfit { get; }
        DateTime? LastTradeDate { get; }
        /// <summary>
        /// Profit, net profit, commission and offset each come in a plain form and an InBase form.
        /// </summary>
        Decimal Profit { get; }
        Decimal ProfitInBase { get; }
        Decimal ProfitPercentage { get; }
        Decimal NetProfit { get; }
        Decimal NetProfitInBase { get; }
        Decimal Offset { get; }
        Decimal OffsetInBase { get; }
        Decimal? Stop { get; }
        Decimal? Target { get; }
        DateTime? ExpirationDate { get; }
        OptionType OptionType { get; }
        InstrumentType Type { get; }
        string SpreadType { get; set; }
        decimal? Points { get; }
        String UnderlyingSymbol { get; }
        decimal Strike { get; }
        Decimal? InitialRisk { get; }
        Decimal? InitialRiskPercent { get; }
        Decimal? CurrentRisk { get; }
        Decimal? CurrentRiskPercent { get; }
        Decimal? RMultiple { get; }
        Decimal? RiskReward { get; }
        string AccountName { get;  }
        Boolean IsOpen { get; }
        decimal Shares { get; }
        bool IsSpecialPosition { get; }
        String TagsAsString { get; set; }
        String[] TagsAsArray { get; set; }
        decimal? NetPLToEquity { get; }
        PositionDirection LongOrShort { get; }
        long OpenTradeID { get; }
        DateTime? EntryDate { get; }
        DateTime? ExitDate { get; }
        /// <summary>
        /// BindingList raises ListChanged when items are added or removed, so UI grids bound to
        /// these lists refresh without extra calls.
        /// </summary>
        BindingList<PTradeView> Trades { get; }
        BindingList<OrderView> Orders { get; }
        BindingList<CashTransactionsView> CashTransactions { get; }
        BindingList<PortfolioView> Portfolios { get; }
        BindingList<LegsView> Legs { get; }
        BindingList<PositionChartBadge> PnLChart { get; }
        BindingList<PayoffDiagramBadge> PayoffDiagram { get; }

        /// <summary>
        /// These methods return the same types as the Position and Instrument properties below.
        /// </summary>
        PositionExt GetPosition();
        InstrumentExt GetInstrument();

        InstrumentExt Instrument { get; }
        PositionExt Position { get; }
        Decimal OpenShares { get; }

        void OrdersChanged();
        long ID { get; }
        string TradingPlan { get; set; }
        DateTime StartDate { get; }
        DateTime? EndDate { get; }
        bool IsClosed { get; }
        Decimal? MAE { get; set;  }
        Decimal? MFE { get; set;  }
        void UpdateMaeMfe();
        void UpdateRiskNumbers();
        void UpdateSpreadType();
        void UpdateTradingPlan();

        /// <summary>
        /// Currency and AccountID repeat base-interface members with the same types; one public
        /// property in an implementing class satisfies both declarations.
        /// </summary>
        String Currency { get; }
        Int64 AccountID { get;  }
        Int32 Positions { get; }
        Decimal WinRate { get; }
    }
}
