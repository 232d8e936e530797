using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.TeamFoundation.Server;
using System.Net;
using System.Threading;
using System.Web.Services.Protocols;

namespace Valsato.TeamSystem
{
	/// <summary>
	/// A Team Foundation Server
	/// </summary>
	/// <remarks>
	/// Encapsulates Microsoft.TeamFoundation.Client.TeamFoundationServer
	/// </remarks>
	public sealed class TeamFoundationServer : IDisposable, IEquatable<TeamFoundationServer>
	{
		public static List<Uri> GetAvailableServers()
		{
			// Exceptions from reading the registered servers propagate here, unlike
			// GetRegisteredServers, which returns an empty list instead.
			return RegisteredServers.GetServers().Cast<Microsoft.TeamFoundation.Client.TeamFoundationServer>().Select(srv => srv.Uri).ToList();
		}

		public static List<TeamFoundationServer> GetRegisteredServers(GetCustomCredentialDelegate customCredentialDelegate, Func<string, bool> predicate, bool allowUI)
		{
			List<TeamFoundationServer> lstReturn = new List<TeamFoundationServer>();

			Microsoft.TeamFoundation.Client.TeamFoundationServer[] servers;
			// Any failure reading the registered server list gives an empty list rather than an
			// exception.
			try
			{
				servers = RegisteredServers.GetServers();
			}
			catch
			{
				return lstReturn;
			}
			foreach (Microsoft.TeamFoundation.Client.TeamFoundationServer srv in servers)
			{
				// A null predicate accepts every registered server; otherwise the predicate
				// receives the server URI as a string.
				if (predicate == null || predicate(srv.Uri.ToString()))
				{
					// Create only wraps the server; Connect must still be called before projects
					// or work items are available.
					TeamFoundationServer server = Create(srv.Uri, customCredentialDelegate, allowUI);
					lstReturn.Add(server);
				}
			}

			return lstReturn;
		}
		/// <summary>
		/// Delegate used to customize credential of a TFS Server.
		/// </summary>
		/// <param name="serverUrl">serverUrl</param>
		public delegate NetworkCredential GetCustomCredentialDelegate(Uri serverUrl);

		/// <summary>
		/// Create a new Team Foundation Server with specified credentials.
		/// </summary>
		public static TeamFoundationServer Create(Uri url, GetCustomCredentialDelegate customCredentialDelegate, bool allowUI)
		{
			NetworkCredential cred = null;
			if (customCredentialDelegate != null)
			{
				cred = customCredentialDelegate(url);
			}

			Microsoft.TeamFoundation.Client.TeamFoundationServer tfsServer;
			ICredentialsProvider cp = null;
			// Without allowUI the provider stays null, so no login prompt is offered.
			if (allowUI)
				cp = new UICredentialsProvider();

			// A null credential, whether from no delegate or from the delegate itself, uses the
			// constructor without explicit credentials.
			if (cred == null)
			{
				tfsServer = new Microsoft.TeamFoundation.Client.TeamFoundationServer(url.ToString(), cp);
			}
			else
			{
				tfsServer = new Microsoft.TeamFoundation.Client.TeamFoundationServer(url.ToString(), cred, cp);
			}

			return new TeamFoundationServer(tfsServer);
		}

		public delegate void TeamFoundationServerEventHandler(TeamFoundationServer server);
		public static event TeamFoundationServerEventHandler ConnectionOpened;

		public static event TeamFoundationServerEventHandler ConnectionClosed;

		public static event TeamFoundationServerEventHandler ConnectionFailed;

		//Well known variable names defined by TFS for the WSS connection info
		private const string WSSSiteBaseUrlKey = "BaseSiteUrl";
		private const string WSSSiteBaseUNCKey = "BaseSiteUnc";
		#region Members
		private Microsoft.TeamFoundation.Client.TeamFoundationServer _tfsServer;
		private WorkItemStore _globalStore;
		private string _userName;
		private string _wssSiteBaseUrl;
		private string _wssSiteBaseUnc;
		List<Project> _projectList;
		private object _lock;
        #endregion

		internal TeamFoundationServer(Microsoft.TeamFoundation.Client.TeamFoundationServer server)
		{
			_tfsServer = server;
			_projectList = new List<Project>();
			_lock = new object();
		}

		/// <summary>
		/// Establish a connection to the TFS.  
		/// </summary>
		/// <remarks>
		/// Returns false if unsuccessful.
		/// </remarks>
		public bool Connect()
		{
			try
			{
				// Ensure that the credentials we have are valid by authenticating
				_tfsServer.Authenticate();
				_globalStore = new WorkItemStore(_tfsServer);
				// This returns the credentials that were authenticated, or throws an exception if authentication fails.
				// This is important when the user is using Windows credentials because the user name can be a part of
				// of a group.
				_userName = _tfsServer.AuthenticatedUserName;

				// Get accessible projects for specified authenticated user
				VersionControlServer vcs = (VersionControlServer)_tfsServer.GetService(typeof(VersionControlServer));
				TeamProject[] projects = vcs.GetAllTeamProjects(true);

				// Create liste of Project object; a new Connect lists them anew
				_projectList.Clear();
				foreach (TeamProject p in projects)
				{
					// Only team projects that the work-item store also returns are listed; others
					// are skipped.
					Microsoft.TeamFoundation.WorkItemTracking.Client.Project tfsProject = _globalStore.Projects[p.Name];
					if (tfsProject != null)
					{
						Project project = new Project(this, tfsProject);
						_projectList.Add(project);
					}
				}

				// WSS settings are read before ConnectionOpened fires, so handlers can use them.
				this.ExtractWSSInfo();
				if (ConnectionOpened != null)
				{
					ConnectionOpened(this);
				}
				return true;
			}
			catch
			{

				// Only an authenticated server is disposed and dropped here; afterwards Uri
				// returns null, Connected is false and a new Connect returns false.
				if (_tfsServer != null && _tfsServer.HasAuthenticated == true)
				{
					_tfsServer.Dispose();
					_tfsServer = null;
				}

				if (ConnectionFailed != null)
				{
					ConnectionFailed(this);
				}
			}

			return false;
		}

		/// <summary>
		/// Uri of this TeamFoundationServer
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public Uri Uri
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				if (TFServer == null)
					return null;
				return TFServer.Uri;
			}
		}

		internal Microsoft.TeamFoundation.Client.TeamFoundationServer TFServer
		{
			get { return _tfsServer; }
		}

		/// <summary>
		/// Returns true if the TeamFoundationServer is connected to the server
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public bool Connected
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _tfsServer != null && _tfsServer.HasAuthenticated;
			}
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public object Lock
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _lock; }
		}

		public Project[] Projects
		{
			// Returns a copy, so callers cannot change the internal list.
			get { return _projectList.ToArray(); }
		}

		/// <summary>
		/// Disconnect from the TFS. 
		/// </summary>
		public void Dispose()
		{
			if (_tfsServer != null)
				_tfsServer.Dispose();

		}

		internal string WssSiteBaseUrl
		{
			get { return _wssSiteBaseUrl; }
		}

		internal string WssSiteBaseUnc
		{
			get { return _wssSiteBaseUnc; }
		}

		#region Methods
		private void ExtractWSSInfo()
		{
			// Get registration service for tfs-server, then get entries for wss-sites and extract settings
			IRegistration registration = (IRegistration)_tfsServer.GetService(typeof(IRegistration));
			RegistrationEntry[] entries = registration.GetRegistrationEntries("Wss");

			// Only the first "Wss" entry is used; both WSS fields stay null when there is none.
			if (entries != null && entries.Length > 0)
			{
				foreach (ServiceInterface si in entries[0].ServiceInterfaces)
				{
					// If several interfaces share a name, the last one wins.
					if (si.Name == WSSSiteBaseUrlKey)
						_wssSiteBaseUrl = si.Url;

					if (si.Name == WSSSiteBaseUNCKey)
						_wssSiteBaseUnc = si.Url;
				}
			}
		}

		/// <summary>
		/// Helper method for returning a project by name
		/// </summary>
		/// <param name="projectName"></param>
		public Project GetProject(string projectName)
		{
			foreach (Project project in _projectList)
			{
				// Exact string match; the first match wins, and null is returned when none
				// matches.
				if (project.Name == projectName)
				{
					return project;
				}
			}
			return null;
		}

		public WorkItem FindWorkItem(int id)
		{
			try
			{
				Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem tfsWI = _globalStore.GetWorkItem(id);
				if (tfsWI == null)
				{
					return null;
				}
				// A new Project wrapper is built for each call, not the instance held in Projects.
				Project project = new Project(this, tfsWI.Project);
				return WorkItem.Create(tfsWI, project, false);
			}
			catch
			{
			}
			return null;
		}
		#endregion

		#region IEquatable

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public bool Equals(TeamFoundationServer other)
		{
			// Uses the server-URL comparer rather than Uri equality; a server whose failed
			// connection dropped its Uri equals none.
			return other != null && Uri != null && other.Uri != null && TFComparer.CompareTFSUri(Uri, other.Uri) == 0;
		}
		#endregion
	}
}
