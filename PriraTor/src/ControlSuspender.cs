/*
 * Disables a control's redrawing for the lifetime of a using block; disposal re-enables it and
 * repaints, skipping a null control.
 */
using System;
using System.Windows.Forms;

internal struct ControlSuspender : IDisposable
{
	public readonly Control control;

	public ControlSuspender(Control a)
	{
		control = a;
		WinFormsExtensions.SetControlRedraw(control, false);
	}

	void IDisposable.Dispose()
	{
		if (control != null)
		{
			WinFormsExtensions.SetControlRedraw(control, true);
			control.Invalidate();
			control.Refresh();
		}
	}
}
