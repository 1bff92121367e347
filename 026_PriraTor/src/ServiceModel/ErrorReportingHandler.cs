/*
 * Sends error reports to the remote XML-RPC service and rebuilds the proxy before each report, so
 * the current network and proxy settings apply. The proxy setup matches the license handler's: the
 * system default proxy with the user's credentials, or the configured proxy with optional stored
 * credentials. There is no lock and no error handling here, so failures from the remote call reach
 * the caller.
 */
using System.Net;

using CookComputing.XmlRpc;

using PriraTor.Common.Settings;
using PriraTor.Common.Feedback;

namespace PriraTor.ServiceModel
{
    public class ErrorReportingHandler : IErrorReportingHandler
    {
        #region Fields

        private string _Url = "https://license.journal-service.example/RPC2";
        private IPriraTorErrorReporter _ErrorReporterProxy;
        private INetworkSettings _NetworkSettings;

        #endregion

        public ErrorReportingHandler(INetworkSettings networkSettings)
        {
            _NetworkSettings = networkSettings;
            // Replaced in SendReport before use; until then it only holds the address.
            _ErrorReporterProxy = CookComputing.XmlRpc.XmlRpcProxyGen.Create<IPriraTorErrorReporter>();
            _ErrorReporterProxy.Url = _Url;
        }

        #region Methods

        private void ReCreateProxy()
        {
            _ErrorReporterProxy = CookComputing.XmlRpc.XmlRpcProxyGen.Create<IPriraTorErrorReporter>();
            _ErrorReporterProxy.Url = _Url;
            _ErrorReporterProxy.Proxy = WebRequest.DefaultWebProxy;
            _ErrorReporterProxy.Proxy.Credentials = CredentialCache.DefaultCredentials;

            if (_NetworkSettings.UseProxy)
            {
                _ErrorReporterProxy.Proxy = new WebProxy(_NetworkSettings.ProxyName, _NetworkSettings.ProxyPort);
                if (_NetworkSettings.UseAuth)
                {
                    try
                    {
                        _ErrorReporterProxy.Proxy.Credentials = new NetworkCredential(_NetworkSettings.UserName, _NetworkSettings.Password);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// The three strings are passed to the service unchanged and in this order.
        /// </summary>
        public void SendReport(string problem, string environment, string other)
        {
            ReCreateProxy();
            _ErrorReporterProxy.SendReport(problem, environment, other);
        }

        #endregion
    }
}
