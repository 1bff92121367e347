/*
 * A status message about one instrument's data feed, carrying text, an optional exception and a
 * status.
 */
using System;

namespace PriraTor.Plugin.Model
{
    public class DataFeedStatusMessage
    {
        public DataFeedStatusMessage(long instrumentId)
        {
            InstrumentId = instrumentId;
        }

        /// <summary>
        /// Each constructor chains to the shorter one and adds one value; InstrumentId can only be
        /// set here, while the other properties stay writable.
        /// </summary>
        public DataFeedStatusMessage(long instrumentId, string message) : this(instrumentId)
        {
            Message = message;
        }

        public DataFeedStatusMessage(long instrumentId, string message, Exception innerException) : this(instrumentId, message)
        {
            InnerException = innerException;
        }

        public DataFeedStatusMessage(long instrumentId, string message, Exception innerException, ErrorStatus status) : this(instrumentId, message, innerException)
        {
            Status = status;
        }

        public Exception InnerException { get; set; }

        public string Message { get; set; }

        public long InstrumentId { get; private set; }

        public ErrorStatus Status { get; set; }
    }
}
