// The reply of v3/accounts/{id}/transactions: the addresses of the pages that hold the transactions (not in the tree).
using System.Collections.Generic;

namespace Oanda.V20.Communication
{
    internal class GetAllTransactionLinksResponse
    {
        public IList<string> pages { get; set; }
    }
}
