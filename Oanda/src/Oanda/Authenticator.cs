/*
 * Runs the browser-based OAuth sign-in. It picks the live or practice server and client id, and
 * puts a random state token into the authorize path for the selected API version. It then shows
 * BrowserForm modally on that address. BrowserForm writes the outcome into the AuthorizationInfo
 * created here, which starts as BrowserClosed and is returned once the dialog closes. The token is
 * kept in that object so the form can compare it with the state echoed back.
 */
using System;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;
using PriraTor.Plugin.Import;

namespace Oanda
{
    internal class Authenticator
    {
        private readonly ImportContext _ImportContext;
        private string _RandomNumber;
        private readonly string _AuthenticeURL = @"v1/oauth2/authorize?client_id=CLIENT_ID&redirect_uri=https://www.journal-app.example/oanda_oauth.php&state=STATE_TOKEN&response_type=token&scope=read+marketdata+stream";
        private readonly string _AuthenticeURLV2 = @"v3/oauth2/authorize?client_id=CLIENT_ID&redirect_uri=https://www.journal-app.example/oanda_oauth.php&state=STATE_TOKEN&response_type=token&scope=read+marketdata+stream";
        private ApiType _ApiType;

        public Authenticator(ImportContext importContext, ApiType apiType)
        {
            _ImportContext = importContext;
            _ApiType = apiType;
        }

        public AuthorizationInfo StartAuthentication(bool live)
        {
            // A fresh token is made on every call, so a redirect carrying the state from an
            // earlier attempt will not match.
            _RandomNumber = GenerateRandom();
            string server;
            string client_id;
            if (live)
            {
                server = @"https://api-fxtrade.oanda.com";
                client_id = @"YOUR_LIVE_CLIENT_ID";
            }
            else
            {
                server = @"https://api-fxpractice.oanda.com";
                client_id = @"YOUR_DEMO_CLIENT_ID";
            }
            // Any ApiType other than V2 falls back to the v1 authorize path.
            string url = _ApiType == ApiType.V2 ? _AuthenticeURLV2 : _AuthenticeURL;
            string serverUrl = string.Format("{0}/{1}", server, url.Replace(@"CLIENT_ID", client_id).Replace(@"STATE_TOKEN", _RandomNumber));
            AuthorizationInfo info = new AuthorizationInfo() { Random = _RandomNumber, Result = AuthorizationResult.BrowserClosed };
            using (BrowserForm form = new BrowserForm(serverUrl, info))
            {
                form.ShowDialog();
            }
            return info;
        }

        /// <summary>
        /// UrlTokenEncode gives URL-safe Base64 with the padding replaced by a trailing count
        /// digit, so the token can go into the query unescaped; 16 bytes give 22 characters plus
        /// the digit 2.
        /// </summary>
        private string GenerateRandom()
        {
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] tokenData = new byte[16];
                rng.GetBytes(tokenData);
                return HttpServerUtility.UrlTokenEncode(tokenData);
            }
        }
    }
}
