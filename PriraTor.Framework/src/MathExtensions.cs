/*
 * Extension methods for arithmetic and statistics on decimals and doubles. The Power overloads
 * call Math.Pow and return null instead of a NaN or an out-of-range result. The divisor and
 * multiple helpers fold an array pair by pair, and LCM reuses GreatestCommonDivisor. Mean,
 * MeanSquare and SampleRootMeanSquare enumerate their input more than once, so the source should
 * be repeatable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;

static class MathExtensions {
    public static decimal? Power(decimal value, decimal exponent) {
        try {
            try {
                double x = Convert.ToDouble(exponent);
                double y;
                double valueAsDouble = Convert.ToDouble(value);
                y = Math.Pow(valueAsDouble, x);
                if (double.IsNaN(y)) {
                    // A NaN can become a number after rounding: Power(-3m, 2.0004m) is NaN, but
                    // the retry with exponent 2.000 gives 9.
                    var roundedValue = (double)Math.Round(value, 3); var roundedExponent = (double)Math.Round(exponent, 3); y = Math.Pow(roundedValue, roundedExponent);
                }
                if (double.IsNaN(y)) {
                    return null;
                }
                var maxDecimalAsDouble = Convert.ToDouble(decimal.MaxValue);
                if (y > maxDecimalAsDouble) {
                    return null;
                }
                // A large negative result throws here, and so does the retry in the inner catch,
                // so the outer catch returns null.
                return Convert.ToDecimal(y);
            } catch { var roundedValue = (double)Math.Round(value, 3); var roundedExponent = (double)Math.Round(exponent, 3); return Convert.ToDecimal(Math.Pow(roundedValue, roundedExponent)); }
        } catch { return null; }
    }

    public static double? Power(double value, double exponent) {
        try {
            double x = Math.Round(exponent, 4);
            double y;
            try {
                double roundedValue = Math.Round(value, 4);
                y = Math.Pow(roundedValue, x);
            } catch { var roughValue = Math.Round(value, 1); var roughExponent = Math.Round(exponent, 1); return Math.Pow(roughValue, roughExponent); }
            // Infinities are not NaN and are returned as they are.
            if (double.IsNaN(y)) {
                return null;
            }
            return y;
        }
        catch { return null; }
    }

    public static decimal GreatestCommonDivisor(this decimal[] t) {
        Func<decimal, decimal, decimal> gcd = null;
        // Euclid's algorithm also works on fractions: gcd(1.5, 1) becomes gcd(1, 0.5), then
        // gcd(0.5, 0), giving 0.5. An empty array makes Aggregate throw.
        gcd = (a, b) => b == 0 ? a : gcd(b, a % b);
        return t.Aggregate(gcd);
    }

    // Least common multiple of the values, through the greatest common divisor above.
    public static decimal LCM(this decimal[] t) {
        // For 4 and 6 the result is 24 / 2 = 12.
        return t.Aggregate((x, y) => x * y / new[] { x, y }.GreatestCommonDivisor());
    }

    public static decimal Mean(this IEnumerable<decimal> t) {
        var cnt = t.Count();
        if (0 == cnt) {
            throw new ArgumentException("input length zero");
        }
        return t.Sum() / cnt;
    }

    public static IEnumerable<decimal> Deviations(this IEnumerable<decimal> t) {
        // The iterator is lazy, so the mean is only computed on the first MoveNext, not when
        // Deviations is called.
        var avg = t.Mean();
        foreach (var item in t) {
            yield return item - avg;
        }
        yield break;
    }

    public static IEnumerable<decimal> Squares(this IEnumerable<decimal> t) {
        foreach (var item in t) {
            yield return item * item;
        }
        yield break;
    }

    public static decimal MeanSquare(this IEnumerable<decimal> t) {
        var cnt = t.Count();
        if (0 == cnt) {
            throw new ArgumentException("input length zero");
        }
        return t.Squares().Sum() / cnt;
    }

    public static decimal RootMeanSquare(this IEnumerable<decimal> t) {
        return Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(t.MeanSquare())));
    }

    public static decimal SampleRootMeanSquare(this IEnumerable<decimal> t) {
        var cnt = t.Count();
        // This throws for one element as well as for none. Feeding it the output of Deviations
        // gives the sample standard deviation. For {3, 4} it returns sqrt(25 / 1) = 5.
        if (1 >= cnt) {
            throw new ArgumentException("input length zero");
        }
        return Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(t.Squares().Sum() / (cnt - 1))));
    }
}
