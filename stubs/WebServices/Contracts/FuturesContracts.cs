// Stands in for the maker's futures contract service (JSON at http://contracts-service.example/api/FuturesContract/...),
// which the online futures importers of ExcelBasedImporters (AdvantageFutures, ATAS) call: "Contract" {Ticker, BrokerageFirm} with a
// ticker such as ESZ4 or ESZ24 (underlying, month code, year), "ContractWithIntExpDate" {Ticker, Description, Currency,
// Year, Month, BrokerageFirm}. The contracts come from the plugin SDK's FuturesContractsData.csv (linked beside this
// file); the expiry is the SDK's own rule for the contract (FutureContracts.GetExpirationDate). The answer is a
// FuturesContractResponse, or 404 for a contract the table lacks, which the callers read as not found.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using PriraTor.Plugin.Import;

namespace WebServices.Contracts
{
	public class FuturesContracts : IStandIn
	{
		private static readonly Regex _Ticker = new Regex(@"^(?<underlying>.+?)(?<month>[FGHJKMNQUVXZ])(?<year>\d{1,2})$");

		public IEnumerable<string> Hosts => new[] { "contracts-service.example" };

		public Response Answer(Request request)
		{
			var json = new JavaScriptSerializer();
			var body = json.Deserialize<Dictionary<string, object>>(request.Text);
			string ticker = body.TryGetValue("Ticker", out object t) ? t as string ?? "" : "";
			int year = body.TryGetValue("Year", out object y) ? Convert.ToInt32(y) : 0, month = body.TryGetValue("Month", out object m) ? Convert.ToInt32(m) : 0;
			if (request.Path.EndsWith("/Contract", StringComparison.OrdinalIgnoreCase))
			{
				Match match = _Ticker.Match(ticker.Trim().ToUpperInvariant());
				if (!match.Success)
					return Response.NotFound("Not a futures ticker: " + ticker);
				ticker = match.Groups["underlying"].Value;
				month = FutureContracts.GetMonthByCode(match.Groups["month"].Value[0]);
				year = int.Parse(match.Groups["year"].Value);
				// One digit: the year of this decade that ends in it.
				year = year < 10 ? DateTime.Today.Year / 10 * 10 + year : year;
			}
			else if (!request.Path.EndsWith("/ContractWithIntExpDate", StringComparison.OrdinalIgnoreCase))
				return Response.NotFound();
			year = year < 2000 ? year + 2000 : year;
			string description = body.TryGetValue("Description", out object d) ? d as string : null;
			// The SDK's reader closes the stream when it has read the table.
			var contracts = new FutureContracts(File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Contracts", "FuturesContractsData.csv"))).Contracts;
			FutureContracts.Contract contract = contracts.FirstOrDefault(c => c.Ticker == ticker)
				?? contracts.FirstOrDefault(c => description != null && c.Description.Equals(description.Trim(), StringComparison.OrdinalIgnoreCase));
			if (contract == null || month < 1 || month > 12)
				return Response.NotFound("Unknown contract: " + ticker);
			DateTime expiry = FutureContracts.GetExpirationDate(contract.Ticker, month, year, contract.ExpirationMethod);
			return Response.Text(json.Serialize(new Dictionary<string, object>
			{
				{ "Ticker", contract.Ticker }, { "Description", contract.Description }, { "Currency", contract.Currency },
				{ "ExpirationDate", expiry.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) }, { "Exchange", contract.Exchange },
				{ "Multiplier", contract.Multiplier }, { "BondQuote", contract.BondQuote }, { "Guessed", false },
			}), "application/json");
		}
	}
}
