/*
 * Holds one position with its share count and running totals of opened and closed shares and
 * amounts; every property is a plain settable value, so nothing here keeps the totals consistent
 * with Shares or with each other.
 */
using Autofac;
using Autofac.Features.Indexed;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.PositionAssignment
{
    public class PositionAssignmentHelper
    {
        public PositionExt Position
        {
            get;
            set;
        }
        public decimal Shares
        {
            get;
            set;
        }
        public decimal SumOpenShares
        {
            get;
            set;
        }
        public decimal SumCloseShares
        {
            get;
            set;
        }
        public decimal SumOpenAmount
        {
            get;
            set;
        }
        public decimal SumCloseAmount
        {
            get;
            set;
        }
    }
}
