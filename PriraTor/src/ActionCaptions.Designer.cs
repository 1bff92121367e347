/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ActionCaptions {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PriraTor.Resources.EnumTransformations", typeof(ActionCaptions).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }
    
    internal static string BarSizeDaily() {
        return GetResourceManager().GetString("BarSize_Daily", resourceCulture);
    }
    
    internal static string BarSizeFifteenMinutes() {
        return GetResourceManager().GetString("BarSize_FifteenMinutes", resourceCulture);
    }
    
    internal static string BarSizeFiveMinutes() {
        return GetResourceManager().GetString("BarSize_FiveMinutes", resourceCulture);
    }
    
    internal static string BarSizeHourly() {
        return GetResourceManager().GetString("BarSize_Hourly", resourceCulture);
    }
    
    internal static string BarSizeOneMinute() {
        return GetResourceManager().GetString("BarSize_OneMinute", resourceCulture);
    }
    
    internal static string BarSizeSnapshot() {
        return GetResourceManager().GetString("BarSize_Snapshot", resourceCulture);
    }
    
    internal static string BarSizeThirtyMinutes() {
        return GetResourceManager().GetString("BarSize_ThirdtyMinutes", resourceCulture);
    }
    
    internal static string CalculationMethodInBaseCurrency() {
        return GetResourceManager().GetString("CalculationMethod_InBaseCurrency", resourceCulture);
    }
    
    internal static string CalculationMethodInOriginalCurrency() {
        return GetResourceManager().GetString("CalculationMethod_InOriginalCurrency", resourceCulture);
    }
    
    internal static string CalculationPeriodMonthly() {
        return GetResourceManager().GetString("CalculationPeriod_Monthly", resourceCulture);
    }
    
    internal static string CalculationPeriodQuarterly() {
        return GetResourceManager().GetString("CalculationPeriod_Quaterly", resourceCulture);
    }
    
    internal static string CalculationPeriodYearly() {
        return GetResourceManager().GetString("CalculationPeriod_Yearly", resourceCulture);
    }
    
    internal static string CashTransactionTypeAdjustment() {
        return GetResourceManager().GetString("CashTransactionType_Adjustment", resourceCulture);
    }
    
    internal static string CashTransactionTypeAdvisorFees() {
        return GetResourceManager().GetString("CashTransactionType_AdvisorFees", resourceCulture);
    }
    
    internal static string CashTransactionTypeBondInterestPaid() {
        return GetResourceManager().GetString("CashTransactionType_BondInterestPaid", resourceCulture);
    }
    
    internal static string CashTransactionTypeBondInterestReceived() {
        return GetResourceManager().GetString("CashTransactionType_BondInterestReceived", resourceCulture);
    }
    
    internal static string CashTransactionTypeBonus() {
        return GetResourceManager().GetString("CashTransactionType_Bonus", resourceCulture);
    }
    
    internal static string CashTransactionTypeCashSettlement() {
        return GetResourceManager().GetString("CashTransactionType_CashSettlement", resourceCulture);
    }
    
    internal static string CashTransactionTypeDeposit() {
        return GetResourceManager().GetString("CashTransactionType_Deposit", resourceCulture);
    }
    
    internal static string CashTransactionTypeDistribution() {
        return GetResourceManager().GetString("CashTransactionType_Distribution", resourceCulture);
    }
    
    internal static string CashTransactionTypeDividend() {
        return GetResourceManager().GetString("CashTransactionType_Dividend", resourceCulture);
    }
    
    internal static string CashTransactionTypeFee() {
        return GetResourceManager().GetString("CashTransactionType_Fee", resourceCulture);
    }
    
    internal static string CashTransactionTypeInterestPaid() {
        return GetResourceManager().GetString("CashTransactionType_InterestPaid", resourceCulture);
    }
    
    internal static string CashTransactionTypeInterestReceived() {
        return GetResourceManager().GetString("CashTransactionType_InterestReceived", resourceCulture);
    }
    
    internal static string CashTransactionTypeOtherFee() {
        return GetResourceManager().GetString("CashTransactionType_OtherFee", resourceCulture);
    }
    
    internal static string CashTransactionTypePaymentInLieuDividend() {
        return GetResourceManager().GetString("CashTransactionType_PaymentInLieuDividend", resourceCulture);
    }
    
    internal static string CashTransactionTypeSalesTax() {
        return GetResourceManager().GetString("CashTransactionType_SalesTax", resourceCulture);
    }
    
    internal static string CashTransactionTypeSwap() {
        return GetResourceManager().GetString("CashTransactionType_Swap", resourceCulture);
    }
    
    internal static string CashTransactionTypeTax() {
        return GetResourceManager().GetString("CashTransactionType_Tax", resourceCulture);
    }
    
    internal static string CashTransactionTypeWithdraw() {
        return GetResourceManager().GetString("CashTransactionType_Withdraw", resourceCulture);
    }
    
    internal static string CashTransactionTypeWithholdingTax() {
        return GetResourceManager().GetString("CashTransactionType_WithholdingTax", resourceCulture);
    }
    
    internal static string DateFilterModeBoth() {
        return GetResourceManager().GetString("DateFilterMode_Both", resourceCulture);
    }
    
    internal static string DateFilterModeEndDate() {
        return GetResourceManager().GetString("DateFilterMode_EndDate", resourceCulture);
    }
    
    internal static string DateFilterModeStartDate() {
        return GetResourceManager().GetString("DateFilterMode_StartDate", resourceCulture);
    }
    
    internal static string DatePeriodsDay() {
        return GetResourceManager().GetString("DatePeriods_Day", resourceCulture);
    }
    
    internal static string DatePeriodsOneMonth() {
        return GetResourceManager().GetString("DatePeriods_OneMonth", resourceCulture);
    }
    
    internal static string DatePeriodsOneWeek() {
        return GetResourceManager().GetString("DatePeriods_OneWeek", resourceCulture);
    }
    
    internal static string DatePeriodsQuarter() {
        return GetResourceManager().GetString("DatePeriods_Quater", resourceCulture);
    }
    
    internal static string DatePeriodsYear() {
        return GetResourceManager().GetString("DatePeriods_Year", resourceCulture);
    }
    
    internal static string DistTypeDaysOfMonth() {
        return GetResourceManager().GetString("DistType_DaysOfMonth", resourceCulture);
    }
    
    internal static string DistTypeDaysOfWeek() {
        return GetResourceManager().GetString("DistType_DaysOfWeek", resourceCulture);
    }
    
    internal static string DistTypeHoursOfDay() {
        return GetResourceManager().GetString("DistType_HoursOfDay", resourceCulture);
    }
    
    internal static string DistTypeMonthsOfYear() {
        return GetResourceManager().GetString("DistType_MonthsOfYear", resourceCulture);
    }
    
    internal static string DownloadRangeBenchmarksFiveYears() {
        return GetResourceManager().GetString("DownloadRangeBenchmarks_FiveYears", resourceCulture);
    }
    
    internal static string DownloadRangeBenchmarksFourYears() {
        return GetResourceManager().GetString("DownloadRangeBenchmarks_FourYears", resourceCulture);
    }
    
    internal static string DownloadRangeBenchmarksOneYear() {
        return GetResourceManager().GetString("DownloadRangeBenchmarks_OneYear", resourceCulture);
    }
    
    internal static string DownloadRangeBenchmarksThreeYears() {
        return GetResourceManager().GetString("DownloadRangeBenchmarks_ThreeYears", resourceCulture);
    }
    
    internal static string DownloadRangeBenchmarksTwoYears() {
        return GetResourceManager().GetString("DownloadRangeBenchmarks_TwoYears", resourceCulture);
    }
    
    internal static string DownloadRangePosIBasedOnPositions() {
        return GetResourceManager().GetString("DownloadRangePosI_BasedOnPositions", resourceCulture);
    }
    
    internal static string DownloadRangePosIFiveYears() {
        return GetResourceManager().GetString("DownloadRangePosI_FiveYears", resourceCulture);
    }
    
    internal static string DownloadRangePosIFourYears() {
        return GetResourceManager().GetString("DownloadRangePosI_FourYears", resourceCulture);
    }
    
    internal static string DownloadRangePosIOneYear() {
        return GetResourceManager().GetString("DownloadRangePosI_OneYear", resourceCulture);
    }
    
    internal static string DownloadRangePosIThreeYears() {
        return GetResourceManager().GetString("DownloadRangePosI_ThreeYears", resourceCulture);
    }
    
    internal static string DownloadRangePosITwoYears() {
        return GetResourceManager().GetString("DownloadRangePosI_TwoYears", resourceCulture);
    }
    
    internal static string ExecutionTypeMarketOrder() {
        return GetResourceManager().GetString("ExecutionType_MarketOrder", resourceCulture);
    }
    
    internal static string ExecutionTypePendingOrder() {
        return GetResourceManager().GetString("ExecutionType_PendingOrder", resourceCulture);
    }
    
    internal static string IActionAdd() {
        return GetResourceManager().GetString("IAction_Add", resourceCulture);
    }
    
    internal static string IActionDoNothing() {
        return GetResourceManager().GetString("IAction_DoNothing", resourceCulture);
    }
    
    internal static string InstrumentTypeBond() {
        return GetResourceManager().GetString("InstrumentType_Bond", resourceCulture);
    }
    
    internal static string InstrumentTypeCFD() {
        return GetResourceManager().GetString("InstrumentType_CFD", resourceCulture);
    }
    
    internal static string InstrumentTypeForex() {
        return GetResourceManager().GetString("InstrumentType_Forex", resourceCulture);
    }
    
    internal static string InstrumentTypeFutures() {
        return GetResourceManager().GetString("InstrumentType_Futures", resourceCulture);
    }
    
    internal static string InstrumentTypeFuturesOption() {
        return GetResourceManager().GetString("InstrumentType_FuturesOption", resourceCulture);
    }
    
    internal static string InstrumentTypeIndex() {
        return GetResourceManager().GetString("InstrumentType_Index", resourceCulture);
    }
    
    internal static string InstrumentTypeMutualFund() {
        return GetResourceManager().GetString("InstrumentType_MutualFund", resourceCulture);
    }
    
    internal static string InstrumentTypeNA() {
        return GetResourceManager().GetString("InstrumentType_NA", resourceCulture);
    }
    
    internal static string InstrumentTypeOption() {
        return GetResourceManager().GetString("InstrumentType_Option", resourceCulture);
    }
    
    internal static string InstrumentTypeSpread() {
        return GetResourceManager().GetString("InstrumentType_Spread", resourceCulture);
    }
    
    internal static string InstrumentTypeStock() {
        return GetResourceManager().GetString("InstrumentType_Stock", resourceCulture);
    }
    
    internal static string InstrumentTypeWarrant() {
        return GetResourceManager().GetString("InstrumentType_Warrant", resourceCulture);
    }
    
    internal static string IntradayBarSizeFifteenMinutes() {
        return GetResourceManager().GetString("IntradayBarSize_FifteenMinutes", resourceCulture);
    }
    
    internal static string IntradayBarSizeFiveMinutes() {
        return GetResourceManager().GetString("IntradayBarSize_FiveMinutes", resourceCulture);
    }
    
    internal static string IntradayBarSizeHourly() {
        return GetResourceManager().GetString("IntradayBarSize_Hourly", resourceCulture);
    }
    
    internal static string IntradayBarSizeNone() {
        return GetResourceManager().GetString("IntradayBarSize_None", resourceCulture);
    }
    
    internal static string IntradayBarSizeOneMinute() {
        return GetResourceManager().GetString("IntradayBarSize_OneMinute", resourceCulture);
    }
    
    internal static string IntradayBarSizeThirtyMinutes() {
        return GetResourceManager().GetString("IntradayBarSize_ThirdtyMinutes", resourceCulture);
    }
    
    internal static string LongTermDefinitionCustom() {
        return GetResourceManager().GetString("LongTermDefinition_Custom", resourceCulture);
    }
    
    internal static string LongTermDefinitionOneYear() {
        return GetResourceManager().GetString("LongTermDefinition_OneYear", resourceCulture);
    }
    
    internal static string LongTermDefinitionThreeYears() {
        return GetResourceManager().GetString("LongTermDefinition_ThreeYears", resourceCulture);
    }
    
    internal static string LongTermDefinitionTwoYears() {
        return GetResourceManager().GetString("LongTermDefinition_TwoYears", resourceCulture);
    }
    
    internal static string OActionCloseAtLastPrice() {
        return GetResourceManager().GetString("OAction_CloseAtLastPrice", resourceCulture);
    }
    
    internal static string OActionDoNothing() {
        return GetResourceManager().GetString("OAction_DoNothing", resourceCulture);
    }
    
    internal static string OActionRemoveFromDb() {
        return GetResourceManager().GetString("OAction_RemoveFromDb", resourceCulture);
    }
    
    internal static string OpenCloseFlagClose() {
        return GetResourceManager().GetString("OpenCloseFlag_Close", resourceCulture);
    }
    
    internal static string OpenCloseFlagNA() {
        return GetResourceManager().GetString("OpenCloseFlag_NA", resourceCulture);
    }
    
    internal static string OpenCloseFlagOpen() {
        return GetResourceManager().GetString("OpenCloseFlag_Open", resourceCulture);
    }
    
    internal static string OptTypeCall() {
        return GetResourceManager().GetString("OptType_Call", resourceCulture);
    }
    
    internal static string OptTypeNA() {
        return GetResourceManager().GetString("OptType_NA", resourceCulture);
    }
    
    internal static string OptTypePut() {
        return GetResourceManager().GetString("OptType_Put", resourceCulture);
    }
    
    internal static string OrdrTypeStop() {
        return GetResourceManager().GetString("OrdrType_Stop", resourceCulture);
    }
    
    internal static string OrdrTypeTarget() {
        return GetResourceManager().GetString("OrdrType_Target", resourceCulture);
    }
    
    internal static string PendingOrderBuyLimit() {
        return GetResourceManager().GetString("PendingOrder_BuyLimit", resourceCulture);
    }
    
    internal static string PendingOrderBuyStop() {
        return GetResourceManager().GetString("PendingOrder_BuyStop", resourceCulture);
    }
    
    internal static string PendingOrderSellLimit() {
        return GetResourceManager().GetString("PendingOrder_SellLimit", resourceCulture);
    }
    
    internal static string PendingOrderSellStop() {
        return GetResourceManager().GetString("PendingOrder_SellStop", resourceCulture);
    }
    
    internal static string PivotLayoutDefault() {
        return GetResourceManager().GetString("PivotLayout_Default", resourceCulture);
    }
    
    internal static string PivotLayoutInstrumentPerformance() {
        return GetResourceManager().GetString("PivotLayout_InstrumentPerformance", resourceCulture);
    }
    
    internal static string PivotLayoutSpreadType() {
        return GetResourceManager().GetString("PivotLayout_SpreadType", resourceCulture);
    }
    
    internal static string PositionDirectionLong() {
        return GetResourceManager().GetString("PositionDirection_Long", resourceCulture);
    }
    
    internal static string PositionDirectionNa() {
        return GetResourceManager().GetString("PositionDirection_Na", resourceCulture);
    }
    
    internal static string PositionDirectionShort() {
        return GetResourceManager().GetString("PositionDirection_Short", resourceCulture);
    }
    
    internal static string PositionSizerTypesExpectancy() {
        return GetResourceManager().GetString("PositionSizerTypes_Expectancy", resourceCulture);
    }
    
    internal static string PositionSizerTypesFixedAmount() {
        return GetResourceManager().GetString("PositionSizerTypes_FixedAmount", resourceCulture);
    }
    
    internal static string PositionSizerTypesFixedSize() {
        return GetResourceManager().GetString("PositionSizerTypes_FixedSize", resourceCulture);
    }
    
    internal static string PositionSizerTypesPercentRisk() {
        return GetResourceManager().GetString("PositionSizerTypes_PercentRisk", resourceCulture);
    }
    
    internal static string PositionSizerTypesPercentVolatility() {
        return GetResourceManager().GetString("PositionSizerTypes_PercentVolatility", resourceCulture);
    }
    
    internal static string PresetsAll() {
        return GetResourceManager().GetString("Presets_All", resourceCulture);
    }
    
    internal static string PresetsCustom() {
        return GetResourceManager().GetString("Presets_Custom", resourceCulture);
    }
    
    internal static string PresetsForex() {
        return GetResourceManager().GetString("Presets_Forex", resourceCulture);
    }
    
    internal static string PresetsSingleCurrency() {
        return GetResourceManager().GetString("Presets_SingleCurrency", resourceCulture);
    }
    
    internal static string PresetsStock() {
        return GetResourceManager().GetString("Presets_Stock", resourceCulture);
    }
    
    internal static string PresetTypeInstruments() {
        return GetResourceManager().GetString("PresetType_Instruments", resourceCulture);
    }
    
    internal static string PresetTypeOpenPositions() {
        return GetResourceManager().GetString("PresetType_OpenPositions", resourceCulture);
    }
    
    internal static string PresetTypePositions() {
        return GetResourceManager().GetString("PresetType_Positions", resourceCulture);
    }
    
    internal static string PresetTypeTrades() {
        return GetResourceManager().GetString("PresetType_Trades", resourceCulture);
    }
    
    internal static string ProfitOrLossFlat() {
        return GetResourceManager().GetString("ProfitOrLoss_Flat", resourceCulture);
    }
    
    internal static string ProfitOrLossLoss() {
        return GetResourceManager().GetString("ProfitOrLoss_Loss", resourceCulture);
    }
    
    internal static string ProfitOrLossProfit() {
        return GetResourceManager().GetString("ProfitOrLoss_Profit", resourceCulture);
    }
    
    internal static string ReportFormatAU() {
        return GetResourceManager().GetString("ReportFormat_AU", resourceCulture);
    }
    
    internal static string ReportFormatDetailed() {
        return GetResourceManager().GetString("ReportFormat_Detailed", resourceCulture);
    }
    
    internal static string ReportFormatGeneral() {
        return GetResourceManager().GetString("ReportFormat_General", resourceCulture);
    }
    
    internal static string ReportFormatSimple() {
        return GetResourceManager().GetString("ReportFormat_Simple", resourceCulture);
    }
    
    internal static string ReportFormatUS() {
        return GetResourceManager().GetString("ReportFormat_US", resourceCulture);
    }
    
    internal static string SideBuy() {
        return GetResourceManager().GetString("Side_Buy", resourceCulture);
    }
    
    internal static string SideSell() {
        return GetResourceManager().GetString("Side_Sell", resourceCulture);
    }
    
    internal static string SpreadTypeBearCallSpread() {
        return GetResourceManager().GetString("SpreadType_BearCallSpread", resourceCulture);
    }
    
    internal static string SpreadTypeBearPutSpread() {
        return GetResourceManager().GetString("SpreadType_BearPutSpread", resourceCulture);
    }
    
    internal static string SpreadTypeBullCallSpread() {
        return GetResourceManager().GetString("SpreadType_BullCallSpread", resourceCulture);
    }
    
    internal static string SpreadTypeBullPutSpread() {
        return GetResourceManager().GetString("SpreadType_BullPutSpread", resourceCulture);
    }
    
    internal static string SpreadTypeCalendarSpread() {
        return GetResourceManager().GetString("SpreadType_CalendarSpread", resourceCulture);
    }
    
    internal static string SpreadTypeCollar() {
        return GetResourceManager().GetString("SpreadType_Collar", resourceCulture);
    }
    
    internal static string SpreadTypeCoveredCall() {
        return GetResourceManager().GetString("SpreadType_CoveredCall", resourceCulture);
    }
    
    internal static string SpreadTypeCustom() {
        return GetResourceManager().GetString("SpreadType_Custom", resourceCulture);
    }
    
    internal static string SpreadTypeDiagonalBearCallSpread() {
        return GetResourceManager().GetString("SpreadType_DiagonalBearCallSpread", resourceCulture);
    }
    
    internal static string SpreadTypeDiagonalBearPutSpread() {
        return GetResourceManager().GetString("SpreadType_DiagonalBearPutSpread", resourceCulture);
    }
    
    internal static string SpreadTypeDiagonalBullCallSpread() {
        return GetResourceManager().GetString("SpreadType_DiagonalBullCallSpread", resourceCulture);
    }
    
    internal static string SpreadTypeDiagonalBullPutSpread() {
        return GetResourceManager().GetString("SpreadType_DiagonalBullPutSpread", resourceCulture);
    }
    
    internal static string SpreadTypeHorizontalBearCallSpread() {
        return GetResourceManager().GetString("SpreadType_HorizontalBearCallSpread", resourceCulture);
    }
    
    internal static string SpreadTypeHorizontalBearPutSpread() {
        return GetResourceManager().GetString("SpreadType_HorizontalBearPutSpread", resourceCulture);
    }
    
    internal static string SpreadTypeHorizontalBullCallSpread() {
        return GetResourceManager().GetString("SpreadType_HorizontalBullCallSpread", resourceCulture);
    }
    
    internal static string SpreadTypeHorizontalBullPutSpread() {
        return GetResourceManager().GetString("SpreadType_HorizontalBullPutSpread", resourceCulture);
    }
    
    internal static string SpreadTypeIronCondor() {
        return GetResourceManager().GetString("SpreadType_IronCondor", resourceCulture);
    }
    
    internal static string SpreadTypeLongCallButterFly() {
        return GetResourceManager().GetString("SpreadType_LongCallButterFly", resourceCulture);
    }
    
    internal static string SpreadTypeLongCallCondor() {
        return GetResourceManager().GetString("SpreadType_LongCallCondor", resourceCulture);
    }
    
    internal static string SpreadTypeLongPutButterFly() {
        return GetResourceManager().GetString("SpreadType_LongPutButterFly", resourceCulture);
    }
    
    internal static string SpreadTypeLongPutCondor() {
        return GetResourceManager().GetString("SpreadType_LongPutCondor", resourceCulture);
    }
    
    internal static string SpreadTypeLongStraddle() {
        return GetResourceManager().GetString("SpreadType_LongStraddle", resourceCulture);
    }
    
    internal static string SpreadTypeLongStrangle() {
        return GetResourceManager().GetString("SpreadType_LongStrangle", resourceCulture);
    }
    
    internal static string SpreadTypeNone() {
        return GetResourceManager().GetString("SpreadType_None", resourceCulture);
    }
    
    internal static string SpreadTypeReverseIronCondor() {
        return GetResourceManager().GetString("SpreadType_ReverseIronCondor", resourceCulture);
    }
    
    internal static string SpreadTypeShortStraddle() {
        return GetResourceManager().GetString("SpreadType_ShortStraddle", resourceCulture);
    }
    
    internal static string SpreadTypeShortStrangle() {
        return GetResourceManager().GetString("SpreadType_ShortStrangle", resourceCulture);
    }
    
    internal static string TreeStateDefault() {
        return GetResourceManager().GetString("TreeState_Default", resourceCulture);
    }
    
    internal static string TreeStateNone() {
        return GetResourceManager().GetString("TreeState_None", resourceCulture);
    }
    
    internal static string TreeStateSpecificSettings() {
        return GetResourceManager().GetString("TreeState_SpecificSettings", resourceCulture);
    }
    
    internal static string AssetCategoryAll() {
        return GetResourceManager().GetString("AssetCategory_All", resourceCulture);
    }
    
    internal static string AssetCategoryBond() {
        return GetResourceManager().GetString("AssetCategory_Bond", resourceCulture);
    }
    
    internal static string AssetCategoryCFD() {
        return GetResourceManager().GetString("AssetCategory_CFD", resourceCulture);
    }
    
    internal static string AssetCategoryCrypto() {
        return GetResourceManager().GetString("AssetCategory_Crypto", resourceCulture);
    }
    
    internal static string AssetCategoryCurrency() {
        return GetResourceManager().GetString("AssetCategory_Currency", resourceCulture);
    }
    
    internal static string AssetCategoryETF() {
        return GetResourceManager().GetString("AssetCategory_ETF", resourceCulture);
    }
    
    internal static string AssetCategoryEquity() {
        return GetResourceManager().GetString("AssetCategory_Equity", resourceCulture);
    }
    
    internal static string AssetCategoryFuture() {
        return GetResourceManager().GetString("AssetCategory_Future", resourceCulture);
    }
    
    internal static string AssetCategoryIndex() {
        return GetResourceManager().GetString("AssetCategory_Index", resourceCulture);
    }
    
    internal static string AssetCategoryOption() {
        return GetResourceManager().GetString("AssetCategory_Option", resourceCulture);
    }
    
    internal static string AssetCategoryPrivateEquity() {
        return GetResourceManager().GetString("AssetCategory_PrivateEquity", resourceCulture);
    }
    
    internal static string BarSizeComboCaptionDay() {
        return GetResourceManager().GetString("BarSizeComboCaption_Day", resourceCulture);
    }
    
    internal static string BarSizeComboCaptionHour1() {
        return GetResourceManager().GetString("BarSizeComboCaption_Hour1", resourceCulture);
    }
    
    internal static string BarSizeComboCaptionMicroBar() {
        return GetResourceManager().GetString("BarSizeComboCaption_MicroBar", resourceCulture);
    }
    
    internal static string BarSizeComboCaptionMinute1() {
        return GetResourceManager().GetString("BarSizeComboCaption_Minute1", resourceCulture);
    }
    
    internal static string BarSizeComboCaptionMinute15() {
        return GetResourceManager().GetString("BarSizeComboCaption_Minute15", resourceCulture);
    }
    
    internal static string BarSizeComboCaptionSecond30() {
        return GetResourceManager().GetString("BarSizeComboCaption_Second30", resourceCulture);
    }
    
    internal static string BarSizeComboCaptionSecond5() {
        return GetResourceManager().GetString("BarSizeComboCaption_Second5", resourceCulture);
    }
    
    internal static string GetLong() {
        return GetResourceManager().GetString("PositionDirection_Long", resourceCulture);
    }
    
    internal static string GetShort() {
        return GetResourceManager().GetString("PositionDirection_Short", resourceCulture);
    }
    
    internal static string cashTransactionType_0_Description() {
        return GetResourceManager().GetString("cashTransactionType_0_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_2_Description() {
        return GetResourceManager().GetString("cashTransactionType_2_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_3_Description() {
        return GetResourceManager().GetString("cashTransactionType_3_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_4_Description() {
        return GetResourceManager().GetString("cashTransactionType_4_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_5_Description() {
        return GetResourceManager().GetString("cashTransactionType_5_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_6_Description() {
        return GetResourceManager().GetString("cashTransactionType_6_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_7_Description() {
        return GetResourceManager().GetString("cashTransactionType_7_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_8_Description() {
        return GetResourceManager().GetString("cashTransactionType_8_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_9_Description() {
        return GetResourceManager().GetString("cashTransactionType_9_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_10_Description() {
        return GetResourceManager().GetString("cashTransactionType_10_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_11_Description() {
        return GetResourceManager().GetString("cashTransactionType_11_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_12_Description() {
        return GetResourceManager().GetString("cashTransactionType_12_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_13_Description() {
        return GetResourceManager().GetString("cashTransactionType_13_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_14_Description() {
        return GetResourceManager().GetString("cashTransactionType_14_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_15_Description() {
        return GetResourceManager().GetString("cashTransactionType_15_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_16_Description() {
        return GetResourceManager().GetString("cashTransactionType_16_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_17_Description() {
        return GetResourceManager().GetString("cashTransactionType_17_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_18_Description() {
        return GetResourceManager().GetString("cashTransactionType_18_Description", resourceCulture);
    }
    
    internal static string cashTransactionType_19_Description() {
        return GetResourceManager().GetString("cashTransactionType_19_Description", resourceCulture);
    }
}
