using Valsato.TrayApp.Lib;
using Unity;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Valsato.TrayApp.ViewModel;

namespace Valsato.TrayApp
{
    /// <summary>
    /// Wrapper for all runtime relevant configuration parameters.
    /// </summary>
    class RuntimeConfiguration
    {
        /// <summary>
        /// Plain settings holder with no defaults beyond the language's own, false and null.
        /// </summary>
        public bool IsInDebugMode { get; set; }
        public string LogPath { get; set; }
    }
}
