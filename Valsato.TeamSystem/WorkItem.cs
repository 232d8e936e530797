using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.TeamSystem
{
    /// <summary>
    /// Represents a WorkItem
    /// /!\ Modified WorkItem must be saved (Save()). WorkItem edition doesn't take care of the underlying WorkItem 
    /// </summary>
    public class WorkItem : IEquatable<WorkItem>
    {
        /// <summary>
        /// Sentinel compared with RevisedDate in Open(). Any other RevisedDate makes Open() reload
        /// the item by Id before opening it.
        /// </summary>
        static readonly DateTime FutureDateTime = DateTime.FromOADate(2958101);
        static Dictionary<string, WeakReference<WorkItem>> _workItemTable = new Dictionary<string, WeakReference<WorkItem>>();

        private static List<WorkItem> ModifiedWorkItems
        {
            get
            {
                // Only cached wrappers are seen here, so new items, detached clones and revision
                // copies are never listed. Entries whose target was collected are skipped.
                List<WorkItem> wiList = new List<WorkItem>();
                foreach (WeakReference<WorkItem> wiReference in _workItemTable.Values)
                {
                    // Target is read once: it can be collected between two reads.
                    WorkItem wi = wiReference.Target;
                    if (wi != null && wi.IsModified)
                    {
                        wiList.Add(wi);
                    }
                }
                return wiList;
            }
        }

        /// <summary>
        /// Occurs when a workItem is saved sucessfully
        /// </summary>
        public static event EventHandler<WorkItemEventArgs> WorkItemSavedGlobal;

        Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem _workItem;
        Project _project;
        DateTime _changedDate;
        bool _isNew;
        bool _isModified;

        #region Events
        /// <summary>
        /// Occurs when a WorkItem value changes
        /// /!\ Does not take care of any underlying TFS WorkItem
        /// </summary>
        public event EventHandler<WorkItemEventArgs> WorkItemValueChanged;

        /// <summary>
        /// Occurs when a workItem has been updated on TFS server (like wiItem.SyncToLatest())
        /// </summary>
        public event EventHandler<WorkItemEventArgs> WorkItemUpdated;
        /// <summary>
        /// Occurs when a workItem is saved sucessfully
        /// </summary>
        public event EventHandler<WorkItemEventArgs> WorkItemSaved;

        /// <summary>
        /// Occurs when a workItem is reseted to its initial state
        /// </summary>
        public event EventHandler<WorkItemEventArgs> WorkItemReseted;

        /// <summary>
        /// Occurs when a conflict is rised during a save or a synchronized.
        /// </summary>
        public event EventHandler<FieldConflictResolvingEventArg> FieldConflictResolving;
        #endregion

        /// <summary>
        /// New items bypass the cache and get a distinct wrapper on every call. Existing items
        /// share one wrapper per server and item URI while it is alive, so edits, _isModified and
        /// event handlers are common to every caller that gets it from here.
        /// </summary>
        internal static WorkItem Create(Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem workItem, Project project, bool isNew)
        {
            if (isNew)
            {
                return new WorkItem(workItem, project, isNew);
            }

            // The key is the server URI, then "::", then the work item URI. This matches Equals,
            // which also compares the server URI.
            string wiUri = workItem.Store.TeamFoundationServer.Uri.ToString() + "::" + workItem.Uri.ToString();

            // The wrapper is held here until it is returned, so a collection cannot take it first.
            WorkItem wi;
            WeakReference<WorkItem> wiRef;
            if (_workItemTable.TryGetValue(wiUri, out wiRef))
            {
                // A collected entry is re-targeted in place rather than replaced, and entries are
                // never removed from the table.
                wi = wiRef.Target;
                if (wi == null)
                {
                    wi = new WorkItem(workItem, project, false);
                    wiRef.Target = wi;
                }
            }
            else
            {
                wi = new WorkItem(workItem, project, false);
                wiRef = new WeakReference<WorkItem>(wi);
                _workItemTable.Add(wiUri, wiRef);
            }

            return wi;
        }

        protected internal WorkItem(Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem workItem, TeamFoundationServer server)
            : this(workItem, server.GetProject(workItem.Project.Name), false)
        {
        }

        WorkItem(Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem workItem, Project project, bool isNew)
        {
            _workItem = workItem;
            // Baseline for the change check in Open(true); CoreSync refreshes it.
            _changedDate = _workItem.ChangedDate;
            // CoreSync clears it once the item is saved.
            _isNew = isNew;
            _project = project;
            _isModified = false;
            _workItem.FieldChanged += new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
        }

        /// <summary>
        /// Resets this instance to its initial state
        /// </summary>
        public void Reset()
        {
            // The handler is detached during the rollback, so it does not set _isModified or raise
            // WorkItemValueChanged. Nothing is left to send, so _isModified is cleared.
            _workItem.FieldChanged -= new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
            _workItem.Reset();
            _workItem.FieldChanged += new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
            _isModified = false;
            
            if (WorkItemReseted != null)
                WorkItemReseted(this, new WorkItemEventArgs(this, null));
        }

        /// <summary>
        /// Handles the FieldChanged event of the _workItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemEventArgs"/> instance containing the event data.</param>
        void _workItem_FieldChanged(object sender, Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemEventArgs e)
        {
            // Raised when a WorkItem is reseted
            if (e.Field == null && e.Object == null)
                return;

            object value = null;
            WorkItemFieldDefinition field = null;

            // Any field or link change marks the wrapper as modified, and only CoreSync and Reset
            // clear this flag.
            _isModified = true;

            LinkCollection links = e.Object as LinkCollection;
            // For a link change the wrapped links are passed as the value. For a plain field
            // change only the field definition is passed, with a null value.
            if (links != null) value = new WorkItemLinkCollection(links);

            if (e.Field != null) field = new WorkItemFieldDefinition(e.Field.FieldDefinition);

            if (WorkItemValueChanged != null)
            {
                WorkItemEventArgs wiArg = new WorkItemEventArgs(this, field, value);
                WorkItemValueChanged(this, wiArg);
            }
        }

        /// <summary>
        /// Gets or sets the title of the work item, a textual identifier given to it.
        /// 
        /// To get or set any other field, write simply:
        /// Value = workItem["fieldName"], where fieldName is either the field name or the field reference name
        /// </summary>
        /// <value>The title.</value>
        [Model.Field("System.Title")]
        public string Title
        {
            set { _workItem.Title = value; }
            get { return _workItem.Title; }
        }

        /// <summary>
        /// Gets the type of the WorkItem
        /// </summary>
        /// <value>The WorkItem type</value>
        public WorkItemType WIType
        {
            get { return new WorkItemType(_workItem.Type, _project); }
        }

        /// <summary>
        /// Gets the revision list of this workItem
        /// </summary>
        /// <returns></returns>
        public List<Revision> GetRevisionList()
        {
            List<Revision> revList = new List<Revision>();

            foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.Revision rev in _workItem.Revisions)
            {
                revList.Add(new Revision(rev, this));
            }

            return revList;
        }

        /// <summary>
        /// Gets a detached clone of the WorkItem at the given Revision.
        /// /!\ This revision is not attached to any Query, meaning that Open(), Synchronize() and other such tools are disabled.
        /// Changes made on this detached instance are not saved.
        /// </summary>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public WorkItem GetCopyAtRevision(Revision revision)
        {
            // The copy starts from a fresh store copy outside the wrapper cache, so its edits
            // never reach the shared instance.
            WorkItem wi = GetDetachedClone();
            WorkItem revisedWI = GetAtRevision(revision.Index);

            foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.Field field in revision.TFSRevision.Fields)
            {
                // Computed fields are skipped. A field that rejects the historic value keeps the
                // clone's current value.
                if (!(field.IsComputed))
                {
                    try
                    {
                        wi._workItem[field.Name] = field.Value;
                    }
                    catch { }
                }
            }

            return wi;
        }

        /// <summary>
        /// Gets the WorkItem Id (a unique identifier for the WorkItem in TFS server
        /// </summary>
        /// <value>The WorkItem Id</value>
        [Model.Field("System.Id")]
        public int Id
        {
            get { return _workItem.Id; }
        }

        /// <summary>
        /// Gets the display form: an human readable representation of this WorkItem, with the type, ID and title.
        /// </summary>
        /// <value>The display form of this workItem</value>
        public string DisplayForm
        {
            get { return _workItem.DisplayForm; }
        }

        /// <summary>
        /// Gets the underlying wrapped WorkItem.
        /// /!\ If the underlying TFS WorkItem is changed, every change made use the Valsato style will be ignored. Changes made on both will cause conflit
        /// </summary>
        /// <value>The TFS work item.</value>
        public Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem TFSWorkItem
        {
            get { return _workItem; }
        }

        /// <summary>
        /// Gets the rev.
        /// </summary>
        /// <value>The revision.</value>
        public int Revision
        {
            get { return _workItem.Rev; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            WorkItem wi = obj as WorkItem;
            return Equals(wi);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Revision is left out of the hash. Items that are equal under Equals still hash
            // alike, which is all a hash code must guarantee.
            return _workItem.Uri.GetHashCode() ^ _workItem.Store.TeamFoundationServer.Uri.GetHashCode();
        }

        /// <summary>
        /// Gets the modified fields between two revisions.
        /// </summary>
        /// <param name="startRevision">The start revision.</param>
        /// <param name="endRevision">The end revision.</param>
        /// <returns></returns>
        public ICollection<WorkItemField> GetModifiedFieldsBetweenRevisions(int startRevision, int endRevision)
        {
            // Equal bounds pass this check and return an empty list.
            if (startRevision > endRevision) throw new ArgumentException("startRevision must be strictly inferior to endRevision");
            List<WorkItemField> modifiedFields = new List<WorkItemField>();

            // We must iterate backwards, down to startRevision
            for (int i = endRevision - 1; i >= startRevision; i--)
            {
                Microsoft.TeamFoundation.WorkItemTracking.Client.Revision rev = _workItem.Revisions[i];

                foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.Field field in rev.Fields)
                {
                    string refName = field.ReferenceName;

                    // A revision holds every field: only those it changed count.
                    if (field.IsChangedInRevision && !modifiedFields.Any(wf => wf.Definition.ReferenceName == refName))
                    {
                        modifiedFields.Add(new WorkItemField(this, field));
                    }
                }
            }

            return modifiedFields;
        }

        /// <summary>
        /// Gets the fields which have been modified, but not saved. Useful when handling a conflit while saving/synchronizing.
        /// </summary>
        /// <value>The fields.</value>
        public ICollection<WorkItemField> ModifiedFields
        {
            get
            {
                // Only editable dirty fields are included. ToList fixes which fields are in the
                // result, so later edits do not change the list.
                return (from Microsoft.TeamFoundation.WorkItemTracking.Client.Field field in _workItem.Fields
                        where field.IsDirty && field.IsEditable
                        select new WorkItemField(this, field)).ToList();
            }
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public bool Save()
        {
            return CoreSync(true, false);
        }
        
        /// <summary>
        /// Shared by Save (save true) and Synchronize (save false). silent is true only on the
        /// re-save after a server conflict, and it suppresses the _changedDate refresh and the
        /// events.
        /// </summary>
        bool CoreSync(bool save, bool silent)
        {
            // Work item is unsaveable
            if (!_workItem.IsValid()) return false;

            try
            {
                // Store the local modifications
                var localModifiedFields = ModifiedFields;

                // Clear changed flags
                foreach (var item in localModifiedFields)
                {
                    item.Detach();
                }

                int oldRev = _workItem.Rev;
                try
                {
                    // Save the workItem, if instructed to do so
                    if (save) _workItem.Save();

                    // Synchronize
                    _workItem.SyncToLatest();
                }
                catch (ItemAlreadyUpdatedOnServerException)
                {
                    _workItem.SyncToLatest();
                    // The server has moved past oldRev, and local edits are compared against the
                    // fields found in those newer revisions. With oldRev 4 and a current revision
                    // of 6, this reads Revisions[5] and then Revisions[4].
                    var serverModifiedFields = GetModifiedFieldsBetweenRevisions(oldRev, this.Revision);

                    List<FieldConflictItem> conflicts = new List<FieldConflictItem>();
                    foreach (var localField in localModifiedFields)
                    {
                        WorkItemField serverModifiedField;
                        serverModifiedField = serverModifiedFields.FirstOrDefault(
                           (WorkItemField serverField) =>
                                serverField.Definition.ReferenceName ==
                                localField.Definition.ReferenceName);
                        
                        // The field has not been modified on server
                        if (serverModifiedField == null)
                        {
                            // Only this side changed the field, so the local edit is written back
                            // over the synced item without asking.
                            _workItem[localField.Definition.ReferenceName] = localField.Value;
                            continue;
                        }

                        // An equal value needs nothing, because the synced item already holds it.
                        // A differing System.ChangedBy is dropped rather than reported, so it
                        // never reaches FieldConflictResolving.
                        if (!object.Equals(localField.Value, serverModifiedField.Value)
                            && (localField.Definition.ReferenceName != "System.ChangedBy"))
                        {
                            conflicts.Add(
                                new FieldConflictItem()
                                {
                                    Definition = localField.Definition,
                                    LocalValue = localField.Value,
                                    ServerValue = serverModifiedField.Value
                                });
                        }

                    }


                    if (conflicts.Count == 0)
                    {
                        // No need to save the workItem again, since he has not been modified
                        if (_workItem.IsDirty && save)
                        {
                            // The re-entry is silent, so WorkItemSaved and WorkItemSavedGlobal
                            // fire only once, from this outer call's finally block. The inner call
                            // clears _isModified when its save goes through.
                            return CoreSync(save, true);
                        }
                    }
                    else
                    {
                        FieldConflictResolvingEventArg fieldConflictArgs = new FieldConflictResolvingEventArg(conflicts, OperationWithConflit.Save);

                        var evt = FieldConflictResolving;
                        if (evt != null)
                        {
                            evt(this, fieldConflictArgs);
                            // Conflicts the handler left unresolved default to KeepLocal. With no
                            // handler at all, every conflict keeps its local value.
                            fieldConflictArgs.SetActionForNotResolvedConflits(FieldConflictResolutionAction.KeepLocal);
                        }
                        else
                        {
                            fieldConflictArgs.KeepAllLocal();
                        }

                        foreach (var item in fieldConflictArgs.Items)
                        {
                            switch (item.Action)
                            {
                                // None is handled the same as KeepLocal.
                                case FieldConflictResolutionAction.None:
                                case FieldConflictResolutionAction.KeepLocal:
                                    _workItem.Fields[item.Definition.ReferenceName].Value = item.LocalValue;
                                    break;
                                case FieldConflictResolutionAction.MergedValue:
                                    _workItem.Fields[item.Definition.ReferenceName].Value = item.MergedValue;
                                    break;
                                // CopyFromServer keeps the value already pulled in by the
                                // SyncToLatest call in this catch block.
                                case FieldConflictResolutionAction.CopyFromServer:
                                    // Nothing to do
                                    break;
                                default:
                                    throw new InvalidOperationException("Conflict resolution action unknown");

                            }
                        }

                        // Resolved values go out in another silent save, which can meet a new
                        // conflict and pass through this path again. Without save, they stay in
                        // the item unsaved and true is returned.
                        if (save) return CoreSync(save, true);
                        return true;
                    }
                }

                _isModified = false;
                _isNew = _workItem.IsNew;
            }
            catch
            {
                // A failed save or sync announces nothing.
                silent = true;
                throw;
            }
            finally
            {
                // Every exit passes through here, including the returns of recursive calls. Silent
                // calls and failures skip it, so the _changedDate refresh and the events happen
                // once, in the outermost call, and only when it went through.
                if (!silent)
                {
                    // Refreshed here so that a later Open(true) compares against the state just
                    // saved or synced.
                    _changedDate = _workItem.ChangedDate;

                    if (save)
                    {
                        
                        if (WorkItemSaved != null)
                            WorkItemSaved(this, new WorkItemEventArgs(this, null));
                        if (WorkItemSavedGlobal != null)
                            WorkItemSavedGlobal(this, new WorkItemEventArgs(this, null));
                    }
                    else
                    {
                        if (WorkItemUpdated != null)
                            WorkItemUpdated(this, new WorkItemEventArgs(this, null));
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Determines whether this workItem is in specified wiList.
        /// Equality is based on both the workItem ID and the server URI
        /// </summary>
        /// <param name="wiList">The workitem list.</param>
        /// <returns><c>true</c> if this instance is in the specified wiList; otherwise, <c>false</c>.</returns>
        public bool IsIn(ICollection<WorkItem> wiList)
        {
            foreach (WorkItem wi in wiList)
            {
                if (wi.Equals(this)) return true;
            }

            return false;
        }

        /// <summary>
        /// Opens a PARTIAL version of this workitem, to read some field without taking a lock on the underlying WorkItem
        /// </summary>
        public void PartialOpen()
        {
            if (!_workItem.IsOpen && !_workItem.IsPartialOpen)
                _workItem.PartialOpen();
        }

        /// <summary>
        /// Opens the WorkItem, if locking is required.
        /// </summary>
        /// <param name="synchronize">if set to <c>true</c> synchronize with the server to retrieve the MOST up-to-date information about this workitem.</param>
        /// <returns>True if the wokitem has been changed after synchronization, or if it is opened read only</returns>
        public bool Open(bool synchronize)
        {
            // A read-only open returns true straight away, without syncing.
            if (_workItem.IsReadOnlyOpen) return true;

            if (!_workItem.IsOpen)
            {
                // If this WorkItem has not been created on a revision directly (you cannot lock workItem at revision > 0)
                // We need to refresh
                if (_workItem.RevisedDate != FutureDateTime)
                {
                    // The reload replaces the underlying item, so the handler moves to the new
                    // instance. Otherwise the old instance would go on marking this wrapper as
                    // modified.
                    _workItem.FieldChanged -= new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
                    _workItem = _workItem.Store.GetWorkItem(_workItem.Id);
                    _workItem.FieldChanged +=new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
                }

                _workItem.Open();
            }

            bool changed = false;
            if (synchronize)
            {
                _workItem.SyncToLatest();
                // _changedDate is not refreshed here, so repeated Open(true) calls keep returning
                // true until Save or Synchronize updates it.
                changed = _changedDate != _workItem.ChangedDate;
                if (changed)
                {
                    if (WorkItemUpdated != null)
                    {
                        // No update required hold by query, because we raise the event
                        WorkItemUpdated(this, new WorkItemEventArgs(this, null));

                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Gets a detached clone of this workitem.
        /// </summary>
        /// <returns></returns>
        public WorkItem GetDetachedClone()
        {
            // Fetched straight from the store and wrapped without Create, so this wrapper is not
            // shared and never appears in ModifiedWorkItems.
            Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem wi = _project.TFSProject.Store.GetWorkItem(this.Id);
            
            return new WorkItem(wi, _project, false);
        }

        /// <summary>
        /// Synchronize this WorkItem with the server, fetching the changed fields
        /// </summary>
        public bool Synchronize(bool silent)
        {
            // An item that is not open is not synced, and the call returns false.
            if (!_workItem.IsOpen) return false;
            return CoreSync(false, false);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is modified.
        /// By modified, we mean that an underlying UPDATE will be sent to the TFS server when saving this WorkItem
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is modified; otherwise, <c>false</c>.
        /// </value>
        public bool IsModified
        {
            get
            {
                return _isModified;
            }
        }

        public List<string> GetAllowedValues(WorkItemFieldDefinition fieldDefinition)
        {
            // Opened without syncing when needed.
            if (!_workItem.IsOpen) Open(false);

            Microsoft.TeamFoundation.WorkItemTracking.Client.Field field = _workItem.Fields.GetById(fieldDefinition.TFSField.Id);

            // null means the field has no allowed-values list, which is not the same as an empty
            // list.
            if (!field.HasAllowedValuesList) return null;
            
            return (from object value in field.AllowedValues select value.ToString()).ToList();
        }

        /// <summary>
        /// Validates the work item. 
        /// Basic validation on IDs and Field value range
        /// </summary>
        /// <returns><c>true</c> if success</returns>
        public bool Validate()
        {
            string unused;
            return Validate(out unused);
        }

        /// <summary>
        /// Validates the work item.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <returns><c>true</c> if success</returns>
        public bool Validate(out string errorMessage)
        {
            var messages = new List<string>();
            ArrayList invalidFields = _workItem.Validate();

            // On success errorMessage is an empty string, never null.
            if (invalidFields.Count == 0)
            {
                errorMessage = string.Empty;
                return true;
            }

            foreach (object o in invalidFields)
            {
                var errorField = o as Microsoft.TeamFoundation.WorkItemTracking.Client.Field;
                string status;

                switch (errorField.Status)
                {
                    case FieldStatus.InvalidCharacters:
                        status = "Invalid characters";
                        break;
                    case FieldStatus.InvalidComputedField:
                        status = "Invalid computed field";
                        break;
                    case FieldStatus.InvalidDate:
                        status = "Invalid date";
                        break;
                    case FieldStatus.InvalidEmpty:
                        status = "Field must not be empty";
                        break;
                    case FieldStatus.InvalidEmptyOrOldValue:
                        status = "Field empty or old value";
                        break;
                    case FieldStatus.InvalidFormat:
                        status = "Invalid format";
                        break;
                    case FieldStatus.InvalidPath:
                        status = "Invalid path";
                        break;
                    case FieldStatus.InvalidTooLong:
                        status = "Value too long";
                        break;
                    case FieldStatus.InvalidType: status = "Invalid type"; break;
                    // Valid and any status not listed above fall back to this generic message.
                    case FieldStatus.Valid: default: status = "Invalid value"; break;
                }

                messages.Add(string.Format("Field '{0}': {1}", errorField.Name, status));
            }

            // Example: "Field 'Title': Field must not be empty; Field 'State': Invalid value".
            errorMessage = string.Join("; ", messages.ToArray());
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is new.
        /// </summary>
        /// <value><c>true</c> if this instance is new; otherwise, <c>false</c>.</value>
        public bool IsNew
        {
            get { return _isNew; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid,
        /// i.e. all its editable fields are valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get { return _workItem.IsValid(); }
        }

        /// <summary>
        /// Gets the URI to the WorkItem on the TFS server.
        /// </summary>
        /// <value>The URI.</value>
        public Uri Uri
        {
            get
            {
                return _workItem.Uri;
            }
        }

        #region All read only fields
        /// <summary>
        /// Gets the changed date.
        /// </summary>
        /// <value>The changed date.</value>
        [Model.Field("System.ChangedDate")]
        public DateTime ChangedDate
        {
            get { return _workItem.ChangedDate; }
        }

        /// <summary>
        /// Gets the name of the user who create this workItem. Returns a display name or an account name
        /// </summary>
        /// <value>The name of the created by.</value>
        [Model.Field("System.CreatedBy")]
        public string CreatedBy
        {
            get { return _workItem.CreatedBy; }
        }

        /// <summary>
        /// Gets the name of the user who made the lastest change on this workItem the. Returns a display name or an account name
        /// </summary>
        /// <value>The name of the changed by.</value>
        [Model.Field("System.ChangedBy")]
        public string ChangedBy
        {
            get { return _workItem.ChangedBy; }
        }

        /// <summary>
        /// Gets the created date.
        /// </summary>
        /// <value>The created date.</value>
        [Model.Field("System.CreatedDate")]
        public DateTime CreatedDate
        {
            get { return _workItem.CreatedDate; }
        }
        #endregion

        /// <summary>
        /// Gets or sets the WorkItem field using it's Reference Name as index. 
        /// Standard .NET wrapping will wrap any returned value, so the best way to get a typed value is by calling Field&lt;T&gt;()
        /// </summary>
        /// <param name="fieldReference">The field reference.</param>
        /// <returns></returns>
        public object this[string fieldReference]
        {
            get
            {
                // Any read failure, such as an unknown reference name, gives null. IsFieldNull
                // therefore cannot tell a null value from an unreadable field.
                try
                {
                    return _workItem[fieldReference];
                }
                catch
                {
                    return null;            // Returns null when the field cannot be read
                }
            }
            set
            {
                // We filter unchanged loading
                object oldValue = _workItem[fieldReference];
                // Writing an equal value is skipped, so no write and no FieldChanged happen. A
                // null old value always writes, even null over null. Unlike the getter, an unknown
                // name throws here.
                if (oldValue == null || !oldValue.Equals(value))
                    _workItem[fieldReference] = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Object"/> with the specified field.
        /// </summary>
        /// <value></value>
        public object this[WorkItemFieldDefinition field]
        {
            get
            {
                return this[field.ReferenceName];
            }
            set
            {
                this[field.ReferenceName] = value;
            }
        }

        /// <summary>
        /// Determines whether the specified field is null.
        /// </summary>
        /// <param name="fieldReference">The field reference.</param>
        /// <returns><c>true</c> if the field is null; otherwise, <c>false</c>.</returns>
        public bool IsFieldNull(string fieldReference)
        {
            return this[fieldReference] == null;
        }

        /// <summary>
        /// Sets the field.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fieldReference">The field reference.</param>
        /// <param name="value">The value.</param>
        public void SetField<T>(string fieldReference, T value)
        {
            if (fieldReference == null)
                throw new ArgumentNullException("fieldReference");

            // There is no equality filter here: the value is written even when it is unchanged.
            _workItem[fieldReference] = value;
        }

        /// <summary>
        /// Gets the field value as a strongly typed result
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fieldReference">The field reference.</param>
        /// <returns></returns>
        public T Field<T>(string fieldReference)
        {
            if (fieldReference == null)
                throw new ArgumentNullException("fieldReference");

            // This is a plain cast from object, so a boxed int read as Field<long> throws
            // InvalidCastException. Read failures are not turned into null as they are in the
            // indexer.
            return (T)_workItem[fieldReference];
        }

        #region More readable access to standard field
        /// <summary>
        /// Gets the name of the project the workitem is in / belongs to
        /// /!\ The workItem project is immutable.
        /// </summary>
        /// <value>The name of the project.</value>
        [Model.Field("System.TeamProject")]
        public Project Project
        {
            get
            {
                return _project;
            }
        }
        #endregion

        /// <summary>
        /// Gets a WorkItem at the given revision
        /// </summary>
        /// <param name="rev">The rev.</param>
        /// <returns></returns>
        public WorkItem GetAtRevision(int rev)
        {
            // Zero or a negative value returns this same wrapper, not a copy. A positive revision
            // gives a new wrapper outside the cache.
            if (rev > 0)
            {
                return new WorkItem(_workItem.Store.GetWorkItem(_workItem.Id, rev), _project, false);
            }
            else
            {
                return this;
            }
        }

        /// <summary>
        /// Gets the WorkItem status. If true, no updates are allowed
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get { return _workItem.IsReadOnlyOpen; }
        }

        /// <summary>
        /// Gets the fields of this WorkItem type.
        /// </summary>
        /// <value>The fields.</value>
        public IEnumerable<WorkItemFieldDefinition> Fields
        {
            get
            {
                return (from Microsoft.TeamFoundation.WorkItemTracking.Client.Field field in _workItem.Fields
                        select new WorkItemFieldDefinition(field.FieldDefinition)).ToList();
            }
        }

        #region Special fields
        /// <summary>
        /// Gets the description of the WorkItem type. Most useful for Task instance.
        /// </summary>
        /// <value>The description from the workItem.</value>
        [Model.Field("System.Description")]
        public string Description
        {
            get { return _workItem.Description; }
        }

        /// <summary>
        /// Gets the history of the WorkItem type. Most useful PBI instance. Unutilized field on task instance
        /// </summary>
        /// <value>The history.</value>
        [Model.Field("System.History")]
        public string History
        {
            get { return _workItem.History; }
        }

        /// <summary>
        /// Gets the Work item area node.
        /// 
        /// We assume that a WorkItem cannot change project and cannot move from one area/iteration path to another. 
        /// </summary>
        /// <value>The area.</value>
        [Model.Field("System.AreaPath")]
        public Node Area
        {
            get { return _project.GetAreaNodeFromId(_workItem.AreaId); }
        }

        /// <summary>
        /// Gets the Work item iteration node i.e. the sprint the workItem is assign to
        /// </summary>
        /// <value>The iteration.</value>
        [Model.Field("System.IterationPath")]
        public Node Iteration
        {
            get { return _project.GetIterationNodeFromId(_workItem.IterationId); }
        }
        #endregion

        #region IEquatable<WorkItem> Membres

        /// <summary>
        /// Compare two WorkItem : they are equal if they share the same revision, the same URI 
        /// and are on the same TFS server
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(WorkItem other)
        {
            // Revision is part of equality, so the same item at two revisions is unequal. IsIn
            // follows the same rule.
            if (other == null) return false;
            return other._workItem.Store.TeamFoundationServer.Uri.Equals(this._workItem.Store.TeamFoundationServer.Uri) &&
                other._workItem.Uri.Equals(this._workItem.Uri) &&
                other.Revision == this.Revision;
        }

        #endregion
    }
}
