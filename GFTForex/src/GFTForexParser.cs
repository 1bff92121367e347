/*
 * Turns statement HTML into a Statement through HtmlAgilityPack. Both public methods flatten line
 * breaks and whitespace first so that walking by sibling and child index meets only elements.
 * Parse then goes down a fixed path to the first table and finds the report sections in page
 * order. Account info comes first, then rates, cash rows and conversion rows, and trading activity
 * is read only after the rates are sorted by date. ParseUserActivityLog finds nested divs by id
 * and turns stop-order rows into orders. A nested handler loads contract definitions from an
 * embedded CSV once into static maps and resolves row symbols to instruments.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PriraTor.Plugin.Import;
using System.Windows.Forms;
using System.IO;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Model;
using System.Globalization;
using HtmlAgilityPack;


namespace GFTForex
{
  #region GFTForexParser
 public class GFTForexParser
 {
   private ImportContext _Context;
   /// <summary>
   /// Shared by both public methods; each call replaces its content with LoadHtml, so nodes from an
   /// earlier call are not reused.
   /// </summary>
   HtmlAgilityPack.HtmlDocument _WebBrowser = new HtmlAgilityPack.HtmlDocument();
   /// <summary>
   /// A fixed culture makes dates and numbers parse the same way on any machine's regional
   /// settings.
   /// </summary>
   CultureInfo _Culture = new CultureInfo(1033);
   /// <summary>
   /// Account id is the digits after the last ": " that is followed by digits and ", ", and
   /// currency is the last three word characters; "Account: 12345, Sample USD" gives 12345 and USD.
   /// </summary>
   static Regex _AccountParse = new Regex(".*:\\s(?<accountid>\\d+),\\s.*(?<currency>\\w{3})");
   /// <summary>
   /// "Period: 1/1/2010 (a) - 1/31/2010 (b)" gives start "1/1/2010" and end "1/31/2010": each date
   /// runs up to the " (" after it.
   /// </summary>
   static Regex _AccountDate = new Regex(".*:\\s(?<startDate>.*)\\s\\(.*-\\s(?<endDate>.*)\\s\\(");
   /// <summary>
   /// "Financing 98765 on EURUSD, Price 1.3, E-rate: 1.25" gives ticket 98765, instrument EURUSD
   /// (the word before ", Price") and rate 1.25.
   /// </summary>
   static Regex _FinancingPattern = new Regex(".*\\s(?<ticket>\\d+)\\s.*\\s(?<instrument>.*),\\sPrice.*E-rate:\\s(?<rate>.*)");
   /// <summary>
   /// Takes the last three word characters after a ", ", as in "Rate, EUR" giving EUR.
   /// </summary>
   static Regex _ConversionRatePattern = new Regex(".*,\\s(?<currency>\\w{3})");
   /// <summary>
   /// Matches only descriptions containing STOP; "STOP Sell 1 XYZ.cfd @ 123.45" gives ticker
   /// "XYZ.cfd" and price 123.45, the price always ending in a digit.
   /// </summary>
   static Regex _OrderPattern = new Regex(".*STOP.*\\s(?<ticker>.*)\\s\\@\\s(?<price>[0-9.,]+[0-9])");

   #region construction
   public GFTForexParser(ImportContext context)
   {
     _Context = context;
   }
   #endregion

   #region public functions
   public Statement Parse(string data)
   {
     Statement statement = new Statement();
     statement.HasFXTrades = true;
     
     // Line breaks are removed, every whitespace run becomes one space, and spaces between tags
     // are dropped. Without this, whitespace text nodes would sit between elements and shift every
     // FirstChild, NextSibling and ChildNodes index used below.
     data = data.Replace("\n", "");
     data = data.Replace("\r", "");

     data = Regex.Replace(data, @"\s+", " ", RegexOptions.Singleline);
     data = Regex.Replace(data, @"\>\s+\<", "><", RegexOptions.Singleline);

     // Entities are decoded before loading so cell InnerText holds plain characters that the
     // number and date parsers accept.
     _WebBrowser.LoadHtml(HtmlEntity.DeEntitize(data));

     HtmlNode firstNode = _WebBrowser.DocumentNode;
     // Parse expects this exact nesting, with the content four LastChild levels down; it has no
     // null checks, so another layout throws instead of returning null.
     HtmlNode root = firstNode.LastChild.LastChild.LastChild.LastChild;
     HtmlNode start = GetNextTable(root.FirstChild);

     // Each search starts after the previous match, so the sections must appear in this order:
     // positions, activity, deposits/financing, conversion activity, then the report-columns
     // block.
     HtmlNode positionsNode = GetNextElementWith(start, "div", "class", "report-table");
     HtmlNode activityNode = GetNextElementWith(positionsNode.NextSibling, "div", "class", "report-table");
     HtmlNode depositsFinancingNode = GetNextElementWith(activityNode.NextSibling, "div", "class", "report-table");
     HtmlNode conversionActivityNode = GetNextElementWith(depositsFinancingNode.NextSibling, "div", "class", "report-table");
     HtmlNode conversionRatesNode = GetNextElementWith(conversionActivityNode.NextSibling, "div", "class", "report-columns");

     // The third child of the report-columns block holds the table of closing conversion rates.
     HtmlNode conversionRateContainerNode = conversionRatesNode.ChildNodes[2];

     // Account info must come first: ParseConversionRates dates its rates with EndDate, and
     // ParseDepositsFinancing gives deposits the BaseCurrency.
     ParseAccountInfo(statement, start);
     ParseConversionRates(statement, conversionRateContainerNode);
     ParseDepositsFinancing(statement, depositsFinancingNode);
     ParseConversionActiviy(statement, conversionActivityNode);
     ParseOpenPositions(statement, positionsNode);

     /// Need to sort these by date before we parse the activity otherwise we dont get the right exchange rates.
     statement.ConversionRates.Sort(new Comparison<Statement.ConversionRate>((x, y) => { return x.Date.CompareTo(y.Date); }));
     
     ParseTradingActivity(statement, activityNode);
     
     return statement;
   }

   public Statement ParseUserActivityLog(string data)
   {
     Statement statement = new Statement();
     statement.HasFXTrades = true;

     data = data.Replace("\n", "");
     data = data.Replace("\r", "");

     data = Regex.Replace(data, @"\s+", " ", RegexOptions.Singleline);
     data = Regex.Replace(data, @"\>\s+\<", "><", RegexOptions.Singleline);

     _WebBrowser.LoadHtml(HtmlEntity.DeEntitize(data));

     HtmlNode firstNode = _WebBrowser.DocumentNode;
     // The activity log sits two LastChild levels down; each lookup below reports an unknown
     // format and returns null if a level is missing.
     HtmlNode root = firstNode.LastChild.LastChild;
     if (root == null)
     {
       _Context.FeedbackService.AddStatusText(SR.UnknownStatementFormat, MessageType.Error);
       return null;
     }
     
     HtmlNode userReports = GetNextElementWith(root.FirstChild, "div", "id", "user-reports");
     if (userReports == null)
     {
       _Context.FeedbackService.AddStatusText(SR.UnknownStatementFormat, MessageType.Error);
       return null;
     }
     
     HtmlNode reports = GetNextElementWith(userReports.FirstChild, "div", "id", "reports");
     if (reports == null)
     {
       _Context.FeedbackService.AddStatusText(SR.UnknownStatementFormat, MessageType.Error);
       return null;
     }
     
     HtmlNode reportTable = GetNextElementWith(reports.FirstChild, "div", "class", "report-table");
     if (reportTable == null)
     {
       _Context.FeedbackService.AddStatusText(SR.UnknownStatementFormat, MessageType.Error);
       return null;
     }

     ParseActivity(statement, reportTable);

     return statement;
   }
   #endregion

   #region private functions
   /// <summary>
   /// Rows start at the second child of the table, skipping the header row. The do/while loop
   /// expects at least one data row. Column 0 is the date, 1 the activity text and 4 the
   /// description. Only rows whose description matches the stop pattern become orders, each with
   /// quantity 1, type STP, the activity text as its action and an expiry of December 31 of the
   /// current year.
   /// </summary>
   private void ParseActivity(Statement statement, HtmlNode start)
   {
     HtmlNode tableBody = start.FirstChild.FirstChild.NextSibling;

     do
     {
       DateTime date = DateTime.Parse(tableBody.ChildNodes[0].InnerText, _Culture);
       string activity = tableBody.ChildNodes[1].InnerText;
       string description = tableBody.ChildNodes[4].InnerText;

       Match m = _OrderPattern.Match(description);
       if (m.Success)
       {
         InstrumentBase instrument = GFTInstrumentHandler.GetInstrument(m.Groups["ticker"].Value);
         if (instrument != null)
         {
           decimal price = decimal.Parse(m.Groups["price"].Value, _Culture);
           Statement.Order order = new Statement.Order(date, instrument.Ticker, instrument.Name, 1.0m, instrument.Multiplier, instrument.Currency, 
             instrument.Type, "GFT", instrument.ExpirationDate, instrument.OptionType, instrument.Strike, activity, 
             Statement.Order.OrdrType.STP, price, new DateTime(DateTime.Now.Year, 12, 31), "");
           statement.Orders.Add(order);
         }
         else
         {
           // An unknown ticker adds only a warning, and the row is skipped.
           _Context.FeedbackService.AddStatusText(SR.UnknownInstrument + ": " + m.Groups["ticker"].Value, MessageType.Warning);
         }
       }
       tableBody = tableBody.NextSibling;

     } while (tableBody != null);
   }
   private void ParseAccountInfo(Statement statement, HtmlNode start)
   {
     // The account line is the first nested div of the header table, and the period line below is
     // its second child.
     string accountLine = start.FirstChild.FirstChild.FirstChild.FirstChild.InnerText; // First <div> starting from this tag

     Match m = _AccountParse.Match(accountLine);

     if (m.Success)
     {
       statement.AccountID = m.Groups["accountid"].Value;
       statement.BaseCurrency = m.Groups["currency"].Value;
     }
     else
     {
       // On a failed match AccountID and BaseCurrency keep their defaults and parsing goes on.
       _Context.FeedbackService.AddStatusText(SR.UnableToParseAccountInfo, MessageType.Warning);
     }

     string periodLine = start.FirstChild.FirstChild.FirstChild.ChildNodes[1].InnerText;

     m = _AccountDate.Match(periodLine);
     if (m.Success)
     {
       statement.StartDate = DateTime.Parse(m.Groups["startDate"].Value, _Culture);
       statement.EndDate = DateTime.Parse(m.Groups["endDate"].Value, _Culture);
     }
     else
     {
       _Context.FeedbackService.AddStatusText("Unable to parse account dates", MessageType.Warning);
       return;
     }
   }

   void ParseOpenPositions(Statement statement, HtmlNode start)
   {
     HtmlNode tableRow = start.FirstChild.FirstChild.NextSibling;

     while (tableRow != null)
     {
       if (tableRow.ChildNodes.Count > 6)
       {
         string sOpenPrice = tableRow.ChildNodes[5].InnerText;
         string sMarketPrice = tableRow.ChildNodes[6].InnerText;
       }
       tableRow = tableRow.NextSibling;
     }
   }

   /// <summary>
   /// Builds one trade per row with more than nine cells. Column 0 is the time, 4 the signed
   /// amount, 5 the symbol, 6 the price and 9 the balance, and column 8 goes through ParseAmount as
   /// the commission. A row with a transaction id in column 1 opens a trade. A blank column 1
   /// closes the trade read just before it: after "123456_open", the closing row gets
   /// "123456_close", with OpenTransactionID "123456_open".
   /// </summary>
   private void ParseTradingActivity(Statement statement, HtmlNode start)
   {
     // Holds the trade added last; a closing row links to it.
     Statement.Trade trade = null;

     HtmlNode tableRow = start.FirstChild.FirstChild.NextSibling;

     while (tableRow != null)
     {
       bool isClosing = false;

       if (tableRow.ChildNodes.Count > 9)
       {
         DateTime reportDateTime = DateTime.Parse(tableRow.ChildNodes[0].InnerText, _Culture);
         string activityType = tableRow.ChildNodes[1].InnerText; // This row is blank on a closing trade otherwise has the trans id
         /// sometimes the activityType is not there but the amount still comes through. 
         string description = tableRow.ChildNodes[3].InnerText;
         string dealAmountOrigin = tableRow.ChildNodes[4].InnerText;
         decimal dealAmount = ParseAmount(dealAmountOrigin);
         InstrumentBase instrument = GFTInstrumentHandler.GetInstrument(tableRow.ChildNodes[5].InnerText);
         if (instrument == null)
         {
           _Context.FeedbackService.AddStatusText(SR.UnknownInstrument + ": " + tableRow.ChildNodes[5].InnerText, MessageType.Warning);
           tableRow = tableRow.NextSibling;
           continue;
         }
         decimal price = decimal.Parse(tableRow.ChildNodes[6].InnerText, _Culture);
         string exchangerateOrigin = tableRow.ChildNodes[8].InnerText;
         decimal commission = ParseAmount(exchangerateOrigin);
         string balanceOrigin = tableRow.ChildNodes[9].InnerText;
         decimal balance = ParseAmount(balanceOrigin);

         string transactionID;
         if (activityType == "")
         {
           if (trade == null)
           {
             // A closing row with no earlier trade in the table has nothing to pair with and is
             // skipped.
             tableRow = tableRow.NextSibling;
             continue;
           }
           // Splitting at '_' keeps the same prefix when blank rows follow each other; each one
           // links to the trade right before it.
           transactionID = trade.TransactionID.Split('_')[0];
           transactionID += "_close";
           isClosing = true;
         }
         else
         {
           transactionID = activityType + "_open";
           isClosing = false;
         }

         // Rows with symbols unknown to GetInstrument were skipped above, so instrument is set
         // here.
         Statement.Trade t = new Statement.Trade(reportDateTime, instrument.Ticker, instrument.Name, dealAmount, instrument.Multiplier, price, instrument.Currency, 
           instrument.Type, "GFT", commission, "", transactionID);
         t.UnderlyingSymbol = instrument.UnderlyingSymbol;
         t.DownloadSymbol = instrument.DownloadSymbol;

         if (isClosing)
         {
           t.OpenTransactionID = trade.TransactionID;
         }
         trade = t;
         statement.Trades.Add(t);
       }
       tableRow = tableRow.NextSibling;
     }
   }

   /// <summary>
   /// Rows with more than six cells add a rate: column 0 is the date, 1 the currency and 5 the
   /// rate. They join the list before Parse sorts it by date.
   /// </summary>
   private void ParseConversionActiviy(Statement statement, HtmlNode start)
   {
     HtmlNode tableRow = start.FirstChild.FirstChild.NextSibling;

     while (tableRow != null)
     {
       if (tableRow.ChildNodes.Count > 6)
       {
         DateTime date = DateTime.Parse(tableRow.ChildNodes[0].InnerText, _Culture);
         string currency = tableRow.ChildNodes[1].InnerText;
         decimal rate = decimal.Parse(tableRow.ChildNodes[5].InnerText, _Culture);

         statement.ConversionRates.Add(new Statement.ConversionRate(currency, date, rate));
       }
       
       tableRow = tableRow.NextSibling;
     }
   }

   #region GFTInstrumentHandler
   /// <summary>
   /// Resolves statement symbols to instruments from contract definitions embedded in the assembly.
   /// The two static maps load on first use and then serve every parser instance.
   /// </summary>
   private class GFTInstrumentHandler
   {
     /// <summary>
     /// One row of the embedded instrument list; FuturesBased decides which of the two maps holds
     /// it.
     /// </summary>
     public class Contract
     {
       public Contract()
       {
       }
       public string Ticker { get; set; }
       public string Description { get; set; }
       public bool FuturesBased { get; set; }
       public string Currency { get; set; }
       public string DownloadSymbol { get; set; }
     }
     static Dictionary<string, Contract> _Contracts = null;
     static Dictionary<string, Contract> _FuturesContracts = null;

     /// <summary>
     /// The greedy ticker group takes everything before the last month letter and digit, so "ABH5"
     /// gives ticker "AB", month H and year 5.
     /// </summary>
     static Regex _FuturesPattern = new Regex(@"(?<ticker>.*)(?<month>[F|G|H|J|K|M|N|Q|U|V|X|Z])(?<year>[0-9])");

     /// <summary>
     /// Reads the embedded CSV after skipping its header line, along with blank lines and lines
     /// with an empty first field. Columns 0, 1, 2, 4 and 5 are ticker, description, currency, the
     /// "Y" futures flag and the download symbol; column 3 is not read. A repeated ticker replaces
     /// the earlier entry. If the resource is missing, both maps stay empty and every lookup
     /// returns null.
     /// </summary>
     static void LoadInstrumentDefinitions()
     {
       _Contracts = new Dictionary<string, Contract>();
       _FuturesContracts = new Dictionary<string, Contract>();

       System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("GFTForex.Instruments.Instruments.csv");

       if (s != null)
       {
         using (StreamReader reader = new StreamReader(s))
         {
           string data = reader.ReadLine(); // # header

           while ((data = reader.ReadLine()) != null)
           {
             // Loop through the string to parse each line
             if (data != string.Empty)
             {
               // Split the string with comma delimeter
               string[] items = data.Split(',');

               // if someone lazy has just copies the header line etc thenk
               if (items[0] != string.Empty)
               {
                 Contract contract = new Contract()
                 {
                   Ticker = items[0],
                   Description = items[1],
                   Currency = items[2],
                   FuturesBased = items[4] == "Y",
                   DownloadSymbol = items[5],
                 };

                 if (contract.FuturesBased)
                 {
                   _FuturesContracts[items[0]] = contract;
                 }
                 else
                 {
                   _Contracts[items[0]] = contract;
                 }
               }
             }
           }
         }
       }
     }
     /// <summary>
     /// Drops a trailing ".OQ" or ".N", so "XYZ.OQ" becomes "XYZ"; other symbols come back
     /// unchanged.
     /// </summary>
     static string GetDownloadSymbol(string symbol)
     {
       if (symbol.EndsWith(".OQ"))
       {
         return symbol.Remove(symbol.LastIndexOf(".OQ"));
       }
       if (symbol.EndsWith(".N"))
       {
         return symbol.Remove(symbol.LastIndexOf(".N"));
       }
       return symbol;
     }

     /// <summary>
     /// Futures are tried first against the raw symbol; plain contracts are looked up by the ticker
     /// without ".cfd". A futures key must be a prefix of the symbol and also equal the pattern's
     /// ticker group: with key "AB", "ABH5" matches, while "ABCH5" yields "ABC" and is rejected.
     /// The first matching key in map order wins. Matches keep type Stock and multiplier 1, and an
     /// unknown symbol returns null.
     /// </summary>
     public static InstrumentBase GetInstrument(string symbol)
     {
       string ticker = symbol;
       InstrumentBase instrument = new InstrumentBase();
       /// Default is stock - in future they may let us do CFDs on forex this would need to be changed to forex or cfd.
       instrument.Type = InstrumentType.Stock;
       /// For cfds where the instrument has cfd on the end gets stripped for us to look up.
       if (symbol.EndsWith(".cfd"))
       {
         // Removes the four characters of ".cfd", so "XYZ.cfd" is looked up as "XYZ".
         ticker = ticker.Remove(ticker.Length - 4);
       }

       // The maps load on the first lookup, so callers need no setup call.
       if (null == _Contracts || null == _FuturesContracts)
       {
         LoadInstrumentDefinitions();
       }

       foreach (string underlyingSymbol in _FuturesContracts.Keys)
       {
         if (symbol.StartsWith(underlyingSymbol))
         {
           Match match = _FuturesPattern.Match(symbol);
           if (match.Success)
           {
             string foundTicker = match.Groups["ticker"].Value;
             if (foundTicker == underlyingSymbol) /// This will get rid of stuff like RUSSELL2000
             {
               Contract contract = _FuturesContracts[underlyingSymbol];
               instrument.Currency = contract.Currency;
               instrument.Ticker = ticker; // include the month code and the year #
               instrument.UnderlyingSymbol = contract.Ticker;
               instrument.Name = contract.Description;
               // An empty download symbol in the CSV falls back to the ticker with its exchange
               // suffix removed.
               if (string.Empty == contract.DownloadSymbol)
               {
                 instrument.DownloadSymbol = GetDownloadSymbol(ticker);
               }
               else
               {
                 instrument.DownloadSymbol = contract.DownloadSymbol;
               }
               instrument.Multiplier = 1.0m;
               return instrument;
             }
           }
         }
       }

       if (_Contracts.ContainsKey(ticker))
       {
         Contract contract = _Contracts[ticker];
         instrument.Currency = contract.Currency;
         instrument.Ticker = ticker;
         instrument.UnderlyingSymbol = contract.Ticker;
         instrument.Name = contract.Description;
         if (string.Empty == contract.DownloadSymbol)
         {
           instrument.DownloadSymbol = GetDownloadSymbol(ticker);
         }
         else
         {
           instrument.DownloadSymbol = contract.DownloadSymbol;
         }
         instrument.Multiplier = 1.0m;
         return instrument;
       }
       return null;
     }
   }
   #endregion GFTInstrumentHandler

   /// <summary>
   /// Each row with at least two cells gives a currency, taken from the header in column 0, and a
   /// rate from column 1. The rate is dated with the statement EndDate. A row that fails to parse
   /// adds a warning and the loop goes on to the next row.
   /// </summary>
   private void ParseConversionRates(Statement statement, HtmlNode start)
   {
     HtmlNode tableRow = start.ChildNodes[1].FirstChild.FirstChild.NextSibling;

     while (tableRow != null)
     {
       try
       {
         if (tableRow.ChildNodes.Count > 1)
         {
           string header = tableRow.ChildNodes[0].InnerText;
           decimal conversionrate = decimal.Parse(tableRow.ChildNodes[1].InnerText, _Culture);

           Match m = _ConversionRatePattern.Match(header);
           if (m.Success)
           {
             statement.ConversionRates.Add(new Statement.ConversionRate(m.Groups["currency"].Value, statement.EndDate, conversionrate));
           }
         }
       }
       catch (Exception ex)
       {
         _Context.FeedbackService.AddStatusText("Unable to parse conversion rate: " + tableRow.InnerText + " " + ex.Message, MessageType.Warning);
       }
       tableRow = tableRow.NextSibling;

     }
   }

   /// <summary>
   /// Handles rows with more than two cells; a type containing "Deposit" becomes a base-currency
   /// deposit. A type containing "Financing" is matched for ticket, instrument and rate. It adds a
   /// rate for the instrument's currency at the row date and a position-opening cash entry whose
   /// amount is divided by that rate: "50.00 CR" at rate 1.25 gives 40. The entry's id is the
   /// ticket plus "_open".
   /// </summary>
   void ParseDepositsFinancing(Statement statement, HtmlNode start)
   {
     int TransactionId = 1;
     HtmlNode tableRow = start.FirstChild.FirstChild.NextSibling;

     while (tableRow != null)
     {
       if (tableRow.ChildNodes.Count > 2)
       {
         string origindate = tableRow.ChildNodes[0].InnerText;
         DateTime reportDateTime = DateTime.Parse(origindate, _Culture);
         string transType = tableRow.ChildNodes[1].InnerText;
         string amountOrigin = tableRow.ChildNodes[2].InnerText;
         decimal amount = ParseAmount(amountOrigin);

         if (transType.Contains("Deposit"))
         {
           Statement.CashTransaction deposit = new Statement.CashTransaction(reportDateTime, amount, CashTransactionType.Deposit, transType, statement.BaseCurrency, TransactionId);
           statement.CashTransactions.Add(deposit);
         }
         if (transType.Contains("Financing"))
         {
           Match m = _FinancingPattern.Match(transType);
           if (m.Success)
           {
             decimal decRate = 1;
             //for non USD we need to get the rate to usd
             if (decimal.TryParse(m.Groups["rate"].Value, System.Globalization.NumberStyles.Number, _Culture, out decRate))
             {
               InstrumentBase instrument = GFTInstrumentHandler.GetInstrument(m.Groups["instrument"].Value);
               if (instrument != null)
               {
                 statement.ConversionRates.Add(new Statement.ConversionRate(instrument.Currency, reportDateTime, decRate));
                 Statement.CashTransaction cashTransaction = new Statement.CashTransaction(reportDateTime, amount / decRate, CashTransactionType.ForexPosOpening, transType, instrument.Currency, decRate, false, instrument.Ticker, reportDateTime, m.Groups["ticket"].Value+"_open", origindate + transType);
                 statement.CashTransactions.Add(cashTransaction);
               }
               else
               {
                 // Financing rows whose instrument is unknown add only a warning.
                 _Context.FeedbackService.AddStatusText(SR.UnknownInstrument + ": " + m.Groups["instrument"].Value, MessageType.Warning);
               }
             }
             else
             {
               _Context.FeedbackService.AddStatusText(SR.UnableToParseLine + transType, MessageType.Warning);
             }

           }
         }
       }
       tableRow = tableRow.NextSibling;
     }
   }

   /// <summary>
   /// Expects a number, a space and a marker; "DB" makes the value negative, so "125.50 DB" gives
   /// -125.50, while any other marker keeps it positive. Text without a space has no second part
   /// and throws.
   /// </summary>
   decimal ParseAmount(string amountS)
   {
     decimal amount = 0.0m;
     string[] sString = amountS.Split(' ');
     amount = decimal.Parse(sString[0], _Culture);
     if (sString[1] == "DB") amount *= -1;
     return amount;
   }

   /// <summary>
   /// Checks the start node and then its following siblings, returning the first table or null;
   /// start must not be null.
   /// </summary>
   private HtmlNode GetNextTable(HtmlNode start)
   {
     HtmlNode node = start;
     do
     {
       if (node.Name == "table")
         return node;
       node = node.NextSibling;
     } while (node != null);
     return null;
   }
   /// <summary>
   /// Scans start and its following siblings for an element with this name whose attribute equals
   /// the value exactly. A class attribute holding several names therefore does not match one of
   /// them alone. Returns null when nothing matches.
   /// </summary>
   HtmlNode GetNextElementWith(HtmlNode start, string name, string key, string value)
   {
     HtmlNode node = start;
     do
     {
       if (node.Name == name)
       {
         foreach (HtmlAttribute attr in node.Attributes)
         {
           if (attr.Name == key && attr.Value == value)
           {
             return node;
           }
         }
       }
       node = node.NextSibling;
     } while (node != null);
     return null;
   }

   decimal GetConversionRate(Statement statement, string currency, DateTime date)
   {
     decimal rate = 1.0m;
     foreach (Statement.ConversionRate c in statement.ConversionRates)
     {
       if (c.Currency != currency)
       {
         continue;
       }

       // this shouldnt fight because we only have one rate for a date 
       if (c.Date == date)
       {
         return c.Value;
       }

       if (c.Date < date)
       {
         rate = c.Value;
       }

       if (rate == 1.0m && c.Date > date)
       {
         rate = c.Value;
       }
     }
     return rate;
   }
   #endregion
 }
#endregion
}
