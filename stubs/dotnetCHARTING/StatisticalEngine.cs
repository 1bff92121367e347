// Stand-in for dotnetCHARTING's StatisticalEngine: the statistics the chart windows take from it (mean, deviation, normal curve, frequency table).
using System;
using System.Linq;

namespace dotnetCHARTING.WinForms
{
    public static class StatisticalEngine
    {
        public static Element Mean(Series series)
        {
            return new Element("Mean") { YValue = series.Elements.Average(e => e.YValue) };
        }

        // Population standard deviation of the Y values.
        public static Element StandardDeviation(Series series)
        {
            double mean = series.Elements.Average(e => e.YValue);
            return new Element("StandardDeviation") { YValue = Math.Sqrt(series.Elements.Average(e => (e.YValue - mean) * (e.YValue - mean))) };
        }

        // The normal density at each element's X value, for the X values' mean and the given deviation.
        public static Series NormalDistribution(Series series, double standardDeviation)
        {
            double mean = series.Elements.Average(e => e.XValue);
            var result = new Series("NormalDistribution");
            foreach (Element e in series.Elements)
            {
                double z = (e.XValue - mean) / standardDeviation;
                result.Elements.Add(new Element { XValue = e.XValue, YValue = Math.Exp(-z * z / 2) / (standardDeviation * Math.Sqrt(2 * Math.PI)) });
            }
            return result;
        }

        // One element per interval (boundaries[i], boundaries[i + 1]] (open left; the first also takes its low end), counting the Y values in it.
        public static Series FrequencyTableOL(string name, Series series, double[] boundaries)
        {
            var result = new Series(name);
            for (int i = 0; i + 1 < boundaries.Length; i++)
            {
                double low = boundaries[i], high = boundaries[i + 1];
                result.Elements.Add(new Element(low + " - " + high)
                {
                    XValue = (low + high) / 2,
                    YValue = series.Elements.Count(e => (e.YValue > low || (i == 0 && e.YValue == low)) && e.YValue <= high)
                });
            }
            return result;
        }
    }
}
