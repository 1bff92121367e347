// Stands in for the Stooq price site (https://stooq.com/q/d/l/?s=SYMBOL&d1=yyyyMMdd&d2=yyyyMMdd&i=d), which the Stooq plugin's
// data feed calls: the daily bars of the bar store (BarStore.cs) for the days asked, as CSV Date,Open,High,Low,Close,Volume,
// oldest first. The site's symbols carry a market suffix (AAPL.US, OTP.HU) or a caret for an index (^DAX); the store's
// file is found under the symbol as asked, else without the caret and suffix. A symbol the store lacks gets 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WebServices
{
	public class Stooq : IStandIn
	{
		public IEnumerable<string> Hosts => new[] { "stooq.com" };

		public Response Answer(Request request)
		{
			if (request.Path != "/q/d/l/" || !request.Query.TryGetValue("s", out string symbol))
				return Response.NotFound();
			string plain = symbol.TrimStart('^');
			if (BarStore.Bars(plain) == null && plain.Contains("."))
				plain = plain.Substring(0, plain.LastIndexOf('.'));
			DateTime from = request.Query.TryGetValue("d1", out string d1) ? DateTime.ParseExact(d1, "yyyyMMdd", CultureInfo.InvariantCulture) : DateTime.MinValue;
			DateTime to = request.Query.TryGetValue("d2", out string d2) ? DateTime.ParseExact(d2, "yyyyMMdd", CultureInfo.InvariantCulture) : DateTime.MaxValue;
			List<DailyBar> bars = BarStore.Bars(plain, from, to);
			if (bars == null)
				return Response.NotFound("No data");
			var csv = new StringBuilder("Date,Open,High,Low,Close,Volume\n");
			foreach (DailyBar b in bars)
				csv.Append(string.Join(",", b.Date.ToString("yyyy-MM-dd"), BarStore.Number(b.Open), BarStore.Number(b.High),
					BarStore.Number(b.Low), BarStore.Number(b.Close), BarStore.Number(b.Volume)) + "\n");
			return Response.Text(csv.ToString(), "text/csv");
		}
	}
}
