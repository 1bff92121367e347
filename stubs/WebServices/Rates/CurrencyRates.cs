// Stands in for the maker's currency rate service (XML-RPC at http://currency.rates.example/RPC2), which the framework's
// CurrencyRateDownloader calls: MelbeLio.GetExchangeRate(date, from, to) -> [rate, date text, status],
// MelbeLio.GetExchangeRateMultiple(dates, from, to) -> one such row a date, MelbeLio.GetAvailableTaxCurrencies -> [[code, name]].
// The rates come from rates.csv beside this file (copied to the output; a user may add dates and currencies): one row a
// date, one column a currency, each value the units of that currency for one unit of the base currency (the column of
// ones). A rate is that of the day asked, or of the nearest earlier day in the table; from -> to is the cross rate
// through the base. Status 0 is success; 2, which the callers read as a failure, answers a currency the table lacks or
// a day before its first row.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WebServices.Rates
{
	public class CurrencyRates : IStandIn
	{
		private const string DateFormat = "yyyyMMdd'T'HH':'mm':'ss";

		public IEnumerable<string> Hosts => new[] { "currency.rates.example" };

		public Response Answer(Request request)
		{
			XElement call = XDocument.Parse(request.Text).Root;
			var args = call.Element("params")?.Elements("param").Select(p => p.Element("value").Elements().First()).ToArray() ?? new XElement[0];
			var table = Load();
			switch (call.Element("methodName").Value.Trim())
			{
				case "MelbeLio.GetExchangeRate":
					return Reply(Rate(table, Date(args[0]), args[1].Value, args[2].Value));
				case "MelbeLio.GetExchangeRateMultiple":
					return Reply(Array(args[0].Element("data").Elements("value").Select(v => Rate(table, Date(v.Elements().First()), args[1].Value, args[2].Value)).ToArray()));
				case "MelbeLio.GetAvailableTaxCurrencies":
					var names = CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(c => new RegionInfo(c.Name))
						.GroupBy(r => r.ISOCurrencySymbol).ToDictionary(g => g.Key, g => g.First().CurrencyEnglishName);
					return Reply(Array(table.Currencies.Select(c => Array(Str(c), Str(names.TryGetValue(c, out string name) ? name : c))).ToArray()));
				default:
					return Response.Text("<?xml version=\"1.0\"?><methodResponse><fault><value><struct><member><name>faultCode</name><value><i4>1</i4></value></member>" +
						"<member><name>faultString</name><value><string>Unknown method</string></value></member></struct></value></fault></methodResponse>", "text/xml");
			}
		}

		private class Table
		{
			public string[] Currencies;
			public SortedList<DateTime, decimal[]> Rows = new SortedList<DateTime, decimal[]>();
		}

		private static Table Load()
		{
			string[] lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rates", "rates.csv"))
				.Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).ToArray();
			var table = new Table { Currencies = lines[0].Split(',').Skip(1).Select(c => c.Trim().ToUpperInvariant()).ToArray() };
			foreach (string[] fields in lines.Skip(1).Select(l => l.Split(',')))
				table.Rows[DateTime.ParseExact(fields[0].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture)] =
					fields.Skip(1).Select(f => decimal.Parse(f.Trim(), CultureInfo.InvariantCulture)).ToArray();
			return table;
		}

		/// <summary>[rate, date text, status] of one day: units of 'to' for one unit of 'from'.</summary>
		private static string Rate(Table table, DateTime date, string from, string to)
		{
			int f = System.Array.IndexOf(table.Currencies, from.ToUpperInvariant()), t = System.Array.IndexOf(table.Currencies, to.ToUpperInvariant());
			decimal[] row = table.Rows.Where(r => r.Key <= date.Date).Select(r => r.Value).LastOrDefault();
			bool found = f >= 0 && t >= 0 && row != null;
			double rate = found ? (double)(row[t] / row[f]) : 0;
			return Array(Double(rate), Str(date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)), Int(found ? 0 : 2));
		}

		private static DateTime Date(XElement value)
			=> DateTime.ParseExact(value.Value.Trim().Replace("-", ""), new[] { DateFormat, "yyyyMMdd'T'HHmmss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);

		private static Response Reply(string value)
			=> Response.Text("<?xml version=\"1.0\"?><methodResponse><params><param>" + value + "</param></params></methodResponse>", "text/xml");

		private static string Int(int value) => "<value><i4>" + value + "</i4></value>";

		private static string Double(double value) => "<value><double>" + value.ToString("R", CultureInfo.InvariantCulture) + "</double></value>";

		private static string Str(string value) => "<value><string>" + System.Security.SecurityElement.Escape(value) + "</string></value>";

		private static string Array(params string[] values) => "<value><array><data>" + string.Concat(values) + "</data></array></value>";
	}
}
