// Own missing code, written from its callers (MetaTrader4, MT4Connector): the brokers with built-in CFD ticker tables; the first value,
// under each spelling the callers use, means none of them (the user's own CFD list).
using System.ComponentModel;

namespace MT4_Connector
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum SupportedBroker
    {
        I_Do_Not_Use_Any_Of_Supported_Brokers,
        Unsupported = I_Do_Not_Use_Any_Of_Supported_Brokers,
        Unknown = I_Do_Not_Use_Any_Of_Supported_Brokers,
        Custom = I_Do_Not_Use_Any_Of_Supported_Brokers,
        ActivTrades,
        ActiveTrades = ActivTrades,
        AxiTrader,
        GbeBroker,
        Hantec,
        IBFX_AU,
        IronFX,
        MidasFX,
        VBFX
    }

    /// <summary>How a CFD definition matches a ticker: the whole ticker, or its start.</summary>
    public enum TickerHandling
    {
        Equal,
        Full = Equal,
        StartsWith
    }
}
