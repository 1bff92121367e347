/*
 * Stores the numbered lines of a trading plan in TradingPlanLineDefinitions. Each line has a
 * description, an integer completeness value, the ID of its plan and an OrderID that places it
 * among that plan's lines. Static methods run their command immediately through the EntityBase and
 * DALHelper helpers. An instance caches one row as LoadHandler fills it and writes it back only
 * through Update. GetHighestOrderID and LoadByTradingPlan both work within one plan, so the next
 * OrderID for a new line can be taken from GetHighestOrderID before calling Create.
 */
using System.Data.Common;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Represents a trading plan line definition.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ID={ID}, Description={Description}, Completeness={Completeness}")]
    public class TradingPlanLineDefinition : EntityBase, ITradingPlanLineDefinition
    {
        /// <summary>
        /// Gets the description for this trading plan line definition.
        /// </summary>
        private string _Description;

        /// <summary>
        /// Gets the completeness for this trading plan line definition.
        /// </summary>
        private int _Completeness;

        /// <summary>
        /// Gets the ID of the trading plan for this trading plan line definition.
        /// </summary>
        private long _TradingPlanID;

        /// <summary>
        /// Gets the order ID for this trading plan line definition.
        /// </summary>
        private int _OrderID;

        /// <summary>
        /// Gets or sets the description for this trading plan line definition.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            // Setters only change the cached values; nothing reaches the database until Update
            // runs.
            set { _Description = value; }
        }

        /// <summary>
        /// Gets or sets the completeness for this trading plan line definition.
        /// </summary>
        public int Completeness
        {
            get { return _Completeness; }
            set { _Completeness = value; }
        }

        /// <summary>
        /// Gets the trading plan for this trading planline definition.
        /// </summary>
        public long TradingPlanID
        {
            // Has no setter because the plan ID is filled only by LoadHandler, and the instance
            // Update writes it back unchanged; moving a line to another plan therefore takes the
            // static Update with a different tradingPlanID.
            get { return _TradingPlanID; }
        }

        /// <summary>
        /// Gets or sets an order ID for this trading plan line definition.
        /// </summary>
        public int OrderID
        {
            get { return _OrderID; }
            // OrderID is stored exactly as given; nothing in this class keeps it unique or gapless
            // within a plan.
            set { _OrderID = value; }
        }

        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // Returns the description, so a line appears as its text wherever it is converted to a
            // string.
            return this.Description;
        }

        /// <summary>
        /// Adds a new <see cref="TradingPlanLineDefinition"/> to the database.
        /// </summary>
        /// <param name="description">
        /// The description of the new trading plan line definition.
        /// </param>
        /// <param name="completeness">
        /// The completeness value of the new trading plan line definition.
        /// </param>
        /// <param name="tradingPlanID">
        /// The ID of the trading plan of the new trading plan line definition.
        /// </param>
        /// <param name="orderID">
        /// The order ID for the new trading plan line definition.
        /// </param>
        public static TradingPlanLineDefinition Create(string description, int completeness, long tradingPlanID, int orderID)
        {
            // Inserts the four values and then reads the row back through Load with the value
            // CreateEntity returns, so the result reflects what was stored; the Insert text
            // supplies no ID, leaving that to the table.
            return Load(CreateEntity(Metadata.CommandTexts.Insert, cmd =>
            {
                DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                DALHelper.AddParam(cmd, Metadata.Columns.Completeness, completeness);
                DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
                DALHelper.AddParam(cmd, Metadata.Columns.OrderID, orderID);
            }));
        }

        /// <summary>
        /// Updates an existing <see cref="TradingPlanLineDefinition"/>.
        /// </summary>
        /// <param name="id">
        /// The ID of the trading plan line definition to update.
        /// </param>
        /// <param name="description">
        /// The description of the trading plan line definition.
        /// </param>
        /// <param name="completeness">
        /// The completeness value of the trading plan line definition.
        /// </param>
        /// <param name="tradingPlanID">
        /// The ID of the trading plan of the trading plan line definition.
        /// </param>
        /// <param name="orderID">
        /// An order ID for the trading plan line definition.
        /// </param>
        public static void Update(long id, string description, int completeness, long tradingPlanID, int orderID)
        {
            UpdateEntity(Metadata.CommandTexts.Update, cmd =>
            {
                // EntityBase.Metadata supplies the ID column name because the nested Metadata
                // class here hides it and lists no ID.
                DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                DALHelper.AddParam(cmd, Metadata.Columns.Completeness, completeness);
                DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
                // Every column is overwritten, so callers must pass the current values for any
                // fields they do not mean to change.
                DALHelper.AddParam(cmd, Metadata.Columns.OrderID, orderID);
            });
        }

        /// <summary>
        /// Updates an existing <see cref="TradingPlanLineDefinition"/>.
        /// </summary>
        public override void Update()
        {
            // Sends all cached fields under this instance's ID, including the TradingPlanID that
            // LoadHandler set.
            Update(ID, _Description, _Completeness, _TradingPlanID, _OrderID);
        }

        /// <summary>
        /// Loads an existing <see cref="TradingPlanLineDefinition"/> from the database and returns
        /// a <see cref="TradingPlanLineDefinition"/> object representing the data record.
        /// </summary>
        /// <param name="id">
        /// The ID of the trading plan line definition to load.
        /// </param>
        public static new TradingPlanLineDefinition Load(long id)
        {
            var _obj = new TradingPlanLineDefinition(id);
            // Returns null when LoadEntity reports that no row was loaded for the ID.
            return LoadEntity(Metadata.CommandTexts.Load, _obj, LoadHandler) ? _obj : null;
        }

        /// <summary>
        /// Loads all trading plan line definitions assigned to a specific trading plan from the database.
        /// </summary>
        /// <param name="tradingPlanID">
        /// The ID of the trading plan.
        /// </param>
        public static TradingPlanLineDefinition[] LoadByTradingPlan(long tradingPlanID)
        {
            // Fills each row through LoadHandler; the query has no ORDER BY, so the array order
            // does not follow OrderID, and callers that need plan order must sort it themselves.
            return GetByID(tradingPlanID, Metadata.CommandTexts.LoadByTradingPlanID, Metadata.Columns.TradingPlanID, id => new TradingPlanLineDefinition(id), LoadHandler);
        }

        /// <summary>
        /// Gets the highest order ID from the database.
        /// </summary>
        public static int GetHighestOrderID(long tradingPlanID)
        {
            // Builds the command directly instead of using an EntityBase helper, because the
            // result is a single aggregate value rather than an entity row.
            DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.GetMaxOrderID);
            DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
            // Works within one plan: for a plan whose lines have OrderIDs 0, 1 and 4, the scalar
            // is 4.
            object scalar = DALHelper.ExecuteScalar(cmd);
            if (scalar != null && !(scalar is System.DBNull))
            {
                // The unboxing cast requires the boxed value to be an Int32, which matches how
                // LoadHandler reads OrderID with GetInt32.
                return (int)scalar;
            }

            // -1 marks a missing result, so adding one gives 0 for a plan's first line, just as 4
            // + 1 gives 5 in the example above.
            return -1;
        }

        /// <summary>
        /// Provides the handler for the entity loaded event.
        /// </summary>
        private static void LoadHandler(TradingPlanLineDefinition definition, DbDataReader reader)
        {
            // Runs for every row read by Load and LoadByTradingPlan; those queries use SELECT *,
            // so all four columns are present in the reader.
            definition._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
            definition._Completeness = DALHelper.GetInt32(reader, Metadata.Columns.Completeness);
            definition._TradingPlanID = DALHelper.GetInt64(reader, Metadata.Columns.TradingPlanID);
            definition._OrderID = DALHelper.GetInt32(reader, Metadata.Columns.OrderID);
        }

        /// <summary>
        /// Deletes an existing <see cref="TradingPlanLineDefinition"/> from the database server.
        /// </summary>
        /// <param name="id">
        /// The ID of the trading plan line definition to delete.
        /// </param>
        public static new void Delete(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        /// <summary>
        /// Deletes an existing <see cref="TradingPlanLineDefinition"/> from the database server.
        /// </summary>
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Provides names for commonly used database object names,
        /// such as column and table names.
        /// </summary>
        protected new static class Metadata
        {
            /// <summary>
            /// These names also serve as the parameter names handed to DALHelper.AddParam, so each
            /// must match its @-placeholder in the command texts.
            /// </summary>
            public static class Columns
            {
                public static readonly string Description = "Description";
                public static readonly string Completeness = "Completeness";
                public static readonly string TradingPlanID = "TradingPlanID";
                public static readonly string OrderID = "OrderID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM TradingPlanLineDefinitions WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM TradingPlanLineDefinitions WHERE ID=@ID";
                /// <summary>
                /// This statement also sets TradingPlanID, and it is the only one here that can
                /// move an existing line to a different plan.
                /// </summary>
                public static readonly string Update =
                    "UPDATE TradingPlanLineDefinitions SET Description=@Description, Completeness=@Completeness, TradingPlanID=@TradingPlanID, OrderID=@OrderID WHERE ID=@ID";

                public static readonly string Insert =
                    "INSERT INTO TradingPlanLineDefinitions (Description, Completeness, TradingPlanID, OrderID) VALUES (@Description, @Completeness, @TradingPlanID, @OrderID)";

                public static readonly string GetAll = "SELECT * FROM TradingPlanLineDefinitions";
                /// <summary>
                /// Filters on TradingPlanID alone, the same column that GetMaxOrderID uses to scope
                /// its result.
                /// </summary>
                public static readonly string LoadByTradingPlanID = "SELECT * FROM TradingPlanLineDefinitions WHERE TradingPlanID=@TradingPlanID";
                /// <summary>
                /// MAX is computed only over the lines of the given plan, not over the whole table.
                /// </summary>
                public static readonly string GetMaxOrderID = "SELECT MAX(OrderID) FROM TradingPlanLineDefinitions WHERE TradingPlanID=@TradingPlanID";
            }
        }
    }
}
