/*
 * Shifts times by the gap between the local and broker time zones' UTC offsets when the settings
 * enable it. Both OffsetDateTime overloads get their shift from Offset, and a null input passes
 * through unchanged. Offset keeps its results in static fields that it clears when either zone id
 * changes.
 */
namespace PriraTor.Framework.Utils
{
	using System;
	using System.Collections.Generic;

	using PriraTor.Configuration.AppSettings;

	/// <summary>
	/// Offsets are cached per calendar day of the input and pair of zone ids, so all times on one
	/// date share the offset computed for the first time seen that day.
	/// </summary>
	public static class DateUtil
	{
		private static Dictionary<DateTime, TimeSpan> offsets = new Dictionary<DateTime, TimeSpan>();
		private static string offsetsLocalTimeZoneId;
		private static string offsetsBrokersTimeZoneId;

		public static DateTime? OffsetDateTime(DateTime? datetime, General generalSettings)
		{
			if (datetime.HasValue)
			{
				return datetime.Value + Offset(datetime.Value, generalSettings);
			}

			return datetime;
		}

		public static DateTime OffsetDateTime(DateTime datetime, General generalSettings)
		{
			return datetime + Offset(datetime, generalSettings);
		}

		public static TimeSpan Offset(DateTime datetime, General generalSettings)
		{
			if (!generalSettings.TimeZoneOffsetEnabled)
			{
				return TimeSpan.Zero;
			}

			TimeSpan result;

			// The cache is only valid for one pair of zone ids, so a change of either id empties
			// it.
			if (generalSettings.LocalTimeZoneId != offsetsLocalTimeZoneId || generalSettings.BrokersTimeZoneId != offsetsBrokersTimeZoneId)
			{
				offsets.Clear();
				offsetsLocalTimeZoneId = generalSettings.LocalTimeZoneId;
				offsetsBrokersTimeZoneId = generalSettings.BrokersTimeZoneId;
			}

			if (!offsets.TryGetValue(datetime.Date, out result))
			{
				try
				{
					TimeZoneInfo localTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(generalSettings.LocalTimeZoneId);
					TimeZoneInfo brokersTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(generalSettings.BrokersTimeZoneId);

					// For example, local UTC+2 and broker UTC-5 give +7 hours, which is then added
					// to the input time.
					result = localTimeZoneInfo.GetUtcOffset(datetime) - brokersTimeZoneInfo.GetUtcOffset(datetime);
				}
				catch
				{
					// An unknown or null zone id ends up here, and the zero offset is cached for
					// that date.
					result = TimeSpan.Zero;
				}

				offsets[datetime.Date] = result;
			}

			return offsets[datetime.Date];
		}
	}
}
