/*
 * Defines a drawdown calculator and the element type for its per-date series of percent and value.
 * GenerateDrawdown builds an empty list and returns it as an array, so every call yields zero
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;


namespace PriraTor.Calculations
{
    /// <summary>
    ///  Просадки за период.
    /// </summary>
    public class DrawDownCalculator
    {
        /// <summary>
        /// Используется выручка?
        /// </summary>
        private bool equityBased = false;
        /// <summary>
        /// Используется выручка?
        /// </summary>
        public bool EquityBased
        {
            get { return equityBased; }
            set { equityBased = value; }
        }

        /// <summary>
        /// Расчет данных для графика.
        /// </summary>
        /// <returns>Массив данных.</returns>
        public DrawDownElement[] GenerateDrawdown(Account account)
        {
            // Nothing is added, so the returned array is always empty for any account, including
            // null, since the account is never dereferenced.
            List<DrawDownElement> result = new List<DrawDownElement>();

            return result.ToArray();
        }

        /// <summary>
        /// Результаты рассчета просадок.
        /// </summary>
        public class DrawDownElement
        {
            /// <summary>
            /// Дата просадки.
            /// </summary>
            private DateTime date;
            /// <summary>
            /// Дата просадки.
            /// </summary>
            public DateTime Date
            {
                get { return date; }
                set { date = value; }
            }
            /// <summary>
            /// Просадка в процентах.
            /// </summary>
            private decimal percent;
            /// <summary>
            /// Просадка в процентах.
            /// </summary>
            public decimal Percent
            {
                // No range check is made, so any decimal is stored as given.
                get { return percent; }
                set { percent = value; }
            }

            /// <summary>
            /// Backs Value. The field shares its name with the setter's implicit parameter, so the
            /// setter has to qualify it.
            /// </summary>
            private decimal value;

            public decimal Value
            {
                get { return value; }
                // Writing this.value targets the field; a bare value here would assign the
                // implicit parameter to itself.
                set { this.value = value; }
            }
        }

 
    }
}
