/*
 * Loads the user's Team Explorer config file from roaming application data once per process, under
 * a lock, and keeps it as an XDocument. GetProjectUris then walks from server to collection to
 * project elements, matching the url attributes against the collection's configuration server and
 * its own URI, and returns the listed project URIs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using log4net;
using System.IO;
using Unity;
using Microsoft.TeamFoundation.Client;

namespace Valsato.Core
{
    public class TeamExplorerConfiguration
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(TeamExplorerConfiguration));
        private XDocument _config;

        private static readonly object _syncRoot = new object();
        /// <summary>
        /// Set to true before the load is attempted, so a failed load is never retried and Instance
        /// keeps returning null afterwards.
        /// </summary>
        private static bool _loaded = false;
        private static TeamExplorerConfiguration _instance = null;

        private TeamExplorerConfiguration(XDocument xmlConfiguration)
        {
            if (xmlConfiguration == null)
            {
                throw new ArgumentNullException("xmlConfiguration", "xmlConfiguration is null.");
            }

            _config = xmlConfiguration;
        }

        public static TeamExplorerConfiguration Instance
        {
            get
            {
                lock (_syncRoot)
                {
                    if (!_loaded)
                    {
                        string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        string fileName = Path.Combine(appDataPath, @"Microsoft\VisualStudio\10.0\Team Explorer\TeamExplorer.config");
                        _loaded = true;
                        try
                        {
                            var doc = XDocument.Load(fileName);
                            _instance = new TeamExplorerConfiguration(doc);
                        }
                        catch (Exception ex)
                        {
                            _log.Error(string.Format("Error while loading TeamExplorer config file (file path: '{0}')", fileName), ex);
                            _instance = null;
                        }
                    }
                    
                    return _instance;
                }
            }
        }

        private XElement FindServerElement(TfsConfigurationServer server)
        {
            string url = server.Uri.ToString();
            // The match is an exact string comparison with Uri.ToString(). An element without a
            // url attribute throws a NullReferenceException, which GetProjectUris catches.
            return (from element in _config.Root.Elements("server")
                    where element.Attribute("url").Value == url
                    select element).FirstOrDefault();
        }

        private XElement FindTPCElement(XElement serverElement, TfsTeamProjectCollection tpc)
        {
            string url = tpc.Uri.ToString();
            return (from element in serverElement.Elements("collection")
                    where element.Attribute("url").Value == url
                    select element).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the server or collection is not listed, or on any error, such as a
        /// projectUri that Uri rejects. A listed collection with no project elements gives an empty
        /// list.
        /// </summary>
        public List<Uri> GetProjectUris(TfsTeamProjectCollection tpc)
        {
            try
            {
                var serverElement = FindServerElement(tpc.ConfigurationServer);
                if (serverElement == null)
                {
                    return null;
                }

                var tpcElement = FindTPCElement(serverElement, tpc);
                if (tpcElement == null)
                {
                    return null;
                }

                return (from element in tpcElement.Elements("project")
                        select new Uri(element.Attribute("projectUri").Value)).ToList();
            }
            catch (Exception ex)
            {
                _log.Error("Error while parsing TeameExplorer config file", ex);
            }
            return null;
        }
    }
}
