// Own missing code, written from its callers: the error the Flex readers and downloaders raise, with its kind.
using System;

namespace InteractiveBrokers
{
    public class IBException : Exception
    {
        public enum Type
        {
            Unknown,
            ParseError,
            InvalidRequest,
            StatementNotReady,
            StatementNotAvailable,
            StatementIsIncomplete,
            StatementGenerationInProgress,
            HeavyLoad,
            MissingUrlField,
            MissingField,
            MissingBlock,
            MissingConversionRates,
            LevelOfDetail
        }

        public Type Code { get; private set; }

        public IBException(string message, Type code) : base(message)
        {
            Code = code;
        }
    }
}
