/*
 * Registers every dock content, chart dock content, chart control and the risk analysis provider
 * with an Autofac ContainerBuilder when the module loads. Each type goes through RegisterType,
 * which adds it twice: once as a named object service keyed by its namespace-qualified name, and
 * once as its own type. An instance can therefore be resolved either from a type-name string or
 * from the type itself. Every registration creates a new instance on each resolve and fills public
 * settable properties from the container.
 */
using Autofac;
using PriraTor.DockSuite.Charts;
using PriraTor.DockSuite.Charts.Controls;

namespace PriraTor.DockSuite
{
	/// <summary>
	/// Registers the dock contents, charts and chart controls with the container.
	/// </summary>
	internal class DockSuiteServiceRegistry : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			// Order matters only for types listed more than once, because with Autofac the later
			// registration of a service becomes its default.
			RegisterType<AdvancedTaxReportDockContent>(builder);
			RegisterType<BenchmarksDockContent>(builder);
			RegisterType<CashTransactionsDockContent>(builder);
			RegisterType<DockPanelHostDockContent>(builder);
			RegisterType<EquityListDockContent>(builder);
			RegisterType<FilterBarBaseDockContent>(builder);
			RegisterType<ImportStateDockContent>(builder);
			RegisterType<InstrumentListDockContent>(builder);
			RegisterType<JournalDockContent>(builder);
			RegisterType<NavigatorDockControl>(builder);
			RegisterType<OpenPositionListDockContent>(builder);
			RegisterType<PositionGanttDockContent>(builder);
			RegisterType<PositionListDockContent>(builder);
			RegisterType<PositionSizerDockContent>(builder);
			RegisterType<PropertiesDockContent>(builder);
			RegisterType<ReportBaseDockContent>(builder);
			RegisterType<RiskDashboardDockContent>(builder);
			RegisterType<PriraTorBaseDockContent>(builder);
			RegisterType<TradeListDockContent>(builder);
			RegisterType<TradingPlanDockContent>(builder);
			RegisterType<VerticalInstrumentsViewDockPanel>(builder);
			RegisterType<WatchListDockContent>(builder);

			RegisterType<CapitalGainsDockContentXtra>(builder);
			RegisterType<CombinedPositionDocuments>(builder);
			RegisterType<CumulativePnLNumberXtraChartDockContent>(builder);
			RegisterType<CumulativePnLXtraChartDockContent>(builder);
			RegisterType<DividendsAndInterestsDockContentXtra>(builder);
			RegisterType<DrawdownXtraChartDockContent>(builder);
			RegisterType<EquityGainOrLossXtraChartDockContent>(builder);
			RegisterType<EquityPivotGridChartDockContent>(builder);
			RegisterType<FilterDistributionXtraChartDockContent>(builder);
			RegisterType<InstrumentDistributionXtraChartDockContent>(builder);
			RegisterType<LeverageXtraChartDockContent>(builder);
			RegisterType<MaeVsTradeOutcomeXtraChartDockContent>(builder);
			RegisterType<MfeVsTradeOutcomeXtraChartDockContent>(builder);
			RegisterType<NumberOfPositionsXtraChartDockContent>(builder);
			RegisterType<PerformanceDockContent>(builder);
			RegisterType<PivotGridChartDockContent>(builder);
			RegisterType<PnLTimeDistributionXtraChartDockContent>(builder);
			RegisterType<PointDistributionXtraChartDockContent>(builder);
			RegisterType<PositionsToEachOtherXtraChartDockContent>(builder);
			RegisterType<PositionsToTotalEquityXtraChartDockContent>(builder);
			RegisterType<ProfitDistributionXtraChartDockContent>(builder);
			RegisterType<RiskAnalysisDockContent>(builder);
			RegisterType<RMultipleCumulativeXtraChartDockContent>(builder);
			RegisterType<RMultipleDistributionXtraChartDockContent>(builder);
			RegisterType<TotalEquityXtraChartDockContent>(builder);
			RegisterType<TradeLenghtDistributionXtraChartDockContent>(builder);
			RegisterType<TrackerChartDockContent>(builder);
			RegisterType<SpreadTypeDistributionXtraChartDockContent>(builder);
			RegisterType<DividendsChartDockContent>(builder);

			RegisterType<CumulativePnLChartControl>(builder);
			RegisterType<CumulativePnLTradeCountChartControl>(builder);
			RegisterType<DrawdownChartControl>(builder);
			RegisterType<DividendsChartControl>(builder);
			RegisterType<EquityGainOrLossChartControl>(builder);
			RegisterType<FilterDistributionChartControl>(builder);
			RegisterType<InstrumentDistributionChartControl>(builder);
			RegisterType<LeverageChartControl>(builder);
			RegisterType<MaeMfeVsTradeOutcomeChartControl>(builder);
			RegisterType<NumberOfPositionsChartControl>(builder);
			RegisterType<PnLDistributionChartControl>(builder);
			RegisterType<PnLPointDistributionChartControl>(builder);
			RegisterType<PositionsToEachOtherChartControl>(builder);
			RegisterType<PositionsToTotalEquityChartControl>(builder);
			RegisterType<RiskEquityBarChartControl>(builder);
			RegisterType<RiskMetricsControl>(builder);
			RegisterType<RMultipleCumulativeChartControl>(builder);
			RegisterType<RMultipleDistributionChartControl>(builder);
			RegisterType<TimeDistributionChartControl>(builder);
			RegisterType<TotalEquityChartControl>(builder);
			RegisterType<TradeLengthDistributionControl>(builder);
			RegisterType<VamiChartControl>(builder);
			RegisterType<TrackerControl>(builder);
			RegisterType<SpreadTypeDistributionChartControl>(builder);
			// This is a second registration of DividendsChartControl. Autofac keeps both, the
			// later one becomes the default for the name and for the type, and resolving a
			// collection of that service yields two entries.
			RegisterType<DividendsChartControl>(builder);

			// The provider is registered the same way, so it is also created per resolve and
			// property-injected.
			RegisterType<RiskAnalysisProvider>(builder);
		}

		private void RegisterType<T>(ContainerBuilder builder)
		{
			// For DockPanelHostDockContent in PriraTor.DockSuite this gives
			// PriraTor.DockSuite.DockPanelHostDockContent. That equals typeof(T).FullName only
			// for non-nested, non-generic types, because FullName joins nested types with a plus
			// sign.
			string name = string.Format("{0}.{1}", typeof(T).Namespace, typeof(T).Name);
			// Resolving by this name returns object, so callers must cast.
			// PropertyWiringOptions.None fills every public settable property the container can
			// resolve and overwrites values already set. For example, PositionCalculationService
			// on DockPanelHostDockContent is injected, while RestoreOldState is skipped because no
			// bool is registered.
			builder.RegisterType<T>().Named<object>(name).InstancePerDependency().PropertiesAutowired(PropertyWiringOptions.None);
			// The typed registration is separate from the named one and builds its own instances,
			// so resolving by name and by type never returns the same object.
			builder.RegisterType<T>().InstancePerDependency().PropertiesAutowired(PropertyWiringOptions.None);
		}
	}
}
