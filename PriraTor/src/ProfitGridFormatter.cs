/*
 * Formats money and profit cells in a set of DevExpress grid views: it colours profit columns by
 * sign and redraws the enabled money columns as currency text. The constructor hooks both handlers
 * on every view passed in, and DetachHandlers removes them from the same array. Both handlers load
 * look-and-feel settings from the settings service on first use and cache them in static fields.
 * Those fields are shared by every instance and are never reset here, so later settings changes
 * are not picked up.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Linq;
using PriraTor;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database;
using PriraTor.ServiceModel;
using PriraTor.View;

internal sealed class ProfitGridFormatter
{
    /// <summary>
    /// Static cache shared by all instances, filled on the first event from either handler.
    /// </summary>
    static LookAndFeelSettings Settings;
    /// <summary>
    /// Per-column on/off flags read once from Settings; only the flag for a cell's field name
    /// decides whether it is reformatted.
    /// </summary>
    static GridColumnFormatSettings fmt;
    readonly GridView[] Views;
    readonly ISettingsService _SettingsService;

    public ProfitGridFormatter(GridView[] gridViews, ISettingsService settingsSerivce)
    {
        _SettingsService = settingsSerivce;
        Views = gridViews;
        foreach (var gv in gridViews)
        {
            gv.CustomDrawCell += gv_CustomDrawCell;
            gv.RowCellStyle += gv_RowCellStyle;
        }
    }

    /// <summary>
    /// Matches on the column Name rather than FieldName, so any column whose name includes "Profit"
    /// (such as NetProfit or UnrealizedProfit) is coloured.
    /// </summary>
    private void gv_RowCellStyle(object sender, RowCellStyleEventArgs e)
    {
        if (e.Column.Name.Contains("Profit"))
        {
            if (Settings == null)
                Settings =
                    _SettingsService.EnsureSettings(typeof(LookAndFeelSettings)) as
                    LookAndFeelSettings;
            var up = Settings.ProfitColor;
            var dn = Settings.LossColor;
            // A null cell converts to 0 and so gets the zero colour.
            var value = Convert.ToDecimal(e.CellValue);
            e.Appearance.ForeColor = value > 0 ? up : dn;
            // Zero overrides the loss colour that the line above gives to any non-positive value.
            if (value == 0) e.Appearance.ForeColor = ChartColors.GetZeroColor();
        }

    }

    void gv_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
    {
        if (sender == null || e == null) return;
        if (e.RowHandle < 0) return; // Нам нужны только строки данных; фильтр строки не обрабатывается
        if (Settings == null)
            Settings =
                _SettingsService.EnsureSettings(typeof(LookAndFeelSettings)) as
                LookAndFeelSettings;
        if (fmt == null) fmt = Settings.GridColumnFormatSettings;
        // A cell is reformatted only when its field is one of these names and the matching flag in
        // fmt is true; all other cells keep their default text.
        if (e.Column.FieldName == "Profit" && fmt.Profit ||
            e.Column.FieldName == "ProfitInBase" && fmt.ProfitInBase ||
            e.Column.FieldName == "NetProfit" && fmt.NetProfit ||
            e.Column.FieldName == "NetProfitInBase" && fmt.NetProfitInBase ||
            e.Column.FieldName == "UnrealizedProfitInBase" && fmt.UnrealizedProfitInBase ||
            e.Column.FieldName == "UnrealizedProfit" && fmt.UnrealizedProfit ||
            e.Column.FieldName == "UnrealizedNetProfitInBase" && fmt.UnrealizedNetProfitInBase ||
            e.Column.FieldName == "UnrealizedNetProfit" && fmt.UnrealizedNetProfit ||
            e.Column.FieldName == "RealizedProfitInBase" && fmt.RealizedProfitInBase ||
            e.Column.FieldName == "RealizedProfit" && fmt.RealizedProfit ||
            e.Column.FieldName == "InitialRisk" && fmt.InitialRisk ||
            e.Column.FieldName == "CurrentRisk" && fmt.CurrentRisk ||
            e.Column.FieldName == "Commission" && fmt.Commission ||
            e.Column.FieldName == "CommissionInBase" && fmt.CommissionInBase ||
            e.Column.FieldName == "AveragePrice" && fmt.AveragePrice ||
            e.Column.FieldName == "AverageClosePrice" && fmt.AverageClosePrice ||
            e.Column.FieldName == "Stop" && fmt.Stop ||
            e.Column.FieldName == "Target" && fmt.Target ||
            e.Column.FieldName == "Price" && fmt.Price ||
            e.Column.FieldName == "PriceInBase" && fmt.PriceInBase ||
            e.Column.FieldName == "Amount" && fmt.Amount ||
            e.Column.FieldName == "AmountInBase" && fmt.AmountInBase ||
            e.Column.FieldName == "Value" && fmt.Value ||
            e.Column.FieldName == "ValueInBase" && fmt.ValueInBase)
        {
            var view = (GridView)sender;
            var FormatCulture = AppState.BaseFormatCulture;
            // Base-currency and risk columns are shown in the base culture; the rest take the
            // culture of the row's currency.
            if (e.Column.FieldName.Contains("InBase") || e.Column.FieldName.Contains("Risk"))
            {
                var row = view.GetRow(e.RowHandle) as ISupportsAccountID;
                if (row != null)
                {
                    var AccountID = row.AccountID;
                    FormatCulture = AppState.BaseFormatCulture;
                }
            }
            else
            {
                // Falls back to an ISOCurrencySymbol column when the view has no Currency column;
                // a null currency value gives the base culture.
                GridColumn column = view.Columns[("Currency")];
                if (column == null)
                {
                    column = view.Columns[("ISOCurrencySymbol")];
                }
                string Currency = (string)view.GetRowCellValue(e.RowHandle, column);
                FormatCulture = Currency != null ? AppState.GetCulture(Currency) :
                    AppState.BaseFormatCulture;
            }
            int FractionDigits;
            // Any cell value that is not a decimal, null included, is drawn as empty text.
            var value = view.GetRowCellValue(e.RowHandle, e.Column) as decimal?;
            if (value != null)
            {
                if (Settings.FixedFraction)
                    FractionDigits = Settings.FractionDigits;
                else
                {
                    // With Precision 6 and value 1234.5: log10 is about 3.09, so order is 4 and
                    // FractionDigits is 2. Values below 1 get order 1.
                    var order = (int)Math.Ceiling(Math.Log10((double)Math.Abs(value.Value)));
                    if (order <= 0) { order = 1; }
                    FractionDigits = Settings.Precision - order;
                    decimal v = Math.Abs(value.Value);
                    // The G29 text length minus 2 caps the digits: 0.05 gives "0.05", so 4 - 2 = 2
                    // and a FractionDigits of 5 is cut to 2. The value 7 gives -1, which the next
                    // line clamps to 0.
                    int intdigits = v.ToString("G29").Count() - 2;
                    if (FractionDigits > intdigits) FractionDigits = intdigits;
                    if (FractionDigits < 0) FractionDigits = 0;
                }
                e.DisplayText = value.Value.ToString("C" + FractionDigits, FormatCulture);
            }
            else e.DisplayText = "";
        }
    }

    /// <summary>
    /// Unhooks both handlers from the views given to the constructor.
    /// </summary>
    public void DetachHandlers()
    {
        foreach (var gv in Views)
        {
            gv.CustomDrawCell -= gv_CustomDrawCell;
            gv.RowCellStyle -= gv_RowCellStyle;
        }
    }
}
