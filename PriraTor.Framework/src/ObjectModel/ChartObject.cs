/*
 * Persists chart drawings as rows of the ChartObjects table, each holding an instrument ID, a
 * content byte array and a bar size. Static create, update, load and delete methods fill
 * parameterised SQL from the nested Metadata strings and pass it to EntityBase helpers. The shared
 * LoadRecord copies reader columns into the private fields for every read path. Instance Update
 * and Delete act on the row named by the object's own ID.
 */
namespace PriraTor.ObjectModel
{
    #region Using Directives

    using System;
    using System.Data.Common;
    using PriraTor.Common;
    using PriraTor.Common.DTO;
    using PriraTor.Common.Interfaces;

    #endregion

    public partial class ChartObject : EntityBase, IChartObject
    {
        #region Properties

        /// <summary>
        /// Set only by LoadRecord. The property has no setter, so instance Update always writes
        /// back the instrument last read from the database.
        /// </summary>
        private long instrumentID;
        public long InstrumentID
        {
            get { return instrumentID; }
        }

        /// <summary>
        /// Changing Content through the setter alters only this object; the row changes when Update
        /// is called.
        /// </summary>
        private byte[] content;
        public byte[] Content
        {
            get { return content; }
            set { content = value; }
        }

        private BarSize barSize;
        public BarSize BarSize
        {
            get { return barSize; }
            set { barSize = value; }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Inserts a row and then reads it back through Load, using the value CreateEntity returns
        /// as the ID. The caller therefore gets what the database stored, or null if that read
        /// finds no row. Leaving barSize out stores OneMinute.
        /// </summary>
        public static ChartObject Create(Int64 instrumentID, Byte[] content, BarSize barSize = BarSize.OneMinute)
        {
            var data = CreateEntity(Metadata.CommandTexts.Insert,
                                   cmd =>
                                       {
                                           DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                                           DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                                           DALHelper.AddParam(cmd, Metadata.Columns.BarSize, (int)barSize);
                                       });
            return Load(data);
        }

        #endregion

        #region Update related methods

        /// <summary>
        /// Overwrites every column of the row with this ID. Because barSize is optional, a call
        /// such as Update(7, 3, bytes) resets row 7's bar size to OneMinute, whatever it held
        /// before.
        /// </summary>
        public static void Update(Int64 id, Int64 instrumentID, Byte[] content, BarSize barSize = BarSize.OneMinute)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                         cmd =>
                             {
                                 // The ID column name is taken from EntityBase.Metadata because
                                 // the nested Metadata class below hides it and has no ID entry.
                                 DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                                 DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                                 DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                                 DALHelper.AddParam(cmd, Metadata.Columns.BarSize, (int)barSize);
                             });
        }

        public override void Update()
        {
            Update(ID, instrumentID, content, barSize);
        }

        #endregion

        #region Load related methods

        /// <summary>
        /// Returns null when LoadEntity reports no matching row. Otherwise it returns the new
        /// instance as filled by LoadRecord.
        /// </summary>
        public static ChartObject Load(Int64 id)
        {
            var instance = new ChartObject(id);
            return LoadEntity(Metadata.CommandTexts.Load, instance, LoadRecord) ? instance : null;
        }

        /// <summary>
        /// Returns every chart object stored for the instrument, each filled by LoadRecord.
        /// </summary>
        public static ChartObject[] LoadByInstrumentID(Int64 instrumentID)
        {
            return GetByID(instrumentID, Metadata.CommandTexts.LoadByInstrumentID, Metadata.Columns.InstrumentID, id => new ChartObject(id), LoadRecord);
        }

        #endregion

        #region Delete related methods

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Removes all chart objects of one instrument in a single statement rather than one row by
        /// ID. A null underlying throws NullReferenceException when its ID is read.
        /// </summary>
        public static void Delete(Instrument underlying)
        {
            var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByInstrumentID);
            DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, underlying.ID);
            DALHelper.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Shared by Load, LoadByInstrumentID and GetAll. BarSize is stored as its integer value
        /// (see Create) and cast back here. An integer with no matching enum member still casts
        /// without error.
        /// </summary>
        private static void LoadRecord(ChartObject instance, DbDataReader reader)
        {
            instance.content = DALHelper.GetNullableByteArray(reader, Metadata.Columns.Content);
            instance.instrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
            instance.barSize = (BarSize)DALHelper.GetInt32(reader, Metadata.Columns.BarSize);
        }

        #endregion

        public static ChartObject[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, id => new ChartObject(id), LoadRecord);
        }

        /// <summary>
        /// Hides EntityBase.Metadata. Each column name here must match both its SQL parameter name
        /// and the ChartObjects column that SELECT * returns.
        /// </summary>
        protected new static class Metadata
        {
            public static class Columns
            {
                public static readonly string InstrumentID = "InstrumentID";
                public static readonly string Content = "Content";
                public static readonly string BarSize = "BarSize";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM ChartObjects WHERE ID=@ID";
                public static readonly string LoadByInstrumentID = "SELECT * FROM ChartObjects WHERE InstrumentID=@InstrumentID";
                public static readonly string Insert = "INSERT INTO ChartObjects (InstrumentID, Content, BarSize) VALUES (@InstrumentID, @Content, @BarSize)";
                public static readonly string Update = "UPDATE ChartObjects SET InstrumentID=@InstrumentID, Content=@Content, BarSize=@BarSize WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM ChartObjects WHERE ID=@ID";
                public static readonly string DeleteByInstrumentID = "DELETE FROM ChartObjects WHERE InstrumentID=@InstrumentID";
                public static readonly string GetAll = "SELECT * FROM ChartObjects";
            }
        }
    }
}
