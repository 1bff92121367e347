/*
 * Sequence helpers the reports, tax and strategy code call on their lists (written from the callers): an empty
 * sequence gives the default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.StrategyRecognition;

namespace PriraTor
{
    internal static class EnumerableExtensions
    {
        public static decimal AverageOrDefault<T>(this IEnumerable<T> source, Func<T, decimal> selector)
        {
            return source.Any() ? source.Average(selector) : 0m;
        }

        public static decimal MaxOrDefault<T>(this IEnumerable<T> source, Func<T, decimal> selector)
        {
            return source.Any() ? source.Max(selector) : 0m;
        }

        public static decimal MinOrDefault<T>(this IEnumerable<T> source, Func<T, decimal> selector)
        {
            return source.Any() ? source.Min(selector) : 0m;
        }

        public static bool IsEmptyOrNull<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        public static bool AreAnyAssigned(this IEnumerable<ComplexPositionHelper> helpers)
        {
            return helpers != null && helpers.Any();
        }
    }
}
