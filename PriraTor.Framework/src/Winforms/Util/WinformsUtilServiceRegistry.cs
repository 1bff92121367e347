/*
 * Registers the network, licence, error-reporting and currency-rate services and the user settings they read.
 */
using Autofac;
using PriraTor.Common.Feedback;
using PriraTor.Common.License;
using PriraTor.Common.Services;
using PriraTor.Common.Settings;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ServiceModel;
using PriraTor.Plugin.Import;
using PriraTor.ServiceModel;

namespace PriraTor.Winforms.Util
{
    public class WinformsUtilServiceRegistry : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<NetworkSettings>().As<INetworkSettings>().InstancePerLifetimeScope();
            builder.RegisterType<GeneralSettings>().As<IGeneralSettings>().InstancePerLifetimeScope();
            builder.RegisterType<NetworkService>().As<INetworkService>().InstancePerLifetimeScope();
            builder.RegisterType<LicenseService>().As<ILicenseService>().InstancePerLifetimeScope();
            builder.RegisterType<ErrorReportingHandler>().As<IErrorReportingHandler>().InstancePerLifetimeScope();
            builder.RegisterType<CurrencyRateDownloader>().As<ICurrencyRateDownloader>().InstancePerLifetimeScope();
            // Rates are asked for the master account of the open journal, so it is read at each resolve.
            builder.Register(c => new CurrencyRateService(c.Resolve<IAccountDatabaseService>().MasterAccount(),
                    c.Resolve<ICurrencyRateSeachService>(), c.Resolve<ISettingsService>(), c.Resolve<ICurrencyRateDownloader>()))
                .As<ICurrencyRateService>().InstancePerDependency();
        }
    }
}
