/*
 * Implements an import plugin that opens a modal web form on the UI thread, collects three report
 * texts into a shared DataContext and parses them into one Statement. DoImport reads the last
 * import date and a stored account-type flag, and starts the form from that date. It saves the
 * form's flag back, and parses the reports with Importer.ParseStreams only if the form set
 * Finished. Errors are reported through the feedback service, and the returned list is then empty.
 * ParseLink splits a link into a base address and query values, and Download opens an HTTP
 * response stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace Dukascopy
{
    public class DukasCopyDirectConnector : IImportPlugin
    {
        /// <summary>
        /// Set by Initialize and used by DoImport and Download for feedback and network calls, so
        /// Initialize must run before either of them.
        /// </summary>
        private ImportContext _Services;

        /// <summary>
        /// Filled by ParseLink from the check, login and zhash query values; _BaseLink holds the
        /// part of the link before the '?'.
        /// </summary>
        private string _Check;
        private string _Login;
        private string _Hash;
        private string _BaseLink;

        private Importer _Importer;

        #region IPlugin Members

        public void Initialize(ImportContext services)
        {
            this._Services = services;
        }

        public void Destruct()
        {
        }

        public string ShortDescription
        {
            get { return "Dukascopy direct connector"; }
        }

        public string ID
        {
            get { return "Dukascopy DIRECT"; }
        }
        #endregion

        #region IImportPlugin Members

        public string FirstButtonText
        {
            get { return "Dukascopy"; }
        }

        public string SecondButtonText
        {
            get { return ""; }
        }

        public string ThirdButtonText
        {
            get { return ""; }
        }

        public bool FirstButtonEnabled
        {
            get { return true; }
        }

        public bool SecondButtonEnabled
        {
            get { return false; }
        }

        public bool ThirdButtonEnabled
        {
            get { return false; }
        }

        public bool HasSetup
        {
            get { return false; }
        }

        bool IImportPlugin.Hidden
        {
            get { return false; }
        }

        const string _DebugMode = "DEBUGMODE";
        const string _UserNameKey = "USERNAME_DC";

        public void ShowSetup()
        {
        }


        const string ACCOUNT_TYPE = "AccountTypeKey";
        /// <summary>
        /// Returns an empty list if the form is cancelled or anything throws, otherwise one
        /// Statement flagged with FX trades and ending now.
        /// </summary>
        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            var ret = new List<Statement>();

            try
            {
                this._Importer = new Importer();
                var lastImport = services.DatabaseService.GetLastImportDate();

                // Shared with the form, which fills the three report strings and sets Finished;
                // the check below relies on that flag.
                var uiFeedback = new DataContext();
                var demo = services.SecureContainer.GetBool(ACCOUNT_TYPE);

                this._Services.FeedbackService.MarshallToUIThread(() =>
                    {
                        try
                        {
                            using (var form = new WebBrowserForm())
                            {
                                form.Demo = demo;

                                // MinValue means there was no earlier import, so the form starts
                                // ten years before the current time.
                                if (lastImport == DateTime.MinValue)
                                {
                                    lastImport = DateTime.Now.AddYears(-10);
                                }
                                form.StartDate = lastImport;
                                form.Context = uiFeedback;
                                form.ShowDialog();
                                // Stores the account type the user left selected, so the next
                                // import starts with it.
                                services.SecureContainer.SetBool(ACCOUNT_TYPE, form.Demo);
                            };
                        }
                        catch (Exception ex)
                        {
                            // Caught inside the UI callback, so a form failure is reported there
                            // instead of escaping the marshalled delegate.
                            this._Services.FeedbackService.ShowExceptionMessage(ex);
                        }
                    });

                // Stays false if the form closed without finishing or threw, so nothing is parsed
                // and the list stays empty.
                if (uiFeedback.Finished)
                {
                    // The argument order is portfolio statement, position report, trade log.
                    Statement g = this._Importer.ParseStreams(this._Services, uiFeedback.PortfolioStatement, uiFeedback.PositionReport, uiFeedback.TradeLog);
                    g.EndDate = DateTime.Now;
                    g.HasFXTrades = true;
                    ret.Add(g);
                }
            }
            catch (Exception ex)
            {
                this._Services.FeedbackService.ShowExceptionMessage(ex);
            }
            return ret;
        }


        private void ParseLink(string linkToPositions)
        {
            bool checkPart = false;
            bool loginPart = false;
            bool hashPart = false;

            string[] parts = linkToPositions.Split(new[] { '?' });
            if (parts.Length != 2)
            {
                throw new Exception(SR.InvalidLink);
            }

            this._BaseLink = parts[0];

            foreach (var prm in parts[1].Split(new[] { '&' }))
            {
                string[] prmValue = prm.Split(new[] { '=' });

                // A matched key with no '=' has no prmValue[1], so reading it throws an
                // IndexOutOfRangeException.
                if (prmValue[0] == "check")
                {
                    this._Check = prmValue[1];
                    checkPart = true;
                }
                else if (prmValue[0] == "login")
                {
                    this._Login = prmValue[1];
                    loginPart = true;
                }
                else if (prmValue[0] == "zhash")
                {
                    this._Hash = prmValue[1];
                    hashPart = true;
                }
            }

            if (!(checkPart && loginPart && hashPart))
            {
                throw new Exception(SR.InvalidLink);
            }
        }

        /// <summary>
        /// Returns the open response stream, which the caller must dispose. If the request fails,
        /// it posts a critical status message and returns null.
        /// </summary>
        private Stream Download(string URL)
        {
            try
            {
                var uri = new Uri(URL);

                var req = (HttpWebRequest)this._Services.NetworkService.CreateWebRequest(uri);
                // The timeout is in milliseconds, so 600000 is ten minutes.
                req.Timeout = 600000;
                req.Accept = "application/xaml+xml, */*";
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0; SLCC1; .NET CLR 2.0.50727; .NET CLR 3.0.04506; .NET CLR 3.5.21022)";
                return req.GetResponse().GetResponseStream();
            }
            catch (Exception ex)
            {
                this._Services.FeedbackService.AddStatusText(string.Format(SR.NetworkError, ex.Message), MessageType.Critical);
                return null;
            }
        }

        #endregion
    }
}
