/*
 * Holds the deserialized JSON response, whose single dataset property carries the QuandlDataset.
 */
using Newtonsoft.Json;

namespace YahooEOD
{
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class QuandlResponse
    {
        public QuandlDataset dataset { get; set; }
    }
}
