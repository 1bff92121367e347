/*
 * Autofac module that binds report and calculation services to their interfaces when a container
 * is built from it. Most services are registered per lifetime scope, so every resolve within one
 * scope shares a single instance, which is disposed with that scope.
 */
using Autofac;
using PriraTor.Calculations;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.Framework.Calculation.Reports.MonthlyTracker;
namespace PriraTor.Framework.Calculation
{
    public class ReportsRegistry : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<EquityGainOrLoss>().As<IEquityGainOrLoss>().InstancePerLifetimeScope();
            builder.RegisterType<PnLCumulative>().As<IPnLCumulative>().InstancePerLifetimeScope();
            builder.RegisterType<LeverageCalculator>().As<ILeverageCalculator>().InstancePerLifetimeScope();
            builder.RegisterType<PositionsToTotalEquity>().As<IPositionsToTotalEquity>().InstancePerLifetimeScope();
            builder.RegisterType<Drawdown>().As<IDrawdown>().InstancePerLifetimeScope();
            builder.RegisterType<MonthlyTrackerCalculatorService>().As<IMonthlyTrackerCalculatorService>().InstancePerLifetimeScope();
            // InstrumentDistribution and TotalEquityGenerator use InstancePerDependency instead.
            // Each resolve creates a new instance, so no state is shared between consumers.
            builder.RegisterType<InstrumentDistribution>().As<IInstrumentDistribution>().InstancePerDependency();
            // Consumers that ask for ICloseExpiredOptions receive
            // ProcessPositionExerciseAndAssignment. Each interface is registered once, so the
            // registration order has no effect.
            builder.RegisterType<ProcessPositionExerciseAndAssignment>().As<ICloseExpiredOptions>().InstancePerLifetimeScope();
            builder.RegisterType<TimeDistribution>().As<ITimeDistribution>().InstancePerLifetimeScope();
            builder.RegisterType<ProfitDistribution>().As<IProfitDistribution>().InstancePerLifetimeScope();
            builder.RegisterType<TotalEquityGenerator>().As<ITotalEquityGenerator>().InstancePerDependency();
            builder.RegisterType<MaeMfeCalculator>().As<IMaeMfeCalculator>().InstancePerLifetimeScope();
            builder.RegisterType<OptionsRiskCalculatorService>().As<IOptionsRiskCalculatorService>().InstancePerLifetimeScope();
            builder.RegisterType<PerformanceMetricsEngine>().As<IPerformanceMetricsEngine>().InstancePerLifetimeScope();
        }
    }
}
