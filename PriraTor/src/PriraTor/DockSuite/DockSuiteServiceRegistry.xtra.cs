/*
 * Registers the dock suite's dock contents, chart dock contents, chart controls and one provider
 * with Autofac. Load runs when this module is added to a ContainerBuilder. Load sends every type
 * through the RegisterType helper, which makes it resolvable in two ways: by its own type, or by a
 * string name built from its namespace and type name and resolved as object. Each resolve creates
 * a new instance, and Autofac then fills any public writable properties it can resolve.
 */
using Autofac;
using PriraTor.DockSuite.Charts;
using PriraTor.DockSuite.Charts.Controls;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Derives from Autofac's Module, so the container calls Load, and nothing here needs calling
    /// directly.
    /// </summary>
    class DockSuiteServiceRegistry : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Types written with their full name register under the namespace they declare, which
            // here is PriraTor.DockSuite.
            this.RegisterType<PriraTor.DockSuite.AdvancedTaxReportDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.BenchmarksDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.CashTransactionsDockContent>(builder);
            // Its constructor needs the database, filter, settings and update services, so each
            // must be resolvable from the container, or resolving this type fails.
            this.RegisterType<PriraTor.DockSuite.DockPanelHostDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.EquityListDockContent>(builder);
            // Base dock content types are registered as well, so they too can be created by name.
            this.RegisterType<PriraTor.DockSuite.FilterBarBaseDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.ImportStateDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.InstrumentListDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.JournalDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.NavigatorDockControl>(builder);
            this.RegisterType<PriraTor.DockSuite.OpenPositionListDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.PositionGanttDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.PositionListDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.PositionSizerDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.PropertiesDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.ReportBaseDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.RiskDashboardDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.PriraTorBaseDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.TradeListDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.TradingPlanDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.VerticalInstrumentsViewDockPanel>(builder);
            this.RegisterType<PriraTor.DockSuite.WatchListDockContent>(builder);

            // Chart dock contents from the Charts namespace register under names that begin with
            // PriraTor.DockSuite.Charts.
            this.RegisterType<PriraTor.DockSuite.Charts.CapitalGainsDockContentXtra>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.CombinedPositionDocuments>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.CumulativePnLNumberXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.CumulativePnLXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.DividendsAndInterestsDockContentXtra>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.DrawdownXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.EquityGainOrLossXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.EquityPivotGridChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.FilterDistributionXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.InstrumentDistributionXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.LeverageXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.MaeVsTradeOutcomeXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.MfeVsTradeOutcomeXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.NumberOfPositionsXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.PerformanceDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.PivotGridChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.PnLTimeDistributionXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.PointDistributionXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.PositionsToEachOtherXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.PositionsToTotalEquityXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.ProfitDistributionXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.RiskAnalysisDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.RMultipleCumulativeXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.RMultipleDistributionXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.TotalEquityXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.TradeLenghtDistributionXtraChartDockContent>(builder);
            this.RegisterType<PriraTor.DockSuite.Charts.TrackerChartDockContent>(builder);

            // This type and the chart controls below come from the imported Charts namespaces.
            // Their registered names therefore use those namespaces, not PriraTor.DockSuite.
            this.RegisterType<SpreadTypeDistributionXtraChartDockContent>( builder );

            this.RegisterType<DividendsChartDockContent>( builder );

            // Chart controls named without a namespace still get their registered name from the
            // namespace the type itself declares, not from how it is written here.
            this.RegisterType<CumulativePnLChartControl>( builder );
            this.RegisterType<CumulativePnLTradeCountChartControl>( builder );
            this.RegisterType<DrawdownChartControl>( builder );
            this.RegisterType<DividendsChartControl>( builder );
            this.RegisterType<EquityGainOrLossChartControl>( builder );
            this.RegisterType<FilterDistributionChartControl>( builder );
            this.RegisterType<InstrumentDistributionChartControl>( builder );
            this.RegisterType<LeverageChartControl>( builder );
            this.RegisterType<MaeMfeVsTradeOutcomeChartControl>( builder );
            this.RegisterType<NumberOfPositionsChartControl>( builder );
            this.RegisterType<PnLDistributionChartControl>( builder );
            this.RegisterType<PnLPointDistributionChartControl>( builder );
            this.RegisterType<PositionsToEachOtherChartControl>( builder );
            this.RegisterType<PositionsToTotalEquityChartControl>( builder );
            this.RegisterType<RiskEquityBarChartControl>( builder );
            this.RegisterType<RiskMetricsControl>( builder );
            this.RegisterType<RMultipleCumulativeChartControl>( builder );
            this.RegisterType<RMultipleDistributionChartControl>( builder );
            this.RegisterType<TimeDistributionChartControl>( builder );
            this.RegisterType<TotalEquityChartControl>( builder );
            this.RegisterType<TradeLengthDistributionControl>( builder );
            this.RegisterType<VamiChartControl>( builder );
            this.RegisterType<TrackerControl>( builder );
            this.RegisterType<SpreadTypeDistributionChartControl>( builder );
            this.RegisterType<DividendsChartControl>( builder );

            // The provider goes through the same helper, so it can also be resolved by name as
            // object and gets a fresh instance each time.
            this.RegisterType<RiskAnalysisProvider>( builder );
		}

        /// <summary>
        /// Registers each type twice, both per dependency and with property injection. One
        /// registration is named by its full name, for example
        /// "PriraTor.DockSuite.Charts.TrackerControl", and resolved as object. The other is
        /// resolved by the type itself.
        /// </summary>
        private void RegisterType<T>( ContainerBuilder builder )
        {
            // For JournalDockContent this gives "PriraTor.DockSuite.JournalDockContent". For a
            // nested type, Name leaves out the outer type, so the result can differ from FullName,
            // which joins nested types with a plus sign.
            string name = string.Format( "{0}.{1}", typeof ( T ).Namespace, typeof ( T ).Name );
            // Named<object> makes this registration expose only the named service typed as object.
            // Resolving T directly does not reach it, so callers use the name and cast the result.
            builder.RegisterType<T>().Named<object>( name ).InstancePerDependency().PropertiesAutowired();
            // This second registration is the one that makes T resolvable by its own type; without
            // it, only the named object service would exist.
            builder.RegisterType<T>().InstancePerDependency().PropertiesAutowired();
        }
    }
}
