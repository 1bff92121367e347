// Part of the price stand-ins (Stooq, Google prices, the trading workstation, the MT4 terminal): the bar store they all
// answer from. Prices/Bars beside the server holds one CSV of daily bars a symbol, named after the plain symbol
// (AAPL.csv, EURUSD.csv; Date,Open,High,Low,Close,Volume, oldest first): a new file adds a symbol. Bars dated after
// today are not served, as a price server has none yet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WebServices
{
	public class DailyBar
	{
		public DateTime Date;
		public decimal Open, High, Low, Close, Volume;
	}

	public static class BarStore
	{
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		public static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Prices");

		/// <summary>The bars of the symbol up to today, oldest first; null when the store lacks the symbol.</summary>
		public static List<DailyBar> Bars(string symbol)
		{
			string file = Directory.GetFiles(Path.Combine(Folder, "Bars"), "*.csv")
				.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), symbol, StringComparison.OrdinalIgnoreCase));
			if (file == null)
				return null;
			return File.ReadAllLines(file).Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Split(','))
				.Select(f => new DailyBar
				{
					Date = DateTime.ParseExact(f[0], "yyyy-MM-dd", Inv), Open = decimal.Parse(f[1], Inv), High = decimal.Parse(f[2], Inv),
					Low = decimal.Parse(f[3], Inv), Close = decimal.Parse(f[4], Inv), Volume = decimal.Parse(f[5], Inv)
				})
				.Where(b => b.Date <= DateTime.Today).OrderBy(b => b.Date).ToList();
		}

		/// <summary>The bars of the symbol from one day to another (both included); null when the store lacks the symbol.</summary>
		public static List<DailyBar> Bars(string symbol, DateTime from, DateTime to)
			=> Bars(symbol)?.Where(b => b.Date >= from.Date && b.Date <= to.Date).ToList();

		public static string Number(decimal value) => value.ToString(Inv);
	}
}
