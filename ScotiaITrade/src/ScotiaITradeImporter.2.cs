/*
 * Imports Scotia iTrade CSV exports as statements of trades and cash transactions. DoImport asks
 * for one or more files on the UI thread, and LoadFile checks that each file can be opened before
 * ParseFile reads it row by row. ParseFile sorts each row by its column 5 value: interest rows go
 * to ParseInterest, expired rows to ParseExpiredOption and all others to ParseLine. The fields
 * _LastDate and _LastSymbol carry state from one ParseLine call to the next. They are never reset,
 * so that state also carries across files in the same import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using CashTransaction = PriraTor.Plugin.Model.Statement.CashTransaction;
using Statement = PriraTor.Plugin.Model.Statement;
using Trade = PriraTor.Plugin.Model.Statement.Trade;

namespace ScotiaITrade
{
	public class ScotiaITradeImporter : IImportPlugin
	{
		#region Patterns
		private Regex _SymbolPattern = new Regex(@"(?<ticker>\S+)\s(?<date>\d{2}/\d{2}/\d{2})\s(?<strike>\d+)\s(?<optionType>\S+)");
		private Regex _MiddlePattern = new Regex(@"(?<optionType>PUT|CALL)\s.*?(?<month>JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|NOV|DEC)\s(?<strike>\d+)\s\*\*\*\*");
		private Regex _OldSymbolPattern = new Regex(@"(?<optionType>PUT|CALL)\s?(?<multiplier>-?\d+)\s?(?<ticker>.*?)\s(?<month>\w{3})@(?<strike>\d+)");
		private Regex _StringPattern = new Regex("[A-Za-z]");
		#endregion

		#region Private fields
		/// <summary>
		/// Holds the 11:00 timestamp of the last row that started a new day and symbol run.
		/// ParseLine compares the next row against it.
		/// </summary>
		private DateTime _LastDate = DateTime.MinValue;
		private string _LastSymbol = "";
		private const string _CSVDialogFilter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
		/// <summary>
		/// Set by Initialize and set again by each DoImport. Later file and row handling uses it
		/// for feedback and the base currency.
		/// </summary>
		private ImportContext _Services;
		private Dictionary<string, int> _MonthCodes = new Dictionary<string, int>()
		{
			{ "JAN", 1 },
			{ "FEB", 2 },
			{ "MAR", 3 },
			{ "APR", 4 },
			{ "MAY", 5 },
			{ "JUN", 6 },
			{ "JUL", 7 },
			{ "AUG", 8 },
			{ "SEP", 9 },
			{ "OCT", 10 },
			{ "NOV", 11 },
			{ "DEC", 12 }
		};
		#endregion

		void IImportPlugin.Initialize(ImportContext services)
		{
			_Services = services;
		}

		void IImportPlugin.Destruct()
		{
		}

		string IImportPlugin.ShortDescription
		{
			get
			{
				return "Scotia iTrade";
			}
		}

		string IImportPlugin.ID => "Scotia iTrade";

		string IImportPlugin.FirstButtonText
		{
			get
			{
				return "Import";
			}
		}

		string IImportPlugin.SecondButtonText
		{
			get
			{
				return "";
			}
		}

		string IImportPlugin.ThirdButtonText
		{
			get
			{
				return "";
			}
		}

		bool IImportPlugin.FirstButtonEnabled => true;

		bool IImportPlugin.SecondButtonEnabled => false;

		bool IImportPlugin.ThirdButtonEnabled => false;

		bool IImportPlugin.HasSetup => false;

		bool IImportPlugin.Hidden => false;

		void IImportPlugin.ShowSetup()
		{
		}

		List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
		{
			_Services = services;
			List<Statement> statements = new List<Statement>();
			// This stays null if the dialog is cancelled, so the import then returns an empty
			// list.
			string[] fileNames = null;
			services.FeedbackService.MarshallToUIThread(delegate
			{
				using (OpenFileDialog openFileDialog = new OpenFileDialog())
				{
					openFileDialog.Multiselect = true;
					openFileDialog.Filter = _CSVDialogFilter;
					if (openFileDialog.ShowDialog() == DialogResult.OK)
					{
						fileNames = openFileDialog.FileNames;
					}
				}
			});
			if (fileNames != null)
			{
				foreach (string fileName in fileNames)
				{
					statements.Add(LoadFile(fileName));
				}
			}
			return statements;
		}

		private Statement LoadFile(string fileName)
		{
			Statement statement = new Statement();
			bool repeat = false;
			do
			{
				try
				{
					// Opens the reader and closes it straight away. This only tests whether the
					// file can be read before CSVReader is given it.
					using (new StreamReader(fileName))
					{
					}
					repeat = false;
				}
				catch (IOException)
				{
					if (_Services.FeedbackService.ShowMessage("Unable to open file.", "", MessageBoxButtonsEx.RetryCancel, MessageBoxIconEx.Exclamation) == DialogResultEx.Retry)
					{
						repeat = true;
						continue;
					}
					// On Cancel the statement comes back empty, and the import goes on with any
					// other selected files.
					return statement;
				}
			}
			while (repeat);
			ParseFile(fileName, statement);
			return statement;
		}

		private void ParseFile(string fileName, Statement statement)
		{
			CSVReader reader = new CSVReader(new FileInfo(fileName));
			List<string> elements = reader.ReadRow();
			while (elements != null)
			{
				try
				{
					// Rows whose first cell starts with "Transaction" are skipped. The continue
					// still runs the finally block, so the next row is read.
					if (elements[0].StartsWith("Transaction"))
					{
						continue;
					}
					string tradeType = elements[5];
					// Mark-to-market, journal and exchange adjustment rows are dropped without any
					// message.
					if (!(tradeType == "MARKTOMKT") && !(tradeType == "JOURNAL") && !(tradeType == "EXCHADJ"))
					{
						if (tradeType == "INTEREST")
						{
							CashTransaction cashTransaction = ParseInterest(elements);
							if (cashTransaction != null)
							{
								statement.CashTransactions.Add(cashTransaction);
							}
						}
						else
						{
							if (tradeType == "EXPIRED")
							{
								Trade trade = ParseExpiredOption(elements);
								if (trade != null)
								{
									statement.Trades.Add(trade);
								}
								continue;
							}
							Trade trade2 = ParseLine(elements, statement);
							if (trade2 != null)
							{
								statement.Trades.Add(trade2);
							}
						}
					}
				}
				catch (Exception ex)
				{
					_Services.FeedbackService.AddStatusText("Parse error: " + ex.Message, MessageType.Error);
					_Services.FeedbackService.AddStatusText("Row: " + CSVReader.PrintOutList(elements), MessageType.Error);
					// The bad row is reported and parsing resumes with the next row. This also
					// covers short rows, where indexing throws.
					continue;
				}
				finally
				{
					// Reading the next row in finally is what moves the loop forward after any
					// continue. Without it, each continue would process the same row forever.
					elements = reader.ReadRow();
				}
			}
		}

		public Trade ParseLine(List<string> elements, Statement statement)
		{
			string symbol = elements[4];
			DateTime date = DateTime.Parse(elements[0]);
			// Trades are stamped at 11:00. If the last recorded day and symbol match this row, the
			// row gets 10:59:59.9999999 instead. _LastDate is not updated in that case.
			date = date.AddHours(11.0);
			if (_LastDate.Year == date.Year && _LastDate.Month == date.Month && _LastDate.Day == date.Day && _LastSymbol == symbol)
			{
				date = date.AddTicks(-1L);
			}
			else
			{
				_LastDate = date;
			}
			_LastSymbol = symbol;
			DateTime transactionDate = DateTime.Parse(elements[1]);
			decimal quantity = decimal.Parse(elements[2], System.Globalization.NumberStyles.Number);
			string description = elements[3];
			// Any letter in the price column means the row cannot be a trade. The row is then
			// logged as a warning and skipped rather than thrown.
			Match match = _StringPattern.Match(elements[5]);
			if (match.Success)
			{
				_Services.FeedbackService.AddStatusText("Unable to parse line: " + CSVReader.PrintOutList(elements), MessageType.Warning);
				return null;
			}
			decimal price = 0m;
			if (!decimal.TryParse(elements[5], System.Globalization.NumberStyles.Number, Application.CurrentCulture, out price))
			{
				throw new Exception("Unable to parse Price column");
			}
			decimal value = 0m;
			// If the whole cell does not parse, the last character is dropped and it is tried
			// again. An empty cell makes Remove throw, and ParseFile reports that as a parse
			// error.
			if (!decimal.TryParse(elements[6], out value) && !decimal.TryParse(elements[6].Remove(elements[6].Length - 1), out value))
			{
				throw new Exception("Unable to parse Net Amount column");
			}
			OptionType optionType = OptionType.None;
			InstrumentType instrumentType = InstrumentType.Stock;
			decimal multiplier = 1m;
			decimal strikePrice = 0m;
			DateTime expirationDate = DateTime.MinValue;
			// The symbol column is tried first, then the description with _MiddlePattern, then the
			// description with _OldSymbolPattern. Only the first one that succeeds is used.
			Match symbolMatch = _SymbolPattern.Match(symbol);
			Match descriptionMatch = _MiddlePattern.Match(description);
			if (symbolMatch.Success)
			{
				match = symbolMatch;
			}
			else if (descriptionMatch.Success)
			{
				match = descriptionMatch;
			}
			else
			{
				match = _OldSymbolPattern.Match(description);
			}
			if (match.Success)
			{
				_ = match.Groups["ticker"].Value;
				decimal.TryParse(match.Groups["strike"].Value, out strikePrice);
				// For the two description patterns the date group is empty, so TryParse leaves
				// MinValue. The month branch below then fills in the date.
				DateTime.TryParse(match.Groups["date"].Value, out expirationDate);
				if (match.Groups["optionType"].Value.ToLower() == "put")
				{
					optionType = OptionType.Put;
				}
				if (match.Groups["optionType"].Value.ToLower() == "call")
				{
					optionType = OptionType.Call;
				}
				// Every matched option gets a multiplier of 100. The multiplier group in
				// _OldSymbolPattern is not read.
				multiplier = new decimal(100);
				instrumentType = InstrumentType.Option;
				string month = match.Groups["month"].Value;
				if (month != string.Empty)
				{
					expirationDate = GetOldExpirationDate(date, month);
				}
			}
			// Takes the gap between the net amount and the gross value as a non-positive number.
			// For example, with value -1005, quantity 10, multiplier 1 and price 100, this gives
			// |1005 - 1000| * -1 = -5.
			decimal amount = Math.Abs(Math.Abs(value) - Math.Abs(quantity * multiplier * price)) * decimal.MinusOne;
			decimal rate = decimal.One;
			string currency = _Services.DatabaseService.GetBaseCurrency();
			if (symbol == string.Empty)
			{
				symbol = description;
			}
			if (Math.Round(rate, 2) != 1m)
			{
				currency = "USD";
			}
			// The whole printed row becomes the transaction ID. Two identical rows therefore get
			// the same ID.
			string transactionID = CSVReader.PrintOutList(elements);
			if (currency != statement.BaseCurrency)
			{
				statement.SetCurrencyRate(date, currency, rate);
			}
			return new Trade(date, symbol, description, quantity, multiplier, price, currency, instrumentType, string.Empty, amount, string.Empty, expirationDate, optionType, strikePrice, transactionID);
		}

		/// <summary>
		/// Returns the third Friday of the named month in the trade's year. If that day falls
		/// before the trade day, it uses the same month next year instead. A month text not among
		/// the twelve codes throws KeyNotFoundException.
		/// </summary>
		private DateTime GetOldExpirationDate(DateTime date, string month)
		{
			int monthCode = _MonthCodes[month.ToUpper()];
			DateTime dateTime = ThDayOfWeek(date.Year, monthCode, 3, DayOfWeek.Friday);
			if (dateTime < date.Date)
			{
				dateTime = ThDayOfWeek(date.Year + 1, monthCode, 3, DayOfWeek.Friday);
			}
			return dateTime;
		}

		/// <summary>
		/// Walks day by day from the 1st to the first matching weekday, then adds whole weeks. If
		/// the 1st is a Wednesday, the first Friday is day 3, so the third Friday is 3 + 2 * 7 =
		/// 17. Week counts that go past the month's end make the DateTime constructor throw.
		/// </summary>
		private static DateTime ThDayOfWeek(int year, int monthCode, int weekCount, DayOfWeek dayOfWeek)
		{
			DateTime result = DateTime.MaxValue;
			int i = 1;
			while (true)
			{
				result = new DateTime(year, monthCode, i);
				if (result.DayOfWeek == dayOfWeek)
				{
					result = new DateTime(year, monthCode, i + (weekCount - 1) * 7);
					break;
				}
				i++;
			}
			return result;
		}

		/// <summary>
		/// Builds a cash transaction in the base currency at rate 1. It uses column 0 as the date,
		/// column 6 as the net amount and column 3 as the description.
		/// </summary>
		public CashTransaction ParseInterest(List<string> elements)
		{
			decimal rate = decimal.One;
			DateTime date = DateTime.Parse(elements[0]);
			decimal value = 0m;
			if (!decimal.TryParse(elements[6], out value) && !decimal.TryParse(elements[6].Remove(elements[6].Length - 1), out value))
			{
				throw new Exception("Unable to parse Net Amount column");
			}
			CashTransactionType cashTransactionType = CashTransactionType.OtherExpense;
			// Only a positive amount counts as income, so a zero amount is recorded as
			// OtherExpense.
			if (value > decimal.Zero)
			{
				cashTransactionType = CashTransactionType.OtherIncome;
			}
			return new CashTransaction(date, value, cashTransactionType, elements[3], _Services.DatabaseService.GetBaseCurrency(), rate);
		}

		private Trade ParseExpiredOption(List<string> elements)
		{
			return null;
		}
	}
}
