/*
 * Wraps an order entity for data binding, exposing its fields as properties and converting Date
 * between its stored and displayed form using the general settings. The nested binding list ties
 * list changes to the order database service: a new row gets a database order when it is added, is
 * saved when the new row is committed, and is deleted when removed. BeginEdit, CancelEdit and
 * EndEdit keep a snapshot of Date and Price so that a cancelled edit can restore them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;

namespace PriraTor.View {
	public class OrderView : ViewBase<IOrder>, IEditableObject, ISupportsAccountID {
		private readonly ISettingsService settingsService;

		public OrderView(IOrder order, ISettingsService settingsService)
			: base(order) {
			this.settingsService = settingsService;
		}

		/// <summary>
		/// Setting Date stores the value minus the offset computed from the general settings, and
		/// reading applies OffsetDateTime with the same settings, so the property and the entity
		/// hold differently shifted values.
		/// </summary>
		public DateTime Date {
			get => _Entity.Date.OffsetDateTime(settingsService.GeneralSettings);
			set => _Entity.Date = value - value.Offset(settingsService.GeneralSettings);
		}

		public DateTime? ExpirationDate {
			get => _Entity.ExpirationDate;
			set => _Entity.ExpirationDate = value;
		}

		public decimal Price {
			get => _Entity.Price;
			set => _Entity.Price = value;
		}

		public OrdrType OrderType {
			get => _Entity.OrderType;
			set => _Entity.OrderType = value;
		}

		public long? BindOpenTradeID {
			get => _Entity.BindOpenTradeID;
			set => _Entity.BindOpenTradeID = value;
		}

		public long AccountID {
			get => _Entity.AccountID;
			set => _Entity.AccountID = value;
		}

		public long InstrumentID {
			get => _Entity.InstrumentID;
			set => _Entity.InstrumentID = value;
		}
		public IOrder GetOrder() {
			return _Entity;
		}

		public class OrderBindingList : BindingList<OrderView> {
			private readonly IOrderDatabaseService orderDatabaseService;
			private readonly IAccountDatabaseService accountService;
			private readonly ISettingsService settingsService;
			private InstrumentExt instrument;

			public OrderBindingList(
				IList<OrderView> t,
				InstrumentExt instrument,
				IOrderDatabaseService orderDatabaseService,
				IAccountDatabaseService accountDatabaseService,
				ISettingsService settingsService)
				: base(t) {

				this.instrument = instrument;
				this.orderDatabaseService = orderDatabaseService;
				this.accountService = accountDatabaseService;
				this.settingsService = settingsService;

				AllowNew = true;
				AllowRemove = true;
				AllowEdit = true;
			}

			/// <summary>
			/// Creates a new item called when "AddingNew" event completes
			/// </summary>
			protected override object AddNewCore() => base.AddNewCore();

			/// <summary>
			/// Insert item
			/// </summary>
			protected override void InsertItem(int index, OrderView item) {
				base.InsertItem(index, item);
			}

			/// <summary>
			/// Call before new item added to list
			/// </summary>
			protected override void OnAddingNew(AddingNewEventArgs e) {
				// Setting NewObject makes the base list use this view instead of constructing one,
				// so each new row already has a database order for this list's instrument and the
				// master account, created with zero, the current time twice, null and Buy.
				var order = orderDatabaseService.Create(
					0,
					DateTime.Now,
					DateTime.Now,
					null,
					OrdrType.Buy,
					instrumentId: instrument.ID,
					accountId: accountService.MasterAccount().ID);

				e.NewObject = new OrderView(order, settingsService);
			}

			protected override void RemoveItem(int index) {
				// The database delete runs first, so if it throws, the row stays in the list.
				orderDatabaseService.Delete(Items[index].Entity);

				base.RemoveItem(index);
			}

			public override void EndNew(int itemIndex) {
				// A negative index skips the database update but still reaches the base call.
				if(itemIndex > -1) {
					orderDatabaseService.Update(this[itemIndex].Entity);
				}

				base.EndNew(itemIndex);
			}
		}

		#region IEditableObject

		private DateTime beginDate;
		private decimal beginPrice;

		private bool isEditingInProgress;

		public void BeginEdit() {
			// Repeated BeginEdit calls keep the first snapshot. Only Date and Price are captured,
			// and only those two are restored by CancelEdit.
			if(!isEditingInProgress) {
				beginDate = Date;
				beginPrice = Price;

				isEditingInProgress = true;
			}
		}

		public void CancelEdit() {
			if(isEditingInProgress) {
				Date = beginDate;
				Price = beginPrice;

				isEditingInProgress = false;
			}
		}

		public void EndEdit() {
			if(isEditingInProgress) {
				isEditingInProgress = false;
			}
		}

		#endregion IEditableObject
	}
}
