/*
 * Draws the filtered positions on a Gantt control and refreshes it when shown and whenever the
 * filters change. Each refresh passes the control the filter's start and end dates. It also passes
 * the position views that the view factory builds from the filtered positions as of the filter's
 * end date.
 */
using System.Linq;
using System.Windows.Forms;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// The filtered positions as bars on a time line, one lane per instrument.
    /// </summary>
    public class PositionGanttDockContent : FilterBarBaseDockContent
    {
        private readonly IViewFactory _ViewFactory;
        private readonly PositionGanttControl ganttControl = new PositionGanttControl { Dock = DockStyle.Fill };

        public PositionGanttDockContent(IEquityDatabaseService equityDatabaseService, ICashTransactionDatabaseService cashTransactionDatabaseService,
            ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService, IFilterDatabaseService filterDatabaseService,
            IPositionDatabaseService positionDatabaseService, ISettingsService settingsService, IUpdateService updateService, IViewFactory viewFactory)
            : base(equityDatabaseService, cashTransactionDatabaseService, tradeDatabaseService, accountDatabaseService, filterDatabaseService, positionDatabaseService, settingsService, updateService)
        {
            _ViewFactory = viewFactory;
            Controls.Add(ganttControl);
            // Brought to the front so the fill control is docked last and takes the space the
            // other docked controls leave.
            ganttControl.BringToFront();
            Name = "PositionGanttDockContent";
            Text = StringResources.GetNgPositionsGantt();
        }

        public override void UIShown()
        {
            base.UIShown();
            OnFiltersChanged();
        }

        protected override void OnFiltersChanged()
        {
            base.OnFiltersChanged();
            // _ViewFactory is set only after the base constructor has run, so an earlier call
            // returns here and leaves the chart empty.
            if (_ViewFactory == null)
                return;
            ganttControl.SetRequestedStart(FilterDateStart);
            ganttControl.SetRequestedEnd(FilterDateEnd);
            // With no virtual account, -1 is passed as the account id; the binding list is copied
            // to an array for the control.
            ganttControl.SetPositions(_ViewFactory.CreatePositionViewBindingList(FilterPositions(), FilterDateEnd, false, VirtualAccount?.ID ?? -1).ToArray());
        }
    }
}
