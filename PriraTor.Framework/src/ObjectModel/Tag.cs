/*
 * Maps user-defined tags to rows of the Tags table, and their links to trades to rows of
 * Tags_X_Trades, using the EntityBase helpers with SQL text kept in the nested Metadata class.
 * Every static method runs its command immediately. An instance only caches the Name that
 * LoadHandler reads, and edits reach the database only when Update is called. Create and Ensure
 * read the row back after writing, so callers get the stored state. TagTradeCollection holds no
 * trades of its own: each enumeration queries the database through the owning tag's ID, and Add
 * and Remove write link rows directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PriraTor.Database.Extensibility;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Represents a user-defined tag.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Tag Name={_Name}, ID={_ID}")]
    public class Tag : EntityBase, ITag
    {
        /// <summary>
        /// Gets the name for the user-defined tag.
        /// </summary>
        private string _Name;

        /// <summary>
        /// Gets the name for the user-defined tag.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            // Changes only the in-memory name; the Tags row keeps its old value until the instance
            // Update method writes it back.
            set { _Name = value; }
        }

        /// <summary>
        /// Gets the collection that contains all trades assigned to this tag.
        /// </summary>
        public ITagTradeCollection Trades
        {
            // A new wrapper is built on every access and it holds only this tag, so nothing is
            // cached and each enumeration sees the current links in the database.
            get { return new TagTradeCollection(this); }
        }

        /// <summary>
        /// Adds a new <see cref="Tag"/> to the database.
        /// </summary>
        /// <param name="name">
        /// The name for the new tag.
        /// </param>
        public static Tag Create(string name)
        {
            // The row is inserted first and then read back through Load with the value
            // CreateEntity returns, so the returned tag holds what the database stored rather than
            // just the name passed in.
            return Load(CreateEntity(Metadata.CommandTexts.Insert, cmd =>
            {
                DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
            }));
        }

        /// <summary>
        /// Ensures the existance for the specified tag name.
        /// </summary>
        /// <param name="name">
        /// The name of the tag to ensure.
        /// </param>
        public static Tag Ensure(string name)
        {
            // Looks the name up first and inserts only when the lookup gives null, so two calls
            // with the same name return the same tag the second time; the lookup and the insert
            // are two separate commands.
            return Load(name) ?? Create(name);
        }

        /// <summary>
        /// Loads the tag with the specified name.
        /// </summary>
        /// <param name="name">The name of the tag to load.</param>
        private static Tag Load(string name)
        {
            // Matches on the Name column instead of ID and builds the object from the ID of the
            // found row before LoadHandler fills in the name; Ensure treats a null result as no
            // matching row.
            return LoadSingleByParams(Metadata.CommandTexts.LoadByKey, id => new Tag(id), LoadHandler,
                cmd => DALHelper.AddParam(cmd, Metadata.Columns.Name, name));
        }

        /// <summary>
        /// Updates an existing <see cref="Tag"/>.
        /// </summary>
        /// <param name="id">
        /// The ID of the tag to update.
        /// </param>
        /// <param name="name">
        /// The name for the tag.
        /// </param>
        public static void Update(long id, string name)
        {
            UpdateEntity(Metadata.CommandTexts.Update, cmd =>
            {
                // EntityBase.Metadata is named explicitly because the nested Metadata class in Tag
                // hides it and defines no ID column.
                DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
            });
        }

        /// <summary>
        /// Updates the update <see cref="Tag"/>.
        /// </summary>
        public override void Update()
        {
            // Persists whatever Name now holds under this instance's ID, including changes made
            // through the setter since loading.
            Update(ID, _Name);
        }

        /// <summary>
        /// Loads an existing <see cref="Tag"/> from the database and returns
        /// a <see cref="Tag"/> object representing the data record.
        /// </summary>
        /// <param name="id">
        /// The ID of the tag to load.
        /// </param>
        public static new Tag Load(long id)
        {
            var _obj = new Tag(id);
            // The object is created with the requested ID before loading and is returned only when
            // LoadEntity reports success; otherwise the caller gets null.
            return LoadEntity(Metadata.CommandTexts.Load, _obj, LoadHandler) ? _obj : null;
        }

        /// <summary>
        /// Provides the handler for the entity loaded event.
        /// </summary>
        private static void LoadHandler(Tag tag, DbDataReader reader)
        {
            // Shared by every load path (by ID, by name, GetAll, GetByTradeID, GetByPositionID),
            // so it may read only columns that all of their SELECTs return; the join queries
            // select just ID and Name.
            tag._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
        }

        /// <summary>
        /// Deletes an existing <see cref="Tag"/> from the database server.
        /// </summary>
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes an existing <see cref="Tag"/> from the database server.
        /// </summary>
        /// <param name="tagID">
        /// The ID of the tag to delete.
        /// </param>
        public static new void Delete(long tagID)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, tagID);
        }

        /// <summary>
        /// Gets all tags from the database.
        /// </summary>
        public static Tag[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, id => new Tag(id), LoadHandler);
        }

        /// <summary>
        /// Gets all tags assigned to a specific trade.
        /// </summary>
        public static Tag[] GetByTradeID(long tradeID)
        {
            // Returns the tags linked to the trade through Tags_X_Trades, binding the ID to the
            // TradeID parameter of the join query.
            return GetByID(tradeID, Metadata.CommandTexts.GetByTradeID, Metadata.Columns.TradeID, id => new Tag(id), LoadHandler);
        }

        /// <summary>
        /// Gets all tags assigned to a specific position.
        /// </summary>
        public static Tag[] GetByPositionID(long positionID)
        {
            // The position is resolved to its trades inside the query before joining to tags, and
            // each row is filled by the same LoadHandler as the other lookups.
            return GetByID(positionID, Metadata.CommandTexts.GetByPositionID, Metadata.Columns.PositionID, id => new Tag(id), LoadHandler);
        }

        /// <summary>
        /// Assigns a specific trade to a tag.
        /// </summary>
        public static void AddTrade(ITrade trade, Tag tag)
        {
            // Binds the IDs of both objects; the overload below does the same from raw IDs, and
            // TagTradeCollection.Add calls this one.
            ExecuteNonQuery(Metadata.CommandTexts.AddTrade, cmd =>
            {
                DALHelper.AddParam(cmd, Metadata.Columns.TradeID, trade.ID);
                DALHelper.AddParam(cmd, Metadata.Columns.TagID, tag.ID);
            });
        }

        /// <summary>
        /// Assigns a specific trade to a tag.
        /// </summary>
        public static void AddTrade(long tradeID, long tagID)
        {
            ExecuteNonQuery(Metadata.CommandTexts.AddTrade, cmd =>
            {
                DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
                DALHelper.AddParam(cmd, Metadata.Columns.TagID, tagID);
            });
        }

        /// <summary>
        /// Removes a specific trade from the assignment to a tag.
        /// </summary>
        public static void RemoveTrade(long tradeID, long tagID)
        {
            // Deletes only the single link row for this pair; the tag and trade rows stay in
            // place.
            ExecuteNonQuery(Metadata.CommandTexts.RemoveTrade, cmd =>
            {
                DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
                DALHelper.AddParam(cmd, Metadata.Columns.TagID, tagID);
            });
        }

        /// <summary>
        /// Provides names for commonly used database object names,
        /// such as column and table names.
        /// </summary>
        protected new static class Metadata
        {
            /// <summary>
            /// These strings serve both as parameter names given to DALHelper.AddParam and as the
            /// column names LoadHandler reads, so each must match its placeholder and column in the
            /// command texts below.
            /// </summary>
            public static class Columns
            {
                public static readonly string Name = "Name";
                public static readonly string TradeID = "TradeID";
                public static readonly string TagID = "TagID";
                public static readonly string PositionID = "PositionID";
            }

            /// <summary>
            /// Command texts for Tags and the Tags_X_Trades link table; values are always bound as
            /// parameters and never joined into the text.
            /// </summary>
            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM Tags WHERE ID=@ID";
                public static readonly string LoadByKey = "SELECT * FROM Tags WHERE Name=@Name";
                public static readonly string Delete = "DELETE FROM Tags WHERE ID=@ID";
                public static readonly string Update = "UPDATE Tags SET Name=@Name WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO Tags (Name) VALUES (@Name)";
                public static readonly string GetAll = "SELECT * FROM Tags";

                public static readonly string GetByTradeID =
                    "SELECT Tags.ID, Tags.Name FROM  Tags INNER JOIN Tags_X_Trades ON Tags.ID = Tags_X_Trades.TagID WHERE (Tags_X_Trades.TradeID = @TradeID)";

                /// <summary>
                /// The subquery collects the position's trade IDs from PTrades; DISTINCT makes a
                /// tag linked to, say, three of those trades come back as one row instead of three.
                /// </summary>
                public static readonly string GetByPositionID =
                    "SELECT DISTINCT Tags.ID, Tags.Name FROM Tags INNER JOIN Tags_X_Trades ON Tags.ID = Tags_X_Trades.TagID WHERE (Tags_X_Trades.TradeID IN (SELECT TradeID FROM PTrades WHERE (PositionID = @PositionID)))";

                public static readonly string AddTrade = "INSERT INTO Tags_X_Trades (TradeID, TagID) VALUES (@TradeID, @TagID)";

                public static readonly string RemoveTrade = "DELETE FROM Tags_X_Trades WHERE TradeID=@TradeID AND TagID=@TagID";
            }
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="Tag"/> objects.
    /// </summary>
    public class TagTradeCollection : ITagTradeCollection
    {
        /// <summary>
        /// Represents the tag that owns this instance.
        /// </summary>
        private readonly Tag _Tag;

        /// <summary>
        /// Initializes a new instance of the <see cref="TagTradeCollection"/> class.
        /// </summary>
        /// <param name="owner">
        /// The tag owning this instance.
        /// </param>
        public TagTradeCollection(Tag owner)
        {
            // The owner is kept by reference and its ID is read on each call, so every query uses
            // the tag's ID at the time of the call.
            _Tag = owner;
        }

        public System.Collections.Generic.IEnumerator<ITrade> GetEnumerator()
        {
            // Reuses the non-generic enumerator through a cast, so both enumeration paths run the
            // same query.
            return (IEnumerator<ITrade>)((System.Collections.IEnumerable)this).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Queries trades by the tag's ID each time enumeration starts; ToList materializes the
            // result, so link changes made during an enumeration do not affect it.
            return Trade.GetByTagID(this._Tag.ID).ToList().GetEnumerator();
        }

        public void Add(ITrade trade)
        {
            // Writes a link row immediately; there is no in-memory list to keep in step.
            Tag.AddTrade(trade, this._Tag);
        }

        public void Remove(ITrade trade)
        {
            // Deletes the link by the trade's and tag's IDs; the trade itself is not touched.
            Tag.RemoveTrade(trade.ID, this._Tag.ID);
        }
    }
}
