/*
 * Registers the application's services with an Autofac container builder. The feedback service is
 * registered as one existing object. The docking, account, repository and market-view binder
 * services are exposed only through their interfaces, with one instance per lifetime scope. All
 * other services resolve by their concrete type, and a new instance is created for each
 * dependency.
 */
using Autofac;
using PriraTor;
using PriraTor.ServiceModel;

public sealed class ServicesModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // GetFeedbackService runs once while the module loads, and every consumer in every scope
        // then receives that same object.
        builder.RegisterInstance<IUIFeedbackService>(AppServices.GetFeedbackService());
        builder.RegisterType<DockingService>().As<IDockingService>().InstancePerLifetimeScope();
        builder.RegisterType<AccountService>().As<IAccountService>().InstancePerLifetimeScope();
        // These registrations have no As call, so they can be resolved only by the class itself
        // and not by any interface.
        builder.RegisterType<TradeCalendarService>().InstancePerDependency();
        builder.RegisterType<TradeSummaryService>().InstancePerDependency();
        builder.RegisterType<TradeFilterService>().InstancePerDependency();
        builder.RegisterType<TradeExportService>().InstancePerDependency();
        builder.RegisterType<PriceQuoteService>().InstancePerDependency();
        builder.RegisterType<TradeReportService>().InstancePerDependency();
        builder.RegisterType<ReportFormatter>().InstancePerDependency();
        builder.RegisterType<ReportTemplateProvider>().InstancePerDependency();
        builder.RegisterType<ChartDataService>().InstancePerDependency();
        builder.RegisterType<ChartRenderer>().InstancePerDependency();
        builder.RegisterType<TradeNotificationService>().InstancePerDependency();
        builder.RegisterType<DiaryRepository>().As<IDiaryRepository>().InstancePerLifetimeScope();
        builder.RegisterType<MarketColumnVisibility>().As<IMarketViewBinder>().InstancePerLifetimeScope();
    }
}
