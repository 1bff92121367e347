// Stands in for the Google Finance price history (http://www.google.com/finance/historical?q=EXCHANGE:SYMBOL&startdate=
// MMM d,yyyy&enddate=MMM d,yyyy&output=csv), which YahooEOD's GOOGLE_FINANCE data feed calls: the daily bars of the bar store
// (BarStore.cs) for the days asked, as CSV Date,Open,High,Low,Close,Volume with dates as d-MMM-yy, newest first. The
// store's file is found under the symbol after the colon. A symbol the store lacks gets 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WebServices
{
	public class GoogleFinance : IStandIn
	{
		private static readonly CultureInfo English = new CultureInfo("en-US");

		public IEnumerable<string> Hosts => new[] { "www.google.com" };

		public Response Answer(Request request)
		{
			if (request.Path != "/finance/historical" || !request.Query.TryGetValue("q", out string symbol))
				return Response.NotFound();
			DateTime from = request.Query.TryGetValue("startdate", out string start) ? DateTime.ParseExact(start, "MMM d,yyyy", English) : DateTime.MinValue;
			DateTime to = request.Query.TryGetValue("enddate", out string end) ? DateTime.ParseExact(end, "MMM d,yyyy", English) : DateTime.MaxValue;
			List<DailyBar> bars = BarStore.Bars(symbol.Substring(symbol.IndexOf(':') + 1), from, to);
			if (bars == null)
				return Response.NotFound();
			var csv = new StringBuilder("Date,Open,High,Low,Close,Volume\n");
			foreach (DailyBar b in Enumerable.Reverse(bars))
				csv.Append(string.Join(",", b.Date.ToString("d-MMM-yy", English), BarStore.Number(b.Open), BarStore.Number(b.High),
					BarStore.Number(b.Low), BarStore.Number(b.Close), BarStore.Number(b.Volume)) + "\n");
			return Response.Text(csv.ToString(), "text/csv");
		}
	}
}
