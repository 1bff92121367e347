/*
 * Lets the -n or --nolayout command-line switch set IgnoreLayoutLoad to true.
 */
using CommandLine;

namespace PriraTor.ServiceModel {
    public sealed class CommandLineOptions : ILayoutLoadGuard {
        [Option('n', "nolayout", HelpText = "Ignore layout load.")]
        public bool IgnoreLayoutLoad { get; set; }
    }
}
