// Stand-in for the Team Foundation Server client assemblies (connection, registration, version
// control project list), which this machine lacks: only the members the Valsato code calls, backed by
// the in-process server of ServerData.cs. Sign-in is a plain stand-in that accepts. Not Microsoft code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.Win32;

namespace Microsoft.TeamFoundation
{
	public static class TFStringComparer
	{
		public static StringComparer ServerUrl
		{
			get { return StringComparer.OrdinalIgnoreCase; }
		}
	}
}

namespace Microsoft.TeamFoundation.Client
{
	public interface ICredentialsProvider
	{
	}

	/// <summary>
	/// Would ask the user for credentials; the stand-in server never asks, so no window is shown.
	/// </summary>
	public class UICredentialsProvider : ICredentialsProvider
	{
	}

	public class TeamFoundationServer : IDisposable
	{
		readonly Uri _uri;
		readonly ICredentials _credentials;
		bool _authenticated;

		public TeamFoundationServer(string url, ICredentialsProvider provider)
			: this(url, null, provider)
		{
		}

		public TeamFoundationServer(string url, ICredentials credentials, ICredentialsProvider provider)
		{
			_uri = new Uri(url);
			_credentials = credentials;
		}

		public Uri Uri
		{
			get { return _uri; }
		}

		public ICredentials Credentials
		{
			get { return _credentials ?? CredentialCache.DefaultCredentials; }
		}

		public bool HasAuthenticated
		{
			get { return _authenticated; }
		}

		/// <summary>
		/// The user of the given credentials, else the user of this process.
		/// </summary>
		public string AuthenticatedUserName
		{
			get
			{
				NetworkCredential credential = _credentials as NetworkCredential;
				if (credential != null && !string.IsNullOrEmpty(credential.UserName))
					return credential.UserName;
				return Environment.UserName;
			}
		}

		/// <summary>
		/// Throws when no server answers at the URL.
		/// </summary>
		public void Authenticate()
		{
			ServerData.Get(_uri);
			_authenticated = true;
		}

		public object GetService(Type serviceType)
		{
			ServerData data = ServerData.Get(_uri);
			if (serviceType == typeof(VersionControl.Client.VersionControlServer))
				return new VersionControl.Client.VersionControlServer(data);
			if (serviceType == typeof(Server.IRegistration))
				return new Server.ServerServices(data);
			return null;
		}

		public void Dispose()
		{
			_authenticated = false;
		}
	}

	/// <summary>
	/// A TFS 2010 project collection: a server URL of the stand-in.
	/// </summary>
	public partial class TfsTeamProjectCollection
	{
		readonly Uri _uri;

		public TfsTeamProjectCollection(Uri uri)
		{
			_uri = uri;
		}

		public Uri Uri
		{
			get { return _uri; }
		}

		/// <summary>
		/// The server above the collection: the collection's URL less its last segment.
		/// </summary>
		public TfsConfigurationServer ConfigurationServer
		{
			get { return new TfsConfigurationServer(new Uri(_uri, ".")); }
		}
	}

	public class TfsConfigurationServer
	{
		internal TfsConfigurationServer(Uri uri)
		{
			Uri = uri;
		}

		public Uri Uri { get; private set; }
	}

	public class RegisteredProjectCollection
	{
		public Uri Uri { get; internal set; }
	}

	public static class RegisteredTfsConnections
	{
		/// <summary>
		/// The collections registered for Team Explorer 2010, as RegisteredServers reads them.
		/// </summary>
		public static RegisteredProjectCollection[] GetProjectCollections()
		{
			return RegisteredServers.Read(@"Software\Microsoft\VisualStudio\10.0\TeamFoundation\Servers")
				.Select(url => new RegisteredProjectCollection { Uri = new Uri(url) }).ToArray();
		}
	}

	public static class RegisteredServers
	{
		/// <summary>
		/// The servers registered for Team Explorer 2008 and 2005 (value name: display name, value: URL).
		/// </summary>
		public static TeamFoundationServer[] GetServers()
		{
			return Read(@"Software\Microsoft\VisualStudio\9.0\TeamFoundation\Servers", @"Software\Microsoft\VisualStudio\8.0\TeamFoundation\Servers")
				.Select(url => new TeamFoundationServer(url, null)).ToArray();
		}

		internal static List<string> Read(params string[] keyNames)
		{
			List<string> urls = new List<string>();
			foreach (string keyName in keyNames)
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
				{
					if (key == null)
						continue;
					foreach (string name in key.GetValueNames())
					{
						string url = key.GetValue(name) as string;
						if (url != null && !urls.Contains(url, StringComparer.OrdinalIgnoreCase))
							urls.Add(url);
					}
				}
			}
			return urls;
		}
	}
}

namespace Microsoft.TeamFoundation.Server
{
	public interface IRegistration
	{
		RegistrationEntry[] GetRegistrationEntries(string toolId);
	}

	public class RegistrationEntry
	{
		internal RegistrationEntry(ServiceInterface[] serviceInterfaces)
		{
			ServiceInterfaces = serviceInterfaces;
		}

		public ServiceInterface[] ServiceInterfaces { get; private set; }
	}

	public class ServiceInterface
	{
		public string Name { get; internal set; }
		public string Url { get; internal set; }
	}

	internal sealed class ServerServices : IRegistration
	{
		readonly ServerData _data;

		public ServerServices(ServerData data)
		{
			_data = data;
		}

		public RegistrationEntry[] GetRegistrationEntries(string toolId)
		{
			if (toolId != "Wss" || _data.Wss.Count == 0)
				return new RegistrationEntry[0];
			return new[] { new RegistrationEntry(_data.Wss.Select(w => new ServiceInterface { Name = w.Key, Url = w.Value }).ToArray()) };
		}
	}
}

namespace Microsoft.TeamFoundation.VersionControl.Client
{
	public class VersionControlServer
	{
		readonly ServerData _data;

		internal VersionControlServer(ServerData data)
		{
			_data = data;
		}

		public TeamProject[] GetAllTeamProjects(bool refresh)
		{
			if (refresh)
				_data.Refresh();
			return _data.Projects.Select(p => new TeamProject { Name = p.Name }).ToArray();
		}
	}

	public class TeamProject
	{
		public string Name { get; internal set; }
	}
}
