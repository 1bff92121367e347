/*
 * Holds the connection settings the REST services read. The Live flag selects both the server
 * address and the client key, so flipping it switches them together. Bearer and ApiVersion are
 * plain stored values.
 */
namespace OandaRestApi
{
    public class Configuration : IConfiguration
    {
        internal const string DEMO_SERVER = @"https://api-fxpractice.oanda.com";
        internal const string LIVE_SERVER = @"https://api-fxtrade.oanda.com";

        internal const string DEMO_CLIENT_KEY = @"YOUR_DEMO_CLIENT_ID";
        internal const string LIVE_CLIENT_KEY = @"YOUR_LIVE_CLIENT_ID";

        public bool Live { get; set; }
        public string ServerAddress
        {
            get
            {
                return Live ? LIVE_SERVER : DEMO_SERVER;
            }
        }

        public string ClientKey
        {
            get
            {
                return Live ? LIVE_CLIENT_KEY : DEMO_CLIENT_KEY;
            }
        }

        public string Bearer { get; set; }
        public int ApiVersion { get; set; }
    }
}
