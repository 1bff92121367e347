/*
 * Holds a decimal X/Y pair together with the position it belongs to.
 */
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public class Point
    {
        public decimal X { get; set; }
        public decimal Y { get; set; }
        public PositionExt Position { get; set; }
    }
}
