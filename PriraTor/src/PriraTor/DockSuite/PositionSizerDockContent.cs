/*
 * Places a position-size calculator on the left and a price chart filling the rest. A private
 * provider links them: the calculator uses it to set the chart's instrument and to draw stop and
 * target lines. The provider keeps each line it creates so that ClearHandlers can remove them
 * together. Services are bound to the calculator in the constructor and unbound in CleanUp.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Interfaces;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using PriraTor.View;
using StockChartXDevExpress;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Position size calculator beside a price chart of the chosen instrument; the stop and target
    /// of the calculator are drawn as lines on the chart.
    /// </summary>
    public class PositionSizerDockContent : PriraTorBaseDockContent
    {
        private readonly PositionSizerUserControl _Sizer = new PositionSizerUserControl { Dock = DockStyle.Left, Width = 320 };
        private readonly StockChartXtraUserControl _Chart = new StockChartXtraUserControl { Dock = DockStyle.Fill };

        public PositionSizerDockContent(IEquityDatabaseService equityDatabaseService, IAccountDatabaseService accountDatabaseService,
            IInstrumentDatabaseService instrumentDatabaseService, IQuoteFeedService quoteFeedService, IViewFactory viewFactory,
            IPriceHistoryDatabaseService priceHistoryDatabaseService, IStockChartDataProvider stockChartDataProvider, IUpdateService updateService)
            : base(updateService)
        {
            _Chart.Configuration = AppState.ChartConfiguration;
            _Chart.ChartDataProvider = stockChartDataProvider;
            Controls.Add(_Chart);
            Controls.Add(_Sizer);
            // WinForms docks from the back of the z-order forward, so bringing the fill chart to
            // the front makes it take only the space the left-docked calculator leaves.
            _Chart.BringToFront();
            _Sizer.BindServices(new ChartStopTargetProvider(_Chart), equityDatabaseService, accountDatabaseService, instrumentDatabaseService,
                quoteFeedService, viewFactory, updateService, priceHistoryDatabaseService);
            Name = "PositionSizerDockContent";
            Text = StringResources.GetNgPositionSizeCalculator();
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // Detaches the calculator from the services it was bound to in the constructor.
            _Sizer.UnbindServices();
        }

        /// <summary>
        /// Draws the stop and target lines on the price chart.
        /// </summary>
        private sealed class ChartStopTargetProvider : IStopTargetProvider
        {
            private readonly StockChartXtraUserControl _Chart;
            /// <summary>
            /// Every non-null line created through this provider, kept until ClearHandlers runs.
            /// </summary>
            private readonly List<StockChartXtraUserControl.StopTargetHandler> _Handlers = new List<StockChartXtraUserControl.StopTargetHandler>();

            public ChartStopTargetProvider(StockChartXtraUserControl chart)
            {
                _Chart = chart;
            }

            public void SetInstrument(InstrumentExt instrument)
            {
                _Chart.Instrument = instrument;
            }

            public StockChartXtraUserControl.StopTargetHandler CreateStopTarget(PositionDirection direction, decimal price, decimal quantity)
            {
                // Stops are drawn as stop-order lines, while targets in CreateTargetHandler are
                // drawn as limit-order lines.
                return Add(_Chart.STLine(OrdrType.Stop, direction, price, quantity));
            }

            public StockChartXtraUserControl.StopTargetHandler CreateTargetHandler(PositionDirection direction, decimal price, decimal quantity)
            {
                return Add(_Chart.STLine(OrdrType.Limit, direction, price, quantity));
            }

            public void ClearHandlers()
            {
                // Each tracked handler gets its CleanUp before the list is emptied, so a later
                // ClearHandlers does not clean it up a second time.
                foreach (var handler in _Handlers)
                    handler.CleanUp();
                _Handlers.Clear();
            }

            private StockChartXtraUserControl.StopTargetHandler Add(StockChartXtraUserControl.StopTargetHandler handler)
            {
                // A null result from STLine is still returned to the caller but is not tracked, so
                // ClearHandlers never meets a null.
                if (handler != null)
                    _Handlers.Add(handler);
                return handler;
            }
        }
    }
}
