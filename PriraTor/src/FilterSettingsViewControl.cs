/*
 * Draws the flagged CompositeLinkLabel items as text that wraps across lines, with link segments
 * shown underlined and clickable. OnPaint hands the items to Draw, which measures each segment,
 * places it left to right, draws it, and records each link segment with its bounds in _actions.
 * Mouse move and click then test the pointer against those recorded bounds to show a hand cursor
 * or pass the click to the segment's owner. _actions is rebuilt only while painting, so
 * hit-testing always uses the layout from the last paint.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class FilterSettingsViewControl : XtraUserControl
{
    public readonly List<CompositeLinkLabel> Items = new List<CompositeLinkLabel>();
    /// <summary>
    /// Link segments from the last Draw, each holding its drawn bounds; cleared at the start of
    /// every Draw.
    /// </summary>
    private readonly List<CompositeLinkLabel.TextSegment> _actions = new List<CompositeLinkLabel.TextSegment>();
    private readonly Font _plainFont;
    private IContainer components;

    public FilterSettingsViewControl()
    {
        this.InitializeComponent();
        // Underlined font for link segments; the control owns it and releases it in Dispose.
        this._plainFont = new Font(this.Font, FontStyle.Underline);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        this.Draw(e.Graphics, this.Items.ToArray());
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // Wrapping depends on Width, so a resize must trigger a new layout.
        this.Invalidate();
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);
        if (this.Enabled)
            this.BackColor = SystemColors.Window;
        else
            this.BackColor = SystemColors.Control;
    }

    private static SizeF MeasureStringRange(Graphics g, string str, Font font)
    {
        using (StringFormat format = new StringFormat())
        {
            RectangleF rect = new RectangleF(0.0f, 0.0f, 1000f, 1000f);
            CharacterRange[] ranges = new CharacterRange[1]
            {
                new CharacterRange(0, str.Length)
            };
            format.SetMeasurableCharacterRanges(ranges);
            Region[] regions = g.MeasureCharacterRanges(str, font, rect, format);
            // The bounds of the single measured range give the text's tight size; the regions are
            // disposed because they hold GDI+ handles.
            rect = regions[0].GetBounds(g);
            foreach (Region region in regions)
                region.Dispose();
            return rect.Size;
        }
    }

    private void Draw(Graphics g, CompositeLinkLabel[] labels)
    {
        PointF location = new PointF(3f, 3f);
        this._actions.Clear();
        float lineHeight = 0.0f;
        foreach (CompositeLinkLabel label in labels)
        {
            IFlaggable flaggable = label;
            // Labels whose flag is false, or null entries, take no space at all.
            if (flaggable != null && flaggable.GetFlag())
            {
                foreach (CompositeLinkLabel.TextSegment action in label.EnumerateTextSegments())
                {
                    SizeF sizeF = new SizeF();
                    string text = action.Text;
                    if (text.Length != 0)
                    {
                        if (!action.IsLink)
                        {
                            sizeF = FilterSettingsViewControl.MeasureStringRange(g, text, this.Font);
                            // Plain text gets a 3-pixel gap after it; link text does not.
                            sizeF.Width += 3f;
                        }
                        else
                            sizeF = FilterSettingsViewControl.MeasureStringRange(g, text, this._plainFont);
                        // lineHeight is never reset inside Draw, so every line advances by the
                        // tallest segment measured so far.
                        if (lineHeight < sizeF.Height)
                            lineHeight = sizeF.Height;
                        // With Width 200, X at 150 and a segment 60 wide, 210 exceeds 194, so the
                        // segment moves to a new line indented to X 15.
                        if (location.X + sizeF.Width > this.Width - 6f)
                            location = new PointF(15f, location.Y + lineHeight);
                        if (!action.IsLink)
                        {
                            g.DrawString(text, this.Font, SystemBrushes.WindowText, location);
                        }
                        else
                        {
                            g.DrawString(text, this._plainFont, SystemBrushes.HotTrack, location);
                            // Stored bounds are what the mouse handlers test against.
                            action.Bounds = new RectangleF(location, sizeF);
                            this._actions.Add(action);
                        }
                        location = PointF.Add(location, new SizeF(sizeF.Width, 0.0f));
                    }
                }
                // Each label starts on a fresh line at the left margin.
                location = new PointF(3f, location.Y + lineHeight);
            }
        }
    }

    private void FilterDescriptionControl_MouseMove(object sender, MouseEventArgs e)
    {
        foreach (CompositeLinkLabel.TextSegment action in this._actions)
        {
            if (action.Bounds.Contains(e.Location.X, e.Location.Y))
            {
                this.Cursor = Cursors.Hand;
                return;
            }
        }
        this.Cursor = Cursors.Default;
    }

    private void FilterDescriptionControl_Click(object sender, EventArgs e)
    {
        // Click carries no coordinates, so the screen mouse position is converted to client
        // coordinates.
        Point point = this.PointToClient(Control.MousePosition);
        foreach (CompositeLinkLabel.TextSegment action in this._actions)
        {
            if (action.Bounds.Contains((float)point.X, (float)point.Y))
            {
                // Only the first link containing the point is handled, then a repaint picks up any
                // caption change.
                action.Owner.OnLinkClicked(action.Tag);
                this.Invalidate();
                return;
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
            this.components.Dispose();
        if (disposing && this._plainFont != null)
            this._plainFont.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(FilterSettingsViewControl));
        this.SuspendLayout();
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.Transparent;
        this.Name = "FilterSettingsViewControl";
        this.Click += new EventHandler(this.FilterDescriptionControl_Click);
        this.MouseMove += new MouseEventHandler(this.FilterDescriptionControl_MouseMove);
        this.ResumeLayout(false);
    }
}
