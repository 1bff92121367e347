/*
 * Declares the REST calls the client needs: accounts, candles and executions over a date range,
 * one symbol by id, and symbols matching a search string.
 */
using System;
using System.Collections.Generic;
using System.Reactive;

using Questrade.Model;

namespace Questrade.Service
{
    public interface IRestService
    {
        List<Account> GetAccounts();

        List<Candle> GetCandles( string symbolId, DateTime startDate, DateTime endDate, CandlesGranularity barSize );

        List<Execution> GetExecutions( int accountNumber, DateTime startDate, DateTime endDate );

        Symbol GetSymbol( long symbolId );

        List<Symbol> SearchSymbol( string symbol );
    }
}
