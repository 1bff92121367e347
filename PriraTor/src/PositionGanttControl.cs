/*
 * Draws a scrollable Gantt chart of trading positions, one horizontal lane per instrument and one
 * bar per position, on a DevExpress scrollable control. SetPositions works out the date range and
 * zoom step, and DoUIWork builds the lanes and sizes the scroll area. OnPaint then hands drawing
 * to GanttRenderer, which paints the background, lane labels, the splitter, the time axis, the
 * bars, a detail box and a hover caption. Mouse handlers send hit tests to the renderer, which
 * flips selected and hovered flags on bars and on the splitter. A change of bar selection raises
 * PositionSelected. Every x coordinate comes from the same formula: days since range start ×
 * pixelsPerDay × ScaleFloat(5f) × dayStep − horizontal scroll + content left edge.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.View;
using DevExpress.XtraEditors;

public sealed class PositionGanttControl : XtraScrollableControl
{
    private IContainer components;
    /// <summary>
    /// Owns all drawing state for this control (lanes, date range, day step, pixels per day,
    /// splitter). Every paint, hit test and resize goes through it.
    /// </summary>
    private readonly GanttRenderer _dcHelper;
    /// <summary>
    /// Positions from the last SetPositions call, sorted by start date. It stays null until then,
    /// and DoUIWork and GetPositions treat null as "nothing loaded".
    /// </summary>
    private IPositionView[] tempPosViews;
    /// <summary>
    /// The range actually shown. It starts from marginStart/marginEnd and is widened by
    /// SetPositions to cover every position's start and end.
    /// </summary>
    private DateTime startDateToShow;
    private DateTime endDateToShow;
    /// <summary>
    /// Requested bounds that seed the shown range. They take effect only on the next SetPositions
    /// call.
    /// </summary>
    private DateTime marginStart;
    private DateTime marginEnd;
    /// <summary>
    /// Zoom multiplier chosen from the span of the data (1 to 32). It is kept in step with the
    /// renderer's dayStep, and the scroll width formula uses this copy.
    /// </summary>
    private int _dateLevel;

    /// <summary>
    /// Private event; subscribers attach and detach only through AddPositionSelectedHandler and
    /// RemovePositionSelectedHandler.
    /// </summary>
    private event EventHandler<PositionSelectedEventArgs> PositionSelected;

    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    public static extern uint SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

    public PositionGanttControl()
    {
        // Sets the zoom multiplier before the renderer exists. The renderer keeps its own dayStep,
        // which also starts at 1.
        SetTickInterval(1);
        InitializeComponent();
        _dcHelper = new GanttRenderer(this);
        // A scroll moves every bar and tick, so the whole control, children included, is
        // repainted.
        this.Scroll += this.OnScrolled;
        AllowTouchScroll = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(PositionGanttControl));
        this.SuspendLayout();
        resources.ApplyResources(this, "$this");
        this.DoubleBuffered = true;
        this.Name = "PositionGanttControl";
        this.ResumeLayout(false);
    }

    public void AddPositionSelectedHandler(EventHandler<PositionSelectedEventArgs> handler)
    {
        PositionSelected += handler;
    }

    public void RemovePositionSelectedHandler(EventHandler<PositionSelectedEventArgs> handler)
    {
        PositionSelected -= handler;
    }

    public int GetTickInterval()
    {
        return _dateLevel;
    }

    private void SetTickInterval(int value)
    {
        _dateLevel = value;
    }

    private void OnScrolled(object sender, XtraScrollEventArgs e)
    {
        this.Invalidate(true);
    }

    public void AddPosition(IPositionView position)
    {
        // The renderer call only marks matching entries as selected. The repaint makes that
        // visible.
        _dcHelper.AddPosition(position);
        this.Invalidate();
    }

    protected void RaisePositionSelected(IPositionView position)
    {
        // Copies the delegate to a local first, so a handler removed between the null check and
        // the call cannot cause a null invocation. Handlers receive a null sender and may receive
        // a null position.
        EventHandler<PositionSelectedEventArgs> handler = PositionSelected;
        if (handler != null)
        {
            handler(null, new PositionSelectedEventArgs(position));
        }
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
        base.OnPaint(pe);
        pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        // With an empty or inverted range there is nothing to lay out, so only the base background
        // is painted.
        if (endDateToShow > startDateToShow)
        {
            _dcHelper.DrawContent(pe.Graphics);
        }
    }

    protected override void OnResize(EventArgs e)
    {
        // 当用户调整窗口大小时，发生此事件
        base.OnResize(e);
        this.Invalidate();
    }

    // 滚动时暂停重绘，滚动完成后再恢复并刷新
    protected override void WndProc(ref Message m)
    {
        // 0x114, 0x115 and 0x20A are the Win32 WM_HSCROLL, WM_VSCROLL and WM_MOUSEWHEEL messages.
        // 0x0B is WM_SETREDRAW: wParam 0 stops drawing during base handling, 1 turns it back on,
        // and Invalidate then forces one repaint at the new offset.
        if (m.Msg == 0x114 || m.Msg == 0x115 || m.Msg == 0x20A)
        {
            SendMessage(this.Handle, 0x0b, 0, 0);
            base.WndProc(ref m);
            SendMessage(this.Handle, 0x0b, 1, 0);
            this.Invalidate();
            return;
        }
        base.WndProc(ref m);
    }

    public float GetPixelsPerDay()
    {
        return _dcHelper.GetPixelsPerDay();
    }

    public void SetPixelsPerDay(float scale)
    {
        // Changing the zoom changes the total width, so the scroll extent is recomputed here with
        // the same formula DoUIWork uses.
        _dcHelper.SetPixelsPerDay(scale);
        this.Invalidate(true);
        TimeSpan span = this.endDateToShow - this.startDateToShow;
        // Example: a 30-day span, tick interval 8 and 1 pixel per day give 30 × ScaleFloat(5f) × 8
        // pixels of timeline. The left label column width is added next.
        int totalWidth = (int)(span.TotalDays * AppState.ScaleFloat(5f) * GetPixelsPerDay() * this.GetTickInterval());
        Rectangle clientRect = _dcHelper.GetContentBounds();
        this.AutoScrollMinSize = new Size(totalWidth + clientRect.Left, this.GetContentHeight() + AppState.ScaleInt(20));
    }

    public void SetRequestedEnd(DateTime end)
    {
        // Only stored here. The next SetPositions call reads it.
        this.marginEnd = end;
    }

    public void SetRequestedStart(DateTime start)
    {
        this.marginStart = start;
    }

    public int GetContentHeight()
    {
        // Sums every lane's height. Each GetHeight call re-runs that lane's row packing, so the
        // result matches what DrawContent lays out.
        int height = 0;
        foreach (InstrumentLane lane in this._dcHelper.GetLanes())
        {
            height = height + lane.GetHeight();
        }// foreach
        return height;
    }

    public IEnumerable<IPositionView> GetPositions()
    {
        // Returns null until SetPositions has been called with a non-null sequence.
        return this.tempPosViews;
    }

    public void SetPositions(IEnumerable<IPositionView> positions)
    {
        // A null argument leaves the current positions, range and lanes untouched.
        if (positions == null) return;
        this.startDateToShow = marginStart;
        this.endDateToShow = marginEnd;
        // Sorting by start date matters later: RowPacker assumes bars within a lane arrive in
        // ascending start order, and the later grouping keeps this order.
        this.tempPosViews = positions.OrderBy(p => p.Position.StartDate).ToArray();
        foreach (var position in this.tempPosViews)
        {
            if (this.startDateToShow > position.Position.StartDate)
            {
                // Only the start is truncated to midnight. The end keeps its time of day, so the
                // last bar ends exactly at the range end.
                this.startDateToShow = position.Position.StartDate.Date; //Date 只返回日期而不是日期时间
            }
            if (this.endDateToShow < position.Position.StartDate)
            {
                this.endDateToShow = position.Position.StartDate;
            }
            if (position.Position.EndDate.HasValue)
            {
                if (this.startDateToShow > position.Position.EndDate.Value)
                {
                    this.startDateToShow = position.Position.EndDate.Value.Date;
                }
                if (this.endDateToShow < position.Position.EndDate.Value)
                {
                    this.endDateToShow = position.Position.EndDate.Value;
                }
            }
        }// foreach
        // TimeSpan.Days counts whole days only, so a span of 180 days and 23 hours still falls in
        // the "> 90" band.
        TimeSpan span = this.endDateToShow - this.startDateToShow;
        // Shorter spans get a larger multiplier so short histories still fill a usable width.
        // Example: a 30-day span matches "> 20" and gets 8; a 5-day span gets 32. Both copies of
        // the step must be set together because the scroll width and the drawing read different
        // copies.
        if (span.Days > 180)
        {
            this.SetTickInterval(1);
            this._dcHelper.SetDayStep(1);
        }
        else if (span.Days > 90)
        {
            this.SetTickInterval(2);
            this._dcHelper.SetDayStep(2);
        }
        else if (span.Days > 45)
        {
            this.SetTickInterval(4);
            this._dcHelper.SetDayStep(4);
        }
        else if (span.Days > 20)
        {
            this.SetTickInterval(8);
            this._dcHelper.SetDayStep(8);
        }
        else if (span.Days > 10)
        {
            this.SetTickInterval(16);
            this._dcHelper.SetDayStep(16);
        }
        else
        {
            this.SetTickInterval(32);
            this._dcHelper.SetDayStep(32);
        }
        this.DoUIWork();
    }

    private void DoUIWork()
    {
        // Lanes are cleared first, so a null position list leaves an empty chart rather than stale
        // lanes.
        this._dcHelper.ClearLanes();
        if (this.tempPosViews == null)
        {
            return;
        }

        // The range is stored even when it is inverted, but no lanes are built in that case.
        this._dcHelper.SetRangeEnd(this.endDateToShow);
        this._dcHelper.SetRangeStart(this.startDateToShow);

        if (this.startDateToShow > this.endDateToShow)
        {
            return;
        }

        // Lanes follow ticker order because GroupBy keeps first-appearance order. LINQ OrderBy is
        // stable, so bars inside each group stay in the start-date order from SetPositions, as
        // RowPacker needs.
        var groups = this.tempPosViews.OrderBy(p => p.Instrument.Ticker).GroupBy(p => p.Instrument.ID);
        foreach (var group in groups)
        {
            InstrumentLane container = null;
            foreach (var position in group)
            {
                // Each instrument ID gets exactly one lane, created on its first position.
                if (container == null)
                {
                    container = new InstrumentLane(this._dcHelper, position.Instrument);
                    this._dcHelper.GetLanes().Add(container);
                }
                container.GetEntries().Add(new PositionBar(position, container));
            }// foreach
        }// foreach

        // Recomputes the label column from the new tickers, replacing any width the user dragged
        // the splitter to.
        this._dcHelper.UpdateLeftColumnWidth();

        // Width is the timeline length plus the label column; height is the sum of lane heights
        // plus a scaled bottom margin of 20.
        this.AutoScrollMinSize = new Size(
                                    (int)((this.endDateToShow - this.startDateToShow).TotalDays
                                    * AppState.ScaleFloat(5f) * this.GetTickInterval() * GetPixelsPerDay()) + this._dcHelper.GetContentBounds().Left,
                                    GetContentHeight() + AppState.ScaleInt(20));
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        // SelectEntryAt returns true only when some bar's selection flag changed, so clicking the
        // already selected bar or empty space twice raises nothing.
        if (_dcHelper.SelectEntryAt(e.X, e.Y))
        {
            this.Invalidate(true);
            // Lane entries come before the splitter in GetSelectedItems, so the first item is a
            // bar whenever any bar is selected. Otherwise the handlers get null, meaning the
            // selection was cleared.
            PositionBar selected = _dcHelper.GetSelectedItems().FirstOrDefault() as PositionBar;
            if (selected != null)
            {
                RaisePositionSelected(selected.GetPosition());
            }
            else
            {
                RaisePositionSelected(null);
            }
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        // Selects the splitter when the press is within 5 scaled pixels of its x, and deselects it
        // otherwise. That flag decides whether later drags resize the column.
        if (_dcHelper.TrySelectSplitterAt(e.X, e.Y))
        {
            this.Invalidate(true);
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        // 按住左键拖动分隔线时调整左侧列宽，并重新绘制视图
        if (e.Button == MouseButtons.Left)
        {
            // ResizeLeftColumn does nothing unless the splitter was selected on mouse down, so a
            // left-drag started over a bar falls through to hover handling.
            if (_dcHelper.TryResizeSplitterAt(e.X, e.Y))
            {
                this.Invalidate(true);
                return;
            }
        }
        // Repaints and updates the cursor only when some hover flag actually changed, which avoids
        // a repaint on every mouse move.
        if (_dcHelper.UpdateHoverAt(e.X, e.Y))
        {
            // Resets first so the cursor goes back to the arrow when the pointer leaves the
            // splitter and nothing else is hovered.
            this.Cursor = Cursors.Default;
            GanttItem hovered = _dcHelper.GetHoveredItems().FirstOrDefault();
            if (hovered != null)
            {
                this.Cursor = hovered.GetCursor();
            }
            this.Invalidate(true);
        }
    }

    /// <summary>
    /// Draggable vertical line between the ticker label column and the timeline. Its leftWidth is
    /// also the left offset of the content bounds, so moving it shifts every bar, tick and label.
    /// </summary>
    public sealed class ColumnSplitter : GanttItem
    {
        private readonly GanttRenderer renderer;
        /// <summary>
        /// Initial width of the label column. UpdateLeftColumnWidth replaces it once lanes exist.
        /// </summary>
        private int leftWidth = AppState.ScaleInt(80);

        public ColumnSplitter(GanttRenderer renderer)
        {
            this.renderer = renderer;
        }

        public void Draw(Graphics g)
        {
            Rectangle bounds = renderer.GetContentBounds();
            Pen pen = Pens.LightGray;
            if (isHovered)
            {
                pen = Pens.Gray;
            }
            // Selected is checked after hovered, so the thicker selected pen wins when both flags
            // are set.
            if (isSelected)
            {
                pen = GanttRenderer.selectedSplitterPen;
            }
            g.DrawLine(pen, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom);
        }

        public int GetLeftWidth()
        {
            return leftWidth;
        }

        public void SetLeftWidth(int value)
        {
            leftWidth = value;
        }

        internal bool UpdateHoverState(int x, int y)
        {
            bool old = isHovered;
            // Hit test on x only: the pointer counts when it lies strictly within ScaleFloat(5f)
            // of the line, at any height. Example with a width of 80 and a factor of 1: x from 76
            // to 84 counts.
            isHovered = x < leftWidth + AppState.ScaleFloat(5f) && x > GetLeftWidth() - AppState.ScaleFloat(5f);
            // Returns whether the flag changed, not the flag itself, so callers repaint only on
            // transitions.
            return old != isHovered;
        }

        internal bool UpdateSelectedState(int x, int y)
        {
            bool old = isSelected;
            isSelected = x < leftWidth + AppState.ScaleFloat(5f) && x > GetLeftWidth() - AppState.ScaleFloat(5f);
            return old != isSelected;
        }

        internal IEnumerable<GanttItem> GetSelectedItems()
        {
            // Yields the splitter only while its flag is set, so GanttRenderer can concatenate it
            // after the lane entries.
            return WinFormsExtensions.ToSingleItemSequence(this).Where(s => s.isSelected).Cast<GanttItem>();
        }

        internal IEnumerable<GanttItem> GetHoveredItems()
        {
            return WinFormsExtensions.ToSingleItemSequence(this).Where(s => s.isHovered).Cast<GanttItem>();
        }

        public override Cursor GetCursor()
        {
            return Cursors.VSplit;
        }

        public bool ResizeLeftColumn(int x, int y)
        {
            // Moves the column only while the splitter is selected, i.e. after a mouse down on it.
            if (isSelected)
            {
                // The new width is the raw pointer x, clamped to 20–400 unscaled pixels. Example:
                // dragging to x = 500 gives 400, and x = 5 gives 20.
                leftWidth = x;
                if (leftWidth < 20)
                {
                    leftWidth = 20;
                }
                if (leftWidth > 400)
                {
                    leftWidth = 400;
                }
                return true;
            }
            return false;
        }
    }

    public sealed class PositionSelectedEventArgs : EventArgs
    {
        private IPositionView _view;

        public PositionSelectedEventArgs(IPositionView view)
        {
            this._view = view;
        }

        public IPositionView GetPosition()
        {
            return _view;
        }
    }

    /// <summary>
    /// One position drawn as a horizontal line in its lane, green for long and red for short. Its
    /// row, and so its y, is assigned by the lane's RowPacker on every draw.
    /// </summary>
    public sealed class PositionBar : GanttItem
    {
        private readonly IPositionView position;
        private readonly InstrumentLane lane;
        /// <summary>
        /// Vertical pixel centre of the bar. It is set in DrawEntries before Draw and reused by
        /// ContainsPoint and DrawDetails, so hit tests use the positions from the last paint.
        /// </summary>
        private int rowY;

        private static Bitmap longArrow = ImageResources.GetArrowSmallGreen();
        private static Bitmap shortArrow = ImageResources.GetArrowSmallRed();

        public PositionBar(IPositionView position, InstrumentLane lane)
        {
            this.position = position;
            this.lane = lane;
        }

        public IPositionView GetPosition()
        {
            return position;
        }

        public int GetRowY()
        {
            return rowY;
        }

        public void SetRowY(int value)
        {
            rowY = value;
        }

        public bool IsSelectedBar()
        {
            return isSelected;
        }

        public void SetSelected(bool value)
        {
            isSelected = value;
        }

        public bool IsHoveredBar()
        {
            return isHovered;
        }

        public void SetHovered(bool value)
        {
            isHovered = value;
        }

        public void Draw(Graphics g)
        {
            GanttRenderer renderer = lane.GetRenderer();
            int dayStep = renderer.GetDayStep();
            bool isLong = position.LongOrShort == PositionDirection.Long;

            // Pixel x of the position start on the scrolled timeline. It is clamped next so bars
            // that begin left of the visible area do not overlap the label column.
            float rawStart = (float)(position.StartDate - renderer.GetRangeStart()).TotalDays * renderer.GetPixelsPerDay() * AppState.ScaleFloat(5f) * dayStep - renderer.GetHorizontalOffset()
                             + renderer.GetContentBounds().Left;
            float startX = Math.Max((float)renderer.GetContentBounds().Left, rawStart);
            // Open positions run to the end of the shown range.
            DateTime end = position.EndDate.HasValue ? position.EndDate.Value : renderer.GetRangeEnd();
            float rawEnd = (float)(end - renderer.GetRangeStart()).TotalDays * renderer.GetPixelsPerDay() * AppState.ScaleFloat(5f) * dayStep - renderer.GetHorizontalOffset()
                           + renderer.GetContentBounds().Left;
            float endX = Math.Max((float)renderer.GetContentBounds().Left, rawEnd);

            Pen pen = isLong ? GanttRenderer.longPen : GanttRenderer.shortPen;
            if (isHovered)
            {
                pen = isLong ? GanttRenderer.hoveredLongPen : GanttRenderer.hoveredShortPen;
            }
            if (isSelected)
            {
                pen = isLong ? GanttRenderer.selectedLongPen : GanttRenderer.selectedShortPen;
            }
            // The pens are shared static instances, so both caps are set on every draw; otherwise
            // the previous bar's caps would carry over. A clipped end gets a flat cap, an
            // unclipped one a round anchor.
            pen.StartCap = startX != rawStart ? LineCap.Flat : LineCap.RoundAnchor;
            pen.EndCap = endX != rawEnd ? LineCap.Flat : LineCap.RoundAnchor;
            // Open positions end in an arrow whatever the clipping.
            if (!position.IsClosed)
            {
                pen.EndCap = LineCap.ArrowAnchor;
            }
            g.DrawLine(pen, startX, rowY, endX, rowY);

            Bitmap arrow = isLong ? longArrow : shortArrow;
            // The direction icon sits 12 pixels left of the bar start, never left of x = 81. It is
            // drawn only if it still starts before the bar's end. Example: startX 200 puts the
            // icon at 188.
            int iconX = (int)startX - 12;
            if (iconX < 81)
            {
                iconX = 81;
            }
            if (iconX < endX)
            {
                g.DrawImageUnscaled(arrow, iconX, rowY - arrow.Height / 2);
            }
        }

        public void DrawIfActive(Graphics g)
        {
            // Selected or hovered bars are painted again right after their first paint in
            // DrawEntries.
            if (isSelected || isHovered)
            {
                Draw(g);
            }
        }

        public bool TrySelectAt(int x, int y)
        {
            bool old = isSelected;
            // Stores the hit result, so a click anywhere else clears this bar's selection. Returns
            // true only on a change.
            isSelected = ContainsPoint(x, y);
            return old != isSelected;
        }

        public bool TryHoverAt(int x, int y)
        {
            bool old = isHovered;
            isHovered = ContainsPoint(x, y);
            return old != isHovered;
        }

        public bool ContainsPoint(int x, int y)
        {
            GanttRenderer renderer = lane.GetRenderer();
            int dayStep = renderer.GetDayStep();
            // Repeats Draw's geometry exactly, so a change to one formula must be made in both or
            // clicks will miss the drawn bar.
            float rawStart = (float)(position.StartDate - renderer.GetRangeStart()).TotalDays * renderer.GetPixelsPerDay() * AppState.ScaleFloat(5f) * dayStep - renderer.GetHorizontalOffset()
                             + renderer.GetContentBounds().Left;
            float startX = Math.Max((float)renderer.GetContentBounds().Left, rawStart);
            DateTime end = position.EndDate.HasValue ? position.EndDate.Value : renderer.GetRangeEnd();
            float rawEnd = (float)(end - renderer.GetRangeStart()).TotalDays * renderer.GetPixelsPerDay() * AppState.ScaleFloat(5f) * dayStep - renderer.GetHorizontalOffset()
                           + renderer.GetContentBounds().Left;
            float endX = Math.Max((float)renderer.GetContentBounds().Left, rawEnd);
            // Vertical tolerance is |y − rowY| < 4 and horizontal tolerance is 1 pixel past each
            // clamped end. Example: rowY 50 accepts y 47 to 53.
            return Math.Abs(y - rowY) < 4 && startX - 1f <= x && endX + 1f >= x;
        }
    }

    /// <summary>
    /// One instrument's row band: holds its bars, packs overlapping bars into sub-rows, and draws
    /// the ticker label and type icon in the left column.
    /// </summary>
    public sealed class InstrumentLane
    {
        private readonly GanttRenderer renderer;
        private readonly InstrumentExt instrument;
        /// <summary>
        /// Pixel y of the lane's top edge, already adjusted for vertical scroll. DrawContent sets
        /// it before each label and bar pass.
        /// </summary>
        private int top;
        private readonly List<PositionBar> entries = new List<PositionBar>();
        private int baseHeight = AppState.ScaleInt(20);
        private int rowHeight = AppState.ScaleInt(10);
        private RowPacker packer = new RowPacker();

        public InstrumentLane(GanttRenderer renderer, InstrumentExt instrument)
        {
            this.renderer = renderer;
            this.instrument = instrument;
        }

        public List<PositionBar> GetEntries()
        {
            return entries;
        }

        public GanttRenderer GetRenderer()
        {
            return renderer;
        }

        public int GetTop()
        {
            return top;
        }

        public void SetTop(int value)
        {
            top = value;
        }

        public int GetHeight()
        {
            // Every lane has at least baseHeight, and each extra sub-row adds rowHeight. Example:
            // three mutually overlapping bars use rows 0–2, giving baseHeight + 2 × rowHeight.
            return baseHeight + GetMaxRow() * rowHeight;
        }

        private int GetMaxRow()
        {
            int maxRow = 0;
            // The packer keeps state between calls, so it is cleared and all entries re-packed.
            // That gives the same rows DrawEntries will assign.
            packer.ClearRows();
            foreach (PositionBar entry in entries)
            {
                int row = packer.AssignRow(entry);
                if (row > maxRow)
                {
                    maxRow = row;
                }
            }
            return maxRow;
        }

        public void DrawLabel(Graphics g)
        {
            // Skips lanes whose top has scrolled above the control or below the content area.
            if (top < 0 || top > renderer.GetContentBounds().Height)
            {
                return;
            }
            Rectangle bounds = renderer.GetContentBounds();
            using (Pen linePen = new Pen(ChartColors.WindowColor(), AppState.ScaleFloat(1f)))
            {
                g.DrawLine(linePen, (float)bounds.Left, (float)top, (float)bounds.Right, (float)top);
            }
            SizeF size = g.MeasureString(instrument.Ticker, renderer.GetLabelFont());
            // The ticker is right-aligned to end 15 pixels left of the content edge, leaving room
            // for the type icon between text and timeline.
            g.DrawString(instrument.Ticker, renderer.GetLabelFont(), ChartColors.ControlTextBrush(), new PointF(bounds.Left - 3 - size.Width - 12f, (float)(top - 6)));
            Image icon = GetTypeIcon(instrument.Type);
            if (icon != null)
            {
                g.DrawImageUnscaled(icon, bounds.Left - 9 - 8, top - 7);
            }
        }

        public float MeasureTickerWidth()
        {
            return TextRenderer.MeasureText(instrument.Ticker, renderer.GetLabelFont()).Width;
        }

        public long GetInstrumentId()
        {
            return instrument.ID;
        }

        private static Image GetTypeIcon(InstrumentType type)
        {
            Image icon = null;
            // Types not listed, and Other, leave icon null, so DrawLabel draws no icon for them.
            switch (type)
            {
                case InstrumentType.Stock:
                    icon = ImageResources.GetSphereBlack();
                    break;
                case InstrumentType.Forex:
                    icon = ImageResources.GetSphereYellow();
                    break;
                case InstrumentType.Future:
                    icon = ImageResources.GetSphereRed();
                    break;
                case InstrumentType.Fund:
                    icon = ImageResources.GetSphereGreen();
                    break;
                case InstrumentType.Bond:
                    icon = ImageResources.GetSphereBlue();
                    break;
                case InstrumentType.Option:
                    icon = ImageResources.GetSphereWhite();
                    break;
                case InstrumentType.Index:
                    icon = ImageResources.GetSphereOrange();
                    break;
                case InstrumentType.Cfd:
                    icon = ImageResources.GetSphereDarkGreen();
                    break;
                case InstrumentType.Spread:
                    icon = ImageResources.GetCubesBlue();
                    break;
                case InstrumentType.Other:
                    break;
            }
            return icon;
        }

        internal void DrawEntries(Graphics g)
        {
            packer.ClearRows();
            foreach (PositionBar entry in entries)
            {
                int row = packer.AssignRow(entry);
                // Row spacing uses ScaleFloat(10f), which is the value rowHeight is built from, so
                // bars line up with the lane height from GetHeight.
                entry.SetRowY(Convert.ToInt32(top + row * AppState.ScaleFloat(10f)));
                // Bars scrolled above the top are skipped. Their rowY is still updated, so hit
                // testing uses the off-screen coordinate.
                if (entry.GetRowY() < 0)
                {
                    continue;
                }
                if (entry.GetRowY() <= renderer.GetContentBounds().Height)
                {
                    entry.Draw(g);
                    entry.DrawIfActive(g);
                }
            }
        }

        public void SelectByPositionId(long positionId)
        {
            // Sets the flag on every entry, so only bars whose position ID matches stay selected
            // in this lane.
            entries.ForEach(entry => entry.SetSelected(entry.GetPosition().ID == positionId));
        }

        public bool SelectEntryInLane(int x, int y)
        {
            // Count() instead of Any() is deliberate: it makes TrySelectAt run on every entry, so
            // bars away from the click lose their selection too.
            return entries.Where(entry => entry.TrySelectAt(x, y)).Count() > 0;
        }

        internal IEnumerable<GanttItem> GetSelectedEntries()
        {
            return entries.Where(entry => entry.IsSelectedBar()).Cast<GanttItem>();
        }

        public bool HoverEntryInLane(int x, int y)
        {
            // As with selection, every entry is visited so hover flags on bars the pointer has
            // left are cleared.
            return entries.Where(entry => entry.TryHoverAt(x, y)).Count() > 0;
        }

        internal IEnumerable<GanttItem> GetHoveredEntries()
        {
            return entries.Where(entry => entry.IsHoveredBar()).Cast<GanttItem>();
        }

        /// <summary>
        /// Greedy interval packing: keeps the last bar placed in each row index. It assumes bars
        /// arrive in ascending start order.
        /// </summary>
        public sealed class RowPacker
        {
            private Dictionary<int, PositionBar> rows = new Dictionary<int, PositionBar>();

            public RowPacker()
            {
            }

            public int AssignRow(PositionBar bar)
            {
                int row = 0;
                while (true)
                {
                    if (rows.ContainsKey(row))
                    {
                        IPositionView occupant = rows[row].GetPosition();
                        if (occupant.EndDate.HasValue)
                        {
                            if (occupant.EndDate.Value < bar.GetPosition().StartDate)
                            {
                                // Example: A (Jan 1–5) takes row 0; B (Jan 3–8) overlaps A and
                                // takes row 1; C (Jan 6–9) starts after A ends and replaces A in
                                // row 0.
                                rows[row] = bar;
                                return row;
                            }
                        }
                    }
                    else
                    {
                        rows[row] = bar;
                        return row;
                    }
                    // The loop always ends, because only finitely many rows exist and the first
                    // unused index is taken.
                    row++;
                }
            }

            public void ClearRows()
            {
                rows.Clear();
            }
        }
    }

    /// <summary>
    /// Holds the shared layout state (range, dayStep, pixelsPerDay, lanes, splitter) and does all
    /// drawing and hit-test routing. It reads scroll offsets and size from the owning control at
    /// call time.
    /// </summary>
    public sealed class GanttRenderer
    {
        private readonly XtraScrollableControl scrollControl;
        private readonly ColumnSplitter splitter;
        private DateTime rangeStart;
        private DateTime rangeEnd;
        /// <summary>
        /// Shared static pens. PositionBar.Draw changes their caps, so they are state shared across
        /// all bars and all controls.
        /// </summary>
        public static readonly Pen longPen;
        public static readonly Pen shortPen;
        public static readonly Pen selectedLongPen;
        public static readonly Pen selectedShortPen;
        public static readonly Pen hoveredLongPen;
        public static readonly Pen hoveredShortPen;
        public static readonly Pen gridPen;
        public static readonly Pen selectedSplitterPen;
        /// <summary>
        /// Visible-day cutoffs that choose the time axis granularity. They are scaled like the
        /// other pixel constants.
        /// </summary>
        private static readonly float monthThreshold;
        private static readonly float halfMonthThreshold;
        private static readonly float weekThreshold;
        private static readonly float threeDayThreshold;
        private static readonly float dayThreshold;
        private static readonly float twelveHourThreshold;
        private static readonly float sixHourThreshold;
        private int dayStep;

        static GanttRenderer()
        {
            longPen = new Pen(Color.Green, AppState.ScaleFloat(3f));
            shortPen = new Pen(Color.Red, AppState.ScaleFloat(3f));
            selectedLongPen = new Pen(Color.Green, AppState.ScaleFloat(4f));
            selectedShortPen = new Pen(Color.Red, AppState.ScaleFloat(4f));
            hoveredLongPen = new Pen(Color.DarkGreen, AppState.ScaleFloat(3f));
            hoveredShortPen = new Pen(Color.DarkRed, AppState.ScaleFloat(3f));
            gridPen = new Pen(Color.LightGray, AppState.ScaleFloat(0.1f));
            selectedSplitterPen = new Pen(Color.Gray, AppState.ScaleFloat(3f));
            monthThreshold = AppState.ScaleFloat(400f);
            halfMonthThreshold = AppState.ScaleFloat(200f);
            weekThreshold = AppState.ScaleFloat(100f);
            threeDayThreshold = AppState.ScaleFloat(50f);
            dayThreshold = AppState.ScaleFloat(10f);
            twelveHourThreshold = AppState.ScaleFloat(5f);
            sixHourThreshold = AppState.ScaleFloat(2.5f);
            // Default caps; PositionBar.Draw overwrites them on every draw.
            longPen.StartCap = LineCap.RoundAnchor;
            longPen.EndCap = LineCap.RoundAnchor;
            shortPen.StartCap = LineCap.RoundAnchor;
            shortPen.EndCap = LineCap.RoundAnchor;
        }

        private readonly List<InstrumentLane> lanes = new List<InstrumentLane>();
        private float pixelsPerDay = 1f;

        public GanttRenderer(XtraScrollableControl scrollControl)
        {
            SetDayStep(1);
            this.scrollControl = scrollControl;
            splitter = new ColumnSplitter(this);
        }

        public int GetDayStep()
        {
            return dayStep;
        }

        public void SetDayStep(int value)
        {
            dayStep = value;
        }

        public DateTime GetRangeStart()
        {
            return rangeStart;
        }

        public void SetRangeStart(DateTime value)
        {
            rangeStart = value;
        }

        public DateTime GetRangeEnd()
        {
            return rangeEnd;
        }

        public void SetRangeEnd(DateTime value)
        {
            rangeEnd = value;
        }

        public List<InstrumentLane> GetLanes()
        {
            return lanes;
        }

        public Rectangle GetContentBounds()
        {
            Rectangle client = scrollControl.ClientRectangle;
            // Removes the label column on the left and an unscaled 20-pixel strip at the bottom
            // for the axis labels. Everything in the timeline is positioned against this
            // rectangle.
            return new Rectangle(client.Left + splitter.GetLeftWidth(), client.Top, client.Width - splitter.GetLeftWidth(), client.Height - 20);
        }

        public Font GetLabelFont()
        {
            return scrollControl.Font;
        }

        public int GetHorizontalOffset()
        {
            return scrollControl.HorizontalScroll.Value;
        }

        public int GetVerticalOffset()
        {
            return scrollControl.VerticalScroll.Value;
        }

        public XtraScrollableControl GetScrollControl()
        {
            return scrollControl;
        }

        public void UpdateLeftColumnWidth()
        {
            // With no lanes the maximum stays 0, so the column shrinks to the scaled 15-pixel
            // padding alone.
            float maxWidth = 0f;
            foreach (InstrumentLane lane in lanes)
            {
                float width = lane.MeasureTickerWidth();
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
            }
            splitter.SetLeftWidth((int)maxWidth + AppState.ScaleInt(15));
        }

        private void GetBackgroundColors(out Color topColor, out Color bottomColor)
        {
            Color baseColor = ChartColors.WindowColor();
            int redLow, redHigh;
            // Each RGB channel of the window colour is spread into a 30-wide band, giving the
            // vertical background gradient its two end colours.
            SplitChannel(baseColor.R, out redLow, out redHigh);
            int greenLow, greenHigh;
            SplitChannel(baseColor.G, out greenLow, out greenHigh);
            int blueLow, blueHigh;
            SplitChannel(baseColor.B, out blueLow, out blueHigh);
            topColor = Color.FromArgb(baseColor.A, redLow, greenLow, blueLow);
            bottomColor = Color.FromArgb(baseColor.A, redHigh, greenHigh, blueHigh);
        }

        private void SplitChannel(int value, out int lower, out int upper)
        {
            // Bands near the ends are shifted inward so both values stay within 0–255. Examples:
            // 10 gives 0/30, 100 gives 85/115, 250 gives 225/255.
            if (value <= 15)
            {
                lower = 0;
                upper = 30;
                return;
            }
            if (value >= 240)
            {
                lower = 225;
                upper = 255;
                return;
            }
            lower = value - 15;
            upper = value + 15;
        }

        public void DrawContent(Graphics g)
        {
            Rectangle bounds = GetContentBounds();
            Color topColor, bottomColor;
            GetBackgroundColors(out topColor, out bottomColor);
            // An angle of 90 degrees makes the gradient run from topColor at the top to
            // bottomColor at the bottom.
            using (Brush background = new LinearGradientBrush(bounds, topColor, bottomColor, 90f))
            {
                g.FillRectangle(background, bounds);
                g.DrawRectangle(Pens.LightGray, bounds);
            }

            // Lanes stack downward from a scaled 10-pixel margin, moved up by the vertical scroll.
            float y = AppState.ScaleFloat(10f) - scrollControl.VerticalScroll.Value;
            foreach (InstrumentLane lane in lanes)
            {
                lane.SetTop((int)y);
                lane.DrawLabel(g);
                y += lane.GetHeight();
            }
            splitter.Draw(g);
            // The axis draws full-height grid lines, so it runs after the labels and before the
            // bars to keep the bars on top.
            DrawTimeAxis(g);

            // Second pass: recomputes the same lane tops, then packs and draws the bars.
            y = AppState.ScaleFloat(10f) - scrollControl.VerticalScroll.Value;
            foreach (InstrumentLane lane in lanes)
            {
                lane.SetTop((int)y);
                lane.DrawEntries(g);
                y += lane.GetHeight();
            }

            // Only the first selected bar gets the detail box, and only the first hovered bar gets
            // the caption. Both are drawn last so they cover the chart.
            PositionBar bar = GetSelectedItems().FirstOrDefault() as PositionBar;
            if (bar != null)
            {
                DrawDetails(g, bar);
            }
            bar = GetHoveredItems().FirstOrDefault() as PositionBar;
            if (bar != null)
            {
                DrawHoverCaption(g, bar);
            }
        }

        public void ClearLanes()
        {
            lanes.Clear();
        }

        private void DrawDetails(Graphics g, PositionBar bar)
        {
            IPositionView position = bar.GetPosition();
            int unit = AppState.ScaleInt(5);
            int lineY = unit;
            StringBuilder text = new StringBuilder();
            if (position.LongOrShort != PositionDirection.None)
            {
                text.Append(EnumDisplay.ToDisplayString(position.LongOrShort));
                text.Append(' ');
            }
            text.Append(StringResources.GetPgPosition());
            text.Append(": ");
            text.Append(position.Instrument.Ticker);
            text.Append(" (");
            text.Append(position.Instrument.Type.ToString());
            text.Append(')');
            string title = text.ToString();
            SizeF titleSize = g.MeasureString(title, GetLabelFont());

            // The box holds 21 units of base height plus 3 units for each optional line (spread
            // type, exit date), matching the 3-unit line step below.
            int height = 21 * unit;
            if (bar.GetPosition().Instrument.SpreadType_ != SpreadType.None)
            {
                height += 3 * unit;
            }
            if (position.EndDate.HasValue)
            {
                height += 3 * unit;
            }
            // The box is at least 48 units wide and grows to fit the title.
            int width = (int)titleSize.Width > 48 * unit ? (int)titleSize.Width : 48 * unit;

            Rectangle box;
            // A bar lower than 26 units gets the box at the top, otherwise near the bottom, so the
            // box does not cover the bar it describes. Example: if unit is 5, rowY 140 > 130
            // places it at y = 10.
            if (bar.GetRowY() > 26 * unit)
            {
                box = new Rectangle(GetContentBounds().Right - width - 4 * unit, 2 * unit, width + 2 * unit, height);
            }
            else
            {
                box = new Rectangle(GetContentBounds().Right - width - 4 * unit, scrollControl.Height - 34 * unit, width + 2 * unit, height);
            }

            using (Brush background = new LinearGradientBrush(box, Color.FromArgb(255, 234, 217), Color.FromArgb(255, 190, 135), 90f))
            using (Pen border = new Pen(Color.FromArgb(246, 146, 64)))
            {
                g.FillRectangle(background, box);
                g.DrawRectangle(border, box);
            }

            g.DrawString(title, GetLabelFont(), Brushes.Black, new Point(box.Left + unit, box.Top + unit));

            if (bar.GetPosition().Instrument.SpreadType_ != SpreadType.None)
            {
                lineY += 3 * unit;
                text = new StringBuilder();
                text.Append(StringResources.GetPgSpreadType());
                text.Append(' ');
                text.Append(EnumDisplay.ToDisplayString(bar.GetPosition().Instrument.SpreadType_));
                g.DrawString(text.ToString(), GetLabelFont(), Brushes.Gray, new Point(box.Left + unit, box.Top + lineY));
            }

            lineY += 3 * unit;
            g.DrawString(StringResources.GetPgShares() + ": " + position.Shares.ToString("G29", AppState.BaseFormatCulture),
                GetLabelFont(), Brushes.Gray, new Point(box.Left + unit, box.Top + lineY));

            lineY += 3 * unit;
            g.DrawString(StringResources.GetPgOpen() + ": " + AppState.FormatPrice(position.Position.AverageOpenPrice)
                + ", " + StringResources.GetPgClose() + " : " + AppState.FormatPrice(position.AverageClosePrice),
                GetLabelFont(), Brushes.Gray, new Point(box.Left + unit, box.Top + lineY));

            lineY += 3 * unit;
            g.DrawString(StringResources.GetPgProfit() + ": " + AppState.FormatPrice(position.ProfitInBase, "C")
                + ", " + StringResources.GetPgCommisson() + ": " + AppState.FormatPrice(bar.GetPosition().CommissionInBase, "C"),
                GetLabelFont(), Brushes.Gray, new Point(box.Left + unit, box.Top + lineY));

            lineY += 3 * unit;
            g.DrawString(StringResources.GetPgEntryDate() + ": " + position.StartDate,
                GetLabelFont(), Brushes.Gray, new Point(box.Left + unit, box.Top + lineY));

            if (position.EndDate.HasValue)
            {
                lineY += 3 * unit;
                g.DrawString(StringResources.GetPgExitDate() + ": " + position.EndDate.Value,
                    GetLabelFont(), Brushes.Gray, new Point(box.Left + unit, box.Top + lineY));
            }

            lineY += 3 * unit;
            g.DrawString(string.Format(StringResources.GetPgAccount(), position.AccountName),
                GetLabelFont(), Brushes.Gray, new Point(box.Left + unit, box.Top + lineY));
        }

        private void DrawHoverCaption(Graphics g, PositionBar bar)
        {
            Rectangle box = new Rectangle(scrollControl.ClientRectangle.Left,
                scrollControl.Height - (scrollControl.HorizontalScroll.Visible ? 16 : 0) - 20, 240, 18);
            using (Brush background = new LinearGradientBrush(box, Color.FromArgb(255, 234, 217), Color.FromArgb(255, 190, 135), 90f))
            using (Pen border = new Pen(Color.FromArgb(246, 146, 64)))
            {
                g.FillRectangle(background, box);
                g.DrawRectangle(border, box);
            }
            IPositionView position = bar.GetPosition();
            g.DrawString(StringResources.GetPgPosition() + ": " + position.Instrument.Ticker + " (" + position.Instrument.Type.ToString() + ")",
                GetLabelFont(), Brushes.Black, new Point(box.Left + 2, box.Top + 2));
        }

        private void DrawTimeAxis(Graphics g)
        {
            DateTime previous = DateTime.MinValue;
            float scrollRatio = 1f;
            if (GetScrollControl().HorizontalScroll.Visible)
            {
                // Maximum over LargeChange estimates how many screen widths the timeline spans.
                // Dividing the range by it estimates how many days one screen shows.
                scrollRatio = (float)GetScrollControl().HorizontalScroll.Maximum / (float)GetScrollControl().HorizontalScroll.LargeChange;
            }
            // Example: a 365-day range with a ratio of 2 gives 182 visible days (Days truncates to
            // 365 first). If ScaleFloat leaves values unchanged, that lands in the "> 100" band
            // and ticks every 7 days.
            double visibleDays = (GetRangeEnd() - GetRangeStart()).Days / scrollRatio;

            if (visibleDays > monthThreshold)
            {
                for (DateTime day = GetRangeStart(); day < GetRangeEnd(); day = day.AddDays(1d))
                {
                    float x = (float)(day - GetRangeStart()).TotalDays * GetPixelsPerDay() * AppState.ScaleFloat(5f) * GetDayStep()
                              - GetScrollControl().HorizontalScroll.Value + GetContentBounds().Left;
                    // Days scrolled off to the left only update previous, so the first visible
                    // tick still marks a real month change.
                    if (x < GetContentBounds().Left)
                    {
                        previous = day;
                    }
                    else
                    {
                        // The first visible day never gets a tick unless an earlier day was seen,
                        // because previous starts at MinValue.
                        if (DateTime.MinValue != previous && day.Month != previous.Month)
                        {
                            // January boundaries get a black line labelled with the year; other
                            // months get a grey line with the month abbreviation.
                            Pen pen = day.Month == 1 ? Pens.Black : gridPen;
                            string label = day.ToString("MMM");
                            if (day.Month == 1)
                            {
                                label = day.Year.ToString();
                            }
                            DrawTick(g, label, x, pen);
                        }
                        previous = day;
                    }
                }
                return;
            }
            if (visibleDays > halfMonthThreshold)
            {
                DrawDayTicks(g, 15);
                return;
            }
            if (visibleDays > weekThreshold)
            {
                DrawDayTicks(g, 7);
                return;
            }
            if (visibleDays > threeDayThreshold)
            {
                DrawDayTicks(g, 3);
                return;
            }
            if (visibleDays > dayThreshold)
            {
                DrawDayTicks(g, 1);
                return;
            }
            if (visibleDays > twelveHourThreshold)
            {
                DrawHourTicks(g, 12);
                return;
            }
            if (visibleDays > sixHourThreshold)
            {
                DrawHourTicks(g, 6);
                return;
            }
            DrawHourTicks(g, 3);
        }

        private void DrawHourTicks(Graphics g, int hourStep)
        {
            for (DateTime hour = GetRangeStart(); hour < GetRangeEnd(); hour = hour.AddHours(1d))
            {
                // Same x formula as for days, with hours divided by 24.
                float x = (float)(hour - GetRangeStart()).TotalHours * GetPixelsPerDay() * AppState.ScaleFloat(5f) * GetDayStep() / 24f
                          - GetScrollControl().HorizontalScroll.Value + GetContentBounds().Left;
                if (x < GetContentBounds().Left)
                {
                    continue;
                }
                // At 6- and 12-hour steps midnight is labelled with the day number. At a 3-hour
                // step it gets a time label like the other ticks.
                if (hour.Hour == 0 && hourStep > 3)
                {
                    DrawTick(g, hour.ToString("dd"), x);
                    continue;
                }
                if (hour.Hour % hourStep == 0)
                {
                    DrawTick(g, hour.ToString("t"), x);
                }
            }
        }

        private void DrawDayTicks(Graphics g, int dayInterval)
        {
            int count = 0;
            for (DateTime day = GetRangeStart(); day < GetRangeEnd(); day = day.AddDays(1d))
            {
                // Counting includes off-screen days, so ticks stay on the same dates while
                // scrolling. Example: an interval of 7 marks the 7th, 14th, … day from the range
                // start.
                count++;
                float x = (float)(day - GetRangeStart()).TotalDays * GetPixelsPerDay() * AppState.ScaleFloat(5f) * GetDayStep()
                          - GetScrollControl().HorizontalScroll.Value + GetContentBounds().Left;
                if (!(x < GetContentBounds().Left))
                {
                    if (count % dayInterval == 0)
                    {
                        DrawTick(g, day.ToString("dd-MMM"), x);
                    }
                }
            }
        }

        private void DrawTick(Graphics g, string label, float x)
        {
            DrawTick(g, label, x, gridPen);
        }

        private void DrawTick(Graphics g, string label, float x, Pen pen)
        {
            // The ±1000 span draws the grid line across the whole control height.
            g.DrawLine(pen, x, -1000f, x, 1000f);
            SizeF size = g.MeasureString(label, GetScrollControl().Font);
            int scrollBarHeight = GetScrollControl().HorizontalScroll.Visible ? AppState.ScaleInt(16) : 0;
            // The label is centred on the tick near the bottom edge and raised above the
            // horizontal scrollbar. It is filled with the control colour so grid lines do not show
            // through the text.
            g.FillRectangle(ChartColors.ControlBrush(), x - size.Width / 2f,
                GetScrollControl().Height - size.Height - AppState.ScaleInt(4) - scrollBarHeight, size.Width, size.Height);
            g.DrawString(label, GetScrollControl().Font, ChartColors.ControlTextBrush(), x - size.Width / 2f,
                GetScrollControl().Height - size.Height - AppState.ScaleInt(4) - scrollBarHeight);
        }

        public IEnumerable<GanttItem> GetSelectedItems()
        {
            // Lane entries come before the splitter, which the PositionBar casts in OnMouseUp and
            // DrawContent depend on.
            return lanes.SelectMany(lane => lane.GetSelectedEntries()).Concat(splitter.GetSelectedItems());
        }

        public void AddPosition(IPositionView position)
        {
            // Changes only selection flags: in every lane, bars whose position ID matches become
            // selected and all others are cleared.
            lanes.ForEach(lane => lane.SelectByPositionId(position.Position.ID));
        }

        public bool SelectEntryAt(int x, int y)
        {
            // Count() again forces every lane to run its hit test, clearing selection in lanes
            // that were not clicked.
            return lanes.Where(lane => lane.SelectEntryInLane(x, y)).Count() > 0;
        }

        public bool TrySelectSplitterAt(int x, int y)
        {
            return splitter.UpdateSelectedState(x, y);
        }

        public bool UpdateHoverAt(int x, int y)
        {
            // The splitter is tested first, so its hover flag updates even when the lane checks
            // below decide the result.
            bool splitterChanged = splitter.UpdateHoverState(x, y);
            // The non-short-circuit | combines the lane result with the splitter's. The lane query
            // has already run over every lane.
            return lanes.Where(lane => lane.HoverEntryInLane(x, y)).Count() > 0 | splitterChanged;
        }

        public IEnumerable<GanttItem> GetHoveredItems()
        {
            return lanes.SelectMany(lane => lane.GetHoveredEntries()).Concat(splitter.GetHoveredItems());
        }

        public bool TryResizeSplitterAt(int x, int y)
        {
            return splitter.ResizeLeftColumn(x, y);
        }

        public float GetPixelsPerDay()
        {
            return pixelsPerDay;
        }

        public void SetPixelsPerDay(float value)
        {
            pixelsPerDay = value;
        }
    }

    /// <summary>
    /// Base for items that can be hovered or selected. The flags are protected so each subclass
    /// sets them in its own hit-test methods.
    /// </summary>
    public class GanttItem
    {
        protected bool isSelected;
        protected bool isHovered;

        public virtual Cursor GetCursor()
        {
            return Cursors.Default;
        }
    }
}// class
