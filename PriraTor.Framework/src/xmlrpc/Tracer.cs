/*
 * XML-RPC logger that writes each request and response body, line by line, to
 * System.Diagnostics.Trace listeners.
 */
using System.IO;
using System.Diagnostics;
using CookComputing.XmlRpc;

namespace xmlrpc
{

    public class Tracer : XmlRpcLogger
    {
        protected override void OnRequest(object sender, XmlRpcRequestEventArgs e)
        {
            this.Log(e.RequestStream);
        }

        protected override void OnResponse(object sender, XmlRpcResponseEventArgs e)
        {
            this.Log(e.ResponseStream);
        }

        private void Log(Stream stm)
        {
            // Rewinds first because the stream has already been consumed, so it must be seekable.
            // The reader is left undisposed, since disposing it would close the stream.
            stm.Position = 0;
            TextReader reader = new StreamReader(stm);
            string line;
            while ((line = reader.ReadLine()) != null)
                Trace.WriteLine(line);
        }
    }
}
