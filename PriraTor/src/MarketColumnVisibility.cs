/*
 * Hides grid columns for instrument data that none of the user's traded markets use, based on a
 * TradedMarkets flags value. ApplyMarketView tests the flags for each view and passes the matching
 * field-name set to HideColumns. HideColumns turns off every column whose FieldName is in that
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.ServiceModel;

internal sealed class MarketColumnVisibility : IMarketViewBinder
{
	private readonly HashSet<string> currencyFields = new HashSet<string>() { "ISOCurrencySymbol", "ExchangeRateToBase", "AmountInBase", "CommissionInBase", "Currency", "PriceInBase" };

	private readonly HashSet<string> derivativeFields = new HashSet<string>() { "Multiplier", "ExpirationDate", "UnderlyingSymbol" };

	private readonly HashSet<string> optionFields = new HashSet<string>() { "Strike", "OptType" };

	public MarketColumnVisibility()
	{
	}

	public void ApplyMarketView(TradedMarkets markets, GridView[] views)
	{
		foreach (GridView view in views)
		{
			// Option columns (Strike, OptType) stay only if Options, FuturesOptions or Warrant is
			// traded. Example: if markets is Futures alone, the option and currency columns are
			// hidden, but Multiplier, ExpirationDate and UnderlyingSymbol stay visible.
			if (!((markets & TradedMarkets.Options) == TradedMarkets.Options))
			{
				if (!((markets & TradedMarkets.FuturesOptions) == TradedMarkets.FuturesOptions) && !((markets & TradedMarkets.Warrant) == TradedMarkets.Warrant))
				{
					this.HideColumns(view, this.optionFields);
				}
			}

			if (!((markets & TradedMarkets.Options) == TradedMarkets.Options) && !((markets & TradedMarkets.Futures) == TradedMarkets.Futures) && !((markets & TradedMarkets.FuturesOptions) == TradedMarkets.FuturesOptions) && !((markets & TradedMarkets.Warrant) == TradedMarkets.Warrant))
			{
				this.HideColumns(view, this.derivativeFields);
			}

			if (!((markets & TradedMarkets.MultiCurrency) == TradedMarkets.MultiCurrency) && !((markets & TradedMarkets.Forex) == TradedMarkets.Forex) && !((markets & TradedMarkets.CFD) == TradedMarkets.CFD))
			{
				this.HideColumns(view, this.currencyFields);
			}
		}
	}

	private void HideColumns(GridView view, HashSet<string> fieldNames)
	{
		// Columns are only ever hidden here, never shown. A column hidden by an earlier call stays
		// hidden even if a later call includes its market.
		foreach (GridColumn column in view.Columns.Cast<GridColumn>())
		{
			if (!fieldNames.Contains(column.FieldName))
			{
				continue;
			}

			column.Visible = false;
		}
	}
}
