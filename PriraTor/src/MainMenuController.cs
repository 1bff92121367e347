/*
 * For each grid view passed in, reads the traded-market flags and hides three fixed groups of
 * columns, matched by field name, when none of the markets that use that group is traded. Columns
 * are only switched off here and never switched back on, so a column stays hidden if a later call
 * has broader flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using System.Windows.Forms;
using PriraTor.ServiceModel;

/// <summary>
/// Obtain hide the columns of DevExpress Controls that should be not demonstration to the user according to their Settings of Base.
/// </summary>
internal sealed class MainMenuController : IMarketGridBinder
{
    /// <summary>
    /// Amount, price and currency-conversion columns, hidden unless multi-currency, forex or CFD
    /// trading is on.
    /// </summary>
    readonly HashSet<string> _backColumns = new HashSet<string>() { "ISOCurrencySymbol", "ExchangeRateToBase", "AmountInBase", "CommissionInBase", "Currency", "PriceInBase" };
    /// <summary>
    /// Contract detail columns, kept when options, futures, futures options or warrants are traded.
    /// </summary>
    readonly HashSet<string> _gridColumns = new HashSet<string>() { "Multiplier", "ExpirationDate", "UnderlyingSymbol" };
    /// <summary>
    /// Strike and option type, kept for options, futures options or warrants, but not for plain
    /// futures.
    /// </summary>
    readonly HashSet<string> _optionsColumns = new HashSet<string>() { "Strike", "OptType" };

    public void BindMarketGrids(TradedMarkets tradedMarkets, GridView[] views)
    {
        foreach (GridView grid in views)
        {
            // Example: with only Futures set, this test is true and the strike columns are hidden,
            // while the next test is false, so the contract detail columns stay visible.
            if (!tradedMarkets.HasFlag(TradedMarkets.Options) && !tradedMarkets.HasFlag(TradedMarkets.FuturesOptions) && !tradedMarkets.HasFlag(TradedMarkets.Warrant))
                HideColumn(grid, _optionsColumns);

            if (!tradedMarkets.HasFlag(TradedMarkets.Options) && !tradedMarkets.HasFlag(TradedMarkets.Futures) && !tradedMarkets.HasFlag(TradedMarkets.FuturesOptions) && !tradedMarkets.HasFlag(TradedMarkets.Warrant))
                HideColumn(grid, _gridColumns);

            if (!tradedMarkets.HasFlag(TradedMarkets.MultiCurrency) && !tradedMarkets.HasFlag(TradedMarkets.Forex) && !tradedMarkets.HasFlag(TradedMarkets.CFD))
                HideColumn(grid, _backColumns);
        }
    }

    /// <summary>
    /// Matches on FieldName with the set's default case-sensitive comparer, and names in the set
    /// that no column carries are ignored.
    /// </summary>
    private void HideColumn(GridView grid, HashSet<string> set)
    {
        foreach (GridColumn column in grid.Columns.Cast<GridColumn>())
        {
            if (set.Contains(column.FieldName))
                column.Visible = false;
        }
    }
}
