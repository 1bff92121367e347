/*
 * CommandLineParser fills these options from the start-up arguments.
 */
using CommandLine;

namespace PriraTor.ServiceModel
{
    public sealed class CommandLineOptions : CommandLineOptionsBase
    {
        /// <summary>
        /// False unless the switch appears; it takes no value.
        /// </summary>
        [Option('n', "nolayout", HelpText = "Ignore layout load.")]
        public bool IgnoreLayoutLoad { get; set; }
    }
}
