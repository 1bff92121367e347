/*
 * Accumulates profit and loss for one product across positions. The constructor captures the first
 * position's instrument and share count and adds its result, and later positions come in through
 * AddPL. Each amount goes into a profit or a loss total by its sign, and in pip mode it is first
 * divided by a per-pip factor. GetFuturesTicker reduces a futures contract ticker to its root.
 */
namespace PriraTor.Framework.Calculation.Reports
{
	using System;
	using System.Text.RegularExpressions;
	using PriraTor.Common;
	using PriraTor.Framework.ModelExtension;

	public class PLProduct
	{
		/// <summary>
		/// The lazy capture takes the text before the first month-code letter that is followed by a
		/// digit, so ESZ4 gives ES.
		/// </summary>
		private static Regex futuresCodeRegex = new Regex("(?<ticker>.*?)[F,f,G,g,H,h,J,j,K,k,M,m,N,n,Q,q,U,u,V,v,X,x,Z,z][0-9]");

		/// <summary>
		/// Fallback for tickers such as CL DEC 07: it captures the text before the whitespace, the
		/// three-letter month and the two digits.
		/// </summary>
		private static Regex futuresMonthRegex = new Regex("(?<ticker>.*?)\\s+(JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|OKT|NOV|DEC)\\s\\d{2}");

		private decimal profit;

		private decimal loss;

		private readonly string ticker;

		private readonly string identifier;

		private readonly InstrumentExt instrument;

		private readonly bool useNetPL;

		private readonly bool inPips;

		private readonly decimal shares;

		public PLProduct(string ticker, string identifier, PositionExt pos, bool useNetPL, bool inPips)
		{
			this.useNetPL = useNetPL;
			this.ticker = ticker;
			this.identifier = identifier;
			instrument = pos.Instrument;
			this.inPips = inPips;
			shares = pos.Shares;
			AddPL(pos);
		}

		public string Ticker
		{
			get
			{
				return ticker;
			}
		}

		public decimal PnL
		{
			get
			{
				return profit + loss;
			}
		}

		public decimal Profit
		{
			get
			{
				return profit;
			}
		}

		public decimal LossAbs
		{
			get
			{
				return Math.Abs(loss);
			}
		}

		public InstrumentType Type
		{
			get
			{
				return instrument.Type;
			}
		}

		public string ISOCurrencySymbol
		{
			get
			{
				return instrument.ISOCurrencySymbol;
			}
		}

		public void AddPL(PositionExt pos)
		{
			// A zero result falls into the loss bucket, which only ever accumulates non-positive
			// amounts; LossAbs reports that total as a positive figure.
			if (useNetPL)
			{
				if (pos.NetProfitInBase > 0m)
				{
					profit += pos.NetProfitInBase / GetSharesPerPip();
				}
				else
				{
					loss += pos.NetProfitInBase / GetSharesPerPip();
				}
			}
			else if (pos.ProfitInBase > 0m)
			{
				profit += pos.ProfitInBase / GetSharesPerPip();
			}
			else
			{
				loss += pos.ProfitInBase / GetSharesPerPip();
			}
		}

		public static string GetFuturesTicker(string ticker)
		{
			Match match = futuresCodeRegex.Match(ticker);
			if (match.Success)
			{
				return match.Groups["ticker"].Value;
			}

			match = futuresMonthRegex.Match(ticker);
			if (match.Success)
			{
				return match.Groups["ticker"].Value;
			}

			return ticker;
		}

		internal string GetIdentifier()
		{
			return identifier;
		}

		/// <summary>
		/// The divisor always uses the instrument and shares captured from the constructor's
		/// position, not those of the position being added.
		/// </summary>
		private decimal GetSharesPerPip()
		{
			if (!inPips)
			{
				return decimal.One;
			}

			return instrument.PipCost(shares);
		}
	}
}
