/*
 * Hooks the AppDomain's assembly resolution so that assemblies whose names start with
 * Microsoft.TeamFoundation are loaded from the PrivateAssemblies folder under Visual Studio's
 * InstallDir, as recorded in the local machine registry. Instance stays null until Init is called.
 * Each Init call creates a new instance and subscribes one more handler. The class also offers
 * registry checks for the Visual Studio install folder and for Team Explorer.
 */
using System;
using log4net;
using Microsoft.Win32;
using System.Reflection;
using System.IO;

namespace Valsato.Core
{
    public class TFSResolver
    {
        #region private member

        /// <summary>
        /// Both key paths are read under HKEY_LOCAL_MACHINE, read-only.
        /// </summary>
        private const string REGVS2010KEY = @"SOFTWARE\Microsoft\VisualStudio\10.0";
        private const string REGTE2010KEY = @"SOFTWARE\Microsoft\VisualStudio\10.0\InstalledProducts\Team Explorer";
        /// <summary>
        /// The match is case-sensitive and applies to the simple assembly name only.
        /// </summary>
        private const string TFSASSEMBLYSTARTNAME = @"Microsoft.TeamFoundation";

        private static readonly ILog _log = LogManager.GetLogger(typeof (TFSResolver));

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        private static TFSResolver _instance = null;
        
        #endregion

        #region constructor
        
        private TFSResolver()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The runtime raises this event only after its normal probing fails, and the handler
            // keeps this instance reachable for the life of the domain.
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEvent);
        }

        #endregion

        #region public methode

        public static TFSResolver Instance
        {
            get { return _instance; }
        }

        public static void Init()
        {
            _instance = new TFSResolver();
        }

        #endregion

        #region implementation

        private Assembly AssemblyResolveEvent(object sender, ResolveEventArgs args)
        {
            // args.Name is a full display name, for example "Microsoft.TeamFoundation.Client,
            // Culture=neutral, …". AssemblyName reduces it to "Microsoft.TeamFoundation.Client".
            // Returning null tells the runtime that this handler could not supply the assembly.
            AssemblyName requestingAssemblyName = new AssemblyName(args.Name);
            return LoadTFSAssembly(requestingAssemblyName.Name);
        }

        private Assembly LoadTFSAssembly(string assemblyName)
        {
            if (assemblyName.StartsWith(TFSASSEMBLYSTARTNAME))
            {
                // A missing registry key gives no path, and the assembly is not found here.
                string vs2010AssemblyPath = GetTFSAssemblyPath();
                if (vs2010AssemblyPath == null)
                    return null;

                // For example, "Microsoft.TeamFoundation.Client" becomes
                // <InstallDir>\PrivateAssemblies\Microsoft.TeamFoundation.Client.dll.
                string fileName = Path.Combine(vs2010AssemblyPath, assemblyName) + ".dll";
                if (File.Exists(fileName))
                {
                    _log.DebugFormat("Loading TFS assembly '{0}' at '{1}'", assemblyName, fileName);
                    // LoadFile loads exactly this path, without probing.
                    return Assembly.LoadFile(fileName);
                }
                else
                {
                    _log.WarnFormat("Cannot load TFS assembly '{0}'. '{1}' does not exist", assemblyName, fileName);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the Visual Studio key is missing, and throws when the key exists but
        /// has no string InstallDir value.
        /// </summary>
        public string GetVS2010AssemblyPath()
        {
            using (RegistryKey vs2010Key = Registry.LocalMachine.OpenSubKey(REGVS2010KEY, false))
            {
                if (vs2010Key != null)
                {
                    string vs2010Path = vs2010Key.GetValue("InstallDir", null) as string;
                    if (vs2010Path == null)
                    {
                        throw new InvalidOperationException("VS2010: invalid configuration");
                    }

                    return vs2010Path;
                }
            }

            return null;
        }

        /// <summary>
        /// Follows the same null and exception rules as GetVS2010AssemblyPath, then appends
        /// PrivateAssemblies. An exception thrown here, while resolving an assembly, escapes from
        /// the resolve handler.
        /// </summary>
        public string GetTFSAssemblyPath()
        {
            using (RegistryKey vs2010Key = Registry.LocalMachine.OpenSubKey(REGVS2010KEY, false))
            {
                if (vs2010Key != null)
                {
                    string vs2010Path = vs2010Key.GetValue("InstallDir", null) as string;
                    if (vs2010Path == null)
                    {
                        throw new InvalidOperationException("VS2010: invalid configuration");
                    }

                    return Path.Combine(vs2010Path, "PrivateAssemblies");
                }
            }

            return null;
        }

        /// <summary>
        /// Only checks that the Team Explorer product key exists, and logs an error when it does
        /// not.
        /// </summary>
        public bool IsTeamExplorerInstalled
        {
            get
            {
                using (RegistryKey vs2010TEKey = Registry.LocalMachine.OpenSubKey(REGTE2010KEY, false))
                {
                    if (vs2010TEKey == null)
                    {
                        _log.Error("TE 2010 not installed");
                        return false;
                    }

                    vs2010TEKey.Close();
                    vs2010TEKey.Dispose();

                    return true;
                }
            }
        }
        #endregion
    }
}
