/*
 * Builds the XML-RPC client used to fetch exchange rates and the currencies available for tax.
 * Initialize must run before _ExchangeRateProxy is used, because the client is created only there,
 * and calling it again replaces the client. The client starts on the system default web proxy with
 * the current user's credentials. When UseProxy is set, that is replaced by the host and port from
 * the network settings, optionally with a user name and decrypted password.
 */
using System;
using System.Linq;
using System.Net;
using CookComputing.XmlRpc;
using PriraTor.Utils;

namespace PriraTor.ServiceModel
{

    public class CurrencyRateServiceDownloadServiceBase
    {
        protected IMelbeLio _ExchangeRateProxy;
        private readonly ISettingsService _SettingsService;

        public CurrencyRateServiceDownloadServiceBase(ISettingsService settingsService)
        {
            this._SettingsService = settingsService;
        }

        public void Initialize()
        {
            this.InitializeProxy();
        }

        private void InitializeProxy()
        {
            _ExchangeRateProxy = XmlRpcProxyGen.Create<IMelbeLio>();
            _ExchangeRateProxy.Url = "http://currency.rates.example/RPC2";

            // default proxy settings, win32
            _ExchangeRateProxy.Proxy = WebRequest.DefaultWebProxy;
            // This proxy stays in effect unless the network settings switch on a custom proxy
            // below.
            _ExchangeRateProxy.Proxy.Credentials = CredentialCache.DefaultCredentials;
            // own proxy settings
            if (this._SettingsService.GeneralSettings.NetworkSettings.UseProxy)
            {
                // A new WebProxy carries no credentials, so the default credentials set above do
                // not carry over to it.
                _ExchangeRateProxy.Proxy = new WebProxy(this._SettingsService.GeneralSettings.NetworkSettings.ProxyName,
                                           this._SettingsService.GeneralSettings.NetworkSettings.ProxyPort);
                if (this._SettingsService.GeneralSettings.NetworkSettings.UseAuth)
                {
                    // If decryption or building the credential throws, the error is passed to the
                    // caller with its cause attached.
                    try
                    {
                        var password = Security.Decrypt(this._SettingsService.GeneralSettings.NetworkSettings.Password, "PLACEHOLDER_ENCRYPTION_KEY");
                        _ExchangeRateProxy.Proxy.Credentials = new NetworkCredential(
                            this._SettingsService.GeneralSettings.NetworkSettings.UserName,
                            password
                            );
                    }
                    catch (Exception ex)
                    {
                        // No half-built client is kept, so the next call reports the error again.
                        _ExchangeRateProxy = null;
                        throw new InvalidOperationException("The proxy credentials could not be created from the network settings.", ex);
                    }
                }
            }
        }

        #region IMelbeLio XmlRPC Interface

        /// <summary>
        /// Each method calls the remote procedure named in its attribute, and results come back as
        /// untyped object arrays that callers must unpack.
        /// </summary>
        public interface IMelbeLio : IXmlRpcProxy
        {
            [XmlRpcMethod("MelbeLio.GetExchangeRate")]
            object[] GetExchangeRate(DateTime date, string from, string to);

            [XmlRpcMethod("MelbeLio.GetExchangeRateRange")]
            object[][] GetExchangeRateRange(DateTime fromDate, DateTime toDate, string from, string to);

            [XmlRpcMethod("MelbeLio.GetExchangeRateMultiple")]
            object[][] GetExchangeRateMultiple(DateTime[] dates, string from, string to);

            [XmlRpcMethod("MelbeLio.GetAvailableTaxCurrencies")]
            object[][] GetAvailableTaxCurrencies();
        }

        #endregion
    }
}
