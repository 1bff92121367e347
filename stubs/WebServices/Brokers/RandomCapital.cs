// Stands in for Random Capital's NetBOON server (netboon.randomcapital.hu), as RandomCapital's importer posts to it: cmd=login
// (user name and password: a session, or an error when either is blank), cmd=FORG (the instruments and trades of the
// session's account from fromdate to todate) and cmd=PFOR (its money movements in that range), answered in XML from the
// ledger's "randomcapital" account named by the user name, or its first one.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WebServices.Brokers
{
	public class RandomCapital : IStandIn
	{
		private readonly ConcurrentDictionary<string, string> _Sessions = new ConcurrentDictionary<string, string>();

		public IEnumerable<string> Hosts => new[] { "netboon.randomcapital.hu" };

		public Response Answer(Request request)
		{
			var form = request.Form;
			var ledger = Ledger.Load();
			form.TryGetValue("cmd", out string cmd);
			if (cmd == "login")
			{
				form.TryGetValue("username", out string user);
				form.TryGetValue("passwd", out string password);
				var account = ledger.Account("randomcapital", user) ?? ledger.AccountsOf("randomcapital").FirstOrDefault();
				if (string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(password) || account == null)
					return Error("Hibás felhasználónév vagy jelszó (wrong user name or password)");
				string session = Guid.NewGuid().ToString("N");
				_Sessions[session] = account.Id;
				return Replies.Xml(new XElement("main", new XAttribute("sessionid", session)));
			}
			if (!form.TryGetValue("sessionid", out string id) || !_Sessions.TryGetValue(id, out string accountId))
				return Error("Lejárt munkamenet (session expired)");
			DateTime from = Ledger.Time(form["fromdate"].Insert(6, "-").Insert(4, "-")), to = Ledger.Time(form["todate"].Insert(6, "-").Insert(4, "-")).AddDays(1).AddTicks(-1);
			if (cmd == "PFOR")
				return Replies.Xml(new XElement("main", ledger.CashOf(accountId, from, to).Select(c => new XElement("penzforgelement", new XAttribute("fizdate", c.Time.ToString("yyyyMMdd")),
					new XAttribute("tip", c.Type == "fee" || c.Type == "interest" ? "512" : "1"), new XAttribute("rizsa", c.Description), new XAttribute("ossz", Ledger.Text(c.Amount))))));
			if (cmd != "FORG")
				return Error("Ismeretlen parancs (unknown command)");
			var trades = ledger.TradesOf(accountId, from, to).ToList();
			return Replies.Xml(new XElement("main",
				trades.Select(t => t.Instrument).Distinct().Select(i => new XElement("ep", new XAttribute("raz", i.Id), new XAttribute("rkaz", i.Symbol), new XAttribute("rnev", i.Description),
					new XAttribute("kontrszorzo", Ledger.Text(i.Multiplier)), new XAttribute("categoryaz", i.Type == "FUT" ? "4" : i.Type == "CASH" ? "3" : "1"), new XAttribute("lejarat", "NULL"),
					new XAttribute("zaroar", Ledger.Text(ledger.LastPrice(i.Symbol, to)?.Close ?? 0)))),
				trades.GroupBy(t => t.Instrument).Select(g => new XElement("forgpapir", new XAttribute("raz", g.Key.Id), g.Select(t => new XElement("forgalomelement",
					new XAttribute("raz", g.Key.Id), new XAttribute("ve", t.Quantity < 0 ? "1" : "0"), new XAttribute("jut", Ledger.Text(t.Commission)), new XAttribute("arf", Ledger.Text(t.Price)),
					new XAttribute("db", Ledger.Text(Math.Abs(t.Quantity))), new XAttribute("kotido", t.Time.ToString("yyyyMMddHHmmss")), new XAttribute("mgbsz", t.Id)))))));
		}

		private static Response Error(string description) => Replies.Xml(new XElement("error", new XAttribute("errorDesc", description)));
	}
}
