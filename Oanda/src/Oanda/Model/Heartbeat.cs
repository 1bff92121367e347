/*
 * Holds a single time value as a plain string; nothing here parses it.
 */
namespace Oanda.Model
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "renaming"), System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class Heartbeat
    {
        public string time { get; set; }
    }
}
