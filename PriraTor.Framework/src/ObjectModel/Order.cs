/*
 * Stores trade orders in the Orders table of a SQL Server Compact database through the shared
 * helpers of EntityBase and DALHelper. Every operation pairs a SQL text from the nested Metadata
 * class with parameters named after the Metadata column names, so those names must match the @
 * placeholders in the texts. Every read goes through LoadOrder, which copies one reader row into
 * an Order, and every update writes all fields at once. CreateBulk skips SQL and inserts rows
 * straight into the table, and PTagCollection queries a position's tags again each time it is
 * enumerated.
 */
using System;
using System.Linq;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Data.Common;
using PriraTor.Common;

namespace PriraTor.ObjectModel
{
    [System.Diagnostics.DebuggerDisplay("Order Type={OrderType}, Price={Price}, ID={ID}, Date={Date}")]
    public partial class Order : EntityBase, IOrder
    {
        #region Public properties

        public decimal Price { get; set; }
        public DateTime Date { get; set; }
        public DateTime? ExpirationDate { get; set; }
        /// <summary>
        /// Null means the order is not tied to a trade. GetByTradeID and Delete(Trade) filter on
        /// this column, and the position query joins it to Trades.ID.
        /// </summary>
        public long? BindOpenTradeID { get; set; }
        public OrdrType OrderType { get; set; }
        public long InstrumentID { get; set; }
        /// <summary>
        /// Create always stores null here, so only Update can give an order a split position.
        /// </summary>
        public long? BindSplitPositionID { get; set; }

        /// <summary>
        /// Browsable(false) hides this property from property grids, while it is still saved and
        /// loaded like the others.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public long AccountID { get; set; }

        #endregion

        #region CreateOrder/UpdateOrder

        /// <summary>
        /// CreateEntity runs the INSERT with the parameters added by the callback, and its result
        /// becomes the new Order's ID. The returned object is filled from the arguments rather than
        /// read back from the database.
        /// </summary>
        public static IOrder Create(decimal price, DateTime date, DateTime? expirationDate, long? bindOpenTradeID, OrdrType type, long instrumentID, long accountID)
        {
            return new Order(CreateEntity(Metadata.CommandTexts.Insert, command =>
            {
                DALHelper.AddParam(command, Metadata.Columns.Price, price);
                DALHelper.AddNullableParam(command, Metadata.Columns.ExpirationDate, expirationDate);
                DALHelper.AddNullableParam(command, Metadata.Columns.BindOpenTradeID, bindOpenTradeID);
                DALHelper.AddParam(command, Metadata.Columns.OrderType, (int)type);
                DALHelper.AddParam(command, Metadata.Columns.Date, date);
                DALHelper.AddParam(command, Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddParam(command, Metadata.Columns.AccountID, accountID);
                // The Insert text names @BindSplitPositionID, so the parameter must be supplied
                // even though a new order never has a split position.
                DALHelper.AddNullableParam(command, Metadata.Columns.BindSplitPositionID, default(long?));
            })) { Price = price, ExpirationDate = expirationDate, BindOpenTradeID = bindOpenTradeID, OrderType = type, Date = date, InstrumentID = instrumentID, AccountID = accountID, BindSplitPositionID = default(long?) };
        }
        /// <summary>
        /// Every column is written, so any field the caller leaves out would be overwritten with
        /// the value passed here. OrderType is stored as its integer value.
        /// </summary>
        static void UpdateOrder(long iD, decimal price, DateTime date, DateTime? expirationDate, long? bindOpenTradeID, OrdrType orderType, long instrumentID, long accountID, long? bindSplitPositionID)
        {
            UpdateEntity(Metadata.CommandTexts.Update, command =>
            {
                DALHelper.AddParam(command, Metadata.Columns.ID, iD);
                DALHelper.AddParam(command, Metadata.Columns.Price, price);
                DALHelper.AddNullableParam(command, Metadata.Columns.ExpirationDate, expirationDate);
                DALHelper.AddNullableParam(command, Metadata.Columns.BindOpenTradeID, bindOpenTradeID);
                DALHelper.AddParam(command, Metadata.Columns.OrderType, (int)orderType);
                DALHelper.AddParam(command, Metadata.Columns.Date, date);
                DALHelper.AddParam(command, Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddParam(command, Metadata.Columns.AccountID, accountID);
                DALHelper.AddNullableParam(command, Metadata.Columns.BindSplitPositionID, bindSplitPositionID);
            });
        }
        /// <summary>
        /// Sends the whole in-memory state, so changing one property and calling Update also saves
        /// any other unsaved changes on this instance.
        /// </summary>
        public override void Update()
        {
            UpdateOrder(this.ID, this.Price, this.Date, this.ExpirationDate, this.BindOpenTradeID, this.OrderType, this.InstrumentID, this.AccountID, this.BindSplitPositionID);
        }
        #endregion

        #region LoadOrder
        /// <summary>
        /// Returns null when LoadEntity reports that no row with this ID was found, instead of a
        /// half-filled Order.
        /// </summary>
        public static IOrder Load(long id)
        {
            var order = new Order(id);
            return LoadEntity<Order>(Metadata.CommandTexts.Load, order, LoadOrder) ? order : null;
        }
        /// <summary>
        /// Reads each value by column name, so it does not depend on the order of the select list.
        /// The ID is not read here because the Order is built with its ID beforehand.
        /// </summary>
        static void LoadOrder(Order order, DbDataReader reader)
        {
            order.Price = DALHelper.GetDecimal(reader, Metadata.Columns.Price);
            order.ExpirationDate = DALHelper.GetNullableDateTime(reader, Metadata.Columns.ExpirationDate);
            // The table holds the enum as an int, the same value written by Create, Update and
            // CreateBulk.
            order.OrderType = (OrdrType)DALHelper.GetInt32(reader, Metadata.Columns.OrderType);
            order.BindOpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindOpenTradeID);
            order.Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
            order.InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
            order.AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
            order.BindSplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindSplitPositionID);
        }
        #endregion

        #region Delete
        public override void Delete()
        {
            this.DeleteEntity(Metadata.CommandTexts.Delete);
        }
        public static void Delete(Trade trade)
        {
            var command = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByBindOpenTradeID);
            DALHelper.AddParam(command, Metadata.Columns.BindOpenTradeID, trade.ID);
            DALHelper.ExecuteNonQuery(command);
        }
        public static void Delete(Instrument instrument)
        {
            var command = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByInstrumentID);
            DALHelper.AddParam(command, Metadata.Columns.InstrumentID, instrument.ID);
            DALHelper.ExecuteNonQuery(command);
        }
        public static void Delete(Account account)
        {
            var command = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByAccountID);
            DALHelper.AddParam(command, Metadata.Columns.AccountID, account.ID);
            DALHelper.ExecuteNonQuery(command);
        }
        #endregion

        #region GetOrder
        /// <summary>
        /// Results come sorted by ExpirationDate, then by ID to keep a stable order among equal
        /// dates.
        /// </summary>
        public static IOrder[] GetByTradeID(long tradeID)
        {
            return GetByID(
                tradeID,
                Metadata.CommandTexts.LoadByTradeID,
                Metadata.Columns.BindOpenTradeID,
                id => new Order(id),
                LoadOrder);
        }

        internal static IOrder[] GetByPositionID(long id)
        {
            return GetByID(
                id,
                Metadata.CommandTexts.LoadByPositionID,
                Metadata.Params.PositionID,
                idd => new Order(idd),
                LoadOrder);
        }

        public static IOrder[] GetByInstrumentID(long instrumentID)
        {
            return GetByID(
                instrumentID,
                Metadata.CommandTexts.LoadByInstrumentID,
                Metadata.Columns.InstrumentID,
                id => new Order(id),
                LoadOrder);
        }
        public static IOrder[] GetByBindSplitPositionID(long bindSplitPositionID)
        {
            return GetByID(
                bindSplitPositionID,
                Metadata.CommandTexts.LoadByBindSplitPositionID,
                Metadata.Columns.BindSplitPositionID,
                id => new Order(id),
                LoadOrder);
        }

        /// <summary>
        /// Every order sorted by Date and then ID. GetByAccountID uses the same ordering for a
        /// single account.
        /// </summary>
        public static IOrder[] GetAll()
        {
            return GetAll(
                    Metadata.CommandTexts.GetAll,
                    id => new Order(id),
                    LoadOrder);
        }
        public static IOrder[] GetByAccountID(long accountID)
        {
            return GetByID(
                accountID,
                Metadata.CommandTexts.GetByAccountID,
                Metadata.Columns.AccountID,
                id => new Order(id),
                LoadOrder);
        }
        
        /// <summary>
        /// Overwrites this instance's fields with the stored row for its current ID, discarding
        /// unsaved changes.
        /// </summary>
        public void Reload()
        {
            LoadEntity(
                    Metadata.CommandTexts.Load,
                    this,
                    LoadOrder);
        }

        #endregion

        #region Utility methods
        /// <summary>
        /// Reads column 0 of the first row of the COUNT query. If the reader yields no row at all,
        /// the method throws instead of returning zero.
        /// </summary>
        public static int GetCount()
        {
            using (var reader = DALHelper.CreateReader(Metadata.CommandTexts.GetCount))
            {
                while (reader.Read())
                    return DALHelper.GetInt32(reader, 0);
            }

            throw new Exception("DB consystency error");
        }
        #endregion

        #region CreateBulk
        /// <summary>
        /// Inserts rows directly into the Orders table without SQL text, by setting values by
        /// ordinal. Ordinals 1 to 7 must follow the table's physical column order, and ordinal 0 is
        /// never set. BindSplitPositionID is not set either, as Skeleton has no such field.
        /// </summary>
        public static void CreateBulk(IEnumerable<Skeleton> source)
        {
            DALHelper.CreateTableDirect("Orders", result =>
            {
                Skeleton rec;
                // A single record is reused for every item: each pass overwrites ordinals 1 to 7
                // before Insert, so no values carry over between rows.
                var updatableRecord = result.CreateRecord();
                var ordinals = updatableRecord.FieldCount;
                foreach (var item in source)
                {
                    rec = item;
                    updatableRecord.SetValue(1, rec.Price);
                    updatableRecord.SetValue(2, rec.OrderType);
                    updatableRecord.SetValue(3, rec.ExpirationDate);
                    updatableRecord.SetValue(4, rec.BindOpenTradeID);
                    updatableRecord.SetValue(5, rec.Date);
                    updatableRecord.SetValue(6, rec.InstrumentID);
                    updatableRecord.SetValue(7, rec.AccountID);
                    result.Insert(updatableRecord);
                }
            });
        }
        /// <summary>
        /// Holds the values for one bulk-inserted row. It has no ID and no split position, matching
        /// what CreateBulk writes.
        /// </summary>
        public class Skeleton
        {
            public decimal Price { get; set; }
            public DateTime Date { get; set; }
            public DateTime? ExpirationDate { get; set; }
            public long? BindOpenTradeID { get; set; }
            public OrdrType OrderType { get; set; }
            public long InstrumentID { get; set; }
            public long AccountID { get; set; }
        }
        #endregion

        #region Metadata
        /// <summary>
        /// Holds every SQL text and column name the class uses, so a column rename has to be made
        /// here and in each command text.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public readonly static string Price = "Price";
                public readonly static string ExpirationDate = "ExpirationDate";
                public readonly static string InstrumentID = "InstrumentID";
                public readonly static string Date = "Date";
                public readonly static string AccountID = "AccountID";
                public readonly static string BindOpenTradeID = "BindOpenTradeID";
                public readonly static string OrderType = "OrderType";
                public readonly static string BindSplitPositionID = "BindSplitPositionID";

                /// <summary>
                /// The trailing dot makes each entry in AllColumns a qualified name such as
                /// Orders.Price. This keeps the shared select list usable in the join query, where
                /// other tables can have columns with the same names.
                /// </summary>
                static readonly string _tableName = "Orders.";

                private static string[] _cols;
                /// <summary>
                /// Built on first use and then reused. Its order only sets the select list order,
                /// because LoadOrder reads by name.
                /// </summary>
                public static string[] AllColumns
                {
                    get
                    {
                        if (_cols == null)
                        {
                            _cols = new string[]{
                                _tableName + Price ,
                                _tableName + ExpirationDate ,
                                _tableName + BindOpenTradeID ,
                                _tableName + OrderType ,
                                _tableName + InstrumentID,
                                _tableName + Date ,
                                _tableName + AccountID,
                                _tableName + BindSplitPositionID 
                            };
                        }
                        return _cols;
                    }
                }

                /// <summary>
                /// Joins the qualified names with commas, giving for example "Orders.Price,
                /// Orders.ExpirationDate, ..." for the SELECT clauses.
                /// </summary>
                public static string AllTradeColumns
                {
                    get { return String.Join(", ", AllColumns); }
                }
            }
            public static class CommandTexts
            {
                /// <summary>
                /// Static field initializers run in textual order, so this field must stay above
                /// the texts that use it; otherwise they would take it as null and lose their
                /// select list.
                /// </summary>
                static readonly string SelectOrder = "SELECT Orders.ID, " + Columns.AllTradeColumns;
                public readonly static string Load = SelectOrder + " FROM Orders WHERE Orders.ID=@ID";
                public readonly static string LoadByTradeID = SelectOrder + " FROM Orders"
                        + "   WHERE BindOpenTradeID=@BindOpenTradeID ORDER BY Orders.ExpirationDate, Orders.ID";
                public readonly static string LoadByInstrumentID = SelectOrder + " FROM Orders"
                                + "   WHERE InstrumentID=@InstrumentID ORDER BY Orders.ExpirationDate, Orders.ID";
                /// <summary>
                /// Walks from a position through PTrades to its trades and then to the orders bound
                /// to those trades, sorted by order Date. A position with no trades returns no
                /// orders.
                /// </summary>
                public readonly static string LoadByPositionID =
                    SelectOrder + @"    FROM            Positions INNER JOIN
                         PTrades ON Positions.ID = PTrades.PositionID INNER JOIN
                         Trades ON PTrades.TradeID = Trades.ID INNER JOIN
                         Orders ON Trades.ID = Orders.BindOpenTradeID
                        WHERE        (Positions.ID = @PositionID) ORDER BY Orders.Date";
                public readonly static string LoadByBindSplitPositionID = SelectOrder + " FROM Orders WHERE Orders.BindSplitPositionID=@BindSplitPositionID";
                public readonly static string Delete = "DELETE FROM Orders WHERE ID=@ID";
                public readonly static string DeleteByBindOpenTradeID = "DELETE FROM Orders WHERE BindOpenTradeID=@BindOpenTradeID";
                public readonly static string DeleteByInstrumentID = "DELETE FROM Orders WHERE InstrumentID=@InstrumentID";
                public readonly static string DeleteByAccountID = "DELETE FROM Orders WHERE AccountID=@AccountID";
                public readonly static string Update = @"UPDATE Orders SET Price=@Price, ExpirationDate=@ExpirationDate, BindOpenTradeID=@BindOpenTradeID, OrderType=@OrderType, InstrumentID=@InstrumentID, Date=@Date, AccountID=@AccountID, BindSplitPositionID=@BindSplitPositionID WHERE ID=@ID";
                /// <summary>
                /// The placeholders are bound by name, so the column order here does not need to
                /// match the order in which Create adds parameters.
                /// </summary>
                public readonly static string Insert = @"INSERT INTO Orders (Price, ExpirationDate, OrderType, BindOpenTradeID, InstrumentID, Date, AccountID, BindSplitPositionID) VALUES (@Price, @ExpirationDate, @OrderType, @BindOpenTradeID, @InstrumentID, @Date, @AccountID, @BindSplitPositionID)";
                public readonly static string GetAll = SelectOrder + " FROM Orders ORDER BY Orders.Date, Orders.ID";
                public readonly static string GetByAccountID = SelectOrder + " FROM Orders WHERE AccountID=@AccountID ORDER BY Orders.Date, Orders.ID";
                public readonly static string GetCount = @"SELECT Count(*) FROM Orders ";
            }
            public static class Params
            {
                /// <summary>
                /// Names parameters that are not Orders columns. It is currently used only by the
                /// position join query.
                /// </summary>
                public readonly static string PositionID = "PositionID";
            }
        }
        #endregion
    }
    /// <summary>
    /// Lists the tags of one position. It keeps only the owner, so every enumeration queries the
    /// database again and sees the current tags.
    /// </summary>
    public class PTagCollection : IEnumerable<Tag>
    {
        readonly Position pos;
        public PTagCollection(Position owner)
        {
            pos = owner;
        }
        public IEnumerator<Tag> GetEnumerator()
        {
            // The boxed List enumerator returned by the non-generic method also implements
            // IEnumerator<Tag>, so this cast succeeds and both paths share one query.
            return (IEnumerator<Tag>)((System.Collections.IEnumerable)this).GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // ToList takes a snapshot, so changes to the position's tags during enumeration do not
            // affect the running loop.
            return Tag.GetByPositionID(pos.ID).ToList().GetEnumerator();
        }
    }
}
