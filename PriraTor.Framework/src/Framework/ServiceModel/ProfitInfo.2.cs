using System;

namespace PriraTor.Framework.ServiceModel
{
	/// <summary>
	/// Object that represent a profit of some symbol or strategy
	/// </summary>
	public class ProfitInfo
	{
		/// <summary>
		/// Profit in base currency
		/// </summary>
		public readonly 
			decimal ProfitInBase;
		/// <summary>
		/// Profit in original currency
		/// </summary>
		public readonly 
			decimal ProfitInOriginal;
		/// <summary>
		/// Commission in base currency
		/// </summary>
		public readonly
			decimal CommissionInBase;
		/// <summary>
		/// Commission in original currency
		/// </summary>
		public readonly
			decimal CommissionInOriginal;
		
		public readonly 
			DateTime EntryDate;
		public readonly 
			DateTime ExitDate;
		
		public readonly 
			decimal Shares;

		/// <summary>
		/// The commission parameters come in the order original, then base, which is the reverse of
		/// the field order. Swapping the arguments at a call site still compiles and silently mixes
		/// up the currencies.
		/// </summary>
		public ProfitInfo(decimal profitInBase, decimal profitInOriginal, decimal commissionInOriginal, decimal commissionInBase, DateTime entryDate, DateTime exitDate, decimal shares)
		{
			ProfitInBase = profitInBase;
			ProfitInOriginal = profitInOriginal;
			EntryDate = entryDate;
			CommissionInBase = commissionInBase;
			CommissionInOriginal = commissionInOriginal;
			ExitDate = exitDate;
			Shares = shares;
		}
	}
}
