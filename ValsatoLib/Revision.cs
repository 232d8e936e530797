/*
 * Wraps one revision of a work item and pairs it with the owning work item wrapper. It reads the
 * tag line and index directly, and reads the revision number and changed date from the revision's
 * field values.
 */
using System;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace ValsatoLib
{
    public sealed class Revision
    {
        private Microsoft.TeamFoundation.WorkItemTracking.Client.Revision _revision;
        private WorkItemObject _wi;

        internal Revision(Microsoft.TeamFoundation.WorkItemTracking.Client.Revision revision, WorkItemObject wi)
        {
            _revision = revision;
            _wi = wi;
        }

        public string TimeTag { get { return _revision.GetTagLine(); } }

        public int Index { get { return _revision.Index; } }

        public int RevisionNumber
        {
            get
            {
                // Returns -1 when the field is absent, when the lookup throws, or when the value
                // does not unbox to int, so callers never see an exception from this property.
                try
                {
                    Field field = _revision.Fields["System.Rev"];
                    if (field == null)
                        return -1;
                    return (int)field.Value;
                }
                catch
                {
                    return -1;
                }
            }
        }

        public DateTime? ChangedDate
        {
            get
            {
                // Null stands for every failure case: a missing field, a throwing lookup, or a
                // value that does not unbox to DateTime.
                try
                {
                    Field field = _revision.Fields["System.ChangedDate"];
                    if (field == null)
                        return null;
                    return (DateTime)field.Value;
                }
                catch
                {
                    return null;
                }
            }
        }


        internal Microsoft.TeamFoundation.WorkItemTracking.Client.Revision TFSRevision { get { return _revision; } }
    }
}
