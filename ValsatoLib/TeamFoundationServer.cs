/*
 * Wraps a Team Foundation Server connection. Instances come from Create or GetRegisteredServers
 * and stay unconnected until Connect authenticates, opens the work item store, reads the site
 * registration and builds the project list. Projects, GetProject and FindWorkItem read state that
 * only a successful Connect fills. Connection outcomes are announced through static events shared
 * by all instances. Dispose releases the inner server unless a failed Connect already released it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Common;
using Microsoft.TeamFoundation.Server;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace ValsatoLib
{
	public sealed class TeamFoundationServer:IDisposable
	{
		// WSS registration keypairs read from registry
		private const string WSSSiteBaseUrlKey = "BaseSiteUrl";
		private const string WSSSiteBaseUNCKey = "BaseSiteUnc";

		// member variables
		private Microsoft.TeamFoundation.Client.TeamFoundationServer _tfsServer;
		private WorkItemStore _globalStore;
		private ICommonStructureService _commonStructureService;
		private string _userName;
		private string _wssSiteBaseUrl;
		private string _wssSiteBaseUnc;

		// project list
		private List<Project> _projectList;

        // lock
        private object _lock;

		// static methods
		public static List<TeamFoundationServer> GetRegisteredServers(GetCustomCredentialDelegate customCredentialDelegate)
		{
			// Builds one unconnected wrapper per server registered with the client. If reading the
			// registered list fails, an empty list is returned instead of an exception.
			List<TeamFoundationServer> list = new List<TeamFoundationServer>();

			Microsoft.TeamFoundation.Client.TeamFoundationServer[] servers;
			try
			{
				servers = RegisteredServers.GetServers();
			}
			catch
			{
				return list;
			}

			foreach (Microsoft.TeamFoundation.Client.TeamFoundationServer serverEntry in servers)
			{
				NetworkCredential credentials = null;
				// The delegate is asked for credentials once per server URI. Returning null leaves
				// only the UI credentials provider, which may prompt the user.
				if (customCredentialDelegate != null)
					credentials = customCredentialDelegate(serverEntry.Uri);

				Microsoft.TeamFoundation.Client.TeamFoundationServer server;

				if (credentials == null)
					server = new Microsoft.TeamFoundation.Client.TeamFoundationServer(
						serverEntry.Name,
						new UICredentialsProvider()
					);
				else
					server = new Microsoft.TeamFoundation.Client.TeamFoundationServer(
						serverEntry.Name,
						credentials,
						new UICredentialsProvider()
					);

				list.Add(new TeamFoundationServer(server));
			}

			return list;
		}

		/// <summary>
		/// Returns credentials for the given server URI, or null to use the UI credentials provider
		/// alone.
		/// </summary>
		public delegate NetworkCredential GetCustomCredentialDelegate(Uri serverUrl);

		// events

		// delegate for connection events
		public delegate void TeamFoundationServerEvent(TeamFoundationServer server);

		/// <summary>
		/// The backing handler lists are static, so a handler added once hears about every server
		/// wrapper's connections.
		/// </summary>
		private static event TeamFoundationServerEvent m_ConnectionOpened;
		private static event TeamFoundationServerEvent m_ConnectionClosed;
		private static event TeamFoundationServerEvent m_ConnectionFailed;

		public static event TeamFoundationServerEvent ConnectionOpened
		{
			// Synchronized on a static accessor locks on the type object, so all adds and removes
			// on these events are serialized.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_ConnectionOpened += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_ConnectionOpened -= value;
			}
		}

		public static event TeamFoundationServerEvent ConnectionClosed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_ConnectionClosed += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_ConnectionClosed -= value;
			}
		}

		public static event TeamFoundationServerEvent ConnectionFailed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_ConnectionFailed += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_ConnectionFailed -= value;
			}
		}

		// constructor
		internal TeamFoundationServer(Microsoft.TeamFoundation.Client.TeamFoundationServer server)
		{
			_tfsServer = server;

			_projectList = new List<Project>();
            // Lock is handed out for callers to synchronize on; this class never locks on it
            // itself.
            _lock = new object();
		}

		public bool Connect()
		{
			try
			{
				_tfsServer.Authenticate();

				_globalStore = new WorkItemStore(_tfsServer);
				_userName = _tfsServer.AuthenticatedUserName;
				ProjectCollection tfsProjects = _globalStore.Projects;

				// discover common services
				_commonStructureService = (ICommonStructureService)_tfsServer.GetService(typeof(ICommonStructureService));

				// get registration details
				IRegistration registration = (IRegistration)_tfsServer.GetService(typeof(IRegistration));
				// Only the first Wss registration entry is read. If there is none, both site base
				// values stay null.
				RegistrationEntry[] registrationEntries = registration.GetRegistrationEntries("Wss");
				if (registrationEntries != null && registrationEntries.Length > 0)
				{
					foreach (ServiceInterface si in registrationEntries[0].ServiceInterfaces)
					{
						if (si.Name == WSSSiteBaseUrlKey)
							_wssSiteBaseUrl = si.Url;
						if (si.Name == WSSSiteBaseUNCKey)
							_wssSiteBaseUnc = si.Url;
					}
				}

				// get all projects
				Microsoft.TeamFoundation.Server.ProjectInfo[] projInfoList = _commonStructureService.ListProjects();

				// create project structures for all project infos we receive; a new Connect lists them
				// anew
				_projectList.Clear();
				// A store project is kept only if the structure service lists a project with the
				// same name. This is a linear search per project, e.g. 3 store projects and 3
				// infos take up to 9 name comparisons.
				foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.Project wp in tfsProjects)
				{
					Microsoft.TeamFoundation.Server.ProjectInfo tfsProject = null;

					// search for project info
					foreach (Microsoft.TeamFoundation.Server.ProjectInfo project in projInfoList)
					{
						if (project.Name == wp.Name)
						{
							tfsProject = project;
							break;
						}
					}

					if (tfsProject != null)
					{
						Project proj = new Project(this, wp);
						_projectList.Add(proj);
					}
				}

				// The event fires only after the project list is complete, so handlers can already
				// read Projects.
				if (m_ConnectionOpened != null)
					m_ConnectionOpened(this);

				return true;
			}
			catch
			{
				// The inner server is released only if it had authenticated; after that Uri
				// returns null, Connected is false and a new Connect returns false.
				if (_tfsServer != null && _tfsServer.HasAuthenticated)
				{
					_tfsServer.Dispose();
					_tfsServer = null;
				}

				if (m_ConnectionFailed != null)
					m_ConnectionFailed(this);
			}

			return false;
		}

		// properties
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Uri Uri
		{
			[DebuggerStepThrough]
			get { return _tfsServer == null ? null : _tfsServer.Uri; }
		}

		internal Microsoft.TeamFoundation.Client.TeamFoundationServer TFServer { get { return _tfsServer; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool Connected
		{
			[DebuggerStepThrough]
			get { return _tfsServer != null && _tfsServer.HasAuthenticated; }
		}

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public object Lock
        {
            [DebuggerStepThrough]
            get { return _lock; }
        }

		/// <summary>
		/// Returns a copy, so callers cannot change the internal list. It is empty before a
		/// successful Connect.
		/// </summary>
		public Project[] Projects
		{
			get { return _projectList.ToArray(); }
		}

		public void Dispose()
		{
			// A failed Connect may have released the inner server already.
			if (_tfsServer != null)
				_tfsServer.Dispose();
		}

		// internal
		internal string WssSiteBaseUrl { get { return _wssSiteBaseUrl; } }
		internal string WssSiteBaseUnc { get { return _wssSiteBaseUnc; } }

		/// <summary>
		/// Compares names exactly, case included, and returns the first match or null.
		/// </summary>
		public Project GetProject(string projectName)
		{
			foreach (Project project in _projectList)
			{
				if (project.Name == projectName)
					return project;
			}
			return null;
		}

		/// <summary>
		/// Builds an unconnected wrapper for the URL, using the same credential rules as
		/// GetRegisteredServers; Connect must still be called.
		/// </summary>
		public static TeamFoundationServer Create(Uri url, GetCustomCredentialDelegate customCredentialDelegate)
		{
			NetworkCredential credentials = null;
			if (customCredentialDelegate != null)
				credentials = customCredentialDelegate(url);

			Microsoft.TeamFoundation.Client.TeamFoundationServer server;

			if (credentials == null)
				server = new Microsoft.TeamFoundation.Client.TeamFoundationServer(
					url.ToString(), new UICredentialsProvider()
				);
			else
				server = new Microsoft.TeamFoundation.Client.TeamFoundationServer(
					url.ToString(), credentials, new UICredentialsProvider()
				);

			return new TeamFoundationServer(server);
		}

		/// <summary>
		/// Any failure yields null, including a call before Connect while the store is still null.
		/// Each call wraps a new Project around the item's project instead of reusing one from
		/// Projects.
		/// </summary>
		public WorkItemObject FindWorkItem(int id)
		{
			try
			{
				WorkItem wi = _globalStore.GetWorkItem(id);
				if (wi == null)
					return null;

				Project proj = new Project(this, wi.Project);
				return WorkItemObject.Create(wi, proj,false);
			}
			catch
			{
				return null;
			}
		}
	}
}
