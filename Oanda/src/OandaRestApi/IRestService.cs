/*
 * Declares the REST operations: listing accounts, plus instruments and open positions per account,
 * fetching candles for an instrument over a date range, and reading transactions singly, all at
 * once, or as history from an ID.
 */
using OandaRestApi.Model;
using System;
using System.Collections.Generic;

namespace OandaRestApi
{
    public interface IRestService
    {
        List<Account> GetAccountList();

        List<Transaction> GetAllTransactions(long accountId);

        HistoricalData GetHistoricalData(string instrument, string granularity, DateTime startDate, DateTime endDate);

        List<Instrument> GetInstruments(long accountId);

        Transaction GetTransactionById(long accountId, long transactionId);

        List<Transaction> GetTransactionHistory(long accountId, long transactionId);

        List<OpenPosition> GetOpenPositions(long accountId);
    }
}
