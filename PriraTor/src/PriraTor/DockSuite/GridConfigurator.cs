using DevExpress.XtraGrid.Views.Grid;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Common set-up of the list grids.
    /// </summary>
    internal static class GridConfigurator
    {
        /// <summary>
        /// Scales the row and header fonts by the font size chosen in the settings.
        /// </summary>
        public static void SetAppearance(GridView view)
        {
            var rowFont = AppState.ScaleFont(view.Appearance.Row.Font);
            if (rowFont != null)
                view.Appearance.Row.Font = rowFont;
            var headerFont = AppState.ScaleFont(view.Appearance.HeaderPanel.Font);
            if (headerFont != null)
                view.Appearance.HeaderPanel.Font = headerFont;
        }

        /// <summary>
        /// The layout a view saves (presets, panel state) keeps all its options and column
        /// settings, so a restored layout looks as it was saved.
        /// </summary>
        public static void InitializeStateFile(GridView view)
        {
            view.OptionsLayout.StoreAllOptions = true;
            view.OptionsLayout.StoreAppearance = true;
            view.OptionsLayout.Columns.StoreAllOptions = true;
        }

        /// <summary>
        /// The hint shown in an empty grid takes the skin's text colour, so it stays readable on
        /// dark skins.
        /// </summary>
        public static void FixHintTextColor(GridView view)
        {
            view.Appearance.Empty.ForeColor = ChartColors.ControlTextColor();
        }
    }
}
