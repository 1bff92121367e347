/*
 * Stores named tags in the Tags table and links them to trades through the Tags_X_Trades join
 * table. Tag uses the EntityBase pattern: Metadata holds the SQL, DALHelper binds parameters, and
 * Fill copies a reader row. TradeTagCollection shows the tags of one trade, and TagTradeCollection
 * shows the trades of one tag. Neither caches anything, so every enumeration or change goes
 * straight to the database through Tag's static methods. Adding a tag by name first finds or
 * creates the Tags row through Ensure, then inserts a link row.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;

namespace PriraTor.ObjectModel
{
    [Obfuscation(Feature = "properties renaming")]
    [DebuggerDisplay("Tag Name={_Name}, ID={_ID}")]
    public class Tag : EntityBase, ITag
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Builds a new collection on every access. The collection holds only its owner, so every
        /// instance reads the same database state.
        /// </summary>
        public ITagTradeCollection Trades => new TagTradeCollection(this);

        protected Tag(long id) : base(id)
        {
        }

        #region Static methods

        /// <summary>
        /// Inserts the row, then reloads it by the returned ID, so the result holds what was
        /// stored. The result is null if Load finds no row.
        /// </summary>
        public static Tag Create(string name)
        {
            return Load(CreateEntity(Metadata.CommandTexts.Insert, cmd => DALHelper.AddParam(cmd, Metadata.Columns.Name, name)));
        }

        /// <summary>
        /// Looks for an exact Name match first and inserts a row only when that lookup returns
        /// null. Repeated calls with the same name therefore reuse one row.
        /// </summary>
        public static Tag Ensure(string name)
        {
            return LoadByKey(name) ?? Create(name);
        }

        #endregion

        #region Load methods

        /// <summary>
        /// Backs Ensure. It returns the matching tag or null.
        /// </summary>
        private static Tag LoadByKey(string name)
        {
            return LoadSingleByParams<Tag>(Metadata.CommandTexts.LoadByKey, (id) => new Tag(id), Fill, cmd => DALHelper.AddParam(cmd, Metadata.Columns.Name, name));
        }

        public static void Update(long id, string name)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                         cmd =>
                             {
                                 DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                                 DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                             });
        }

        public override void Update()
        {
            Update(ID, _Name);
        }

        /// <summary>
        /// Returns null, not a half-filled object, when LoadEntity reports no row for the ID.
        /// </summary>
        public static Tag Load(long id)
        {
            var tag = new Tag(id);
            if (!LoadEntity(Metadata.CommandTexts.Load, tag, (entity, reader) => Fill(entity, reader)))
            {
                return null;
            }

            return tag;
        }

        /// <summary>
        /// Only Name is read here; the ID came in through the constructor.
        /// </summary>
        private static void Fill(Tag entity, DbDataReader reader)
        {
            entity._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
        }

        #endregion

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// For callers that hold only an ID. It deletes without loading the tag first.
        /// </summary>
        public static void Delete(long tagID)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, tagID);
        }

        public static Tag[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, (id) => new Tag(id), Fill);
        }

        /// <summary>
        /// The join yields one tag for each link row of the trade.
        /// </summary>
        public static Tag[] GetByTradeID(long tradeID)
        {
            return GetByID(tradeID, Metadata.CommandTexts.GetByTradeID, Metadata.Columns.TradeID, (id) => new Tag(id), Fill);
        }

        /// <summary>
        /// Collects tags across every trade of a position through PTrades. DISTINCT stops a tag
        /// that is used on several of those trades from appearing more than once.
        /// </summary>
        public static Tag[] GetByPositionID(long positionID)
        {
            return GetByID(positionID, Metadata.CommandTexts.GetByPositionID, Metadata.Columns.PositionID, (id) => new Tag(id), Fill);
        }

        /// <summary>
        /// Inserts one link row. The overload taking IDs does the same for callers without loaded
        /// objects. Neither overload checks whether the link already exists.
        /// </summary>
        public static void AddTrade(ITrade trade, Tag tag)
        {
            ExecuteNonQuery(Metadata.CommandTexts.AddTrade, cmd =>
                                                                {
                                                                    DALHelper.AddParam(cmd, Metadata.Columns.TradeID, trade.ID);
                                                                    DALHelper.AddParam(cmd, Metadata.Columns.TagID, tag.ID);
                                                                });
        }

        public static void AddTrade(long tradeID, long tagID)
        {
            ExecuteNonQuery(Metadata.CommandTexts.AddTrade, cmd =>
                                                                {
                                                                    DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
                                                                    DALHelper.AddParam(cmd, Metadata.Columns.TagID, tagID);
                                                                });
        }

        /// <summary>
        /// Deletes only the link row; the tag and trade rows stay.
        /// </summary>
        public static void RemoveTrade(long tradeID, long tagID)
        {
            ExecuteNonQuery(Metadata.CommandTexts.RemoveTrade, cmd =>
                                                                   {
                                                                       DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
                                                                       DALHelper.AddParam(cmd, Metadata.Columns.TagID, tagID);
                                                                   });
        }

        #region Metadata

        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Name = "Name";
                public static readonly string TradeID = "TradeID";
                public static readonly string TagID = "TagID";
                public static readonly string PositionID = "PositionID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM Tags WHERE ID=@ID";

                public static readonly string LoadByKey = "SELECT * FROM Tags WHERE Name=@Name";

                public static readonly string Delete = "DELETE FROM Tags WHERE ID=@ID";

                public static readonly string Update = "UPDATE Tags SET Name=@Name WHERE ID=@ID";

                public static readonly string Insert = "INSERT INTO Tags (Name) VALUES (@Name)";

                public static readonly string GetAll = "SELECT * FROM Tags";

                public static readonly string GetByTradeID = "SELECT Tags.ID, Tags.Name FROM  Tags INNER JOIN Tags_X_Trades ON Tags.ID = Tags_X_Trades.TagID " +
                                                             "WHERE (Tags_X_Trades.TradeID = @TradeID)";

                public static readonly string GetByPositionID = "SELECT DISTINCT Tags.ID, Tags.Name FROM Tags INNER JOIN Tags_X_Trades ON Tags.ID = Tags_X_Trades.TagID " +
                                                                "WHERE (Tags_X_Trades.TradeID IN (SELECT TradeID FROM PTrades WHERE (PositionID = @PositionID)))";

                public static readonly string AddTrade = "INSERT INTO Tags_X_Trades (TradeID, TagID) VALUES (@TradeID, @TagID)";

                public static readonly string RemoveTrade = "DELETE FROM Tags_X_Trades WHERE TradeID=@TradeID AND TagID=@TagID";

            }
        }

        #endregion
    }

    /// <summary>
    /// A live view of one trade's tags. It keeps only the owning trade and queries the database on
    /// every call.
    /// </summary>
    public class TradeTagCollection : ITradeTagCollection
    {
        private readonly Trade _Owner;

        public TradeTagCollection(Trade owner)
        {
            _Owner = owner;
        }

        /// <summary>
        /// Copies the query result into a list before enumerating, so the caller iterates a
        /// snapshot taken at the moment of this call.
        /// </summary>
        public IEnumerator<Tag> GetEnumerator()
        {
            return System.Linq.Enumerable.ToList(Tag.GetByTradeID(_Owner.ID)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return System.Linq.Enumerable.ToList(Tag.GetByTradeID(_Owner.ID)).GetEnumerator();
        }

        /// <summary>
        /// Skips null and empty names. Every other name goes through Add, so each one may create a
        /// new tag.
        /// </summary>
        public void AddRange(IEnumerable<string> names)
        {
            foreach (var tag in names)
            {
                if (!String.IsNullOrEmpty(tag))
                {
                    Add(tag);
                }
            }
        }

        /// <summary>
        /// Finds or creates the tag, then links it to the owner. The tag is returned so the caller
        /// has its ID.
        /// </summary>
        public Tag Add(string name)
        {
            var tag = Tag.Ensure(name);
            Tag.AddTrade(_Owner, tag);
            return tag;
        }

        /// <summary>
        /// Looks the name up, ignoring case as the Tags table does, among the tags linked to the
        /// owner trade, so no tag is created when there is nothing to remove.
        /// </summary>
        public void Remove(string name)
        {
            // Unlinks every linked tag whose name matches, not only the first one.
            foreach (var tag in Tag.GetByTradeID(_Owner.ID))
            {
                if (String.Equals(tag.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    Tag.RemoveTrade(_Owner.ID, tag.ID);
                }
            }
        }

        /// <summary>
        /// Calls Remove by name for each tag read through the owner's Tags property. Each Remove
        /// queries the trade's tags again.
        /// </summary>
        public void Clear()
        {
            foreach(var t in _Owner.Tags)
            {
                Remove(t.Name);
            }
        }
    }

    /// <summary>
    /// The tag-side counterpart of TradeTagCollection. Enumeration lists trades through
    /// Trade.GetByTagID, and Add and Remove change only Tags_X_Trades rows.
    /// </summary>
    public class TagTradeCollection : ITagTradeCollection
    {
        private readonly Tag _Owner;

        public TagTradeCollection(Tag owner)
        {
            _Owner = owner;
        }

        /// <summary>
        /// Materialised into a list on each call, as in TradeTagCollection.
        /// </summary>
        public IEnumerator<ITrade> GetEnumerator()
        {
            return System.Linq.Enumerable.ToList(Trade.GetByTagID(_Owner.ID)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return System.Linq.Enumerable.ToList(Trade.GetByTagID(_Owner.ID)).GetEnumerator();
        }

        public void Add(ITrade trade)
        {
            Tag.AddTrade(trade, _Owner);
        }

        public void Remove(ITrade trade)
        {
            Tag.RemoveTrade(trade.ID, _Owner.ID);
        }
    }
}
