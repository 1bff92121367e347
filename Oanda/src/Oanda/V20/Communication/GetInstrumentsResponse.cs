/*
 * Response shape pairing the list of Instrument records with the last transaction ID, held as a
 * string.
 */
using Oanda.V20.Model;
using System.Collections.Generic;

namespace Oanda.V20.Communication
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "renaming"), System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class GetInstrumentsResponse
    {
        public IList<Instrument> instruments { get; set; }

        public string lastTransactionID { get; set; }
    }
}
