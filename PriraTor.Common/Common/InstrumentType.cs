namespace PriraTor.Common
{
    /// <summary>
    /// The kind of an instrument. The parts spell the same kind in several ways; a spelling is an alias of
    /// the value its callers mean, and one no caller ties to another kind has a value of its own. The numbers are the
    /// stored ones: the journal's queries take futures as 2, stocks and options as 1 and 4, spreads as 10 (the plugin
    /// SDK's TradeType order, Stock first, from 1).
    /// </summary>
    public enum InstrumentType
    {
        Unknown = 0, Undefined = Unknown, None = Unknown,
        Stock = 1, Stocks = Stock, STOCK = Stock, STK = Stock, Share = Stock, Shares = Stock, SHARE = Stock, Equity = Stock,
        Option = 4, Options = Option, OPTION = Option, OptionT1 = Option, StdOption = Option, StockOption = Option, OptionContract = Option,
        Future = 2, Futures = Future, FUTURE = Future, FuturesContract = Future, Feature = Future,
        FutureOption = 3, FuturesOption = FutureOption, FOP = FutureOption, FUTURE_OPTION = FutureOption,
        Forex = 5, FX = Forex, FXSpot = Forex, FxSpot = Forex, SpotCurrency = Forex, ForexPair = Forex, Currency = Forex, FAST_FOREX = Forex, CashSpot = Forex, EqCash = Forex,
        CFD = 8, Cfd = CFD, MarginCFD = CFD,
        Warrant = 7, WARRANT = Warrant, Warrent = Warrant,
        Index = 9, INDEX = Index, IND = Index,
        Bond = 6, Bonds = Bond, BOND = Bond,
        Fund = 14, FUND = Fund, Mutual = Fund,
        ETF = 11, Etf = ETF, ExchangeTradedFund = ETF,
        IndexOption = 12,
        ETFOption = 13,
        Spread = 10, FutureSpread = Spread, OptionsSpread = Spread, OptionStrategy = Spread, OptionStructure = Spread, Multi = Spread,
        ComplexInstrument = 15,
        CBBC = 16,
        Metals = 17,
        Commodity = 18, FutureCommodity = Commodity,
        CryptoCurrency = 19, Bitcoin = CryptoCurrency,
        SplitEvent = 20,
        Other = 21, Others = Other, OTHER = Other,
        Cash = 22,
        IndividualFutureOption = 23,
        Call = 24, CallOption = Call, CallOptions = Call,
        Put = 25, PutOption = Put, PutOptions = Put,
        Xtra = 26,
        UnListedOption = 27,
        NKDOption = 28,
        BinaryOption = 29,
        Certificate = 30,
        REIT = 31,
        PrivateCompany = 32, CustomStock = PrivateCompany,
        FuturesCompound = 33,
        Trend = 34,
        ContinuousFuture = 35,
        Sell = 36,
    }
}
