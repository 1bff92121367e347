/*
 * Swaps a control's cursor for the wait cursor while an instance is alive and puts the saved
 * cursor back on Dispose, so callers wrap slow work in a using block.
 */
using System;
using System.Windows.Forms;

public sealed class BusyIndicator : IDisposable
{
    private readonly Cursor previousCursorType;

    private readonly Control control;

    /// <summary>
    /// A null control makes the instance do nothing, and Dispose then leaves every cursor alone.
    /// </summary>
    public BusyIndicator(Control control)
    {
        if (control != null)
        {
            this.control = control;
            this.previousCursorType = this.control.Cursor;
            this.control.Cursor = Cursors.WaitCursor;
        }
    }

    public void Dispose()
    {
        if (this.control != null)
        {
            this.control.Cursor = this.previousCursorType;
        }
    }

    public static IDisposable ShowWaitCursor()
    {
        return new BusyIndicator(AppState.MainForm);
    }
}
