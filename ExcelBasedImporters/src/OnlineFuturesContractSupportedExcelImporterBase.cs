/*
 * A base class for Excel importers that resolves futures contracts through an online service and
 * uses the local futures table as a fallback. GetContract checks a cache keyed by all five request
 * values. On a miss, it posts the request and blocks until the answer arrives. When the service
 * returns nothing usable, it builds the response from the local table, or caches null if the code
 * is not there either. Once a key is cached, even as null, it is not downloaded again by the same
 * instance. Subclasses provide ImportModuleName, which is sent as the brokerage firm with each
 * request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using PriraTor.Common.Feedback;
using RequestsResponses.FuturesMultiplierService;
using PriraTor.Plugin.Import;
using PriraTor.Common;
using System.IO.Compression;

namespace ExcelBasedImporters
{
    public abstract class OnlineFuturesContractSupportedExcelImporterBase : ExcelImporterBaseClass
    {
        /// <summary>
        /// Each importer instance has its own client. It is created once, and the null check in
        /// Initialize means later calls keep the existing client.
        /// </summary>
        HttpClient _HttpClient;
        protected abstract string ImportModuleName();

        /// <summary>
        /// The key order is code, name, currency, year and month, the same as the Tuple.Create call
        /// in GetContract.
        /// </summary>
        readonly Dictionary<Tuple<string, string, string, int, int>, FuturesContractResponse> _TickerCache = new Dictionary<Tuple<string, string, string, int, int>, FuturesContractResponse>();

        public OnlineFuturesContractSupportedExcelImporterBase() : base()
        {
            Initialize();
        }

        protected void Initialize()
        {
            if (_HttpClient == null)
            {
                _HttpClient = new HttpClient();
                _HttpClient.BaseAddress = new Uri("http://service.contracts.example/");
                _HttpClient.DefaultRequestHeaders.Accept.Clear();
                _HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }
        }

        /// <summary>
        /// In the fallback, the expiry is derived from the futures code and the local table's
        /// expiration method, not from the year and month passed in. Multiplier and bond quote are
        /// narrowed to float. A code found in neither source is cached as null, so later calls
        /// return null without another request.
        /// </summary>
        protected FuturesContractResponse GetContract(string futuresCode, string contractName, string currency, int year, int month)
        {
            var key = Tuple.Create(futuresCode, contractName, currency, year, month);
            if (!_TickerCache.TryGetValue(key, out var result))
            {
                // Blocks on the async download with .Result; a network failure or timeout counts
                // as unknown and leads to the local fallback.
                try
                {
                    result = DownloadContractInfo(futuresCode, contractName,currency,year,month).Result;
                }
                catch (AggregateException)
                {
                    result = null;
                }
                if(result == null)
                {
                    var fileContract = FuturesContracts.GetContractInformation(futuresCode);
                    if(fileContract != null)
                    {
                        _TickerCache[key] = new FuturesContractResponse()
                        {
                            Ticker = fileContract.Ticker,
                            Description = fileContract.Description,
                            Currency = fileContract.Currency,
                            ExpirationDate = FutureContracts.GetExpirationDate(futuresCode, fileContract.ExpirationMethod),
                            Exchange = fileContract.Exchange,
                            Multiplier = (float)fileContract.Multiplier,
                            BondQuote = (float)fileContract.BondQuote,
                            Guessed = false
                    };
                    } else
                    {
                        _TickerCache[key] = null;
                    }
                } else
                {
                    _TickerCache[key] = result;
                }                
            }
            return _TickerCache[key];
        }

        /// <summary>
        /// Posts the request as JSON and reads the body only on HTTP 200; any other status gives
        /// null. The caller's futures code is sent as Ticker and its contract name as Description.
        /// The response is disposed once the body has been read.
        /// </summary>
        private async Task<FuturesContractResponse> DownloadContractInfo(string ticker, string description, string currency, int year, int month)
        {
            using (HttpResponseMessage response = await _HttpClient.PostAsJsonAsync("api/FuturesContract/ContractWithIntExpDate", new FuturesContractWithIntExpirationDateRequest()
            {
                Ticker = ticker,
                Description = description,
                Currency = currency,
                Year = year,
                Month = month,
                BrokerageFirm = ImportModuleName()
            }))
            {
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadAsAsync<FuturesContractResponse>();
            }
            return null;
            }
        }
    }
}
