// Layout save and load (View > Layouts): the dock layout of the main window is written to the journal under a name, and
// loading that name in another window, as the next start does, opens the panels it held.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Autofac;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using PriraTor.DockSuite;
using PriraTor.Framework.DbServices;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Program
{
    // The fixture's journal is the open one; the container of the program's own modules stores the layouts in it.
    public class LayoutTests : IClassFixture<JournalFixture>
    {
        // A main window's docking as MainForm's designer makes it and AppState.InitializeDocking joins it.
        private static ILifetimeScope Window(IContainer container, Form form)
        {
            // Each window gets its own lifetime scope, so any service registered per scope, such
            // as the IDockPanelManager and ILayoutRepository resolved below, is made anew for that
            // window, and disposing the scope ends the first window's objects before the second
            // window is built.
            var scope = container.BeginLifetimeScope();
            // The dock manager type is not reachable from the tests, so it is found by name in the
            // program assembly; the true argument lets Activator use a non-public parameterless
            // constructor.
            var dockManager = (DockManager)Activator.CreateInstance(typeof(SettingsForm).Assembly.GetType("PriraTor.DockPanels.PriraTorDockManager"), true);
            dockManager.Form = form;
            var view = new TabbedView();
            var documents = new DocumentManager { ContainerControl = form, View = view };
            // The dock manager, the document manager and its tabbed view are handed to the scope's
            // panel manager, together with the container; this joins the docking to the form
            // before any panel is shown or any layout is read.
            scope.Resolve<IDockPanelManager>().Initialize(dockManager, documents, view, null, null, container);
            return scope;
        }

        [Fact]
        public void ASavedLayoutOpensItsPanelsInAnotherWindow()
        {
            using (var container = ContainerTests.ProgramModules().Build())
            using (var first = new Form())
            using (var second = new Form())
            {
                // Panels shown below resolve their services through AppState, so its static
                // container, update service and selection publisher must point at this container
                // first.
                FormDriver.UseContainer(container);
                using (var scope = Window(container, first))
                {
                    // The journal panel is opened in the first window so that the saved layout has
                    // a panel to hold.
                    scope.Resolve<IDockPanelManager>().ShowDockContent<JournalDockContent>(null);
                    var layouts = scope.Resolve<ILayoutRepository>();
                    layouts.Initialize();
                    layouts.SaveLayout("Mine");
                }
                using (var scope = Window(container, second))
                {
                    var layouts = scope.Resolve<ILayoutRepository>();
                    layouts.Initialize();
                    // The second window never shows the journal panel itself, so finding it among
                    // the registered panels below can only come from loading the layout saved as
                    // "Mine".
                    layouts.LoadLayout("Mine");

                    Assert.Contains(scope.Resolve<IDockPanelManager>().GetRegisteredPanels(), p => p.ControlType == typeof(JournalDockContent));
                }
            }
        }

        [Fact]
        public void AnExportedLayoutFileHoldsTheStoredLayoutAloneOverALongerFile()
        {
            var appState = typeof(SettingsForm).Assembly.GetType("AppState");
            var settingServiceField = appState.GetField("settingService", BindingFlags.Static | BindingFlags.NonPublic);
            // AppState's setting service is static and shared by other tests, so its value is kept
            // here and put back in the finally block.
            var previous = settingServiceField.GetValue(null);
            var file = Path.GetTempFileName();
            using (var container = ContainerTests.ProgramModules().Build())
            {
                try
                {
                    var settings = container.Resolve<ISettingDatabaseService>();
                    var setting = settings.Ensure("__Layout");
                    setting.Value = new byte[] { 1, 2, 3 };
                    settings.Update(setting);
                    settingServiceField.SetValue(null, settings);
                    // The file is first filled with six bytes, more than the three stored. If the
                    // export only wrote over the start, reading back would give 1, 2, 3, 9, 9, 9,
                    // so the assertion needs the file to end up holding exactly the stored bytes.
                    File.WriteAllBytes(file, new byte[] { 9, 9, 9, 9, 9, 9 });

                    // ExportLayoutFile is a public static method, invoked with no target; it reads
                    // the layout through the setting service placed in the static field above.
                    appState.GetMethod("ExportLayoutFile").Invoke(null, new object[] { file });

                    Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
                }
                finally
                {
                    settingServiceField.SetValue(null, previous);
                    File.Delete(file);
                }
            }
        }
    }
}
