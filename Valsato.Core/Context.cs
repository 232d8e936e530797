using System;
using System.Collections.Generic;
using System.Linq;
using Valsato.TeamSystem;

namespace Valsato.Core
{
    /// <summary>
    /// The working context of a program: its configuration and the servers it is connected to.
    /// </summary>
    public class Context
    {
        private CoreConfiguration _configuration;
        private List<TeamFoundationServer> _servers;

        public Context(CoreConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");
            _configuration = configuration;
            if (_configuration.Data == null)
                _configuration.Data = new ConfigurationDataSet();
        }

        /// <summary>
        /// A context on the registered servers, with a configuration kept in memory.
        /// </summary>
        public Context(bool discoveryMode)
            : this(new CoreConfiguration { Mode = discoveryMode ? ContextMode.Discovery : ContextMode.Normal })
        {
        }

        public ContextMode Mode
        {
            get { return _configuration.Mode; }
        }

        public ConfigurationDataSet Configuration
        {
            get { return _configuration.Data; }
        }

        public void SaveConfiguration()
        {
            _configuration.Data.AcceptChanges();
            if (_configuration.Save != null)
                _configuration.Save(_configuration.Data);
        }

        public bool IsTeamExplorerInstalled
        {
            get
            {
                Resolver.Init(TFSVersion.TFS2008);
                return Resolver.Instance.IsTeamExplorerInstalled;
            }
        }

        /// <summary>
        /// The connected servers, connected on first use: the servers registered for Team Explorer in
        /// the Normal and Discovery modes, the server list in the Manual mode. A server that does not
        /// answer is left out.
        /// </summary>
        public IEnumerable<TeamFoundationServer> Servers
        {
            get
            {
                if (_servers == null)
                {
                    List<TeamFoundationServer> servers;
                    if (_configuration.Mode == ContextMode.Manual)
                        servers = (from server in _configuration.ManualConfiguration.ServerList
                                   select TeamFoundationServer.Create(new Uri(server.Url), null, true)).ToList();
                    else
                        servers = TeamFoundationServer.GetRegisteredServers(null, null, true);
                    _servers = servers.Where(server => server.Connect()).ToList();
                }
                return _servers;
            }
        }
    }
}
