/*
 * Exposes an account entity to data-bound grids: each bindable property reads or writes the
 * wrapped entity directly, so a change made through the view lands on the entity at once.
 * AccountBindingList holds these views and calls the account database service's Update when the
 * binding layer commits a new row. The edit methods only track whether an edit is open and keep no
 * copy of field values.
 */
using System;
using System.ComponentModel;

using PriraTor.Framework.ModelExtension;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Database.Extensibility.Enums;

namespace PriraTor.View
{
	public partial class AccountView : ViewBase<AccountExt>, IEditableObject
	{
		private bool isEditing;

		#region Gui-Bindable properties
		[ReadOnly(true)]
		public long ID
		{
			get { return this._Entity.ID; }
		}
		public string Name
		{
			get { return this._Entity.Name; }
			set { this._Entity.Name = value; }
		}
		public string AccountID
		{
			get { return this._Entity.AccountID; }
			set { this._Entity.AccountID = value; }
		}

		[ReadOnly(true)]
		public string BaseCurrency
		{
			get { return this._Entity.BaseCurrency; }
		}
		/// <summary>
		/// ReadOnly(true) marks the property read-only for property descriptors and grids, yet the
		/// setter stays callable from code.
		/// </summary>
		[ReadOnly(true)]
		public DateTime? LastImportDate
		{
			get { return this._Entity.LastImportDate; }
			set { this._Entity.LastImportDate = value; }
		}

		[ReadOnly(true)]
		public bool Master
		{
			get { return this._Entity.Master; }
		}
		public bool Test
		{
			get { return this._Entity.Test; }
			set { this._Entity.Test = value; }
		}
		public bool Consolidate
		{
			get { return this._Entity.Consolidate; }
			set { this._Entity.Consolidate = value; }
		}
		public bool FuturesRollover
		{
			get { return this._Entity.RolloverFutures; }
			set { this._Entity.RolloverFutures = value; }
		}

		public ForexPositionSortingMethod AssigningMethod
		{
			get { return this._Entity.AssigningMethod; }
			set { this._Entity.AssigningMethod = value; }
		}
		public bool AutoGenerateTotalEquity
		{
			get { return this._Entity.AutoGenerateTotalEquity; }
			set { this._Entity.AutoGenerateTotalEquity = value; }
		}

		#region Extended
		public bool Virtual
		{
			get { return this._Entity.Virtual; }
			set { this._Entity.Virtual = value; }
		}
		public bool ExcludeImport
		{
			get { return this._Entity.ExcludeImport; }
			set { this._Entity.ExcludeImport = value; }
		}
		#endregion

		#endregion

		/// <summary>
		/// Browsable(false) hides the raw entity from grid columns and property grids, while code
		/// such as EndNew still reaches it through this property.
		/// </summary>
		[Browsable(false)]
		public AccountExt Account { get { return this._Entity; } }

		public class AccountBindingList : BindingList<AccountView>
		{
			private readonly IAccountDatabaseService accountDatabaseService;

			public AccountBindingList(System.Collections.Generic.IList<AccountView> t, IAccountDatabaseService accountDatabaseService) : base(t)
			{
				this.accountDatabaseService = accountDatabaseService;

				#region Bindinglist properties
				this.AllowNew = true;
				this.AllowRemove = true;
				#endregion
			}

			#region Overrides
			protected override object AddNewCore()
			{
				return base.AddNewCore();
			}

			protected override void InsertItem(int index, AccountView item)
			{
				base.InsertItem(index, item);
			}

			protected override void RemoveItem(int index)
			{
				AccountView accountView = this.Items[index];
				base.RemoveItem(index);
			}

			/// <summary>
			/// Update runs for any non-negative index, before base.EndNew checks whether that index
			/// is the pending new row; an index of -1 skips the database and only reaches the base
			/// call.
			/// </summary>
			public override void EndNew(int itemIndex)
			{
				if (itemIndex > -1)
				{
					this.accountDatabaseService.Update(this[itemIndex].Account);
				}
				base.EndNew(itemIndex);
			}
			#endregion
		}

		public static AccountView Create(AccountExt ct)
		{
			return new AccountView(ct);
		}

		#region IEditableObject members
		/// <summary>
		/// The flag makes repeated BeginEdit calls from the binding layer harmless, but no values
		/// are captured here.
		/// </summary>
		public void BeginEdit()
		{
			if (this.isEditing)
				return;
			this.isEditing = true;
		}
		/// <summary>
		/// Clearing the flag is all a cancel does: values already written through the setters stay
		/// on the entity.
		/// </summary>
		public void CancelEdit()
		{
			if (this.isEditing)
			{
				this.isEditing = false;
			}
		}
		public void EndEdit()
		{
			if (this.isEditing)
				this.isEditing = false;
		}
		#endregion
	}
}
