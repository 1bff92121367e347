/*
 * Imports trades, instrument prices and cash movements from a remote brokerage web service into
 * Statement objects for the host application. DoImport shows a credentials form on the UI thread
 * and calls Connect, which posts a login and stores the returned session id. DoImport then posts
 * two more requests that reuse that id, one for trades and one for cash movements. The trade XML
 * is read in two passes: the first fills the shared _Instruments map from ep elements, and the
 * second builds trades that look instruments up in that map. Cash elements are then added to the
 * same statement, which is returned only if every step succeeded.
 */
using System;
using System.IO;
using System.Globalization;
using System.Net;
using System.Windows.Forms;
using System.Xml;

using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

using PriraTor.Common;
using PriraTor.Common.Feedback;

using System.Text;
using System.Collections.Generic;

namespace RandomCapital
{
    /// <summary>
    /// Plugin that the host drives through IImportPlugin; only the first import button is offered,
    /// and there is no setup dialog.
    /// </summary>
    public class RandomImporter : IImportPlugin
    {
        /// <summary>
        /// Each bracketed token is replaced by string Replace before posting; the result is sent as
        /// an ASCII form body.
        /// </summary>
        private static string _LoginTemplate = "username=[username]&passwd=[passwd]&ip_check=2&cmd=login&x=0&y=0";
        private static string _FORGTemplate = "cmd=FORG&xls_export=0&sessionid=[sessionId]&fromdate=[fromDate]&todate=[toDate]&raz=-1";
        private static string _PFORTemplate = "cmd=PFOR&xls_export=0&sessionid=[sessionId]&fromdate=[fromDate]&todate=[toDate]&raz=-1";
        /// <summary>
        /// Every request, including the login, is posted to this single endpoint; the cmd field in
        /// the body picks the operation.
        /// </summary>
        private static string _Url = @"https://netboon.randomcapital.hu";
        /// <summary>
        /// Key under which the last username is kept in the secure container, so it can prefill the
        /// form next time.
        /// </summary>
        private static readonly String _UserNameToken = "RND_USERNAME";

        /// <summary>
        /// Keyed by the raz attribute of ep elements. ParseInstrument fills it and ParseTransaction
        /// reads it. It is never cleared, so entries stay across imports on the same plugin
        /// instance.
        /// </summary>
        private Dictionary<string, InstrumentBase> _Instruments = new Dictionary<string, InstrumentBase>();

        private ImportContext _Services;
        /// <summary>
        /// Set by Connect from the main element's sessionid attribute and inserted into both
        /// download requests, so Connect must run before either download.
        /// </summary>
        private string _SessionID;

        /// <summary>
        /// LCID 1033 is en-US; it makes decimal parsing expect a '.' separator and keeps ParseExact
        /// independent of the machine's culture.
        /// </summary>
        private System.Globalization.CultureInfo _CultureUS = new System.Globalization.CultureInfo(1033);

        #region IImportPlugin Members

        /// <summary>
        /// DoImport overwrites this context again with its own argument, so the later value is the
        /// one in use.
        /// </summary>
        public void Initialize(ImportContext services)
        {
            _Services = services;
        }

        public void Destruct()
        {
        }

        public string ShortDescription
        {
            get { return "Random Capital"; }
        }

        public string ID
        {
            get { return "Random_Capital"; }
        }

        public string FirstButtonText
        {
            get { return "Random Capital"; }
        }

        /// <summary>
        /// Throws because SecondButtonEnabled is false.
        /// </summary>
        public string SecondButtonText
        {
            get { throw new NotSupportedException(); }
        }

        public string ThirdButtonText
        {
            get { throw new NotSupportedException(); }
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

        /// <summary>
        /// Not supported, matching HasSetup returning false.
        /// </summary>
        public void ShowSetup()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// All work happens inside the delegate passed to MarshallToUIThread, which fills the
        /// statements list. The list stays empty if the dialog is cancelled, the login fails or any
        /// step throws.
        /// </summary>
        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            _Services = services;

            List<Statement> statements = new List<Statement>();

            // Used only to preset the date shown in the form.
            DateTime lastImportDate = services.DatabaseService.GetLastImportDate();

            _Services.FeedbackService.MarshallToUIThread(
                delegate
                {
                    using (UserDataXtraForm xtraForm = new UserDataXtraForm(lastImportDate))
                    {
                        // Only the username is prefilled; the password is never stored.
                        xtraForm.UserName = _Services.SecureContainer.GetData(_UserNameToken);

                        if (xtraForm.ShowDialog() == DialogResult.OK)
                        {
                            // Saved before any login attempt, so it is kept even if the login then
                            // fails.
                            _Services.SecureContainer.AddData(_UserNameToken, xtraForm.UserName);

                            // Any network, XML or parse exception is reported as a status message,
                            // and the partly built statement is dropped.
                            try
                            {
                                Statement statement = new Statement();

                                // A false result was already reported inside Connect, so nothing
                                // more is shown here.
                                if (Connect(xtraForm.UserName, xtraForm.Password))
                                {
                                    // Trades start from the date chosen in the form. ProcessFORG
                                    // must finish its instrument pass before it parses
                                    // transactions.
                                    string dataFORG = DownloadFORG(xtraForm.Date);
                                    ProcessFORG(statement, dataFORG);

                                    // Cash movements always start from a fixed date, whatever date
                                    // the user chose.
                                    string dataPFOR = DownloadPFOR(new DateTime(2010, 1, 1));
                                    ProcessPFOR(statement, dataPFOR);

                                    statement.EndDate = DateTime.Now;

                                    statements.Add(statement);
                                }
                            }
                            catch (Exception ex)
                            {
                                _Services.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
                            }
                        }
                    }
                });

            return statements;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Posts the login form and scans the reply XML. The first main or error element decides
        /// the result, and all other elements are skipped. If neither element appears, it returns
        /// false without any status message.
        /// </summary>
        private bool Connect(string username, string password)
        {
            using (WebClient client = _Services.NetworkService.CreateWebClient())
            {
                // URL-encoding keeps '&' or '=' in a username or password from splitting the form
                // fields, and it leaves only ASCII characters, so the ASCII encoding below loses
                // nothing.
                string postData = _LoginTemplate.Replace("[username]", WebUtility.UrlEncode(username));
                postData = postData.Replace("[passwd]", WebUtility.UrlEncode(password));

                byte[] data = client.UploadData(_Url, "POST", Encoding.ASCII.GetBytes(postData));

                using (XmlReader reader = XmlReader.Create(new StringReader(Encoding.UTF8.GetString(data))))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "main":
                                    _SessionID = reader.GetAttribute("sessionid");
                                    return true;
                                case "error":
                                    _Services.FeedbackService.AddStatusText("Unable to login to Random Capital", MessageType.Error);
                                    // Shows the server's errorDesc attribute as a second status
                                    // line after the generic message.
                                    _Services.FeedbackService.AddStatusText(reader.GetAttribute("errorDesc"), MessageType.Error);
                                    return false;
                            }
                        }
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Requests trades from startDate to today. Both dates are written as eight digits (year,
        /// month, day), and the reply body is decoded as UTF-8.
        /// </summary>
        private string DownloadFORG(DateTime startDate)
        {
            using (WebClient client = _Services.NetworkService.CreateWebClient())
            {
                string postData = _FORGTemplate.Replace("[sessionId]", _SessionID);
                postData = postData.Replace("[fromDate]", startDate.ToString("yyyyMMdd"));
                postData = postData.Replace("[toDate]", DateTime.Now.ToString("yyyyMMdd"));
                byte[] data = client.UploadData(_Url, "POST", Encoding.ASCII.GetBytes(postData));

                return Encoding.UTF8.GetString(data);
            }
        }

        /// <summary>
        /// Same request shape as DownloadFORG, but with the PFOR command, and returns the cash
        /// movement XML.
        /// </summary>
        private string DownloadPFOR(DateTime startDate)
        {
            using (WebClient client = _Services.NetworkService.CreateWebClient())
            {
                string postData = _PFORTemplate.Replace("[sessionId]", _SessionID);
                postData = postData.Replace("[fromDate]", startDate.ToString("yyyyMMdd"));
                postData = postData.Replace("[toDate]", DateTime.Now.ToString("yyyyMMdd"));
                byte[] data = client.UploadData(_Url, "POST", Encoding.ASCII.GetBytes(postData));

                return Encoding.UTF8.GetString(data);
            }
        }

        /// <summary>
        /// Streams the cash XML and hands each penzforgelement element to ParseCashTransaction. The
        /// reader stays on that element, so its attributes are readable there.
        /// </summary>
        private void ProcessPFOR(Statement statement, string xmlData)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlData)))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        String name = reader.Name;
                        if (name == "penzforgelement")
                        {
                            ParseCashTransaction(reader, statement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one HUF cash transaction with quantity 1 from the element's fizdate, tip, rizsa
        /// and ossz attributes.
        /// </summary>
        private void ParseCashTransaction(XmlReader reader, Statement statement)
        {
            decimal quantity = 1;

            var postingDate = DateTime.ParseExact(reader.GetAttribute("fizdate"), "yyyyMMdd", _CultureUS);
            var type = reader.GetAttribute("tip");
            var description = reader.GetAttribute("rizsa");
            var amount = decimal.Parse(reader.GetAttribute("ossz"), _CultureUS);

            Statement.CashTransaction ct;

            switch (type)
            {

                // For tip "1" the substrings are checked in order: a description containing both
                // "osztal" and "utal" becomes Dividend. A tip "1" element without rizsa makes
                // Contains throw, which ends the whole import through the catch in DoImport.
                case "1":
                    if (description.Contains("osztal"))
                    {
                        ct = new Statement.CashTransaction(postingDate, amount, CashTransactionType.Dividend, description, "HUF", quantity);
                    }
                    else if (description.Contains("utal"))
                    {
                        ct = new Statement.CashTransaction(postingDate, amount, CashTransactionType.DepositWithdrawal, description, "HUF", quantity);
                    }
                    else
                    {
                        ct = new Statement.CashTransaction(postingDate, amount, CashTransactionType.Other, description, "HUF", quantity);
                    }
                    break;
                case "512":
                    ct = new Statement.CashTransaction(postingDate, amount, CashTransactionType.Other, description, "HUF", quantity);
                    break;
                // Any tip other than "1" or "512" is skipped and nothing is added.
                default:
                    return;
            }
            statement.CashTransactions.Add(ct);
        }

        /// <summary>
        /// Reads the same XML twice. The first pass registers every ep instrument, and the second
        /// pass parses transactions, so a transaction can refer to an instrument that appears later
        /// in the document.
        /// </summary>
        private void ProcessFORG(Statement statement, string xmlData)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlData)))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        String name = reader.Name;
                        if (name == "ep")
                        {
                            ParseInstrument(reader, statement);
                        }
                    }
                }
            }

            // Holds the raz of the latest forgpapir element seen, and it is passed with every
            // following forgalomelement.
            string id = string.Empty;
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlData)))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "forgpapir":
                                id = reader.GetAttribute("raz");
                                break;
                            case "forgalomelement":
                                ParseTransaction(reader, statement, id);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns one forgalomelement into a Trade. The raz attribute must match an instrument from
        /// the first pass, or the dictionary lookup throws and the import ends.
        /// </summary>
        private DateTime ParseTransaction(XmlReader reader, Statement statement, String id)
        {
            string instrumentId = reader.GetAttribute("raz");
            string vege = reader.GetAttribute("ve");
            InstrumentBase instrument = _Instruments[instrumentId];
            decimal quantity = decimal.Parse(reader.GetAttribute("jut"), _CultureUS);
            decimal price = decimal.Parse(reader.GetAttribute("arf"), _CultureUS);
            decimal value = decimal.Parse(reader.GetAttribute("db"), _CultureUS);
            // When ve is "1" the db value is negated, so db "10" becomes -10; any other ve keeps
            // it positive.
            if (vege == "1")
            {
                value = -value;
            }

            // kotido must be exactly 14 digits (year, month, day, hour, minute, second), or
            // ParseExact throws.
            DateTime tradeDate = DateTime.ParseExact(reader.GetAttribute("kotido"), "yyyyMMddHHmmss", _CultureUS);
            string commissionTicket = reader.GetAttribute("mgbsz");
            // Built by string concatenation, so tradeDate and the decimals are formatted with the
            // machine's current culture, and the same trade can yield different ids on different
            // machines.
            string dealId = (commissionTicket) + tradeDate + price + value + quantity;

            var trade = new Statement.Trade(tradeDate,
                                        instrument.Ticker, ///Symbol
                                        instrument.Name, //Description
                                        value, //TradeValue
                                        instrument.Multiplier, //Multiplier
                                        price, //Price
                                         "HUF", //Currency
                                        instrument.Type, //InstrumentType
                                         "BET", //Side
                                        quantity, //Quantity
                                        commissionTicket, //Commission_Parent_Id
                                        instrument.ExpirationDate, //Expiration_Date
                                        dealId);

            statement.Trades.Add(trade);
            return tradeDate;
        }

        /// <summary>
        /// Creates an InstrumentBase from an ep element, registers it by raz, and adds a closing
        /// price entry when one is given.
        /// </summary>
        private void ParseInstrument(XmlReader reader, Statement statement)
        {
            DateTime expiryDate = DateTime.MaxValue;
            InstrumentType type = InstrumentType.Stock;

            string category = reader.GetAttribute("categoryaz");
            // categoryaz "1" maps to Stock, "3" to Forex and "4" to Future; any other value, or a
            // missing one, keeps the Stock default.
            switch (category)
            {
                case "1":
                    type = InstrumentType.Stock;
                    break;
                case "3":
                    type = InstrumentType.Forex;
                    break;
                case "4":
                    type = InstrumentType.Future;
                    break;
                default:
                    break;
            }

            string expiration = reader.GetAttribute("lejarat");
            // The literal text "NULL" means no expiry, so the date stays DateTime.MaxValue. A
            // missing attribute is not "NULL" and reaches ParseExact as null, which throws.
            if (expiration != "NULL")
            {
                expiryDate = DateTime.ParseExact(expiration, "yyyyMMdd", _CultureUS);
            }

            InstrumentBase instrument = new InstrumentBase
            {
                Ticker = reader.GetAttribute("rkaz"),
                Name = reader.GetAttribute("rnev"),
                Multiplier = decimal.Parse(reader.GetAttribute("kontrszorzo"), _CultureUS),
                Type = type,
                ExpirationDate = expiryDate,
                Currency = "HUF",
            };

            // The indexer overwrites an earlier instrument with the same raz instead of throwing
            // as Add would, so the last definition wins.
            _Instruments[reader.GetAttribute("raz")] = instrument;

            // zaroar must be present and parseable here even when it will be ignored.
            decimal closingPrice = decimal.Parse(reader.GetAttribute("zaroar"), _CultureUS);

            // A zero closing price adds no price entry. Any other value is recorded with the
            // current time as its date.
            if (closingPrice != decimal.Zero)
            {
                Statement.InstrumentPrice instrumentPrice = new Statement.InstrumentPrice(DateTime.Now,
                                                                                        instrument.Ticker, //Ticker
                                                                                        instrument.Name, //Description
                                                                                        instrument.Multiplier, //Multiplier
                                                                                        instrument.Currency, //Currency
                                                                                        instrument.Type, //InstrumentType
                                                                                        instrument.ExpirationDate, //ExpirationDate
                                                                                        OptionType.Unknown, //OptionType
                                                                                        decimal.Zero, //StrikePrice
                                                                                        "", //UnderlyingSymbol
                                                                                        closingPrice, //ClosingPrice
                                                                                        decimal.One,
                                                                                        instrument.UnderlyingSymbol
                                                                                        );
                statement.InstrumentPrices.Add(instrumentPrice);
            }
        }

        #endregion
    }
}
