// The program's container, joined as Program.Main joins it, gives MainForm and AppState the services they resolve.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using PriraTor.Common.License;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockPanels;
using PriraTor.DockSuite;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using PriraTor.Winforms.Database;
using PriraTor.Winforms.Util;
using PriraTor.Database.Extensibility;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class ContainerTests
    {
        // The modules Program.Main registers.
        internal static ContainerBuilder ProgramModules()
        {
            // The builder is returned unbuilt, so callers can add registrations before Build;
            // ConvertCurrencyTests builds it as it is for MainForm.
            var builder = new ContainerBuilder();
            builder.RegisterModule(new PriraTor.Framework.ServiceModel.ServiceRegistry());
            builder.RegisterModule(new PluginServiceRegistry());
            // DockSuiteServiceRegistry is created by reflection, with non-public constructors
            // allowed, and cast to Autofac.Module.
            builder.RegisterModule((Autofac.Module)Activator.CreateInstance(typeof(PluginServiceRegistry).Assembly.GetType("PriraTor.DockSuite.DockSuiteServiceRegistry"), true));
            builder.RegisterModule(new ReportsRegistry());
            builder.RegisterModule(new WinformsUtilServiceRegistry());
            builder.RegisterModule(new DatabaseExtensibilityServiceRegistry());
            builder.RegisterModule(new WinformsDatabaseServiceRegistry());
            // A default CommandLineOptions instance is registered as the ILayoutLoadGuard.
            builder.RegisterInstance(new CommandLineOptions()).As<ILayoutLoadGuard>();
            return builder;
        }

        [Fact]
        public void ContainerResolvesMainFormServicesWithThePluginsOfThePluginsFolder()
        {
            var builder = ProgramModules();
            // The plugin scan of Program.SetPluginDependencies, over the Plugins folder beside the built program.
            foreach (var file in new DirectoryInfo(Path.Combine(JournalFixture.RepositoryRoot(), "bin", "Debug", "Plugins")).GetFiles("*.dll"))
            {
                // System and DevExpress assemblies are skipped, and every other DLL is loaded from
                // its file and scanned.
                if (file.Name.StartsWith("System") || file.Name.Contains("DevExpress")) continue;
                var assembly = Assembly.LoadFile(file.FullName);
                // Interfaces are matched by name rather than by Type, so the check does not need
                // the loaded plugin's interface to be the same Type object as the one this test
                // references. Each matching type is registered under that interface.
                builder.RegisterAssemblyTypes(assembly).Where(a => a.GetInterfaces().Any(t => t.Name == "IImportPlugin")).As(a => a.GetInterfaces().First(t => t.Name == "IImportPlugin"));
                builder.RegisterAssemblyTypes(assembly).Where(a => a.GetInterfaces().Any(t => t.Name == "IDataFeedPlugin")).As(a => a.GetInterfaces().First(t => t.Name == "IDataFeedPlugin"));
            }

            // Disposing the container at the end of the block also disposes the components it
            // created.
            using (var container = builder.Build())
            {
                // Each listed service must resolve to a non-null instance; a missing registration
                // makes Resolve throw, which fails the test.
                foreach (var service in new[] { typeof(IInstrumentDatabaseService), typeof(IPositionDatabaseService), typeof(ITradeDatabaseService),
                    typeof(ISplitEventDatabaseService), typeof(ITagDatabaseService), typeof(IAccountDatabaseService), typeof(PriraTor.Framework.ServiceModel.IInstrumentMaintenanceServices),
                    typeof(IPresetDatabaseService), typeof(IDatabaseService), typeof(ISettingsService), typeof(ILicenseService), typeof(IUpdateService),
                    typeof(ISettingDatabaseService), typeof(IDatabaseCalculationService), typeof(IUIFeedbackService), typeof(IDockPanelManager), typeof(ILayoutRepository) })
                    Assert.NotNull(container.Resolve(service));
                // At least one import plugin view must come from an assembly loaded from the
                // Plugins folder, which shows the scanned registrations reach the import service.
                Assert.Contains(container.Resolve<IImportService>().ImportPluginViews, p => p.Plugin.GetType().Assembly.Location.Contains("Plugins"));
                // The quote feed service must see at least one plugin.
                Assert.NotEmpty(container.Resolve<IQuoteFeedService>().ImportPlugins);
            }
        }
    }
}
