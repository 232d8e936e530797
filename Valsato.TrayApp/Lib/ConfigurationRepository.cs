using System;
using System.Collections.Generic;
using Valsato.Core.Configuration;
using System.IO;

namespace Valsato.TrayApp.Lib
{
    /// <summary>
    /// The ConfigurationRepository class.
    /// </summary>
    class ConfigurationRepository
    {
        /// <summary>
        /// The _log member.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ConfigurationRepository));

        /// <summary>
        /// The _configuration member.
        /// </summary>
        private GlobalConfiguration _configuration;

        /// <summary>
        /// The _configurationFileName member.
        /// </summary>
        private string _configurationFileName;

        /// <summary>
        /// The _mainWindowConfiguration member.
        /// </summary>
        private WindowConfigurationBase _mainWindowConfiguration;

        /// <summary>
        /// The _ribbonConfiguration member.
        /// </summary>
        private RibbonConfiguration _ribbonConfiguration;

        private object _syncObject = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationRepository" /> class.
        /// </summary>
        /// <param name="configurationFileName">
        /// The configuration file name.
        /// </param>
        internal ConfigurationRepository(string configurationFileName)
        {
            if (string.IsNullOrEmpty(configurationFileName))
            {
                throw new ArgumentException("configurationFileName is null or empty.", "configurationFileName");
            }

            this._configurationFileName = configurationFileName;
            this.LoadConfiguration();
            // The configuration must be loaded first, since window settings read through it; the
            // main window defaults to 300 wide and 500 high.
            this._mainWindowConfiguration = new WindowConfigurationBase(this.Configuration, "MAIN", 300, 500);
            this._ribbonConfiguration = new RibbonConfiguration(this._configuration);
        }

        /// <summary>
        /// A private method to load configuration
        /// </summary>
        private bool LoadConfiguration()
        {
            lock (_syncObject)
            {
                try
                {
                    if (File.Exists(this._configurationFileName))
                    {
                        FileStream stream = File.OpenRead(this._configurationFileName);
                        using (stream)
                        {
                            _configuration = GlobalConfiguration.Load(stream);
                        }

                        // An existing file passes false to AppendRegisteredTPC, a missing or
                        // unreadable one passes true.
                        _configuration.AppendRegisteredTPC(false);
                    }
                    else
                    {
                        _configuration = new GlobalConfiguration();
                        _configuration.AppendRegisteredTPC(true);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // Any load failure is logged and replaced by a fresh configuration, so the
                    // constructor never sees null; returns false in that case.
                    _log.Error("Error while loading configuration", ex);
                    _configuration = new GlobalConfiguration();
                    _configuration.AppendRegisteredTPC(true);
                    return false;
                }
            }
        }

        /// <summary>
        /// A public method to save configuration
        /// </summary>
        public void SaveConfiguration()
        {
            lock (_syncObject)
            {
                // File.Create truncates the old file first; if Save throws, the file is left
                // partly written.
                FileStream stream = File.Create(this._configurationFileName);
                using (stream)
                {
                    _configuration.Save(stream);
                    stream.Flush();
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Gets the ActualTPCConfigList property.
        /// </summary>
        public List<TPCConfiguration> ActualTPCConfigList
        {
            get
            {
                return _configuration.TPCList;
            }
        }
        
        /// <summary>
        /// Gets the Configuration property.
        /// </summary>
        public GlobalConfiguration Configuration
        {
            get
            {
                return this._configuration;
            }
        }

        /// <summary>
        /// Gets the RibbonConfiguration property.
        /// </summary>
        public RibbonConfiguration RibbonConfiguration
        {
            get
            {
                return this._ribbonConfiguration;
            }
        }

        /// <summary>
        /// Gets the Current property.
        /// </summary>
        public static ConfigurationRepository Current { get; private set; }

        /// <summary>
        /// A public method to intialize repository
        /// </summary>
        /// <param name="configurationFileName">
        /// The configuration file name.
        /// </param>
        public static void IntializeRepository(string configurationFileName)
        {            
            // Replaces Current; models read Current, so this must run before any project is built.
            ConfigurationRepository.Current = new ConfigurationRepository(configurationFileName);
        }
    }
}
