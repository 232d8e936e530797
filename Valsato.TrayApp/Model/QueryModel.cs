using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System.Collections;
using Unity;
using GalaSoft.MvvmLight.Messaging;
using Valsato.Core.Repository;
using Query = Microsoft.TeamFoundation.WorkItemTracking.Client.Query;
using log4net;
using Valsato.TrayApp.Messages;
using ICancelableAsyncResult = Microsoft.TeamFoundation.Client.ICancelableAsyncResult;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Controls;
using Valsato.UI.Core.HG;
using System.Windows;
using Valsato.TrayApp.Control;
using SortField = Microsoft.TeamFoundation.WorkItemTracking.Controls.SortField;

namespace Valsato.TrayApp.Model
{
    /// <summary>
    /// QueryModel type.
    /// </summary>
    internal class QueryModel : IHierarchicalGridDataSource, IDisposable
    {
        /// <summary>
        /// The Messenger message when the query-model is updating.
        /// </summary>
        internal const string WorkItemCollectionUpdatingNotification = "wiqupdating";

        /// <summary>
        /// Instance of the log4net-ILog class.
        /// </summary>
        static readonly ILog _log = LogManager.GetLogger(typeof(QueryModel));

        private Query _query;
        private List<WorkItemModel> _relatedWIModels;

        /// <summary>
        /// Occurs when the query data has been updated.
        /// </summary>
        public event EventHandler DataUpdated;

        /// <summary>
        /// Gets the date of the last query execution.
        /// </summary>
        public DateTime? UpdateDate { get; private set; }

        /// <summary>
        /// Gets the query definition.
        /// </summary>
        public QueryDefinition Definition { get; private set; }

        /// <summary>
        /// Gets the project model the query belongs to.
        /// </summary>
        public ProjectModel ProjectModel { get; private set; }

        /// <summary>
        /// Gets the path of the query.
        /// </summary>
        public string Path { get; private set; }

        private IDictionary CreateQueryContext()
        {
            return new Dictionary<string, string>
            {
                { "me", ProjectModel.Project.Store.TeamProjectCollection.AuthorizedIdentity.DisplayName },
                { "project", ProjectModel.TFSName }
            };
        }

        /// <summary>
        /// Creates a new instance of the <see cref="QueryModel"/> type.
        /// </summary>
        /// <param name="definition">The query definition.</param>
        /// <param name="projectModel">The project model.</param>
        /// <param name="path">The path of the query.</param>
        public QueryModel(QueryDefinition definition, ProjectModel projectModel, string path)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition", "definition is null.");
            }

            if (projectModel == null)
            {
                throw new ArgumentNullException("projectModel", "projectModel is null.");
            }

            if (path == null)
            {
                throw new ArgumentException("path is null", "path");
            }

            Definition = definition;
            ProjectModel = projectModel;
            Path = path;

            // The query is built once, with the context captured at construction time. Later
            // Refresh calls re-run the same text with the same "me" and "project" values.
            _query = new Query(projectModel.Project.Store, definition.QueryText, CreateQueryContext());
            _query.AsyncStateChanged += new WorkItemAsyncEventHandler(_query_AsyncStateChanged);
        }

        private void _query_AsyncStateChanged(object sender, WorkItemAsyncEventArgs e)
        {
            Messenger messenger = UnityRepository.Container.Resolve<Messenger>();

            if (e.NewState == CancelableActionState.Started)
            {
                IsLoading = true;
                messenger.Send<NotificationMessage>(new NotificationMessage(WorkItemCollectionUpdatingNotification), Id);
            }

            // Canceled also clears IsLoading, so a cancelled run does not leave the query marked
            // as loading.
            if (e.NewState == CancelableActionState.Canceled || e.NewState == CancelableActionState.Completed)
            {
                IsLoading = false;
                messenger.Send<NotificationMessage>(new NotificationMessage(WorkItemCollectionUpdatingNotification), Id);
            }
        }

        /// <summary>
        /// Executes the query asynchronously.
        /// </summary>
        public void Refresh()
        {
            if (_query != null)
            {
                // Link and tree queries both go through BeginLinkQuery, because their results are
                // link pairs rather than a flat work-item collection.
                if (_query.IsLinkQuery || _query.IsTreeQuery)
                {
                    _query.BeginLinkQuery(result => ProcessResultForLinkQuery(result));
                    return;
                }

                _query.BeginQuery(result => ProcessResultForListQuery(result));
            }
        }

        /// <summary>
        /// Saves all modified work-items of the query.
        /// </summary>
        public void SaveAll()
        {
            if (_relatedWIModels != null)
            {
                WorkItemModel.Save(_relatedWIModels.Where(wi => wi.IsModified).ToList());
            }
        }

        private void ProcessResultForLinkQuery(IAsyncResult result)
        {
            try
            {
                ICancelableAsyncResult asyncResult = result as ICancelableAsyncResult;
                WorkItemLinkInfo[] links = _query.EndLinkQuery(asyncResult);
                // UpdateDate is set only after EndLinkQuery returns. A failed query therefore
                // leaves the last successful date in place.
                UpdateDate = DateTime.Now;
                QueryLinkResult = links;
                // Top-level rows are the links whose SourceId is 0; in these results a zero source
                // marks a root entry. For example, links (0→5), (5→7) and (0→9) give the roots 5
                // and 9.
                QueryResult = links.Where(link => link.SourceId == 0)
                    .Select(link => WorkItemModel.Get(link.TargetId, ProjectModel.TPCModel)).ToList();

                // Detaches from the previous result's models before _relatedWIModels is replaced.
                // Otherwise those models would keep raising QueryResultModifiedMessage for this
                // query after a refresh.
                UnRegisterRelatedWorkItemEvents();
                // Collects every id in the link set, as source or target, with the zero root
                // marker left out, so that edits to child rows count toward IsModified, CanBeSaved
                // and SaveAll. For the links (0→5) and (5→7) this yields 5 and 7.
                _relatedWIModels = links.Where(link => link.SourceId != 0).Select(link => link.SourceId)
                    .Union(links.Select(link => link.TargetId)).Distinct()
                    .Select(id => WorkItemModel.Get(id, ProjectModel.TPCModel)).ToList();
                RegisterRelatedWorkItemEvents();

                NotifyQueryExecuted();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so on failure the previous results, UpdateDate and event
                // registrations stay unchanged and no QueryExecutedMessage is sent.
                _log.Error("Link query execution error", ex);
            }
        }

        private void ProcessResultForListQuery(IAsyncResult result)
        {
            try
            {
                ICancelableAsyncResult asyncResult = result as ICancelableAsyncResult;
                WorkItemCollection workItems = _query.EndQuery(asyncResult);
                UpdateDate = DateTime.Now;
                QueryResult = WorkItemModel.GetFromWorkItemCollection(workItems, ProjectModel.TPCModel);

                UnRegisterRelatedWorkItemEvents();
                // In a flat query the tracked items are exactly the rows shown, so the result list
                // is reused directly as the related set.
                _relatedWIModels = QueryResult;
                RegisterRelatedWorkItemEvents();

                NotifyQueryExecuted();
            }
            catch (Exception ex)
            {
                _log.Error("List query execution error", ex);
            }
        }

        private void NotifyQueryExecuted()
        {
            Messenger messenger = UnityRepository.Container.Resolve<Messenger>();
            messenger.Send<QueryExecutedMessage>(new QueryExecutedMessage(), Id);
            OnDataUpdated();
        }

        /// <summary>
        /// Gets the unique id of the query.
        /// </summary>
        public string Id
        {
            get
            {
                // The id is derived from the server uri, the project name and the query path, so
                // two models for the same saved query share one id and one messenger token.
                return string.Format("{0},{1},{2}", ProjectModel.TFSUri, ProjectModel.TFSName, Definition.Path);
            }
        }

        /// <summary>
        /// Gets whether the query is loading or not.
        /// </summary>
        public bool IsLoading { get; private set; }

        /// <summary>
        /// Gets whether the query has been loaded or not.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                // IsLoaded becomes true after the first successful run of either kind and never
                // reverts.
                return QueryResult != null || QueryLinkResult != null;
            }
        }

        private List<WorkItemModel> QueryResult { get; set; }

        private WorkItemLinkInfo[] QueryLinkResult { get; set; }

        internal Query Query
        {
            get
            {
                return _query;
            }
        }

        private void RegisterRelatedWorkItemEvents()
        {
            foreach (WorkItemModel wiModel in _relatedWIModels)
            {
                wiModel.FieldChanged += new WorkItemFieldChangeEventHandler(relatedWIModel_FieldChanged);
            }
        }

        private void UnRegisterRelatedWorkItemEvents()
        {
            if (_relatedWIModels == null)
            {
                return;
            }

            foreach (WorkItemModel wiModel in _relatedWIModels)
            {
                wiModel.FieldChanged -= new WorkItemFieldChangeEventHandler(relatedWIModel_FieldChanged);
            }
        }

        private void relatedWIModel_FieldChanged(object sender, WorkItemEventArgs e)
        {
            Messenger messenger = UnityRepository.Container.Resolve<Messenger>();
            messenger.Send<QueryResultModifiedMessage>(new QueryResultModifiedMessage(), Id);
        }

        /// <summary>
        /// Gets whether any work-item of the query is modified.
        /// </summary>
        public bool IsModified
        {
            get
            {
                if (_relatedWIModels == null)
                {
                    return false;
                }

                return _relatedWIModels.Any(wi => wi.IsModified);
            }
        }

        /// <summary>
        /// Gets whether the modified work-items can be saved.
        /// </summary>
        public bool CanBeSaved
        {
            get
            {
                if (_relatedWIModels == null)
                {
                    return false;
                }

                IEnumerable<WorkItemModel> modified = _relatedWIModels.Where(wi => wi.IsModified);
                // With no modified items the answer is false, even though All would return true on
                // an empty sequence.
                if (modified.Count() == 0)
                {
                    return false;
                }

                return modified.All(wi => wi.CanBeSaved);
            }
        }

        /// <summary>
        /// Gets the modified work-items.
        /// </summary>
        public List<WorkItemModel> ModifiedWorkItems
        {
            get
            {
                if (_relatedWIModels == null)
                {
                    return new List<WorkItemModel>();
                }

                return _relatedWIModels.Where(wi => wi.IsModified).ToList();
            }
        }

        /// <summary>
        /// Gets the web access uri of the query.
        /// </summary>
        public Uri GetTSWAUri()
        {
            return ProjectModel.TPCModel.GetTSWAUrl(this);
        }

        /// <summary>
        /// Raises the event DataUpdated.
        /// </summary>
        public virtual void OnDataUpdated()
        {
            if (DataUpdated != null)
            {
                DataUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the columns of the query result.
        /// </summary>
        public IList<ColumnInfo> GetColumnInfoList()
        {
            if (!IsLoaded)
            {
                return new List<ColumnInfo>();
            }

            ResultOptions options = new ResultOptions(_query.WorkItemStore.FieldDefinitions, _query.QueryString);
            List<ColumnInfo> columns = new List<ColumnInfo>();

            foreach (DisplayField field in options.DisplayFields.Cast<DisplayField>())
            {
                ColumnInfo column = new ColumnInfo();
                column.PropertyName = field.FieldName;
                column.Header = field.FieldName;
                // Widths from the query's display fields are widened by a factor of 1.2; a width
                // of 100 becomes 120.
                column.Width = field.Width * 1.2;

                DisplayField currentField = field;
                SortField sortField = options.SortFields.Cast<SortField>()
                    .Where(sf => sf.FieldName == currentField.FieldName).FirstOrDefault();

                if (sortField != null)
                {
                    if (sortField.Direction == SortType.Ascending)
                    {
                        column.SortDirection = ListSortDirection.Ascending;
                    }
                    else
                    {
                        column.SortDirection = ListSortDirection.Descending;
                    }
                }

                // The title of a link or tree query carries the hierarchy, sorted by or not, named
                // or given by its reference name.
                if ((_query.IsLinkQuery || _query.IsTreeQuery) && (field.FieldName == "Title" || field.FieldName == "System.Title"))
                {
                    column.Type = ColumnType.Hierarchical;
                }
                else
                {
                    column.Type = ColumnType.Normal;
                }

                columns.Add(column);
            }

            return columns;
        }

        /// <summary>
        /// Gets the top-level items of the query result.
        /// </summary>
        public IList<IHierarchicalGridDataSourceItem> GetItems()
        {
            if (!IsLoaded || QueryResult == null)
            {
                return new List<IHierarchicalGridDataSourceItem>();
            }

            return QueryResult.Select<WorkItemModel, IHierarchicalGridDataSourceItem>
                (wim => new QueryModelItem(this, wim)).ToList();
        }

        /// <summary>
        /// Gets the maximum depth of the hierarchy.
        /// </summary>
        public int MaxDepth
        {
            get
            {
                // The depth is not limited here; how far the hierarchy goes depends only on the
                // link data.
                return int.MaxValue;
            }
        }

        /// <summary>
        /// Disposes the model.
        /// </summary>
        public void Dispose()
        {
            // Only the event handlers on the related models are released. The AsyncStateChanged
            // handler on _query is left attached.
            UnRegisterRelatedWorkItemEvents();
        }
        
        /// <summary>
        /// QueryModelItem model class.
        /// </summary>
        public class QueryModelItem : IHierarchicalGridDataSourceItem, INotifyPropertyChanged, IDisposable
        {
            private QueryModel _queryModel;
            private WorkItemModel _wiModel;
            /// <summary>
            /// Evaluated lazily and at most once per item, so after the first read HasSubItems does
            /// not reflect later link results.
            /// </summary>
            private Lazy<bool> _hasSubItems;

            /// <summary>
            /// Occurs when the work-item-data is changed, via TFS-notification or the user.
            /// </summary>
            public event EventHandler DataChanged;

            /// <summary>
            /// Creates a new instance of the <see cref="QueryModelItem"/> type.
            /// </summary>
            /// <param name="queryModel">The model to use.</param>
            /// <param name="wiModel">The work-item-model to represent in the TreeView/HierarchicalGrid.</param>
            internal QueryModelItem(QueryModel queryModel, WorkItemModel wiModel)
            {
                if (queryModel == null)
                {
                    throw new ArgumentNullException("queryModel", "queryModel is null.");
                }

                if (wiModel == null)
                {
                    throw new ArgumentNullException("wiModel", "wiModel is null.");
                }

                _queryModel = queryModel;
                _wiModel = wiModel;
                _hasSubItems = new Lazy<bool>(() => HasSubItemsCore());

                RegisterEvents();
            }

            private void RegisterEvents()
            {
                _wiModel.FieldChanged += new WorkItemFieldChangeEventHandler(_wiModel_FieldChanged);
            }

            void _wiModel_FieldChanged(object sender, WorkItemEventArgs e)
            {
                OnDataChanged();
                // "WorkItemModel" is raised for any field change, so bindings through that
                // property refresh on every edit.
                OnPropertyChanged("WorkItemModel");
            }

            private void UnregisterEvents()
            {
                _wiModel.FieldChanged -= new WorkItemFieldChangeEventHandler(_wiModel_FieldChanged);
            }

            /// <summary>
            /// Gets the value for the given property from the related work-item.
            /// </summary>
            /// <param name="propertyName">Name of the work-item-field.</param>
            public object GetPropertyValue(string propertyName)
            {
                try
                {
                    // The work-item indexer throws for a field name it does not know; any such
                    // failure is shown as an empty cell.
                    return _wiModel.WorkItem[propertyName];
                }
                catch
                {
                    return null;
                }
            }

            public IList<IHierarchicalGridDataSourceItem> GetSubItems()
            {
                // 1. Check if the query is a link-query/tree-query.
                // 2. Get all links where the current item is the source.
                // 2.1 - Get the work items from link: WorkItemModel.Get(targetid)
                // 2.2 - Create QueryModelItem from the wi models.
                // 3. Return the query-modelitems as a list of type IHierarchicalGridDataSourceItem

                // If the query is a link-query:
                if (_queryModel.Query.IsLinkQuery)
                {
                    // Children are the targets of the links whose source is this item, and each
                    // call creates new QueryModelItem instances.
                    return (from link in _queryModel.QueryLinkResult
                            where link.SourceId == this._wiModel.WorkItem.Id
                            select new WorkItemModelId(link.TargetId, _queryModel.ProjectModel.TPCModel)).
                        Select(wid => WorkItemModel.Get(wid)).Select<WorkItemModel, IHierarchicalGridDataSourceItem>
                        (wim => new QueryModelItem(_queryModel, wim)).ToList();
                }

                // Else if the query is a tree-query:
                if (_queryModel.Query.IsTreeQuery)
                {
                    return _wiModel.GetChilds().Select<WorkItemModel, IHierarchicalGridDataSourceItem>
                        (wim => new QueryModelItem(_queryModel, wim)).ToList();
                }

                return new List<IHierarchicalGridDataSourceItem>();
            }
            
            private bool HasSubItemsCore()
            {
                // Checks QueryLinkResult for both link and tree queries, and returns false when no
                // link result is present, as with flat queries.
                return _queryModel.QueryLinkResult == null ? false : _queryModel.QueryLinkResult.Any(link => link.SourceId == this._wiModel.WorkItem.Id);
            }
            
            /// <summary>
            /// Gets whether the model has sub-items or not.
            /// </summary>
            public bool HasSubItems
            {
                get { return _hasSubItems.Value; }
            }

            /// <summary>
            /// Gets the WorkItemModel for this TreeViewItem.
            /// </summary>
            public TrayApp.Model.WorkItemModel WorkItemModel
            {
                get
                {
                    return _wiModel;
                }
            }

            /// <summary>
            /// Disposes the model.
            /// </summary>
            public void Dispose()
            {
                if (_wiModel != null)
                {
                    UnregisterEvents();
                    // Setting _wiModel to null makes a second Dispose call do nothing. After
                    // disposal the members that read _wiModel throw.
                    _wiModel = null;
                }
            }
            
            /// <summary>
            /// Raises the event DataChanged.
            /// </summary>
            public virtual void OnDataChanged()
            {
                if (DataChanged != null)
                {
                    DataChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Gets whether the work-item-data is modified or not.
            /// </summary>
            public bool DataModified
            {
                get
                {
                    return _wiModel.IsModified;
                }
            }

            /// <summary>
            /// Occurs when a property value changes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises the event PropertyChanged.
            /// </summary>
            /// <param name="propertyName">Name of the property that changed.</param>
            public virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        
        }
    }
}
