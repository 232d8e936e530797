/*
 * Wraps a Team Foundation work item so callers can read its fields, track local edits, validate,
 * save, reopen and resync it, and be notified of each of those steps through events. Existing
 * items are obtained through Create, which keeps a static table of weak references keyed by server
 * URI and item URI, so repeated lookups share one live wrapper while unused wrappers can still be
 * collected. The wrapper listens to the server object's FieldChanged event to set its modified
 * flag and raise WorkItemValueChanged. A stored ChangedDate baseline, refreshed by Save and
 * Synchronize, is compared after SyncToLatest to decide whether WorkItemUpdated fires. Synchronize
 * does nothing until the item has been opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation;
using System.Collections;
using Valsato.TeamSystem.Model;

namespace Valsato.TeamSystem
{
    /// <summary>
    /// Equality requires the same server URI, item URI and revision number, while the hash uses
    /// only the two URIs, so wrappers of one item at different revisions share a hash but are not
    /// equal.
    /// </summary>
    public class WorkItemObject: IEquatable<WorkItemObject>
    {
        /// <summary>
        /// Open can replace this reference with a fresh fetch, so the FieldChanged handler is
        /// always moved along with it.
        /// </summary>
        WorkItem _workItem;
        /// <summary>
        /// Keys are the server URI, "::" and the item URI; entries are never removed, only
        /// retargeted when their wrapper has been collected, and the weak references let wrappers
        /// die when no caller holds them.
        /// </summary>
        static Dictionary<string, WeakReference<WorkItemObject>> _workItemTable = new Dictionary<string, WeakReference<WorkItemObject>>();
        Project _project;
        /// <summary>
        /// Baseline taken at construction, Save and Synchronize; Open and Synchronize compare it
        /// with the synced ChangedDate to detect server-side changes.
        /// </summary>
        DateTime _changedDate;
        bool _isNew;
        /// <summary>
        /// Set by any field or link change event, and cleared by Reset, Save and Synchronize.
        /// </summary>
        bool _isModified;

        public event EventHandler<WorkItemEventArgs> WorkItemValueChanged;

        public event EventHandler<WorkItemEventArgs> WorkItemUpdated;

        public event EventHandler<WorkItemEventArgs> WorkItemSaved;

        /// <summary>
        /// Raised for every wrapper after a successful Save, following that wrapper's own
        /// WorkItemSaved event.
        /// </summary>
        public static event EventHandler<WorkItemEventArgs> WorkItemSavedGlobal;

        public event EventHandler<WorkItemEventArgs> WorkItemReseted;

        /// <summary>
        /// New items bypass the table, so each call gives a separate, unregistered wrapper. For an
        /// existing item whose wrapper is still alive, the workItem and project passed in are
        /// ignored and the cached wrapper is returned as is.
        /// </summary>
        internal static WorkItemObject Create(WorkItem workItem, Project project, bool isNew)
        {
            if (isNew)
            {
                return new WorkItemObject(workItem, project, isNew);
            }

            string key = workItem.Store.TeamFoundationServer.Uri.ToString() + "::" + workItem.Uri.ToString();

            WeakReference<WorkItemObject> wwi;
            // Held here until it is returned, so a collection cannot take it first.
            WorkItemObject wio;

            if (_workItemTable.TryGetValue(key, out wwi))
            {
                wio = wwi.Target;
                // The wrapper was collected, so a new one is stored into the same weak reference
                // rather than adding a second entry for the key.
                if (wio == null)
                {
                    wio = new WorkItemObject(workItem, project, false);
                    wwi.Target = wio;
                }
            }
            else
            {
                wio = new WorkItemObject(workItem, project, false);
                wwi = new WeakReference<WorkItemObject>(wio);
                _workItemTable.Add(key, wwi);
            }

            return wio;
        }

        /// <summary>
        /// Only wrappers registered through Create for existing items can appear here; new items
        /// never enter the table.
        /// </summary>
        private static List<WorkItemObject> ModifiedWorkItems
        {
            get
            {
                List<WorkItemObject> objects = new List<WorkItemObject>();

                foreach (WeakReference<WorkItemObject> wwi in _workItemTable.Values)
                {
                    // Target is read once: it can be collected between two reads.
                    WorkItemObject wio = wwi.Target;
                    if (wio != null && wio.IsModified)
                    {
                        objects.Add(wio);
                    }
                }

                return objects;
            }
        }
    
        /// <summary>
        /// Resolves the Project by the item's project name on the given server; the result is not
        /// added to the table.
        /// </summary>
        protected internal WorkItemObject(WorkItem workItem, TeamFoundationServer server):this(workItem, server.GetProject(workItem.Project.Name), false)
        {
        }

        WorkItemObject(WorkItem workItem, Project project, bool isNew)
        {
            _workItem = workItem;
            _changedDate = _workItem.ChangedDate;
            _isNew = isNew;
            _project = project;
            _isModified = false;
            // Each wrapper subscribes separately, so two wrappers over the same WorkItem object
            // both react to its changes.
            _workItem.FieldChanged += new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
        }

        public void Reset()
        {
            // The handler is detached while the server object resets, so the reset does not raise
            // WorkItemValueChanged; the local changes are gone, so the wrapper is no longer modified.
            _workItem.FieldChanged -= new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
            _workItem.Reset();
            _workItem.FieldChanged += new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
            _isModified = false;
            // Raised after the flag is cleared, so handlers already see IsModified as false.
            if (WorkItemReseted != null)
                WorkItemReseted(this, new WorkItemEventArgs(this, null));
        }

        void _workItem_FieldChanged(object sender, Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemEventArgs e)
        {
            // Events carrying neither a field nor an object are ignored and do not mark the
            // wrapper modified.
            if (e.Field == null && e.Object == null)
            {
                return;
            }

            object fo = null;
            WorkItemFieldDefinition wif = null;

            _isModified = true;

            // A link change is passed on as a wrapped link collection and a field change as a
            // field definition; when both are present, both reach the handlers.
            LinkCollection lc = e.Object as LinkCollection;

            if (lc != null)
            {
                fo = new WorkItemLinkCollection(lc);
            }

            if (e.Field != null)
            {
                wif = new WorkItemFieldDefinition(e.Field.FieldDefinition);
            }

            if (WorkItemValueChanged != null)
            {
                WorkItemEventArgs eventArgs = new WorkItemEventArgs(this, wif, fo);
                this.WorkItemValueChanged(this, eventArgs);
            }
        }


        [Field("System.Title")]
        public string Title
        {
            get
            {
                return _workItem.Title;
            }
           
        }
        public WorkItemType WIType
        {
            get
            {
                // A new WorkItemType is built on each access.
                return new WorkItemType(_workItem.Type, _project);
            }
        }

        public List<Revision> GetRevisionList()
        {
            List<Revision> ret = new List<Revision>();

            // Produces one Revision per server revision, in the order of the Revisions collection.
            foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.Revision tfsRev in this._workItem.Revisions)
            {
                ret.Add(new Revision(tfsRev,this));
            }

            return ret;
        }
        public WorkItemObject GetCopyAtRevision(Revision revision)
        {
            
            // The copy is fetched afresh from the store by Id, so it is independent of this
            // wrapper's unsaved edits.
            WorkItemObject copy = this.OutOfBandClone();
           
            this.GetAtRevision(revision.Index);

            foreach (Field field in revision.TFSRevision.Fields)
            {
                // Computed fields are skipped, and any field the server refuses to set is silently
                // left at its current value by the empty catch; the copy is never saved.
                if (!field.IsComputed)
                {
                    try
                    {
                        copy._workItem[field.Name] = field.Value;
                    }
                    catch{}
                }
            }

            return copy;
        }

        [Field("System.Id")]
        public int Id
        {
            get
            {
                return _workItem.Id;
            }
            
        }
    
        public string DisplayForm
        {
            get
            {
                return _workItem.DisplayForm;
            }
        }

        public Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem TFSWorkItem
        {
            get
            {
                return _workItem;
            }
        }
    
        public int Revision
        {
            get
            {
                return _workItem.Rev;
            }
        }


        #region Object Overrides
        public override bool Equals(object obj)
        {
            WorkItemObject testObj = obj as WorkItemObject;
            // A non-WorkItemObject becomes null here, which the typed Equals rejects.
            return Equals(testObj);
        }

        public override int GetHashCode()
        {
            // XOR of the two URI hashes; revision is left out, which keeps equal objects with
            // equal hashes.
            return _workItem.Uri.GetHashCode() ^ _workItem.Store.TeamFoundationServer.Uri.GetHashCode();
        }

        #endregion  

        public bool Save()
        {
            //check validity
            if (!_workItem.IsValid())
            {
                // An invalid item is not sent to the server and raises no events; exceptions from
                // Save propagate before the flag or the baseline change.
                return false;
            }

            _workItem.Save();

            // The flag and the baseline are updated before the events, so handlers see the saved
            // state.
            _isModified = false;
            _changedDate = _workItem.ChangedDate;

            if (WorkItemSaved != null)
            {
                WorkItemSaved(this, new WorkItemEventArgs(this, null));
            }

            if (WorkItemSavedGlobal != null)
            {
                WorkItemSavedGlobal(this, new WorkItemEventArgs(this, null));
            }

            return true;
        }

        public bool IsIn(ICollection<WorkItemObject> wiList)
        {
            // A linear scan using Equals, so a wrapper at another revision of the same item does
            // not count as present.
            foreach (WorkItemObject wo in wiList)
            {
                if (wo.Equals(this))
                {
                    return true;
                }
            }

            return false;
        }

        public void PartialOpen()
        {
            // No-op when the item is already fully or partially open.
            if (_workItem.IsOpen || _workItem.IsPartialOpen)
                return;

            _workItem.PartialOpen();
        }

        /// <summary>
        /// Returns true only when synchronize is set and the synced ChangedDate differs from the
        /// baseline; a read-only open item returns true at once without syncing. Unlike
        /// Synchronize, it leaves the baseline and the modified flag unchanged.
        /// </summary>
        public bool Open(bool synchronize)
        {
            if (_workItem.IsReadOnlyOpen)
                return true;

            if (!_workItem.IsOpen)
            {
                // When RevisedDate differs from FutureDateTime, the wrapped object is replaced by
                // a fresh fetch by Id; the handler is moved so events follow the new object, while
                // equality and the table key stay the same because the URIs match.
                if (_workItem.RevisedDate != FutureDateTime)
                {
                    _workItem.FieldChanged -= new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
                    _workItem = _workItem.Store.GetWorkItem(_workItem.Id);
                    _workItem.FieldChanged += new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);
                }
                _workItem.Open();
            }

            bool updated = false;

            if (synchronize)
            {
                _workItem.SyncToLatest();
                updated =  this._changedDate != _workItem.ChangedDate;

                if (updated)
                {
                    if (WorkItemUpdated != null)
                    {
                        WorkItemUpdated(this, new WorkItemEventArgs(this, null));
                    }
                }
            }

            return updated;
        }

        /// <summary>
        /// Sentinel compared against RevisedDate in Open.
        /// </summary>
        static DateTime FutureDateTime = DateTime.FromOADate(2.958101E+006);
        
        /// <summary>
        /// Returns false without syncing if the item is not open. Example: baseline T1, server at
        /// T2 gives true and an event unless silent; the baseline becomes T2, so an immediate
        /// second call returns false. Silent only suppresses the event, since the baseline and flag
        /// are reset either way.
        /// </summary>
        public bool Synchronize(bool silent)
        {
            if (!_workItem.IsOpen)
            {
                return false;
            }

            _workItem.SyncToLatest();

            bool updated = this._changedDate != _workItem.ChangedDate;

            _changedDate = _workItem.ChangedDate;
            _isModified = false;


            if (!silent)
            {
                if (updated)
                {
                    if (WorkItemUpdated != null)
                    {
                        WorkItemUpdated(this, new WorkItemEventArgs(this, null));
                    }
                }
            }

            return updated;

        }

        public WorkItemObject OutOfBandClone()
        {
            // Fetched through the project's store and built outside the table, so the result is a
            // separate wrapper over a separate object, though it equals this one when the
            // revisions match.
            WorkItem workItem = _project.TFSProject.Store.GetWorkItem(this.Id);
            return new WorkItemObject(workItem, _project, false);
        }

        public bool IsModified
        {
            get
            {
                return _isModified;
            }
            
        }

        public bool Validate()
        {
            string val;
            return this.Validate(out val);
        }
        /// <summary>
        /// Returns true with an empty message when nothing is invalid; otherwise it builds a
        /// message such as "Field 'System.Title': Field must not be empty; Field
        /// 'System.CreatedDate': Invalid date".
        /// </summary>
        public bool Validate(out string errorMessage)
        {
            List<string> ret = new List<string>();

            ArrayList invalidFields = _workItem.Validate();

            if (invalidFields.Count == 0)
            {
                errorMessage = string.Empty;
                return true;
            }

            foreach (object o in invalidFields)
            {
                // Entries are expected to be Field objects; an unlisted status falls through to
                // the generic reason.
                Field field = o as Field;
                string reason;
                switch (field.Status)
                {
                    case FieldStatus.InvalidCharacters:
                        reason = "Invalid characters";
                        break;
                    case FieldStatus.InvalidComputedField:
                        reason = "Invalid computed field";
                        break;
                    case FieldStatus.InvalidDate:
                        reason = "Invalid date";
                        break;
                    case FieldStatus.InvalidEmpty:
                        reason = "Field must not be empty";
                        break;
                    case FieldStatus.InvalidEmptyOrOldValue:
                        reason = "Field empty or old value";
                        break;
                    case FieldStatus.InvalidFormat:
                        reason = "Invalid format";
                        break;
                    case FieldStatus.InvalidPath:
                        reason = "Invalid path";
                        break;
                    case FieldStatus.InvalidTooLong:
                        reason = "Value too long";
                        break;
                    case FieldStatus.InvalidType:
                        reason = "Invalid type";
                        break;
                    default:
                        reason = "Invalid value";
                        break;
                }
                ret.Add(string.Format("Field '{0}': {1}", field.Name, reason));
            }

            errorMessage = string.Join("; ", ret.ToArray());

            return false;
        }

     
        
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
        }

        public bool IsValid
        {
            get
            {
                return _workItem.IsValid();
            }
        }

        public Uri Uri
        {
            get
            {
                return _workItem.Uri;
            }
        }

        #region FIELDS

        [Field("System.ChangedDate")]
        public DateTime ChangedDate
        {
            get
            {
                return _workItem.ChangedDate;
            }
        }

        [Field("System.CreatedBy")]
        public string CreatedBy
        {
            get
            {
                return _workItem.CreatedBy;
            }
        }

        [Field("System.ChangedBy")]
        public string ChangedBy
        {
            get
            {
                return _workItem.ChangedBy;
            }
        }

        [Field("System.CreatedDate")]
        public DateTime CreatedDate
        {
            get
            {
                return _workItem.CreatedDate;
            }
        }

        /// <summary>
        /// The getter turns any exception, such as an unknown field name, into null, so null can
        /// mean either a missing field or an empty value.
        /// </summary>
        public object this[string field]
        {
            get
            {
                try
                {
                    return _workItem[field];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                object val = _workItem[field];
                // Writing only when the value differs avoids raising FieldChanged and marking the
                // wrapper modified; for example, assigning "A" over "A" does nothing. The read
                // itself is not guarded, so an unknown name throws here.
                if (val == null || !val.Equals(value))
                {
                    _workItem[field] = value;
                }
            }
        }

        public object this[WorkItemFieldDefinition field]
        {
            get
            {
                // Delegates to the string indexer, with the same null-on-failure read and
                // compare-before-write rules.
                return this[field.ReferenceName];
            }
            set
            {
                this[field.ReferenceName] = value;
            }
        }

        public void SetField<T>(string fieldReference, T value)
        {
            if (fieldReference == null)
                throw new ArgumentNullException("fieldReference");

            // Unlike the indexer, this always writes, even when the value is unchanged.
            _workItem[fieldReference] = value;
        }

        public T Field<T>(string fieldReference)
        {
            if (fieldReference == null)
                throw new ArgumentNullException("fieldReference");

            // An unboxing cast: a stored value of another type throws InvalidCastException, and a
            // null value throws when T is a non-nullable value type.
            return (T)_workItem[fieldReference];
        }

        [Field("System.TeamProject")]
        public Project Project
        {
            get
            {
                return _project;
            }
        }

        public WorkItemObject GetAtRevision(int rev)
        {
            // A positive rev gives a new wrapper over that server revision, outside the table;
            // zero or a negative value returns this instance.
            if (rev > 0)
            {
                return new WorkItemObject(_workItem.Store.GetWorkItem(_workItem.Id, rev), _project, false);
            }
            
           

            return this;
        }
        public bool IsReadOnly
        {
            get
            {
                return _workItem.IsReadOnlyOpen;
            }
        }
        public IEnumerable<WorkItemFieldDefinition> Fields
        {
            get
            {
                // ToList materializes a snapshot, so each access builds new definitions.
                return _workItem.Fields.Cast<Field>().Select(field =>
                {
                    return new WorkItemFieldDefinition(field.FieldDefinition);
                }).ToList();

            }
        }
        [Field("System.Description")]
        public string Description
        {
            get
            {

                return _workItem.Description;
            }

        }


        [Field("System.History")]
        public string History
        {
            get
            {

                return _workItem.History;
            }

        }

        [Field("System.AreaId")]
        public Node Area 
        {
            get
            {
                // Resolved through the project by id on every access, as is Iteration.
                return _project.GetAreaNodeFromId(_workItem.AreaId);
            }
        }

        [Field("System.IterationId")]
        public Node Iteration
        {
            get
            {
                return _project.GetIterationNodeFromId(_workItem.IterationId);
            }

        }

        #endregion


        #region IEquatable<WorkItemObject> Members

        public bool Equals(WorkItemObject other)
        {
            // A null argument is never equal; otherwise the server URI, item URI and revision must
            // all match.
            if (other != null)
            {
                return other._workItem.Store.TeamFoundationServer.Uri.Equals(_workItem.Store.TeamFoundationServer.Uri) && other._workItem.Uri.Equals(_workItem.Uri) && other.Revision == this.Revision;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }

    public enum SoftFieldEnum
    {
        Ascending,
        Descending
    }
}
