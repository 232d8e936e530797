// Stand-in for a Team Explorer installation, which this machine lacks: writes into Mono's registry what
// the installation leaves there (Visual Studio InstallDir and the Team Explorer product key for
// Visual Studio 2005, 2008 and 2010), puts the stand-in client assemblies in InstallDir\PrivateAssemblies,
// registers the stand-in server's URL and points the URL at its data file, and writes the user's
// TeamExplorer.config with that collection and its projects. Not Microsoft code.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.TeamFoundation.Client;
using Microsoft.Win32;

namespace TeamExplorerSetup
{
	static class Program
	{
		static readonly string[] Versions = { "8.0", "9.0", "10.0" };

		/// <summary>
		/// TeamExplorerSetup.exe URL DATAFILE
		/// </summary>
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: TeamExplorerSetup.exe URL DATAFILE");
				return 1;
			}
			string url = args[0];
			string dataFile = Path.GetFullPath(args[1]);
			string here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			string installDir = Path.Combine(here, "TeamExplorer");
			string privateAssemblies = Path.Combine(installDir, "PrivateAssemblies");
			Directory.CreateDirectory(privateAssemblies);
			foreach (string file in Directory.GetFiles(here, "Microsoft.TeamFoundation*.dll"))
				File.Copy(file, Path.Combine(privateAssemblies, Path.GetFileName(file)), true);

			foreach (string version in Versions)
			{
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\VisualStudio\" + version))
					key.SetValue("InstallDir", installDir + Path.DirectorySeparatorChar);
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\VisualStudio\" + version + @"\InstalledProducts\Team Explorer"))
					key.SetValue("Package", "Team Explorer");
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\VisualStudio\" + version + @"\TeamFoundation\Servers"))
					key.SetValue(new Uri(url).Host, url);
			}
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Valsato\TeamFoundationStandIn"))
				key.SetValue(url, dataFile);

			// Team Explorer 2010's per-user list of servers, their collections and the projects chosen there:
			// here the collection with every project of the data file.
			var collection = new TfsTeamProjectCollection(new Uri(url));
			var config = new XElement("servers", new XElement("server", new XAttribute("url", collection.ConfigurationServer.Uri.ToString()),
				new XElement("collection", new XAttribute("url", collection.Uri.ToString()),
					XDocument.Load(dataFile).Root.Elements("Project").Select(project => new XElement("project",
						new XAttribute("projectUri", "vstfs:///Classification/TeamProject/" + (string)project.Attribute("id")))))));
			string configFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "VisualStudio", "10.0", "Team Explorer", "TeamExplorer.config");
			Directory.CreateDirectory(Path.GetDirectoryName(configFile));
			config.Save(configFile);
			Console.WriteLine("Team Explorer stand-in: {0} serves {1}", url, dataFile);
			return 0;
		}
	}
}
