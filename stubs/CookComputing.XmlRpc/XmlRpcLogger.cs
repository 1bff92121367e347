// Stand-in for XML-RPC.NET's XmlRpcLogger: a base whose OnRequest/OnResponse see each call's XML once attached to a proxy.
namespace CookComputing.XmlRpc
{
    public class XmlRpcLogger
    {
        public void Attach(IXmlRpcProxy proxy)
        {
            proxy.RequestEvent += OnRequest;
            proxy.ResponseEvent += OnResponse;
        }

        protected virtual void OnRequest(object sender, XmlRpcRequestEventArgs e) { }

        protected virtual void OnResponse(object sender, XmlRpcResponseEventArgs e) { }
    }
}
