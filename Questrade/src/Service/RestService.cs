// The client of the broker's REST interface: bearer-token GETs against the configured API server,
// renewing the access token with the refresh token when it is missing or refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using PriraTor.Common.Feedback;
using Questrade.Model;
using Questrade.Service;

namespace Questrade.Service
{
    /// <summary>
    /// Keeps no state of its own apart from IConfiguration; the tokens and the server address are
    /// read back from there on each request.
    /// </summary>
    public class RestService : IRestService
    {
        private readonly IConfiguration _Configuration;
        private readonly IFeedbackService _Feedback;
        private static readonly JsonSerializerSettings _Settings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };

        public RestService( IConfiguration configuration, IFeedbackService feedback )
        {
            _Configuration = configuration;
            _Feedback = feedback;
        }

        public List<Account> GetAccounts()
        {
            return Get<List<Account>>( "v1/accounts", "accounts" );
        }

        public List<Candle> GetCandles( string symbolId, DateTime startDate, DateTime endDate, CandlesGranularity barSize )
        {
            return Get<List<Candle>>( $"v1/markets/candles/{symbolId}?startTime={Time( startDate )}&endTime={Time( endDate )}&interval={barSize}", "candles" );
        }

        public List<Execution> GetExecutions( int accountNumber, DateTime startDate, DateTime endDate )
        {
            return Get<List<Execution>>( $"v1/accounts/{accountNumber}/executions?startTime={Time( startDate )}&endTime={Time( endDate )}", "executions" );
        }

        public Symbol GetSymbol( long symbolId )
        {
            var symbols = Get<List<Symbol>>( $"v1/symbols/{symbolId}", "symbols" );
            // An empty symbols array gives null instead of an exception.
            return symbols.Count > 0 ? symbols[ 0 ] : null;
        }

        public List<Symbol> SearchSymbol( string symbol )
        {
            return Get<List<Symbol>>( "v1/symbols/search?prefix=" + Uri.EscapeDataString( symbol ), "symbols" );
        }

        /// <summary>
        /// Asks the authentication server for a new access token; the reply also names the API server
        /// and the next refresh token.
        /// </summary>
        public void Authorize()
        {
            // No access token is passed, so Download sends no Authorization header; a null refresh
            // token is sent as empty text.
            var reply = JObject.Parse( Download( _Configuration.AuthenticationServerAddress + "oauth2/token?grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString( _Configuration.RefreshToken ?? "" ), null ) );
            _Configuration.AccessToken = (string)reply[ "access_token" ];
            _Configuration.Bearer = (string)reply[ "token_type" ];
            // The reply's refresh token replaces the stored one, so the next renewal uses the
            // newer token.
            _Configuration.RefreshToken = (string)reply[ "refresh_token" ];
            _Configuration.ServerAddress = (string)reply[ "api_server" ];
        }

        private T Get<T>( string path, string property )
        {
            // An empty access token or server address forces a renewal before the first request;
            // this is how the token cleared in SetupFormOAuth leads to a fresh login.
            if ( !_Configuration.IsAuthenticated )
                Authorize();
            string json;
            try
            {
                // TrimEnd followed by one '/' joins the parts with exactly one slash, whether or
                // not the stored address ends in one.
                json = Download( _Configuration.ServerAddress.TrimEnd( '/' ) + "/" + path, _Configuration.AccessToken );
            }
            catch ( WebException e ) when ( ( e.Response as HttpWebResponse )?.StatusCode == HttpStatusCode.Unauthorized )
            {
                // A 401 gets one renewal and one retry; if the retry fails for any reason, its
                // exception reaches the caller.
                Authorize();
                json = Download( _Configuration.ServerAddress.TrimEnd( '/' ) + "/" + path, _Configuration.AccessToken );
            }
            // Parses the whole reply as an object and converts only the named property, using the
            // serializer with the enum converter.
            return JObject.Parse( json )[ property ].ToObject<T>( JsonSerializer.Create( _Settings ) );
        }

        private string Download( string url, string accessToken )
        {
            using ( var client = new WebClient { Encoding = Encoding.UTF8 } )
            {
                // The scheme word comes from the stored token_type and falls back to Bearer when
                // none was stored.
                if ( accessToken != null )
                    client.Headers[ HttpRequestHeader.Authorization ] = ( string.IsNullOrEmpty( _Configuration.Bearer ) ? "Bearer" : _Configuration.Bearer ) + " " + accessToken;
                try
                {
                    return client.DownloadString( url );
                }
                catch ( WebException e ) when ( e.Response != null )
                {
                    // The error body is read only to report it; the original WebException is still
                    // rethrown, so Get can check its status code.
                    using ( var reader = new StreamReader( e.Response.GetResponseStream() ) )
                    {
                        var body = reader.ReadToEnd();
                        try
                        {
                            // A body that is not the error JSON is swallowed by the JsonException
                            // catch; only the status report is skipped.
                            var error = JsonConvert.DeserializeObject<Questrade.Model.Error>( body );
                            if ( error?.message != null )
                                _Feedback.AddStatusText( error.code + ": " + error.message, MessageType.Error );
                        }
                        catch ( JsonException )
                        {
                        }
                    }
                    throw;
                }
            }
        }

        private static string Time( DateTime date )
        {
            // Local time with its UTC offset, escaped because the '+' of a positive offset would
            // otherwise be read as a space in the query.
            return Uri.EscapeDataString( date.ToString( "yyyy-MM-dd'T'HH:mm:sszzz" ) );
        }
    }
}
