/*
 * Loads futures contract definitions from a CSV stream, or from an embedded resource when none is
 * given, into a list that ticker lookups search in file order. Each contract's Method text maps to
 * an ExpCalcMethod. The static GetExpirationDate overloads take a contract month and year, either
 * as numbers or parsed from a ticker or expiry code, and dispatch on that method to private
 * calendar helpers that return the expiration date. The helpers treat only Saturday and Sunday as
 * non-business days. Two static tables map month letters F through Z to months 1 to 12 and back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace PriraTor.Plugin.Import
{
    public class FutureContracts
    {
        /// <summary>
        /// Expiration rules are numbered from 1 in declaration order. ThirdWeek, NASD and Cme are
        /// aliases that hold ThirdFriday's value, so every switch sends them to the ThirdFriday
        /// case. Na (100) marks a contract with no rule, and no switch has a case for it.
        /// </summary>
        public enum ExpCalcMethod
        {
            ThreeDaysBefore = 1,
            SecondMonday,
            PriorFifthTeen,
            ThirdFriday,
            ThirdThursday,
            SecondsTuesday,
            PriorMonth4DaysBefore,
            PriorMonthLastTradingDay,
            PriorMonth3DaysBefore25,
            ElevenBusinessDaysPriorLastBD,
            EightBusinessDaysPriorLastBD,
            SeventeenBusinessDaysPriorLastBD,
            FourteenBusinessDaysPriorLastBD,
            FirstBusinessDayPrior16,
            LastThurday,
            TenthBusinessDay,
            LastBusinessDay,
            TwoDaysBeforeThirdWednesday,
            PriorMonthThirdFriday,
            FifthWednesdayRule,
            FCStone,
            ALGO_GENERAL,
            ThirdWeek = ThirdFriday,
            NASD = ThirdFriday,
            Cme = ThirdFriday,
            Na = 100,
        }

        /// <summary>
        /// One row of contract data. Method keeps the raw rule text, and ExpirationMethod converts
        /// it each time it is read rather than at load time, so bad rule text only fails when
        /// ExpirationMethod is read.
        /// </summary>
        [DebuggerDisplay("{Ticker}_{Description}_{Currency}")]
        public class Contract
        {
            public string Ticker { get; set; }
            public decimal Multiplier { get; set; }
            public string Description { get; set; }
            public string Exchange { get; set; }
            public ExpCalcMethod ExpirationMethod
            {
                get
                {
                    // An empty Method yields Na, which makes the GetExpirationDate overloads
                    // return DateTime.MaxValue. Any other text must match a case exactly, letter
                    // case included, or the read throws.
                    if (Method != string.Empty)
                    {
                        // None of the nineteen texts maps to FifthWednesdayRule, FCStone or
                        // ALGO_GENERAL, which limits the FCStone/ALGO_GENERAL lookup in
                        // GetExpirationDate to one level of recursion.
                        switch (Method)
                        {
                            case "3_DAYS_BEFORE":
                                return ExpCalcMethod.ThreeDaysBefore;
                            case "SECOND_MONDAY":
                                return ExpCalcMethod.SecondMonday;
                            case "PRIOR_FIFTHTEEN":
                                return ExpCalcMethod.PriorFifthTeen;
                            case "THIRD_FRIDAY":
                                return ExpCalcMethod.ThirdFriday;
                            case "THIRD_THURSDAY":
                                return ExpCalcMethod.ThirdThursday;
                            case "SECOND_TUESDAY":
                                return ExpCalcMethod.SecondsTuesday;
                            case "PRIOR_MONTH_4_DAYS_BEFORE":
                                return ExpCalcMethod.PriorMonth4DaysBefore;
                            case "PRIOR_MONTH_LAST_TRADING_DAY":
                                return ExpCalcMethod.PriorMonthLastTradingDay;
                            case "PRIOR_MONTH_3_DAYS_BEFORE_25":
                                return ExpCalcMethod.PriorMonth3DaysBefore25;
                            case "11_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                return ExpCalcMethod.ElevenBusinessDaysPriorLastBD;
                            case "8_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                return ExpCalcMethod.EightBusinessDaysPriorLastBD;
                            case "17_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                return ExpCalcMethod.SeventeenBusinessDaysPriorLastBD;
                            case "14_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                return ExpCalcMethod.FourteenBusinessDaysPriorLastBD;
                            case "FIRST_BUSINESS_DAY_PRIOR_16":
                                return ExpCalcMethod.FirstBusinessDayPrior16;
                            case "LAST_THURSDAY":
                                return ExpCalcMethod.LastThurday;
                            case "TENTH_BUSINESS_DAY":
                                return ExpCalcMethod.TenthBusinessDay;
                            case "LAST_BUSINESS_DAY":
                                return ExpCalcMethod.LastBusinessDay;
                            case "2_DAYS_BEFORE_THIRD_WEDNESDAY":
                                return ExpCalcMethod.TwoDaysBeforeThirdWednesday;
                            case "PRIOR_MONTH_THIRD_FRIDAY":
                                return ExpCalcMethod.PriorMonthThirdFriday;
                            default:
                                throw new Exception("Unknown expiration date pattern");
                        }

                    }
                    return ExpCalcMethod.Na;
                }
            }
            public string Method { get; set; }
            /// <summary>
            /// Stays 1 unless the row has exactly seven fields and the seventh is not empty.
            /// </summary>
            public int BondQuote { get; set; }
            public string Currency { get; set; }
        }

        /// <summary>
        /// Replaced by a new list on every load; Contracts returns this same list, so changes made
        /// through it affect later lookups.
        /// </summary>
        private List<Contract> _contracts;

        /// <summary>
        /// Loads the embedded resource; if it is missing, the list stays empty and every lookup
        /// throws Unknown ticker.
        /// </summary>
        public FutureContracts()
        {
            LoadConstractDefinitions(null);
        }

        /// <summary>
        /// A null stream falls back to the embedded resource. The passed stream is closed after
        /// loading, because disposing the StreamReader closes it.
        /// </summary>
        public FutureContracts(Stream stream)
        {
            LoadConstractDefinitions(stream);
        }

        public static string CreateFuturesTicker(string ticker, int month, int year)
        {
            // Months outside 1–12 return the ticker unchanged.
            if (month > 12 || month < 1)
                return ticker;
            // Years above 2000 become the offset with no zero padding: ("AB", 3, 2024) gives
            // "ABH24" and 2005 gives "ABH5". 2000 is not above 2000, so it stays whole as
            // "ABH2000".
            int shortYear = year > 2000 ? year - 2000 : year;
            return string.Format("{0}{1}{2}", ticker, _MonthCodesOpposite[month], shortYear);
        }

        /// <summary>
        /// Fixes '.' as the decimal separator for the multiplier column, whatever the machine's
        /// culture.
        /// </summary>
        private readonly CultureInfo _Culture = new CultureInfo("en-US");
        public List<Contract> Contracts { get { return _contracts; } }

        public Contract GetContractInformation(string ticker)
        {
            // Returns the first contract in file order whose ticker is a prefix of the argument,
            // so "ABH24" finds "AB". Row order matters: if "A" came before "AB", "ABH24" would
            // resolve to "A".
            foreach (Contract c in _contracts)
                if (ticker.StartsWith(c.Ticker))
                    return c;
            throw new Exception("Unknown ticker: " + ticker);
        }

        public Contract GetContractInformationExactMatch(string ticker)
        {
            // The whole ticker must be equal; when the file repeats a ticker, the earliest row
            // wins.
            foreach (Contract c in _contracts)
                if (ticker == c.Ticker)
                    return c;
            throw new Exception("Unknown ticker: " + ticker);
        }

        void LoadConstractDefinitions(Stream stream)
        {
            // The list is created before any early return, so a missing resource leaves an empty
            // list rather than null.
            _contracts = new List<Contract>();

            if (stream == null) stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PriraTor.Plugin.Model.FuturesContractsData.csv");
            if (stream == null)
                return;

            using (var sr = new StreamReader(stream))
            {
                // Discards the header line; a stream holding only a header yields no contracts.
                sr.ReadLine();
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line != string.Empty)
                    {
                        // Plain comma split with no quote handling. A row needs at least six
                        // fields or indexing throws, and a multiplier that is not an en-US decimal
                        // throws FormatException; both errors escape the constructor.
                        var flds = line.Split(',');
                        // Blank lines and rows with an empty first field are skipped.
                        if (flds[0] != string.Empty)
                        {
                            var c = new Contract
                            {
                                Ticker = flds[0],
                                Multiplier = decimal.Parse(flds[1], _Culture),
                                Description = flds[2],
                                Exchange = flds[3],
                                Method = flds[4],
                                Currency = flds[5],
                                BondQuote = 1
                            };
                            if (flds.Length == 7 && flds[6] != string.Empty)
                            {
                                var quote = 1;
                                int.TryParse(flds[6], out quote);
                                c.BondQuote = quote;
                            }
                            _contracts.Add(c);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on calcMethod with the month and year given as numbers. Any exception from a
        /// helper, such as an invalid day when the month lacks a fifth Wednesday, is rethrown as a
        /// plain Exception that carries only the original message. Na and any undefined enum value
        /// have no case and return DateTime.MaxValue.
        /// </summary>
        public static DateTime GetExpirationDate(string ticker, int month, int year, ExpCalcMethod calcMethod)
        {
            try
            {
                switch (calcMethod)
                {
                    // Third-last weekday of the month; LastBusinessDay uses the same helper with a
                    // count of 1.
                    case ExpCalcMethod.ThreeDaysBefore:
                        return DaysBeforeMethod(year, month, false, 3);
                    case ExpCalcMethod.SecondMonday:
                        return ThDayOfWeek(year, month, 2, DayOfWeek.Monday);
                    case ExpCalcMethod.PriorFifthTeen:
                        return PriorFifthTeen(year, month);
                    case ExpCalcMethod.ThirdFriday:
                        return ThDayOfWeek(year, month, 3, DayOfWeek.Friday);
                    case ExpCalcMethod.ThirdThursday:
                        return ThDayOfWeek(year, month, 3, DayOfWeek.Thursday);
                    case ExpCalcMethod.SecondsTuesday:
                        return ThDayOfWeek(year, month, 2, DayOfWeek.Tuesday);
                    // Passing true moves the count to the end of the previous month; for month 1
                    // that is December of year − 1.
                    case ExpCalcMethod.PriorMonth4DaysBefore:
                        return DaysBeforeMethod(year, month, true, 4);
                    case ExpCalcMethod.PriorMonthLastTradingDay:
                        return DaysBeforeMethod(year, month, true, 1);
                    case ExpCalcMethod.PriorMonth3DaysBefore25:
                        return ThirdBusinessDayPrior25(year, month);
                    case ExpCalcMethod.ElevenBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 11);
                    case ExpCalcMethod.EightBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 8);
                    case ExpCalcMethod.SeventeenBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 17);
                    case ExpCalcMethod.FourteenBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 14);
                    case ExpCalcMethod.FirstBusinessDayPrior16:
                        return FirstBusinessDayPrior16(year, month);
                    case ExpCalcMethod.LastThurday:
                        return LastThursday(year, month);
                    case ExpCalcMethod.TenthBusinessDay:
                        return TenthBusinessDay(year, month);
                    case ExpCalcMethod.LastBusinessDay:
                        return DaysBeforeMethod(year, month, false, 1);
                    case ExpCalcMethod.TwoDaysBeforeThirdWednesday:
                        // Third Wednesday minus two calendar days, which always lands on a Monday:
                        // March 2024 gives 20 − 2, the 18th.
                        return ThDayOfWeek(year, month, 3, DayOfWeek.Wednesday).AddDays(-2);
                    case ExpCalcMethod.PriorMonthThirdFriday:
                        // AddMonths turns January into December of the previous year before the
                        // third Friday is found.
                        var priorMonth = new DateTime(year, month, 1).AddMonths(-1);
                        return ThDayOfWeek(priorMonth.Year, priorMonth.Month, 3, DayOfWeek.Friday);
                    case ExpCalcMethod.FifthWednesdayRule:
                        return ThDayOfWeek(year, month, 5, DayOfWeek.Wednesday);
                    case ExpCalcMethod.FCStone:
                    case ExpCalcMethod.ALGO_GENERAL:
                        // Creates a new FutureContracts, which reloads the embedded resource on
                        // each call, finds the contract by prefix and recurses with its rule.
                        // ExpirationMethod never yields FCStone or ALGO_GENERAL, so recursion
                        // stops after one level, and an empty Method gives Na and so
                        // DateTime.MaxValue. Helper errors in the inner call are wrapped twice,
                        // once per level; an unknown ticker or unknown rule text is wrapped once.
                        return GetExpirationDate(ticker, month, year, new FutureContracts().GetContractInformation(ticker).ExpirationMethod);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to get expiration date for ticker: " + ticker + " reason: " + ex.Message);
            }
            return DateTime.MaxValue;
        }
        /// <summary>
        /// Month letters for 1 to 12, uppercase keys only. The two tables must stay mirror images,
        /// because parsing reads this one and CreateFuturesTicker reads the other.
        /// </summary>
        static readonly Dictionary<char, int> _MonthCodes = new Dictionary<char, int> { { 'F', 1 }, { 'G', 2 }, { 'H', 3 }, { 'J', 4 }, { 'K', 5 }, { 'M', 6 }, { 'N', 7 }, { 'Q', 8 }, { 'U', 9 }, { 'V', 10 }, { 'X', 11 }, { 'Z', 12 } };
        static readonly Dictionary<int, char> _MonthCodesOpposite = new Dictionary<int, char> { { 1, 'F' }, { 2, 'G' }, { 3, 'H' }, { 4, 'J' }, { 5, 'K' }, { 6, 'M' }, { 7, 'N' }, { 8, 'Q' }, { 9, 'U' }, { 10, 'V' }, { 11, 'X' }, { 12, 'Z' } };

        public static int GetMonthByCode(char month)
        {
            // Unknown letters, lowercase ones included, throw KeyNotFoundException.
            return _MonthCodes[month];
        }

        /// <summary>
        /// Takes the trailing year digits of the ticker and the month code just before them. A
        /// one-digit year is 2010 plus that digit; a two-digit year is 2000 plus its value.
        /// PriorMonthThirdFriday falls through to DateTime.MaxValue.
        /// </summary>
        public static DateTime GetExpirationDate(string ticker, ExpCalcMethod calcMethod)
        {
            try
            {
                // Counts the trailing digits. "ABH24" gives 2 digits, letter 'H' (month 3) and
                // year 2024; "ABH4" gives 2014; a four-digit year such as "ABH2024" is kept as is.
                var digits = 0;
                while (digits < ticker.Length && char.IsDigit(ticker[ticker.Length - 1 - digits])) ++digits;
                // With no trailing digits, the letter read is the last character and the year
                // substring is empty, so int.Parse throws. A ticker made only of digits indexes
                // before its start. Both errors surface as the wrapped exception.
                var codeMonth = ticker[ticker.Length - 1 - digits];
                var codeYear = int.Parse(ticker.Substring(ticker.Length - digits));
                var month = _MonthCodes[codeMonth];
                var year = digits == 1 ? 2010 + codeYear : (codeYear < 100 ? 2000 + codeYear : codeYear);
                // This switch also has no case for FifthWednesdayRule, FCStone, ALGO_GENERAL or
                // Na, so those fall through to DateTime.MaxValue as well.
                switch (calcMethod)
                {
                    case ExpCalcMethod.ThreeDaysBefore:
                        return DaysBeforeMethod(year, month, false, 3);
                    case ExpCalcMethod.SecondMonday:
                        return ThDayOfWeek(year, month, 2, DayOfWeek.Monday);
                    case ExpCalcMethod.PriorFifthTeen:
                        return PriorFifthTeen(year, month);
                    case ExpCalcMethod.ThirdFriday:
                        return ThDayOfWeek(year, month, 3, DayOfWeek.Friday);
                    case ExpCalcMethod.ThirdThursday:
                        return ThDayOfWeek(year, month, 3, DayOfWeek.Thursday);
                    case ExpCalcMethod.SecondsTuesday:
                        return ThDayOfWeek(year, month, 2, DayOfWeek.Tuesday);
                    case ExpCalcMethod.PriorMonth4DaysBefore:
                        return DaysBeforeMethod(year, month, true, 4);
                    case ExpCalcMethod.PriorMonthLastTradingDay:
                        return DaysBeforeMethod(year, month, true, 1);
                    case ExpCalcMethod.PriorMonth3DaysBefore25:
                        return ThirdBusinessDayPrior25(year, month);
                    case ExpCalcMethod.ElevenBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 11);
                    case ExpCalcMethod.EightBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 8);
                    case ExpCalcMethod.SeventeenBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 17);
                    case ExpCalcMethod.FourteenBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 14);
                    case ExpCalcMethod.FirstBusinessDayPrior16:
                        return FirstBusinessDayPrior16(year, month);
                    case ExpCalcMethod.LastThurday:
                        return LastThursday(year, month);
                    case ExpCalcMethod.TenthBusinessDay:
                        return TenthBusinessDay(year, month);
                    case ExpCalcMethod.LastBusinessDay:
                        return DaysBeforeMethod(year, month, false, 1);
                    case ExpCalcMethod.TwoDaysBeforeThirdWednesday:
                        return ThDayOfWeek(year, month, 3, DayOfWeek.Wednesday).AddDays(-2);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to get expiration date for ticker: " + ticker + " reason: " + ex.Message);
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Takes the month and year from exp; ticker only appears in the error message. The letter
        /// is third from the end and the single year digit second from the end, added to 2000, so
        /// "H5x" gives March 2005 and the last character is never read. The ticker overload adds a
        /// one-digit year to 2010 instead.
        /// </summary>
        public static DateTime GetExpirationDate(string ticker, string exp, ExpCalcMethod calcMethod)
        {
            // Local copy of the _MonthCodes table.
            var fmap = new Dictionary<char, int> { { 'F', 1 }, { 'G', 2 }, { 'H', 3 }, { 'J', 4 }, { 'K', 5 }, { 'M', 6 }, { 'N', 7 }, { 'Q', 8 }, { 'U', 9 }, { 'V', 10 }, { 'X', 11 }, { 'Z', 12 } };
            try
            {
                var codeMonth = exp[exp.Length - 3];
                var codeYear = int.Parse(exp[exp.Length - 2].ToString());
                var month = fmap[codeMonth];
                var year = 2000 + codeYear;
                // Same cases as the ticker overload, with the same gaps falling through to
                // DateTime.MaxValue.
                switch (calcMethod)
                {
                    case ExpCalcMethod.ThreeDaysBefore:
                        return DaysBeforeMethod(year, month, false, 3);
                    case ExpCalcMethod.SecondMonday:
                        return ThDayOfWeek(year, month, 2, DayOfWeek.Monday);
                    case ExpCalcMethod.PriorFifthTeen:
                        return PriorFifthTeen(year, month);
                    case ExpCalcMethod.ThirdFriday:
                        return ThDayOfWeek(year, month, 3, DayOfWeek.Friday);
                    case ExpCalcMethod.ThirdThursday:
                        return ThDayOfWeek(year, month, 3, DayOfWeek.Thursday);
                    case ExpCalcMethod.SecondsTuesday:
                        return ThDayOfWeek(year, month, 2, DayOfWeek.Tuesday);
                    case ExpCalcMethod.PriorMonth4DaysBefore:
                        return DaysBeforeMethod(year, month, true, 4);
                    case ExpCalcMethod.PriorMonthLastTradingDay:
                        return DaysBeforeMethod(year, month, true, 1);
                    case ExpCalcMethod.PriorMonth3DaysBefore25:
                        return ThirdBusinessDayPrior25(year, month);
                    case ExpCalcMethod.ElevenBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 11);
                    case ExpCalcMethod.EightBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 8);
                    case ExpCalcMethod.SeventeenBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 17);
                    case ExpCalcMethod.FourteenBusinessDaysPriorLastBD:
                        return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 14);
                    case ExpCalcMethod.FirstBusinessDayPrior16:
                        return FirstBusinessDayPrior16(year, month);
                    case ExpCalcMethod.LastThurday:
                        return LastThursday(year, month);
                    case ExpCalcMethod.TenthBusinessDay:
                        return TenthBusinessDay(year, month);
                    case ExpCalcMethod.LastBusinessDay:
                        return DaysBeforeMethod(year, month, false, 1);
                    case ExpCalcMethod.TwoDaysBeforeThirdWednesday:
                        return ThDayOfWeek(year, month, 3, DayOfWeek.Wednesday).AddDays(-2);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to get expiration date for ticker: " + ticker + " reason: " + ex.Message);
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Walks forward from the 1st, counting weekdays until the tenth. March 2024 counts Friday
        /// the 1st, the 4th–8th and the 11th–14th, returning Thursday the 14th. Any 14 consecutive
        /// days hold exactly ten weekdays, so the walk never leaves the month.
        /// </summary>
        private static DateTime TenthBusinessDay(int year, int month)
        {
            var i = 1;
            var count = 0;
            DateTime returnDate;
            do
            {
                returnDate = new DateTime(year, month, i); ++i;
                if (!(returnDate.DayOfWeek == DayOfWeek.Saturday || returnDate.DayOfWeek == DayOfWeek.Sunday))
                    ++count;
            } while (count != 10);
            return returnDate;
        }

        /// <summary>
        /// Returns the dayBefore-th weekday counted back from the last day of the month, or of the
        /// previous month when priorMonth is set; 1 means the last weekday. March 2024 with 3 skips
        /// Sunday the 31st and Saturday the 30th, then counts the 29th, 28th and 27th, returning
        /// the 27th. monthCode is used as a month number 1–12.
        /// </summary>
        private static DateTime DaysBeforeMethod(int year, int monthCode, bool priorMonth, int dayBefore)
        {
            DateTime returnDate = DateTime.MaxValue;
            var monthMethod = 0;
            if (priorMonth)
                monthMethod = -1;
            var baseMonth = new DateTime(year, monthCode, 1).AddMonths(monthMethod);
            var i = DateTime.DaysInMonth(baseMonth.Year, baseMonth.Month);
            var count = 0;
            DateTime tempDate;
            do
            {
                tempDate = new DateTime(baseMonth.Year, baseMonth.Month, i);
                if (!(tempDate.DayOfWeek == DayOfWeek.Saturday || tempDate.DayOfWeek == DayOfWeek.Sunday))
                    ++count;
                --i;
            } while (count != dayBefore);

            returnDate = tempDate;
            return returnDate;
        }

        /// <summary>
        /// Finds the first matching weekday from the 1st, then jumps whole weeks by building the
        /// date directly: the third Friday of March 2024 is 1 + 2 × 7 = 15. When the jump passes
        /// the month end, which weekCount 5 can do, the DateTime constructor throws
        /// ArgumentOutOfRangeException rather than rolling into the next month.
        /// </summary>
        private static DateTime ThDayOfWeek(int year, int monthCode, int weekCount, DayOfWeek dayOfWeek)
        {
            DateTime returnDate = DateTime.MaxValue;
            var i = 1;
            while (true)
            {
                returnDate = new DateTime(year, monthCode, i);
                if (returnDate.DayOfWeek == dayOfWeek)
                {
                    returnDate = new DateTime(year, monthCode, i + (weekCount - 1) * 7);
                    break;
                }
                ++i;
            }
            return returnDate;
        }

        /// <summary>
        /// Checks every day and keeps the latest Thursday: March 2024 has Thursdays on the 7th,
        /// 14th, 21st and 28th, so it returns the 28th. Every month has Thursdays, so the MaxValue
        /// start is always replaced.
        /// </summary>
        private static DateTime LastThursday(int year, int month)
        {
            DateTime returnDate = DateTime.MaxValue;
            for (var i = 1; i <= DateTime.DaysInMonth(year, month); ++i)
            {
                DateTime tempDate = new DateTime(year, month, i);
                if (tempDate.DayOfWeek == DayOfWeek.Thursday)
                    returnDate = tempDate;
            }
            return returnDate;
        }

        /// <summary>
        /// Returns the 14th, or the Friday before it when the 14th is a weekend: in September 2024
        /// the 14th is a Saturday, so it returns the 13th.
        /// </summary>
        private static DateTime PriorFifthTeen(int year, int monthCode)
        {
            DateTime returnDate = DateTime.MaxValue;
            var i = 14;
            while (true)
            {
                returnDate = new DateTime(year, monthCode, i);
                if (returnDate.DayOfWeek == DayOfWeek.Saturday || returnDate.DayOfWeek == DayOfWeek.Sunday)
                    --i;
                else
                    break;
            }
            return returnDate;
        }

        /// <summary>
        /// Counts weekdays back from the 25th of the previous month, the 25th itself included, and
        /// stops at the fourth. That is three weekdays before the 25th when the 25th is a weekday,
        /// and four when it falls on a weekend. For March 2024, 25 February is a Sunday, so the
        /// 23rd, 22nd, 21st and 20th are counted and 20 February is returned.
        /// </summary>
        private static DateTime ThirdBusinessDayPrior25(int year, int monthCode)
        {
            DateTime returnDate = DateTime.MaxValue;
            var i = 25;
            var count = 0;
            while (true)
            {
                // The date is built in the passed month and then shifted back. Every month has a
                // 25th, so AddMonths keeps the day, and January moves to December of the previous
                // year.
                returnDate = new DateTime(year, monthCode, i).AddMonths(-1);
                if (returnDate.DayOfWeek != DayOfWeek.Saturday && returnDate.DayOfWeek != DayOfWeek.Sunday)
                    ++count;
                if (count == 4)
                    break;
                --i;
            }
            return returnDate;
        }

        /// <summary>
        /// Returns the 15th, or the Friday before it when the 15th is a weekend: in June 2024 the
        /// 15th is a Saturday, so it returns the 14th.
        /// </summary>
        private static DateTime FirstBusinessDayPrior16(int year, int monthCode)
        {
            DateTime returnDate = DateTime.MaxValue;
            var i = 15;
            var count = 0;
            while (true)
            {
                returnDate = new DateTime(year, monthCode, i);
                if (returnDate.DayOfWeek != DayOfWeek.Saturday && returnDate.DayOfWeek != DayOfWeek.Sunday)
                    ++count;
                if (count == 1)
                    break;
                --i;
            }
            return returnDate;
        }

        /// <summary>
        /// Steps back from the passed month's last day to its last weekday, then moves dayCount
        /// more weekdays back, not counting the start. With 8 for March 2024, the last weekday is
        /// Friday the 29th, and counting the 28th, 27th, 26th, 25th, 22nd, 21st, 20th and 19th
        /// returns the 19th.
        /// </summary>
        private static DateTime ThBusinessDaysPriorMonthLastBusinessDay(int year, int month, int dayCount)
        {
            DateTime returnDate = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            while (true)
            {
                if (returnDate.DayOfWeek != DayOfWeek.Saturday && returnDate.DayOfWeek != DayOfWeek.Sunday)
                    break;
                returnDate = returnDate.AddDays(-1);
            }
            var count = 0;
            do
            {
                returnDate = returnDate.AddDays(-1);
                if (returnDate.DayOfWeek != DayOfWeek.Saturday && returnDate.DayOfWeek != DayOfWeek.Sunday)
                    ++count;
            }
            while (count != dayCount);
            return returnDate;
        }
    }
}
