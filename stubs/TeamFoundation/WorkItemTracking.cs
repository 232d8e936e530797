// Stand-in for the Team Foundation Server work item tracking client: stores, projects, work items,
// fields, revisions, nodes and stored queries, with only the members the Valsato code calls, working
// on the in-process server of ServerData.cs. Not Microsoft code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
	/// <summary>
	/// Imitates the work item tracking client over the in-process server data. Stores run WIQL
	/// queries and fetch items. A WorkItem copies one revision's values, records edits against
	/// them, and on Save sends the changed non-computed fields as a new revision. It raises
	/// FieldChanged on edits, reloads and resets.
	/// </summary>
	public enum QueryScope
	{
		Private,
		Public
	}

	public enum SortType
	{
		Ascending,
		Descending
	}

	public enum FieldStatus
	{
		Valid,
		InvalidEmpty,
		InvalidFormat,
		InvalidListValue,
		InvalidEmptyOrOldValue,
		InvalidDate,
		InvalidTooLong,
		InvalidType,
		InvalidComputedField,
		InvalidPath,
		InvalidCharacters
	}

	public delegate void WorkItemFieldChangeEventHandler(object sender, WorkItemEventArgs e);

	public class WorkItemEventArgs : EventArgs
	{
		public WorkItemEventArgs(Field field)
		{
			Field = field;
		}

		public Field Field { get; private set; }

		public object Object { get; private set; }
	}

	public class ItemAlreadyUpdatedOnServerException : Exception
	{
		public ItemAlreadyUpdatedOnServerException()
			: base("TF26201: This work item has unsaved changes and has been updated by another user since it was opened.")
		{
		}
	}

	/// <summary>
	/// The links of a work item as Valsato.TeamSystem names them (no member is called); the links the server keeps
	/// are read through WorkItem.WorkItemLinks (WorkItemTracking2010.cs).
	/// </summary>
	public class LinkCollection
	{
	}

	public partial class WorkItemStore
	{
		readonly TeamFoundation.Client.TeamFoundationServer _server;
		readonly TeamFoundation.Client.TfsTeamProjectCollection _collection;
		readonly ServerData _data;

		public WorkItemStore(TeamFoundation.Client.TeamFoundationServer server)
		{
			_server = server;
			_data = ServerData.Get(server.Uri);
		}

		internal ServerData Data
		{
			get { return _data; }
		}

		internal string UserName
		{
			get { return _server != null ? _server.AuthenticatedUserName : _collection.AuthorizedIdentity.DisplayName; }
		}

		/// <summary>
		/// The server the store was opened on; for a store of a project collection, a server at the
		/// collection's URL.
		/// </summary>
		public TeamFoundation.Client.TeamFoundationServer TeamFoundationServer
		{
			get { return _server ?? new TeamFoundation.Client.TeamFoundationServer(_collection.Uri.ToString(), null); }
		}

		public ProjectCollection Projects
		{
			get { return new ProjectCollection(this); }
		}

		public FieldDefinitionCollection FieldDefinitions
		{
			get { return new FieldDefinitionCollection(_data.Fields.Select(f => new FieldDefinition(f, null))); }
		}

		/// <summary>
		/// The latest revision of an item, or null when there is none with that id.
		/// </summary>
		public WorkItem GetWorkItem(int id)
		{
			// An unknown id gives null in this stub, unlike the library, which throws
			// DeniedOrNotExistException.
			_data.Refresh();
			ItemData item = _data.FindItem(id);
			return item == null ? null : new WorkItem(this, item, item.Revisions.Count);
		}

		public WorkItem GetWorkItem(int id, int revision)
		{
			_data.Refresh();
			ItemData item = _data.FindItem(id);
			// A missing item throws ArgumentException in this stub, where the library throws
			// DeniedOrNotExistException.
			if (item == null || revision < 1 || revision > item.Revisions.Count)
				throw new ArgumentException("TF26198: The work item does not exist, or you do not have permission to access it.");
			return new WorkItem(this, item, revision);
		}

		/// <summary>
		/// Runs a WIQL query; the context gives the macros (project, me), @me defaults to the
		/// authenticated user.
		/// </summary>
		public WorkItemCollection Query(string wiql, IDictionary context)
		{
			_data.Refresh();
			Wiql query = Wiql.Parse(wiql);
			if (query.IsLinkQuery)
				throw new InvalidOperationException("TF248021: A query of work item links cannot return a list of work items.");
			Hashtable macros = Macros(context);
			List<WorkItem> items = _data.Items.Select(i => new WorkItem(this, i, i.Revisions.Count))
				.Where(wi => query.Matches(wi, macros)).ToList();
			items = items.OrderBy(wi => wi, Comparer<WorkItem>.Create(query.Compare)).ToList();
			return new WorkItemCollection(items,
				query.SelectFields.Select(f => new FieldDefinition(_data.FindField(f), null)).ToList(),
				query.OrderBy.Select(o => new SortField(new FieldDefinition(_data.FindField(o.Key), null), o.Value ? SortType.Ascending : SortType.Descending)).ToList());
		}

		/// <summary>
		/// The WIQL macros: @me is the authenticated user unless the context gives it.
		/// </summary>
		internal Hashtable Macros(IDictionary context)
		{
			Hashtable macros = new Hashtable(StringComparer.OrdinalIgnoreCase);
			macros["me"] = UserName;
			if (context != null)
			{
				foreach (DictionaryEntry entry in context)
					macros[entry.Key] = entry.Value;
			}
			return macros;
		}
	}

	public class ProjectCollection : IEnumerable
	{
		readonly WorkItemStore _store;

		internal ProjectCollection(WorkItemStore store)
		{
			_store = store;
		}

		/// <summary>
		/// Null for an unknown name.
		/// </summary>
		public Project this[string name]
		{
			get
			{
				ProjectData project = _store.Data.FindProject(name);
				return project == null ? null : new Project(_store, project);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _store.Data.Projects.Select(p => new Project(_store, p)).GetEnumerator();
		}
	}

	public partial class Project
	{
		readonly WorkItemStore _store;
		readonly ProjectData _data;

		internal Project(WorkItemStore store, ProjectData data)
		{
			_store = store;
			_data = data;
		}

		public int Id
		{
			get { return _data.Id; }
		}

		public string Name
		{
			get { return _data.Name; }
		}

		public Uri Uri
		{
			// This stub builds the URI from the numeric project id, while the library's project
			// URI ends in the project's GUID.
			get { return new Uri("vstfs:///Classification/TeamProject/" + _data.Id); }
		}

		public WorkItemStore Store
		{
			get { return _store; }
		}

		public StoredQueryCollection StoredQueries
		{
			get { return new StoredQueryCollection(_data.Queries); }
		}

		public WorkItemTypeCollection WorkItemTypes
		{
			get { return new WorkItemTypeCollection(_store.Data.Types.Select(t => new WorkItemType(this, t))); }
		}

		public NodeCollection AreaRootNodes
		{
			get { return new Node(_data.Node, null).Child(_data.Areas).ChildNodes; }
		}

		public NodeCollection IterationRootNodes
		{
			get { return new Node(_data.Node, null).Child(_data.Iterations).ChildNodes; }
		}

		internal ProjectData Data
		{
			get { return _data; }
		}
	}

	public class Node
	{
		readonly NodeData _data;
		readonly Node _parent;

		internal Node(NodeData data, Node parent)
		{
			_data = data;
			_parent = parent;
		}

		internal Node Child(NodeData data)
		{
			return new Node(data, this);
		}

		public int Id
		{
			get { return _data.Id; }
		}

		public string Name
		{
			get { return _data.Name; }
		}

		public string Path
		{
			get { return _data.Path; }
		}

		public Node ParentNode
		{
			get { return _parent; }
		}

		public bool HasChildNodes
		{
			get { return _data.Children.Count > 0; }
		}

		public NodeCollection ChildNodes
		{
			get { return new NodeCollection(_data.Children.Select(c => new Node(c, this)).ToList()); }
		}
	}

	/// <summary>
	/// What the client's collection types share here: a read-only list with Count and enumeration.
	/// </summary>
	public abstract class ItemList<T> : IEnumerable
	{
		internal readonly List<T> Items;

		internal ItemList(List<T> items)
		{
			Items = items;
		}

		public int Count
		{
			get { return Items.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}

	public class NodeCollection : ItemList<Node>
	{
		internal NodeCollection(List<Node> nodes)
			: base(nodes)
		{
		}

		public Node this[int index]
		{
			get { return Items[index]; }
		}
	}

	public class StoredQuery
	{
		/// <summary>
		/// This stub drops the description and has no Description property, while the library's
		/// StoredQuery keeps it as its Description.
		/// </summary>
		public StoredQuery(QueryScope queryScope, string name, string queryText, string description)
			: this(queryScope, name, queryText, false)
		{
		}

		internal StoredQuery(QueryScope queryScope, string name, string queryText, bool isSaved)
		{
			QueryScope = queryScope;
			Name = name;
			QueryText = queryText;
			IsSaved = isSaved;
		}

		public QueryScope QueryScope { get; private set; }
		public string Name { get; private set; }
		public string QueryText { get; private set; }
		public bool IsSaved { get; private set; }
	}

	public class StoredQueryCollection : ItemList<StoredQuery>
	{
		internal StoredQueryCollection(List<StoredQuery> queries)
			: base(queries)
		{
		}
	}

	public class WorkItemType
	{
		readonly Project _project;
		readonly TypeDef _data;

		internal WorkItemType(Project project, TypeDef data)
		{
			_project = project;
			_data = data;
		}

		public string Name
		{
			get { return _data.Name; }
		}

		public string Description
		{
			get { return _data.Description; }
		}

		internal Project Project
		{
			get { return _project; }
		}

		internal TypeDef Data
		{
			get { return _data; }
		}

		public FieldDefinitionCollection FieldDefinitions
		{
			get { return new FieldDefinitionCollection(_data.Fields.Select(f => new FieldDefinition(f.Def, f))); }
		}

		/// <summary>
		/// An unsaved item of this type, in the project's root area and iteration.
		/// </summary>
		public WorkItem NewWorkItem()
		{
			return new WorkItem(this);
		}
	}

	public class WorkItemTypeCollection : ItemList<WorkItemType>
	{
		internal WorkItemTypeCollection(IEnumerable<WorkItemType> types)
			: base(types.ToList())
		{
		}
	}

	public class FieldDefinition
	{
		readonly FieldDef _def;
		readonly FieldRule _rule;

		internal FieldDefinition(FieldDef def, FieldRule rule)
		{
			_def = def;
			_rule = rule;
		}

		public int Id
		{
			get { return _def.Id; }
		}

		public string Name
		{
			get { return _def.Name; }
		}

		public string ReferenceName
		{
			get { return _def.RefName; }
		}

		public Type SystemType
		{
			get { return _def.SystemType; }
		}

		public bool CanSortBy
		{
			get { return _def.Sortable; }
		}

		public bool IsEditable
		{
			get { return _def.Editable; }
		}

		public bool IsComputed
		{
			get { return _def.Computed; }
		}

		public bool IsQueryable
		{
			get { return _def.Queryable; }
		}

		public string HelpText
		{
			get { return _def.HelpText; }
		}

		/// <summary>
		/// The values a work item type allows; empty when any value goes.
		/// </summary>
		public AllowedValuesCollection AllowedValues
		{
			get { return new AllowedValuesCollection(_rule == null ? null : _rule.Allowed); }
		}
	}

	public class FieldDefinitionCollection : ItemList<FieldDefinition>
	{
		internal FieldDefinitionCollection(IEnumerable<FieldDefinition> definitions)
			: base(definitions.ToList())
		{
		}

		/// <summary>
		/// A definition by reference name or name; throws for a field the server does not have.
		/// </summary>
		internal FieldDefinition Find(string name)
		{
			FieldDefinition definition = ServerData.ByName(Items, name, d => d.ReferenceName, d => d.Name);
			if (definition == null)
				throw new ArgumentException("TF51005: The query references a field that does not exist: " + name + ".");
			return definition;
		}
	}

	public class AllowedValuesCollection : ItemList<string>
	{
		internal AllowedValuesCollection(List<string> values)
			: base(values ?? new List<string>())
		{
		}
	}

	public class SortField
	{
		internal SortField(FieldDefinition fieldDefinition, SortType sortType)
		{
			FieldDefinition = fieldDefinition;
			SortType = sortType;
		}

		public FieldDefinition FieldDefinition { get; private set; }
		public SortType SortType { get; private set; }
	}

	public class WorkItemCollection : ItemList<WorkItem>
	{
		internal WorkItemCollection(List<WorkItem> items, List<FieldDefinition> displayFields, List<SortField> sortFields)
			: base(items)
		{
			DisplayFields = new DisplayFieldList(displayFields);
			SortFields = new SortFieldList(sortFields);
		}

		public DisplayFieldList DisplayFields { get; private set; }

		public SortFieldList SortFields { get; private set; }
	}

	public class DisplayFieldList : ItemList<FieldDefinition>
	{
		internal DisplayFieldList(List<FieldDefinition> fields)
			: base(fields)
		{
		}
	}

	public class SortFieldList : ItemList<SortField>
	{
		internal SortFieldList(List<SortField> fields)
			: base(fields)
		{
		}
	}

	public class Field
	{
		readonly WorkItem _workItem;
		readonly FieldRule _rule;
		readonly Dictionary<string, object> _values;
		readonly Dictionary<string, object> _previous;

		/// <summary>
		/// A field of the item's current values, or of a revision's values when values is given
		/// (previous: the revision before it, null for the first).
		/// </summary>
		internal Field(WorkItem workItem, FieldRule rule, Dictionary<string, object> values, Dictionary<string, object> previous = null)
		{
			_workItem = workItem;
			_rule = rule;
			_values = values;
			_previous = previous;
		}

		public WorkItem WorkItem
		{
			get { return _workItem; }
		}

		public string Name
		{
			get { return _rule.Def.Name; }
		}

		public string ReferenceName
		{
			get { return _rule.Def.RefName; }
		}

		public FieldDefinition FieldDefinition
		{
			get { return new FieldDefinition(_rule.Def, _rule); }
		}

		public bool IsComputed
		{
			get { return _rule.Def.Computed; }
		}

		public bool IsEditable
		{
			get { return _rule.Def.Editable && _values == null && !_workItem.IsReadOnly; }
		}

		public object Value
		{
			get
			{
				object value;
				(_values ?? _workItem.Values).TryGetValue(ReferenceName, out value);
				return value;
			}
			set
			{
				if (!IsEditable)
					throw new InvalidOperationException("TF26194: The value for field '" + Name + "' cannot be changed.");
				_workItem.SetValue(this, value);
			}
		}

		public object OriginalValue
		{
			get
			{
				object value;
				(_values ?? _workItem.OriginalValues).TryGetValue(ReferenceName, out value);
				return value;
			}
		}

		public bool IsDirty
		{
			get { return _values == null && !object.Equals(Value, OriginalValue); }
		}

		/// <summary>
		/// A revision's field whose value differs from the revision before (any set value of the first).
		/// </summary>
		public bool IsChangedInRevision
		{
			get
			{
				object previous = null;
				if (_previous != null)
					_previous.TryGetValue(ReferenceName, out previous);
				return _values != null && !object.Equals(Value, previous);
			}
		}

		public bool HasAllowedValuesList
		{
			get { return _rule.Allowed != null; }
		}

		public AllowedValuesCollection AllowedValues
		{
			get { return new AllowedValuesCollection(_rule.Allowed); }
		}

		public FieldStatus Status
		{
			get
			{
				object value = Value;
				if (_values == null && _workItem.BadTypes.Contains(ReferenceName))
					return FieldStatus.InvalidType;
				if (_rule.Required && (value == null || value as string == string.Empty))
					return FieldStatus.InvalidEmpty;
				if (value != null && _rule.Allowed != null && !_rule.Allowed.Contains(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)))
					return FieldStatus.InvalidListValue;
				if (value is string && _rule.Def.SystemType == typeof(string) && ((string)value).Length > 255 && !ReferenceName.Equals("System.Description") && !ReferenceName.Equals("System.History"))
					return FieldStatus.InvalidTooLong;
				return FieldStatus.Valid;
			}
		}
	}

	public class FieldCollection : ItemList<Field>
	{
		internal FieldCollection(List<Field> fields)
			: base(fields)
		{
		}

		/// <summary>
		/// A field by reference name or name; throws for a field the type does not have.
		/// </summary>
		public Field this[string name]
		{
			get
			{
				Field field = ServerData.ByName(Items, name, f => f.ReferenceName, f => f.Name);
				if (field == null)
					throw new ArgumentException("TF26027: The field '" + name + "' does not exist.");
				return field;
			}
		}

		public Field GetById(int id)
		{
			return Items.FirstOrDefault(f => f.FieldDefinition.Id == id);
		}
	}

	public class Revision
	{
		readonly WorkItem _workItem;
		readonly int _number;
		readonly Dictionary<string, object> _values;
		readonly Dictionary<string, object> _previous;

		internal Revision(WorkItem workItem, int number, Dictionary<string, object> values, Dictionary<string, object> previous)
		{
			_workItem = workItem;
			_number = number;
			_values = values;
			_previous = previous;
		}

		/// <summary>
		/// The revision number, from 1 to Count.
		/// </summary>
		public int Index
		{
			get { return _number; }
		}

		/// <summary>
		/// Every field value as of this revision.
		/// </summary>
		public FieldCollection Fields
		{
			get { return new FieldCollection(_workItem.TypeData.Fields.Select(r => new Field(_workItem, r, _values, _previous)).ToList()); }
		}

		public string GetTagLine()
		{
			return string.Format("{0} ({1})", _values["System.ChangedBy"], _values["System.ChangedDate"]);
		}
	}

	public class RevisionCollection : ItemList<Revision>
	{
		internal RevisionCollection(List<Revision> revisions)
			: base(revisions)
		{
		}

		/// <summary>
		/// Zero-based: index i is revision i + 1.
		/// </summary>
		public Revision this[int index]
		{
			get { return Items[index]; }
		}
	}

	public partial class WorkItem : IWiqlRow
	{
		static readonly DateTime LatestRevisedDate = DateTime.FromOADate(2958101);
		readonly WorkItemStore _store;
		readonly Project _project;
		readonly WorkItemType _type;
		ItemData _item;
		int _rev;
		bool _readOnly;
		bool _isOpen;
		bool _isPartialOpen;
		DateTime _revisedDate;
		Dictionary<string, object> _original;
		Dictionary<string, object> _values;
		List<Field> _fields;
		internal readonly HashSet<string> BadTypes = new HashSet<string>();

		public event WorkItemFieldChangeEventHandler FieldChanged;

		internal WorkItem(WorkItemStore store, ItemData item, int revision)
		{
			_store = store;
			_project = store.Projects[item.Project];
			_type = new WorkItemType(_project, store.Data.FindType(item.Type));
			Load(item, revision);
		}

		internal WorkItem(WorkItemType type)
		{
			_type = type;
			_project = type.Project;
			_store = _project.Store;
			_revisedDate = LatestRevisedDate;
			_original = new Dictionary<string, object>();
			_values = new Dictionary<string, object>();
			_values["System.WorkItemType"] = type.Name;
			_values["System.TeamProject"] = _project.Name;
			_values["System.AreaId"] = _project.Id;
			_values["System.AreaPath"] = _project.Name;
			_values["System.IterationId"] = _project.Id;
			_values["System.IterationPath"] = _project.Name;
			FieldRule state = type.Data.Fields.FirstOrDefault(f => f.Def.RefName == "System.State");
			if (state != null && state.Allowed != null)
				_values["System.State"] = state.Allowed[0];
		}

		void Load(ItemData item, int revision)
		{
			_item = item;
			_rev = revision;
			_readOnly = revision < item.Revisions.Count;
			_revisedDate = _readOnly ? (DateTime)item.Revisions[revision].Values["System.ChangedDate"] : LatestRevisedDate;
			_original = item.Revisions[revision - 1].Values;
			_values = new Dictionary<string, object>(_original);
			BadTypes.Clear();
		}

		internal Dictionary<string, object> Values
		{
			get { return _values; }
		}

		internal Dictionary<string, object> OriginalValues
		{
			get { return _original; }
		}

		internal TypeDef TypeData
		{
			get { return _type.Data; }
		}

		internal void SetValue(Field field, object value)
		{
			string refName = field.ReferenceName;
			try
			{
				value = ServerData.Convert(value, field.FieldDefinition.SystemType);
				BadTypes.Remove(refName);
			}
			catch (Exception)
			{
				BadTypes.Add(refName);
			}
			_values[refName] = value;
			if (refName == "System.AreaId" && !BadTypes.Contains(refName))
				_values["System.AreaPath"] = ServerData.NodePath(_project.Data, _project.Data.Areas, _values, refName);
			if (refName == "System.IterationId" && !BadTypes.Contains(refName))
				_values["System.IterationPath"] = ServerData.NodePath(_project.Data, _project.Data.Iterations, _values, refName);
			if (FieldChanged != null)
				FieldChanged(this, new WorkItemEventArgs(field));
		}

		object Get(string name)
		{
			return Fields[name].Value;
		}

		public object this[string name]
		{
			get { return Get(name); }
			set { Fields[name].Value = value; }
		}

		public FieldCollection Fields
		{
			get
			{
				if (_fields == null)
					_fields = _type.Data.Fields.Select(r => new Field(this, r, null)).ToList();
				return new FieldCollection(_fields);
			}
		}

		public int Id
		{
			get { return _item == null ? 0 : _item.Id; }
		}

		public int Rev
		{
			get { return _rev; }
		}

		public int Revision
		{
			get { return _rev; }
		}

		public string Title
		{
			get { return (string)Get("System.Title"); }
			set { this["System.Title"] = value; }
		}

		public string Description
		{
			get { return (string)Get("System.Description"); }
		}

		public string History
		{
			get { return (string)Get("System.History"); }
		}

		public DateTime ChangedDate
		{
			get { return _values.ContainsKey("System.ChangedDate") ? (DateTime)_values["System.ChangedDate"] : DateTime.MinValue; }
		}

		public DateTime CreatedDate
		{
			get { return _values.ContainsKey("System.CreatedDate") ? (DateTime)_values["System.CreatedDate"] : DateTime.MinValue; }
		}

		public string ChangedBy
		{
			get { return (string)Get("System.ChangedBy"); }
		}

		public string CreatedBy
		{
			get { return (string)Get("System.CreatedBy"); }
		}

		public DateTime RevisedDate
		{
			get { return _revisedDate; }
		}

		public int AreaId
		{
			get { return (int)Get("System.AreaId"); }
		}

		public int IterationId
		{
			get { return (int)Get("System.IterationId"); }
		}

		public Uri Uri
		{
			get { return new Uri("vstfs:///WorkItemTracking/WorkItem/" + Id); }
		}

		public WorkItemStore Store
		{
			get { return _store; }
		}

		public Project Project
		{
			get { return _project; }
		}

		public WorkItemType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// The form layout: one control per field of the type.
		/// </summary>
		public string DisplayForm
		{
			get
			{
				StringBuilder form = new StringBuilder("<FORM><Layout><Group><Column PercentWidth=\"100\">");
				foreach (FieldRule rule in _type.Data.Fields)
					form.AppendFormat("<Control Type=\"FieldControl\" FieldName=\"{0}\" Label=\"{1}\" />", rule.Def.RefName, System.Security.SecurityElement.Escape(rule.Def.Name));
				return form.Append("</Column></Group></Layout></FORM>").ToString();
			}
		}

		public RevisionCollection Revisions
		{
			get
			{
				List<Revision> revisions = new List<Revision>();
				if (_item != null)
				{
					for (int i = 0; i < _rev; i++)
						revisions.Add(new Revision(this, i + 1, _item.Revisions[i].Values, i == 0 ? null : _item.Revisions[i - 1].Values));
				}
				return new RevisionCollection(revisions);
			}
		}

		public bool IsNew
		{
			get { return _item == null; }
		}

		public bool IsDirty
		{
			get { return IsNew || _fields != null && _fields.Any(f => f.IsDirty); }
		}

		public bool IsOpen
		{
			get { return _isOpen; }
		}

		public bool IsPartialOpen
		{
			get { return _isPartialOpen; }
		}

		/// <summary>
		/// True for an item read at a revision that is not the latest: it cannot be changed.
		/// </summary>
		public bool IsReadOnlyOpen
		{
			get { return _readOnly; }
		}

		public bool IsReadOnly
		{
			get { return _readOnly; }
		}

		/// <summary>
		/// This stub only sets IsOpen, and editing does not depend on it; the library's Open opens
		/// the item for modification.
		/// </summary>
		public void Open()
		{
			_isOpen = true;
		}

		public void PartialOpen()
		{
			_isPartialOpen = true;
		}

		/// <summary>
		/// The invalid fields, empty when the item is valid.
		/// </summary>
		public ArrayList Validate()
		{
			return new ArrayList(Fields.Cast<Field>().Where(f => f.Status != FieldStatus.Valid).ToList());
		}

		public bool IsValid()
		{
			return Validate().Count == 0;
		}

		/// <summary>
		/// Makes a new revision of the changed fields. Throws ItemAlreadyUpdatedOnServerException when
		/// the item was read from a revision that is no longer the latest.
		/// </summary>
		public void Save()
		{
			if (_readOnly)
				throw new InvalidOperationException("TF26212: A work item read at a former revision cannot be saved.");
			// An invalid item throws InvalidOperationException in this stub, where the library
			// throws ValidationException.
			if (!IsValid())
				throw new InvalidOperationException("TF237124: The work item is not valid and cannot be saved.");
			if (!IsDirty)
				return;
			Dictionary<string, object> changes = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> value in _values)
			{
				FieldDef def = _store.Data.FindField(value.Key);
				object original;
				_original.TryGetValue(value.Key, out original);
				if (!def.Computed && !object.Equals(value.Value, original))
					changes.Add(value.Key, value.Value);
			}
			ItemData item = _store.Data.Save(Id, _project.Name, _type.Name, _rev, changes, _store.UserName);
			LoadLatest(item);
		}

		/// <summary>
		/// Reads the latest revision from the server; unsaved edits are dropped.
		/// </summary>
		public void SyncToLatest()
		{
			if (_item == null)
				return;
			_store.Data.Refresh();
			LoadLatest(_store.Data.FindItem(Id));
		}

		/// <summary>
		/// Reads the item's latest revision, and tells FieldChanged of each field whose value it changed.
		/// </summary>
		void LoadLatest(ItemData item)
		{
			Dictionary<string, object> before = _values;
			Load(item, item.Revisions.Count);
			foreach (Field field in Fields)
			{
				object value;
				before.TryGetValue(field.ReferenceName, out value);
				if (!object.Equals(value, field.Value) && FieldChanged != null)
					FieldChanged(this, new WorkItemEventArgs(field));
			}
		}

		/// <summary>
		/// Drops the unsaved edits, and tells FieldChanged with neither field nor object.
		/// </summary>
		public void Reset()
		{
			if (_item == null)
				_values = _type.NewWorkItem()._values;
			else
				_values = new Dictionary<string, object>(_original);
			BadTypes.Clear();
			if (FieldChanged != null)
				FieldChanged(this, new WorkItemEventArgs(null));
		}

		object IWiqlRow.GetValue(string field, out Type type)
		{
			FieldDef def = _store.Data.FindField(field);
			type = def.SystemType;
			object value;
			_values.TryGetValue(def.RefName, out value);
			return value;
		}
	}
}
