/*
 * A WebClient that attaches the given CookieContainer to each HTTP request, so cookies from
 * responses carry over to later calls. It also sets a ten-minute timeout, Accept and User-Agent
 * headers, and gzip/deflate decompression.
 */
using System;
using System.Net;

namespace PriraTor.Framework.Utils
{
    public class CookieAwareWebClient : WebClient
    {
        CookieContainer _cookies;
        Uri _uri;

        public CookieAwareWebClient(CookieContainer cookies)
        {
            // The container is kept as given, not copied; other clients holding it share its
            // cookies.
            CookieContainer = cookies;
        }

        public CookieContainer CookieContainer { get { return _cookies; } set { _cookies = value; } }

        public Uri Uri { get { return _uri; } set { _uri = value; } }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request is HttpWebRequest)
            {
                (request as HttpWebRequest).CookieContainer = CookieContainer;
            }

            // This cast requires an HTTP or HTTPS address; any other scheme throws
            // InvalidCastException here.
            var httpRequest = (HttpWebRequest)request;

            // 600000 milliseconds is ten minutes.
            httpRequest.Timeout = 600000;
            httpRequest.Accept = "application/xaml+xml, */*";
            httpRequest.UserAgent =
                "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0; SLCC1; .NET CLR 2.0.50727; .NET CLR 3.0.04506; .NET CLR 3.5.21022)";
            httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            
            return request;
        }
    }
}
