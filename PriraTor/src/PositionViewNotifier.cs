/*
 * A process-wide static event that announces a change of the current position view. Subscribers
 * register through the add and remove methods. Raising posts the notification through
 * AppState.PostToUi, so handlers are invoked from that posted callback with a null sender.
 */
using System;

public static class PositionViewNotifier
{
    public sealed class PositionViewEventArgs : System.EventArgs
    {
        private PriraTor.View.IPositionView positionView;

        public PriraTor.View.IPositionView GetPositionView()
        {
            return positionView;
        }

        public void SetPositionView(PriraTor.View.IPositionView positionView)
        {
            this.positionView = positionView;
        }
    }

    private static event System.EventHandler<PositionViewNotifier.PositionViewEventArgs> PositionViewChanged;

    public static void AddPositionViewHandler(System.EventHandler<PositionViewNotifier.PositionViewEventArgs> handler)
    {
        PositionViewChanged += handler;
    }

    public static void RemovePositionViewHandler(System.EventHandler<PositionViewNotifier.PositionViewEventArgs> handler)
    {
        PositionViewChanged -= handler;
    }

    public static void RaisePositionViewChanged(PriraTor.View.IPositionView positionView)
    {
        // Nothing is posted when there are no subscribers; the event is checked again inside the
        // callback because handlers may be removed before it runs.
        if (PositionViewChanged != null)
        {
            AppState.PostToUi(() =>
            {
                PositionViewEventArgs args = new PositionViewEventArgs();
                args.SetPositionView(positionView);
                PositionViewChanged?.Invoke(null, args);
            });
        }
    }
}
