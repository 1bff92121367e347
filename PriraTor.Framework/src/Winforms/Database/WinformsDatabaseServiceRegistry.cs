/*
 * Registers the journal file service (create, open, upgrade, close, back up; calculation gating), its
 * transactions and the messages that tell the views the journal changed.
 */
using Autofac;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;

namespace PriraTor.Winforms.Database
{
    public class WinformsDatabaseServiceRegistry : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DatabaseService>().As<IDatabaseService>().As<IDatabaseCalculationService>().InstancePerLifetimeScope();
            builder.RegisterType<DatabaseTransactionService>().As<IDatabaseTransactionService>().InstancePerLifetimeScope();
            builder.RegisterType<MessagingService>().As<IMessagingService>().InstancePerLifetimeScope();
        }
    }
}
