/*
 * Lists the positions of one instrument by asking Position for all records with the owning
 * instrument's ID whenever the base collection requests them.
 */
namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Explicit strong-typed collection of positions attached to the corresponding instrument  
    /// </summary>
    public class InstrumentPositionCollection : EntityCollection<Instrument, Position>
    {
        #region For internal use.
        protected override Position[] GetCollection()
        {
            return Position.GetByInstrumentID(_Owner.ID);
        }
        #endregion
    }
}
