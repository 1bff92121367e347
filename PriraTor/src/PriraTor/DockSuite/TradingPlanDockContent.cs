/*
 * Shows trading plans in an upper grid and the lines of the current plan in a lower grid, split
 * horizontally. The columns are declared by hand because auto-generation is off, and each is bound
 * by property name. Data loads only when UIShown runs: the plan list comes from the database
 * service through the view factory, and every change of the current plan cell rebinds the lower
 * grid to that plan's Lines. Ending a cell edit in either grid writes the row's underlying plan or
 * line back through the same database service.
 */
using System.Linq;
using System.Windows.Forms;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Trading plans and the check lines of the selected plan. Rows are added, edited and deleted
    /// in the grids; the plan lists store each change.
    /// </summary>
    public class TradingPlanDockContent : PriraTorBaseDockContent
    {
        private readonly ITradingPlanDatabaseService _TradingPlanDatabaseService;
        private readonly IViewFactory _ViewFactory;
        /// <summary>
        /// With AutoGenerateColumns off, only the columns added in the constructor appear. Their
        /// DataPropertyName strings must match property names of the bound views, or those cells
        /// stay empty.
        /// </summary>
        private readonly DataGridView _PlansGrid = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false };
        private readonly DataGridView _LinesGrid = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false };

        public TradingPlanDockContent(ITradingPlanDatabaseService tradingPlanDatabaseService, IViewFactory viewFactory, IUpdateService updateService)
            : base(updateService)
        {
            _TradingPlanDatabaseService = tradingPlanDatabaseService;
            _ViewFactory = viewFactory;
            _PlansGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Name", HeaderText = "Name", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            _PlansGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Description", HeaderText = "Description", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            _LinesGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Description", HeaderText = "Description", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            _LinesGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Completeness", HeaderText = "Completeness" });
            // CurrentCellChanged also fires for moves within the same row, so the lines grid is
            // rebound even when the plan has not changed.
            _PlansGrid.CurrentCellChanged += (s, e) => ShowLines();
            // e.RowIndex is the edited row. A row that has no TradingPlanView bound reaches
            // SavePlan as null and is skipped.
            _PlansGrid.CellEndEdit += (s, e) => SavePlan(_PlansGrid.Rows[e.RowIndex].DataBoundItem as TradingPlanView);
            _LinesGrid.CellEndEdit += (s, e) => SaveLine(_LinesGrid.Rows[e.RowIndex].DataBoundItem as TradingPlanLineDefinitionView);
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(_PlansGrid);
            split.Panel2.Controls.Add(_LinesGrid);
            Controls.Add(split);
            // Bringing the split to the front of the z-order makes it dock last, so it fills only
            // the space that other docked controls leave.
            split.BringToFront();
            Name = "TradingPlanDockContent";
            Text = StringResources.GetNgTradingPlans();
        }

        public override void UIShown()
        {
            base.UIShown();
            _PlansGrid.DataSource = _ViewFactory.CreateTradingPlanViewBindingList(_TradingPlanDatabaseService.GetAll());
            ShowLines();
        }

        private void ShowLines()
        {
            var plan = _PlansGrid.CurrentRow?.DataBoundItem as TradingPlanView;
            // With no current row, the lines grid gets a null source and shows nothing.
            _LinesGrid.DataSource = plan?.Lines;
        }

        private void SavePlan(TradingPlanView plan)
        {
            if (plan != null)
                _TradingPlanDatabaseService.Update(plan.TradingPlan);
        }

        private void SaveLine(TradingPlanLineDefinitionView line)
        {
            if (line != null)
                _TradingPlanDatabaseService.Update(line.Line);
        }
    }
}
