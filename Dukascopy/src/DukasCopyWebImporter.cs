/*
 * Downloads three broker report pages (portfolio, open positions and trade log) over HTTP and
 * turns them into one statement for import. DoImport shows a form for the report link and start
 * date, then builds the three report links with LinkGenerator. It downloads the pages in a fixed
 * order and stops at the first failure. Each page is buffered in memory, optionally saved to disk,
 * and then passed to Importer.ParseStreams. Initialize must run before DoImport, because DoImport
 * reaches feedback, storage and network through the stored _Services. The debug checkbox state is
 * kept in the secure container between runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.IO;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using DevExpress.XtraEditors;

namespace Dukascopy
{
    public class DukasCopyWebImporter
	{
        /// <summary>
        /// Set only by Initialize. DoImport and Download use it for status messages, the stored
        /// debug flag and web requests; DoImport reads only the last import date from its own
        /// services argument.
        /// </summary>
        private ImportContext   _Services;

        private string _Check;
        private string _Login;
        private string _Hash;
        private string _BaseLink;
        private Importer _Importer;

        /// <summary>
        /// Key under which the debug checkbox state is stored as the text of a bool, such as "True"
        /// or "False".
        /// </summary>
        private const string    _DebugMode = "DEBUGMODE";

        // -----------------------------------------------------------------------

        public void Initialize(ImportContext services)
        {
            _Services = services;
        }

        public void Destruct()
        {
        }

        // -----------------------------------------------------------------------

        public string ShortDescription
        {
            get
            {
                return "Dukascopy webimporter";
            }
        }

        public string ID
        {
            get
            {
                return "Dukascopy WEB";
            }
        }

        public string FirstButtonText
        {
            get
            {
                return "Dukascopy";
            }
        }

        public string SecondButtonText
        {
            get
            {
                return "";
            }
        }

        public string ThirdButtonText
        {
            get
            {
                return "";
            }
        }

        public bool FirstButtonEnabled
        {
            get
            {
                return true;
            }
        }

        public bool SecondButtonEnabled
        {
            get
            {
                return false;
            }
        }

        public bool ThirdButtonEnabled
        {
            get
            {
                return false;
            }
        }

        public bool HasSetup
        {
            get
            {
                return false;
            }
        }

        public void ShowSetup()
        {
        }

        /// <summary>
        /// Returns an empty list when the user cancels, when the link is rejected or when any
        /// download fails; otherwise it returns exactly one statement.
        /// </summary>
        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            _Importer = new Importer();

            DateTime lastCompleted = services.DatabaseService.GetLastImportDate();

            List<Statement> result = new List<Statement>();

            string debugFlag = _Services.SecureContainer.GetData(_DebugMode);
            using (ImportXtraForm form = new ImportXtraForm(lastCompleted))
            {
                // An empty stored value means the flag has never been saved, so debug mode starts
                // off instead of passing an empty string to bool.Parse.
                if (debugFlag == string.Empty)
                {
                    form.DebugMode = false;
                }
                else
                {
                    form.DebugMode = bool.Parse(debugFlag);
                }

                if (_Services.FeedbackService.ShowForm(form) == DialogResult.OK)
                {
                    LinkGenerator linkGenerator;
                    try
                    {
                        // The link window is widened by one day on each side. A start day D with
                        // today T gives links covering D-1 through T+1.
                        linkGenerator = new LinkGenerator(form.URL, form.StartDate.AddDays(-1), DateTime.Now.AddDays(1));
                    }
                    catch (System.Exception)
                    {
                        // Any exception from LinkGenerator is reported as an invalid link, and
                        // nothing is imported.
                        _Services.FeedbackService.AddStatusText(SR.InvalidLink, MessageType.Error);
                        return result;
                    }

                    //--------------------------------------------------------------

                    _Services.FeedbackService.AddStatusText(SR.DownloadingPortfolioStatement, MessageType.Message);
                    // Download has already posted the error text, so a null here just ends the
                    // import with no statement.
                    Stream portfolioStream = Download(linkGenerator.PortfolioReport);
                    if (portfolioStream == null)
                    {
                        return result;
                    }
                    // Copied into memory so the page can be written to disk in debug mode and
                    // still be read afterwards by the parser.
                    MemoryStream portfolioMemoryStream = StreamHelper.ConvertToMemoryStream(portfolioStream);
                    //--------------------------------------------------------------

                    _Services.FeedbackService.AddStatusText(SR.DownloadingPositionsStatement, MessageType.Message);
                    Stream positionsStream = Download(linkGenerator.PositionsReport);
                    if (positionsStream == null)
                    {
                        return result;
                    }
                    MemoryStream positionsMemoryStream = StreamHelper.ConvertToMemoryStream(positionsStream);
                    //--------------------------------------------------------------

                    _Services.FeedbackService.AddStatusText(SR.DownloadingTradeLog, MessageType.Message);
                    Stream tradeLogStream = Download(linkGenerator.TradeLog);
                    if (tradeLogStream == null)
                    {
                        return result;
                    }
                    MemoryStream tradeLogMemoryStream = StreamHelper.ConvertToMemoryStream(tradeLogStream);
                    //--------------------------------------------------------------

                    if (form.DebugMode.ToString() != _Services.SecureContainer.GetData(_DebugMode))
                    {
                        // Written only when the choice differs from the stored value, and only
                        // after all three downloads have succeeded.
                        _Services.SecureContainer.AddData(_DebugMode, form.DebugMode.ToString());
                    }

                    if (form.DebugMode)
                    {
                        StreamHelper.Save(portfolioMemoryStream, "Portfolio", ".html");
                        StreamHelper.Save(positionsMemoryStream, "Position", ".html");
                        StreamHelper.Save(tradeLogMemoryStream, "TradeLog", ".html");

                        // Rewound after saving so that the parser reads each page from its first
                        // byte.
                        portfolioMemoryStream.Seek(0, SeekOrigin.Begin);
                        positionsMemoryStream.Seek(0, SeekOrigin.Begin);
                        tradeLogMemoryStream.Seek(0, SeekOrigin.Begin);
                    }

                    //--------------------------------------------------------------

                    Statement statement = _Importer.ParseStreams(_Services, portfolioMemoryStream, null, positionsMemoryStream, tradeLogMemoryStream, false);
                    // The statement period runs from the form's start date to now, not over the
                    // widened window used for the links.
                    statement.StartDate = form.StartDate;
                    statement.EndDate = DateTime.Now;

                    result.Add(statement);
                }

                return result;
            }
        }

        /// <summary>
        /// Splits the link at '?' into a base part and a query, and fails unless there is exactly
        /// one '?'. Each '&amp;'-separated name=value pair fills a field when its name is check,
        /// login or zhash; other names are ignored, and a repeated name keeps its last value. For
        /// example, "base?check=a&amp;login=b&amp;zhash=c" sets _BaseLink to "base" and the three
        /// fields to a, b and c.
        /// </summary>
        private void ParseLink(string linkToPositions)
        {
            bool checkFound = false;
            bool loginFound = false;
            bool hashFound = false;

            string[] parts = linkToPositions.Split(new char[] { '?' });

            if (parts.Length != 2)
            {
                throw new System.Exception(SR.InvalidLink);
            }
            _BaseLink = parts[0];

            string[] paramsInQueryString = parts[1].Split(new char[] { '&' });
            foreach (string param in paramsInQueryString)
            {
                string[] nameAndValue = param.Split(new char[] { '=' });
                switch (nameAndValue[0])
                { 
                    case "check":
                        _Check = nameAndValue[1];
                        checkFound = true;
                        break;
                    case "login":
                        _Login = nameAndValue[1];
                        loginFound = true;
                        break;
                    case "zhash":
                        _Hash = nameAndValue[1];
                        hashFound = true;
                        break;
                }
            }

            // Non-short-circuit AND over the three flags: if any of the three parameters was
            // absent, the link is rejected.
            if (!(checkFound & loginFound & hashFound))
            {
                throw new System.Exception(SR.InvalidLink);
            }
        }

        /// <summary>
        /// Returns the open response stream, or null after posting a network error status. This
        /// covers a malformed URI, a timeout, and an HTTP error status, since GetResponse throws a
        /// WebException for those.
        /// </summary>
        private Stream Download(string URL)
        {
            try
            {
                Uri uri = new Uri(URL);
                // The request is created through the host's network service rather than directly,
                // so its settings apply.
                HttpWebRequest request = (HttpWebRequest)_Services.NetworkService.CreateWebRequest(uri);
                // 600000 milliseconds gives each report download a ten-minute limit.
                request.Timeout = 600000;
                request.Accept = "application/xaml+xml, */*";
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0; SLCC1; .NET CLR 2.0.50727; .NET CLR 3.0.04506; .NET CLR 3.5.21022)";
                WebResponse response = request.GetResponse();
                return response.GetResponseStream();
            }
            catch (System.Exception exception)
            {
                _Services.FeedbackService.AddStatusText(String.Format(SR.NetworkError, exception.Message), MessageType.Error);
                return null;
            }
        }
	}
}
