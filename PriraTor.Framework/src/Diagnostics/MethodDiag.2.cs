/*
 * Logs a BEGIN line on construction and an END line with elapsed seconds on Dispose, indenting
 * both by nesting depth, so it is meant to wrap a method body in a using block. The depth counter
 * is static and shared by every thread, so instances running on different threads shift each
 * other's indentation.
 */
using log4net;

namespace PriraTor.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    public class MethodDiag : IDisposable
    {
        /// <summary>
        /// Static depth counter shared by all threads, changed atomically.
        /// </summary>
        private static int st = 0;
        /// <summary>
        /// Local wall-clock time; a clock change between start and Dispose alters the reported
        /// duration.
        /// </summary>
        private readonly DateTime start;
        private readonly String method;
        private readonly ILog log;

        [DebuggerStepThrough]
        public MethodDiag(ILog log, string method)
        {
            start = DateTime.Now;
            this.method = method;
            this.log = log;
            // Increment returns the new count, so the outermost call gets level 0 and no indent,
            // and a call nested one deep gets level 1 and three spaces.
            int level = Interlocked.Increment(ref st) - 1;
            log.Info("-->" + new string(' ', level * 3) + this.method + " (BEGIN)");
        }

		public MethodDiag(ILog log, string method, params object[] args)
		{
			start = DateTime.Now;
			// The method text is a format pattern; a placeholder without a matching argument makes
			// string.Format throw before the depth counter is incremented.
			this.method = string.Format(method, args);
			this.log = log;
			int level = Interlocked.Increment(ref st) - 1;
			log.Info("-->" + new string(' ', level * 3) + this.method + " (BEGIN)");
		}

		[DebuggerStepThrough]
		public void Dispose()
        {
            // Decrement returns the new count, which equals the level its constructor used when
            // calls end in reverse order of their start; skipping Dispose leaves every later line
            // indented one step deeper.
            int level = Interlocked.Decrement(ref st);
            log.Info(
                "<--" + new string(' ', level * 3) + this.method + " (END) (" + (DateTime.Now - this.start).TotalSeconds +
                " s)");
        }
    }

}
