// Stands in for FXCM's trading servers as ForexConnect reaches them (stubs/ForexConnect, for FXCM's API connector):
// the hosts address (www.fxcorporate.com/Hosts.jsp) names the trading server of a connection, Demo or Real; the server
// logs a user in against the ledger's "fxcm" accounts of that connection (user name and password; a wrong one is
// refused with a message) and answers a session id and the account id, serves an account's report for a range to its
// session as the HTML statement FXCM's FXCMImporter reads (the period, the account, the trades closed in the range, the
// positions open at its end at the ledger's last price, the deposits, withdrawals and adjustments in the range), and
// ends a session at logout. Profits are in the pair's second currency, turned into the account's when it is the first.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WebServices.Brokers
{
	public class Fxcm : IStandIn
	{
		private const string HostsHost = "www.fxcorporate.com";
		private static readonly Dictionary<string, string> Servers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{ { "Demo", "demo.fxcorporate.com" }, { "Real", "real.fxcorporate.com" } };
		private readonly ConcurrentDictionary<string, LedgerAccount> _Sessions = new ConcurrentDictionary<string, LedgerAccount>();

		public IEnumerable<string> Hosts => new[] { HostsHost }.Concat(Servers.Values);

		public Response Answer(Request request)
		{
			if (request.Host.Equals(HostsHost, StringComparison.OrdinalIgnoreCase))
				return request.Query.TryGetValue("connection", out string connection) && Servers.TryGetValue(connection, out string server)
					? Response.Text("https://" + server + "/") : Response.NotFound("Unknown connection");
			string path = request.Path.Trim('/');
			var ledger = Ledger.Load();
			if (path == "login")
			{
				var form = request.Form;
				form.TryGetValue("user", out string user);
				form.TryGetValue("password", out string password);
				string name = Servers.First(s => s.Value.Equals(request.Host, StringComparison.OrdinalIgnoreCase)).Key;
				var account = ledger.AccountsOf("fxcm").FirstOrDefault(a => !string.IsNullOrEmpty(password) && a.Name == name && a.User == user && a.Password == password);
				if (account == null)
					return Response.Text("Wrong user name or password", status: 403);
				string session = Guid.NewGuid().ToString("N");
				_Sessions[session] = account;
				return Response.Text(session + "\n" + account.Id + "\n");
			}
			if (path == "logout")
			{
				_Sessions.TryRemove(request.Form.TryGetValue("session", out string ended) ? ended : "", out _);
				return Response.Text("");
			}
			if (path != "report")
				return Response.NotFound();
			if (!request.Query.TryGetValue("session", out string id) || !_Sessions.TryGetValue(id, out LedgerAccount owner) || request.Query["account"] != owner.Id)
				return Response.Text("No such session or account", status: 403);
			if (request.Query["format"] != "html")
				return Response.NotFound("Only html reports");
			return Response.Text(Statement(ledger, owner, Replies.Time(request.Query["from"], DateTime.MinValue), Replies.Time(request.Query["to"], DateTime.MaxValue)), "text/html");
		}

		private static string Statement(Ledger ledger, LedgerAccount account, DateTime from, DateTime to)
		{
			// A report starts no earlier than the account's first entry.
			var first = ledger.TradesOf(account.Id, DateTime.MinValue, to).Select(t => t.Time).Concat(ledger.CashOf(account.Id, DateTime.MinValue, to).Select(c => c.Time));
			if (first.Any() && first.Min() > from)
				from = first.Min();
			var html = new StringBuilder("<html><body>");
			html.Append("<div>Combined Account Statement</div>");
			html.Append("<div>Statement Period from " + Date(from) + " through " + Date(to) + " User Name: " + account.User + "</div>");
			html.Append("<div>Trade account: " + account.Id + " Base currency: " + account.Currency + "</div>");

			// Each closed trade is two rows: the opening (ticket, symbol, volume, date, sold or bought price) and the closing
			// (date, price, gross P/L, commission, rollover, net P/L).
			html.Append(Table("CLOSED TRADE LIST", "Ticket|Symbol|Volume|Date|Price||P/L|Comm|Rollover|Adj|Condition|P/L", "||||Sold|Bought|Gross|||||Net"));
			foreach (var close in ledger.Closes(account.Id).Where(c => c.Key.Time >= from && c.Key.Time <= to).OrderBy(c => c.Key.Time))
				foreach (var lot in close.Value)
				{
					decimal profit = Profit(lot.Profit, close.Key.Symbol, close.Key.Price, account);
					bool longLot = lot.Quantity < 0;
					html.Append(Row(lot.Open.Id, lot.Open.Symbol, Ledger.Text(Math.Abs(lot.Quantity)), Date(lot.Open.Time), longLot ? "" : Ledger.Text(lot.Open.Price), longLot ? Ledger.Text(lot.Open.Price) : "", "", "", "", "", "", Ledger.Text(profit)));
					html.Append(Row("", "", "", Date(close.Key.Time), longLot ? Ledger.Text(close.Key.Price) : "", longLot ? "" : Ledger.Text(close.Key.Price), Ledger.Text(profit), Ledger.Text(close.Key.Commission), "0", "", "", Ledger.Text(profit)));
				}
			html.Append(Row("Total")).Append("</tbody></table>");

			// Each open position is two rows: the opening, with its floating P/L, and the price at the period's end.
			html.Append(Table("OPEN TRADE LIST", "Ticket|Symbol|Volume|Date|Price||P/L|Comm|Rollover|Adj|P/L", "||||Sold|Bought|Gross||||Net"));
			foreach (var lot in ledger.OpenLots(account.Id, to))
			{
				decimal price = ledger.LastPrice(lot.Open.Symbol, to)?.Close ?? lot.Open.Price;
				decimal profit = Profit((price - lot.Open.Price) * lot.Quantity * lot.Open.Instrument.Multiplier, lot.Open.Symbol, price, account);
				bool longLot = lot.Quantity > 0;
				html.Append(Row(lot.Open.Id, lot.Open.Symbol, Ledger.Text(Math.Abs(lot.Quantity)), Date(lot.Open.Time), longLot ? "" : Ledger.Text(lot.Open.Price), longLot ? Ledger.Text(lot.Open.Price) : "", Ledger.Text(profit), "0", "0", "", Ledger.Text(profit)));
				html.Append(Row("", "", "", Date(to), longLot ? Ledger.Text(price) : "", longLot ? "" : Ledger.Text(price), "", "", "", "", ""));
			}
			html.Append(Row("Total")).Append("</tbody></table>");

			html.Append(Table("ACCOUNT ACTIVITY", "Date|Ticket|Type|||Amount"));
			foreach (var cash in ledger.CashOf(account.Id, from, to))
				html.Append(Row(Date(cash.Time), "", cash.Type == "deposit" ? "Deposit" : cash.Type == "withdrawal" ? "Withdrawal" : "Adjustment", "", "", Ledger.Text(cash.Amount)));
			return html.Append("</tbody></table></body></html>").ToString();
		}

		private static decimal Profit(decimal profit, string symbol, decimal price, LedgerAccount account)
			=> Math.Round(symbol.StartsWith(account.Currency + "/") ? profit / price : profit, 2);

		private static string Date(DateTime time) => time.ToString("MM/dd/yyyy HH:mm", Ledger.Culture);

		/// <summary>A table's start and its header rows (cells separated by '|').</summary>
		private static string Table(params string[] headers) => "<table><tbody>" + string.Concat(headers.Select(h => Row(h.Split('|'))));

		private static string Row(params string[] cells) => "<tr>" + string.Concat(cells.Select(c => "<td>" + c + "</td>")) + "</tr>";
	}
}
