/*
 * Logs a BEGIN line when created and an END line with elapsed seconds when disposed, so wrapping a
 * method body in a using block brackets it in the log. The static s_level counts open instances
 * across all threads, and each line is indented three spaces per level so that nested scopes
 * appear nested.
 */
using System;
using System.Diagnostics;
using System.Threading;

using log4net;

namespace PriraTor.Diagnostics
{
    public class MethodDiag : IDisposable
    {
        static int s_level;
        private readonly DateTime _ts;
        private readonly string _method;
        private readonly ILog _log;

        [DebuggerStepThrough]
        public MethodDiag(ILog log, string method)
        {
            _ts = DateTime.Now;
            _method = method;
            _log = log;
            int level = Interlocked.Increment(ref s_level) - 1;
            _log.Info("-->" + new string(' ', level * 3) + _method + " (BEGIN)");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodDiag"/> class.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="method">The method.</param>
        /// <param name="args">The args.</param>
        public MethodDiag(ILog log, string method, params object[] args)
        {
            _ts = DateTime.Now;
            // method is a composite format string, so literal braces in it must be doubled or
            // string.Format throws FormatException.
            _method = string.Format(method, args);
            _log = log;
            int level = Interlocked.Increment(ref s_level) - 1;
            _log.Info("-->" + new string(' ', level * 3) + _method + " (BEGIN)");
        }
        
        [DebuggerStepThrough]
        public void Dispose()
        {
            // The level is decremented before logging so the END line gets the same indent as its
            // BEGIN line; at level 2, for example, both carry six spaces.
            int level = Interlocked.Decrement(ref s_level);
            DateTime ts = DateTime.Now;
            _log.Info("<--" + new string(' ', level * 3) + _method + " (END) (" + (ts - _ts).TotalSeconds + " s)");
        }
    }
}
