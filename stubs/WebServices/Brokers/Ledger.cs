// Part of the broker stand-ins (IbFlex.cs, Oanda.cs, Questrade.cs, RandomCapital.cs, Fxcm.cs): reads ledger.csv, the accounts,
// instruments, trades, cash movements, daily prices and Flex queries they answer from, and works out what the five
// share: an account's trades and cash in a date range, the lots each trade opens or closes (first in, first out) and
// the positions still open. The file is read again on every request, so an edit counts at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WebServices.Brokers
{
	public class LedgerAccount { public string Broker, Id, Name, Currency, User, Password; }
	public class LedgerInstrument { public string Symbol, Description, Type, Currency, Exchange; public decimal Multiplier; public int Id; }
	public class LedgerTrade { public string Account, Id, Symbol; public DateTime Time; public decimal Quantity, Price, Commission; public LedgerInstrument Instrument; }
	public class LedgerCash { public string Account, Type, Description, Symbol; public DateTime Time; public decimal Amount; }
	public class LedgerPrice { public string Symbol; public DateTime Date; public decimal Open, High, Low, Close, Volume; }
	public class FlexQuery { public string Id, Account, Type; public int Days; }

	/// <summary>What part of an opening trade a later trade closes, and the profit in the trade's currency.</summary>
	public class Lot { public LedgerTrade Open; public decimal Quantity, Profit; }

	public class Ledger
	{
		public static readonly CultureInfo Culture = CultureInfo.InvariantCulture;
		public readonly List<LedgerAccount> Accounts = new List<LedgerAccount>();
		public readonly List<LedgerInstrument> Instruments = new List<LedgerInstrument>();
		public readonly List<LedgerTrade> Trades = new List<LedgerTrade>();
		public readonly List<LedgerCash> Cash = new List<LedgerCash>();
		public readonly List<LedgerPrice> Prices = new List<LedgerPrice>();
		public readonly List<FlexQuery> FlexQueries = new List<FlexQuery>();

		public static Ledger Load()
		{
			var ledger = new Ledger();
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Brokers", "ledger.csv");
			foreach (string line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
			{
				string[] f = line.Split(',').Select(s => s.Trim()).ToArray();
				switch (f[0])
				{
					case "account": ledger.Accounts.Add(new LedgerAccount { Broker = f[1], Id = f[2], Name = f[3], Currency = f[4], User = f.Length > 5 ? f[5] : null, Password = f.Length > 6 ? f[6] : null }); break;
					case "instrument": ledger.Instruments.Add(new LedgerInstrument { Symbol = f[1], Description = f[2], Type = f[3], Currency = f[4], Exchange = f[5], Multiplier = Number(f[6]), Id = 1000 + ledger.Instruments.Count }); break;
					case "trade": ledger.Trades.Add(new LedgerTrade { Account = f[1], Id = f[2], Time = Time(f[3]), Symbol = f[4], Quantity = Number(f[5]), Price = Number(f[6]), Commission = Number(f[7]) }); break;
					case "cash": ledger.Cash.Add(new LedgerCash { Account = f[1], Time = Time(f[2]), Type = f[3], Amount = Number(f[4]), Description = f[5], Symbol = f.Length > 6 ? f[6] : "" }); break;
					case "price": ledger.Prices.Add(new LedgerPrice { Symbol = f[1], Date = Time(f[2]), Open = Number(f[3]), High = Number(f[4]), Low = Number(f[5]), Close = Number(f[6]), Volume = Number(f[7]) }); break;
					case "flexquery": ledger.FlexQueries.Add(new FlexQuery { Id = f[1], Account = f[2], Type = f[3], Days = int.Parse(f[4]) }); break;
				}
			}
			foreach (var trade in ledger.Trades)
				trade.Instrument = ledger.Instrument(trade.Symbol);
			ledger.Trades.Sort((a, b) => a.Time.CompareTo(b.Time));
			ledger.Cash.Sort((a, b) => a.Time.CompareTo(b.Time));
			ledger.Prices.Sort((a, b) => a.Date.CompareTo(b.Date));
			return ledger;
		}

		public static decimal Number(string text) => text.Length == 0 ? 0 : decimal.Parse(text, NumberStyles.Float, Culture);
		public static DateTime Time(string text) => DateTime.ParseExact(text, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" }, Culture, DateTimeStyles.None);
		public static string Text(decimal value) => value.ToString(Culture);

		public LedgerAccount Account(string broker, string id) => Accounts.FirstOrDefault(a => a.Broker == broker && a.Id == id);
		public IEnumerable<LedgerAccount> AccountsOf(string broker) => Accounts.Where(a => a.Broker == broker);
		public LedgerInstrument Instrument(string symbol) => Instruments.FirstOrDefault(i => i.Symbol == symbol)
			?? new LedgerInstrument { Symbol = symbol, Description = symbol, Type = "STK", Currency = "USD", Exchange = "", Multiplier = 1 };

		public IEnumerable<LedgerTrade> TradesOf(string account, DateTime from, DateTime to) => Trades.Where(t => t.Account == account && t.Time >= from && t.Time <= to);
		public IEnumerable<LedgerCash> CashOf(string account, DateTime from, DateTime to) => Cash.Where(c => c.Account == account && c.Time >= from && c.Time <= to);
		public IEnumerable<LedgerPrice> PricesOf(string symbol, DateTime from, DateTime to) => Prices.Where(p => p.Symbol == symbol && p.Date >= from && p.Date <= to);
		public LedgerPrice LastPrice(string symbol, DateTime at) => Prices.LastOrDefault(p => p.Symbol == symbol && p.Date <= at);

		/// <summary>The lots each trade of the account closes, first in first out; a trade not in the result closes nothing.</summary>
		public Dictionary<LedgerTrade, List<Lot>> Closes(string account) => Match(account, DateTime.MaxValue).Item1;

		/// <summary>The parts of opening trades still open at the given time, oldest first.</summary>
		public List<Lot> OpenLots(string account, DateTime at) => Match(account, at).Item2.SelectMany(s => s.Value).ToList();

		private Tuple<Dictionary<LedgerTrade, List<Lot>>, Dictionary<string, List<Lot>>> Match(string account, DateTime at)
		{
			var closes = new Dictionary<LedgerTrade, List<Lot>>();
			var open = new Dictionary<string, List<Lot>>();
			foreach (var trade in TradesOf(account, DateTime.MinValue, at))
			{
				if (!open.TryGetValue(trade.Symbol, out var lots))
					open[trade.Symbol] = lots = new List<Lot>();
				decimal left = trade.Quantity;
				while (left != 0 && lots.Count > 0 && Math.Sign(lots[0].Quantity) != Math.Sign(left))
				{
					decimal part = Math.Sign(left) * Math.Min(Math.Abs(left), Math.Abs(lots[0].Quantity));
					var lot = new Lot { Open = lots[0].Open, Quantity = part, Profit = -part * (trade.Price - lots[0].Open.Price) * trade.Instrument.Multiplier };
					(closes.TryGetValue(trade, out var list) ? list : closes[trade] = new List<Lot>()).Add(lot);
					lots[0].Quantity += part;
					left -= part;
					if (lots[0].Quantity == 0)
						lots.RemoveAt(0);
				}
				if (left != 0)
					lots.Add(new Lot { Open = trade, Quantity = left });
			}
			return Tuple.Create(closes, open);
		}
	}
}
