/*
 * Registers the journal's repositories (the DbServices) and the mapper that turns their entities into *Ext models.
 * The mapper gets its repositories once it is made, since several repositories take the mapper themselves.
 */
using Autofac;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Database.Extensibility
{
    public class DatabaseExtensibilityServiceRegistry : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterAssemblyTypes(ThisAssembly)
                .Where(t => t.Namespace == "PriraTor.Framework.DbServices" && t.Name.EndsWith("DatabaseService") && !t.IsAbstract)
                .AsImplementedInterfaces()
                .InstancePerLifetimeScope();

            builder.RegisterType<AutoMapperService>().As<IAutoMapperService>().InstancePerLifetimeScope()
                .OnActivated(e => e.Instance.Initialize(
                    e.Context.Resolve<ITradeDatabaseService>(), e.Context.Resolve<IPositionDatabaseService>(),
                    e.Context.Resolve<ICashTransactionDatabaseService>(), e.Context.Resolve<ITagDatabaseService>(),
                    e.Context.Resolve<IDocumentDatabaseService>(), e.Context.Resolve<IOrderDatabaseService>(),
                    e.Context.Resolve<IEquityDatabaseService>(), e.Context.Resolve<ISecureDataDatabaseService>(),
                    e.Context.Resolve<IPositionXStringDatabaseService>()));
        }
    }
}
