/*
 * Maps rows of the Orders table to Order entities implementing IOrder. Create inserts a row and
 * returns an object built from its arguments. The query methods run SELECT texts and, for each
 * row, build an Order from its ID and let Fill copy the columns into the fields, while Update and
 * Delete write changes back by ID. CreateBulk instead writes many orders straight into the table
 * through a SqlServerCe result set. All SQL lives in the nested Metadata class, whose SELECT texts
 * share one table-qualified column list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Reflection;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Skeletons;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Debugger summary shows the order type, price, ID and date.
    /// </summary>
    [DebuggerDisplay("Order Type={_OrderType}, Price={_Price}, ID={_ID}, Date={_Date}")]
    [Obfuscation(Feature = "properties renaming")]
    public class Order : EntityBase, IOrder
    {
        /// <summary>
        /// Fields mirror the Orders columns one for one; Fill writes them directly, and the public
        /// setters change only memory until Update is called.
        /// </summary>
        private long _InstrumentID;
        private decimal _Price;
        /// <summary>
        /// Saved as an int in the OrderType column, so the enum's numeric values must stay stable
        /// for rows already stored.
        /// </summary>
        private OrdrType _OrderType;
        private DateTime? _ExpirationDate;
        /// <summary>
        /// Null when the order is bound to no open trade; such orders never appear in
        /// GetByPositionID, whose inner join runs through BindOpenTradeID.
        /// </summary>
        private long? _BindOpenTradeID;
        private DateTime _Date;
        private long _AccountID;
        private long? _BindSplitPositionID;

        #region IOrder Members

        public decimal Price
        {
            get { return _Price; }
            set { _Price = value; }
        }

        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        public DateTime? ExpirationDate
        {
            get { return _ExpirationDate; }
            set { _ExpirationDate = value; }
        }

        public long? BindOpenTradeID
        {
            get { return _BindOpenTradeID; }
            set { _BindOpenTradeID = value; }
        }

        public OrdrType OrderType
        {
            get { return _OrderType; }
            set { _OrderType = value; }
        }

        public long InstrumentID
        {
            get { return _InstrumentID; }
            set { _InstrumentID = value; }
        }

        public long? BindSplitPositionID
        {
            get { return _BindSplitPositionID; }
            set { _BindSplitPositionID = value; }
        }

        /// <summary>
        /// Hidden from property grids by Browsable(false); it still reads and writes like the other
        /// members.
        /// </summary>
        [Browsable(false)]
        public long AccountID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }

        #endregion

        /// <summary>
        /// Only the ID is set here; Fill or an object initializer supplies the other fields.
        /// </summary>
        protected Order(long id)
            : base(id)
        {
        }

        /// <summary>
        /// Inserts a new order and returns an Order built from the arguments under the ID from
        /// CreateEntity. The split-position binding is always null here, in the row and on the
        /// object; to bind one, set BindSplitPositionID afterwards and call Update.
        /// </summary>
        public static IOrder Create(decimal price, DateTime date, DateTime? expirationDate,
            long? bindOpenTradeID, OrdrType type, long instrumentID, long accountID)
        {
            // One local null feeds both the insert parameter and the returned object, so the two
            // agree.
            long? _BindSplitPositionID = null;
            return new Order(CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    cmd.AddParam(Metadata.Columns.Price, price);
                    cmd.AddNullableParam(Metadata.Columns.ExpirationDate, expirationDate);
                    cmd.AddNullableParam(Metadata.Columns.BindOpenTradeID, bindOpenTradeID);
                    // The enum is stored as its int value and Fill casts it back.
                    cmd.AddParam(Metadata.Columns.OrderType, (int)type);
                    cmd.AddParam(Metadata.Columns.Date, date);
                    cmd.AddParam(Metadata.Columns.InstrumentID, instrumentID);
                    cmd.AddParam(Metadata.Columns.AccountID, accountID);
                    cmd.AddNullableParam(Metadata.Columns.BindSplitPositionID, _BindSplitPositionID);
                }))
            {
                // The initializer mirrors the inserted values, so the caller gets a complete
                // object without a reload.
                Price = price,
                ExpirationDate = expirationDate,
                BindOpenTradeID = bindOpenTradeID,
                OrderType = type,
                Date = date,
                InstrumentID = instrumentID,
                AccountID = accountID,
                BindSplitPositionID = _BindSplitPositionID,
            }; ;
        }

        /// <summary>
        /// Writes every column of the row with the given ID, nullable ones included, so callers
        /// must pass current values for the fields they do not mean to change.
        /// </summary>
        public static void Update(long id, decimal price, DateTime date, DateTime? expirationDate,
            long? bindOpenTradeID, OrdrType type, long instrumentID, long accountID, long? bindSplitPositionID)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                cmd =>
                {
                    // EntityBase.Metadata is named because Order's own Metadata hides it and
                    // declares no ID column.
                    cmd.AddParam(EntityBase.Metadata.Columns.ID, id);
                    cmd.AddParam(Metadata.Columns.Price, price);
                    cmd.AddNullableParam(Metadata.Columns.ExpirationDate, expirationDate);
                    cmd.AddNullableParam(Metadata.Columns.BindOpenTradeID, bindOpenTradeID);
                    cmd.AddParam(Metadata.Columns.OrderType, (int)type);
                    cmd.AddParam(Metadata.Columns.Date, date);
                    cmd.AddParam(Metadata.Columns.InstrumentID, instrumentID);
                    cmd.AddParam(Metadata.Columns.AccountID, accountID);
                    cmd.AddNullableParam(Metadata.Columns.BindSplitPositionID, bindSplitPositionID);

    });
        }

        /// <summary>
        /// Persists the in-memory fields under this order's ID.
        /// </summary>
        public override void Update()
        {
            Update(ID, _Price, _Date, _ExpirationDate, _BindOpenTradeID, _OrderType, _InstrumentID, _AccountID, _BindSplitPositionID);
        }

        /// <summary>
        /// Copies every IOrder property into the static Update, so any IOrder implementation can be
        /// saved; order must not be null.
        /// </summary>
        public static void Update(IOrder order)
        {
            Update(order.ID, order.Price, order.Date, order.ExpirationDate, order.BindOpenTradeID,
                order.OrderType, order.InstrumentID, order.AccountID, order.BindSplitPositionID);
        }

        /// <summary>
        /// Returns null instead of a partly filled object when LoadEntity returns false.
        /// </summary>
        private static IOrder Load(long id)
        {
            Order order = new Order(id);
            if (!LoadEntity(Metadata.CommandTexts.Load, order, Fill))
                return null;

            return order;
        }

        /// <summary>
        /// Reads each column by name, so the column order in QueryBase does not matter;
        /// ExpirationDate, BindOpenTradeID and BindSplitPositionID use nullable getters and the
        /// rest use non-nullable ones.
        /// </summary>
        private static void Fill(Order entity, DbDataReader reader)
        {
            entity._Price = reader.GetDecimal(Metadata.Columns.Price);
            entity._ExpirationDate = reader.GetNullableDateTime(Metadata.Columns.ExpirationDate);
            entity._OrderType = (OrdrType)reader.GetInt32(Metadata.Columns.OrderType);
            entity._BindOpenTradeID = reader.GetNullableInt64(Metadata.Columns.BindOpenTradeID);
            entity._Date = reader.GetDateTime(Metadata.Columns.Date);
            entity._InstrumentID = reader.GetInt64(Metadata.Columns.InstrumentID);
            entity._AccountID = reader.GetInt64(Metadata.Columns.AccountID);
            entity._BindSplitPositionID = reader.GetNullableInt64(Metadata.Columns.BindSplitPositionID);
        }

        /// <summary>
        /// Deletes this order's row by its own ID.
        /// </summary>
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Static form that deletes by the ID of any IOrder.
        /// </summary>
        public static void Delete(IOrder order)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, order.ID);
        }

        /// <summary>
        /// Removes every order whose BindOpenTradeID equals the trade ID; the command is built and
        /// run through DALHelper rather than the EntityBase helpers.
        /// </summary>
        public static void DeleteByTradeID(long tradeID)
        {
            DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByBindOpenTradeID);
            cmd.AddParam(Metadata.Columns.BindOpenTradeID, tradeID);
            DALHelper.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Deletes the instrument's orders across all accounts; instrument must not be null because
        /// its ID is read.
        /// </summary>
        public static void Delete(Instrument instrument)
        {
            DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByInstrumentID);
            cmd.AddParam(Metadata.Columns.InstrumentID, instrument.ID);
            DALHelper.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Removes all orders of the account, whatever the instrument.
        /// </summary>
        public static void DeleteByAccount(long accountID)
        {
            DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByAccountID);
            cmd.AddParam(Metadata.Columns.AccountID, accountID);
            DALHelper.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Reaches orders through their bound open trades: Positions to PTrades to Trades to
        /// Orders.BindOpenTradeID, ordered by order date. The parameter name comes from Params
        /// because the filter is on Positions.ID, not an Orders column.
        /// </summary>
        public static IOrder[] GetByPositionID(long positionID)
        {
            return GetByID(
                positionID,
                Metadata.CommandTexts.LoadByPositionID,
                Metadata.Params.PositionID,
                p => new Order(p),
                Fill);
        }

        /// <summary>
        /// Sorted by ExpirationDate and then ID, so orders sharing an expiration date keep a fixed
        /// order.
        /// </summary>
        public static IOrder[] GetByInstrumentID(long instrumentID)
        {
            return GetByID(
                instrumentID,
                Metadata.CommandTexts.LoadByInstrumentID,
                Metadata.Columns.InstrumentID,
                p => new Order(p),
                Fill);
        }

        /// <summary>
        /// Returns the orders whose BindSplitPositionID equals the argument; the text has no ORDER
        /// BY, so the row order is not fixed.
        /// </summary>
        public static IOrder[] GetByBindSplitPositionID(long bindSplitPositionID)
        {
            return GetByID(
                bindSplitPositionID,
                Metadata.CommandTexts.LoadByBindSplitPositionID,
                Metadata.Columns.BindSplitPositionID,
                p => new Order(p),
                Fill);
        }

        /// <summary>
        /// Every order, sorted by Date and then ID.
        /// </summary>
        public static IOrder[] GetAll()
        {
            return GetAll(
                   Metadata.CommandTexts.GetAll,
                   id => new Order(id),
                   Fill);
        }

        /// <summary>
        /// One account's orders, sorted by Date and then ID.
        /// </summary>
        public static IOrder[] GetByAccountID(long accountID)
        {
            return GetByID(
                accountID,
                Metadata.CommandTexts.GetByAccountID,
                Metadata.Columns.AccountID,
                id => new Order(id),
                Fill);
        }

        /// <summary>
        /// Refreshes this instance's fields from the row with its ID; the boolean from LoadEntity
        /// is not checked here, unlike in Load.
        /// </summary>
        public void Reload()
        {
            LoadEntity(Metadata.CommandTexts.Load, this, Fill);
        }

        /// <summary>
        /// Bulk insert that opens the Orders table directly and inserts one record per skeleton,
        /// without the Insert text or its parameters.
        /// </summary>
        public static void CreateBulk(IEnumerable<OrderSkeleton> source)
        {
            DALHelper.CreateTableDirect("Orders", set =>
            {
                   // One record is created once and refilled for each item before every Insert.
                   var record = set.CreateRecord();
                int fieldCount = record.FieldCount;
                foreach (var item in source)
                {
                    // Values are set by ordinal, so ordinals 1 to 7 must match the physical column
                    // order of the Orders table; ordinal 0 is not assigned here.
                    record.SetValue(1, item.Price   );
                    record.SetValue(2, item.OrderType);
                    record.SetValue(3, item.ExpirationDate);
                    record.SetValue(4, item.BindOpenTradeID);
                    record.SetValue(5, item.Date);
                    record.SetValue(6, item.InstrumentID);
                    record.SetValue(7, item.AccountID);

                    set.Insert(record);
                }
            });
        }

        /// <summary>
        /// Holds the column names and SQL for Order; parameter names in the texts match the Columns
        /// constants passed to AddParam.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Price = "Price";
                public static readonly string ExpirationDate = "ExpirationDate";
                public static readonly string InstrumentID = "InstrumentID";
                public static readonly string Date = "Date";
                public static readonly string AccountID = "AccountID";
                public static readonly string BindOpenTradeID = "BindOpenTradeID";
                public static readonly string OrderType = "OrderType";
                public static readonly string BindSplitPositionID = "BindSplitPositionID";

                /// <summary>
                /// Prefix for the selected columns, so Price becomes Orders.Price; this keeps each
                /// name unambiguous in LoadByPositionID, which also joins Positions, PTrades and
                /// Trades.
                /// </summary>
                private static readonly string TableName = "Orders" + ".";

                private static string[] _AllColumns;

                /// <summary>
                /// Built on first access and cached in _AllColumns; every later call returns the
                /// same array.
                /// </summary>
                public static string[] AllColumns
                {
                    get
                    {
                        if (_AllColumns == null)
                        {
                            _AllColumns = new[]
                                              {
                                                  TableName + Price,
                                                  TableName + ExpirationDate,
                                                  TableName + BindOpenTradeID,
                                                  TableName + OrderType,
                                                  TableName + InstrumentID,
                                                  TableName + Date,
                                                  TableName + AccountID,
                                                  TableName + BindSplitPositionID,
                                              };
                        }
                        return _AllColumns;
                    }
                }

                /// <summary>
                /// Joins AllColumns with ", " on each access, giving "Orders.Price,
                /// Orders.ExpirationDate, …, Orders.BindSplitPositionID".
                /// </summary>
                public static string AllTradeColumns
                {
                    get { return string.Join(", ", AllColumns); }
                }
            }
            public static class Params
            {
                public static readonly string PositionID = "PositionID";
            }

            public static class CommandTexts
            {
                /// <summary>
                /// Must stay above the texts that use it: static readonly fields initialize in
                /// textual order, so a text declared earlier would concatenate null and lose its
                /// SELECT list. It expands to "SELECT Orders.ID, Orders.Price, …".
                /// </summary>
                private static readonly string QueryBase = @"SELECT Orders.ID, " + Columns.AllTradeColumns;

                public static readonly string Load = QueryBase + @" FROM Orders WHERE Orders.ID=@ID";

                public static readonly string LoadByTradeID = QueryBase + @" FROM Orders   WHERE BindOpenTradeID=@BindOpenTradeID ORDER BY Orders.ExpirationDate, Orders.ID";

                public static readonly string LoadByInstrumentID = QueryBase + @" FROM Orders   WHERE InstrumentID=@InstrumentID ORDER BY Orders.ExpirationDate, Orders.ID";

                /// <summary>
                /// The inner joins keep only orders that have a BindOpenTradeID matching a trade of
                /// the position.
                /// </summary>
                public static readonly string LoadByPositionID = QueryBase + @"    FROM            Positions INNER JOIN
                         PTrades ON Positions.ID = PTrades.PositionID INNER JOIN
                         Trades ON PTrades.TradeID = Trades.ID INNER JOIN
                         Orders ON Trades.ID = Orders.BindOpenTradeID
                        WHERE        (Positions.ID = @PositionID) ORDER BY Orders.Date";


                public static readonly string LoadByBindSplitPositionID = QueryBase + @" FROM Orders WHERE Orders.BindSplitPositionID=@BindSplitPositionID";

                public static readonly string Delete = @"DELETE FROM Orders WHERE ID=@ID";

                public static readonly string DeleteByBindOpenTradeID = @"DELETE FROM Orders WHERE BindOpenTradeID=@BindOpenTradeID";

                public static readonly string DeleteByInstrumentID = @"DELETE FROM Orders WHERE InstrumentID=@InstrumentID";

                public static readonly string DeleteByAccountID = @"DELETE FROM Orders WHERE AccountID=@AccountID";

                public static readonly string Update = @"UPDATE Orders SET Price=@Price, ExpirationDate=@ExpirationDate, BindOpenTradeID=@BindOpenTradeID, OrderType=@OrderType, InstrumentID=@InstrumentID, Date=@Date, AccountID=@AccountID, BindSplitPositionID=@BindSplitPositionID WHERE ID=@ID";

                /// <summary>
                /// The column order here need not match the order of AddParam calls in Create,
                /// because parameters bind by name.
                /// </summary>
                public static readonly string Insert = @"INSERT INTO Orders (Price, ExpirationDate, OrderType, BindOpenTradeID, InstrumentID, Date, AccountID, BindSplitPositionID) VALUES (@Price, @ExpirationDate, @OrderType, @BindOpenTradeID, @InstrumentID, @Date, @AccountID, @BindSplitPositionID)";

                public static readonly string GetAll = QueryBase + @" FROM Orders ORDER BY Orders.Date, Orders.ID";

                public static readonly string GetByAccountID = QueryBase + @" FROM Orders WHERE AccountID=@AccountID ORDER BY Orders.Date, Orders.ID";
                public static readonly string GetCount = @"SELECT Count(*) FROM Orders ";
            }
        }
    }
}
