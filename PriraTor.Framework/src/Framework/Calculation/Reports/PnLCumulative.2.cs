/*
 * Builds dated profit series for cumulative profit-and-loss reports from positions. GetProfits
 * takes FIFO profit entries from each position's snapshot. GetProfitsList turns them into sorted
 * dated values: entry or exit date, gross or net of commission, and optionally in pips. The public
 * methods run that inside a database calculation scope. They then bucket the values by day or
 * number them in sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

namespace PriraTor.Framework.Calculation.Reports
{
	public class PnLCumulative : IPnLCumulative
	{
		private IAccountDatabaseService _accountDatabaseService;
		private IPriceHistoryWorkingContext _priceHistoryWorkingContext;
		private IPositionSnapshotService _positionSnapshotService;
		private readonly IDatabaseCalculationService _databaseCalculationService;
		/// <summary>
		/// Loads every account once into a dictionary keyed by ID. Each position is then resolved
		/// to its account without a query per position.
		/// </summary>
		private List<Tuple<PositionExt, ProfitInfo[]>> GetProfits(IEnumerable<PositionExt> positions, AccountExt virtualAccount)
		{
			List <Tuple<PositionExt, ProfitInfo[]>> list = new List<Tuple<PositionExt, ProfitInfo[]>>();
			AccountExt[] all = this._accountDatabaseService.GetAll();
			Dictionary<long, AccountExt> dictionary = all.ToDictionary((AccountExt e) => e.ID);
			foreach (PositionExt current in positions)
			{
				List<ProfitInfo> list2 = new List<ProfitInfo>();
				// Each position is snapshotted at one moment: its EndDate when closed, otherwise
				// the current time.
				DateTime[] array = new DateTime[1];
				if (current.IsClosed)
				{
					array[0] = current.EndDate.Value;
				}
				else
				{
					array[0] = DateTime.Now;
				}
				IQuantityModifier quantityModifier;
				// With a virtual account, the quantity modifier is looked up per open trade;
				// without one, QuantityModifier.One is used.
				if (virtualAccount != null)
				{
					quantityModifier = this._accountDatabaseService.GetQuantityModifier(virtualAccount.ID, current.OpenTradeID);
				}
				else
				{
					quantityModifier = PriraTor.Database.Extensibility.Model.QuantityModifier.One;
				}
				// The dictionary indexer throws KeyNotFoundException if a position's AccountID is
				// not among the loaded accounts.
				PositionSnapshot[] snapshots = this._positionSnapshotService.GetSnapshots(dictionary[current.AccountID], current, array, true, quantityModifier, null);
				PositionSnapshot[] array2 = snapshots;
                foreach (var positionSnapshot in array2)
                {
                    list2.AddRange(positionSnapshot.FifoProfitInfoList);
                }
                list.Add(new Tuple<PositionExt, ProfitInfo[]>(current, list2.ToArray()));
			}
			return list;
		}
		public List<DateAndValue> CreateDailySeries(IEnumerable<PositionExt> positions, IEnumerable<CashTransactionExt> cashTransactions, bool useOpenDate, bool useNetPnL, bool inPips, bool addDividendsAndInterest, AccountExt virtualAccount, bool intraday)
		{
            List<DateAndValue> result;
			// The calculation scope is disposed when the using block ends, after the series is
			// fully built.
			using (this._databaseCalculationService.StartCalculation())
			{
				List<DateAndValue> profitsList = this.GetProfitsList(positions, useOpenDate, useNetPnL, inPips, virtualAccount);
				if (addDividendsAndInterest)
				{
					// Every cash transaction except deposits and withdrawals is added, so
					// dividends and interest count as profit. The list is re-sorted because these
					// values are appended after the already sorted profits.
					profitsList.AddRange(from e in cashTransactions
					where e.Type != CashTransactionType.Withdrawal && e.Type != CashTransactionType.Deposit
					select new DateAndValue(e.Date, e.Value));
					profitsList.Sort();
				}
				if (intraday)
				{
					result = profitsList;
				}
				else
				{
					// Sums values per calendar day, ignoring the time part; for example, entries
					// of 10 and -3 on the same day become one entry of 7.
					List<DateAndValue> list = Enumerable.ToList<DateAndValue>(from grouping in profitsList.GroupBy(delegate(DateAndValue e)
					{
						DateTime result2 = e.Date.Date;
						return result2;
					})
					select new DateAndValue(grouping.Key, Enumerable.Sum<DateAndValue>(grouping, delegate(DateAndValue e)
					{
						decimal result2 = e.Value;
						return result2;
					})));
					// Weekend days are moved onto weekdays: Saturday goes back to Friday, Sunday
					// forward to Monday. The date is read again after the Saturday step, so a
					// moved entry is not checked as Sunday.
					foreach (DateAndValue current in list)
					{
						DateTime date = current.Date;
						if (date.DayOfWeek == DayOfWeek.Saturday)
						{
							DateAndValue saturdayValue = current;
							date = current.Date;
							saturdayValue.Date = date.AddDays(-1.0);
						}
						date = current.Date;
						if (date.DayOfWeek == DayOfWeek.Sunday)
						{
							DateAndValue sundayValue = current;
							date = current.Date;
							sundayValue.Date = date.AddDays(1.0);
						}
					}
					result = list;
				}
			}
			return result;
		}
		/// <summary>
		/// Numbers each profit entry, not each position, from 1 in date order. Each value is that
		/// entry's own profit, not a running total.
		/// </summary>
		public List<PnLCumulative.ArgumentAndValue> CreateTradeNumberSeries(IEnumerable<PositionExt> positions, bool useOpenDate, bool useNetPnL, bool inPips, AccountExt virtualAccount)
		{
            List<ArgumentAndValue> result;
            using (this._databaseCalculationService.StartCalculation())
			{
				List<ArgumentAndValue> list = new List<ArgumentAndValue>();
				List<DateAndValue> profitsList = this.GetProfitsList(positions, useOpenDate, useNetPnL, inPips, virtualAccount);
				int num = 0;
				foreach (DateAndValue current in profitsList)
				{
					num++;
					list.Add(new ArgumentAndValue
					{
						Argument = num.ToString(),
						Value = current.Value
					});
				}
				result = list;
			}
			return result;
		}
		/// <summary>
		/// The four branches differ only in date and amount. The date is EntryDate when useOpenDate
		/// is set, otherwise ExitDate. The amount is ProfitInBase, plus CommissionInBase when net,
		/// divided by the instrument divisor when inPips. For example, profit 50 and commission -2
		/// give 48 as net.
		/// </summary>
		private List<DateAndValue> GetProfitsList(IEnumerable<PositionExt> positions, bool useOpenDate, bool useNetPnL, bool inPips, AccountExt virtualAccount)
		{
			List<DateAndValue> list = new List<DateAndValue>();
			List<Tuple<PositionExt, ProfitInfo[]>> profits = this.GetProfits(positions, virtualAccount);
			if (useOpenDate)
			{
				if (useNetPnL)
				{
					list.AddRange(profits.SelectMany((Tuple<PositionExt, ProfitInfo[]> e) => e.Item2, (Tuple<PositionExt, ProfitInfo[]> e, ProfitInfo e2) => new DateAndValue(e2.EntryDate, (e2.ProfitInBase + e2.CommissionInBase) / (inPips ? PositionExt.GetDivisor(e.Item1.Instrument, e2.Shares) : decimal.One))));
				}
				else
				{
					list.AddRange(profits.SelectMany((Tuple<PositionExt, ProfitInfo[]> e) => e.Item2, (Tuple<PositionExt, ProfitInfo[]> e, ProfitInfo e2) => new DateAndValue(e2.EntryDate, e2.ProfitInBase / (inPips ? PositionExt.GetDivisor(e.Item1.Instrument, e2.Shares) : decimal.One))));
				}
			}
			else if (useNetPnL)
			{
				list.AddRange(profits.SelectMany((Tuple<PositionExt, ProfitInfo[]> e) => e.Item2, (Tuple<PositionExt, ProfitInfo[]> e, ProfitInfo e2) => new DateAndValue(e2.ExitDate, (e2.ProfitInBase + e2.CommissionInBase) / (inPips ? PositionExt.GetDivisor(e.Item1.Instrument, e2.Shares) : decimal.One))));
			}
			else
			{
				list.AddRange(profits.SelectMany((Tuple<PositionExt, ProfitInfo[]> e) => e.Item2, (Tuple<PositionExt, ProfitInfo[]> e, ProfitInfo e2) => new DateAndValue(e2.ExitDate, e2.ProfitInBase / (inPips ? PositionExt.GetDivisor(e.Item1.Instrument, e2.Shares) : decimal.One))));
			}
			// Each position with a non-zero OffsetInBase adds one extra net entry. It is dated
			// like the snapshot, at close or now, and is not converted to pips.
			if (useNetPnL)
			{
				foreach (PositionExt current in positions)
				{
					if (current.OffsetInBase != 0m)
					{
						DateTime date = current.IsClosed ? current.EndDate.Value : DateTime.Now;
						list.Add(new DateAndValue(date, current.OffsetInBase));
					}
				}
			}
			// Sorting orders the entries using DateAndValue's own comparison.
			list.Sort();
			return list;
		}
		public PnLCumulative(IAccountDatabaseService accountDatabaseService, IPriceHistoryWorkingContext priceHistoryWorkingContext, IPositionSnapshotService positionSnapshotService, IDatabaseCalculationService databaseCalculationService)
		{
			this._accountDatabaseService = accountDatabaseService;
			this._priceHistoryWorkingContext = priceHistoryWorkingContext;
			this._positionSnapshotService = positionSnapshotService;
			this._databaseCalculationService = databaseCalculationService;
		}
		/// <summary>
		/// Pairs a text label with a value; CreateTradeNumberSeries fills the label with the
		/// trade's sequence number.
		/// </summary>
		public class ArgumentAndValue
		{
			private string _argument;
			private decimal _value;
			public string Argument
			{
				get
				{
					return this._argument;
				}
				set
				{
					this._argument = value;
				}
			}
			public decimal Value
			{
				get
				{
					return this._value;
				}
				set
				{
					this._value = value;
				}
			}
		}
	}
}
