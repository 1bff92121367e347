/*
 * Lists the lot methods for capital gains: FIFO, LIFO and average cost basis.
 */
namespace PriraTor.Tax
{
    public enum CalculationMethod
    {
        Fifo,
        Lifo,
        AverageCostBase,
    }
}
