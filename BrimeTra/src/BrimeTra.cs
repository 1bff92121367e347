/*
 * Imports trade statements from XML files the user picks and turns each NewRow element into a
 * journal trade. DoImport opens the file dialog and hands each file's stream to ParseXml, which
 * scans for NewRow elements and passes the shared reader to ParseTrade. ParseTrade consumes that
 * row's child elements, builds the trade, and reports failures through the context stored by
 * Initialize, so Initialize must run before any import. Futures multipliers come from
 * FutureContracts. On the first lookup it loads an embedded CSV into a static list that all later
 * lookups share, and it also works out contract expiration dates from per-contract calculation
 * rules.
 */
using System;
using System.Collections.Generic;
using PriraTor.Plugin.Import;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Reflection;

namespace BrimeTra
{
    public partial class BrimeTra :IImportPlugin
    {
       /// <summary>
       /// Pairs of description and pattern are separated by bars; XML files come first, so they are
       /// the dialog's default choice.
       /// </summary>
       private const string _XmlDialogFilter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
       /// <summary>
       /// Set by Initialize and used only by ParseTrade to report warnings and errors; it stays
       /// null until Initialize runs.
       /// </summary>
       private ImportContext _Services;


       #region IImportPlugin Members
       public void Initialize(ImportContext services)
       {
          // we store the service references locally
           _Services = services;
       }

       public void Destruct()
       {
       }

       public string ShortDestription
       {
          // short description should reflect the purpose of the plugin
          get { return "BrimeTra"; }
       }

       public string ID
       {
          // ID should be unique, as ID will be stored with each trading journal entry that is generated,
          // it should not contain illegal characters, those are, \ / : * ? " < > |
          get { return "BrimeTra"; }
       }

       public string FirstButtonText
       {
          // the button captions are given by short descriptions of the plugin functions
          get { return "Import XML"; }
       }

       public string SecondButtonText
       {
          // here it's empty, because no second function is available
          get { return ""; }
       }

       public string ThirdButtonText
       {
          // here it's also empty
          get { return ""; }
       }

       public bool FirstButtonEnabled
       {
          get { return true; }
       }

       public bool SecondButtonEnabled
       {
          get { return false; }
       }

       public bool ThirdButtonEnabled
       {
          get { return false; }
       }

       public bool HasSetup
       {
          // indicates whether the plugin has a setup menu entry
          get { return false; }
       }

       public void ShowSetup()
       {
       }

       /// <summary>
       /// Returns one Statement per selected file, in the order the dialog lists them, or an empty
       /// list when the dialog is cancelled; the button argument is never read, as only the first
       /// button is enabled.
       /// </summary>
       public List<Statement> DoImport(ImportContext importContext, ImportButton buttonClicked)
       {
          // opens a dialog that allows the user to select files from which statements are generated
          List<Statement> Statements = new List<Statement>();

          using (OpenFileDialog ofd = new OpenFileDialog())
          {
             // we allow to select several files at once
             ofd.Multiselect = true;
             ofd.Filter = _XmlDialogFilter;

             // The dialog is shown through the feedback service; any result other than OK leaves
             // the list empty.
             if (importContext.FeedbackService.ShowDialog(ofd) == DialogResult.OK)
             {
                foreach (string fileName in ofd.FileNames)
                {
                   // Only the underlying stream is passed on, and disposing the reader at the end
                   // of this block also closes that stream, so ParseXml must finish reading before
                   // it returns.
                   using (StreamReader sr = new StreamReader(fileName))
                   {
                      Statements.Add(ParseXml(sr.BaseStream));
                   }
                }
             }
          }

          return Statements;
       }

       #endregion

       /// <summary>
       /// Builds one Statement from a whole file; rows that ParseTrade rejects come back as null
       /// and are dropped, so a file with some bad rows still yields a statement with the remaining
       /// trades.
       /// </summary>
       private Statement ParseXml(Stream stream)
       {
          Statement statement = new Statement();
          XmlTextReader xmlReader = new XmlTextReader(stream);
          // Clearing the resolver stops the reader from fetching any external DTD or entity the
          // file refers to.
          xmlReader.XmlResolver = null;
          while (xmlReader.Read())
          {
             // ParseTrade reads forward to this row's end tag, so when it returns this loop
             // resumes after the row and never sees the row's children.
             if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "NewRow")
             {
                Statement.Trade trade = ParseTrade(xmlReader);
                if (trade != null)
                {
                   statement.Trades.Add(trade);
                }
             }
          }

          return statement;
       }

       /// <summary>
       /// Flattens the row into a map from element name to text and then parses the fields; a
       /// missing key or unparsable number throws, is caught below and reported, and turns into a
       /// null, so only this row is lost.
       /// </summary>
       private Statement.Trade ParseTrade(XmlTextReader xmlReader)
       {
          try
          {
             Dictionary<string, string> dictionary = new Dictionary<string, string>();
             string nodeName = "";
             // Only the most recent start tag name is kept, so nested elements are flattened, a
             // repeated name keeps the last text seen, and an empty element adds no entry.
             while (xmlReader.Read())
             {
                if (xmlReader.NodeType == XmlNodeType.Element)
                    nodeName = xmlReader.Name;
                if (xmlReader.NodeType == XmlNodeType.Text)
                    dictionary[nodeName] = xmlReader.Value;
                // Stops at this row's own end tag, leaving the reader positioned for ParseXml to
                // continue.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "NewRow")
                    break;
             }

             Statement.InstrumentBase.TradeType trType = Statement.InstrumentBase.TradeType.Stock;
             // Only the account type marks a futures trade; every other row starts as stock and
             // may become an option below.
             if (dictionary["AccountTypeDescription"] == "Futures")
             {
                trType = Statement.InstrumentBase.TradeType.Future;
             }

             Statement.InstrumentBase.OptType optType = Statement.InstrumentBase.OptType.Na;
             decimal optStrike = 0;
             DateTime optExpiration = DateTime.MaxValue;

             string cusip = dictionary["CUSIPSymbol"];
             // Date and time are joined with a space so the time can be tried first with seconds
             // (HHmmss) and then without them.
             string ts = dictionary["TradeDate"] + " " + dictionary["ExecutionTime"];

             DateTime tradeDate;
             // If both formats fail, TryParseExact leaves tradeDate at DateTime.MinValue, and the
             // trade is still created with that date.
             if (!DateTime.TryParseExact(ts, "MM/dd/yyyy HHmmss", _Culture, DateTimeStyles.NoCurrentDateDefault, out tradeDate))
             {
                DateTime.TryParseExact(ts, "MM/dd/yyyy HHmm", _Culture, DateTimeStyles.NoCurrentDateDefault, out tradeDate);
             }
             string symbol = dictionary["ShortDescription"];
             decimal amount = decimal.Parse(dictionary["Quantity"], _Culture);
             decimal price = decimal.Parse(dictionary["Price"], _Culture);
             decimal commission = decimal.Parse(dictionary["CommissionGrossCalculated"], _Culture);
             decimal otherCommission = decimal.Parse(dictionary["OtherCommission"], _Culture);
             string soure = dictionary["CurrencyCode"];
             string tradeNum = dictionary["TradeNumber"];
             decimal netAmount = decimal.Parse(dictionary["NetAmount"], _Culture);
             decimal multiplier = 1;
             string bs = dictionary["BuySellCode"];

             if (trType != Statement.InstrumentBase.TradeType.Future)
             {
                // The multiplier is recovered from the cash amounts: quantity 1, price 2.00, net
                // amount 199 and commissions 1 give 200 / 2 = 100. Only the magnitude is used
                // later, and a zero quantity or price throws DivideByZeroException, which the
                // general handler reports.
                multiplier = (netAmount + commission + otherCommission) / (amount * price);
                // parse option
                Match op = _OptionPattern.Match(symbol);
                // A description made of a ticker, a date part of four digits, a word and a number,
                // then C or P, an at sign and the strike, marks an option.
                if (op.Success)
                {
                   trType = Statement.InstrumentBase.TradeType.Option;
                   optType = op.Groups["CP"].Value == "C" ? Statement.InstrumentBase.OptType.Call : Statement.InstrumentBase.OptType.Put;
                   // When a parse fails, TryParse sets the expiration to DateTime.MinValue and the
                   // strike to zero, replacing the defaults set above.
                   DateTime.TryParse(op.Groups["expirationDate"].Value, _Culture, DateTimeStyles.None, out optExpiration);
                   decimal.TryParse(op.Groups["strike"].Value, NumberStyles.Number, _Culture, out optStrike);
                }
             }
             else
             {
                // The last two characters of the CUSIP symbol are dropped and the rest is matched
                // by prefix against the contract list; a symbol shorter than two characters throws
                // and is reported as an import problem.
                string ticker = cusip.Remove(cusip.Length - 2);
                // An unknown root raises UnknownTickerException, which is reported only as a
                // warning.
                FutureContracts.Contract contract = FutureContracts.GetContractInformation(ticker);
                multiplier = contract.Multiplier;
             }

             // Both commissions are summed and always stored as a negative amount, and the
             // currency argument is fixed as USD.
             Statement.Trade trade = new Statement.Trade(tradeDate
                , cusip
                , symbol
                , amount
                , Math.Abs(multiplier)
                , price
                , "USD"
                , trType, ""
                , Math.Abs(commission + otherCommission) * -1
                , bs
                , optExpiration
                , optType
                , optStrike
                , tradeNum);

             return trade;
          }
          catch (UnknownTickerException ex)
          {
             // Unknown futures roots are reported at warning level, and the row is skipped.
             _Services.FeedbackService.AddStatusText(ex.Message, MessageType.Warning);
             return null;
          }
          catch (Exception ex)
          {
             // Any other failure, such as a missing field or a bad number, is reported as an
             // error, and only this row is skipped.
             _Services.FeedbackService.AddStatusText("Import problem: " + ex.Message, MessageType.Error);
             return null;
          }
       }

       /// <summary>
       /// Has the named groups ticker, expirationDate, CP and strike; only expirationDate and
       /// strike are read, and strike takes everything up to the next whitespace.
       /// </summary>
       private Regex _OptionPattern = new Regex(@"(?<ticker>\w+)\s(?<expirationDate>\d{4}\s\w+\s\d+)\s(?<CP>C|P)\s@\s(?<strike>\S+)");
       /// <summary>
       /// A fixed culture for the trade date formats keeps date parsing independent of the
       /// machine's regional settings.
       /// </summary>
       private CultureInfo _Culture = new CultureInfo("en-US");


       /// <summary>
       /// Raised by FutureContracts when no contract prefix matches, so ParseTrade can tell it
       /// apart from other failures.
       /// </summary>
       public class UnknownTickerException : Exception
       {
          public UnknownTickerException(string message) : base(message) { }
       }


      /// <summary>
      /// Helper class defines information about expiration dates of futures contracts
      /// </summary>
      public static partial class FutureContracts
      {
         /// <summary>
         /// Loaded by the first GetContractInformation call and shared by all callers afterwards;
         /// null means not loaded yet, and an empty list means the resource was missing.
         /// </summary>
         private static List<Contract> _contracts = null;

         /// <summary>
         /// Multipliers in the CSV are read with this culture, so they must use a dot as the
         /// decimal separator.
         /// </summary>
         private static readonly CultureInfo _Culture = new CultureInfo("en-US");
         
         /// <summary>
         /// Returns the first contract whose ticker is a prefix of the given root, so CSV order
         /// decides overlaps: a shorter ticker listed earlier wins over a longer one that starts
         /// with it.
         /// </summary>
         public static Contract GetContractInformation (string ticker)
         {
            if (_contracts == null)
            {
               LoadConstractDefinitions();
            }

            foreach (Contract contract in _contracts)
            {
               if (ticker.StartsWith(contract.Ticker))
               {
                  return contract;
               }
            }

            // Also reached on every lookup when the embedded resource is missing, because the list
            // is then empty.
            throw new UnknownTickerException("Unknown ticker: " + ticker);
         }

         /// <summary>
         /// Expects a header line, then rows of ticker, multiplier, description, exchange and
         /// expiration method, with an optional sixth column for the bond quote; blank lines are
         /// skipped, and a row with fewer than five columns throws.
         /// </summary>
         private static void LoadConstractDefinitions()
         {
            _contracts = new List<Contract>();

            Assembly exAssembly = Assembly.GetExecutingAssembly();
            Stream contractData =  exAssembly.GetManifestResourceStream("BrimeTra.FuturesContractsData.csv");
            // Returning here leaves the empty list in place, so later calls do not retry the load.
            if (contractData == null) return;

            using (StreamReader sr = new StreamReader(contractData))
            {
               sr.ReadLine(); //skip one line
               string line;
               string[] lineArray;
               while ((line = sr.ReadLine()) != null)
               {
                  if (line != String.Empty)
                  {
                     lineArray = line.Split(',');
                     Contract contract = new Contract();
                     contract.Ticker = lineArray[0];
                     contract.Multiplier = decimal.Parse(lineArray[1], _Culture);
                     contract.Description = lineArray[2];
                     contract.Exchange = lineArray[3];
                     contract.Method = lineArray[4];
                     contract.BondQuote = 1;
                     // A row with exactly six columns replaces the default of 1; if that value is
                     // not an integer, TryParse sets it to 0.
                     if (lineArray.Length == 6)
                     {
                        int bondQuote = 1;
                        int.TryParse(lineArray[5], out bondQuote);
                        contract.BondQuote = bondQuote;
                     }
                     _contracts.Add(contract);
                  }
               }
            }
         }

         /// <summary>
         /// Maps a calculation method to one of the date helpers below for the given contract
         /// month; Na and any unlisted value fall through to DateTime.MaxValue. Errors from the
         /// helpers, such as an invalid month or year, are rethrown with the ticker in the message,
         /// and the message is the only use of the ticker.
         /// </summary>
         public static DateTime GetExpirationDate(string ticker, int month, int year, ExpCalcMethod calcMethod)
         {
            try
            {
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
                     // Finds the third Wednesday and steps back two calendar days, so a third
                     // Wednesday on the 17th gives the 15th.
                     return ThDayOfWeek(year, month, 3, DayOfWeek.Wednesday).AddDays(-2);
               }
            }
            catch(Exception ex)
            {
               throw new Exception("Unable to get expiration date for ticker: " + ticker + " reason: " + ex.Message);
            }
            return DateTime.MaxValue;
         }

         /// <summary>
         /// Counts weekdays forward from the 1st and returns the tenth, with weekends as the only
         /// skipped days; for a month starting on a Monday the weekdays are 1 to 5 and 8 to 12,
         /// giving the 12th.
         /// </summary>
         private static DateTime TenthBusinessDay(int year, int month)
         {
            int index = 1;
            int count = 0;
            DateTime result;
            do
            {
               result = new DateTime(year, month, index);
               index++;
               if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
               {
                  count++;
               }
            } while (count != 10);

            return result;
         }

         /// <summary>
         /// Walks back from the last day of monthCode counting weekdays, the starting day included,
         /// and returns the day where the count reaches dayBefore; dayBefore 1 gives the last
         /// weekday and 3 gives the third weekday from the end. With priorMonth set, the walk starts
         /// from the last day of the month before monthCode.
         /// </summary>
         private static DateTime DaysBeforeMethod(int year, int monthCode, bool priorMonth, int dayBefore)
         {
            DateTime result = DateTime.MaxValue;

            int day = DateTime.DaysInMonth(year, monthCode);
            int month = 0;
            if (priorMonth)
            {
               month = -1;
            }

            int businessDay = 0;
            DateTime date;
            do
            {
               date = new DateTime(year, monthCode, 1).AddMonths(month + 1).AddDays(day - 1 - DateTime.DaysInMonth(year, monthCode));
               if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
               {
                  businessDay++;
               }
               day--;
            } while (businessDay != dayBefore);
            result = date;

            return result;
         }

         /// <summary>
         /// Finds the first day of the month that falls on dayOfWeek and adds whole weeks; if the
         /// 3rd is the first Friday, weekCount 3 gives 3 + 14, the 17th. A weekCount that passes
         /// the month end throws from the DateTime constructor.
         /// </summary>
         private static DateTime ThDayOfWeek(int year, int monthCode, int weekCount, DayOfWeek dayOfWeek)
         {
            DateTime result = DateTime.MaxValue;

            int day = 1;

            while (true)
            {
               result = new DateTime(year, monthCode, day);
               if (result.DayOfWeek == dayOfWeek)
               {
                  result = new DateTime(year, monthCode, day + (weekCount - 1) * 7);
                  break;
               }
               day++;
            }

            return result;
         }

         /// <summary>
         /// Scans every day and overwrites the result at each Thursday, so the last Thursday seen
         /// is returned.
         /// </summary>
         private static DateTime LastThursday(int year, int month)
         {
            DateTime result = DateTime.MaxValue;
            for (int i = 1; i <= DateTime.DaysInMonth(year, month); i++)
            {
               DateTime dt = new DateTime(year, month, i);
               if (dt.DayOfWeek == DayOfWeek.Thursday)
               {
                  result = dt;
               }
            }

            return result;
         }

         /// <summary>
         /// Returns the 14th, or the nearest weekday before it when the 14th falls on a weekend; a
         /// Sunday 14th gives Friday the 12th.
         /// </summary>
         private static DateTime PriorFifthTeen(int year, int monthCode)
         {
            DateTime result = DateTime.MaxValue;

            int day = 14;

            while (true)
            {
               result = new DateTime(year, monthCode, day);
               if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
               {
                  break;
               }
               day--;
            }

            return result;
         }

         /// <summary>
         /// Starts at the 25th of the month before monthCode and walks back until four weekdays are
         /// counted, the 25th included when it is a weekday; if the 25th is a Wednesday, the result
         /// is Friday the 20th.
         /// </summary>
         private static DateTime ThirdBusinessDayPrior25(int year, int monthCode)
         {
            DateTime result = DateTime.MaxValue;

            int day = 25;

            int count = 0;
            while (true)
            {
               result = new DateTime(year, monthCode, day).AddMonths(-1);
               if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
               {
                  count++;
               }
               if (count == 4)
               {
                  break;
               }
               day--;
            }

            return result;
         }

         /// <summary>
         /// Returns the 15th, or the nearest weekday before it when the 15th is on a weekend; the
         /// counter stops at the first weekday found.
         /// </summary>
         private static DateTime FirstBusinessDayPrior16(int year, int monthCode)
         {
            DateTime result = DateTime.MaxValue;

            int day = 15;

            int count = 0;
            while (true)
            {
               result = new DateTime(year, monthCode, day);
               if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
               {
                  count++;
               }
               if (count == 1)
               {
                  break;
               }
               day--;
            }

            return result;
         }

         /// <summary>
         /// Finds the month's last weekday, then steps back one day at a time until dayCount more
         /// weekdays have passed, not counting the starting day; if the last weekday is Friday the
         /// 30th, a count of 8 gives Tuesday the 20th.
         /// </summary>
         private static DateTime ThBusinessDaysPriorMonthLastBusinessDay(int year, int month, int dayCount)
         {
            //start from the last month day
            DateTime dt = new DateTime(year, month, DateTime.DaysInMonth(year, month));

            while (true)
            {
               if (dt.DayOfWeek != DayOfWeek.Saturday && dt.DayOfWeek != DayOfWeek.Sunday)
               {
                  break;
               }
               dt = dt.AddDays(-1 );
            }

            int i = 0;
            do
            {
               dt = dt.AddDays(-1);
               if (dt.DayOfWeek != DayOfWeek.Saturday && dt.DayOfWeek != DayOfWeek.Sunday)
               {
                  i++;
               }
            } while (i != dayCount);

            return dt;
         }
      }
   }
}
