// Stands in for the OANDA REST servers (api-fxpractice / api-fxtrade), as Oanda's two clients call them: the v1 API
// (accounts, instruments, all transactions as a zip behind a Location header, transactions from an id, one
// transaction, positions, midpoint candles) and the v20 API (accounts, account summary, instruments, transaction pages
// and id ranges, transactions since an id, one transaction, open positions, candles). Accounts are the ledger's
// "oanda" (v1, numeric ids) and "oanda20" (v20) accounts; each trade becomes an order and its fill, closing the oldest
// open trades first; deposits and withdrawals become TRANSFER_FUNDS, interest DAILY_INTEREST / DAILY_FINANCING; daily
// candles come from the ledger's prices. A request without a bearer token is refused with 401.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace WebServices.Brokers
{
	public class Oanda : IStandIn
	{
		public IEnumerable<string> Hosts => new[] { "api-fxpractice.oanda.com", "api-fxtrade.oanda.com" };

		public Response Answer(Request request)
		{
			string[] p = request.Path.Trim('/').Split('/');
			var ledger = Ledger.Load();
			if (p.Length == 4 && p[0] == "v1" && p[3] == "alltransactions.zip")
				return Zip(ledger, p[2]);
			// The token's value is never used after this check, so any bearer token reaches every
			// account in the ledger. OANDA refuses a token that does not grant access to the
			// account.
			if (Replies.Bearer(request) == null)
				return p[0] == "v1" ? Replies.Json(new { code = 4, message = "The access token provided does not allow this request to be made" }, 401)
					: Replies.Json(new { errorMessage = "Insufficient authorization to perform request." }, 401);
			var response = p[0] == "v1" ? V1(request, p, ledger) : V20(request, p, ledger);
			if (response == null)
				return Replies.Json(new { errorMessage = "Invalid value specified for 'accountID'" }, 404);
			return response;
		}

		private static string Dec(decimal value) => Ledger.Text(value);
		private static string Utc(DateTime time) => time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff'000Z'");

		/// <summary>An amount in the trade's currency in the account's currency: as is, or divided by the price when the account currency is the pair's first.</summary>
		private static decimal Home(decimal amount, LedgerTrade trade, LedgerAccount account)
			=> trade.Instrument.Currency == account.Currency || !trade.Symbol.StartsWith(account.Currency + "_") ? amount : Math.Round(amount / trade.Price, 4);

		private static IEnumerable<LedgerPrice> Daily(Ledger ledger, Request request, string symbol, string granularity)
			=> granularity != "D" ? Enumerable.Empty<LedgerPrice>()
				: ledger.PricesOf(symbol, Replies.Time(request.Query.TryGetValue("start", out string s) ? s : null, DateTime.MinValue).Date, Replies.Time(request.Query.TryGetValue("end", out string e) ? e : null, DateTime.MaxValue));

		// ---- v1 ----

		private Response V1(Request request, string[] p, Ledger ledger)
		{
			if (p.Length == 2 && p[1] == "candles")
			{
				string symbol = request.Query["instrument"], granularity = request.Query.TryGetValue("granularity", out string g) ? g : "S5";
				return Replies.Json(new { instrument = symbol, granularity, candles = Daily(ledger, request, symbol, granularity).Select(c => new { time = Utc(c.Date), openMid = c.Open, highMid = c.High, lowMid = c.Low, closeMid = c.Close, volume = (int)c.Volume, complete = true }) });
			}
			if (p.Length == 2 && p[1] == "accounts")
				return Replies.Json(new { accounts = ledger.AccountsOf("oanda").Select(a => new { accountId = long.Parse(a.Id), accountName = a.Name, accountCurrency = a.Currency, marginRate = 0.05m }) });
			var account = p.Length > 2 ? ledger.Account("oanda", p[2]) : ledger.Account("oanda", request.Query.TryGetValue("accountId", out string id) ? id : "");
			if (account == null)
				return null;
			if (p[1] == "instruments")
				return Replies.Json(new { instruments = ledger.Instruments.Where(i => i.Type == "CASH").Select(i => new { instrument = i.Symbol, displayName = i.Description, pip = "0.0001", maxTradeUnits = 10000000 }) });
			var all = V1Transactions(ledger, account);
			if (p.Length == 4 && p[3] == "alltransactions")
				return new Response { Status = 202, Headers = { ["Location"] = $"https://{request.Host}/v1/accounts/{account.Id}/alltransactions.zip" } };
			if (p.Length == 4 && p[3] == "transactions")
			{
				long min = request.Query.TryGetValue("minId", out string m) ? long.Parse(m) : 0;
				// Every transaction from minId onwards comes back in one answer, newest first. Any
				// count parameter is ignored, whereas OANDA's v1 API limits the answer by a count
				// parameter.
				return Replies.Json(new { transactions = all.Where(t => (long)t["id"] >= min).Reverse() });
			}
			if (p.Length == 5 && p[3] == "transactions")
			{
				var one = all.FirstOrDefault(t => t["id"].ToString() == p[4]);
				return one == null ? Replies.Json(new { code = 5, message = "Transaction not found" }, 404) : Replies.Json(one);
			}
			if (p.Length == 4 && p[3] == "positions")
				return Replies.Json(new { positions = ledger.OpenLots(account.Id, DateTime.Now).GroupBy(l => l.Open.Symbol).Select(g => new { instrument = g.Key,
					units = (long)Math.Abs(g.Sum(l => l.Quantity)), side = g.Sum(l => l.Quantity) > 0 ? "buy" : "sell", avgPrice = Math.Round(g.Sum(l => l.Quantity * l.Open.Price) / g.Sum(l => l.Quantity), 5) }) });
			return null;
		}

		private static Response Zip(Ledger ledger, string accountId)
		{
			var account = ledger.Account("oanda", accountId);
			if (account == null)
				return Response.NotFound();
			var zip = new MemoryStream();
			using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			using (var writer = new StreamWriter(archive.CreateEntry(accountId + ".json").Open(), new UTF8Encoding(false)))
				writer.Write(Encoding.UTF8.GetString(Replies.Json(V1Transactions(ledger, account).AsEnumerable().Reverse()).Body));
			return new Response { ContentType = "application/zip", Body = zip.ToArray() };
		}

		/// <summary>The account's v1 transactions, oldest first: an opening trade is a MARKET_ORDER_CREATE, each trade it closes a TRADE_CLOSE.</summary>
		private static List<Dictionary<string, object>> V1Transactions(Ledger ledger, LedgerAccount account)
		{
			var list = new List<Dictionary<string, object>>();
			var opened = new Dictionary<LedgerTrade, long>();
			var closes = ledger.Closes(account.Id);
			Dictionary<string, object> Add(DateTime time, string type)
			{
				var t = new Dictionary<string, object> { ["id"] = (long)list.Count + 1, ["accountId"] = long.Parse(account.Id), ["time"] = Utc(time), ["type"] = type };
				list.Add(t);
				return t;
			}
			foreach (var e in Events(ledger, account))
			{
				if (e is LedgerCash cash)
				{
					var t = Add(cash.Time, cash.Type == "interest" ? "DAILY_INTEREST" : "TRANSFER_FUNDS");
					if (cash.Type == "interest")
						t["interest"] = cash.Amount;
					else
					{
						t["amount"] = cash.Amount;
						t["reason"] = cash.Description;
					}
					continue;
				}
				var trade = (LedgerTrade)e;
				decimal left = trade.Quantity;
				foreach (var lot in closes.TryGetValue(trade, out var lots) ? lots : new List<Lot>())
				{
					var t = Add(trade.Time, "TRADE_CLOSE");
					Fill(t, trade, lot.Quantity);
					t["pl"] = Home(lot.Profit, trade, account);
					t["tradeId"] = opened[lot.Open];
					left -= lot.Quantity;
				}
				if (left != 0)
				{
					var t = Add(trade.Time, "MARKET_ORDER_CREATE");
					Fill(t, trade, left);
					t["tradeOpened"] = new { id = t["id"], units = (long)Math.Abs(left) };
					opened[trade] = (long)t["id"];
				}
			}
			return list;
		}

		private static void Fill(Dictionary<string, object> t, LedgerTrade trade, decimal units)
		{
			t["instrument"] = trade.Symbol;
			t["units"] = (long)Math.Abs(units);
			t["side"] = units > 0 ? "buy" : "sell";
			t["price"] = trade.Price;
		}

		private static IEnumerable<object> Events(Ledger ledger, LedgerAccount account)
			=> ledger.TradesOf(account.Id, DateTime.MinValue, DateTime.MaxValue).Select(t => new { t.Time, e = (object)t })
				.Concat(ledger.CashOf(account.Id, DateTime.MinValue, DateTime.MaxValue).Select(c => new { c.Time, e = (object)c }))
				.OrderBy(x => x.Time).Select(x => x.e);

		// ---- v20 ----

		private Response V20(Request request, string[] p, Ledger ledger)
		{
			if (p.Length == 4 && p[1] == "instruments" && p[3] == "candles")
			{
				string granularity = request.Query.TryGetValue("granularity", out string g) ? g : "S5";
				return Replies.Json(new { instrument = p[2], granularity, candles = Daily(ledger, request, p[2], granularity).Select(c => new { complete = true, volume = (int)c.Volume, time = Utc(c.Date),
					mid = new { o = Dec(c.Open), h = Dec(c.High), l = Dec(c.Low), c = Dec(c.Close) } }) });
			}
			if (p.Length == 2 && p[1] == "accounts")
				return Replies.Json(new { accounts = ledger.AccountsOf("oanda20").Select(a => new { id = a.Id, tags = new string[0] }) });
			var account = p.Length > 2 && p[1] == "accounts" ? ledger.Account("oanda20", p[2]) : null;
			if (account == null)
				return null;
			var all = V20Transactions(ledger, account);
			string last = all.Count.ToString();
			if (p.Length == 3)
			{
				decimal balance = ledger.CashOf(account.Id, DateTime.MinValue, DateTime.MaxValue).Sum(c => c.Amount) + ledger.Closes(account.Id).Sum(c => c.Value.Sum(l => Home(l.Profit, c.Key, account)));
				return Replies.Json(new { account = new { id = account.Id, alias = account.Name, currency = account.Currency, balance = Dec(balance), lastTransactionID = last, openTradeCount = ledger.OpenLots(account.Id, DateTime.Now).Count }, lastTransactionID = last });
			}
			if (p[3] == "instruments")
				return Replies.Json(new { instruments = ledger.Instruments.Where(i => i.Type == "CASH").Select(i => new { name = i.Symbol, type = "CURRENCY", displayName = i.Description, pipLocation = -4, displayPrecision = 5 }), lastTransactionID = last });
			if (p[3] == "openPositions")
				return Replies.Json(new { positions = ledger.OpenLots(account.Id, DateTime.Now).GroupBy(l => l.Open.Symbol).Select(g => new { instrument = g.Key,
					@long = Side(g.Where(l => l.Quantity > 0), all), @short = Side(g.Where(l => l.Quantity < 0), all) }), lastTransactionID = last });
			if (p.Length == 4 && p[3] == "transactions")
			{
				DateTime from = Replies.Time(request.Query.TryGetValue("from", out string f) ? f : null, DateTime.MinValue), to = Replies.Time(request.Query.TryGetValue("to", out string t) ? t : null, DateTime.MaxValue);
				// The page size is used as given, with no upper bound, whereas OANDA's v20 API
				// refuses a pageSize above 1000.
				int size = request.Query.TryGetValue("pageSize", out string s) ? int.Parse(s) : 100;
				var ids = all.Where(x => x.Time >= from && x.Time <= to).Select(x => int.Parse((string)x.Values["id"])).ToList();
				var pages = ids.Select((id, i) => new { id, page = i / size }).GroupBy(x => x.page)
					.Select(x => $"https://{request.Host}/v3/accounts/{account.Id}/transactions/idrange?from={x.First().id}&to={x.Last().id}");
				return Replies.Json(new { from = f, to = t, pageSize = size, count = ids.Count, pages, lastTransactionID = last });
			}
			if (p.Length == 5 && p[4] == "idrange")
			{
				int from = int.Parse(request.Query["from"]), to = int.Parse(request.Query["to"]);
				return Replies.Json(new { transactions = all.Skip(from - 1).Take(to - from + 1).Select(x => x.Values), lastTransactionID = last });
			}
			if (p.Length == 5 && p[4] == "sinceid")
				return Replies.Json(new { transactions = all.Skip(int.Parse(request.Query["id"])).Select(x => x.Values), lastTransactionID = last });
			if (p.Length == 5 && int.TryParse(p[4], out int one) && one >= 1 && one <= all.Count)
				return Replies.Json(new { transaction = all[one - 1].Values, lastTransactionID = last });
			return null;
		}

		private static object Side(IEnumerable<Lot> lots, List<V20Transaction> all)
			=> new { units = Dec(lots.Sum(l => l.Quantity)), averagePrice = lots.Any() ? Dec(Math.Round(lots.Sum(l => l.Quantity * l.Open.Price) / lots.Sum(l => l.Quantity), 5)) : null,
				tradeIDs = lots.Select(l => all.First(x => x.Opens == l.Open).Values["id"]).ToList() };

		private class V20Transaction { public DateTime Time; public LedgerTrade Opens; public Dictionary<string, object> Values; }

		/// <summary>The account's v20 transactions, oldest first: each trade a MARKET_ORDER and its ORDER_FILL, which closes the oldest open trades and opens one with what is left.</summary>
		private static List<V20Transaction> V20Transactions(Ledger ledger, LedgerAccount account)
		{
			var list = new List<V20Transaction>();
			var opened = new Dictionary<LedgerTrade, string>();
			var closes = ledger.Closes(account.Id);
			Dictionary<string, object> Add(DateTime time, string type, LedgerTrade opens = null)
			{
				var t = new Dictionary<string, object> { ["id"] = (list.Count + 1).ToString(), ["accountID"] = account.Id, ["time"] = Utc(time), ["type"] = type };
				list.Add(new V20Transaction { Time = time, Opens = opens, Values = t });
				return t;
			}
			foreach (var e in Events(ledger, account))
			{
				if (e is LedgerCash cash)
				{
					if (cash.Type != "interest")
					{
						var t = Add(cash.Time, "TRANSFER_FUNDS");
						t["amount"] = Dec(cash.Amount);
						t["reason"] = cash.Description;
						continue;
					}
					var lot = ledger.OpenLots(account.Id, cash.Time).FirstOrDefault(l => cash.Symbol == "" || l.Open.Symbol == cash.Symbol);
					var f = Add(cash.Time, "DAILY_FINANCING");
					f["financing"] = Dec(cash.Amount);
					f["positionFinancings"] = lot == null ? new object[0] : new object[] { new { instrument = lot.Open.Symbol, financing = Dec(cash.Amount),
						openTradeFinancings = new[] { new { tradeID = opened[lot.Open], financing = Dec(cash.Amount) } } } };
					continue;
				}
				var trade = (LedgerTrade)e;
				var order = Add(trade.Time, "MARKET_ORDER");
				order["instrument"] = trade.Symbol;
				order["units"] = Dec(trade.Quantity);
				order["timeInForce"] = "FOK";
				order["reason"] = "CLIENT_ORDER";
				var lots = closes.TryGetValue(trade, out var l2) ? l2 : new List<Lot>();
				decimal left = trade.Quantity - lots.Sum(l => l.Quantity);
				var fill = Add(trade.Time, "ORDER_FILL", left != 0 ? trade : null);
				string factor = Dec(Home(1, trade, account));
				fill["orderID"] = order["id"];
				fill["instrument"] = trade.Symbol;
				fill["units"] = Dec(trade.Quantity);
				fill["price"] = Dec(trade.Price);
				fill["reason"] = "MARKET_ORDER";
				fill["gainQuoteHomeConversionFactor"] = factor;
				fill["lossQuoteHomeConversionFactor"] = factor;
				fill["pl"] = Dec(lots.Sum(l => Home(l.Profit, trade, account)));
				if (lots.Count > 0)
					fill["tradesClosed"] = lots.Select(l => new { tradeID = opened[l.Open], units = Dec(l.Quantity), price = Dec(trade.Price), realizedPL = Dec(Home(l.Profit, trade, account)) }).ToList();
				if (left != 0)
				{
					fill["tradeOpened"] = new { tradeID = fill["id"], units = Dec(left), price = Dec(trade.Price) };
					opened[trade] = (string)fill["id"];
				}
			}
			return list;
		}
	}
}
