/*
 * Autofac module that maps each concrete service to the interface the rest of the application
 * resolves. Most services are per lifetime scope, so every resolve inside one scope shares a
 * single instance, and a new scope gets fresh ones. Some registrations also inject properties
 * after construction, which lets services refer to each other in a cycle that constructor
 * injection could not resolve.
 */
using Autofac;
using PriraTor.Database.Extensibility.Services;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using PriraTor.Tax;
using PriraTor.View;
using ICapitalGainGeneratorService = PriraTor.Tax.ICapitalGainGeneratorService;

namespace PriraTor.Framework.ServiceModel
{
    public class ServiceRegistry : Module
    {
        protected override void Load(ContainerBuilder builder)
        {            
            builder.RegisterType<PositionCalculationService>().As<IPositionCalculationService>().InstancePerLifetimeScope();
            // Properties are set after the instance is built, and circular references are allowed,
            // so these injected properties are not yet filled while the constructor runs.
            builder.RegisterType<StrategyAssigner>().As<IStrategyAssigner>().InstancePerLifetimeScope().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            // Instance per dependency: every resolve creates a new worker, and no instance is
            // shared within the scope.
            builder.RegisterType<ImporterWorker>().As<IImporterWorker>().InstancePerDependency();
            // Wired the same way as the strategy assigner, so either service can hold the other
            // through a property.
            builder.RegisterType<PositionAssignment.PositionAssignmentService>().As<PositionAssignment.IPositionAssignmentService>().InstancePerLifetimeScope().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            builder.RegisterType<DatabaseConsistencyChecker>().As<IDatabaseConsistencyChecker>().InstancePerLifetimeScope();
            builder.RegisterType<ViewFactory>().As<IViewFactory>().InstancePerLifetimeScope();
            builder.RegisterType<CustomPositionAssignmentService>().As<ICustomPositionAssignmentService>().InstancePerLifetimeScope();
            builder.RegisterType<QuoteFeedCache>().As<IQuoteFeedCache>().InstancePerLifetimeScope();
            builder.RegisterType<PriceHistoryWorkingContext>().As<IPriceHistoryWorkingContext>().InstancePerLifetimeScope();
            builder.RegisterType<PositionSnapshotService>().As<IPositionSnapshotService>().InstancePerLifetimeScope();
            builder.RegisterType<CapitalGainGeneratorService>().As<ICapitalGainGeneratorService>().InstancePerLifetimeScope();
            builder.RegisterType<CurrencyRateSeachService>().As<ICurrencyRateSeachService>().InstancePerLifetimeScope();
            builder.RegisterType<InstrumentMaintenanceServices>().As<IInstrumentMaintenanceServices>().InstancePerLifetimeScope();
            builder.RegisterType<SettingsService>().As<ISettingsService>().InstancePerLifetimeScope();
            builder.RegisterType<ErrorReportingService>().As<IErrorReportingService>().InstancePerLifetimeScope();
            builder.RegisterType<TaxCurrencyRateDownloadService>().As<ITaxCurrencyRateDownloadService>().InstancePerLifetimeScope();
            // One shared instance per scope answers for all three interfaces, so quote feed,
            // data-feed channels and chart data resolve to the same object.
            builder.RegisterType<QuoteFeedService>().As<IQuoteFeedService>().As<Plugin.Model.IDataFeedChannels>().As<Common.Interfaces.IStockChartDataProvider>().InstancePerLifetimeScope();
            builder.RegisterType<ImportService>().As<IImportService>().InstancePerLifetimeScope();
            builder.RegisterType<UpdateService>().As<IUpdateService>().InstancePerLifetimeScope();
        }
    }
}
