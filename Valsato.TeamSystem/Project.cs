using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Valsato.owssupp.interop;
using Valsato.TeamSystem.WSList;

namespace Valsato.TeamSystem
{
	/// <summary>
	/// Represent a TFS team project
	/// </summary>
	public sealed class Project : IEquatable<Project>, IWorkItemCoreValueTranslator
	{
		private TeamFoundationServer _server;
		private Microsoft.TeamFoundation.WorkItemTracking.Client.Project _project;
		private string _name;
		private List<WorkItemQuery> _queryList;
        private List<WorkItemType> _typeList;
		private List<Node> _areaNodeList;
		private List<Node> _iterationNodeList;
		private List<WorkItemFieldDefinition> _fieldList;
		private List<DocumentList> _docList;
		private bool _wssSiteOnline;
		private WorkItemFieldDefinition _areaField;
		private WorkItemFieldDefinition _iterationField;
		private bool _loaded;

		/// <summary>
		/// Load the list of document associated with the current project
		/// </summary>
		public void LoadProjectDocuments()
		{
			// Cleared first, so a failed reload leaves an empty list and WssSiteOnline false.
			_docList.Clear();
			using (Lists wsList = new Lists())
			{
				// Example endpoint: "<base URL>/<project>/_vti_bin/lists.asmx".
				wsList.Url = ProjectSiteUrl + "/_vti_bin/lists.asmx";
				// Uses the same credentials as the TFS connection.
				wsList.Credentials = _server.TFServer.Credentials;

				System.Xml.XmlNode res;

				try
				{
					res = wsList.GetListCollection();
				}
				catch
				{
					_wssSiteOnline = false;
					return;
				}

				_wssSiteOnline = true;

				System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(res.OwnerDocument.NameTable);

				// The response elements are in a default namespace, so XPath needs a prefix bound
				// to it.
				nsmgr.AddNamespace("base", res.NamespaceURI);
				// Keeps only the document library lists of the site.
				System.Xml.XmlNodeList docNameList = res.SelectNodes("base:List[@BaseType='1' and @ServerTemplate='101']", nsmgr);
				int index;

				for (index = 0; index < docNameList.Count; index++)
				{
					string listName = docNameList[index].Attributes["Title"].Value;
					{
						// Unlike GetListCollection, failures here and in building the folder tree
						// are not caught and reach the caller.
						System.Xml.XmlNode list = wsList.GetList(listName);
						Guid listID = new Guid(list.Attributes["ID"].Value);
						string rootFolder = list.Attributes["RootFolder"].Value;
						DocumentList docList = new DocumentList(this, wsList, listName, rootFolder, listID);
						_docList.Add(docList);
					}
				}
			}
		}

		internal Project(TeamFoundationServer server, Microsoft.TeamFoundation.WorkItemTracking.Client.Project project)
		{
            if (server == null) throw new ArgumentNullException("server");
            if (project == null) throw new ArgumentNullException("project");

            _server = server;
            _project = project;
            
                // No server data is read beyond the name; everything else waits for Load.
                _name = project.Name;
                _queryList = new List<WorkItemQuery>();
                _docList = new List<DocumentList>();
                _wssSiteOnline = false;
			_loaded = false;
            
        }

        /// <summary>
        /// Runs once. The flag is set only after every step has finished. Document lists are not
        /// loaded here, only by LoadProjectDocuments.
        /// </summary>
        public void Load()
        {
            if (_loaded)
				return;

            // Emptied first, so a Load that failed part way does not list its queries twice.
            _queryList.Clear();
            foreach (StoredQuery query in _project.StoredQueries)
            {
                _queryList.Add(new WorkItemQuery(query, this));
            }

            _typeList = new List<WorkItemType>();
			foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemType type in _project.WorkItemTypes)
				_typeList.Add(new WorkItemType(type, this));

            _fieldList = new List<WorkItemFieldDefinition>();

            foreach (FieldDefinition fd in _project.Store.FieldDefinitions)
			{
                WorkItemFieldDefinition wifd = new WorkItemFieldDefinition( fd );
				// The area and iteration fields are picked out by reference name; each stays null
				// if the store has no such field.
				switch (wifd.ReferenceName)
				{
					case "System.AreaId":
						_areaField = wifd;
						break;
					case "System.IterationId":
						_iterationField = wifd;
						break;
				}

				_fieldList.Add(wifd);
			}

			_areaNodeList = new List<Node>();
			if (_project.AreaRootNodes.Count > 0)
			{
				// Expected shape: the parent of the root nodes is named "Project Structure" and
				// has a parent of its own. That grandparent becomes a single root whose children
				// are the project's area root nodes. On any other shape the list stays empty.
				Microsoft.TeamFoundation.WorkItemTracking.Client.Node node = _project.AreaRootNodes[0];
				node = node.ParentNode;
				if (node.Name == Valsato.TeamSystem.Node.AreaRootNodeName && node.ParentNode != null)
				{
					node = node.ParentNode;
					_areaNodeList.Add(new Node(this, node, Node.BuildNodeList(this, _project.AreaRootNodes)));
				}
			}

			_iterationNodeList = new List<Node>();
			if (_project.IterationRootNodes.Count > 0)
			{
				Microsoft.TeamFoundation.WorkItemTracking.Client.Node node = _project.IterationRootNodes[0];
				node = node.ParentNode;
				// Same shape as for areas, using the "Project Iteration" name.
				if (node.Name == Valsato.TeamSystem.Node.IterationRootNodeName && node.ParentNode != null)
				{
					node = node.ParentNode;
					_iterationNodeList.Add(new Node(this, node, Node.BuildNodeList(this, _project.IterationRootNodes)));
				}
			}

			_loaded = true;
		}

		public bool Loaded
		{
			get { return _loaded; }
		}

        /// <summary>
        /// Gets the localized name of the project
        /// </summary>
		public string Name
		{
			get { return _name; }
		}

        /// <summary>
        /// Gets the list of queries
        /// </summary>
		public WorkItemQuery[] Queries
		{
			get
			{
				Load();
				// Each accessor triggers Load on first use and returns a copy of the internal
				// list.
				return _queryList.ToArray();
			}
		}

        /// <summary>
        /// Gets the list of the <see cref="WorkItemType">types</see>
        /// </summary>
		public WorkItemType[] Types
		{
			get
			{
				Load();
				return _typeList.ToArray();
			}
		}

        /// <summary>
        /// Gets the list of root node associated with projects areas
        /// </summary>
		public Node[] AreaNodes
		{
			get
			{
				Load();
				return _areaNodeList.ToArray();
			}
		}

        /// <summary>
        /// Gets the list of root node associated with projects iterations
        /// </summary>
		public Node[] IterationNodes
		{
			get
			{
				Load();
				return _iterationNodeList.ToArray();
			}
		}

        /// <summary>
        /// Gets the list of field to be used for queries
        /// </summary>
		public WorkItemFieldDefinition[] QueryFields
		{
			get
			{
				Load();
				return _fieldList.ToArray();
			}
		}

        /// <summary>
        /// Gets the server for the current project
        /// </summary>
		public TeamFoundationServer Server
		{
			get { return _server; }
		}

		/// <summary>
		/// Indicates the area field to be used while retrieving data from queries
		/// </summary>
		public WorkItemFieldDefinition AreaField
		{
			get
			{
				Load();
				return _areaField;
			}
		}

		/// <summary>
		/// Indicates the iteration field to be used while retrieving data from queries
		/// </summary>
		public WorkItemFieldDefinition IterationField
		{
			get
			{
				Load();
				return _iterationField;
			}
		}

        /// <summary>
        /// Gets the TFS project object
        /// </summary>
		internal Microsoft.TeamFoundation.WorkItemTracking.Client.Project TFSProject
		{
			get { return _project; }
		}

		/// <summary>
		/// Gets the url of the project site
		/// </summary>
		public string ProjectSiteUrl
		{
			get
			{
				Load();
				// Example: "<WSS base URL>/<project name>".
				return _server.WssSiteBaseUrl + "/" + _project.Name;
			}
		}

		/// <summary>
		/// Gets the UNC path of the project site
		/// </summary>
		public string ProjectSiteUnc
		{
			get
			{
				Load();
				return _server.WssSiteBaseUnc + "\\" + _project.Name;
			}
		}

        /// <summary>
        /// Indicates if the wss site WssSiteOnline
        /// </summary>
		public bool WssSiteOnline
		{
			// False until LoadProjectDocuments has reached the site once.
			get { return _wssSiteOnline; }
		}

		/// <summary>
		/// Gets the list of document in the current project
		/// </summary>
		public List<DocumentList> DocumentList
		{
			get
			{
				Load();
				// Unlike the arrays above, this returns the live list, which is filled only by
				// LoadProjectDocuments.
				return _docList;
			}
		}

		#region IEquatable<Project> Members

		public bool Equals(Project other)
		{
			// Two projects are equal when they have the same server URI and project name.
			return other != null && _server.Uri == other._server.Uri && _name == other._name;
		}

		#endregion
		#region IWorkItemCoreValueTranslator Members

        public object GetWorkItemCoreValue()
		{
			return _project.Name;
		}

        /// <summary>
        /// Gets the iteration node which have the specified id
        /// </summary>
        /// <param name="nodeId">id of the node to get</param>
        public Node GetIterationNodeFromId(int nodeId)
        {
            Load();
            // Searches the whole tree, including the extra root built in Load.
            return Node.Find(_iterationNodeList, nodeId);
        }

        /// <summary>
        /// Gets the area node which have the specified id
        /// </summary>
        /// <param name="nodeId">id of the node to get</param>
        public Node GetAreaNodeFromId(int nodeId)
        {
            Load();
            return Node.Find(_areaNodeList, nodeId);
        }

		#endregion
	}
}
