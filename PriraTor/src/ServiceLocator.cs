// Static access to the program's cancellation token and DPI scale for code that is not handed them; it reads them from AppState.
using System.Threading;

internal static class ServiceLocator
{
    public static CancellationToken CancellationToken
    {
        get { return AppState.CancellationTokenSource.Token; }
    }

    public static float ScaleFactor
    {
        get { return AppState.ScaleFactor; }
    }
}
