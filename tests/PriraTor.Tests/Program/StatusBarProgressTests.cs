// The status bar's progress as the main window joins it to the feedback service: a job reports its text, its total
// and the step it has reached.
using System;
using System.Reflection;
using System.Windows.Forms;
using Autofac;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using PriraTor.ServiceModel;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class StatusBarProgressTests
    {
        [Fact]
        public void AReportedStepFillsTheBarAgainstItsTotalUntilTheJobEnds()
        {
            using (var container = ContainerTests.ProgramModules().Build())
            {
                var type = typeof(SettingsForm).Assembly.GetType("MainForm");
                var form = (Form)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { container }, null);
                var item = (BarEditItem)type.GetField("progressItem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                var bar = (RepositoryItemProgressBar)type.GetField("progressBarRepository", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                var feedback = container.Resolve<IUIFeedbackService>();
                // The window's load joins its listeners; AppState.InitializeDocking, as the window is shown, makes it the one the
                // feedback service hands reports to.
                type.GetMethod("OnMainFormLoad", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
                var mainForm = typeof(SettingsForm).Assembly.GetType("AppState").GetProperty("MainForm");
                mainForm.SetValue(null, form);

                feedback.StartProgress();
                feedback.ReportProgress("Establishing currency rates", 40, 3);
                Application.DoEvents();

                Assert.Equal(BarItemVisibility.Always, item.Visibility);
                Assert.Equal(40, bar.Maximum);
                Assert.Equal(3, item.EditValue);

                feedback.EndProgress();
                Assert.Equal(BarItemVisibility.Never, item.Visibility);
                mainForm.SetValue(null, null);
                form.Dispose();
            }
        }
    }
}
