/*
 * Extends WebClient so every request it creates uses one shared CookieContainer, letting cookies
 * set by one response go out with later requests; each request also gets a long timeout, fixed
 * Accept and User-Agent headers, and automatic gzip/deflate decompression.
 */
namespace PriraTor.Framework.Utils
{
    using System;
    using System.Net;

    public class CookieAwareWebClient : WebClient
    {
        public CookieAwareWebClient(CookieContainer cookies)
        {
            this.CookieContainer = cookies;
        }

        public CookieContainer CookieContainer { get; set; }

        public Uri Uri { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);

            if (request is HttpWebRequest)
                (request as HttpWebRequest).CookieContainer = this.CookieContainer;

            HttpWebRequest webRequest;

            webRequest = (HttpWebRequest) request;
            // Timeout is in milliseconds, so this allows ten minutes per request.
            webRequest.Timeout = 600000;
            webRequest.Accept = "application/xaml+xml, */*";
            webRequest.UserAgent =
                "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0; SLCC1; .NET CLR 2.0.50727; .NET CLR 3.0.04506; .NET CLR 3.5.21022)";
            webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            return webRequest;
        }
    }
}
