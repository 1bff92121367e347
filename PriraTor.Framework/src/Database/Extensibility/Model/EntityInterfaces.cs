/*
 * Entity contracts the callers name in PriraTor.Database.Extensibility.Model and no file declares, read off the
 * entity classes that implement them. They extend IEntityBase (ID, Update, Delete) like the other entity contracts.
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.ObjectModel;

namespace PriraTor.Database.Extensibility.Model
{
    /// <summary>
    /// The new members add setters over the read-only IPriceHistory ones. Date and Close also hide
    /// ILastPrice's, so each resolves to one member through this interface.
    /// </summary>
    public interface IDbPriceHistory : IEntityBase, IPriceHistory, ILastPrice
    {
        new DateTime Date { get; set; }
        new decimal? Open { get; set; }
        new decimal? Close { get; set; }
        new decimal? Min { get; set; }
        new decimal? Max { get; set; }
        new decimal? Volume { get; set; }
        new DataSource Source { get; set; }
    }

    /// <summary>
    /// A rate belongs to one account and one currency on one date, all read-only after creation.
    /// </summary>
    public interface ICurrencyRate : IEntityBase
    {
        DateTime Date { get; }
        long AccountID { get; }
        string ISOCurrencySymbol { get; }
        decimal Value { get; }
    }

    /// <summary>
    /// Links an open trade to a virtual account. Only the share in Percentage can change; the two
    /// IDs are fixed.
    /// </summary>
    public interface IVirtualAccount_X_Positions : IEntityBase
    {
        long OpenTradeID { get; }
        long AccountID { get; }
        decimal Percentage { get; set; }
    }

    public interface ITradingPlanLineDefinition : IEntityBase
    {
        string Description { get; set; }
        int Completeness { get; set; }
        long TradingPlanID { get; }
        int OrderID { get; set; }
    }

    /// <summary>
    /// Add returns the created line, so the caller gets its new entity without searching the
    /// collection.
    /// </summary>
    public interface ITradingPlanLineDefinitionCollection : IEnumerable<ITradingPlanLineDefinition>
    {
        ITradingPlanLineDefinition Add(string description, int completeness, int orderID);
    }

    public interface IComplexPosition : IEntityBase
    {
        string UnderlyingSymbol { get; }
        bool Closed { get; }
        long AccountID { get; }
        long InstrumentID { get; }
    }

    /// <summary>
    /// A link row pairing an open trade with a complex position; both IDs are read-only.
    /// </summary>
    public interface IComplexPosition_X_OpenTradeID : IEntityBase
    {
        long OpenTradeID { get; }
        long ComplexPositionID { get; }
    }

    /// <summary>
    /// Flags is a PresetFlagType with Predefined and Default bits, and Predefined is also exposed
    /// as a separate bool.
    /// </summary>
    public interface IPreset : IEntityBase
    {
        string Name { get; set; }
        PresetType Type { get; set; }
        byte[] Content { get; set; }
        PresetFlagType Flags { get; set; }
        bool Predefined { get; set; }
    }

    /// <summary>
    /// Type is a read-only int rather than an enum, and the filter's content is kept as raw bytes.
    /// </summary>
    public interface IFilter : IEntityBase
    {
        string Name { get; set; }
        int Type { get; }
        byte[] Value { get; set; }
    }

    /// <summary>
    /// The stored drawing content is tied to one instrument and one bar size, neither of which can
    /// change.
    /// </summary>
    public interface IChartObject : IEntityBase
    {
        long InstrumentID { get; }
        byte[] Content { get; set; }
        BarSize BarSize { get; }
    }

    /// <summary>
    /// Read-only here, while SettingExt, which is filled from settings, exposes Name and Value as
    /// settable.
    /// </summary>
    public interface ISetting : IEntityBase
    {
        string Name { get; }
        byte[] Value { get; }
    }
}
