/*
 * Maps rows of the Documents table to Document objects and back, using the SQL texts and column
 * names held in Metadata. Static methods insert, update, load, delete and query rows through the
 * EntityBase helpers. Every query path hands each row to Fill, which copies the columns into the
 * private fields. Create inserts a row and then reloads it by its identity, so CreatedOn, which
 * the database stamps, is read back from the table. The instance Update and Delete act on the row
 * whose ID the object carries. Type, CreatedOn and ModifiedOn have no setters and change only
 * through loading or Update.
 */
using System;
using System.Data.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    [global::System.Reflection.Obfuscation(Feature = "properties renaming")]
    [System.Diagnostics.DebuggerDisplay("Document Name={_Name}, ID={_ID}, Type={_Type.ToString()}, Content Size={_Content.Length}")]
    public class Document : EntityBase, IDocument
    {
        #region Metadata

        /// <summary>
        /// The same strings serve as parameter names passed to DALHelper and as column names read
        /// back by Fill, so renaming one means changing the matching @ parameter in the command
        /// texts as well.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Content = "Content";
                public static readonly string TradeID = "TradeID";
                public static readonly string CreatedOn = "CreatedOn";
                public static readonly string ModifiedOn = "ModifiedOn";
                public static readonly string Type = "Type";
                public static readonly string SplitPositionID = "SplitPositionID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM Documents WHERE ID=@ID";
                public static readonly string LoadByTradeID = "SELECT * FROM Documents WHERE TradeID=@TradeID";
                public static readonly string LoadBySplitPositionID = "SELECT * FROM Documents WHERE SplitPositionID=@SplitPositionID";
                public static readonly string LoadByType = "SELECT * FROM Documents WHERE Type=@Type";
                public static readonly string Delete = "DELETE FROM Documents WHERE ID=@ID";
                public static readonly string DeleteByTradeID = "DELETE FROM Documents WHERE TradeID=@ID";
                public static readonly string Update = "UPDATE Documents SET Content=@Content, TradeID=@TradeID, ModifiedOn=@ModifiedOn, Type=@Type, SplitPositionID=@SplitPositionID WHERE ID=@ID";
                /// <summary>
                /// ModifiedOn is left out, and CreatedOn comes from the server's GETDATE(), so the
                /// creation time follows the database clock and is only known after the row is
                /// reloaded.
                /// </summary>
                public static readonly string Insert = "INSERT INTO Documents (Content, TradeID, CreatedOn, Type, SplitPositionID) VALUES (@Content, @TradeID, GETDATE(), @Type, @SplitPositionID)";

                public static readonly string GetAll = "SELECT * FROM Documents";
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// This is filled from a nullable column, so a loaded document can carry null content.
        /// </summary>
        byte[] _Content;
        long? _TradeID;
        DateTime _CreatedOn;
        DateTime? _ModifiedOn;
        DocumentType _Type;
        long? _SplitPositionID;

        #endregion

        #region Properties

        public byte[] Content
        {
            get { return _Content; }
            set { _Content = value; }
        }

        public long? TradeID
        {
            get { return _TradeID; }
            set { _TradeID = value; }
        }

        /// <summary>
        /// There is no setter; Fill sets this from the value the database stamped on insert.
        /// </summary>
        public DateTime CreatedOn
        {
            get { return _CreatedOn; }
        }

        /// <summary>
        /// Fill sets this from the row, and the instance Update replaces it with the timestamp it
        /// just wrote.
        /// </summary>
        public DateTime? ModifiedOn
        {
            get { return _ModifiedOn; }
        }

        public DocumentType Type
        {
            get { return _Type; }
        }

        public long? SplitPositionID
        {
            get { return _SplitPositionID; }
            set { _SplitPositionID = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor is protected, so instances come from the static load and query methods,
        /// which fill the fields from a database row.
        /// </summary>
        protected Document(long id)
            : base(id)
        { }

        #endregion

        #region Create / Update / Load / Delete

        /// <summary>
        /// This is a shortcut for an image document tied to a trade, with no split position.
        /// </summary>
        public static IDocument CreateByTradeID(byte[] content, long tradeID)
        {
            return Create(content, tradeID, null, DocumentType.Image);
        }

        /// <summary>
        /// Runs the insert, takes the identity that CreateEntity returns and loads that row, so the
        /// result holds database-set values such as CreatedOn. It is null if that load finds no
        /// row.
        /// </summary>
        public static IDocument Create(byte[] content, long? tradeID, long? spliPositionID, DocumentType type)
        {
            return Document.Load(
                CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.TradeID, tradeID);
                    // The enum is stored as its integer value and Fill casts it back, so the
                    // numeric values of DocumentType must stay stable across saved rows.
                    DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)type);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.SplitPositionID, spliPositionID);
                }));
        }

        /// <summary>
        /// The timestamp is taken from the local clock before the command runs and is handed out
        /// through modifiedOn, so the caller can mirror the stored value without reloading. The row
        /// count from UpdateEntity is not checked.
        /// </summary>
        public static void Update(long id, byte[] content, long? tradeID, out DateTime modifiedOn, DocumentType type, long? splitPositionID)
        {
            var updated = DateTime.Now;
            modifiedOn = updated;

            UpdateEntity(Metadata.CommandTexts.Update,
                cmd =>
                {
                    // EntityBase.Metadata is named explicitly because this class's nested Metadata
                    // hides the base one, which is where the ID column lives.
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.TradeID, tradeID);
                    DALHelper.AddParam(cmd, Metadata.Columns.ModifiedOn, updated);
                    DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)type);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.SplitPositionID, splitPositionID);
                });
        }

        /// <summary>
        /// Writes every field back, including Type, which has no public setter. It then copies the
        /// new timestamp into _ModifiedOn so the object matches the row.
        /// </summary>
        public override void Update()
        {
            DateTime modified;
            Update(ID, _Content, _TradeID, out modified, _Type, _SplitPositionID);

            _ModifiedOn = modified;
        }

        /// <summary>
        /// Builds an object with the requested ID and lets LoadEntity fill it from the first
        /// matching row. It returns null when no row has that ID.
        /// </summary>
        public static IDocument Load(long id)
        {
            var document = new Document(id);
                       
            if (LoadEntity<Document>(Metadata.CommandTexts.Load, document, (entity, reader) => Fill(entity, reader)))
            {
                return document;
            }

            return null;
        }

        /// <summary>
        /// Columns are read by name, so the column order of SELECT * does not matter. Content,
        /// TradeID, ModifiedOn and SplitPositionID accept database nulls; Type and CreatedOn are
        /// read as required values.
        /// </summary>
        private static void Fill(Document entity, DbDataReader reader)
        {
            entity._Content = DALHelper.GetNullableByteArray(reader, Metadata.Columns.Content);
            entity._TradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.TradeID);
            entity._Type = (DocumentType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
            entity._CreatedOn = DALHelper.GetDateTime(reader, Metadata.Columns.CreatedOn);
            entity._ModifiedOn = DALHelper.GetNullableDateTime(reader, Metadata.Columns.ModifiedOn);
            entity._SplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.SplitPositionID);
        }

        /// <summary>
        /// Deletes the row with this object's ID; the object itself keeps its field values.
        /// </summary>
        public override void Delete()
        {
            this.DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Removes every document row whose TradeID equals tradeID.
        /// </summary>
        internal static void DeleteByTradeID(long tradeID)
        {
            DeleteEntity(Metadata.CommandTexts.DeleteByTradeID, tradeID);
        }

        /// <summary>
        /// Returns an empty array when the trade has no documents. Each object's ID comes from the
        /// row's ID column, not from tradeID.
        /// </summary>
        public static IDocument[] GetByTradeID(long tradeID)
        {
            var collection = GetByID<Document>(tradeID, Metadata.CommandTexts.LoadByTradeID, Metadata.Columns.TradeID, (id) => new Document(id), (entity, reader) => Fill(entity, reader));
            return collection;
        }

        public static IDocument[] GetBySplitPositionID(long splitPositionID)
        {
            var collection = GetByID<Document>(splitPositionID, Metadata.CommandTexts.LoadBySplitPositionID, Metadata.Columns.SplitPositionID, (id) => new Document(id), (entity, reader) => Fill(entity, reader));
            return collection;
        }

        /// <summary>
        /// Filters on the stored integer form of type.
        /// </summary>
        public static IDocument[] GetByType(DocumentType type)
        {
            var collection = LoadMultipleByParams<Document>(Metadata.CommandTexts.LoadByType, (p) => new Document(p), (document, reader) => Fill(document, reader),
                (dbCommand) => DALHelper.AddParam(dbCommand, Metadata.Columns.Type, (int)type));
            return collection;
        }

        /// <summary>
        /// Passes this class's constructor and Fill to EntityBase.GetAll, which runs the query
        /// without parameters.
        /// </summary>
        public static IDocument[] GetAll()
        {
            var collection = GetAll<Document>(Metadata.CommandTexts.GetAll, (p) => new Document(p), (document, reader) => Fill(document, reader));
            return collection;
        }

        #endregion
    }
}
