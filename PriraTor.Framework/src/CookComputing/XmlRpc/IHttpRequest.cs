/*
 * Minimal request view for the XML-RPC handler: the body stream and the HTTP method.
 */
using System.IO;

namespace CookComputing.XmlRpc
{
    public interface IHttpRequest
    {
        System.IO.Stream InputStream { get; }
      
        string HttpMethod { get; }
    }
}
