/*
 * Autofac module that binds each report and calculation interface to its implementation when the
 * module is registered with a container builder. Most services are shared once per lifetime scope,
 * so every component resolved in the same scope gets the same instance. InstrumentDistribution and
 * TotalEquityGenerator are instead created fresh on each resolution.
 */
using Autofac;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.Framework.Calculation.Reports.MonthlyTracker;
using PriraTor.Framework.ServiceModel;
using IDrawdown = PriraTor.Framework.Calculation.Reports.IDrawdown;

namespace PriraTor.Framework.Calculation
{
    public class ReportsRegistry : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The class is qualified with its Reports namespace, so this binds that exact type.
            builder.RegisterType<Reports.EquityGainOrLoss>()
                .As<IEquityGainOrLoss>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PnLCumulative>()
                .As<IPnLCumulative>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LeverageCalculator>()
                .As<ILeverageCalculator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PositionsToTotalEquity>()
                .As<IPositionsToTotalEquity>()
                .InstancePerLifetimeScope();

            // IDrawdown is the alias declared among the usings, so this binds Drawdown to the
            // interface in the Reports namespace.
            builder.RegisterType<Drawdown>()
                .As<IDrawdown>()
                .InstancePerLifetimeScope();

            builder.RegisterType<MonthlyTrackerCalculatorService>()
                .As<IMonthlyTrackerCalculatorService>()
                .InstancePerLifetimeScope();

            // InstancePerDependency gives each constructor or Resolve call that asks for
            // IInstrumentDistribution its own new object, so any state the object keeps is not
            // shared between consumers.
            builder.RegisterType<InstrumentDistribution>()
                .As<IInstrumentDistribution>()
                .InstancePerDependency();

            builder.RegisterType<global::CloseExpiredOptions>()
                .As<Calculations.ICloseExpiredOptions>()
                .InstancePerLifetimeScope();

            builder.RegisterType<TimeDistribution>()
                .As<ITimeDistribution>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ProfitDistribution>()
                .As<IProfitDistribution>()
                .InstancePerLifetimeScope();

            builder.RegisterType<Calculations.TotalEquityGenerator>()
            .As<Calculations.ITotalEquityGenerator>()
            .InstancePerDependency();

            builder.RegisterType<MaeMfeCalculator>()
                .As<IMaeMfeCalculator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<OptionsRiskCalculatorService>()
                .As<IOptionsRiskCalculatorService>()
                .InstancePerLifetimeScope();


            builder.RegisterType<Calculations.PerformanceMetricsEngine>()
                .As<Calculations.IPerformanceMetricsEngine>()
                .InstancePerLifetimeScope();

        }
    }
}
