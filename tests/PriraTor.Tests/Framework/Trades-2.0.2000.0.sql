-- Test data: the base tables of a journal as they stood before the first upgrade step (__DBVersion 2.0.2000.0), from
-- which DatabaseService.UpdateDbStructure takes a journal to the current schema (PriraTor.Framework/Database/Trades.sql).
-- Column order matters: the table-direct bulk inserts write by ordinal.
CREATE TABLE [Accounts] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar(100) COLLATE NOCASE NOT NULL,
  [AccountID] nvarchar(100) COLLATE NOCASE NULL,
  [HolderName] nvarchar(100) COLLATE NOCASE NULL,
  [BrokerCompany] nvarchar(100) COLLATE NOCASE NULL,
  [BaseCurrency] nvarchar(3) COLLATE NOCASE NOT NULL,
  [ImporterModule] nvarchar(100) COLLATE NOCASE NULL,
  [HistoricalDataModule] nvarchar(100) COLLATE NOCASE NULL,
  [LastImportDate] datetime NULL,
  [CreatedOn] datetime NOT NULL
);
CREATE TABLE [Instruments] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Ticker] nvarchar(50) COLLATE NOCASE NOT NULL,
  [Description] nvarchar(255) COLLATE NOCASE NULL,
  [Type] int NOT NULL,
  [ISOCurrencySymbol] nvarchar(3) COLLATE NOCASE NOT NULL,
  [Multiplier] numeric(18,5) NOT NULL,
  [ExpirationDate] datetime NULL,
  [OptionType] int NOT NULL DEFAULT 0,
  [Strike] numeric(18,5) NULL,
  [UnderlyingSymbol] nvarchar(50) COLLATE NOCASE NULL,
  [UnderlyingInstrumentID] bigint NULL,
  [PrimaryExchange] nvarchar(50) COLLATE NOCASE NULL,
  [PriceHistoryLastUpdated] datetime NULL,
  [TickSize] numeric(18,5) NOT NULL DEFAULT 0.01,
  [Flags] int NOT NULL DEFAULT 0
);
-- Upgrade step 3055 drops and re-creates this index (stored under the stand-in's per-file name).
CREATE UNIQUE INDEX [Instruments_IX_Instrument] ON [Instruments] ([Ticker] ASC, [Type] ASC, [ExpirationDate] ASC, [OptionType] ASC, [UnderlyingSymbol] ASC, [ISOCurrencySymbol] ASC, [Multiplier] ASC, [Strike] ASC);
-- Ordinal 8 is an old int column that the bulk insert writes as 0 and nothing reads.
CREATE TABLE [Trades] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Date] datetime NOT NULL,
  [InstrumentID] bigint NULL,
  [TransactionID] nvarchar(100) COLLATE NOCASE NULL,
  [Shares] numeric(18,5) NOT NULL,
  [Price] numeric(18,5) NOT NULL,
  [Exchange] nvarchar(50) COLLATE NOCASE NULL,
  [AccountID] bigint NOT NULL,
  [Reserved] int NOT NULL DEFAULT 0,
  [Commission] numeric(18,5) NOT NULL DEFAULT 0,
  [Flags] int NOT NULL DEFAULT 0,
  [ExchangeRate] numeric(18,7) NOT NULL DEFAULT 1,
  [OpenTradeID] bigint NULL,
  [OpenClose] int NOT NULL DEFAULT 0,
  [Notes] ntext COLLATE NOCASE NULL
);
CREATE TABLE [Positions] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [InstrumentID] bigint NOT NULL,
  [AccountID] bigint NOT NULL,
  [StartDate] datetime NOT NULL,
  [EndDate] datetime NULL,
  [LastTradeDate] datetime NOT NULL,
  [LongOrShort] int NOT NULL,
  [Shares] numeric(18,5) NOT NULL,
  [ActualShares] numeric(18,5) NOT NULL,
  [AveragePrice] numeric(18,5) NOT NULL,
  [AverageClosePrice] numeric(18,5) NOT NULL,
  [Commission] numeric(18,5) NOT NULL,
  [CommissionInBase] numeric(18,5) NOT NULL,
  [Profit] numeric(18,5) NOT NULL,
  [ProfitInBase] numeric(18,5) NOT NULL,
  [Offset] numeric(18,5) NOT NULL,
  [OffsetInBase] numeric(18,5) NOT NULL,
  [Stop] numeric(18,5) NULL,
  [Target] numeric(18,5) NULL,
  [InitialRisk] numeric(18,5) NULL,
  [InitialRiskPercent] numeric(18,5) NULL,
  [CurrentRisk] numeric(18,5) NULL,
  [CurrentRiskPercent] numeric(18,5) NULL
);
CREATE TABLE [PTrades] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [PositionID] bigint NOT NULL,
  [TradeID] bigint NOT NULL,
  [Shares] numeric(18,5) NOT NULL
);
CREATE TABLE [Orders] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Price] numeric(18,7) NOT NULL,
  [OrderType] int NOT NULL,
  [ExpirationDate] datetime NULL,
  [BindOpenTradeID] bigint NULL,
  [Date] datetime NOT NULL,
  [InstrumentID] bigint NOT NULL
);
CREATE TABLE [CashTransactions] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Date] datetime NOT NULL,
  [Value] numeric(18,5) NOT NULL,
  [Type] int NOT NULL,
  [AccountID] bigint NOT NULL,
  [Description] nvarchar(255) COLLATE NOCASE NULL,
  [ISOCurrencySymbol] nvarchar(3) COLLATE NOCASE NOT NULL,
  [BindOpenTradeID] bigint NULL,
  [Temporary] bit NOT NULL DEFAULT 0,
  [ExchangeRate] numeric(18,7) NOT NULL DEFAULT 1
);
CREATE TABLE [Equities] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Date] datetime NOT NULL,
  [Value] numeric(18,5) NOT NULL,
  [AccountID] bigint NOT NULL
);
-- The bulk insert writes CurrencyRates from ordinal 0, so ID stands last.
CREATE TABLE [CurrencyRates] (
  [Date] datetime NOT NULL,
  [AccountID] bigint NOT NULL,
  [Value] numeric(18,7) NOT NULL,
  [Currency] nvarchar(3) COLLATE NOCASE NOT NULL,
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT
);
CREATE TABLE [PriceHistory] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Open] numeric(18,5) NULL,
  [Close] numeric(18,5) NULL,
  [Min] numeric(18,5) NULL,
  [Max] numeric(18,5) NULL,
  [InstrumentID] bigint NOT NULL,
  [Date] datetime NOT NULL,
  [BarSize] int NOT NULL,
  [Volume] numeric(18,0) NULL,
  [Bid] numeric(18,5) NULL,
  [Ask] numeric(18,5) NULL
);
CREATE TABLE [Documents] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [TradeID] bigint NULL,
  [Type] int NOT NULL,
  [Content] image NULL,
  [CreatedOn] datetime NOT NULL,
  [ModifiedOn] datetime NULL
);
CREATE TABLE [Tags] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar(100) COLLATE NOCASE NOT NULL
);
CREATE TABLE [Tags_X_Trades] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [TagID] bigint NOT NULL,
  [TradeID] bigint NOT NULL
);
CREATE TABLE [Settings] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar(100) COLLATE NOCASE NOT NULL,
  [Value] image NULL
);
CREATE TABLE [SecureContainer] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [AccountID] bigint NOT NULL,
  [Name] nvarchar(100) COLLATE NOCASE NOT NULL,
  [Content] image NULL
);
CREATE TABLE [Presets] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar(255) COLLATE NOCASE NOT NULL,
  [Type] int NOT NULL,
  [Content] image NULL,
  [Flags] int NOT NULL DEFAULT 0
);
CREATE TABLE [Filters] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar(255) COLLATE NOCASE NOT NULL,
  [Type] int NOT NULL,
  [Value] image NULL
);
-- The schema version as ASCII bytes ("2.0.2000.0"): every upgrade step runs when the journal is opened.
INSERT INTO [Settings] ([Name], [Value]) VALUES ('__DBVersion', CAST('2.0.2000.0' AS BLOB));
