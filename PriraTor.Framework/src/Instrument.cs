/*
 * Holds the column names and SQL statements that the Instrument model uses against the Instruments
 * table. The model passes the Columns names when it adds command parameters and reads result rows.
 * Each name must therefore match both the @ placeholder in the CommandTexts statements and the
 * real table column. Renaming a field here without editing the SQL breaks parameter binding or row
 * reading.
 */
using System;
using PriraTor;
using PriraTor.Framework;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;

namespace PriraTor
{
    namespace ObjectModel
    {
        public partial class Instrument : EntityBase
        {
            protected internal static class Metadata
            {
                public static class Columns
                {
                    public static readonly string Ticker = "Ticker";
                    public static readonly string Description = "Description";
                    public static readonly string ISOCurrencySymbol = "ISOCurrencySymbol";
                    public static readonly string Type = "Type";
                    /// <summary>
                    /// The model property is Flags, but the column and the SQL placeholder are
                    /// IFlags. Keep all three aligned.
                    /// </summary>
                    public static readonly string Flags = "IFlags";
                    public static readonly string Multiplier = "Multiplier";
                    public static readonly string ExpirationDate = "ExpirationDate";
                    public static readonly string OptionType = "OptionType";
                    public static readonly string Strike = "Strike";
                    public static readonly string UnderlyingSymbol = "UnderlyingSymbol";
                    public static readonly string UnderlyingInstrumentID = "UnderlyingInstrumentID";
                    public static readonly string PriceHistoryLastUpdated = "PriceHistoryLastUpdated";
                    public static readonly string PrimaryExchange = "PrimaryExchange";
                    public static readonly string TickSize = "TickSize";
                    public static readonly string DownloadSymbol = "DownloadSymbol";
                    public static readonly string SpreadType = "SpreadType";
                    public static readonly string ConId = "ConId";
                    public static readonly string PriceHistoryLastUpdatedIntraday = "PriceHistoryLastUpdatedIntraday";

                    /// <summary>
                    /// The trailing dot is part of the prefix, so concatenation yields qualified
                    /// names such as Instruments.Ticker.
                    /// </summary>
                    public static readonly string TableName = "Instruments.";

                    static Columns()
                    {

                    }

                    /// <summary>
                    /// Built on first read and reused afterwards. The @ before each identifier in
                    /// the list is C# verbatim-identifier syntax and does not appear in the
                    /// strings.
                    /// </summary>
                    private static string[] _AllColumns;
                    public static string[] AllColumns
                    {
                        get
                        {
                            if (_AllColumns == null)
                            {
                                _AllColumns = new string[]
								{
									TableName + @Ticker
									,TableName + @Description
									,TableName + @ISOCurrencySymbol
									,TableName + @Type
									,TableName + @Multiplier
									,TableName + @ExpirationDate
									,TableName + @OptionType
									,TableName + @Strike
									,TableName + @UnderlyingSymbol
									,TableName + @UnderlyingInstrumentID
									,TableName + @PriceHistoryLastUpdated
									,TableName + @Flags
									,TableName + @PrimaryExchange
									,TableName + @TickSize
									,TableName + @DownloadSymbol
									,TableName + @SpreadType
									,TableName + @ConId
									,TableName + @PriceHistoryLastUpdatedIntraday
								};
                            }
                            return _AllColumns;
                        }
                    }
                    /// <summary>
                    /// Joins the qualified names with a comma and a space, for example
                    /// "Instruments.Ticker, Instruments.Description, ...".
                    /// </summary>
                    public static string AllInstrumentColumns
                    {
                        get
                        {
                            return string.Join(", ", AllColumns);
                        }
                    }
                }

                public static class Params
                {
                    public static readonly string AccountID = "AccountID";
                }

                public static class CommandTexts
                {
                    public static readonly string Load = "SELECT * FROM Instruments WHERE ID=@ID";

                    public static readonly string LoadByTicker = "SELECT * FROM Instruments WHERE Ticker=@Ticker ";
                    /// <summary>
                    /// A NULL expiry or strike parameter matches NULL columns through the OR
                    /// clauses, because NULL = NULL alone does not evaluate to true in SQL.
                    /// </summary>
                    public static readonly string LoadByKey = "SELECT * FROM Instruments WHERE Ticker=@Ticker AND ISOCurrencySymbol=@ISOCurrencySymbol AND Type=@Type AND (ExpirationDate=@ExpirationDate OR (ExpirationDate IS NULL AND @ExpirationDate IS NULL)) AND  OptionType=@OptionType AND Multiplier=@Multiplier AND (Strike=@Strike OR (Strike IS NULL AND @Strike IS NULL)) AND SpreadType=@SpreadType";

                    public static readonly string Delete = "DELETE FROM Instruments WHERE ID=@ID";

                    /// <summary>
                    /// Overwrites every column except ID, so the static Update must supply all of
                    /// them.
                    /// </summary>
                    public static readonly string Update = "UPDATE Instruments SET Ticker=@Ticker, Description=@Description, ISOCurrencySymbol=@ISOCurrencySymbol, Type=@Type, Multiplier=@Multiplier, ExpirationDate=@ExpirationDate, OptionType=@OptionType, SpreadType=@SpreadType,Strike=@Strike, UnderlyingSymbol=@UnderlyingSymbol, UnderlyingInstrumentID=@UnderlyingInstrumentID, PriceHistoryLastUpdated=@PriceHistoryLastUpdated, IFlags=@IFlags, PrimaryExchange=@PrimaryExchange, TickSize=@TickSize, DownloadSymbol=@DownloadSymbol, ConId=@ConId, PriceHistoryLastUpdatedIntraday=@PriceHistoryLastUpdatedIntraday WHERE ID=@ID";
                    /// <summary>
                    /// Omits ID, PriceHistoryLastUpdated and DownloadSymbol, so this statement
                    /// leaves them unset.
                    /// </summary>
                    public static readonly string Insert = "INSERT INTO Instruments (Ticker, Description, ISOCurrencySymbol, Type, Multiplier, ExpirationDate, OptionType, Strike, UnderlyingSymbol, UnderlyingInstrumentID, IFlags, PrimaryExchange, TickSize, SpreadType, ConId, PriceHistoryLastUpdatedIntraday) VALUES (@Ticker, @Description, @ISOCurrencySymbol, @Type, @Multiplier, @ExpirationDate, @OptionType, @Strike, @UnderlyingSymbol, @UnderlyingInstrumentID, @IFlags, @PrimaryExchange, @TickSize, @SpreadType, @ConId, @PriceHistoryLastUpdatedIntraday)";

                    public static readonly string GetAll = "SELECT * FROM Instruments";
                    public static readonly string GetAllCurrencies = "SELECT DISTINCT ISOCurrencySymbol FROM Instruments";
                    /// <summary>
                    /// DummyTicker is concatenated into the literal when the class initializes,
                    /// giving the condition WHERE Ticker != '????'.
                    /// </summary>
                    public static readonly string GetAllTickers = "SELECT DISTINCT Ticker FROM Instruments WHERE Ticker != '" + DummyTicker + "'";
                    public static readonly string GetAllUnderlyingSymbols = "SELECT DISTINCT UnderlyingSymbol FROM Instruments WHERE UnderlyingSymbol IS NOT NULL AND Ticker != '" + DummyTicker + "'";
                    /// <summary>
                    /// Selects the instruments whose UnderlyingInstrumentID equals the parameter.
                    /// GetUnderlyingInstruments, and through it both Delete methods, depend on
                    /// this.
                    /// </summary>
                    public static readonly string GetDerivedInstruments = "SELECT * FROM Instruments WHERE UnderlyingInstrumentID = @UnderlyingInstrumentID";

                    public static readonly string GetCount = "SELECT Count(*) FROM Instruments";

                    public static readonly string GetUnderlyingsForAnInstrument = "SELECT * FROM Instruments WHERE UnderlyingSymbol = @UnderlyingSymbol";
                    public static readonly string GetInstrumentsByTickerCurrencyAssetCategory = "SELECT * FROM Instruments WHERE Ticker=@Ticker AND ISOCurrencySymbol=@ISOCurrencySymbol AND Type=@Type";

                }
            }
        }
    }
}
