// One layout of a Quandl dataset: Match picks it by the column names, Parse turns one data row into a daily bar.
using System.Collections.Generic;
using PriraTor.Plugin.Model;

namespace YahooEOD
{
    public interface IParser
    {
        bool Match(List<string> columnNames);
        HistoricalPrice Parse(List<object> row, Dictionary<string, int> columns);
    }
}
