namespace Oanda.V20.Service
{
    using Oanda.Common.Service;
    using Oanda.V20.Communication;
    using Oanda.V20.Model;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Web;

    /// <summary>
    /// The REST API service class.
    /// </summary>
    /// <remarks> Oanda does not provide JSON serialization, so I did it myself. It uses native .NET 4.0 JSON serializers. </remarks>
    public class RestServiceV2 : RestServiceBase
    {
        protected bool _VerboseLog = true;

        /// <summary>
        /// verboseLog decides whether Save writes the raw responses to disk.
        /// </summary>
        public RestServiceV2(OandaRestApi.IConfiguration configuration, bool verboseLog) : base(configuration) { _VerboseLog = verboseLog; }

        /// <summary>
        /// Gets the account list.
        /// </summary>
        /// <returns>The account list</returns>
        public IList<Oanda.V20.Model.Account> GetAccountList()
        {
            //'/v3/accounts' 
            string requestURL = "v3/accounts";
            string responseText = MakeRequest(requestURL);

            GetAccountsResponse response = _Serializer.Deserialize<GetAccountsResponse>(responseText);
            return response.accounts;
        }

        /// <summary>
        /// Gets the account summary.
        /// </summary>
        /// <returns>The account summary</returns>
        public GetAccountSummaryResponse GetAccountSummary(string id)
        {
            string requestURL = string.Format("v3/accounts/{0}", id);
            string responseText = MakeRequest(requestURL);

            return _Serializer.Deserialize<GetAccountSummaryResponse>(responseText);
        }

        /// <summary>
        /// Gets the instruments.
        /// </summary>
        /// <param name="accountId">The account id.</param>
        /// <returns>The instruments</returns>
        public IList<Instrument> GetInstruments(string accountId)
        {
            //'/v3/accounts/{accountId}/instruments'
            string requestURL = string.Format("v3/accounts/{0}/instruments", accountId, accountId);
            string responseText = MakeRequest(requestURL);
            // Only some calls save their response to the debug folder.
            Save(responseText, "Instruments");

            GetInstrumentsResponse response = _Serializer.Deserialize<GetInstrumentsResponse>(responseText);
            return response.instruments;
        }

        /// <summary>
        /// Gets the transactions.
        /// </summary>
        /// <param name="accountId">The account id.</param>
        /// <returns>The transactions</returns>
        public IList<Transaction> GetTransactionSinceID(string accountId, string transactionId)
        {
            //'/v3/accounts/{accountId}/transactions/sinceid'
            string requestURL = string.Format("v3/accounts/{0}/transactions/sinceid?id={1}", accountId, transactionId);
            string responseText = MakeRequest(requestURL);
            Save(responseText, "TransactionSinceID");

            GetTransactionsResponse response = _Serializer.Deserialize<GetTransactionsResponse>(responseText);
            return response.transactions;
        }

        /// <summary>
        /// Saves under the same prefix as GetTransactionSinceID.
        /// </summary>
        public Transaction GetTransactionById(string accountId, string transactionId)
        {
            //'/v3/accounts/{accountId}/transactions/{transactionId}'
            string requestURL = string.Format("v3/accounts/{0}/transactions/{1}", accountId, transactionId);
            string responseText = MakeRequest(requestURL);
            Save(responseText, "TransactionSinceID");

            GetTransactionResponse response = _Serializer.Deserialize<GetTransactionResponse>(responseText);
            return response.transaction;
        }

        /// <summary>
        /// Gets the transactions.
        /// </summary>
        /// <param name="accountId">The account id.</param>
        /// <returns>The transactions</returns>
        public IList<Transaction> GetFullTransactionHistory(string accountId)
        {
            //'/v3/accounts/{accountId}/transactions'
            string requestURL = string.Format("v3/accounts/{0}/transactions", accountId, accountId);
            string responseText = MakeRequest(requestURL);
            Save(responseText, "FullTransactions");

            // The first response holds only page links; each page is fetched and its transactions
            // are appended in page order.
            GetAllTransactionLinksResponse response = _Serializer.Deserialize<GetAllTransactionLinksResponse>(responseText);

            List<Transaction> transactions = new List<Transaction>();
            foreach (var item in response.pages)
            {
                responseText = MakeRequestURL(item);
                Save(responseText, "Pages");
                GetTransactionsResponse dataResponse = _Serializer.Deserialize<GetTransactionsResponse>(responseText);
                transactions.AddRange(dataResponse.transactions);
            }

            return transactions;
        }

        /// <summary>
        /// Mid-price candles at the given granularity, for example "D", between the two dates.
        /// </summary>
        public HistoricalData GetHistoricalData(string instrument, string granularity, DateTime startDate, DateTime endDate)
        {
            //URL encode is very important. If the Z time zone indicator is not encoded,
            //the date will be intepreted as local time, even if it's >= UTC now.
            string requestURL = $"v3/instruments/{instrument}/candles?granularity={granularity}&start={HttpUtility.UrlEncode(startDate.ToString("o"))}&end={HttpUtility.UrlEncode(endDate.ToString("o"))}&price=M";
            string responseText = MakeRequest(requestURL);

            return _Serializer.Deserialize<HistoricalData>(responseText);
        }

        public List<OpenPosition> GetOpenPositions(string accountId)
        {
            string requestURL = string.Format("v3/accounts/{0}/openPositions", accountId);
            string responseText = MakeRequest(requestURL);
            GetOpenPositionsResponse response = _Serializer.Deserialize<GetOpenPositionsResponse>(responseText);

            return response.positions;
        }

        private static string GenerateFileName(string fileNamePrefix)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Debug folder under the user's Documents folder; it is created when it does not
            // exist.
            string debugDirPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\MelbeLio\\DebugData";
            if (!Directory.Exists(debugDirPath))
            {
                Directory.CreateDirectory(debugDirPath);
            }

            strBuilder.Append(debugDirPath);
            strBuilder.Append("\\");
            // "hh" is the 12-hour clock, so morning and afternoon saves can map to the same stem;
            // the milliseconds keep most names apart.
            strBuilder.Append(DateTime.Now.ToString("yyyyMMddhhmmssfff"));
            strBuilder.Append(fileNamePrefix);
            strBuilder.Append(".json");

            return strBuilder.ToString();
        }

        /// <summary>
        /// Save strings in to the logs folder.
        /// </summary>
        /// <param name="text">String to save in the log.</param>
        /// <param name="fileNamePrefix">The file name prefix.</param>
        private void Save(string text, string fileNamePrefix)
        {
            // Each saved response goes to a new timestamped file.
            if (_VerboseLog)
            {
                using (StreamWriter writer = new StreamWriter(GenerateFileName(fileNamePrefix)))
                {
                    writer.Write(text);
                }
            }
        }
    }
}
