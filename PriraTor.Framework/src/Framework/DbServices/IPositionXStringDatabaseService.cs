/*
 * Reads and writes free-text custom fields of a position, keyed by open trade ID and
 * PositionCustomField.
 */
using PriraTor.Database.Extensibility.Enums;

namespace PriraTor.Framework.DbServices
{
    public interface IPositionXStringDatabaseService
    {
        string Get(long openTradeID, PositionCustomField field);
        void Set(long openTradeID, PositionCustomField field, string value);
    }
}
