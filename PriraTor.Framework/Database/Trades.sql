-- The empty journal that DatabaseService.CreateNewAndOpenDatabase writes out, at the schema version the framework
-- assembly carries (18.2.4318.0): the base tables, and what every upgrade step of DatabaseService.UpdateDbStructure
-- adds, as the SQL CE stand-in stores them. The build makes Trades.sdf from this text with sqlite3 and embeds it.
-- Column order matters: the table-direct bulk inserts write by ordinal (Trades ordinal 8 is an old int column that
-- the bulk insert writes as 0 and nothing reads; CurrencyRates is written from ordinal 0, so its ID stands last).
-- Index names carry the table name in front (SQL CE names indexes per table, SQLite per file).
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
  [CreatedOn] datetime NOT NULL,
  [Flags] int NOT NULL DEFAULT 0,
  [AssigningMethod] int NOT NULL DEFAULT 1,
  [RealTimeTradingModule] nvarchar(100) COLLATE NOCASE NULL
);
CREATE TABLE [Instruments] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Ticker] nvarchar(150) COLLATE NOCASE NULL,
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
  [DownloadSymbol] nvarchar(50) COLLATE NOCASE NULL,
  [TickSize] numeric(18,5) NOT NULL DEFAULT 0.01,
  [SpreadType] int NOT NULL DEFAULT 0,
  [ConId] bigint NULL,
  [IFlags] int DEFAULT 0 NOT NULL,
  [PriceHistoryLastUpdatedIntraday] datetime NULL
);
CREATE TABLE [Trades] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Date] datetime NOT NULL,
  [InstrumentID] bigint NULL,
  [TransactionID] nvarchar(100) COLLATE NOCASE NULL,
  [Shares] numeric(18,5) NOT NULL,
  [Price] numeric(18,7) NOT NULL,
  [Exchange] nvarchar(50) COLLATE NOCASE NULL,
  [AccountID] bigint NOT NULL,
  [Reserved] int NOT NULL DEFAULT 0,
  [Commission] numeric(18,5) NOT NULL DEFAULT 0,
  [Flags] int NOT NULL DEFAULT 0,
  [ExchangeRate] numeric(18,7) NOT NULL DEFAULT 1,
  [OpenTradeID] bigint NULL,
  [OpenClose] int NOT NULL DEFAULT 0,
  [Notes] ntext COLLATE NOCASE NULL,
  [SettlementDate] datetime NULL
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
  [AveragePrice] numeric(18,7) NOT NULL,
  [AverageClosePrice] numeric(18,7) NOT NULL,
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
  [CurrentRiskPercent] numeric(18,5) NULL,
  [OpenTradeID] bigint DEFAULT 0 NOT NULL,
  [Points] numeric(18,5) NULL,
  [RiskReward] numeric(18,5) NULL,
  [Special] int NOT NULL DEFAULT 0,
  [NetPLToEquity] numeric(18,5) NULL,
  [SplitPositionID] bigint NULL,
  [Flags] int NOT NULL DEFAULT 0,
  [MFE] numeric(18,5) NULL,
  [MAE] numeric(18,5) NULL,
  [MFETradeCcy] numeric(18,5) NULL,
  [MAETradeCcy] numeric(18,5) NULL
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
  [InstrumentID] bigint NOT NULL,
  [AccountID] bigint NOT NULL,
  [BindSplitPositionID] bigint NULL,
  CONSTRAINT [FK_Accounts_Orders] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION,
  CONSTRAINT [FK_SplitPosition_Orders] FOREIGN KEY ([BindSplitPositionID]) REFERENCES [SplitPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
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
  [ExchangeRate] numeric(18,7) NOT NULL DEFAULT 1,
  [TransactionID] nvarchar(100) COLLATE NOCASE NULL,
  [BindSplitPositionID] bigint NULL,
  [ReportDate] datetime NULL,
  CONSTRAINT [FK_SplitPositions_CashTransactions] FOREIGN KEY ([BindSplitPositionID]) REFERENCES [SplitPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE TABLE [Equities] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Date] datetime NOT NULL,
  [Value] numeric(18,5) NOT NULL,
  [AccountID] bigint NOT NULL
);
CREATE TABLE [CurrencyRates] (
  [Date] datetime NOT NULL,
  [AccountID] bigint NOT NULL,
  [Value] numeric(18,7) NOT NULL,
  [Currency] nvarchar(3) COLLATE NOCASE NOT NULL,
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT
);
CREATE TABLE [PriceHistory] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Open] numeric(18,7) NULL,
  [Close] numeric(18,7) NULL,
  [Min] numeric(18,7) NULL,
  [Max] numeric(18,7) NULL,
  [InstrumentID] bigint NOT NULL,
  [Date] datetime NOT NULL,
  [BarSize] int NOT NULL,
  [Volume] numeric(18,0) NULL,
  [OpenInterest] numeric(18,0) NULL
);
CREATE TABLE [Documents] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [TradeID] bigint NULL,
  [Type] int NOT NULL,
  [Content] image NULL,
  [CreatedOn] datetime NOT NULL,
  [ModifiedOn] datetime NULL,
  [SplitPositionID] bigint NULL,
  CONSTRAINT [FK_SplitPositions_Documents] FOREIGN KEY ([SplitPositionID]) REFERENCES [SplitPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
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
CREATE TABLE [SplitEvents] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [InstrumentID] bigint NOT NULL,
  [Date] datetime NOT NULL,
  [From] numeric(18,2) NOT NULL,
  [To] numeric(18,2) NOT NULL,
  [Fired] bit NOT NULL DEFAULT 0,
  CONSTRAINT [FK_Instrument_SplitEvents] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION
);
CREATE INDEX [SplitEvents_IDX_InstrumentID] ON [SplitEvents] ([InstrumentID] ASC);
CREATE TABLE [ChartObjects] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [InstrumentID] bigint NOT NULL,
  [Content] image NOT NULL,
  [BarSize] int NOT NULL DEFAULT 0,
  CONSTRAINT [FK_Instruments_ChartObjects] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION
);
CREATE TABLE [ChartTemplates] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Content] image NOT NULL,
  [Name] nvarchar(200) COLLATE NOCASE NOT NULL
);
CREATE UNIQUE INDEX [ChartTemplates_UQ__ChartTemplates__0000000000000B0B] ON [ChartTemplates] ([Name] ASC);
CREATE TABLE [LastAssignedCloseTrades] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [InstrumentID] bigint NOT NULL,
  [AccountID] bigint NOT NULL,
  [LastAssignedCloseTradeID] bigint NULL,
  CONSTRAINT [FK_Accounts_LastAssignedCloseTrades] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION,
  CONSTRAINT [FK_Instruments_LastAssignedCloseTrades] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION
);
CREATE INDEX [LastAssignedCloseTrades_IX_LastAssignedCloseTrades_InstrumentID] ON [LastAssignedCloseTrades] ([InstrumentID] ASC, [AccountID] ASC);
CREATE TABLE [TradingPlans] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar(255) COLLATE NOCASE NOT NULL,
  [Description] nvarchar(512) COLLATE NOCASE NULL
);
CREATE UNIQUE INDEX [TradingPlans_UQ__TradingPlan__0000000000000BB9] ON [TradingPlans] ([ID] ASC);
CREATE UNIQUE INDEX [TradingPlans_UQ__TradingPlans__0000000000000C0F] ON [TradingPlans] ([Name] ASC);
CREATE TABLE [TradingPlanLineDefinitions] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [TradingPlanID] bigint NOT NULL,
  [Description] nvarchar(255) COLLATE NOCASE NULL,
  [Completeness] int NOT NULL,
  [OrderID] int NOT NULL,
  CONSTRAINT [FK_TradingPlan_TradingPlanLineDefinitions] FOREIGN KEY ([TradingPlanID]) REFERENCES [TradingPlans]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE UNIQUE INDEX [TradingPlanLineDefinitions_UQ__TradingPlanLine__0000000000000BD0] ON [TradingPlanLineDefinitions] ([ID] ASC);
CREATE TABLE [TradingPlans_X_OpenTradeID] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [OpenTradeID] bigint NOT NULL,
  [TradingPlanID] bigint NOT NULL,
  CONSTRAINT [FK_Trades_TradingPlansXOpenTradeID] FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION,
  CONSTRAINT [FK_TradingPlan_TradingPlansXopenTradeID] FOREIGN KEY ([TradingPlanID]) REFERENCES [TradingPlans]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE UNIQUE INDEX [TradingPlans_X_OpenTradeID_UQ__TradingPlans_X_OpenTradeID__0000000000000BF5] ON [TradingPlans_X_OpenTradeID] ([ID] ASC);
CREATE TABLE [TradingPlanLines] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [OpenTradeID] bigint NOT NULL,
  [TradingPlanLineDefinitionID] bigint NOT NULL,
  [FulFilled] bit NOT NULL,
  CONSTRAINT [FK_Trades_TradingPlanLinesXOpenTradeID] FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION,
  CONSTRAINT [FK_TradingPlanLineDefinition_TradinPlanLines] FOREIGN KEY ([TradingPlanLineDefinitionID]) REFERENCES [TradingPlanLineDefinitions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE UNIQUE INDEX [TradingPlanLines_UQ__TradingPlanLines_X_OpenTradeID__0000000000000C05] ON [TradingPlanLines] ([ID] ASC);
CREATE TABLE [ComplexPositions] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [UnderlyingSymbol] nvarchar(50) COLLATE NOCASE NOT NULL,
  [Closed] bit NOT NULL,
  [AccountID] bigint NOT NULL DEFAULT 6,
  [InstrumentID] bigint NOT NULL DEFAULT 0,
  CONSTRAINT [FK_AccountID_X_Accounts] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION,
  CONSTRAINT [FK_Instruments_ComplexPositions] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE UNIQUE INDEX [ComplexPositions_UQ__ComplexPosition__0000000000000CA9] ON [ComplexPositions] ([ID] ASC);
CREATE TABLE [ComplexPositions_X_OpenTradeID] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [ComplexPositionID] bigint NOT NULL,
  [OpenTradeID] bigint NOT NULL,
  CONSTRAINT [FK_ComplexPositions_ComplexPositionsXOpenTradeID] FOREIGN KEY ([ComplexPositionID]) REFERENCES [ComplexPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION,
  CONSTRAINT [FK_Trades_ComplexPositionsXOpenTradeID] FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE TABLE [SplitPositions] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [InstrumentID] bigint NOT NULL,
  [AccountID] bigint NOT NULL,
  [StartDate] datetime NOT NULL,
  [EndDate] datetime NULL,
  CONSTRAINT [FK_Accounts_SplitPositions] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION,
  CONSTRAINT [FK_Instruments_SplitPosition] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE TABLE [SplitPTrades] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [SplitPositionID] bigint NOT NULL,
  [TradeID] bigint NOT NULL,
  [Shares] numeric(18,5),
  CONSTRAINT [FK_SplitPosition_SplitPTrades] FOREIGN KEY ([SplitPositionID]) REFERENCES [SplitPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION,
  CONSTRAINT [FK_Trades_SplitTrades] FOREIGN KEY ([TradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE TABLE [ComplexInstruments] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [ComplexInstrumentID] bigint NOT NULL,
  [InstrumentID] bigint NOT NULL,
  CONSTRAINT [Instruments_ComplexInstruments] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE INDEX [Positions_IDX_InstrumentID] ON [Positions] ([InstrumentID] ASC);
CREATE INDEX [Orders_IX_InstrumentID] ON [Orders] ([InstrumentID] ASC);
CREATE INDEX [Positions_IX_AccountID] ON [Positions] ([AccountID] ASC);
CREATE INDEX [Trades_IX_AccountID] ON [Trades] ([AccountID] ASC);
CREATE INDEX [ChartObjects_IX_InstrumentID] ON [ChartObjects] ([InstrumentID] ASC);
CREATE INDEX [CashTransactions_IX_AccountID] ON [CashTransactions] ([AccountID] ASC);
CREATE INDEX [Equities_IX_AccountID] ON [Equities] ([AccountID] ASC);
CREATE INDEX [Documents_IX_TradeID] ON [Documents] ([TradeID] ASC);
CREATE INDEX [Trades_IX_InstrumentID] ON [Trades] ([InstrumentID] ASC);
CREATE TABLE [HandledTransfers] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [TransferID] nvarchar(100) COLLATE NOCASE NOT NULL,
  [Direction] int NOT NULL,
  [AccountID] bigint NOT NULL,
  CONSTRAINT [FK_AccountID_HandledTransfers] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE UNIQUE INDEX [HandledTransfers_UQ__HandledTransfers__0000000000000D98] ON [HandledTransfers] ([TransferID] ASC);
CREATE UNIQUE INDEX [Instruments_IX_Instrument] ON [Instruments] ([Ticker] ASC, [Type] ASC, [ExpirationDate] ASC, [OptionType] ASC, [UnderlyingSymbol] ASC, [ISOCurrencySymbol] ASC, [Multiplier] ASC, [Strike] ASC);
CREATE INDEX [Tags_X_Trades_IX_TradeID] ON [Tags_X_Trades] ([TradeID] ASC);
CREATE TABLE [VirtualAccount_X_Positions] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [AccountID] bigint NOT NULL,
  [OpenTradeID] bigint NOT NULL,
  [Percentage] numeric(18,5) NOT NULL
);
CREATE INDEX [VirtualAccount_X_Positions_IDX_AccountID] ON [VirtualAccount_X_Positions] ([AccountID] ASC);
CREATE INDEX [VirtualAccount_X_Positions_IDX_OpenTradeID] ON [VirtualAccount_X_Positions] ([OpenTradeID] ASC);
CREATE TABLE [TaxCurrencyRates] (
  [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Date] datetime NOT NULL,
  [CurrencyFrom] nvarchar(3) COLLATE NOCASE NOT NULL,
  [CurrencyTo] nvarchar(3) COLLATE NOCASE NOT NULL,
  [Value] numeric(18,5) NOT NULL
);
CREATE TABLE [Position_X_Strings] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Value] nvarchar(100) COLLATE NOCASE NOT NULL,
  [FieldNumber] int NOT NULL,
  [OpenTradeID] bigint NOT NULL,
  CONSTRAINT [FK_Position_X_Strings_Trades] FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION
);
CREATE INDEX [Position_X_Strings_IDX_OpenTradeID] ON [Position_X_Strings] ([OpenTradeID] ASC);
INSERT INTO [Settings] ([Name], [Value]) VALUES ('__DBVersion', CAST('18.2.4318.0' AS BLOB));
