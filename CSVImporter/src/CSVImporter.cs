/*
 * Turns the CSV files a user picks into Statement objects for the host. DoImport asks for files on
 * the UI thread, and for each file ImportFileAsStatement checks that the file can be opened,
 * offering a retry while it is locked, then ImportUsingCSVReader reads it row by row. Each row is
 * routed by its field count to one parser, which adds a trade, order, cash transaction or equity
 * value to the statement being filled. Parsers report a bad row and its reason through the
 * feedback service and return, so one bad row never stops the import. Every parser reads feedback
 * and base currency from the stored context, so it must be set first.
 */
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CSVImporter {

	/// <summary>
	/// Plugin definition for the csv import of Prirator.
	/// </summary>
	public class CSVImporter : IImportPlugin {
		/// <summary>
		/// Set by Initialize and again by every DoImport call; all parse methods use it for status
		/// messages and the base currency, so they must not run before one of those has stored it.
		/// </summary>
		private ImportContext context;

		#region IImportPlugin Members

		/// <summary>
		/// Constructor
		/// </summary>
		public CSVImporter() {
		}

		/// <summary>
		/// Initialize the plugin.
		/// </summary>
		/// <param name="services"></param>
		public void Initialize(ImportContext services) {
			this.context = services;
		}

		/// <summary>
		/// Destruct the plugin
		/// </summary>
		public void Destruct() {
		}

		/// <summary>
		/// The short description of this plugin.
		/// </summary>
		public string ShortDescription {
			get {
				// ShortDescription and ID use the same i.br code, so they always return the same
				// value.
				return i.br(-10868359);
			}
		}
		/// <summary>
		/// The ID of this plugin.
		/// </summary>
		public string ID {
			get {
				return i.br(-10868359);
			}
		}

		/// <summary>
		/// The text of the first button.
		/// </summary>
		public string FirstButtonText {
			get {
				// Only the first button is offered; the second and third have empty text and are
				// reported disabled below.
				return i.br(-10868480);
			}
		}

		/// <summary>
		/// The text of the second button.
		/// </summary>
		public string SecondButtonText {
			get {
				return string.Empty;
			}
		}

		/// <summary>
		/// The text of the third button.
		/// </summary>
		public string ThirdButtonText {
			get {
				return string.Empty;
			}
		}

		/// <summary>
		/// Is the first button enabled?
		/// </summary>
		public bool FirstButtonEnabled {
			get {
				return true;
			}
		}

		/// <summary>
		/// Is the second button enabled?
		/// </summary>
		public bool SecondButtonEnabled {
			get {
				return false;
			}
		}

		/// <summary>
		/// Is the third button enabled.
		/// </summary>
		public bool ThirdButtonEnabled {
			get {
				return false;
			}
		}

		/// <summary>
		/// Does the plugin class allow for a setup option. This allows the host to react properly.
		/// </summary>
		public bool HasSetup {
			get {
				return false;
			}
		}

		/// <summary>
		/// Should this object be shown in the host menus? This is a nice way to have a baseclass for
		/// specialized plugins.
		/// </summary>
		public bool Hidden {
			get {
				return false;
			}
		}

		/// <summary>
		/// Show the setup dialog.
		/// </summary>
		public void ShowSetup() {
		}

		/// <summary>
		/// Do the import. Called by the host application.
		/// </summary>
		/// <param name="services"></param>
		/// <param name="button"></param>
		/// <returns></returns>
		public List<Statement> DoImport(ImportContext services, ImportButton button) {
			// Replaces the context from Initialize, so the parsers always use the one that came
			// with this import call.
			this.context = services;

			List<Statement> retval = new List<Statement>();

			string[] SelectedFiles = null;
			// The file dialog must run on the UI thread; the delegate writes into the captured
			// local, which is read after the marshalled call has run.
			context.FeedbackService.MarshallToUIThread((Action)delegate {
				SelectedFiles = context.InteractionService.GetFilePathsToImport(button.FilenameFilter);
			});

			// Null means no files were chosen, and the method then returns an empty list.
			if (SelectedFiles != null) {
				foreach (string fileName in SelectedFiles) {
					// One statement per file, even when the user aborts on a locked file, since
					// that path returns an empty statement.
					retval.Add(ImportFileAsStatement(fileName));
				}
			}
			return retval;
		}

		/// <summary>
		/// Reads the file in csv format and returns the resulting statement.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private Statement ImportFileAsStatement(string fileName) {
			Statement statement = new Statement();

			// Are we allowed to access the file? Is it locked?
			bool retry = false;
			// Repeats the access test until it succeeds or the user declines to retry.
			do {
				try {
					// The reader is opened only to test access and is disposed at once; the real
					// read happens later in ImportUsingCSVReader. FileNotFoundException also
					// derives from IOException, so a missing file leads to the same prompt.
					using (StreamReader sr = new StreamReader(fileName)) {
						retry = false;
					}
				} catch (IOException) {
					// Only a Retry answer loops; any other answer leaves this method at once.
					if (context.FeedbackService.ShowMessage(i.br(-10868461), string.Empty, MessageBoxButtonsEx.AbortRetyClosePrimaryButton,
						MessageBoxIconEx.Warning) == DialogResultEx.Retry) {

						retry = true;
					} else {
						return statement;
					}
				}
			} while (retry == true);


			// Reached only after an open has succeeded; the file can still change or lock again
			// before this read.
			ImportUsingCSVReader(fileName,statement);
			return statement;
		}

		/// <summary>
		/// read statement using csvreader.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="statement">statement to fill</param>
		private void ImportUsingCSVReader(String fileName, Statement statement) {
			CSVReader csvFile = new CSVReader(new FileInfo(fileName));

			// The loop treats a null row as the end of the file.
			List<string> fields = csvFile.ReadRow();
			while (fields != null) {
				// Rows whose first field begins with either of two i.br values are skipped without
				// any message.
				if (!fields[0].StartsWith(i.br(-10868424)) && !fields[0].StartsWith(i.br(-10868284))) {
					// search for trades
					try {
						// The count decides the row type: 17 or more gives a trade, and only the
						// first 17 columns are read, so a 20-column row is still a trade. Exactly
						// 2, 6 or 10 give equity, cash and order rows, while for example 9 fields
						// fall through to the warning.
						if (fields.Count >= 17) {
							ParseTrade(fields, statement);
						} else if (fields.Count == 2) {
							// total equity ?
							ParseTotalEquity(fields, statement);
						} else if (fields.Count == 6) {
							// cash transaction ?
							ParseCashTransaction(fields, statement);
						} else if (fields.Count == 10) {
							// order ?
							ParseOrder(fields, statement);
						} else {
							// Unmatched rows are only reported as a warning and are not added to
							// the statement.
							context.FeedbackService.AddStatusText(i.br(-10868263) + CSVReader.PrintOutList(fields),MessageType.Warning);
						}
					} catch (Exception ex) {
						// The parse methods catch their own exceptions, so this catches only what
						// escapes them; either way the loop goes on to the next row.
						context.FeedbackService.AddStatusText(i.br(-10868227) + ex.Message, MessageType.Error);
						context.FeedbackService.AddStatusText(i.br(-10868343) + CSVReader.PrintOutList(fields), MessageType.Error);
					}
				}
				fields = csvFile.ReadRow();
			}
		}

		/// <summary>
		/// Gets a trade with 17 elements.
		/// </summary>
		/// <param name="elements"></param>
		/// <param name="statement"></param>
		public void ParseTrade(List<string> elements, Statement statement) {
			try {
				List<string> ValidationErrors = new List<string>();
				string comment = CSVReader.PrintOutList(elements);
				// A non-empty first column becomes the trade comment; otherwise the whole row, as
				// printed by PrintOutList, is used.
				if (elements[0] != string.Empty) {
					comment = elements[0];
				}
				DateTime DateOfAction = DateTime.Now;
				if (elements[1] != string.Empty) {
					// A date that cannot be parsed throws here at once, so the method's catch
					// reports that error and the missing-field errors gathered later are never
					// shown.
					DateOfAction = DateTime.Parse(elements[1]);
				} else {
					// Missing required fields are collected rather than thrown, so one message can
					// list all of them.
					ValidationErrors.Add(i.br(-10868284));
				}
				string ID = elements[2]; // THIS IS THE ID FIELD
				if (ID == string.Empty) {
					ValidationErrors.Add(i.br(-10868323));
				}
				string Description = elements[3];
				decimal Price = default(decimal);
				if (elements[4] != string.Empty) {
					// This plain parse uses the current culture's number style and rejects
					// currency symbols, while the cash value and fees below accept them.
					Price = decimal.Parse(elements[4]);
				} else {
					ValidationErrors.Add(i.br(-10868336));
				}
				decimal ActualCashValue = default(decimal);
				// With NumberStyles.Currency under a culture such as en-US, "($1,234.50)" parses
				// to -1234.50, so parentheses mark a negative cash value.
				if (elements[5] != string.Empty) {
					// Actual cash value of trade
					ActualCashValue = decimal.Parse(elements[5], NumberStyles.Currency);
				} else {
					ValidationErrors.Add(i.br(-10868319));
				}
				decimal ActualCashOfFees = default(decimal);
				if (elements[6] != string.Empty) { // costs
					// Fees are optional; a blank column leaves them at zero without a validation
					// error.
					ActualCashOfFees = decimal.Parse(elements[6], NumberStyles.Currency);
				}
				InstrumentType instrumentType = ParseInstrumentType(elements[7]);
				// Quantity is read only for futures, options, calls and puts; for every other type
				// column 8 is ignored and the quantity stays 1.
				decimal Quantity = decimal.One;
				if (instrumentType == InstrumentType.Future ||
						instrumentType == InstrumentType.Option ||
						instrumentType == InstrumentType.Call ||
						instrumentType == InstrumentType.Put) {
					// only certain types need a quantity
					if (elements[8] != string.Empty) {
						Quantity = decimal.Parse(elements[8]);
					} else {
						ValidationErrors.Add(i.br(-10868299));
					}
				}
				// The base currency and a rate of 1 apply unless columns 9 and 10 give other
				// values; each column is checked on its own.
				string currency = context.DatabaseService.GetBaseCurrency();
				decimal currencyRate = decimal.One;
				if (elements[10] != string.Empty) {
					currencyRate = decimal.Parse(elements[10]);
				}
				if (elements[9] != string.Empty) {
					currency = elements[9];
				}
				DateTime ExpirationDate =  DateTime.MaxValue;
				// Shares and forex always keep DateTime.MaxValue as the expiry, even when column
				// 11 holds a date.
				if (elements[11] != string.Empty && instrumentType != InstrumentType.Share && instrumentType != InstrumentType.Forex) {
					ExpirationDate = DateTime.Parse(elements[11]);
				}
				decimal StrikePrice = default(decimal);
				OptionType callput = OptionType.None;
				// Call/put and strike are read only when column 12 is non-empty and the type is an
				// option, call or put; an unrecognised column 12 value gives OptionType.None, but
				// the strike is still required.
				if (elements[12] != string.Empty) {
					if (instrumentType == InstrumentType.Option || instrumentType == InstrumentType.Call || instrumentType == InstrumentType.Put) {
						if (elements[12].ToLower() == i.br(-10868668) || elements[12].ToLower() == i.br(-10868647)) {
							callput = OptionType.Call;
						} else if (elements[12].ToLower() == i.br(-10868655) || elements[12].ToLower() == i.br(-10868633)) {
							callput = OptionType.Put;
						} else {
							callput = OptionType.None;
						}
						if (elements[13] != string.Empty) {
							StrikePrice = decimal.Parse(elements[13]);
						} else {
							ValidationErrors.Add(i.br(-10868609));
						}
					}
				}
                if (ValidationErrors.Count > 0)
				{
					// All gathered messages are joined into one exception, which this method's own
					// catch turns into status text.
					throw new Exception(i.br(-10868622) + string.Join(i.br(-10868693), ValidationErrors.ToArray()));
				}
				string tradeGroupID = string.Empty;
				if (elements[14] != string.Empty) {
					tradeGroupID = elements[14];
				}
				string ExecutionBroker = string.Empty;
				if (elements[15] != string.Empty) {
					ExecutionBroker = elements[15];
				}
				List<string> Tags = new List<string>();
				string sTags = elements[16];
				if (sTags != string.Empty) {
					try {
						// Split keeps empty entries, so "a;;b" gives three tags, the middle one
						// empty.
						Tags.AddRange(sTags.Split(new char[] { ';' }));
					} catch {
						Tags.Add(sTags);
					}
				}
				// The rate is recorded on the statement for this date and currency before the
				// trade itself is added.
				statement.SetCurrencyRate(DateOfAction, currency, currencyRate);

                Statement.Trade newTrade = new Statement.Trade(DateOfAction,ID,Description,Price,Quantity,ActualCashValue,currency,instrumentType,ExecutionBroker,ActualCashOfFees,tradeGroupID,ExpirationDate,callput,StrikePrice,comment);
				newTrade.ConversionRate = currencyRate;
				newTrade.Tags.AddRange(Tags);
				statement.Trades.Add(newTrade);
			} catch (Exception ex) {
				// A failed trade is reported as two error lines, the row and then the reason, and
				// nothing is added to the statement.
				context.FeedbackService.AddStatusText(i.br(-10868702) + CSVReader.PrintOutList(elements), MessageType.Error);
				context.FeedbackService.AddStatusText(i.br(-10868539) + ex.Message, MessageType.Error);
			}
		}

		/// <summary>
		/// Parses data for a new order
		/// </summary>
		/// <param name="elements"></param>
		/// <param name="statement"></param>
		private void ParseOrder(List<string> elements, Statement statement) {
			try {
				// A row with both code and order side blank is skipped without a message.
				if (elements[1] == string.Empty && elements[2] == string.Empty) {
					return;
				}
				List<string> ValidationErrors = new List<string>();
				string comment = CSVReader.PrintOutList(elements);

				DateTime DateOfAction = DateTime.Now;
				if (elements[0] != string.Empty) {
					DateOfAction = DateTime.Parse(elements[0]);
				} else {
					ValidationErrors.Add(i.br(-10868284));
				}
				string code = elements[1];
				if (code == string.Empty) {
					ValidationErrors.Add(i.br(-10868323));
				}
				// The side text is lowercased and has one i.br substring removed before it is
				// compared with two buy codes and two sell codes.
				string ses = elements[2].ToLower().Replace(i.br(-10868522), string.Empty);
				Statement.Order.OrdrType orderType;
				if (ses == i.br(-10868498) || ses == i.br(-10868509)) {
					orderType = Statement.Order.OrdrType.BuyOrder;
				} else if (ses == i.br(-10868485) || ses == i.br(-10868594)) {
					orderType = Statement.Order.OrdrType.SellOrder;
				} else {
					// An unknown side throws at once, before the other fields are checked, so only
					// this error is reported.
					throw new Exception(i.br(-10868602) + elements[2]);
				}
				decimal Price = default(decimal);
				if (elements[3] != string.Empty) {
					// Column 3 is the order price, parsed with the currency style; a blank value
					// adds the same message code as a missing trade cash value.
					Price = decimal.Parse(elements[3], NumberStyles.Currency);
				} else {
					ValidationErrors.Add(i.br(-10868319));
				}
				InstrumentType type = ParseInstrumentType(elements[4]);
				decimal Quantity = decimal.One;
				if (type == InstrumentType.Future ||
						type == InstrumentType.Option ||
						type == InstrumentType.Call ||
						type == InstrumentType.Put) {
					// only certain types need a quantity
					if (elements[5] != string.Empty) {
						Quantity = decimal.Parse(elements[5]);
					} else {
						ValidationErrors.Add(i.br(-10868299));
					}
				}
				string currency = context.DatabaseService.GetBaseCurrency();
				if (elements[6] != string.Empty) {
					currency = elements[6];
				}
				DateTime ExpirationDate = DateTime.MaxValue;
				if (elements[7] != string.Empty && type != InstrumentType.Share && type != InstrumentType.Forex) {
					ExpirationDate = DateTime.Parse(elements[7]);
				}
				decimal StrikePrice = default(decimal);
				OptionType callput = OptionType.None;
				if (elements[8] != string.Empty) {
					if (type == InstrumentType.Option || type == InstrumentType.Call || type == InstrumentType.Put) {
						if (elements[8].ToLower() == i.br(-10868668) || elements[8].ToLower() == i.br(-10868647)) {
							callput = OptionType.Call;
						} else if (elements[8].ToLower() == i.br(-10868655) || elements[8].ToLower() == i.br(-10868633)) {
							callput = OptionType.Put;
						} else {
							callput = OptionType.None;
						}

						if (elements[9] != string.Empty) {
							StrikePrice = decimal.Parse(elements[9]);
						} else {
							ValidationErrors.Add(i.br(-10868609));
						}
					}
				}
				if (ValidationErrors.Count > 0) {
					throw new Exception(i.br(-10868622) + string.Join(i.br(-10868693), ValidationErrors.ToArray()));
				}
				// The code fills two constructor arguments, the parsed price comes near the end
				// after the order type, and the printed row becomes the comment.
				Statement.Order order = new Statement.Order(DateOfAction, code, code, decimal.One, Quantity, currency, type, string.Empty, ExpirationDate, callput,
				    StrikePrice, CSVReader.PrintOutList(elements), orderType, Price, DateTime.MaxValue, string.Empty);
				statement.Orders.Add(order);
			} catch (Exception ex) {
				context.FeedbackService.AddStatusText(i.br(-10868702) + CSVReader.PrintOutList(elements), MessageType.Error);
				context.FeedbackService.AddStatusText(i.br(-10868539) + ex.Message, MessageType.Error);
			}
		}

		/// <summary>
		/// Cash transaction with 6 elements
		/// </summary>
		/// <param name="elements"></param>
		/// <param name="statement"></param>
		private void ParseCashTransaction(List<string> elements, Statement statement) {
			try {
				DateTime DateOfAction = DateTime.Now;
				if (elements[0] != string.Empty) {
					// Cash rows have no required fields: a blank date becomes the current time and
					// a blank amount becomes zero, with no validation error.
					DateOfAction = DateTime.Parse(elements[0]);
				}
				decimal Value = default(decimal);
				if (elements[1] != string.Empty) {
					Value = decimal.Parse(elements[1], NumberStyles.Currency);
				}
                // A type text that matches none of the codes below keeps this Other value instead
                // of failing.
                CashTransactionType cashTransactionType = CashTransactionType.Other;
				// Normalised like order sides and instrument types: lowercased, with the same i.br
				// substring removed.
				string transactionTypeFromString = elements[2].ToLower().Replace(i.br(-10868522), string.Empty);
				if (transactionTypeFromString == i.br(-10868565)) {
					cashTransactionType = CashTransactionType.Deposit;
				} else if (transactionTypeFromString == i.br(-10868547) || transactionTypeFromString == i.br(-10867890)) {
					cashTransactionType = CashTransactionType.WithDraw;
				} else if (transactionTypeFromString == i.br(-10867875)) {
					cashTransactionType = CashTransactionType.Commission;
				} else if (transactionTypeFromString == i.br(-10867885)) {
					cashTransactionType = CashTransactionType.FundedTrade;
				} else if (transactionTypeFromString == i.br(-10867864)) {
					cashTransactionType = CashTransactionType.Tax;
				} else if (transactionTypeFromString == i.br(-10867847)) {
					cashTransactionType = CashTransactionType.Transfer;
				} else if (transactionTypeFromString == i.br(-10867939)) {
					cashTransactionType = CashTransactionType.Other;
				} else if (transactionTypeFromString == i.br(-10867922) || transactionTypeFromString == i.br(-10867905)) {
					cashTransactionType = CashTransactionType.Dividend;
				} else if (transactionTypeFromString == i.br(-10867764)) {
					cashTransactionType = CashTransactionType.Fee;
				} else if (transactionTypeFromString == i.br(-10867755)) {
					cashTransactionType = CashTransactionType.InterestPaid;
				} else if (transactionTypeFromString == i.br(-10867714)) {
					cashTransactionType = CashTransactionType.InterestReceived;
				}
				string currency = context.DatabaseService.GetBaseCurrency();
				decimal currencyRate = decimal.One;
				if (elements[5] != string.Empty) {
					currencyRate = decimal.Parse(elements[5]);
				}
				if (elements[4] != string.Empty) {
					currency = elements[4];
				}
				// Column 3 is passed through without any check.
				Statement.CashTransaction cashTransaction = new Statement.CashTransaction(DateOfAction, Value, cashTransactionType, elements[3], currency, currencyRate);
				statement.CashTransactions.Add(cashTransaction);
			} catch (Exception ex) {
				context.FeedbackService.AddStatusText(i.br(-10868702) + CSVReader.PrintOutList(elements), MessageType.Error);
				context.FeedbackService.AddStatusText(i.br(-10868539) + ex.Message, MessageType.Error);
			}
		}

		/// <summary>
		/// Total equity with 2 elements
		/// </summary>
		/// <param name="elements"></param>
		/// <param name="statement"></param>
		private void ParseTotalEquity(List<string> elements, Statement statement) {
			try {
				// Equity rows follow the same defaults as cash rows: the current time for a blank
				// date and zero for a blank value.
				DateTime DateOfAction = DateTime.Now;
				if (elements[0] != string.Empty) {
					DateOfAction = DateTime.Parse(elements[0]);
				}
				decimal Value = default(decimal);
				if (elements[1] != string.Empty) {
					Value = decimal.Parse(elements[1], NumberStyles.Currency);
				}
				Statement.DateAndValue totalEquity = new Statement.DateAndValue(DateOfAction, Value);
				statement.TotalEquity.Add(totalEquity);
			} catch (Exception ex) {
				context.FeedbackService.AddStatusText(i.br(-10868702) + CSVReader.PrintOutList(elements), MessageType.Error);
				context.FeedbackService.AddStatusText(i.br(-10868539) + ex.Message, MessageType.Error);
			}
		}
		/// <summary>
		/// Maps free text to an InstrumentType; several spellings map to Option, and text matching
		/// no code falls back to Share, so an unknown type is read as a share with quantity 1 and
		/// no expiry.
		/// </summary>
		private InstrumentType ParseInstrumentType(string description) {
			InstrumentType result = InstrumentType.Share;
			// The text is lowercased and one i.br substring is removed, so matching ignores letter
			// case and that substring.
			string text = description.ToLower().Replace(i.br(-10868522), string.Empty);
			if (text == i.br(-10867837)) {
				result = InstrumentType.Share;
			} else if (text == i.br(-10867817) || text == i.br(-10867799)) {
				result = InstrumentType.Future;
			} else if (text == i.br(-10867780) || text == i.br(-10868153) || text == i.br(-10868141) || text == i.br(-10868097) ||
					text == i.br(-10868212) || text == i.br(-10868202) || text == i.br(-10868191) || text == i.br(-10868020)) {
				result = InstrumentType.Option;
			} else if (text == i.br(-10868008)) {
				result = InstrumentType.Call;
			} else if (text == i.br(-10867989) || text == i.br(-10867998)) {
				result = InstrumentType.Forex;
			} else if (text == i.br(-10867978)) {
				result = InstrumentType.Warrant;
			} else if (text == i.br(-10868085)) {
				result = InstrumentType.Put;
			} else if (text == i.br(-10868067)) {
				result = InstrumentType.Cfd;
			}
			return result;
		}

		#endregion
	}
}
