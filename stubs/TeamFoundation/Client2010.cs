// Stand-in for the Team Foundation Server 2010 client: the project collection's sign-in, authorized
// identity and services, the web access (TSWA) links and the asynchronous result of a query, with only
// the members the Valsato code calls, backed by the in-process server of ServerData.cs. Sign-in is a
// plain stand-in that accepts the user of this process. Not Microsoft code.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.Framework.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.Client
{
	/// <summary>
	/// An asynchronous call of WorkItemTracking.Client.Query.
	/// </summary>
	public interface ICancelableAsyncResult : IAsyncResult
	{
	}

	public partial class TfsTeamProjectCollection
	{
		readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
		bool _authenticated;

		/// <summary>
		/// "host\collection": the URL's host and last segment.
		/// </summary>
		public string Name
		{
			get
			{
				string collection = Uri.UnescapeDataString(_uri.Segments.Last().Trim('/'));
				return collection.Length == 0 ? _uri.Host : _uri.Host + "\\" + collection;
			}
		}

		public bool HasAuthenticated
		{
			get { return _authenticated; }
		}

		/// <summary>
		/// Throws when no server answers at the collection's URL.
		/// </summary>
		public void Authenticate()
		{
			ServerData.Get(_uri);
			_authenticated = true;
		}

		/// <summary>
		/// The signed-in user (the user of this process); signs in first when that is not done yet.
		/// </summary>
		public TeamFoundationIdentity AuthorizedIdentity
		{
			get
			{
				if (!_authenticated)
					Authenticate();
				return new TeamFoundationIdentity(Environment.UserName);
			}
		}

		public T GetService<T>()
		{
			return (T)GetService(typeof(T));
		}

		/// <summary>
		/// One service object of each kind per collection: WorkItemStore, VersionControlServer,
		/// TswaClientHyperlinkService, IRegistration, ICommonStructureService; null for any other.
		/// </summary>
		public object GetService(Type serviceType)
		{
			lock (_services)
			{
				object service;
				if (!_services.TryGetValue(serviceType, out service))
				{
					service = CreateService(serviceType);
					if (service != null)
						_services.Add(serviceType, service);
				}
				return service;
			}
		}

		object CreateService(Type serviceType)
		{
			if (serviceType == typeof(WorkItemStore))
				return new WorkItemStore(this);
			if (serviceType == typeof(TswaClientHyperlinkService))
				return new TswaClientHyperlinkService(this);
			if (serviceType == typeof(VersionControl.Client.VersionControlServer))
				return new VersionControl.Client.VersionControlServer(ServerData.Get(_uri));
			if (serviceType == typeof(Server.IRegistration))
				return new Server.ServerServices(ServerData.Get(_uri));
			return null;
		}
	}

	/// <summary>
	/// Web access links of a collection: pages under the collection's own URL ("web/").
	/// </summary>
	public class TswaClientHyperlinkService
	{
		readonly TfsTeamProjectCollection _collection;

		internal TswaClientHyperlinkService(TfsTeamProjectCollection collection)
		{
			_collection = collection;
		}

		Uri Home
		{
			get { return new Uri(_collection.Uri.ToString().TrimEnd('/') + "/web/"); }
		}

		/// <summary>
		/// The web access home page; throws when no server answers at the collection's URL.
		/// </summary>
		public Uri GetHomeUrl()
		{
			ServerData.Get(_collection.Uri);
			return Home;
		}

		public Uri GetWorkItemEditorUrl(int workItemId)
		{
			return new Uri(Home, "wi.aspx?id=" + workItemId);
		}

		public Uri GetWorkItemQueryResultsUrl(Uri projectUri, Guid queryId)
		{
			return new Uri(Home, "qr.aspx?puri=" + Uri.EscapeDataString(projectUri.ToString()) + "&qid=" + queryId.ToString("D"));
		}
	}
}

namespace Microsoft.TeamFoundation.Framework.Client
{
	public class TeamFoundationIdentity
	{
		internal TeamFoundationIdentity(string displayName)
		{
			DisplayName = displayName;
		}

		public string DisplayName { get; private set; }
	}
}
