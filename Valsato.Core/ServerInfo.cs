using System.Collections.Generic;

namespace Valsato.Core
{
    /// <summary>
    /// A server of the manual configuration: its address and the projects to show.
    /// </summary>
    public class ServerInfo
    {
        public string Url { get; set; }
        public List<ProjectInfo> Projects { get; set; }
    }
}
