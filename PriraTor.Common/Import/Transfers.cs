// Security transfers found in an imported statement, as the import and the transfers form handle them
// (PriraTor.Common.Import), written from the callers.
using System;

namespace PriraTor.Common.Import
{
    public enum InOut { In = 0, INFLOW = In, Out = 1, OUTFLOW = Out }

    /// <summary>What to do with an incoming transfer.</summary>
    public enum IAction { None = 0, Ignore = 1, OPEN = 2, Buy = 3, Sell = 4 }

    /// <summary>What to do with an outgoing transfer.</summary>
    public enum OAction { None = 0, Ignore = 1, CLOSE = 2, Split = 3, Withdrawal = 4, Expiration = 5, Assigment = 6, Exercise = 7 }

    public interface ITransfer
    {
        string Ticker { get; }
        InstrumentType Type { get; }
        DateTime Date { get; }
        decimal Quantity { get; }
        decimal Price { get; set; }
        InOut Direction { get; }
        OAction OutAction { get; set; }
        IAction InAction { get; set; }
        string TransferID { get; set; }
        string TransferID2 { get; set; }
    }
}
