// Stands in for Questrade's login servers (login / practicelogin: oauth2/token with a refresh token) and its API server
// (api01.iq.questrade.com: v1 accounts, an account's executions in a time range, symbols by id and by prefix, and
// candles of a symbol in a time range, at most 2000 a reply), as Questrade's REST client calls them. Accounts are the
// ledger's "questrade" accounts; symbol ids are the ledger's instrument ids; daily candles come from its prices. A blank
// refresh token or a request without a bearer token is refused.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebServices.Brokers
{
	public class Questrade : IStandIn
	{
		private const string ApiServer = "api01.iq.questrade.com";

		public IEnumerable<string> Hosts => new[] { "login.questrade.com", "practicelogin.questrade.com", ApiServer };

		public Response Answer(Request request)
		{
			if (request.Host != ApiServer)
			{
				if (request.Path != "/oauth2/token" || !request.Query.TryGetValue("refresh_token", out string refresh) || refresh.Trim().Length == 0)
					return Response.Text("Bad Request", status: 400);
				return Replies.Json(new { access_token = Guid.NewGuid().ToString("N"), token_type = "Bearer", expires_in = 1800, refresh_token = Guid.NewGuid().ToString("N"), api_server = $"https://{ApiServer}/" });
			}
			if (Replies.Bearer(request) == null)
				return Replies.Json(new { code = 1017, message = "Access token is invalid" }, 401);
			string[] p = request.Path.Trim('/').Split('/');
			var ledger = Ledger.Load();
			DateTime from = Replies.Time(request.Query.TryGetValue("startTime", out string s) ? s : null, DateTime.MinValue), to = Replies.Time(request.Query.TryGetValue("endTime", out string e) ? e : null, DateTime.MaxValue);
			if (p.Length == 2 && p[1] == "accounts")
				return Replies.Json(new { accounts = ledger.AccountsOf("questrade").Select((a, i) => new { type = a.Name, number = a.Id, status = "Active", isPrimary = i == 0, isBilling = i == 0, clientAccountType = "Individual" }), userId = 1 });
			if (p.Length == 4 && p[1] == "accounts" && p[3] == "executions" && ledger.Account("questrade", p[2]) != null)
				return Replies.Json(new { executions = ledger.TradesOf(p[2], from, to).Select(t => new { symbol = t.Symbol, symbolId = t.Instrument.Id, quantity = Math.Abs(t.Quantity),
					side = t.Quantity > 0 ? "Buy" : "Sell", price = t.Price, id = long.Parse(t.Id), orderId = long.Parse(t.Id), orderChainId = long.Parse(t.Id), timestamp = Time(t.Time),
					notes = "", venue = t.Instrument.Exchange, totalCost = Math.Abs(t.Quantity * t.Price), orderPlacementCommission = 0, commission = t.Commission, executionFee = 0, secFee = 0, canadianExecutionFee = 0, parentId = 0 }) });
			if (p.Length == 3 && p[1] == "symbols" && p[2] == "search")
			{
				string prefix = request.Query.TryGetValue("prefix", out string x) ? x : "";
				return Replies.Json(new { symbols = ledger.Instruments.Where(i => i.Symbol.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Select(Symbol) });
			}
			if (p.Length == 3 && p[1] == "symbols")
				return Replies.Json(new { symbols = ledger.Instruments.Where(i => i.Id.ToString() == p[2]).Select(Symbol) });
			if (p.Length == 4 && p[1] == "markets" && p[2] == "candles")
			{
				var instrument = ledger.Instruments.FirstOrDefault(i => i.Id.ToString() == p[3]);
				bool daily = request.Query.TryGetValue("interval", out string interval) && interval == "OneDay";
				if (instrument == null)
					return Replies.Json(new { code = 1002, message = "Invalid or malformed argument: symbolId" }, 400);
				return Replies.Json(new { candles = (daily ? ledger.PricesOf(instrument.Symbol, from.Date, to) : Enumerable.Empty<LedgerPrice>()).Take(2000)
					.Select(c => new { start = Time(c.Date), end = Time(c.Date.AddDays(1)), low = c.Low, high = c.High, open = c.Open, close = c.Close, volume = c.Volume }) });
			}
			return Replies.Json(new { code = 1001, message = "Invalid endpoint" }, 404);
		}

		private static string Time(DateTime time) => time.ToString("yyyy-MM-dd'T'HH:mm:ss'.000000-05:00'");

		private static object Symbol(LedgerInstrument i) => new { symbol = i.Symbol, symbolId = i.Id, description = i.Description, securityType = i.Type == "OPT" ? "Option" : "Stock",
			listingExchange = i.Exchange, currency = i.Currency, tradeUnit = i.Multiplier, isTradable = true, isQuotable = true, optionContractDeliverables = new { underlyings = new object[0], cashInLieu = 0 } };
	}
}
