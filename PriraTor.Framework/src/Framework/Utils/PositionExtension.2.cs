/*
 * Helpers for position views and extended positions: checking the signs of trade share counts,
 * averaging decimals, and spotting day trades.
 */
namespace PriraTor.Framework.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using PriraTor.Framework.ModelExtension;
	using PriraTor.ObjectModel;
	using PriraTor.View;

	public static class PositionExtension
	{
		public static bool IsPartlyClosed(this PositionExt pos)
		{
			// True when the position is closed, when it has no trades, or when no trade's share
			// count has the opposite sign to the first trade's; a zero share count never counts as
			// opposite.
			bool result = true;

			if (!pos.IsClosed)
			{
				IPTrade firstTrade = null;

				foreach (IPTrade trade in pos.Trades)
				{
					if (null == firstTrade)
					{
						firstTrade = trade;
					}

					if (trade.Shares * firstTrade.Shares < 0)
					{
						result = false;
						break;
					}
				}
			}

			return result;
		}

		public static bool IsPartlyClosed(this IPositionView pos)
		{
			bool result = true;

			if (!pos.IsClosed)
			{
				PTradeView firstTrade = null;

				foreach (PTradeView trade in pos.Trades)
				{
					if (null == firstTrade)
					{
						firstTrade = trade;
					}

					if (trade.Shares * firstTrade.Shares < 0)
					{
						result = false;
						break;
					}
				}
			}

			return result;
		}

		public static decimal SafeAverage(this IEnumerable<decimal> list)
		{
			// The sequence is enumerated twice, once for Count and once for Average; an empty one
			// yields 0.
			return list.Count() > 0 ? list.Average() : 0;
		}

		public static bool DayTrade(this PositionExt pos, TimeSpan marketCloseTime)
		{
			// The market close time on the start date.
			DateTime time = new DateTime(pos.StartDate.Year, pos.StartDate.Month,
				pos.StartDate.Day) + marketCloseTime;

			if (null == pos.EndDate)
			{
				return false;
			}

			if (pos.StartDate.Year == pos.EndDate.Value.Year &&
				pos.StartDate.Month == pos.EndDate.Value.Month &&
				pos.StartDate.Day == pos.EndDate.Value.Day)
			{
				// Start and end must both fall before the close or both after it. With a close of
				// 16:00, 09:30 to 15:00 is true, while 09:30 to 16:30 is false; a time exactly at
				// the close also gives false.
				if ((pos.StartDate < time && pos.EndDate.Value < time) ||
					(pos.StartDate > time && pos.EndDate.Value > time))
				{
					return true;
				}
			}

			return false;
		}
	}
}
