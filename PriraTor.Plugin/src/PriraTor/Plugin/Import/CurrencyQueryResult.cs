namespace PriraTor.Plugin.Import
{
    /// <summary>
    /// Result of looking up a currency.
    /// </summary>
    public enum CurrencyQueryResult
    {
        Ok,
        UnknownCurrency,
        DbError,
        // The spellings the other parts use, each a member of the value it means.
        OK = Ok, Success = Ok, SUCCESS = Ok, Succeeded = Ok, Successful = Ok, Acquired = Ok, ExchangeFound = Ok,
        Unknown = UnknownCurrency, NotFound = UnknownCurrency, NoSource = UnknownCurrency,
        DBError = DbError, DatabaseError = DbError,
        Error, Fail = Error, Failed = Error, Failure = Error, FAILURE = Error,
        InternetConnectionError, CONNECTION = InternetConnectionError, CONNECTION_ERROR = InternetConnectionError,
        BadMonth,
        Continue
    }
}
