// A journal for the framework tests: the container joined as the program joins it (the framework's registries and a
// silent feedback service) over a new journal that DatabaseService writes out from the embedded template.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Reflection;
using Autofac;
using PriraTor.Common.Feedback;
using PriraTor.Common.Import;
using PriraTor.Database.Extensibility;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.Winforms.Database;
using PriraTor.Winforms.Util;

namespace PriraTor.Tests.Framework
{
    /// <summary>
    /// Builds one container and one new journal per test class, and tears both down in Dispose.
    /// Tests in a class share this state.
    /// </summary>
    public sealed class JournalFixture : IDisposable
    {
        public IContainer Container { get; }
        public string FileName { get; }

        public JournalFixture()
        {
            // The journal layer finds SQL CE through DbProviderFactories, which the program's config names; here the
            // stand-in is added to the provider table that DbProviderFactories reads.
            var providers = (DataTable)typeof(DbProviderFactories).GetMethod("GetProviderTable", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            // The provider table is process-wide and each test class makes its own fixture, so the
            // row is added only when its invariant name is missing, which avoids a duplicate
            // entry.
            if (providers.Select("InvariantName = 'System.Data.SqlServerCe.4.0'").Length == 0)
                providers.Rows.Add("SQL Server Compact", "SQL Server Compact stand-in", "System.Data.SqlServerCe.4.0", typeof(SqlCeProviderFactory).AssemblyQualifiedName);

            // A GUID name gives each fixture its own journal, so classes never share a file.
            FileName = Path.Combine(Path.GetTempPath(), "framework-" + Guid.NewGuid().ToString("N") + ".tdbx");

            var builder = new ContainerBuilder();
            builder.RegisterModule(new ServiceRegistry());
            builder.RegisterModule(new ReportsRegistry());
            builder.RegisterModule(new WinformsUtilServiceRegistry());
            builder.RegisterModule(new DatabaseExtensibilityServiceRegistry());
            builder.RegisterModule(new WinformsDatabaseServiceRegistry());
            // Registered after the modules. Autofac resolves the last registration of a service by
            // default, so this silent feedback replaces any feedback service a module registers.
            builder.RegisterType<SilentFeedback>().As<IUIFeedbackService>().SingleInstance();
            Container = builder.Build();
            // A new journal, written out from the template the framework embeds, as File > New does.
            if (!Container.Resolve<IDatabaseService>().CreateNewAndOpenDatabase(FileName))
                throw new InvalidOperationException("The journal was not created: " + SilentFeedback.Last);
        }

        internal static string RepositoryRoot()
        {
            // The search starts at the directory of the test assembly and climbs parent by parent
            // until the solution file is found. Test data is then found relative to that root.
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(JournalFixture).Assembly.Location));
            while (!File.Exists(Path.Combine(dir.FullName, "PriraTor.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public void Dispose()
        {
            // The journal is closed before the container is disposed and the file deleted, so the
            // file is no longer the loaded journal when it is removed.
            Container.Resolve<IDatabaseService>().CloseDatabase();
            Container.Dispose();
            File.Delete(FileName);
        }

        /// <summary>
        /// Answers every prompt at once with a fixed reply and records error messages in static
        /// fields that are shared by all fixtures, so tests can read them without a fixture
        /// reference.
        /// </summary>
        internal sealed class SilentFeedback : IUIFeedbackService
        {
            public static string Last;
            public static readonly List<string> Errors = new List<string>();
            /// <summary>
            /// Only Error messages are kept. Last also takes the latest message box or exception
            /// text, which the fixture's constructor puts into its failure message.
            /// </summary>
            public void AddStatusText(string message, MessageType messageType) { if (messageType == MessageType.Error) Errors.Add(Last = message); }
            public void AddStatusText(string message, MessageType messageType, MessageCategory category) { AddStatusText(message, messageType); }
            public void ReportProgress(string prefix, int all, int current) { }
            public void StartProgress() { }
            public void EndProgress() { }
            public void ShowMessage(string message) { Last = message; }
            public DialogResultEx ShowMessage(string message, string caption, MessageBoxButtonsEx buttons, MessageBoxIconEx icon) { Last = message; return DialogResultEx.OK; }
            public void ShowExceptionMessage(Exception ex) { Last = ex.ToString(); }
            public System.Globalization.CultureInfo GetUICulture() { return System.Globalization.CultureInfo.InvariantCulture; }
            /// <summary>
            /// Both marshalling calls run the delegate at once on the caller's thread. Work that
            /// would go to a UI thread therefore finishes before the call returns.
            /// </summary>
            public void MarshallToUIThread(Action action) { action(); }
            public T MarhsallToUIThreadSync<T>(Func<T> func) { return func(); }
            public void ShowHelp(string helpKey) { }
            public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.CommonDialog dialog) { return System.Windows.Forms.DialogResult.Cancel; }
            public System.Windows.Forms.DialogResult ShowForm(System.Windows.Forms.Form form) { return System.Windows.Forms.DialogResult.Cancel; }
            public AccountIDResult RequestAccountIDDiff(string currentAccountID, string statementAccountID) { return AccountIDResult.OriginalAccount; }
            /// <summary>
            /// Every yes/no question is answered Yes, while forms, dialogs and the transfers
            /// request come back as Cancel.
            /// </summary>
            public DialogResultEx RequestAnswer(string question) { return DialogResultEx.Yes; }
            public DialogResultEx RequestTransfersForm(List<ITransfer> transfer) { return DialogResultEx.Cancel; }
        }
    }
}
