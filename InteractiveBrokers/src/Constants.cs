/*
 * String keys gathered as constants. Lookups match each constant's value rather than its field
 * name; for example, Last30DaysKey holds "LastMonth" and Last365DaysKey holds "MonthToDate".
 */
namespace InteractiveBrokers
{
    public static class Constants
    {
        public const string TokenKey = "Token";
        public const string Last30DaysKey = "LastMonth";
        public const string Last365DaysKey = "MonthToDate";
        public const string OpenPositionsSyncKey = "OpenPositionsSync";
        public const string TradeConfirmsKey = "TradeConfirms";
        public const string DebugModeKey = "DebugMode";
        public const string WaitTime = "WaitTime";
        public const string OrderTypeAsATag = "OrderTypeAsATag";
        public const string OrderReferenceAsTag = "OrderReferenceAsTag";
        public const string RemoveXetraChar = "RemoveXetrachar";
        public const string AccountIDTag = "AccountIDTag";
        public const string TraderIDTag = "TraderIDTag";
    }
}
