namespace PriraTor.Plugin.Import
{
    /// <summary>
    /// Result of looking up a currency.
    /// </summary>
    public enum CurrencyQueryResult
    {
        Ok,
        UnknownCurrency,
        DbError
    }
}
