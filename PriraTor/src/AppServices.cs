// Application services the chart controls call (HandleException reports a failed background load).
using System;

internal static class AppServices
{
    public static void HandleException(Exception ex)
    {
        UiFeedbackHost.ShowExceptionReport(ex);
    }
}
