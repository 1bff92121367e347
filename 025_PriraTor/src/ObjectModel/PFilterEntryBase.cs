/*
 * Abstract base for position-filter entries. It holds the owning filter's ID and an include flag,
 * both read-only outside derived types, and makes each concrete entry supply its own Delete and
 * Update.
 */
using PriraTor.Framework.ModelExtension;

namespace PriraTor.ObjectModel
{
    public abstract class PFilterEntryBase : EntityBase
    {
        /// <summary>
        /// Protected so derived types can set them while loading, while the public properties stay
        /// getter-only.
        /// </summary>
        protected long _PositionFilterID;
        protected bool _Include;

        /// <summary>
        /// Redeclares the base virtual methods as abstract, so every concrete entry type must
        /// implement persistence itself.
        /// </summary>
        public abstract override void Delete();
        public abstract override void Update();
        protected PFilterEntryBase(long id)
            : base(id)
        {
        }

        public long PositionFilterID { get { return _PositionFilterID; } }
        public bool Include { get { return _Include; } }

        #region MetadataProperty
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Include = "Include";
                public static readonly string PositionFilterID = "PositionFilterID";
            }
            public static class CommandTexts
            {
                /// <summary>
                /// Load and Delete contain a {0} placeholder after PFilterentry, so these texts are
                /// not runnable SQL until {0} is replaced.
                /// </summary>
                public static readonly string Load = @"SELECT * FROM PFilterentry{0} WHERE ID=@ID";
                public static readonly string Delete = @"DELETE FROM PFilterentry{0} WHERE ID=@ID";
                public static readonly string Update = @"UPDATE SecureContainer SET Name=@Name, AccountID=@AccountID, Content=@Content WHERE ID=@ID";
                public static readonly string Insert = @"INSERT INTO SecureContainer (Name, AccountID, Content) VALUES (@Name, @AccountID, @Content)";
                public static readonly string GetAll = @"SELECT * FROM SecureContainer";
                public static readonly string GetByAccountID = @"SELECT * FROM SecureContainer WHERE AccountID=@AccountID";
                public static readonly string LoadByKey = @"SELECT * FROM SecureContainer WHERE Name=@Name AND AccountID=@AccountID";
            }
        }
        #endregion

    }

}
