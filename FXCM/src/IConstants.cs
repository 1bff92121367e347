/*
 * The interface declares each statement label as a read-only string and Culture as its only
 * settable member. An implementation fixes its texts, while the culture used for numbers and dates
 * can still be assigned afterwards.
 */
namespace FXCM
{
    using System.Globalization;

    /// <summary>
    /// The labels of one statement language that FXCMImporter looks for in the page text.
    /// </summary>
    public interface IConstants
    {
        string StatementPeriod { get; }
        string Title { get; }
        string PeriodStart { get; }
        string PeriodEnd { get; }
        string UserName { get; }
        string ClosedTradeList { get; }
        string Total { get; }
        string TradeAccount { get; }
        string BaseCurrency { get; }
        string OpenTrade { get; }
        string AccountSummary { get; }
        string AccountActivity { get; }
        string Deposit { get; }
        string Withdraw { get; }
        string WithD { get; }
        string Adj { get; }
        string Equity { get; }
        string OutstandingOrders { get; }
        string NoData { get; }
        CultureInfo Culture { get; set; }
    }
}
