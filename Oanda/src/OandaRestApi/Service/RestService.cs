/*
 * Calls the v1 REST endpoints through the base class's MakeRequest and turns the JSON replies into
 * model objects with the shared serializer. Most methods build a relative path from the account or
 * filter values, fetch the reply text and unwrap the list from a response wrapper type.
 * GetAllTransactions differs: its request is followed by a two-second wait. The reply is then
 * handed, with a fresh temporary file name, to DownloadFile and afterwards to UnzipFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web;
using Oanda.Common.Service;
using OandaRestApi.Communication;
using OandaRestApi.Model;

namespace OandaRestApi.Service
{
    [Obfuscation(Feature = "code control flow obfuscation", Exclude = true)]
    internal class RestService : RestServiceBase, IRestService
    {
        public RestService(IConfiguration configuration)
            :base(configuration)
        {

        }

        public List<Account> GetAccountList()
        {
            string request = @"v1/accounts";
            string response = MakeRequest(request);
            var accountsResponse = _Serializer.Deserialize<GetAccountsResponse>(response);
            // The wrapper's list is returned as is; a reply without an accounts key leaves it
            // null.
            return accountsResponse.accounts;
        }

        public List<Transaction> GetTransactionHistory(long accountId, long transactionId)
        {
            string request = string.Format(@"v1/accounts/{0}/transactions?minId={1}", accountId, transactionId);
            string response = MakeRequest(request);
            GetTransactionHistoryResponse transactions = _Serializer.Deserialize<GetTransactionHistoryResponse>(response);
            return transactions.transactions;
        }

        public Transaction GetTransactionById(long accountId, long transactionId)
        {
            string request = string.Format(@"v1/accounts/{0}/transactions/{1}", accountId, transactionId);
            string response = MakeRequest(request);
            return _Serializer.Deserialize<Transaction>(response);
        }

        public List<Instrument> GetInstruments(long accountId)
        {
            string request = string.Format(@"v1/instruments?accountId={0}", accountId);
            string response = MakeRequest(request);
            GetInstrumentsResponse instruments = _Serializer.Deserialize<GetInstrumentsResponse>(response);
            return instruments.instruments;
        }

        /// <summary>
        /// Dates use the round-trip o format and are URL-encoded because the text holds colons and
        /// may hold a plus sign in an offset, which a query string would read as a space.
        /// </summary>
        public HistoricalData GetHistoricalData(string instrument, string granularity, DateTime startDate, DateTime endDate)
        {
            string baseAddress = string.Format(@"v1/candles?instrument={0}&granularity={1}&start={2}&end={3}&candleFormat=midpoint",
            instrument, granularity, HttpUtility.UrlEncode(startDate.ToString(@"o")), HttpUtility.UrlEncode(endDate.ToString(@"o")));
            string response = MakeRequest(baseAddress);
            return _Serializer.Deserialize<HistoricalData>(response);
        }

        public List<Transaction> GetAllTransactions(long accountId)
        {
            string request = string.Format(@"v1/accounts/{0}/alltransactions", accountId);
            string response = MakeRequest(request);
            Thread.Sleep(2000); //This is an asynchronous request, give it time to grab the file
            // GetTempFileName creates an empty file on disk and returns its path, giving
            // DownloadFile a unique target name.
            string fileName = Path.GetTempFileName();
            DownloadFile(fileName, response, 0);
            string jsonPath = UnzipFile(fileName);
            return _Serializer.Deserialize<List<Transaction>>(jsonPath);
        }

        public List<OpenPosition> GetOpenPositions(long accountId)
        {
            string request = string.Format(@"v1/accounts/{0}/positions", accountId);
            string response = MakeRequest(request);
            var openPositions = _Serializer.Deserialize<GetOpenPositionsResponse>(response);
            return openPositions.positions;
        }
    }
}
