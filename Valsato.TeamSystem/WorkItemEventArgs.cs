/*
 * Carries a work item to event handlers, optionally with a field definition and an arbitrary
 * object; the two shorter constructors chain to the three-argument one and pass null for whatever
 * they omit.
 */
using System;

namespace Valsato.TeamSystem {

    public class WorkItemEventArgs : EventArgs {
        private WorkItem _workItem;
        private WorkItemFieldDefinition _field;
        private object _object;

        public WorkItemEventArgs(WorkItem workItem): this(workItem, null, null) {
        }

        public WorkItemEventArgs(WorkItem workItem, WorkItemFieldDefinition field) : this(workItem, field, null) {
        }

        public WorkItemEventArgs(WorkItem workItem, WorkItemFieldDefinition field, object obj) {
            _workItem = workItem;
            _field = field;
            _object = obj;
        }

        /// <summary>
        /// True when either the field or the object was supplied, so handlers can tell a bare
        /// notification from one with extra detail.
        /// </summary>
        public bool HasRelatedInfo
        {
            get { return _field != null || _object != null;}
        }

        public WorkItem WorkItem{
            get { return _workItem;}
        }

        public WorkItemFieldDefinition Field {
            get { return _field; }
        }

        public object Object {
            get { return _object; }
        }
    }
}
