// Stands in for the web services and trading hosts that the framework and the plugins call and that can't be had
// here. Every IStandIn of this assembly answers its host names on 127.0.0.2 or $STANDIN_ADDRESS (HTTP on 80, HTTPS on 443 with the
// certificate given), routed by the Host header; every ITcpStandIn listens on 127.0.0.1 at its ports.
// "WebServices.exe --hosts" lists the host names, for the start script's certificate and /etc/hosts entries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace WebServices
{
	internal static class Program
	{
		public static readonly IPAddress Address = IPAddress.Parse(Environment.GetEnvironmentVariable("STANDIN_ADDRESS") ?? "127.0.0.2");
		private static readonly Dictionary<string, IStandIn> _hosts = new Dictionary<string, IStandIn>(StringComparer.OrdinalIgnoreCase);
		private static X509Certificate2 _certificate;

		private static void Main(string[] args)
		{
			var types = typeof(Program).Assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsInterface).ToList();
			foreach (var standIn in types.Where(t => typeof(IStandIn).IsAssignableFrom(t)).Select(t => (IStandIn)Activator.CreateInstance(t)))
				foreach (string host in standIn.Hosts)
					_hosts[host] = standIn;
			if (args.Length > 0 && args[0] == "--hosts")
			{
				Console.WriteLine(string.Join(" ", _hosts.Keys));
				return;
			}
			_certificate = new X509Certificate2(args[0], "");
			var listeners = new List<Task> { Listen(Address, 80, false), Listen(Address, 443, true) };
			foreach (var standIn in types.Where(t => typeof(ITcpStandIn).IsAssignableFrom(t)).Select(t => (ITcpStandIn)Activator.CreateInstance(t)))
				foreach (int port in standIn.Ports)
					listeners.Add(Listen(IPAddress.Loopback, port, stream => standIn.Serve(stream, port)));
			Console.WriteLine("Web services stand-in: " + string.Join(", ", _hosts.Keys));
			Task.WaitAll(listeners.ToArray());
		}

		private static Task Listen(IPAddress address, int port, bool secure)
			=> Listen(address, port, stream => ServeHttp(stream, secure));

		private static Task Listen(IPAddress address, int port, Action<Stream> serve)
		{
			var listener = new TcpListener(address, port);
			listener.Start();
			return Task.Run(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					Task.Run(() =>
					{
						try
						{
							using (client)
								serve(client.GetStream());
						}
						catch (Exception ex)
						{
							Console.WriteLine(DateTime.Now.ToString("s") + " " + port + " " + ex.Message);
						}
					});
				}
			});
		}

		private static void ServeHttp(Stream stream, bool secure)
		{
			if (secure)
			{
				var ssl = new SslStream(stream);
				ssl.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
				stream = ssl;
			}
			// Each connection gets one request and one reply, and the stream is closed afterwards
			// with Connection: close sent, whereas an HTTP/1.1 connection otherwise stays open for
			// further requests.
			using (stream)
			{
				string[] first = ReadLine(stream).Split(' ');
				var request = new Request { Method = first[0] };
				string line;
				while ((line = ReadLine(stream)).Length > 0)
				{
					int colon = line.IndexOf(':');
					if (colon > 0)
						request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
				if (request.Headers.TryGetValue("Expect", out string expect) && expect.StartsWith("100"))
					Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
				if (request.Headers.TryGetValue("Content-Length", out string length))
				{
					request.Body = new byte[int.Parse(length)];
					for (int read = 0; read < request.Body.Length;)
						read += stream.Read(request.Body, read, request.Body.Length - read);
				}
				else if (request.Headers.TryGetValue("Transfer-Encoding", out string encoding) && encoding.Contains("chunked"))
				{
					// Each chunk: its size in hex on a line, the bytes, a line end; size 0 ends the body.
					var body = new MemoryStream();
					for (int size; (size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0; ReadLine(stream))
					{
						var chunk = new byte[size];
						for (int read = 0; read < size;)
							read += stream.Read(chunk, read, size - read);
						body.Write(chunk, 0, size);
					}
					request.Body = body.ToArray();
				}
				var target = new Uri(first[1].StartsWith("http") ? first[1] : "http://host" + first[1]);
				request.Path = target.AbsolutePath;
				request.Query = Request.Parse(target.Query.TrimStart('?'));
				request.Host = request.Headers.TryGetValue("Host", out string host) ? host.Split(':')[0] : "";
				Response response = _hosts.TryGetValue(request.Host, out IStandIn standIn) ? standIn.Answer(request) : Response.NotFound("No stand-in for " + request.Host);
				Console.WriteLine(DateTime.Now.ToString("s") + " " + request.Method + " " + request.Host + first[1] + " " + response.Status);
				// Every status other than 200 carries the reason phrase Error here, unlike a real
				// HTTP server, which names the status (404 Not Found, for example).
				var head = new StringBuilder("HTTP/1.1 " + response.Status + " " + (response.Status == 200 ? "OK" : "Error") + "\r\n");
				head.Append("Content-Type: " + response.ContentType + "\r\nContent-Length: " + response.Body.Length + "\r\nConnection: close\r\n");
				foreach (var header in response.Headers)
					head.Append(header.Key + ": " + header.Value + "\r\n");
				Write(stream, Encoding.UTF8.GetBytes(head.Append("\r\n").ToString()));
				Write(stream, response.Body);
			}
		}

		private static string ReadLine(Stream stream)
		{
			var line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0 && b != '\n')
				if (b != '\r')
					line.Append((char)b);
			return line.ToString();
		}

		private static void Write(Stream stream, byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
		}
	}
}
