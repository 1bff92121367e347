using System;

namespace PriraTor.Common
{
    /// <summary>An instrument as price downloaders and importers see it.</summary>
    public interface IHistoricalInstrument
    {
        long ID { get; }
        string Ticker { get; }
        string Description { get; }
        string Currency { get; }
        decimal Multiplier { get; }
        InstrumentType Type { get; }
        DateTime? ExpirationDate { get; }
        OptionType OptionType { get; }
        decimal Strike { get; }
        string UnderlyingSymbol { get; }
        string Exchange { get; }
        bool Benchmark { get; }
        bool UpdateHistory { get; }
        long? ConId { get; }
    }

    /// <summary>One price bar of an instrument.</summary>
    public interface IPriceHistory
    {
        long InstrumentID { get; }
        DateTime Date { get; }
        BarSize BarSize { get; }
        decimal? Open { get; }
        decimal? Close { get; }
        decimal? Max { get; }
        decimal? Min { get; }
        decimal? Volume { get; }
        bool LastElement { get; }
        DataSource Source { get; }
    }

    /// <summary>The last known price of an instrument.</summary>
    public interface ILastPrice
    {
        DateTime Date { get; }
        decimal? Close { get; }
    }

    /// <summary>A real-time quote update for one instrument.</summary>
    public interface IQuoteUpdateElement
    {
        long InstrumentID { get; }
    }
}
