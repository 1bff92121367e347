/*
 * Signature for handlers of XML-RPC response events, matching Tracer.OnResponse.
 */
#pragma warning disable

namespace CookComputing.XmlRpc
{
    public delegate void XmlRpcResponseEventHandler(object sender,
            XmlRpcResponseEventArgs args);
}
