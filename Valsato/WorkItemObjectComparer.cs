using System;
using System.Collections;
using System.Collections.Generic;
using Valsato.TeamSystem;
using System.Windows.Forms;

namespace Valsato
{
    /// <summary>
    /// Sorts list entries by one field of their work items; the ListView overload reads the
    /// WorkItem stored in each item's Tag.
    /// </summary>
    class WorkItemObjectComparer : IComparer, IComparer<WorkItem>
    {

        WorkItemFieldDefinition _field;

        public bool CompareAscending
        {
            get { return _compareAscending; }

            set
            {
                if (_compareAscending == value) return;
                _compareAscending = value;
            }
        }
        bool _compareAscending;
        

        public WorkItemFieldDefinition Field
        {
            get { return _field; }
            set { _field = value; }
        }
        
        #region IComparer Members

        public int Compare(object x, object y)
        {
            ListViewItem l1 = x as ListViewItem;
            ListViewItem l2 = y as ListViewItem;
            WorkItem w1 = l1.Tag as WorkItem;
            WorkItem w2 = l2.Tag as WorkItem;
            return Compare(w1, w2);
        }

        /// <summary>
        /// With no field set every pair compares equal, so the sort leaves no defined order.
        /// </summary>
        public int Compare(WorkItem x, WorkItem y)
        {
             if (_field == null) return 0;
             IComparable compare1 = x[_field.Name] as IComparable;
             IComparable compare2 = y[_field.Name] as IComparable;
             // The ascending result is built first and negated below for a descending sort, so
             // Field and CompareAscending can change independently.
             // An empty value sorts before any other.
             int retVal = compare1 == null ? (compare2 == null ? 0 : -1) : compare1.CompareTo(compare2);
             if (!_compareAscending) return retVal * -1;

             return retVal;
        }
        #endregion
    }
     
}
