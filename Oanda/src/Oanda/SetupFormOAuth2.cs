// The setup of the OANDA V2 plugin (not in the tree), after SetupFormOAuth: account type, access token (typed or got by
// authorization in the browser) and the v20 accounts to import, loaded with the token.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using OandaRestApi;
using Oanda.V20.Service;
using Oanda.V20.View;
using PriraTor.Plugin.Import;

namespace Oanda
{
    internal class SetupFormOAuth2 : Form
    {
        /// <summary>
        /// The import context given to the constructor. The Authenticator uses it, and LoadAccounts
        /// reads the database's base currency from it to decide which accounts start ticked.
        /// </summary>
        private readonly ImportContext _Context;
        private readonly ComboBox _AccountType = new ComboBox { Left = 90, Top = 10, Width = 150, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _Token = new TextBox { Left = 90, Top = 40, Width = 440 };
        private readonly DataGridView _Accounts = new DataGridView { Left = 10, Top = 100, Width = 520, Height = 180, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        private readonly Label _Feedback = new Label { Left = 10, Top = 290, Width = 520 };
        /// <summary>
        /// Ok starts disabled, and only the View setter turns it on, once a non-null account list
        /// has been set. Clicking it closes the dialog with DialogResult.OK.
        /// </summary>
        private readonly Button _Ok = new Button { Text = "Ok", DialogResult = DialogResult.OK, Left = 370, Top = 315, Enabled = false };

        public SetupFormOAuth2(ImportContext context)
        {
            _Context = context;
            Text = "OANDA V2 API Setup";
            ClientSize = new System.Drawing.Size(540, 350);
            // The order of the items matters: the Live setter selects index 0 for live and index 1
            // for demo, so the live entry must be added first.
            _AccountType.Items.Add(SR.AT_Live);
            _AccountType.Items.Add(SR.AT_Demo);
            var start = new Button { Text = "Start authorization", Left = 10, Top = 70, Width = 150 };
            var load = new Button { Text = "Load Accounts", Left = 170, Top = 70, Width = 120 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 455, Top = 315 };
            start.Click += (s, e) => StartAuthorization();
            load.Click += (s, e) => LoadAccounts();
            Controls.AddRange(new Control[] { new Label { Text = "Demo/Live", Left = 10, Top = 13, AutoSize = true }, _AccountType,
                new Label { Text = "Token", Left = 10, Top = 43, AutoSize = true }, _Token, start, load, _Accounts, _Feedback, _Ok, cancel });
            AcceptButton = _Ok;
            CancelButton = cancel;
        }

        public bool Live
        {
            // The selected text is compared with SR.AT_Live. With nothing selected, SelectedItem
            // is null and the comparison is false, so an unset combo counts as demo.
            get => (string)_AccountType.SelectedItem == SR.AT_Live;
            set => _AccountType.SelectedIndex = value ? 0 : 1;
        }

        public string Bearer
        {
            // The token box is the only store of the bearer, so a pasted token and one written
            // there by StartAuthorization are used the same way by LoadAccounts.
            get => _Token.Text;
            set => _Token.Text = value;
        }

        public List<AccountView> View
        {
            // Before any load the grid has no DataSource, so this returns null.
            get => (List<AccountView>)_Accounts.DataSource;
            set
            {
                // Setting null clears the grid but leaves Ok enabled if an earlier non-null list
                // had enabled it.
                _Accounts.DataSource = value;
                if (value != null)
                    _Ok.Enabled = true;
            }
        }

        private void StartAuthorization()
        {
            // Clears the message of an earlier attempt, so only the outcome of this one is shown.
            _Feedback.Text = string.Empty;
            // The flow runs for the account type chosen at this moment. On success the new token
            // is put in the box and the accounts are loaded at once with it.
            var authorization = new Authenticator(_Context, ApiType.V2).StartAuthentication(Live);
            // A user denial shows the reply's error and description joined by a colon. Every other
            // failure shows the generic SR.AuthorizationFailed text.
            if (authorization.Result == AuthorizationResult.Success)
            {
                Bearer = authorization.Bearer;
                LoadAccounts();
            }
            else
                _Feedback.Text = authorization.Result == AuthorizationResult.UserDenied ? string.Format("{0}:{1}", authorization.Error, authorization.ErrorDescription) : SR.AuthorizationFailed;
        }

        private void LoadAccounts()
        {
            // Clears the old message, so a message left after this call comes from this load.
            _Feedback.Text = string.Empty;
            try
            {
                // The service is built from the current token and account type each time. Editing
                // either field takes effect on the next load.
                var service = new RestServiceV2(new Configuration { Bearer = Bearer, Live = Live }, false);
                // One summary request is made per listed account, and each summary becomes a row
                // with its last transaction ID. Import starts true only where the account currency
                // equals the journal's base currency: with base USD, a USD account is ticked and
                // an EUR one is not.
                View = service.GetAccountList().Select(a => service.GetAccountSummary(a.id))
                    .Select(s => new AccountView(s.account, s.lastTransactionID) { Import = _Context.DatabaseService.GetBaseCurrency() == s.account.currency }).ToList();
            }
            catch (Exception ex)
            {
                // Any failure, for example a bad token or no network, only shows its message. View
                // keeps its previous list and Ok keeps its state.
                _Feedback.Text = ex.Message;
            }
        }
    }
}
