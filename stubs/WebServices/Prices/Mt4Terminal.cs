// Stands in for the MT4 terminal (with its MtApi expert) that MT4Connector reaches through stubs/MtApi on the
// bridge port 8222, in that stub's line format: one call a line, one answer a line ("!text" for a failure). It answers
// the account, the order pools and the daily bar series that MetaTrader4 asks for: the account and the orders come from the
// ledger Prices/Mt4Ledger.csv (one order a line with its account; no close time = an open order, the rest the history),
// bars from the bar store (BarStore.cs), newest first as a terminal's series are. A symbol the store lacks fails as
// unknown (error 4106).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WebServices
{
	public class Mt4Terminal : ITcpStandIn
	{
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		private const string DateFormat = "yyyy.MM.dd HH:mm:ss";
		private static readonly string[] Types = { "buy", "sell", "buy limit", "sell limit", "buy stop", "sell stop", "balance", "credit" };

		public IEnumerable<int> Ports => new[] { 8222 };

		public void Serve(Stream stream, int port)
		{
			var reader = new StreamReader(stream);
			var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
			int lastError = 0;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string[] f = line.Split('|');
				string answer;
				try
				{
					answer = Answer(f, ref lastError);
				}
				catch (Exception e)
				{
					answer = "!" + e.Message;
				}
				writer.WriteLine(answer);
			}
		}

		private static string Answer(string[] f, ref int lastError)
		{
			List<string[]> ledger = File.ReadAllLines(Path.Combine(BarStore.Folder, "Mt4Ledger.csv")).Skip(1)
				.Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToList();
			// Pool 0 (MODE_TRADES): the open orders; pool 1 (MODE_HISTORY): the closed ones.
			Func<string, List<string[]>> pool = p => ledger.Where(o => (o[8].Length > 0) == (p == "1")).ToList();
			switch (f[0])
			{
				// The account of the orders: every line names it.
				case "AccountNumber": return ledger[0][15];
				case "AccountCurrency": return ledger[0][16];
				case "AccountEquity": return Number(ledger.Sum(o => decimal.Parse(o[10], Inv) + decimal.Parse(o[11], Inv) + decimal.Parse(o[12], Inv)));
				case "OrdersTotal": return pool("0").Count.ToString(Inv);
				case "OrdersHistoryTotal": return pool("1").Count.ToString(Inv);
				case "OrderSelect":
					bool found = int.Parse(f[1], Inv) < pool(f[3]).Count;
					lastError = found ? 0 : 4051;
					return found ? "true" : "false";
				case "GetOrder":
					string[] o = pool(f[3])[int.Parse(f[1], Inv)];
					return string.Join("|", o[0], o[2], Array.IndexOf(Types, o[1]), o[4], o[8].Length > 0 ? o[8] : new DateTime(1970, 1, 1).ToString(DateFormat, Inv),
						o[3], o[5], o[9].Length > 0 ? o[9] : "0", o[6], o[7], o[10], o[11], o[12], o[13], o[14]);
				case "GetLastError": return lastError.ToString(Inv);
				case "ErrorDescription": return int.Parse(f[1], Inv) == 4106 ? "unknown symbol" : int.Parse(f[1], Inv) == 0 ? "no error" : "error " + f[1];
			}
			if (!f[0].StartsWith("i") || !f[0].EndsWith("Array"))
				throw new InvalidOperationException("The terminal stand-in does not answer " + f[0]);
			List<DailyBar> bars = BarStore.Bars(f[1]);
			if (bars == null)
			{
				lastError = 4106;
				throw new InvalidOperationException("Unknown symbol " + f[1]);
			}
			// Only the daily series (PERIOD_D1) is in the store.
			if (f[2] != "1440")
				bars.Clear();
			bars.Reverse();
			Func<DailyBar, string> value;
			switch (f[0])
			{
				case "iTimeArray": value = b => b.Date.ToString(DateFormat, Inv); break;
				case "iOpenArray": value = b => Number(b.Open); break;
				case "iHighArray": value = b => Number(b.High); break;
				case "iLowArray": value = b => Number(b.Low); break;
				case "iCloseArray": value = b => Number(b.Close); break;
				default: value = b => Number(b.Volume); break;
			}
			return string.Join("|", bars.Select(value));
		}

		private static string Number(decimal value) => BarStore.Number(value);
	}
}
