// Flag and kind enums of the journal's entities (PriraTor.Database.Extensibility.Enums), written from their callers;
// numbers follow the nested enums of PriraTor.Framework's entities where those exist. Spellings of one value are aliases.
using System;

namespace PriraTor.Database.Extensibility.Enums
{
    /// <summary>
    /// Bit flags, so one trade can carry several at once: Hidden and Open together make 0x5.
    /// </summary>
    [Flags]
    public enum TradeFlag
    {
        None = 0, Hidden = 0x1, Temporary = 0x2, Open = 0x4, AutoHidden = 0x8,
        /// <summary>
        /// OptionsExecised is the same bit as OptionsExercised, not a separate flag.
        /// </summary>
        OptionsExercised = 0x10, OptionsExecised = OptionsExercised, ReinvestedDividend = 0x20, FakeTrade = 0x40
    }

    /// <summary>
    /// Only two values exist: every selling spelling is 0 and every buying one is 1, and ShortCover
    /// counts as a buy.
    /// </summary>
    public enum TradeDirection { Sell = 0, Short = Sell, short_ = Sell, Buy = 1, Long = Buy, long_ = Buy, Bought = Buy, ShortCover = Buy }

    /// <summary>
    /// A plain enum, not flags: each value is a single state from 0 to 5 and values are not
    /// combined.
    /// </summary>
    public enum OpenCloseFlag { None = 0, Open = 1, Close = 2, NA = 3, CloseLong = 4, CloseShort = 5 }

    /// <summary>
    /// NoUpdate and IgnoreUpdateHistory are the same bit 0x4, as are the two WatchList spellings.
    /// </summary>
    [Flags]
    public enum InstrumentFlag { None = 0, Benchmark = 0x1, WatchList = 0x2, Watchlist = WatchList, NoUpdate = 0x4, IgnoreUpdateHistory = NoUpdate, IgnorePrices = 0x8 }

    /// <summary>
    /// Combinable bits: an account that is both Master and Test stores 0x3.
    /// </summary>
    [Flags]
    public enum AccountFlag { None = 0, Master = 0x1, Test = 0x2, Consolidate = 0x4, RolloverFutures = 0x8, AutoGenerateTotalEquity = 0x10, Virtual = 0x20, ExludeImport = 0x40 }

    [Flags]
    public enum PositionFlag { None = 0, MAE_MFE_Finished = 1 }

    public enum PositionCustomField { SPREAD = 0 }

    /// <summary>
    /// Two methods only: FX, SingleInstrumentSorting and ById are all 0, while Regular,
    /// FirstInFirstOut and ByTime are all 1.
    /// </summary>
    public enum ForexPositionSortingMethod { FX = 0, SingleInstrumentSorting = FX, ById = FX, Regular = 1, FirstInFirstOut = Regular, ByTime = Regular }

    public enum Special
    {
        /// <summary>
        /// Option and Spread are aliases of OptionSpread (2), and COMPLEXPOSITION of Complex (6).
        /// </summary>
        None = 0, FuturesRollover = 1, Rollover = FuturesRollover, OptionSpread = 2, Spread = OptionSpread, Option = OptionSpread,
        NoComplexAssign = 3, SplitPosition = 4, SplitPTransReassinment = SplitPosition, PairTrade = 5, Complex = 6, COMPLEXPOSITION = Complex
    }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no named document type.
    /// </summary>
    public enum DocumentType { Master = 1, MasterDocument = Master, Position = 2, Split = 3, SplitPosition = Split, Image = 4 }

    public enum TransferDirection { In = 0, Out = 1 }

    /// <summary>
    /// Numbers are implicit: Profit 0, Loss 1, BreakEven and Flat 2. Fee follows the alias Flat and
    /// so gets 3.
    /// </summary>
    public enum ProfitOrLoss { Profit, Loss, BreakEven, Flat = BreakEven, Fee }

    /// <summary>
    /// Numbered from 1; several spellings share one number, such as PriceHistory and
    /// InstrumentPriceHistory (14).
    /// </summary>
    public enum PresetType
    {
        Trades = 1, Positions = 2, OpenPositions = 3, OpenPosition = OpenPositions, Instruments = 4, Benchmarks = 5, BenchmarksSummaryPreset = Benchmarks,
        Watchlist = 6, WatchList = Watchlist, CashTransactions = 7, CashTransaction = CashTransactions, Equity = 8,
        PositionsTrades = 9, PositionsOrders = 10, PositionsCashTransactions = 11, InstrumentPositions = 12, InstrumentTrades = 13,
        InstrumentPriceHistory = 14, PriceHistory = InstrumentPriceHistory, OpenPositionsTrades = 15, OpenPositionsOrders = 16,
        OpenPositionsCashTransactions = 17, PivotGrid = 18, Pivot = PivotGrid, Portfolios = 19, Portfolio = Portfolios,
        GeneralLayout = 20, DockLayout = GeneralLayout, Layout = GeneralLayout, Orders = 21, Order = Orders, Execution = 22, Char = 23
    }

    /// <summary>
    /// Predefined and Default are separate bits, so a preset can be both (3).
    /// </summary>
    [Flags]
    public enum PresetFlagType { None = 0, Predefined = 1, Default = 2 }
}
