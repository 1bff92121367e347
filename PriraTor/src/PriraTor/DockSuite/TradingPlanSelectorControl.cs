/*
 * Lists all trading plans in a list box and writes the user's pick to the current position.
 * UpdateControlWithTradingPlans must run before SelectTradingPlanOf, which reads the list's
 * DataSource as an ITradingPlan array to find the position's current plan by ID. The _Selecting
 * flag is raised around each change made by code, so SelectedIndexChanged does not write that
 * change back to the database.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// List of the trading plans in the popup of a position's trading plan cell; picking a plan
    /// assigns it to the position.
    /// </summary>
    public class TradingPlanSelectorControl : XtraUserControl
    {
        private readonly ListBox _Plans = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };
        private PositionExt _Position;
        /// <summary>
        /// True only while code, not the user, sets the list's data or selection.
        /// </summary>
        private bool _Selecting;

        public TradingPlanSelectorControl()
        {
            Controls.Add(_Plans);
            _Plans.SelectedIndexChanged += Plans_SelectedIndexChanged;
        }

        public void UpdateControlWithTradingPlans()
        {
            _Selecting = true;
            _Plans.DataSource = AppState.Resolve<ITradingPlanDatabaseService>().GetAll();
            _Selecting = false;
        }

        public void RefreshTradingPlans()
        {
            UpdateControlWithTradingPlans();
        }

        public void SelectTradingPlanOf(PositionExt position)
        {
            _Position = position;
            var plan = AppState.Resolve<ITradingPlanDatabaseService>().GeTradingPlanByOpenTradeId(position.OpenTradeID);
            _Selecting = true;
            // Matching by ID rather than by reference selects the list's own instance. A position
            // with no plan clears the selection.
            _Plans.SelectedItem = plan == null ? null : ((ITradingPlan[])_Plans.DataSource).FirstOrDefault(p => p.ID == plan.ID);
            _Selecting = false;
        }

        public void SetPosition(PositionExt position)
        {
            SelectTradingPlanOf(position);
        }

        private void Plans_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var plan = _Plans.SelectedItem as ITradingPlan;
            if (_Selecting || _Position == null || plan == null)
                return;
            AppState.Resolve<ITradingPlanDatabaseService>().SetTradingPlanToPosition(plan.ID, _Position.OpenTradeID);
        }
    }
}
