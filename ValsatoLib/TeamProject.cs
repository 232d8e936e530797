using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Common;

namespace ValsatoLib
{
    /// <summary>
    /// Arguments for the WorkItemQueryUpdated event.
    /// </summary>
    public sealed class WorkItemQueryUpdatedArgs : EventArgs
    {
        /// <summary>
        /// A list of work items have been removed from the collection.
        /// </summary>
        private List<WorkItemObject> _removedWiList;

        /// <summary>
        /// A list of work items which have been inserted to the collection.
        /// </summary>
        private List<WorkItemObject> _insertedWiList;

        /// <summary>
        /// A query whose collection has been added or removed work items.
        /// </summary>
        private WorkItemQuery _query;

        /// <summary>
        /// Creates a new instance of the WorkItemQueryUpdatedArgs class.
        /// </summary>
        /// <param name="query">A query whose collection has been added or removed work items.</param>
        /// <param name="removedWiList">A list of work items have been removed from the collection.</param>
        /// <param name="insertedWiList">A list of work items which have been inserted to the collection.</param>
        public WorkItemQueryUpdatedArgs(WorkItemQuery query, List<WorkItemObject> removedWiList, List<WorkItemObject> insertedWiList)
        {
            _query = query;
            _removedWiList = removedWiList;
            _insertedWiList = insertedWiList;
        }

        /// <summary>
        /// Returns a list of work items have been removed from the collection.
        /// </summary>
        public WorkItemObject[] RemovedWiList
        {
            // Each read returns a new array, so changes to it do not reach the stored list.
            get { return _removedWiList.ToArray(); }
        }

        /// <summary>
        /// Returns a query whose collection has been added or removed work items.
        /// </summary>
        public WorkItemQuery Query
        {
            get { return _query; }
            set { _query = value; }
        }

        /// <summary>
        /// Returns a list of work items which have been inserted to the collection.
        /// </summary>
        public WorkItemObject[] InsertedWiList
        {
            // Each read returns a new array, so changes to it do not reach the stored list.
            get { return _insertedWiList.ToArray(); }
        }
    }

    /// <summary>
    /// Represents a team project's query which is stored on TFS.
    /// </summary>
    public sealed class WorkItemQuery : IEquatable<WorkItemQuery>
    {
        #region - [ Fields ] -

        /// <summary>
        /// The actual TFS query.
        /// </summary>
        private StoredQuery _query;

        /// <summary>
        /// The list of fields which will display with the query.
        /// </summary>
        private List<WorkItemFieldDefinition> _fieldList;

        /// <summary>
        /// The list of fields which will use to sort the query.
        /// </summary>
        private List<WorkItemQuerySortField> _sortList;

        /// <summary>
        /// The list of work items returned by the query.
        /// </summary>
        private List<WorkItemObject> _queryList;

        /// <summary>
        /// The project that the query belongs to.
        /// </summary>
        private Project _project;

        /// <summary>
        /// The object to lock when accessing the query results.
        /// </summary>
        private object _syncRoot = new object();

        #endregion

        #region - [ Events ] -
        /// <summary>
        /// Event is raised when the collection has been updated.
        /// </summary>
        public event WorkItemQueryUpdatedEventHandler WorkItemQueryUpdated;
        #endregion

        /// <summary>
        /// Creates a new instance of the WorkItemQuery class.
        /// </summary>
        /// <param name="query">The actual TFS query.</param>
        /// <param name="project">The project that the query belongs to.</param>
        internal WorkItemQuery(StoredQuery query, Project project)
        {
            _query = query;
            _project = project;
        }

        #region - [ Properties ] -

        /// <summary>
        /// Gets the TFS query object.
        /// </summary>
        internal StoredQuery TFSQuery
        {
            get { return _query; }
        }

        /// <summary>
        /// Gets the WIQL string for this query.
        /// </summary>
        public string WIQL
        {
            get { return _query.QueryText; }
        }

        /// <summary>
        /// Gets the name of this query.
        /// </summary>
        public string Name
        {
            get { return _query.Name; }
        }

        /// <summary>
        /// Gets the fields which will display for this query.
        /// </summary>
        public WorkItemFieldDefinition[] Fields
        {
            get
            {
                // Null until the query has run once through GetWorkItems or Synchronize;
                // afterwards a copy of the current list.
                if (_fieldList == null) { return null; }
                return _fieldList.ToArray();
            }
        }

        /// <summary>
        /// Gets the fields which will use to sort this query.
        /// </summary>
        public WorkItemQuerySortField[] SortFields
        {
            get
            {
                // Null until the query has run once through GetWorkItems or Synchronize;
                // afterwards a copy of the current list.
                if (_sortList == null) { return null; }
                return _sortList.ToArray();
            }
        }

        /// <summary>
        /// Determines whether this query is a team query or personal query.
        /// </summary>
        public bool IsTeamQuery
        {
            // Public scope means a team query; any other scope counts as personal.
            get { return _query.QueryScope == QueryScope.Public; }
        }

        /// <summary>
        /// Gets the project that this query belongs to.
        /// </summary>
        public Project Project
        {
            get { return _project; }
        }

        #endregion
       
        #region - [ Methods ] -

        /// <summary>
        /// Query the list of work items via WIQL.
        /// </summary>
        /// <param name="queryList">Returns a list of work items returned by the query.</param>
        /// <param name="fieldList">Returns a list of fields which will display for this query.</param>
        /// <param name="sortList">Returns a list of fields which will use to sort this query.</param>
        private void DoQuery(out List<WorkItemObject> queryList, out List<WorkItemFieldDefinition> fieldList, 
            out List<WorkItemQuerySortField> sortList)
        {
            queryList = new List<WorkItemObject>();
            fieldList = new List<WorkItemFieldDefinition>();
            sortList = new List<WorkItemQuerySortField>();

            Hashtable variables = new Hashtable();

            // Supplies the value for the @project macro in the WIQL text, which is always this
            // query's own project name.
            variables.Add("project", _project.Name);

            WorkItemCollection tfsWorkItemCollection =
                    _project.TFSProject.Store.Query(_query.QueryText, variables);

            Project wiProject;

            foreach (WorkItem tfsWorkItem in tfsWorkItemCollection)
            {
                // A query can return items from other projects, so each item is paired with the
                // project named on that item, not with _project.
                wiProject = _project.Server.GetProject(tfsWorkItem.Project.Name);

                queryList.Add(WorkItemObject.Create(tfsWorkItem, wiProject, false));
            }

            foreach (FieldDefinition tfsFieldDefinition in tfsWorkItemCollection.DisplayFields)
            {
                fieldList.Add(new WorkItemFieldDefinition(tfsFieldDefinition));
            }

            foreach (SortField tfsSortField in tfsWorkItemCollection.SortFields)
            {
                // Any sort type other than Ascending is mapped to Descending.
                if (tfsSortField.SortType == SortType.Ascending) // Indeed it is ascending
                {
                    sortList.Add(new WorkItemQuerySortField(tfsSortField.FieldDefinition,
                        SortFieldEnum.Ascending));
                }
                else // or descending
                {
                    sortList.Add(new WorkItemQuerySortField(tfsSortField.FieldDefinition,
                        SortFieldEnum.Descending));                    
                }
            }
        }

        /// <summary>
        /// Gets a list of work items from the query.
        /// </summary>
        /// <returns>A list of work items.</returns>
        public WorkItemObject[] GetWorkItems()
        {
            lock (_syncRoot)
            {
                // The server is queried once, on first use; later calls return the cached list
                // until Synchronize replaces it.
                if (_queryList == null)
                {
                    DoQuery(out _queryList, out _fieldList, out _sortList);
                }

                // Returns a copy, so callers cannot change the cached list.
                return _queryList.ToArray();
            }
        }

        /// <summary>
        /// Updates the collection as the collection doesn't contain the correct information.
        /// </summary>
        /// <returns>True if the collection has changed or False otherwise.</returns>
        public bool Synchronize()
        {
            List<WorkItemFieldDefinition> fieldList; // The fresh display fields
            List<WorkItemQuerySortField> sortList; // The fresh sort fields
            List<WorkItemObject> tempWIList; // The fresh information from the TFS server
            List<WorkItemObject> removedList; // The work items in the _queryList which are not in the tempWiList
            List<WorkItemObject> insertedList; // The work items in the tempWiList which are not in the _queryList
            bool hasChanged; // Determines whether the collection has changed or not

            lock (_syncRoot)
            {
                // Get the fresh information
                DoQuery(out tempWIList, out fieldList, out sortList);

                // Before a first GetWorkItems nothing was listed, so every item is inserted.
                if (_queryList == null)
                    _queryList = new List<WorkItemObject>();

                // Removed work items
                removedList = _queryList.FindAll(delegate(WorkItemObject wi)
                {
                    return !tempWIList.Contains(wi);
                });

                // Inserted work items
                insertedList = tempWIList.FindAll(delegate(WorkItemObject wi)
                {
                    return !_queryList.Contains(wi);
                });

                // Only added or removed items count as a change; a difference in display or sort
                // fields alone leaves this false.
                hasChanged = (removedList.Count > 0 || insertedList.Count > 0);
               
                // Update the old information with the new one
                _queryList = tempWIList;
                _fieldList = fieldList;
                _sortList = sortList;

                // Raise the event if someone subcribe it
                if (WorkItemQueryUpdated != null)
                {
                    WorkItemQueryUpdated(
                        new WorkItemQueryUpdatedArgs(this, removedList, insertedList));
                }
            }

            return hasChanged;
        }
        #endregion
        #region IEquatable<WorkItemQuery> Members

        /// <summary>
        /// Determines whether this query object equals other query object.
        /// </summary>
        /// <param name="other">The query object which is used to compare for equality.</param>
        /// <returns>True if this object equals other query object, or False otherwise.</returns>
        public bool Equals(WorkItemQuery other)
        {
            if (other == null) { return false; }

            // Two queries are equal when they belong to equal projects and have the same name,
            // even if their WIQL text differs. The name comparison is ordinal and case-sensitive.
            return (_project.Equals(other._project) && _query.Name == other._query.Name);
        }

        #endregion
    }
}
