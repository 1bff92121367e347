// The setup dialog of the Questrade importer: live or demo server, the refresh token the user got from
// the broker, and the accounts to import.
using System;
using System.Linq;
using System.Windows.Forms;
using PriraTor.Plugin.Import;
using Questrade.Service;
using Questrade.View;

namespace Questrade
{
    /// <summary>
    /// Binds the dialog to a Configuration over the import context's secure container: the
    /// constructor shows the stored values, Connect tests them, and closing with OK saves the
    /// account choices.
    /// </summary>
    public class SetupFormOAuth : Form
    {
        private readonly Configuration _Configuration;
        private readonly ImportContext _Context;
        private readonly RadioButton _Live = new RadioButton { Text = SR.AT_Live, Left = 10, Top = 10, Width = 170 };
        private readonly RadioButton _Demo = new RadioButton { Text = SR.AT_Demo, Left = 190, Top = 10, Width = 170 };
        private readonly TextBox _Token = new TextBox { Left = 10, Top = 60, Width = 270 };
        private readonly CheckedListBox _Accounts = new CheckedListBox { Left = 10, Top = 95, Width = 360, Height = 110 };

        public SetupFormOAuth( ImportContext context )
        {
            _Context = context;
            _Configuration = new Configuration( context.SecureContainer );
            Text = "Questrade";
            Width = 400;
            Height = 290;
            _Live.Checked = _Configuration.Live;
            _Demo.Checked = !_Configuration.Live;
            _Token.Text = _Configuration.RefreshToken;
            var connect = new Button { Text = "Connect", Left = 290, Top = 58 };
            connect.Click += Connect;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 200, Top = 215 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 290, Top = 215 };
            Controls.AddRange( new Control[] { _Live, _Demo, new Label { Text = SR.AT_Manual, Left = 10, Top = 40, Width = 360 }, _Token, connect, _Accounts, ok, cancel } );
            // Saved accounts reappear with their stored Import flag as their check state; with
            // nothing saved, the list starts empty.
            foreach ( var view in _Configuration.AccountViewList ?? Enumerable.Empty<AccountView>() )
                _Accounts.Items.Add( new Item( view ), view.Import );
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Connect( object sender, EventArgs e )
        {
            _Configuration.Live = _Live.Checked;
            // Live and the token are stored before the call and stay stored even if the call
            // fails.
            _Configuration.RefreshToken = _Token.Text.Trim();
            // Clearing the access token makes IsAuthenticated false, so GetAccounts first renews
            // with the token just typed and the chosen server.
            _Configuration.AccessToken = "";
            try
            {
                var accounts = new RestService( _Configuration, _Context.FeedbackService ).GetAccounts();
                _Accounts.Items.Clear();
                foreach ( var account in accounts )
                    _Accounts.Items.Add( new Item( new AccountView( account ) ), true );
                // Authorize stored a new refresh token; showing it keeps the box in step with the
                // container.
                _Token.Text = _Configuration.RefreshToken;
            }
            catch ( Exception ex )
            {
                // Any failure, whether in the network or in parsing, is shown with the exception
                // text and leaves the list as it was.
                MessageBox.Show( this, SR.AuthorizationFailed + Environment.NewLine + SR.CheckToken + Environment.NewLine + ex.Message, Text );
            }
        }

        protected override void OnFormClosing( FormClosingEventArgs e )
        {
            // Only OK saves; the index i ties each item to its check box, and each view's Import
            // flag is set before the list is stored.
            if ( DialogResult == DialogResult.OK )
                _Configuration.AccountViewList = _Accounts.Items.Cast<Item>().Select( ( item, i ) => { item.View.Import = _Accounts.GetItemChecked( i ); return item.View; } ).ToList();
            base.OnFormClosing( e );
        }

        private class Item
        {
            public readonly AccountView View;

            public Item( AccountView view ) { View = view; }

            /// <summary>
            /// This text is what the checked list shows for each account.
            /// </summary>
            public override string ToString() => $"{View.Number} {View.Type} {View.ClientAccountType}";
        }
    }
}
