/*
 * Persists named chart templates in ChartTemplates and grouped positions in ComplexPositions,
 * following the same create, update, load and delete pattern as chart objects. Each class fills
 * parameterised SQL from its nested Metadata strings and passes it to EntityBase helpers, then
 * reads rows back by copying reader columns into private fields. ChartTemplate hands results out
 * through IChartTemplate and can be looked up by name. ComplexPosition belongs to an account and
 * an instrument, can be listed per account, and all open positions can be removed in one call.
 */
namespace PriraTor.ObjectModel
{
    #region Using Directives

    using System;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using PriraTor.Common;
    using PriraTor.Common.DTO;
    using PriraTor.Common.Interfaces;

    #endregion

    public partial class ChartTemplate : EntityBase, IChartTemplate, IEntityBase
    {
        /// <summary>
        /// Set only by LoadRecord. With no setter the name stays fixed after loading, and instance
        /// Update writes back the name last read.
        /// </summary>
        private String name;
        public String Name
        {
            get { return name; }
        }

        /// <summary>
        /// Replacing Content through the setter alters only this object until Update is called.
        /// </summary>
        private byte[] content;
        public byte[] Content
        {
            get { return content; }
            set { content = value; }
        }

        #region Factory methods

        /// <summary>
        /// Inserts the template, then reads it back by the value CreateEntity returns. The caller
        /// gets the stored row, or null if that read finds nothing.
        /// </summary>
        public static IChartTemplate Create(string name, byte[] content)
        {
            var data = CreateEntity(Metadata.CommandTexts.Insert,
                                   cmd =>
                                   {
                                       DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                                       DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                                   });
            return Load(data);
        }

        #endregion

        #region Update related methods

        /// <summary>
        /// Replaces both Name and Content of the row with this ID. A caller changing only one of
        /// them must pass the current value of the other.
        /// </summary>
        public static void Update(long id, string name, byte[] content)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                         cmd =>
                         {
                             DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                             DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                             DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                         });
        }

        public override void Update()
        {
            Update(ID, name, content);
        }

        #endregion

        #region Load related methods

        /// <summary>
        /// Null when no row has this ID.
        /// </summary>
        public static IChartTemplate Load(Int64 id)
        {
            var instance = new ChartTemplate(id);
            return LoadEntity(Metadata.CommandTexts.Load, instance, LoadRecord) ? instance : null;
        }

        /// <summary>
        /// Runs the by-name query and returns the first matching template. Nothing here keeps names
        /// unique, and the query has no ORDER BY, so if two templates share a name, which one comes
        /// first is up to the database.
        /// </summary>
        public static IChartTemplate LoadName(string name)
        {
            var response = LoadMultipleByParams(
                Metadata.CommandTexts.LoadByName,
                i => new ChartTemplate(i),
                LoadRecord,
                cmd => DALHelper.AddParam(cmd, Metadata.Columns.Name, name));
            // Count() is checked before indexing, so an unknown name yields null rather than an
            // index exception.
            return response.Count() > 0 ? response[0] : null;
        }

        #endregion

        #region Delete related methods

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Shared by Load, LoadName and GetAll.
        /// </summary>
        private static void LoadRecord(ChartTemplate instance, DbDataReader reader)
        {
            instance.content = DALHelper.GetNullableByteArray(reader, Metadata.Columns.Content);
            instance.name = DALHelper.GetString(reader, Metadata.Columns.Name);
        }

        #endregion

        /// <summary>
        /// Returns every stored template as IChartTemplate, each filled by LoadRecord.
        /// </summary>
        public static IChartTemplate[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, id => new ChartTemplate(id), LoadRecord);
        }

        /// <summary>
        /// Hides EntityBase.Metadata. The ID column still comes from EntityBase.Metadata.Columns.ID
        /// in Update, and these names double as SQL parameter names.
        /// </summary>
        protected new static class Metadata
        {
            public static class Columns
            {
                public static readonly string Name = "Name";
                public static readonly string Content = "Content";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM ChartTemplates WHERE ID=@ID";
                public static readonly string LoadByName = "SELECT * FROM ChartTemplates WHERE Name=@Name";
                public static readonly string Insert = "INSERT INTO ChartTemplates (Name, Content) VALUES (@Name, @Content)";
                public static readonly string Update = "UPDATE ChartTemplates SET Name=@Name, Content=@Content WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM ChartTemplates WHERE ID=@ID";
                public static readonly string GetAll = "SELECT * FROM ChartTemplates";
            }
        }
    }

    public partial class ComplexPosition : EntityBase
    {
        #region Properties

        private string underlyingSymbol;
        /// <summary>
        /// Gets or sets the underlying stock of a position.
        /// </summary>
        public String UnderlyingSymbol
        {
            get { return underlyingSymbol; }
            set { underlyingSymbol = value; }
        }

        /// <summary>
        /// A position counts as open while Closed is false. DeleteAllOpen selects such rows with
        /// Closed=0.
        /// </summary>
        private bool closed;
        public bool Closed
        {
            get { return closed; }
            set { closed = value; }
        }

        private Int64 accountID;
        public Int64 AccountID
        {
            get { return accountID; }
            set { accountID = value; }
        }

        private Int64 instrumentID;
        public Int64 InstrumentID
        {
            get { return instrumentID; }
            set { instrumentID = value; }
        }

        #endregion

        #region Factory methods

        /// <summary>
        /// Unlike the chart classes, Create does not read the row back. It builds the instance from
        /// the arguments and the value CreateEntity returns, so the returned object reflects the
        /// inputs and not anything the database changed on insert.
        /// </summary>
        public static ComplexPosition Create(string underlyingSymbol, bool closed, Int64 accountID, Int64 instrumentID)
        {
            var data = CreateEntity(Metadata.CommandTexts.Insert,
                                     cmd =>
                                     {
                                         DALHelper.AddParam(cmd, Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
                                         DALHelper.AddParam(cmd, Metadata.Columns.Closed, closed);
                                         DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                                         DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                                     });
            return new ComplexPosition(data) { UnderlyingSymbol = underlyingSymbol, Closed = closed, AccountID = accountID, InstrumentID = instrumentID };
        }

        #endregion

        #region Update related methods

        /// <summary>
        /// Overwrites all four columns of the row with this ID. Nothing is checked here, so this
        /// call can move a position to another account or reopen it.
        /// </summary>
        public static void Update(Int64 id, string underlyingSymbol, bool closed, Int64 accountID, Int64 instrumentID)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                         cmd =>
                         {
                             DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                             DALHelper.AddParam(cmd, Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
                             DALHelper.AddParam(cmd, Metadata.Columns.Closed, closed);
                             DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                             DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                         });
        }

        /// <summary>
        /// Saves the object's current field values, including changes made through the public
        /// setters since loading.
        /// </summary>
        public override void Update()
        {
            Update(ID, underlyingSymbol, closed, accountID, instrumentID);
        }

        #endregion

        #region Load related methods

        /// <summary>
        /// Fills the instance with an inline reader callback that repeats LoadRecord column for
        /// column, so a column added to the table must be read in both places. Returns null when no
        /// row has this ID.
        /// </summary>
        public static ComplexPosition Load(Int64 id)
        {
            var instance = new ComplexPosition(id);
            return LoadEntity(Metadata.CommandTexts.Load, instance, (e, reader) =>
            {
                e.underlyingSymbol = DALHelper.GetString(reader, Metadata.Columns.UnderlyingSymbol);
                e.closed = DALHelper.GetBoolean(reader, Metadata.Columns.Closed);
                e.accountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                e.instrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
            }) ? instance : null;
        }

        /// <summary>
        /// Used by GetByAccountID. Keep it in step with the lambda in Load.
        /// </summary>
        private static void LoadRecord(ComplexPosition e, DbDataReader reader)
        {
            e.underlyingSymbol = DALHelper.GetString(reader, Metadata.Columns.UnderlyingSymbol);
            e.closed = DALHelper.GetBoolean(reader, Metadata.Columns.Closed);
            e.accountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
            e.instrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
        }

        /// <summary>
        /// Deletes the open positions of every account at once, not of a single account; closed
        /// positions stay. The statement has no parameters, so null is passed in place of a
        /// parameter callback.
        /// </summary>
        public static void DeleteAllOpen()
        {
            ExecuteNonQuery(Metadata.CommandTexts.DeleteAllOpen, null);
        }

        #endregion

        #region Delete related methods

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        #endregion

        /// <summary>
        /// Returns all positions of the account, open and closed alike, each filled by LoadRecord.
        /// </summary>
        public static ComplexPosition[] GetByAccountID(Int64 accountID)
        {
            return GetByID(accountID, Metadata.CommandTexts.GetAllByAccountID, Metadata.Columns.AccountID, id => new ComplexPosition(id), LoadRecord);
        }

        /// <summary>
        /// Renaming a column here also means editing the parameter that uses it in the matching
        /// CommandTexts string, since both use the same name.
        /// </summary>
        protected new static class Metadata
        {
            public static class Columns
            {
                public static readonly string UnderlyingSymbol = "UnderlyingSymbol";
                public static readonly string Closed = "Closed";
                public static readonly string AccountID = "AccountID";
                public static readonly string InstrumentID = "InstrumentID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM ComplexPositions WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM ComplexPositions WHERE ID=@ID";
                public static readonly string DeleteAllOpen = "DELETE FROM ComplexPositions WHERE Closed=0";
                public static readonly string Update = "UPDATE ComplexPositions SET UnderlyingSymbol=@UnderlyingSymbol, Closed=@Closed, AccountID=@AccountID, InstrumentID=@InstrumentID WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO ComplexPositions (UnderlyingSymbol, Closed, AccountID, InstrumentID) VALUES (@UnderlyingSymbol, @Closed, @AccountID, @InstrumentID)";
                public static readonly string GetAllByAccountID = "SELECT * FROM ComplexPositions WHERE AccountID=@AccountID";
            }
        }
    }
}
