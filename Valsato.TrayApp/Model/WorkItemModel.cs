using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System.Linq;
using Valsato.UI.Core.Collections;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections;
using log4net;

namespace Valsato.TrayApp.Model
{
    using Valsato.Core; // here, so WeakReference<T> is Valsato.Core's and not System's (.NET 4.5+)
    /// <summary>
    /// This class acts as a WorkItem wrapper and ensures that a WorkItem is always loaded only once, independently how big the query hierarchic tree is.
    ///  Inside the creation of the WorkItemModel the query is performed and a workItem is created with this query. 
    ///  At this points the query from VSTF sends WorkItems without the IsNew Flag. Only if the WorkItem is created by clicking the
    ///  DropDown or MenuItem of the TrayApp the new Flag is set inside this class.
    /// </summary>
    class WorkItemModel
    {
        #region LOGGER

        private static readonly ILog _log = LogManager.GetLogger(typeof(WorkItemModel));
        #endregion

        #region FIELDS

        /// <summary>
        /// Registry that keeps one model per work item id and collection. Entries hold weak
        /// references, so a model no longer used elsewhere can be collected, and the next lookup
        /// then builds a fresh one. Dead entries are replaced but never removed.
        /// </summary>
        private static Dictionary<WorkItemModelId, WeakReference<WorkItemModel>> _modelDictionary =
            new Dictionary<WorkItemModelId, WeakReference<WorkItemModel>>();

        private WorkItem _workItem;
        private TPCModel _tpcModel;
        private bool _containsWorkflowControl;
        WorkItemModelId _id;
        public event WorkItemFieldChangeEventHandler FieldChanged;

        #endregion

        #region CONSTRUCTION/INITIALISATION

        /// <summary>
        /// Creates a new workItem from the given type
        /// </summary>
        /// <param name="typeModel"></param>
        /// <returns></returns>
        public static WorkItemModel Create(WorkItemTypeModel typeModel)
        {
            return new WorkItemModel(typeModel.Type.NewWorkItem(), typeModel.ProjectModel.TPCModel);
        }

        public static WorkItemModel Get(WorkItemModelId wmid)
        {
            return Get(wmid.Id, wmid.TPCModel);
        }

        public static List<WorkItemModel> GetFromWorkItemCollection(WorkItemCollection collection, TPCModel tpcModel)
        {
            return GetFromWorkItems(collection.Cast<WorkItem>().ToList(), tpcModel);
        }

        public static List<WorkItemModel> GetFromWorkItems(IList<WorkItem> collection, TPCModel tpcModel)
        {
            if (tpcModel == null)
            {
                throw new ArgumentNullException("tpcModel", "tpcModel is null.");
            }

            if (collection == null)
            {
                throw new ArgumentNullException("collection", "collection is null.");
            }

            return collection.Select(wi => GetFromWorkItem(wi, tpcModel)).ToList();
        }

        public static WorkItemModel GetFromWorkItem(WorkItem workItem, TPCModel tpcModel)
        {
            if (tpcModel == null)
            {
                throw new ArgumentNullException("tpcModel", "tpcModel is null.");
            }

            if (workItem == null)
            {
                throw new ArgumentNullException("workItem", "workItem is null.");
            }

            // New work items have no server id yet, so they share one key here. The later IsNew
            // check in Save re-registers them under their real id.
            WorkItemModelId wmid = new WorkItemModelId(workItem.Id, tpcModel);

            WeakReference<WorkItemModel> weakWorkItem = null;
            _modelDictionary.TryGetValue(wmid, out weakWorkItem);
            // Target is read once and held, so the collector cannot clear it before it is returned.
            WorkItemModel workItemModel = weakWorkItem == null ? null : weakWorkItem.Target;

            // Create a new workItem within the TrayApp or by clicking the DropDown; another new
            // work item than the one cached under the shared key gets a model of its own.
            if (workItemModel == null || (workItem.IsNew && workItemModel.WorkItem != workItem))
            {
                workItemModel = new WorkItemModel(workItem, tpcModel);
                weakWorkItem = new WeakReference<WorkItemModel>(workItemModel);
                _modelDictionary[wmid] = weakWorkItem;
            }
            else if (workItemModel.IsModified == false && workItem.Revision > workItemModel.WorkItem.Revision)
            {
                workItemModel.Refresh();
            }

            return workItemModel;
        }

        /// <summary>
        /// Gets a workitem from a given Id and validates if
        /// a previous workItem has to be refreshed.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static WorkItemModel Get(int id, TPCModel tpcModel)
        {
            if (tpcModel == null)
            {
                throw new ArgumentNullException("tpcModel", "tpcModel is null.");
            }

            // An unauthenticated collection yields null rather than an exception, so callers such
            // as GetChilds can receive null entries.
            if (tpcModel.HasAuthenticated == false)
            {
                return null;
            }

            WorkItemModelId wmid = new WorkItemModelId(id, tpcModel);

            WeakReference<WorkItemModel> weakWorkItem = null;
            _modelDictionary.TryGetValue(wmid, out weakWorkItem);
            // Target is read once and held, so the collector cannot clear it before it is returned.
            WorkItemModel workItemModel = weakWorkItem == null ? null : weakWorkItem.Target;

            // Create a new workItem within the TrayApp or by clicking the DropDown
            if (workItemModel == null)
            {
                // Each cache miss opens a new WorkItemStore on the collection and makes one server
                // round trip per id.
                WorkItemStore workItemStore = new WorkItemStore(tpcModel.TPC);
                WorkItem workItem = workItemStore.GetWorkItem(id);
                workItemModel = new WorkItemModel(workItem, tpcModel);
                weakWorkItem = new WeakReference<WorkItemModel>(workItemModel);
                _modelDictionary[wmid] = weakWorkItem;
            }
            else if (workItemModel.IsModified == false)
            {
                // Makes a call to the server and if the workItem revision is not the latest,
                // it synchronizes with the latest.
                // Remember that a workItem for this id could be already there -> so sync to latest!
                workItemModel.WorkItem.SyncToLatest();
            }

            return workItemModel;
        }

        /// <summary>
        /// As constructor gets the internal WorkItem we cannot create a WorkItemModel independently, but only from the web via the
        /// get method.
        /// </summary>
        /// <param name="workItem"></param>
        private WorkItemModel(WorkItem workItem, TPCModel tpcModel)
        {
            _workItem = workItem;
            _tpcModel = tpcModel;
            // The model subscribes to the work item's own FieldChanged, so it lives at least as
            // long as the work item holds it.
            _workItem.FieldChanged += OnFieldChanged;
            GrabInfoFromWorkItem();
        }
        #endregion

        #region EXTERNAL EVENT HANDLING

        /// <summary>
        /// Forwards the internal workItem update called through delegate from TFS.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFieldChanged(object sender, WorkItemEventArgs e)
        {
            // Change notifications without a field are dropped and not forwarded to listeners.
            if (e.Field == null)
            {
                return;
            }

            if (FieldChanged != null)
            {
                FieldChanged(this, e);
            }
        }
        #endregion

        void GrabInfoFromWorkItem()
        {
            try
            {
                // This is reset first so that a parse failure leaves the flag false instead of
                // keeping an earlier value.
                _containsWorkflowControl = false;

                XDocument xdoc = XDocument.Parse(_workItem.DisplayForm);
                // Detects a Workflow control anywhere in the display form layout XML.
                XElement xe = xdoc.Root.XPathSelectElement("//Control[@Type='Workflow']");

                _containsWorkflowControl = xe != null;
            }
            catch (Exception ex)
            {
                _log.Error("Grabbing info from workitem process template failed", ex);
            }
        }

        #region PROPERTIES

        public Uri GetTSWAUri()
        {
            return _tpcModel.GetTSWAUrl(this);
        }

        public WorkItem WorkItem
        {
            get
            {
                return _workItem;
            }
        }

        public bool ContainsWorkflowControl
        {
            get
            {
                return _containsWorkflowControl;
            }
        }

        /// <summary>
        /// Returns the TPCModel associated with this workItem.s
        /// </summary>
        public TPCModel TPCModel
        {
            get
            {
                return _tpcModel;
            }
        }

        /// <summary>
        /// Return the WorkItemModelId which clearly identifies a given workitem.
        /// </summary>
        public WorkItemModelId Id
        {
            get
            {
                // New items have no stable server id, so they have no identity key until they are
                // saved.
                if (IsNew)
                {
                    return null;
                }

                // The id is cached on first use after the item has a server id.
                if (_id == null)
                {
                    _id = new WorkItemModelId(_workItem.Id, _tpcModel);
                }

                return _id;
            }
        }

        /// <summary>
        /// Displays if the internal workitem is a new created workitem;
        /// </summary>
        public bool IsNew
        {
            get
            {
                return _workItem.IsNew;
            }
        }

        /// <summary>
        /// Displays if the internal workitem was modified.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return _workItem.IsDirty;
            }
        }

        /// <summary>
        /// Displays if the internal workitem is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _workItem.IsValid();
            }
        }

        public string GetErrors()
        {
            // Each invalid field with its status, e.g. "Title: InvalidEmpty".
            var invalids = _workItem.Validate();
            return string.Join("; ", invalids.Cast<Field>().Select(field => string.Format("{0}: {1}", field.Name, field.Status)).ToArray());
        }

        public void Reset()
        {
            _workItem.Reset();
            // Reset clears the save-error flag, which is the only way CanBeSaved can become true
            // again after a failed batch save.
            HasSaveError = false;

            // notify a field change event, not really a change but the UI has to update it's views
            OnFieldChanged(WorkItem, new WorkItemEventArgs(WorkItem.Fields["System.Id"]));
        }

        /// <summary>
        /// Displays if the workItem is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _workItem.IsReadOnly;
            }
        }

        /// <summary>
        /// Returns a bool value which indicates whether internal
        /// workItem is allowed to be saved.
        /// </summary>
        public bool CanBeSaved
        {
            get
            {
                // All four conditions must hold; a failed save blocks further saves until Reset is
                // called.
                return HasSaveError == false && _workItem.IsReadOnly == false 
                    && _workItem.IsDirty && _workItem.IsValid();
            }
        }

        /// <summary>
        /// Indicates whether the internal workItem has encountered a save error.
        /// </summary>
        public bool HasSaveError { get; private set; }

        #endregion



        internal string GetValidationMessage()
        {
            var lstMessages = new List<string>();
            var invalids = _workItem.Validate();
            if (invalids.Count == 0)
                return string.Empty;

            foreach (Field field in invalids)
            {
                string description;

                #region field failures

                switch (field.Status)
                {
                    case FieldStatus.InvalidCharacters:
                        description = "Invalid characters";
                        break;
                    case FieldStatus.InvalidComputedField:
                        description = "Invalid computed field";
                        break;
                    case FieldStatus.InvalidDate:
                        description = "Invalid date";
                        break;
                    case FieldStatus.InvalidEmpty:
                        description = "Field must not be empty";
                        break;
                    case FieldStatus.InvalidEmptyOrOldValue:
                        description = "Field empty or old value";
                        break;
                    case FieldStatus.InvalidFormat:
                        description = "Invalid format";
                        break;
                    case FieldStatus.InvalidPath:
                        description = "Invalid path";
                        break;
                    case FieldStatus.InvalidTooLong:
                        description = "Value too long";
                        break;
                    case FieldStatus.InvalidType:
                        description = "Invalid type";
                        break;
                    // Valid is not expected in a list of invalid fields, so it falls through to
                    // the generic text.
                    case FieldStatus.Valid:
                    default:
                        description = "Invalid value";
                        break;
                }
                #endregion

                lstMessages.Add(string.Format("Field '{0}': {1}", field.Name, description));
            }

            // Example output: "Field 'Title': Field must not be empty; Field 'State': Invalid
            // value".
            return string.Join("; ", lstMessages.ToArray());
        }

        /// <summary>
        /// Refreshes the internal workitem through SyncToLatest and calls worked field
        /// change event;
        /// </summary>
        public void Refresh()
        {
            _workItem.SyncToLatest();
            
            OnFieldChanged(WorkItem, new WorkItemEventArgs(WorkItem.Fields["System.Id"]));
        }

        /// <summary>
        /// Returns the childs of the internal workitem.
        /// </summary>
        /// <returns></returns>
        public WorkItemModel[] GetChilds()
        {
            // Every child link's target is loaded through Get, so each child is shared with the
            // cache and may be null when the collection is not authenticated. Parent and related
            // links are no children.
            return _workItem.WorkItemLinks.Cast<WorkItemLink>()
                .Where(link => link.LinkTypeEnd.ImmutableName == "System.LinkTypes.Hierarchy-Forward")
                .Select<WorkItemLink, WorkItemModel>(delegate(WorkItemLink link)
                {
                    return Get(link.TargetId, _tpcModel);
                })
                .ToArray();
        }

        /// <summary>
        /// Saves the given model
        /// </summary>
        /// <param name="workitems"></param>
        public static void Save(IEnumerable<WorkItemModel> workitems)
        {
            // New items are saved one by one and before the batch, because they need their own
            // save to get an id.
            var newWorkItems = workitems.Where(wi => wi.IsNew);
            foreach (var wim in newWorkItems)
            {
                wim.WorkItem.Save(SaveFlags.MergeLinks);

                // since a new work item gets none id until saved it has to be assigned a WeakReference with the id
                var weakReference = new WeakReference<WorkItemModel>(wim);
                // The item is registered only after its save succeeded; if Save throws, it stays
                // unregistered and the loop stops.
                _modelDictionary[wim.Id] = weakReference;

                wim.OnFieldChanged(wim.WorkItem, new WorkItemEventArgs(wim.WorkItem.Fields["System.Rev"]));
            }

            // This lazy query is evaluated after the first loop, so items just saved are now
            // treated as existing and go into the batch as well.
            var existingWorkitems = workitems.Where(wi => !wi.IsNew);
            // A batch save must go through one store, so items are grouped per collection.
            var wimPerTpc = existingWorkitems.GroupBy(wi => wi.TPCModel)
                .Select(gp => new { TPCModel = gp.Key, WorkItems = gp.ToArray() });

            foreach (var group in wimPerTpc)
            {
                // Save all TFS items at once
                var store = group.WorkItems[0].WorkItem.Store;
                var wis = group.WorkItems.Select(wim => wim.WorkItem).ToArray();
                BatchSaveError[] errors = store.BatchSave(wis, SaveFlags.MergeLinks);

                foreach (var wim in group.WorkItems)
                {
                    if (!wim.IsNew)
                    {
                        // Errors are matched by server id; items without an error get a revision
                        // change notification.
                        BatchSaveError error = errors.FirstOrDefault(e => e.WorkItem.Id == wim.Id.Id);
                        if (error == null)
                        {
                            wim.OnFieldChanged(wim.WorkItem, new WorkItemEventArgs(wim.WorkItem.Fields["System.Rev"]));
                        }
                        else
                        {
                            // The flag keeps CanBeSaved false until Reset is called.
                            wim.HasSaveError = true;
                            // notify a field change event, not really a change but the UI has to update it's views
                            wim.OnFieldChanged(wim.WorkItem, new WorkItemEventArgs(wim.WorkItem.Fields["System.Id"]));
                        }
                    }
                }
            }
        }
    }
}
