using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Valsato.TeamSystem.Collections;
using WorkItemCollection = Valsato.TeamSystem.Collections.WorkItemCollection;

namespace Valsato.TeamSystem
{
    /// <summary>
    /// Extension of WorkItemField to add a SortType parameter.
    /// </summary>
    public sealed class WorkItemSortField : WorkItemFieldDefinition
    {
        private SortFieldEnum _sortType;

        internal WorkItemSortField(FieldDefinition field, SortFieldEnum sortType) : base(field)
        {
            _sortType = sortType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemSortField"/> class.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="sortType">Type of the sort.</param>
        public WorkItemSortField(WorkItemFieldDefinition field, SortFieldEnum sortType)
            : this(field.TFSField, sortType)
        {
        }

        /// <summary>
        /// Gets the type of the sort.
        /// </summary>
        /// <value>The type of the sort.</value>
        public SortFieldEnum SortType
        {
            get { return _sortType; }
        }
    }

    /// <summary>
    /// Arguments of query update event
    /// </summary>
    public sealed class WorkItemQueryUpdatedEventArgs : EventArgs
    {
        private WorkItemQuery _query;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemQueryUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="query">The query.</param>
        public WorkItemQueryUpdatedEventArgs(WorkItemQuery query)
        {
            _query = query;
        }

        /// <summary>
        /// Gets the query.
        /// </summary>
        /// <value>The query.</value>
        public WorkItemQuery Query
        {
            get { return _query; }
        }
    }

    /// <summary>
    /// WorkItem query representation
    /// </summary>
    public sealed class WorkItemQuery : IEquatable<WorkItemQuery>
    {
        private StoredQuery _query;
        /// <summary>
        /// List of fields in a query
        /// </summary>
        private List<WorkItemFieldDefinition> _fieldList;
        private List<WorkItemSortField> _sortList;
        private WorkItemCollection _queryList;
        private Project _project;
        private TeamFoundationServer _server;
        private Dictionary<string,object> _defaultParameters;

        /// <summary>
        /// Occurs when a query has been updated
        /// /!\ Triggered ONLY by the Synchronize() method
        /// </summary>
        public event EventHandler<WorkItemQueryUpdatedEventArgs> WorkItemQueryUpdated;
        /// <summary>
        /// Serializes query runs so that the item, field and sort lists are always replaced
        /// together.
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemQuery"/> class.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="project">The project the query is attached to.</param>
        internal WorkItemQuery(StoredQuery query, Project project)
        {
            // The server is taken from the project, so a project is required here. The public
            // constructor takes the server directly and allows a null project.
            if (project == null)
                throw new ArgumentNullException("project");

            _query = query;
            _project = project;
            _server = _project.Server;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemQuery"/> class using some explicits value
        /// </summary>
        /// <param name="wiql">The WorkItem Query Language query</param>
        /// <param name="defaultParameters">The default parameters</param>
        /// <param name="title">The title.</param>
        /// <param name="server">The server.</param>
        /// <param name="project">The project the query is attached to.</param>
        public WorkItemQuery(TeamFoundationServer server, Project project, string title, string wiql, Dictionary<string, object> defaultParameters)
        {
            if (server == null) 
                throw new ArgumentNullException("server");

            _server = server;
            // Ad hoc WIQL is wrapped as a private StoredQuery with an empty description; this does
            // not save it.
            _query = new StoredQuery(QueryScope.Private, title, wiql, string.Empty);
            _project = project;
            _defaultParameters = defaultParameters;
        }


        /// <summary>
        /// Gets the underlying wrapped TFS Query.
        /// /!\ Although a query object is accessible via this, it will not send events when the WorkItems attached to a query are changed
        /// </summary>
        /// <value>The TFS query.</value>
        internal StoredQuery TFSQuery
        {
            get { return _query; }
        }

        /// <summary>
        /// Gets the WorkItem Query Language string
        /// </summary>
        /// <value>The WIQL</value>
        public string WIQL
        {
            get { return _query.QueryText; }
        }

        /// <summary>
        /// Gets the name of the Query
        /// </summary>
        /// <value>The name of the query</value>
        public string Name
        {
            get { return _query == null ? string.Empty : _query.Name; }
        }

        /// <summary>
        /// Gets the fields list.
        /// /!\ Is null if Synchronize() has not been called
        /// </summary>
        /// <value>The fields.</value>
        public WorkItemFieldDefinition[] Fields
        {
            get
            {
                // Returns a copy, so callers cannot change the stored list. It stays null until
                // the first query run, which GetWorkItems also triggers.
                return (_fieldList == null) ? null : _fieldList.ToArray();
            }
        }

        /// <summary>
        /// Gets the sort fields list
        /// /!\ Is null if Synchronize() has not been called
        /// </summary>
        /// <value>The sort fields.</value>
        public WorkItemSortField[] SortFields
        {
            get
            {
                return (this._sortList == null) ? null : this._sortList.ToArray();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a team query. Team queries are queries accessible to any members of a team, while personal queries are accessible to a single user.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is team query; otherwise, <c>false</c>.
        /// </value>
        public bool IsTeamQuery
        {
            get { return _query.QueryScope == QueryScope.Public; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is saved.
        /// </summary>
        /// <value><c>true</c> if this instance is saved; otherwise, <c>false</c>.</value>
        public bool IsSaved
        {
            get { return _query.IsSaved; }
        }
        
        /// <summary>
        /// Gets the project the query is attached to.
        /// </summary>
        /// <value>The project.</value>
        public Project Project
        {
            get { return _project; }
        }

        /// <summary>
        /// Gets the server.
        /// </summary>
        /// <value>The server.</value>
        public TeamFoundationServer Server
        {
            get { return _server; }
        }

        #region Query methods

        private void DoQuery(out WorkItemCollection queryList, out List<WorkItemFieldDefinition> fieldList, out List<WorkItemSortField> sortList)
        {
            queryList = new WorkItemCollection();
            fieldList = new List<WorkItemFieldDefinition>();
            sortList = new List<WorkItemSortField>();

            // Keys are added to a Hashtable with Add, so a "project" key in the default parameters
            // throws ArgumentException when a project is also set.
            Hashtable parameters = new Hashtable();
            if (_project != null)
                parameters.Add("project", _project.Name);
            if (_defaultParameters != null)
            foreach (var item in _defaultParameters)
            {
                parameters.Add(item.Key, item.Value);
            }

            // A new store is opened for every query run.
            WorkItemStore store = new WorkItemStore(_server.TFServer);

            // executing query
            Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemCollection workItemList = store.Query(_query.QueryText, parameters);

            // enumerating result
            foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem workItem in workItemList)
            {
                // Each result is wrapped with its own project rather than the query's, so results
                // from other projects keep their project.
                var project = _server.GetProject(workItem.Project.Name);
                // This goes through the shared cache, so an item returned by several queries is
                // the same wrapper while it is alive and shows edits made elsewhere.
                queryList.Add( WorkItem.Create(workItem, project, false));
            }

            // enumerating fields
            foreach (FieldDefinition fieldDef in workItemList.DisplayFields)
            {
                fieldList.Add(new WorkItemFieldDefinition(fieldDef));
            }

            // enumerating sorting order
            foreach (SortField sortField in workItemList.SortFields)
            {
                // Any sort type other than Ascending maps to Descending.
                if (sortField.SortType == SortType.Ascending)
                    sortList.Add(new WorkItemSortField(sortField.FieldDefinition, SortFieldEnum.Ascending));
                else
                    sortList.Add(new WorkItemSortField(sortField.FieldDefinition, SortFieldEnum.Descending));
            }
        }

        /// <summary>
        /// Gets the work items.
        /// /!\ Requires synchronization first
        /// </summary>
        /// <returns></returns>
        public WorkItem[] GetWorkItems()
        {
            // The first call runs the query without raising WorkItemQueryUpdated. Later calls
            // return the cached result until Synchronize runs again.
            if (this._queryList == null) SynchronizeCore(false);

            return this._queryList.ToArray();
        }

        private void SynchronizeCore(bool launchEvent)
        {
            lock (_syncRoot)
            {
                // DoQuery builds new lists, so arrays handed out earlier keep their old contents;
                // they replace the old ones only once filled, so a reader never sees them half built.
                WorkItemCollection queryList;
                List<WorkItemFieldDefinition> fieldList;
                List<WorkItemSortField> sortList;
                DoQuery(out queryList, out fieldList, out sortList);
                _queryList = queryList;
                _fieldList = fieldList;
                _sortList = sortList;
                
                // Raised while the lock is held. A handler that calls Synchronize on the same
                // thread re-enters the lock, while other threads wait.
                if (launchEvent && WorkItemQueryUpdated != null)
                    WorkItemQueryUpdated(this, new WorkItemQueryUpdatedEventArgs(this));
            }
        }

        /// <summary>
        /// Launch a query synchronization AND side effect this query
        /// /!\ Update for WorkItem will happen
        /// </summary>
        public void Synchronize()
        {
            SynchronizeCore(true);
        }
        #endregion

        #region IEquatable<WorkItemQuery> Membres

        /// <summary>
        /// Equals if both in the same team project and have the same name
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(WorkItemQuery other)
        {
            // Equality uses only the project and the query name, so two queries with the same name
            // but different WIQL are equal. A query without a project equals only another one.
            if (other == null) return false;
            return (_project == null ? other._project == null : _project.Equals(other._project)) && _query.Name == other._query.Name;
        }

        #endregion
    }

    public enum SortFieldEnum
    {
        Ascending,
        Descending
    }
}
