// Stands in for the trading workstation (and its gateway) that InteractiveBrokers' historical downloaders reach through
// stubs/Krs.Ats.IBNet and stubs/IBApi, on the ports they try (7496, 4001, 7497, 4002), in those stubs' line format. It
// answers contract details (by contract id, from Prices/Contracts.csv) and daily historical bars from the bar store
// (BarStore.cs) for the end and duration asked; the store's file is found under the local symbol, the symbol followed by
// the currency (a currency pair) or the symbol. An unknown contract gets error 200, a bar size other than a day 162.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WebServices
{
	public class TradingWorkstation : ITcpStandIn
	{
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public IEnumerable<int> Ports => new[] { 7496, 4001, 7497, 4002 };

		public void Serve(Stream stream, int port)
		{
			var reader = new StreamReader(stream);
			var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string[] f = line.Split('|');
				if (f[0] == "contractdetails")
					ContractDetails(writer, f[1], int.Parse(f[2], Inv));
				// Krs.Ats.IBNet: id, 13 contract fields and IncludeExpired, end (local), seconds, bar size, type, rth.
				else if (f[0] == "historical" && f.Length == 21)
					Historical(writer, f[1], Symbol(f[11], f[3], f[10]), DateTime.ParseExact(f[16], "yyyyMMdd HH:mm:ss", Inv),
						TimeSpan.FromSeconds(long.Parse(f[17], Inv)), f[18] == "OneDay", "");
				// IBApi: id, 11 contract fields, end, duration ("N S|D|W|M|Y"), bar size, what to show, rth, date format, keep up.
				else if (f[0] == "historical")
				{
					DateTime end = DateTime.ParseExact(f[13], "yyyyMMdd HH:mm:ss", Inv);
					Historical(writer, f[1], Symbol(f[12], f[3], f[11]), end, end - Start(end, f[14]), f[15] == "1 day", f[13]);
				}
			}
		}

		private static void ContractDetails(StreamWriter writer, string id, int conId)
		{
			string[] c = File.ReadAllLines(Path.Combine(BarStore.Folder, "Contracts.csv")).Skip(1).Select(l => l.Split(','))
				.FirstOrDefault(l => l.Length > 5 && l[1] == conId.ToString(Inv));
			if (c == null)
				writer.WriteLine(string.Join("|", "error", id, 200, "No security definition found for contract id " + conId));
			else
				writer.WriteLine(string.Join("|", "contract", id, c[1], c[0], c[2], "", 0, "", "", c[3], c[4], c[5], c[0]));
		}

		/// <summary>The first of local symbol, symbol and currency, and symbol that the store holds.</summary>
		private static string Symbol(string localSymbol, string symbol, string currency)
			=> new[] { localSymbol, symbol + currency, symbol }.FirstOrDefault(s => !string.IsNullOrEmpty(s) && BarStore.Bars(s) != null);

		private static DateTime Start(DateTime end, string duration)
		{
			string[] d = duration.Split(' ');
			int n = int.Parse(d[0], Inv);
			switch (d[1])
			{
				case "S": return end.AddSeconds(-n);
				case "D": return end.AddDays(-n);
				case "W": return end.AddDays(-7 * n);
				case "M": return end.AddMonths(-n);
				default: return end.AddYears(-n);
			}
		}

		/// <summary>Writes the daily bars from end less duration to end, then the end line: "end|id" or, with a start
		/// text, "end|id|start|end".</summary>
		private static void Historical(StreamWriter writer, string id, string symbol, DateTime end, TimeSpan duration, bool daily, string endText)
		{
			if (symbol == null)
			{
				writer.WriteLine(string.Join("|", "error", id, 200, "No security definition found for the request"));
				return;
			}
			if (!daily)
			{
				writer.WriteLine(string.Join("|", "error", id, 162, "Historical data service: only daily bars"));
				return;
			}
			DateTime start = end - duration;
			foreach (DailyBar b in BarStore.Bars(symbol, start, end))
				writer.WriteLine(string.Join("|", "bar", id, b.Date.ToString("yyyyMMdd", Inv), BarStore.Number(b.Open), BarStore.Number(b.High),
					BarStore.Number(b.Low), BarStore.Number(b.Close), BarStore.Number(b.Volume)));
			writer.WriteLine(endText.Length == 0 ? "end|" + id : string.Join("|", "end", id, start.ToString("yyyyMMdd HH:mm:ss", Inv), endText));
		}
	}
}
