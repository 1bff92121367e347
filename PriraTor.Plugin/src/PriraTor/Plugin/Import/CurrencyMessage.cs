using System;

namespace PriraTor.Plugin.Import
{
    /// <summary>
    /// The answer of ICurrencyRateService.GetCurrencyRate: the rate from one currency to another on a
    /// date, and whether it could be had.
    /// </summary>
    public class CurrencyMessage
    {
        public DateTime Date { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public decimal Value { get; set; }
        public CurrencyQueryResult Message { get; set; }
    }
}
