namespace Oanda.V20.View
{
    using Oanda.V20.Model;
    using System.Reflection;

    /// <summary>
    /// The Account view class.
    /// </summary>
    /// <remarks>The main view class of the Oanda account manager. Displays an account information.</remarks>
    [Obfuscation(Feature = "properties renaming")]
    internal class AccountView
    {
        public AccountView()
        {
        }

        /// <summary>
        /// LastTransactionID starts at -1, so the first import fetches the full history; the
        /// lastTransactionId argument is not used.
        /// </summary>
        public AccountView(AccountExtended account, string lastTransactionId)
        {
            Name = account.alias;
            Id = account.id;
            Currency = account.currency;
            LastTransactionID = -1;
            ResetTransactionID = false;
        }

        /// <summary>
        /// A value that is not a number leaves the stored id unchanged.
        /// </summary>
        public void SetLastTransactionID(string id)
        {
            if (long.TryParse(id, out long lastTransaction))
            {
                LastTransactionID = lastTransaction;
            }
        }

        /// <summary>
        /// All fields should have accessors, because they are serialized.
        /// </summary>
        public string Currency { get; set; }

        /// <summary>
        /// Account id.
        /// </summary>
        /// <value>The id.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [import].
        /// </summary>
        /// <value><c>true</c> if [import]; otherwise, <c>false</c>.</value>
        public bool Import { get; set; }

        /// <summary>
        /// Gets or sets the last transaction ID.
        /// </summary>
        /// <value>The last transaction ID.</value>
        public long LastTransactionID { get; set; }

        /// <summary>
        /// Account name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        private bool _ResetTransactionID;

        /// <summary>
        /// Gets or sets a value indicating whether [reset transaction ID].
        /// </summary>
        /// <value><c>true</c> if [reset transaction ID]; otherwise, <c>false</c>.</value>
        public bool ResetTransactionID
        {
            get => _ResetTransactionID;
            // Setting true also sets LastTransactionID to -1, so the next import fetches the full
            // history again. Setting false keeps the current id.
            set
            {
                _ResetTransactionID = value;
                if (value)
                {
                    LastTransactionID = -1;
                }
            }
        }
    }
}
