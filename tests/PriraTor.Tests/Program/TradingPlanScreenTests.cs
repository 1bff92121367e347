// The trading plans screen (TradingPlanDockContent): a plan added in its grid, and a plan and a check line edited
// there, are stored; a removed plan is deleted.
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Autofac;
using PriraTor.DockSuite;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using PriraTor.View;
using Xunit;

namespace PriraTor.Tests.Program
{
    /// <summary>
    /// Uses the journal fixture's container, so the plans created here go into the fixture's
    /// journal, and the asserts read them back through the same services.
    /// </summary>
    public class TradingPlanScreenTests : IClassFixture<JournalFixture>
    {
        private readonly Autofac.IContainer _c;

        public TradingPlanScreenTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        /// <summary>
        /// Finds the one row bound to the item and raises the grid's OnCellEndEdit for its first
        /// column, which is how the screen is told an edit is done. Single throws if no row, or
        /// more than one row, shows the item.
        /// </summary>
        private static void EndEdit(DataGridView grid, object item)
        {
            var row = grid.Rows.Cast<DataGridViewRow>().Single(r => r.DataBoundItem == item);
            FormDriver.Raise(grid, "OnCellEndEdit", new DataGridViewCellEventArgs(0, row.Index));
        }

        [Fact]
        public void PlansAndLinesAddedAndEditedInTheGridsAreStored()
        {
            var plans = _c.Resolve<ITradingPlanDatabaseService>();
            var doomed = plans.Create("Doomed", "");
            var edited = plans.Create("Edited", "");
            // The plan gets exactly one line here, so the line grid later holds a single row for
            // Single to pick.
            plans.AssignTradingPlanLine(edited.ID, "Rule", 0, 1);
            // Disposing the form before the asserts means they check what reached the database
            // service, not what the grids still show.
            using (var host = new Form())
            {
                var screen = new TradingPlanDockContent(plans, _c.Resolve<IViewFactory>(), _c.Resolve<IUpdateService>()) { Dock = DockStyle.Fill };
                host.Controls.Add(screen);
                host.Show();
                // UIShown runs after the form is shown, and only then are the grids' data sources
                // read.
                screen.UIShown();
                // The grids are told apart by shape: both have two columns, and the second binds
                // Description for plans and Completeness for lines.
                var grids = new[] { FormDriver.Find<DataGridView>(screen, g => g.Columns.Count == 2 && g.Columns[1].DataPropertyName == "Description"),
                    FormDriver.Find<DataGridView>(screen, g => g.Columns.Count == 2 && g.Columns[1].DataPropertyName == "Completeness") };
                var planList = (BindingList<TradingPlanView>)grids[0].DataSource;
                var plan = planList.AddNew();
                // EndNew commits the pending new item, so the grid holds it as an ordinary row
                // before the name is set and its edit ends.
                planList.EndNew(planList.IndexOf(plan));
                plan.Name = "Added";
                EndEdit(grids[0], plan);
                // Removing the view from the bound list is the delete path; the assert checks the
                // database by the ID Create returned.
                planList.Remove(planList.Single(p => p.Name == "Doomed"));
                var editedView = planList.Single(p => p.Name == "Edited");
                editedView.Name = "Swing";
                EndEdit(grids[0], editedView);

                grids[0].CurrentCell = grids[0].Rows.Cast<DataGridViewRow>().Single(r => r.DataBoundItem == editedView).Cells[0];
                // The test raises OnCurrentCellChanged itself after moving the current cell, so
                // the line grid loads the lines of the edited plan.
                FormDriver.Raise(grids[0], "OnCurrentCellChanged", System.EventArgs.Empty);
                var line = ((BindingList<TradingPlanLineDefinitionView>)grids[1].DataSource).Single();
                line.Description = "Stop below the low";
                EndEdit(grids[1], line);
            }

            Assert.DoesNotContain(plans.GetAll(), p => p.ID == doomed.ID);
            Assert.Single(plans.GetAll(), p => p.Name == "Added");
            Assert.Equal("Swing", plans.Load(edited.ID).Name);
            Assert.Equal("Stop below the low", Assert.Single(plans.Load(edited.ID).Lines).Description);
        }
    }
}
