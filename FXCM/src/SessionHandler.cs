using System;
using System.Threading;
using System.Windows.Forms;
using fxcore2;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;

namespace FXCM
{
	/// <summary>
	/// The session of FXCMAuto with FXCM's trading server, through the ForexConnect API: made once by Initialize, which
	/// asks the login in a dialog, and reused for every statement until TearDown ends it.
	/// </summary>
	public class SessionHandler : IO2GSessionStatus
	{
		private const string HostsUrl = "http://www.fxcorporate.com/Hosts.jsp";
		private readonly ImportContext _Services;
		private readonly ManualResetEvent _LoginDone = new ManualResetEvent(false);
		private O2GSession _Session;
		private bool _Connected;
		private string _LoginError;
		private string _AccountID;

		public SessionHandler(ImportContext services)
		{
			_Services = services;
		}

		/// <summary>
		/// Asks the user name, password and connection, logs in and takes the account at accountIndex of the login's
		/// accounts table. False, with a message, when the dialog is cancelled or left blank or the login fails.
		/// </summary>
		public bool Initialize(int accountIndex)
		{
			string user = null, password = null, connection = null;
			_Services.FeedbackService.MarshallToUIThread(
				delegate
				{
					using (LoginForm form = new LoginForm())
					{
						if (form.ShowDialog() == DialogResult.OK)
						{
							user = form.UserName;
							password = form.Password;
							connection = form.Connection;
						}
					}
				});
			if (string.IsNullOrWhiteSpace(user) || string.IsNullOrEmpty(password))
			{
				_Services.FeedbackService.AddStatusText("The FXCM login needs a user name and a password: nothing imported", MessageType.Error);
				return false;
			}

			_Session = O2GTransport.createSession();
			_Session.subscribeSessionStatus(this);
			_Session.login(user, password, HostsUrl, connection);
			_LoginDone.WaitOne();
			if (!_Connected)
			{
				_Services.FeedbackService.AddStatusText("Unable to login to FXCM: " + _LoginError, MessageType.Error);
				TearDown();
				return false;
			}

			var accounts = _Session.getResponseReaderFactory().createAccountsTableReader(_Session.getLoginRules().getTableRefreshResponse(O2GTableType.Accounts));
			if (accountIndex >= accounts.Count)
			{
				_Services.FeedbackService.AddStatusText("FXCM: the login has no account " + (accountIndex + 1), MessageType.Error);
				TearDown();
				return false;
			}
			_AccountID = accounts.getRow(accountIndex).AccountID;
			return true;
		}

		/// <summary>The address of the account's statement (HTML) from 'from' to 'to'.</summary>
		public string LoadStatement(DateTime from, DateTime to)
		{
			return _Session.getReportURL(_AccountID, from, to, "html", null);
		}

		public void TearDown()
		{
			if (_Session == null)
			{
				return;
			}
			if (_Connected)
			{
				_Session.logout();
			}
			_Session.unsubscribeSessionStatus(this);
			_Session.Dispose();
			_Session = null;
		}

		void IO2GSessionStatus.onSessionStatusChanged(O2GSessionStatusCode status)
		{
			_Connected = status == O2GSessionStatusCode.Connected;
			if (status == O2GSessionStatusCode.Connected || status == O2GSessionStatusCode.Disconnected)
			{
				_LoginDone.Set();
			}
		}

		void IO2GSessionStatus.onLoginFailed(string error)
		{
			_LoginError = error;
		}
	}
}
