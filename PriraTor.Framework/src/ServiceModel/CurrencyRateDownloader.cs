/*
 * The currency-rate server's calls (ICurrencyRateDownloader) over the XML-RPC proxy that
 * CurrencyRateServiceDownloadServiceBase sets up; the proxy is made once, on the first call.
 */
using System;
using PriraTor.Common.Services;

namespace PriraTor.ServiceModel
{
    public class CurrencyRateDownloader : CurrencyRateServiceDownloadServiceBase, ICurrencyRateDownloader
    {
        public CurrencyRateDownloader(ISettingsService settingsService) : base(settingsService)
        {
        }

        private IMelbeLio Proxy
        {
            get
            {
                // Callers on several threads at once (the tax rate download) wait for the one proxy.
                lock (this)
                    if (_ExchangeRateProxy == null)
                        Initialize();
                return _ExchangeRateProxy;
            }
        }

        public object[] GetExchangeRate(DateTime date, string from, string to)
        {
            return Proxy.GetExchangeRate(date, from, to);
        }

        public object[][] GetExchangeRateMultiple(DateTime[] dates, string from, string to)
        {
            return Proxy.GetExchangeRateMultiple(dates, from, to);
        }

        public object[][] GetAvailableTaxCurrencies()
        {
            return Proxy.GetAvailableTaxCurrencies();
        }
    }
}
