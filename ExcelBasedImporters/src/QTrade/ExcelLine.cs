// A transferred-in position read from a QTrade statement, shown in TransferInForm; written from its callers in QTradeImporter.
using System;

namespace ExcelBasedImporters.QTrade
{
    public class ExcelLine
    {
        public DateTime Entry { get; set; }
        public string Symbol { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Commission { get; set; }
        public string TransactionID { get; set; }
    }
}
