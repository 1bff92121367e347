/*
 * Carries one instrument's bid and ask prices as decimals, with its time kept as a string.
 */
namespace Oanda.Model
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "renaming"), System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class Tick
    {
        public string instrument { get; set; }

        public string time { get; set; }

        public decimal bid { get; set; }

        public decimal ask { get; set; }
    }
}
