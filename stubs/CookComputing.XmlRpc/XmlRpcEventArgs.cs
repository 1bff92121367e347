// Stand-in for XML-RPC.NET's request/response event args: the XML body sent and received, as seekable streams.
using System;
using System.IO;

namespace CookComputing.XmlRpc
{
    public class XmlRpcRequestEventArgs : EventArgs
    {
        public XmlRpcRequestEventArgs(Stream requestStream)
        {
            RequestStream = requestStream;
        }

        public Stream RequestStream { get; private set; }
    }

    public class XmlRpcResponseEventArgs : EventArgs
    {
        public XmlRpcResponseEventArgs(Stream responseStream)
        {
            ResponseStream = responseStream;
        }

        public Stream ResponseStream { get; private set; }
    }
}
