using System;
using System.Collections;
using System.Collections.Generic;
using Valsato.TeamSystem;

namespace Valsato.Core
{
    public class WorkItemObjectComparer : IComparer, IComparer<WorkItemObject>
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
            WorkItemObject wix = x as WorkItemObject;
            WorkItemObject wiy = y as WorkItemObject;

            return Compare(wix, wiy);
        }

        public int Compare(WorkItemObject x, WorkItemObject y)
        {
            if (_field == null)
                return 0;

            IComparable valueX = x[_field.Name] as IComparable;
            IComparable valueY = y[_field.Name] as IComparable;

            int result;
            if (valueX == null)
                result = valueY == null ? 0 : -1;
            else
                result = valueX.CompareTo(valueY);

            if (!_compareAscending)
                return -result;

            return result;
        }
    }
}
