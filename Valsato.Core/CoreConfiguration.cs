using System;

namespace Valsato.Core
{
    /// <summary>
    /// What a <see cref="Context"/> is built from: the mode, the servers of the manual mode and the
    /// configuration data with the way to save it.
    /// </summary>
    public class CoreConfiguration
    {
        public ContextMode Mode { get; set; }
        public ManualConfiguration ManualConfiguration { get; set; }
        public ConfigurationDataSet Data { get; set; }
        public Action<ConfigurationDataSet> Save { get; set; }
    }
}
