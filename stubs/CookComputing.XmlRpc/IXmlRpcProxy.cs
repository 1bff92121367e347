// Stand-in for XML-RPC.NET's IXmlRpcProxy: the settings every generated proxy carries (endpoint, web proxy, trace events).
using System.Net;

namespace CookComputing.XmlRpc
{
    public interface IXmlRpcProxy
    {
        string Url { get; set; }

        IWebProxy Proxy { get; set; }

        event XmlRpcRequestEventHandler RequestEvent;

        event XmlRpcResponseEventHandler ResponseEvent;
    }
}
