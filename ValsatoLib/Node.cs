/*
 * Wraps an area or iteration node of a project's classification tree. Built from a single node, it
 * creates wrappers for the whole subtree eagerly; the other constructor takes a prebuilt child
 * list. A null inner node stands for the project itself, so Path, Name and Id then fall back to
 * the project.
 */
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace ValsatoLib
{
	public class Node
	{
		internal const string AreaRootNodeName = "Project Structure";
		internal const string IterationRootNodeName = "Project Iteration";

		private Project _project;
		private Microsoft.TeamFoundation.WorkItemTracking.Client.Node _node;

		private List<Node> _childNode;

		public Node(Project project, Microsoft.TeamFoundation.WorkItemTracking.Client.Node node)
		{
			_project = project;
			_node = node;
			BuildNodeCollection();
		}

		/// <summary>
		/// The given list becomes the children unchanged and no subtree is built here.
		/// </summary>
		public Node(Project project, Microsoft.TeamFoundation.WorkItemTracking.Client.Node node, List<Node> nodes)
		{
			_project = project;
			_node = node;
			_childNode = nodes;
		}

		private void BuildNodeCollection()
		{
			if (_childNode != null) return;
			_childNode = new List<Node>();
			if (!_node.HasChildNodes) return;
			_childNode = BuildNodeList(_project, _node.ChildNodes);
		}

		public static List<Node> BuildNodeList(Project project, NodeCollection collection)
		{
			List<Node> list = new List<Node>();
			foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.Node node in collection)
			{
				list.Add(new Node(project, node));
			}

			return list;
		}

		public string Path
		{
			get { return _node == null ? _project.Name : _node.Path; }
		}

		public string Name
		{
			// The two root names are replaced by the project name, e.g. a node named "Project
			// Structure" reports the project's name.
			get { return _node == null ? _project.Name : (((_node.Name != AreaRootNodeName) && (_node.Name != IterationRootNodeName)) ? _node.Name : _project.Name); }
		}

		public Node[] ChildNodes
		{
			get { return _childNode.ToArray(); }
		}

		public int Id
		{
			get { return _node==null? _project.TFSProject.Id: _node.Id; }
		}
	}
}
