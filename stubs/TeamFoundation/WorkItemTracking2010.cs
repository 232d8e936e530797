// Stand-in for the Team Foundation Server 2010 work item tracking client: stores of a project
// collection, batch save, work item links, the query hierarchy (folders and query definitions) and the
// asynchronous Query with its flat and link (one-hop and tree) results, with only the members the
// Valsato code calls, working on the in-process server of ServerData.cs. Not Microsoft code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.TeamFoundation.Client;

// ResultOptions (WorkItemTracking.Controls) reads query texts with the WIQL parser of this assembly.
[assembly: InternalsVisibleTo("Microsoft.TeamFoundation.WorkItemTracking.Controls")]

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
	[Flags]
	public enum SaveFlags
	{
		None = 0,
		MergeLinks = 1
	}

	public enum QueryType
	{
		Invalid,
		List,
		OneHop,
		Tree
	}

	public enum CancelableActionState
	{
		None,
		Started,
		Completed,
		Canceled
	}

	public delegate void WorkItemAsyncEventHandler(object sender, WorkItemAsyncEventArgs e);

	public class WorkItemAsyncEventArgs : EventArgs
	{
		internal WorkItemAsyncEventArgs(CancelableActionState newState)
		{
			NewState = newState;
		}

		public CancelableActionState NewState { get; private set; }
	}

	public partial class WorkItemStore
	{
		/// <summary>
		/// The store of a project collection; throws when no server answers at its URL.
		/// </summary>
		public WorkItemStore(TfsTeamProjectCollection teamProjectCollection)
		{
			_collection = teamProjectCollection;
			_data = ServerData.Get(teamProjectCollection.Uri);
		}

		/// <summary>
		/// The collection the store was opened on; for a store of a server, a collection at the
		/// server's URL.
		/// </summary>
		public TfsTeamProjectCollection TeamProjectCollection
		{
			get { return _collection ?? new TfsTeamProjectCollection(_server.Uri); }
		}

		/// <summary>
		/// Saves each item in turn; an item that is not valid, is read at a former revision or was
		/// changed on the server since it was read gives an error and stays unsaved.
		/// </summary>
		public BatchSaveError[] BatchSave(WorkItem[] workItems, SaveFlags saveFlags)
		{
			List<BatchSaveError> errors = new List<BatchSaveError>();
			foreach (WorkItem workItem in workItems)
			{
				try
				{
					workItem.Save(saveFlags);
				}
				catch (Exception e) when (e is ItemAlreadyUpdatedOnServerException || e is InvalidOperationException)
				{
					errors.Add(new BatchSaveError(workItem));
				}
			}
			return errors.ToArray();
		}

		/// <summary>
		/// Runs a link query: the items that meet the source conditions, with the links of the data
		/// that meet the link and target conditions, as MODE asks (recursively for a tree). A row
		/// with source 0 is a top-level item; rows follow the ORDER BY, children after their parent.
		/// </summary>
		internal WorkItemLinkInfo[] QueryLinks(Wiql query, IDictionary context)
		{
			if (!query.IsLinkQuery)
				throw new InvalidOperationException("TF248022: A query of work items cannot return links.");
			_data.Refresh();
			Hashtable macros = Macros(context);
			Dictionary<int, WorkItem> items = _data.Items.ToDictionary(i => i.Id, i => new WorkItem(this, i, i.Revisions.Count));
			IComparer<WorkItem> order = Comparer<WorkItem>.Create(query.Compare);
			Func<WorkItem, List<KeyValuePair<string, WorkItem>>> targets = source => WorkItemLinkData.Ends(_data, source.Id)
				.Where(end => items.ContainsKey(end.Value) && query.MatchesLink(source, new LinkRow(end.Key), items[end.Value], macros))
				.Select(end => new KeyValuePair<string, WorkItem>(end.Key, items[end.Value]))
				.OrderBy(end => end.Value, order).ToList();
			List<WorkItem> sources = items.Values.Where(wi => query.MatchesSource(wi, macros)).OrderBy(wi => wi, order).ToList();
			List<WorkItemLinkInfo> result = new List<WorkItemLinkInfo>();
			if (query.Mode == "Recursive")
			{
				// An item found below another top-level item is shown there only.
				HashSet<int> below = new HashSet<int>();
				foreach (WorkItem source in sources)
					Descend(source, targets, new HashSet<int> { source.Id }, null, below);
				foreach (WorkItem source in sources.Where(s => !below.Contains(s.Id)))
				{
					result.Add(new WorkItemLinkInfo(0, source.Id));
					Descend(source, targets, new HashSet<int> { source.Id }, result, null);
				}
				return result.ToArray();
			}
			foreach (WorkItem source in sources)
			{
				List<KeyValuePair<string, WorkItem>> ends = targets(source);
				if (query.Mode == "DoesNotContain" ? ends.Count > 0 : query.Mode == "MustContain" && ends.Count == 0)
					continue;
				result.Add(new WorkItemLinkInfo(0, source.Id));
				if (query.Mode != "DoesNotContain")
					result.AddRange(ends.Select(end => new WorkItemLinkInfo(source.Id, end.Value.Id)));
			}
			return result.ToArray();
		}

		static void Descend(WorkItem parent, Func<WorkItem, List<KeyValuePair<string, WorkItem>>> targets, HashSet<int> seen, List<WorkItemLinkInfo> result, HashSet<int> below)
		{
			foreach (KeyValuePair<string, WorkItem> end in targets(parent))
			{
				if (!seen.Add(end.Value.Id))
					continue;
				if (result != null)
					result.Add(new WorkItemLinkInfo(parent.Id, end.Value.Id));
				if (below != null)
					below.Add(end.Value.Id);
				Descend(end.Value, targets, seen, result, below);
			}
		}

		/// <summary>
		/// The fields of a link in a link query: System.Links.LinkType, the link type end.
		/// </summary>
		sealed class LinkRow : IWiqlRow
		{
			readonly string _linkType;

			public LinkRow(string linkType)
			{
				_linkType = linkType;
			}

			public object GetValue(string field, out Type type)
			{
				type = typeof(string);
				if (string.Equals(field, "System.Links.LinkType", StringComparison.OrdinalIgnoreCase))
					return _linkType;
				throw new ArgumentException("TF51005: The query references a field that does not exist: " + field + ".");
			}
		}
	}

	public class BatchSaveError
	{
		internal BatchSaveError(WorkItem workItem)
		{
			WorkItem = workItem;
		}

		public WorkItem WorkItem { get; private set; }
	}

	/// <summary>
	/// The links of the data seen from one item: each link kept on an item gives its own end there
	/// (e.g. System.LinkTypes.Hierarchy-Forward, parent to child) and the reverse end on the target
	/// (System.LinkTypes.Hierarchy-Reverse); an end without "-Forward" (System.LinkTypes.Related) is
	/// the same both ways.
	/// </summary>
	internal static class WorkItemLinkData
	{
		public static List<KeyValuePair<string, int>> Ends(ServerData data, int id)
		{
			List<KeyValuePair<string, int>> ends = new List<KeyValuePair<string, int>>();
			foreach (ItemData item in data.Items)
			{
				foreach (KeyValuePair<string, int> link in item.Links)
				{
					if (item.Id == id)
						ends.Add(link);
					else if (link.Value == id)
						ends.Add(new KeyValuePair<string, int>(Reverse(link.Key), item.Id));
				}
			}
			return ends;
		}

		static string Reverse(string linkType)
		{
			return linkType.EndsWith("-Forward", StringComparison.Ordinal) ? linkType.Substring(0, linkType.Length - "-Forward".Length) + "-Reverse" : linkType;
		}
	}

	public partial class WorkItem
	{
		/// <summary>
		/// The item's links to other items (children, parent, related), as the server keeps them.
		/// </summary>
		public WorkItemLinkCollection WorkItemLinks
		{
			get
			{
				List<WorkItemLink> links = new List<WorkItemLink>();
				if (_item != null)
				{
					_store.Data.Refresh();
					foreach (KeyValuePair<string, int> end in WorkItemLinkData.Ends(_store.Data, Id))
					{
						if (_store.Data.FindItem(end.Value) != null)
							links.Add(new WorkItemLink(end.Key, end.Value));
					}
				}
				return new WorkItemLinkCollection(links);
			}
		}

		/// <summary>
		/// Saves as Save() does; the server keeps the links apart from the fields, so they are always
		/// kept as they are (MergeLinks).
		/// </summary>
		public void Save(SaveFlags saveFlags)
		{
			Save();
		}
	}

	public class WorkItemLink
	{
		internal WorkItemLink(string linkTypeEnd, int targetId)
		{
			LinkTypeEnd = new WorkItemLinkTypeEnd(linkTypeEnd);
			TargetId = targetId;
		}

		public WorkItemLinkTypeEnd LinkTypeEnd { get; private set; }

		public int TargetId { get; private set; }
	}

	/// <summary>
	/// One end of a link type, e.g. System.LinkTypes.Hierarchy-Forward (the link to a child).
	/// </summary>
	public class WorkItemLinkTypeEnd
	{
		internal WorkItemLinkTypeEnd(string immutableName)
		{
			ImmutableName = immutableName;
		}

		public string ImmutableName { get; private set; }
	}

	public class WorkItemLinkCollection : ItemList<WorkItemLink>
	{
		internal WorkItemLinkCollection(List<WorkItemLink> links)
			: base(links)
		{
		}
	}

	/// <summary>
	/// A row of a link query's result: SourceId 0 marks a top-level item.
	/// </summary>
	public struct WorkItemLinkInfo
	{
		readonly int _sourceId;
		readonly int _targetId;

		internal WorkItemLinkInfo(int sourceId, int targetId)
		{
			_sourceId = sourceId;
			_targetId = targetId;
		}

		public int SourceId
		{
			get { return _sourceId; }
		}

		public int TargetId
		{
			get { return _targetId; }
		}
	}

	/// <summary>
	/// A folder or query of a project's query hierarchy, as the data file holds it: the project's
	/// Query elements (under "My Queries" when private, else "Team Queries") and QueryFolder elements
	/// (scope likewise, with Query and QueryFolder elements inside), in the file's order.
	/// </summary>
	internal sealed class QueryNode
	{
		public string Name;
		public string Path;
		public Guid Id;
		public string Text;	// null for a folder
		public List<QueryNode> Children = new List<QueryNode>();

		public static QueryNode Read(XElement project, string projectName)
		{
			QueryNode root = Node(null, projectName, null, null);
			QueryNode mine = Node(root, "My Queries", null, null);
			QueryNode team = Node(root, "Team Queries", null, null);
			foreach (XElement e in project.Elements().Where(e => e.Name == "Query" || e.Name == "QueryFolder"))
				ReadItem(e, (string)e.Attribute("scope") == "Private" ? mine : team);
			return root;
		}

		static void ReadItem(XElement e, QueryNode folder)
		{
			QueryNode node = Node(folder, (string)e.Attribute("name"), e.Name == "Query" ? e.Value : null, (string)e.Attribute("id"));
			if (node.Text == null)
			{
				foreach (XElement child in e.Elements().Where(c => c.Name == "Query" || c.Name == "QueryFolder"))
					ReadItem(child, node);
			}
		}

		/// <summary>
		/// A node whose id is the data file's, else one made from its path (the same on every read).
		/// </summary>
		static QueryNode Node(QueryNode parent, string name, string text, string id)
		{
			QueryNode node = new QueryNode { Name = name, Text = text, Path = parent == null ? name : parent.Path + "/" + name };
			if (id != null)
				node.Id = new Guid(id);
			else
			{
				using (MD5 md5 = MD5.Create())
					node.Id = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(node.Path)));
			}
			if (parent != null)
				parent.Children.Add(node);
			return node;
		}
	}

	public partial class Project
	{
		/// <summary>
		/// The project's query folders and queries, read from the server.
		/// </summary>
		public QueryHierarchy QueryHierarchy
		{
			get { return new QueryHierarchy(_data.QueryRoot); }
		}
	}

	public abstract class QueryItem
	{
		readonly QueryNode _node;

		internal QueryItem(QueryNode node)
		{
			_node = node;
		}

		internal QueryNode Node
		{
			get { return _node; }
		}

		public Guid Id
		{
			get { return _node.Id; }
		}

		public string Name
		{
			get { return _node.Name; }
		}

		/// <summary>
		/// "Project/Team Queries/Folder/Name".
		/// </summary>
		public string Path
		{
			get { return _node.Path; }
		}
	}

	public class QueryFolder : QueryItem, IEnumerable<QueryItem>
	{
		internal QueryFolder(QueryNode node)
			: base(node)
		{
		}

		public IEnumerator<QueryItem> GetEnumerator()
		{
			return Node.Children.Select(child => child.Text == null ? (QueryItem)new QueryFolder(child) : new QueryDefinition(child)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class QueryHierarchy : QueryFolder
	{
		internal QueryHierarchy(QueryNode node)
			: base(node)
		{
		}
	}

	public class QueryDefinition : QueryItem
	{
		internal QueryDefinition(QueryNode node)
			: base(node)
		{
		}

		public string QueryText
		{
			get { return Node.Text; }
		}

		/// <summary>
		/// From the text: List for FROM WorkItems, Tree for a link query in MODE(Recursive), else
		/// OneHop; Invalid when the text is not WIQL.
		/// </summary>
		public QueryType QueryType
		{
			get
			{
				Wiql query;
				try
				{
					query = Wiql.Parse(Node.Text);
				}
				catch (FormatException)
				{
					return QueryType.Invalid;
				}
				return !query.IsLinkQuery ? QueryType.List : query.Mode == "Recursive" ? QueryType.Tree : QueryType.OneHop;
			}
		}
	}

	/// <summary>
	/// A WIQL query of a store, run at once or in the background; the context gives the macros
	/// (project, me).
	/// </summary>
	public class Query
	{
		readonly WorkItemStore _store;
		readonly string _wiql;
		readonly IDictionary _context;
		readonly Wiql _query;

		public event WorkItemAsyncEventHandler AsyncStateChanged;

		/// <summary>
		/// Throws FormatException when the text is not WIQL.
		/// </summary>
		public Query(WorkItemStore store, string wiql, IDictionary context)
		{
			if (store == null)
				throw new ArgumentNullException("store");
			_store = store;
			_wiql = wiql;
			_context = context;
			_query = Wiql.Parse(wiql);
		}

		public WorkItemStore WorkItemStore
		{
			get { return _store; }
		}

		public string QueryString
		{
			get { return _wiql; }
		}

		/// <summary>
		/// FROM WorkItemLinks (one-hop and tree queries).
		/// </summary>
		public bool IsLinkQuery
		{
			get { return _query.IsLinkQuery; }
		}

		/// <summary>
		/// A link query in MODE(Recursive).
		/// </summary>
		public bool IsTreeQuery
		{
			get { return _query.Mode == "Recursive"; }
		}

		/// <summary>
		/// The items of a flat query; throws InvalidOperationException for a link query.
		/// </summary>
		WorkItemCollection RunQuery()
		{
			return _store.Query(_wiql, _context);
		}

		public ICancelableAsyncResult BeginQuery(AsyncCallback callback)
		{
			return Begin(RunQuery, callback);
		}

		public WorkItemCollection EndQuery(ICancelableAsyncResult asyncResult)
		{
			return (WorkItemCollection)End(asyncResult);
		}

		public ICancelableAsyncResult BeginLinkQuery(AsyncCallback callback)
		{
			return Begin(() => _store.QueryLinks(_query, _context), callback);
		}

		public WorkItemLinkInfo[] EndLinkQuery(ICancelableAsyncResult asyncResult)
		{
			return (WorkItemLinkInfo[])End(asyncResult);
		}

		/// <summary>
		/// Raises Started, runs the query on a pool thread, then raises Completed and calls the callback.
		/// </summary>
		ICancelableAsyncResult Begin(Func<object> run, AsyncCallback callback)
		{
			AsyncResult result = new AsyncResult(this);
			OnAsyncStateChanged(CancelableActionState.Started);
			ThreadPool.QueueUserWorkItem(delegate
			{
				result.Run(run);
				OnAsyncStateChanged(CancelableActionState.Completed);
				if (callback != null)
					callback(result);
			});
			return result;
		}

		/// <summary>
		/// Waits for the query; throws what the query threw.
		/// </summary>
		object End(ICancelableAsyncResult asyncResult)
		{
			AsyncResult result = asyncResult as AsyncResult;
			if (result == null || result.Query != this)
				throw new ArgumentException("The result was not handed out by this query.", "asyncResult");
			return result.Wait();
		}

		void OnAsyncStateChanged(CancelableActionState state)
		{
			WorkItemAsyncEventHandler handler = AsyncStateChanged;
			if (handler != null)
				handler(this, new WorkItemAsyncEventArgs(state));
		}

		sealed class AsyncResult : ICancelableAsyncResult
		{
			readonly ManualResetEvent _done = new ManualResetEvent(false);
			object _value;
			ExceptionDispatchInfo _error;

			public AsyncResult(Query query)
			{
				Query = query;
			}

			public Query Query { get; private set; }

			public void Run(Func<object> run)
			{
				try
				{
					_value = run();
				}
				catch (Exception e)
				{
					_error = ExceptionDispatchInfo.Capture(e);
				}
				_done.Set();
			}

			public object Wait()
			{
				_done.WaitOne();
				if (_error != null)
					_error.Throw();
				return _value;
			}

			public object AsyncState
			{
				get { return null; }
			}

			public WaitHandle AsyncWaitHandle
			{
				get { return _done; }
			}

			public bool CompletedSynchronously
			{
				get { return false; }
			}

			public bool IsCompleted
			{
				get { return _done.WaitOne(0); }
			}
		}
	}
}
