/*
 * Lists the trades of one position, fetched from PTrade by the owning position's ID.
 */
namespace PriraTor.ObjectModel
{
  public class PositionPTradeCollection : EntityCollection<Position, PTrade>
  {
    public PositionPTradeCollection(Position owner) : base(owner) { }

    protected override PTrade[] GetCollection()
    {
      return PTrade.GetByPositionID(_Owner.ID);
    }
  }
}
