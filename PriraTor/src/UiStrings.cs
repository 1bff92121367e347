// Texts shown by the charts, the plugin lists and the settings entries that have no entry in the string resources.
internal static class UiStrings
{
    /// <summary>
    /// Fixed English literals that stay the same under any UI culture; editing one changes every
    /// caller of that method.
    /// </summary>
    public static string Yes() { return "Yes"; }
    public static string No() { return "No"; }
    public static string AsProgramDefault() { return "As program default"; }
    public static string ChartCommonSettingsName() { return "Charts"; }
    public static string GridColumnFormatSettingsName() { return "Grid column format"; }
    public static string LeverageChartSettingsName() { return "Leverage chart"; }
    public static string LookAndFeelSettingsDescription() { return "Look and feel"; }
    public static string DayOfMonth() { return "Day of month"; }
    public static string DayOfWeek() { return "Day of week"; }
    public static string HourOfDay() { return "Hour of day"; }
    public static string MonthOfYear() { return "Month of year"; }
    /// <summary>
    /// Profit, Loss and the three P/L texts are separate literals, so changing the abbreviation
    /// means editing PnL, NetPnL and PnLCurrency each.
    /// </summary>
    public static string Profit() { return "Profit"; }
    public static string Loss() { return "Loss"; }
    public static string PnL() { return "P/L"; }
    public static string NetPnL() { return "Net P/L"; }
    public static string PnLCurrency() { return "P/L (currency)"; }
}
