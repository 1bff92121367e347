// The report helpers of HtmlRendering (Util.Htm.cs) under the names the performance and risk
// reports call.
using System;
using System.Drawing;
using System.Web.UI;

public static partial class HtmlRendering
{
    /// <summary>
    /// The head of a report page: its style sheet (the "subtitle" class and the font sizes).
    /// </summary>
    public static string GetHeadMarkup()
    {
        return "<head>" + GetStyleSheet() + "</head>";
    }

    public static string GetDocType()
    {
        return GetHeadMarkup();
    }

    public static void WriteHtmlCell(HtmlTextWriter writer, string html, bool bold, Color foreColor, bool alignRight)
    {
        WriteCell(writer, html, bold, foreColor, alignRight);
    }

    /// <summary>
    /// A report table (see HtmlBlockScope); Dispose closes it.
    /// </summary>
    public sealed class HtmlTableScope : IDisposable
    {
        private readonly HtmlBlockScope _Table;

        public HtmlTableScope(HtmlTextWriter writer)
        {
            _Table = new HtmlBlockScope(writer);
        }

        public void Dispose()
        {
            _Table.Dispose();
        }
    }
}
