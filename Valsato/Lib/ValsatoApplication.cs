using System;
using System.IO;
using Valsato.Core;

namespace Valsato.Lib
{
    /// <summary>
    /// The program's configuration and its one core context.
    /// </summary>
    static class ValsatoApplication
    {
        const string CONFIGURATION_FILENAME = "Valsato.config";

        private static ApplicationConfiguration _configuration;
        private static Context _context;

        public static ApplicationConfiguration Configuration
        {
            get { return _configuration; }
        }

        public static Context Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Reads the configuration file of LocalApplicationData\Valsato, if there is one.
        /// </summary>
        public static void LoadConfiguration()
        {
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Valsato");
            Directory.CreateDirectory(directory);
            _configuration = new ApplicationConfiguration(Path.Combine(directory, CONFIGURATION_FILENAME));
        }

        public static void SetContext(Context context)
        {
            _context = context;
        }
    }

    /// <summary>
    /// The configuration file: the projects shown, with their aliases, filters and query tree
    /// separators, and the work item models.
    /// </summary>
    class ApplicationConfiguration
    {
        private string _fileName;
        private ConfigurationDataSet _data = new ConfigurationDataSet();

        public ApplicationConfiguration(string fileName)
        {
            _fileName = fileName;
            if (File.Exists(_fileName))
                _data.ReadXml(_fileName);
        }

        /// <summary>
        /// What the core context is built from: the mode, and the data saved back to the file.
        /// </summary>
        public CoreConfiguration ExtractCoreConfiguration(bool discoveryMode)
        {
            return new CoreConfiguration
            {
                Mode = discoveryMode ? ContextMode.Discovery : ContextMode.Normal,
                Data = _data,
                Save = data => data.WriteXml(_fileName)
            };
        }
    }
}
