/*
 * Stores documents in the Documents table: byte content linked to a trade or a split position,
 * with a type. The static Create methods insert a row and then reload it by the id they get back,
 * so the returned object carries values the database fills in, such as CreatedOn. Instances write
 * back through Update and Delete. The static finders build instances through one shared reader,
 * LoadDocumentDetails. All SQL text and column names live in the nested Metadata class, and every
 * command runs through the EntityBase helpers with parameters added by DALHelper.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Business representation of Document database entity
    /// </summary>
    [DebuggerDisplay("Document Name={_Name}, ID={_ID}, Type={_Type.ToString()}, Content Size={_Content.Length}")]
    public class Document : EntityBase, IDocument
    {
        #region static constructors

        /// <summary>
        /// static constructor for new Document that assigned to a trade.
        /// </summary>
        public static IDocument CreateByTradeID(byte[] content, long tradeID)
        {
            // Both this method and CreateBySplitPositionID pass DocumentType.Position, so a Master
            // document can only be made by calling Create directly. Only one parent id is set
            // here; the other goes in as null.
            return Create(content, tradeID, null, DocumentType.Position);
        }

        /// <summary>
        /// static constructor for new Document that assigned to a split position.
        /// </summary>
        public static IDocument CreateBySplitPositionID(byte[] content, long splitPositionID)
        {
            return Create(content, null, splitPositionID, DocumentType.Position);
        }

        /// <summary>
        /// Create new instance of Document and insert it's data to database
        /// </summary>
        public static IDocument Create(byte[] content, long? tradeID, long? spliPositionID, DocumentType type)
        {
            // The result of CreateEntity goes straight to Load, so the caller gets a fresh read of
            // the inserted row, including its database-set CreatedOn; if that read finds no row,
            // null is returned instead of an instance.
            return Load(CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                    {
                        DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                        // Both parent ids go through AddNullableParam because either one may be
                        // null, for example when the document belongs to a split position rather
                        // than a trade.
                        DALHelper.AddNullableParam(cmd, Metadata.Columns.TradeID, tradeID);
                        // The enum is stored as its int value (Master 1, Position 2), which
                        // matches the int cast back to DocumentType in LoadDocumentDetails.
                        DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)type);
                        DALHelper.AddNullableParam(cmd, Metadata.Columns.SplitPositionID, spliPositionID);
                    }));
        }

        /// <summary>
        /// Helper method for updating an exisiting Document in the Documents table don't require creation of an instance of this class
        /// </summary>
        private static void Update(long id, byte[] content, long? tradeID, out DateTime modifiedDate, DocumentType type, long? spliPositionID)
        {
            // The modification time is taken from the client clock, while CreatedOn comes from
            // GETDATE() in the insert. The same value goes to the database and back to the caller
            // through the out parameter.
            modifiedDate = DateTime.Now;
            // C# does not let an out parameter be used inside a lambda, so the value is copied to
            // a local that the parameter callback can capture.
            DateTime modifiedOn = modifiedDate;
            UpdateEntity(Metadata.CommandTexts.Update,
                cmd =>
                    {
                        // Every column is written on each update, so fields the caller did not
                        // change are rewritten with the values passed in, including nulls for
                        // either parent id.
                        DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                        DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                        DALHelper.AddNullableParam(cmd, Metadata.Columns.TradeID, tradeID);
                        DALHelper.AddParam(cmd, Metadata.Columns.ModifiedOn, modifiedOn);
                        DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)type);
                        DALHelper.AddNullableParam(cmd, Metadata.Columns.SplitPositionID, spliPositionID);
                    });
        }

        #endregion

        #region Members

        /// <summary>
        /// Filled by LoadDocumentDetails or set by the caller; Update writes whatever it holds at
        /// that moment.
        /// </summary>
        private byte[] _Content = null;
        /// <summary>
        /// Gets of sets the document content
        /// </summary>
        public byte[] Content
        {
            get { return _Content; }
            set { _Content = value; }
        }

        private long? _TradeID;
        /// <summary>
        /// Gets or sets the parent trade id
        /// </summary>
        public long? TradeID
        {
            get { return _TradeID; }
            set { _TradeID = value; }
        }

        /// <summary>
        /// CreatedOn, ModifiedOn and Type have no setters. They change only through
        /// LoadDocumentDetails or, for ModifiedOn, through the instance Update.
        /// </summary>
        private DateTime _CreatedDate;
        /// <summary>
        /// Gets the creation date-time
        /// </summary>
        public DateTime CreatedOn
        {
            get { return _CreatedDate; }
        }

        private DateTime? _ModifiedDate;
        /// <summary>
        /// Gets the modification date-time
        /// </summary>
        public DateTime? ModifiedOn
        {
            get { return _ModifiedDate; }
        }

        private DocumentType _Type;
        /// <summary>
        /// Gets the type of the document
        /// </summary>
        public DocumentType Type
        {
            get { return _Type; }
        }

        private long? _SplitPositionID;
        /// <summary>
        /// Gets or sets the ID of the parent split position
        /// </summary>
        public long? SplitPositionID
        {
            get { return _SplitPositionID; }
            set { _SplitPositionID = value; }
        }

        #endregion

        #region IEntityBase Members

        /// <summary>
        /// _ModifiedDate is assigned only after the static Update returns, so an update that throws
        /// leaves the in-memory ModifiedOn unchanged. The other fields are written from this
        /// instance as they stand.
        /// </summary>
        public override void Update()
        {
            DateTime modifiedDate;
            Update(ID, _Content, _TradeID, out modifiedDate, _Type, _SplitPositionID);
            _ModifiedDate = modifiedDate;
        }

        #endregion

        #region Static finders

        /// <summary>
        /// finds a document with the given identifier
        /// </summary>
        /// <param name="id">identifier of the required document</param>
        /// <returns>Load the Document with given ID.
        /// If such Document exists will return its instance
        /// otherwise will return null</returns>
        public static IDocument Load(long id)
        {
            // The id is set up front; LoadEntity fills the remaining fields from the matching row,
            // and its false result when no row matches becomes null.
            Document result = new Document(id);

            if (!LoadEntity(Metadata.CommandTexts.Load, result,
                (doc, record) => LoadDocumentDetails(doc, record)))
                return null;

            return result;
        }

        /// <summary>
        /// Shared by Load and all three finders, so a column change needs only this method and the
        /// Metadata texts updated. The ModifiedOn column is read as nullable, so a document that was
        /// never updated reports a null ModifiedOn.
        /// </summary>
        private static void LoadDocumentDetails(Document document, DbDataReader record)
        {
            document._Content = DALHelper.GetNullableByteArray(record, Metadata.Columns.Content);
            document._TradeID = DALHelper.GetNullableInt64(record, Metadata.Columns.TradeID);
            // The cast accepts any stored integer, even one that is not a DocumentType member.
            document._Type = (DocumentType)DALHelper.GetInt32(record, Metadata.Columns.Type);
            document._CreatedDate = DALHelper.GetDateTime(record, Metadata.Columns.CreatedOn);
            document._ModifiedDate = DALHelper.GetNullableDateTime(record, Metadata.Columns.ModifiedOn);
            document._SplitPositionID = DALHelper.GetNullableInt64(record, Metadata.Columns.SplitPositionID);
        }

        #endregion

        #region IEntityBase implementation

        /// <summary>
        /// Delete the current Document
        /// </summary>
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes all the documents of the given trade
        /// </summary>
        /// <param name="tradeId">The id of the trade to delete its documents.</param>
        internal static void DeleteByTradeID(long tradeId)
        {
            // The trade id is passed as the single id argument and binds to the @ID placeholder of
            // DeleteByTradeID, which matches on TradeID. Documents linked only by SplitPositionID
            // are not removed.
            DeleteEntity(Metadata.CommandTexts.DeleteByTradeID, tradeId);
        }

        #endregion

        #region Metadata class

        /// <summary>
        /// Represents the dbml metadata for the Document class.
        /// </summary>
        protected static class Metadata
        {
            #region Columns

            /// <summary>
            /// Represents the column names of the Documents table
            /// </summary>
            public static class Columns
            {
                /// <summary>
                /// These strings serve both as reader column names and as the parameter names used
                /// in the command texts below, so renaming one must be matched in the SQL.
                /// </summary>
                public static readonly string Content = "Content";
                public static readonly string TradeID = "TradeID";
                public static readonly string CreatedOn = "CreatedOn";
                public static readonly string ModifiedOn = "ModifiedOn";
                public static readonly string Type = "Type";
                public static readonly string SplitPositionID = "SplitPositionID";
            }

            #endregion

            #region CommomnTexts

            /// <summary>
            /// Represents the CommandTexts for the database access
            /// </summary>
            public static class CommandTexts
            {
                public static readonly String Load = "SELECT * FROM Documents WHERE ID=@ID";
                public static readonly String LoadByTradeID = "SELECT * FROM Documents WHERE TradeID=@TradeID";
                public static readonly String LoadByType = "SELECT * FROM Documents WHERE Type=@Type";
                public static readonly String Delete = "DELETE FROM Documents WHERE ID=@ID";
                public static readonly String DeleteByTradeID = "DELETE FROM Documents WHERE TradeID=@ID";
                public static readonly String Update = "UPDATE Documents SET Content=@Content, TradeID=@TradeID, ModifiedOn=@ModifiedOn, Type=@Type, SplitPositionID=@SplitPositionID WHERE ID=@ID";
                /// <summary>
                /// ModifiedOn is not set by the insert, so it is first written by an update.
                /// </summary>
                public static readonly String Insert = "INSERT INTO Documents (Content, TradeID, CreatedOn, Type, SplitPositionID) VALUES (@Content, @TradeID, GETDATE(), @Type, @SplitPositionID)";
                public static readonly String GetAll = "SELECT * FROM Documents";
            }

            #endregion
        }
        #endregion

        /// <summary>
        /// The type of the document
        /// </summary>
        public enum DocumentType
        {
            /// <summary>
            /// Master type
            /// </summary>
            Master = 0x01,

            /// <summary>
            /// Positoin type
            /// </summary>
            Position = 0x02,
        }

        /// <summary>
        /// Gets all documents owned by the given trade
        /// </summary>
        /// <param name="tradeID">The id of the trade that owns the documents</param>
        /// <returns>Array of documents that owned by the given trade</returns>
        public static IDocument[] GetByTradeID(long tradeID)
        {
            // The trade id is bound under the TradeID name that LoadByTradeID expects, and each
            // returned row becomes a Document filled by LoadDocumentDetails.
            return GetByID<Document>(tradeID, Metadata.CommandTexts.LoadByTradeID, Metadata.Columns.TradeID,
                id => new Document(id), (doc, record) => LoadDocumentDetails(doc, record));
        }

        /// <summary>
        /// Gets all the documents of the given type
        /// </summary>
        /// <param name="type">The type of requiered documents</param>
        /// <returns>Array of documents with the given type</returns>
        public static IDocument[] GetByType(DocumentType type)
        {
            // The type is cast to int so that it compares with the integer Type column.
            return LoadMultipleByParams<Document>(Metadata.CommandTexts.LoadByType,
                id => new Document(id), (doc, record) => LoadDocumentDetails(doc, record),
                cmd => DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)type));
        }

        /// <summary>
        /// Gets all documents from Documents table
        /// </summary>
        /// <returns>All documents in the database</returns>
        public static IDocument[] GetAll()
        {
            // The GetAll text has no ORDER BY, so rows come back in whatever order the database
            // yields them.
            return GetAll<Document>(Metadata.CommandTexts.GetAll,
                id => new Document(id), (doc, record) => LoadDocumentDetails(doc, record));
        }
    }
}
