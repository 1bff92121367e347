/*
 * Hosts a WebBrowser control that opens the authorize address and watches for the redirect to the
 * application's callback site. On each navigation there, the URL fragment is parsed. A success
 * pattern with a matching state token stores the bearer, and a mismatched state is flagged.
 * Anything else counts as a denial, with any error fields copied out. When that page finishes
 * loading, the form closes itself a second later.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Oanda
{
    internal class BrowserForm : Form
    {
        private readonly AuthorizationInfo _Holder;
        private readonly string _Url;
        private System.ComponentModel.IContainer components = null;
        private WebBrowser webBrowser1;
        /// <summary>
        /// Keys must appear in exactly this order in the fragment for a match; each greedy group
        /// backtracks to the last occurrence of the key name that follows it.
        /// </summary>
        private readonly Regex _SuccessRegex = new Regex(@"state=(?<state>.*)&access_token=(?<token>.*)&expires_in=(?<expiry>.*)&token_type=(?<token_type>.*)");
        private readonly Regex _FailRegex = new Regex(@"state=(?<state>.*)&error=(?<error>.*)&error_description=(?<error_description>.*)");
        /// <summary>
        /// Captured during construction on the UI thread, so the delayed Close continuation runs
        /// back on that thread.
        /// </summary>
        private readonly TaskScheduler _UIScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        public BrowserForm(string url, AuthorizationInfo holder)
        {
            _Holder = holder;
            _Url = url;
            InitializeComponent();
            webBrowser1.Navigated += webBrowser1_Navigated;
            webBrowser1.DocumentCompleted += webBrowser1_DocumentCompleted;
            webBrowser1.Navigate(url);
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (e.Url.AbsoluteUri.StartsWith(@"https://www.journal-app.example"))
            {
                // The sleep runs off the UI thread so the callback page stays visible briefly;
                // Close goes through the UI scheduler because WinForms controls must be touched
                // from their own thread.
                Task.Factory.StartNew(() => Thread.Sleep(1000)).ContinueWith(x => Close(), _UIScheduler);
            }
        }

        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (webBrowser1.Url.AbsoluteUri.StartsWith(@"https://www.journal-app.example"))
            {
                Match match = _SuccessRegex.Match(e.Url.Fragment);
                if (match.Success)
                {
                    // Comparing against the token Authenticator generated rejects redirects whose
                    // state was not issued for this request; the early return leaves Bearer unset.
                    if (_Holder.Random != match.Groups["state"].Value)
                    {
                        _Holder.Result = AuthorizationResult.RandomDoesNotMatch;
                        return;
                    }
                    else
                    {
                        _Holder.Result = AuthorizationResult.Success;
                        _Holder.Bearer = match.Groups["token"].Value;
                    }
                }
                else
                {
                    // Set before the error pattern is tried, so a callback fragment that fits
                    // neither pattern still reports UserDenied with empty error fields.
                    _Holder.Result = AuthorizationResult.UserDenied;
                    match = _FailRegex.Match(e.Url.Fragment);
                    if (match.Success)
                    {
                        _Holder.Error = match.Groups["error"].Value;
                        _Holder.ErrorDescription = match.Groups["error_description"].Value;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(940, 588);
            this.webBrowser1.TabIndex = 0;
            // 
            // BrowserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(940, 588);
            this.Controls.Add(this.webBrowser1);
            this.Name = "BrowserForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
