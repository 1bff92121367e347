/*
 * Maps the German-named XML statement onto classes for XmlSerializer: a root with a report date
 * attribute and repeated Transaction elements. Every transaction field is kept as a string, so
 * number and date parsing happens in the importer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ExcelBasedImporters.NanoTrader
{
    [XmlRoot(ElementName = "Kontoauszug")]  // for "statement"
    public class XmlStatement
    {
        /// <summary>
        /// Putting XmlElement on a list maps each Transaction child directly under the root, with
        /// no wrapping element.
        /// </summary>
        [XmlElement(ElementName = "Transaction")]
        public List<Transaction> Transactions { get; set; }

        [XmlAttribute(AttributeName = "ReportDate")]
        public string ReportDate { get; set; }
    }

    [XmlRoot(ElementName = "Transaction")]
    public class Transaction
    {
        [XmlElement(ElementName = "Schlussdatum")] // for "close date"
        public string Date { get; set; }

        [XmlElement(ElementName = "Details")]
        public string Details { get; set; }

        /// <summary>
        /// The importer classifies rows by which of CloseID and OpenID are blank: neither, both, or
        /// only one.
        /// </summary>
        [XmlElement(ElementName = "SchließendeSeriennr")] // Closing ID
        public string CloseID { get; set; }

        [XmlElement(ElementName = "EröffnendeSeriennr")] // Opening ID
        public string OpenID { get; set; }

        [XmlElement(ElementName = "Aktion")] // Action (Buy,Sell)
        public string Action { get; set; }

        [XmlElement(ElementName = "GeschlossenDurch")] // if opened this is close ID [or vice versa]
        public string ClosedBy { get; set; }

        /// <summary>
        /// A missing element leaves its property null, while an empty element gives an empty
        /// string.
        /// </summary>
        [XmlElement(ElementName = "Menge")] // Quantity
        public string Quantity { get; set; }

        [XmlElement(ElementName = "VerbleibendeMenge")] // Remaining quantity
        public string RemainingQuantity { get; set; }

        [XmlElement(ElementName = "OpenPreis")]
        public string OpenPrice { get; set; }

        [XmlElement(ElementName = "SchließenSiePreis")] // Close Price
        public string ClosePrice { get; set; }

        [XmlElement(ElementName = "AccountCcy")]
        public string AccountCcy { get; set; }

        [XmlElement(ElementName = "GewinnVerlust")] // Profit and Loss
        public string PnL { get; set; }

        [XmlElement(ElementName = "ConvertRate")]
        public string ConvertRate { get; set; }

        [XmlElement(ElementName = "TradeCcy")]
        public string TradeCcy { get; set; }

        [XmlElement(ElementName = "TradeProfitLoss")] // Profit and Loss
        public string TradeProfitLoss { get; set; }
    }
}
