// Part of the broker stand-ins: the replies they share (JSON, XML, refusals), the bearer token a request carries and
// the times the callers send.
using System;
using System.Globalization;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace WebServices.Brokers
{
	public static class Replies
	{
		public static Response Json(object value, int status = 200) => Response.Text(new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(value), "application/json", status);

		public static Response Xml(XElement root) => Response.Text(new XDeclaration("1.0", "UTF-8", null) + Environment.NewLine + root, "text/xml");

		/// <summary>The token of an "Authorization: Bearer ..." header, or null when there is none or it is blank.</summary>
		public static string Bearer(Request request)
		{
			request.Headers.TryGetValue("Authorization", out string value);
			string token = value != null && value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? value.Substring(7).Trim() : "";
			return token.Length > 0 ? token : null;
		}

		/// <summary>A time the caller sent (ISO 8601, with or without an offset), as local time; the fallback when absent.</summary>
		public static DateTime Time(string text, DateTime fallback)
			=> string.IsNullOrEmpty(text) ? fallback : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
	}
}
