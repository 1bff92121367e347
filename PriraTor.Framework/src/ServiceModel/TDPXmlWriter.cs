/*
 * Serializes the journal into one indented XML document rooted at MelbeLio, and reports
 * progress through the UI feedback service as it goes. WriteDatabase is the only entry point. It
 * writes the root and a schema version attribute, then calls one section writer per collection in
 * a fixed order. Each section opens its own list element and writes one child element per stored
 * object, with the object's fields as attributes. Numbers and dates are formatted with a fixed
 * culture, so the output does not depend on the machine's regional settings. The caller supplies
 * the XmlTextWriter, but this class disposes it.
 */
using System.Linq;
using System.Xml;
using System.Globalization;

namespace PriraTor.ServiceModel
{

    public class TDPXmlWriter
        : System.IDisposable
    {

        #region Fields

        /// <summary>
        /// Receives every write; this instance owns it from construction on, because Dispose
        /// disposes it.
        /// </summary>
        private readonly XmlTextWriter m_xmlWriter;
        /// <summary>
        /// Despite its name, this is the fixed en-US culture, not CultureInfo.InvariantCulture; it
        /// uses a period as the decimal separator, so 1234.5 is written as 1234.5 even on a machine
        /// whose culture would write 1234,5.
        /// </summary>
        private readonly CultureInfo m_invariantCulture = new CultureInfo("en-US");

        #endregion Fields


        #region Constructors

        public TDPXmlWriter(XmlTextWriter xmlTextWriter)
        {
            m_xmlWriter = xmlTextWriter;
        }

        #endregion Constructors


        #region Methods

        /// <summary>
        /// Writes the whole document in one pass; the section writers cannot be called on their
        /// own, because each assumes the root element is already open.
        /// </summary>
        public void WriteDatabase()
        {
            try
            {
                m_xmlWriter.Formatting = Formatting.Indented;
                m_xmlWriter.WriteStartDocument();
                m_xmlWriter.WriteStartElement("MelbeLio");

                // Progress has its own try/finally so EndProgress runs even if a section throws;
                // the root is then left unclosed, but the outer finally still flushes whatever was
                // written.
                try
                {
                    ServiceContext.Current.UIFeedbackService.StartProgress();

                    // Must be the first write after the root starts, because attributes can only
                    // be added to an element before its first child element.
                    WriteStartAttribute("schemaVersion", "1.0.910.0");
                    // Each step is reported as N of 10 before its section runs, so the count shown
                    // names the section about to be written.
                    ServiceContext.Current.UIFeedbackService.ReportProgress("Trades", 10, 1);
                    WriteTrades();
                    ServiceContext.Current.UIFeedbackService.ReportProgress("Total Equity", 10, 2);
                    WriteTotalEquities();
                    ServiceContext.Current.UIFeedbackService.ReportProgress("Conversion Rate", 10, 3);
                    WriteConversionRates();
                    ServiceContext.Current.UIFeedbackService.ReportProgress("Cash Transactions", 10, 4);
                    WriteCashTransactions();
                    ServiceContext.Current.UIFeedbackService.ReportProgress("Prices", 10, 5);
                    WritePrices();
                    ServiceContext.Current.UIFeedbackService.ReportProgress("Orders", 10, 6);
                    WriteOrders();
                    ServiceContext.Current.UIFeedbackService.ReportProgress("Secure Data", 10, 7);
                    WriteSecureData();
                    ServiceContext.Current.UIFeedbackService.ReportProgress("Import Info", 10, 8);
                    WriteImportInfo();
                    ServiceContext.Current.UIFeedbackService.ReportProgress("Done", 10, 10);
                }
                finally
                {
                    ServiceContext.Current.UIFeedbackService.EndProgress();
                }

                // Closes the root; this is reached only when every section has finished without
                // throwing.
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndDocument();
            }
            finally
            {
                // Pushes buffered output to the underlying stream whether or not writing failed;
                // the writer itself stays open until Dispose.
                m_xmlWriter.Flush();
            }
        }

        /// <summary>
        /// Writes a complete attribute (start, escaped value, end) on the element that is currently
        /// open, although the name suggests only the start.
        /// </summary>
        private void WriteStartAttribute(string attribute, string value)
        {
            m_xmlWriter.WriteStartAttribute(attribute);
            m_xmlWriter.WriteString(value);
            m_xmlWriter.WriteEndAttribute();
        }

        private void WriteTrades()
        {
            m_xmlWriter.WriteStartElement("Trades");

            foreach (ObjectModel.Trade trade in ObjectModel.Trade.GetAll())
            {
                m_xmlWriter.WriteStartElement("Trade");

                // Instrument fields become attributes of the Trade element itself, not a nested
                // element.
                WriteInstrument(trade.Instrument);
                WriteStartAttribute("Exchange", trade.Exchange);
                WriteStartAttribute("CommissionInOriginal", trade.Commission.ToString(m_invariantCulture));
                WriteStartAttribute("OriginalPrice", trade.Price.ToString(m_invariantCulture));
                WriteStartAttribute("Shares", trade.Shares.ToString(m_invariantCulture));
                // Tag names are joined with semicolons, e.g. tags Swing and Breakout become
                // "Swing;Breakout".
                WriteStartAttribute("Tags", string.Join(";", trade.Tags.Select(e => e.Name).ToArray()));
                WriteStartAttribute("OpenTransactionID", trade.TransactionID);
                // This child element must come after every attribute: once it starts, no more
                // attributes can be added to Trade, so any new attribute belongs above this call.
                WriteScreenShoots(trade);

                m_xmlWriter.WriteEndElement();
            }

            m_xmlWriter.WriteEndElement();
        }

        private void WriteScreenShoots(ObjectModel.Trade trade)
        {
            m_xmlWriter.WriteStartElement("Screenshots");

            m_xmlWriter.WriteEndElement();
        }

        private void WritePrices()
        {
            m_xmlWriter.WriteStartElement("Prices");

            m_xmlWriter.WriteEndElement();
        }

        private void WriteOrders()
        {
            m_xmlWriter.WriteStartElement("Orders");

            foreach (PriraTor.ObjectModel.Order order in ObjectModel.Order.GetAll())
            {
                m_xmlWriter.WriteStartElement("Order");

                WriteStartAttribute("Price", order.Price.ToString(m_invariantCulture));
                // Expiration and the bound trade are optional; when the value is null the
                // attribute is left out rather than written empty.
                if (order.ExpirationDate != null)
                    WriteStartAttribute("OrderExpirationDate", order.ExpirationDate.Value.ToString("s", m_invariantCulture));
                // Enum values are written by their name through ToString, not as numbers.
                WriteStartAttribute("OrderType", order.OrderType.ToString());
                if (order.BindOpenTradeID != null)
                    WriteStartAttribute("BindOpenTradeID", order.BindOpenTradeID.Value.ToString());

                m_xmlWriter.WriteEndElement();
            }

            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes only attributes and opens no element, so the caller must have an element open
        /// that has no content written yet.
        /// </summary>
        private void WriteInstrument(PriraTor.ObjectModel.Instrument instrument)
        {
            WriteStartAttribute("Ticker", instrument.Ticker);
            WriteStartAttribute("Name", instrument.Description);
            WriteStartAttribute("Multiplier", instrument.Multiplier.ToString(m_invariantCulture));
            WriteStartAttribute("Currency", instrument.ISOCurrencySymbol);
            WriteStartAttribute("Type", instrument.Type.ToString());
            WriteStartAttribute("OptType", instrument.OptType.ToString());
            // The attribute is left out for instruments without an expiration, while Strike is
            // always written.
            if (instrument.ExpirationDate.HasValue)
                WriteStartAttribute("ExpirationDate", instrument.ExpirationDate.Value.ToString("s", m_invariantCulture));
            WriteStartAttribute("Strike", instrument.Strike.ToString(m_invariantCulture));
        }

        private void WriteTotalEquities()
        {
            m_xmlWriter.WriteStartElement("TotalEquityList");

            foreach (ObjectModel.Equity e in ObjectModel.Equity.GetAll())
            {
                WriteTotalEquity(e);
            }

            m_xmlWriter.WriteEndElement();
        }

        private void WriteTotalEquity(ObjectModel.Equity equity)
        {
            m_xmlWriter.WriteStartElement("TotalEquity");
            // The "s" sortable pattern writes the date as yyyy-MM-ddTHH:mm:ss, which is the same
            // in every culture.
            WriteStartAttribute("Date", equity.Date.ToString("s", m_invariantCulture));
            WriteStartAttribute("Value", equity.Value.ToString(m_invariantCulture));
            m_xmlWriter.WriteEndElement();
        }

        private void WriteSecureData()
        {
            m_xmlWriter.WriteStartElement("SecureContainer");

            foreach (var secureData in ObjectModel.SecureData.GetAll())
            {
                WriteSecureData(secureData);
            }

            m_xmlWriter.WriteEndElement();
        }

        private void WriteSecureData(Database.Extensibility.Model.ISecureData secureData)
        {
            m_xmlWriter.WriteStartElement("SecureData");
            WriteStartAttribute("Key", secureData.Name);
            // Writes the value in its stored encrypted form; nothing in this class decrypts it.
            WriteStartAttribute("Value", secureData.EncryptedValue);
            m_xmlWriter.WriteEndElement();
        }

        private void WriteImportInfo()
        {
            m_xmlWriter.WriteStartElement("Import");

            m_xmlWriter.WriteEndElement();
        }

        private void WriteConversionRates()
        {
            m_xmlWriter.WriteStartElement("ConversionRateList");

            foreach (var conversionRate in ObjectModel.CurrencyRate.GetAll())
            {
                WriteConversionRate(conversionRate);
            }

            m_xmlWriter.WriteEndElement();
        }

        private void WriteConversionRate(Database.Extensibility.Model.ICurrencyRate conversionRate)
        {
            m_xmlWriter.WriteStartElement("ConversionRate");
            WriteStartAttribute("Currency", conversionRate.ISOCurrencySymbol);
            WriteStartAttribute("Date", conversionRate.Date.ToString("s", m_invariantCulture));
            WriteStartAttribute("Value", conversionRate.Value.ToString(m_invariantCulture));
            m_xmlWriter.WriteEndElement();
        }

        private void WriteCashTransactions()
        {
            m_xmlWriter.WriteStartElement("CashTransactions");

            foreach (var cashTransaction in ObjectModel.CashTransaction.GetAll())
            {
                WriteCashTransaction(cashTransaction);
            }

            m_xmlWriter.WriteEndElement();
        }

        private void WriteCashTransaction(Database.Extensibility.Model.ICashTransaction cashTransaction)
        {
            m_xmlWriter.WriteStartElement("CashTransaction");

            WriteStartAttribute("Date", cashTransaction.Date.ToString("s", m_invariantCulture));
            WriteStartAttribute("Description", cashTransaction.Description.ToString());
            WriteStartAttribute("Value", cashTransaction.Value.ToString(m_invariantCulture));
            WriteStartAttribute("Type", cashTransaction.Type.ToString());

            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Disposes the writer the caller supplied, which closes its output; the writer must not be
        /// used after this.
        /// </summary>
        public void Dispose()
        {
            ((System.IDisposable)m_xmlWriter).Dispose();
        }

        #endregion Methods

    }
}
