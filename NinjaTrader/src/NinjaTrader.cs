/*
 * Imports round-trip trade lists from Excel (.xls, .xlsx) or CSV files and turns them into
 * Statement objects. DoImport asks the user for files on the UI thread, ParseFile loads each file
 * into DataTables, ColumnsAreOK keeps only tables with the required headers, and ProcessDataTable
 * turns every row into an opening and a closing trade. Futures symbols are resolved to contract
 * details, and foreign-currency rows get exchange rates stored on the statement. _Services must be
 * set, by Initialize or DoImport, before parsing, because every step reports through its feedback
 * service. A row that fails is reported and skipped without stopping the import.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

using Excel;

using PriraTor.Plugin;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using PriraTor.Plugin.Import;

using PriraTor.Common;
using PriraTor.Common.Feedback;

namespace NinjaTrader
{
	public class NinjaTrader : IImportPlugin
	{
		#region Private Variables

		private const string _XLSDialogFilter = "Excel files (*.xls;*.xlsx;*.csv)|*.xls;*.xlsx;*.csv|All files (*.*)|*.*";

		private ImportContext _Services;
		private FutureContracts _FuturesContracts;
		/// <summary>
		/// Matches symbols such as "ES 03-12": underlying "ES", month 3, year 12, which later
		/// becomes 2012 by adding 2000.
		/// </summary>
		private Regex _FuturesPattern = new Regex(@"(?<underlying>\S+)\s((?<month>\d{1,2})-(?<year>\d{1,2}))");
		/// <summary>
		/// Matches the same shape but with a literal "##" in place of the month and the year, so no
		/// contract date can be read from the symbol.
		/// </summary>
		private Regex _FuturesPatternNinjaBug = new Regex(@"(?<underlying>\S+)\s((?<month>##)-(?<year>##))");
		/// <summary>
		/// Fixed en-US culture used only by TryParseDecimal for text cells, independent of the
		/// machine's regional settings.
		/// </summary>
		protected CultureInfo _Culture = new CultureInfo("en-US");

		protected FutureContracts FuturesContracts
		{
			get
			{
				// Created lazily on first access and then reused for every row and every file.
				if (_FuturesContracts == null) _FuturesContracts = new FutureContracts();
				return _FuturesContracts;
			}
		}

		#endregion
		
		#region IImportPlugin interface

		#region Initialization

		public void Initialize(ImportContext services)
		{
			_Services = services;
		}

		public void Destruct()
		{
		}
		#endregion

		#region Properties

		public string ShortDescription
		{
			get { return "Ninja Trader Trade List (old)"; }
		}

		public string ID
		{
			get { return "Ninja"; }
		}

		public string FirstButtonText
		{
			get { return "Ninja Trader Trade List"; }
		}

		public string SecondButtonText
		{
			get { return ""; }
		}

		public string ThirdButtonText
		{
			get { return ""; }
		}

		public bool FirstButtonEnabled
		{
			get
			{
				return true;
			}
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
			get { return false; }
		}

		/// <summary>
		/// Explicit interface implementation that always reports the plugin as hidden.
		/// </summary>
		bool IImportPlugin.Hidden
		{
			get { return true; }
		}

		#endregion
		
		#region Methods

		public void ShowSetup()
		{
		}

		public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
		{
			// Replaces the context from Initialize, so the helpers below report through the
			// context of the current import.
			_Services = services;

			var statements = new List<Statement>();

			string[] filenames = null;
			// The file dialog must run on the UI thread; filenames stays null if the user cancels,
			// and then an empty list is returned.
			services.FeedbackService.MarshallToUIThread(
				delegate()
				{
					using (OpenFileDialog dialog = new OpenFileDialog())
					{
						dialog.Multiselect = true;
						dialog.Filter = _XLSDialogFilter;

						if (dialog.ShowDialog() == DialogResult.OK)
						{
							filenames = dialog.FileNames;
						}
					}
				}
			);

			if (filenames != null)
			{
				foreach (var filename in filenames)
				{
					// Statements from all selected files are concatenated in selection order; a
					// file that cannot be opened adds nothing.
					statements.AddRange(ParseFile(filename));
				}
			}

			return statements;
		}


		private List<Statement> ParseFile(string filename)
		{
			// The machine's culture supplies the CSV list separator, so a CSV file is expected to
			// use the same separator as the local settings.
			CultureInfo culture = CultureInfo.CurrentCulture;
			List<Statement> result = new List<Statement>();
			FileStream stream = null;
			try
			{
				stream = File.Open(filename, FileMode.Open, FileAccess.Read);
			}
			catch (Exception exp)
			{
				_Services.FeedbackService.AddStatusText("Error opening file. Please check that the file is not opened by another application.", MessageType.Error);
				_Services.FeedbackService.AddStatusText(exp.Message, MessageType.Error);
				// An unopenable file yields an empty list rather than an exception, so the other
				// selected files are still imported.
				return result;
			}

			bool xlsx = true;
			DataSet ds;
			// The readers read from this stream; closing it when reading ends, also when reading
			// fails, leaves the file unlocked.
			using (stream)
			{
				// A name such as "trades.xlsx" does not end with "xls", so the two extension
				// checks never both match; any other extension is read as CSV.
				if (filename.EndsWith("xlsx", StringComparison.OrdinalIgnoreCase))
				{
					IExcelDataReader excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);
					// The first sheet row becomes the column names, which ColumnsAreOK and
					// ProcessDataTable look up by header text.
					excelReader.IsFirstRowAsColumnNames = true;
					ds = excelReader.AsDataSet();
				}
				else if (filename.EndsWith("xls", StringComparison.OrdinalIgnoreCase))
				{
					IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
					xlsx = false;
					excelReader.IsFirstRowAsColumnNames = true;
					ds = excelReader.AsDataSet();
				}
				else
				{
					CSVReader csvReader = new CSVReader(new StreamReader(stream));
					csvReader.ListSeparator = culture.TextInfo.ListSeparator;
					ds = new DataSet();
					ds.Tables.Add(csvReader.GetDataTable(true));
				}
			}
			// Every sheet is a separate table; each one with the required columns becomes its own
			// Statement, and other sheets only produce "missing column" messages.
			foreach (DataTable table in ds.Tables)
			{
				if (ColumnsAreOK(table))
				{
					_Services.FeedbackService.AddStatusText("Processing statement...", MessageType.Info);
					result.Add(ProcessDataTable(table, xlsx));
				}
			}

			return result;
		}

		/// <summary>
		/// Reads each row as one closed position and adds two trades for it: an entry trade with
		/// the signed quantity and an exit trade with the opposite sign. Both trades share the
		/// symbol, multiplier, currency and commission. Statement.EndDate ends up as the exit time
		/// of the last row that parsed.
		/// </summary>
		private Statement ProcessDataTable(DataTable table, bool xlsx)
		{
			// Optional columns are looked up once per table; when one is missing, its tag or value
			// is skipped for every row.
			bool commission_column = table.Columns.Contains(ColumnNames.Commission);
			bool strategy_column = table.Columns.Contains(ColumnNames.Strategy);
			bool entryname_column = table.Columns.Contains(ColumnNames.EntryName);
			bool exitname_column = table.Columns.Contains(ColumnNames.ExitName);
			Statement statement = new Statement();
			string userCurrency = _Services.DatabaseService.GetBaseCurrency();
			foreach (DataRow row in table.Rows)
			{
				// First cell text, used only to identify the row in the error message if parsing
				// fails.
				string line = row[0].ToString();
				try
				{
					// Builds the trade IDs by joining all cells with no separator, so two rows
					// with identical cells give identical IDs.
					string insuid = RowToString(row);

					string symbol = row[ColumnNames.Instrument].ToString();
					InstrumentType instrumenttype = InstrumentType.Stock;
					decimal multiplier = 1M;
					decimal commission = 0.0M;
					string description = symbol; ;
					string exch = "";
					string currency = userCurrency;
					decimal conversionrate = 1M;
					decimal exitConversionRate = 1M;

					Match m = _FuturesPattern.Match(symbol);
					string underlyingSymbol = symbol;
					// For a futures symbol the contract table supplies description, exchange,
					// multiplier, currency and ticker; without a match the row stays a stock with
					// multiplier 1 in the base currency.
					if (m.Success == true)
					{
						instrumenttype = InstrumentType.Futures;
						FutureContracts.Contract c = FuturesContracts.GetContractInformation(m.Groups["underlying"].Value);
						description = c.Description;
						exch = c.Exchange;
						multiplier = c.Multiplier;
						currency = c.Currency;
						FutureContracts.GetExpirationDate(symbol, int.Parse(m.Groups["month"].Value), 2000 + int.Parse(m.Groups["year"].Value), c.ExpirationMethod);
						underlyingSymbol = c.Ticker;
					}
					// Checked after the first pattern; if both match, this branch's values replace
					// the earlier ones.
					m = _FuturesPatternNinjaBug.Match(symbol);
					if (m.Success == true)
					{
						instrumenttype = InstrumentType.Futures;
						FutureContracts.Contract c = FuturesContracts.GetContractInformation(m.Groups["underlying"].Value);
						description = c.Description;
						exch = c.Exchange;
						multiplier = c.Multiplier;
						currency = c.Currency;
						// With no date in the symbol, month 12 of the current year is passed
						// instead.
						FutureContracts.GetExpirationDate(symbol, 12, DateTime.Now.Year, c.ExpirationMethod);
						underlyingSymbol = c.Ticker;
					}

					// A date that cannot be parsed throws here, and the catch below skips the row.
					DateTime entryTime = TryParseDate(row[ColumnNames.EntryTime]);
					DateTime exitTime = TryParseDate(row[ColumnNames.ExitTime]);

					decimal entryPrice = 0.0M;
					// The boolean result is ignored: a missing column keeps 0, and unparsable text
					// also ends as 0 because TryParse clears its out value.
					TryParseDecimal(ColumnNames.EntryPrice, row, ref entryPrice);

					decimal exitPrice = 0.0M;
					TryParseDecimal(ColumnNames.ExitPrice, row, ref exitPrice);

					decimal profit = 0.0m;
					TryParseDecimal(ColumnNames.Profit, row, ref profit);

					if (commission_column == true)
					{
						commission = 0.0m;
						TryParseDecimal(ColumnNames.Commission, row, ref commission);
					}

					decimal qty = 0.0M;
					TryParseDecimal(ColumnNames.Quantity, row, ref qty);

					// Only the exact text "Short" flips the sign; any other position text is
					// treated as long, e.g. Short with quantity 2 gives an entry of -2 and an exit
					// of +2.
					if (row[ColumnNames.MarketPosition].ToString() == "Short")
					{
						qty *= -1;
					}

					// convert conversion rates if necessary
					if (userCurrency != currency)
					{
						_Services.FeedbackService.AddStatusText("Downloading exchange rate for: " + currency + "@" + entryTime.ToShortDateString(), MessageType.Info);
						CurrencyMessage conversionmessage = _Services.CurrencyRateService.GetCurrencyRate(entryTime, currency, userCurrency);
						var conversionQueryResult = conversionmessage.Message;
						if (conversionQueryResult == CurrencyQueryResult.Failed)
						{
							_Services.FeedbackService.AddStatusText("Unable to download rate for: " + currency + ". Db Error", MessageType.Warning);
							conversionrate = _Services.DatabaseService.GetConversionRate(currency);
							exitConversionRate = conversionrate;
						}
						else if (conversionQueryResult == CurrencyQueryResult.UnknownCurrency)
						{
							_Services.FeedbackService.AddStatusText("Unknown currency: " + currency, MessageType.Warning);
							conversionrate = _Services.DatabaseService.GetConversionRate(currency);
							exitConversionRate = conversionrate;
						}
						else
						{
							conversionrate = conversionmessage.Value;
							CurrencyMessage currencyConversionMessage = _Services.CurrencyRateService.GetCurrencyRate(exitTime, currency, userCurrency);
							if (currencyConversionMessage.Message == CurrencyQueryResult.Acquired)
							{
								exitConversionRate = currencyConversionMessage.Value;
							}
							else
							{
								exitConversionRate = conversionrate;
							}
						}
					}
					// now that we know the currency also save the rate to the statement
					if (userCurrency != currency)
					{
						// Rates are stored on the statement keyed by date and currency, one for
						// the entry time and one for the exit time.
						statement.SetCurrencyRate(entryTime, currency, conversionrate);
					}


					Statement.Trade entryTrade = new Statement.Trade(entryTime, symbol, description, qty, multiplier,
							entryPrice, currency, instrumenttype, exch, commission, "", insuid + "_Entry");
					if (strategy_column == true)
					{
						entryTrade.Tags.Add(row[ColumnNames.Strategy].ToString());
					}
					if (entryname_column == true)
					{
						entryTrade.Tags.Add(row[ColumnNames.EntryName].ToString());
					}

					if (userCurrency != currency)
					{
						statement.SetCurrencyRate(exitTime, currency, exitConversionRate);
					}
					Statement.Trade exitTrade = new Statement.Trade(exitTime, symbol, description, qty * -1, multiplier,
							exitPrice, currency, instrumenttype, exch, commission, "", insuid + "_Exit");
					if (exitname_column == true)
					{
						exitTrade.Tags.Add(row[ColumnNames.ExitName].ToString());
					}

					entryTrade.UnderlyingSymbol = underlyingSymbol;
					exitTrade.UnderlyingSymbol = underlyingSymbol;

					// Both trades are added only after everything above has succeeded, so a
					// failing row contributes no trades.
					statement.Trades.Add(entryTrade);
					statement.Trades.Add(exitTrade);
					statement.EndDate = exitTrade.Date;
				}
				catch (Exception exp)
				{
					// Errors are reported per row and the loop continues with the next row.
					_Services.FeedbackService.AddStatusText("Unable to parse line: " + line, MessageType.Error);
					_Services.FeedbackService.AddStatusText("Message: " + exp.Message, MessageType.Error);
				}
			}
			return statement;
		}

		/// <summary>
		/// Text is tried first as a date in the current culture, then as a number holding an OLE
		/// Automation date; a double cell is read as an OLE Automation date directly. Any other
		/// cell type, DBNull included, throws FormatException.
		/// </summary>
		private DateTime TryParseDate(object date)
		{
			if (date is string)
			{
				DateTime dt;
				if (DateTime.TryParse((string)date, out dt))
				{
					return dt;
				}

				// try parsing a oa date
				double oadate;
				if (double.TryParse((string)date, out oadate))
				{
					return DateTime.FromOADate(oadate);
				}
			}
			else if (date is double)
			{
				return DateTime.FromOADate((double)date);
			}

			throw new FormatException(string.Format("Unable parse date {0}", date.ToString()));
		}

		/// <summary>
		/// Concatenates every cell's text with no delimiter, e.g. cells "1" and "ES 03-12" give
		/// "1ES 03-12".
		/// </summary>
		private string RowToString(DataRow row)
		{
			StringBuilder result = new StringBuilder();
			foreach (object field in row.ItemArray)
			{
				result.Append(field.ToString());
			}
			return result.ToString();
		}

		/// <summary>
		/// Header texts that must match the first row of the sheet exactly.
		/// </summary>
		class ColumnNames
		{
			public const string TradeID = "Trade-#";
			public const string Instrument = "Instrument";
			public const string MarketPosition = "Market pos.";
			public const string Quantity = "Quantity";
			public const string EntryPrice = "Entry price";
			public const string EntryTime = "Entry time";
			public const string ExitPrice = "Exit price";
			public const string ExitTime = "Exit time";
			public const string Profit = "Profit";
			public const string Commission = "Commission";
			public const string Strategy = "Strategy";
			public const string EntryName = "Entry name";
			public const string ExitName = "Exit name";
		}

		/// <summary>
		/// Checking stops at the first missing required column, so only that one is reported.
		/// Commission and Strategy only produce warnings, and the name columns are not checked at
		/// all.
		/// </summary>
		private bool ColumnsAreOK(DataTable table)
		{
			if (!CheckColumn(ColumnNames.TradeID, table, MessageType.Error)) { return false; }
			if (!CheckColumn(ColumnNames.Instrument, table, MessageType.Error)) { return false; }
			if (!CheckColumn(ColumnNames.MarketPosition, table, MessageType.Error)) { return false; }
			if (!CheckColumn(ColumnNames.Quantity, table, MessageType.Error)) { return false; }

			if (!CheckColumn(ColumnNames.EntryPrice, table, MessageType.Error)) { return false; }
			if (!CheckColumn(ColumnNames.EntryTime, table, MessageType.Error)) { return false; }

			if (!CheckColumn(ColumnNames.ExitPrice, table, MessageType.Error)) { return false; }
			if (!CheckColumn(ColumnNames.ExitTime, table, MessageType.Error)) { return false; }

			if (!CheckColumn(ColumnNames.Profit, table, MessageType.Error)) { return false; }

			CheckColumn(ColumnNames.Commission, table, MessageType.Warning);
			CheckColumn(ColumnNames.Strategy, table, MessageType.Warning);

			return true;
		}

		/// <summary>
		/// Reports a missing column at the given severity and returns whether the column is
		/// present.
		/// </summary>
		private bool CheckColumn(string columnName, DataTable table, MessageType message)
		{
			bool hascolumn = table.Columns.Contains(columnName);
			if (!hascolumn)
			{
				_Services.FeedbackService.AddStatusText(columnName + " column is missing", message);
			}
			return hascolumn;
		}

		/// <summary>
		/// Tries to parse a decimal value assuming it's in en-US culture format
		/// </summary>
		protected bool TryParseDecimal(string columnName, DataRow row, ref decimal value)
		{
			// Returns false and leaves value unchanged when the column is absent or the cell is
			// neither text, double nor decimal, such as an empty cell.
			if (row.Table.Columns.Contains(columnName))
			{
				object _value = row[columnName];
				if (_value is string)
				{
					return decimal.TryParse((string)_value, NumberStyles.Any, _Culture, out value);
				}
				else if (_value is double)
				{
					value = Convert.ToDecimal((double)_value);
					return true;
				}
				else if (_value is decimal)
				{
					value = (decimal)_value;
					return true;
				}
			}
			return false;
		}
		#endregion

		#endregion
	}
}
