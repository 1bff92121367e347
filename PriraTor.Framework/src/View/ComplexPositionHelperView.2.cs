/*
 * Presents a ComplexPositionHelper as a bindable row, reading strategy name, dates, profit,
 * commission, account and currency straight from the helper. Only Convert can be set; it writes
 * the helper and raises PropertyChanged so bound controls refresh.
 */
using System;
using System.ComponentModel;

using PriraTor.Framework.StrategyRecognition;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Views;

namespace PriraTor.View
{
	public class ComplexPositionHelperView : ISupportsAccountID, INotifyPropertyChanged
	{
		private readonly ComplexPositionHelper helper;
		private readonly IViewFactory viewFactory;

		public ComplexPositionHelperView(ComplexPositionHelper helper, IViewFactory viewFactory)
		{
			this.helper = helper;
			this.viewFactory = viewFactory;
		}

		#region Interface Implementations
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Gui-bindable properties
		/// <summary>
		/// Only this property raises PropertyChanged; the read-only ones give no notice when the
		/// helper's values change.
		/// </summary>
		public bool Convert
		{
			get { return this.helper.Convert; }
			set
			{
				this.helper.Convert = value;
				RaisePropertyChanged("Convert");
			}
		}
		public string StrategyName
		{
			get { return this.helper.StrategyHelper.StrategyName; }
		}
		public string Ticker
		{
			get { return this.helper.Ticker; }
		}
		public string UnderlyingSymbol
		{
			get { return this.helper.UnderlyingSymbol; }
		}
		public DateTime StartDate
		{
			get { return this.helper.StartDate; }
		}
		public DateTime? EndDate
		{
			get { return this.helper.EndDate; }
		}
		public decimal Profit
		{
			get { return this.helper.Profit; }
		}
		public decimal ProfitInBase
		{
			get { return this.helper.ProfitInBase; }
		}
		public decimal Commission
		{
			get { return this.helper.Commission; }
		}
		public decimal CommissionInBase
		{
			get { return this.helper.CommissionInBase; }
		}

		/// <summary>
		/// Each read asks the view factory for a new list built from the strategy helper's
		/// positions, so a caller that needs one stable list should keep the result.
		/// </summary>
		public BindingList<IPositionView> Positions
		{
			get { return this.viewFactory.CreatePositionViewBindingList(this.helper.StrategyHelper.GetPositions(), -1);}
		}

		public long AccountID
		{
			get { return this.helper.AccountID; }
		}
		public string Currency
		{
			get { return this.helper.Currency; }
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// The null check skips raising the event when no handler is attached.
		/// </summary>
		private void RaisePropertyChanged(string prop)
		{
			if (null != this.PropertyChanged)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}
		#endregion
	}
}
