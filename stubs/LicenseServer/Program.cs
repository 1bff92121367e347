// Stands in for the maker's licence service (XML-RPC over HTTPS): it always refuses. Every validation answers
// FailedValidation (the program counts the licence as not registered: read-only), every registration a failure,
// updates nothing; error reports are accepted and dropped.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using PriraTor.Common.License;

namespace LicenseServer
{
    internal static class Program
    {
        private static X509Certificate2 _certificate;

        private static void Main(string[] args)
        {
            _certificate = new X509Certificate2(args[0], "");
            var listener = new TcpListener(IPAddress.Loopback, 443);
            listener.Start();
            Console.WriteLine("Licence service stand-in (always refuses) on https://127.0.0.1:443/RPC2");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var ssl = new SslStream(client.GetStream()))
                {
                    ssl.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
                    int length = 0;
                    string line;
                    // Headers are read only up to the first empty line. Content-Length is the only
                    // way the body's size is known, so a chunked body, or one sent without that
                    // header, is read as empty and fails when it is parsed as XML.
                    while ((line = ReadLine(ssl)).Length > 0)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                        else if (line.StartsWith("Expect:", StringComparison.OrdinalIgnoreCase))
                            Write(ssl, "HTTP/1.1 100 Continue\r\n\r\n");
                    }
                    var body = new byte[length];
                    for (int read = 0; read < length; )
                        read += ssl.Read(body, read, length - read);
                    string method = XDocument.Parse(Encoding.UTF8.GetString(body)).Root.Element("methodName").Value;
                    string reply = "<?xml version=\"1.0\"?><methodResponse><params><param>" + Answer(method) + "</param></params></methodResponse>";
                    // Each connection gets a single answer and is then closed, as the Connection:
                    // close header says; keep-alive requests are not served as a full HTTPS server
                    // would serve them.
                    Write(ssl, "HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: " + Encoding.UTF8.GetByteCount(reply) + "\r\nConnection: close\r\n\r\n" + reply);
                    Console.WriteLine(DateTime.Now.ToString("s") + " " + method + " refused");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(DateTime.Now.ToString("s") + " " + ex.Message);
            }
        }

        private static string Answer(string method)
        {
            switch (method)
            {
                case "PriraTorLicense.IsValid2":
                    return Array(Int((int)ValidationCode.FailedValidation), Str("2000-01-01"), Str(""));
                case "PriraTorLicense.Register":
                    return Int((int)RegisterCode.NotValid);
                case "PriraTorLicense.RegisterTrial":
                    return Int((int)RegisterCode.Failed);
                case "PriraTorLicense.GetUpdates3":
                    return Array(Str(""), Str(""));
                case "PriraTorLicense.GetLastModificationDates":
                    return Array(Int((int)ManageLicenseCodes.InvalidLicense), Str(""), Str(""), Str(""), Str(""));
                case "PriraTorLicense.DeleteHardwareID":
                    return Int((int)ManageLicenseRemoveCodes.Failed);
                default:
                    return Str("");
            }
        }

        private static string Int(int value) => "<value><i4>" + value + "</i4></value>";

        private static string Str(string value) => "<value><string>" + value + "</string></value>";

        private static string Array(params string[] values) => "<value><array><data>" + string.Concat(values) + "</data></array></value>";

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r')
                    line.Append((char)b);
            return line.ToString();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
