// Drives a form of the program without showing it: finds its controls and raises the events a click or an edit raises;
// gives AppState the container (as Program.Main and MainForm do) for the code that resolves its services there.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autofac;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;

namespace PriraTor.Tests.Program
{
    internal static class FormDriver
    {
        public static void UseContainer(IContainer container)
        {
            var appState = typeof(SettingsForm).Assembly.GetType("AppState");
            appState.GetField("container", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, container);
            appState.GetProperty("UpdateService").SetValue(null, container.Resolve<IUpdateService>());
            // As AppState.InitializeDocking makes it for the screens.
            appState.GetField("selectionServiceRX", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new TradeSnapshotPublisher(container.Resolve<IAccountDatabaseService>(),
                container.Resolve<ITradeDatabaseService>(), container.Resolve<IDatabaseCalculationService>()));
        }

        public static T[] FindAll<T>(Control parent, Func<T, bool> match) where T : Control
        {
            return parent.Controls.Cast<Control>().SelectMany(c => (c is T t && match(t) ? new[] { t } : new T[0]).Concat(FindAll(c, match))).ToArray();
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            return FindAll(parent, match).FirstOrDefault();
        }

        public static void Click(Control parent, string text)
        {
            Raise(Find<Control>(parent, c => c.Text == text), "OnClick", EventArgs.Empty);
        }

        public static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }
    }
}
