// Own missing code, written from its callers: the string resources of the MT4 connector (SR.resx beside it).
using System.Resources;

namespace MT4_Connector
{
    internal static class SR
    {
        internal static readonly ResourceManager ResourceManager = new ResourceManager("MT4_Connector.SR", typeof(SR).Assembly);
        internal static string MT4_ConnectionFailed => ResourceManager.GetString("MT4_ConnectionFailed");
    }

    /// <summary>Display texts of the enums (EnumTransformations.resx), read by LocalizedEnumConverter.</summary>
    internal static class EnumTransformations
    {
        internal static readonly ResourceManager ResourceManager = new ResourceManager("MT4_Connector.EnumTransformations", typeof(EnumTransformations).Assembly);
    }
}
