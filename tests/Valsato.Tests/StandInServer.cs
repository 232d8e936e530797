using System;
using System.IO;
using Microsoft.Win32;

// Each test class registers a server of its own in Mono's registry, which is not safe to write while
// another thread reads it: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Valsato.Tests
{
	/// <summary>
	/// A fresh copy of the sample server data under a URL of its own, registered for Team Explorer as
	/// the stubs/TeamExplorerSetup step does.
	/// </summary>
	public sealed class StandInServer : IDisposable
	{
		public readonly Uri Url;
		public readonly string DataFile;
		// The 2008 client and the 2010 one (project collections) read their own keys.
		static readonly string[] Versions = { "9.0", "10.0" };

		public StandInServer()
		{
			string name = "tfs" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Url = new Uri("http://localhost:8080/" + name);
			DataFile = Path.Combine(Path.GetTempPath(), name + ".xml");
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleServer.xml"), DataFile, true);
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Valsato\TeamFoundationStandIn"))
				key.SetValue(Url.ToString(), DataFile);
			foreach (string version in Versions)
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\VisualStudio\" + version + @"\TeamFoundation\Servers"))
					key.SetValue(name, Url.ToString());
		}

		public void Dispose()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Valsato\TeamFoundationStandIn"))
				key.DeleteValue(Url.ToString(), false);
			foreach (string version in Versions)
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\VisualStudio\" + version + @"\TeamFoundation\Servers"))
					key.DeleteValue(Url.AbsolutePath.Trim('/'), false);
			File.Delete(DataFile);
		}

		public Valsato.TeamSystem.TeamFoundationServer Connect()
		{
			Valsato.TeamSystem.TeamFoundationServer server = Valsato.TeamSystem.TeamFoundationServer.Create(Url, null, false);
			if (!server.Connect())
				throw new InvalidOperationException("no connection to " + Url);
			return server;
		}
	}
}
