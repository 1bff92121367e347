/*
 * Arranges the instrument list and price chart of the inherited instrument list content side by
 * side. Every service is passed straight to the base constructor. Once that constructor has run,
 * this class sets only three things: the split container's orientation, the dock name and the
 * caption.
 */
using PriraTor.Common.Interfaces;
using PriraTor.Common.License;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using PriraTor.View;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Stock charts view: the instrument list beside a large price chart of the selected
    /// instrument.
    /// </summary>
    public class VerticalInstrumentsViewDockPanel : InstrumentListDockContent
    {
        /// <summary>
        /// Takes the same services in the same order as the base constructor, so any change to the
        /// base signature has to be mirrored here.
        /// </summary>
        public VerticalInstrumentsViewDockPanel(IAccountDatabaseService accountDatabaseService, IPositionCalculationService positionCalculationService,
            IPositionAssignmentService positionAssignmentService, IInstrumentDatabaseService instrumentDatabaseService, IStrategyAssigner strategyAssigner,
            IChartTemplateDatabaseService chartTemplateDatabaseService, IChartObjectDatabaseService chartObjectDatabaseService, ITradeDatabaseService tradeDatabaseService,
            ISplitEventDatabaseService splitEventDatabaseService, IMaeMfeCalculator maeMfeCalculator, IPositionDatabaseService positionDatabaseService,
            IOrderDatabaseService orderDatabaseService, IPresetDatabaseService presetDatabaseService, IPriceHistoryDatabaseService priceHistoryDatabaseService,
            ISettingsService settingsService, ILicenseService licenseService, IQuoteFeedService quoteFeedService, IStockChartDataProvider stockChartDataProvider,
            IViewFactory viewFactory, IUpdateService updateService, IMarketGridBinder gridColumnSelectorService)
            : base(accountDatabaseService, positionCalculationService, positionAssignmentService, instrumentDatabaseService, strategyAssigner,
                   chartTemplateDatabaseService, chartObjectDatabaseService, tradeDatabaseService, splitEventDatabaseService, maeMfeCalculator, positionDatabaseService,
                   orderDatabaseService, presetDatabaseService, priceHistoryDatabaseService, settingsService, licenseService, quoteFeedService, stockChartDataProvider,
                   viewFactory, updateService, gridColumnSelectorService)
        {
            // Horizontal set to true places the two panels of the split container left and right
            // instead of stacked.
            splitContainerControl1.Horizontal = true;
            // Name and Text are set after the base constructor, so they override any name or
            // caption the base gave.
            Name = "VerticalInstrumentsViewDockPanel";
            Text = StringResources.GetNgAllVertical();
        }
    }
}
