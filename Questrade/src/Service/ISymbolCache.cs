/*
 * Declares lookups from a symbol id to its symbol and from a name to its id.
 */
using Questrade.Model;

namespace Questrade.Service
{
    public interface ISymbolCache
    {
        Symbol GetSymbol( long symbolId );

        long GetSymbolId( string symbolName );
    }
}
