/*
 * Converts trade times between the local and broker time zones named in the general settings,
 * leaving times unchanged when the feature is off and passing null through. The shift for each
 * calendar date is computed once per pair of zone ids and kept in a process-wide static cache.
 */
using System;
using System.Collections.Generic;
using PriraTor.Configuration.AppSettings;

namespace PriraTor.Framework.Utils
{
    public static class DateUtil
    {
        static Dictionary<DateTime, TimeSpan> Shifts = new Dictionary<DateTime, TimeSpan>();
        static string ShiftsLocalTimeZoneId;
        static string ShiftsBrokersTimeZoneId;

        public static DateTime? OffsetDateTime(this DateTime? datetime, General generalSettings)
        {
            return datetime == null ? (DateTime?)null : datetime.Value + Offset(datetime.Value, generalSettings);
        }

        public static DateTime OffsetDateTime(this DateTime datetime, General generalSettings)
        {
            return datetime + Offset(datetime, generalSettings);
        }

        public static TimeSpan Offset(this DateTime datetime, General generalSettings)
        {
            if (generalSettings.TimeZoneOffsetEnabled == false)
                return TimeSpan.Zero;

            TimeSpan shift;

            if (generalSettings.LocalTimeZoneId != ShiftsLocalTimeZoneId || generalSettings.BrokersTimeZoneId != ShiftsBrokersTimeZoneId)
            {
                Shifts.Clear();
                ShiftsLocalTimeZoneId = generalSettings.LocalTimeZoneId;
                ShiftsBrokersTimeZoneId = generalSettings.BrokersTimeZoneId;
            }

            if (Shifts.TryGetValue(datetime.Date, out shift) == false)
            {
                try
                {
                    TimeZoneInfo localTimezone = TimeZoneInfo.FindSystemTimeZoneById(generalSettings.LocalTimeZoneId);
                    TimeZoneInfo brokersTimezone = TimeZoneInfo.FindSystemTimeZoneById(generalSettings.BrokersTimeZoneId);

                    // Local offset minus broker offset: with local UTC+2 and broker UTC-5 the
                    // shift is 7 hours, so a broker time of 10:00 becomes 17:00 local.
                    shift = localTimezone.GetUtcOffset(datetime) - brokersTimezone.GetUtcOffset(datetime);
                }
                catch
                {
                    // Unknown or invalid zone ids give a zero shift, which is cached like a real
                    // one.
                    shift = TimeSpan.Zero;
                }

                Shifts[datetime.Date] = shift;
            }

            return Shifts[datetime.Date];
        }
    }
}
