/*
 * Turns rows of a brokerage CSV table into one Statement per account, walking the rows from last
 * to first. ProcessDataTable uses GetClassSelector to pick a set of column names and skips rows
 * that CheckRowSanity rejects. It then sorts each row by substrings of its action text into
 * transfers, cash transactions, reinvestment trades, bought, sold or assigned trades, and expired
 * options. Option symbols are split by a regular expression, and their contract size comes from
 * GetOptionMultiplier. Trade times are adjusted through the base class's _LastInsertedTrades map,
 * so that same-day trades in one symbol get rising times. Parse failures are reported through the
 * feedback service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
	public class Fidelity : ExcelImporterBaseClass
	{
		/// <summary>
		/// Header names used when no column name contains "$"; only the money columns differ from
		/// ColumnNames, here without the "($)" suffix.
		/// </summary>
		private class ColumnNamesV2 : IColumnNames
		{
			public string RunDate { get; set; } = "Run Date";
			public string Account { get; set; } = "Account";
			public string Action { get; set; } = "Action";
			public string Symbol { get; set; } = "Symbol";
			public string Description { get; set; } = "Security Description";
			public string SecurityType { get; set; } = "Security Type";
			public string Quantity { get; set; } = "Quantity";
			public string Price { get; set; } = "Price";
			public string Commission { get; set; } = "Commission";
			public string Fees { get; set; } = "Fees";
			public string Interest { get; set; } = "Accrued Interest";
			public string Amount { get; set; } = "Amount";
			public string SettledDate { get; set; } = "SettledDate";
			public string ExchangeRate { get; set; } = "Exchange Rate";
			public string Currency { get; set; } = "Currency";
		}
		/// <summary>
		/// Header names for tables whose money columns end in "($)"; GetClassSelector picks this
		/// set when any column name contains "$".
		/// </summary>
		private class ColumnNames : IColumnNames
		{
			public string RunDate { get; set; } = "Run Date";
			public string Account { get; set; } = "Account";
			public string Action { get; set; } = "Action";
			public string Symbol { get; set; } = "Symbol";
			public string Description { get; set; } = "Security Description";
			public string SecurityType { get; set; } = "Security Type";
			public string Quantity { get; set; } = "Quantity";
			public string Price { get; set; } = "Price ($)";
			public string Commission { get; set; } = "Commission ($)";
			public string Fees { get; set; } = "Fees ($)";
			public string Interest { get; set; } = "Accrued Interest ($)";
			public string Amount { get; set; } = "Amount ($)";
			public string SettledDate { get; set; } = "SettledDate";
			public string ExchangeRate { get; set; } = "Exchange Rate";
			public string Currency { get; set; } = "Currency";
		}

		/// <summary>
		/// Lets ProcessDataTable look up columns the same way whichever header variant the table
		/// uses.
		/// </summary>
		private interface IColumnNames
		{
			string Account { get; set; }
			string Action { get; set; }
			string Amount { get; set; }
			string Commission { get; set; }
			string Description { get; set; }
			string Fees { get; set; }
			string Interest { get; set; }
			string Price { get; set; }
			string Quantity { get; set; }
			string RunDate { get; set; }
			string SecurityType { get; set; }
			string SettledDate { get; set; }
			string Symbol { get; set; }
			string ExchangeRate { get; set; }
			string Currency { get; set; }
		}

		/// <summary>
		/// Matches option symbols after a '-': ticker is the greedy prefix, followed by a six-digit
		/// yyMMdd expiry, a put/call letter and the strike. For example "-ABC", six expiry digits
		/// and then "P42.5" give ticker "ABC", a put and strike 42.5, while the symbol group holds
		/// everything after the dash. The pattern is not anchored, so any text before the dash is
		/// ignored.
		/// </summary>
		private readonly Regex _OptionPattern = new Regex(@"-(?<symbol>(?<ticker>.*)(?<date>\d{6})(?<pc>[P|C])(?<strike>\d+[.]?\d?))");
		/// <summary>
		/// Captures the digits of a "(N SHS" fragment in a description; for example "(100 SHS"
		/// yields 100.
		/// </summary>
		private readonly Regex _OptionMultiplierPattern = new Regex(@"\((?<multiplier>\d+)\sSHS");

		public Fidelity()
		{
			_FirstButtonText = "Fidelity";
			_ID = "Fidelity_CSV";
			_ShortDescription = "Fidelity CSV";
		}

		/// <summary>
		/// Each row is handled in its own try block, so an exception drops only that row. The
		/// account's statement is created before the row's other fields are parsed, so an account
		/// whose rows all fail still yields an empty statement.
		/// </summary>
		protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
		{
			int transactionNo = 1;

			// get class selector
			IColumnNames selector = GetClassSelector(table.Columns);

			// process rows in reverse order
			Dictionary<string, Statement> statements = new Dictionary<string, Statement>();
			// currency starts as USD and changes only when the table has both Currency and
			// Exchange Rate columns. A new account's BaseCurrency takes whatever value currency
			// holds when that account's first row is met.
			string currency = "USD";
			decimal rate = 1M;
			for (int index = table.Rows.Count - 1; index >= 0; --index)
			{
				DataRow row = table.Rows[index];
				var rowStr = ExcelReader.RowToString(row, false);
				string accountId = string.Empty;
				try
				{

					// A row with more than two empty cells among its first five is skipped without
					// any message.
					if (!CheckRowSanity(row))
					{
						continue;
					}
					// skip row - not important
					if (rowStr.ToUpper().Contains("SHORT VS MARGIN"))
					{
						continue;
					}

					TryParseString(selector.Account, row, out accountId, false);
					if (!statements.TryGetValue(accountId, out var statement))
					{
						// new statement for an account
						statement = new Statement();
						statement.BaseCurrency = currency;
						statement.AccountID = accountId;
						statements[accountId] = statement;
					}

					var parsingSucceeded = true;
					string action = string.Empty;
					string symbol = string.Empty;
					string description = string.Empty;
					DateTime date = DateTime.Now;
					// The parse calls short-circuit, so once one field fails the remaining ones
					// are not parsed and the row is dropped.
					parsingSucceeded = parsingSucceeded &&
									   TryParseString(selector.Action, row, out action, true) &&
									   TryParseString(selector.Symbol, row, out symbol, true) &&
									   TryParseString(selector.Description, row, out description, false) &&
									   TryParseDate(selector.RunDate, row, out date);
					if (!parsingSucceeded)
					{
						_ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowStr}  message: unknown date pattern");
						continue;
					}
					decimal amount = 0;
					// Amount is not read for assigned rows or for actions that contain both
					// "expired" and "TRANSFER OF"; those rows keep amount 0. A failed amount parse
					// only logs a message, but it leaves parsingSucceeded false. That later skips
					// the quantity parse and the expired branch.
					if (!(action.ToLower().Contains("expired") && action.Contains("TRANSFER OF")) &&
					!action.StartsWith("ASSIGNED"))
					{
						parsingSucceeded = parsingSucceeded && TryParseDecimal(selector.Amount, row, out amount);
					}
					if (!parsingSucceeded)
					{
						_ImportContext.FeedbackService.AddStatusText($"Unable to parse quantity: {(string)row[selector.Amount]}", MessageType.Corrupted);
					}
					// non USD conversion
					if (table.Columns.Contains(selector.Currency) &&
						table.Columns.Contains(selector.ExchangeRate))
					{
						// The currency cell replaces the running currency. When the exchange rate
						// can't be parsed and that currency differs from the database base
						// currency, a rate download for the row's date is requested.
						TryParseString(selector.Currency, row, out currency, true);
						if (!TryParseDecimal(selector.ExchangeRate, row, out var rrate))
						{
							if (_ImportContext.DatabaseService.GetBaseCurrency() != currency)
							{
								statement.AddConversionRateDownloadCandidate(currency, date);
							}
						}
						rate = rrate;
						if (rate == 0M)
							rate = 1M;
					}

					// is a money transfer
					if (action.Contains("TRANSFER OF"))
					{
						decimal quantity = 0;
						parsingSucceeded = parsingSucceeded && TryParseDecimal(selector.Quantity, row, out quantity);
						// The transferred instrument is always a USD stock named by symbol. The
						// sign of quantity picks In or Out, and its absolute value is stored, so
						// -50 becomes an Out transfer of 50. No continue follows, so the action is
						// still tested against the cash and trade rules below.
						var i = new Statement.Transfer(
							_ImportContext.DatabaseService.EnsureInstrument(symbol, description,
								"USD", InstrumentType.Stock, OptionType.Unknown, null, 1, 0, symbol, ""),
							quantity > 0 ? Statement.Transfer.Type.In : Statement.Transfer.Type.Out,
						 date,
							Math.Abs(quantity), 0, 1, string.Empty, rowStr, rowStr
						);
						statement.Transfers.Add(i);
					}

					// cash transactions
					if (action.Contains("DIVIDEND"))
					{
						// Cash rules are tried in order, and the first match ends the row; an
						// action containing "DIVIDEND" is booked as a dividend even if it also
						// contains "REINVESTMENT". "DIVIDEND", "FEE OR INTEREST ADJ" and "DISTR"
						// are matched case-sensitively, while the other tests lower- or upper-case
						// the action first.
						Statement.CashTransaction ct = new Statement.CashTransaction(date,
							amount,
							CashTransactionType.Dividend, description, currency, transactionNo, false, "", DateTime.MinValue, "", rowStr);
						statement.Add(ct);
						continue;
					}

					if (action.ToUpper().Contains("MARGIN INTEREST"))
					{
						// A positive amount gives MarginInterest; a zero or negative amount gives
						// MarginInterestOther.
						Statement.CashTransaction ct = new Statement.CashTransaction(date,
							amount,
							amount > 0 ? CashTransactionType.MarginInterest : CashTransactionType.MarginInterestOther,
							description, currency, transactionNo, false, "", DateTime.MinValue, "", rowStr);
						statement.Add(ct);
						continue;
					}
					if (action.Contains("FEE OR INTEREST ADJ"))
					{
						// A positive amount gives InterestPayment; a zero or negative amount gives
						// Interest.
						Statement.CashTransaction ct = new Statement.CashTransaction(date,
							amount,
							amount > 0 ? CashTransactionType.InterestPayment : CashTransactionType.Interest,
							description, currency, transactionNo, false, "", DateTime.MinValue, "", rowStr);
						statement.Add(ct);
						continue;
					}
					if (action.ToLower().Contains("deposit"))
					{
						Statement.CashTransaction ct = new Statement.CashTransaction(date,
							amount,
							CashTransactionType.Deposit,
							description, currency, transactionNo, false, "", DateTime.MinValue, "", rowStr);
						statement.Add(ct);
						continue;
					}

					if (action.ToLower().Contains("check paid") ||
						action.ToLower().Contains("withdraw"))
					{
						// "check paid" or "withdraw" in any case counts as a withdrawal, and the
						// amount is passed on as read.
						Statement.CashTransaction ct = new Statement.CashTransaction(date,
							amount,
							CashTransactionType.Withdrawal,
							description, currency, transactionNo, false, "", DateTime.MinValue, "", rowStr);
						statement.Add(ct);
						continue;
					}

					if (action.ToLower().Contains("tax paid"))
					{
						Statement.CashTransaction ct = new Statement.CashTransaction(date,
							amount,
							CashTransactionType.Tax,
							description, currency, transactionNo, false, "", DateTime.MinValue, "", rowStr);

						statement.Add(ct);
						continue;
					}

					if (action.Contains("DISTR"))
					{
						Statement.CashTransaction ct = new Statement.CashTransaction(date,
							amount,
							CashTransactionType.AllocationAdjustment, description, currency, transactionNo, false, "", DateTime.MinValue, "", rowStr);
						statement.Add(ct);
						continue;
					}

					decimal quantity2 = 0, price = 0, commission = 0, fees = 0;

					// This parse is skipped when an earlier parse failed, leaving quantity2 at 0;
					// the failure is logged, but the row goes on.
					parsingSucceeded = parsingSucceeded && TryParseDecimal(selector.Quantity, row, out quantity2);
					if (!parsingSucceeded)
					{
						_ImportContext.FeedbackService.AddStatusText(
							$"Unable to parse quantity: {(string)row[selector.Quantity]} line: {rowStr}", MessageType.Corrupted);
					}

					if (action.Contains("REINVESTMENT"))
					{
						// Price is derived as cash per share; for example amount -250 and quantity
						// 5 give 50. A zero quantity makes the decimal division throw, and the
						// catch below reports it.
						price = Math.Abs(amount / quantity2);

						Statement.Trade t = new Statement.Trade(date, symbol, description, quantity2, 1, price, currency,
							InstrumentType.Stock, "", 0, "", rowStr);
						statement.Add(t);
					}
					else if (
						action.Contains("BOUGHT") ||
						action.Contains("SOLD") ||
						action.Contains("ASSIGNED") ||
						action.ToUpper().Contains("TRANSFER OF ASSETS"))
					{
						InstrumentType it = InstrumentType.Stock;
						OptionType ot = OptionType.Unknown;
						decimal ssize = 1;
						decimal strike = 0;
						DateTime? expiry = null;
						// Assigned rows keep price 0. Commission and fees fall back to 0 when
						// unreadable and are summed into the trade's commission.
						if (!action.StartsWith("ASSIGNED"))
						{
							parsingSucceeded = parsingSucceeded && TryParseDecimal(selector.Price, row, out price);
							if (!parsingSucceeded)
							{
								_ImportContext.FeedbackService.AddStatusText(
									$"Unable to parse price: {(string)row[selector.Price]} line: {rowStr}", MessageType.Corrupted);
							}
						}
						if (!TryParseDecimal(selector.Commission, row, out commission)) commission = 0;
						if (!TryParseDecimal(selector.Fees, row, out fees)) fees = 0;
						// create 1 minute difference between trades to ensure potential lifo/fifo order is correct
						Statement.Trade previousTrade = null;
						// A trade in a symbol already traded that day is placed one minute after
						// the previous one, and any other trade is placed 10 hours after its
						// parsed time. With dates that carry no time, one day's trades get 10:00,
						// 10:01, 10:02; since rows are read bottom-up, the last table row gets the
						// earliest time.
						if (_LastInsertedTrades.ContainsKey(symbol))
						{
							previousTrade = _LastInsertedTrades[symbol];
						}
						if (previousTrade != null && previousTrade.Ticker == symbol &&
							previousTrade.Date.Year == date.Year && previousTrade.Date.Month == date.Month &&
							previousTrade.Date.Day == date.Day)
						{
							date = previousTrade.Date;
							date = date.AddMinutes(1);
						}
						else
						{
							date = date.AddHours(10);
						}

						// try parse option
						string ticker = symbol, displayName = symbol;
						// A matching symbol becomes an option: displayName keeps the text after
						// the dash, ticker keeps the ticker group, and expiry is read from the six
						// digits as yyMMdd. Otherwise the instrument is a stock with symbol as
						// both names.
						Match m = _OptionPattern.Match(symbol);
						if (m.Success)
						{
							it = InstrumentType.Option;
							displayName = m.Groups["symbol"].Value;
							ticker = m.Groups["ticker"].Value;
							strike = decimal.Parse(m.Groups["strike"].Value, _Culture);
							if (m.Groups["pc"].Value.ToLower() == "p")
								ot = OptionType.Put;
							else
								ot = OptionType.Call;
							// get multiplier (may fail -> multiplier 1 (=>Stock?)
							ssize = GetOptionMultiplier(description);
							expiry = DateTime.ParseExact(m.Groups["date"].Value, "yyMMdd", _Culture);
						}

						// create trade
						var iReal = _ImportContext.DatabaseService.EnsureInstrument(displayName, description,
								currency,
								it, ot, expiry, ssize, strike, ticker, ""
							);
						if (action.ToUpper().Contains("TRANSFER OF ASSETS"))
						{
							// is a money transfer
							var iTransfer = new Statement.Transfer(
								iReal,
								quantity2 > 0 ? Statement.Transfer.Type.In : Statement.Transfer.Type.Out,
								date,
								quantity2, 0, 1, string.Empty, rowStr, string.Empty
							);
						}
						else
						{
							// normal trade
							Statement.Trade t = new Statement.Trade(iReal,
								date, quantity2, price, commission + fees,
								"", rowStr);
							statement.Add(t);
							// The trade is stored per symbol, so the next same-day trade in that
							// symbol is timed one minute later.
							_LastInsertedTrades[symbol] = t;
						}
					}
					else if (action.ToLower().Contains("expired") & parsingSucceeded)
					{
						InstrumentType it = InstrumentType.Stock;
						OptionType ot = OptionType.Unknown;
						decimal ssize = 1;
						decimal strike = 0;
						DateTime? expiry = null;
						price = 0;
						commission = 0;
						fees = 0;

						// create 1 minute difference between trades to ensure potential lifo/fifo order is correct
						Statement.Trade previousTrade = null;
						if (_LastInsertedTrades.ContainsKey(symbol))
						{
							previousTrade = _LastInsertedTrades[symbol];
						}
						if (previousTrade != null && previousTrade.Ticker == symbol &&
							previousTrade.Date.Year == date.Year && previousTrade.Date.Month == date.Month &&
							previousTrade.Date.Day == date.Day)
						{
							date = previousTrade.Date;
							date = date.AddMinutes(1);
						}
						else
						{
							date = date.AddHours(10);
						}

						// try parse option
						string ticker = "", displayName = "";
						Match m = _OptionPattern.Match(symbol);
						if (m.Success)
						{
							it = InstrumentType.Option;
							displayName = m.Groups["symbol"].Value;
							ticker = m.Groups["ticker"].Value;
							strike = decimal.Parse(m.Groups["strike"].Value, _Culture);
							if (m.Groups["pc"].Value.ToLower() == "p")
								ot = OptionType.Put;
							else
								ot = OptionType.Call;
							expiry = DateTime.ParseExact(m.Groups["date"].Value, "yyMMdd", _Culture);
							// get multiplier (may fail -> multiplier 1 (=>Stock?)
							ssize = GetOptionMultiplier(description);



							// create trade
							Statement.Trade t = new Statement.Trade(
								_ImportContext.DatabaseService.EnsureInstrument(displayName, description,
								currency,
								it, ot, expiry, ssize, strike, ticker, ""),
								date, quantity2, price, commission,
								"", rowStr);
							statement.Add(t);
							_LastInsertedTrades[symbol] = t;
						}
					}
				}

				catch (Exception e)
				{
					// Any exception, such as an expiry that ParseExact rejects, is reported with
					// the row text, and the loop moves on to the next row.
					_ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowStr}  message: {e.Message}");
				}
			}
			return new List<Statement>(statements.Values);
		}

		/// <summary>
		/// Counts cells that are null or whitespace strings and rejects the row once more than two
		/// of the first five are empty; empty, empty, value, empty fails at the fourth cell. Cells
		/// after the fifth are counted but can no longer reject the row. DBNull values are not
		/// counted as empty.
		/// </summary>
		private bool CheckRowSanity(DataRow row)
		{
			int first10Columns = 0; // count of cells checked so far
			int emptyCells = 0; // count of empty cells
			foreach (var item in row.ItemArray)
			{
				if ((item == null) || (item is String && String.IsNullOrWhiteSpace(((String)item))))
				{
					emptyCells++;
				}
				first10Columns++;
				if (first10Columns < 6 && emptyCells > 2)
				{
					// more than 2 of the first 5 cells are empty
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Picks the "($)" header set if any column name contains "$", otherwise the plain set; it
		/// doesn't check that the other columns exist.
		/// </summary>
		private IColumnNames GetClassSelector(DataColumnCollection columns)
		{
			foreach (var column in columns.Cast<DataColumn>())
			{
				if (column.ColumnName.Contains("$"))
					return new ColumnNames();
			}
			return new ColumnNamesV2();
		}

		/// <summary>
		/// Returns the share count from "(N SHS" in the description, or 100 when that text is
		/// missing or can't be parsed.
		/// </summary>
		private decimal GetOptionMultiplier(string description)
		{
			Match m = _OptionMultiplierPattern.Match(description);
			decimal result;
			if (m.Success && decimal.TryParse(m.Groups["multiplier"].Value, out result))
				return result;
			else
				return new decimal(100);
		}

		/// <summary>
		/// Accepts every table, so layout problems only show up while rows are processed.
		/// </summary>
		protected override bool ColumnsAreOK(DataTable table)
		{
			return true;
		}


	}
}
