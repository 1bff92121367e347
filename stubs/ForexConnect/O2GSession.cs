// Stand-in for ForexConnect's session (fxcore2.O2GTransport, O2GSession and the status listener): login asks the hosts
// address for the trading server of the connection (Demo or Real), posts the user name and password to its "login" and
// reports the outcome to the listeners from another thread, as the API does; the server answers a session id and the
// account ids, one a line, or the reason for refusing. getReportURL gives the server's address of an account's report
// for a range, logout posts "logout".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace fxcore2
{
    public enum O2GSessionStatusCode { Disconnected, Connecting, Connected, Disconnecting }

    public interface IO2GSessionStatus
    {
        void onSessionStatusChanged(O2GSessionStatusCode status);
        void onLoginFailed(string error);
    }

    public static class O2GTransport
    {
        public static O2GSession createSession() => new O2GSession();
    }

    public class O2GSession : IDisposable
    {
        private readonly List<IO2GSessionStatus> _Listeners = new List<IO2GSessionStatus>();
        private string _Server, _SessionID;
        private O2GLoginRules _LoginRules;

        public void subscribeSessionStatus(IO2GSessionStatus listener)
        {
            lock (_Listeners)
                _Listeners.Add(listener);
        }

        public void unsubscribeSessionStatus(IO2GSessionStatus listener)
        {
            lock (_Listeners)
                _Listeners.Remove(listener);
        }

        public void login(string user, string password, string url, string connection)
        {
            Notify(l => l.onSessionStatusChanged(O2GSessionStatusCode.Connecting));
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        string server = client.DownloadString(url + "?connection=" + Uri.EscapeDataString(connection)).Trim();
                        byte[] answer = client.UploadValues(server + "login", new NameValueCollection { { "user", user }, { "password", password } });
                        string[] lines = Encoding.UTF8.GetString(answer).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
                        _Server = server;
                        _LoginRules = new O2GLoginRules(lines.Skip(1).ToArray());
                        _SessionID = lines[0];
                    }
                }
                catch (Exception ex)
                {
                    // A refusal carries the server's reason in its body.
                    string error = ex.Message;
                    var response = (ex as WebException)?.Response;
                    if (response != null)
                        using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                            error = reader.ReadToEnd();
                    Notify(l => l.onLoginFailed(error));
                    Notify(l => l.onSessionStatusChanged(O2GSessionStatusCode.Disconnected));
                    return;
                }
                Notify(l => l.onSessionStatusChanged(O2GSessionStatusCode.Connected));
            });
        }

        public void logout()
        {
            if (_SessionID == null)
                return;
            Notify(l => l.onSessionStatusChanged(O2GSessionStatusCode.Disconnecting));
            try
            {
                using (var client = new WebClient())
                    client.UploadValues(_Server + "logout", new NameValueCollection { { "session", _SessionID } });
            }
            catch (WebException)
            {
                // The server drops the session on its own; the session ends here either way.
            }
            _SessionID = null;
            _LoginRules = null;
            Notify(l => l.onSessionStatusChanged(O2GSessionStatusCode.Disconnected));
        }

        public O2GLoginRules getLoginRules() => _LoginRules;

        public O2GResponseReaderFactory getResponseReaderFactory() => new O2GResponseReaderFactory();

        /// <summary>The address of the account's report from dateFrom to dateTo in the given format ("html"); the server
        /// answers it while the session lasts. reportType null is the account statement, the only kind served here.</summary>
        public string getReportURL(string accountID, DateTime dateFrom, DateTime dateTo, string format, string reportType)
        {
            if (_SessionID == null)
                throw new InvalidOperationException("The session is not connected");
            return _Server + "report?session=" + _SessionID + "&account=" + Uri.EscapeDataString(accountID) + "&from=" + Time(dateFrom) + "&to=" + Time(dateTo)
                + "&format=" + Uri.EscapeDataString(format);
        }

        public void Dispose()
        {
            lock (_Listeners)
                _Listeners.Clear();
        }

        private static string Time(DateTime time) => time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

        private void Notify(Action<IO2GSessionStatus> call)
        {
            IO2GSessionStatus[] listeners;
            lock (_Listeners)
                listeners = _Listeners.ToArray();
            foreach (var listener in listeners)
                call(listener);
        }
    }
}
