using System;
using System.Reflection;
using Microsoft.Win32;
using System.IO;

namespace Valsato.TeamSystem
{
	/// <summary>
	/// Indicates the version of the Team Foundation Server
	/// </summary>
	public enum TFSVersion
	{
        /// <summary>
        /// TeamFoundation Server 2005
        /// </summary>
        TFS2005,
        /// <summary>
        /// TeamFoundation Server 2008
        /// </summary>
        TFS2008
    }

    /// <summary>
    /// Loads Microsoft.TeamFoundation* assemblies from the Visual Studio PrivateAssemblies folder
    /// when the runtime cannot find them. This means they need not be copied next to the
    /// application.
    /// </summary>
    public class Resolver
	{
		private const string REGVS2008KEY = "SOFTWARE\\Microsoft\\VisualStudio\\9.0";
		private const string REGVS2005KEY = "SOFTWARE\\Microsoft\\VisualStudio\\8.0";

		private const string REGTE2008KEY = "SOFTWARE\\Microsoft\\VisualStudio\\9.0\\InstalledProducts\\Team Explorer";
		private const string REGTE2005KEY = "SOFTWARE\\Microsoft\\VisualStudio\\8.0\\InstalledProducts\\Team Explorer";
 
		private const string TFSASSEMBLYSTARTNAME = "Microsoft.TeamFoundation";
		private TFSVersion _version;
		static Resolver _instance;

		/// <summary>
		/// Gets the only instance of the resolver
		/// </summary>
		public static Resolver Instance
		{
			get { return Resolver._instance; }
		}
		/// <summary>
		/// The first call wins; later calls, even with another version, are ignored. Instance is
		/// null until Init is called.
		/// </summary>
		public static void Init( TFSVersion version )
		{
			if(_instance != null)
				return;
			_instance = new Resolver( version );

		}

		private Assembly AssemblyResolveEvent(object sender, ResolveEventArgs args)
		{
			// Only the simple name is used; the requested version, culture and key are ignored.
			AssemblyName aName = new AssemblyName(args.Name);
			return LoadTFSAssembly(aName.Name);
		}

        /// <summary>
        /// Load a Team Foundation Server assembly. Allow referencing a TFS assembly without copying it locally
        /// </summary>
        /// <param name="assemblyName">Name of the assembly</param>
        /// <returns>the loaded assembly (may be NULL)</returns>
        public Assembly LoadTFSAssembly(string assemblyName)
		{
			// Other names return null, leaving the request to other handlers or to the normal load
			// failure.
			if (assemblyName.StartsWith(TFSASSEMBLYSTARTNAME))
			{
				string refPath = GetTFSAssemblyPath();
				// Without the Visual Studio key there is no folder to load from.
				if (refPath == null)
					return null;
				// Example: "Microsoft.TeamFoundation.Client" gives
				// "<InstallDir>\PrivateAssemblies\Microsoft.TeamFoundation.Client.dll".
				string path = Path.Combine(refPath, assemblyName) + ".dll";
				if (File.Exists(path))
				{
					return Assembly.LoadFile(path);
				}
			}
			return null;
		}

        /// <summary>
        /// Get the path of the TFS assembly folder
        /// </summary>
        /// <returns>return the full path of the folder for the current version of TFS</returns>
		public string GetTFSAssemblyPath()
		{
			// Returns null when the Visual Studio key is absent, but throws when the key exists
			// without InstallDir.
			if (_version == TFSVersion.TFS2008)
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGVS2008KEY))
				{
					if (key != null)
					{
						string installDir = key.GetValue("InstallDir", null) as string;
						if (installDir == null)
							throw new InvalidOperationException("VS2008: invalid configuration");
						return Path.Combine(installDir, "PrivateAssemblies");

					}
				}
			}
			else if (_version == TFSVersion.TFS2005)
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGVS2005KEY))
				{
					if (key != null)
					{
						string installDir = key.GetValue("InstallDir", null) as string;
						if (installDir == null)
							throw new InvalidOperationException("VS2005: invalid configuration");
						return Path.Combine(installDir, "PrivateAssemblies");
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets True if the Team Explorer is instaled
		/// </summary>
        /// <seealso cref="TFSVersion.TFS2005"/>
        /// <seealso cref="TFSVersion.TFS2008"/>
		public Boolean IsTeamExplorerInstalled
		{
			get
			{
				// Any version other than TFS2008 checks the 2005 key.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(_version == TFSVersion.TFS2008 ? REGTE2008KEY : REGTE2005KEY);
				if (key == null)
					return false;
				key.Close();
				return true;
			}
		}

		public Resolver( TFSVersion version )
		{
			_version = version;
			AppDomain cd = AppDomain.CurrentDomain;
			// Every instance subscribes its own handler and none is ever removed; Init keeps this
			// to a single instance.
			cd.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEvent);
		}
	}
}
