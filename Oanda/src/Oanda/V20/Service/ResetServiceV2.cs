/*
 * Sends requests to the broker's version 3 REST paths through the inherited MakeRequest. It turns
 * the returned JSON text into model lists with the inherited _Serializer, taking the accounts
 * field for the account list or the instruments field for one account.
 */
using System.Collections.Generic;
using Oanda.Common.Service;
using Oanda.V20.Communication;
using Oanda.V20.Model;
using OandaRestApi;

namespace Oanda.V20.Service
{
    public class ResetServiceV2 : RestServiceBase
    {
        public ResetServiceV2(IConfiguration configuration) : base(configuration)
        {
        }

        /// <summary>
        /// Gets the account list.
        /// </summary>
        public IList<Account> GetAccountList()
        {
            string accountSummaryRequestUri = string.Format("v3/accounts");

            string response = this.MakeRequest(accountSummaryRequestUri);
            return _Serializer.Deserialize<GetAccountsResponse>(response).accounts;
        }


        public IList<Instrument> GetInstruments(long accountId)
        {
            // For accountId 42, the request path is v3/accounts/42/instruments.
            string accountSummaryRequestUri = string.Format(string.Format("v3/accounts/{0}/instruments", accountId), accountId);

            string response = this.MakeRequest(accountSummaryRequestUri);

            return _Serializer.Deserialize<GetInstrumentsResponse>(response).instruments;
        }
    }
}
