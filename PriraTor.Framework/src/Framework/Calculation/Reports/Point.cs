/*
 * Holds one chart point as decimal X and Y coordinates together with the position it came from,
 * and carries no logic of its own.
 */
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.Database.Extensibility.Services;

namespace PriraTor.Framework.Calculation.Reports
{
    public class Point
    {
        private decimal _x;
        private decimal _y;
        /// <summary>
        /// Keeps the source position alongside the coordinates so that a point can be traced back
        /// to it.
        /// </summary>
        private PositionExt _position;

        public decimal X
        {
            get { return _x; }
            set { _x = value; }
        }

        public decimal Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public PositionExt Position
        {
            get { return _position; }
            set { _position = value; }
        }
    }
}
