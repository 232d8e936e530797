// Stand-in for a Team Foundation Server: the in-process work item server behind the stand-in client
// types. Its state is read from the XML data file that the registry names for the server's URL
// (HKCU\Software\Valsato\TeamFoundationStandIn, value name = URL), and written back on every save.
// Not Microsoft code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
	internal sealed class FieldDef
	{
		public int Id;
		public string Name;
		public string RefName;
		public Type SystemType;
		public bool Computed;
		public bool Editable;
		public bool Queryable;
		public bool Sortable;
		public string HelpText;
	}

	internal sealed class FieldRule
	{
		public FieldDef Def;
		public bool Required;
		public List<string> Allowed;
	}

	internal sealed class TypeDef
	{
		public string Name;
		public string Description;
		public List<FieldRule> Fields = new List<FieldRule>();
	}

	internal sealed class NodeData
	{
		public int Id;
		public string Name;
		public string Path;
		public NodeData Parent;
		public List<NodeData> Children = new List<NodeData>();
	}

	internal sealed class ProjectData
	{
		public int Id;
		public string Name;
		public NodeData Node;
		public NodeData Areas;
		public NodeData Iterations;
		public List<StoredQuery> Queries = new List<StoredQuery>();
		public QueryNode QueryRoot;
	}

	internal sealed class RevisionData
	{
		public Dictionary<string, object> Values;
	}

	internal sealed class ItemData
	{
		public int Id;
		public string Project;
		public string Type;
		public List<RevisionData> Revisions = new List<RevisionData>();
		// The links kept on the item: link type end (e.g. System.LinkTypes.Hierarchy-Forward) and target id.
		public List<KeyValuePair<string, int>> Links = new List<KeyValuePair<string, int>>();
		public XElement Element;
	}

	internal sealed class ServerData
	{
		internal const string SettingsKey = @"Software\Valsato\TeamFoundationStandIn";
		static readonly Dictionary<string, ServerData> _servers = new Dictionary<string, ServerData>(StringComparer.OrdinalIgnoreCase);

		readonly string _path;
		DateTime _stamp;
		XDocument _document;
		public List<FieldDef> Fields;
		public List<TypeDef> Types;
		public List<ProjectData> Projects;
		public List<ItemData> Items;
		List<KeyValuePair<string, string>> _wss;

		/// <summary>
		/// The "Wss" registration: the team site base that the SharePoint stand-in registered at its
		/// start (HKCU\Software\Valsato\SharePointStandIn), else the data file's entries.
		/// </summary>
		public List<KeyValuePair<string, string>> Wss
		{
			get
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Valsato\SharePointStandIn"))
				{
					if (key != null)
						return key.GetValueNames().Select(name => new KeyValuePair<string, string>(name, (string)key.GetValue(name))).ToList();
				}
				return _wss;
			}
		}

		ServerData(string path)
		{
			_path = path;
		}

		/// <summary>
		/// The server behind a URL: the data file that the setting names for it. Throws when no
		/// server answers at that URL.
		/// </summary>
		public static ServerData Get(Uri url)
		{
			string path = null;
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
			{
				if (key != null)
				{
					foreach (string name in key.GetValueNames())
					{
						if (string.Equals(name.TrimEnd('/'), url.ToString().TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
							path = key.GetValue(name) as string;
					}
				}
			}
			if (path == null || !File.Exists(path))
				throw new System.Net.WebException("TF31002: Unable to connect to the Team Foundation Server " + url);
			path = Path.GetFullPath(path);
			lock (_servers)
			{
				ServerData server;
				if (!_servers.TryGetValue(path, out server))
				{
					server = new ServerData(path);
					_servers.Add(path, server);
				}
				server.Refresh();
				return server;
			}
		}

		/// <summary>
		/// Reads the file again when another store or process has written it.
		/// </summary>
		public void Refresh()
		{
			lock (this)
			{
				DateTime stamp = File.GetLastWriteTimeUtc(_path);
				if (_document != null && stamp == _stamp)
					return;
				_stamp = stamp;
				Load(XDocument.Load(_path));
			}
		}

		void Load(XDocument document)
		{
			_document = document;
			XElement root = document.Root;
			_wss = root.Elements("Wss").Elements("ServiceInterface")
				.Select(e => new KeyValuePair<string, string>((string)e.Attribute("name"), (string)e.Attribute("url"))).ToList();
			Fields = root.Elements("FieldDefinitions").Elements("Field").Select(e => new FieldDef
			{
				Id = (int)e.Attribute("id"),
				Name = (string)e.Attribute("name"),
				RefName = (string)e.Attribute("refname"),
				SystemType = ClrType((string)e.Attribute("type")),
				Computed = Flag(e, "computed", false),
				Editable = Flag(e, "editable", true),
				Queryable = Flag(e, "queryable", true),
				Sortable = Flag(e, "sortable", true),
				HelpText = (string)e.Attribute("helptext") ?? string.Empty
			}).ToList();
			Types = root.Elements("WorkItemTypes").Elements("WorkItemType").Select(e => new TypeDef
			{
				Name = (string)e.Attribute("name"),
				Description = (string)e.Attribute("description") ?? string.Empty,
				Fields = e.Elements("Field").Select(f => new FieldRule
				{
					Def = FindField((string)f.Attribute("refname")),
					Required = Flag(f, "required", false),
					Allowed = f.Elements("Allowed").Any() ? f.Elements("Allowed").Select(a => a.Value).ToList() : null
				}).ToList()
			}).ToList();
			Projects = new List<ProjectData>();
			foreach (XElement e in root.Elements("Project"))
			{
				ProjectData project = new ProjectData { Id = (int)e.Attribute("id"), Name = (string)e.Attribute("name") };
				project.Node = new NodeData { Id = project.Id, Name = project.Name, Path = project.Name };
				project.Areas = ReadNode(e.Element("Areas"), "Project Structure", project.Node);
				project.Iterations = ReadNode(e.Element("Iterations"), "Project Iteration", project.Node);
				foreach (XElement q in e.Elements("Query"))
				{
					QueryScope scope = (string)q.Attribute("scope") == "Private" ? QueryScope.Private : QueryScope.Public;
					project.Queries.Add(new StoredQuery(scope, (string)q.Attribute("name"), q.Value, true));
				}
				project.QueryRoot = QueryNode.Read(e, project.Name);
				Projects.Add(project);
			}
			Items = new List<ItemData>();
			foreach (XElement e in root.Elements("WorkItem"))
			{
				ItemData item = new ItemData { Id = (int)e.Attribute("id"), Project = (string)e.Attribute("project"), Type = (string)e.Attribute("type"), Element = e };
				item.Links = e.Elements("Link").Select(l => new KeyValuePair<string, int>((string)l.Attribute("type"), (int)l.Attribute("target"))).ToList();
				Dictionary<string, object> values = new Dictionary<string, object>();
				foreach (XElement r in e.Elements("Revision"))
				{
					values = new Dictionary<string, object>(values);
					// A revision's History is its own comment, as in TFS: it is not carried forward.
					values.Remove("System.History");
					foreach (XElement f in r.Elements("F"))
					{
						FieldDef def = FindField((string)f.Attribute("ref"));
						values[def.RefName] = f.IsEmpty ? null : Convert(f.Value, def.SystemType);
					}
					values["System.ChangedBy"] = (string)r.Attribute("by");
					values["System.ChangedDate"] = (DateTime)r.Attribute("date");
					AddRevision(item, values);
				}
				Items.Add(item);
			}
		}

		static NodeData ReadNode(XElement element, string name, NodeData parent)
		{
			NodeData node = new NodeData { Id = (int)element.Attribute("id"), Name = name ?? (string)element.Attribute("name"), Parent = parent };
			node.Path = name == null ? parent.Path + "\\" + node.Name : parent.Path;
			foreach (XElement child in element.Elements("Node"))
				node.Children.Add(ReadNode(child, null, node));
			return node;
		}

		static bool Flag(XElement e, string name, bool defaultValue)
		{
			XAttribute a = e.Attribute(name);
			return a == null ? defaultValue : (bool)a;
		}

		static Type ClrType(string type)
		{
			switch (type)
			{
				case "Integer": return typeof(int);
				case "Double": return typeof(double);
				case "DateTime": return typeof(DateTime);
				default: return typeof(string);
			}
		}

		/// <summary>
		/// A value in the field's CLR type; throws FormatException or InvalidCastException when it has none.
		/// </summary>
		public static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (value is string && type == typeof(DateTime))
				return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		static string Text(object value)
		{
			if (value is DateTime)
				return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Unspecified);
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The first item whose reference name, else whose name, is the given one (in any case); null
		/// when there is none.
		/// </summary>
		internal static T ByName<T>(IEnumerable<T> items, string name, Func<T, string> referenceName, Func<T, string> displayName) where T : class
		{
			return items.FirstOrDefault(item => string.Equals(referenceName(item), name, StringComparison.OrdinalIgnoreCase))
				?? items.FirstOrDefault(item => string.Equals(displayName(item), name, StringComparison.OrdinalIgnoreCase));
		}

		public FieldDef FindField(string name)
		{
			FieldDef def = ByName(Fields, name, f => f.RefName, f => f.Name);
			if (def == null)
				throw new ArgumentException("TF26027: A field definition " + name + " in the work item type definition file does not exist.");
			return def;
		}

		public TypeDef FindType(string name)
		{
			return Types.First(t => t.Name == name);
		}

		public ProjectData FindProject(string name)
		{
			return Projects.FirstOrDefault(p => p.Name == name);
		}

		public ItemData FindItem(int id)
		{
			return Items.FirstOrDefault(i => i.Id == id);
		}

		/// <summary>
		/// Completes the server-set fields of a new revision and appends it.
		/// </summary>
		void AddRevision(ItemData item, Dictionary<string, object> values)
		{
			ProjectData project = FindProject(item.Project);
			values["System.Id"] = item.Id;
			values["System.Rev"] = item.Revisions.Count + 1;
			values["System.WorkItemType"] = item.Type;
			values["System.TeamProject"] = item.Project;
			if (item.Revisions.Count == 0)
			{
				values["System.CreatedBy"] = values["System.ChangedBy"];
				values["System.CreatedDate"] = values["System.ChangedDate"];
			}
			values["System.AreaPath"] = NodePath(project, project.Areas, values, "System.AreaId");
			values["System.IterationPath"] = NodePath(project, project.Iterations, values, "System.IterationId");
			item.Revisions.Add(new RevisionData { Values = values });
		}

		public static string NodePath(ProjectData project, NodeData root, Dictionary<string, object> values, string idField)
		{
			object id;
			if (!values.TryGetValue(idField, out id) || id == null)
				return null;
			if ((int)id == project.Id)
				return project.Name;
			NodeData node = FindNode(root, (int)id);
			return node == null ? null : node.Path;
		}

		public static NodeData FindNode(NodeData node, int id)
		{
			if (node.Id == id)
				return node;
			foreach (NodeData child in node.Children)
			{
				NodeData found = FindNode(child, id);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Saves the changed fields as a new revision, refusing a save made from a revision that is
		/// no longer the latest, and writes the data file. Returns the item's stored data.
		/// </summary>
		public ItemData Save(int id, string project, string type, int fromRevision, IDictionary<string, object> changes, string user)
		{
			lock (this)
			{
				Refresh();
				ItemData item = id == 0 ? null : FindItem(id);
				XElement revision = new XElement("Revision");
				Dictionary<string, object> values;
				if (item == null)
				{
					item = new ItemData { Id = Items.Count == 0 ? 1 : Items.Max(i => i.Id) + 1, Project = project, Type = type };
					item.Element = new XElement("WorkItem", new XAttribute("id", item.Id), new XAttribute("project", project), new XAttribute("type", type));
					_document.Root.Add(item.Element);
					Items.Add(item);
					values = new Dictionary<string, object>();
				}
				else
				{
					if (item.Revisions.Count != fromRevision)
						throw new ItemAlreadyUpdatedOnServerException();
					values = new Dictionary<string, object>(item.Revisions[item.Revisions.Count - 1].Values);
					values.Remove("System.History");
				}
				DateTime date = DateTime.Now;
				if (item.Revisions.Count > 0)
				{
					DateTime last = (DateTime)values["System.ChangedDate"];
					if (date <= last)
						date = last.AddSeconds(1);
				}
				// Changes are stored as given. Save checks neither the Required flags nor the
				// Allowed lists of the item's FieldRules, nor whether a field is Editable or
				// Computed, whereas a TFS server refuses a revision that breaks its work item type
				// rules.
				foreach (KeyValuePair<string, object> change in changes)
				{
					values[change.Key] = change.Value;
					revision.Add(change.Value == null ? new XElement("F", new XAttribute("ref", change.Key)) : new XElement("F", new XAttribute("ref", change.Key), Text(change.Value)));
				}
				values["System.ChangedBy"] = user;
				values["System.ChangedDate"] = date;
				revision.Add(new XAttribute("by", user), new XAttribute("date", Text(date)));
				AddRevision(item, values);
				item.Element.Add(revision);
				_document.Save(_path);
				_stamp = File.GetLastWriteTimeUtc(_path);
				return item;
			}
		}
	}
}
