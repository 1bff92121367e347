/*
 * Exposes rows of the Tags_X_Trades link table as read-only objects, which can only be loaded all
 * at once through GetAll. Links are created and removed by Tag.AddTrade and Tag.RemoveTrade, so
 * Update and Delete here throw NotSupportedException.
 */
using System;
using System.Data.Common;

namespace PriraTor.ObjectModel
{
    public class Tag_X_Trade : EntityBase, ITag_X_Trade
    {
        private Int64 _TradeID;

        private Int64 _TagID;



        protected Tag_X_Trade(Int64 id) : base(id) { }


        public long TradeID
        {
            get { return _TradeID; }
        }

        public long TagID
        {
            get { return _TagID; }
        }

        public static Tag_X_Trade[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, p => new Tag_X_Trade(p), Fill);
        }

        #region Fill

        /// <summary>
        /// Public, and sets fields that have no setters. It reads both IDs from the current row.
        /// </summary>
        public static void Fill(Tag_X_Trade entity, DbDataReader reader)
        {
            entity._TagID = DALHelper.GetInt64(reader, Metadata.Columns.TagID);
            entity._TradeID = DALHelper.GetInt64(reader, Metadata.Columns.TradeID);
        }

        #endregion

        public override void Update()
        {
            throw new NotSupportedException();
        }

        public override void Delete()
        {
            throw new NotSupportedException();
        }

        #region Metadata
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly String TradeID = "TradeID";
                public static readonly String TagID = "TagID";
            }

            public static class CommandTexts
            {
                public static readonly String GetAll = "SELECT * FROM Tags_X_Trades";
            }


        }
        #endregion
    }
}
