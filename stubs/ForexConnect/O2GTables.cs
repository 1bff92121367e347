// Stand-in for ForexConnect's login rules and table readers (fxcore2): the accounts table the server answered at login.
namespace fxcore2
{
    public enum O2GTableType { Accounts }

    public class O2GLoginRules
    {
        private readonly string[] _AccountIDs;

        internal O2GLoginRules(string[] accountIDs) => _AccountIDs = accountIDs;

        /// <summary>
        /// The table type is ignored, so every call returns the account rows given at construction,
        /// while ForexConnect returns the table asked for.
        /// </summary>
        public O2GResponse getTableRefreshResponse(O2GTableType type) => new O2GResponse(_AccountIDs);
    }

    public class O2GResponse
    {
        internal readonly string[] Rows;

        internal O2GResponse(string[] rows) => Rows = rows;
    }

    public class O2GResponseReaderFactory
    {
        public O2GAccountsTableResponseReader createAccountsTableReader(O2GResponse response) => new O2GAccountsTableResponseReader(response.Rows);
    }

    public class O2GAccountsTableResponseReader
    {
        private readonly string[] _Rows;

        internal O2GAccountsTableResponseReader(string[] rows) => _Rows = rows;

        public int Count => _Rows.Length;

        public O2GAccountRow getRow(int index) => new O2GAccountRow { AccountID = _Rows[index] };
    }

    public class O2GAccountRow
    {
        public string AccountID { get; internal set; }
    }
}
