/*
 * Parses option details out of free-text descriptions and ticker symbols into an expiration date,
 * a strike and a put/call type, and hashes strings with HMAC-SHA1. GetOptionData matches a "ticker
 * date strike C/P" description. It first tries to read the date as a US-option month code through
 * GetExpirationDateUSOption. If that yields DateTime.MinValue, it falls back to
 * GetExpirationDateFuture. Every parser reports failure as DateTime.MinValue, a strike of 0 and
 * OptionType.NONE rather than throwing, except where noted.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using PriraTor.Common;

namespace InteractiveBrokers
{
    public static class CommonFunctions
    {
        /// <summary>
        /// Four whitespace-separated tokens, e.g. "AAPL JAN20 150 C" gives ticker "AAPL",
        /// expirationDate "JAN20", strike "150" and putcall "C"; the match may start anywhere in
        /// the string.
        /// </summary>
        public static Regex optionPattern = new Regex(@"(?<ticker>\w+)\s(?<expirationDate>\w+)\s(?<strike>[0-9\.]+)\s(?<putcall>[CP])");
        /// <summary>
        /// Finds a "ddMMMyy" token such as "17JAN20" anywhere in the text; the month list is upper
        /// case, so "17Jan20" does not match.
        /// </summary>
        public static Regex expirationDatePattern = new Regex(@".*?(?<expirationDate>\d{2}(JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|NOV|DEC)\d{2}).*");
        /// <summary>
        /// Fixed en-US culture so month abbreviations and the decimal point parse the same on any
        /// machine.
        /// </summary>
        public static CultureInfo _Culture = new CultureInfo("en-US");
        /// <summary>
        /// Symbol form "ticker yyMMdd C|P strike(5 digits) decimals(3 digits)", e.g. "AAPL
        /// 200117C00150000".
        /// </summary>
        public static Regex newOptionSymbologyPattern = new Regex(@"(?<ticker>\w+)\s(?<year>\d{2})(?<month>\d{2})(?<day>\d{2})(?<cp>C|P)(?<strike>\d{5})(?<decimals>\d{3})");

        /// <summary>
        /// Any exception, from parsing the strike or elsewhere, is swallowed and reported through
        /// the same MinValue/0/NONE outputs as a failed match.
        /// </summary>
        public static void GetOptionData(string description, out DateTime expirationDate, out decimal strike, out OptionType optionType)
        {
            try
            {
                var match = optionPattern.Match(description);

                if (match.Success)
                {
                    strike = decimal.Parse(match.Groups["strike"].Value, _Culture);

                    var dateString = match.Groups["expirationDate"].Value;
                    expirationDate = GetExpirationDateUSOption(dateString);
                    // MinValue here means the token was neither "MMMyy" nor "ddMMMyy", so the
                    // whole date token is retried as a future-style "ddMMMyy" search.
                    if (expirationDate == DateTime.MinValue) expirationDate = GetExpirationDateFuture(dateString);

                    // The type is read from the last character of the whole description, not from
                    // the putcall group, so any text after the C or P gives NONE.
                    if (description.EndsWith("C"))
                        optionType = OptionType.CALL;
                    else if (description.EndsWith("P"))
                        optionType = OptionType.PUT;
                    else
                        optionType = OptionType.NONE;
                }
                else
                {
                    expirationDate = DateTime.MinValue;
                    strike = 0;
                    optionType = OptionType.NONE;
                }
            }
            catch
            {
                expirationDate = DateTime.MinValue;
                strike = 0;
                optionType = OptionType.NONE;
            }
        }

        /// <summary>
        /// Unlike GetOptionData, this has no try/catch, so a month or day out of range makes the
        /// DateTime constructor below throw to the caller.
        /// </summary>
        public static void GetOptionDataFromTicker(string ticker, out DateTime expirationDate, out decimal strike, out OptionType optionType)
        {
            var match = newOptionSymbologyPattern.Match(ticker);

            // Outputs are set first so that every early return leaves them at MinValue/0/NONE.
            strike = 0;
            expirationDate = DateTime.MinValue;
            optionType = OptionType.NONE;

            if (match.Success)
            {
                int year = 2010;
                int month = 0;
                int day = 0;

                if (!int.TryParse(match.Groups["year"].Value, out year))
                    return;

                if (!int.TryParse(match.Groups["month"].Value, out month))
                    return;

                if (!int.TryParse(match.Groups["day"].Value, out day))
                    return;

                // The two-digit year is always placed in 2000-2099, so "200117" becomes 17 January
                // 2020.
                expirationDate = new DateTime(2000 + year, month, day);

                // "00150" + "." + "000" parses to 150.000; if this fails, strike is 0 while
                // expirationDate keeps the date already set.
                if (!decimal.TryParse(match.Groups["strike"] + "." + match.Groups["decimals"].Value, NumberStyles.Number, _Culture, out strike))
                    return;

                if (match.Groups["cp"].Value == "C") optionType = OptionType.CALL;
                if (match.Groups["cp"].Value == "P") optionType = OptionType.PUT;
            }
        }

        /// <summary>
        /// For USA Options.
        /// month are always three chars.
        /// dd is optional
        /// yy are always two chars.
        /// 3rd Friday of the month - 15-20
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public static DateTime GetExpirationDateUSOption(string description)
        {
            try
            {
                DateTime expirationDate;

                // "MMMyy" parses to the first day of the month; "ddMMMyy" is returned as the
                // exact given date.
                if (!DateTime.TryParseExact(description, "MMMyy", _Culture, DateTimeStyles.None, out expirationDate))
                {
                    if (DateTime.TryParseExact(description, "ddMMMyy", _Culture, DateTimeStyles.None, out expirationDate))
                        return expirationDate;
                    return DateTime.MinValue;
                }

                // Counts Fridays from the first of the month, including the 1st itself, and stops
                // on the third; e.g. "JAN20" starts on Wednesday 1 January 2020 and ends on Friday
                // the 17th. The result always lands between the 15th and the 21st.
                var fridayCounter = 0;
                if (expirationDate.DayOfWeek == DayOfWeek.Friday) fridayCounter++;
                do
                {
                    expirationDate = expirationDate.AddDays(1);
                    if (expirationDate.DayOfWeek == DayOfWeek.Friday) fridayCounter++;
                } while (fridayCounter != 3);

                return expirationDate;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Searches the text for a "ddMMMyy" token and returns that exact date, or MinValue when
        /// there is no token or it does not parse.
        /// </summary>
        public static DateTime GetExpirationDateFuture(string description)
        {
            try
            {
                var match = expirationDatePattern.Match(description);

                if (match.Success)
                {
                    return DateTime.ParseExact(match.Groups["expirationDate"].Value, "ddMMMyy", _Culture);
                }

                return DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Computes an HMAC-SHA1 over the ASCII bytes of the input with a fixed ASCII key, and
        /// returns the 20-byte hash as 40 upper-case hex characters, two per byte.
        /// </summary>
        public static string CreateHashCode(string input)
        {
            var algorithm = new HMACSHA1();
            algorithm.Key = Encoding.ASCII.GetBytes("YOUR_HMAC_KEY");
            algorithm.ComputeHash(Encoding.ASCII.GetBytes(input.ToString()));        // do the encryption
            StringBuilder sb = new StringBuilder();                  // display the result
            for (int i = 0; i < algorithm.Hash.Length; i++)
            {
                sb.Append(algorithm.Hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
