/*
 * Wraps stored equity entries so a grid can bind to them, with each EquityView forwarding Date,
 * Value and AccountID straight to one model object. CreateBindingList turns the wrappers into a
 * private BindingList subclass. That list supplies new rows itself, calls Update on the model when
 * a new row is committed, and calls Delete before a row leaves the list.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;

namespace PriraTor.View
{
	public class EquityView
	{
		private readonly PriraTor.ObjectModel.Equity equity;

		public DateTime Date
		{
			get
			{
				return equity.Date;
			}
			set
			{
				equity.Date = value;
			}
		}
		public decimal Value
		{
			get
			{
				return equity.Value;
			}
			set
			{
				equity.Value = value;
			}
		}
		public long AccountID
		{
			get
			{
				return equity.AccountID;
			}
			set
			{
				equity.AccountID = value;
			}
		}
		public static EquityView Create(ObjectModel.Equity equity)
		{
			return new EquityView(equity);
		}
		public static IEnumerable<EquityView> Create(IEnumerable<ObjectModel.Equity> equityList)
		{
			foreach (ObjectModel.Equity equity in equityList)
			{
				yield return Create(equity);
			}
		}
		/// <summary>
		/// ToList runs the lazy Create sequence once, so the list holds a fixed set of wrappers.
		/// </summary>
		public static BindingList<EquityView> CreateBindingList(IEnumerable<ObjectModel.Equity> equityList)
		{
			return new EquityView.EquityViewBindingList(Enumerable.ToList<EquityView>(Create(equityList)));
		}
		public void Delete()
		{
			this.equity.Delete();
		}
		public void Update()
		{
			this.equity.Update();
		}
		protected EquityView(ObjectModel.Equity equity)
		{
			this.equity = equity;
		}

		private sealed class EquityViewBindingList : BindingList<EquityView>
		{
			protected override object AddNewCore()
			{
				return base.AddNewCore();
			}
			protected override void InsertItem(int index, EquityView item)
			{
				base.InsertItem(index, item);
			}
			protected override void RemoveItem(int index)
			{
				// The model is deleted before the row is removed, so if Delete throws, the row
				// stays in the list.
				EquityView equityView = base[index];
				equityView.Delete();
				base.RemoveItem(index);
			}
			protected override void OnAddingNew(AddingNewEventArgs e)
			{
				// A new row starts dated now, with value 0, under the master account's ID. Base is
				// not called, and setting NewObject here is what lets the list add a row even
				// though the constructor is protected.
				ObjectModel.Equity equity = ObjectModel.Equity.Create(DateTime.Now, 0m, ServiceContext.Current.ObjectModelService.MasterAccount.ID);
				e.NewObject = new EquityView(equity);
			}
			public override void EndNew(int itemIndex)
			{
				// A negative index skips the save, and the base call then finishes the pending
				// add.
				if (itemIndex > -1)
				{
					base[itemIndex].Update();
				}
				base.EndNew(itemIndex);
			}
		}
	}
}
