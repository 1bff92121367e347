// The login window of the Dukascopy direct import: the user logs in and opens the portfolio statement, position
// report and trade log pages; each page taken is kept in Context by its title (the form is not in the tree).
using System;
using System.Windows.Forms;

namespace Dukascopy
{
    /// <summary>
    /// Context must be set before the user clicks Take page or Import, because both handlers write
    /// to it without a null check. StartDate only feeds the hint label.
    /// </summary>
    public class WebBrowserForm : Form
    {
        private readonly CheckBox _Demo = new CheckBox { Text = "Demo account", Left = 10, Top = 10, Width = 110 };
        private readonly Label _Taken = new Label { Left = 390, Top = 14, Width = 380 };
        private readonly Button _Finish = new Button { Text = "Import", Left = 300, Top = 8, Enabled = false };
        /// <summary>
        /// ScriptErrorsSuppressed keeps the pages' script errors from opening dialogs. The
        /// four-side anchor lets the browser grow and shrink with the form.
        /// </summary>
        private readonly WebBrowser _Browser = new WebBrowser { Left = 0, Top = 40, Width = 800, Height = 560, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, ScriptErrorsSuppressed = true };

        public WebBrowserForm()
        {
            Text = "Dukascopy";
            ClientSize = new System.Drawing.Size(800, 600);
            var login = new Button { Text = "Log in", Left = 130, Top = 8 };
            var take = new Button { Text = "Take page", Left = 215, Top = 8 };
            // The Demo box is read at each click, so changing it after a login only takes effect
            // on the next Log in.
            login.Click += (s, e) => _Browser.Navigate(Demo ? "https://demo-login.dukascopy.com" : "https://live-login.dukascopy.com");
            // DocumentText can be null before any page has loaded. The empty string then matches
            // no title in TakePage and only refreshes the label.
            take.Click += (s, e) => TakePage(_Browser.DocumentText ?? "");
            // Setting DialogResult ends a modal ShowDialog with OK.
            _Finish.Click += (s, e) => { Context.Finished = true; DialogResult = DialogResult.OK; };
            Controls.AddRange(new Control[] { _Demo, login, take, _Finish, _Taken, _Browser });
        }

        public bool Demo
        {
            get { return _Demo.Checked; }
            set { _Demo.Checked = value; }
        }

        public DateTime StartDate { get; set; }

        public DataContext Context { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _Taken.Text = "Open the reports from " + StartDate.ToShortDateString() + " and take each page.";
        }

        /// <summary>
        /// The checks run in this order, so a page containing both "Portfolio statement" and "Trade
        /// Log" is kept only as the portfolio statement. Taking another page of the same kind
        /// replaces the earlier one. Contains is case-sensitive.
        /// </summary>
        private void TakePage(string page)
        {
            if (page.Contains("Portfolio statement"))
                Context.PortfolioStatement = page;
            else if (page.Contains("Position Report"))
                Context.PositionReport = page;
            else if (page.Contains("Trade Log"))
                Context.TradeLog = page;
            _Taken.Text = (Context.PortfolioStatement != null ? "Portfolio statement  " : "") + (Context.PositionReport != null ? "Position report  " : "") + (Context.TradeLog != null ? "Trade log" : "");
            // Import stays disabled until both the portfolio statement and the position report are
            // taken; the trade log is optional.
            _Finish.Enabled = Context.PortfolioStatement != null && Context.PositionReport != null;
        }
    }
}
