/*
 * Autofac module that registers UI services and dialog forms. Forms are registered per dependency,
 * so each resolve builds a new form with its own dependencies. Services are registered per
 * lifetime scope, so they are shared within one scope.
 */
using Autofac;
using PriraTor.ServiceModel;

public sealed class PluginServiceRegistry : Module
{
	protected override void Load(ContainerBuilder builder)
	{
		// The feedback service is fetched once, when the module loads, and that single instance is
		// handed to every consumer.
		builder.RegisterInstance<PriraTor.IUIFeedbackService>(UiFeedbackHost.GetUiFeedbackService());
		builder.RegisterType<DockingService>().As<IDockPanelManager>().InstancePerLifetimeScope();
		builder.RegisterType<PresetManager>().As<ILayoutRepository>().InstancePerLifetimeScope();
		builder.RegisterType<ExpiredOptionsForm>().InstancePerDependency();
		builder.RegisterType<ManageAccountsForm>().InstancePerDependency();
		builder.RegisterType<OptionsStrategyAssignXtraForm>().InstancePerDependency();
		builder.RegisterType<SettingsForm>().InstancePerDependency();
		builder.RegisterType<AddNewTradeForm>().InstancePerDependency();
		builder.RegisterType<MergeSource>().InstancePerDependency();
		builder.RegisterType<SplitPriceForm>().InstancePerDependency();
		builder.RegisterType<RemoveDuplicatesForm>().InstancePerDependency();
		builder.RegisterType<FilterDialog>().InstancePerDependency();
		builder.RegisterType<TagSelectionDialog>().InstancePerDependency();
		builder.RegisterType<CustomPositionAssignmentForm>().InstancePerDependency();
		builder.RegisterType<PivotLayoutResources>().As<IPivotLayoutExporter>().InstancePerLifetimeScope();
		builder.RegisterType<MainMenuController>().As<IMarketGridBinder>().InstancePerLifetimeScope();
	}
}
