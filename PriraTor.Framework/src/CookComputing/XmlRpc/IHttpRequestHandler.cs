/*
 * Single entry point that handles a request by writing into the paired response.
 */
using System.Web;

namespace CookComputing.XmlRpc
{
    public interface IHttpRequestHandler
    {
        void HandleHttpRequest(IHttpRequest httpReq, IHttpResponse httpResp);
    }
}
