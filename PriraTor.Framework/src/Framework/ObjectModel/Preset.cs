/*
 * Maps rows of the Presets table to Preset objects. Static methods build parameterized commands
 * from the SQL and column names in Metadata. They hand those commands to EntityBase helpers, which
 * run them and, for reads, create a Preset from each row's ID and fill it through the private
 * Load(Preset, DbDataReader) mapper. Create inserts a row with flags cleared and copies the same
 * values into the returned object. The instance Update writes all four fields back under the
 * object's ID, and Delete removes that row. Predefined and Default are views over single bits of
 * Flags.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using PriraTor.Framework.Utils;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.ObjectModel
{
	public partial class Preset : EntityBase
	{
		protected static class Metadata
		{
			public static class CommandTexts
			{
				public static readonly string Load =
					"SELECT * FROM Presets WHERE ID=@ID";
				public static readonly string LoadByType =
					"SELECT * FROM Presets WHERE Type=@Type";
				public static readonly string LoadByTypeAndName =
					"SELECT * FROM Presets WHERE Type=@Type AND Name=@Name";
				public static readonly string LoadByName =
					"SELECT * FROM Presets WHERE Name=@Name";
				public static readonly string Insert =
					"INSERT INTO Presets (Name, Type, Content, Flags) VALUES (@Name, @Type, @Content, @Flags)";
				public static readonly string Update =
					"UPDATE Presets SET Name=@Name, Type=@Type, Content=@Content, Flags=@Flags WHERE ID=@ID";

				public static readonly string Delete =
					"DELETE FROM Presets WHERE ID=@ID";

				public static readonly string GetAll =
					"SELECT * FROM Presets";
			}

			public static class Columns
			{
				public static readonly string Type =
					"Type";
				public static readonly string Name =
					"Name";
				public static readonly string Content =
					"Content";
				public static readonly string Flags =
					"Flags";
			}

			public static class Params
			{
				public static readonly string PositionID =
					"PositionID";
			}
		}

		/// <summary>
		/// Bits combine, so a stored Flags value of 3 marks a preset as both predefined and
		/// default.
		/// </summary>
		[Flags]
		public enum FlagType
		{
			Predefined = 1,
			Default = 2
		}

		/// <summary>
		/// These numbers are what the Type column stores, so renumbering a member would make saved
		/// rows load as a different view.
		/// </summary>
		public enum PresetType
		{
			Trades = 1,
			Positions = 2,
			OpenPositions = 3,
			Instruments = 4,
			Benchmarks = 5,
			Watchlist = 6,
			CashTransactions = 7,
			Equity = 8,

			PositionsTrades = 9,
			PositionsOrders = 10,
			PositionsCashTransactions = 11,

			InstrumentPositions = 12,
			InstrumentTrades = 13,
			InstrumentPriceHistory = 14,

			OpenPositionsTrades = 15,
			OpenPositionsOrders = 16,
			OpenPositionsCashTransactions = 17,

			PivotGrid = 18,

			Portfolios = 19,

			GeneralLayout = 20,
		}

		private PresetType type;
		private string name;
		private	byte[] content;
		private FlagType flags;

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public PresetType Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		public byte[] Content
		{
			get { return this.content; }
			set { this.content = value; }
		}

		public FlagType Flags
		{
			get { return this.flags; }
			set { this.flags = value; }
		}

		public bool Predefined
		{
			get { return Flags.Has(FlagType.Predefined); }
			// The setter only rewrites the in-memory Flags; the row keeps its old bits until
			// Update() is called.
			set { Flags = value ? Flags.Add(FlagType.Predefined) : Flags.Remove(FlagType.Predefined); }
		}

		public bool Default
		{
			get { return Flags.Has(FlagType.Default); }
			set { Flags = value ? Flags.Add(FlagType.Default) : Flags.Remove(FlagType.Default); }
		}

		/// <summary>
		/// The new row always gets Flags 0, so a created preset is neither predefined nor default
		/// until its flags are set and Update() is called.
		/// </summary>
		public static Preset Create(string name, PresetType type, byte[] content)
		{
			var ret = new Preset(CreateEntity(Metadata.CommandTexts.Insert, delegate(DbCommand cmd)
			{
				cmd.AddParam(Metadata.Columns.Name, name);
				cmd.AddParam(Metadata.Columns.Type, (int)type);
				cmd.AddParam(Metadata.Columns.Content, content);
				cmd.AddParam(Metadata.Columns.Flags, 0);
			}));
			
			ret.Name = name;
			ret.Type = type;
			ret.Content = content;
			// This mirrors the 0 written by the insert, so the object matches its row without a
			// reload.
			ret.Flags = 0;

			return ret;
		}

		/// <summary>
		/// Every column of the row with this ID is overwritten, so callers must pass the complete
		/// flag bits, not only the ones they change.
		/// </summary>
		public static void Update(long id, string name, PresetType type, byte[] content, int flags)
		{
			UpdateEntity(Metadata.CommandTexts.Update, delegate(DbCommand cmd)
			{
				cmd.AddParam(EntityBase.Metadata.Columns.ID, id);
				cmd.AddParam(Metadata.Columns.Name, name);
				cmd.AddParam(Metadata.Columns.Type, (int)type);
				cmd.AddParam(Metadata.Columns.Content, content);
				cmd.AddParam(Metadata.Columns.Flags, flags);
			});
		}

		public override void Update()
		{
			// The enum is cast to int because the static overload takes flags as a plain integer.
			Update(ID, this.name, this.type, this.content, (int)flags);
		}

		public static Preset Load(long id)
		{
			var ret = new Preset(id);

			// Preset.Load is passed in as the row mapper; a false result, meaning no row with this
			// ID, is returned as null.
			if (!LoadEntity<Preset>(Metadata.CommandTexts.Load, ret, Preset.Load))
				return null;
			else
				return ret;
		}

		public static Preset[] LoadByType(PresetType type)
		{
			return LoadMultipleByParams<Preset>(Metadata.CommandTexts.LoadByType, id => new Preset(id), Preset.Load,
				cmd => cmd.AddParam(Metadata.Columns.Type, (int)type));
		}

		/// <summary>
		/// The query filters on both columns but does not limit the count, so every matching preset
		/// is returned in an array.
		/// </summary>
		public static Preset[] LoadByTypeAndName(PresetType type, string name)
		{
			return LoadMultipleByParams<Preset>(Metadata.CommandTexts.LoadByTypeAndName, id => new Preset(id), Preset.Load,
				delegate(DbCommand cmd)
				{
					cmd.AddParam(Metadata.Columns.Type, (int)type);
					cmd.AddParam(Metadata.Columns.Name, name);
				});
		}

		public override void Delete()
		{
			DeleteEntity(Metadata.CommandTexts.Delete);
		}

		/// <summary>
		/// Columns are read by name, so the mapper does not depend on the column order that SELECT
		/// * returns.
		/// </summary>
		private static void Load(Preset p, DbDataReader reader)
		{
			p.name = reader.GetString(Metadata.Columns.Name);
			// The cast does not check that the stored integer is a defined PresetType; an unknown
			// value is kept as its raw number.
			p.type = (PresetType)reader.GetInt32(Metadata.Columns.Type);
			// Content may be null in the table; Name, Type and Flags are read as required values.
			p.content = reader.GetNullableByteArray(Metadata.Columns.Content);
			p.flags = (FlagType)reader.GetInt32(Metadata.Columns.Flags);
		}

		public static Preset[] GetAll()
		{
			return EntityBase.GetAll<Preset>(Metadata.CommandTexts.GetAll, e => new Preset(e), Preset.Load);
		}
	}
}
