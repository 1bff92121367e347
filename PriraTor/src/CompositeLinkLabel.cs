/*
 * A WinForms LinkLabel that holds up to two clickable ranges, given by Start1/Length1 and
 * Start2/Length2, and splits its text into alternating plain and link TextSegment pieces. Setting
 * a range, changing the text, InitLayout and Apply all go through UpdateLinks. UpdateLinks only
 * rewrites Links in design mode or while InLayout is set, and then calls BuildSegments, which
 * copies the result into PlainText and LinkList with sequential link data. The static BuildText
 * turns such segments plus a flagged filter list into display text, appending one link per filter
 * item, or a single "none" or "all" link, to a list the caller supplies.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;

public class CompositeLinkLabel : LinkLabel, IApplicable, IFlaggable
{
    /// <summary>
    /// Setting a range stores it and calls UpdateLinks, so outside design mode the new value only
    /// takes effect at the next InitLayout or Apply.
    /// </summary>
    [Localizable(true)]
    public int Start1 { set { start1 = value; UpdateLinks(); } }

    public int GetStart1()
    {
        return start1;
    }

    [Localizable(true)]
    public int Length1 { set { length1 = value; UpdateLinks(); } }

    public int GetLength1()
    {
        return length1;
    }

    /// <summary>
    /// Ranges go into Links in order, first then second; EnumerateSegments needs them ascending and
    /// non-overlapping, because an earlier Start would give Substring a negative length.
    /// </summary>
    [Localizable(true)]
    public int Start2 { set { start2 = value; UpdateLinks(); } }

    public int GetStart2()
    {
        return start2;
    }

    [Localizable(true)]
    public int Length2 { set { length2 = value; UpdateLinks(); } }

    public int GetLength2()
    {
        return length2;
    }

    private int start1;

    /// <summary>
    /// A length of zero or less adds no link for that range.
    /// </summary>
    private int length1;

    private int start2;

    private int length2;

    /// <summary>
    /// Walks Links in order, yielding the plain text before each link and then the link text. For
    /// example, Text "Show all trades" with one link (5,3) yields "Show " (tag 0), "all" (link, tag
    /// 0) and " trades" (tag 1).
    /// </summary>
    public IEnumerable<TextSegment> EnumerateSegments()
    {
        int start = 0;
        int index = 0;
        foreach (LinkLabel.Link link in Links)
        {
            // Zero-length links produce no segment and do not advance the ordinal.
            if (link.Length > 0)
            {
                yield return new TextSegment(Text.Substring(start, link.Start - start), this, false, index);
                // The post-increment gives the link the current ordinal and the plain text after
                // it the next one.
                yield return new TextSegment(Text.Substring(link.Start, link.Length), this, true, index++);
                start = link.Start + link.Length;
            }
        }

        // The trailing segment is always yielded, even when empty, so a label with no links gives
        // exactly one segment.
        yield return new TextSegment(Text.Substring(start, Text.Length - start), this, false, index);
    }

    /// <summary>
    /// Mirrors EnumerateSegments over LinkList and GetPlainText, so it reflects the state
    /// BuildSegments last stored rather than the live Links.
    /// </summary>
    public IEnumerable<TextSegment> EnumerateTextSegments()
    {
        int start = 0;
        int index = 0;
        foreach (LinkLabel.Link link in LinkList)
        {
            if (link.Length > 0)
            {
                yield return new TextSegment(GetPlainText().Substring(start, link.Start - start), this, false, index);
                yield return new TextSegment(GetPlainText().Substring(link.Start, link.Length), this, true, index++);
                start = link.Start + link.Length;
            }
        }

        yield return new TextSegment(GetPlainText().Substring(start, GetPlainText().Length - start), this, false, index);
    }

    public string GetNoneString()
    {
        return noneString;
    }

    /// <summary>
    /// Only stored; setting it does not rebuild links, unlike the range setters.
    /// </summary>
    [Localizable(true)]
    public string NoneString
    {
        set
        {
            noneString = value;
        }
    }

    public string GetAllString()
    {
        return allString;
    }

    [Localizable(true)]
    public string AllString
    {
        set
        {
            allString = value;
        }
    }

    public bool GetAddWholeString()
    {
        return addWholeString;
    }

    [DefaultValue(false)]
    [Localizable(true)]
    public bool AddWholeString
    {
        set
        {
            addWholeString = value;
        }
    }

    /// <summary>
    /// PlainText stays null until BuildSegments first runs, so until then the live Text is
    /// returned.
    /// </summary>
    public string GetPlainText()
    {
        if (PlainText != null)
        {
            return PlainText;
        }

        return Text;
    }

    private string noneString;

    private string allString;

    /// <summary>
    /// Set only for the duration of InitLayout and Apply, letting UpdateLinks work at runtime.
    /// </summary>
    protected bool InLayout;

    private bool addWholeString;

    /// <summary>
    /// BuildSegments replaces this list with a new one instead of clearing it, so a reference taken
    /// earlier keeps the old links.
    /// </summary>
    protected List<LinkLabel.Link> LinkList = new List<LinkLabel.Link>();

    protected string PlainText;

    /// <summary>
    /// Rebuilds the text and link list from the current Links and stores them in PlainText and
    /// LinkList.
    /// </summary>
    protected virtual void BuildSegments()
    {
        // The segments cover Text end to end, so the concatenated text equals Text and each start
        // matches its offset there. For example, link (5,3) on "Show all trades" becomes LinkList
        // entry (5,3) with link data 0.
        string text = "";

        {
            var links = new List<LinkLabel.Link>();

            int start = 0;
            int index = 0;
            foreach (TextSegment part in EnumerateSegments())
            {
                text += part.Text;
                if (part.IsLink)
                {
                    // The third argument sets the link data to the link's ordinal, 0 then 1.
                    var link = new System.Windows.Forms.LinkLabel.Link(start, part.Text.Length, index);
                    index++;

                    links.Add(link);
                }

                start += part.Text.Length;
            }

            LinkList = links;
            PlainText = text;
        }
    }

    protected override void InitLayout()
    {
        // The flag is set after base layout so that UpdateLinks rebuilds even outside design mode,
        // and finally clears it again.
        base.InitLayout();

        try
        {
            InLayout = true;
            UpdateLinks();
        }
        finally
        {
            InLayout = false;
        }
    }

    protected override void OnTextChanged(System.EventArgs e)
    {
        base.OnTextChanged(e);
        // Outside design mode and layout this call leaves the links unchanged.
        UpdateLinks();
    }

    /// <summary>
    /// Uses the identity conversion, so items reach GetDisplayText unchanged.
    /// </summary>
    protected internal static string BuildText<T>(List<LinkLabel.Link> links, IEnumerable<TextSegment> parts, IFlaggedList<T> filterList, string noneLink, string allLink, bool addWholeString)
    {
        return BuildText(links, parts, filterList, noneLink, allLink, addWholeString, v => v);
    }

    /// <summary>
    /// Appends to links without clearing them and returns the new text; link offsets refer to the
    /// returned string.
    /// </summary>
    protected internal static string BuildText<T>(List<LinkLabel.Link> links, IEnumerable<TextSegment> parts, IFlaggedList<T> filterList, string noneLink, string allLink, bool addWholeString, System.Func<object, object> toDisplayValue)
    {
        string text = "";

        {
            int start = 0;
            int index = 0;
            // Whole-string mode joins every part's text, adds ": " and then the filter labels. For
            // example, part "Instruments" and items A and B give "Instruments: A, B" with links
            // (13,1) and (16,1).
            if (addWholeString == true)
            {
                foreach (var part in parts)
                {
                    text += part.Text;
                }

                text = text + ": ";
                string labelText = "";

                start = text.Length;

                // index is always 0 at this point, so this branch depends only on
                // filterList.HasChanges().
                if (filterList.HasChanges() && index == 0)
                {
                    labelText = noneLink;
                    links.Add(new System.Windows.Forms.LinkLabel.Link(start, labelText.Length, index));
                    text += labelText;
                }
                else
                {
                    bool first = true;
                    foreach (object item in filterList.GetItems())
                    {
                        if (first == false)
                        {
                            labelText += ", ";
                            // Skips past the ", " so that the next link starts on the item's text.
                            start += 2;
                        }

                        string labelNewText = GetDisplayText(toDisplayValue(item));
                        labelText += labelNewText;
                        // Every link in this mode carries link data 0.
                        links.Add(new LinkLabel.Link(start, labelNewText.Length, index));

                        start += labelNewText.Length;

                        first = false;
                    }

                    text += labelText;
                }

                // No items, or an empty noneLink, falls back to allLink as a single link at the
                // current offset.
                if (labelText.Length == 0)
                {
                    labelText = allLink;
                    links.Add(new LinkLabel.Link(start, labelText.Length, index));
                    text += labelText;
                }
            }
            else
            {
                // Per-part mode copies plain parts verbatim and replaces each link part with the
                // filter labels. The gate below means that, when HasChanges is false, every part
                // after the first link part is dropped, including trailing plain text: "Show ",
                // link, " trades" with no items gives "Show all".
                foreach (var part in parts)
                {
                    if (filterList.HasChanges() == true || index == 0)
                    {
                        string labelText = "";
                        if (part.IsLink)
                        {
                            // With changes, the first link part shows noneLink, and later link
                            // parts list the items.
                            if (filterList.HasChanges() && index == 0)
                            {
                                labelText = noneLink;
                                links.Add(new System.Windows.Forms.LinkLabel.Link(start, labelText.Length, index));
                            }
                            else
                            {
                                bool first = true;
                                foreach (object item in filterList.GetItems())
                                {
                                    if (first == false)
                                    {
                                        labelText += ", ";
                                        start += 2;
                                    }

                                    string labelNewText = GetDisplayText(toDisplayValue(item));
                                    labelText += labelNewText;
                                    links.Add(new LinkLabel.Link(start, labelNewText.Length, index));

                                    start += labelNewText.Length;

                                    first = false;
                                }
                            }

                            if (labelText.Length == 0)
                            {
                                labelText = allLink;
                                links.Add(new LinkLabel.Link(start, labelText.Length, index));
                            }

                            // Counts link parts, so the links of the nth link part carry n as link
                            // data.
                            ++index;
                        }
                        else
                        {
                            labelText = part.Text;
                        }

                        text += labelText;
                        // Resyncs start to the end of the text, so the item-loop offsets never
                        // carry into the next part.
                        start = text.Length;
                    }
                }
            }
        }

        return text;
    }

    public void RefreshLinks()
    {
        // Unlike Apply, this does not set InLayout, so at runtime it changes nothing unless it is
        // already called during layout.
        UpdateLinks();
    }

    /// <summary>
    /// Rebuilds the links from the filter settings the label shows.
    /// </summary>
    public void Apply()
    {
        try
        {
            // The flag is what lets UpdateLinks rebuild outside design mode.
            InLayout = true;
            UpdateLinks();
        }
        finally
        {
            InLayout = false;
        }
    }

    public override string ToString()
    {
        return Text;
    }

    /// <summary>
    /// The trade enums go through EnumDisplay.ToDisplayString for their display names. Other values use
    /// ToString, and a null value throws on GetType.
    /// </summary>
    private static string GetDisplayText(object obj)
    {
        // These are exact type checks, so the boxed enum itself must reach here; a name string
        // passed in from toDisplayValue falls through to ToString.
        if (obj.GetType() == typeof(InstrumentType))
        {
            return EnumDisplay.ToDisplayString((InstrumentType)obj);
        }

        if (obj.GetType() == typeof(ProfitOrLoss))
        {
            return EnumDisplay.ToDisplayString((ProfitOrLoss)obj);
        }

        if (obj.GetType() == typeof(PositionDirection))
        {
            return EnumDisplay.ToDisplayString((PositionDirection)obj);
        }

        return obj.ToString();
    }

    public void UpdateLinks()
    {
        // Any exception during the rebuild is discarded, leaving Links with whatever was added
        // before it.
        try
        {
            if (DesignMode || InLayout)
            {
                // Clearing first means each call rebuilds Links only from the two stored ranges.
                Links.Clear();
                if (GetLength1() > 0)
                {
                    Links.Add(new System.Windows.Forms.LinkLabel.Link(GetStart1(), GetLength1()));
                }

                if (GetLength2() > 0)
                {
                    Links.Add(new System.Windows.Forms.LinkLabel.Link(GetStart2(), GetLength2()));
                }

                // Runs only after Links is complete, so PlainText and LinkList match it.
                BuildSegments();
            }
        }
        catch (System.Exception)
        {
        }
    }

    #region "IFlaggable"

    /// <summary>
    /// The flag always reads false, and SetFlag discards its value.
    /// </summary>
    bool IFlaggable.GetFlag() => false;
    void IFlaggable.SetFlag(bool value) { }

    #endregion

    /// <summary>
    /// Does nothing here; subclasses can override it.
    /// </summary>
    public virtual void OnLinkClicked(object a) { }

    /// <summary>
    /// One piece of label text, carrying its owner and whether it is clickable.
    /// </summary>
    public sealed class TextSegment
    {
        public readonly string Text;

        /// <summary>
        /// Bounds and IsActive are the only mutable members and are left at their defaults by this
        /// class.
        /// </summary>
        public System.Drawing.RectangleF Bounds;

        public bool IsActive;

        public readonly bool IsLink;

        public readonly CompositeLinkLabel Owner;

        /// <summary>
        /// Holds the boxed ordinal from the enumerators: a link's own number, or, for plain text,
        /// the number of links before it.
        /// </summary>
        public readonly object Tag;

        public TextSegment(string text, CompositeLinkLabel label, bool clickableLink, object linkObject)
        {
            Text = text;
            Owner = label;
            IsLink = clickableLink;
            Tag = linkObject;
        }
    }
}
