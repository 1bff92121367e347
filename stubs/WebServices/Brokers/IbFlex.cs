// Stands in for the Flex web service of Interactive Brokers (version 3), as the Flex web-service importer of InteractiveBrokers calls
// it: SendRequest?t=<token>&q=<query id>&v=3 answers a reference code and the URL to fetch from; GetStatement?q=<code>
// &t=<token>&v=3 answers the statement of the query's account and period from ledger.csv (flexquery lines): an
// activity statement (AF: account, equity, trades, open positions, cash, daily prices of held positions) or trade
// confirmations (TCF). A blank token or a query the ledger lacks is refused as the service refuses them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WebServices.Brokers
{
	public class IbFlex : IStandIn
	{
		private const string StatementUrl = "https://gdcdyn.interactivebrokers.com/Universal/servlet/FlexStatementService.GetStatement";
		private readonly ConcurrentDictionary<string, string> _QueryOfCode = new ConcurrentDictionary<string, string>();
		private readonly Random _Random = new Random();

		public IEnumerable<string> Hosts => new[] { "www.interactivebrokers.com", "gdcdyn.interactivebrokers.com" };

		public Response Answer(Request request)
		{
			request.Query.TryGetValue("t", out string token);
			request.Query.TryGetValue("q", out string q);
			// Only a blank token is refused here. Any other token reaches every query in the
			// ledger, whereas the Interactive Brokers service refuses a token that is not valid
			// for the query.
			if (string.IsNullOrWhiteSpace(token))
				return Status("Fail", new XElement("ErrorCode", 1015), new XElement("ErrorMessage", "Token is invalid."));
			var ledger = Ledger.Load();
			if (request.Path.EndsWith(".SendRequest"))
			{
				if (!ledger.FlexQueries.Any(f => f.Id == q))
					return Status("Fail", new XElement("ErrorCode", 1014), new XElement("ErrorMessage", "Query is invalid."));
				string code;
				lock (_Random)
					code = _Random.Next(100000000, 999999999).ToString();
				_QueryOfCode[code] = q;
				return Status("Success", new XElement("ReferenceCode", code), new XElement("Url", StatementUrl));
			}
			// The statement is built and returned on the first GetStatement call for a known code.
			// The real service may first answer that the statement is still being generated and
			// must be requested again.
			if (q == null || !_QueryOfCode.TryGetValue(q, out string queryId))
				return Status("Fail", new XElement("ErrorCode", 1018), new XElement("ErrorMessage", "Statement could not be retrieved at this time. Please try again shortly."));
			var query = ledger.FlexQueries.First(f => f.Id == queryId);
			var account = ledger.Account("ib", query.Account);
			DateTime to = DateTime.Today.AddDays(1).AddTicks(-1);
			DateTime from = query.Days > 0 ? DateTime.Today.AddDays(-query.Days)
				: ledger.Trades.Where(t => t.Account == account.Id).Select(t => t.Time).Concat(ledger.Cash.Where(c => c.Account == account.Id).Select(c => c.Time)).DefaultIfEmpty(DateTime.Today).Min().Date;
			var statement = new XElement("FlexStatement", new XAttribute("accountId", account.Id), new XAttribute("fromDate", Day(from)), new XAttribute("toDate", Day(to)),
				new XAttribute("period", query.Days > 0 ? "Last" + query.Days + "CalendarDays" : "CustomDateRange"), new XAttribute("whenGenerated", DateTime.Now.ToString("yyyyMMdd;HHmmss")));
			statement.Add(query.Type == "TCF" ? TradeConfirms(ledger, account, from, to) : Activity(ledger, account, from, to));
			return Replies.Xml(new XElement("FlexQueryResponse", new XAttribute("queryName", "Query " + query.Id), new XAttribute("type", query.Type),
				new XElement("FlexStatements", new XAttribute("count", 1), statement)));
		}

		private static Response Status(string status, params XElement[] content)
			=> Replies.Xml(new XElement("FlexStatementResponse", new XAttribute("timestamp", DateTime.Now.ToString("dd MMMM, yyyy hh:mm tt EST", Ledger.Culture)), new XElement("Status", status), content));

		private static string Day(DateTime date) => date.ToString("yyyyMMdd");

		private static XElement Security(string element, LedgerInstrument instrument, LedgerAccount account, params object[] content)
			=> new XElement(element, new XAttribute("accountId", account.Id), new XAttribute("currency", instrument.Currency), new XAttribute("assetCategory", instrument.Type),
				new XAttribute("symbol", instrument.Symbol), new XAttribute("description", instrument.Description), new XAttribute("conid", instrument.Id),
				new XAttribute("multiplier", Ledger.Text(instrument.Multiplier)), content);

		private static IEnumerable<XElement> TradeConfirms(Ledger ledger, LedgerAccount account, DateTime from, DateTime to)
		{
			yield return new XElement("TradeConfirms", ledger.TradesOf(account.Id, from, to).Select(t => Security("TradeConfirm", t.Instrument, account,
				new XAttribute("exchange", t.Instrument.Exchange), new XAttribute("tradeID", t.Id), new XAttribute("dateTime", t.Time.ToString("yyyyMMdd;HHmmss")),
				new XAttribute("quantity", Ledger.Text(t.Quantity)), new XAttribute("price", Ledger.Text(t.Price)), new XAttribute("commission", Ledger.Text(-t.Commission)),
				new XAttribute("underlyingSymbol", ""), new XAttribute("expiry", ""), new XAttribute("putCall", ""), new XAttribute("strike", ""))));
		}

		private static IEnumerable<XElement> Activity(Ledger ledger, LedgerAccount account, DateTime from, DateTime to)
		{
			var closes = ledger.Closes(account.Id);
			var open = ledger.OpenLots(account.Id, to);
			decimal equity = ledger.CashOf(account.Id, DateTime.MinValue, to).Sum(c => c.Amount)
				- ledger.TradesOf(account.Id, DateTime.MinValue, to).Sum(t => t.Quantity * t.Price * t.Instrument.Multiplier + t.Commission)
				+ open.Sum(l => l.Quantity * Mark(ledger, l.Open, to) * l.Open.Instrument.Multiplier);
			yield return new XElement("AccountInformation", new XAttribute("accountId", account.Id), new XAttribute("name", account.Name), new XAttribute("currency", account.Currency));
			yield return new XElement("EquitySummaryInBase", new XElement("EquitySummaryByReportDateInBase", new XAttribute("accountId", account.Id),
				new XAttribute("reportDate", Day(to)), new XAttribute("total", Ledger.Text(equity))));
			yield return new XElement("Trades", ledger.TradesOf(account.Id, from, to).Select(t => Security("Trade", t.Instrument, account,
				new XAttribute("exchange", t.Instrument.Exchange), new XAttribute("tradeID", t.Id), new XAttribute("tradeDate", Day(t.Time)), new XAttribute("tradeTime", t.Time.ToString("HHmmss")),
				new XAttribute("quantity", Ledger.Text(t.Quantity)), new XAttribute("tradePrice", Ledger.Text(t.Price)), new XAttribute("ibCommission", Ledger.Text(-t.Commission)),
				new XAttribute("ibCommissionCurrency", account.Currency), new XAttribute("notes", ""), new XAttribute("openCloseIndicator", closes.ContainsKey(t) ? "C" : "O"),
				new XAttribute("closePrice", ledger.PricesOf(t.Symbol, t.Time.Date, t.Time.Date).Select(p => Ledger.Text(p.Close)).FirstOrDefault() ?? ""),
				new XAttribute("levelOfDetail", "EXECUTION"), new XAttribute("transactionType", "ExchTrade"))));
			yield return new XElement("OpenPositions", open.GroupBy(l => l.Open.Symbol).Select(g => Security("OpenPosition", g.First().Open.Instrument, account,
				new XAttribute("reportDate", Day(to)), new XAttribute("position", Ledger.Text(g.Sum(l => l.Quantity))),
				new XAttribute("openPrice", Ledger.Text(Math.Round(g.Sum(l => l.Quantity * l.Open.Price) / g.Sum(l => l.Quantity), 6))),
				new XAttribute("markPrice", Ledger.Text(Mark(ledger, g.First().Open, to))), new XAttribute("levelOfDetail", "SUMMARY"))));
			yield return new XElement("CashTransactions", ledger.CashOf(account.Id, from, to).Select(c => new XElement("CashTransaction", new XAttribute("accountId", account.Id),
				new XAttribute("currency", account.Currency), new XAttribute("symbol", c.Symbol), new XAttribute("dateTime", Day(c.Time)), new XAttribute("reportDate", Day(c.Time)),
				new XAttribute("amount", Ledger.Text(c.Amount)), new XAttribute("type", CashType(c)), new XAttribute("description", c.Description), new XAttribute("tradeID", ""))));
			// The close of each day with a price, for each instrument held at that day's end.
			yield return new XElement("PriorPeriodPositions", ledger.Prices.Where(p => p.Date >= from.Date && p.Date <= to)
				.Where(p => ledger.OpenLots(account.Id, p.Date.AddDays(1).AddTicks(-1)).Any(l => l.Open.Symbol == p.Symbol))
				.Select(p => Security("PriorPeriodPosition", ledger.Instrument(p.Symbol), account, new XAttribute("date", Day(p.Date)), new XAttribute("price", Ledger.Text(p.Close)))));
		}

		private static decimal Mark(Ledger ledger, LedgerTrade open, DateTime at) => ledger.LastPrice(open.Symbol, at)?.Close ?? open.Price;

		private static string CashType(LedgerCash cash)
		{
			switch (cash.Type)
			{
				case "dividend": return "Dividends";
				case "interest": return cash.Amount < 0 ? "Broker Interest Paid" : "Broker Interest Received";
				case "tax": return "Withholding Tax";
				case "fee": return "Other Fees";
				default: return "Deposits/Withdrawals";
			}
		}
	}
}
