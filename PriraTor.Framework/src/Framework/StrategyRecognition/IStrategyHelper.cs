/*
 * Describes a recognized strategy: its name, start date and CUPS, which positions fit it and
 * whether all of them fit, the instrument IDs and positions involved, and a ticker built from an
 * underlying symbol.
 */
using PriraTor.Framework.ModelExtension;
using System;
using System.Collections.Generic;

namespace PriraTor.Framework.StrategyRecognition
{
    public interface IStrategyHelper
    {
        StratCUP[] CUPS { get; }
        bool DoesFitAll();

        bool FitPosition(PositionExt pos);

        IEnumerable<long> GetInstrumentIDs();

        PositionExt[] GetPositions();

        string StrategyName { get; }
        DateTime? StrategyStartDate { get; }
        string CreateTicker(string underlyingSymbol);
    }
}
