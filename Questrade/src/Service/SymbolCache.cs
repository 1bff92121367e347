/*
 * Keeps symbols keyed by id in front of the REST service, so repeated lookups by id or by exact
 * name avoid another request. Name lookups scan the cached symbols first, and on a miss a search
 * runs and caches every result.
 */
using System.Collections.Generic;

using Questrade.Model;

namespace Questrade.Service
{
    public class SymbolCache : ISymbolCache
    {
        private readonly IRestService _RestService;

        private readonly Dictionary<long, Symbol> _Cache = new Dictionary<long, Symbol>();

        public SymbolCache( IRestService restService )
        {
            _RestService = restService;
        }

        public Symbol GetSymbol( long symbolId )
        {
            if ( !_Cache.TryGetValue( symbolId, out Symbol symbol ) )
            {
                symbol = _RestService.GetSymbol( symbolId );
                // A null reply is not stored, so the next call for that id asks the service again.
                if ( symbol != null )
                {
                    _Cache[ symbolId ] = symbol;

                }
            }
            return symbol;
        }

        public long GetSymbolId( string symbolName )
        {
            // find in cache
            foreach ( var val in _Cache.Values )
            {
                if ( val.symbol == symbolName )
                {
                    return val.symbolId;
                }
            }
            // third party, get all response and find what we are looking for :(  
            var symbols = _RestService.SearchSymbol( symbolName );

            // find matching symbol
            var symbolId = -1L;
            // Every result is cached, matching or not; if several match exactly, the last one's id
            // wins, and -1 means none matched.
            foreach ( var symbol in symbols )
            {
                if ( symbol.symbol == symbolName )
                {
                    symbolId = symbol.symbolId;
                }
                // cache it!
                _Cache[ symbol.symbolId ] = symbol;
            }
            return symbolId;
        }
    }
}
