/*
 * Declares factories for web clients and web requests, with an optional shared cookie container
 * for requests.
 */
using System;
using System.Net;

namespace PriraTor.Plugin.Import
{
	public interface INetworkService
	{
		WebRequest CreateWebRequest(Uri url);
        WebClient CreateWebClient();
        WebRequest CreateWebRequest(Uri url, CookieContainer container);
    }
}
