using System.Linq;
using System.Windows.Forms;
using PriraTor.Framework.Calculation.Reports.MonthlyTracker;

namespace PriraTor.DockSuite.Charts.Controls
{
    /// <summary>
    /// Monthly tracker: one row per month of the filtered closed positions (average gain and loss,
    /// win rate, largest gain and loss), as calculated by the framework.
    /// </summary>
    public class TrackerControl : TrackerControlDesignable
    {
        private readonly IMonthlyTrackerCalculatorService _Calculator;
        private readonly DataGridView _Grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

        public TrackerControl(IMonthlyTrackerCalculatorService calculator)
        {
            _Calculator = calculator;
            Controls.Add(_Grid);
        }

        protected override void OnRedraw()
        {
            if (DataProvider == null)
                return;
            var positions = DataProvider.FilterPositions().ToArray();
            var tracker = _Calculator.Calculate(positions, new Setup { Period = CalculationPeriod.Monthly }, p => p.ProfitInBase);
            _Grid.DataSource = tracker.Rows.OrderByDescending(r => r.Date).ToList();
        }
    }
}
