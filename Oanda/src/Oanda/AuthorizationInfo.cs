/*
 * Carries the OAuth outcome between Authenticator and BrowserForm: result, bearer token, state
 * token, error text and expiry.
 */
namespace Oanda
{
    internal class AuthorizationInfo
    {
        public AuthorizationResult Result { get; set; }
        public string Bearer { get; set; }
        public string Random { get; set; }
        public string Error { get; set; }
        public string ErrorDescription { get; set; }
        public int Expiry { get; set; }
    }
}
