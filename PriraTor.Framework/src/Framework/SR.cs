/*
 * Exposes localized strings through one static property per resource key. All of them share one
 * lazily created ResourceManager and a single optional culture override. Each access performs a
 * fresh lookup, so the text follows whatever culture applies at the time of the call.
 */
namespace PriraTor.Framework
{
    /// <summary>
    ///     A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class SR
    {
        /// <summary>
        /// Created on the first read of ResourceManager and reused by every property afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Stays null until Culture is set. GetString treats a null culture as the calling thread's
        /// CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Looks up the embedded resource named "PriraTor.Framework.SR" in this assembly;
        /// renaming the namespace or the resource file without changing this string makes every
        /// property below fail to find its text.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // There is no lock. Concurrent first calls can each build a manager, and the last
                // assignment is the one kept.
                if ((resourceMan == null))
                {
                    // Looks up resources by this base name in the assembly that defines SR.
                    // Culture-specific text is searched for in satellite assemblies, falling back
                    // to the neutral resources.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PriraTor.Framework.SR", typeof(SR).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The field is static, so setting it changes the language of every later lookup in the
        /// process, on every thread.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Every access goes back to the ResourceManager rather than caching the string, so a
        /// change to Culture shows up on the next read.
        /// </summary>
        internal static string DbInconsistency
        {
            get
            {
                // GetString returns null when no culture in the fallback chain holds this key. It
                // throws MissingManifestResourceException when the neutral resources cannot be
                // found at all.
                return ResourceManager.GetString("DbInconsistency", resourceCulture);
            }
        }

        /// <summary>
        /// Only the string literal decides which entry is read. Renaming the property alone leaves
        /// the lookup unchanged, and renaming the key alone makes it return null.
        /// </summary>
        internal static string DS_DbLoadFail
        {
            get
            {
                return ResourceManager.GetString("DS_DbLoadFail", resourceCulture);
            }
        }

        internal static string DS_FailedToUpdateVersion
        {
            get
            {
                return ResourceManager.GetString("DS_FailedToUpdateVersion", resourceCulture);
            }
        }

        internal static string DS_OpeningDbFailed
        {
            get
            {
                return ResourceManager.GetString("DS_OpeningDbFailed", resourceCulture);
            }
        }

        internal static string DS_SchemaChanged
        {
            get
            {
                return ResourceManager.GetString("DS_SchemaChanged", resourceCulture);
            }
        }

        /// <summary>
        /// The class carries the attribute for StronglyTypedResourceBuilder. When the class is
        /// regenerated from its resource file, properties are rebuilt from the keys and hand edits
        /// here are replaced.
        /// </summary>
        internal static string IS_AllPositionsHaveBeenCreated
        {
            get
            {
                return ResourceManager.GetString("IS_AllPositionsHaveBeenCreated", resourceCulture);
            }
        }

        internal static string IS_AssigningPositionsFor
        {
            get
            {
                return ResourceManager.GetString("IS_AssigningPositionsFor", resourceCulture);
            }
        }

        internal static string IS_CopyElementsInto
        {
            get
            {
                return ResourceManager.GetString("IS_CopyElementsInto", resourceCulture);
            }
        }

        internal static string IS_ImportFailed
        {
            get
            {
                return ResourceManager.GetString("IS_ImportFailed", resourceCulture);
            }
        }

        internal static string IS_IsACloseLeg
        {
            get
            {
                return ResourceManager.GetString("IS_IsACloseLeg", resourceCulture);
            }
        }

        internal static string IS_ProcessingStatement
        {
            get
            {
                return ResourceManager.GetString("IS_ProcessingStatement", resourceCulture);
            }
        }

        /// <summary>
        /// Each getter returns the stored text exactly; any placeholders it contains are filled in
        /// by the caller.
        /// </summary>
        internal static string IS_SharesZero
        {
            get
            {
                return ResourceManager.GetString("IS_SharesZero", resourceCulture);
            }
        }

        internal static string IS_SplitFinished
        {
            get
            {
                return ResourceManager.GetString("IS_SplitFinished", resourceCulture);
            }
        }

        internal static string IS_SplitStarted
        {
            get
            {
                return ResourceManager.GetString("IS_SplitStarted", resourceCulture);
            }
        }

        internal static string IS_TradeWithTransactionID
        {
            get
            {
                return ResourceManager.GetString("IS_TradeWithTransactionID", resourceCulture);
            }
        }

        internal static string IW_AllTradesAssigned
        {
            get
            {
                return ResourceManager.GetString("IW_AllTradesAssigned", resourceCulture);
            }
        }

        internal static string IW_AssigningPositions
        {
            get
            {
                return ResourceManager.GetString("IW_AssigningPositions", resourceCulture);
            }
        }

        internal static string IW_CashTransactionsAdded
        {
            get
            {
                return ResourceManager.GetString("IW_CashTransactionsAdded", resourceCulture);
            }
        }

        internal static string IW_ImportCancelled
        {
            get
            {
                return ResourceManager.GetString("IW_ImportCancelled", resourceCulture);
            }
        }

        /// <summary>
        /// DebuggerNonUserCode on the class makes a debugger with Just My Code step over these
        /// getters.
        /// </summary>
        internal static string IW_ImportFinished
        {
            get
            {
                return ResourceManager.GetString("IW_ImportFinished", resourceCulture);
            }
        }

        internal static string IW_Importing
        {
            get
            {
                return ResourceManager.GetString("IW_Importing", resourceCulture);
            }
        }

        internal static string IW_ImportingCashTransactions
        {
            get
            {
                return ResourceManager.GetString("IW_ImportingCashTransactions", resourceCulture);
            }
        }

        internal static string IW_ImportingNetAssetValues
        {
            get
            {
                return ResourceManager.GetString("IW_ImportingNetAssetValues", resourceCulture);
            }
        }

        internal static string IW_ImportingOrders
        {
            get
            {
                return ResourceManager.GetString("IW_ImportingOrders", resourceCulture);
            }
        }

        internal static string IW_ImportingTrades
        {
            get
            {
                return ResourceManager.GetString("IW_ImportingTrades", resourceCulture);
            }
        }

        internal static string IW_LicenseDisabled
        {
            get
            {
                return ResourceManager.GetString("IW_LicenseDisabled", resourceCulture);
            }
        }

        internal static string IW_NetAssetValuesAdded
        {
            get
            {
                return ResourceManager.GetString("IW_NetAssetValuesAdded", resourceCulture);
            }
        }

        internal static string IW_OrdersAdded
        {
            get
            {
                return ResourceManager.GetString("IW_OrdersAdded", resourceCulture);
            }
        }

        internal static string IW_RecalculatingPositionValues
        {
            get
            {
                return ResourceManager.GetString("IW_RecalculatingPositionValues", resourceCulture);
            }
        }

        internal static string IW_TradesAdded
        {
            get
            {
                return ResourceManager.GetString("IW_TradesAdded", resourceCulture);
            }
        }

        internal static string IW_WrongDate
        {
            get
            {
                return ResourceManager.GetString("IW_WrongDate", resourceCulture);
            }
        }

        internal static string LR_ProxySettings
        {
            get
            {
                return ResourceManager.GetString("LR_ProxySettings", resourceCulture);
            }
        }

        /// <summary>
        /// Singular and plural wording are stored under separate keys, so choosing between them is
        /// left to callers.
        /// </summary>
        internal static string PF_Day
        {
            get
            {
                return ResourceManager.GetString("PF_Day", resourceCulture);
            }
        }

        /// <summary>
        /// Plural counterpart of PF_Day; the other unit pairs below follow the same pattern.
        /// </summary>
        internal static string PF_Days
        {
            get
            {
                return ResourceManager.GetString("PF_Days", resourceCulture);
            }
        }

        internal static string PF_Hour
        {
            get
            {
                return ResourceManager.GetString("PF_Hour", resourceCulture);
            }
        }

        internal static string PF_Hours
        {
            get
            {
                return ResourceManager.GetString("PF_Hours", resourceCulture);
            }
        }

        internal static string PF_Minute
        {
            get
            {
                return ResourceManager.GetString("PF_Minute", resourceCulture);
            }
        }

        internal static string PF_Minutes
        {
            get
            {
                return ResourceManager.GetString("PF_Minutes", resourceCulture);
            }
        }

        internal static string PleaseClickOnconsistencyCheck
        {
            get
            {
                return ResourceManager.GetString("PleaseClickOnconsistencyCheck", resourceCulture);
            }
        }

        internal static string QF_NotSupportedAssetCategory
        {
            get
            {
                return ResourceManager.GetString("QF_NotSupportedAssetCategory", resourceCulture);
            }
        }

        /// <summary>
        /// Keys are case-sensitive by default, so the literal must match the resource entry
        /// exactly.
        /// </summary>
        internal static string QW_Connected
        {
            get
            {
                return ResourceManager.GetString("QW_Connected", resourceCulture);
            }
        }

        internal static string QW_ConnectFailed
        {
            get
            {
                return ResourceManager.GetString("QW_ConnectFailed", resourceCulture);
            }
        }

        internal static string QW_Connecting
        {
            get
            {
                return ResourceManager.GetString("QW_Connecting", resourceCulture);
            }
        }

        internal static string QW_ErroneousDownloads
        {
            get
            {
                return ResourceManager.GetString("QW_ErroneousDownloads", resourceCulture);
            }
        }

        internal static string QW_Saving
        {
            get
            {
                return ResourceManager.GetString("QW_Saving", resourceCulture);
            }
        }

        internal static string SE_IntradaySettings
        {
            get
            {
                return ResourceManager.GetString("SE_IntradaySettings", resourceCulture);
            }
        }

        internal static string SR_SubAccountMustHaveTheSame
        {
            get
            {
                return ResourceManager.GetString("SR_SubAccountMustHaveTheSame", resourceCulture);
            }
        }

        internal static string SS_GeneralSettings
        {
            get
            {
                return ResourceManager.GetString("SS_GeneralSettings", resourceCulture);
            }
        }

        internal static string SS_HistoricalData
        {
            get
            {
                return ResourceManager.GetString("SS_HistoricalData", resourceCulture);
            }
        }

        internal static string SS_NetworkSettings
        {
            get
            {
                return ResourceManager.GetString("SS_NetworkSettings", resourceCulture);
            }
        }

        /// <summary>
        /// The key is read exactly as written, spelling included, so it must stay identical to the
        /// entry in the resource file.
        /// </summary>
        internal static string SS_PLCalculationForNonBaseCurreny
        {
            get
            {
                return ResourceManager.GetString("SS_PLCalculationForNonBaseCurreny", resourceCulture);
            }
        }

        internal static string ST_CustomStrategy
        {
            get
            {
                return ResourceManager.GetString("ST_CustomStrategy", resourceCulture);
            }
        }

        internal static string TG_DownloadingData
        {
            get
            {
                return ResourceManager.GetString("TG_DownloadingData", resourceCulture);
            }
        }

        internal static string TG_Finished
        {
            get
            {
                return ResourceManager.GetString("TG_Finished", resourceCulture);
            }
        }

        internal static string TG_GenerationFailed
        {
            get
            {
                return ResourceManager.GetString("TG_GenerationFailed", resourceCulture);
            }
        }

        internal static string TG_InitialDepositEarlier
        {
            get
            {
                return ResourceManager.GetString("TG_InitialDepositEarlier", resourceCulture);
            }
        }

        internal static string TG_InitialDepositFirst
        {
            get
            {
                return ResourceManager.GetString("TG_InitialDepositFirst", resourceCulture);
            }
        }

        internal static string TG_UpdatingExchangeRates
        {
            get
            {
                return ResourceManager.GetString("TG_UpdatingExchangeRates", resourceCulture);
            }
        }

        internal static string TG_UpdatingHistory
        {
            get
            {
                return ResourceManager.GetString("TG_UpdatingHistory", resourceCulture);
            }
        }

        /// <summary>
        /// Like every property above, the result depends on Culture as it is at the moment of this
        /// call.
        /// </summary>
        internal static string US_NotConnected
        {
            get
            {
                return ResourceManager.GetString("US_NotConnected", resourceCulture);
            }
        }
    }
}
