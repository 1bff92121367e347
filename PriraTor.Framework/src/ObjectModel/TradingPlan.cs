/*
 * Stores named trading plans in the TradingPlans table and maps rows to TradingPlan objects
 * through the shared EntityBase helpers. Each operation pairs a SQL text from Metadata with a
 * lambda that binds its parameters. Reads go through Populate, which copies the Name and
 * Description columns into the private fields. Create inserts a row and then reloads it by the
 * returned ID, Ensure looks a plan up by name and creates it only when absent, and the instance
 * Update and Delete act on the object's own ID. Lines is not stored on the object; each read wraps
 * the plan in a new collection that queries line definitions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// A complete trading plan consisting of lines.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Tag Name={_Name}, ID={_ID}")]
    public partial class TradingPlan : EntityBase, ITradingPlan
    {
        #region Constants
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Name;
                public static readonly string Description;

                static Columns()
                {
                    Name = "Name";
                    Description = "Description";
                }
            }

            public static class CommandTexts
            {
                public static readonly string Load;
                public static readonly string Delete;
                public static readonly string Update;
                public static readonly string Insert;
                public static readonly string GetAll;
                public static readonly string LoadByKey;

                static CommandTexts()
                {
                    Load = "SELECT * FROM TradingPlans WHERE ID=@ID";
                    Delete = "DELETE FROM TradingPlans WHERE ID=@ID";
                    Update = "UPDATE TradingPlans SET Name=@Name, Description=@Description " + " WHERE ID=@ID";
                    Insert = "INSERT INTO TradingPlans (Name, Description) " + "VALUES (@Name, @Description)";
                    GetAll = "SELECT * FROM TradingPlans";
                    LoadByKey = "SELECT * FROM TradingPlans WHERE Name=@Name";
                }
            }
        }
        #endregion

        #region Properties
        private string _Name;
        public string Name { get => _Name; set => _Name = value; }

        private string _Description;
        public string Description { get => _Description; set => _Description = value; }

        /// <summary>
        /// Every access builds a new collection bound to this plan, so nothing is cached and each
        /// enumeration reads the current line definitions from the database.
        /// </summary>
        public IEnumerable<ITradingPlanLineDefinition> Lines => new TradingPlanLineDefinitionCollection(this);
        #endregion

        #region Services methods
        /// <summary>
        /// Creates a new trading plan.
        /// </summary>
        /// <returns>The newly created trading plan.</returns>
        public static ITradingPlan Create(string name, string description)
        {
            // The value CreateEntity returns is handed to Load as the ID of the new row, so the
            // caller gets the plan as stored rather than the arguments it passed in.
            var check = CreateEntity(Metadata.CommandTexts.Insert,
                comm =>
                {
                    DALHelper.AddParam(comm, Metadata.Columns.Name, name);
                    DALHelper.AddParam(comm, Metadata.Columns.Description, description);
                });

            return Load(check);
        }

        public static ITradingPlan Ensure(string name, string description)
        {
            var lpgi = name;

            // Lookup is by Name only; description is used only when no plan with that name exists,
            // and an existing plan keeps its stored description.
            var tlp = LoadByKey(lpgi);
            if (tlp == null)
            {
                var _name = name;
                tlp = Create(_name, description);
            }

            return tlp;
        }

        private static ITradingPlan LoadByKey(string quest)
        {
            // Returns null when no row matches, which Ensure relies on to decide whether to
            // insert.
            return LoadSingleByParams<TradingPlan>(
                Metadata.CommandTexts.LoadByKey,
                id => new TradingPlan(id),
                Populate,
                comm => DALHelper.AddParam(comm, Metadata.Columns.Name, quest));
        }

        public static void Update(long id, string name, string description)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                comm =>
                {
                    // The base ID column binds @ID in the WHERE clause; the other values overwrite
                    // the stored row.
                    DALHelper.AddParam(comm, EntityBase.Metadata.Columns.ID, id);

                    DALHelper.AddParam(comm, Metadata.Columns.Name, name);
                    DALHelper.AddParam(comm, Metadata.Columns.Description, description);
                });
        }

        /// <summary>
        /// Update record
        /// </summary>
        public override void Update()
        {
            Update(ID, _Name, _Description);
        }
        #endregion

        #region EntityBase methods
        public static ITradingPlan Load(long id)
        {
            var tem = new TradingPlan(id);

            // On a miss, null is returned instead of an object whose Name and Description were
            // never set.
            if (!LoadEntity(Metadata.CommandTexts.Load, tem, Populate))
            {
                return null;
            }

            return tem;
        }

        private static void Populate(TradingPlan holder, DbDataReader reader)
        {
            holder._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
            holder._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        public static void Delete(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        public static ITradingPlan[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, id => new TradingPlan(id), Populate);
        }
        #endregion

        public override string ToString()
        {
            return _Name;
        }
    }
}
