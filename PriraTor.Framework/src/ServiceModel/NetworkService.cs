/*
 * Builds web requests and clients that use the system default proxy with the current user's
 * credentials, unless the general network settings name a proxy of their own. Each method reads
 * the settings again on every call, so a changed setting applies to the next request created. The
 * three methods repeat the same proxy steps and differ only in what they build: a plain request,
 * an HTTP request tied to a cookie container, or a cookie-aware web client.
 */
namespace PriraTor.ServiceModel
{
    using System;
    using System.Net;
    using Framework.Utils;
    using Plugin.Import;

    public class NetworkService : INetworkService
    {
        private readonly ISettingsService settingsService;

        public NetworkService(ISettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        /// <summary>
        /// Returns whatever request type WebRequest.Create picks for the URI scheme; it is not cast
        /// to HttpWebRequest here.
        /// </summary>
        public WebRequest CreateWebRequest(Uri url)
        {
            var req = WebRequest.Create(url);
            req.Proxy = WebRequest.DefaultWebProxy;
            req.Proxy.Credentials = CredentialCache.DefaultCredentials;

            var networkSettings = settingsService.GeneralSettings.NetworkSettings;
            if (networkSettings.UseProxy)
            {
                // Replacing the proxy drops the default credentials set above, so the new proxy
                // gets credentials only in the auth branch.
                req.Proxy = new WebProxy(networkSettings.ProxyName, networkSettings.ProxyPort);
                if (networkSettings.UseAuth)
                {
                    // If anything in this block throws, the exception is ignored and the request
                    // goes through the named proxy without credentials.
                    try
                    {
                        var password = PriraTor.Utils.Security.Decrypt(networkSettings.Password, "PLACEHOLDER_ENCRYPTION_KEY");
                        req.Proxy.Credentials = new NetworkCredential(networkSettings.UserName, password);
                    }
                    catch
                    {
                    }
                }
            }

            return req;
        }

        public WebRequest CreateWebRequest(Uri url, CookieContainer container)
        {
            // Only HttpWebRequest takes a cookie container, so a URI whose scheme yields another
            // request type makes this cast throw InvalidCastException.
            var req = (HttpWebRequest) WebRequest.Create(url);
            req.Proxy = WebRequest.DefaultWebProxy;
            req.Proxy.Credentials = CredentialCache.DefaultCredentials;
            req.CookieContainer = container;
            var networkSettings = settingsService.GeneralSettings.NetworkSettings;
            if (networkSettings.UseProxy)
            {
                req.Proxy = new WebProxy(networkSettings.ProxyName, networkSettings.ProxyPort);
                if (networkSettings.UseAuth)
                {
                    try
                    {
                        var password = PriraTor.Utils.Security.Decrypt(networkSettings.Password, "PLACEHOLDER_ENCRYPTION_KEY");
                        req.Proxy.Credentials = new NetworkCredential(networkSettings.UserName, password);
                    }
                    catch
                    {
                    }
                }
            }

            return req;
        }

        public WebClient CreateWebClient()
        {
            // Proxy settings are set on the client itself, so every request it later makes uses
            // them.
            var client = new CookieAwareWebClient(new CookieContainer());
            client.Proxy = WebRequest.DefaultWebProxy;
            client.Proxy.Credentials = CredentialCache.DefaultCredentials;

            var networkSettings = settingsService.GeneralSettings.NetworkSettings;
            if (networkSettings.UseProxy)
            {
                client.Proxy = new WebProxy(networkSettings.ProxyName, networkSettings.ProxyPort);
                if (networkSettings.UseAuth)
                {
                    try
                    {
                        var password = PriraTor.Utils.Security.Decrypt(networkSettings.Password, "PLACEHOLDER_ENCRYPTION_KEY");
                        client.Proxy.Credentials = new NetworkCredential(networkSettings.UserName, password);
                    }
                    catch
                    {
                    }
                }
            }

            return client;
        }
    }
}
