// Part of the web-services stand-in: the HTTP request a caller sends and the reply a stand-in gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

namespace WebServices
{
	/// <summary>A stand-in for the web service at one or more host names (HTTP on port 80, HTTPS on 443).</summary>
	public interface IStandIn
	{
		IEnumerable<string> Hosts { get; }
		Response Answer(Request request);
	}

	/// <summary>A stand-in for a host program that callers reach by TCP at 127.0.0.1 on its ports.</summary>
	public interface ITcpStandIn
	{
		IEnumerable<int> Ports { get; }
		void Serve(Stream stream, int port);
	}

	public class Request
	{
		public string Method;
		public string Host;
		/// <summary>The path without the query.</summary>
		public string Path;
		public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body = new byte[0];

		public string Text => Encoding.UTF8.GetString(Body);

		/// <summary>The body as form fields (application/x-www-form-urlencoded).</summary>
		public Dictionary<string, string> Form => Parse(Text);

		internal static Dictionary<string, string> Parse(string query)
		{
			var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				values[HttpUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : HttpUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return values;
		}
	}

	public class Response
	{
		public int Status = 200;
		public string ContentType = "text/plain";
		public byte[] Body = new byte[0];
		public Dictionary<string, string> Headers = new Dictionary<string, string>();

		public static Response Text(string text, string contentType = "text/plain", int status = 200)
			=> new Response { Status = status, ContentType = contentType + "; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };

		public static Response NotFound(string text = "Not found") => Text(text, status: 404);
	}
}
