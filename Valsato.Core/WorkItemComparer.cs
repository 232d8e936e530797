/*
 * Orders work items by the value of one field, for both non-generic sorting APIs and
 * IComparer<WorkItem>. The field and the direction are settable state read on every comparison, so
 * changing them between sorts changes the order of the next sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valsato.TeamSystem;

namespace Valsato.Core
{
    public class WorkItemComparer : IComparer, IComparer<WorkItem>
    {
        private WorkItemFieldDefinition _field;
        private Boolean _compareAscending;

        public Boolean CompareAscending
        {
            get
            {
                return _compareAscending;
            }

            set
            {
                if (_compareAscending == value)
                    return;
                _compareAscending = value;
            }
        }

        public WorkItemFieldDefinition Field
        {
            get
            {
                return _field;
            }

            set
            {
                _field = value;
            }
        }

        public int Compare(object x, object y)
        {
            WorkItem wix = x as WorkItem;
            WorkItem wiy = y as WorkItem;

            return Compare(wix, wiy);
        }

        public int Compare(WorkItem x, WorkItem y)
        {
            // With no field set every pair compares equal, so the order of the items is left to
            // the sort itself.
            if (_field == null)
                return 0;

            // A value that is not IComparable counts the same as null.
            IComparable valueX = x[_field.Name] as IComparable;
            IComparable valueY = y[_field.Name] as IComparable;

            int result;
            // A null X sorts before any non-null Y; a non-null X is left to its own CompareTo,
            // even against a null Y.
            if (valueX == null)
                result = valueY == null ? 0 : -1;
            else
                result = valueX.CompareTo(valueY);

            // Descending order negates the result. For example, 3 against 5 gives a negative
            // number when ascending and a positive one when descending.
            if (!_compareAscending)
                return -result;

            return result;
        }
    }
}
