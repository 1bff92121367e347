/*
 * Shared HTTP helpers for derived services: a file download that retries on 404, text extraction
 * from the first file in a zip, and requests built on the injected configuration. MakeRequest puts
 * the server address in front of the request path and hands the URL to MakeRequestURL, which reads
 * the bearer token on every call.
 */
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using OandaRestApi;

namespace Oanda.Common.Service
{
    public class RestServiceBase
    {
        #region fields

        protected readonly IConfiguration _Configuration;

        protected readonly JavaScriptSerializer _Serializer = new JavaScriptSerializer();

        #endregion

        #region constructors

        public RestServiceBase(IConfiguration configuration)
        {
            _Configuration = configuration;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Start counter at 0 to get five attempts; a 404 waits 5, 10, 15 and then 20 seconds
        /// between them.
        /// </summary>
        protected void DownloadFile(string fileName, string address, int counter)
        {
            counter++;
            try
            {
                using (WebClient client = new WebClient())
                    client.DownloadFile(address, fileName);
            }
            catch (WebException e)
            {
                // Other web errors, and a 404 on the fifth attempt, are rethrown to the
                // caller.
                if (e.Message.Contains("404") && counter < 5)
                {
                    // The 404 test matches the exception's message text, not the response status
                    // code.
                    Thread.Sleep(counter * 5000);
                    DownloadFile(fileName, address, counter);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Returns the text of the first file entry, skipping directory entries, or null when the
        /// archive holds no file.
        /// </summary>
        protected string UnzipFile(string fileName)
        {
            using (ZipFile file = new ZipFile(fileName))
            {
                foreach (ZipEntry item in file)
                {
                    if (item.IsFile)
                    using (StreamReader sr = new StreamReader(file.GetInputStream(item)))
                        return sr.ReadToEnd();
                }
            }
            return null;
        }

        protected string MakeRequest(string requestString)
        {
            // Example: address A and request accounts give A/accounts.
            string requestURL = string.Format("{0}/{1}", _Configuration.ServerAddress, requestString);
            return MakeRequestURL(requestURL);
        }

        protected string MakeRequestURL(string urlWithRequest)
        {
            WebRequest request = WebRequest.Create(urlWithRequest);
            // No Authorization header is sent when the token is null or empty.
            if (!string.IsNullOrEmpty(_Configuration.Bearer))
                request.Headers.Add(string.Format("Authorization: Bearer {0}", _Configuration.Bearer));
            using (WebResponse response = request.GetResponse())
            {
                // A Location header is returned in place of the body; otherwise the body is read
                // and trimmed.
                string val = response.Headers.Get("Location");
                if (string.IsNullOrEmpty(val))
                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                        return sr.ReadToEnd().Trim();
                else
                    return val;
            }
        }
        #endregion

    }
}
