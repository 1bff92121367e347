[System.Diagnostics.DebuggerNonUserCode()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
public sealed class StringResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    public static global::System.Resources.ResourceManager GetResourceManager() {
        if ((resourceMan == null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PriraTor.Resources.SR", typeof(StringResources).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    public static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    public static void SetCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }
    
    public static string GetAccountIdMismatch() {
        return GetResourceManager().GetString("AccountIDMismatch", resourceCulture);
    }
    
    public static string GetApNewPlan() {
        return GetResourceManager().GetString("AP_NewPlan", resourceCulture);
    }
    
    public static string GetApRule() {
        return GetResourceManager().GetString("AP_Rule", resourceCulture);
    }
    
    public static string GetApTradingPlanNameMustBeUnique() {
        return GetResourceManager().GetString("AP_TradingPlanNameMustBeUnique", resourceCulture);
    }
    
    public static string GetAsAllAccounts() {
        return GetResourceManager().GetString("AS_AllAccounts", resourceCulture);
    }
    
    public static string GetBnSubscriptionIsExpired() {
        return GetResourceManager().GetString("BN_Subscription_is_expired", resourceCulture);
    }
    
    public static string GetBnSubscriptionIsExpiredDetailed() {
        return GetResourceManager().GetString("BN_Subscription_is_expired_detailed", resourceCulture);
    }
    
    public static string GetBnTrialExpired() {
        return GetResourceManager().GetString("BN_TrialExpired", resourceCulture);
    }
    
    public static string GetBnTrialExpired15Days() {
        return GetResourceManager().GetString("BN_TrialExpired15Days", resourceCulture);
    }
    
    public static string GetBnTrialExpiredExtended() {
        return GetResourceManager().GetString("BN_TrialExpiredExtended", resourceCulture);
    }
    
    public static string GetBnYourSubscriptionIsExpired() {
        return GetResourceManager().GetString("BN_Your_subscription_is_expired", resourceCulture);
    }
    
    public static string GetCgLongTerm() {
        return GetResourceManager().GetString("CG_LongTerm", resourceCulture);
    }
    
    public static string GetCgShortTerm() {
        return GetResourceManager().GetString("CG_ShortTerm", resourceCulture);
    }
    
    public static string GetChAggregation() {
        return GetResourceManager().GetString("CH_Aggregation", resourceCulture);
    }
    
    public static string GetChBySpreadType() {
        return GetResourceManager().GetString("CH_BySpreadType", resourceCulture);
    }
    
    public static string GetChCopyToClipboard() {
        return GetResourceManager().GetString("CH_CopyToClipboard", resourceCulture);
    }
    
    public static string GetChDailyProfitLoss() {
        return GetResourceManager().GetString("CH_DailyProfitLoss", resourceCulture);
    }
    
    public static string GetChDate() {
        return GetResourceManager().GetString("CH_Date", resourceCulture);
    }
    
    public static string GetChDepositAndWithdraw() {
        return GetResourceManager().GetString("CH_DepositAndWithdraw", resourceCulture);
    }
    
    public static string GetChDistribution() {
        return GetResourceManager().GetString("CH_Distribution", resourceCulture);
    }
    
    public static string GetChDiversificationPositionsToEachOther() {
        return GetResourceManager().GetString("CH_DiversificationPositionsToEachOther", resourceCulture);
    }
    
    public static string GetChDiversificationPositionsToTotalEquity() {
        return GetResourceManager().GetString("CH_DiversificationPositionsToTotalEquity", resourceCulture);
    }
    
    public static string GetChDividendsCumulative() {
        return GetResourceManager().GetString("CH_DividendsCumulative", resourceCulture);
    }
    
    public static string GetChDrawdown() {
        return GetResourceManager().GetString("CH_Drawdown", resourceCulture);
    }
    
    public static string GetChEquity() {
        return GetResourceManager().GetString("CH_Equity", resourceCulture);
    }
    
    public static string GetChEquityGainOrLoss() {
        return GetResourceManager().GetString("CH_EquityGainOrLoss", resourceCulture);
    }
    
    public static string GetChFilterDistribution() {
        return GetResourceManager().GetString("CH_FilterDistribution", resourceCulture);
    }
    
    public static string GetChFilterDistributionNet() {
        return GetResourceManager().GetString("CH_FilterDistributionNet", resourceCulture);
    }
    
    public static string GetChFilterDistributionTabText() {
        return GetResourceManager().GetString("CH_FilterDistributionTabText", resourceCulture);
    }
    
    public static string GetChFilterName() {
        return GetResourceManager().GetString("CH_FilterName", resourceCulture);
    }
    
    public static string GetChGenerateTotalEquity() {
        return GetResourceManager().GetString("CH_GenerateTotalEquity", resourceCulture);
    }
    
    public static string GetChHourlyProfitLoss() {
        return GetResourceManager().GetString("CH_HourlyProfitLoss", resourceCulture);
    }
    
    public static string GetChInsufficientData() {
        return GetResourceManager().GetString("CH_InsufficientData", resourceCulture);
    }
    
    public static string GetChLeverage() {
        return GetResourceManager().GetString("CH_Leverage", resourceCulture);
    }
    
    public static string GetChLeverageTitle() {
        return GetResourceManager().GetString("CH_LeverageTitle", resourceCulture);
    }
    
    public static string GetChLoss() {
        return GetResourceManager().GetString("CH_Loss", resourceCulture);
    }
    
    public static string GetChMae() {
        return GetResourceManager().GetString("CH_MAE", resourceCulture);
    }
    
    public static string GetChMaeVsTradeOutcome() {
        return GetResourceManager().GetString("CH_MaeVsTradeOutcome", resourceCulture);
    }
    
    public static string GetChMaxDrawdown() {
        return GetResourceManager().GetString("CH_MaxDrawdown", resourceCulture);
    }
    
    public static string GetChMergePositionProfits() {
        return GetResourceManager().GetString("CH_MergePositionProfits", resourceCulture);
    }
    
    public static string GetChMfe() {
        return GetResourceManager().GetString("CH_MFE", resourceCulture);
    }
    
    public static string GetChMfeVsTradeOutcome() {
        return GetResourceManager().GetString("CH_MfeVsTradeOutcome", resourceCulture);
    }
    
    public static string GetChMonthlyProfitLoss() {
        return GetResourceManager().GetString("CH_MonthlyProfitLoss", resourceCulture);
    }
    
    public static string GetChMonthOfYear() {
        return GetResourceManager().GetString("CH_MonthOfYear", resourceCulture);
    }
    
    public static string GetChNet() {
        return GetResourceManager().GetString("CH_Net", resourceCulture);
    }
    
    public static string GetChNetPlProductDistribution() {
        return GetResourceManager().GetString("CH_NetPLProductDistribution", resourceCulture);
    }
    
    public static string GetChNetPlTimeDistribution() {
        return GetResourceManager().GetString("CH_NetPLTimeDistribution", resourceCulture);
    }
    
    public static string GetChNetPnlBySpreadType() {
        return GetResourceManager().GetString("CH_NetPnLBySpreadType", resourceCulture);
    }
    
    public static string GetChNetProfitDistribution() {
        return GetResourceManager().GetString("CH_NetProfitDistribution", resourceCulture);
    }
    
    public static string GetChNetProfitLoss() {
        return GetResourceManager().GetString("CH_NetProfitLoss", resourceCulture);
    }
    
    public static string GetChNetProfitLossCumulative() {
        return GetResourceManager().GetString("CH_NetProfitLossCumulative", resourceCulture);
    }
    
    public static string GetChNoData() {
        return GetResourceManager().GetString("CH_NoData", resourceCulture);
    }
    
    public static string GetChNumber() {
        return GetResourceManager().GetString("CH_Number", resourceCulture);
    }
    
    public static string GetChNumberOfPositions() {
        return GetResourceManager().GetString("CH_NumberOfPositions", resourceCulture);
    }
    
    public static string GetChPercentage() {
        return GetResourceManager().GetString("CH_Percentage", resourceCulture);
    }
    
    public static string GetChPips() {
        return GetResourceManager().GetString("CH_Pips", resourceCulture);
    }
    
    public static string GetChPlSumByUnderlying() {
        return GetResourceManager().GetString("CH_PL_SUM_BY_Underlying", resourceCulture);
    }
    
    public static string GetChPlDayOfMonth() {
        return GetResourceManager().GetString("CH_PLDayOfMonth", resourceCulture);
    }
    
    public static string GetChPlDayOfWeek() {
        return GetResourceManager().GetString("CH_PLDayOfWeek", resourceCulture);
    }
    
    public static string GetChPlHour() {
        return GetResourceManager().GetString("CH_PLHour", resourceCulture);
    }
    
    public static string GetChPlProductDistribution() {
        return GetResourceManager().GetString("CH_PLProductDistribution", resourceCulture);
    }
    
    public static string GetChPlTimeDistribution() {
        return GetResourceManager().GetString("CH_PLTimeDistribution", resourceCulture);
    }
    
    public static string GetChPnl() {
        return GetResourceManager().GetString("CH_PnL", resourceCulture);
    }
    
    public static string GetChPnlBySpreadType() {
        return GetResourceManager().GetString("CH_PnLBySpreadType", resourceCulture);
    }
    
    public static string GetChPositionHoldingTime() {
        return GetResourceManager().GetString("CH_PositionHoldingTime", resourceCulture);
    }
    
    public static string GetChPositionsToTotalEquity() {
        return GetResourceManager().GetString("CH_PositionsToTotalEquity", resourceCulture);
    }
    
    public static string GetChProfit() {
        return GetResourceManager().GetString("CH_Profit", resourceCulture);
    }
    
    public static string GetChProfitDistribution() {
        return GetResourceManager().GetString("CH_ProfitDistribution", resourceCulture);
    }
    
    public static string GetChProfitLoss() {
        return GetResourceManager().GetString("CH_ProfitLoss", resourceCulture);
    }
    
    public static string GetChProfitLossCummulative() {
        return GetResourceManager().GetString("CH_ProfitLossCummulative", resourceCulture);
    }
    
    public static string GetChQuarterlyProfitLoss() {
        return GetResourceManager().GetString("CH_QuarterlyProfitLoss", resourceCulture);
    }
    
    public static string GetChReportGenerationInProgress() {
        return GetResourceManager().GetString("CH_ReportGenerationInProgress", resourceCulture);
    }
    
    public static string GetChRiskAnalysis() {
        return GetResourceManager().GetString("CH_RiskAnalysis", resourceCulture);
    }
    
    public static string GetChRMultiple() {
        return GetResourceManager().GetString("CH_RMultiple", resourceCulture);
    }
    
    public static string GetChRMultipleDistributionTitle() {
        return GetResourceManager().GetString("CH_RMultipleDistributionTitle", resourceCulture);
    }
    
    public static string GetChSaveImageAs() {
        return GetResourceManager().GetString("CH_SaveImageAs", resourceCulture);
    }
    
    public static string GetChSwitchToHorizontalMode() {
        return GetResourceManager().GetString("CH_SwitchToHorizontalMode", resourceCulture);
    }
    
    public static string GetChSwitchToVerticalMode() {
        return GetResourceManager().GetString("CH_SwitchToVerticalMode", resourceCulture);
    }
    
    public static string GetChSymbols() {
        return GetResourceManager().GetString("CH_Symbols", resourceCulture);
    }
    
    public static string GetChTicker() {
        return GetResourceManager().GetString("CH_Ticker", resourceCulture);
    }
    
    public static string GetChTotalAmount() {
        return GetResourceManager().GetString("CH_TotalAmount", resourceCulture);
    }
    
    public static string GetChTotalEquity() {
        return GetResourceManager().GetString("CH_TotalEquity", resourceCulture);
    }
    
    public static string GetChTotalEquityTitle() {
        return GetResourceManager().GetString("CH_TotalEquityTitle", resourceCulture);
    }
    
    public static string GetChTradeCount() {
        return GetResourceManager().GetString("CH_TradeCount", resourceCulture);
    }
    
    public static string GetChTradeLengthDistribution() {
        return GetResourceManager().GetString("CH_TradeLengthDistribution", resourceCulture);
    }
    
    public static string GetChVami() {
        return GetResourceManager().GetString("CH_VAMI", resourceCulture);
    }
    
    public static string GetChVawi() {
        return GetResourceManager().GetString("CH_VAWI", resourceCulture);
    }
    
    public static string GetChVayi() {
        return GetResourceManager().GetString("CH_VAYI", resourceCulture);
    }
    
    public static string GetChWeeklyProfitLoss() {
        return GetResourceManager().GetString("CH_WeeklyProfitLoss", resourceCulture);
    }
    
    public static string GetChYearlyProfitLoss() {
        return GetResourceManager().GetString("CH_YearlyProfitLoss", resourceCulture);
    }
    
    public static string GetCoAreYouSure() {
        return GetResourceManager().GetString("CO_AreYouSure", resourceCulture);
    }
    
    public static string GetCsAllCurrencies() {
        return GetResourceManager().GetString("CS_AllCurrencies", resourceCulture);
    }
    
    public static string GetCtConfirmation() {
        return GetResourceManager().GetString("CT_Confirmation", resourceCulture);
    }
    
    public static string GetCtDelete() {
        return GetResourceManager().GetString("CT_Delete", resourceCulture);
    }
    
    public static string GetDbInfoBaseCurrency() {
        return GetResourceManager().GetString("DBInfo_BaseCurrency", resourceCulture);
    }
    
    public static string GetDbInfoLastImportDate() {
        return GetResourceManager().GetString("DBInfo_LastImportDate", resourceCulture);
    }
    
    public static string GetDbInfoNumberOfTrades() {
        return GetResourceManager().GetString("DBInfo_NumberOfTrades", resourceCulture);
    }
    
    public static string GetDbInfoTotalEquity() {
        return GetResourceManager().GetString("DBInfo_TotalEquity", resourceCulture);
    }
    
    public static string GetDitAllDates() {
        return GetResourceManager().GetString("DIT_AllDates", resourceCulture);
    }
    
    public static string GetDitCurrentMonth() {
        return GetResourceManager().GetString("DIT_CurrentMonth", resourceCulture);
    }
    
    public static string GetDitCurrentWeek() {
        return GetResourceManager().GetString("DIT_CurrentWeek", resourceCulture);
    }
    
    public static string GetDitCurrentYear() {
        return GetResourceManager().GetString("DIT_CurrentYear", resourceCulture);
    }
    
    public static string GetDitCustom() {
        return GetResourceManager().GetString("DIT_Custom", resourceCulture);
    }
    
    public static string GetDitLastMonth() {
        return GetResourceManager().GetString("DIT_LastMonth", resourceCulture);
    }
    
    public static string GetDitLastWeek() {
        return GetResourceManager().GetString("DIT_LastWeek", resourceCulture);
    }
    
    public static string GetDitLastYear() {
        return GetResourceManager().GetString("DIT_LastYear", resourceCulture);
    }
    
    public static string GetDitOneMonth() {
        return GetResourceManager().GetString("DIT_OneMonth", resourceCulture);
    }
    
    public static string GetDitOneWeek() {
        return GetResourceManager().GetString("DIT_OneWeek", resourceCulture);
    }
    
    public static string GetDitOneYear() {
        return GetResourceManager().GetString("DIT_OneYear", resourceCulture);
    }
    
    public static string GetDlBetweenTimeSpans() {
        return GetResourceManager().GetString("DL_BetweenTimeSpans", resourceCulture);
    }
    
    public static string GetDlTimeSpanFormat() {
        return GetResourceManager().GetString("DL_TimeSpanFormat", resourceCulture);
    }
    
    public static string GetDpSettings() {
        return GetResourceManager().GetString("DP_Settings", resourceCulture);
    }
    
    public static string GetElDeleteEquityElements() {
        return GetResourceManager().GetString("EL_DeleteEquityElements", resourceCulture);
    }
    
    public static string GetEpPortMustBeValid() {
        return GetResourceManager().GetString("EP_PortMustBeValid", resourceCulture);
    }
    
    public static string GetFbCreateNewFilter() {
        return GetResourceManager().GetString("FB_CreateNewFilter", resourceCulture);
    }
    
    public static string GetFbDeleting() {
        return GetResourceManager().GetString("FB_Deleting", resourceCulture);
    }
    
    public static string GetFfInitialFilterName() {
        return GetResourceManager().GetString("FF_InitialFilterName", resourceCulture);
    }
    
    public static string GetFsAll() {
        return GetResourceManager().GetString("FS_All", resourceCulture);
    }
    
    public static string GetFsAllAccounts() {
        return GetResourceManager().GetString("FS_AllAccounts", resourceCulture);
    }
    
    public static string GetFsAllTradingPlans() {
        return GetResourceManager().GetString("FS_AllTradingPlans", resourceCulture);
    }
    
    public static string GetFsCfd() {
        return GetResourceManager().GetString("FS_CFD", resourceCulture);
    }
    
    public static string GetFsForex() {
        return GetResourceManager().GetString("FS_Forex", resourceCulture);
    }
    
    public static string GetFsFutures() {
        return GetResourceManager().GetString("FS_Futures", resourceCulture);
    }
    
    public static string GetFsMessage() {
        return GetResourceManager().GetString("FS_Message", resourceCulture);
    }
    
    public static string GetFsOption() {
        return GetResourceManager().GetString("FS_Option", resourceCulture);
    }
    
    public static string GetFsQuestion() {
        return GetResourceManager().GetString("FS_Question", resourceCulture);
    }
    
    public static string GetFsStock() {
        return GetResourceManager().GetString("FS_Stock", resourceCulture);
    }
    
    public static string GetGeAdjust() {
        return GetResourceManager().GetString("GE_Adjust", resourceCulture);
    }
    
    public static string GetGeApplyTemplate() {
        return GetResourceManager().GetString("GE_ApplyTemplate", resourceCulture);
    }
    
    public static string GetGeAssignSpecialPosition() {
        return GetResourceManager().GetString("GE_AssignSpecialPosition", resourceCulture);
    }
    
    public static string GetGeAssignstrategy() {
        return GetResourceManager().GetString("GE_Assignstrategy", resourceCulture);
    }
    
    public static string GetGeAssignToPortfolio() {
        return GetResourceManager().GetString("GE_AssignToPortfolio", resourceCulture);
    }
    
    public static string GetGeBrakeUpStrategy() {
        return GetResourceManager().GetString("GE_BrakeUpStrategy", resourceCulture);
    }
    
    public static string GetGeCannotFindApplication() {
        return GetResourceManager().GetString("GE_CannotFindApplication", resourceCulture);
    }
    
    public static string GetGeCustomStrategy() {
        return GetResourceManager().GetString("GE_CustomStrategy", resourceCulture);
    }
    
    public static string GetGeDefault() {
        return GetResourceManager().GetString("GE_Default", resourceCulture);
    }
    
    public static string GetGeDeleteTemplate() {
        return GetResourceManager().GetString("GE_DeleteTemplate", resourceCulture);
    }
    
    public static string GetGeDestroySpecialPosition() {
        return GetResourceManager().GetString("GE_DestroySpecialPosition", resourceCulture);
    }
    
    public static string GetGeDocument() {
        return GetResourceManager().GetString("GE_Document", resourceCulture);
    }
    
    public static string GetGeDoYouWantOpenFile() {
        return GetResourceManager().GetString("GE_DoYouWantOpenFile", resourceCulture);
    }
    
    public static string GetGeExportTo() {
        return GetResourceManager().GetString("GE_ExportTo", resourceCulture);
    }
    
    public static string GetGeFuturesRollover() {
        return GetResourceManager().GetString("GE_FuturesRollover", resourceCulture);
    }
    
    public static string GetGeInitialStopHigher() {
        return GetResourceManager().GetString("GE_InitialStopHigher", resourceCulture);
    }
    
    public static string GetGeInitialStopLower() {
        return GetResourceManager().GetString("GE_InitialStopLower", resourceCulture);
    }
    
    public static string GetGeLayout() {
        return GetResourceManager().GetString("GE_Layout", resourceCulture);
    }
    
    public static string GetGePrint() {
        return GetResourceManager().GetString("GE_Print", resourceCulture);
    }
    
    public static string GetGePrintPreview() {
        return GetResourceManager().GetString("GE_PrintPreview", resourceCulture);
    }
    
    public static string GetGeRecalculateMaeMfe() {
        return GetResourceManager().GetString("GE_RecalculateMaeMfe", resourceCulture);
    }
    
    public static string GetGeSaveAsDefaultTemplate() {
        return GetResourceManager().GetString("GE_SaveAsDefaultTemplate", resourceCulture);
    }
    
    public static string GetGeSaveAsNewTemplate() {
        return GetResourceManager().GetString("GE_SaveAsNewTemplate", resourceCulture);
    }
    
    public static string GetGeTargetPriceHigher() {
        return GetResourceManager().GetString("GE_TargetPriceHigher", resourceCulture);
    }
    
    public static string GetGeTargetPriceLower() {
        return GetResourceManager().GetString("GE_TargetPriceLower", resourceCulture);
    }
    
    public static string GetGeTemplate() {
        return GetResourceManager().GetString("GE_Template", resourceCulture);
    }
    
    public static string GetGsAccessDenied() {
        return GetResourceManager().GetString("GS_AccessDenied", resourceCulture);
    }
    
    public static string GetGsAccesToTheDatabaseNotAllowed() {
        return GetResourceManager().GetString("GS_AccesToTheDatabaseNotAllowed", resourceCulture);
    }
    
    public static string GetGsBackupDoesNotExist() {
        return GetResourceManager().GetString("GS_BackupDoesNotExist", resourceCulture);
    }
    
    public static string GetGsBackupError() {
        return GetResourceManager().GetString("GS_BackupError", resourceCulture);
    }
    
    public static string GetGsBackupErrorLocked() {
        return GetResourceManager().GetString("GS_BackupErrorLocked", resourceCulture);
    }
    
    public static string GetGsBiggestLoss() {
        return GetResourceManager().GetString("GS_BiggestLoss", resourceCulture);
    }
    
    public static string GetGsBiggestProfit() {
        return GetResourceManager().GetString("GS_BiggestProfit", resourceCulture);
    }
    
    public static string GetGsCannotLoad13() {
        return GetResourceManager().GetString("GS_CannotLoad13", resourceCulture);
    }
    
    public static string GetGsDoNotHaveWritePermission() {
        return GetResourceManager().GetString("GS_DoNotHaveWritePermission", resourceCulture);
    }
    
    public static string GetGsDoYouWantToOverwrite() {
        return GetResourceManager().GetString("GS_DoYouWantToOverwrite", resourceCulture);
    }
    
    public static string GetGsFileExists() {
        return GetResourceManager().GetString("GS_FileExists", resourceCulture);
    }
    
    public static string GetGsGrossExposure() {
        return GetResourceManager().GetString("GS_GrossExposure", resourceCulture);
    }
    
    public static string GetGsNetCommissionInBase() {
        return GetResourceManager().GetString("GS_NetCommissionInBase", resourceCulture);
    }
    
    public static string GetGsNetExposure() {
        return GetResourceManager().GetString("GS_NetExposure", resourceCulture);
    }
    
    public static string GetGsNetOpenPlInBase() {
        return GetResourceManager().GetString("GS_NetOpenPLInBase", resourceCulture);
    }
    
    public static string GetGsNetPlInBase() {
        return GetResourceManager().GetString("GS_NetPLInBase", resourceCulture);
    }
    
    public static string GetGsNonvalidDbFormat() {
        return GetResourceManager().GetString("GS_NonvalidDBFormat", resourceCulture);
    }
    
    public static string GetGsOpenPositions() {
        return GetResourceManager().GetString("GS_OpenPositions", resourceCulture);
    }
    
    public static string GetGsPositions() {
        return GetResourceManager().GetString("GS_Positions", resourceCulture);
    }
    
    public static string GetGsRestart() {
        return GetResourceManager().GetString("GS_Restart", resourceCulture);
    }
    
    public static string GetGsRestartApplication() {
        return GetResourceManager().GetString("GS_RestartApplication", resourceCulture);
    }
    
    public static string GetGsTotalLeverage() {
        return GetResourceManager().GetString("GS_TotalLeverage", resourceCulture);
    }
    
    public static string GetGsTotalRisk() {
        return GetResourceManager().GetString("GS_TotalRisk", resourceCulture);
    }
    
    public static string GetGsTrades() {
        return GetResourceManager().GetString("GS_Trades", resourceCulture);
    }
    
    public static string GetGtFollow() {
        return GetResourceManager().GetString("GT_Follow", resourceCulture);
    }
    
    public static string GetGtOpenPosOnly() {
        return GetResourceManager().GetString("GT_OpenPosOnly", resourceCulture);
    }
    
    public static string GetGtSelectAPosition() {
        return GetResourceManager().GetString("GT_SelectAPosition", resourceCulture);
    }
    
    public static string GetHdsBackfillRangeBaW() {
        return GetResourceManager().GetString("HDS_BackfillRangeBaW", resourceCulture);
    }
    
    public static string GetHdsBackfillRangeBaWDetail() {
        return GetResourceManager().GetString("HDS_BackfillRangeBaWDetail", resourceCulture);
    }
    
    public static string GetHdsBackfillRangeOtherInstruments() {
        return GetResourceManager().GetString("HDS_BackfillRangeOtherInstruments", resourceCulture);
    }
    
    public static string GetHdsBackfillRangeOtherInstrumentsDetailed() {
        return GetResourceManager().GetString("HDS_BackfillRangeOtherInstrumentsDetailed", resourceCulture);
    }
    
    public static string GetIsBackfillInDays() {
        return GetResourceManager().GetString("IS_BackfillInDays", resourceCulture);
    }
    
    public static string GetIsBarSize() {
        return GetResourceManager().GetString("IS_BarSize", resourceCulture);
    }
    
    public static string GetIsDownloadForPositionsOnly() {
        return GetResourceManager().GetString("IS_DownloadForPositionsOnly", resourceCulture);
    }
    
    public static string GetIsTradingHoursOnly() {
        return GetResourceManager().GetString("IS_TradingHoursOnly", resourceCulture);
    }
    
    public static string GetIvDeleteInstrument() {
        return GetResourceManager().GetString("IV_DeleteInstrument", resourceCulture);
    }
    
    public static string GetIvQuoteModuleAdvise() {
        return GetResourceManager().GetString("IV_QuoteModuleAdvise", resourceCulture);
    }
    
    public static string GetIvQuoteModuleIsNotSet() {
        return GetResourceManager().GetString("IV_QuoteModuleIsNotSet", resourceCulture);
    }
    
    public static string GetIvRecalculatingPips() {
        return GetResourceManager().GetString("IV_RecalculatingPips", resourceCulture);
    }
    
    public static string GetIwDeleteDerivedInstruments() {
        return GetResourceManager().GetString("IW_DeleteDerivedInstruments", resourceCulture);
    }
    
    public static string GetIwInstrumentAlreadyExists() {
        return GetResourceManager().GetString("IW_InstrumentAlreadyExists", resourceCulture);
    }
    
    public static string GetJcWriteYourCommentHere() {
        return GetResourceManager().GetString("JC_WriteYourCommentHere", resourceCulture);
    }
    
    public static string GetMaAssignTo() {
        return GetResourceManager().GetString("MA_AssignTo", resourceCulture);
    }
    
    public static string GetMaCreateNewAccount() {
        return GetResourceManager().GetString("MA_CreateNewAccount", resourceCulture);
    }
    
    public static string GetMdImportFinished() {
        return GetResourceManager().GetString("MD_ImportFinished", resourceCulture);
    }
    
    public static string GetMdImportingAccount() {
        return GetResourceManager().GetString("MD_ImportingAccount", resourceCulture);
    }
    
    public static string GetMfGenerateTotalEquity() {
        return GetResourceManager().GetString("MF_GenerateTotalEquity", resourceCulture);
    }
    
    public static string GetMfImport() {
        return GetResourceManager().GetString("MF_Import", resourceCulture);
    }
    
    public static string GetMfImportIntraday() {
        return GetResourceManager().GetString("MF_ImportIntraday", resourceCulture);
    }
    
    public static string GetMfImportOnlyToAnEmptyDatabase() {
        return GetResourceManager().GetString("MF_ImportOnlyToAnEmptyDatabase", resourceCulture);
    }
    
    public static string GetMfImportState() {
        return GetResourceManager().GetString("MF_ImportState", resourceCulture);
    }
    
    public static string GetMfInitializingServices() {
        return GetResourceManager().GetString("MF_InitializingServices", resourceCulture);
    }
    
    public static string GetMfLoadingDatabase() {
        return GetResourceManager().GetString("MF_LoadingDatabase", resourceCulture);
    }
    
    public static string GetMfNoUpdatesAvailable() {
        return GetResourceManager().GetString("MF_NoUpdatesAvailable", resourceCulture);
    }
    
    public static string GetMfPositionAssignment() {
        return GetResourceManager().GetString("MF_PositionAssignment", resourceCulture);
    }
    
    public static string GetMfPositionAssignningMethodModified() {
        return GetResourceManager().GetString("MF_PositionAssignningMethodModified", resourceCulture);
    }
    
    public static string GetMfProfitCalculationChanged() {
        return GetResourceManager().GetString("MF_ProfitCalculationChanged", resourceCulture);
    }
    
    public static string GetMfRebuildPositions() {
        return GetResourceManager().GetString("MF_RebuildPositions", resourceCulture);
    }
    
    public static string GetMfRegisterTrial() {
        return GetResourceManager().GetString("MF_RegisterTrial", resourceCulture);
    }
    
    public static string GetMfSelectRealTimeAndTradingPlugin() {
        return GetResourceManager().GetString("MF_SelectRealTimeAndTradingPlugin", resourceCulture);
    }
    
    public static string GetMfTdpLicense() {
        return GetResourceManager().GetString("MF_TDPLicense", resourceCulture);
    }
    
    public static string GetMfUpdatesAreAvailable() {
        return GetResourceManager().GetString("MF_UpdatesAreAvailable", resourceCulture);
    }
    
    public static string GetMfWouldYoulikeToUpdate() {
        return GetResourceManager().GetString("MF_WouldYoulikeToUpdate", resourceCulture);
    }
    
    public static string GetMfYouAreRunningTheLatest() {
        return GetResourceManager().GetString("MF_YouAreRunningTheLatest", resourceCulture);
    }
    
    public static string GetMmSelectImportModule() {
        return GetResourceManager().GetString("MM_SelectImportModule", resourceCulture);
    }
    
    public static string GetMsLicenseNotRegistered() {
        return GetResourceManager().GetString("MS_LicenseNotRegistered", resourceCulture);
    }
    
    public static string GetMsUnknwonEmail() {
        return GetResourceManager().GetString("MS_UnknwonEmail", resourceCulture);
    }
    
    public static string GetNgAll() {
        return GetResourceManager().GetString("NG_All", resourceCulture);
    }
    
    public static string GetNgAllVertical() {
        return GetResourceManager().GetString("NG_AllVertical", resourceCulture);
    }
    
    public static string GetNgAnalysis() {
        return GetResourceManager().GetString("NG_Analysis", resourceCulture);
    }
    
    public static string GetNgBenchmarks() {
        return GetResourceManager().GetString("NG_Benchmarks", resourceCulture);
    }
    
    public static string GetNgCapitalGains() {
        return GetResourceManager().GetString("NG_CapitalGains", resourceCulture);
    }
    
    public static string GetNgCashTransactions() {
        return GetResourceManager().GetString("NG_CashTransactions", resourceCulture);
    }
    
    public static string GetNgCharts() {
        return GetResourceManager().GetString("NG_Charts", resourceCulture);
    }
    
    public static string GetNgCombined() {
        return GetResourceManager().GetString("NG_Combined", resourceCulture);
    }
    
    public static string GetNgCumulative() {
        return GetResourceManager().GetString("NG_Cumulative", resourceCulture);
    }
    
    public static string GetNgCumulativeCount() {
        return GetResourceManager().GetString("NG_CumulativeCount", resourceCulture);
    }
    
    public static string GetNgDistribution() {
        return GetResourceManager().GetString("NG_Distribution", resourceCulture);
    }
    
    public static string GetNgDiversification() {
        return GetResourceManager().GetString("NG_Diversification", resourceCulture);
    }
    
    public static string GetNgDividendAndInterest() {
        return GetResourceManager().GetString("NG_DividendAndInterest", resourceCulture);
    }
    
    public static string GetNgDividends() {
        return GetResourceManager().GetString("NG_Dividends", resourceCulture);
    }
    
    public static string GetNgDrawdown() {
        return GetResourceManager().GetString("NG_Drawdown", resourceCulture);
    }
    
    public static string GetNgEquity() {
        return GetResourceManager().GetString("NG_Equity", resourceCulture);
    }
    
    public static string GetNgEquityGainOrLoss() {
        return GetResourceManager().GetString("NG_EquityGainOrLoss", resourceCulture);
    }
    
    public static string GetNgEquityHistory() {
        return GetResourceManager().GetString("NG_EquityHistory", resourceCulture);
    }
    
    public static string GetNgEquityPivotTable() {
        return GetResourceManager().GetString("NG_EquityPivotTable", resourceCulture);
    }
    
    public static string GetNgFilterDistribution() {
        return GetResourceManager().GetString("NG_FilterDistribution", resourceCulture);
    }
    
    public static string GetNgInstrumentDistribution() {
        return GetResourceManager().GetString("NG_InstrumentDistribution", resourceCulture);
    }
    
    public static string GetNgInstruments() {
        return GetResourceManager().GetString("NG_Instruments", resourceCulture);
    }
    
    public static string GetNgJournal() {
        return GetResourceManager().GetString("NG_Journal", resourceCulture);
    }
    
    public static string GetNgLeverage() {
        return GetResourceManager().GetString("NG_Leverage", resourceCulture);
    }
    
    public static string GetNgNavigator() {
        return GetResourceManager().GetString("NG_Navigator", resourceCulture);
    }
    
    public static string GetNgNewReportPage() {
        return GetResourceManager().GetString("NG_NewReportPage", resourceCulture);
    }
    
    public static string GetNgOpenPositions() {
        return GetResourceManager().GetString("NG_OpenPositions", resourceCulture);
    }
    
    public static string GetNgPerformance() {
        return GetResourceManager().GetString("NG_Performance", resourceCulture);
    }
    
    public static string GetNgPivotGrid() {
        return GetResourceManager().GetString("NG_Pivot_Grid", resourceCulture);
    }
    
    public static string GetNgPl() {
        return GetResourceManager().GetString("NG_PL", resourceCulture);
    }
    
    public static string GetNgPointDistribution() {
        return GetResourceManager().GetString("NG_PointDistribution", resourceCulture);
    }
    
    public static string GetNgPositionEachOther() {
        return GetResourceManager().GetString("NG_PositionEachOther", resourceCulture);
    }
    
    public static string GetNgPositionJournals() {
        return GetResourceManager().GetString("NG_PositionJournals", resourceCulture);
    }
    
    public static string GetNgPositions() {
        return GetResourceManager().GetString("NG_Positions", resourceCulture);
    }
    
    public static string GetNgPositionsGantt() {
        return GetResourceManager().GetString("NG_PositionsGantt", resourceCulture);
    }
    
    public static string GetNgPositionSizeCalculator() {
        return GetResourceManager().GetString("NG_PositionSizeCalculator", resourceCulture);
    }
    
    public static string GetNgPositionTotalEquity() {
        return GetResourceManager().GetString("NG_PositionTotalEquity", resourceCulture);
    }
    
    public static string GetNgPriceAction() {
        return GetResourceManager().GetString("NG_PriceAction", resourceCulture);
    }
    
    public static string GetNgProperties() {
        return GetResourceManager().GetString("NG_Properties", resourceCulture);
    }
    
    public static string GetNgReports() {
        return GetResourceManager().GetString("NG_Reports", resourceCulture);
    }
    
    public static string GetNgRisk() {
        return GetResourceManager().GetString("NG_Risk", resourceCulture);
    }
    
    public static string GetNgRMultipleCumulative() {
        return GetResourceManager().GetString("NG_RMultipleCumulative", resourceCulture);
    }
    
    public static string GetNgRMultipleDistribution() {
        return GetResourceManager().GetString("NG_RMultipleDistribution", resourceCulture);
    }
    
    public static string GetNgStatistics() {
        return GetResourceManager().GetString("NG_Statistics", resourceCulture);
    }
    
    public static string GetNgStockChartsView() {
        return GetResourceManager().GetString("NG_StockChartsView", resourceCulture);
    }
    
    public static string GetNgTax() {
        return GetResourceManager().GetString("NG_Tax", resourceCulture);
    }
    
    public static string GetNgTaxReport() {
        return GetResourceManager().GetString("NG_TaxReport", resourceCulture);
    }
    
    public static string GetNgTimeDistribution() {
        return GetResourceManager().GetString("NG_TimeDistribution", resourceCulture);
    }
    
    public static string GetNgTimeOfOpenPositions() {
        return GetResourceManager().GetString("NG_TimeOfOpenPositions", resourceCulture);
    }
    
    public static string GetNgTracker() {
        return GetResourceManager().GetString("NG_Tracker", resourceCulture);
    }
    
    public static string GetNgTrades() {
        return GetResourceManager().GetString("NG_Trades", resourceCulture);
    }
    
    public static string GetNgTrading() {
        return GetResourceManager().GetString("NG_Trading", resourceCulture);
    }
    
    public static string GetNgTradingPlans() {
        return GetResourceManager().GetString("NG_TradingPlans", resourceCulture);
    }
    
    public static string GetNgViews() {
        return GetResourceManager().GetString("NG_Views", resourceCulture);
    }
    
    public static string GetNgWatchlist() {
        return GetResourceManager().GetString("NG_Watchlist", resourceCulture);
    }
    
    public static string GetNo() {
        return GetResourceManager().GetString("NO", resourceCulture);
    }
    
    public static string GetNsCall() {
        return GetResourceManager().GetString("NS_Call", resourceCulture);
    }
    
    public static string GetNsPut() {
        return GetResourceManager().GetString("NS_Put", resourceCulture);
    }
    
    public static string GetNsUnderlying() {
        return GetResourceManager().GetString("NS_Underlying", resourceCulture);
    }
    
    public static string GetOpSetLastPrices() {
        return GetResourceManager().GetString("OP_SetLastPrices", resourceCulture);
    }
    
    public static string GetOvDeleteOrder() {
        return GetResourceManager().GetString("OV_DeleteOrder", resourceCulture);
    }
    
    public static string GetPeClear() {
        return GetResourceManager().GetString("PE_Clear", resourceCulture);
    }
    
    public static string GetPfAdvisorFees() {
        return GetResourceManager().GetString("PF_AdvisorFees", resourceCulture);
    }
    
    public static string GetPfAnnualizedGain() {
        return GetResourceManager().GetString("PF_AnnualizedGain", resourceCulture);
    }
    
    public static string GetPfAverageInitialRisk() {
        return GetResourceManager().GetString("PF_AverageInitialRisk", resourceCulture);
    }
    
    public static string GetPfAverageInitialRiskPercent() {
        return GetResourceManager().GetString("PF_AverageInitialRiskPercent", resourceCulture);
    }
    
    public static string GetPfAverageLoss() {
        return GetResourceManager().GetString("PF_AverageLoss", resourceCulture);
    }
    
    public static string GetPfAveragePositionsHoldingTime() {
        return GetResourceManager().GetString("PF_AveragePositionsHoldingTime", resourceCulture);
    }
    
    public static string GetPfAverageProfit() {
        return GetResourceManager().GetString("PF_AverageProfit", resourceCulture);
    }
    
    public static string GetPfAverageProfitLoss() {
        return GetResourceManager().GetString("PF_AverageProfitLoss", resourceCulture);
    }
    
    public static string GetPfAverageRMultipleLoss() {
        return GetResourceManager().GetString("PF_AverageRMultipleLoss", resourceCulture);
    }
    
    public static string GetPfAverageRMultipleWin() {
        return GetResourceManager().GetString("PF_AverageRMultipleWin", resourceCulture);
    }
    
    public static string GetPfBondInterest() {
        return GetResourceManager().GetString("PF_BondInterest", resourceCulture);
    }
    
    public static string GetPfCommission() {
        return GetResourceManager().GetString("PF_Commission", resourceCulture);
    }
    
    public static string GetPfDay() {
        return GetResourceManager().GetString("PF_Day", resourceCulture);
    }
    
    public static string GetPfDays() {
        return GetResourceManager().GetString("PF_Days", resourceCulture);
    }
    
    public static string GetPfDeposits() {
        return GetResourceManager().GetString("PF_Deposits", resourceCulture);
    }
    
    public static string GetPfDividends() {
        return GetResourceManager().GetString("PF_Dividends", resourceCulture);
    }
    
    public static string GetPfEndingtotalEquity() {
        return GetResourceManager().GetString("PF_EndingtotalEquity", resourceCulture);
    }
    
    public static string GetPfExpectation() {
        return GetResourceManager().GetString("PF_Expectation", resourceCulture);
    }
    
    public static string GetPfFlatPositions() {
        return GetResourceManager().GetString("PF_FlatPositions", resourceCulture);
    }
    
    public static string GetPfFlatPositionsPercent() {
        return GetResourceManager().GetString("PF_FlatPositionsPercent", resourceCulture);
    }
    
    public static string GetPfGrossLoss() {
        return GetResourceManager().GetString("PF_GrossLoss", resourceCulture);
    }
    
    public static string GetPfGrossProfit() {
        return GetResourceManager().GetString("PF_GrossProfit", resourceCulture);
    }
    
    public static string GetPfHour() {
        return GetResourceManager().GetString("PF_Hour", resourceCulture);
    }
    
    public static string GetPfHours() {
        return GetResourceManager().GetString("PF_Hours", resourceCulture);
    }
    
    public static string GetPfInterest() {
        return GetResourceManager().GetString("PF_Interest", resourceCulture);
    }
    
    public static string GetPfIrr() {
        return GetResourceManager().GetString("PF_IRR", resourceCulture);
    }
    
    public static string GetPfLong() {
        return GetResourceManager().GetString("PF_Long", resourceCulture);
    }
    
    public static string GetPfLongestPositionHoldingTime() {
        return GetResourceManager().GetString("PF_LongestPositionHoldingTime", resourceCulture);
    }
    
    public static string GetPfLoosingPercentage() {
        return GetResourceManager().GetString("PF_LoosingPercentage", resourceCulture);
    }
    
    public static string GetPfLoosingPositions() {
        return GetResourceManager().GetString("PF_LoosingPositions", resourceCulture);
    }
    
    public static string GetPfMaxConsecutive() {
        return GetResourceManager().GetString("PF_MaxConsecutive", resourceCulture);
    }
    
    public static string GetPfMinute() {
        return GetResourceManager().GetString("PF_Minute", resourceCulture);
    }
    
    public static string GetPfMinutes() {
        return GetResourceManager().GetString("PF_Minutes", resourceCulture);
    }
    
    public static string GetPfNa() {
        return GetResourceManager().GetString("PF_NA", resourceCulture);
    }
    
    public static string GetPfNetProfit() {
        return GetResourceManager().GetString("PF_NetProfit", resourceCulture);
    }
    
    public static string GetPfNetProfitPercentage() {
        return GetResourceManager().GetString("PF_NetProfitPercentage", resourceCulture);
    }
    
    public static string GetPfNumberOfPositions() {
        return GetResourceManager().GetString("PF_NumberOfPositions", resourceCulture);
    }
    
    public static string GetPfOtherFees() {
        return GetResourceManager().GetString("PF_OtherFees", resourceCulture);
    }
    
    public static string GetPfPerformanceDetailed() {
        return GetResourceManager().GetString("PF_PerformanceDetailed", resourceCulture);
    }
    
    public static string GetPfPerformanceSummaryBasedOnPositions() {
        return GetResourceManager().GetString("PF_PerformanceSummaryBasedOnPositions", resourceCulture);
    }
    
    public static string GetPfPerformanceSummaryBasedOnTotalEquity() {
        return GetResourceManager().GetString("PF_PerformanceSummaryBasedOnTotalEquity", resourceCulture);
    }
    
    public static string GetPfProfitFactor() {
        return GetResourceManager().GetString("PF_ProfitFactor", resourceCulture);
    }
    
    public static string GetPfRealizedNetProfit() {
        return GetResourceManager().GetString("PF_RealizedNetProfit", resourceCulture);
    }
    
    public static string GetPfRealizedNetProfitPercentage() {
        return GetResourceManager().GetString("PF_RealizedNetProfitPercentage", resourceCulture);
    }
    
    public static string GetPfRealizedProfit() {
        return GetResourceManager().GetString("PF_RealizedProfit", resourceCulture);
    }
    
    public static string GetPfRealizedProfitPercentage() {
        return GetResourceManager().GetString("PF_RealizedProfitPercentage", resourceCulture);
    }
    
    public static string GetPfRMultipleCumulative() {
        return GetResourceManager().GetString("PF_RMultipleCumulative", resourceCulture);
    }
    
    public static string GetPfShort() {
        return GetResourceManager().GetString("PF_Short", resourceCulture);
    }
    
    public static string GetPfSpread() {
        return GetResourceManager().GetString("PF_Spread", resourceCulture);
    }
    
    public static string GetPfStartingTotalEquity() {
        return GetResourceManager().GetString("PF_StartingTotalEquity", resourceCulture);
    }
    
    public static string GetPfSwap() {
        return GetResourceManager().GetString("PF_Swap", resourceCulture);
    }
    
    public static string GetPfTax() {
        return GetResourceManager().GetString("PF_Tax", resourceCulture);
    }
    
    public static string GetPfTotal() {
        return GetResourceManager().GetString("PF_Total", resourceCulture);
    }
    
    public static string GetPfTwr() {
        return GetResourceManager().GetString("PF_TWR", resourceCulture);
    }
    
    public static string GetPfWinningPercentage() {
        return GetResourceManager().GetString("PF_WinningPercentage", resourceCulture);
    }
    
    public static string GetPfWinningPositions() {
        return GetResourceManager().GetString("PF_WinningPositions", resourceCulture);
    }
    
    public static string GetPfWithdraws() {
        return GetResourceManager().GetString("PF_Withdraws", resourceCulture);
    }
    
    public static string GetPgAccount() {
        return GetResourceManager().GetString("PG_Account", resourceCulture);
    }
    
    public static string GetPgClose() {
        return GetResourceManager().GetString("PG_Close", resourceCulture);
    }
    
    public static string GetPgCommisson() {
        return GetResourceManager().GetString("PG_Commisson", resourceCulture);
    }
    
    public static string GetPgDatabaseInfo() {
        return GetResourceManager().GetString("PG_DatabaseInfo", resourceCulture);
    }
    
    public static string GetPgEntryDate() {
        return GetResourceManager().GetString("PG_EntryDate", resourceCulture);
    }
    
    public static string GetPgExitDate() {
        return GetResourceManager().GetString("PG_ExitDate", resourceCulture);
    }
    
    public static string GetPgGeneralStatitics() {
        return GetResourceManager().GetString("PG_GeneralStatitics", resourceCulture);
    }
    
    public static string GetPgOpen() {
        return GetResourceManager().GetString("PG_Open", resourceCulture);
    }
    
    public static string GetPgPosition() {
        return GetResourceManager().GetString("PG_Position", resourceCulture);
    }
    
    public static string GetPgProfit() {
        return GetResourceManager().GetString("PG_Profit", resourceCulture);
    }
    
    public static string GetPgShares() {
        return GetResourceManager().GetString("PG_Shares", resourceCulture);
    }
    
    public static string GetPgSpreadType() {
        return GetResourceManager().GetString("PG_SpreadType", resourceCulture);
    }
    
    public static string GetPrOverwrite() {
        return GetResourceManager().GetString("PR_Overwrite", resourceCulture);
    }
    
    public static string GetPrPresetNameExists() {
        return GetResourceManager().GetString("PR_PresetNameExists", resourceCulture);
    }
    
    public static string GetPrSave() {
        return GetResourceManager().GetString("PR_Save", resourceCulture);
    }
    
    public static string GetPsAllAssetCategories() {
        return GetResourceManager().GetString("PS_AllAssetCategories", resourceCulture);
    }
    
    public static string GetPvPnl() {
        return GetResourceManager().GetString("PV_PnL", resourceCulture);
    }
    
    public static string GetPvRunningPnl() {
        return GetResourceManager().GetString("PV_RunningPnL", resourceCulture);
    }
    
    public static string GetPvUnderlyingPrice() {
        return GetResourceManager().GetString("PV_UnderlyingPrice", resourceCulture);
    }
    
    public static string GetPveCustomValue() {
        return GetResourceManager().GetString("PVE_CustomValue", resourceCulture);
    }
    
    public static string GetRaAnnualizedReturn() {
        return GetResourceManager().GetString("RA_AnnualizedReturn", resourceCulture);
    }
    
    public static string GetRaAnnualizedSd() {
        return GetResourceManager().GetString("RA_AnnualizedSD", resourceCulture);
    }
    
    public static string GetRaDownsideDeviation() {
        return GetResourceManager().GetString("RA_DownsideDeviation", resourceCulture);
    }
    
    public static string GetRaExcessReturn() {
        return GetResourceManager().GetString("RA_ExcessReturn", resourceCulture);
    }
    
    public static string GetRaMar() {
        return GetResourceManager().GetString("RA_MAR", resourceCulture);
    }
    
    public static string GetRaMeanReturn() {
        return GetResourceManager().GetString("RA_MeanReturn", resourceCulture);
    }
    
    public static string GetRaMonthly() {
        return GetResourceManager().GetString("RA_Monthly", resourceCulture);
    }
    
    public static string GetRaMonthlyEquityReturn() {
        return GetResourceManager().GetString("RA_MonthlyEquityReturn", resourceCulture);
    }
    
    public static string GetRaRfr() {
        return GetResourceManager().GetString("RA_RFR", resourceCulture);
    }
    
    public static string GetRaSharpeRatio() {
        return GetResourceManager().GetString("RA_SharpeRatio", resourceCulture);
    }
    
    public static string GetRaSortinoRatio() {
        return GetResourceManager().GetString("RA_SortinoRatio", resourceCulture);
    }
    
    public static string GetRaStandardDeviation() {
        return GetResourceManager().GetString("RA_StandardDeviation", resourceCulture);
    }
    
    public static string GetRaWeekly() {
        return GetResourceManager().GetString("RA_Weekly", resourceCulture);
    }
    
    public static string GetRaWeeklyEquityReturn() {
        return GetResourceManager().GetString("RA_WeeklyEquityReturn", resourceCulture);
    }
    
    public static string GetRaYearlyEquityReturn() {
        return GetResourceManager().GetString("RA_YearlyEquityReturn", resourceCulture);
    }
    
    public static string GetRaZeroPercent() {
        return GetResourceManager().GetString("RA_ZeroPercent", resourceCulture);
    }
    
    public static string GetReAverage() {
        return GetResourceManager().GetString("RE_Average", resourceCulture);
    }
    
    public static string GetReEnteredLicenseNotValid() {
        return GetResourceManager().GetString("RE_ENTERED_LICENSE_NOT_VALID", resourceCulture);
    }
    
    public static string GetReExpiration() {
        return GetResourceManager().GetString("RE_EXPIRATION", resourceCulture);
    }
    
    public static string GetReExpired() {
        return GetResourceManager().GetString("RE_EXPIRED", resourceCulture);
    }
    
    public static string GetRePleaseEnterSubKey() {
        return GetResourceManager().GetString("RE_PLEASE_ENTER_SUB_KEY", resourceCulture);
    }
    
    public static string GetReTrialExpired() {
        return GetResourceManager().GetString("RE_TrialExpired", resourceCulture);
    }
    
    public static string GetReTrialModeYouHave() {
        return GetResourceManager().GetString("RE_TrialModeYouHave", resourceCulture);
    }
    
    public static string GetReTrialUnknownTime() {
        return GetResourceManager().GetString("RE_TrialUnknownTime", resourceCulture);
    }
    
    public static string GetReValidatingLicense() {
        return GetResourceManager().GetString("RE_ValidatingLicense", resourceCulture);
    }
    
    public static string GetReValidationError() {
        return GetResourceManager().GetString("RE_VALIDATION_ERROR", resourceCulture);
    }
    
    public static string GetReYouAreNotRegistered() {
        return GetResourceManager().GetString("RE_YOU_ARE_NOT_REGISTERED", resourceCulture);
    }
    
    public static string GetReYouHave() {
        return GetResourceManager().GetString("RE_YOU_HAVE", resourceCulture);
    }
    
    public static string GetReYouHaveXDaysRemaining() {
        return GetResourceManager().GetString("RE_YouHaveXDaysRemaining", resourceCulture);
    }
    
    public static string GetReYouHaveXHoursRemaining() {
        return GetResourceManager().GetString("RE_YouHaveXHoursRemaining", resourceCulture);
    }
    
    public static string GetReYouHaveXMinutesRemaning() {
        return GetResourceManager().GetString("RE_YouHaveXMinutesRemaning", resourceCulture);
    }
    
    public static string GetReYouMustDowngrade() {
        return GetResourceManager().GetString("RE_YouMustDowngrade", resourceCulture);
    }
    
    public static string GetReYourLicesenceExpired() {
        return GetResourceManager().GetString("RE_YOUR_LICESENCE_EXPIRED", resourceCulture);
    }
    
    public static string GetRiBuy() {
        return GetResourceManager().GetString("RI_Buy", resourceCulture);
    }
    
    public static string GetRiSell() {
        return GetResourceManager().GetString("RI_Sell", resourceCulture);
    }
    
    public static string GetRrBondInterest() {
        return GetResourceManager().GetString("RR_BondInterest", resourceCulture);
    }
    
    public static string GetRrDividend() {
        return GetResourceManager().GetString("RR_Dividend", resourceCulture);
    }
    
    public static string GetRrInterest() {
        return GetResourceManager().GetString("RR_Interest", resourceCulture);
    }
    
    public static string GetRrTax() {
        return GetResourceManager().GetString("RR_Tax", resourceCulture);
    }
    
    public static string GetSbOneClickTradeDisabled() {
        return GetResourceManager().GetString("SB_OneClickTradeDisabled", resourceCulture);
    }
    
    public static string GetSbOrderCancelled() {
        return GetResourceManager().GetString("SB_OrderCancelled", resourceCulture);
    }
    
    public static string GetSeAbbreviateShares() {
        return GetResourceManager().GetString("SE_AbbreviateShares", resourceCulture);
    }
    
    public static string GetSeAccountingMethod() {
        return GetResourceManager().GetString("SE_AccountingMethod", resourceCulture);
    }
    
    public static string GetSeAccountingMethodDescription() {
        return GetResourceManager().GetString("SE_AccountingMethodDescription", resourceCulture);
    }
    
    public static string GetSeAutogenerateFilterForEachTag() {
        return GetResourceManager().GetString("SE_AutogenerateFilterForEachTag", resourceCulture);
    }
    
    public static string GetSeBackupSettings() {
        return GetResourceManager().GetString("SE_BackupSettings", resourceCulture);
    }
    
    public static string GetSeBaseCulture() {
        return GetResourceManager().GetString("SE_BaseCulture", resourceCulture);
    }
    
    public static string GetSeConversionRate() {
        return GetResourceManager().GetString("SE_ConversionRate", resourceCulture);
    }
    
    public static string GetSeConversionRateDescription() {
        return GetResourceManager().GetString("SE_ConversionRateDescription", resourceCulture);
    }
    
    public static string GetSeCurrency() {
        return GetResourceManager().GetString("SE_Currency", resourceCulture);
    }
    
    public static string GetSeCurrencyDescription() {
        return GetResourceManager().GetString("SE_CurrencyDescription", resourceCulture);
    }
    
    public static string GetSeDescription() {
        return GetResourceManager().GetString("SE_Description", resourceCulture);
    }
    
    public static string GetSeDescriptionDescription() {
        return GetResourceManager().GetString("SE_DescriptionDescription", resourceCulture);
    }
    
    public static string GetSeDigits() {
        return GetResourceManager().GetString("SE_Digits", resourceCulture);
    }
    
    public static string GetSeDownloadConversionRates() {
        return GetResourceManager().GetString("SE_DownloadConversionRates", resourceCulture);
    }
    
    public static string GetSeDownloadConversionRatesDesc() {
        return GetResourceManager().GetString("SE_DownloadConversionRatesDesc", resourceCulture);
    }
    
    public static string GetSeDownloadOlder() {
        return GetResourceManager().GetString("SE_DownloadOlder", resourceCulture);
    }
    
    public static string GetSeExchange() {
        return GetResourceManager().GetString("SE_Exchange", resourceCulture);
    }
    
    public static string GetSeExchangeDescription() {
        return GetResourceManager().GetString("SE_ExchangeDescription", resourceCulture);
    }
    
    public static string GetSeForexOrderingMethod() {
        return GetResourceManager().GetString("SE_ForexOrderingMethod", resourceCulture);
    }
    
    public static string GetSeForexOrderingMethodDescription() {
        return GetResourceManager().GetString("SE_ForexOrderingMethodDescription", resourceCulture);
    }
    
    public static string GetSeGenerateFilterFromTags() {
        return GetResourceManager().GetString("SE_GenerateFilterFromTags", resourceCulture);
    }
    
    public static string GetSeHiddenTradeColor() {
        return GetResourceManager().GetString("SE_HiddenTradeColor", resourceCulture);
    }
    
    public static string GetSeHiddenTradeColorDescription() {
        return GetResourceManager().GetString("SE_HiddenTradeColorDescription", resourceCulture);
    }
    
    public static string GetSeHowManyDigits() {
        return GetResourceManager().GetString("SE_HowManyDigits", resourceCulture);
    }
    
    public static string GetSeInvalidRowColor() {
        return GetResourceManager().GetString("SE_InvalidRowColor", resourceCulture);
    }
    
    public static string GetSeInvalidRowColorDescription() {
        return GetResourceManager().GetString("SE_InvalidRowColorDescription", resourceCulture);
    }
    
    public static string GetSeLine1Color() {
        return GetResourceManager().GetString("SE_Line1Color", resourceCulture);
    }
    
    public static string GetSeLine1ColorDescription() {
        return GetResourceManager().GetString("SE_Line1ColorDescription", resourceCulture);
    }
    
    public static string GetSeLine1Name() {
        return GetResourceManager().GetString("SE_Line1Name", resourceCulture);
    }
    
    public static string GetSeLine1NameDescription() {
        return GetResourceManager().GetString("SE_Line1NameDescription", resourceCulture);
    }
    
    public static string GetSeLine1Value() {
        return GetResourceManager().GetString("SE_Line1Value", resourceCulture);
    }
    
    public static string GetSeLine1ValueDescription() {
        return GetResourceManager().GetString("SE_Line1ValueDescription", resourceCulture);
    }
    
    public static string GetSeLine2Color() {
        return GetResourceManager().GetString("SE_Line2Color", resourceCulture);
    }
    
    public static string GetSeLine2ColorDescription() {
        return GetResourceManager().GetString("SE_Line2ColorDescription", resourceCulture);
    }
    
    public static string GetSeLine2Name() {
        return GetResourceManager().GetString("SE_Line2Name", resourceCulture);
    }
    
    public static string GetSeLine2NameDescription() {
        return GetResourceManager().GetString("SE_Line2NameDescription", resourceCulture);
    }
    
    public static string GetSeLine2Value() {
        return GetResourceManager().GetString("SE_Line2Value", resourceCulture);
    }
    
    public static string GetSeLine2ValueDescription() {
        return GetResourceManager().GetString("SE_Line2ValueDescription", resourceCulture);
    }
    
    public static string GetSeLossColor() {
        return GetResourceManager().GetString("SE_LossColor", resourceCulture);
    }
    
    public static string GetSeLossColorDescription() {
        return GetResourceManager().GetString("SE_LossColorDescription", resourceCulture);
    }
    
    public static string GetSeManualInsertDisabled() {
        return GetResourceManager().GetString("SE_ManualInsertDisabled", resourceCulture);
    }
    
    public static string GetSeManualInsertDisabledDescription() {
        return GetResourceManager().GetString("SE_ManualInsertDisabledDescription", resourceCulture);
    }
    
    public static string GetSeMarketCloseTime() {
        return GetResourceManager().GetString("SE_MarketCloseTime", resourceCulture);
    }
    
    public static string GetSeMinimumAcceptableReturn() {
        return GetResourceManager().GetString("SE_MinimumAcceptableReturn", resourceCulture);
    }
    
    public static string GetSeMultiplier() {
        return GetResourceManager().GetString("SE_Multiplier", resourceCulture);
    }
    
    public static string GetSeMultiplierDescription() {
        return GetResourceManager().GetString("SE_MultiplierDescription", resourceCulture);
    }
    
    public static string GetSeOptionType() {
        return GetResourceManager().GetString("SE_OptionType", resourceCulture);
    }
    
    public static string GetSeOptionTypeDescription() {
        return GetResourceManager().GetString("SE_OptionTypeDescription", resourceCulture);
    }
    
    public static string GetSePlotTradesOnStockChart() {
        return GetResourceManager().GetString("SE_PlotTradesOnStockChart", resourceCulture);
    }
    
    public static string GetSePresets() {
        return GetResourceManager().GetString("SE_Presets", resourceCulture);
    }
    
    public static string GetSePresetsDescription() {
        return GetResourceManager().GetString("SE_PresetsDescription", resourceCulture);
    }
    
    public static string GetSeProfitColor() {
        return GetResourceManager().GetString("SE_ProfitColor", resourceCulture);
    }
    
    public static string GetSeProfitColorDescription() {
        return GetResourceManager().GetString("SE_ProfitColorDescription", resourceCulture);
    }
    
    public static string GetSeQuantity() {
        return GetResourceManager().GetString("SE_Quantity", resourceCulture);
    }
    
    public static string GetSeQuantityDescription() {
        return GetResourceManager().GetString("SE_QuantityDescription", resourceCulture);
    }
    
    public static string GetSeReportSettings() {
        return GetResourceManager().GetString("SE_ReportSettings", resourceCulture);
    }
    
    public static string GetSeRiskAnalysis() {
        return GetResourceManager().GetString("SE_RiskAnalysis", resourceCulture);
    }
    
    public static string GetSeRiskFreeRate() {
        return GetResourceManager().GetString("SE_RiskFreeRate", resourceCulture);
    }
    
    public static string GetSeSelectionGridColor() {
        return GetResourceManager().GetString("SE_SelectionGridColor", resourceCulture);
    }
    
    public static string GetSeSelectionGridColorDescription() {
        return GetResourceManager().GetString("SE_SelectionGridColorDescription", resourceCulture);
    }
    
    public static string GetSeShadingMode() {
        return GetResourceManager().GetString("SE_ShadingMode", resourceCulture);
    }
    
    public static string GetSeShagingModeDescription() {
        return GetResourceManager().GetString("SE_ShagingModeDescription", resourceCulture);
    }
    
    public static string GetSeStrike() {
        return GetResourceManager().GetString("SE_Strike", resourceCulture);
    }
    
    public static string GetSeStrikeDescription() {
        return GetResourceManager().GetString("SE_StrikeDescription", resourceCulture);
    }
    
    public static string GetSeTicker() {
        return GetResourceManager().GetString("SE_Ticker", resourceCulture);
    }
    
    public static string GetSeTickerDescription() {
        return GetResourceManager().GetString("SE_TickerDescription", resourceCulture);
    }
    
    public static string GetSeTradedMarkets() {
        return GetResourceManager().GetString("SE_TradedMarkets", resourceCulture);
    }
    
    public static string GetSeTradeInsertDescription() {
        return GetResourceManager().GetString("SE_TradeInsertDescription", resourceCulture);
    }
    
    public static string GetSeTradeInsertName() {
        return GetResourceManager().GetString("SE_TradeInsertName", resourceCulture);
    }
    
    public static string GetSeTradeType() {
        return GetResourceManager().GetString("SE_TradeType", resourceCulture);
    }
    
    public static string GetSeTradeTypeDescription() {
        return GetResourceManager().GetString("SE_TradeTypeDescription", resourceCulture);
    }
    
    public static string GetSeUse3D() {
        return GetResourceManager().GetString("SE_Use3D", resourceCulture);
    }
    
    public static string GetSeUse3DDescription() {
        return GetResourceManager().GetString("SE_Use3DDescription", resourceCulture);
    }
    
    public static string GetSfVersion() {
        return GetResourceManager().GetString("SF_Version", resourceCulture);
    }
    
    public static string GetSlOrderMustBeBetweenDateValues() {
        return GetResourceManager().GetString("SL_OrderMustBeBetweenDateValues", resourceCulture);
    }
    
    public static string GetSlPriceMustBePositiveValue() {
        return GetResourceManager().GetString("SL_PriceMustBePositiveValue", resourceCulture);
    }
    
    public static string GetSsAllTradeView() {
        return GetResourceManager().GetString("SS_AllTradeView", resourceCulture);
    }
    
    public static string GetSsChartSettings() {
        return GetResourceManager().GetString("SS_ChartSettings", resourceCulture);
    }
    
    public static string GetSsGridColumnFormatting() {
        return GetResourceManager().GetString("SS_GridColumnFormatting", resourceCulture);
    }
    
    public static string GetSsLeverageSettings() {
        return GetResourceManager().GetString("SS_LeverageSettings", resourceCulture);
    }
    
    public static string GetSsLookandFeel() {
        return GetResourceManager().GetString("SS_LookandFeel", resourceCulture);
    }
    
    public static string GetSsOpenPositionTableColumnOrder() {
        return GetResourceManager().GetString("SS_OpenPositionTableColumnOrder", resourceCulture);
    }
    
    public static string GetSsOpenPositionView() {
        return GetResourceManager().GetString("SS_OpenPositionView", resourceCulture);
    }
    
    public static string GetSsOrderTableColumnOrder() {
        return GetResourceManager().GetString("SS_OrderTableColumnOrder", resourceCulture);
    }
    
    public static string GetSsPositionTableColumnOrder() {
        return GetResourceManager().GetString("SS_PositionTableColumnOrder", resourceCulture);
    }
    
    public static string GetSsPositionView() {
        return GetResourceManager().GetString("SS_PositionView", resourceCulture);
    }
    
    public static string GetSsSetLastPricesTableColumnOrder() {
        return GetResourceManager().GetString("SS_SetLastPricesTableColumnOrder", resourceCulture);
    }
    
    public static string GetSsSystemTray() {
        return GetResourceManager().GetString("SS_SystemTray", resourceCulture);
    }
    
    public static string GetSsTaxSettings() {
        return GetResourceManager().GetString("SS_TaxSettings", resourceCulture);
    }
    
    public static string GetSsTradeTableColumnOrder() {
        return GetResourceManager().GetString("SS_TradeTableColumnOrder", resourceCulture);
    }
    
    public static string GetStExpired() {
        return GetResourceManager().GetString("ST_Expired", resourceCulture);
    }
    
    public static string GetStNotRegistered() {
        return GetResourceManager().GetString("ST_NotRegistered", resourceCulture);
    }
    
    public static string GetStOkFirstPart() {
        return GetResourceManager().GetString("ST_OK_FirstPart", resourceCulture);
    }
    
    public static string GetStOkSecondPart() {
        return GetResourceManager().GetString("ST_OK_SecondPart", resourceCulture);
    }
    
    public static string GetStResidual() {
        return GetResourceManager().GetString("ST_Residual", resourceCulture);
    }
    
    public static string GetStValidationFailed() {
        return GetResourceManager().GetString("ST_ValidationFailed", resourceCulture);
    }
    
    public static string GetStValidationPosponed() {
        return GetResourceManager().GetString("ST_ValidationPosponed", resourceCulture);
    }
    
    public static string GetStValidationStarted() {
        return GetResourceManager().GetString("ST_ValidationStarted", resourceCulture);
    }
    
    public static string GetStValidationSucced() {
        return GetResourceManager().GetString("ST_ValidationSucced", resourceCulture);
    }
    
    public static string GetStYouHaveXDaysSubscription() {
        return GetResourceManager().GetString("ST_YouHaveXDaysSubscription", resourceCulture);
    }
    
    public static string GetString1() {
        return GetResourceManager().GetString("String1", resourceCulture);
    }
    
    public static string GetTdgValidComissionMustBeNumber() {
        return GetResourceManager().GetString("TDG_VALID_ComissionMustBeNumber", resourceCulture);
    }
    
    public static string GetTdgValidComissionMustBeSmallerOrEqualThan0() {
        return GetResourceManager().GetString("TDG_VALID_ComissionMustBeSmallerOrEqualThan0", resourceCulture);
    }
    
    public static string GetTdgValidConversionRateMustBeLargerThan0() {
        return GetResourceManager().GetString("TDG_VALID_ConversionRateMustBeLargerThan0", resourceCulture);
    }
    
    public static string GetTdgValidConversionRateMustBeNumber() {
        return GetResourceManager().GetString("TDG_VALID_ConversionRateMustBeNumber", resourceCulture);
    }
    
    public static string GetTdgValidMultiplierMusBeOne() {
        return GetResourceManager().GetString("TDG_VALID_MultiplierMusBeOne", resourceCulture);
    }
    
    public static string GetTdgValidMultiplierMustBeGreaterOrEqualOne() {
        return GetResourceManager().GetString("TDG_VALID_MultiplierMustBeGreaterOrEqualOne", resourceCulture);
    }
    
    public static string GetTdgValidPriceMustBeLargerThan0() {
        return GetResourceManager().GetString("TDG_VALID_PriceMustBeLargerThan0", resourceCulture);
    }
    
    public static string GetTdgValidPriceMustBeNumber() {
        return GetResourceManager().GetString("TDG_VALID_PriceMustBeNumber", resourceCulture);
    }
    
    public static string GetTdgValidSharesMustBeInteger() {
        return GetResourceManager().GetString("TDG_VALID_SharesMustBeInteger", resourceCulture);
    }
    
    public static string GetTdgValidSharesMustBeNon0Integer() {
        return GetResourceManager().GetString("TDG_VALID_SharesMustBeNon0Integer", resourceCulture);
    }
    
    public static string GetTdgValidSharesMustBeNotNull() {
        return GetResourceManager().GetString("TDG_VALID_SharesMustBeNotNull", resourceCulture);
    }
    
    public static string GetTdgValidStrikeMustBeInteger() {
        return GetResourceManager().GetString("TDG_VALID_StrikeMustBeInteger", resourceCulture);
    }
    
    public static string GetTdgValidStrikeMustBeLargerOrEqualThan0() {
        return GetResourceManager().GetString("TDG_VALID_StrikeMustBeLargerOrEqualThan0", resourceCulture);
    }
    
    public static string GetTdgValidStrikeMustBeNonNegativeNumber() {
        return GetResourceManager().GetString("TDG_VALID_StrikeMustBeNonNegativeNumber", resourceCulture);
    }
    
    public static string GetTgGenerationFailed() {
        return GetResourceManager().GetString("TG_GenerationFailed", resourceCulture);
    }
    
    public static string GetTgInitialDepositEarlier() {
        return GetResourceManager().GetString("TG_InitialDepositEarlier", resourceCulture);
    }
    
    public static string GetTgInitialDepositFirst() {
        return GetResourceManager().GetString("TG_InitialDepositFirst", resourceCulture);
    }
    
    public static string GetTlDeleteTrade() {
        return GetResourceManager().GetString("TL_DeleteTrade", resourceCulture);
    }
    
    public static string GetTlDeleteTrades() {
        return GetResourceManager().GetString("TL_DeleteTrades", resourceCulture);
    }
    
    public static string GetTlcFifteen() {
        return GetResourceManager().GetString("TLC_Fifteen", resourceCulture);
    }
    
    public static string GetTlcFiveMins() {
        return GetResourceManager().GetString("TLC_FiveMins", resourceCulture);
    }
    
    public static string GetTlcFlat() {
        return GetResourceManager().GetString("TLC_Flat", resourceCulture);
    }
    
    public static string GetTlcFourHour() {
        return GetResourceManager().GetString("TLC_FourHour", resourceCulture);
    }
    
    public static string GetTlcHalfYear() {
        return GetResourceManager().GetString("TLC_HalfYear", resourceCulture);
    }
    
    public static string GetTlcLoss() {
        return GetResourceManager().GetString("TLC_Loss", resourceCulture);
    }
    
    public static string GetTlcMultiYear() {
        return GetResourceManager().GetString("TLC_MultiYear", resourceCulture);
    }
    
    public static string GetTlcOneDay() {
        return GetResourceManager().GetString("TLC_OneDay", resourceCulture);
    }
    
    public static string GetTlcOneHour() {
        return GetResourceManager().GetString("TLC_OneHour", resourceCulture);
    }
    
    public static string GetTlcOneMin() {
        return GetResourceManager().GetString("TLC_OneMin", resourceCulture);
    }
    
    public static string GetTlcOneMonth() {
        return GetResourceManager().GetString("TLC_OneMonth", resourceCulture);
    }
    
    public static string GetTlcOneWeek() {
        return GetResourceManager().GetString("TLC_OneWeek", resourceCulture);
    }
    
    public static string GetTlcProfit() {
        return GetResourceManager().GetString("TLC_Profit", resourceCulture);
    }
    
    public static string GetTlcQuater() {
        return GetResourceManager().GetString("TLC_Quater", resourceCulture);
    }
    
    public static string GetTlcThreeMonth() {
        return GetResourceManager().GetString("TLC_ThreeMonth", resourceCulture);
    }
    
    public static string GetTlcTwoMins() {
        return GetResourceManager().GetString("TLC_TwoMins", resourceCulture);
    }
    
    public static string GetTlcYear() {
        return GetResourceManager().GetString("TLC_Year", resourceCulture);
    }
    
    public static string GetTrNonPaidVersion() {
        return GetResourceManager().GetString("TR_NonPaidVersion", resourceCulture);
    }
    
    public static string GetTrTaxReport() {
        return GetResourceManager().GetString("TR_TaxReport", resourceCulture);
    }
    
    public static string GetTsAllTags() {
        return GetResourceManager().GetString("TS_AllTags", resourceCulture);
    }
    
    public static string GetTsAllTickers() {
        return GetResourceManager().GetString("TS_AllTickers", resourceCulture);
    }
    
    public static string GetTsCapitalGainsReportDescription() {
        return GetResourceManager().GetString("TS_CapitalGainsReportDescription", resourceCulture);
    }
    
    public static string GetTsCapitalGainsReportFormat() {
        return GetResourceManager().GetString("TS_CapitalGainsReportFormat", resourceCulture);
    }
    
    public static string GetTsNone() {
        return GetResourceManager().GetString("TS_None", resourceCulture);
    }
    
    public static string GetTsSortRows() {
        return GetResourceManager().GetString("TS_SortRows", resourceCulture);
    }
    
    public static string GetTurboTaxFilesAllFiles() {
        return GetResourceManager().GetString("TurboTax_files_All_files__________", resourceCulture);
    }
    
    public static string GetTvAddNewTradeDisabled() {
        return GetResourceManager().GetString("TV_AddNewTradeDisabled", resourceCulture);
    }
    
    public static string GetTvAddOneInstrument() {
        return GetResourceManager().GetString("TV_AddOneInstrument", resourceCulture);
    }
    
    public static string GetTvSelectAnInstrument() {
        return GetResourceManager().GetString("TV_SelectAnInstrument", resourceCulture);
    }
    
    public static string GetUsAllUnderlyingSymbols() {
        return GetResourceManager().GetString("US_AllUnderlyingSymbols", resourceCulture);
    }
    
    public static string GetUsError() {
        return GetResourceManager().GetString("US_Error", resourceCulture);
    }
    
    public static string GetUsLatestVersion() {
        return GetResourceManager().GetString("US_LatestVersion", resourceCulture);
    }
    
    public static string GetUsNotConnected() {
        return GetResourceManager().GetString("US_NotConnected", resourceCulture);
    }
    
    public static string GetUsUpdateAvailableMessage() {
        return GetResourceManager().GetString("US_UpdateAvailableMessage", resourceCulture);
    }
    
    public static string GetUsUpdateAvailableTitle() {
        return GetResourceManager().GetString("US_UpdateAvailableTitle", resourceCulture);
    }
    
    public static string GetUsUpdateChecked() {
        return GetResourceManager().GetString("US_UpdateChecked", resourceCulture);
    }
    
    public static string GetVrNegativeValue() {
        return GetResourceManager().GetString("VR_NegativeValue", resourceCulture);
    }
    
    public static string GetVrNumber() {
        return GetResourceManager().GetString("VR_Number", resourceCulture);
    }
    
    public static string GetVrPositiveValue() {
        return GetResourceManager().GetString("VR_PositiveValue", resourceCulture);
    }
    
    public static string GetVrSelectAnInstrument() {
        return GetResourceManager().GetString("VR_SelectAnInstrument", resourceCulture);
    }
    
    public static string GetVrSelectDateTime() {
        return GetResourceManager().GetString("VR_SelectDateTime", resourceCulture);
    }
    
    public static string GetWzGoodluck() {
        return GetResourceManager().GetString("WZ_Goodluck", resourceCulture);
    }
    
    public static string GetXoExportError() {
        return GetResourceManager().GetString("XO_ExportError", resourceCulture);
    }
    
    public static string GetXoImportError() {
        return GetResourceManager().GetString("XO_ImportError", resourceCulture);
    }
    
    public static string GetXoInvalid() {
        return GetResourceManager().GetString("XO_Invalid", resourceCulture);
    }
    
    public static string GetXoUnableOpenFile() {
        return GetResourceManager().GetString("XO_UnableOpenFile", resourceCulture);
    }
    
    public static string GetXrConvertingScreenshots() {
        return GetResourceManager().GetString("XR_ConvertingScreenshots", resourceCulture);
    }
    
    public static string GetXrImportFinished() {
        return GetResourceManager().GetString("XR_ImportFinished", resourceCulture);
    }
    
    public static string GetXrLoad13() {
        return GetResourceManager().GetString("XR_Load13", resourceCulture);
    }
    
    public static string GetYes() {
        return GetResourceManager().GetString("YES", resourceCulture);
    }
}
