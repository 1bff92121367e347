/*
 * Defines an error record with a code and a message, and the enumerations that describe accounts,
 * candles, options, orders and securities. Each enumeration starts with Undefined and ends with
 * Count. Where members take the default numbering, Undefined is zero, so an unset field of that
 * type reads as Undefined, and Count equals the number of members before it, for example 18 for
 * UserAccountType. AccountStatus differs: Undefined is set to -1, so zero is UnAllocated and Count
 * counts only the real statuses.
 */
using System;
using System.Reflection;

namespace Questrade.Model
{
    /// <summary>
    /// Holds an error as two text fields with no checks; both are reference-type auto-properties,
    /// so either stays null until it is assigned.
    /// </summary>
    [Obfuscation( Feature = "properties renaming" )]
    [Obfuscation( Feature = "renaming", ApplyToMembers = false )]
    public class Error
    {
        /// <summary>
        /// The error code.
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// Text that goes with the code; nothing here ties the two together or requires either one
        /// to be set.
        /// </summary>
        public string message { get; set; }
    }
}

namespace Questrade.Model
{
    /// <summary>
    /// Kinds of brokerage account; Undefined is zero, so an AccountView made with its empty
    /// constructor reports this type until Type is assigned.
    /// </summary>
    [Obfuscation( Feature = "properties renaming" )]
    [Obfuscation( Feature = "renaming", ApplyToMembers = false )]
    public enum UserAccountType
    {
        [Obfuscation( Feature = "renaming", Exclude = false )]
        Undefined,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Cash,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Margin,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        TFSA, //Tax free saving account

        [Obfuscation( Feature = "renaming", Exclude = false )]
        RRSP, //Registered retirement saving plan

        [Obfuscation( Feature = "renaming", Exclude = false )]
        SRRSP, //Spousal RRSP

        [Obfuscation( Feature = "renaming", Exclude = false )]
        LRRSP, //Locked-in Retirement Savings Plan

        [Obfuscation( Feature = "renaming", Exclude = false )]
        LIRA, //Locked-in Retirement Account

        [Obfuscation( Feature = "renaming", Exclude = false )]
        LIF, //Life Income Fund

        [Obfuscation( Feature = "renaming", Exclude = false )]
        RIF, // Retirement Income Fund

        [Obfuscation( Feature = "renaming", Exclude = false )]
        SRIF, //Spousal RIF

        [Obfuscation( Feature = "renaming", Exclude = false )]
        LRIF, //Locked-in RIF

        [Obfuscation( Feature = "renaming", Exclude = false )]
        RRIF, //Registered Retirement Income Fund

        [Obfuscation( Feature = "renaming", Exclude = false )]
        PRIF, //Prescribed RIF

        [Obfuscation( Feature = "renaming", Exclude = false )]
        RESP, //Registered Education Savings Plans

        [Obfuscation( Feature = "renaming", Exclude = false )]
        FRESP, //Family Registered Education Savings Plan

        [Obfuscation( Feature = "renaming", Exclude = false )]
        FX,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        FXD, //(FXDirect) currency trading
        /// <summary>
        /// Count is 18, one past FXD at 17, so it equals the number of members before it and can
        /// size a table indexed by account type.
        /// </summary>
        Count
    }

    [Obfuscation( Feature = "properties renaming" )]
    [Obfuscation( Feature = "renaming", ApplyToMembers = false )]
    public enum AccountStatus
    {
        /// <summary>
        /// Undefined is pinned to -1, which shifts the rest: UnAllocated is 0, Active 1 and Closed
        /// 5, so default(AccountStatus) is UnAllocated, not Undefined.
        /// </summary>
        [Obfuscation( Feature = "renaming", Exclude = false )]
        Undefined = -1,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        UnAllocated,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Active,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        SuspendedClosed,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        SuspendedViewOnly,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        LiquidateOnly,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Closed,
        /// <summary>
        /// Count is 6, the number of statuses from UnAllocated to Closed; Undefined, at -1, lies
        /// outside the 0 to Count-1 range.
        /// </summary>
        Count
    }

    /// <summary>
    /// Legal form of the account holder; Undefined is 0 and Institution is 11.
    /// </summary>
    [Obfuscation( Feature = "properties renaming" )]
    [Obfuscation( Feature = "renaming", ApplyToMembers = false )]
    public enum ClientAccountType
    {
        [Obfuscation( Feature = "renaming", Exclude = false )]
        Undefined,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Individual,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Joint,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        InformalTrust,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Corporation,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        InvestmentClub,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        FormalTrust,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Partnership,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        SoleProprietorship,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Family,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        JointAndInformalTrust,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        Institution,
        /// <summary>
        /// Count is 12, one past Institution.
        /// </summary>
        Count
    }

    /// <summary>
    /// Bar sizes passed to the candle request; values rise from OneMinute at 1 to OneYear at 17.
    /// </summary>
    [Obfuscation( Feature = "properties renaming" )]
    [Obfuscation( Feature = "renaming", ApplyToMembers = false )]
    public enum CandlesGranularity
    {
        [Obfuscation( Feature = "renaming", Exclude = false )]
        Undefined,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        OneMinute,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        TwoMinutes,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        ThreeMinutes,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        FourMinutes,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        FiveMinutes,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        TenMinutes,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        FifteenMinutes,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        TwentyMinutes,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        HalfHour,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        OneHour,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        TwoHours,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        FourHours,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        OneDay,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        OneWeek,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        OneMonth,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        ThreeMonths,

        [Obfuscation( Feature = "renaming", Exclude = false )]
        OneYear,
        /// <summary>
        /// Count is 18; the trailing comma after it adds no member.
        /// </summary>
        Count,
    }

    /// <summary>
    /// Type of Option to buy or sell
    /// </summary>
    public enum OptionType
    {
        /// <summary>
        /// Undefined is 0, the value an unset option type holds.
        /// </summary>
        Undefined,

        Call,

        Put,
        /// <summary>
        /// Count is 3, so Call and Put are 1 and 2.
        /// </summary>
        Count
    }

    /// <summary>
    /// The Option style
    /// </summary>
    public enum ExerciseType {
        Undefined,

        American,

        European,
        /// <summary>
        /// Count is 3: Undefined, American and European.
        /// </summary>
        Count
    }

    /// <summary>
    /// Option duration categories; LEAP is 4 and Count is 5.
    /// </summary>
    public enum OptionDurationType {
        Undefined,

        Weekly,

        Monthly,

        Quarterly,

        LEAP,
        Count
    }

    /// <summary>
    /// Order Buy and Sell type
    /// </summary>
    public enum OrderSide
    {
        Undefined,

        Buy,

        Sell,

        Short,

        Cov,

        BTO,

        STC,

        STO,

        BTC,
        /// <summary>
        /// Count is 9, one past BTC at 8.
        /// </summary>
        Count
    }

    /// <summary>
    /// Kinds of security; Currency is 8 and Count is 9.
    /// </summary>
    public enum SecurityType
    {
        Undefined,

        Stock,

        Option,

        Bond,

        Right,

        Commodity,

        MutualFund,

        Index,

        Currency,
        Count
    }

}
