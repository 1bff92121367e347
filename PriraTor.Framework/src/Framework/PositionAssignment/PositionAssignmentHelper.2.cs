/*
 * Holds one position together with a share value and four running totals of open and close shares
 * and amounts. Every property is a plain get/set over its field, with no validation or derived
 * value. Callers must therefore keep the figures consistent with each other.
 */
using System;
using PriraTor.Common;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.PositionAssignment
{
    public class PositionAssignmentHelper
    {
        private ModelExtension.PositionExt position;

        /// <summary>
        /// Nothing here computes Shares from the open and close sums, so any link between them is
        /// kept only by the code that sets them.
        /// </summary>
        private Decimal shares;

        /// <summary>
        /// The open and close totals are stored separately and never netted against each other
        /// here. Each starts at the decimal default of zero until it is set.
        /// </summary>
        private Decimal sumOpenShares;

        private Decimal sumCloseShares;

        private Decimal sumOpenAmount;

        private Decimal sumCloseAmount;

        public ModelExtension.PositionExt Position
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
            }
        }

        public Decimal Shares
        {
            get
            {
                return shares;
            }

            set
            {
                shares = value;
            }
        }

        public Decimal SumOpenShares
        {
            get
            {
                return sumOpenShares;
            }

            set
            {
                sumOpenShares = value;
            }
        }

        public Decimal SumCloseShares
        {
            get
            {
                return sumCloseShares;
            }

            set
            {
                sumCloseShares = value;
            }
        }

        public Decimal SumOpenAmount
        {
            get
            {
                return sumOpenAmount;
            }

            set
            {
                sumOpenAmount = value;
            }
        }

        public Decimal SumCloseAmount
        {
            get
            {
                return sumCloseAmount;
            }

            set
            {
                sumCloseAmount = value;
            }
        }
    }
}
