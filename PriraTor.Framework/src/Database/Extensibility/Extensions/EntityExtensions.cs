/*
 * In-memory models that AutoMapperService fills from the stored entities (CashTransaction, Setting, TaxCurrencyRate),
 * written from their callers; like FilterExt they are keyed by the ID given to the constructor.
 */
using System;
using System.IO;
using System.Text;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Database.Extensibility.Extensions
{
    /// <summary>
    /// The ID is set only through the constructor, so a mapped object keeps the key it was created
    /// with.
    /// </summary>
    public class CashTransactionExt : ICashTransaction
    {
        public CashTransactionExt(long id) { ID = id; }

        public long ID { get; private set; }
        public long AccountID { get; set; }
        public long? BindOpenTradeID { get; set; }
        public long? BindSplitPositionID { get; set; }
        public DateTime Date { get; set; }
        public DateTime? ReportDate { get; set; }
        public string Description { get; set; }
        public decimal ExchangeRate { get; set; }
        public string ISOCurrencySymbol { get; set; }
        public bool Temporary { get; set; }
        public string TransactionID { get; set; }
        public CashTransactionType Type { get; set; }
        public decimal Value { get; set; }
        /// <summary>
        /// Computed on each read and never stored: a Value of 100 at ExchangeRate 1.1 gives 110.
        /// </summary>
        public decimal ValueInBase { get { return Value * ExchangeRate; } }

        public void Delete() { throw new NotImplementedException(); }
        public void Update() { throw new NotImplementedException(); }
    }

    public class SettingExt
    {
        public SettingExt(long id) { ID = id; }

        public long ID { get; private set; }
        public string Name { get; set; }
        public byte[] Value { get; set; }

        /// <summary>
        /// Null passes through in both directions. On write, every character outside ASCII becomes
        /// '?', so such text does not come back unchanged.
        /// </summary>
        public string ValueAsAsciiString
        {
            get { return Value == null ? null : Encoding.ASCII.GetString(Value); }
            set { Value = value == null ? null : Encoding.ASCII.GetBytes(value); }
        }

        public Stream ValueAsStream
        {
            // Each read wraps the current byte array in a new stream at position 0.
            get { return new MemoryStream(Value); }
            // The source stream is rewound before copying, so its whole content is stored wherever
            // the caller left its position. This needs a seekable stream, and the stream is not
            // disposed here.
            set { using (var mem = new MemoryStream()) { value.Position = 0; value.CopyTo(mem); Value = mem.ToArray(); } }
        }
    }

    /// <summary>
    /// Value and ReciprocalValue are both stored as given; neither is computed from the other here.
    /// </summary>
    public class TaxCurrencyRateExt
    {
        public TaxCurrencyRateExt(long id) { ID = id; }

        public long ID { get; private set; }
        public DateTime Date { get; set; }
        public string CurrencyFrom { get; set; }
        public string CurrencyTo { get; set; }
        public decimal Value { get; set; }
        public decimal ReciprocalValue { get; set; }
    }
}
