/*
 * Produces HTML for report views: a CSS style block whose font sizes follow the app scale factor
 * and font delta and whose colors come from ChartColors, plus helpers that write through an
 * HtmlTextWriter. The scope classes open a tag, or a table with its tbody, in the constructor and
 * close it in Dispose, so using blocks keep begin and end tags balanced. HtmlTextWriter attaches
 * attributes added before RenderBeginTag to the next tag opened, which is why WriteCell and the
 * scopes add attributes first and then open the tag. Nested scopes must be disposed in reverse
 * order of creation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;

public static partial class HtmlRendering
{
    public static string GetStyleSheet()
    {
        float scaleFactor = AppState.ScaleFactor;
        // Example: font delta 0 and scale 1.25 give 12.5, which Math.Round rounds to even as 12,
        // while the subtitle's 14 × 1.25 = 17.5 rounds to 18.
        int fontSize = Convert.ToInt32(Math.Round((10 + AppState.FontDelta) * scaleFactor, 0), System.Globalization.CultureInfo.InvariantCulture);
        int subtitleFontSize = Convert.ToInt32(Math.Round((12 + AppState.FontDelta) * scaleFactor, 0), System.Globalization.CultureInfo.InvariantCulture);
        // Verbatim fragments keep the CSS line breaks, and each size number is appended between
        // fragments so that px follows it directly.
        var sb = new System.Text.StringBuilder(@"<STYLE type=text/css media=all>BLOCKQUOTE {
    FONT-WEIGHT: normal; FONT-SIZE: ");
        sb.Append(fontSize);
        sb.Append(@"px; FONT-FAMILY: Verdana, Arial,Helvetica, sans-serif;
}
TABLE {");
        // ColorTranslator.ToHtml may give a hex code or a color name, and both are valid in CSS.
        sb.Append(string.Format("border:1px solid {0};", System.Drawing.ColorTranslator.ToHtml(ChartColors.HighlightColor())));
        sb.Append(@"
}
TR {
    TEXT-ALIGN: left
}
TH {
    FONT-WEIGHT: bold; FONT-SIZE: ");
        sb.Append(fontSize);
        sb.Append(string.Format("px; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif; color: {0}; BACKGROUND-COLOR: {1}; TEXT-DECORATION: none", System.Drawing.ColorTranslator.ToHtml(ChartColors.HighlightTextColor()), System.Drawing.ColorTranslator.ToHtml(ChartColors.HighlightColor())));
        sb.Append(@"
}
TD {
    FONT-SIZE: ");
        sb.Append(fontSize);
        sb.Append(@"px; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
}
.title {");
        // Title size is a fixed 28px and does not follow the scale factor or font delta.
        sb.Append(string.Format("FONT-WEIGHT: bold; FONT-SIZE: 28px; COLOR: {0}; background-color: {1}; FONT-STYLE: normal; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif",
            System.Drawing.ColorTranslator.ToHtml(ChartColors.HighlightTextColor()), System.Drawing.ColorTranslator.ToHtml(ChartColors.HighlightColor())));
        sb.Append(@"
}
.subtitle {
    FONT-WEIGHT: bold; FONT-SIZE: ");
        sb.Append(subtitleFontSize);
        sb.Append(string.Format("px; COLOR: {0}; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif; BACKGROUND-COLOR: {1}", System.Drawing.ColorTranslator.ToHtml(ChartColors.HighlightTextColor()), System.Drawing.ColorTranslator.ToHtml(ChartColors.HighlightColor())));
        sb.Append(@"
}
body {
");
        // Body background and text use the window and control text colors, with explicit CRLF line
        // ends.
        sb.Append(string.Format("background-color: {0};\r\n", System.Drawing.ColorTranslator.ToHtml(ChartColors.WindowColor())));
        sb.Append(string.Format("color: {0};\r\n", System.Drawing.ColorTranslator.ToHtml(ChartColors.ControlTextColor())));

        sb.Append(@"
        }
</STYLE>");
        return sb.ToString();
    }

    public static void WriteCell(HtmlTextWriter writer, string html, bool bold, Color foreColor, bool alignRight)
    {
        // Valign and Align are added before the td opens so they land on the td, while the color
        // and bold styles added after it land on the inner p.
        writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
        if (alignRight)
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "right");
        using (new HtmlTagScope(writer, HtmlTextWriterTag.Td))
        {
            writer.AddStyleAttribute(HtmlTextWriterStyle.Color, System.Drawing.ColorTranslator.ToHtml(foreColor));
            if (bold)
                writer.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
            using (new HtmlTagScope(writer, HtmlTextWriterTag.P))
            {
                // Text is HTML-encoded despite the parameter name, so markup in it is shown
                // literally, and the trailing non-breaking space means even an empty string gives
                // the paragraph some content.
                writer.WriteEncodedText(html);
                writer.Write("&nbsp;");
            }
        }
    }

    public sealed partial class HtmlTagScope : IDisposable
    {
        protected readonly HtmlTextWriter writer;
        /// <summary>
        /// A null attrs adds nothing, but attributes already pending on the writer also end up on
        /// this tag.
        /// </summary>
        public HtmlTagScope(HtmlTextWriter writer, HtmlTextWriterTag beginTag, IEnumerable<AttributePair> attrs = null)
        {
            this.writer = writer;
            if (attrs != null)
            {
                foreach (AttributePair attr in attrs)
                {
                    this.writer.AddAttribute(attr.attributeName, attr.attributeValue);
                }
            }
            this.writer.RenderBeginTag(beginTag);
        }

        public void Dispose()
        {
            // RenderEndTag closes the most recently opened tag, so the tag this scope opened is
            // closed only if inner scopes were disposed first.
            writer.RenderEndTag();
        }
    }

    public sealed class HtmlBlockScope : IDisposable
    {
        private readonly HtmlTextWriter _writer;
        public HtmlBlockScope(HtmlTextWriter writer)
        {
            _writer = writer;
            // Width, spacing and padding are added before the table opens, so they attach to the
            // table and not to the tbody.
            _writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "90%");
            _writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            _writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "4");
            _writer.RenderBeginTag(HtmlTextWriterTag.Table);
            _writer.RenderBeginTag(HtmlTextWriterTag.Tbody);
        }

        public void Dispose()
        {
            // Two end tags close tbody and then table, in reverse order of opening.
            _writer.RenderEndTag();
            _writer.RenderEndTag();
        }
    }

    /// <summary>
    /// Name and value pair that HtmlTagScope adds to the writer before it opens its tag.
    /// </summary>
    public sealed class AttributePair
    {
        public readonly HtmlTextWriterAttribute attributeName;
        public readonly string attributeValue;
        public AttributePair(HtmlTextWriterAttribute attr, string val)
        {
            attributeName = attr;
            attributeValue = val;
        }
    }

    public sealed class NarrowTableScope : IDisposable
    {
        private readonly HtmlTextWriter _writer;
        public NarrowTableScope(HtmlTextWriter writer)
        {
            _writer = writer;
            // Same layout as HtmlBlockScope except the table is 60% wide.
            _writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "60%");
            _writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            _writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "4");
            _writer.RenderBeginTag(HtmlTextWriterTag.Table);
            _writer.RenderBeginTag(HtmlTextWriterTag.Tbody);
        }

        public void Dispose()
        {
            _writer.RenderEndTag();
            _writer.RenderEndTag();
        }
    }
}
