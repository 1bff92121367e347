/*
 * Finds the currency rate that applies on a date for one currency symbol and account. It loads
 * that currency's rates and binary-searches them by date, with a comparer that can compare a rate
 * against a bare date. If no rate has exactly that date, it takes the latest rate before it, or
 * the earliest rate when the date comes before all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;

namespace PriraTor.Framework.ServiceModel
{
	public class CurrencyRateSeachService : ICurrencyRateSeachService
	{
		public class ComparisonComparer : IComparer
		{
			/// <summary>
			/// Each side may be an ICurrencyRate or a boxed DateTime, because Array.BinarySearch
			/// compares array elements with the date key; any other type fails the cast.
			/// </summary>
			public int Compare(object x, object y)
			{
				var left = x as ICurrencyRate;

				DateTime actualX;

				if (left != null)
				{
					actualX = left.Date;
				}
				else
				{
					actualX = (DateTime)x;
				}

				var right = y as ICurrencyRate;

				DateTime actualY;

				if (right != null)
				{
					actualY = right.Date;
				}
				else
				{
					actualY = (DateTime)y;
				}

				return actualX.CompareTo(actualY);
			}
		}

		private readonly ICurrencyRateDatabaseService currencyRateDatabaseService;

		public CurrencyRateSeachService(ICurrencyRateDatabaseService currencyRateDatabaseService)
		{
			this.currencyRateDatabaseService = currencyRateDatabaseService;
		}

		public ICurrencyRate BinarySearch(string isoCurrencySymbol, DateTime date, long accountID)
		{
			var rates = this.currencyRateDatabaseService.GetByIsoCurrencySymbol(isoCurrencySymbol, accountID);

			// The rates must be sorted by ascending date for the search to be valid.
			var index = Array.BinarySearch(rates, date, new ComparisonComparer());

			if (index < 0)
			{
				// The complement gives the index of the first rate later than the date. Example:
				// rates on the 1st, 10th and 20th, searching the 15th, gives 2, which is lowered
				// to 1 (the 10th).
				index = ~index;

				if (index > rates.Length - 1)
				{
					index = rates.Length - 1;
				}
				else
				{
					if (index != 0)
					{
						index--;
					}
				}
			}

			// With an empty array the index has already become -1, so this check must come before
			// indexing.
			if (rates.Length == 0) return null;

			return rates[index];
			}
	}
}
