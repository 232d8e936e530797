/*
 * Wraps one project row of the configuration data set. Every property reads or writes that row
 * directly, so edits made here change the row itself.
 */
using System;
using Valsato.Core.Repository;

namespace Valsato.Core.Configuration
{
    public class ProjectConfiguration
    {
        private ConfigurationDataSet.ProjectRow _data;
        private GlobalConfiguration _globalConfiguration;

        internal ProjectConfiguration(GlobalConfiguration globalConfiguration, ConfigurationDataSet.ProjectRow data)
        {
            _data = data;
            _globalConfiguration = globalConfiguration;
        }

        public string TFSName
        {
            get
            {
                return _data.Name;
            }
        }

        /// <summary>
        /// Display name: the alias when it has any non-whitespace text, otherwise the stored name;
        /// an alias of "  " gives back the name.
        /// </summary>
        public string Name
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_data.Alias))
                {
                    return _data.Name;
                }
                return _data.Alias;
            }
        }

        public string Alias
        {
            get { return _data.Alias; }
            // Trims before storing, so " Web " is kept as "Web"; Trim is called on the value, so a
            // null value throws here.
            set { _data.Alias = value.Trim(); }
        }

        public bool IsFavorite
        {
            get { return _data.IsFavorite; }
            set { _data.IsFavorite = value; }
        }

        public bool IsIgnored
        {
            get { return _data.IsIgnored; }
            set { _data.IsIgnored = value; }
        }

        public Uri TFSUri
        {
            // Parses the row's stored text on every read, so text that is not a valid absolute URI
            // makes this getter throw.
            get { return new Uri(_data.TPCUri); }
        }
    }
}
