/*
 * The transaction ID as the journal stores it: long IDs are kept as their hash (the rule of
 * CashTransaction.GetRealTransactionID), so imports compare statement IDs with stored ones through it.
 */
namespace PriraTor.ObjectModel
{
    public static class ImportHelper
    {
        public static string GetRealTransactionID(string transactionID)
        {
            return CashTransaction.GetRealTransactionID(transactionID);
        }
    }
}
