// The broker connection settings, kept in the account's secure container.
using System.Collections.Generic;
using Newtonsoft.Json;
using PriraTor.Plugin.Import;
using Questrade.View;

namespace Questrade.Service
{
    /// <summary>
    /// Every property reads or writes the secure container on each access and nothing is cached, so
    /// two Configuration objects over one container see each other's changes.
    /// </summary>
    public class Configuration : IConfiguration
    {
        private const string ACCESS_TOKEN = "Questrade_Access_Token";
        private const string REFRESH_TOKEN = "Refresh_Access_Token";
        private const string LIVE_OR_DEMO = "Questrade_Live_Demo";
        private const string BEARER = "Questrade_Bearer";
        private const string ACCOUNT_VIEW = "Questrade_Account_View_JSON";
        private const string SERVER_ADDRESS = "Questrade_Server_Address";

        private readonly ISecuredContainer _Container;

        public Configuration( ISecuredContainer container )
        {
            _Container = container;
        }

        public string Bearer { get => _Container.GetData( BEARER ); set => _Container.AddData( BEARER, value ); }

        public bool Live { get => _Container.GetBool( LIVE_OR_DEMO ); set => _Container.SetBool( LIVE_OR_DEMO, value ); }

        /// <summary>
        /// Derived from Live rather than stored: switching Live also switches the login host
        /// between the live and the practice server.
        /// </summary>
        public string AuthenticationServerAddress => Live ? "https://login.questrade.com/" : "https://practicelogin.questrade.com/";

        public string RefreshToken { get => _Container.GetData( REFRESH_TOKEN ); set => _Container.AddData( REFRESH_TOKEN, value ); }

        public string AccessToken { get => _Container.GetData( ACCESS_TOKEN ); set => _Container.AddData( ACCESS_TOKEN, value ); }

        public string ServerAddress { get => _Container.GetData( SERVER_ADDRESS ); set => _Container.AddData( SERVER_ADDRESS, value ); }

        /// <summary>
        /// Checks only that both values are present, not that the token still works; RestService
        /// renews it on a 401 reply.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrEmpty( AccessToken ) && !string.IsNullOrEmpty( ServerAddress );

        public List<AccountView> AccountViewList
        {
            get
            {
                var json = _Container.GetData( ACCOUNT_VIEW );
                // Missing or empty stored text yields null rather than an empty list.
                return string.IsNullOrEmpty( json ) ? null : JsonConvert.DeserializeObject<List<AccountView>>( json );
            }
            // Null is stored as empty text, so it reads back as null: set null, get null.
            set => _Container.AddData( ACCOUNT_VIEW, value == null ? "" : JsonConvert.SerializeObject( value ) );
        }
    }
}
