/*
 * Keeps the program's configuration in a typed ConfigurationDataSet that holds collection (TPC)
 * rows, project rows and separate bool, int and string parameter tables, and reads and writes it
 * as XML through Load and Save. The constructor wraps every existing TPC row in a TPCConfiguration
 * and keeps them in a list. AddTPCConfiguration adds to the list and the dataset together, so the
 * two stay in step. Projects are not cached: each query builds new ProjectConfiguration wrappers
 * over the current rows. Parameters are looked up by a (group, key) pair through CoreGet and
 * CoreSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Unity;
using System.IO;
using System.Data;
using Microsoft.TeamFoundation.Client;

namespace Valsato.Core.Configuration
{
    public sealed class GlobalConfiguration
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof (GlobalConfiguration));

        private ConfigurationDataSet _data;
        /// <summary>
        /// Built from the dataset's TPC rows at construction and extended only by
        /// AddTPCConfiguration, so each entry has a matching TPC row.
        /// </summary>
        private List<TPCConfiguration> _tpcList;

        public List<TPCConfiguration> TPCList
        {
            get { return _tpcList; }
        }

        /// <summary>
        /// Returns only the collections added by this call, or an empty list when every registered
        /// collection is already known. Both queries are lazy, so for each registered collection
        /// GetTPC runs just before its AddTPCConfiguration. A URI registered twice is therefore
        /// found by GetTPC on its second pass and added only once.
        /// </summary>
        public List<TPCConfiguration> AppendRegisteredTPC(bool autoConnect)
        {
            var list = from registeredTPC in RegisteredTfsConnections.GetProjectCollections()
                       select new { rpc = registeredTPC, tpc = GetTPC(registeredTPC.Uri) };

            return (from tpc in list 
                    where tpc.tpc == null 
                    select AddTPCConfiguration(tpc.rpc.Uri, autoConnect)).ToList();
        }

        /// <summary>
        /// Returns null when no wrapper has an equal Uri.
        /// </summary>
        public TPCConfiguration GetTPC(Uri uri)
        {
            return (from ctpc in _tpcList
                    where ctpc.Uri == uri
                    select ctpc).FirstOrDefault();
        }

        public ProjectConfiguration CreateProjectConfiguration(Uri tpcUri, string projectName)
        {
            if (tpcUri == null)
            {
                throw new ArgumentNullException("tpcUri", "tpcUri is null.");
            }
            if (string.IsNullOrEmpty(projectName))
            {
                throw new ArgumentException("projectName is null or empty.", "projectName");
            }

            // TPC rows are keyed by the URI's string form, the same form AddTPCConfiguration
            // stores.
            var tpcRow = _data.TPC.FindByUri(tpcUri.ToString());
            if (tpcRow == null)
            {
                throw new ArgumentException("tpcUri '" + tpcUri + "' not registered in configuration");
            }

            // The new row counts as a pending change, so HasChanges becomes true. The returned
            // wrapper is not kept anywhere by this class.
            var projectRow = _data.Project.AddProjectRow(projectName, tpcRow, false, false, projectName);
            return new ProjectConfiguration(this, projectRow);
        }

        public List<ProjectConfiguration> GetFavoriteProjects()
        {
            // Builds a fresh wrapper for each favorite row, sorted by alias. An empty list is
            // returned when no project is marked favorite.
            var projects = from projectRow in _data.Project.Where(projectRow => projectRow.IsFavorite).OrderBy(projectRow => projectRow.Alias)
                           select new ProjectConfiguration(this, projectRow);

            return projects.ToList();
        }

        public bool HasChanges
        {
            // Reports added, changed or deleted rows that have not been accepted. WriteXml does
            // not accept them, so saving leaves this value unchanged.
            get { return _data.HasChanges(); }
        }

        public GlobalConfiguration() : this(new ConfigurationDataSet())
        {
        }

        public GlobalConfiguration(ConfigurationDataSet data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "data is null.");
            }

            _data = data;
            _tpcList = _data.TPC.Select(tpcRow => new TPCConfiguration(this, tpcRow)).ToList();
        }

        public void Save(Stream stream)
        {
            _data.WriteXml(stream);
        }

        public static GlobalConfiguration Load(Stream stream)
        {
            var confData = new ConfigurationDataSet();
            // A read error is logged and not rethrown. Rows read before the failure can remain, so
            // the caller still gets a configuration, possibly empty or partial.
            try
            {
                confData.ReadXml(stream);
                
            }
            catch (Exception ex)
            {
                _log.Error("Error while reading XML configuration dataset", ex);
            }


           
            return new GlobalConfiguration(confData);
        }

        public TPCConfiguration AddTPCConfiguration(Uri uri, bool autoconnect)
        {
            ConfigurationDataSet.TPCRow tpcRow = _data.TPC.AddTPCRow(uri.ToString(), autoconnect);
            TPCConfiguration tpc = new TPCConfiguration(this, tpcRow);
            _tpcList.Add(tpc);
            return tpc;
        }

        /// <summary>
        /// Find with a two-value array needs the table's primary key to be the (group, key) pair.
        /// For example, reading ("ui", "width") with default 800 returns 800 when no such row
        /// exists, and otherwise returns the stored Value cast to T.
        /// </summary>
        internal static T CoreGet<T>(string group, string key, DataTable table, T defaultValue)
        {
            if (string.IsNullOrEmpty(group))
            {
                throw new ArgumentException("group is null or empty.", "group");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key is null or empty.", "key");
            }
            
            DataRow row = table.Rows.Find(new object[] {group, key});
            if (row == null)
            {
                return defaultValue;
            }

            return (T) row["Value"];
        }

        internal static void CoreSet<T>(string group, string key, DataTable table, T value)
        {
            if (string.IsNullOrEmpty(group))
            {
                throw new ArgumentException("group is null or empty.", "group");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key is null or empty.", "key");
            }

            DataRow row = table.Rows.Find(new object[] {group, key});
            if (row == null)
            {
                // The values are matched to the table's columns by position: group, then key, then
                // value.
                table.Rows.Add(group, key, value);
            }
            else
            {
                row["Value"] = value;
            }
        }

        /// <summary>
        /// Each type has its own table, so the same group and key can hold separate bool, int and
        /// string values.
        /// </summary>
        public bool GetParameterValue(string group, string key, bool defaultValue)
        {
            return CoreGet(group,key,_data.BoolParameter, defaultValue);
        }
        public int GetParameterValue(string group, string key, int defaultValue)
        {
            return CoreGet(group, key, _data.IntParameter, defaultValue);
        }
        public string GetParameterValue(string group, string key, string defaultValue)
        {
            return CoreGet(group, key, _data.StringParameter, defaultValue);
        }

        public void SetParameterValue(string group, string key, bool value)
        {
            CoreSet(group, key, _data.BoolParameter, value);
        }
        public void SetParameterValue(string group, string key, int value)
        {
            CoreSet(group, key, _data.IntParameter, value);
        }
        public void SetParameterValue(string group, string key, string value)
        {
            CoreSet(group, key, _data.StringParameter, value);
        }

    }
}
