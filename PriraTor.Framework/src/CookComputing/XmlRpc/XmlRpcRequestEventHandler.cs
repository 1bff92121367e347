/*
 * Signature for handlers of XML-RPC request events, matching Tracer.OnRequest.
 */
#pragma warning disable

namespace CookComputing.XmlRpc
{
    public delegate void XmlRpcRequestEventHandler(object sender,
            XmlRpcRequestEventArgs args);
}
