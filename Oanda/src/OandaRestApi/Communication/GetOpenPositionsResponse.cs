/*
 * Wrapper matching the JSON object whose positions array GetOpenPositions unpacks; the field name
 * is what the serializer matches.
 */
using System.Collections.Generic;
using System.Reflection;
using OandaRestApi.Model;

namespace OandaRestApi.Communication
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class GetOpenPositionsResponse
    {
        public List<OpenPosition> positions;
    }
}
