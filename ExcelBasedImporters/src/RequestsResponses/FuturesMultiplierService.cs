// Request and reply bodies of the futures-contract lookup service (JSON), written from their callers in this plugin.
using System;

namespace RequestsResponses.FuturesMultiplierService
{
    /// <summary>
    /// The expiration is sent as separate integer Year and Month with no day, while the reply
    /// carries a full ExpirationDate.
    /// </summary>
    public class FuturesContractWithIntExpirationDateRequest
    {
        public string Ticker { get; set; }
        public string Description { get; set; }
        public string Currency { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public string BrokerageFirm { get; set; }
    }

    public class FuturesContractResponse
    {
        public string Ticker { get; set; }
        public string Description { get; set; }
        public string Currency { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string Exchange { get; set; }
        /// <summary>
        /// Multiplier and BondQuote are float, about seven significant digits, so callers
        /// converting them to decimal get the float's nearest value.
        /// </summary>
        public float Multiplier { get; set; }
        public float BondQuote { get; set; }
        public bool Guessed { get; set; }
    }
}
