// A dated value of a series (PriraTor.Common), written from its implementer DateAndValue.
using System;

namespace PriraTor.Common
{
    public interface IDateValue
    {
        DateTime Date { get; }
        decimal Value { get; }
    }
}
