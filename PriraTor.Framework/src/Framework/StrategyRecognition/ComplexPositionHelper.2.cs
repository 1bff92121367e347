using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.StrategyRecognition
{
	/// <summary>
	/// Sums the legs returned by the strategy helper into totals, dates and average prices once, at
	/// construction. Later changes to the legs are not reflected.
	/// </summary>
	public class ComplexPositionHelper
	{
		private IStrategyHelper _strategyHelper;
		/// <summary>
		/// Get strategy helper
		/// </summary>
		public IStrategyHelper StrategyHelper => _strategyHelper;
		void SetStrategyHelper(IStrategyHelper value) => _strategyHelper = value;

		private string _underlyingSymbol;
		/// <summary>
		/// Get underlying symbol
		/// </summary>
		public string UnderlyingSymbol => _underlyingSymbol;
		void SetUnderlyingSymbol(string value) => _underlyingSymbol = value;
		
		private long _accountID;
		/// <summary>
		/// Get owner account id
		/// </summary>
		public long AccountID => _accountID;
		void SetAccountID(long value) => _accountID = value;

		/// <summary>
		/// Determines price to convert values to base currency
		/// </summary>
		public bool Convert { get; set; }

		private decimal _commission;
		/// <summary>
		/// Get whole commission taken from account in original currency.
		/// </summary>
		public decimal Commission => _commission;
		void SetCommission(decimal value) => _commission = value;
		
		
		private decimal _commissionInBase;
		/// <summary>
		/// Get whole commission taken from account recalculated to base currency of portfolio.
		/// </summary>
		public decimal CommissionInBase => _commissionInBase;
		void SetCommissionInBase(decimal value) => _commissionInBase = value;

		private decimal _profit;
		/// <summary>
		/// Get profit from given complex position.
		/// </summary>
		public decimal Profit => _profit;
		void SetProfit(decimal value) => _profit = value;

		private decimal _profitInBase;
		/// <summary>
		/// Get profit from given complex position recalculated to base currency of portfolio.
		/// </summary>
		public decimal ProfitInBase => _profitInBase;
		void SetProfitInBase(decimal value) => _profitInBase = value;

		private DateTime _startDate;
		/// <summary>
		/// Get strategy start date.
		/// <remarks>Start date is the earliest date of opening one of leg contained in
		/// given complex position. Currently this date defines start of complex strategy.</remarks>
		/// </summary>
		public DateTime StartDate => _startDate;
		void SetStartDate(DateTime value) => _startDate = value;

		private DateTime? _endDate;
		/// <summary>
		/// Get strategy close date.
		/// <remarks>Close date is last date of closing one of leg contained in given complex position.
		/// If some leg is still open then null is returned.</remarks>
		/// </summary>
		public DateTime? EndDate => _endDate;
		void SetEndDate(DateTime? value) => _endDate = value;

		private decimal _averageOpenPrice;
		/// <summary>
		/// Get average open price of whole complex position.
		/// </summary>
		public decimal AverageOpenPrice => _averageOpenPrice;
		void SetAverageOpenPrice(decimal value) => _averageOpenPrice = value;

		private decimal? _averageClosePrice;
		/// <summary>
		/// Get average close price of whole complex position.
		/// </summary>
		public decimal? AverageClosePrice => _averageClosePrice;
		void SetAverageClosePrice(decimal? value) => _averageClosePrice = value;

		/// <summary>
		/// Get the ticker of strategy.
		/// </summary>
		public string Ticker => StrategyHelper.CreateTicker(UnderlyingSymbol);

		private List<ComplexPositionHelper> _similarStrategies;

		/// <summary>
		/// Get strategies of same type and same underlying from same account 
		/// that close date is close (in term of MonthsToCloseThreshold property in consistency settings)
		/// to open date of current strategy and close date and ticker of contained instruments
		/// are same.
		/// <remarks>Only for hedges and options spreads.</remarks>
		/// </summary>
		public List<ComplexPositionHelper> SimilarStrategies => _similarStrategies;
		void SetSimilarStrategies(List<ComplexPositionHelper> value) => _similarStrategies = value;

		/// <summary>
		/// Get or set currency in which computation will be done
		/// </summary>
		public string Currency { get; set; }

		/// <summary>
		/// Get or set type of strategy
		/// </summary>
		public StrategyType Type { get; set; }

		/// <summary>
		/// The strategy helper must return at least one position, otherwise First throws. The
		/// currency is taken from the first leg only.
		/// </summary>
		public ComplexPositionHelper(IStrategyHelper strategyHelper, string underlyingSymbol, long accountID)
		{
			SetSimilarStrategies(new List<ComplexPositionHelper>());
			SetStrategyHelper(strategyHelper);
			SetUnderlyingSymbol(underlyingSymbol);
			SetAccountID(accountID);
			Convert = true;
			Currency = strategyHelper.GetPositions().First().Instrument.ISOCurrencySymbol;
			// Runs last, after the strategy helper has been stored, because Compute reads the
			// positions through it.
			Compute();
		}

		private void Compute()
		{
			var ary = StrategyHelper.GetPositions();

			var isClosed = true;

			// Starts at the maximum so that the first leg's start date always replaces it.
			SetStartDate(DateTime.MaxValue);
			// Starts at the minimum so that the first closed leg's end date always replaces it.
			SetEndDate(DateTime.MinValue);

			foreach (var p in ary)
			{
				if (StartDate > p.StartDate)
				{
					SetStartDate(p.StartDate);
				}

				if (p.IsClosed)
				{
					if (EndDate < p.EndDate.Value)
						SetEndDate(p.EndDate.Value);
				}
				else
				{
					isClosed = false;
				}
			}

			SetCommission(ary.Sum(e => e.Commission));
			SetCommissionInBase(ary.Sum(e => e.CommissionInBase));
			SetProfit(ary.Sum(e => e.Profit));
			SetProfitInBase(ary.Sum(e => e.ProfitInBase));

			// If any leg is still open, the end date becomes null even though closed legs may have
			// raised it.
			if (!isClosed)
				SetEndDate(null);

			SetAverageOpenPrice(0);

			// While any leg is open, the average close price keeps its previous value and is not
			// summed.
			if (isClosed)
				SetAverageClosePrice(0);

			// Prices are scaled to the largest multiplier among the legs. For example, 100 shares
			// at 50 with multiplier 1 and 1 contract at 2 with multiplier 100 give max 100, so the
			// open price is 100*50*1/100 + 1*2*100/100 = 52.
			var max = ary.Select(e => e.Instrument.Multiplier).Max();

			foreach (var p in ary)
			{
				// Each leg's contribution is signed by its share count, so legs with opposite
				// signs offset each other.
				SetAverageOpenPrice(AverageOpenPrice + p.Shares * p.AverageOpenPrice * p.Instrument.Multiplier / max);

				if (isClosed)
				{
					SetAverageClosePrice(AverageClosePrice + p.Shares * p.AverageClosePrice * p.Instrument.Multiplier / max);
				}
			}
		}

		public enum StrategyType
		{
			OptionsSpread = 0,
			Hedge = 1,
		}
	}
}
