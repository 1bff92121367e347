/*
 * Static helpers for import parsing. They split lines on a separator while keeping separators
 * inside quoted fields, find the US option expiry as a third Friday, assemble option codes, and
 * convert between futures month letters and month names or numbers. The methods share no state;
 * the fixed en-US culture is used only to format strikes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using PriraTor.Common;

namespace PriraTor.Plugin.Import
{
    public static class Utils
    {
        /// <summary>
        /// A quote opens a quoted section only when it directly follows the separator, and a later
        /// quote closes it unless that quote also follows a separator; opening and closing quotes
        /// are dropped. For example, a,"b,c",d gives [a, b,c, d], and other quotes stay in the
        /// text. An empty final field is not added, so a trailing separator adds nothing and an
        /// empty line gives an empty array.
        /// </summary>
        public static string[] Split(string line, char separator)
        {
            bool isBetweenQuotes = false;
            List<string> r = new List<string>();
            char[] ca = line.ToCharArray();
            StringBuilder sb = new StringBuilder();
            char prev_c = default(char);
            foreach (char c in ca)
            {
                if (c == '\"' && prev_c == separator)
                {
                    isBetweenQuotes = true;
                    prev_c = c;
                }
                else if (c == '\"' && isBetweenQuotes)
                {
                    isBetweenQuotes = false;
                    prev_c = c;
                }
                else if (c == separator && !isBetweenQuotes)
                {
                    r.Add(sb.ToString());
                    sb = new StringBuilder();
                    prev_c = c;
                }
                else
                {
                    sb.Append(c);
                    prev_c = c;
                }
            }
            if (sb.Length != 0)
                r.Add(sb.ToString());
            return r.ToArray();
        }

        private static readonly CultureInfo _CultureInfo = new CultureInfo("en-US");

        /// <summary>
        /// Tries "yy-MMM", "MMM yy" and "yyyy-MMM" in turn with the given culture, each giving the
        /// 1st of the month. No match, or any exception, returns DateTime.MinValue.
        /// </summary>
        public static DateTime GetExpirationDateUsOption(string description, CultureInfo _Culture)
        {
            try
            {
                DateTime expirationDate;
                if (!DateTime.TryParseExact(description, "yy-MMM", _Culture, DateTimeStyles.AdjustToUniversal, out expirationDate) && !DateTime.TryParseExact(description, "MMM yy", _Culture, DateTimeStyles.AdjustToUniversal, out expirationDate) && !DateTime.TryParseExact(description, "yyyy-MMM", _Culture, DateTimeStyles.AdjustToUniversal, out expirationDate))
                    return DateTime.MinValue;
                return GetExpirationDateUsOption(expirationDate);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Returns the third Friday on or after the given date, counting the date itself when it is
        /// a Friday. From 1 March 2024, a Friday, the count reaches 3 on the 15th. Started from a
        /// later day, it does not give the month's third Friday.
        /// </summary>
        public static DateTime GetExpirationDateUsOption(DateTime expirationDate)
        {
            int count = 0;
            if (expirationDate.DayOfWeek == DayOfWeek.Friday)
                ++count;
            do
            {
                expirationDate = expirationDate.AddDays(1d);
                if (expirationDate.DayOfWeek == DayOfWeek.Friday)
                    ++count;
            }
            while (count != 3);
            return expirationDate;
        }

        /// <summary>
        /// Concatenates the underlying, the yyMMdd expiry, C for Buy or P for Sell, and the strike
        /// formatted as 00000.000 with the point removed. ("ABC", 15 March 2024, Buy, 105.5) gives
        /// "ABC240315C00105500", and other option types throw.
        /// </summary>
        public static string GetOptionCode(string underlying, DateTime expirationDate, OptionType optionType, decimal strike)
        {
            var sb = new StringBuilder();
            sb.Append(underlying);
            sb.Append(expirationDate.ToString("yyMMdd", CultureInfo.CurrentUICulture));
            if (optionType == OptionType.Buy)
                sb.Append("C");
            else if (optionType == OptionType.Sell)
                sb.Append("P");
            else
                throw new Exception("Non option asset category");
            sb.Append(strike.ToString("00000.000", _CultureInfo).Replace(".", ""));
            return sb.ToString();
        }

        /// <summary>
        /// Maps a single uppercase month letter to an English month abbreviation; any other string
        /// throws.
        /// </summary>
        public static string GetFutureMonth(string code)
        {
            switch (code)
            {
                case "F":
                    return "Jan";
                case "G":
                    return "Feb";
                case "H":
                    return "Mar";
                case "J":
                    return "Apr";
                case "K":
                    return "May";
                case "M":
                    return "Jun";
                case "N":
                    return "Jul";
                case "Q":
                    return "Aug";
                case "U":
                    return "Sep";
                case "V":
                    return "Oct";
                case "X":
                    return "Nov";
                case "Z":
                    return "Dec";
                default:
                    throw new Exception("Unknown future month code");
            }
        }

        /// <summary>
        /// Maps 1–12 to the month letter, the same mapping as FutureContracts' month code tables;
        /// other numbers throw.
        /// </summary>
        public static string GetFutureMonth(int code)
        {
            switch (code)
            {
                case 1:
                    return "F";
                case 2:
                    return "G";
                case 3:
                    return "H";
                case 4:
                    return "J";
                case 5:
                    return "K";
                case 6:
                    return "M";
                case 7:
                    return "N";
                case 8:
                    return "Q";
                case 9:
                    return "U";
                case 10:
                    return "V";
                case 11:
                    return "X";
                case 12:
                    return "Z";
                default:
                    throw new Exception("Unknown future month code");
            }
        }
    }
}
