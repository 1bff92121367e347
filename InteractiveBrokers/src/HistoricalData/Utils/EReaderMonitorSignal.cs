/*
 * An auto-reset gate on a monitor: issueSignal opens it and wakes waiters, and waitForSignal
 * blocks until it opens, then closes it.
 */
using IBApi;

namespace InteractiveBrokers.HistoricalData.Utils
{
    public class EReaderMonitorSignal : EReaderSignal
    {
        private bool open;
        private object cs = new object();

        public void issueSignal()
        {
            lock (cs)
            {
                
                open = true;
                System.Threading.Monitor.PulseAll(cs);
            }
        }
        public void waitForSignal()
        {
            lock (cs)
            {
                while (!open) System.Threading.Monitor.Wait(cs);
                open = false;
            }
        }

    }
}
