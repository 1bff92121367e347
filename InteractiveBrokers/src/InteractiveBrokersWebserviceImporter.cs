/*
 * Downloads Flex statements from the broker's web service and turns them into Statements. Settings
 * live in the secure container: a token, three query IDs, an account tag and several flags.
 * ShowSetup edits these settings, and CheckSettings derives which of the two buttons are enabled.
 * DoImport picks a query ID by button and by time since the last import. Download then runs a
 * two-step exchange: it requests a reference code, then polls for the statement with growing
 * waits. ProcessDownloadedData passes the XML to InteractiveBrokersXMLReader, and IBException and
 * WebException failures are rethrown as ImportException for the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Common.Feedback;
using System.Net;
using System.Threading;

using static InteractiveBrokers.CommonFunctions;

namespace InteractiveBrokers
{
	public class InteractiveBrokersWebserviceImporter : IImportPlugin
	{
        #region IImportPlugin Members

		ImportContext _Services;
        /// <summary>
        /// Button states, recomputed by CheckSettings after Initialize and after ShowSetup.
        /// </summary>
        bool _FirstButtonEnabled;
        bool _SecondButtonEnabled;

        void IImportPlugin.Initialize(ImportContext services)
        {
            this._Services = services;
            // Button states depend on stored settings, so they are computed as soon as the
            // container is available.
            CheckSettings();
        }

        void IImportPlugin.Destruct()
        {
        }

        string IImportPlugin.ShortDescription
        {
            get { return "Interactive Brokers Flex (web service)"; }
        }

        string IImportPlugin.ID
        {
            get { return "InteractiveBrokers Flex (webservice)"; }
        }

        string IImportPlugin.FirstButtonText
        {
            get { return "Activity Statements"; }
        }

        string IImportPlugin.SecondButtonText
        {
            get { return "Trade Confirms"; }
        }

        string IImportPlugin.ThirdButtonText
        {
            get { return ""; }
        }

        bool IImportPlugin.FirstButtonEnabled
        {
            get { return _FirstButtonEnabled; }
            
        }

        bool IImportPlugin.SecondButtonEnabled
        {
            get { return _SecondButtonEnabled; }
        }

        bool IImportPlugin.ThirdButtonEnabled
        {
            get { return false; }
        }

        bool IImportPlugin.HasSetup
        {
            get { return true; }
        }

        bool IImportPlugin.Hidden
        {
            get { return false; }
        }

        void IImportPlugin.ShowSetup()
        {
            // Form properties and storage keys differ. Last30DaysID is stored under "LastMonth",
            // Last365DaysID under "MonthToDate", XetraSymbolRemove under "RemoveXetrachar" and
            // AccountID under "AccountIDTag".
            using (InputXtraForm inputXtraForm = new InputXtraForm())
            {
                inputXtraForm.Token = _Services.SecureContainer.GetData("Token");
                inputXtraForm.Last30DaysID = _Services.SecureContainer.GetData("LastMonth");
                inputXtraForm.Last365DaysID = _Services.SecureContainer.GetData("MonthToDate");
                inputXtraForm.TradeConfirsmID = _Services.SecureContainer.GetData("TradeConfirms");

                bool openPositionsSync = _Services.SecureContainer.GetBool("OpenPositionsSync");

                bool debugMode = _Services.SecureContainer.GetBool("DebugMode");

                bool orderTypeAsTag = _Services.SecureContainer.GetBool("OrderTypeAsATag");

                bool XetraSymbolRemove = _Services.SecureContainer.GetBool("RemoveXetrachar");

                string AccountID = _Services.SecureContainer.GetData("AccountIDTag");

                bool orderReferenceAsTag = _Services.SecureContainer.GetBool("OrderReferenceAsTag");

                inputXtraForm.XetraSymbolRemove = XetraSymbolRemove;
                inputXtraForm.DebugMode = debugMode;
                inputXtraForm.OrderTypeAsATag = orderTypeAsTag;
                inputXtraForm.AccountID = AccountID;
                inputXtraForm.OrderReferenceAsTag = orderReferenceAsTag;

                // Nothing is saved on Cancel. On OK, only values that differ from the stored ones
                // are written, except AccountIDTag, which is always written.
                if (inputXtraForm.ShowDialog() == DialogResult.OK)
                {
                    if (inputXtraForm.Token != _Services.SecureContainer.GetData("Token"))
                    {
                        _Services.SecureContainer.AddData("Token", inputXtraForm.Token);
                    }

                    if (inputXtraForm.Last30DaysID != _Services.SecureContainer.GetData("LastMonth"))
                    {
                        _Services.SecureContainer.AddData("LastMonth", inputXtraForm.Last30DaysID);
                    }

                    if (inputXtraForm.Last365DaysID != _Services.SecureContainer.GetData("MonthToDate"))
                    {
                        _Services.SecureContainer.AddData("MonthToDate", inputXtraForm.Last365DaysID);
                    }

                    if (inputXtraForm.TradeConfirsmID != _Services.SecureContainer.GetData("TradeConfirms"))
                    {
                        _Services.SecureContainer.AddData("TradeConfirms", inputXtraForm.TradeConfirsmID);
                    }

                    // DebugMode is stored with AddData as the bool's text ("True"/"False"), while
                    // the other flags go through SetBool. Each flag is compared against the stored
                    // text before writing.
                    if (inputXtraForm.DebugMode.ToString() != _Services.SecureContainer.GetData("DebugMode"))
                    {
                        _Services.SecureContainer.AddData("DebugMode", inputXtraForm.DebugMode.ToString());
                    }


                    if (inputXtraForm.OrderTypeAsATag.ToString() != _Services.SecureContainer.GetData("OrderTypeAsATag"))
                    {
                        _Services.SecureContainer.SetBool("OrderTypeAsATag", inputXtraForm.OrderTypeAsATag);
                    }

                    if (inputXtraForm.XetraSymbolRemove.ToString() != _Services.SecureContainer.GetData("RemoveXetrachar"))
                    {
                        _Services.SecureContainer.SetBool("RemoveXetrachar", inputXtraForm.XetraSymbolRemove);
                    }

                    // This flag is compared with the value read before the dialog opened, not
                    // re-read from the container.
                    if (inputXtraForm.OrderReferenceAsTag != orderReferenceAsTag)
                    {
                        _Services.SecureContainer.SetBool("OrderReferenceAsTag", inputXtraForm.OrderReferenceAsTag);
                    }

                    _Services.SecureContainer.AddData("AccountIDTag", inputXtraForm.AccountID);
                }
            }
            // Runs whether or not the dialog was accepted, so button states match the saved
            // settings.
            CheckSettings();
        }

        /// <summary>
        /// Button2 fetches the trade-confirms query with open-position sync off. Any other button
        /// fetches an activity query with open-position sync taken from settings.
        /// </summary>
        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
        {
            List<Statement> statementList = new List<Statement>();

            try
            {
                InteractiveBrokersXMLReader reader = new InteractiveBrokersXMLReader(services);
                MemoryStream memStream;

                string token = _Services.SecureContainer.GetData("Token");
                string last30day = _Services.SecureContainer.GetData("LastMonth");
                string last365day = _Services.SecureContainer.GetData("MonthToDate");
                string TradeConfirmShard = _Services.SecureContainer.GetData("TradeConfirms");
                string AccountID = _Services.SecureContainer.GetData("AccountIDTag");

                bool openPositionsSync = _Services.SecureContainer.GetBool("OpenPositionsSync");
                bool debugMode = _Services.SecureContainer.GetBool("DebugMode");
                bool orderTypeAsTag = _Services.SecureContainer.GetBool("OrderTypeAsATag");
                bool orderReferenceAsTag = _Services.SecureContainer.GetBool("OrderReferenceAsTag");
                bool traderIDAsTag = _Services.SecureContainer.GetBool("TraderIDTag");


                TimeSpan span = DateTime.Now - services.DatabaseService.GetLastImportDate();

                if (button == ImportButton.Button2)
                {
                    memStream = Download(token, TradeConfirmShard, debugMode, services);

                    ProcessDownloadedData(statementList, memStream, false, services.DatabaseService, orderTypeAsTag, AccountID, orderReferenceAsTag, traderIDAsTag);
                }
                else
                {
                    // Example: a last import 10 days ago gives span.Days 10, so the "LastMonth"
                    // query is used if it is set. At 29 days or more, or when that ID is empty,
                    // the "MonthToDate" query is used.
                    if (span.Days < 29 && last30day != string.Empty)
                    {
                        memStream = Download(token, last30day, debugMode, services);
                    }
                    else
                    {
                        memStream = Download(token, last365day, debugMode, services);
                    }

                    ProcessDownloadedData(statementList, memStream, openPositionsSync, services.DatabaseService, orderTypeAsTag, AccountID, orderReferenceAsTag, traderIDAsTag);
                }
            }
            catch (IBException error)
            {
                string detailedMessage = SR.StatementImportFailure;
                string message = string.Empty;

                // Codes for broker-side states get a "message from IB" prefix, and InvalidRequest
                // also asks the user to check the IDs. ParseError shows only its text. Any other
                // code, such as MissingUrlField, puts the error text in both the message and the
                // detail.
                switch (error.Code)
                {
                    case IBException.Type.StatementNotReady:
                    case IBException.Type.StatementNotAvailable:
                    case IBException.Type.StatementIsIncomplete:
                    case IBException.Type.HeavyLoad:
                    case IBException.Type.Unknown:
                    case IBException.Type.StatementGenerationInProgress:
                        message = message + SR.MessageFromIB + ":\n";
                        message = message + error.Message;
                        break;
                    case IBException.Type.InvalidRequest:
                        message += SR.MessageFromIB + ":\n";
                        message += error.Message + "\n" + SR.PleaseCheckYourIDs;
                        break;
                    case IBException.Type.ParseError:
                        message += error.Message;
                        break;
                    default:
                        detailedMessage = error.Message;
                        message = message + error.Message;
                        break;
                }
                throw new ImportException(message, detailedMessage);
            }
            catch(WebException exc)
            {
                string title = SR.NetworkError;
                // The detail starts with the WebException status. When an HTTP response came back,
                // its status code and description are appended through the SR.ErrorMessage format.
                string detailedMessage = string.Format("{0}: {1}", SR.Status, exc.Status);

                if(exc.Response != null)
                {
                    detailedMessage += string.Format(SR.ErrorMessage, ((HttpWebResponse)exc.Response).StatusCode, ((HttpWebResponse)exc.Response).StatusDescription);
                }

                statementList.Clear();

                throw new PriraTor.Plugin.Import.ImportException(detailedMessage, title, exc);
            }

            return statementList;
        }
        #endregion

        /// <summary>
        /// The first button needs Token, LastMonth and MonthToDate all non-empty. The second needs
        /// those plus TradeConfirms, so it is never enabled without the first.
        /// </summary>
        private void CheckSettings()
        {
            if (_Services.SecureContainer.GetData("Token") != string.Empty &&
                    _Services.SecureContainer.GetData("LastMonth") != string.Empty &&
                    _Services.SecureContainer.GetData("MonthToDate") != string.Empty)
            {
                _FirstButtonEnabled = true;
                if (_Services.SecureContainer.GetData("TradeConfirms") != string.Empty)
                {
                    _SecondButtonEnabled = true;
                }
                else
                {
                    _SecondButtonEnabled = false;
                }
            }
            else
            {
                _FirstButtonEnabled = false;
                _SecondButtonEnabled = false;
            }
        }

        /// <summary>
        /// A null stream means Download got a success response with no reference code. That case is
        /// reported as a failed download rather than as an empty result. Statements are appended to
        /// the caller's list.
        /// </summary>
        private void ProcessDownloadedData(List<Statement> statements, MemoryStream xmlStream, bool openPositionsSync, IImportDatabaseService dbServices, bool orderTypeAsTag, string accountID, bool orderReferenceAsTag, bool traderIDAsTag)
        {
            if(xmlStream != null)
            {
                InteractiveBrokersXMLReader reader = new InteractiveBrokersXMLReader(_Services);

                statements.AddRange(reader.Read(xmlStream, openPositionsSync, dbServices, orderTypeAsTag, accountID, orderReferenceAsTag, traderIDAsTag, false));
            }
            else
            {
                throw new ImportException(SR.UnableToDownloadStatement, SR.DownloadFailed);
            }
        }

        #region Download Data

        /// <summary>
        /// First, the token and query ID are sent. The reply carries a status, a reference code and
        /// the URL for the statement, which is then requested from that URL with the reference
        /// code. Returns a stream positioned at its start, or null when the first reply has no
        /// reference code.
        /// </summary>
        private System.IO.MemoryStream Download(string token, string queryID, bool debugMode, ImportContext services)
        {
            Uri baseUrl = new Uri("https://www.interactivebrokers.com/Universal/servlet/FlexStatementService.SendRequest?t=" + token + "&q=" + queryID + "&v=3");

            services.FeedbackService.AddStatusText(SR.GettingReferenceCode, PriraTor.Common.Feedback.MessageType.Information);

            HttpWebRequest webrequest = (HttpWebRequest)services.NetworkService.CreateWebRequest(baseUrl);
            webrequest.Accept = "application/xaml+xml, */*";
            webrequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0; SLCC1; .NET CLR 2.0.50727; .NET CLR 3.0.04506; .NET CLR 3.5.21022)";

            // The response is buffered in memory so it can be parsed more than once;
            // GetReferenceCode and GetUrl each rewind it.
            MemoryStream memStream = IBStream.ConvertToMemoryStream(webrequest.GetResponse().GetResponseStream());

            string errorMessage = string.Empty;
            string referenceCode = string.Empty;

            // In debug mode a copy of the raw reply is saved under the name "GetReferenceCode".
            if (debugMode)
            {
                MemoryStream copy = new MemoryStream();
                IBStream.CopyStream(memStream, copy);
                IBStream.Save(copy, "GetReferenceCode");
            }

            if (GetReferenceCode(memStream, out errorMessage, out referenceCode) == false)
            {
                // The broker's error text picks the exception type, and the first matching test
                // wins. A text starting with "Invalid" is therefore InvalidRequest even if it also
                // mentions heavy load.
                if (errorMessage.StartsWith("Invalid"))
                {
                    throw new IBException(errorMessage, IBException.Type.InvalidRequest);
                }
                else if (errorMessage.StartsWith("Statement is not available."))
                {
                    throw new IBException(errorMessage, IBException.Type.StatementNotAvailable);
                }
                else if (errorMessage.StartsWith("Statement is incomplete"))
                {
                    throw new IBException(errorMessage, IBException.Type.StatementIsIncomplete);
                }
                else if (errorMessage.Contains("heavy load"))
                {
                    throw new IBException(errorMessage, IBException.Type.HeavyLoad);
                }
                else if (errorMessage.Contains("is not ready"))
                {
                    throw new IBException(errorMessage, IBException.Type.StatementNotReady);
                }
                else
                {
                    throw new IBException(errorMessage, IBException.Type.Unknown);
                }
            }

            string url = GetUrl(memStream);

            if (url == "")
            {
                throw new IBException(SR.MissingURLField, IBException.Type.MissingUrlField);
            }

            // Waits three seconds after getting the reference code before the first statement
            // request.
            System.Threading.Thread.Sleep(3000);

            if (referenceCode != string.Empty)
            {
                // At most three statement requests are made. After the first failure it waits
                // count × 10 seconds (10 s), after the second 20 s. The third failure throws
                // StatementGenerationInProgress with the last broker message, so about 3 + 10 + 20
                // = 33 seconds pass in waits before giving up.
                int count = 0;
                while (true)
                {
                    count++;

                    // The last out argument receives the broker's error text when the statement is
                    // not yet available.
                    MemoryStream stream = DownloadStatement(services, referenceCode, memStream, url, token, debugMode, out errorMessage);

                    if (stream != null)
                    {
                        return stream;
                    }

                    if (count >= 3)
                    {
                        services.FeedbackService.AddStatusText("<href=\"https://www.support.example/interactive-brokers-import-issues-fixes/\">To read more about the issue click here</href>", MessageType.Information);

                        throw new IBException(errorMessage, IBException.Type.StatementGenerationInProgress);
                    }
                    else
                    {
                        services.FeedbackService.AddStatusText(SR.DownloadFailed, MessageType.Warning);
                        services.FeedbackService.AddStatusText(SR.MessageFromIB + ":", MessageType.Warning);
                        services.FeedbackService.AddStatusText(errorMessage, MessageType.Warning);
                        services.FeedbackService.AddStatusText(string.Format(SR.WaitingSeconds, (count * 10)), MessageType.Information);
                        Thread.Sleep((count * 10000));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the statement rewound to its start when GetReferenceCode reports success.
        /// Otherwise it returns null and puts the broker's error text in outReferenceCode. The
        /// memStream argument is overwritten by the new response and never read.
        /// </summary>
        private System.IO.MemoryStream DownloadStatement(ImportContext services, string referenceCode, MemoryStream memStream, string url, string token, bool debugMode, out string outReferenceCode)
        {
            services.FeedbackService.AddStatusText(string.Format(SR.DownloadingStatement, (services.DatabaseService.GetAccountID())), MessageType.Information);

            HttpWebRequest webrequest = (HttpWebRequest)services.NetworkService.CreateWebRequest(new Uri(url + "?q=" + referenceCode + "&t=" + token + "&v=3"));
            webrequest.Accept = "application/xaml+xml, */*";
            webrequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0; SLCC1; .NET CLR 2.0.50727; .NET CLR 3.0.04506; .NET CLR 3.5.21022)";

            memStream = IBStream.ConvertToMemoryStream(webrequest.GetResponse().GetResponseStream());


            if (debugMode)
            {
                MemoryStream copy = new MemoryStream();
                IBStream.CopyStream(memStream, copy);
                IBStream.Save(copy, "Statement");
            }

            string errorMessage = string.Empty;
            // The statement response gets the same Status/ErrorMessage scan as the first reply. On
            // success, outReferenceCode holds whatever ReferenceCode element the statement has,
            // and Download ignores it.
            if (GetReferenceCode(memStream, out errorMessage, out outReferenceCode))
            {
                memStream.Seek(0, SeekOrigin.Begin);
                services.FeedbackService.AddStatusText(SR.DownloadComplete, MessageType.Information);
                return memStream;
            }
            else
            {
                outReferenceCode = errorMessage;
                return null;
            }
        }

        #region XML Parsing

        /// <summary>
        /// Scans the whole document and returns false when the Status text is "Fail" or any
        /// ErrorMessage element has text. Each element is read by stepping once into its text node,
        /// so empty elements leave the outputs unchanged. Later elements overwrite earlier ones, so
        /// a Status after an ErrorMessage sets the result again.
        /// </summary>
        private bool GetReferenceCode(MemoryStream memStream, out string errorMessage, out string referenceCode)
        {
            bool responseComplete = true;
            errorMessage = "";
            referenceCode = "";

            try
            {
                memStream.Seek(0, SeekOrigin.Begin);

                XmlTextReader xmlReader = new XmlTextReader(memStream);
                // With XmlResolver null, the reader does not resolve external resources such as a
                // DTD.
                xmlReader.XmlResolver = null;

                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (xmlReader.Name == "Status")
                        {
                            xmlReader.Read();    // Read the start element.

                            if (xmlReader.NodeType == XmlNodeType.Text)
                            {
                                responseComplete = xmlReader.Value != "Fail";
                            }
                        }

                        if (xmlReader.Name == "ReferenceCode")
                        {
                            xmlReader.Read();    // Read the start element.

                            if (xmlReader.NodeType == XmlNodeType.Text)
                            {
                                referenceCode = xmlReader.Value;
                            }
                        }

                        if (xmlReader.Name == "ErrorMessage")
                        {
                            xmlReader.Read();    // Read the start element.

                            if (xmlReader.NodeType == XmlNodeType.Text)
                            {
                                errorMessage = xmlReader.Value;
                                responseComplete = false;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any parsing failure is classified by the raw text. A body containing "500 ERROR"
                // becomes InvalidRequest, and anything else becomes ParseError.
                if (IBStream.ConvertToString(memStream).Contains("500 ERROR"))
                {
                    throw new IBException("500 ERROR!", IBException.Type.InvalidRequest);
                }
                else
                {
                    throw new IBException(SR.UnableToParse, IBException.Type.ParseError);
                }
            }

            return responseComplete;
        }

        /// <summary>
        /// Returns the text of the last non-empty Url element, or an empty string when there is
        /// none; Download turns an empty string into MissingUrlField. Parse errors are not caught
        /// here.
        /// </summary>
        private string GetUrl(MemoryStream memStream)
        {
            memStream.Seek(0, SeekOrigin.Begin);

            XmlTextReader xmlReader = new XmlTextReader(memStream);
            xmlReader.XmlResolver = null;

            string url = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == "Url")
                    {
                        xmlReader.Read();    // Read the start element.

                        if (xmlReader.NodeType == XmlNodeType.Text)
                        {
                            url = xmlReader.Value;
                        }
                    }
                }
            }

            return url;
        }

        #endregion

        #endregion
    }

}
