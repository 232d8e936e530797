using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;


namespace Valsato.TeamSystem
{
	/// <summary>
	/// Represent a Iteration or an Area of the TFS server
	/// </summary>
	public class Node : IWorkItemCoreValueTranslator
	{
		/// <summary>
		/// Names of the hidden tree roots; Name shows the project name instead of these.
		/// </summary>
		internal const string AreaRootNodeName = "Project Structure";
		internal const string IterationRootNodeName = "Project Iteration";

		private Project _project;
		private Microsoft.TeamFoundation.WorkItemTracking.Client.Node _node;
		private List<Node> _childNodeList;

        /// <summary>
        /// Reads the whole subtree at once, by recursion through BuildNodeList.
        /// </summary>
        public Node(Project project, Microsoft.TeamFoundation.WorkItemTracking.Client.Node node)
		{
			_project = project;
			_node = node;
			BuildNodeCollection();
		}

        /// <summary>
        /// The given list becomes the children as is, and the wrapped node's own children are not
        /// read. Project uses this for a root above the project's area or iteration root nodes.
        /// </summary>
        public Node(Project project, Microsoft.TeamFoundation.WorkItemTracking.Client.Node node, List<Node> nodes)
		{
			_project = project;
			_node = node;
			_childNodeList = nodes;
		}

		void BuildNodeCollection()
		{
			// Children already supplied by the other constructor are kept.
			if (_childNodeList != null)
				return;
			_childNodeList = new List<Node>();
			if (!_node.HasChildNodes)
			{
				return;
			}
			_childNodeList = BuildNodeList(_project, _node.ChildNodes);
		}

		static internal List<Node> BuildNodeList(Project project, NodeCollection collection)
		{
			List<Node> list = new List<Node>();
			foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.Node node in collection)
			{
				list.Add(new Node(project, node));
			}
			return list;
		}

        /// <summary>
        /// Gets the node which have the specified id in the list of nodes or their children
        /// </summary>
        /// <param name="nodes">nodes to search</param>
        /// <param name="nodeId">id of the node to get</param>
        public static Node Find(IEnumerable<Node> nodes, int nodeId)
		{
			// Depth-first and in order; the first match wins, and null means not found anywhere.
			foreach (Node node in nodes)
			{
				Node found = node.Find(nodeId);
				if (found != null)
					return found;
			}
			return null;
		}

        /// <summary>
        /// Gets the node which have the specified id (the current node or one of its children)
        /// </summary>
        /// <param name="nodeId">id of the node to get</param>
		public Node Find(int nodeId)
		{
			// A node matches its own id, so Contains(this) is true and IsUnder is true for a node
			// compared with itself.
			if (nodeId == _node.Id)
				return this;
			return Find(_childNodeList, nodeId);
		}

        /// <summary>
        /// Gets the path of the node
        /// </summary>
		public string Path
		{
			get
			{
				// With no wrapped node, the node stands for the project itself.
				if (_node != null)
				{
					return _node.Path;
				}
				return _project.Name;
			}
		}

        /// <summary>
        /// Gets the name of the node
        /// </summary>
		public string Name
		{
			get
			{
				if (_node != null)
				{
					if (_node.Name == AreaRootNodeName ||
						_node.Name == IterationRootNodeName)
					{
						return _project.Name;
					}
					else
					{
						return _node.Name;
					}
				}
				return _project.Name;
			}
		}

        /// <summary>
        /// Gets the list of child nodes
        /// </summary>
        public Node[] ChildNodes
		{
			get { return _childNodeList.ToArray(); }
		}

        /// <summary>
        /// Gets the id of the node
        /// </summary>
        public int Id
		{
			get
			{
				if (_node != null)
				{
					return _node.Id;
				}
                return _project.TFSProject.Id;
			}
		}

		/// <summary>
		/// Gets TRUE if the node contains the specified node
		/// </summary>
        /// <param name="node">node to check</param>
        public bool Contains(Node node)
		{
			if (node == null)
				throw new ArgumentNullException("node");
			return Contains(node.Id);
		}

        /// <summary>
        /// Gets TRUE if the current node is under the specified node
        /// </summary>
        /// <param name="node">parent node</param>
        public bool IsUnder(Node node)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			return node.Contains(this);
		}

        /// <summary>
        /// Gets TRUE if the node contains the node with the id specified
        /// </summary>
        /// <param name="nodeId">id of the node to check</param>
		public bool Contains(int nodeId)
		{
			return Find(nodeId) != null;
		}


		#region IWorkItemCoreValueTranslator Members

		/// <summary>
		/// Gets the core value associated with the object (used internally)
		/// </summary>
		/// <returns>core value</returns>
        public object GetWorkItemCoreValue()
		{
			// The core value is the node path, not its id.
			return _node.Path;
		}

		#endregion
	}
}
