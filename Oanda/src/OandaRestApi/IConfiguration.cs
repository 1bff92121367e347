/*
 * Settings RestServiceBase reads per request: server address and optional bearer token.
 */
namespace OandaRestApi
{
    public interface IConfiguration
    {
        string Bearer { get; set; }
        string ServerAddress { get; }
        bool Live { get; set; }

        int ApiVersion { get; set; }
    }
}
