/*
 * Wraps one collection row of the configuration data set and builds project wrappers from its
 * child rows on demand, handing each the same global configuration. Settings go straight to the
 * row, and two instances are equal when their URIs match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valsato.Core.Repository;

namespace Valsato.Core.Configuration
{
    public class TPCConfiguration : IEquatable<TPCConfiguration>
    {
        private ConfigurationDataSet.TPCRow _dataRow;
        private GlobalConfiguration _globalConfiguration;

        public Uri Uri
        {
            get { return new Uri(_dataRow.Uri); }
        }

        public Boolean AutoConnect
        {
            get
            {
                return _dataRow.AutoConnect;
            }
            set
            {
                _dataRow.AutoConnect = value;
            }
        }

        internal ConfigurationDataSet.TPCRow DataRow
        {
            get
            {
                return _dataRow;
            }
        }

        internal TPCConfiguration(GlobalConfiguration globalConfiguration, ConfigurationDataSet.TPCRow dataRow)
        {
            _globalConfiguration = globalConfiguration;
            _dataRow = dataRow;
        }

        public List<ProjectConfiguration> ProjectConfigurationList
        {
            get
            {
                // Builds new wrappers on every read and sorts by display name, so a project
                // aliased "A" comes before one named "B" with no alias.
                return _dataRow.GetProjectRows().Select(p => new { p, pc = new ProjectConfiguration(_globalConfiguration, p) }).OrderBy(e => e.pc.Name).Select(e => e.pc).ToList();
            }
        }

        public ProjectConfiguration GetProjectConfiguration(string tfsProjectName)
        {
            // Matches the stored name, not the alias; returns null when no child row matches.
            return (from p in _dataRow.GetProjectRows()
                    where p.Name == tfsProjectName
                    select new ProjectConfiguration(_globalConfiguration, p)).FirstOrDefault();
        }

        public bool Equals(TPCConfiguration other)
        {
            if (other == null)
            {
                return false;
            }

            // Both URIs are parsed fresh from their rows; no other setting takes part.
            return other.Uri == Uri;
        }
    }
}
