/*
 * Contract holds one row of the embedded futures list. Its ExpirationMethod property turns the
 * row's Method text into an ExpCalcMethod that GetExpirationDate can dispatch on, and the enum
 * lists those methods plus Na for contracts without one.
 */
namespace BrimeTra {
    public partial class BrimeTra {
        public static partial class FutureContracts {
            /// <summary>
            /// Filled field by field by LoadConstractDefinitions; nothing here checks the values,
            /// so each field of a row is stored as it was read.
            /// </summary>
            public class Contract {
                public string Ticker {
                    get;
                    set;
                }

                public decimal Multiplier {
                    get;
                    set;
                }

                public string Description {
                    get;
                    set;
                }

                public string Exchange {
                    get;
                    set;
                }

                /// <summary>
                /// Computed from Method on every read rather than stored, so changing Method
                /// changes the result; the text must match one of the keys exactly, including case.
                /// </summary>
                public ExpCalcMethod ExpirationMethod {
                    get {
                        // Only an empty string maps to Na; a null Method passes this check and
                        // reaches the default branch, because a switch on a null string matches no
                        // case.
                        if (Method != string.Empty) {
                            switch (Method) {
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

                                default:
                                    // Any unrecognised method text throws when this property is
                                    // read, not when the CSV row is loaded.
                                    throw new System.Exception("Unknown expiration date pattern");
                            }
                        } else {
                            return ExpCalcMethod.Na;
                        }
                    }
                }

                /// <summary>
                /// Holds the raw fifth CSV column, such as THIRD_FRIDAY or LAST_BUSINESS_DAY.
                /// </summary>
                public string Method {
                    get;
                    set;
                }

                /// <summary>
                /// Set to 1 by the loader unless the row has a sixth column; a non-integer sixth
                /// column leaves it at 0.
                /// </summary>
                public int BondQuote {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Explicit values fix each method's number; GetExpirationDate has a case for every
            /// member except Na.
            /// </summary>
            public enum ExpCalcMethod {
                ThreeDaysBefore = 1,
                SecondMonday = 2,
                PriorFifthTeen = 3,
                ThirdFriday = 4,
                ThirdThursday = 5,
                SecondsTuesday = 6,
                PriorMonth4DaysBefore = 7,
                PriorMonthLastTradingDay = 8,
                PriorMonth3DaysBefore25 = 9,
                ElevenBusinessDaysPriorLastBD = 10,
                EightBusinessDaysPriorLastBD = 11,
                SeventeenBusinessDaysPriorLastBD = 12,
                FourteenBusinessDaysPriorLastBD = 13,
                FirstBusinessDayPrior16 = 14,
                LastThurday = 15,
                TenthBusinessDay = 16,
                LastBusinessDay = 17,
                TwoDaysBeforeThirdWednesday = 18,
                /// <summary>
                /// Sits apart from the numbered methods, and GetExpirationDate returns
                /// DateTime.MaxValue for it.
                /// </summary>
                Na = 100,
            }
        }
    }
}
