/*
 * Holds the command-line switch that turns on debug mode.
 */
using CommandLine;

namespace Valsato.TrayApp
{
    class ApplicationParameters
    {
        [Option('d', "debug",
            HelpText = "To run in debug mode")]
        public bool IsDebug { get; set; }
    }
}
