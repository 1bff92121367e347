/*
 * Registers service implementations against their interfaces in an Autofac container when the
 * module is loaded. Most are shared per lifetime scope, so each scope resolves one instance per
 * service; the importer worker is built fresh for each dependency. Two services get property
 * injection that tolerates circular dependencies, and the quote feed service is exposed under
 * three interfaces.
 */
using Autofac;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;

namespace PriraTor.Framework.ServiceModel
{
	/// <summary>
	/// Module that register services in dependency injection container
	/// </summary>
	public class ServiceRegistry : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<PositionCalculationService>()
				.As<IPositionCalculationService>()
				.InstancePerLifetimeScope();

			// Property injection with circular dependencies allowed lets this service and services
			// that depend on it resolve where a constructor-only cycle could not. The properties
			// are set after construction, so the constructor can't use them.
			builder.RegisterType<StrategyAssigner>()
				.As<IStrategyAssigner>()
				.InstancePerLifetimeScope()
				.PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);

			// Per-dependency scope means every resolution gets a new worker, unlike the
			// scope-shared services here.
			builder.RegisterType<ImporterWorker>()
				.As<IImporterWorker>()
				.InstancePerDependency();

			builder.RegisterType<PositionAssignment.PositionAssignmentService>()
				.As<PositionAssignment.IPositionAssignmentService>()
				.InstancePerLifetimeScope()
				.PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);

			builder.RegisterType<DatabaseConsistencyChecker>()
				.As<IDatabaseConsistencyChecker>()
				.InstancePerLifetimeScope();

			builder.RegisterType<View.ViewFactory>()
				.As<View.IViewFactory>()
				.InstancePerLifetimeScope();

			builder.RegisterType<AssignmentServiceProxy>()
				.As<ICustomPositionAssignmentService>()
				.InstancePerLifetimeScope();

			builder.RegisterType<QuoteFeedCache>()
				.As<IQuoteFeedCache>()
				.InstancePerLifetimeScope();

			builder.RegisterType<PriceHistoryWorkingContext>()
				.As<IPriceHistoryWorkingContext>()
				.InstancePerLifetimeScope();

			builder.RegisterType<PositionSnapshotService>()
				.As<IPositionSnapshotService>()
				.InstancePerLifetimeScope();

			builder.RegisterType<CapitalGainGeneratorService>()
				.As<Tax.ICapitalGainGeneratorService>()
				.InstancePerLifetimeScope();

			builder.RegisterType<CurrencyRateSeachService>()
				.As<ICurrencyRateSeachService>()
				.InstancePerLifetimeScope();

			builder.RegisterType<InstrumentMaintenanceServices>()
				.As<IInstrumentMaintenanceServices>()
				.InstancePerLifetimeScope();

			builder.RegisterType<SettingsService>()
				.As<ISettingsService>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ErrorReportingService>()
				.As<IErrorReportingService>()
				.InstancePerLifetimeScope();

			builder.RegisterType<TaxCurrencyRateDownloadService>()
				.As<Database.Extensibility.Services.ITaxCurrencyRateDownloadService>()
				.InstancePerLifetimeScope();

			// This type is registered once under three interfaces, so within a lifetime scope,
			// resolving any of them returns the same instance.
			builder.RegisterType<QuoteFeedService>()
				.As<IQuoteFeedService>()
				.As<Plugin.Model.IDataFeedChannels>()
				.As<Common.Interfaces.IStockChartDataProvider>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ImportService>()
				.As<IImportService>()
				.InstancePerLifetimeScope();

			builder.RegisterType<UpdateService>()
				.As<IUpdateService>()
				.InstancePerLifetimeScope();
		}
	}
}
