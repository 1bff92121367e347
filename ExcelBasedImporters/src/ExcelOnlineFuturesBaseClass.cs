/*
 * Looks up futures contract details from a remote JSON service and caches the answers for the life
 * of the process. The first instance constructed creates one HttpClient that every subclass
 * shares. The synchronous GetContractInfo overloads check their static cache; on a miss they block
 * on the matching DownloadContractInfo call and store whatever comes back. Each request carries
 * the broker name that the subclass returns from GetBrokerOnlineName.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace ExcelBasedImporters
{
    public abstract class ExcelOnlineFuturesBaseClass : ExcelImporterBaseClass
    {
        static System.Net.Http.HttpClient _HttpClient = null;
        /// <summary>
        /// Keyed by all five lookup arguments, so the same code with a different month or currency
        /// is fetched separately.
        /// </summary>
        static Dictionary<Tuple<string, string, string, int, int>, RequestsResponses.FuturesMultiplierService.FuturesContractResponse> _TickerCache=new Dictionary<Tuple<string, string, string, int, int>, RequestsResponses.FuturesMultiplierService.FuturesContractResponse>();
        /// <summary>
        /// Keyed by futures code alone, for lookups without contract details.
        /// </summary>
        static Dictionary<string, RequestsResponses.FuturesMultiplierService.FuturesContractResponse> _ShortTickerCache=new Dictionary<string, RequestsResponses.FuturesMultiplierService.FuturesContractResponse>();

        protected abstract string GetBrokerOnlineName();

        private static void Init()
        {
            // The client is built only once; later constructors reuse it, along with its base
            // address and JSON Accept header.
            if (_HttpClient == null)
            {
                _HttpClient = new System.Net.Http.HttpClient();
                _HttpClient.BaseAddress = new Uri("http://contracts-service.example/");
                _HttpClient.DefaultRequestHeaders.Accept.Clear();
                _HttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            }
        }

        public ExcelOnlineFuturesBaseClass()
        {
            Init();
        }

        protected RequestsResponses.FuturesMultiplierService.FuturesContractResponse GetContractInfo(string futuresCode)
        {
            RequestsResponses.FuturesMultiplierService.FuturesContractResponse contractsInfo;
            if (!_ShortTickerCache.TryGetValue(futuresCode, out contractsInfo))
            {
                // Blocks the calling thread until the download finishes. A null answer is cached
                // too, so a code the service rejected is not requested again while the process
                // runs.
                contractsInfo = DownloadContractInfo(futuresCode).Result;
                _ShortTickerCache[futuresCode] = contractsInfo;
            }

            return contractsInfo;
        }

        protected RequestsResponses.FuturesMultiplierService.FuturesContractResponse GetContractInfo(string futuresCode, string contractName, string currency, int year, int month)
        {
            var key = Tuple.Create(futuresCode, contractName, currency, year, month);
            RequestsResponses.FuturesMultiplierService.FuturesContractResponse contractsInfo;
            if (!_TickerCache.TryGetValue(key, out contractsInfo))
            {
                // Same blocking and caching as the short form, but the key also includes name,
                // currency, year and month.
                contractsInfo = DownloadContractInfo(futuresCode, contractName, currency, year, month).Result;
                _TickerCache[key] = contractsInfo;
            }

            return contractsInfo;
        }

        protected async Task<RequestsResponses.FuturesMultiplierService.FuturesContractResponse> DownloadContractInfo(string ticker)
        {
            // Sends only the ticker and broker name; the description, currency and expiry fields
            // of the request type stay unset here.
            using (var response = await _HttpClient.PostAsJsonAsync("api/FuturesContract/Contract", new RequestsResponses.FuturesMultiplierService.FuturesContractWithIntExpirationDateRequest()
            {
                Ticker = ticker,
                BrokerageFirm = GetBrokerOnlineName(),
            }))
            {
            // Any status other than 200 OK yields null rather than an exception, and the response
            // is disposed once its body has been read.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadAsAsync<RequestsResponses.FuturesMultiplierService.FuturesContractResponse>();
            }

            return null;
            }
        }

        protected async Task<RequestsResponses.FuturesMultiplierService.FuturesContractResponse> DownloadContractInfo(string ticker, string description, string currency, int year, int month)
        {
            // Posts the full contract details to a separate endpoint, with the description
            // argument sent as the request's Description.
            using (var response = await _HttpClient.PostAsJsonAsync("api/FuturesContract/ContractWithIntExpDate", new RequestsResponses.FuturesMultiplierService.FuturesContractWithIntExpirationDateRequest()
            {
                Ticker = ticker,
                Description = description,
                Currency = currency,
                Year = year,
                Month = month,
                BrokerageFirm = GetBrokerOnlineName(),
            }))
            {
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadAsAsync<RequestsResponses.FuturesMultiplierService.FuturesContractResponse>();
            }

            return null;
            }
        }
    }
}
