/*
 * Immutable key pairing a bar size with a date; equality and hashing use only these two values, so
 * keys built separately from the same pair match.
 */
using PriraTor.Common;

namespace PriraTor.Framework.ServiceModel
{
	/// <summary>
	/// Key object for price history dictionary
	/// </summary>
	public class PriceHistoryKey
	{
		public readonly 
			BarSize BarSize;
		public readonly 
			System.DateTime Date;

		public PriceHistoryKey(BarSize barsize, System.DateTime datetime)
		{
			BarSize = barsize;
			Date = datetime;
		}

		public override bool Equals(object obj)
		{
			PriceHistoryKey other = obj as PriceHistoryKey;
			if (other == null)
			{
				// Reached only when obj is null or not a key, so this comparison yields false.
				return (object)this == obj;
			}
			return BarSize == other.BarSize && Date == other.Date;
		}

		public override int GetHashCode()
		{
			return BarSize.GetHashCode() ^ Date.GetHashCode();
		}
	}
}
