/*
 * Serializable settings entry for the traded markets flags. By default all four markets (stocks,
 * futures, options and multi-currency) are selected.
 */
using System;
using PriraTor.Common.Settings;
using PriraTor.ServiceModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace PriraTor.ServicesAndTools.AppSettings.LookAndFeel
{
	[Serializable]
	public class MarketsSettings : ISettingsEntry, IDeserializationCallback
	{
		private TradedMarkets _TradedMarkets = TradedMarkets.Stocks | TradedMarkets.Futures | TradedMarkets.Options | TradedMarkets.MultiCurrency;

		/// <summary>
		/// The description shown for this entry is the same localized string as its name.
		/// </summary>
		string ISettingsEntry.Description
		{
			get
			{
				return ((ISettingsEntry)this).Name;
			}
		}

		public string Name
		{
			get
			{
				return StringResources.GetSeTradedMarkets();
			}
		}

		/// <summary>
		/// The entry always reports position 3.
		/// </summary>
		public int Index
		{
			get
			{
				return 3;
			}
		}

		#region IDeserializationCallback Members

		public void OnDeserialization(object sender)
		{
		}

		#endregion

		public void SetDefault()
		{
			
		}

		public TradedMarkets TradedMarkets
		{
			get
			{
				return _TradedMarkets;
			}
			set
			{
				_TradedMarkets = value;
			}
		}
	}
}
